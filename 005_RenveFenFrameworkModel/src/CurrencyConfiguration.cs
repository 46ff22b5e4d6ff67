/*
 * Maps Currency to the tbl_Currency table with the Entity Framework 6 fluent API, fixing column
 * names, SQL types, lengths, the identity key and the two required links to User. In EF6, these
 * fluent settings take precedence over overlapping data annotations on Currency.
 */
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model
{

  public class CurrencyConfiguration:EntityTypeConfiguration<Currency>
  {
    /// <summary>
    /// With no argument, the table lives in the dbo schema.
    /// </summary>
    public CurrencyConfiguration():
      this("dbo")
    {}
    public CurrencyConfiguration(string schema)
    {
      ToTable("tbl_Currency", schema);
			
      HasKey(x => x.CurrencyID);

      // The ID is an identity column, so the database assigns it on insert and any value set
      // beforehand is not written.
      Property(x => x.CurrencyID)
        .HasColumnName("CurrencyID")
        .HasColumnType("int")
        .IsRequired()
        .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

      // A fixed-length nchar(3) column means SQL Server pads a shorter code with trailing spaces.
      Property(x => x.CurrencyCode)
        .HasColumnName("CurrencyCode")
        .HasColumnType("nchar")
        .IsRequired()
        .IsFixedLength()
        .HasMaxLength(3);

      Property(x => x.CurrencyName)
        .HasColumnName("CurrencyName")
        .HasColumnType("nvarchar")
        .IsRequired()
        .HasMaxLength(300);

      Property(x => x.IsReportingCurrency)
        .HasColumnName("IsReportingCurrency")
        .HasColumnType("bit")
        .IsRequired();

      Property(x => x.CreatedByUserID)
        .HasColumnName("CreatedByUserID")
        .HasColumnType("int")
        .IsRequired();

      Property(x => x.DateCreated)
        .HasColumnName("DateCreated")
        .HasColumnType("datetime")
        .IsRequired();

      Property(x => x.ModifiedByUserID)
        .HasColumnName("ModifiedByUserID")
        .HasColumnType("int")
        .IsRequired();

      Property(x => x.DateModified)
        .HasColumnName("DateModified")
        .HasColumnType("datetime")
        .IsRequired();

      Property(x => x.Active)
        .HasColumnName("Active")
        .HasColumnType("bit")
        .IsRequired();

      // Both user links are required and do not cascade, so a user still referenced as creator or
      // modifier cannot be deleted without first handling these rows. Each link uses its own
      // inverse collection on User.
      HasRequired(a => a.CreatedByUser).WithMany(b => b.Currency_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false);
      HasRequired(a => a.ModifiedByUser).WithMany(b => b.Currency_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false);

    }//configuration
  }//CurrencyConfiguration

}//RenveFen.Framework.Model
