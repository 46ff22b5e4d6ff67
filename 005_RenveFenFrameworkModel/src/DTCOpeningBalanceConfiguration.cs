/*
 * Maps the DTCOpeningBalance entity to tbl_DTCOpeningBalance for Entity Framework 6. The int key
 * is database-generated and five amount columns are fixed-scale decimals. Each row must reference
 * a tax year, a calculation group, and its creating and modifying users, while the link to a
 * calculation item may be absent. Deleting any of those parents is not cascaded to these rows.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
	public class DTCOpeningBalanceConfiguration : EntityTypeConfiguration<DTCOpeningBalance>
    {
        /// <summary>
        /// The parameterless form delegates to the schema overload with dbo.
        /// </summary>
        public DTCOpeningBalanceConfiguration() : this("dbo") { }
        public DTCOpeningBalanceConfiguration(string schema)
        {
            ToTable("tbl_DTCOpeningBalance", schema);
            HasKey(x => x.DTCOpeningBalanceID);
	  	    Property(x => x.DTCOpeningBalanceID).HasColumnName(@"DTCOpeningBalanceID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
	  	    Property(x => x.TaxYearID).HasColumnName(@"TaxYearID").HasColumnType("int").IsRequired();
	  	    Property(x => x.CalculationGroupID).HasColumnName(@"CalculationGroupID").HasColumnType("int").IsRequired();
	  	    // IsOptional lets this column be NULL; together with HasOptional below, a row with no
	  	    // calculation item simply has no parent item.
	  	    Property(x => x.CalculationItemID).HasColumnName(@"CalculationItemID").HasColumnType("bigint").IsOptional();
	  	    // HasPrecision(28, 9) gives decimal(28,9): 28 digits in all, 9 after the point, which
	  	    // leaves 19 before it, so 1234.5 is stored as 1234.500000000. The other four amounts,
	  	    // OpeningRate included, use the same scale.
	  	    Property(x => x.OpeningCA).HasColumnName(@"OpeningCA").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
	  	    Property(x => x.FCOpeningCA).HasColumnName(@"FCOpeningCA").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
	  	    Property(x => x.OpeningTB).HasColumnName(@"OpeningTB").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
	  	    Property(x => x.FCOpeningTB).HasColumnName(@"FCOpeningTB").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
	  	    Property(x => x.OpeningRate).HasColumnName(@"OpeningRate").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
	  	    Property(x => x.IsNonMonetary).HasColumnName(@"IsNonMonetary").HasColumnType("bit").IsRequired();
	  	    Property(x => x.CreatedByUserID).HasColumnName(@"CreatedByUserID").HasColumnType("int").IsRequired();
	  	    // The datetime range starts in 1753 and has roughly 3 ms resolution, so times read
	  	    // back may differ slightly from the DateTime written.
	  	    Property(x => x.DateCreated).HasColumnName(@"DateCreated").HasColumnType("datetime").IsRequired();
	  	    Property(x => x.ModifiedByUserID).HasColumnName(@"ModifiedByUserID").HasColumnType("int").IsRequired();
	  	    Property(x => x.DateModified).HasColumnName(@"DateModified").HasColumnType("datetime").IsRequired();
	  	    Property(x => x.Active).HasColumnName(@"Active").HasColumnType("bit").IsRequired();

	  	    // Foreign keys
            HasOptional(a => a.CalculationItem).WithMany(b => b.DTCOpeningBalance).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false);
            // Required relationships make these foreign-key columns non-nullable. Cascade is off
            // on every link, so a tax year, group, item or user that still has opening balances
            // cannot be deleted until those rows are removed or repointed.
            HasRequired(a => a.CalculationGroup).WithMany(b => b.DTCOpeningBalance).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false);
            HasRequired(a => a.CreatedByUser).WithMany(b => b.DTCOpeningBalance_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false);
            // Creator and modifier each name their own collection on User, so the two foreign keys
            // stay distinct relationships.
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.DTCOpeningBalance_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false);
            HasRequired(a => a.TaxYear).WithMany(b => b.DTCOpeningBalance).HasForeignKey(c => c.TaxYearID).WillCascadeOnDelete(false);
        }
    }
}
