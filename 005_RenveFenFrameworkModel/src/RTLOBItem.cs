/*
 * Maps one value row of an RTLOBHeader for Entity Framework, with the same fields as RTLItem: a
 * calculation group, a tax year, an optional calculation item and a single decimal Value. The
 * constructor presets the audit fields, and ToString shows only the value.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Globalization;
using System.Web;
using System.Web.Security;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
    public class RTLOBItem
    {
        
        #region Properties

        /// <summary>
        /// This is a single long key; Column Order 1 only orders it, since no other property is
        /// part of the key.
        /// </summary>
        [Key, Column(Order = 1)]
        [Required]
        [Display(Name = "Rtlobi tem ID")]
        public long RTLOBItemID { get; set; }

        [Required]
        [Display(Name = "Rtlobh eader ID")]
        public int RTLOBHeaderID { get; set; }

        [Required]
        [Display(Name = "Calculation group ID")]
        public int CalculationGroupID { get; set; }

        /// <summary>
        /// This is nullable, so the calculation item link is optional; the other IDs are
        /// non-nullable and always hold a value, which is 0 if never set.
        /// </summary>
        [Display(Name = "Calculation item ID")]
        public long? CalculationItemID { get; set; }

        [Required]
        [Display(Name = "Tax year ID")]
        public int TaxYearID { get; set; }

        [Required]
        [Display(Name = "Value")]
        public decimal Value { get; set; }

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

        public CalculationGroup CalculationGroup { get; set; }
        public CalculationItem CalculationItem { get; set; }
        public RTLOBHeader RTLOBHeader { get; set; }
        public TaxYear TaxYear { get; set; }
        public User CreatedByUser { get; set; }
        public User ModifiedByUser { get; set; }

        #endregion

        /// <summary>
        /// This also runs for loaded rows, where EF overwrites these defaults with the stored
        /// values, so they only take effect for new items.
        /// </summary>
        public RTLOBItem()
        {
            DateCreated   = DateTime.Now;
            DateModified  = DateTime.Now;
            Active  = true;
        }

        public override string ToString()
        {
            // Invariant culture prevents a comma separator, so 0.5m prints "Value: 0.5" even under
            // a culture that writes 0,5.
            return string.Format(CultureInfo.InvariantCulture,
                                 "Value: {0}",
                                 this.Value);
        }
    }
}
