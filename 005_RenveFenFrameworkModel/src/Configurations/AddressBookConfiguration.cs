/*
 * Maps the AddressBook entity onto a table with Entity Framework's fluent API, fixing each
 * column's name, SQL type, nullability and length or precision. The constructor runs every mapping
 * call at once, so the configuration is complete as soon as it is built and handed to a model
 * builder. Each address must belong to a company through CompanyId, and the last call passes
 * CompanyId and AddressLabel together to HasUniqueConstraint.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Data.Entity.Spatial;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
    public class AddressBookConfiguration : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<RenveFen.Framework.Model.Entities.AddressBook>
    {
        /// <summary>
        /// Chains to the schema overload with "dbo", so callers that do not pick a schema get SQL
        /// Server's default schema.
        /// </summary>
        public AddressBookConfiguration()
              :this("dbo")
        {
        }
        
        public AddressBookConfiguration(string schema)
        {
            ToTable("AddressBook", schema);
            HasKey(x => x.Id);

        
            // Properties
            // Primary Key
        Property(x => x.Id)
            .HasColumnName("Id")
            .HasColumnType("int")
            .IsRequired()
            .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity); // Primary key

        // nvarchar plus HasMaxLength(100) gives an nvarchar(100) column; IsRequired makes it NOT
        // NULL.
        Property(x => x.AddressLabel)
            .HasColumnName("AddressLabel")
            .HasColumnType("nvarchar")
            .IsRequired()
            .HasMaxLength(100);

        Property(x => x.AddressLine1)
            .HasColumnName("AddressLine1")
            .HasColumnType("nvarchar")
            .IsRequired()
            .HasMaxLength(200);

        Property(x => x.AddressLine2)
            .HasColumnName("AddressLine2")
            .HasColumnType("nvarchar")
            .IsOptional()
            .HasMaxLength(200);

        Property(x => x.StateOrProvince)
            .HasColumnName("StateOrProvince")
            .HasColumnType("nvarchar")
            .IsRequired()
            .HasMaxLength(100);

        Property(x => x.PostCode)
            .HasColumnName("PostCode")
            .HasColumnType("nvarchar")
            .IsRequired()
            .HasMaxLength(100);

        // Precision 18 with scale 7 leaves 11 digits before the point and seven after it, so a
        // value such as 151.2093000 fits.
        Property(x => x.Latitude)
            .HasColumnName("Latitude")
            .HasColumnType("decimal")
            .IsOptional()
            .HasPrecision(18,7);

        Property(x => x.Longitude)
            .HasColumnName("Longitude")
            .HasColumnType("decimal")
            .IsOptional()
            .HasPrecision(18,7);

        // The relationship declared next is required and does not cascade, so deleting a company
        // that still has address rows is refused by the database instead of removing them.
        Property(x => x.CompanyId)
            .HasColumnName("CompanyId")
            .HasColumnType("int")
            .IsRequired();
        // Foreign keys
        HasRequired(a => a.Company).WithMany(b => b.AddressBook).HasForeignKey(c => c.CompanyId).WillCascadeOnDelete(false);
        

        // Both column names go in as one comma-separated string that the compiler does not check,
        // so renaming either property must be repeated here by hand.
        this.HasUniqueConstraint("CompanyId,AddressLabel");
        }
    }
}
