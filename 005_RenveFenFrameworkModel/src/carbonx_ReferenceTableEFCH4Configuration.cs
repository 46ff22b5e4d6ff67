/*
 * Maps carbonx_ReferenceTableEFCH4 to the ReferenceTableEFCH4 table. It stores the three enum
 * properties as int columns and the factor as a fixed-precision decimal. No foreign keys are
 * configured.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Data.DTO.CarbonX;

namespace RenveFen.Framework.Model
{
	public class carbonx_ReferenceTableEFCH4Configuration : EntityTypeConfiguration<carbonx_ReferenceTableEFCH4>
    {
        public carbonx_ReferenceTableEFCH4Configuration() : this("carbonx")
        {
        }
 
        public carbonx_ReferenceTableEFCH4Configuration(string schema)
        {
            ToTable("ReferenceTableEFCH4", schema);
            HasKey(x => x.Id);

            Property(x => x.Id).HasColumnName(@"Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.Fuel).HasColumnName(@"Fuel").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            // Values must fit decimal(30,15).
            Property(x => x.CH4).HasColumnName(@"CH4").HasColumnType("decimal").IsRequired().HasPrecision(30,15);
            Property(x => x.Unit).HasColumnName(@"Unit").HasColumnType("nvarchar").IsRequired().HasMaxLength(50);
            Property(x => x.EffectiveDate).HasColumnName(@"EffectiveDate").HasColumnType("datetime2").IsRequired();
            Property(x => x.CalculationLabel).HasColumnName(@"CalculationLabel").HasColumnType("int").IsRequired();
            // The enum is stored by number. If the constructor default is left unchanged, the
            // stored value is whatever number Stationary has.
            Property(x => x.StationaryOrMobile).HasColumnName(@"StationaryOrMobile").HasColumnType("int").IsRequired();
            // All three enum columns are required, so a row always carries a label, a kind and a
            // tier.
            Property(x => x.Tier).HasColumnName(@"Tier").HasColumnType("int").IsRequired();
        }
    }
}
