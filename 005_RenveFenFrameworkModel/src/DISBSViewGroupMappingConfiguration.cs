/*
 * Maps DISBSViewGroupMapping to tbl_DISBSViewGroupMapping under dbo unless another schema is
 * passed. The key is an identity column and the two foreign keys are required ints.
 */
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model
{
    public class DISBSViewGroupMappingConfiguration : EntityTypeConfiguration<DISBSViewGroupMapping>
    {
        public DISBSViewGroupMappingConfiguration()
        : this("dbo") { }


        public DISBSViewGroupMappingConfiguration(string schema)
        {
            ToTable("tbl_DISBSViewGroupMapping", schema);
            HasKey(x => x.DISBSViewGroupMappingId);

            Property(x => x.DISBSViewGroupMappingId).HasColumnName(@"DISBSViewGroupMappingId").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.DISBSViewId).HasColumnName(@"DISBSViewId").HasColumnType("int").IsRequired();
            Property(x => x.GroupId).HasColumnName(@"GroupId").HasColumnType("int").IsRequired();
            // Each mapping row depends on both a view and a group. With cascade off, deleting
            // either one while mappings still point at it is rejected by the foreign key, so those
            // mappings have to be removed first.
            HasRequired(a => a.DISBSView).WithMany(b => b.DISBSViewGroupMapping).HasForeignKey(c => c.DISBSViewId).WillCascadeOnDelete(false);
            HasRequired(a => a.Group).WithMany(b => b.DISBSViewGroupMapping).HasForeignKey(c => c.GroupId).WillCascadeOnDelete(false);
        }
    }
}
