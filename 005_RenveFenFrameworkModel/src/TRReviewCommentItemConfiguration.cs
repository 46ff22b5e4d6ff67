/*
 * Maps comment items onto tbl_TRReviewCommentItem through Entity Framework fluent configuration,
 * using "dbo" unless another schema is given. Each item belongs to one review comment and carries
 * a sequence number, its text and audit fields. All three relationships are required and none
 * cascades on delete.
 */
using RenveFen.Framework.Model;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model
{
    public class TRReviewCommentItemConfiguration : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<TRReviewCommentItem>
    {
        public TRReviewCommentItemConfiguration()
            : this("dbo")
        {
        }

        public TRReviewCommentItemConfiguration(string schema)
        {
            ToTable("tbl_TRReviewCommentItem", schema);
            // Item keys are bigint identities, even though the parent comment key they reference
            // is an int.
            HasKey(x => x.TRReviewCommentItemID).Property(x => x.TRReviewCommentItemID).HasColumnName("TRReviewCommentItemID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // This column is int to match the key type of tbl_TRReviewComment.
            Property(x => x.TRReviewCommentID).HasColumnName("TRReviewCommentID").HasColumnType("int").IsRequired();
            // The mapping makes Sequence required only; no uniqueness rule or ordering is
            // configured for it here.
            Property(x => x.Sequence).HasColumnName("Sequence").HasColumnType("int").IsRequired();
            // The nvarchar(max) type puts no length limit on the text, and IsRequired makes the
            // column NOT NULL, so a null comment fails on save.
            Property(x => x.Comment).HasColumnName("Comment").HasColumnType("nvarchar(max)").IsRequired();
            Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();

            // Foreign keys
            HasRequired(a => a.CreatedByUser).WithMany(b => b.TRReviewCommentItem_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false);  // FK_tbl_TRReviewCommentItem_tbl_User_Created
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.TRReviewCommentItem_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false);  // FK_tbl_TRReviewCommentItem_tbl_User_Modified
            // Since cascade is off, a review comment with items cannot be deleted until its items
            // are deleted first.
            HasRequired(a => a.TRReviewComment).WithMany(b => b.TRReviewCommentItem).HasForeignKey(c => c.TRReviewCommentID).WillCascadeOnDelete(false);  // FK_tbl_TRReviewCommentItem_tbl_TRReviewComment
        }
    }
}
