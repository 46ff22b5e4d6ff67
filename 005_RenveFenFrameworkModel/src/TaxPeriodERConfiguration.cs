/*
 * Fluent Entity Framework mapping for TaxPeriodER, a row attached to one tax period. It stores an
 * AverageRate, a SwapAverage flag and the audit columns. All columns are required. It has three
 * required relationships with no cascade delete: one to its tax period and two to users.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
    using System.Data.Entity;


    public class TaxPeriodERConfiguration : EntityTypeConfiguration<TaxPeriodER>
    {
        /// <summary>
        /// Delegates to the schema constructor with "dbo".
        /// </summary>
        public TaxPeriodERConfiguration()
            : this("dbo")
        {
        }

        public TaxPeriodERConfiguration(string schema)
        {
            ToTable("tbl_TaxPeriodER", schema);
            HasKey(x => x.TaxPeriodERID);

            // The database assigns the key as an identity on insert.
            Property(x => x.TaxPeriodERID).HasColumnName(@"TaxPeriodERID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.TaxPeriodID).HasColumnName(@"TaxPeriodID").HasColumnType("int").IsRequired();
            // decimal(28,9), the same precision as the other rate columns in this model.
            Property(x => x.AverageRate).HasColumnName(@"AverageRate").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
            Property(x => x.SwapAverage).HasColumnName(@"SwapAverage").HasColumnType("bit").IsRequired();
            Property(x => x.CreatedByUserID).HasColumnName(@"CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName(@"DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName(@"ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName(@"DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName(@"Active").HasColumnType("bit").IsRequired();
            HasRequired(a => a.CreatedByUser).WithMany(b => b.TaxPeriodER_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false);
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.TaxPeriodER_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false);
            // A tax period can hold many of these rows through its TaxPeriodER collection. Every
            // row must point to an existing period.
            HasRequired(a => a.TaxPeriod).WithMany(b => b.TaxPeriodER).HasForeignKey(c => c.TaxPeriodID).WillCascadeOnDelete(false);
        }
    }

}
