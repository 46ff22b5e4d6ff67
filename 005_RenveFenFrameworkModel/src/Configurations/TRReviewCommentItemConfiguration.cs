/*
 * Maps the text entries of a review comment to tbl_TRReviewCommentItem. Each row belongs to one
 * TRReviewComment and holds a Sequence number and an nvarchar(max) Comment. The unique index on
 * (TRReviewCommentID, Sequence) requires entries within one comment to have distinct sequence
 * numbers.
 */
using System.Data.Entity.Migrations;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
    public class TRReviewCommentItemConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<TRReviewCommentItem>
    {
        public TRReviewCommentItemConfiguration() : this("dbo")
        {
        }

        public TRReviewCommentItemConfiguration(string schema)
        {
            ToTable("tbl_TRReviewCommentItem", schema);
            HasKey(x => x.TRReviewCommentItemID);

            Property(x => x.TRReviewCommentItemID).HasColumnName("TRReviewCommentItemID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.TRReviewCommentID).HasColumnName("TRReviewCommentID").HasColumnType("int").IsRequired();
            // If two entries of the same comment both keep Sequence 0, the second fails the unique
            // index on save, so entries need numbers such as 0, 1, 2.
            Property(x => x.Sequence).HasColumnName("Sequence").HasColumnType("int").IsRequired().HasDefaultSqlValue("0");
            Property(x => x.Comment).HasColumnName("Comment").HasColumnType("nvarchar(max)").IsRequired();

            // With cascade off, deleting a TRReviewComment that still has entries fails, so its
            // entries must be deleted first.
            HasRequired(a => a.TRReviewComment).WithMany(b => b.TRReviewCommentItem).HasForeignKey(c => c.TRReviewCommentID).WillCascadeOnDelete(false);

            HasIndex(x => new { x.TRReviewCommentID, x.Sequence }).HasName("IX_tbl_TRReviewCommentItem_Unique").IsUnique();
        }
    }
}
