/*
 * Defines a header row keyed by an int and tied to a year, holding two parallel sets of eight
 * decimal values: current royalty percentages, transitional credits and royalties, each split into
 * refined and unrefined, plus a "New" copy of each. Validation and display metadata come from data
 * annotation attributes on the properties. Audit fields record who created and modified the row
 * and when. The constructor sets the audit dates to the current local time, marks the row active
 * and gives it an empty item collection, so a new header can take child items at once.
 */
using System;
using System.Collections.Generic;

namespace RenveFen.Framework.Model
{
    public class TRRTCHeader
    {
        /// <summary>
        /// Key marks TRRTCHeaderID as the primary key, and Column(Order = 1) puts it first among
        /// key columns; since it is the only key property here, the order has no further effect.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Key, System.ComponentModel.DataAnnotations.Schema.Column(Order = 1)]
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "Trrtch eader ID")]
        public int TRRTCHeaderID { get; set; }
        /// <summary>
        /// Required on an int cannot fail, because a value type always has a value, so an unset
        /// TRYearID is 0 and still passes validation; this holds for every int, decimal, bool and
        /// DateTime property here.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "Try ear ID")]
        public int TRYearID { get; set; }
        /// <summary>
        /// The eight properties from here to RoyaltyUnrefined hold the current values, with each
        /// measure split into a refined and an unrefined field.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "Royalty pct excl min refined")]
        public decimal RoyaltyPctExclMinRefined { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "Royalty pct excl min unrefined")]
        public decimal RoyaltyPctExclMinUnrefined { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "Royalty pct refined")]
        public decimal RoyaltyPctRefined { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "Royalty pct unrefined")]
        public decimal RoyaltyPctUnrefined { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "Transitional credit refined")]
        public decimal TransitionalCreditRefined { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "Transitional credit unrefined")]
        public decimal TransitionalCreditUnrefined { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "Royalty refined")]
        public decimal RoyaltyRefined { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "Royalty unrefined")]
        public decimal RoyaltyUnrefined { get; set; }
        /// <summary>
        /// The eight "New" properties mirror the eight above field for field, so any change to one
        /// set should be matched in the other.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "New royalty pct excl min refined")]
        public decimal NewRoyaltyPctExclMinRefined { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "New royalty pct excl min unrefined")]
        public decimal NewRoyaltyPctExclMinUnrefined { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "New royalty pct refined")]
        public decimal NewRoyaltyPctRefined { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "New royalty pct unrefined")]
        public decimal NewRoyaltyPctUnrefined { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "New transitional credit refined")]
        public decimal NewTransitionalCreditRefined { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "New transitional credit unrefined")]
        public decimal NewTransitionalCreditUnrefined { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "New royalty refined")]
        public decimal NewRoyaltyRefined { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "New royalty unrefined")]
        public decimal NewRoyaltyUnrefined { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; }
        /// <summary>
        /// The constructor sets this to DateTime.Now, which is local time rather than UTC.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "Date created")]
        public DateTime DateCreated { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; }
        /// <summary>
        /// Both modification audit fields start equal to their creation counterparts and are not
        /// updated anywhere in this type.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "Date modified")]
        public DateTime DateModified { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "Active")]
        public bool Active { get; set; } // bit

        /// <summary>
        /// The constructor initializes this to an empty list, so adding items to a new header does
        /// not throw on a null collection.
        /// </summary>
        public ICollection<TRRTCItem> TRRTCItem { get; set; } // FK_tbl_TRRTCItem_tbl_TRRTCHeader
    
        /// <summary>
        /// The navigation properties stay null until they are assigned or loaded; TRYearID holds
        /// the stored link either way.
        /// </summary>
        public TRYear TRYear { get; set; } // FK_tbl_TRRTCHeader_tbl_TRYear
        public User CreatedByUser { get; set; } // FK_tbl_TRRTCHeader_tbl_User_Created
        public User ModifiedByUser { get; set; } // FK_tbl_TRRTCHeader_tbl_User_Modified

        /// <summary>
        /// Entity Framework also calls this constructor when loading a row and then overwrites
        /// these defaults with the stored values.
        /// </summary>
        public TRRTCHeader()
        {
            // DateTime.Now is read twice, so DateCreated and DateModified can differ by a few
            // ticks.
            DateCreated = System.DateTime.Now;
            DateModified = System.DateTime.Now;
            Active = true;
            TRRTCItem = new System.Collections.Generic.List<TRRTCItem>();
        }
    }
}
