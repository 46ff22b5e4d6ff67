/*
 * Maps ERItem to tbl_ERItem. Each row belongs to one ERHeader and holds opening, average and
 * closing rates for a date range, with each rate paired with a bit flag. The unique index on
 * header, start and end date blocks two items with an identical range. It does not block
 * overlapping ranges such as 1–31 Jan and 15 Jan–14 Feb.
 */
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations {

public class ERItemConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<ERItem> {
    public ERItemConfiguration() : this("dbo") {
    }

    public ERItemConfiguration(string schema) {
      ToTable("tbl_ERItem", schema);
      HasKey(x => x.ERItemID);

      Property(x => x.ERItemID).HasColumnName("ERItemID").HasColumnType("bigint").IsRequired()
        .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
      Property(x => x.ERHeaderID).HasColumnName("ERHeaderID").HasColumnType("int").IsRequired();
      Property(x => x.StartDate).HasColumnName("StartDate").HasColumnType("datetime").IsRequired().HasGetDateDefaultSqlValue();
      Property(x => x.EndDate).HasColumnName("EndDate").HasColumnType("datetime").IsRequired().HasGetDateDefaultSqlValue();
      // Precision 28 with scale 9 leaves 19 digits before the decimal point and 9 after it. The
      // same applies to the other two rates.
      Property(x => x.OpeningRate).HasColumnName("OpeningRate").HasColumnType("decimal").IsRequired()
        .HasPrecision(28, 9);
      Property(x => x.SwapOpening).HasColumnName("SwapOpening").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
      Property(x => x.AverageRate).HasColumnName("AverageRate").HasColumnType("decimal").IsRequired()
        .HasPrecision(28, 9);
      Property(x => x.SwapAverage).HasColumnName("SwapAverage").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
      Property(x => x.ClosingRate).HasColumnName("ClosingRate").HasColumnType("decimal").IsRequired()
        .HasPrecision(28, 9);
      Property(x => x.SwapClosing).HasColumnName("SwapClosing").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
      // Cascade delete is off, so a header that still has items cannot be deleted until those
      // items are removed.
      HasRequired(a => a.ERHeader).WithMany(b => b.ERItem).HasForeignKey(c => c.ERHeaderID).WillCascadeOnDelete(false);

      HasIndex(x => new { x.ERHeaderID, x.StartDate, x.EndDate }).HasName("IX_tbl_ERItem_Unique").IsUnique(true);
    }
  }
}
