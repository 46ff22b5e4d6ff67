/*
 * Maps DDTMapping onto tbl_DDTMapping, which links an item of a view to up to two DTCItem rows.
 * The view and item links are required. The current and previous DTCItem links are optional, so
 * either or both may be null. No link cascades on delete.
 */
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
    public class DDTMappingConfiguration : EntityTypeConfiguration<DDTMapping>
    {
        public DDTMappingConfiguration() : this("dbo")
        {
        }

        public DDTMappingConfiguration(string schema)
        {
            ToTable("tbl_DDTMapping", schema);
            HasKey(x => x.DDTMappingID);

            Property(x => x.DDTMappingID).HasColumnName("DDTMappingID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.DDTViewID).HasColumnName("DDTViewID").HasColumnType("int").IsRequired();
            // Nullable bigint, so a mapping row may hold no current DTCItem.
            Property(x => x.DTCItemID).HasColumnName("DTCItemID").HasColumnType("bigint").IsOptional();
            Property(x => x.DDTItemID).HasColumnName("DDTItemID").HasColumnType("bigint").IsRequired();
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();
            Property(x => x.PreviousDTCItemID).HasColumnName("PreviousDTCItemID").HasColumnType("bigint").IsOptional();

            // Foreign keys
            HasOptional(a => a.DTCItem_DTCItemID).WithMany(b => b.DDTMapping_DTCItemID).HasForeignKey(c => c.DTCItemID).WillCascadeOnDelete(false); // FK_DDTMapping_DTCItem_DTCItemID
            // Both optional links target DTCItem, so each has its own inverse collection on that
            // type; sharing one collection would merge the two foreign keys.
            HasOptional(a => a.PreviousDTCItem).WithMany(b => b.DDTMapping_PreviousDTCItemID).HasForeignKey(c => c.PreviousDTCItemID).WillCascadeOnDelete(false); // FK_DDTMapping_DTCItem_PreviousDTCItemID
            HasRequired(a => a.DDTItem).WithMany(b => b.DDTMapping).HasForeignKey(c => c.DDTItemID).WillCascadeOnDelete(false); // FK_DDTMapping_DDTItem
            HasRequired(a => a.DDTView).WithMany(b => b.DDTMapping).HasForeignKey(c => c.DDTViewID).WillCascadeOnDelete(false); // FK_DDTMapping_DDTView
        }
    }

}
