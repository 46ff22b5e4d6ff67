/*
 * Maps comment items onto tbl_CalcReviewCommentItem. Each item must belong to one
 * CalcReviewComment and is reached through that comment's CalcReviewCommentItem collection, and
 * the unique index keeps Sequence distinct within each comment.
 */
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
	public class CalcReviewCommentItemConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<CalcReviewCommentItem>
	{
		public CalcReviewCommentItemConfiguration() : this("dbo") { }
		public CalcReviewCommentItemConfiguration(string schema)
			: base()
		{
			ToTable("tbl_CalcReviewCommentItem", schema);

			HasKey(x => x.Id);

			Property(x => x.Id).HasColumnName("CalcReviewCommentItemID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
			Property(x => x.CalcReviewCommentId).HasColumnName("CalcReviewCommentID").HasColumnType("int").IsRequired();
			Property(x => x.Sequence).HasColumnName("Sequence").HasColumnType("int").IsRequired().HasDefaultSqlValue("0");
			Property(x => x.Comment).HasColumnName("Comment").HasColumnType("nvarchar(max)").IsRequired();
			Property(x => x.Source).HasColumnName("Source").HasColumnType("nvarchar").IsOptional();

			// Cascade is off, so a CalcReviewComment's items have to be deleted before the comment
			// itself can be deleted.
			HasRequired(a => a.CalcReviewComment).WithMany(b => b.CalcReviewCommentItem).HasForeignKey(c => c.CalcReviewCommentId).WillCascadeOnDelete(false);

			// Sequence is an ordinary int that is written on insert. Two new items for the same
			// comment that both keep the value 0 therefore violate this index, so callers must
			// number them.
			HasIndex(x => new { x.CalcReviewCommentId, x.Sequence }).HasName("IX_tbl_CalcReviewCommentItem_Unique").IsUnique();
		}
	}
}
