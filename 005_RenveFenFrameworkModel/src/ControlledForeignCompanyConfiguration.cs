/*
 * Maps the ControlledForeignCompany entity to its table for Entity Framework 6. It sets column
 * types, nullability and string length limits, and makes Id an identity key. It also configures
 * two foreign keys to Company: a required parent and an optional linked foreign company. Neither
 * cascades on delete.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
    // ControlledForeignCompany
    public class ControlledForeignCompanyConfiguration : EntityTypeConfiguration<ControlledForeignCompany>
    {
        /// <summary>
        /// Without an argument, the table is placed in the dbo schema.
        /// </summary>
        public ControlledForeignCompanyConfiguration()
            : this("dbo")
        {
        }

        public ControlledForeignCompanyConfiguration(string schema)
        {
            ToTable("ControlledForeignCompany", schema);
            HasKey(x => x.Id);

            // The database generates Id on insert.
            Property(x => x.Id).HasColumnName(@"Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.ParentCompanyId).HasColumnName(@"ParentCompanyId").HasColumnType("int").IsRequired();
            // Nullable. GetCurrency on a calculation reads this key to find the company whose
            // currency records apply.
            Property(x => x.LinkedForeignCompanyId).HasColumnName(@"LinkedForeignCompanyId").HasColumnType("int").IsOptional();
            // String limits are enforced as nvarchar lengths. Name allows 100 characters and
            // addresses allow up to 1000. Longer values fail validation or the insert.
            Property(x => x.Name).HasColumnName(@"Name").HasColumnType("nvarchar").IsOptional().HasMaxLength(100);
            Property(x => x.CreatedByUserID).HasColumnName(@"CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName(@"DateCreated").HasColumnType("datetime2").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName(@"ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName(@"DateModified").HasColumnType("datetime2").IsRequired();
            Property(x => x.RegisteredName).HasColumnName(@"RegisteredName").HasColumnType("nvarchar").IsOptional().HasMaxLength(200);
            Property(x => x.RegisteredAddress).HasColumnName(@"RegisteredAddress").HasColumnType("nvarchar").IsOptional().HasMaxLength(1000);
            Property(x => x.PhysicalAddress).HasColumnName(@"PhysicalAddress").HasColumnType("nvarchar").IsOptional().HasMaxLength(1000);
            Property(x => x.ContactEmail).HasColumnName(@"ContactEmail").HasColumnType("nvarchar").IsOptional().HasMaxLength(100);
            Property(x => x.ContactPhoneNumber).HasColumnName(@"ContactPhoneNumber").HasColumnType("nvarchar").IsOptional().HasMaxLength(100);
            Property(x => x.ForeignTaxReference).HasColumnName(@"ForeignTaxReference").HasColumnType("nvarchar").IsOptional().HasMaxLength(200);
            Property(x => x.CountryOfEffectiveManagement).HasColumnName(@"CountryOfEffectiveManagement").HasColumnType("nvarchar").IsOptional().HasMaxLength(100);
            Property(x => x.CountryOfIncorporation).HasColumnName(@"CountryOfIncorporation").HasColumnType("nvarchar").IsOptional().HasMaxLength(100);
            Property(x => x.PrimaryActivity).HasColumnName(@"PrimaryActivity").HasColumnType("nvarchar").IsOptional().HasMaxLength(200);
            // These bit columns and NumberOfEmployees are nullable, so "not answered" is kept
            // apart from false or zero.
            Property(x => x.ProtectedCellCompany).HasColumnName(@"ProtectedCellCompany").HasColumnType("bit").IsOptional();
            Property(x => x.TaxableAsPartOfAGroupTaxation).HasColumnName(@"TaxableAsPartOfAGroupTaxation").HasColumnType("bit").IsOptional();
            Property(x => x.ParticipationRightsExcluded).HasColumnName(@"ParticipationRightsExcluded").HasColumnType("bit").IsOptional();
            Property(x => x.NumberOfEmployees).HasColumnName(@"NumberOfEmployees").HasColumnType("int").IsOptional();

            // Foreign keys
            HasOptional(a => a.LinkedForeignCompany).WithMany(b => b.ControlledForeignCompany_LinkedForeignCompanyId).HasForeignKey(c => c.LinkedForeignCompanyId).WillCascadeOnDelete(false); // FK_dbo.ControlledForeignCompany_dbo.Company_LinkedForeignCompanyId
            // Both keys reference Company through separate inverse collections, so the parent and
            // linked relationships do not merge. Because cascade is off, a Company that is still
            // referenced cannot be deleted.
            HasRequired(a => a.ParentCompany).WithMany(b => b.ControlledForeignCompany_ParentCompanyId).HasForeignKey(c => c.ParentCompanyId).WillCascadeOnDelete(false); // FK_dbo.ControlledForeignCompany_dbo.Company_ParentCompanyId
        }
    }

}
