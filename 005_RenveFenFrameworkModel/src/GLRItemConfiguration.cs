/*
 * Maps the GLRItem entity onto tbl_GLRItem. Each row has a bigint identity key, a required
 * GLRHeaderID tying it to one header, length-limited text columns, decimal amounts that each come
 * in a plain and an FC form, and created/modified audit columns. GLRJournal references these rows
 * twice, through DRItemID and CRItemID, and GLRMapping references them through GLRItemID. Together
 * the configuration classes here describe the header-to-item graph.
 */
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

// WARNING: This file is auto generated and might be overwritten in the future, any changes you perform to it will be lost!

namespace RenveFen.Framework.Model
{
    public class GLRItemConfiguration : EntityTypeConfiguration<GLRItem>
    {
        /// <summary>
        /// Same dbo default as the header configuration; the schema-taking constructor does all the
        /// mapping.
        /// </summary>
        public GLRItemConfiguration()
            : this("dbo")
        {
        }

        /// <summary>
        /// Every amount is decimal(28, 9), up to 19 integer digits and 9 fractional ones. The
        /// Original, Current and Captured amounts and their FC counterparts are required, while the
        /// Journal, RenveFen and Difference pairs are optional, so among the amounts only those six
        /// may be null in the database.
        /// </summary>
        public GLRItemConfiguration(string schema)
        {
            // Description is required and capped at 300 characters; AccountNumber is capped at 100
            // but may be null. With Entity Framework's save validation on, a longer string fails
            // on SaveChanges rather than being cut. AdditionalData is typed nvarchar(max) with no
            // length cap.
            ToTable("tbl_GLRItem", schema);
            // GLRItemID is a bigint identity the database fills on insert, matching the long
            // DRItemID, CRItemID and GLRItemID foreign keys in the journal and mapping
            // configurations; Sequence further down is a plain required int with no uniqueness
            // rule here.
            HasKey(x => x.GLRItemID);

            // Properties
            // Column [GLRItemID] : bigint
            Property(x => x.GLRItemID)
                .HasColumnName(@"GLRItemID")
                .HasColumnType("bigint")
                .IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            // Column [GLRHeaderID] : int
            Property(x => x.GLRHeaderID)
                .HasColumnName(@"GLRHeaderID")
                .HasColumnType("int")
                .IsRequired();

            // Column [AccountNumber] : nvarchar(100)
            Property(x => x.AccountNumber)
                .HasColumnName(@"AccountNumber")
                .HasColumnType("nvarchar")
                .IsOptional()
                .HasMaxLength(100);

            // Column [Description] : nvarchar(300)
            Property(x => x.Description)
                .HasColumnName(@"Description")
                .HasColumnType("nvarchar")
                .IsRequired()
                .HasMaxLength(300);

            // Column [OriginalAmount] : decimal
            Property(x => x.OriginalAmount)
                .HasColumnName(@"OriginalAmount")
                .HasColumnType("decimal")
                .IsRequired()
                .HasPrecision(28, 9);

            // Column [CurrentAmount] : decimal
            Property(x => x.CurrentAmount)
                .HasColumnName(@"CurrentAmount")
                .HasColumnType("decimal")
                .IsRequired()
                .HasPrecision(28, 9);

            // Column [FCOriginalAmount] : decimal
            Property(x => x.FCOriginalAmount)
                .HasColumnName(@"FCOriginalAmount")
                .HasColumnType("decimal")
                .IsRequired()
                .HasPrecision(28, 9);

            // Column [FCCurrentAmount] : decimal
            Property(x => x.FCCurrentAmount)
                .HasColumnName(@"FCCurrentAmount")
                .HasColumnType("decimal")
                .IsRequired()
                .HasPrecision(28, 9);

            // Column [CapturedAmount] : decimal
            Property(x => x.CapturedAmount)
                .HasColumnName(@"CapturedAmount")
                .HasColumnType("decimal")
                .IsRequired()
                .HasPrecision(28, 9);

            // Column [FCCapturedAmount] : decimal
            Property(x => x.FCCapturedAmount)
                .HasColumnName(@"FCCapturedAmount")
                .HasColumnType("decimal")
                .IsRequired()
                .HasPrecision(28, 9);

            // Column [Sequence] : int
            Property(x => x.Sequence)
                .HasColumnName(@"Sequence")
                .HasColumnType("int")
                .IsRequired();

            // Column [CreatedByUserID] : int
            Property(x => x.CreatedByUserID)
                .HasColumnName(@"CreatedByUserID")
                .HasColumnType("int")
                .IsRequired();

            // Column [DateCreated] : datetime
            Property(x => x.DateCreated)
                .HasColumnName(@"DateCreated")
                .HasColumnType("datetime")
                .IsRequired();

            // Column [ModifiedByUserID] : int
            Property(x => x.ModifiedByUserID)
                .HasColumnName(@"ModifiedByUserID")
                .HasColumnType("int")
                .IsRequired();

            // Column [DateModified] : datetime
            Property(x => x.DateModified)
                .HasColumnName(@"DateModified")
                .HasColumnType("datetime")
                .IsRequired();

            // Column [Active] : bit
            Property(x => x.Active)
                .HasColumnName(@"Active")
                .HasColumnType("bit")
                .IsRequired();

            // Column [AdditionalData] : nvarchar
            Property(x => x.AdditionalData)
                .HasColumnName(@"AdditionalData")
                .HasColumnType("nvarchar(max)")
                .IsOptional();

            // Column [JournalAmount] : decimal
            Property(x => x.JournalAmount)
                .HasColumnName(@"JournalAmount")
                .HasColumnType("decimal")
                .IsOptional()
                .HasPrecision(28, 9);

            // Column [FCJournalAmount] : decimal
            Property(x => x.FCJournalAmount)
                .HasColumnName(@"FCJournalAmount")
                .HasColumnType("decimal")
                .IsOptional()
                .HasPrecision(28, 9);

            // Column [RenveFenAmount] : decimal
            Property(x => x.RenveFenAmount)
                .HasColumnName(@"RenveFenAmount")
                .HasColumnType("decimal")
                .IsOptional()
                .HasPrecision(28, 9);

            // Column [FCRenveFenAmount] : decimal
            Property(x => x.FCRenveFenAmount)
                .HasColumnName(@"FCRenveFenAmount")
                .HasColumnType("decimal")
                .IsOptional()
                .HasPrecision(28, 9);

            // Column [DifferenceAmount] : decimal
            Property(x => x.DifferenceAmount)
                .HasColumnName(@"DifferenceAmount")
                .HasColumnType("decimal")
                .IsOptional()
                .HasPrecision(28, 9);

            // Column [FCDifferenceAmount] : decimal
            Property(x => x.FCDifferenceAmount)
                .HasColumnName(@"FCDifferenceAmount")
                .HasColumnType("decimal")
                .IsOptional()
                .HasPrecision(28, 9);

            // Foreign keys
            HasRequired(a => a.CreatedByUser).WithMany(b => b.GLRItem_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false); // FK_tbl_GLRItem_tbl_User
            // Every item must belong to a header. With cascade off, deleting a GLRHeader does not
            // remove its items, so the items have to be deleted or moved first or the delete fails
            // at the foreign key.
            HasRequired(a => a.GLRHeader).WithMany(b => b.GLRItem).HasForeignKey(c => c.GLRHeaderID).WillCascadeOnDelete(false); // FK_tbl_GLRItem_tbl_GLRHeader
            // The modifier link names GLRItem_ModifiedByUserID as its inverse, distinct from the
            // creator's GLRItem_CreatedByUserID, so Entity Framework keeps the two User
            // relationships separate instead of folding them into one.
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.GLRItem_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false); // FK_tbl_GLRItem_tbl_User1
        }
    }
}
