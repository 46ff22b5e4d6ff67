/*
 * Maps RTLOBHeader to tbl_RTLOBHeader for Entity Framework 6, with an int identity key, required
 * company and user links, and an optional tax-year link. The parameterless constructor selects the
 * dbo schema.
 */
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
    public class RTLOBHeaderConfiguration : EntityTypeConfiguration<RTLOBHeader>
    {
        public RTLOBHeaderConfiguration()
            : this("dbo")
        {
		}

        public RTLOBHeaderConfiguration(string schema)
        {
            ToTable("tbl_RTLOBHeader", schema);
            // HasKey and the Key attribute on the entity name the same column; in EF6 the fluent
            // call wins if the two ever differ.
            HasKey(x => x.RTLOBHeaderID);

            Property(x => x.RTLOBHeaderID).HasColumnName("RTLOBHeaderID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.CompanyID).HasColumnName("CompanyID").HasColumnType("int").IsRequired();
            Property(x => x.IsAccepted).HasColumnName("IsAccepted").HasColumnType("bit").IsRequired();
            // This nullable, optional column is the foreign key behind the TaxYear navigation, as
            // set by HasForeignKey below, and a null leaves TaxYear empty.
            Property(x => x.LastAcceptedTaxYearID).HasColumnName("LastAcceptedTaxYearID").HasColumnType("int").IsOptional();
            Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();

            // Foreign keys

            HasOptional(a => a.TaxYear).WithMany(b => b.RTLOBHeader).HasForeignKey(c => c.LastAcceptedTaxYearID).WillCascadeOnDelete(false);
            HasRequired(a => a.Company).WithMany(b => b.RTLOBHeader).HasForeignKey(c => c.CompanyID).WillCascadeOnDelete(false);
            // The two user links use separate collections on User so EF keeps them apart. None of
            // the four links cascades on delete.
            HasRequired(a => a.CreatedByUser).WithMany(b => b.RTLOBHeader_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false);
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.RTLOBHeader_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false);
        }
    }
}
