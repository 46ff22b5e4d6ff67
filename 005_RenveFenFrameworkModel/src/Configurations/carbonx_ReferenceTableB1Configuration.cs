/*
 * Maps the reference entity onto a SQL table with the Entity Framework 6 fluent API, fixing its
 * table name, key, column names, SQL types, nullability, string lengths and decimal precision. The
 * parameterless constructor delegates to the schema-taking one, so both apply the same mapping and
 * differ only in schema.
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
    public class carbonx_ReferenceTableB1Configuration : EntityTypeConfiguration<carbonx_ReferenceTableB1>
    {
        /// <summary>
        /// Defaults to the "carbonx" schema, so the table resolves to carbonx.ReferenceTableB1.
        /// </summary>
        public carbonx_ReferenceTableB1Configuration()
            : this("carbonx")
        {
        }

        public carbonx_ReferenceTableB1Configuration(string schema)
        {
            ToTable("ReferenceTableB1", schema);
            HasKey(x => x.Id);                    
            // Identity column: the database assigns Id on insert.
            Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.IPCCCode).HasColumnName("IPCCCode").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            Property(x => x.SourceCategoryActivity).HasColumnName("SourceCategoryActivity").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            Property(x => x.GasType).HasColumnName("GasType").HasColumnType("int").IsRequired();
            // Precision 30 with scale 15 allows up to 15 digits on each side of the decimal point.
            Property(x => x.Value).HasColumnName("Value").HasColumnType("decimal").IsRequired().HasPrecision(30, 15);
            // An optional bit maps to a nullable column, so NoData and NotApplicable each hold
            // true, false or null.
            Property(x => x.NoData).HasColumnName("NoData").HasColumnType("bit").IsOptional();
            Property(x => x.NotApplicable).HasColumnName("NotApplicable").HasColumnType("bit").IsOptional();
            Property(x => x.Units).HasColumnName("Units").HasColumnType("nvarchar").IsRequired().HasMaxLength(50);
            Property(x => x.CalculationLabel).HasColumnName("CalculationLabel").HasColumnType("int").IsRequired();
            // datetime2 also stores dates before 1753, such as an unset DateTime, which a datetime
            // column would reject.
            Property(x => x.EffectiveDate).HasColumnName("EffectiveDate").HasColumnType("datetime2").IsRequired();
        }
    }
}
