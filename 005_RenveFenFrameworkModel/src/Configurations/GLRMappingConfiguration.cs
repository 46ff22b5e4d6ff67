/*
 * Maps GLRMapping onto tbl_GLRMapping, where each row links one GLRItem under one GLRHeader to a
 * DISBSItem, a DDTItem or both. The two item IDs are nullable, and a check constraint requires at
 * least one of them in every row. None of the four relations cascades on delete.
 */
namespace RenveFen.Framework.Model.Configurations
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.Infrastructure.Annotations;
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Framework.Model.Infrastructure;
    
    
    // GLRMapping
    public class GLRMappingConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<GLRMapping>
    {
        /// <summary>
        /// Passes "dbo" to the schema constructor, so this maps to dbo.tbl_GLRMapping.
        /// </summary>
        public GLRMappingConfiguration() : 
                this("dbo")
        {
        }
        
        public GLRMappingConfiguration(string schema)
        {
            ToTable("tbl_GLRMapping", schema);
            HasKey(x => x.GLRMappingID);
            Property(x => x.GLRMappingID).HasColumnName(@"GLRMappingID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.GLRHeaderID).HasColumnName(@"GLRHeaderID").HasColumnType("int").IsRequired();
            Property(x => x.GLRItemID).HasColumnName(@"GLRItemID").HasColumnType("bigint").IsRequired();
            Property(x => x.DISBSItemID).HasColumnName(@"DISBSItemID").HasColumnType("bigint").IsOptional();
            // Each ID may be null on its own; only the check constraint at the end of the
            // constructor rejects a row where both are null.
            Property(x => x.DDTItemID).HasColumnName(@"DDTItemID").HasColumnType("bigint").IsOptional();
            
            // Foreign keys
            HasOptional(a => a.DDTItem).WithMany(b => b.GLRMapping).HasForeignKey(c => c.DDTItemID).WillCascadeOnDelete(false); // FK_tbl_GLRMapping_tbl_DDTItem
            // These optional relations match the nullable IDs, so a null ID just means no link for
            // that side.
            HasOptional(a => a.DISBSItem).WithMany(b => b.GLRMapping).HasForeignKey(c => c.DISBSItemID).WillCascadeOnDelete(false); // FK_tbl_GLRMapping_tbl_DISBSItem
            HasRequired(a => a.GLRHeader).WithMany(b => b.GLRMapping).HasForeignKey(c => c.GLRHeaderID).WillCascadeOnDelete(false); // FK_tbl_GLRMapping_GLRHeader
            // The header ID and item ID are stored separately, and nothing in this mapping forces
            // this GLRHeaderID to equal the item's own GLRHeaderID.
            HasRequired(a => a.GLRItem).WithMany(b => b.GLRMapping).HasForeignKey(c => c.GLRItemID).WillCascadeOnDelete(false); // FK_tbl_GLRMapping_GLRItem
            
            // Indexes
            HasIndex(x => x.GLRHeaderID).HasName(@"IX_tbl_GLRMapping_GLRHeaderID");
            // Neither index is unique, so one item or header can have many mapping rows.
            HasIndex(x => x.GLRItemID).HasName(@"IX_tbl_GLRMapping_GLRItemID");

            // For example, DISBSItemID 5 with a null DDTItemID passes, both set also passes, and
            // both null is rejected; it requires at least one of the two IDs, not exactly one.
            this.HasCheckConstraint("CK_tbl_GLRMapping_One_Item_Not_Null", "[DISBSItemID] IS NOT NULL OR [DDTItemID] IS NOT NULL");
        }
    }

}
// </auto-generated>
