/*
 * Maps the device entity to the Device table for Entity Framework, in the carbonx schema unless
 * another schema is passed in. The required ActivityId column ties each device to exactly one
 * activity.
 */
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
    public class carbonx_DeviceConfiguration : EntityTypeConfiguration<carbonx_Device>
    {
        public carbonx_DeviceConfiguration()
            : this("carbonx")
        {
        }

        public carbonx_DeviceConfiguration(string schema)
        {
            ToTable("Device", schema);
            HasKey(x => x.Id);

            Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.Name).HasColumnName("Name").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            Property(x => x.Type).HasColumnName("Type").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            Property(x => x.NumberOfDevices).HasColumnName("NumberOfDevices").HasColumnType("int").IsRequired();
            // Comment is the only column here that may be null, and it allows up to 200
            // characters.
            Property(x => x.Comment).HasColumnName("Comment").HasColumnType("nvarchar").IsOptional().HasMaxLength(200);
            Property(x => x.ActivityId).HasColumnName("ActivityId").HasColumnType("int").IsRequired();
            Property(x => x.ValidFrom).HasColumnName("ValidFrom").HasColumnType("datetime2").IsRequired().HasDefaultSqlValue("GETDATE()");

            // This link is required and does not cascade. A device cannot be saved without an
            // activity, and the database blocks deleting an activity while devices still reference
            // it.
            HasRequired(a => a.carbonx_Activity).WithMany(b => b.carbonx_Device).HasForeignKey(c => c.ActivityId).WillCascadeOnDelete(false);
        }
    }
}
