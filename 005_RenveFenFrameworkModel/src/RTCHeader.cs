/*
 * Maps a header row for Entity Framework that belongs to a CalcHeader and stores royalty
 * percentages, transitional credits and royalty amounts, each split into refined and unrefined. It
 * owns a collection of RTCItem rows, which point back through RTCHeaderID. No values are derived
 * here; the class only stores them, presets the audit fields and formats the four amounts for
 * display.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Globalization;
using System.Web;
using System.Web.Security;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
    public class RTCHeader
    {
        
        #region Properties

        /// <summary>
        /// Unlike the keys of the item classes, this key is an int, which is the type that
        /// RTCItem.RTCHeaderID uses to point back here.
        /// </summary>
        [Key, Column(Order = 1)]
        [Required]
        [Display(Name = "Rtch eader ID")]
        public int RTCHeaderID { get; set; }

        [Required]
        [Display(Name = "Calc header ID")]
        public int CalcHeaderID { get; set; }

        [Required]
        [Display(Name = "Royalty pct excl min refined")]
        public decimal RoyaltyPctExclMinRefined { get; set; }

        [Required]
        [Display(Name = "Royalty pct excl min unrefined")]
        public decimal RoyaltyPctExclMinUnrefined { get; set; }

        [Required]
        [Display(Name = "Royalty pct refined")]
        public decimal RoyaltyPctRefined { get; set; }

        [Required]
        [Display(Name = "Royalty pct unrefined")]
        public decimal RoyaltyPctUnrefined { get; set; }

        [Required]
        [Display(Name = "Transitional credit refined")]
        public decimal TransitionalCreditRefined { get; set; }

        [Required]
        [Display(Name = "Transitional credit unrefined")]
        public decimal TransitionalCreditUnrefined { get; set; }

        [Required]
        [Display(Name = "Royalty refined")]
        public decimal RoyaltyRefined { get; set; }

        [Required]
        [Display(Name = "Royalty unrefined")]
        public decimal RoyaltyUnrefined { get; set; }

        [Required]
        [Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; }

        [Required]
        [Display(Name = "Date created")]
        public DateTime DateCreated { get; set; }

        [Required]
        [Display(Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; }

        [Required]
        [Display(Name = "Date modified")]
        public DateTime DateModified { get; set; }

        [Required]
        [Display(Name = "Active")]
        public bool Active { get; set; }

        /// <summary>
        /// Though named in the singular, this holds all items of this header; being non-virtual, it
        /// is filled only through Include or relationship fixup with items the context already
        /// tracks.
        /// </summary>
        public ICollection<RTCItem> RTCItem { get; set; }
        public CalcHeader CalcHeader { get; set; }
        public User CreatedByUser { get; set; }
        public User ModifiedByUser { get; set; }

        #endregion

        public RTCHeader()
        {
            DateCreated   = DateTime.Now;
            DateModified  = DateTime.Now;
            Active  = true;

            // Starting with an empty list lets callers add items to a new header without a null
            // check, and adding the header to a DbSet adds the items in the list along with it.
            this.RTCItem = new List<RTCItem>();
        }

        public override string ToString()
        {
            // For example, a refined credit of 10.5m, an unrefined credit of 0m and royalties of
            // 2.25m and 3m give "TC (R): 10.5 | TC (U): 0 | Royalty (R): 2.25 | Royalty (U): 3" in
            // any thread culture.
            return string.Format(CultureInfo.InvariantCulture,
                                 "TC (R): {0} | TC (U): {1} | Royalty (R): {2} | Royalty (U): {3}",
                                 this.TransitionalCreditRefined,
                                 this.TransitionalCreditUnrefined,
                                 this.RoyaltyRefined,
                                 this.RoyaltyUnrefined);
        }
    }
}
