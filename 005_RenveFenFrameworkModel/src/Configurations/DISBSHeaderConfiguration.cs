/*
 * Maps the DISBSHeader entity onto tbl_DISBSHeader with an identity int key, required links to a
 * company and a tax period, and a unique index over that pair.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    public class DISBSHeaderConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<DISBSHeader>
    {
        /// <summary>
        /// Without a schema argument, the table is placed in dbo.
        /// </summary>
        public DISBSHeaderConfiguration() : this("dbo") { }
        public DISBSHeaderConfiguration(string schema)
        {
            ToTable("tbl_DISBSHeader", schema);
            HasKey(x => x.DISBSHeaderID);
            
            this.Property(x => x.DISBSHeaderID).HasColumnName(@"DISBSHeaderID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            this.Property(x => x.CompanyID).HasColumnName(@"CompanyID").HasColumnType("int").IsRequired();
            this.Property(x => x.TaxPeriodID).HasColumnName(@"TaxPeriodID").HasColumnType("int").IsRequired();
            
            // Foreign keys
            this.HasRequired(a => a.Company).WithMany(b => b.DISBSHeader).HasForeignKey(c => c.CompanyID).WillCascadeOnDelete(false);
            // Neither link cascades, so the database refuses to delete a company or tax period
            // that still has headers; those headers must be removed first.
            this.HasRequired(a => a.TaxPeriod).WithMany(b => b.DISBSHeader).HasForeignKey(c => c.TaxPeriodID).WillCascadeOnDelete(false);

            // Allows at most one header per company and tax period: saving a second row with
            // CompanyID 7 and TaxPeriodID 3 fails on this unique index.
            this.HasIndex(x => new { x.CompanyID, x.TaxPeriodID })
                .HasName("IX_tbl_DISBSHeader_CompanyID_TaxPeriodID")
                .IsUnique();
        }
    }
}
