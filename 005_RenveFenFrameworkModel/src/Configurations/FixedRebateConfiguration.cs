/*
 * Maps FixedRebate to tbl_FixedRebate. Each rebate row is tied to one calculation header and one
 * calculation item, and stores a percentage at precision 28, scale 9.
 */
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations {

public class FixedRebateConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<FixedRebate> {
    public FixedRebateConfiguration() : this("dbo") {
    }

    public FixedRebateConfiguration(string schema) {
      ToTable("tbl_FixedRebate", schema);
      HasKey(x => x.FixedRebateID);

      Property(x => x.FixedRebateID).HasColumnName("FixedRebateID").HasColumnType("int").IsRequired()
        .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
      Property(x => x.CalcHeaderID).HasColumnName("CalcHeaderID").HasColumnType("int").IsRequired();
      Property(x => x.CalculationItemID).HasColumnName("CalculationItemID").HasColumnType("bigint").IsRequired();
      // At the SQL level, the column default is 100.
      Property(x => x.Percentage).HasColumnName("Percentage").HasColumnType("decimal").IsRequired()
        .HasPrecision(28, 9).HasDefaultSqlValue(100m);
      // WithMany() with no argument gives CalcHeader no rebate collection, so rebates are found
      // from a header only by querying on CalcHeaderID, which the index below supports.
      // CalculationItem, by contrast, exposes a FixedRebate collection.
      HasRequired(a => a.CalcHeader).WithMany().HasForeignKey(c => c.CalcHeaderID).WillCascadeOnDelete(false);
      HasRequired(a => a.CalculationItem).WithMany(b => b.FixedRebate).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false);

      HasIndex(x => x.CalcHeaderID).HasName("IX_tbl_FixedRebate_CalcHeaderID");
    }
  }
}
