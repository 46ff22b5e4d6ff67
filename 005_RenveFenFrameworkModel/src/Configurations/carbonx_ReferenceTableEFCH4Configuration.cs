/*
 * Maps reference rows holding a fuel name, a CH4 value, its unit, an effective date and three int
 * classifiers onto a SQL table via the Entity Framework 6 fluent API. The parameterless
 * constructor passes "carbonx" to the schema constructor, which does all the mapping.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration;
using Audit.EntityFramework;
using Audit.EntityFramework.ConfigurationApi;
using RenveFen.Framework.Model.Entities;
using RenveFen.Data.DTO.CarbonX;

namespace RenveFen.Framework.Model.Configurations
{
    public class carbonx_ReferenceTableEFCH4Configuration : EntityTypeConfiguration<carbonx_ReferenceTableEFCH4>
    {
        public carbonx_ReferenceTableEFCH4Configuration()
            : this("carbonx")
        {
        }

        public carbonx_ReferenceTableEFCH4Configuration(string schema)
        {
            ToTable("ReferenceTableEFCH4", schema);
            HasKey(x => x.Id);                    
            // Id is an identity column filled by the database on insert.
            Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.Fuel).HasColumnName("Fuel").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            // decimal(30,15) keeps 15 integer and 15 fractional digits; for example, 123.456 is
            // stored as 123.456000000000000.
            Property(x => x.CH4).HasColumnName("CH4").HasColumnType("decimal").IsRequired().HasPrecision(30, 15);
            Property(x => x.Unit).HasColumnName("Unit").HasColumnType("nvarchar").IsRequired().HasMaxLength(50);
            Property(x => x.EffectiveDate).HasColumnName("EffectiveDate").HasColumnType("datetime2").IsRequired();
            Property(x => x.CalculationLabel).HasColumnName("CalculationLabel").HasColumnType("int").IsRequired();
            // StationaryOrMobile and Tier are required int columns, so every row must carry both
            // alongside CalculationLabel.
            Property(x => x.StationaryOrMobile).HasColumnName("StationaryOrMobile").HasColumnType("int").IsRequired();
            Property(x => x.Tier).HasColumnName("Tier").HasColumnType("int").IsRequired();
        }
    }
}
