/*
 * Defines the data record for one row of royalty and transitional-credit figures, each split into
 * refined and unrefined decimals and tied to a header and an estimation type. Every row also
 * carries audit fields for who created and last modified it and when, plus an Active flag. Entity
 * Framework reads and writes the table through this class, with table, column and relationship
 * mapping coming from ProvRTCGlobalValueConfiguration. The constructor stamps both dates and sets
 * Active, so a freshly built object already holds values for those required fields.
 */
namespace RenveFen.Framework.Model
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    // ProvRTCGlobalValue
    public class ProvRTCGlobalValue
    {
        /// <summary>
        /// Primary key; the configuration marks it database-generated, so any value set here before
        /// an insert is replaced by the one the database assigns.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Prov rtcg lobal value ID")]
        public int ProvRTCGlobalValueID { get; set; } // ProvRTCGlobalValueID (Primary key)

        [Required]
        [Display(Name = "Prov header ID")]
        public int ProvHeaderID { get; set; } // ProvHeaderID

        [Required]
        [Display(Name = "Prov estimation type ID")]
        public int ProvEstimationTypeID { get; set; } // ProvEstimationTypeID

        /// <summary>
        /// The eight decimal amounts below are stored as decimal(28, 9), so fractional digits
        /// beyond the ninth are not kept.
        /// </summary>
        [Required]
        [Display(Name = "Royalty pct excl min refined")]
        public decimal RoyaltyPctExclMinRefined { get; set; } // RoyaltyPctExclMinRefined

        [Required]
        [Display(Name = "Royalty pct excl min unrefined")]
        public decimal RoyaltyPctExclMinUnrefined { get; set; } // RoyaltyPctExclMinUnrefined

        [Required]
        [Display(Name = "Royalty pct refined")]
        public decimal RoyaltyPctRefined { get; set; } // RoyaltyPctRefined

        [Required]
        [Display(Name = "Royalty pct unrefined")]
        public decimal RoyaltyPctUnrefined { get; set; } // RoyaltyPctUnrefined

        [Required]
        [Display(Name = "Transitional credit refined")]
        public decimal TransitionalCreditRefined { get; set; } // TransitionalCreditRefined

        [Required]
        [Display(Name = "Transitional credit unrefined")]
        public decimal TransitionalCreditUnrefined { get; set; } // TransitionalCreditUnrefined

        [Required]
        [Display(Name = "Royalty refined")]
        public decimal RoyaltyRefined { get; set; } // RoyaltyRefined

        [Required]
        [Display(Name = "Royalty unrefined")]
        public decimal RoyaltyUnrefined { get; set; } // RoyaltyUnrefined

        [Required]
        [Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; } // CreatedByUserID

        [Required]
        [Display(Name = "Date created")]
        public DateTime DateCreated { get; set; } // DateCreated

        [Required]
        [Display(Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; } // ModifiedByUserID

        [Required]
        [Display(Name = "Date modified")]
        public DateTime DateModified { get; set; } // DateModified

        [Required]
        [Display(Name = "Active")]
        public bool Active { get; set; } // Active

        /// <summary>
        /// Navigation references to the rows named by the matching ID fields; they stay null unless
        /// Entity Framework loads or attaches them.
        /// </summary>
        public ProvEstimationType ProvEstimationType { get; set; }

        public ProvHeader ProvHeader { get; set; }

        public User CreatedByUser { get; set; }

        public User ModifiedByUser { get; set; }


        /// <summary>
        /// Both timestamps come from separate DateTime.Now calls in local time, so they can differ
        /// by a few ticks on a new object.
        /// </summary>
        public ProvRTCGlobalValue()
        {
            DateCreated = System.DateTime.Now;
            DateModified = System.DateTime.Now;
            Active = true;
        }
    }

}
