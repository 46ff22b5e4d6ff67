/*
 * Maps carbonx_CompanyYear to the CompanyYear table and declares both parents, Year and Company,
 * as required relations keyed by the two id columns.
 */
#pragma warning disable

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model;

namespace RenveFen.Framework.Model
{
    public class carbonx_CompanyYearConfiguration : EntityTypeConfiguration<carbonx_CompanyYear>
    {
        /// <summary>
        /// The default schema is carbonx; the other constructor lets a caller place the table
        /// elsewhere.
        /// </summary>
        public carbonx_CompanyYearConfiguration() : this("carbonx")
        {
        }
        
        public carbonx_CompanyYearConfiguration(string schema)
        {
			ToTable("CompanyYear", schema);
			HasKey(x => x.Id);
        
			Property(x => x.Id).HasColumnName(@"Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
			Property(x => x.YearId).HasColumnName(@"YearId").HasColumnType("int").IsRequired();
			Property(x => x.CompanyId).HasColumnName(@"CompanyId").HasColumnType("int").IsRequired();

			// Foreign keys
			HasRequired(a => a.carbonx_Year).WithMany(b => b.carbonx_CompanyYear).HasForeignKey(c => c.YearId).WillCascadeOnDelete(false); // FK_CompanyYear_Year
			// Cascade delete is off for both parents, so EF does not remove CompanyYear rows when
			// a year or company is deleted; those rows have to be removed first.
			HasRequired(a => a.Company).WithMany(b => b.carbonx_CompanyYear).HasForeignKey(c => c.CompanyId).WillCascadeOnDelete(false); // FK_CompanyYear_Company
        }
    }
}
#pragma warning restore 1591
