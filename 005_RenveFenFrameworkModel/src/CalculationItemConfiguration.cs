/*
 * Maps CalculationItem onto tbl_CalculationItem through Entity Framework's fluent API, in the
 * schema passed in or in dbo when none is given. It names each column and fixes its SQL type and
 * nullability. It then declares the five relationships: an optional link to another item, an
 * optional tax year, a required group and the two required audit users.
 */
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
	public class CalculationItemConfiguration : EntityTypeConfiguration<CalculationItem>
    {
        public CalculationItemConfiguration()
            : this("dbo")
        {
        }

        public CalculationItemConfiguration(string schema)
        {
            ToTable("tbl_CalculationItem", schema);
            HasKey(x => x.CalculationItemID);

            // The key is a bigint identity, matching the long property, and the database assigns
            // it on insert.
            Property(x => x.CalculationItemID).HasColumnName("CalculationItemID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.CalculationGroupID).HasColumnName("CalculationGroupID").HasColumnType("int").IsRequired();
            // This nullable bigint pairs with the long? property, and it is what makes the link to
            // another item optional.
            Property(x => x.LinkedCalculationItemID).HasColumnName("LinkedCalculationItemID").HasColumnType("bigint").IsOptional();
            Property(x => x.DisplayText).HasColumnName("DisplayText").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
            Property(x => x.Sequence).HasColumnName("Sequence").HasColumnType("int").IsRequired();
            Property(x => x.ForTemplate).HasColumnName("ForTemplate").HasColumnType("bit").IsRequired();
            Property(x => x.TaxYearID).HasColumnName("TaxYearID").HasColumnType("int").IsOptional();
            Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();
            Property(x => x.AllowEdit).HasColumnName("AllowEdit").HasColumnType("bit").IsRequired();

            // Foreign keys
            HasOptional(a => a.CalculationItem_LinkedCalculationItemID).WithMany(b => b.CalculationItem1).HasForeignKey(c => c.LinkedCalculationItemID).WillCascadeOnDelete(false);
            // Cascade is off on every relationship here. Removing a linked item, tax year, group
            // or user therefore does not delete the dependent items; those rows must be unlinked
            // or removed first.
            HasOptional(a => a.TaxYear).WithMany(b => b.CalculationItem).HasForeignKey(c => c.TaxYearID).WillCascadeOnDelete(false);
            // Every item must belong to an existing group, and the group's CalculationItem
            // collection is the other end of this link.
            HasRequired(a => a.CalculationGroup).WithMany(b => b.CalculationItem).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false);
            HasRequired(a => a.CreatedByUser).WithMany(b => b.CalculationItem_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false);
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.CalculationItem_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false);
        }
    }

}
