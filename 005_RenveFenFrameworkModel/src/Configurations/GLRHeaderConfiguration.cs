/*
 * Maps GLRHeader to tbl_GLRHeader. Each row is linked to a required Company and a required
 * TaxPeriod, both of which expose a GLRHeader collection. Cascade delete is off on both links, so
 * neither parent can be deleted while headers reference it.
 */
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations {

public class GLRHeaderConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<GLRHeader> {
    public GLRHeaderConfiguration() : this("dbo") {
    }

    public GLRHeaderConfiguration(string schema) {
      ToTable("tbl_GLRHeader", schema);
      HasKey(x => x.GLRHeaderID);

      Property(x => x.GLRHeaderID).HasColumnName("GLRHeaderID").HasColumnType("int").IsRequired()
        .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
      Property(x => x.CompanyID).HasColumnName("CompanyID").HasColumnType("int").IsRequired();
      Property(x => x.TaxPeriodID).HasColumnName("TaxPeriodID").HasColumnType("int").IsRequired();
      Property(x => x.SplitDeferredTaxMappings).HasColumnName("SplitDeferredTaxMappings").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
      // Both difference totals are optional, so their columns are nullable and may stay null until
      // set.
      Property(x => x.DifferenceTotal).HasColumnName("DifferenceTotal").HasColumnType("decimal").IsOptional()
        .HasPrecision(28, 9);
      Property(x => x.FCDifferenceTotal).HasColumnName("FCDifferenceTotal").HasColumnType("decimal").IsOptional()
        .HasPrecision(28, 9);
      HasRequired(a => a.Company).WithMany(b => b.GLRHeader).HasForeignKey(c => c.CompanyID).WillCascadeOnDelete(false);
      HasRequired(a => a.TaxPeriod).WithMany(b => b.GLRHeader).HasForeignKey(c => c.TaxPeriodID).WillCascadeOnDelete(false);

      // The index is not unique, so several headers may share a company and tax period. It speeds
      // lookups by company alone, or by company and period together.
      HasIndex(x => new { x.CompanyID, x.TaxPeriodID }).HasName("IX_tbl_GLRHeader_CompanyID_TaxPeriodID");
    }
  }
}
