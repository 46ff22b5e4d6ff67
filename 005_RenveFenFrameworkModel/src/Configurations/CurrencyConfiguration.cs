/*
 * Maps the Currency entity to tbl_Currency, which stores a three-character code, a name, reporting
 * and override flags and an optional conversion rate, and keeps each code unique.
 */
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
    public class CurrencyConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<Currency>
    {
        public CurrencyConfiguration() : this("dbo")
        {
        }

        public CurrencyConfiguration(string schema)
        {
            ToTable("tbl_Currency", schema);
            HasKey(x => x.CurrencyID);
            Property(x => x.CurrencyID).HasColumnName("CurrencyID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // nchar(3) is fixed length, so SQL Server pads a shorter code such as "AB" to "AB "
            // with a trailing space.
            Property(x => x.CurrencyCode).HasColumnName("CurrencyCode").HasColumnType("nchar").IsRequired().IsFixedLength().HasMaxLength(3);
            Property(x => x.CurrencyName).HasColumnName("CurrencyName").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
            Property(x => x.IsReportingCurrency).HasColumnName("IsReportingCurrency").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
            // The column is nullable, so a currency can exist without a rate. When a rate is set,
            // it keeps 9 decimal places.
            Property(x => x.ConvertRate).HasColumnName("ConvertRate").HasColumnType("decimal").IsOptional().HasPrecision(28, 9);
            Property(x => x.HasLocalCurrencyOverride).HasColumnName("HasLocalCurrencyOverride").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");

            // The database rejects a second currency with the same code.
            HasIndex(x => x.CurrencyCode).HasName("IX_Currency_Unique").IsUnique();
        }
    }
}
