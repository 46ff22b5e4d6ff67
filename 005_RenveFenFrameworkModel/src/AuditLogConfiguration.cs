/*
 * Maps AuditLog to the AuditLog table for Entity Framework, fixing each column's name, SQL type,
 * required flag and length to match the entity's annotations.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Configuration;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Data.Utils;
namespace RenveFen.Framework.Model
{
  public class AuditLogConfiguration : EntityTypeConfiguration<AuditLog>
	{
		/// <summary>
		/// Reads the schema from the ApplicationSchema app setting and hands it to the schema
		/// constructor.
		/// </summary>
		public AuditLogConfiguration():this(ConfigurationManager.AppSettings["ApplicationSchema"])
		{
		}

		public AuditLogConfiguration(string schema)
			:base()
		{
			ToTable("AuditLog", schema);
			
			//PK
			HasKey(x => x.AuditId);

			// With DatabaseGeneratedOption.None the database never generates the key, so the Guid
			// set in the AuditLog constructor is the value stored.
			Property(x => x.AuditId).HasColumnName("AuditId").HasColumnType("uniqueidentifier").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
			Property(x => x.EntityType).HasColumnName("EntityType").HasColumnType("nvarchar").IsRequired().HasMaxLength(500);
			Property(x => x.AuditData).HasColumnName("AuditData").HasColumnType("nvarchar(max)").IsRequired();
			// A datetime2 column can hold DateTime.MinValue, the value of an unset AuditDate,
			// whereas a datetime column starts at 1753.
			Property(x => x.AuditDate).HasColumnName("AuditDate").HasColumnType("datetime2").IsRequired();
			Property(x => x.UserData).HasColumnName("UserData").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
			Property(x => x.TablePK).HasColumnName("TablePK").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
			Property(x => x.TransactionId).HasColumnName("TransactionId").HasColumnType("nvarchar").IsRequired().HasMaxLength(500);
			Property(x => x.Description).HasColumnName("Description").HasColumnType("nvarchar").IsRequired().HasMaxLength(500);
		}
	}
}
