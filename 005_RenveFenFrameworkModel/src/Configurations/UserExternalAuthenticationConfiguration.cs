/*
 * Maps UserExternalAuthentication to a table of the same name, which unlike the other tables here
 * has no tbl_ prefix. Each row is tied to one User through a required, non-cascading link. Besides
 * the columns, only the identity key and that user link are declared.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

using Audit.EntityFramework;

using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    using System.Data.Entity.ModelConfiguration;

    // UserExternalAuthentication
    public class UserExternalAuthenticationConfiguration : EntityTypeConfiguration<UserExternalAuthentication>
    {
        public UserExternalAuthenticationConfiguration()
            : this("dbo")
        {
        }
 
        public UserExternalAuthenticationConfiguration(string schema)
        {
            ToTable("UserExternalAuthentication", schema);
            HasKey(x => x.Id);

            Property(x => x.Id).HasColumnName(@"Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // Every row needs a UserId that matches an existing user, and with cascade delete off,
            // a user who still has such rows cannot be deleted until they are removed.
            Property(x => x.UserId).HasColumnName(@"UserId").HasColumnType("int").IsRequired();
            Property(x => x.AuthenticationProvider).HasColumnName(@"AuthenticationProvider").HasColumnType("int").IsRequired();
            // AuthenticationKey may be null, while AlternativeAuthenticationKey below must always
            // be present; both are capped at 255 characters.
            Property(x => x.AuthenticationKey).HasColumnName(@"AuthenticationKey").HasColumnType("nvarchar").IsOptional().HasMaxLength(255);
            Property(x => x.AlternativeAuthenticationKey).HasColumnName(@"AlternativeAuthenticationKey").HasColumnType("nvarchar").IsRequired().HasMaxLength(255);

            // Foreign keys
            HasRequired(a => a.User).WithMany(b => b.UserExternalAuthentication).HasForeignKey(c => c.UserId).WillCascadeOnDelete(false);
        }
    }
}
