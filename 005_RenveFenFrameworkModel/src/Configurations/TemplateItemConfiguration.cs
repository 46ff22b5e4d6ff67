/*
 * Maps the TemplateItem entity onto tbl_TemplateItem in the dbo schema by default. Each item must
 * belong to one template group. An item may also point to another item in the same table through
 * LinkedTemplateItemID. Neither relation cascades on delete, so a group that still has items, or
 * an item that others link to, cannot be removed until those rows change.
 */
namespace RenveFen.Framework.Model.Configurations
{
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Framework.Model.Infrastructure;
    
    public class TemplateItemConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<TemplateItem>
    {
        public TemplateItemConfiguration()
            : this("dbo")
        {
        }
    
        public TemplateItemConfiguration(string schema)
        {
            ToTable("tbl_TemplateItem", schema);
            // The key is an identity int, so its value is generated by the database.
            HasKey(x => x.TemplateItemID);
            Property(x => x.TemplateItemID).HasColumnName(@"TemplateItemID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(global::System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.TemplateGroupID).HasColumnName(@"TemplateGroupID").HasColumnType("int").IsRequired();
            // A nullable self-reference: NULL means the item links to no other item.
            Property(x => x.LinkedTemplateItemID).HasColumnName(@"LinkedTemplateItemID").HasColumnType("int").IsOptional();
            Property(x => x.DisplayText).HasColumnName(@"DisplayText").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
            Property(x => x.TemplateItemCode).HasColumnName(@"TemplateItemCode").HasColumnType("nvarchar").IsOptional();
            Property(x => x.InitExclusionCode).HasColumnName(@"InitExclusionCode").HasColumnType("nvarchar").IsOptional();
            Property(x => x.Sequence).HasColumnName(@"Sequence").HasColumnType("int").IsRequired().HasDefaultSqlValue(@"0");
            // TemplateItem1 is the inverse collection, holding the items whose
            // LinkedTemplateItemID points at this item.
            HasOptional(a => a.TemplateItem_LinkedTemplateItemID).WithMany(b => b.TemplateItem1).HasForeignKey(c => c.LinkedTemplateItemID).WillCascadeOnDelete(false);
            HasRequired(a => a.TemplateGroup).WithMany(b => b.TemplateItem).HasForeignKey(c => c.TemplateGroupID).WillCascadeOnDelete(false);
            // A non-unique index, so a group may hold any number of items.
            HasIndex(x => x.TemplateGroupID).HasName("IX_tbl_TemplateItem_TemplateGroupID");
        }
    }

}
