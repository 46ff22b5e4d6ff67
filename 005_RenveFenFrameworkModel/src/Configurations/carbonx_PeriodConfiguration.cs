/*
 * Maps a period to the Period table for Entity Framework, in the carbonx schema unless another
 * schema is passed in. A period has a required description, start and end dates, a calculation
 * state and the company year it belongs to.
 */
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    public class carbonx_PeriodConfiguration : EntityTypeConfiguration<carbonx_Period>
    {
        public carbonx_PeriodConfiguration()
            : this("carbonx")
        {
        }

        public carbonx_PeriodConfiguration(string schema)
        {
            ToTable("Period", schema);
            HasKey(x => x.Id);

            Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.Description).HasColumnName("Description").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            Property(x => x.StartDate).HasColumnName("StartDate").HasColumnType("datetime2").IsRequired();
            Property(x => x.EndDate).HasColumnName("EndDate").HasColumnType("datetime2").IsRequired();
            Property(x => x.CalculationStateId).HasColumnName("CalculationStateId").HasColumnType("int").IsRequired();
            Property(x => x.CompanyYearId).HasColumnName("CompanyYearId").HasColumnType("int").IsRequired();

            // WithMany() with no argument makes this link one-way: a period points to its
            // calculation state, but the state has no collection of periods.
            HasRequired(a => a.CalculationState).WithMany().HasForeignKey(c => c.CalculationStateId).WillCascadeOnDelete(false);
            // This link is required and does not cascade, so the database blocks deleting a
            // company year until its periods are removed.
            HasRequired(a => a.carbonx_CompanyYear).WithMany(b => b.carbonx_Period).HasForeignKey(c => c.CompanyYearId).WillCascadeOnDelete(false);
        }
    }
}
