/*
 * Maps the CountryCode entity to tbl_CountryCode with the key CountryCodeID, fixed-length two- and
 * three-letter codes, a country name and a numeric code, plus three indexes over the letter codes.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
    public class CountryCodeConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<CountryCode>
    {
        public CountryCodeConfiguration()
            : this("dbo")
        {
        }

        public CountryCodeConfiguration(string schema)
        {
            ToTable("tbl_CountryCode", schema);
            HasKey(x => x.CountryCodeID);

            Property(x => x.CountryCodeID).HasColumnName("CountryCodeID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // An nchar column with IsFixedLength stores exactly 2 or 3 characters, and SQL Server
            // pads shorter values with spaces.
            Property(x => x.TwoLetterCode).HasColumnName("TwoLetterCode").HasColumnType("nchar").IsRequired().IsFixedLength().HasMaxLength(2);
            Property(x => x.ThreeLetterCode).HasColumnName("ThreeLetterCode").HasColumnType("nchar").IsRequired().IsFixedLength().HasMaxLength(3);
            Property(x => x.Country).HasColumnName("Country").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            // A smallint column holds values only up to 32767.
            Property(x => x.NumericCode).HasColumnName("NumericCode").HasColumnType("smallint").IsRequired();

            // Indexes
            this.HasIndex(x => new { x.TwoLetterCode, x.ThreeLetterCode }).HasName("IX_tbl_CountryCode");
            // Each letter code is unique on its own, so inserting a second row with the same
            // TwoLetterCode or ThreeLetterCode fails at the database. The composite index above is
            // not unique.
            this.HasIndex(x => x.ThreeLetterCode).HasName("IX_tbl_CountryCode_ThreeLetterCode").IsUnique();
            this.HasIndex(x => x.TwoLetterCode).HasName("IX_tbl_CountryCode_TwoLetterCode").IsUnique();
        }
    }
}
