/*
 * Maps calculation groups onto tbl_CalculationGroup, keyed by the identity column
 * CalculationGroupID. Each group must belong to one calculation template and is listed in that
 * template's CalculationGroup collection. The other columns hold layout and permission flags for
 * the group, and several of those flags carry default SQL values. The inherited Id property is
 * kept out of the mapping, and an index on CalculationTemplateID supports loading all groups of
 * one template.
 */
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
	public class CalculationGroupConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<CalculationGroup>
	{
		public CalculationGroupConfiguration() : this("dbo") { }
		public CalculationGroupConfiguration(string schema)
			: base()
		{
			ToTable("tbl_CalculationGroup", schema);

			HasKey(x => x.CalculationGroupID);

			Property(x => x.CalculationGroupID).HasColumnName("CalculationGroupID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
			Property(x => x.CalculationTemplateID).HasColumnName("CalculationTemplateID").HasColumnType("int").IsRequired();
			Property(x => x.Sequence).HasColumnName("Sequence").HasColumnType("int").IsRequired().HasDefaultSqlValue("0");
			Property(x => x.OriginalIndex).HasColumnName("OriginalIndex").HasColumnType("int").IsRequired().HasDefaultSqlValue("0");
			Property(x => x.CalculationGroupRemarks).HasColumnName("CalculationGroupRemarks").HasColumnType("nvarchar").IsOptional();
			Property(x => x.CalculationGroupStatus).HasColumnName("CalculationGroupStatus").HasColumnType("int").IsOptional();
			Property(x => x.CreationLocked).HasColumnName("CreationLocked").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
			Property(x => x.DeletionLocked).HasColumnName("DeletionLocked").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
			Property(x => x.ItemNumber).HasColumnName("ItemNumber").HasColumnType("int").IsOptional();
			Property(x => x.PageNumber).HasColumnName("PageNumber").HasColumnType("int").IsOptional();
			Property(x => x.PageSubNumber).HasColumnName("PageSubNumber").HasColumnType("int").IsOptional();
			// ParentCalculationGroupID, ParentItemNumber and ParentPageNumber are plain optional
			// columns. No relationship is declared for them here, so this mapping creates no
			// foreign key or navigation from a group to its parent.
			Property(x => x.ParentCalculationGroupID).HasColumnName("ParentCalculationGroupID").HasColumnType("int").IsOptional();
			Property(x => x.ParentItemNumber).HasColumnName("ParentItemNumber").HasColumnType("int").IsOptional();
			Property(x => x.ParentPageNumber).HasColumnName("ParentPageNumber").HasColumnType("int").IsOptional();
			Property(x => x.RTLHeaderID).HasColumnName("RTLHeaderID").HasColumnType("int").IsOptional();
			Property(x => x.TreeNodePath).HasColumnName("TreeNodePath").HasColumnType("nvarchar").IsOptional();
			Property(x => x.AccountSchemaDT).HasColumnName("AccountSchemaDT").HasColumnType("nvarchar").IsOptional();
			Property(x => x.AccountSchemaCT).HasColumnName("AccountSchemaCT").HasColumnType("nvarchar").IsOptional();
			// GroupCode and DisplayText are both limited to 300 characters, and only DisplayText
			// is required.
			Property(x => x.GroupCode).HasColumnName("GroupCode").HasColumnType("nvarchar").IsOptional().HasMaxLength(300);
			Property(x => x.Hidden).HasColumnName("Hidden").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
			Property(x => x.DisplayText).HasColumnName("DisplayText").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
			// AllowChildren, AllowEdit, AllowSpecialIncome and NegativeNumbers are required bits
			// with no default SQL value, unlike the bit columns around them. Inserts made outside
			// this model must therefore supply them.
			Property(x => x.AllowChildren).HasColumnName("AllowChildren").HasColumnType("bit").IsRequired();
			Property(x => x.AllowEdit).HasColumnName("AllowEdit").HasColumnType("bit").IsRequired();
			Property(x => x.AllowSpecialIncome).HasColumnName("AllowSpecialIncome").HasColumnType("bit").IsRequired();
			Property(x => x.AllowDTCMap).HasColumnName("AllowDTCMap").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
			Property(x => x.LinkedItems).HasColumnName("LinkedItems").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
			Property(x => x.NegativeNumbers).HasColumnName("NegativeNumbers").HasColumnType("bit").IsRequired();
			Property(x => x.EnforceSign).HasColumnName("EnforceSign").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
			Property(x => x.Color).HasColumnName("Color").HasColumnType("nvarchar").IsOptional();
			Property(x => x.ForTemplate).HasColumnName("ForTemplate").HasColumnType("bit").IsRequired().HasDefaultSqlValue("1");

			// Id has no column, so LINQ to Entities queries that filter or sort on Id throw
			// NotSupportedException; use CalculationGroupID in queries.
			Ignore(x => x.Id);

			// Cascade is off, so a template that still has groups cannot be deleted.
			HasRequired(a => a.CalculationTemplate).WithMany(b => b.CalculationGroup).HasForeignKey(c => c.CalculationTemplateID).WillCascadeOnDelete(false);

			HasIndex(x => x.CalculationTemplateID).HasName("IX_tbl_CalculationGroup_CalculationTemplateID");
		}
	}
}
