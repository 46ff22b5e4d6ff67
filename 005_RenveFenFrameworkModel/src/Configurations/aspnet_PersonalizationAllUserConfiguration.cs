/*
 * Maps aspnet_PersonalizationAllUser, the page-settings data shared by all users of a path. It is
 * an optional one-to-one child of aspnet_Path and is keyed by that path's own PathId.
 */
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;
using static RenveFen.Framework.Model.Infrastructure.PrimitivePropertyConfigurationExtensions;

namespace RenveFen.Framework.Model.Configurations
{
    public class aspnet_PersonalizationAllUserConfiguration : EntityTypeConfiguration<aspnet_PersonalizationAllUser>
    {
        public aspnet_PersonalizationAllUserConfiguration() : this("dbo")
        {
        }

        public aspnet_PersonalizationAllUserConfiguration(string schema)
        {
            ToTable("aspnet_PersonalizationAllUsers", schema);
            // The key is left at the default clustered setting, and PathId serves as both the
            // primary key and the foreign key to aspnet_Paths.
            HasKey(x => x.PathId);
            Property(x => x.PathId).HasColumnName("PathId").HasColumnType("uniqueidentifier").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None);
            // An image column with a size of int.MaxValue holds the settings as an unbounded
            // binary value, and it must not be null.
            Property(x => x.PageSettings).HasColumnName("PageSettings").HasColumnType("image").IsRequired().HasMaxLength(int.MaxValue);
            Property(x => x.LastUpdatedDate).HasColumnName("LastUpdatedDate").HasColumnType("datetime").IsRequired();
            // Each path has at most one all-users row. With cascade off, a path that still holds
            // this row cannot be deleted until the row is removed.
            HasRequired(a => a.aspnet_Path).WithOptional(b => b.aspnet_PersonalizationAllUser).WillCascadeOnDelete(false);
        }
    }
}
