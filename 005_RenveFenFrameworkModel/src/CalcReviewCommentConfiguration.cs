/*
 * Maps the CalcReviewComment entity to table tbl_CalcReviewComment through the Entity Framework
 * fluent API, using schema "dbo" unless another schema is passed in. The constructor sets each
 * column's name, SQL type and nullability, makes the int key an identity column, and wires seven
 * foreign keys, none of which cascade on delete. Like any EntityTypeConfiguration, it takes effect
 * only once it is added to a DbModelBuilder's configurations.
 */
using System.Data.Entity.ModelConfiguration;
namespace RenveFen.Framework.Model
{
    public class CalcReviewCommentConfiguration : EntityTypeConfiguration<CalcReviewComment>
    {
        /// <summary>
        /// Chains to the schema constructor, so both constructors apply exactly the same mapping.
        /// </summary>
        public CalcReviewCommentConfiguration()
            : this("dbo")
        {
        }
        public CalcReviewCommentConfiguration(string schema)
        {
            ToTable("tbl_CalcReviewComment", schema);
            HasKey(x => x.CalcReviewCommentID);

            // Identity means the database assigns the key on insert, so a key value set on a new
            // entity is not what gets stored.
            Property(x => x.CalcReviewCommentID).HasColumnName(@"CalcReviewCommentID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.TaxPeriodID).HasColumnName(@"TaxPeriodID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationTypeID).HasColumnName(@"CalculationTypeID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationGroupID).HasColumnName(@"CalculationGroupID").HasColumnType("int").IsRequired();
            // Optional with bigint, so the entity's CalculationItemID must be a nullable long, and
            // a comment can exist with no calculation item.
            Property(x => x.CalculationItemID).HasColumnName(@"CalculationItemID").HasColumnType("bigint").IsOptional();
            Property(x => x.IsClosed).HasColumnName(@"IsClosed").HasColumnType("bit").IsRequired();
            Property(x => x.CreatedByUserID).HasColumnName(@"CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName(@"DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName(@"ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName(@"DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName(@"Active").HasColumnType("bit").IsRequired();
            Property(x => x.CalcHeaderId).HasColumnName(@"CalcHeaderId").HasColumnType("int").IsOptional();
            // With cascade turned off, deleting a CalcHeader, item, group, type, user or tax
            // period that comments still reference is rejected by the database instead of removing
            // those comments.
            HasOptional(a => a.CalcHeader).WithMany(b => b.CalcReviewComment).HasForeignKey(c => c.CalcHeaderId).WillCascadeOnDelete(false);
            HasOptional(a => a.CalculationItem).WithMany(b => b.CalcReviewComment).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false);
            HasRequired(a => a.CalculationGroup).WithMany(b => b.CalcReviewComment).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false);
            HasRequired(a => a.CalculationType).WithMany(b => b.CalcReviewComment).HasForeignKey(c => c.CalculationTypeID).WillCascadeOnDelete(false);
            // The two User relationships use separate inverse collections, so creator and modifier
            // stay distinct foreign keys.
            HasRequired(a => a.CreatedByUser).WithMany(b => b.CalcReviewComment_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false);
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.CalcReviewComment_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false);
            HasRequired(a => a.TaxPeriod).WithMany(b => b.CalcReviewComment).HasForeignKey(c => c.TaxPeriodID).WillCascadeOnDelete(false);
        }
    }
}
