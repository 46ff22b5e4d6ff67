/*
 * Maps the IPCC code reference entity onto a SQL table through the Entity Framework 6 fluent API.
 * Each row carries code, category and activity text, a threshold, seven optional section
 * allowances plus a maximum, an effective date and two required int classifiers. The parameterless
 * constructor supplies the "carbonx" schema to the schema constructor, where all the mapping
 * happens.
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
    public class carbonx_ReferenceTableIPCCCodesConfiguration : EntityTypeConfiguration<carbonx_ReferenceTableIPCCCodes>
    {
        public carbonx_ReferenceTableIPCCCodesConfiguration()
            : this("carbonx")
        {
        }

        public carbonx_ReferenceTableIPCCCodesConfiguration(string schema)
        {
            ToTable("ReferenceTableIPCCCodes", schema);
            HasKey(x => x.Id);                    
            // Identity key generated by the database on insert.
            Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.IPCCCode).HasColumnName("IPCCCode").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            Property(x => x.Category).HasColumnName("Category").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            // Activity allows 200 characters, twice the limit of IPCCCode and Category.
            Property(x => x.Activity).HasColumnName("Activity").HasColumnType("nvarchar").IsRequired().HasMaxLength(200);
            // Industry and IndustryActivity are the only optional string columns here; a null
            // value is stored as NULL.
            Property(x => x.Industry).HasColumnName("Industry").HasColumnType("nvarchar").IsOptional().HasMaxLength(200);
            Property(x => x.IndustryActivity).HasColumnName("IndustryActivity").HasColumnType("nvarchar").IsOptional().HasMaxLength(200);
            // The threshold text is required, while its numeric amount and unit below are
            // nullable, so a row can state a threshold in words alone.
            Property(x => x.ThresholdDescription).HasColumnName("ThresholdDescription").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            Property(x => x.ThresholdNumericAmount).HasColumnName("ThresholdNumericAmount").HasColumnType("decimal").IsOptional().HasPrecision(30, 15);
            // ThresholdUnit is stored as a nullable int.
            Property(x => x.ThresholdUnit).HasColumnName("ThresholdUnit").HasColumnType("int").IsOptional();
            // Each of the seven section allowance columns here and MaximumAllowance is a nullable
            // decimal(30,15), so a missing allowance stays NULL rather than becoming 0.
            Property(x => x.AllowanceSection7).HasColumnName("AllowanceSection7").HasColumnType("decimal").IsOptional().HasPrecision(30, 15);
            Property(x => x.AllowanceSection8).HasColumnName("AllowanceSection8").HasColumnType("decimal").IsOptional().HasPrecision(30, 15);
            Property(x => x.AllowanceSection9).HasColumnName("AllowanceSection9").HasColumnType("decimal").IsOptional().HasPrecision(30, 15);
            Property(x => x.AllowanceSection10).HasColumnName("AllowanceSection10").HasColumnType("decimal").IsOptional().HasPrecision(30, 15);
            Property(x => x.AllowanceSection11).HasColumnName("AllowanceSection11").HasColumnType("decimal").IsOptional().HasPrecision(30, 15);
            Property(x => x.AllowanceSection12).HasColumnName("AllowanceSection12").HasColumnType("decimal").IsOptional().HasPrecision(30, 15);
            Property(x => x.AllowanceSection13).HasColumnName("AllowanceSection13").HasColumnType("decimal").IsOptional().HasPrecision(30, 15);
            Property(x => x.MaximumAllowance).HasColumnName("MaximumAllowance").HasColumnType("decimal").IsOptional().HasPrecision(30, 15);
            // datetime2 stores the full DateTime range, including dates before 1753.
            Property(x => x.EffectiveDate).HasColumnName("EffectiveDate").HasColumnType("datetime2").IsRequired();
            // CalculationType and CalculationLabel are both required ints, so every row needs a
            // value for each.
            Property(x => x.CalculationType).HasColumnName("CalculationType").HasColumnType("int").IsRequired();
            Property(x => x.CalculationLabel).HasColumnName("CalculationLabel").HasColumnType("int").IsRequired();
        }
    }
}
