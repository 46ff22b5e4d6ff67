/*
 * Maps the CTCItem entity to tbl_CTCItem with the Entity Framework fluent API, setting each
 * column's name, SQL type, nullability and precision. Each item must belong to one calculation
 * header and one calculation group, and it may also point to a calculation item and a company
 * income category. The parameterless constructor passes "dbo" to the schema constructor, which
 * holds all of the mapping.
 */
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
    public class CTCItemConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<CTCItem>
    {
        public CTCItemConfiguration() : this("dbo")
        {
        }

        public CTCItemConfiguration(string schema)
        {
            ToTable("tbl_CTCItem", schema);
            HasKey(x => x.CTCItemID);
            // The database assigns this identity key on insert and Entity Framework reads it back
            // after saving, so callers leave it unset.
            Property(x => x.CTCItemID).HasColumnName("CTCItemID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.CalcHeaderID).HasColumnName("CalcHeaderID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationGroupID).HasColumnName("CalculationGroupID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationItemID).HasColumnName("CalculationItemID").HasColumnType("bigint").IsOptional();
            Property(x => x.CompanyIncomeCategoryID).HasColumnName("CompanyIncomeCategoryID").HasColumnType("int").IsOptional();
            // Precision 28 with scale 9 leaves 19 digits before the decimal point and 9 after it.
            // The FC value below uses the same shape.
            Property(x => x.CalculationValue).HasColumnName("CalculationValue").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.FCCalculationValue).HasColumnName("FCCalculationValue").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.ItemLevel).HasColumnName("ItemLevel").HasColumnType("int").IsRequired();
            Property(x => x.ExpenseCode).HasColumnName("ExpenseCode").HasColumnType("nvarchar").IsOptional();
            Property(x => x.SplitDetail).HasColumnName("SplitDetail").HasColumnType("nvarchar").IsOptional();
            Property(x => x.Destination).HasColumnName("Destination").HasColumnType("int").IsRequired().HasDefaultSqlValue("0");

            // None of the four links cascades. Deleting a referenced header, group, calculation
            // item or income category fails while items still refer to it.
            HasOptional(a => a.CalculationItem).WithMany(b => b.CTCItem).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false);
            HasOptional(a => a.CompanyIncomeCategory).WithMany(b => b.CTCItem).HasForeignKey(c => c.CompanyIncomeCategoryID).WillCascadeOnDelete(false);
            HasRequired(a => a.CalcHeader).WithMany(b => b.CTCItem).HasForeignKey(c => c.CalcHeaderID).WillCascadeOnDelete(false);
            HasRequired(a => a.CalculationGroup).WithMany(b => b.CTCItem).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false);
            // This index is not unique, so several items may share the same header, group and item
            // keys.
            HasIndex(x => new { x.CalcHeaderID, x.CalculationGroupID, x.CalculationItemID }).HasName("IX_tbl_CTCItem_CalcHeaderID_CalculationGroupID_CalculationItemID");
        }
    }
}
