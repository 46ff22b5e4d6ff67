/*
 * Maps DDTMapping onto tbl_DDTMapping, linking a DDT item within a DDT view to a DTC item, a
 * previous DTC item, or both. Both DTC links are nullable columns, but a table check constraint
 * requires at least one of them. The item and view links are required, and no relationship
 * cascades on delete.
 */
namespace RenveFen.Framework.Model.Configurations
{
    using System.Data.Entity;
    using System.Data.Entity.ModelConfiguration;
    using System.ComponentModel.DataAnnotations.Schema;
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Framework.Model.Infrastructure;


    // DDTMapping
    public class DDTMappingConfiguration : EntityTypeConfiguration<DDTMapping>
    {
        public DDTMappingConfiguration()
            : this("dbo")
        {
        }
    
        public DDTMappingConfiguration(string schema)
        {
            ToTable("tbl_DDTMapping", schema);
            HasKey(x => x.DDTMappingID );
    
            // The database enforces this rule, not EF validation: a row with DTCItemID 7 and
            // PreviousDTCItemID null is accepted, but a row with both null fails on insert or
            // update.
            this.HasCheckConstraint("CK_tbl_DDTMapping_Both_DTC_Item_Not_Null", "[DTCItemID] IS NOT NULL OR [PreviousDTCItemID] IS NOT NULL"); // CK_tbl_DDTMapping_Both_DTC_Item_Not_Null
    
            this.Property(x => x.DDTMappingID).HasColumnName("DDTMappingID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            this.Property(x => x.DDTViewID).HasColumnName("DDTViewID").HasColumnType("int").IsRequired();
            this.Property(x => x.DTCItemID).HasColumnName("DTCItemID").HasColumnType("bigint").IsOptional();
            this.Property(x => x.DDTItemID).HasColumnName("DDTItemID").HasColumnType("bigint").IsRequired();
            // A database default of 0 is declared for Active.
            this.Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
            this.Property(x => x.PreviousDTCItemID).HasColumnName("PreviousDTCItemID").HasColumnType("bigint").IsOptional();
    
            // Foreign keys
            this.HasOptional(a => a.DTCItem_DTCItemID).WithMany(b => b.DDTMapping_DTCItemID).HasForeignKey(c => c.DTCItemID).WillCascadeOnDelete(false);
            // Both links point to DTC items, so each is paired with its own inverse collection,
            // DDTMapping_DTCItemID or DDTMapping_PreviousDTCItemID, keeping them two separate
            // relationships with their own foreign keys.
            this.HasOptional(a => a.PreviousDTCItem).WithMany(b => b.DDTMapping_PreviousDTCItemID).HasForeignKey(c => c.PreviousDTCItemID).WillCascadeOnDelete(false);
            this.HasRequired(a => a.DDTItem).WithMany(b => b.DDTMapping).HasForeignKey(c => c.DDTItemID).WillCascadeOnDelete(false);
            this.HasRequired(a => a.DDTView).WithMany(b => b.DDTMapping).HasForeignKey(c => c.DDTViewID).WillCascadeOnDelete(false);
            HasIndex(x => x.DDTViewID).HasName("IX_tbl_DDTMapping_DDTHeaderID");
            HasIndex(x => x.DDTItemID).HasName("IX_tbl_DDTMapping_DDTItemID");
        }
    }

}
