/*
 * Maps TaxPeriod onto tbl_TaxPeriod, with each period belonging to one required TaxYear. The link
 * does not cascade, so a TaxYear cannot be deleted while periods still reference it. A unique
 * composite index limits which periods may coexist within a year.
 */
namespace RenveFen.Framework.Model.Configurations
{
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.ModelConfiguration;
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Framework.Model.Infrastructure;

    // TaxPeriod
    public class TaxPeriodConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<TaxPeriod>
    {
        public TaxPeriodConfiguration()
            : this("dbo")
        {
        }

        public TaxPeriodConfiguration(string schema)
        {
            ToTable("tbl_TaxPeriod", schema);
            HasKey(x => x.TaxPeriodID);
            Property(x => x.TaxPeriodID).HasColumnName("TaxPeriodID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.TaxYearID).HasColumnName("TaxYearID").HasColumnType("int").IsRequired();
            Property(x => x.Description).HasColumnName("Description").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
            Property(x => x.StartDate).HasColumnName("StartDate").HasColumnType("datetime").IsRequired();
            Property(x => x.EndDate).HasColumnName("EndDate").HasColumnType("datetime").IsRequired();
            Property(x => x.TaxRate).HasColumnName("TaxRate").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.ForceRecalculate).HasColumnName("ForceRecalculate").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
            Property(x => x.ChangeLC).HasColumnName("ChangeLC").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
            // Unlike TaxRate, this column has precision 34, which leaves 25 digits before the
            // point, and its default is given as a decimal literal rather than as SQL text.
            Property(x => x.GoldMiningTaxRate).HasColumnName("GoldMiningTaxRate").HasColumnType("decimal").IsRequired().HasPrecision(34, 9).HasDefaultSqlValue(34m);

            // Foreign keys
            HasRequired(a => a.TaxYear).WithMany(b => b.TaxPeriod).HasForeignKey(c => c.TaxYearID).WillCascadeOnDelete(false);

            // Uniqueness covers TaxYearID, StartDate and Active together. Within one year, one
            // active and one inactive period may share a start date, but a second active period
            // with that date is rejected, and so is a second inactive one.
            HasIndex(x => new { x.TaxYearID, x.StartDate, x.Active }).HasName("IX_tbl_TaxPeriod").IsUnique();
        }
    }
}
