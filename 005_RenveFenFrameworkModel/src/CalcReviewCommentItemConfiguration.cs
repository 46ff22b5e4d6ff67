/*
 * Maps CalcReviewCommentItem to table tbl_CalcReviewCommentItem in the given schema, or "dbo" by
 * default, with a bigint identity key. Each item must point to one parent CalcReviewComment and to
 * a creating and a modifying User, and none of these links cascade on delete.
 */
using System.Data.Entity.ModelConfiguration;
namespace RenveFen.Framework.Model
{
    public class CalcReviewCommentItemConfiguration : EntityTypeConfiguration<CalcReviewCommentItem>
    {
        public CalcReviewCommentItemConfiguration()
            : this("dbo")
        {
        }
        public CalcReviewCommentItemConfiguration(string schema)
        {
            ToTable("tbl_CalcReviewCommentItem", schema);
            HasKey(x => x.CalcReviewCommentItemID);

            Property(x => x.CalcReviewCommentItemID).HasColumnName(@"CalcReviewCommentItemID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.CalcReviewCommentID).HasColumnName(@"CalcReviewCommentID").HasColumnType("int").IsRequired();
            Property(x => x.Sequence).HasColumnName(@"Sequence").HasColumnType("int").IsRequired();
            // NOT NULL with no length limit. The entity's Required attribute allows empty strings,
            // so "" can be saved but null cannot.
            Property(x => x.Comment).HasColumnName(@"Comment").HasColumnType("nvarchar(max)").IsRequired();
            Property(x => x.CreatedByUserID).HasColumnName(@"CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName(@"DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName(@"ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName(@"DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName(@"Active").HasColumnType("bit").IsRequired();
            // Because this link does not cascade, a CalcReviewComment that still has items cannot
            // be deleted until those items are removed or moved to another comment.
            HasRequired(a => a.CalcReviewComment).WithMany(b => b.CalcReviewCommentItem).HasForeignKey(c => c.CalcReviewCommentID).WillCascadeOnDelete(false);
            HasRequired(a => a.CreatedByUser).WithMany(b => b.CalcReviewCommentItem_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false);
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.CalcReviewCommentItem_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false);
        }
    }
}
