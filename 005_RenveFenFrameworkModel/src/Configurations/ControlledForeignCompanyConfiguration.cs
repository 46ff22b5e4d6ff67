/*
 * Maps the ControlledForeignCompany entity to its table for Entity Framework 6. It gives each
 * property a column name, SQL type, nullability and length limit, and wires a required link to a
 * parent company and an optional link to a linked foreign company. The parameterless constructor
 * passes "dbo" to the schema overload, where the whole mapping is declared.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
    public class ControlledForeignCompanyConfiguration : EntityTypeConfiguration<ControlledForeignCompany>
    {
        public ControlledForeignCompanyConfiguration()
            : this("dbo")
        {
        }

        public ControlledForeignCompanyConfiguration(string schema)
        {
            ToTable("ControlledForeignCompany", schema);
            HasKey(x => x.Id);

            // Identity key: the database generates Id on insert.
            Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.ParentCompanyId).HasColumnName("ParentCompanyId").HasColumnType("int").IsRequired();
            // LinkedForeignCompanyId may be NULL while ParentCompanyId is NOT NULL, matching the
            // HasOptional and HasRequired calls below.
            Property(x => x.LinkedForeignCompanyId).HasColumnName("LinkedForeignCompanyId").HasColumnType("int").IsOptional();
            // Name allows up to 100 characters. The other text columns below carry their own caps,
            // ranging from 100 up to 1000 for the two address fields.
            Property(x => x.Name).HasColumnName("Name").HasColumnType("nvarchar").IsOptional().HasMaxLength(100);
            Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime2").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime2").IsRequired();
            Property(x => x.RegisteredName).HasColumnName("RegisteredName").HasColumnType("nvarchar").IsOptional().HasMaxLength(200);
            Property(x => x.RegisteredAddress).HasColumnName("RegisteredAddress").HasColumnType("nvarchar").IsOptional().HasMaxLength(1000);
            Property(x => x.PhysicalAddress).HasColumnName("PhysicalAddress").HasColumnType("nvarchar").IsOptional().HasMaxLength(1000);
            Property(x => x.ContactEmail).HasColumnName("ContactEmail").HasColumnType("nvarchar").IsOptional().HasMaxLength(100);
            Property(x => x.ContactPhoneNumber).HasColumnName("ContactPhoneNumber").HasColumnType("nvarchar").IsOptional().HasMaxLength(100);
            Property(x => x.ForeignTaxReference).HasColumnName("ForeignTaxReference").HasColumnType("nvarchar").IsOptional().HasMaxLength(200);
            Property(x => x.CountryOfEffectiveManagement).HasColumnName("CountryOfEffectiveManagement").HasColumnType("nvarchar").IsOptional().HasMaxLength(100);
            Property(x => x.CountryOfIncorporation).HasColumnName("CountryOfIncorporation").HasColumnType("nvarchar").IsOptional().HasMaxLength(100);
            Property(x => x.PrimaryActivity).HasColumnName("PrimaryActivity").HasColumnType("nvarchar").IsOptional().HasMaxLength(200);
            // The three flags and NumberOfEmployees are nullable, so an unknown answer is stored
            // as NULL rather than false or zero.
            Property(x => x.ProtectedCellCompany).HasColumnName("ProtectedCellCompany").HasColumnType("bit").IsOptional();
            Property(x => x.TaxableAsPartOfAGroupTaxation).HasColumnName("TaxableAsPartOfAGroupTaxation").HasColumnType("bit").IsOptional();
            Property(x => x.ParticipationRightsExcluded).HasColumnName("ParticipationRightsExcluded").HasColumnType("bit").IsOptional();
            Property(x => x.NumberOfEmployees).HasColumnName("NumberOfEmployees").HasColumnType("int").IsOptional();

            // Foreign keys
            HasOptional(a => a.LinkedForeignCompany).WithMany(b => b.ControlledForeignCompany_LinkedForeignCompanyId).HasForeignKey(c => c.LinkedForeignCompanyId).WillCascadeOnDelete(false);
            // Neither relationship cascades on delete, so a parent or linked company that is still
            // referenced by controlled foreign companies cannot be removed until those rows are
            // cleared. Each inverse collection carries the foreign key name, giving each
            // navigation its own collection on the other side.
            HasRequired(a => a.ParentCompany).WithMany(b => b.ControlledForeignCompany_ParentCompanyId).HasForeignKey(c => c.ParentCompanyId).WillCascadeOnDelete(false);
        }
    }
}
