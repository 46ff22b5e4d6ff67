/*
 * Maps RTLHeader to tbl_RTLHeader for Entity Framework 6, with an int identity key and required
 * links to the company, the tax period and the creating and modifying users. The schema is dbo
 * unless another is passed.
 */
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
    public class RTLHeaderConfiguration : EntityTypeConfiguration<RTLHeader>
    {
        public RTLHeaderConfiguration()
            : this("dbo")
        {
		}

        public RTLHeaderConfiguration(string schema)
        {
            ToTable("tbl_RTLHeader", schema);
            HasKey(x => x.RTLHeaderID);

            // Unlike the bigint item keys, the header key is an int identity, and item rows store
            // it in their int RTLHeaderID column.
            Property(x => x.RTLHeaderID).HasColumnName("RTLHeaderID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.CompanyID).HasColumnName("CompanyID").HasColumnType("int").IsRequired();
            Property(x => x.TaxPeriodID).HasColumnName("TaxPeriodID").HasColumnType("int").IsRequired();
            Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();

            // Foreign keys

            HasRequired(a => a.Company).WithMany(b => b.RTLHeader).HasForeignKey(c => c.CompanyID).WillCascadeOnDelete(false);
            // Each user link points at its own collection on User, so EF does not confuse the two
            // keys to the same table. None of the four links cascades, so deleting a company,
            // period or user never removes headers.
            HasRequired(a => a.CreatedByUser).WithMany(b => b.RTLHeader_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false);
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.RTLHeader_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false);
            HasRequired(a => a.TaxPeriod).WithMany(b => b.RTLHeader).HasForeignKey(c => c.TaxPeriodID).WillCascadeOnDelete(false);
        }
    }
}
