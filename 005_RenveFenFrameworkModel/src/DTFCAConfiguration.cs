/*
 * Maps the DTFCA entity to tbl_DTFCA for Entity Framework 6, giving it a database-generated int
 * key, two decimal amounts, and required links to a calc header, a calculation group, and the
 * creating and modifying users.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
	public class DTFCAConfiguration : EntityTypeConfiguration<DTFCA>
    {
        /// <summary>
        /// The parameterless form delegates to the schema overload with dbo.
        /// </summary>
        public DTFCAConfiguration() : this("dbo") { }
        public DTFCAConfiguration(string schema)
        {
            ToTable("tbl_DTFCA", schema);
            HasKey(x => x.DTFCAID);
	  	    Property(x => x.DTFCAID).HasColumnName(@"DTFCAID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
	  	    Property(x => x.CalcHeaderID).HasColumnName(@"CalcHeaderID").HasColumnType("int").IsRequired();
	  	    Property(x => x.CalculationGroupID).HasColumnName(@"CalculationGroupID").HasColumnType("int").IsRequired();
	  	    // Value and VAValue are both decimal(28,9): up to 19 digits before the point and 9
	  	    // after. VAValue is required here and the entity defaults it to 0, so a new row always
	  	    // stores a number.
	  	    Property(x => x.Value).HasColumnName(@"Value").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
	  	    Property(x => x.VAValue).HasColumnName(@"VAValue").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
	  	    Property(x => x.CreatedByUserID).HasColumnName(@"CreatedByUserID").HasColumnType("int").IsRequired();
	  	    // The datetime type starts in 1753 and rounds to about 3 ms.
	  	    Property(x => x.DateCreated).HasColumnName(@"DateCreated").HasColumnType("datetime").IsRequired();
	  	    Property(x => x.ModifiedByUserID).HasColumnName(@"ModifiedByUserID").HasColumnType("int").IsRequired();
	  	    Property(x => x.DateModified).HasColumnName(@"DateModified").HasColumnType("datetime").IsRequired();
	  	    Property(x => x.Active).HasColumnName(@"Active").HasColumnType("bit").IsRequired();

	  	    // Foreign keys
            HasRequired(a => a.CalcHeader).WithMany(b => b.DTFCA).HasForeignKey(c => c.CalcHeaderID).WillCascadeOnDelete(false);
            // Every link is required and none cascades, so removing a calc header, group or user
            // that DTFCA rows point to fails at the database while those rows remain.
            HasRequired(a => a.CalculationGroup).WithMany(b => b.DTFCA).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false);
            // The two User links each name their own collection on User, which keeps creator and
            // modifier as distinct relationships.
            HasRequired(a => a.CreatedByUser).WithMany(b => b.DTFCA_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false);
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.DTFCA_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false);
        }
    }
}
