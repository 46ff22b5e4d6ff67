/*
 * Maps DISBSSplitMapping onto tbl_DISBSSplitMapping. Each row assigns a decimal amount to one
 * company income category for one split mapping item in a DISBS view. All three links are
 * required, and the view column is indexed.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;
using System.ComponentModel.DataAnnotations;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
    public class DISBSSplitMappingConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<DISBSSplitMapping>
    {
        public DISBSSplitMappingConfiguration() : this("dbo") { }
        public DISBSSplitMappingConfiguration(string schema)
        {
            ToTable("tbl_DISBSSplitMapping", schema);
            HasKey(x => x.DISBSSplitMappingID);
            
            this.Property(x => x.DISBSSplitMappingID).HasColumnName(@"DISBSSplitMappingID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            this.Property(x => x.DISBSViewID).HasColumnName(@"DISBSViewID").HasColumnType("int").IsRequired();
            this.Property(x => x.DISBSSplitMappingItemID).HasColumnName(@"DISBSSplitMappingItemID").HasColumnType("int").IsRequired();
            this.Property(x => x.CompanyIncomeCategoryID).HasColumnName(@"CompanyIncomeCategoryID").HasColumnType("int").IsRequired();
            // Amount is required and stored as decimal(28,9), giving 9 decimal places and up to 19
            // integer digits.
            this.Property(x => x.Amount).HasColumnName(@"Amount").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);

            // Foreign keys
            this.HasRequired(a => a.CompanyIncomeCategory).WithMany(b => b.DISBSSplitMapping).HasForeignKey(c => c.CompanyIncomeCategoryID).WillCascadeOnDelete(false); // FK_tbl_DISBSSplitMapping_tbl_CompanyIncomeCategory
            // No link cascades, so the database refuses to delete an income category, split
            // mapping item or view that still has rows here.
            this.HasRequired(a => a.DISBSSplitMappingItem).WithMany(b => b.DISBSSplitMapping).HasForeignKey(c => c.DISBSSplitMappingItemID).WillCascadeOnDelete(false); // FK_tbl_DISBSSplitMapping_tbl_DISBSSplitMappingItem
            this.HasRequired(a => a.DISBSView).WithMany(b => b.DISBSSplitMapping).HasForeignKey(c => c.DISBSViewID).WillCascadeOnDelete(false); // FK_tbl_DISBSSplitMapping_tbl_DISBSHeader

            // Only DISBSViewID is indexed here; no index is configured for lookups by item or
            // category.
            this.HasIndex(x => x.DISBSViewID).HasName("IX_tbl_DISBSSplitMapping_DISBSHeaderID");
        }
    }
}
