/*
 * Maps the aspnet_Membership entity onto its table for Entity Framework 6 code-first, giving each
 * column its name, SQL type, length and nullability. A membership row is the optional one-to-one
 * partner of an aspnet_Users row and uses that user's UserId as its own primary key. The primary
 * key is non-clustered so that the composite (ApplicationId, LoweredEmail) index can be the
 * table's clustered index.
 */
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;
using static RenveFen.Framework.Model.Infrastructure.PrimitivePropertyConfigurationExtensions;

namespace RenveFen.Framework.Model.Configurations
{
    public class aspnet_MembershipConfiguration : EntityTypeConfiguration<aspnet_Membership>
    {
        /// <summary>
        /// Chains to the schema constructor with "dbo", so by default the table resolves to
        /// dbo.aspnet_Membership.
        /// </summary>
        public aspnet_MembershipConfiguration() : this("dbo")
        {
        }

        /// <summary>
        /// The schema argument is passed straight to ToTable, which lets the same mapping target
        /// another schema.
        /// </summary>
        public aspnet_MembershipConfiguration(string schema)
        {
            ToTable("aspnet_Membership", schema);
            // A table can have only one clustered index, and the (ApplicationId, LoweredEmail)
            // index below takes it, so the key must be declared non-clustered.
            HasKey(x => x.UserId, configuration => configuration.IsClustered(false));
            Property(x => x.ApplicationId).HasColumnName("ApplicationId").HasColumnType("uniqueidentifier").IsRequired();
            // Generation is None because UserId is never created here: it is the foreign key
            // copied from the owning aspnet_Users row.
            Property(x => x.UserId).HasColumnName("UserId").HasColumnType("uniqueidentifier").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None);
            // HasColumnType supplies only the base type and HasMaxLength supplies its size, so the
            // column becomes nvarchar(128).
            Property(x => x.Password).HasColumnName("Password").HasColumnType("nvarchar").IsRequired().HasMaxLength(128);
            // "0" is passed as SQL text to HasDefaultSqlValue from the statically imported
            // extensions, not as a numeric value.
            Property(x => x.PasswordFormat).HasColumnName("PasswordFormat").HasColumnType("int").IsRequired().HasDefaultSqlValue("0");
            Property(x => x.PasswordSalt).HasColumnName("PasswordSalt").HasColumnType("nvarchar").IsRequired().HasMaxLength(128);
            Property(x => x.MobilePIN).HasColumnName("MobilePIN").HasColumnType("nvarchar").IsOptional().HasMaxLength(16);
            Property(x => x.Email).HasColumnName("Email").HasColumnType("nvarchar").IsOptional().HasMaxLength(256);
            Property(x => x.LoweredEmail).HasColumnName("LoweredEmail").HasColumnType("nvarchar").IsOptional().HasMaxLength(256);
            Property(x => x.PasswordQuestion).HasColumnName("PasswordQuestion").HasColumnType("nvarchar").IsOptional().HasMaxLength(256);
            Property(x => x.PasswordAnswer).HasColumnName("PasswordAnswer").HasColumnType("nvarchar").IsOptional().HasMaxLength(128);
            Property(x => x.IsApproved).HasColumnName("IsApproved").HasColumnType("bit").IsRequired();
            Property(x => x.IsLockedOut).HasColumnName("IsLockedOut").HasColumnType("bit").IsRequired();
            Property(x => x.CreateDate).HasColumnName("CreateDate").HasColumnType("datetime").IsRequired();
            Property(x => x.LastLoginDate).HasColumnName("LastLoginDate").HasColumnType("datetime").IsRequired();
            Property(x => x.LastPasswordChangedDate).HasColumnName("LastPasswordChangedDate").HasColumnType("datetime").IsRequired();
            Property(x => x.LastLockoutDate).HasColumnName("LastLockoutDate").HasColumnType("datetime").IsRequired();
            Property(x => x.FailedPasswordAttemptCount).HasColumnName("FailedPasswordAttemptCount").HasColumnType("int").IsRequired();
            Property(x => x.FailedPasswordAttemptWindowStart).HasColumnName("FailedPasswordAttemptWindowStart").HasColumnType("datetime").IsRequired();
            Property(x => x.FailedPasswordAnswerAttemptCount).HasColumnName("FailedPasswordAnswerAttemptCount").HasColumnType("int").IsRequired();
            Property(x => x.FailedPasswordAnswerAttemptWindowStart).HasColumnName("FailedPasswordAnswerAttemptWindowStart").HasColumnType("datetime").IsRequired();
            // ntext with IsMaxLength leaves the column without a length limit, and IsOptional
            // allows null.
            Property(x => x.Comment).HasColumnName("Comment").HasColumnType("ntext").IsOptional().IsMaxLength();
            // Membership is the dependent side, so it cannot exist without a user. Because cascade
            // is off, deleting a user that still has a membership row fails on the foreign key, so
            // the membership row must be removed first.
            HasRequired(a => a.aspnet_Users).WithOptional(b => b.aspnet_Membership).WillCascadeOnDelete(false);
            // The index is not unique, so several members of one application may share an email
            // address, and LoweredEmail may also be null.
            HasIndex(x => new { x.ApplicationId, x.LoweredEmail }).HasName("aspnet_Membership_index").IsClustered();
        }
    }
}
