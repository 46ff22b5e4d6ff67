/*
 * Maps DISBSMapping onto tbl_DISBSMapping, linking a DISBSItem within a view to a CTC item, a
 * previous CTC item, or both. It derives directly from EntityTypeConfiguration and maps its own
 * Active flag. A table check constraint keeps the two CTC links from both being empty.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;
using System.ComponentModel.DataAnnotations;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
    public class DISBSMappingConfiguration : EntityTypeConfiguration<DISBSMapping>
    {
        public DISBSMappingConfiguration() : this("dbo") { }
        public DISBSMappingConfiguration(string schema)
        {
            ToTable("tbl_DISBSMapping", schema);
            HasKey(x => x.DISBSMappingID);
            
            // The SQL rejects only rows where both columns are null: CTCItemID 5 with
            // PreviousCTCItemID null passes, null with 9 passes, and null with null fails.
            this.HasCheckConstraint("CK_tbl_DISBSMapping_Both_CTC_Item_Not_Null", "[CTCItemID] IS NOT NULL OR [PreviousCTCItemID] IS NOT NULL");
            
            this.Property(x => x.DISBSMappingID).HasColumnName(@"DISBSMappingID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            this.Property(x => x.DISBSViewID).HasColumnName(@"DISBSViewID").HasColumnType("int").IsRequired();
            this.Property(x => x.CTCItemID).HasColumnName(@"CTCItemID").HasColumnType("bigint").IsOptional();
            this.Property(x => x.DISBSItemID).HasColumnName(@"DISBSItemID").HasColumnType("bigint").IsRequired();
            this.Property(x => x.Active).HasColumnName(@"Active").HasColumnType("bit").IsRequired().HasDefaultSqlValue("1");
            this.Property(x => x.PreviousCTCItemID).HasColumnName(@"PreviousCTCItemID").HasColumnType("bigint").IsOptional();
            
            // Foreign keys
            this.HasOptional(a => a.CTCItem_CTCItemID).WithMany(b => b.DISBSMapping_CTCItemID).HasForeignKey(c => c.CTCItemID).WillCascadeOnDelete(false); // FK_tbl_DISBSMapping_tbl_CTCItem_CTCItemID
            // Both optional links point to the same CTC item entity, and each pairs with its own
            // inverse collection, so EF keeps the current and previous relationships apart.
            this.HasOptional(a => a.PreviousCTCItem).WithMany(b => b.DISBSMapping_PreviousCTCItemID).HasForeignKey(c => c.PreviousCTCItemID).WillCascadeOnDelete(false); // FK_tbl_DISBSMapping_tbl_CTCItem_PreviousCTCItemID
            // The required links skip cascades, so a referenced DISBSItem or view must lose its
            // mappings before it can be deleted.
            this.HasRequired(a => a.DISBSItem).WithMany(b => b.DISBSMapping).HasForeignKey(c => c.DISBSItemID).WillCascadeOnDelete(false); // FK_tbl_DISBSMapping_tbl_DISBSItem
            this.HasRequired(a => a.DISBSView).WithMany(b => b.DISBSMapping).HasForeignKey(c => c.DISBSViewID).WillCascadeOnDelete(false); // FK_tbl_DISBSMapping_tbl_DISBSHeader

            this.HasIndex(x => x.DISBSViewID).HasName("IX_tbl_DISBSMapping_DISBSHeaderID");
            this.HasIndex(x => x.DISBSItemID).HasName("IX_tbl_DISBSMapping_DISBSItemID");
        }
    }
}
