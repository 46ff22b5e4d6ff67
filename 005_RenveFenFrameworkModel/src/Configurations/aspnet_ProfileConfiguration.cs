/*
 * Maps aspnet_Profile, which holds one row of serialized profile data per user. It is an optional
 * one-to-one child of aspnet_Users and shares that user's UserId as its key.
 */
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;
using static RenveFen.Framework.Model.Infrastructure.PrimitivePropertyConfigurationExtensions;

namespace RenveFen.Framework.Model.Configurations
{
    public class aspnet_ProfileConfiguration : EntityTypeConfiguration<aspnet_Profile>
    {
        public aspnet_ProfileConfiguration() : this("dbo")
        {
        }

        public aspnet_ProfileConfiguration(string schema)
        {
            ToTable("aspnet_Profile", schema);
            HasKey(x => x.UserId);
            // The value is not generated because it must equal the owning user's UserId, which is
            // also the foreign key.
            Property(x => x.UserId).HasColumnName("UserId").HasColumnType("uniqueidentifier").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None);
            // All three payload columns are required, so a profile with no properties must still
            // store non-null values in them.
            Property(x => x.PropertyNames).HasColumnName("PropertyNames").HasColumnType("ntext").IsRequired().IsMaxLength();
            Property(x => x.PropertyValuesString).HasColumnName("PropertyValuesString").HasColumnType("ntext").IsRequired().IsMaxLength();
            Property(x => x.PropertyValuesBinary).HasColumnName("PropertyValuesBinary").HasColumnType("image").IsRequired().HasMaxLength(int.MaxValue);
            Property(x => x.LastUpdatedDate).HasColumnName("LastUpdatedDate").HasColumnType("datetime").IsRequired();
            // Cascade is off, so a user that still has a profile row cannot be deleted until the
            // profile row is deleted.
            HasRequired(a => a.aspnet_Users).WithOptional(b => b.aspnet_Profile).WillCascadeOnDelete(false);
        }
    }
}
