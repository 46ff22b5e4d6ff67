/*
 * Maps TRRTCItem rows to tbl_TRRTCItem. Each row holds one calculation value under a TRRTCHeader,
 * tied to a required calculation group and optionally to a calculation item and a company income
 * category. Every relationship turns off cascade delete. The indexes support lookups by group, by
 * item, and by the header, group, item and category together.
 */
using System.Data.Entity.Migrations;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    public class TRRTCItemConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<TRRTCItem>
    {
        public TRRTCItemConfiguration() : this("dbo")
        {
        }

        public TRRTCItemConfiguration(string schema)
        {
            ToTable("tbl_TRRTCItem", schema);
            HasKey(x => x.TRRTCItemID);

            // The key is a bigint, unlike the int key of the header, so one header can own many
            // item rows across the table.
            Property(x => x.TRRTCItemID).HasColumnName("TRRTCItemID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.TRRTCHeaderID).HasColumnName("TRRTCHeaderID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationGroupID).HasColumnName("CalculationGroupID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationItemID).HasColumnName("CalculationItemID").HasColumnType("bigint").IsOptional();
            Property(x => x.CompanyIncomeCategoryID).HasColumnName("CompanyIncomeCategoryID").HasColumnType("int").IsOptional();
            // CalculationValue may be null while NewCalculationValue is required, so an item can
            // have no earlier value but always carries a new one.
            Property(x => x.CalculationValue).HasColumnName("CalculationValue").HasColumnType("decimal").IsOptional().HasPrecision(28, 9);
            Property(x => x.NewCalculationValue).HasColumnName("NewCalculationValue").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.CompanyRefinedStatus).HasColumnName("CompanyRefinedStatus").HasColumnType("int").IsRequired();

            // Optional relationships map to nullable foreign keys, and a null CalculationItemID
            // means the row is not tied to any item. Deleting a referenced item or category is
            // refused rather than clearing or removing these rows.
            HasOptional(a => a.CalculationItem).WithMany(b => b.TRRTCItem).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false);
            HasOptional(a => a.CompanyIncomeCategory).WithMany(b => b.TRRTCItem).HasForeignKey(c => c.CompanyIncomeCategoryID).WillCascadeOnDelete(false);
            HasRequired(a => a.CalculationGroup).WithMany(b => b.TRRTCItem).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false);
            HasRequired(a => a.TRRTCHeader).WithMany(b => b.TRRTCItem).HasForeignKey(c => c.TRRTCHeaderID).WillCascadeOnDelete(false);

            HasIndex(x => x.CalculationGroupID).HasName("IX_tbl_TRRTCItem_CalculationGroupID");
            HasIndex(x => x.CalculationItemID).HasName("IX_tbl_TRRTCItem_CalculationItemID");
            // This index is not unique, so repeated combinations are allowed. Because
            // TRRTCHeaderID is its first column, it also serves queries that filter by header
            // alone.
            HasIndex(x => new { x.TRRTCHeaderID, x.CalculationGroupID, x.CalculationItemID, x.CompanyIncomeCategoryID }).HasName("IX_tbl_TRRTCItem_TRRTCHeaderID_CalculationGroupID_CalculationItemID_CompanyIncomeCategoryID");
        }
    }
}
