/*
 * Maps CompanyGroup rows that link a company to a group, with a required foreign key and a named
 * non-unique index on each side. The constructor runs after the shared base configuration's
 * constructor and ends by calling InitializePartial.
 */
namespace RenveFen.Framework.Model.Configurations
{
    using System.Data.Entity.ModelConfiguration;
    using RenveFen.Framework.Model.Entities;

    public partial class CompanyGroupConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<RenveFen.Framework.Model.Entities.CompanyGroup>
    {
        public CompanyGroupConfiguration()
            : this("dbo")
        {
        }
    
        public CompanyGroupConfiguration(string schema)
        {
            ToTable("tbl_CompanyGroup", schema);
            HasKey(x => x.CompanyGroupID);
            Property(x => x.CompanyGroupID).HasColumnName("CompanyGroupID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.GroupID).HasColumnName("GroupID").HasColumnType("int").IsRequired();
            Property(x => x.CompanyID).HasColumnName("CompanyID").HasColumnType("int").IsRequired();
            HasRequired(a => a.Company).WithMany(b => b.CompanyGroup).HasForeignKey(c => c.CompanyID).WillCascadeOnDelete(false);
            HasRequired(a => a.Group).WithMany(b => b.CompanyGroup).HasForeignKey(c => c.GroupID).WillCascadeOnDelete(false);
            // Neither index is unique, so this mapping lets the same CompanyID and GroupID pair be
            // stored more than once; each index serves lookups from one side of the link.
            HasIndex(x => x.CompanyID).HasName("IX_tbl_CompanyGroup_CompanyID");
            HasIndex(x => x.GroupID).HasName("IX_tbl_CompanyGroup_GroupID");
            InitializePartial();
        }

        partial void InitializePartial();
    }
}
