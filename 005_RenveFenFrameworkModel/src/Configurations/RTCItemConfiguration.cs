/*
 * Maps the RTCItem entity, the rows under an RTCHeader, to tbl_RTCItem with column names, SQL
 * types and a bigint identity key. Each row has two required foreign keys, to a header and a
 * calculation group, and two optional ones. All four relationships can be navigated from both
 * ends, none cascades on delete, and a non-unique index supports lookups by header, group and
 * item.
 */
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration.Conventions;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    public class RTCItemConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<RTCItem>
    {
        public RTCItemConfiguration()
            : this("dbo")
        {
        }

        public RTCItemConfiguration(string schema)
        {
            ToTable("tbl_RTCItem", schema);
            HasKey(x => x.RTCItemID);
            Property(x => x.RTCItemID).HasColumnName("RTCItemID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.RTCHeaderID).HasColumnName("RTCHeaderID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationGroupID).HasColumnName("CalculationGroupID").HasColumnType("int").IsRequired();
            // These two keys are nullable, and null means the row links to no calculation item or
            // no income category.
            Property(x => x.CalculationItemID).HasColumnName("CalculationItemID").HasColumnType("bigint").IsOptional();
            Property(x => x.CompanyIncomeCategoryID).HasColumnName("CompanyIncomeCategoryID").HasColumnType("int").IsOptional();
            Property(x => x.CalculationValue).HasColumnName("CalculationValue").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.RowType).HasColumnName("RowType").HasColumnType("int").IsRequired();
            // SplitDetail is optional, so the column accepts null.
            Property(x => x.SplitDetail).HasColumnName("SplitDetail").HasColumnType("nvarchar").IsOptional();

            // Cascade is off for all four links, so a calculation item, income category, group or
            // header cannot be deleted while items still point to it.
            HasOptional(a => a.CalculationItem).WithMany(b => b.RTCItem).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false);
            HasOptional(a => a.CompanyIncomeCategory).WithMany(b => b.RTCItem).HasForeignKey(c => c.CompanyIncomeCategoryID).WillCascadeOnDelete(false);
            HasRequired(a => a.CalculationGroup).WithMany(b => b.RTCItem).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false);
            HasRequired(a => a.RTCHeader).WithMany(b => b.RTCItem).HasForeignKey(c => c.RTCHeaderID).WillCascadeOnDelete(false);

            // The index is not unique, so several items may share the same header, group and item.
            // Rows with a null CalculationItemID are also indexed by header and group.
            HasIndex(x => new { x.RTCHeaderID, x.CalculationGroupID, x.CalculationItemID }).HasName("IX_tbl_RTCItem_RTCHeaderID_CalculationGroupID_CalculationItemID");
        }
    }
}
