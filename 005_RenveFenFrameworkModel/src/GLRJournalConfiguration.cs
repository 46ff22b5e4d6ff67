/*
 * Maps the GLRJournal entity onto tbl_GLRJournal, where each row ties two GLRItem rows, DRItemID
 * and CRItemID, under one GLRHeader. Each row also carries a required Value and FCValue, a Swap
 * flag and two optional nvarchar(max) data columns. The columns mirror the GLRJournal class's
 * annotations, and the fluent settings here decide the SQL types and decimal precision. All five
 * parent links are required and none cascade.
 */
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

// WARNING: This file is auto generated and might be overwritten in the future, any changes you perform to it will be lost!

namespace RenveFen.Framework.Model
{
    public class GLRJournalConfiguration : EntityTypeConfiguration<GLRJournal>
    {
        /// <summary>
        /// dbo default, as in the other configurations; the schema-taking constructor does the
        /// mapping.
        /// </summary>
        public GLRJournalConfiguration()
            : this("dbo")
        {
        }

        /// <summary>
        /// Value and FCValue are required decimal(28, 9), so a journal row always stores both. Swap
        /// is a required bit whose false default comes from the GLRJournal constructor, not from
        /// this mapping; the same holds for Active being true and both dates starting at
        /// DateTime.Now.
        /// </summary>
        public GLRJournalConfiguration(string schema)
        {
            ToTable("tbl_GLRJournal", schema);
            // GLRJournalID is a bigint identity that the database fills on insert and Entity
            // Framework reads back after saving.
            HasKey(x => x.GLRJournalID);

            // Properties
            // Column [GLRJournalID] : bigint
            Property(x => x.GLRJournalID)
                .HasColumnName(@"GLRJournalID")
                .HasColumnType("bigint")
                .IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            // Column [GLRHeaderID] : int
            Property(x => x.GLRHeaderID)
                .HasColumnName(@"GLRHeaderID")
                .HasColumnType("int")
                .IsRequired();

            // Column [DRItemID] : bigint
            Property(x => x.DRItemID)
                .HasColumnName(@"DRItemID")
                .HasColumnType("bigint")
                .IsRequired();

            // Column [CRItemID] : bigint
            Property(x => x.CRItemID)
                .HasColumnName(@"CRItemID")
                .HasColumnType("bigint")
                .IsRequired();

            // Column [Value] : decimal
            Property(x => x.Value)
                .HasColumnName(@"Value")
                .HasColumnType("decimal")
                .IsRequired()
                .HasPrecision(28, 9);

            // Column [Swap] : bit
            Property(x => x.Swap)
                .HasColumnName(@"Swap")
                .HasColumnType("bit")
                .IsRequired();

            // Column [FCValue] : decimal
            Property(x => x.FCValue)
                .HasColumnName(@"FCValue")
                .HasColumnType("decimal")
                .IsRequired()
                .HasPrecision(28, 9);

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

            // Column [AdditionalDataCredit] : nvarchar
            Property(x => x.AdditionalDataCredit)
                .HasColumnName(@"AdditionalDataCredit")
                .HasColumnType("nvarchar(max)")
                .IsOptional();

            // Column [AdditionalDataDebit] : nvarchar
            Property(x => x.AdditionalDataDebit)
                .HasColumnName(@"AdditionalDataDebit")
                .HasColumnType("nvarchar(max)")
                .IsOptional();

            // Foreign keys
            HasRequired(a => a.CreatedByUser).WithMany(b => b.GLRJournal_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false); // FK_tbl_GLRJournal_tbl_User
            // CRItem and DRItem both point at GLRItem, each with its own inverse collection
            // (GLRJournal_CRItemID, GLRJournal_DRItemID); without distinct inverses Entity
            // Framework could not tell which foreign key backs which navigation.
            HasRequired(a => a.CRItem).WithMany(b => b.GLRJournal_CRItemID).HasForeignKey(c => c.CRItemID).WillCascadeOnDelete(false); // FK_tbl_GLRJournal_tbl_GLRItem
            // Both item links have cascade off, so an item used by a journal on either side cannot
            // be deleted until that journal is removed. If the schema were created from this
            // model, cascading both would give SQL Server two cascade paths from one GLRItem row
            // to a journal, which it refuses.
            HasRequired(a => a.DRItem).WithMany(b => b.GLRJournal_DRItemID).HasForeignKey(c => c.DRItemID).WillCascadeOnDelete(false); // FK_tbl_GLRJournal_tbl_GLRItem1
            // The header link is required, so GLRHeaderID must name an existing header when the
            // journal is saved, and deleting that header does not remove its journals.
            HasRequired(a => a.GLRHeader).WithMany(b => b.GLRJournal).HasForeignKey(c => c.GLRHeaderID).WillCascadeOnDelete(false); // FK_tbl_GLRJournal_tbl_GLRHeader
            // Creator and modifier use separate inverse collections on User, so one user can list
            // the journals they created apart from those they last changed.
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.GLRJournal_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false); // FK_tbl_GLRJournal_tbl_User1
        }
    }
}
