/*
 * Maps DISBSView onto tbl_DISBSView. Each view has a name, a journals flag and an int type, and
 * belongs to one DISBS header. Items, mappings and split mapping rows all reference a view.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;
using System.ComponentModel.DataAnnotations;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
    public class DISBSViewConfiguration : EntityTypeConfiguration<DISBSView>
    {
        /// <summary>
        /// Without a schema argument, the table is placed in dbo, as in the other DISBS
        /// configurations.
        /// </summary>
        public DISBSViewConfiguration() : this("dbo") { }
        public DISBSViewConfiguration(string schema)
        {
            ToTable("tbl_DISBSView", schema);
            HasKey(x => x.DISBSViewID);
            
            this.Property(x => x.DISBSViewID).HasColumnName(@"DISBSViewID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            this.Property(x => x.Name).HasColumnName(@"Name").HasColumnType("nvarchar").IsRequired().HasMaxLength(500);
            this.Property(x => x.DISBSHeaderID).HasColumnName(@"DISBSHeaderID").HasColumnType("int").IsRequired();
            this.Property(x => x.UseForJournals).HasColumnName(@"UseForJournals").HasColumnType("bit").IsRequired();
            // DISBSType is held as a required int. The link below to the header does not cascade,
            // so a header with views cannot be deleted until those views are removed.
            this.Property(x => x.DISBSType).HasColumnName(@"DISBSType").HasColumnType("int").IsRequired();
            
            // Foreign keys
            this.HasRequired(a => a.DISBSHeader).WithMany(b => b.DISBSView).HasForeignKey(c => c.DISBSHeaderID).WillCascadeOnDelete(false); // FK_tbl_DISBSView_tbl_DISBSHeader
        }
    }
}
