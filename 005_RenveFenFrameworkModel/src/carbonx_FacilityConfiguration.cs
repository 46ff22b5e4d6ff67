/*
 * Maps carbonx_Facility to the Facility table and sets column types and the three foreign key
 * relationships. The parameterless constructor passes the default schema to the second
 * constructor, which holds all the mapping. The mapped columns repeat the entity's annotations,
 * such as the 100-character name and nullable IDs.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
	public class carbonx_FacilityConfiguration : EntityTypeConfiguration<carbonx_Facility>
    {
        /// <summary>
        /// Without an explicit schema, the table lives in the "carbonx" schema.
        /// </summary>
        public carbonx_FacilityConfiguration() : this("carbonx")
        {
        }
 
        public carbonx_FacilityConfiguration(string schema)
        {
            ToTable("Facility", schema);
            HasKey(x => x.Id);

            // The database assigns the Id on insert, so any Id set on a new entity before saving
            // is not used.
            Property(x => x.Id).HasColumnName(@"Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.Name).HasColumnName(@"Name").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            Property(x => x.CompanyId).HasColumnName(@"CompanyId").HasColumnType("int").IsRequired();
            Property(x => x.FacilityCommissioningDate).HasColumnName(@"FacilityCommissioningDate").HasColumnType("datetime2").IsOptional();
            Property(x => x.AddressId).HasColumnName(@"AddressId").HasColumnType("int").IsOptional();
            Property(x => x.ContactId).HasColumnName(@"ContactId").HasColumnType("int").IsOptional();
            Property(x => x.FacilityContactSameAsDataProviderContact).HasColumnName(@"FacilityContactSameAsDataProviderContact").HasColumnType("bit").IsRequired();
            Property(x => x.ValidFrom).HasColumnName(@"ValidFrom").HasColumnType("datetime2").IsRequired();

			// The relationship is optional because AddressId is nullable. With cascade off,
			// deleting an address book row does not delete the facilities that point to it.
			HasOptional(a => a.AddressBook)
     			.WithMany(b => b.carbonx_Facility)
            	.HasForeignKey(c => c.AddressId)
            	.WillCascadeOnDelete(false);

			HasOptional(a => a.Contact)
     			.WithMany(b => b.carbonx_Facility)
            	.HasForeignKey(c => c.ContactId)
            	.WillCascadeOnDelete(false);

			// The company is required, and CompanyId is a non-null int. Every facility row must
			// reference an existing company, and deleting that company does not cascade to its
			// facilities.
			HasRequired(a => a.Company)
     			.WithMany(b => b.carbonx_Facility)
            	.HasForeignKey(c => c.CompanyId)
            	.WillCascadeOnDelete(false);
        }
    }
}
