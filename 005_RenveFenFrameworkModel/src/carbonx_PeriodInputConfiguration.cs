/*
 * Maps carbonx_PeriodInput to the PeriodInput table. It fixes the decimal precision of the amount
 * and ties each input to exactly one device and one period. Neither relationship cascades on
 * delete.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
	public class carbonx_PeriodInputConfiguration : EntityTypeConfiguration<carbonx_PeriodInput>
    {
        public carbonx_PeriodInputConfiguration() : this("carbonx")
        {
        }
 
        public carbonx_PeriodInputConfiguration(string schema)
        {
            ToTable("PeriodInput", schema);
            HasKey(x => x.Id);

            Property(x => x.Id).HasColumnName(@"Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // Precision 30 with scale 15 leaves 15 digits before and 15 after the decimal point.
            // For example, 1.0000000000000001 has 16 fractional digits and does not fit the
            // column's scale exactly.
            Property(x => x.ActivityAmount).HasColumnName(@"ActivityAmount").HasColumnType("decimal").IsRequired().HasPrecision(30,15);
            Property(x => x.ActivityUnit).HasColumnName(@"ActivityUnit").HasColumnType("nvarchar").IsRequired().HasMaxLength(50);
            Property(x => x.DeviceId).HasColumnName(@"DeviceId").HasColumnType("int").IsRequired();
            Property(x => x.PeriodId).HasColumnName(@"PeriodId").HasColumnType("int").IsRequired();
            // Optional int, which matches the nullable GasType on the entity.
            Property(x => x.GasType).HasColumnName(@"GasType").HasColumnType("int").IsOptional();

			// Each input needs an existing device. The device side exposes them through its
			// carbonx_PeriodInput collection.
			HasRequired(a => a.carbonx_Device)
     			.WithMany(b => b.carbonx_PeriodInput)
            	.HasForeignKey(c => c.DeviceId)
            	.WillCascadeOnDelete(false);

			// Deleting a period does not remove its inputs, because cascade is off.
			HasRequired(a => a.carbonx_Period)
     			.WithMany(b => b.carbonx_PeriodInput)
            	.HasForeignKey(c => c.PeriodId)
            	.WillCascadeOnDelete(false);
        }
    }
}
