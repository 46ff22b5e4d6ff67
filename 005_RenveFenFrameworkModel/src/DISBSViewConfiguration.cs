/*
 * Fluent mapping of DISBSView onto tbl_DISBSView, with schema dbo unless another is passed. The
 * key is an identity column and Name is a NOT NULL nvarchar(500).
 */
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model
{
    public class DISBSViewConfiguration : EntityTypeConfiguration<DISBSView>
    {
        public DISBSViewConfiguration()
        : this("dbo") { }


        public DISBSViewConfiguration(string schema)
        {
            ToTable("tbl_DISBSView", schema);
            HasKey(x => x.DISBSViewID);

            Property(x => x.DISBSViewID).HasColumnName(@"DISBSViewID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.Name).HasColumnName(@"Name").HasColumnType("nvarchar").IsRequired().HasMaxLength(500);
            Property(x => x.DISBSHeaderID).HasColumnName(@"DISBSHeaderID").HasColumnType("int").IsRequired();
            Property(x => x.UseForJournals).HasColumnName(@"UseForJournals").HasColumnType("bit").IsRequired();
            // Each view requires a header. With cascade off, deleting a header that still has
            // views is rejected by the foreign key instead of removing them.
            HasRequired(a => a.DISBSHeader).WithMany(b => b.DISBSView).HasForeignKey(c => c.DISBSHeaderID).WillCascadeOnDelete(false);
        }
    }
}
