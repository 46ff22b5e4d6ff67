/*
 * Maps the User entity to tbl_User on top of ModifiedFieldsBaseObjectConfiguration, setting column
 * types, lengths and nullability and making UserName unique. Relationships that involve users are
 * declared from the dependent side in other configurations, such as those for UserSetting,
 * UserUserGroup and UserExternalAuthentication.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

using Audit.EntityFramework;

using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    using System.Data.Entity.ModelConfiguration;

    // User
    public class UserConfiguration : ModifiedFieldsBaseObjectConfiguration<User>
    {
        public UserConfiguration()
            : this("dbo")
        {
        }
 
        public UserConfiguration(string schema)
        {
            ToTable("tbl_User", schema);
            HasKey(x => x.UserID);

            Property(x => x.UserID).HasColumnName(@"UserID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // Capped at 256 characters; together with the unique index below, no two users can
            // share a name, and an insert or rename to a taken name fails on save.
            Property(x => x.UserName).HasColumnName(@"UserName").HasColumnType("nvarchar").IsRequired().HasMaxLength(256);
            Property(x => x.FirstName).HasColumnName(@"FirstName").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            Property(x => x.LastName).HasColumnName(@"LastName").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            Property(x => x.ProxySettings).HasColumnName(@"ProxySettings").HasColumnType("nvarchar").IsOptional().HasMaxLength(1000);
            // nvarchar(max) has no length cap, unlike the 1000-character limit on ProxySettings
            // above.
            Property(x => x.AdditionalData).HasColumnName(@"AdditionalData").HasColumnType("nvarchar(max)").IsOptional();
            Property(x => x.OneCode1ID).HasColumnName(@"OneCode1ID").HasColumnType("int").IsOptional();
            Property(x => x.AllowedAuthentication).HasColumnName(@"AllowedAuthentication").HasColumnType("int").IsRequired();

            HasIndex(x => x.UserName).HasName("IX_tbl_User").IsUnique();
        }
    }
}
