/*
 * Maps the RTLOBHeader entity to tbl_RTLOBHeader. Each row stores a required acceptance flag and
 * an optional last accepted tax year for a company, and a unique index allows only one row per
 * company.
 */
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration.Conventions;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    public class RTLOBHeaderConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<RTLOBHeader>
    {
        public RTLOBHeaderConfiguration()
            : this("dbo")
        {
        }

        public RTLOBHeaderConfiguration(string schema)
        {
            ToTable("tbl_RTLOBHeader", schema);
            HasKey(x => x.RTLOBHeaderID);
            Property(x => x.RTLOBHeaderID).HasColumnName("RTLOBHeaderID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.CompanyID).HasColumnName("CompanyID").HasColumnType("int").IsRequired();
            // Stored as a required bit, so it is never null.
            Property(x => x.IsAccepted).HasColumnName("IsAccepted").HasColumnType("bit").IsRequired();
            // May be null when no last accepted tax year is linked. Its navigation property is
            // TaxYear, mapped below.
            Property(x => x.LastAcceptedTaxYearID).HasColumnName("LastAcceptedTaxYearID").HasColumnType("int").IsOptional();

            HasOptional(a => a.TaxYear).WithMany(b => b.RTLOBHeader).HasForeignKey(c => c.LastAcceptedTaxYearID).WillCascadeOnDelete(false);
            HasRequired(a => a.Company).WithMany(b => b.RTLOBHeader).HasForeignKey(c => c.CompanyID).WillCascadeOnDelete(false);

            // The unique index covers CompanyID alone, so a second header for the same company
            // fails on insert whatever its tax year.
            HasIndex(x => x.CompanyID).HasName("IX_tbl_RTLOBHeader_Unique").IsUnique();
        }
    }
}
