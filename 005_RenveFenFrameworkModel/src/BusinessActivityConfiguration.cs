/*
 * Maps BusinessActivity to tbl_BusinessActivity and types each column. It ties CreatedByUserID and
 * ModifiedByUserID to required User rows, whose BusinessActivity_CreatedByUserID and
 * BusinessActivity_ModifiedByUserID collections list the activities back. Cascade delete is off on
 * both links, so deleting a user does not cascade to its activities.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Configuration;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Data.Utils;
namespace RenveFen.Framework.Model
{
  public class BusinessActivityConfiguration : EntityTypeConfiguration<BusinessActivity>
	{
		/// <summary>
		/// Takes the schema from the ApplicationSchema app setting.
		/// </summary>
		public BusinessActivityConfiguration():this(ConfigurationManager.AppSettings["ApplicationSchema"])
		{
		}

		public BusinessActivityConfiguration(string schema)
			:base()
		{
			ToTable("tbl_BusinessActivity", schema);
			
			//PK
			HasKey(x => x.BusinessActivityID);

			// Identity lets the database assign the key on insert, so a new entity's 0 is replaced
			// after saving.
			Property(x => x.BusinessActivityID).HasColumnName("BusinessActivityID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
			Property(x => x.ActivityName).HasColumnName("ActivityName").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
			Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
			// This is a plain datetime column, unlike the audit table's datetime2; the
			// constructor's DateTime.Now value fits its range.
			Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
			Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
			Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
			Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();
			
			//Relations
			HasRequired(a => a.CreatedByUser)
						.WithMany(b => b.BusinessActivity_CreatedByUserID)
						.HasForeignKey(c => c.CreatedByUserID)
						.WillCascadeOnDelete(false);
			//Relations
			HasRequired(a => a.ModifiedByUser)
						.WithMany(b => b.BusinessActivity_ModifiedByUserID)
						.HasForeignKey(c => c.ModifiedByUserID)
						.WillCascadeOnDelete(false);
		}
	}
}
