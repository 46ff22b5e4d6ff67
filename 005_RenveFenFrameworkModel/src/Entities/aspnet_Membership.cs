/*
 * Per-user credential and account-state row. It holds password data, contact email, a recovery
 * question, approval and lockout flags, and counters with window-start times for failed password
 * and answer attempts. It is keyed by UserId and navigates to its user, so there is at most one
 * membership row per user id. Only attributes shape it; no method here updates the counters or
 * dates.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
    public class aspnet_Membership
    {
        /// <summary>
        /// No navigation to the application is declared; only this id ties the row to one.
        /// </summary>
        [Required]
        [Display(Name="Application ID")]
        public Guid ApplicationId { get; set; }

        [Required]
        [Display(Name="User ID")]
        [Column( Order =2)]
        [Key]
        public Guid UserId { get; set; }
        
        /// <summary>
        /// Required with empty strings allowed: null fails validation, empty text passes.
        /// PasswordSalt follows the same rule.
        /// </summary>
        [MaxLength(128)]
        [StringLength(128)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Password")]
        public string Password { get; set; }
        
        /// <summary>
        /// Stored as a plain int; the class gives no meaning to its values.
        /// </summary>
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
        /// Not derived from Email here, so code that changes Email has to update this too.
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
        
        /// <summary>
        /// Required on bool and DateTime members always passes, because these value types are never
        /// null. Defaults of false and DateTime.MinValue are accepted.
        /// </summary>
        [Required]
        [Display(Name="Is locked out")]
        public bool IsLockedOut { get; set; }
        
        [Required]
        [Display(Name="Create date")]
        public DateTime CreateDate { get; set; }
        
        [Required]
        [Display(Name="Last login date")]
        public DateTime LastLoginDate { get; set; }
        
        [Required]
        [Display(Name="Last password changed date")]
        public DateTime LastPasswordChangedDate { get; set; }
        
        [Required]
        [Display(Name="Last lockout date")]
        public DateTime LastLockoutDate { get; set; }
        
        /// <summary>
        /// The count and the window start beneath it are separate fields; nothing in this class
        /// resets one when the other changes.
        /// </summary>
        [Required]
        [Display(Name="Failed password attempt count")]
        public int FailedPasswordAttemptCount { get; set; }
        
        [Required]
        [Display(Name="Failed password attempt window start")]
        public DateTime FailedPasswordAttemptWindowStart { get; set; }
        
        [Required]
        [Display(Name="Failed password answer attempt count")]
        public int FailedPasswordAnswerAttemptCount { get; set; }
        
        [Required]
        [Display(Name="Failed password answer attempt window start")]
        public DateTime FailedPasswordAnswerAttemptWindowStart { get; set; }
        
        /// <summary>
        /// MaxLength with no size means the largest length allowed.
        /// </summary>
        [MaxLength]
        [Display(Name="Comment")]
        public string Comment { get; set; }

        public aspnet_Users aspnet_Users { get; set; }
    }
}
