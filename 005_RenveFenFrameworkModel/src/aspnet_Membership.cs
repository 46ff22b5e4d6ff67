/*
 * Holds one user's membership and credential record, with its password data, lockout state and
 * failed-attempt counters, mapped to the aspnet_Membership table. The annotated class supplies
 * validation and display names, and aspnet_MembershipConfiguration fixes the SQL column types and
 * lengths. A membership row shares its key with a user. UserId is both its primary key and its
 * link to aspnet_Users, so a user has at most one membership row and the row cannot exist without
 * its user.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model
{
    public class aspnet_Membership
    {
        [Required]
        [Display(Name="Application ID")]
        public System.Guid ApplicationId { get; set; }

        /// <summary>
        /// The key is not generated by the database or by this class. The caller must set UserId to
        /// the owning user's id before inserting.
        /// </summary>
        [Key]
        [Column(Order=2)]
        [Required]
        [Display(Name="User ID")]
        public System.Guid UserId { get; set; }

        /// <summary>
        /// Password and PasswordSalt are both NOT NULL, with at most 128 characters each. An empty
        /// string passes validation, but null does not.
        /// </summary>
        [MaxLength(128)]
        [StringLength(128)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Password")]
        public string Password { get; set; }

        [Required]
        [Display(Name="Password format")]
        public int PasswordFormat { get; set; }

        [MaxLength(128)]
        [StringLength(128)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Password salt")]
        public string PasswordSalt { get; set; }

        [MaxLength(16)]
        [StringLength(16)]
        [Display(Name="Mobile pin")]
        public string MobilePIN { get; set; }

        [MaxLength(256)]
        [StringLength(256)]
        [Display(Name="Email")]
        public string Email { get; set; }

        /// <summary>
        /// Nothing in this class derives LoweredEmail from Email, so code that changes Email must
        /// set both.
        /// </summary>
        [MaxLength(256)]
        [StringLength(256)]
        [Display(Name="Lowered email")]
        public string LoweredEmail { get; set; }

        [MaxLength(256)]
        [StringLength(256)]
        [Display(Name="Password question")]
        public string PasswordQuestion { get; set; }

        [MaxLength(128)]
        [StringLength(128)]
        [Display(Name="Password answer")]
        public string PasswordAnswer { get; set; }

        [Required]
        [Display(Name="Is approved")]
        public bool IsApproved { get; set; }

        [Required]
        [Display(Name="Is locked out")]
        public bool IsLockedOut { get; set; }

        /// <summary>
        /// Each required DateTime maps to a SQL datetime column, whose range starts in 1753. A
        /// property left at DateTime's default value lies outside that range, and the insert fails.
        /// </summary>
        [Required]
        [Display(Name="Create date")]
        public System.DateTime CreateDate { get; set; }

        [Required]
        [Display(Name="Last login date")]
        public System.DateTime LastLoginDate { get; set; }

        [Required]
        [Display(Name="Last password changed date")]
        public System.DateTime LastPasswordChangedDate { get; set; }

        [Required]
        [Display(Name="Last lockout date")]
        public System.DateTime LastLockoutDate { get; set; }

        /// <summary>
        /// The counters and their window-start dates are plain stored values. No logic here
        /// increments, resets or checks them against IsLockedOut.
        /// </summary>
        [Required]
        [Display(Name="Failed password attempt count")]
        public int FailedPasswordAttemptCount { get; set; }

        [Required]
        [Display(Name="Failed password attempt window start")]
        public System.DateTime FailedPasswordAttemptWindowStart { get; set; }

        [Required]
        [Display(Name="Failed password answer attempt count")]
        public int FailedPasswordAnswerAttemptCount { get; set; }

        [Required]
        [Display(Name="Failed password answer attempt window start")]
        public System.DateTime FailedPasswordAnswerAttemptWindowStart { get; set; }

        [MaxLength]
        [Display(Name="Comment")]
        public string Comment { get; set; }

        /// <summary>
        /// Required navigation to the owning user. Its key is UserId itself, as configured below.
        /// </summary>
        public aspnet_Users aspnet_Users { get; set; }

        public aspnet_Membership()
        {
            PasswordFormat = 0;
        }
    }
}

namespace RenveFen.Framework.Model
{
	using System;
	using System.Data.Entity;
	using System.Data.Entity.ModelConfiguration;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;

    // aspnet_Membership
    public class aspnet_MembershipConfiguration : EntityTypeConfiguration<aspnet_Membership>
    {
        public aspnet_MembershipConfiguration()
            : this("dbo")
        {
        }

        public aspnet_MembershipConfiguration(string schema)
        {
            ToTable("aspnet_Membership", schema);
            HasKey(x => x.UserId);

            Property(x => x.ApplicationId).HasColumnName("ApplicationId").HasColumnType("uniqueidentifier").IsRequired();
            // None matches the class: the key comes from the caller, not from an identity column.
            Property(x => x.UserId).HasColumnName("UserId").HasColumnType("uniqueidentifier").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            Property(x => x.Password).HasColumnName("Password").HasColumnType("nvarchar").IsRequired().HasMaxLength(128);
            Property(x => x.PasswordFormat).HasColumnName("PasswordFormat").HasColumnType("int").IsRequired();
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
            // Comment is the one unbounded text column, mapped to ntext with no length limit, and
            // it may be null.
            Property(x => x.Comment).HasColumnName("Comment").HasColumnType("ntext").IsOptional().IsMaxLength();

            // Foreign keys
            HasRequired(a => a.aspnet_Users).WithOptional(b => b.aspnet_Membership).WillCascadeOnDelete(false);
        }
    }

}
