/*
 * Maps UserUserGroup to tbl_UserUserGroup, a join table with its own identity key that links users
 * to user groups. Both links are required and non-cascading, and two indexes govern membership and
 * lookups by group.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

using Audit.EntityFramework;

using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    using System.Data.Entity.ModelConfiguration;

    // UserUserGroup
    public class UserUserGroupConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<UserUserGroup>
    {
        public UserUserGroupConfiguration()
            : this("dbo")
        {
        }
 
        public UserUserGroupConfiguration(string schema)
        {
            ToTable("tbl_UserUserGroup", schema);
            HasKey(x => x.UserUserGroupID);

            Property(x => x.UserUserGroupID).HasColumnName(@"UserUserGroupID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.UserID).HasColumnName(@"UserID").HasColumnType("int").IsRequired();
            Property(x => x.UserGroupID).HasColumnName(@"UserGroupID").HasColumnType("int").IsRequired();

            // Foreign keys
            HasRequired(a => a.User_UserID).WithMany(b => b.UserUserGroup_UserID).HasForeignKey(c => c.UserID).WillCascadeOnDelete(false);
            // With cascade off on both sides, the database refuses to delete a user or group that
            // still has membership rows.
            HasRequired(a => a.UserGroup).WithMany(b => b.UserUserGroup).HasForeignKey(c => c.UserGroupID).WillCascadeOnDelete(false);

            // The pair is unique, so a user joins a given group only once; for example, UserID 5
            // with UserGroupID 2 may appear in just one row.
            HasIndex(x => new { x.UserID, x.UserGroupID }).HasName("IX_tbl_UserUserGroup_Unique").IsUnique();
            // The composite index leads with UserID, so this separate index serves searches and
            // foreign-key checks by group alone.
            HasIndex(x => x.UserGroupID).HasName("IX_tbl_UserUserGroup_UserGroupID");
        }
    }
}
