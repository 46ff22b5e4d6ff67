/*
 * Maps review comments onto tbl_CalcReviewComment in the given schema, defaulting to dbo. Each
 * comment must point at a tax period, a calculation type and a calculation group, and may also
 * point at a calculation item and a calc header. None of these links cascades on delete, and a
 * five-column unique index allows only one comment row for each combination of those keys.
 */
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
	public class CalcReviewCommentConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<CalcReviewComment>
	{
		public CalcReviewCommentConfiguration() : this("dbo") { }
		public CalcReviewCommentConfiguration(string schema)
			: base()
		{
			ToTable("tbl_CalcReviewComment", schema);

			HasKey(x => x.Id);

			Property(x => x.Id).HasColumnName("CalcReviewCommentID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
			Property(x => x.TaxPeriodId).HasColumnName("TaxPeriodID").HasColumnType("int").IsRequired();
			Property(x => x.CalculationTypeId).HasColumnName("CalculationTypeID").HasColumnType("int").IsRequired();
			Property(x => x.CalculationGroupID).HasColumnName("CalculationGroupID").HasColumnType("int").IsRequired();
			Property(x => x.CalculationItemID).HasColumnName("CalculationItemID").HasColumnType("bigint").IsOptional();
			Property(x => x.IsClosed).HasColumnName("IsClosed").HasColumnType("bit").IsRequired().HasDefaultSqlValue("1");
			Property(x => x.ReviewedByUserID).HasColumnName("ReviewedByUserID").HasColumnType("int").IsOptional();
			Property(x => x.CalcHeaderId).HasColumnName("CalcHeaderId").HasColumnType("int").IsOptional();

			// CalcHeader and CalculationType use WithMany() with no collection, so those entities
			// have no navigation back to their comments. Because cascade is off, deleting a
			// referenced row fails while comments still point at it.
			HasOptional(a => a.CalcHeader).WithMany().HasForeignKey(c => c.CalcHeaderId).WillCascadeOnDelete(false);
			HasOptional(a => a.CalculationItem).WithMany(b => b.CalcReviewComment).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false);
			HasRequired(a => a.CalculationGroup).WithMany(b => b.CalcReviewComment).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false);
			HasRequired(a => a.CalculationType).WithMany().HasForeignKey(c => c.CalculationTypeId).WillCascadeOnDelete(false);
			HasRequired(a => a.TaxPeriod).WithMany(b => b.CalcReviewComment).HasForeignKey(c => c.TaxPeriodId).WillCascadeOnDelete(false);

			HasIndex(x => new { x.TaxPeriodId, x.CalculationTypeId }).HasName("IX_tbl_CalcReviewComment_TaxPeriod_CalculationType");

			// CalculationItemID and CalcHeaderId are nullable, and SQL Server's unique indexes
			// treat NULLs as equal. For example, two comments for period 5, type 2 and group 7
			// that both leave the item and the header null collide.
			HasIndex(x => new { x.TaxPeriodId, x.CalculationTypeId, x.CalculationGroupID, x.CalculationItemID, x.CalcHeaderId })
				.HasName("IX_tbl_CalcReviewComment_Unique").IsUnique();
		}
	}
}
