/*
 * Maps the carbonx_Activity entity onto the Activity table for Entity Framework 6 code-first:
 * column names, SQL types, required flags and the required link to its facility. These settings
 * take effect once, when an instance is added to a DbModelBuilder's configurations and the model
 * is built, not on each query.
 */
#pragma warning disable

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model;

namespace RenveFen.Framework.Model
{
    public class carbonx_ActivityConfiguration : EntityTypeConfiguration<carbonx_Activity>
    {
        /// <summary>
        /// Chains to the schema overload with "carbonx", so the default mapping targets
        /// carbonx.Activity.
        /// </summary>
        public carbonx_ActivityConfiguration() : this("carbonx")
        {
        }
        
        /// <summary>
        /// Every table and key setting below goes into the schema passed here, so the same mapping
        /// can be placed in another schema.
        /// </summary>
        public carbonx_ActivityConfiguration(string schema)
        {
			ToTable("Activity", schema);
			HasKey(x => x.Id);
        
			// Identity means the database assigns Id on insert, and EF reads the new value back
			// after SaveChanges, so an Id set before insert is not used.
			Property(x => x.Id).HasColumnName(@"Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
			Property(x => x.IPCCCode).HasColumnName(@"IPCCCode").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
			Property(x => x.ActivityStartDate).HasColumnName(@"ActivityStartDate").HasColumnType("datetime2").IsRequired();
			Property(x => x.Description).HasColumnName(@"Description").HasColumnType("nvarchar").IsRequired().HasMaxLength(200);
			// Precision 18 with scale 5 leaves 13 digits before the point, so 1234567890123.12345
			// is the largest shape that fits.
			Property(x => x.TotalCapacity).HasColumnName(@"TotalCapacity").HasColumnType("decimal").IsRequired().HasPrecision(18,5);
			Property(x => x.FacilityId).HasColumnName(@"FacilityId").HasColumnType("int").IsRequired();
			Property(x => x.ValidFrom).HasColumnName(@"ValidFrom").HasColumnType("datetime2").IsRequired();

			// Foreign keys
			HasRequired(a => a.carbonx_Facility).WithMany(b => b.carbonx_Activity).HasForeignKey(c => c.FacilityId).WillCascadeOnDelete(false); // FK_Activity_Facility
        }
    }
}
#pragma warning restore 1591
