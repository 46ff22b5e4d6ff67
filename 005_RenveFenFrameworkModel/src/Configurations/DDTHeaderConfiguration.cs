/*
 * Maps the DDTHeader entity onto tbl_DDTHeader for Entity Framework 6, tying each header to
 * exactly one company and one tax period. The parameterless constructor passes "dbo" to the schema
 * constructor, which sets the table, key, column types, relationships and index.
 */
namespace RenveFen.Framework.Model.Configurations
{
    using System.Data.Entity;
    using System.Data.Entity.ModelConfiguration;
    using System.ComponentModel.DataAnnotations.Schema;
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Framework.Model.Infrastructure;


    // DDTHeader
    public class DDTHeaderConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<DDTHeader>
    {
        public DDTHeaderConfiguration()
            : this("dbo")
        {
        }
    
        public DDTHeaderConfiguration(string schema)
        {
            ToTable("tbl_DDTHeader", schema);
            HasKey(x => x.DDTHeaderID );
    
            // Identity means the database assigns DDTHeaderID on insert, so any value set on a new
            // entity is not sent.
            this.Property(x => x.DDTHeaderID).HasColumnName("DDTHeaderID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            this.Property(x => x.CompanyID).HasColumnName("CompanyID").HasColumnType("int").IsRequired();
            this.Property(x => x.TaxPeriodID).HasColumnName("TaxPeriodID").HasColumnType("int").IsRequired();
    
            // Foreign keys
            this.HasRequired(a => a.Company).WithMany(b => b.DDTHeader).HasForeignKey(c => c.CompanyID).WillCascadeOnDelete(false);
            // With cascade off for both links, deleting a company or tax period that still has
            // headers is rejected by the foreign key instead of removing the headers.
            this.HasRequired(a => a.TaxPeriod).WithMany(b => b.DDTHeader).HasForeignKey(c => c.TaxPeriodID).WillCascadeOnDelete(false);
            // The unique composite index allows at most one header per company and tax period: a
            // second header for company 5 and period 12 fails when saved.
            HasIndex(x => new { x.CompanyID, x.TaxPeriodID }).HasName("IX_tbl_DDTHeader_CompanyID_TaxPeriodID").IsUnique();
        }
    }

}
