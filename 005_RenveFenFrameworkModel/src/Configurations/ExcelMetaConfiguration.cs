/*
 * Maps ExcelMeta to tbl_ExcelMeta. Each row ties an item, identified by ItemType and ItemID, to a
 * calculation identified by CalculationType and CalculationID. No relationships are declared, so
 * the database checks none of these IDs against another table.
 */
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations {

public class ExcelMetaConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<ExcelMeta> {
    public ExcelMetaConfiguration() : this("dbo") {
    }

    public ExcelMetaConfiguration(string schema) {
      ToTable("tbl_ExcelMeta", schema);
      HasKey(x => x.ExcelMetaID);

      // The key is a uniqueidentifier set by the application (the constructor), not by the database.
      Property(x => x.ExcelMetaID).HasColumnName("ExcelMetaID").HasColumnType("uniqueidentifier").IsRequired()
        .HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
      // Entity Framework validation on save rejects values longer than 10 characters.
      Property(x => x.CalculationType).HasColumnName("CalculationType").HasColumnType("nvarchar").IsRequired()
        .HasMaxLength(10);
      Property(x => x.CalculationID).HasColumnName("CalculationID").HasColumnType("int").IsRequired();
      Property(x => x.ItemType).HasColumnName("ItemType").HasColumnType("nvarchar").IsRequired()
        .HasMaxLength(50).HasEmptyStringDefaultSqlValue();
      Property(x => x.ItemID).HasColumnName("ItemID").HasColumnType("bigint").IsRequired();

      HasIndex(x => new { x.CalculationType, x.CalculationID, x.ItemType }).HasName("IX_tbl_ExcelMeta_CalculationType_CalculationID_ItemType");
      // The same item cannot appear twice under one calculation and item type. The non-unique
      // index above covers lookups that leave ItemID out.
      HasIndex(x => new { x.CalculationType, x.CalculationID, x.ItemType, x.ItemID }).HasName("IX_tbl_ExcelMeta_Unique").IsUnique();
    }
  }
}
