/*
 * Maps CalcComment to tbl_CalcComment, setting each column's name, SQL type and whether it allows
 * null. It then links the entity to CalcHeader and CalculationItem as optional parents.
 * CalculationGroup, CalculationType, TaxPeriod and two User rows are linked as required parents.
 * Every one of these links has cascade delete turned off.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Configuration;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Data.Utils;
namespace RenveFen.Framework.Model
{
  public class CalcCommentConfiguration : EntityTypeConfiguration<CalcComment>
	{
		/// <summary>
		/// Reads the schema name from the ApplicationSchema app setting before delegating.
		/// </summary>
		public CalcCommentConfiguration():this(ConfigurationManager.AppSettings["ApplicationSchema"])
		{
		}

		/// <summary>
		/// The relations declared after the columns map CreatedByUserID and ModifiedByUserID to
		/// separate User collections, so the two user links stay distinct.
		/// </summary>
		public CalcCommentConfiguration(string schema)
			:base()
		{
			ToTable("tbl_CalcComment", schema);
			
			//PK
			HasKey(x => x.CalcCommentID);

			// A bigint identity column matches the long key, and the database assigns it on
			// insert.
			Property(x => x.CalcCommentID).HasColumnName("CalcCommentID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
			Property(x => x.TaxPeriodID).HasColumnName("TaxPeriodID").HasColumnType("int").IsRequired();
			Property(x => x.CalculationTypeID).HasColumnName("CalculationTypeID").HasColumnType("int").IsRequired();
			Property(x => x.CalculationGroupID).HasColumnName("CalculationGroupID").HasColumnType("int").IsRequired();
			// IsOptional makes the column nullable, matching long? and the optional
			// CalculationItem relation.
			Property(x => x.CalculationItemID).HasColumnName("CalculationItemID").HasColumnType("bigint").IsOptional();
			// An nvarchar(max) column carries no length limit, so no HasMaxLength is applied.
			Property(x => x.Comment).HasColumnName("Comment").HasColumnType("nvarchar(max)").IsRequired();
			Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
			Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
			Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
			Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
			Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();
			// This nullable int pairs with the optional CalcHeader relation below; a comment
			// without a header stores NULL.
			Property(x => x.CalcHeaderId).HasColumnName("CalcHeaderId").HasColumnType("int").IsOptional();
			
			//Relations
			HasOptional(a => a.CalcHeader)
						.WithMany(b => b.CalcComment)
						.HasForeignKey(c => c.CalcHeaderId)
						.WillCascadeOnDelete(false);
			//Relations
			HasOptional(a => a.CalculationItem)
						.WithMany(b => b.CalcComment)
						.HasForeignKey(c => c.CalculationItemID)
						.WillCascadeOnDelete(false);
			//Relations
			HasRequired(a => a.CalculationGroup)
						.WithMany(b => b.CalcComment)
						.HasForeignKey(c => c.CalculationGroupID)
						.WillCascadeOnDelete(false);
			//Relations
			HasRequired(a => a.CalculationType)
						.WithMany(b => b.CalcComment)
						.HasForeignKey(c => c.CalculationTypeID)
						.WillCascadeOnDelete(false);
			//Relations
			HasRequired(a => a.CreatedByUser)
						.WithMany(b => b.CalcComment_CreatedByUserID)
						.HasForeignKey(c => c.CreatedByUserID)
						.WillCascadeOnDelete(false);
			//Relations
			HasRequired(a => a.ModifiedByUser)
						.WithMany(b => b.CalcComment_ModifiedByUserID)
						.HasForeignKey(c => c.ModifiedByUserID)
						.WillCascadeOnDelete(false);
			//Relations
			HasRequired(a => a.TaxPeriod)
						.WithMany(b => b.CalcComment)
						.HasForeignKey(c => c.TaxPeriodID)
						.WillCascadeOnDelete(false);
		}
	}
}
