/*
 * Maps DDTView onto tbl_DDTView. Each view belongs to one DDT header, reached from the header
 * through its DDTView collection. DDT items, DDT mappings and view group mappings all refer to a
 * view by DDTViewID.
 */
namespace RenveFen.Framework.Model.Configurations
{
    using System.Data.Entity;
    using System.Data.Entity.ModelConfiguration;
    using System.ComponentModel.DataAnnotations.Schema;
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Framework.Model.Infrastructure;


    // DDTView
    public class DDTViewConfiguration : EntityTypeConfiguration<DDTView>
    {
        public DDTViewConfiguration()
            : this("dbo")
        {
        }
    
        public DDTViewConfiguration(string schema)
        {
            ToTable("tbl_DDTView", schema);
            HasKey(x => x.DDTViewID );
    
            this.Property(x => x.DDTViewID).HasColumnName("DDTViewID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // Name is required nvarchar, so it holds Unicode text of up to 500 characters.
            this.Property(x => x.Name).HasColumnName("Name").HasColumnType("nvarchar").IsRequired().HasMaxLength(500);
            this.Property(x => x.DDTHeaderID).HasColumnName("DDTHeaderID").HasColumnType("int").IsRequired();
            this.Property(x => x.UseForJournals).HasColumnName("UseForJournals").HasColumnType("bit").IsRequired();
            // DDTType is stored as a plain int, and nothing here limits its range.
            this.Property(x => x.DDTType).HasColumnName("DDTType").HasColumnType("int").IsRequired();
    
            // Foreign keys
            this.HasRequired(a => a.DDTHeader).WithMany(b => b.DDTView).HasForeignKey(c => c.DDTHeaderID).WillCascadeOnDelete(false);
        }
    }

}
