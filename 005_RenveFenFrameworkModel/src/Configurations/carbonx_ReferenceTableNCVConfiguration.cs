/*
 * Maps NCV reference rows onto a SQL table with the Entity Framework 6 fluent API: each row gives
 * a fuel, an NCV value and unit, an optional density with its unit, optional lower and upper
 * limits, an effective date and required label, stationary-or-mobile and tier ints. The
 * parameterless constructor passes "carbonx" as the schema.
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
    public class carbonx_ReferenceTableNCVConfiguration : EntityTypeConfiguration<carbonx_ReferenceTableNCV>
    {
        public carbonx_ReferenceTableNCVConfiguration()
            : this("carbonx")
        {
        }

        public carbonx_ReferenceTableNCVConfiguration(string schema)
        {
            ToTable("ReferenceTableNCV", schema);
            HasKey(x => x.Id);                    
            // The database assigns Id as an identity value on insert.
            Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.Fuel).HasColumnName("Fuel").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            // NCV is a required decimal(30,15), holding up to 15 digits on each side of the
            // decimal point.
            Property(x => x.NCV).HasColumnName("NCV").HasColumnType("decimal").IsRequired().HasPrecision(30, 15);
            Property(x => x.Unit).HasColumnName("Unit").HasColumnType("nvarchar").IsRequired().HasMaxLength(50);
            // Density and DensityUnit are each nullable on their own; the mapping does not require
            // them to be set together.
            Property(x => x.Density).HasColumnName("Density").HasColumnType("decimal").IsOptional().HasPrecision(30, 15);
            Property(x => x.DensityUnit).HasColumnName("DensityUnit").HasColumnType("nvarchar").IsOptional().HasMaxLength(50);
            Property(x => x.EffectiveDate).HasColumnName("EffectiveDate").HasColumnType("datetime2").IsRequired();
            Property(x => x.CalculationLabel).HasColumnName("CalculationLabel").HasColumnType("int").IsRequired();
            Property(x => x.StationaryOrMobile).HasColumnName("StationaryOrMobile").HasColumnType("int").IsRequired();
            Property(x => x.Tier).HasColumnName("Tier").HasColumnType("int").IsRequired();
            // LowerLimit and UpperLimit are nullable decimal(30,15) columns, and the mapping sets
            // no ordering between them.
            Property(x => x.LowerLimit).HasColumnName("LowerLimit").HasColumnType("decimal").IsOptional().HasPrecision(30, 15);
            Property(x => x.UpperLimit).HasColumnName("UpperLimit").HasColumnType("decimal").IsOptional().HasPrecision(30, 15);
        }
    }
}
