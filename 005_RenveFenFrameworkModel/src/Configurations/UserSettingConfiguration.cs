/*
 * Maps UserSetting to tbl_UserSetting, giving each user a single settings row that may name a
 * default user group. The required link to User and the optional link to UserGroup both have
 * cascade delete turned off, so neither a user nor a group in use can be deleted while a setting
 * refers to it.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

using Audit.EntityFramework;

using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
    using System.Data.Entity.ModelConfiguration;

    // UserSetting
    public class UserSettingConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<UserSetting>
    {
        public UserSettingConfiguration()
            : this("dbo")
        {
        }
 
        public UserSettingConfiguration(string schema)
        {
            ToTable("tbl_UserSetting", schema);
            HasKey(x => x.UserSettingID);

            Property(x => x.UserSettingID).HasColumnName(@"UserSettingID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.UserID).HasColumnName(@"UserID").HasColumnType("int").IsRequired();
            // Optional and capped at 20 characters, with "C" passed as the column's SQL default
            // value.
            Property(x => x.CalculationDisplayMode).HasColumnName(@"CalculationDisplayMode").HasColumnType("nvarchar").IsOptional().HasMaxLength(20).HasStringDefaultSqlValue("C");
            // Nullable, so a setting can exist with no default group; when it is set, the value
            // must match an existing UserGroup.
            Property(x => x.DefaultUserGroupID).HasColumnName(@"DefaultUserGroupID").HasColumnType("int").IsOptional();

            // Foreign keys
            HasOptional(a => a.UserGroup).WithMany(b => b.UserSetting).HasForeignKey(c => c.DefaultUserGroupID).WillCascadeOnDelete(false);
            // The navigation on User is a collection, but the unique index below caps it at one
            // row per user, so a second setting for the same UserID fails on save.
            HasRequired(a => a.User_UserID).WithMany(b => b.UserSetting_UserID).HasForeignKey(c => c.UserID).WillCascadeOnDelete(false);

            HasIndex(x => x.UserID).HasName("IX_tbl_UserSetting").IsUnique();
        }
    }
}
