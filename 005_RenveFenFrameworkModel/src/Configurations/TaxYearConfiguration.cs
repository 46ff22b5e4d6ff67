/*
 * Maps TaxYear onto tbl_TaxYear, with each year tied to a required Company through CompanyID and
 * no cascading delete; TaxPeriod rows in turn reference the year. Its date, rate and flag columns
 * parallel those in the TaxPeriod mapping.
 */
namespace RenveFen.Framework.Model.Configurations
{
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.ModelConfiguration;
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Framework.Model.Infrastructure;

    // TaxYear
    public class TaxYearConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<TaxYear>
    {
        public TaxYearConfiguration()
            : this("dbo")
        {
        }

        public TaxYearConfiguration(string schema)
        {
            ToTable("tbl_TaxYear", schema);
            HasKey(x => x.TaxYearID);
            Property(x => x.TaxYearID).HasColumnName("TaxYearID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.CompanyID).HasColumnName("CompanyID").HasColumnType("int").IsRequired();
            Property(x => x.Description).HasColumnName("Description").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
            Property(x => x.StartDate).HasColumnName("StartDate").HasColumnType("datetime").IsRequired();
            Property(x => x.EndDate).HasColumnName("EndDate").HasColumnType("datetime").IsRequired();
            Property(x => x.TaxRate).HasColumnName("TaxRate").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.DisplayOnly).HasColumnName("DisplayOnly").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
            // Uses the same precision of 34 and the same decimal default as the matching column in
            // the TaxPeriod mapping.
            Property(x => x.GoldMiningTaxRate).HasColumnName("GoldMiningTaxRate").HasColumnType("decimal").IsRequired().HasPrecision(34, 9).HasDefaultSqlValue(34m);

            // Foreign keys
            HasRequired(a => a.Company).WithMany(b => b.TaxYear).HasForeignKey(c => c.CompanyID).WillCascadeOnDelete(false);

            // Description, not StartDate, forms the unique key together with CompanyID and Active.
            // A company therefore cannot hold two active years with the same description, though
            // nothing in this mapping stops two years from having overlapping dates.
            HasIndex(x => new { x.CompanyID, x.Description, x.Active }).HasName("IX_tbl_TaxYear").IsUnique();
        }
    }
}
