/*
 * Maps CO2 reference rows, each with a fuel name, a CO2 value, its unit, an effective date and
 * three int classifiers, onto a SQL table through the Entity Framework 6 fluent API. The
 * parameterless constructor supplies "carbonx" as the schema to the second constructor.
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
    public class carbonx_ReferenceTableEFCO2Configuration : EntityTypeConfiguration<carbonx_ReferenceTableEFCO2>
    {
        public carbonx_ReferenceTableEFCO2Configuration()
            : this("carbonx")
        {
        }

        public carbonx_ReferenceTableEFCO2Configuration(string schema)
        {
            ToTable("ReferenceTableEFCO2", schema);
            HasKey(x => x.Id);                    
            // The database generates Id as an identity value when a row is inserted.
            Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.Fuel).HasColumnName("Fuel").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            // The CO2 value is a required decimal with 15 digits before and 15 after the decimal
            // point.
            Property(x => x.CO2).HasColumnName("CO2").HasColumnType("decimal").IsRequired().HasPrecision(30, 15);
            Property(x => x.Unit).HasColumnName("Unit").HasColumnType("nvarchar").IsRequired().HasMaxLength(50);
            Property(x => x.EffectiveDate).HasColumnName("EffectiveDate").HasColumnType("datetime2").IsRequired();
            // CalculationLabel, StationaryOrMobile and Tier are non-nullable int columns, so each
            // row needs all three.
            Property(x => x.CalculationLabel).HasColumnName("CalculationLabel").HasColumnType("int").IsRequired();
            Property(x => x.StationaryOrMobile).HasColumnName("StationaryOrMobile").HasColumnType("int").IsRequired();
            Property(x => x.Tier).HasColumnName("Tier").HasColumnType("int").IsRequired();
        }
    }
}
