/*
 * Maps the TRComment entity onto the tbl_TRComment table through Entity Framework's fluent API, in
 * the dbo schema unless the caller passes another. The constructor sets each column's name, SQL
 * type and nullability, then adds four foreign-key relations and two indexes. None of the
 * relations cascades on delete, so deleting a year, type, group or item that comments still point
 * to fails at the foreign key instead of removing those comments.
 */
namespace RenveFen.Framework.Model.Configurations
{
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Framework.Model.Infrastructure;
    
    public class TRCommentConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<TRComment>
    {
        /// <summary>
        /// Chains to the schema constructor with "dbo".
        /// </summary>
        public TRCommentConfiguration()
            : this("dbo")
        {
        }
    
        public TRCommentConfiguration(string schema)
        {
            ToTable("tbl_TRComment", schema);
            HasKey(x => x.TRCommentID);
            // The database assigns the bigint key on insert, and Entity Framework reads it back
            // after saving.
            Property(x => x.TRCommentID).HasColumnName(@"TRCommentID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(global::System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.TRYearID).HasColumnName(@"TRYearID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationTypeID).HasColumnName(@"CalculationTypeID").HasColumnType("int").IsRequired().HasDefaultSqlValue(@"1");
            Property(x => x.CalculationGroupID).HasColumnName(@"CalculationGroupID").HasColumnType("int").IsRequired();
            // Nullable, so the item relation below is optional while the other three are required.
            Property(x => x.CalculationItemID).HasColumnName(@"CalculationItemID").HasColumnType("bigint").IsOptional();
            Property(x => x.Comment).HasColumnName(@"Comment").HasColumnType("nvarchar(max)").IsRequired();
            HasOptional(a => a.CalculationItem).WithMany(b => b.TRComment).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false);
            HasRequired(a => a.CalculationGroup).WithMany(b => b.TRComment).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false);
            // WithMany() has no argument, so CalculationType has no collection navigation back to
            // its comments.
            HasRequired(a => a.CalculationType).WithMany().HasForeignKey(c => c.CalculationTypeID).WillCascadeOnDelete(false);
            HasRequired(a => a.TRYear).WithMany(b => b.TRComment).HasForeignKey(c => c.TRYearID).WillCascadeOnDelete(false);
            HasIndex(x => new { x.TRYearID, x.CalculationTypeID }).HasName("IX_tbl_TRComment_TRYear_CalculationType");
            // SQL Server treats NULLs as equal in a unique index, so (year 2, type 1, group 5,
            // item NULL) can occur only once.
            HasIndex(x => new { x.TRYearID, x.CalculationTypeID, x.CalculationGroupID, x.CalculationItemID }).HasName("IX_tbl_TRComment_Unique").IsUnique();
        }
    }

}
