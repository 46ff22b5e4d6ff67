/*
 * Maps per-device, per-year values to the DeviceYearValues table for Entity Framework, in the
 * carbonx schema unless another schema is passed in. Each row needs both a device and a year,
 * through the required DeviceId and YearId keys. A row also holds a required CalculationLabel
 * integer and four optional reference-table key strings.
 */
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    public class carbonx_DeviceYearValuesConfiguration : EntityTypeConfiguration<carbonx_DeviceYearValues>
    {
        public carbonx_DeviceYearValuesConfiguration()
            : this("carbonx")
        {
        }

        public carbonx_DeviceYearValuesConfiguration(string schema)
        {
            ToTable("DeviceYearValues", schema);
            HasKey(x => x.Id);

            Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.YearId).HasColumnName("YearId").HasColumnType("int").IsRequired();
            Property(x => x.DeviceId).HasColumnName("DeviceId").HasColumnType("int").IsRequired();
            Property(x => x.CalculationLabel).HasColumnName("CalculationLabel").HasColumnType("int").IsRequired();
            // The four reference keys are nullable strings of up to 100 characters, so a row may
            // leave any or all of them null.
            Property(x => x.ReferenceTableNCVKey).HasColumnName("ReferenceTableNCVKey").HasColumnType("nvarchar").IsOptional().HasMaxLength(100);
            Property(x => x.ReferenceTableEFCO2Key).HasColumnName("ReferenceTableEFCO2Key").HasColumnType("nvarchar").IsOptional().HasMaxLength(100);
            Property(x => x.ReferenceTableEFCH4Key).HasColumnName("ReferenceTableEFCH4Key").HasColumnType("nvarchar").IsOptional().HasMaxLength(100);
            Property(x => x.ReferenceTableEFN2OKey).HasColumnName("ReferenceTableEFN2OKey").HasColumnType("nvarchar").IsOptional().HasMaxLength(100);

            // Both links are required and do not cascade. Deleting a device or a year that still
            // has rows here fails instead of removing those rows.
            HasRequired(a => a.carbonx_Device).WithMany(b => b.carbonx_DeviceYearValues).HasForeignKey(c => c.DeviceId).WillCascadeOnDelete(false);
            HasRequired(a => a.carbonx_Year).WithMany(b => b.carbonx_DeviceYearValues).HasForeignKey(c => c.YearId).WillCascadeOnDelete(false);
        }
    }
}
