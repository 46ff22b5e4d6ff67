/*
 * Maps CalcHeader to tbl_CalcHeader: a calculation header tied to a company, a tax period and a
 * calculation type, carrying a calculation state and an opening-balances flag. Its int identity
 * key is the value that CalcComment and CalcDocument reference through their optional CalcHeaderId
 * columns.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using System.Linq.Expressions;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
    public class CalcHeaderConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<RenveFen.Framework.Model.Entities.CalcHeader>
    {
        public CalcHeaderConfiguration() : this("dbo") { }
        public CalcHeaderConfiguration(string schema)
        {
            ToTable("tbl_CalcHeader", schema);

            HasKey(x => x.Id);

            // int rather than bigint, so the CalcHeaderId foreign key columns elsewhere are int
            // too; the database identity generates the values.
            Property(x => x.Id)
                .HasColumnName("CalcHeaderID")
                .HasColumnType("int")
                .IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            Property(x => x.CalculationTypeId)
                .HasColumnName("CalculationTypeID")
                .HasColumnType("int")
                .IsRequired();

            Property(x => x.CompanyId)
                .HasColumnName("CompanyID")
                .HasColumnType("int")
                .IsRequired();

            Property(x => x.TaxPeriodId)
                .HasColumnName("TaxPeriodID")
                .HasColumnType("int")
                .IsRequired();

            Property(x => x.CalculationStateId)
                .HasColumnName("CalculationStateID")
                .HasColumnType("int")
                .IsRequired();

            // Stored as bit, with "0" passed to the HasDefaultSqlValue extension from the
            // Infrastructure namespace.
            Property(x => x.OpeningBalancesEntered)
                .HasColumnName("OpeningBalancesEntered")
                .HasColumnType("bit")
                .IsRequired()
                .HasDefaultSqlValue("0");


            // All four relationships are required and have cascade off; Company and TaxPeriod
            // expose CalcHeader collections while state and type do not, and none of these rows
            // can be deleted while a header still references it.
            HasRequired(a => a.CalculationState).WithMany()
                .HasForeignKey(c => c.CalculationStateId).WillCascadeOnDelete(false);

            HasRequired(a => a.CalculationType).WithMany()
               .HasForeignKey(c => c.CalculationTypeId).WillCascadeOnDelete(false);

            HasRequired(a => a.Company).WithMany(b => b.CalcHeader)
               .HasForeignKey(c => c.CompanyId).WillCascadeOnDelete(false);

            HasRequired(a => a.TaxPeriod).WithMany(b => b.CalcHeader)
               .HasForeignKey(c => c.TaxPeriodId).WillCascadeOnDelete(false);

            // Two separate single-column indexes, neither unique, so nothing here prevents two
            // headers for the same company, period and type; they serve queries filtered by
            // company or by period.
            HasIndex(x => x.CompanyId).HasName("IX_tbl_CalcHeader_CompanyID");
            HasIndex(x => x.TaxPeriodId).HasName("IX_tbl_CalcHeader_TaxPeriodID");

        }
    }
}
