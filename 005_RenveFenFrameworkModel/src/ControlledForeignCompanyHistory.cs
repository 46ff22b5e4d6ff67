/*
 * Holds one history entry for a controlled foreign company. An entry records an action date, an
 * integer action code, an ownership percentage and a qualification flag, plus audit user IDs and
 * timestamps. Navigation properties reach the company and the creating and modifying users. The
 * nested EventEntry enum lists three event kinds with display descriptions.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model
{
    public class ControlledForeignCompanyHistory
    {
        [Key, Column(Order = 1)]
        [System.ComponentModel.DataAnnotations.Required]
        [Display(Name = "Id")]
        public int Id { get; set; } // Id (Primary key)

        [System.ComponentModel.DataAnnotations.Required]
        [Display(Name = "Controlled foreign company ID")]
        public int ControlledForeignCompanyId { get; set; } // ControlledForeignCompanyId

        [System.ComponentModel.DataAnnotations.Required]
        [Display(Name = "Action date")]
        public System.DateTime ActionDate { get; set; } // ActionDate

        /// <summary>
        /// Stored as a plain integer.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required]
        [Display(Name = "Action")]
        public int Action { get; set; } // Action

        /// <summary>
        /// Decimal keeps the percentage exact and avoids binary rounding. It is zero on a new entry
        /// until it is set.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required]
        [Display(Name = "Ownership percentage")]
        public decimal OwnershipPercentage { get; set; } // OwnershipPercentage

        /// <summary>
        /// The property name differs in case from the column name shown in the trailing comment.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required]
        [Display(Name = "Cfc qualification")]
        public bool CfcQualification { get; set; } // CFCQualification

        [System.ComponentModel.DataAnnotations.Required]
        [Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; } // CreatedByUserID

        [System.ComponentModel.DataAnnotations.Required]
        [Display(Name = "Date created")]
        public System.DateTime DateCreated { get; set; } // DateCreated

        [System.ComponentModel.DataAnnotations.Required]
        [Display(Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; } // ModifiedByUserID

        [System.ComponentModel.DataAnnotations.Required]
        [Display(Name = "Date modified")]
        public System.DateTime DateModified { get; set; } // DateModified

        /// <summary>
        /// Parent (ControlledForeignCompany) of property ControlledForeignCompanyId
        /// </summary>
        public ControlledForeignCompany ControlledForeignCompany { get; set; }

        /// <summary>
        /// Parent (User) of property CreatedByUserID
        /// </summary>
        public User CreatedByUser { get; set; }

        /// <summary>
        /// Parent (User) of property ModifiedByUserID
        /// </summary>
        public User ModifiedByUser { get; set; }

        // Constructor
        public ControlledForeignCompanyHistory()
        {
            // A new entry starts with no ownership and no qualification. Both values must be set
            // before saving if other values are meant.
            this.OwnershipPercentage = 0.0M;
            this.CfcQualification = false;
        }

        /// <summary>
        /// The explicit values 10, 20 and 30 keep each member's number fixed even if members are
        /// reordered or added. The Description attributes supply readable labels.
        /// </summary>
        public enum EventEntry
        {
            [Description("Acquired shares in CFC")]
            AcquiredShares = 10,
            [Description("Disposed of shares in CFC")]
            DisposedShares = 20,
            [Description("Change in third-party share ownership")]
            ChangeInThirdPartyShareOwnership = 30
        }
    }
}
