/*
 * Maps the facility entity to the Facility table for Entity Framework, in the carbonx schema
 * unless another schema is passed in. A facility must belong to one company, through the required
 * CompanyId. Its address and contact are optional and are linked through nullable id columns.
 */
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
    public class carbonx_FacilityConfiguration : EntityTypeConfiguration<carbonx_Facility>
    {
        public carbonx_FacilityConfiguration()
            : this("carbonx")
        {
        }

        public carbonx_FacilityConfiguration(string schema)
        {
            ToTable("Facility", schema);
            HasKey(x => x.Id);

            Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.Name).HasColumnName("Name").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            Property(x => x.CompanyId).HasColumnName("CompanyId").HasColumnType("int").IsRequired();
            Property(x => x.FacilityCommissioningDate).HasColumnName("FacilityCommissioningDate").HasColumnType("datetime2").IsOptional();
            Property(x => x.AddressId).HasColumnName("AddressId").HasColumnType("int").IsOptional();
            Property(x => x.ContactId).HasColumnName("ContactId").HasColumnType("int").IsOptional();
            // This flag is stored as a NOT NULL bit, so it has a value even when ContactId is
            // null.
            Property(x => x.FacilityContactSameAsDataProviderContact).HasColumnName("FacilityContactSameAsDataProviderContact").HasColumnType("bit").IsRequired();
            Property(x => x.ValidFrom).HasColumnName("ValidFrom").HasColumnType("datetime2").IsRequired().HasDefaultSqlValue("GETDATE()");

            // Cascade is off on all three links. The address and contact keys are nullable, so a
            // facility row can be saved with neither set, but never without a company.
            HasOptional(a => a.AddressBook).WithMany(b => b.carbonx_Facility).HasForeignKey(c => c.AddressId).WillCascadeOnDelete(false);
            HasOptional(a => a.Contact).WithMany(b => b.carbonx_Facility).HasForeignKey(c => c.ContactId).WillCascadeOnDelete(false);
            HasRequired(a => a.Company).WithMany(b => b.carbonx_Facility).HasForeignKey(c => c.CompanyId).WillCascadeOnDelete(false);
        }
    }
}
