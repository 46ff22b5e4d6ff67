/*
 * Maps CompanyCurrency rows to tbl_CompanyCurrency; each row ties a company to a currency with a
 * sequence number, optional start and end dates and an optional spot rate. On top of the generic
 * base configuration, the constructor adds the table, key, columns, two required non-cascading
 * foreign keys and a non-unique index on CompanyID.
 */
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
    /// <summary>
    /// Entity Type Configuration for Company Currency.
    /// </summary>
    public class CompanyCurrencyConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<CompanyCurrency>
    {
        public CompanyCurrencyConfiguration() : this("dbo")
        {
        }

        public CompanyCurrencyConfiguration(string schema)
        {
            ToTable("tbl_CompanyCurrency", schema);
            HasKey(x => x.CompanyCurrencyID);

            Property(x => x.CompanyCurrencyID).HasColumnName("CompanyCurrencyID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.CompanyID).HasColumnName("CompanyID").HasColumnType("int").IsRequired();
            // Sequence is required with no default, so every insert must carry a value; nothing
            // here makes it unique per company.
            Property(x => x.Sequence).HasColumnName("Sequence").HasColumnType("int").IsRequired();
            Property(x => x.ChangeLC).HasColumnName("ChangeLC").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
            Property(x => x.ChangeFC).HasColumnName("ChangeFC").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
            Property(x => x.ChangeHI).HasColumnName("ChangeHI").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
            Property(x => x.CurrencyID).HasColumnName("CurrencyID").HasColumnType("int").IsRequired();
            Property(x => x.StartDate).HasColumnName("StartDate").HasColumnType("datetime").IsOptional();
            Property(x => x.EndDate).HasColumnName("EndDate").HasColumnType("datetime").IsOptional();
            Property(x => x.SpotRate).HasColumnName("SpotRate").HasColumnType("decimal").IsOptional().HasPrecision(28, 9);
            Property(x => x.Implemented).HasColumnName("Implemented").HasColumnType("bit").IsRequired().HasDefaultSqlValue("1");

            // Every row must reference an existing company and currency; with cascade off,
            // deleting either parent fails while rows still point at it.
            HasRequired(a => a.Company)
                .WithMany(b => b.CompanyCurrency)
                .HasForeignKey(c => c.CompanyID)
                .WillCascadeOnDelete(false);

            HasRequired(a => a.Currency)
                .WithMany(b => b.CompanyCurrency)
                .HasForeignKey(c => c.CurrencyID)
                .WillCascadeOnDelete(false);

            // The index is not unique, so a company can own many currency rows; it speeds lookups
            // by company.
            HasIndex(x => x.CompanyID).HasName("IX_tbl_CompanyCurrency_CompanyID");
        }
    }
}
