/*
 * Maps ProvRTCItem entities to tbl_ProvRTCItem, holding calculation values per header, estimation
 * type and calculation group, and optionally per calculation item, company and company income
 * category. Three parent links are required and three optional, and none cascades on delete. Each
 * row also carries RTL and RTC group, item and income category IDs as plain optional columns with
 * no relationship set up here. A unique index over six columns blocks duplicates, and a plain
 * index over its first four supports lookups.
 */
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    /// <summary>
    /// Table tbl_ProvRTCItem EntityTypeConfiguration
    /// </summary>
    public class ProvRTCItemConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<ProvRTCItem>
    {
        /// <summary>
        /// Parameterless use maps into the dbo schema.
        /// </summary>
        public ProvRTCItemConfiguration() : this("dbo")
        {}

        public ProvRTCItemConfiguration(string schema)
        {
            ToTable("tbl_ProvRTCItem", schema);
            HasKey(x => x.ProvRTCItemID);

            // The key is bigint, unlike the int keys of the two sibling tables, and the database
            // assigns it on insert.
            Property(x => x.ProvRTCItemID).HasColumnName("ProvRTCItemID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.ProvHeaderID).HasColumnName("ProvHeaderID").HasColumnType("int").IsRequired();
            Property(x => x.ProvEstimationTypeID).HasColumnName("ProvEstimationTypeID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationGroupID).HasColumnName("CalculationGroupID").HasColumnType("int").IsRequired();
            // Optional columns map to nullable values; a null CalculationItemID, CompanyID or
            // CompanyIncomeCategoryID means the row has no such parent.
            Property(x => x.CalculationItemID).HasColumnName("CalculationItemID").HasColumnType("bigint").IsOptional();
            Property(x => x.CompanyID).HasColumnName("CompanyID").HasColumnType("int").IsOptional();
            Property(x => x.CompanyIncomeCategoryID).HasColumnName("CompanyIncomeCategoryID").HasColumnType("int").IsOptional();
            // Both values are required with scale 9, so each row stores the calculation value and
            // its provisional counterpart side by side.
            Property(x => x.CalculationValue).HasColumnName("CalculationValue").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
            Property(x => x.ProvCalculationValue).HasColumnName("ProvCalculationValue").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
            Property(x => x.HasDetails).HasColumnName("HasDetails").HasColumnType("bit").IsRequired();
            Property(x => x.IsGroupLevelIncomeCategory).HasColumnName("IsGroupLevelIncomeCategory").HasColumnType("bit").IsRequired();
            // These five IDs are mapped only as columns; this class sets up no navigation or
            // foreign key for them.
            Property(x => x.RTLIncomeCategoryID).HasColumnName("RTLIncomeCategoryID").HasColumnType("int").IsOptional();
            Property(x => x.RTLGroupID).HasColumnName("RTLGroupID").HasColumnType("int").IsOptional();
            Property(x => x.RTLItemID).HasColumnName("RTLItemID").HasColumnType("bigint").IsOptional();
            Property(x => x.RTCGroupID).HasColumnName("RTCGroupID").HasColumnType("int").IsOptional();
            Property(x => x.RTCItemID).HasColumnName("RTCItemID").HasColumnType("bigint").IsOptional();
            // Ratio uses the same 28,9 precision, so a ratio of one third is stored as
            // 0.333333333.
            Property(x => x.Ratio).HasColumnName("Ratio").HasColumnType("decimal").IsRequired().HasPrecision(28,9);

            // An optional link lets its foreign key be null; when set, the key must match an
            // existing parent.
            HasOptional(a => a.CalculationItem).WithMany(b => b.ProvRTCItem).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false);
            HasOptional(a => a.Company).WithMany(b => b.ProvRTCItem).HasForeignKey(c => c.CompanyID).WillCascadeOnDelete(false);
            HasOptional(a => a.CompanyIncomeCategory).WithMany(b => b.ProvRTCItem).HasForeignKey(c => c.CompanyIncomeCategoryID).WillCascadeOnDelete(false);
            // Required links need a valid group, estimation type and header ID on every row.
            HasRequired(a => a.CalculationGroup).WithMany(b => b.ProvRTCItem).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false);
            HasRequired(a => a.ProvEstimationType).WithMany(b => b.ProvRTCItem).HasForeignKey(c => c.ProvEstimationTypeID).WillCascadeOnDelete(false);
            HasRequired(a => a.ProvHeader).WithMany(b => b.ProvRTCItem).HasForeignKey(c => c.ProvHeaderID).WillCascadeOnDelete(false);
            // Non-unique index on the first four columns, for lookups by header, estimation type,
            // group and item.
            HasIndex(x => new {x.ProvHeaderID, x.ProvEstimationTypeID, x.CalculationGroupID, x.CalculationItemID}).HasName("IX_tbl_ProvRTCItem_ProvHeaderID_ProvEstimationTypeID_CalculationGroupID_CalculationItemID");
            // Unique across all six columns, so each combination of header, estimation type,
            // group, item, company and income category can appear only once; changing the column
            // list changes which rows count as duplicates.
            HasIndex(x => new {x.ProvHeaderID, x.ProvEstimationTypeID, x.CalculationGroupID, x.CalculationItemID, x.CompanyID, x.CompanyIncomeCategoryID}).HasName("IX_tbl_ProvRTCItem_Unique").IsUnique();
        }
    }
}
