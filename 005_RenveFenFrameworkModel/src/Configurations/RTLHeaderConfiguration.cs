/*
 * Maps the RTLHeader entity to tbl_RTLHeader. Each header is tied to one required company and one
 * tax period, and the database keeps that pair unique.
 */
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration.Conventions;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    public class RTLHeaderConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<RTLHeader>
    {
        public RTLHeaderConfiguration()
            : this("dbo")
        {
        }

        public RTLHeaderConfiguration(string schema)
        {
            ToTable("tbl_RTLHeader", schema);
            HasKey(x => x.RTLHeaderID);
            Property(x => x.RTLHeaderID).HasColumnName("RTLHeaderID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.CompanyID).HasColumnName("CompanyID").HasColumnType("int").IsRequired();
            Property(x => x.TaxPeriodID).HasColumnName("TaxPeriodID").HasColumnType("int").IsRequired();

            // Both links are required and do not cascade, so a company or tax period that still
            // has headers cannot be deleted.
            HasRequired(a => a.Company).WithMany(b => b.RTLHeader).HasForeignKey(c => c.CompanyID).WillCascadeOnDelete(false);
            HasRequired(a => a.TaxPeriod).WithMany(b => b.RTLHeader).HasForeignKey(c => c.TaxPeriodID).WillCascadeOnDelete(false);

            // A second header for the same pair, such as company 7 and period 3 twice, is rejected
            // by the database.
            HasIndex(x => new { x.CompanyID, x.TaxPeriodID }).HasName("IX_tbl_RTLHeader_CompanyID_TaxPeriodID").IsUnique();
        }
    }
}
