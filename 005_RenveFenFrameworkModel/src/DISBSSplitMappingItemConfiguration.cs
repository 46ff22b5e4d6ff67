/*
 * Entity Framework 6 fluent mapping that binds DISBSSplitMappingItem to tbl_DISBSSplitMappingItem.
 * The parameterless constructor chains to the schema overload with "dbo", so both constructors
 * apply the same mapping. It sets column names and SQL types, makes the key an identity column,
 * and links each item to its view and to two users.
 */
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model
{
    public class DISBSSplitMappingItemConfiguration : EntityTypeConfiguration<DISBSSplitMappingItem>
    {
        public DISBSSplitMappingItemConfiguration()
        : this("dbo") { }


        public DISBSSplitMappingItemConfiguration(string schema)
        {
            ToTable("tbl_DISBSSplitMappingItem", schema);
            HasKey(x => x.DISBSSplitMappingItemID);

            // Because the key is an identity column, the database assigns it on insert, and EF
            // does not send a key set on a new entity.
            Property(x => x.DISBSSplitMappingItemID).HasColumnName(@"DISBSSplitMappingItemID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.DISBSViewID).HasColumnName(@"DISBSViewID").HasColumnType("int").IsRequired();
            Property(x => x.Description).HasColumnName(@"Description").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
            Property(x => x.Sequence).HasColumnName(@"Sequence").HasColumnType("int").IsRequired();
            Property(x => x.CreatedByUserID).HasColumnName(@"CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName(@"DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName(@"ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName(@"DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName(@"Active").HasColumnType("bit").IsRequired();
            // All three relations are required and have cascade delete turned off. Deleting a user
            // or view that still has items is therefore rejected by the foreign key instead of
            // removing those items. The two links to User each use their own inverse collection,
            // so the two foreign keys stay separate.
            HasRequired(a => a.CreatedByUser).WithMany(b => b.DISBSSplitMappingItem_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false);
            HasRequired(a => a.DISBSView).WithMany(b => b.DISBSSplitMappingItem).HasForeignKey(c => c.DISBSViewID).WillCascadeOnDelete(false);
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.DISBSSplitMappingItem_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false);
        }
    }
}
