/*
 * Maps carbonx_DataProvider to the DataProvider table. Text columns become required nvarchar with
 * the same limits as the class attributes, the override dates and the four reference ids become
 * nullable columns, and the two flags become bit. Each reference id is then tied to its navigation
 * property as an optional relation, so a provider can exist without any address or contact.
 */
#pragma warning disable

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model;

namespace RenveFen.Framework.Model
{
    public class carbonx_DataProviderConfiguration : EntityTypeConfiguration<carbonx_DataProvider>
    {
        /// <summary>
        /// The default schema is carbonx; the string overload takes any other schema.
        /// </summary>
        public carbonx_DataProviderConfiguration() : this("carbonx")
        {
        }
        
        public carbonx_DataProviderConfiguration(string schema)
        {
			ToTable("DataProvider", schema);
			HasKey(x => x.Id);
        
			Property(x => x.Id).HasColumnName(@"Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
			// IsRequired makes these columns NOT NULL, but an empty string still satisfies it,
			// which is why the class seeds its address fields with "".
			Property(x => x.WarehouseNumber).HasColumnName(@"WarehouseNumber").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
			Property(x => x.ExciseCode).HasColumnName(@"ExciseCode").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
			Property(x => x.Licensee).HasColumnName(@"Licensee").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
			Property(x => x.TradingAs).HasColumnName(@"TradingAs").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
			Property(x => x.AddressLine1).HasColumnName(@"AddressLine1").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
			Property(x => x.AddressLine2).HasColumnName(@"AddressLine2").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
			Property(x => x.PostalCode).HasColumnName(@"PostalCode").HasColumnType("nvarchar").IsRequired().HasMaxLength(15);
			// IsOptional lets these datetime2 columns hold NULL, matching the nullable DateTime?
			// properties.
			Property(x => x.AccountingPeriodStartOverride).HasColumnName(@"AccountingPeriodStartOverride").HasColumnType("datetime2").IsOptional();
			Property(x => x.AccountingPeriodEndOverride).HasColumnName(@"AccountingPeriodEndOverride").HasColumnType("datetime2").IsOptional();
			Property(x => x.PhysicalAddressId).HasColumnName(@"PhysicalAddressId").HasColumnType("int").IsOptional();
			Property(x => x.MailingAddressId).HasColumnName(@"MailingAddressId").HasColumnType("int").IsOptional();
			// bit holds the .NET bool, and the column is required because the property can't be
			// null.
			Property(x => x.MailingAddressSameAsPhysicalAddress).HasColumnName(@"MailingAddressSameAsPhysicalAddress").HasColumnType("bit").IsRequired();
			Property(x => x.ACOContactId).HasColumnName(@"ACOContactId").HasColumnType("int").IsOptional();
			Property(x => x.GeneralContactId).HasColumnName(@"GeneralContactId").HasColumnType("int").IsOptional();
			Property(x => x.GeneralContactSameAsACOContact).HasColumnName(@"GeneralContactSameAsACOContact").HasColumnType("bit").IsRequired();

			// Foreign keys
			HasOptional(a => a.ACOContact).WithMany(b => b.carbonx_DataProvider_ACOContactId).HasForeignKey(c => c.ACOContactId).WillCascadeOnDelete(false); // FK_DataProvider_ACOContact
			// Each optional relation reads its own id column and uses a separate collection on
			// Contact or AddressBook, which keeps the two links to the same table apart. For
			// example, GeneralContactId 7 with ACOContactId null links only GeneralContact. With
			// cascade delete off, deleting a referenced row is not carried to providers, so their
			// ids have to be cleared first.
			HasOptional(a => a.GeneralContact).WithMany(b => b.carbonx_DataProvider_GeneralContactId).HasForeignKey(c => c.GeneralContactId).WillCascadeOnDelete(false); // FK_DataProvider_GeneralContact
			HasOptional(a => a.MailingAddress).WithMany(b => b.carbonx_DataProvider_MailingAddressId).HasForeignKey(c => c.MailingAddressId).WillCascadeOnDelete(false); // FK_DataProvider_MailingAddress
			HasOptional(a => a.PhysicalAddress).WithMany(b => b.carbonx_DataProvider_PhysicalAddressId).HasForeignKey(c => c.PhysicalAddressId).WillCascadeOnDelete(false); // FK_DataProvider_PhysicalAddress
        }
    }
}
#pragma warning restore 1591
