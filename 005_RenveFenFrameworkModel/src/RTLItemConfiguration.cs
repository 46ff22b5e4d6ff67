/*
 * Maps RTLItem to tbl_RTLItem for Entity Framework 6. Each row is one value under an RTLHeader,
 * tied to a required calculation group and tax year, an optional calculation item, and the
 * creating and modifying users. The parameterless constructor chains to the schema constructor,
 * making dbo the schema unless another is passed.
 */
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
    public class RTLItemConfiguration : EntityTypeConfiguration<RTLItem>
    {
        public RTLItemConfiguration()
            : this("dbo")
        {
		}

        public RTLItemConfiguration(string schema)
        {
            ToTable("tbl_RTLItem", schema);
            HasKey(x => x.RTLItemID);

            // A bigint identity key is assigned by the database on insert and is wider than the
            // int header key the row belongs to.
            Property(x => x.RTLItemID).HasColumnName("RTLItemID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.RTLHeaderID).HasColumnName("RTLHeaderID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationGroupID).HasColumnName("CalculationGroupID").HasColumnType("int").IsRequired();
            // CalculationItemID is the only nullable foreign key here and matches the HasOptional
            // link below; the other five links are required.
            Property(x => x.CalculationItemID).HasColumnName("CalculationItemID").HasColumnType("bigint").IsOptional();
            Property(x => x.TaxYearID).HasColumnName("TaxYearID").HasColumnType("int").IsRequired();
            // With precision 28 and scale 9, a value of -0.5 is held as -0.500000000, and the
            // whole part may use up to 19 digits.
            Property(x => x.Value).HasColumnName("Value").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();

            // Foreign keys

            HasOptional(a => a.CalculationItem).WithMany(b => b.RTLItem).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false);
            HasRequired(a => a.CalculationGroup).WithMany(b => b.RTLItem).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false);
            HasRequired(a => a.CreatedByUser).WithMany(b => b.RTLItem_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false);
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.RTLItem_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false);
            // Deleting a header does not cascade to its items, so the database refuses to delete a
            // header while RTLItem rows still reference it.
            HasRequired(a => a.RTLHeader).WithMany(b => b.RTLItem).HasForeignKey(c => c.RTLHeaderID).WillCascadeOnDelete(false);
            HasRequired(a => a.TaxYear).WithMany(b => b.RTLItem).HasForeignKey(c => c.TaxYearID).WillCascadeOnDelete(false);
        }
    }
}
