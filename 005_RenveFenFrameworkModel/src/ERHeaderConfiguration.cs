/*
 * Maps the ERHeader entity to tbl_ERHeader for Entity Framework 6, with a generated int key and
 * required links to an origin currency, a destination currency, and the creating and modifying
 * users.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
	public class ERHeaderConfiguration : EntityTypeConfiguration<ERHeader>
    {
        /// <summary>
        /// Without an argument, the table is mapped in the dbo schema.
        /// </summary>
        public ERHeaderConfiguration() : this("dbo") { }
        public ERHeaderConfiguration(string schema)
        {
            ToTable("tbl_ERHeader", schema);
            HasKey(x => x.ERHeaderID);
	  	    // SQL Server fills this key on insert, and EF copies it back onto the entity after
	  	    // SaveChanges.
	  	    Property(x => x.ERHeaderID).HasColumnName(@"ERHeaderID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
	  	    Property(x => x.OriginCurrencyID).HasColumnName(@"OriginCurrencyID").HasColumnType("int").IsRequired();
	  	    Property(x => x.DestinationCurrencyID).HasColumnName(@"DestinationCurrencyID").HasColumnType("int").IsRequired();
	  	    Property(x => x.CreatedByUserID).HasColumnName(@"CreatedByUserID").HasColumnType("int").IsRequired();
	  	    Property(x => x.DateCreated).HasColumnName(@"DateCreated").HasColumnType("datetime").IsRequired();
	  	    Property(x => x.ModifiedByUserID).HasColumnName(@"ModifiedByUserID").HasColumnType("int").IsRequired();
	  	    Property(x => x.DateModified).HasColumnName(@"DateModified").HasColumnType("datetime").IsRequired();
	  	    Property(x => x.Active).HasColumnName(@"Active").HasColumnType("bit").IsRequired();

	  	    // Foreign keys
            HasRequired(a => a.CreatedByUser).WithMany(b => b.ERHeader_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false);
            // Origin and destination both point at Currency, so each relationship names its own
            // inverse collection; otherwise EF could not tell which foreign key fills which list.
            // Cascade is off, so a currency still used by a header cannot be deleted.
            HasRequired(a => a.DestinationCurrency).WithMany(b => b.ERHeader_DestinationCurrencyID).HasForeignKey(c => c.DestinationCurrencyID).WillCascadeOnDelete(false);
            // Modifier and creator likewise use separate collections on User.
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.ERHeader_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false);
            HasRequired(a => a.OriginCurrency).WithMany(b => b.ERHeader_OriginCurrencyID).HasForeignKey(c => c.OriginCurrencyID).WillCascadeOnDelete(false);
        }
    }
}
