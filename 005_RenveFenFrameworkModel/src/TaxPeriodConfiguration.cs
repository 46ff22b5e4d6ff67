/*
 * Fluent Entity Framework mapping for TaxPeriod. A tax period belongs to one required TaxYear. It
 * carries a description, a start and end date, two tax rates and the usual audit user and date
 * columns. All columns are required, and none of its three relationships cascades on delete.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
    using System.Data.Entity;


    public class TaxPeriodConfiguration : EntityTypeConfiguration<TaxPeriod>
    {
        public TaxPeriodConfiguration()
            : this("dbo")
        {
        }

        public TaxPeriodConfiguration(string schema)
        {
            ToTable("tbl_TaxPeriod", schema);
            HasKey(x => x.TaxPeriodID);

            Property(x => x.TaxPeriodID).HasColumnName(@"TaxPeriodID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.TaxYearID).HasColumnName(@"TaxYearID").HasColumnType("int").IsRequired();
            // nvarchar(300). The length is part of the model, so Entity Framework 6 validation
            // rejects longer descriptions when saving, before they reach the database.
            Property(x => x.Description).HasColumnName(@"Description").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
            Property(x => x.StartDate).HasColumnName(@"StartDate").HasColumnType("datetime").IsRequired();
            Property(x => x.EndDate).HasColumnName(@"EndDate").HasColumnType("datetime").IsRequired();
            // decimal(28,9): up to 19 integer digits and 9 decimal places.
            Property(x => x.TaxRate).HasColumnName(@"TaxRate").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
            Property(x => x.CreatedByUserID).HasColumnName(@"CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName(@"DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName(@"ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName(@"DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName(@"Active").HasColumnType("bit").IsRequired();
            // Wider than TaxRate. decimal(34,9) allows 25 integer digits, still with 9 decimal
            // places.
            Property(x => x.GoldMiningTaxRate).HasColumnName(@"GoldMiningTaxRate").HasColumnType("decimal").IsRequired().HasPrecision(34,9);
            HasRequired(a => a.CreatedByUser).WithMany(b => b.TaxPeriod_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false);
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.TaxPeriod_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false);
            // Each period needs a tax year, and a year lists its periods through
            // TaxYear.TaxPeriod. Deleting a year does not remove its periods.
            HasRequired(a => a.TaxYear).WithMany(b => b.TaxPeriod).HasForeignKey(c => c.TaxYearID).WillCascadeOnDelete(false);
        }
    }

}
