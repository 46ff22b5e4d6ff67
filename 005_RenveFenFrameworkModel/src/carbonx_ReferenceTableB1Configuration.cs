/*
 * Maps carbonx_ReferenceTableB1 to the ReferenceTableB1 table in the given schema, "carbonx" by
 * default. The table has no relationships to other entities. Column settings repeat the entity's
 * length limits and add types and decimal precision.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Data.DTO.CarbonX;

namespace RenveFen.Framework.Model
{
	public class carbonx_ReferenceTableB1Configuration : EntityTypeConfiguration<carbonx_ReferenceTableB1>
    {
        public carbonx_ReferenceTableB1Configuration() : this("carbonx")
        {
        }
 
        public carbonx_ReferenceTableB1Configuration(string schema)
        {
            ToTable("ReferenceTableB1", schema);
            HasKey(x => x.Id);

            Property(x => x.Id).HasColumnName(@"Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.IPCCCode).HasColumnName(@"IPCCCode").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            Property(x => x.SourceCategoryActivity).HasColumnName(@"SourceCategoryActivity").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            Property(x => x.GasType).HasColumnName(@"GasType").HasColumnType("int").IsRequired();
            // Same 30,15 precision as the activity amounts: up to 15 digits on each side of the
            // decimal point.
            Property(x => x.Value).HasColumnName(@"Value").HasColumnType("decimal").IsRequired().HasPrecision(30,15);
            // Both flags map to nullable bit columns, which keeps null separate from false.
            Property(x => x.NoData).HasColumnName(@"NoData").HasColumnType("bit").IsOptional();
            Property(x => x.NotApplicable).HasColumnName(@"NotApplicable").HasColumnType("bit").IsOptional();
            Property(x => x.Units).HasColumnName(@"Units").HasColumnType("nvarchar").IsRequired().HasMaxLength(50);
            // The enum is saved by its numeric value. Renumbering CalculationLabel members would
            // change the meaning of stored rows.
            Property(x => x.CalculationLabel).HasColumnName(@"CalculationLabel").HasColumnType("int").IsRequired();
            Property(x => x.EffectiveDate).HasColumnName(@"EffectiveDate").HasColumnType("datetime2").IsRequired();
        }
    }
}
