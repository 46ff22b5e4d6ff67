/*
 * Maps calculation items onto tbl_CalculationItem, keyed by the bigint identity CalculationItemID.
 * Each item must belong to one calculation group. It may also link to another item in the same
 * table, to a tax year and to an item type. No relationship cascades on delete, and an index on
 * CalculationGroupID supports loading the items of one group.
 */
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
	public class CalculationItemConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<CalculationItem>
	{
		public CalculationItemConfiguration() : this("dbo") { }
		public CalculationItemConfiguration(string schema)
			: base()
		{
			ToTable("tbl_CalculationItem", schema);

			HasKey(x => x.CalculationItemID);

			Property(x => x.CalculationItemID).HasColumnName("CalculationItemID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
			Property(x => x.CalculationGroupID).HasColumnName("CalculationGroupID").HasColumnType("int").IsRequired();
			// LinkedCalculationItemID is a self-reference. Together with the relationship below,
			// the CalculationItems collection on an item holds the items that link to it.
			Property(x => x.LinkedCalculationItemID).HasColumnName("LinkedCalculationItemID").HasColumnType("bigint").IsOptional();
			Property(x => x.DisplayText).HasColumnName("DisplayText").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
			Property(x => x.TemplateItemCode).HasColumnName("TemplateItemCode").HasColumnType("nvarchar").IsOptional();
			Property(x => x.ExtraValues).HasColumnName("ExtraValues").HasColumnType("nvarchar").IsOptional();
			Property(x => x.FSCode).HasColumnName("FSCode").HasColumnType("nvarchar").IsOptional();
			Property(x => x.Tag).HasColumnName("Tag").HasColumnType("nvarchar").IsOptional();
			Property(x => x.Formula).HasColumnName("Formula").HasColumnType("nvarchar").IsOptional();
			Property(x => x.FootNote).HasColumnName("FootNote").HasColumnType("nvarchar").IsOptional();
			// decimal(28,9) keeps 9 digits after the point and 19 before it, so 1234.5 is stored
			// as 1234.500000000. Values with more than 19 integer digits cannot be stored.
			Property(x => x.DefaultValue).HasColumnName("DefaultValue").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
			Property(x => x.IsTotal).HasColumnName("IsTotal").HasColumnType("bit").IsRequired();
			Property(x => x.EntityID).HasColumnName("EntityID").HasColumnType("bigint").IsOptional();
			Property(x => x.CalculationItemTypeID).HasColumnName("CalculationItemTypeID").HasColumnType("int").IsOptional();
			Property(x => x.Sequence).HasColumnName("Sequence").HasColumnType("int").IsRequired().HasDefaultSqlValue("0");
			// ForTemplate and AllowEdit default to 1 in SQL, while Sequence defaults to 0.
			Property(x => x.ForTemplate).HasColumnName("ForTemplate").HasColumnType("bit").IsRequired().HasDefaultSqlValue("1");
			Property(x => x.TaxYearID).HasColumnName("TaxYearID").HasColumnType("int").IsOptional();
			Property(x => x.AllowEdit).HasColumnName("AllowEdit").HasColumnType("bit").IsRequired().HasDefaultSqlValue("1");

			// As in the group mapping, Id has no column, so queries must use CalculationItemID.
			Ignore(x => x.Id);

			// Cascade is off, so an item that other items link to cannot be deleted until those
			// links are cleared or removed.
			HasOptional(a => a.LinkedCalculationItem).WithMany(b => b.CalculationItems).HasForeignKey(c => c.LinkedCalculationItemID).WillCascadeOnDelete(false);
			HasOptional(a => a.TaxYear).WithMany(b => b.CalculationItem).HasForeignKey(c => c.TaxYearID).WillCascadeOnDelete(false);
			// WithMany() with no collection means the item type has no navigation back to its
			// items.
			HasOptional(a => a.CalculationItemType).WithMany().HasForeignKey(c => c.CalculationItemTypeID).WillCascadeOnDelete(false);
			HasRequired(a => a.CalculationGroup).WithMany(b => b.CalculationItem).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false);

			HasIndex(x => x.CalculationGroupID).HasName("IX_tbl_CalculationItem_CalculationGroupID");
		}
	}
}
