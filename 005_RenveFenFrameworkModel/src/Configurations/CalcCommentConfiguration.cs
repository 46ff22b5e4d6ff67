/*
 * Maps the CalcComment entity to table tbl_CalcComment for Entity Framework code-first, setting
 * each property's column name and SQL type, its required and optional relationships, and two
 * indexes. A comment always belongs to a tax period, a calculation type and a calculation group,
 * and may also point at one calculation item and one calc header. The unique index allows at most
 * one comment for each such combination.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using System.Linq.Expressions;

namespace RenveFen.Framework.Model.Configurations
{
    public class CalcCommentConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<RenveFen.Framework.Model.Entities.CalcComment>
    {
        /// <summary>
        /// Defaults to the dbo schema; the other constructor lets the same mapping target a
        /// different schema.
        /// </summary>
        public CalcCommentConfiguration() : this("dbo") { }
        public CalcCommentConfiguration(string schema)
        {
            ToTable("tbl_CalcComment", schema);

            HasKey(x => x.Id);

            // Values come from a database identity column, so new comments are inserted without an
            // Id and EF reads the generated bigint back.
            Property(x => x.Id)
                .HasColumnName("CalcCommentID")
                .HasColumnType("bigint")
                .IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            Property(x => x.TaxPeriodId)
                .HasColumnName("TaxPeriodID")
                .HasColumnType("int")
                .IsRequired();


            Property(x => x.CalculationTypeId)
                .HasColumnName("CalculationTypeID")
                .HasColumnType("int")
                .IsRequired();

            Property(x => x.CalculationGroupID)
                .HasColumnName("CalculationGroupID")
                .HasColumnType("int")
                .IsRequired();

            // Nullable bigint to match the optional CalculationItem relationship below; a null
            // leaves the comment without an item.
            Property(x => x.CalculationItemID)
                .HasColumnName("CalculationItemID")
                .HasColumnType("bigint")
                .IsOptional();

            Property(x => x.Comment)
                .HasColumnName("Comment")
                .HasColumnType("nvarchar(max)")
                .IsRequired();

           
            Property(x => x.CalcHeaderId)
                 .HasColumnName("CalcHeaderID")
                 .HasColumnType("int")
                 .IsOptional();


            // Every relationship here turns cascade delete off, so the database refuses to delete
            // a header, item, group, type or period that still has comments, rather than removing
            // them.
            HasOptional(a => a.CalcHeader).WithMany()
               .HasForeignKey(c => c.CalcHeaderId).WillCascadeOnDelete(false);

            HasOptional(a => a.CalculationItem).WithMany(b => b.CalcComment).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false);

            HasRequired(a => a.CalculationGroup).WithMany(b => b.CalcComment).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false);
            HasRequired(a => a.CalculationType).WithMany().HasForeignKey(c => c.CalculationTypeId).WillCascadeOnDelete(false);
            HasRequired(a => a.TaxPeriod).WithMany(b => b.CalcComment).HasForeignKey(c => c.TaxPeriodId).WillCascadeOnDelete(false);


            HasIndex(x => new { x.TaxPeriodId, x.CalculationTypeId }).HasName("IX_tbl_CalcComment_TaxPeriod_CalculationType");
            // SQL Server treats NULLs as equal in a unique index: once a comment exists for period
            // 5, type 2 and group 7 with both CalculationItemID and CalcHeaderId null, a second
            // one with the same values is rejected.
            HasIndex(x => new
            {
                x.TaxPeriodId,
                x.CalculationTypeId,
                x.CalculationGroupID,
                x.CalculationItemID,
                x.CalcHeaderId
            })
               .HasName("IX_tbl_CalcComment_Unique").IsUnique();
        }
    }
}
