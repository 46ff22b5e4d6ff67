/*
 * Maps period inputs to the PeriodInput table for Entity Framework, in the carbonx schema unless
 * another schema is passed in. Each row records an activity amount and unit for one device in one
 * period, and both foreign keys are required.
 */
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    public class carbonx_PeriodInputConfiguration : EntityTypeConfiguration<carbonx_PeriodInput>
    {
        public carbonx_PeriodInputConfiguration()
            : this("carbonx")
        {
        }

        public carbonx_PeriodInputConfiguration(string schema)
        {
            ToTable("PeriodInput", schema);
            HasKey(x => x.Id);

            Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            // decimal(30,15) keeps 15 digits after the point and up to 15 before it, so 1234.5 is
            // stored as 1234.500000000000000.
            Property(x => x.ActivityAmount).HasColumnName("ActivityAmount").HasColumnType("decimal").IsRequired().HasPrecision(30, 15);
            Property(x => x.ActivityUnit).HasColumnName("ActivityUnit").HasColumnType("nvarchar").IsRequired().HasMaxLength(50);
            Property(x => x.DeviceId).HasColumnName("DeviceId").HasColumnType("int").IsRequired();
            Property(x => x.PeriodId).HasColumnName("PeriodId").HasColumnType("int").IsRequired();
            // GasType is the only nullable column, so a row may omit it.
            Property(x => x.GasType).HasColumnName("GasType").HasColumnType("int").IsOptional();

            HasRequired(a => a.carbonx_Device).WithMany(b => b.carbonx_PeriodInput).HasForeignKey(c => c.DeviceId).WillCascadeOnDelete(false);
            HasRequired(a => a.carbonx_Period).WithMany(b => b.carbonx_PeriodInput).HasForeignKey(c => c.PeriodId).WillCascadeOnDelete(false);
        }
    }
}
