/*
 * Maps UserGroup to tbl_UserGroup through the modified-fields-with-active base configuration,
 * adding the group name, access level and free-form data columns. No relationships are declared
 * here; UserSetting and UserUserGroup point at this entity from their own configurations.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

using Audit.EntityFramework;

using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    using System.Data.Entity.ModelConfiguration;

    // UserGroup
    public class UserGroupConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<UserGroup>
    {
        public UserGroupConfiguration()
            : this("dbo")
        {
        }
 
        public UserGroupConfiguration(string schema)
        {
            ToTable("tbl_UserGroup", schema);
            HasKey(x => x.UserGroupID);

            Property(x => x.UserGroupID).HasColumnName(@"UserGroupID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.UserGroupName).HasColumnName(@"UserGroupName").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
            Property(x => x.AccessLevel).HasColumnName(@"AccessLevel").HasColumnType("int").IsRequired();
            Property(x => x.AdditionalData).HasColumnName(@"AdditionalData").HasColumnType("nvarchar(max)").IsOptional();

            // The name alone is unique, so unlike TRYear a group keeps its name reserved whatever
            // its Active value.
            HasIndex(x => x.UserGroupName).HasName("IX_tbl_UserGroup_Unique").IsUnique();
        }
    }
}
