/*
 * Maps the data provider entity to the DataProvider table for Entity Framework's code-first model,
 * setting each property's column name, SQL type, length and nullability. The parameterless
 * constructor forwards "carbonx" to the schema constructor, which does all the mapping. Four
 * optional references to contacts and addresses are tied to nullable id columns, so a provider row
 * can be saved with none of them set.
 */
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
    public class carbonx_DataProviderConfiguration : EntityTypeConfiguration<carbonx_DataProvider>
    {
        public carbonx_DataProviderConfiguration()
            : this("carbonx")
        {
        }

        public carbonx_DataProviderConfiguration(string schema)
        {
            ToTable("DataProvider", schema);
            HasKey(x => x.Id);

            // Identity means the database assigns Id on insert, and EF reads the new key back
            // after the save; a value set on a new entity beforehand is not sent.
            Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.WarehouseNumber).HasColumnName("WarehouseNumber").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            Property(x => x.ExciseCode).HasColumnName("ExciseCode").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            Property(x => x.Licensee).HasColumnName("Licensee").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            Property(x => x.TradingAs).HasColumnName("TradingAs").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            // These three columns are NOT NULL, so EF validation rejects a null value before
            // saving. They also pass through HasEmptyStringDefaultSqlValue. PostalCode is capped
            // at 15 characters and the other two at 100.
            Property(x => x.AddressLine1).HasColumnName("AddressLine1").HasColumnType("nvarchar").IsRequired().HasMaxLength(100).HasEmptyStringDefaultSqlValue(); ;
            Property(x => x.AddressLine2).HasColumnName("AddressLine2").HasColumnType("nvarchar").IsRequired().HasMaxLength(100).HasEmptyStringDefaultSqlValue();
            Property(x => x.PostalCode).HasColumnName("PostalCode").HasColumnType("nvarchar").IsRequired().HasMaxLength(15).HasEmptyStringDefaultSqlValue();
            // The two override dates are nullable datetime2 columns, so nothing is stored until a
            // value is set.
            Property(x => x.AccountingPeriodStartOverride).HasColumnName("AccountingPeriodStartOverride").HasColumnType("datetime2").IsOptional();
            Property(x => x.AccountingPeriodEndOverride).HasColumnName("AccountingPeriodEndOverride").HasColumnType("datetime2").IsOptional();
            Property(x => x.PhysicalAddressId).HasColumnName("PhysicalAddressId").HasColumnType("int").IsOptional();
            Property(x => x.MailingAddressId).HasColumnName("MailingAddressId").HasColumnType("int").IsOptional();
            Property(x => x.MailingAddressSameAsPhysicalAddress).HasColumnName("MailingAddressSameAsPhysicalAddress").HasColumnType("bit").IsRequired();
            Property(x => x.ACOContactId).HasColumnName("ACOContactId").HasColumnType("int").IsOptional();
            Property(x => x.GeneralContactId).HasColumnName("GeneralContactId").HasColumnType("int").IsOptional();
            Property(x => x.GeneralContactSameAsACOContact).HasColumnName("GeneralContactSameAsACOContact").HasColumnType("bit").IsRequired();

            // Each of the four references has its own inverse collection and foreign key, so EF
            // builds four separate relationships. Cascade is off, so deleting a referenced contact
            // or address never deletes the provider rows that point at it.
            HasOptional(a => a.ACOContact).WithMany(b => b.carbonx_DataProvider_ACOContactId).HasForeignKey(c => c.ACOContactId).WillCascadeOnDelete(false);
            HasOptional(a => a.GeneralContact).WithMany(b => b.carbonx_DataProvider_GeneralContactId).HasForeignKey(c => c.GeneralContactId).WillCascadeOnDelete(false);
            HasOptional(a => a.MailingAddress).WithMany(b => b.carbonx_DataProvider_MailingAddressId).HasForeignKey(c => c.MailingAddressId).WillCascadeOnDelete(false);
            HasOptional(a => a.PhysicalAddress).WithMany(b => b.carbonx_DataProvider_PhysicalAddressId).HasForeignKey(c => c.PhysicalAddressId).WillCascadeOnDelete(false);
        }
    }
}
