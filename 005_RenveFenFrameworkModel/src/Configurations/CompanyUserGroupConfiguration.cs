/*
 * Maps the link between companies and user groups to tbl_CompanyUserGroup, with required foreign
 * keys to both sides that do not cascade on delete and a unique index on the pair.
 */
namespace RenveFen.Framework.Model.Configurations
{
    using System.Data.Entity.ModelConfiguration;
    using RenveFen.Framework.Model.Entities;

    public partial class CompanyUserGroupConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<RenveFen.Framework.Model.Entities.CompanyUserGroup>
    {
        public CompanyUserGroupConfiguration()
            : this("dbo")
        {
        }
    
        public CompanyUserGroupConfiguration(string schema)
        {
            ToTable("tbl_CompanyUserGroup", schema);
            HasKey(x => x.CompanyUserGroupID);
            Property(x => x.CompanyUserGroupID).HasColumnName("CompanyUserGroupID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.CompanyID).HasColumnName("CompanyID").HasColumnType("int").IsRequired();
            Property(x => x.UserGroupID).HasColumnName("UserGroupID").HasColumnType("int").IsRequired();
            // Cascade is off, so deleting a Company or UserGroup that still has link rows fails at
            // the foreign key rather than removing the links.
            HasRequired(a => a.Company).WithMany(b => b.CompanyUserGroup).HasForeignKey(c => c.CompanyID).WillCascadeOnDelete(false);
            HasRequired(a => a.UserGroup).WithMany(b => b.CompanyUserGroup).HasForeignKey(c => c.UserGroupID).WillCascadeOnDelete(false);
            HasIndex(x => new { x.CompanyID, x.UserGroupID }).HasName("IX_tbl_CompanyUserGroup_Unique").IsUnique();
            // The unique index leads with CompanyID, so a lookup by UserGroupID alone cannot seek
            // on it; this second index covers that side.
            HasIndex(x => x.UserGroupID).HasName("IX_tbl_CompanyUserGroup_UserGroupID");
            InitializePartial();
        }

        partial void InitializePartial();
    }
}
