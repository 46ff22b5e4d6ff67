/*
 * Maps the CTLOBHeader entity to tbl_CTLOBHeader, which holds for each company an accepted flag
 * and, optionally, the last accepted tax year.
 */
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    public class CTLOBHeaderConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<CTLOBHeader>
    {
        public CTLOBHeaderConfiguration() : this("dbo")
        {
        }

        public CTLOBHeaderConfiguration(string schema)
        {
            ToTable("tbl_CTLOBHeader", schema);
            HasKey(x => x.CTLOBHeaderID);
            Property(x => x.CTLOBHeaderID).HasColumnName("CTLOBHeaderID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.CompanyID).HasColumnName("CompanyID").HasColumnType("int").IsRequired();
            Property(x => x.IsAccepted).HasColumnName("IsAccepted").HasColumnType("bit").IsRequired();
            Property(x => x.LastAcceptedTaxYearID).HasColumnName("LastAcceptedTaxYearID").HasColumnType("int").IsOptional();

            // The nullable LastAcceptedTaxYearID is the foreign key for the TaxYear navigation, so
            // a header with no accepted year simply has no TaxYear.
            HasOptional(a => a.TaxYear).WithMany(b => b.CTLOBHeader).HasForeignKey(c => c.LastAcceptedTaxYearID).WillCascadeOnDelete(false);
            HasRequired(a => a.Company).WithMany(b => b.CTLOBHeader).HasForeignKey(c => c.CompanyID).WillCascadeOnDelete(false);
            // The index is unique on CompanyID alone, so each company has at most one such header
            // and a second insert for it fails.
            HasIndex(x => x.CompanyID).HasName("IX_tbl_CTLOBHeader_Unique").IsUnique();
        }
    }
}
