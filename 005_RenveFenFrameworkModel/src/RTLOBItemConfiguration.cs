/*
 * Maps RTLOBItem to tbl_RTLOBItem for Entity Framework 6, with the same columns and links as
 * RTLItem but keyed to an RTLOBHeader. Each row has a required calculation group and tax year, an
 * optional calculation item, a decimal value and audit columns. The parameterless constructor maps
 * into dbo.
 */
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
    public class RTLOBItemConfiguration : EntityTypeConfiguration<RTLOBItem>
    {
        public RTLOBItemConfiguration()
            : this("dbo")
        {
		}

        public RTLOBItemConfiguration(string schema)
        {
            ToTable("tbl_RTLOBItem", schema);
            HasKey(x => x.RTLOBItemID);

            // The bigint identity key is filled by the database on insert, while the header key it
            // points to is an int.
            Property(x => x.RTLOBItemID).HasColumnName("RTLOBItemID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.RTLOBHeaderID).HasColumnName("RTLOBHeaderID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationGroupID).HasColumnName("CalculationGroupID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationItemID).HasColumnName("CalculationItemID").HasColumnType("bigint").IsOptional();
            Property(x => x.TaxYearID).HasColumnName("TaxYearID").HasColumnType("int").IsRequired();
            // decimal(28,9) keeps 9 fractional digits and up to 19 integer digits, so 1000000 is
            // held as 1000000.000000000.
            Property(x => x.Value).HasColumnName("Value").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();

            // Foreign keys

            HasOptional(a => a.CalculationItem).WithMany(b => b.RTLOBItem).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false);
            HasRequired(a => a.CalculationGroup).WithMany(b => b.RTLOBItem).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false);
            HasRequired(a => a.CreatedByUser).WithMany(b => b.RTLOBItem_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false);
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.RTLOBItem_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false);
            // Deleting an RTLOBHeader does not cascade, so its items must go first or the database
            // refuses the delete.
            HasRequired(a => a.RTLOBHeader).WithMany(b => b.RTLOBItem).HasForeignKey(c => c.RTLOBHeaderID).WillCascadeOnDelete(false);
            // Each item has its own required tax year, separate from its header's optional last
            // accepted tax year, with a separate inverse collection on TaxYear.
            HasRequired(a => a.TaxYear).WithMany(b => b.RTLOBItem).HasForeignKey(c => c.TaxYearID).WillCascadeOnDelete(false);
        }
    }
}
