/*
 * Maps the CTLHeader entity to tbl_CTLHeader and ties each header to a required company and tax
 * period.
 */
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    public class CTLHeaderConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<CTLHeader>
    {
        public CTLHeaderConfiguration() : this("dbo")
        {
        }

        public CTLHeaderConfiguration(string schema)
        {
            ToTable("tbl_CTLHeader", schema);
            HasKey(x => x.CTLHeaderID);
            Property(x => x.CTLHeaderID).HasColumnName("CTLHeaderID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.CompanyID).HasColumnName("CompanyID").HasColumnType("int").IsRequired();
            Property(x => x.TaxPeriodID).HasColumnName("TaxPeriodID").HasColumnType("int").IsRequired();

            // Without cascade, a company or tax period cannot be deleted while a header still
            // references it.
            HasRequired(a => a.Company).WithMany(b => b.CTLHeader).HasForeignKey(c => c.CompanyID).WillCascadeOnDelete(false);
            HasRequired(a => a.TaxPeriod).WithMany(b => b.CTLHeader).HasForeignKey(c => c.TaxPeriodID).WillCascadeOnDelete(false);
            // Because the pair is unique, the database rejects a second header for the same
            // company and tax period on insert or update.
            HasIndex(x => new { x.CompanyID, x.TaxPeriodID }).HasName("IX_tbl_CTLHeader_CompanyID_TaxPeriodID").IsUnique();
        }
    }
}
