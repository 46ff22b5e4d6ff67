/*
 * Maps CICRate onto tbl_CICRate. Each row pairs a tax period with a company income category and
 * holds a tax rate and a gold mining tax rate. Both parents are required and neither cascades
 * deletes. Only TaxPeriodID is indexed, without uniqueness, so many rates may share a period.
 */
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Data.DTO.CarbonX;

namespace RenveFen.Framework.Model.Configurations
{
    // CICRate
    public class CICRateConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<CICRate>
    {
        public CICRateConfiguration() : this("dbo")
        {
        }

        public CICRateConfiguration(string schema)
        {
            this.ToTable("tbl_CICRate", schema);

            this.HasKey(x => x.CICRateID);

            // Unlike the int keys of the other tables here, this identity column is bigint.
            this.Property(x => x.CICRateID)
                .HasColumnName($"CICRateID")
                .HasColumnType("bigint")
                .IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            this.Property(x => x.TaxPeriodID)
                .HasColumnName($"TaxPeriodID")
                .HasColumnType("int")
                .IsRequired();

            this.Property(x => x.CompanyIncomeCategoryID)
                .HasColumnName($"CompanyIncomeCategoryID")
                .HasColumnType("int")
                .IsRequired();

            this.Property(x => x.TaxRate)
                .HasColumnName($"TaxRate")
                .HasColumnType("decimal")
                .IsRequired()
                .HasPrecision(28, 9);

            // Precision 34 with scale 9 leaves 25 integer digits, six more than TaxRate's 19; the
            // default SQL text given is 34.
            this.Property(x => x.GoldMiningTaxRate)
                .HasColumnName($"GoldMiningTaxRate")
                .HasColumnType("decimal")
                .IsRequired()
                .HasPrecision(34, 9)
                .HasDefaultSqlValue($"34");

            // Foreign keys
            this.HasRequired(a => a.CompanyIncomeCategory)
                .WithMany(b => b.CICRate)
                .HasForeignKey(c => c.CompanyIncomeCategoryID)
                .WillCascadeOnDelete(false);

            // With cascade off on both keys, deleting a tax period or an income category that
            // still has rates fails at the database rather than removing those rates.
            this.HasRequired(a => a.TaxPeriod)
                .WithMany(b => b.CICRate)
                .HasForeignKey(c => c.TaxPeriodID)
                .WillCascadeOnDelete(false);

            // Indexes
            this.HasIndex(x => x.TaxPeriodID)
                .HasName("IX_tbl_CICRate_TaxPeriodID");
        }
    }
}
