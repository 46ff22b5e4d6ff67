/*
 * Maps DISBSSplitMappingItem onto tbl_DISBSSplitMappingItem. Each row is a described, sequenced
 * entry that belongs to one DISBS view, and split mapping rows point to it.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;
using System.ComponentModel.DataAnnotations;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
    public class DISBSSplitMappingItemConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<DISBSSplitMappingItem>
    {
        public DISBSSplitMappingItemConfiguration() : this("dbo") { }
        public DISBSSplitMappingItemConfiguration(string schema)
        {
            ToTable("tbl_DISBSSplitMappingItem", schema);
            HasKey(x => x.DISBSSplitMappingItemID);
            
            // Unlike the bigint keys of item and mapping rows, this key is an int identity, which
            // matches the int DISBSSplitMappingItemID column in the split mapping table.
            this.Property(x => x.DISBSSplitMappingItemID).HasColumnName(@"DISBSSplitMappingItemID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            this.Property(x => x.DISBSViewID).HasColumnName(@"DISBSViewID").HasColumnType("int").IsRequired();
            // Description is required and capped at 300 characters.
            this.Property(x => x.Description).HasColumnName(@"Description").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
            this.Property(x => x.Sequence).HasColumnName(@"Sequence").HasColumnType("int").IsRequired().HasDefaultSqlValue("1");
            
            // Foreign keys
            this.HasRequired(a => a.DISBSView).WithMany(b => b.DISBSSplitMappingItem).HasForeignKey(c => c.DISBSViewID).WillCascadeOnDelete(false); // FK_tbl_DISBSSplitMappingItem_tbl_DISBSHeader

            // The index on DISBSViewID supports fetching all items of one view; the database
            // refuses to delete a view that still has items because the link does not cascade.
            this.HasIndex(x => x.DISBSViewID).HasName("IX_tbl_DISBSSplitMappingItem_DISBSHeaderID");
        }
    }
}
