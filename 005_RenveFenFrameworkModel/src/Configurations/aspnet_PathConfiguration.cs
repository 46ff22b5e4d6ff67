/*
 * Maps aspnet_Path onto the aspnet_Paths table in the given schema, or in dbo by default. Each
 * path belongs to exactly one application, and its LoweredPath value must be unique within that
 * application.
 */
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;
using static RenveFen.Framework.Model.Infrastructure.PrimitivePropertyConfigurationExtensions;

namespace RenveFen.Framework.Model.Configurations
{
    public class aspnet_PathConfiguration : EntityTypeConfiguration<aspnet_Path>
    {
        public aspnet_PathConfiguration() : this("dbo")
        {
        }

        public aspnet_PathConfiguration(string schema)
        {
            ToTable("aspnet_Paths", schema);
            HasKey(x => x.PathId, configuration => configuration.IsClustered(false));
            Property(x => x.ApplicationId).HasColumnName("ApplicationId").HasColumnType("uniqueidentifier").IsRequired();
            // Because generation is None, EF still sends PathId on every insert, so new paths need
            // an id assigned in code. NEWID() is passed as SQL text to the imported default
            // helper.
            Property(x => x.PathId).HasColumnName("PathId").HasColumnType("uniqueidentifier").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None).HasDefaultSqlValue("NEWID()");
            Property(x => x.Path).HasColumnName("Path").HasColumnType("nvarchar").IsRequired().HasMaxLength(256);
            Property(x => x.LoweredPath).HasColumnName("LoweredPath").HasColumnType("nvarchar").IsRequired().HasMaxLength(256);
            // The relationship is required with no cascade, so an application that still owns
            // paths cannot be deleted until those paths are removed.
            HasRequired(a => a.aspnet_Application).WithMany(b => b.aspnet_Paths).HasForeignKey(c => c.ApplicationId).WillCascadeOnDelete(false);
            // Each LoweredPath value may occur only once per ApplicationId, while the same value
            // under two different applications is allowed.
            HasIndex(x => new { x.ApplicationId, x.LoweredPath }).HasName("aspnet_Paths_index").IsUnique();
        }
    }
}
