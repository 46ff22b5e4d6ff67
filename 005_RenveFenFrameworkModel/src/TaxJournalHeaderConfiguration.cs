/*
 * Fluent Entity Framework mapping for TaxJournalHeader. It fixes the table and schema, the SQL
 * type and required flag of each column, and three required foreign keys. None of the three
 * cascades on delete.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
    using System.Data.Entity;


    public class TaxJournalHeaderConfiguration : EntityTypeConfiguration<TaxJournalHeader>
    {
        /// <summary>
        /// Passes the default "dbo" schema to the schema constructor, which does all the mapping.
        /// </summary>
        public TaxJournalHeaderConfiguration()
            : this("dbo")
        {
        }

        public TaxJournalHeaderConfiguration(string schema)
        {
            ToTable("tbl_TaxJournalHeader", schema);
            HasKey(x => x.TaxJournalHeaderID);

            // The database assigns the key on insert, so a new header keeps 0 until it is saved.
            Property(x => x.TaxJournalHeaderID).HasColumnName(@"TaxJournalHeaderID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.CalcHeaderID).HasColumnName(@"CalcHeaderID").HasColumnType("int").IsRequired();
            Property(x => x.CreatedByUserID).HasColumnName(@"CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName(@"DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName(@"ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName(@"DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName(@"Active").HasColumnType("bit").IsRequired();
            // A calculation header can have many journal headers, reached through its
            // TaxJournalHeader collection. With cascade off, deleting a calculation header does
            // not remove the headers that point to it.
            HasRequired(a => a.CalcHeader).WithMany(b => b.TaxJournalHeader).HasForeignKey(c => c.CalcHeaderID).WillCascadeOnDelete(false);
            // The two User relationships each use their own inverse collection on User. This keeps
            // the creator and modifier foreign keys from being merged into one association.
            HasRequired(a => a.CreatedByUser).WithMany(b => b.TaxJournalHeader_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false);
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.TaxJournalHeader_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false);
        }
    }

}
