/*
 * Maps DDTViewGroupMapping onto tbl_DDTViewGroupMapping, a join table that links DDT views to
 * groups through an explicit entity. Unlike the DDT tables, its key and foreign key columns are
 * spelled with "Id" rather than "ID", and the column names match that spelling.
 */
namespace RenveFen.Framework.Model.Configurations
{
    using System.Data.Entity;
    using System.Data.Entity.ModelConfiguration;
    using System.ComponentModel.DataAnnotations.Schema;
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Framework.Model.Infrastructure;


    // DDTViewGroupMapping
    public class DDTViewGroupMappingConfiguration : EntityTypeConfiguration<DDTViewGroupMapping>
    {
        public DDTViewGroupMappingConfiguration()
            : this("dbo")
        {
        }
    
        public DDTViewGroupMappingConfiguration(string schema)
        {
            ToTable("tbl_DDTViewGroupMapping", schema);
            // Nothing here makes the pair of DDTViewId and GroupId unique, so rows are told apart
            // only by this surrogate key.
            HasKey(x => x.DDTViewGroupMappingId );
    
            this.Property(x => x.DDTViewGroupMappingId).HasColumnName("DDTViewGroupMappingId").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            this.Property(x => x.DDTViewId).HasColumnName("DDTViewId").HasColumnType("int").IsRequired();
            this.Property(x => x.GroupId).HasColumnName("GroupId").HasColumnType("int").IsRequired();
    
            // Foreign keys
            this.HasRequired(a => a.DDTView).WithMany(b => b.DDTViewGroupMapping).HasForeignKey(c => c.DDTViewId).WillCascadeOnDelete(false);
            // With cascade off on both sides, deleting a view or group that still has mapping rows
            // fails until those rows are removed.
            this.HasRequired(a => a.Group).WithMany(b => b.DDTViewGroupMapping).HasForeignKey(c => c.GroupId).WillCascadeOnDelete(false);
        }
    }

}
