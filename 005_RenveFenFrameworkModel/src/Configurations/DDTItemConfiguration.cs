/*
 * Maps DDTItem onto tbl_DDTItem, where each row holds current and previous year amounts for one
 * calculation item in a calculation group, shown in one DDT view. As with the header, the
 * parameterless constructor forwards "dbo". The constructor declares three required relationships,
 * none of which cascade on delete, and three non-unique indexes that back lookups by view, by
 * group and by item.
 */
namespace RenveFen.Framework.Model.Configurations
{
    using System.Data.Entity;
    using System.Data.Entity.ModelConfiguration;
    using System.ComponentModel.DataAnnotations.Schema;
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Framework.Model.Infrastructure;


    // DDTItem
    public class DDTItemConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<DDTItem>
    {
        public DDTItemConfiguration()
            : this("dbo")
        {
        }
    
        public DDTItemConfiguration(string schema)
        {
            ToTable("tbl_DDTItem", schema);
            HasKey(x => x.DDTItemID );
    
            // The key is bigint, unlike the int keys of headers and views, so item counts can
            // exceed the int range.
            this.Property(x => x.DDTItemID).HasColumnName("DDTItemID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            this.Property(x => x.DDTViewID).HasColumnName("DDTViewID").HasColumnType("int").IsRequired();
            this.Property(x => x.CalculationGroupID).HasColumnName("CalculationGroupID").HasColumnType("int").IsRequired();
            this.Property(x => x.CalculationItemID).HasColumnName("CalculationItemID").HasColumnType("bigint").IsRequired();
            // decimal(28,9) keeps 9 digits after the point, which leaves 19 digits before it.
            this.Property(x => x.CurrentYearValue).HasColumnName("CurrentYearValue").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            // Previous year amounts may be null, while current year amounts are required; the
            // FC-prefixed pair below repeats this split.
            this.Property(x => x.PreviousYearValue).HasColumnName("PreviousYearValue").HasColumnType("decimal").IsOptional().HasPrecision(28, 9);
            this.Property(x => x.FCCurrentYearValue).HasColumnName("FCCurrentYearValue").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            this.Property(x => x.FCPreviousYearValue).HasColumnName("FCPreviousYearValue").HasColumnType("decimal").IsOptional().HasPrecision(28, 9);
    
            // Foreign keys
            this.HasRequired(a => a.CalculationGroup).WithMany(b => b.DDTItem).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false);
            this.HasRequired(a => a.CalculationItem).WithMany(b => b.DDTItem).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false);
            this.HasRequired(a => a.DDTView).WithMany(b => b.DDTItem).HasForeignKey(c => c.DDTViewID).WillCascadeOnDelete(false);
            // This index leads with CalculationGroupID, so it serves lookups by group or by group
            // and item, but not by item alone; that is why CalculationItemID gets its own index
            // next.
            HasIndex(x => new { x.CalculationGroupID, x.CalculationItemID }).HasName("IX_tbl_DDTItem_CalculationGroupID_CalculationItemID");
            HasIndex(x => x.CalculationItemID).HasName("IX_tbl_DDTItem_CalculationItemID");
            HasIndex(x => x.DDTViewID).HasName("IX_tbl_DDTItem_DDTHeaderID");
        }
    }

}
