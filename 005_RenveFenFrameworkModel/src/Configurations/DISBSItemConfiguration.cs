/*
 * Maps DISBSItem onto tbl_DISBSItem, which holds current-year and previous-year values, plus their
 * FC-prefixed counterparts, for one calculation item within a calculation group and a DISBS view.
 * It also indexes the columns used to reach items through those parents.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    public class DISBSItemConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<DISBSItem>
    {
        public DISBSItemConfiguration() : this("dbo") { }
        public DISBSItemConfiguration(string schema)
        {
            ToTable("tbl_DISBSItem", schema);
            HasKey(x => x.DISBSItemID);
            
            // The key is a bigint identity, so the database assigns it on insert and EF fills it
            // into the entity after SaveChanges.
            this.Property(x => x.DISBSItemID).HasColumnName(@"DISBSItemID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            this.Property(x => x.DISBSViewID).HasColumnName(@"DISBSViewID").HasColumnType("int").IsRequired();
            this.Property(x => x.CalculationGroupID).HasColumnName(@"CalculationGroupID").HasColumnType("int").IsRequired();
            this.Property(x => x.CalculationItemID).HasColumnName(@"CalculationItemID").HasColumnType("bigint").IsRequired();
            // Decimal(28,9) keeps 9 digits after the point and up to 19 before it; both
            // current-year columns are required, while both previous-year columns may be null.
            this.Property(x => x.CurrentYearValue).HasColumnName(@"CurrentYearValue").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
            this.Property(x => x.PreviousYearValue).HasColumnName(@"PreviousYearValue").HasColumnType("decimal").IsOptional().HasPrecision(28,9);
            this.Property(x => x.FCCurrentYearValue).HasColumnName(@"FCCurrentYearValue").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
            this.Property(x => x.FCPreviousYearValue).HasColumnName(@"FCPreviousYearValue").HasColumnType("decimal").IsOptional().HasPrecision(28,9);
            
            // Foreign keys
            this.HasRequired(a => a.CalculationGroup).WithMany(b => b.DISBSItem).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false);
            this.HasRequired(a => a.CalculationItem).WithMany(b => b.DISBSItem).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false);
            // None of the three links cascades, so a view, calculation group or calculation item
            // that items still reference cannot be deleted until those items are removed.
            this.HasRequired(a => a.DISBSView).WithMany(b => b.DISBSItem).HasForeignKey(c => c.DISBSViewID).WillCascadeOnDelete(false); // FK_tbl_DISBSItem_tbl_DISBSHeader

            this.HasIndex(x => new { x.CalculationGroupID, x.CalculationItemID })
                .HasName("IX_tbl_DISBSItem_CalculationGroupID_CalculationItemID");

            // The composite index above leads with CalculationGroupID, so lookups by
            // CalculationItemID alone need this separate index.
            this.HasIndex(x => x.CalculationItemID).HasName("IX_tbl_DISBSItem_CalculationItemID");
            this.HasIndex(x => x.DISBSViewID).HasName("IX_tbl_DISBSItem_DISBSHeaderID");
        }
    }
}
