/*
 * Maps the TRCTCItem entity to the tbl_TRCTCItem table with the Entity Framework 6 fluent API: the
 * key, column names and SQL types, which columns allow NULL, three foreign keys and three indexes.
 * The parameterless constructor chains to the schema constructor with "dbo", so the whole mapping
 * lives in one constructor body and only the schema varies.
 */
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    public class TRCTCItemConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<TRCTCItem>
    {
        public TRCTCItemConfiguration() : this("dbo") { }

        public TRCTCItemConfiguration(string schema)
        {
            ToTable("tbl_TRCTCItem", schema);
            HasKey(x => x.TRCTCItemID);
            //Properties
            Property(x => x.TRCTCItemID).IsRequired().HasColumnName(@"TRCTCItemID").HasColumnType("bigint").HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.TRYearID).IsRequired().HasColumnName(@"TRYearID").HasColumnType("int");
            Property(x => x.CalculationGroupID).IsRequired().HasColumnName(@"CalculationGroupID").HasColumnType("int");
            // CalculationItemID and CompanyIncomeCategoryID are nullable. CalculationItemID backs
            // the optional CalculationItem navigation below, while CompanyIncomeCategoryID has no
            // relationship configured here.
            Property(x => x.CalculationItemID).IsOptional().HasColumnName(@"CalculationItemID").HasColumnType("bigint");
            Property(x => x.CompanyIncomeCategoryID).IsOptional().HasColumnName(@"CompanyIncomeCategoryID").HasColumnType("int");
            // decimal(28,9) keeps 9 digits after the point and up to 19 before it, so 1234.5 is
            // stored as 1234.500000000. The original value pair may be NULL, while the New pair
            // below is required.
            Property(x => x.CalculationValue).IsOptional().HasColumnName(@"CalculationValue").HasColumnType("decimal").HasPrecision(28,9);
            Property(x => x.FCCalculationValue).IsOptional().HasColumnName(@"FCCalculationValue").HasColumnType("decimal").HasPrecision(28,9);
            Property(x => x.NewCalculationValue).IsRequired().HasColumnName(@"NewCalculationValue").HasColumnType("decimal").HasPrecision(28,9);
            Property(x => x.NewFCCalculationValue).IsRequired().HasColumnName(@"NewFCCalculationValue").HasColumnType("decimal").HasPrecision(28,9);
            Property(x => x.IsGroupLevelRow).IsRequired().HasColumnName(@"IsGroupLevelRow").HasColumnType("bit");
            Property(x => x.IsItemLevelRow).IsRequired().HasColumnName(@"IsItemLevelRow").HasColumnType("bit");
            Property(x => x.IsTotalRow).IsRequired().HasColumnName(@"IsTotalRow").HasColumnType("bit");
            //Navigation Properties
            HasOptional(a => a.CalculationItem).WithMany(b => b.TRCTCItem).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false);
            // Cascade delete is off for all three parents. A CalculationItem, CalculationGroup or
            // TRYear that rows here still reference cannot be deleted until those rows are
            // removed.
            HasRequired(a => a.CalculationGroup).WithMany(b => b.TRCTCItem).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false);
            HasRequired(a => a.TRYear).WithMany(b => b.TRCTCItem).HasForeignKey(c => c.TRYearID).WillCascadeOnDelete(false);
            HasIndex(x => x.CalculationGroupID).HasName("IX_tbl_TRCTCItem_CalculationGroupID");
            HasIndex(x => x.CalculationItemID).HasName("IX_tbl_TRCTCItem_CalculationItemID");
            // This composite index is not unique, so several rows may share the same year, group,
            // item and income category.
            HasIndex(x => new { x.TRYearID, x.CalculationGroupID, x.CalculationItemID, x.CompanyIncomeCategoryID }).HasName("IX_tbl_TRCTCItem_TRYearID_CalculationGroupID_CalculationItemID_CompanyIncomeCategoryID");
        }
    }
}
