/*
 * Maps TaxPeriodER onto tbl_TaxPeriodER as child rows of a required TaxPeriod, each holding an
 * AverageRate and a SwapAverage flag. The link does not cascade, so a TaxPeriod that still has ER
 * rows cannot be deleted until they are removed.
 */
namespace RenveFen.Framework.Model.Configurations
{
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.ModelConfiguration;
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Framework.Model.Infrastructure;

    // TaxPeriodER
    public class TaxPeriodERConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<TaxPeriodER>
    {
        public TaxPeriodERConfiguration()
            : this("dbo")
        {
        }

        public TaxPeriodERConfiguration(string schema)
        {
            ToTable("tbl_TaxPeriodER", schema);
            HasKey(x => x.TaxPeriodERID);
            Property(x => x.TaxPeriodERID).HasColumnName("TaxPeriodERID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.TaxPeriodID).HasColumnName("TaxPeriodID").HasColumnType("int").IsRequired();
            // Scale 9 keeps nine decimal places of the rate.
            Property(x => x.AverageRate).HasColumnName("AverageRate").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.SwapAverage).HasColumnName("SwapAverage").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");

            // Foreign keys
            HasRequired(a => a.TaxPeriod).WithMany(b => b.TaxPeriodER).HasForeignKey(c => c.TaxPeriodID).WillCascadeOnDelete(false);

            // The index is not unique, so one TaxPeriod may have several ER rows; the index only
            // speeds lookups by TaxPeriodID.
            HasIndex(x => x.TaxPeriodID).HasName("IX_tbl_TaxPeriodER_TaxPeriodID");
        }
    }
}
