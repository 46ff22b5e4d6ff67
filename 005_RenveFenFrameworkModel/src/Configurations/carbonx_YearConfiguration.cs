/*
 * Maps carbonx_Year onto the Year table in the carbonx schema. Each row gives a year's date range,
 * description and carbon tax rate, several allowance and intensity figures and an output choice,
 * and links to a required data provider. Unlike the other configurations it derives directly from
 * EntityTypeConfiguration, so it takes none of the shared base mappings.
 */
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Data.DTO.CarbonX;

namespace RenveFen.Framework.Model.Configurations
{
    // Year
    public class carbonx_YearConfiguration : EntityTypeConfiguration<carbonx_Year>
    {
        /// <summary>
        /// Defaults to the carbonx schema rather than dbo, which keeps this table apart from the
        /// tbl_ tables.
        /// </summary>
        public carbonx_YearConfiguration() : this("carbonx")
        {
        }

        public carbonx_YearConfiguration(string schema)
        {
            this.ToTable("Year", schema);

            this.HasKey(x => x.Id);

            this.Property(x => x.Id)
                .HasColumnName($"Id")
                .HasColumnType("int")
                .IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            // datetime2 keeps the full range and precision of DateTime; nothing here requires
            // StartDate to fall before EndDate.
            this.Property(x => x.StartDate)
                .HasColumnName($"StartDate")
                .HasColumnType("datetime2")
                .IsRequired();

            this.Property(x => x.EndDate)
                .HasColumnName($"EndDate")
                .HasColumnType("datetime2")
                .IsRequired();

            this.Property(x => x.Description)
                .HasColumnName($"Description")
                .HasColumnType("nvarchar")
                .IsRequired()
                .HasMaxLength(100);

            // Precision 18 with scale 6 leaves 12 integer digits, so a rate of 120.5 is stored as
            // 120.500000.
            this.Property(x => x.CarbonTaxRate)
                .HasColumnName($"CarbonTaxRate")
                .HasColumnType("decimal")
                .IsRequired()
                .HasPrecision(18, 6);

            // Precision 30 with scale 15 splits into 15 integer and 15 fractional digits, with
            // default SQL text 0; the four columns after this one share that shape and default.
            this.Property(x => x.TradeExposureAllowance)
                .HasColumnName($"TradeExposureAllowance")
                .HasColumnType("decimal")
                .IsRequired()
                .HasPrecision(30, 15)
                .HasDefaultSqlValue($"0");

            this.Property(x => x.Benchmark)
                .HasColumnName($"Benchmark")
                .HasColumnType("decimal")
                .IsRequired()
                .HasPrecision(30, 15)
                .HasDefaultSqlValue($"0");

            this.Property(x => x.EmissionIntensity)
                .HasColumnName($"EmissionIntensity")
                .HasColumnType("decimal")
                .IsRequired()
                .HasPrecision(30, 15)
                .HasDefaultSqlValue($"0");

            this.Property(x => x.CarbonBudgetAllowance)
                .HasColumnName($"CarbonBudgetAllowance")
                .HasColumnType("decimal")
                .IsRequired()
                .HasPrecision(30, 15)
                .HasDefaultSqlValue($"0");

            this.Property(x => x.OffsetAllowance)
                .HasColumnName($"OffsetAllowance")
                .HasColumnType("decimal")
                .IsRequired()
                .HasPrecision(30, 15)
                .HasDefaultSqlValue($"0");

            // A required int whose default SQL text is 1.
            this.Property(x => x.CarbonTaxOutputChoice)
                .HasColumnName($"CarbonTaxOutputChoice")
                .HasColumnType("int")
                .IsRequired()
                .HasDefaultSqlValue($"1");

            // The provider key is required and its foreign key below has cascade delete off, so a
            // provider that still owns years cannot be deleted.
            this.Property(x => x.DataProviderId)
                .HasColumnName($"DataProviderId")
                .HasColumnType("int")
                .IsRequired();

            // Foreign keys
            this.HasRequired(a => a.carbonx_DataProvider)
                .WithMany(b => b.carbonx_Year)
                .HasForeignKey(c => c.DataProviderId)
                .WillCascadeOnDelete(false);
        }
    }
}
