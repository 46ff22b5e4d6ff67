/*
 * Maps CountryCode onto tbl_CountryCode in the given schema, "dbo" by default, setting the
 * identity key, the column types and the two required links to User.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
    public class CountryCodeConfiguration : EntityTypeConfiguration<CountryCode>
    {
        public CountryCodeConfiguration() : this("dbo")
        {
        }

        public CountryCodeConfiguration(string schema)
        {
            ToTable("tbl_CountryCode", schema);
            HasKey(x => x.CountryCodeID);

            Property(x => x.CountryCodeID).HasColumnName("CountryCodeID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // Both code columns are fixed-length nchar, so SQL Server pads a shorter value with
            // trailing spaces, and the value comes back padded when read.
            Property(x => x.TwoLetterCode).HasColumnName("TwoLetterCode").HasColumnType("nchar").IsRequired().IsFixedLength().HasMaxLength(2);
            Property(x => x.ThreeLetterCode).HasColumnName("ThreeLetterCode").HasColumnType("nchar").IsRequired().IsFixedLength().HasMaxLength(3);
            Property(x => x.Country).HasColumnName("Country").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            Property(x => x.NumericCode).HasColumnName("NumericCode").HasColumnType("smallint").IsRequired();
            Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            // The datetime type has a smaller range and coarser precision than DateTime, so values
            // are rounded when saved.
            Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();

            // Foreign keys
            HasRequired(a => a.CreatedByUser).WithMany(b => b.CountryCode_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false); // FK_CountryCode_User
            // Separate collections on User keep the creator and modifier relations apart, and with
            // cascade delete off, deleting a user does not delete its country codes.
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.CountryCode_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false); // FK_CountryCode_User1
        }
    }
}
