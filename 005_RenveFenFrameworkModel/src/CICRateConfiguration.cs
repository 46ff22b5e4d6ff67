/*
 * Maps CICRate to tbl_CICRate, in dbo by default. The mapping has a bigint identity key,
 * per-column SQL types and precisions, and four required relationships: CompanyIncomeCategory,
 * TaxPeriod and two users.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
    public class CICRateConfiguration : EntityTypeConfiguration<CICRate>
    {
        public CICRateConfiguration() : this("dbo")
        {
        }

        public CICRateConfiguration(string schema)
        {
            ToTable("tbl_CICRate", schema);            
            HasKey(x => x.CICRateID);            
            Property(x => x.CICRateID).HasColumnName(@"CICRateID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.TaxPeriodID).HasColumnName(@"TaxPeriodID").HasColumnType("int").IsRequired();
            Property(x => x.CompanyIncomeCategoryID).HasColumnName(@"CompanyIncomeCategoryID").HasColumnType("int").IsRequired();
            // Precision 28 with scale 9 holds up to 19 whole digits and 9 decimals, so a rate of
            // 12.5 is kept as 12.500000000.
            Property(x => x.TaxRate).HasColumnName(@"TaxRate").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.CreatedByUserID).HasColumnName(@"CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName(@"DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName(@"ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName(@"DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName(@"Active").HasColumnType("bit").IsRequired();
            // GoldMiningTaxRate uses precision 34 with scale 9, which allows 25 whole digits
            // against TaxRate's 19.
            Property(x => x.GoldMiningTaxRate).HasColumnName(@"GoldMiningTaxRate").HasColumnType("decimal").IsRequired().HasPrecision(34, 9);
            // Every relationship here disables cascade delete, so removing a category, tax period
            // or user does not delete its rates. The two User links each use their own inverse
            // collection so Entity Framework keeps them apart.
            HasRequired(a => a.CompanyIncomeCategory).WithMany(b => b.CICRate).HasForeignKey(c => c.CompanyIncomeCategoryID).WillCascadeOnDelete(false); // FK_CICRate_CompanyIncomeCategory
            HasRequired(a => a.CreatedByUser).WithMany(b => b.CICRate_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false); // FK_tbl_CICRate_CreatedByUser
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.CICRate_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false); // FK_tbl_CICRate_ModifiedByUser
            HasRequired(a => a.TaxPeriod).WithMany(b => b.CICRate).HasForeignKey(c => c.TaxPeriodID).WillCascadeOnDelete(false); // FK_tbl_CICRate_TaxPeriod
        }
    }

}
