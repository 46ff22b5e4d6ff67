/*
 * Maps carbonx_Period to the Period table. It stores both dates as datetime2 and links each period
 * to a calculation state and a company year. Both links are required, and neither cascades on
 * delete.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
	public class carbonx_PeriodConfiguration : EntityTypeConfiguration<carbonx_Period>
    {
        public carbonx_PeriodConfiguration() : this("carbonx")
        {
        }
 
        public carbonx_PeriodConfiguration(string schema)
        {
            // The schema comes from the caller. The parameterless constructor supplies "carbonx".
            ToTable("Period", schema);
            HasKey(x => x.Id);

            Property(x => x.Id).HasColumnName(@"Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.Description).HasColumnName(@"Description").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            // With datetime2, an unset DateTime (year 0001) still fits the column, which the older
            // datetime type would reject.
            Property(x => x.StartDate).HasColumnName(@"StartDate").HasColumnType("datetime2").IsRequired();
            Property(x => x.EndDate).HasColumnName(@"EndDate").HasColumnType("datetime2").IsRequired();
            Property(x => x.CalculationStateId).HasColumnName(@"CalculationStateId").HasColumnType("int").IsRequired();
            Property(x => x.CompanyYearId).HasColumnName(@"CompanyYearId").HasColumnType("int").IsRequired();

			// A period cannot exist without a calculation state. Deleting a state does not delete
			// its periods.
			HasRequired(a => a.CalculationState)
     			.WithMany(b => b.carbonx_Period)
            	.HasForeignKey(c => c.CalculationStateId)
            	.WillCascadeOnDelete(false);

			// Same rule for the company year: CompanyYearId must match an existing row.
			HasRequired(a => a.carbonx_CompanyYear)
     			.WithMany(b => b.carbonx_Period)
            	.HasForeignKey(c => c.CompanyYearId)
            	.WillCascadeOnDelete(false);
        }
    }
}
