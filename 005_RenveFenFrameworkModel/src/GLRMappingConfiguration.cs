/*
 * Maps the GLRMapping entity onto tbl_GLRMapping, where a row attaches one GLRItem under one
 * GLRHeader to at most one DISBSItem and at most one DDTItem. The item and header links are
 * required. The DISBSItem and DDTItem links are optional with nullable bigint keys. As in the
 * other configurations here, none of the links cascade.
 */
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

// WARNING: This file is auto generated and might be overwritten in the future, any changes you perform to it will be lost!

namespace RenveFen.Framework.Model
{
    public class GLRMappingConfiguration : EntityTypeConfiguration<GLRMapping>
    {
        /// <summary>
        /// dbo default; all mapping is done in the schema-taking constructor.
        /// </summary>
        public GLRMappingConfiguration()
            : this("dbo")
        {
        }

        /// <summary>
        /// GLRMappingID is a bigint identity; GLRHeaderID stays int and the three item keys are
        /// bigint, matching the key types of the tables they point at.
        /// </summary>
        public GLRMappingConfiguration(string schema)
        {
            ToTable("tbl_GLRMapping", schema);
            HasKey(x => x.GLRMappingID);

            // Properties
            // Column [GLRMappingID] : bigint
            Property(x => x.GLRMappingID)
                .HasColumnName(@"GLRMappingID")
                .HasColumnType("bigint")
                .IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            // Column [GLRHeaderID] : int
            Property(x => x.GLRHeaderID)
                .HasColumnName(@"GLRHeaderID")
                .HasColumnType("int")
                .IsRequired();

            // Column [GLRItemID] : bigint
            Property(x => x.GLRItemID)
                .HasColumnName(@"GLRItemID")
                .HasColumnType("bigint")
                .IsRequired();

            // Column [DISBSItemID] : bigint
            Property(x => x.DISBSItemID)
                .HasColumnName(@"DISBSItemID")
                .HasColumnType("bigint")
                .IsOptional();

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

            // Column [DDTItemID] : bigint
            Property(x => x.DDTItemID)
                .HasColumnName(@"DDTItemID")
                .HasColumnType("bigint")
                .IsOptional();

            // Foreign keys
            HasOptional(a => a.DDTItem).WithMany(b => b.GLRMapping).HasForeignKey(c => c.DDTItemID).WillCascadeOnDelete(false); // FK_tbl_GLRMapping_tbl_DDTItem
            // HasOptional pairs with the nullable DDTItemID and DISBSItemID columns: a null key
            // means the mapping has no such target, and the matching navigation stays null when
            // loaded.
            HasOptional(a => a.DISBSItem).WithMany(b => b.GLRMapping).HasForeignKey(c => c.DISBSItemID).WillCascadeOnDelete(false); // FK_tbl_GLRMapping_tbl_DISBSItem
            HasRequired(a => a.CreatedByUser).WithMany(b => b.GLRMapping_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false); // FK_tbl_GLRMapping_tbl_User
            // GLRHeaderID must name an existing header; deleting that header does not remove its
            // mappings, so they must go first.
            HasRequired(a => a.GLRHeader).WithMany(b => b.GLRMapping).HasForeignKey(c => c.GLRHeaderID).WillCascadeOnDelete(false); // FK_tbl_GLRMapping_tbl_GLRHeader
            // Each GLRItem lists its mappings through GLRItem.GLRMapping; with cascade off, an
            // item that still has mappings cannot be deleted until they are removed.
            HasRequired(a => a.GLRItem).WithMany(b => b.GLRMapping).HasForeignKey(c => c.GLRItemID).WillCascadeOnDelete(false); // FK_tbl_GLRMapping_tbl_GLRItem
            // The modifier link uses GLRMapping_ModifiedByUserID, separate from the creator's
            // collection, so each User keeps the mappings it created apart from those it last
            // changed.
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.GLRMapping_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false); // FK_tbl_GLRMapping_tbl_User1
        }
    }
}
