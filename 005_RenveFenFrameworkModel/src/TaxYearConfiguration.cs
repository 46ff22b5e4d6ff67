/*
 * Fluent Entity Framework mapping for TaxYear, which belongs to one required Company. It stores a
 * description, a start and end date, a DisplayOnly flag, two tax rates and audit columns. All
 * columns are required. The Company and both User relationships have cascade delete turned off.
 * TaxPeriodConfiguration configures the other end of the year's TaxPeriod collection.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
    using System.Data.Entity;


    public class TaxYearConfiguration : EntityTypeConfiguration<TaxYear>
    {
        /// <summary>
        /// Uses "dbo" as the schema when none is given.
        /// </summary>
        public TaxYearConfiguration()
            : this("dbo")
        {
        }

        public TaxYearConfiguration(string schema)
        {
            ToTable("tbl_TaxYear", schema);
            HasKey(x => x.TaxYearID);

            // The key is an int identity, and TaxPeriod.TaxYearID refers to it.
            Property(x => x.TaxYearID).HasColumnName(@"TaxYearID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.CompanyID).HasColumnName(@"CompanyID").HasColumnType("int").IsRequired();
            // Capped at 300 characters, the same limit as TaxPeriod.Description.
            Property(x => x.Description).HasColumnName(@"Description").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
            Property(x => x.StartDate).HasColumnName(@"StartDate").HasColumnType("datetime").IsRequired();
            Property(x => x.EndDate).HasColumnName(@"EndDate").HasColumnType("datetime").IsRequired();
            // decimal(28,9), which allows up to 19 digits before the point.
            Property(x => x.TaxRate).HasColumnName(@"TaxRate").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
            Property(x => x.DisplayOnly).HasColumnName(@"DisplayOnly").HasColumnType("bit").IsRequired();
            Property(x => x.CreatedByUserID).HasColumnName(@"CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName(@"DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName(@"ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName(@"DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName(@"Active").HasColumnType("bit").IsRequired();
            // decimal(34,9), matching TaxPeriod.GoldMiningTaxRate, so a value copied between the
            // two keeps its scale.
            Property(x => x.GoldMiningTaxRate).HasColumnName(@"GoldMiningTaxRate").HasColumnType("decimal").IsRequired().HasPrecision(34,9);
            // Each tax year needs a company, and a company lists its years through
            // Company.TaxYear. Deleting a company does not remove its years.
            HasRequired(a => a.Company).WithMany(b => b.TaxYear).HasForeignKey(c => c.CompanyID).WillCascadeOnDelete(false);
            HasRequired(a => a.CreatedByUser).WithMany(b => b.TaxYear_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false);
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.TaxYear_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false);
        }
    }

}
