/*
 * Maps N2O reference rows, each with a fuel name, an N2O value, its unit, an effective date and
 * three int classifiers, onto a SQL table through the Entity Framework 6 fluent API. The
 * parameterless constructor passes "carbonx" to the schema constructor, where the mapping lives.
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
    public class carbonx_ReferenceTableEFN2OConfiguration : EntityTypeConfiguration<carbonx_ReferenceTableEFN2O>
    {
        public carbonx_ReferenceTableEFN2OConfiguration()
            : this("carbonx")
        {
        }

        public carbonx_ReferenceTableEFN2OConfiguration(string schema)
        {
            ToTable("ReferenceTableEFN2O", schema);
            HasKey(x => x.Id);                    
            // Id is an identity key assigned by the database on insert.
            Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.Fuel).HasColumnName("Fuel").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            // N2O is a required decimal(30,15): at most 15 whole digits and 15 fractional digits.
            Property(x => x.N2O).HasColumnName("N2O").HasColumnType("decimal").IsRequired().HasPrecision(30, 15);
            Property(x => x.Unit).HasColumnName("Unit").HasColumnType("nvarchar").IsRequired().HasMaxLength(50);
            Property(x => x.EffectiveDate).HasColumnName("EffectiveDate").HasColumnType("datetime2").IsRequired();
            // The three int columns below are all required, so none of them can be NULL.
            Property(x => x.CalculationLabel).HasColumnName("CalculationLabel").HasColumnType("int").IsRequired();
            Property(x => x.StationaryOrMobile).HasColumnName("StationaryOrMobile").HasColumnType("int").IsRequired();
            Property(x => x.Tier).HasColumnName("Tier").HasColumnType("int").IsRequired();
        }
    }
}
