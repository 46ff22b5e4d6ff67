/*
 * Maps the RTLItem entity, the values under an RTLHeader, to tbl_RTLItem. Each row links a header,
 * a calculation group, a tax year and optionally a calculation item to one decimal value. All four
 * relationships can be navigated from both sides, none cascades on delete, and a non-unique index
 * covers header, group and item.
 */
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration.Conventions;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    public class RTLItemConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<RTLItem>
    {
        public RTLItemConfiguration()
            : this("dbo")
        {
        }

        public RTLItemConfiguration(string schema)
        {
            ToTable("tbl_RTLItem", schema);
            HasKey(x => x.RTLItemID);
            // The bigint key is generated by the database on insert.
            Property(x => x.RTLItemID).HasColumnName("RTLItemID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.RTLHeaderID).HasColumnName("RTLHeaderID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationGroupID).HasColumnName("CalculationGroupID").HasColumnType("int").IsRequired();
            // Nullable, so a row may hold a value without any calculation item.
            Property(x => x.CalculationItemID).HasColumnName("CalculationItemID").HasColumnType("bigint").IsOptional();
            Property(x => x.TaxYearID).HasColumnName("TaxYearID").HasColumnType("int").IsRequired();
            // Scale 9 with precision 28 leaves 19 integer digits, so 2.25 is stored as
            // 2.250000000.
            Property(x => x.Value).HasColumnName("Value").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);

            HasOptional(a => a.CalculationItem).WithMany(b => b.RTLItem).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false);
            HasRequired(a => a.CalculationGroup).WithMany(b => b.RTLItem).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false);
            HasRequired(a => a.RTLHeader).WithMany(b => b.RTLItem).HasForeignKey(c => c.RTLHeaderID).WillCascadeOnDelete(false);
            // TaxYearID is required but is not part of the index below.
            HasRequired(a => a.TaxYear).WithMany(b => b.RTLItem).HasForeignKey(c => c.TaxYearID).WillCascadeOnDelete(false);

            // The index is not unique, so the same header, group and item can repeat, for example
            // once per tax year.
            HasIndex(x => new { x.RTLHeaderID, x.CalculationGroupID, x.CalculationItemID }).HasName("IX_tbl_RTLItem_RTLHeaderID_CalculationGroupID_CalculationItemID");
        }
    }
}
