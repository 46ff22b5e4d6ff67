/*
 * Maps worksheet mappings onto tbl_WorksheetMapping. Each row ties a calculation, named by
 * CalculationType and CalculationID, to an item named by ItemType and ItemID, and adds a worksheet
 * row, a sign flag and a percentage. Three indexes support lookup from either side and keep each
 * calculation-item pair unique. The default constructor uses "dbo".
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
    public class WorksheetMappingConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<WorksheetMapping>
    {
        public WorksheetMappingConfiguration()
            : this("dbo")
        {
        }

        public WorksheetMappingConfiguration(string schema)
        {
            ToTable("tbl_WorksheetMapping", schema);
            HasKey(x => x.WorksheetMappingID);
            Property(x => x.WorksheetMappingID).HasColumnName("WorksheetMappingID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.CalculationType).HasColumnName("CalculationType").HasColumnType("nvarchar").IsRequired().HasMaxLength(10).HasStringDefaultSqlValue("TP");
            Property(x => x.CalculationID).HasColumnName("CalculationID").HasColumnType("int").IsRequired();
            Property(x => x.WorksheetRow).HasColumnName("WorksheetRow").HasColumnType("int").IsRequired().HasDefaultSqlValue("0");
            Property(x => x.ItemType).HasColumnName("ItemType").HasColumnType("nvarchar").IsRequired().HasMaxLength(200);
            Property(x => x.ItemID).HasColumnName("ItemID").HasColumnType("bigint").IsRequired();
            Property(x => x.SignChange).HasColumnName("SignChange").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
            // At decimal(28, 9), 100 is stored with nine places after the point and up to 19
            // digits before it. This default is passed as the decimal 100m, while the other
            // defaults here are strings.
            Property(x => x.Percentage).HasColumnName("Percentage").HasColumnType("decimal").IsRequired().HasPrecision(28, 9).HasDefaultSqlValue(100m);
            HasIndex(x => new { x.CalculationType, x.CalculationID }).HasName("IX_tbl_WorksheetMapping_CalculationType_CalculationID");
            HasIndex(x => new { x.ItemType, x.ItemID }).HasName("IX_tbl_WorksheetMapping_ItemType_ItemID");
            // The unique index rejects a second row for the same calculation and item, even when
            // WorksheetRow differs. For example, TP/5 mapped twice to one ItemType/ItemID pair
            // fails on insert. The two narrower indexes above are not unique.
            HasIndex(x => new { x.CalculationType, x.CalculationID, x.ItemType, x.ItemID }).HasName("IX_tbl_WorksheetMapping_Unique").IsUnique();
        }
    }
}
