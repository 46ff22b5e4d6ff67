/*
 * Maps aspnet_PersonalizationPerUser, which stores page settings per path and per user, using its
 * own GUID key and two optional foreign keys. Two unique indexes cover the same (PathId, UserId)
 * pair in opposite column orders, so the pair is unique and can be searched starting from either
 * column.
 */
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;
using static RenveFen.Framework.Model.Infrastructure.PrimitivePropertyConfigurationExtensions;

namespace RenveFen.Framework.Model.Configurations
{
    public class aspnet_PersonalizationPerUserConfiguration : EntityTypeConfiguration<aspnet_PersonalizationPerUser>
    {
        public aspnet_PersonalizationPerUserConfiguration() : this("dbo")
        {
        }

        public aspnet_PersonalizationPerUserConfiguration(string schema)
        {
            ToTable("aspnet_PersonalizationPerUser", schema);
            // The surrogate key is non-clustered so that the (PathId, UserId) index can be the
            // clustered one.
            HasKey(x => x.Id, configuration => configuration.IsClustered(false));
            // Because generation is None, EF sends Id on every insert, so each new row needs a
            // Guid assigned in code.
            Property(x => x.Id).HasColumnName("Id").HasColumnType("uniqueidentifier").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None).HasDefaultSqlValue("NEWID()");
            Property(x => x.PathId).HasColumnName("PathId").HasColumnType("uniqueidentifier").IsOptional();
            Property(x => x.UserId).HasColumnName("UserId").HasColumnType("uniqueidentifier").IsOptional();
            Property(x => x.PageSettings).HasColumnName("PageSettings").HasColumnType("image").IsRequired().HasMaxLength(int.MaxValue);
            Property(x => x.LastUpdatedDate).HasColumnName("LastUpdatedDate").HasColumnType("datetime").IsRequired();
            // Both links are optional, so a null PathId or UserId leaves the row unlinked on that
            // side. Neither link cascades, so paths and users that still have rows here cannot be
            // deleted until those rows are cleared.
            HasOptional(a => a.aspnet_Path).WithMany(b => b.aspnet_PersonalizationPerUsers).HasForeignKey(c => c.PathId).WillCascadeOnDelete(false);
            HasOptional(a => a.aspnet_User).WithMany(b => b.aspnet_PersonalizationPerUsers).HasForeignKey(c => c.UserId).WillCascadeOnDelete(false);
            // SQL Server treats NULLs as equal in a unique index, so for example only one row may
            // have a null PathId for any given UserId.
            HasIndex(x => new { x.PathId, x.UserId }).HasName("aspnet_PersonalizationPerUser_index1").IsUnique().IsClustered();
            // This index enforces the same uniqueness as index1 but orders by UserId first, which
            // serves lookups of all rows for a single user.
            HasIndex(x => new { x.UserId, x.PathId }).HasName("aspnet_PersonalizationPerUser_ncindex2").IsUnique();
        }
    }
}
