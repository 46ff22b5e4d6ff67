/*
 * Maps carbonx_DeviceYearValues to the DeviceYearValues table and makes both its device and its
 * year required parents, each joined through its own id column with cascade delete off.
 */
#pragma warning disable

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model;

namespace RenveFen.Framework.Model
{
    public class carbonx_DeviceYearValuesConfiguration : EntityTypeConfiguration<carbonx_DeviceYearValues>
    {
        public carbonx_DeviceYearValuesConfiguration() : this("carbonx")
        {
        }
        
        public carbonx_DeviceYearValuesConfiguration(string schema)
        {
			ToTable("DeviceYearValues", schema);
			HasKey(x => x.Id);
        
			Property(x => x.Id).HasColumnName(@"Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
			Property(x => x.YearId).HasColumnName(@"YearId").HasColumnType("int").IsRequired();
			Property(x => x.DeviceId).HasColumnName(@"DeviceId").HasColumnType("int").IsRequired();
			Property(x => x.ReferenceTableNCVKey).HasColumnName(@"ReferenceTableNCVKey").HasColumnType("nvarchar").IsOptional().HasMaxLength(100);
			Property(x => x.ReferenceTableEFCO2Key).HasColumnName(@"ReferenceTableEFCO2Key").HasColumnType("nvarchar").IsOptional().HasMaxLength(100);
			Property(x => x.ReferenceTableEFCH4Key).HasColumnName(@"ReferenceTableEFCH4Key").HasColumnType("nvarchar").IsOptional().HasMaxLength(100);
			Property(x => x.ReferenceTableEFN2OKey).HasColumnName(@"ReferenceTableEFN2OKey").HasColumnType("nvarchar").IsOptional().HasMaxLength(100);
			// The enum gets an int column, and EF converts between the stored number and
			// CalculationLabel on read and write.
			Property(x => x.CalculationLabel).HasColumnName(@"CalculationLabel").HasColumnType("int").IsRequired();

			// Foreign keys
			HasRequired(a => a.carbonx_Device).WithMany(b => b.carbonx_DeviceYearValues).HasForeignKey(c => c.DeviceId).WillCascadeOnDelete(false); // FK_DeviceYearValues_Device
			// With cascade delete off on both relations, deleting a device or a year does not
			// remove these rows, so they have to be removed first. No unique index on DeviceId and
			// YearId together is declared here, so this configuration does not block two rows for
			// the same pair.
			HasRequired(a => a.carbonx_Year).WithMany(b => b.carbonx_DeviceYearValues).HasForeignKey(c => c.YearId).WillCascadeOnDelete(false); // FK_DeviceYearValues_Year
        }
    }
}
#pragma warning restore 1591
