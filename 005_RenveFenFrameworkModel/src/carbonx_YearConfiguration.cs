/*
 * Maps carbonx_Year to the Year table, in the carbonx schema unless another is passed. The mapping
 * has an identity key, explicit SQL types and precisions, and a required link to
 * carbonx_DataProvider.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Data.DTO.CarbonX;

namespace RenveFen.Framework.Model
{
    public class carbonx_YearConfiguration : EntityTypeConfiguration<carbonx_Year>
    {
        public carbonx_YearConfiguration() : this("carbonx")
        {
        }

        public carbonx_YearConfiguration(string schema)
        {
            ToTable("Year", schema);            
            HasKey(x => x.Id);            
            Property(x => x.Id).HasColumnName(@"Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // datetime2 covers the full System.DateTime range, so a date left at DateTime.MinValue
            // can still be saved.
            Property(x => x.StartDate).HasColumnName(@"StartDate").HasColumnType("datetime2").IsRequired();
            Property(x => x.EndDate).HasColumnName(@"EndDate").HasColumnType("datetime2").IsRequired();
            Property(x => x.Description).HasColumnName(@"Description").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            // Precision 18 with scale 6 allows 12 whole digits and 6 decimals, so a rate such as
            // 25.1234567 cannot keep its seventh decimal.
            Property(x => x.CarbonTaxRate).HasColumnName(@"CarbonTaxRate").HasColumnType("decimal").IsRequired().HasPrecision(18, 6);
            Property(x => x.DataProviderId).HasColumnName(@"DataProviderId").HasColumnType("int").IsRequired();
            // These five figures use precision 30 with scale 15, giving 15 whole digits and 15
            // decimals.
            Property(x => x.TradeExposureAllowance).HasColumnName(@"TradeExposureAllowance").HasColumnType("decimal").IsRequired().HasPrecision(30, 15);
            Property(x => x.Benchmark).HasColumnName(@"Benchmark").HasColumnType("decimal").IsRequired().HasPrecision(30, 15);
            Property(x => x.EmissionIntensity).HasColumnName(@"EmissionIntensity").HasColumnType("decimal").IsRequired().HasPrecision(30, 15);
            Property(x => x.CarbonBudgetAllowance).HasColumnName(@"CarbonBudgetAllowance").HasColumnType("decimal").IsRequired().HasPrecision(30, 15);
            Property(x => x.OffsetAllowance).HasColumnName(@"OffsetAllowance").HasColumnType("decimal").IsRequired().HasPrecision(30, 15);
            // The enum is persisted as its underlying int value.
            Property(x => x.CarbonTaxOutputChoice).HasColumnName(@"CarbonTaxOutputChoice").HasColumnType("int").IsRequired();
            // Deleting a data provider does not cascade to its years. Each year must point,
            // through DataProviderId, to an existing provider.
            HasRequired(a => a.carbonx_DataProvider).WithMany(b => b.carbonx_Year).HasForeignKey(c => c.DataProviderId).WillCascadeOnDelete(false); // FK_Year_DataProvider
        }    
    }
}
