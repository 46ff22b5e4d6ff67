/*
 * Maps carbonx_Device to the Device table, in the carbonx schema by default, and declares its
 * required link to carbonx_Activity through ActivityId without cascading deletes from the
 * activity.
 */
#pragma warning disable

using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model;

namespace RenveFen.Framework.Model
{
    public class carbonx_DeviceConfiguration : EntityTypeConfiguration<carbonx_Device>
    {
        public carbonx_DeviceConfiguration() : this("carbonx")
        {
        }
        
        public carbonx_DeviceConfiguration(string schema)
        {
			ToTable("Device", schema);
			HasKey(x => x.Id);
        
			Property(x => x.Id).HasColumnName(@"Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
			Property(x => x.Name).HasColumnName(@"Name").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
			Property(x => x.Type).HasColumnName(@"Type").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
			Property(x => x.NumberOfDevices).HasColumnName(@"NumberOfDevices").HasColumnType("int").IsRequired();
			// Comment is the one optional column here, so it may be NULL while Name and Type must
			// hold at least an empty string.
			Property(x => x.Comment).HasColumnName(@"Comment").HasColumnType("nvarchar").IsOptional().HasMaxLength(200);
			Property(x => x.ActivityId).HasColumnName(@"ActivityId").HasColumnType("int").IsRequired();
			// datetime2 covers the full DateTime range, so the DateTime.Now default from the
			// constructor, and even DateTime.MinValue, fit without overflow.
			Property(x => x.ValidFrom).HasColumnName(@"ValidFrom").HasColumnType("datetime2").IsRequired();

			// Foreign keys
			HasRequired(a => a.carbonx_Activity).WithMany(b => b.carbonx_Device).HasForeignKey(c => c.ActivityId).WillCascadeOnDelete(false); // FK_Device_Activity
        }
    }
}
#pragma warning restore 1591
