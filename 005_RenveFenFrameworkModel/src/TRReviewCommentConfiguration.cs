/*
 * Maps the review comment entity onto tbl_TRReviewComment through Entity Framework fluent
 * configuration, with "dbo" used when no schema is given. The schema constructor sets an int
 * identity key and the column types, then configures six relationships. Only the calculation item
 * link is optional, and cascade delete is off for all of them.
 */
using RenveFen.Framework.Model;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model
{
    public class TRReviewCommentConfiguration : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<TRReviewComment>
    {
        public TRReviewCommentConfiguration()
            : this("dbo")
        {
        }

        public TRReviewCommentConfiguration(string schema)
        {
            ToTable("tbl_TRReviewComment", schema);
            // The key is an int identity assigned by the database on insert; its type must match
            // the int TRReviewCommentID column that comment items reference.
            HasKey(x => x.TRReviewCommentID).Property(x => x.TRReviewCommentID).HasColumnName("TRReviewCommentID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.TRYearID).HasColumnName("TRYearID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationTypeID).HasColumnName("CalculationTypeID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationGroupID).HasColumnName("CalculationGroupID").HasColumnType("int").IsRequired();
            // Bigint and optional, this column matches the nullable long on the entity and the
            // optional relationship configured below.
            Property(x => x.CalculationItemID).HasColumnName("CalculationItemID").HasColumnType("bigint").IsOptional();
            // IsClosed is stored as a required bit with no database default set here; new
            // instances get false from the constructor.
            Property(x => x.IsClosed).HasColumnName("IsClosed").HasColumnType("bit").IsRequired();
            Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();

            // Foreign keys
            HasOptional(a => a.CalculationItem).WithMany(b => b.TRReviewComment).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false);  // FK_tbl_TRReviewComment_tbl_CalculationItem
            // Because group and type are required, a comment with a CalculationGroupID or
            // CalculationTypeID that matches no existing row fails on save.
            HasRequired(a => a.CalculationGroup).WithMany(b => b.TRReviewComment).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false);  // FK_tbl_TRReviewComment_tbl_CalculationGroup
            HasRequired(a => a.CalculationType).WithMany(b => b.TRReviewComment).HasForeignKey(c => c.CalculationTypeID).WillCascadeOnDelete(false);  // FK_tbl_TRReviewComment_tbl_CalculationType
            HasRequired(a => a.CreatedByUser).WithMany(b => b.TRReviewComment_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false);  // FK_tbl_TRReviewComment_tbl_User_Created
            // The two user links each point to their own collection on User so that the created-by
            // and modified-by relationships stay separate.
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.TRReviewComment_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false);  // FK_tbl_TRReviewComment_tbl_User_Modified
            // With cascade off, a year that still has review comments cannot be deleted until
            // those comments are removed first.
            HasRequired(a => a.TRYear).WithMany(b => b.TRReviewComment).HasForeignKey(c => c.TRYearID).WillCascadeOnDelete(false);  // FK_tbl_TRReviewComment_tbl_TRYear
        }
    }
}
