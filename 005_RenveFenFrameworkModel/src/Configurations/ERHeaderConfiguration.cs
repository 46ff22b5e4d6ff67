/*
 * Maps ERHeader to tbl_ERHeader with the Entity Framework fluent API, in dbo unless another schema
 * is passed. Each header links an origin and a destination currency, and a unique index allows one
 * header per ordered pair, so 1→2 and 2→1 can both exist.
 */
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations {

public class ERHeaderConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<ERHeader> {
    public ERHeaderConfiguration() : this("dbo") {
    }

    public ERHeaderConfiguration(string schema) {
      ToTable("tbl_ERHeader", schema);
      HasKey(x => x.ERHeaderID);

      Property(x => x.ERHeaderID).HasColumnName("ERHeaderID").HasColumnType("int").IsRequired()
        .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
      Property(x => x.OriginCurrencyID).HasColumnName("OriginCurrencyID").HasColumnType("int").IsRequired();
      Property(x => x.DestinationCurrencyID).HasColumnName("DestinationCurrencyID").HasColumnType("int").IsRequired();
      // Cascade delete is off on both currency links, so a currency cannot be deleted while any
      // header still references it.
      HasRequired(a => a.DestinationCurrency).WithMany(b => b.ERHeader_DestinationCurrencyID).HasForeignKey(c => c.DestinationCurrencyID).WillCascadeOnDelete(false);
      HasRequired(a => a.OriginCurrency).WithMany(b => b.ERHeader_OriginCurrencyID).HasForeignKey(c => c.OriginCurrencyID).WillCascadeOnDelete(false);

      // The unique index leads with OriginCurrencyID, so this index serves filters on the
      // destination alone.
      HasIndex(x => x.DestinationCurrencyID).HasName("IX_tbl_ERHeader_DestinationCurrencyID");
      HasIndex(x => new { x.OriginCurrencyID, x.DestinationCurrencyID }).HasName("IX_tbl_ERHeader_Unique").IsUnique(true);
    }
  }
}
