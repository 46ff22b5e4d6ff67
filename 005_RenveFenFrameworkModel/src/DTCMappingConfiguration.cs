/*
 * Maps the DTCMapping entity onto the tbl_DTCMapping table with the Entity Framework 6 fluent API.
 * It names the table and schema, sets the key, gives each property its column name and SQL type,
 * and links each row to a calc header, a DTC item, a CTC item and two user rows. None of this
 * takes effect until the configuration is registered with a context's model builder.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
	public class DTCMappingConfiguration : EntityTypeConfiguration<DTCMapping>
    {
        /// <summary>
        /// Without an argument, the table goes in the dbo schema; pass another schema name to map
        /// the same columns elsewhere.
        /// </summary>
        public DTCMappingConfiguration() : this("dbo") { }
        public DTCMappingConfiguration(string schema)
        {
            ToTable("tbl_DTCMapping", schema);
            HasKey(x => x.DTCMappingID);
	  	    // Identity means SQL Server assigns the bigint key on insert and EF reads it back
	  	    // after SaveChanges, so any value set before the insert is not stored.
	  	    Property(x => x.DTCMappingID).HasColumnName(@"DTCMappingID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
	  	    Property(x => x.CalcHeaderID).HasColumnName(@"CalcHeaderID").HasColumnType("int").IsRequired();
	  	    Property(x => x.DTCItemID).HasColumnName(@"DTCItemID").HasColumnType("bigint").IsRequired();
	  	    Property(x => x.CTCItemID).HasColumnName(@"CTCItemID").HasColumnType("bigint").IsRequired();
	  	    Property(x => x.CreatedByUserID).HasColumnName(@"CreatedByUserID").HasColumnType("int").IsRequired();
	  	    // The datetime type holds dates from 1753 onward in steps of about 3 ms; the
	  	    // constructor's DateTime.Now default fits, but assigning DateTime.MinValue would be
	  	    // rejected.
	  	    Property(x => x.DateCreated).HasColumnName(@"DateCreated").HasColumnType("datetime").IsRequired();
	  	    Property(x => x.ModifiedByUserID).HasColumnName(@"ModifiedByUserID").HasColumnType("int").IsRequired();
	  	    Property(x => x.DateModified).HasColumnName(@"DateModified").HasColumnType("datetime").IsRequired();
	  	    Property(x => x.Active).HasColumnName(@"Active").HasColumnType("bit").IsRequired();

	  	    // Foreign keys
            HasRequired(a => a.CalcHeader).WithMany(b => b.DTCMapping).HasForeignKey(c => c.CalcHeaderID).WillCascadeOnDelete(false);
            // Creator and modifier are separate relationships to User, each with its own inverse
            // collection, so EF keeps them apart. No delete cascades, so a parent row still
            // referenced here cannot be deleted.
            HasRequired(a => a.CreatedByUser).WithMany(b => b.DTCMapping_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false);
            HasRequired(a => a.CTCItem).WithMany(b => b.DTCMapping).HasForeignKey(c => c.CTCItemID).WillCascadeOnDelete(false);
            HasRequired(a => a.DTCItem).WithMany(b => b.DTCMapping).HasForeignKey(c => c.DTCItemID).WillCascadeOnDelete(false);
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.DTCMapping_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false);
        }
    }
}
