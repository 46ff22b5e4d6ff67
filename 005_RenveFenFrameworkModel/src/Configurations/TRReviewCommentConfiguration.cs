/*
 * Maps review comment records to tbl_TRReviewComment. Each record belongs to a year, a calculation
 * type and a calculation group, and optionally to a calculation item. A unique four-column index
 * allows only one record per combination. Each record carries an IsClosed flag, and all four
 * references turn off cascade delete.
 */
using System.Data.Entity.Migrations;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
    public class TRReviewCommentConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<TRReviewComment>
    {
        public TRReviewCommentConfiguration() : this("dbo")
        {
        }

        public TRReviewCommentConfiguration(string schema)
        {
            ToTable("tbl_TRReviewComment", schema);
            HasKey(x => x.TRReviewCommentID);

            Property(x => x.TRReviewCommentID).HasColumnName("TRReviewCommentID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.TRYearID).HasColumnName("TRYearID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationTypeID).HasColumnName("CalculationTypeID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationGroupID).HasColumnName("CalculationGroupID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationItemID).HasColumnName("CalculationItemID").HasColumnType("bigint").IsOptional();
            Property(x => x.IsClosed).HasColumnName("IsClosed").HasColumnType("bit").IsRequired().HasDefaultSqlValue("1");

            HasOptional(a => a.CalculationItem).WithMany(b => b.TRReviewComment).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false);
            HasRequired(a => a.CalculationGroup).WithMany(b => b.TRReviewComment).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false);
            // WithMany() takes no argument here, so CalculationType has no collection of comments,
            // unlike the year, group and item.
            HasRequired(a => a.CalculationType).WithMany().HasForeignKey(c => c.CalculationTypeID).WillCascadeOnDelete(false);
            HasRequired(a => a.TRYear).WithMany(b => b.TRReviewComment).HasForeignKey(c => c.TRYearID).WillCascadeOnDelete(false);

            // This index supports queries that list every comment for one year and calculation
            // type.
            HasIndex(x => new { x.TRYearID, x.CalculationTypeID }).HasName("IX_tbl_TRReviewComment_TRYear_CalculationType");
            // CalculationItemID can be null, and a SQL Server unique index treats nulls as equal.
            // So each year, type and group can have only one comment that has no item.
            HasIndex(x => new { x.TRYearID, x.CalculationTypeID, x.CalculationGroupID, x.CalculationItemID }).HasName("IX_tbl_TRReviewComment_Unique").IsUnique();
        }
    }
}
