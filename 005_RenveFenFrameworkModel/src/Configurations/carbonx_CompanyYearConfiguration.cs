/*
 * Maps carbonx_CompanyYear, which is a row linking one carbonx_Year to one Company, to the
 * CompanyYear table in the carbonx schema by default. Both foreign keys are required, and the year
 * and the company each expose these rows as a carbonx_CompanyYear collection.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    public class carbonx_CompanyYearConfiguration : EntityTypeConfiguration<carbonx_CompanyYear>
    {
        public carbonx_CompanyYearConfiguration()
            : this("carbonx")
        {
        }

        public carbonx_CompanyYearConfiguration(string schema)
        {
            ToTable("CompanyYear", schema);
            HasKey(x => x.Id);

            Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.YearId).HasColumnName("YearId").HasColumnType("int").IsRequired();
            Property(x => x.CompanyId).HasColumnName("CompanyId").HasColumnType("int").IsRequired();
            
            // Neither link cascades, so a year or company that still has CompanyYear rows cannot
            // be deleted until those rows are removed.
            HasRequired(a => a.carbonx_Year).WithMany(b => b.carbonx_CompanyYear).HasForeignKey(c => c.YearId).WillCascadeOnDelete(false);
            HasRequired(a => a.Company).WithMany(b => b.carbonx_CompanyYear).HasForeignKey(c => c.CompanyId).WillCascadeOnDelete(false);
        }

    }
}
