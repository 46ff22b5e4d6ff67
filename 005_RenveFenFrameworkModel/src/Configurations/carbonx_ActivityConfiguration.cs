/*
 * Maps carbonx_Activity to the Activity table in the carbonx schema, which is used when no schema
 * is passed. An activity has an IPCC code, a description, a start date and a total capacity. Each
 * activity must belong to a facility, and the facility exposes its activities as a
 * carbonx_Activity collection.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    public class carbonx_ActivityConfiguration : EntityTypeConfiguration<carbonx_Activity>
    {
        public carbonx_ActivityConfiguration()
            : this("carbonx")
        {
        }

        public carbonx_ActivityConfiguration(string schema)
        {
            ToTable("Activity", schema);
            HasKey(x => x.Id);

            Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.IPCCCode).HasColumnName("IPCCCode").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            Property(x => x.ActivityStartDate).HasColumnName("ActivityStartDate").HasColumnType("datetime2").IsRequired();
            Property(x => x.Description).HasColumnName("Description").HasColumnType("nvarchar").IsRequired().HasMaxLength(200);
            // decimal(18,5) keeps 5 digits after the point and up to 13 before it, so
            // 1234567890123.12345 fits but 10000000000000 does not.
            Property(x => x.TotalCapacity).HasColumnName("TotalCapacity").HasColumnType("decimal").IsRequired().HasPrecision(18, 5);
            Property(x => x.FacilityId).HasColumnName("FacilityId").HasColumnType("int").IsRequired();
            // ValidFrom is datetime2 and uses GETDATE(), the server's local time, as its default
            // expression.
            Property(x => x.ValidFrom).HasColumnName("ValidFrom").HasColumnType("datetime2").IsRequired().HasDefaultSqlValue("GETDATE()");

            // Deleting a facility that still has activities is refused because the relationship
            // does not cascade.
            HasRequired(a => a.carbonx_Facility).WithMany(b => b.carbonx_Activity).HasForeignKey(c => c.FacilityId).WillCascadeOnDelete(false);
        }

    }
}
