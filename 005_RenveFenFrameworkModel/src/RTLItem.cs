/*
 * Maps one value row of an RTLHeader for Entity Framework, tied to a calculation group, a tax year
 * and an optional calculation item. The foreign-key IDs pair with navigation properties, and the
 * constructor presets the audit dates and Active for new rows.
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
    public class RTLItem
    {
        
        #region Properties

        [Key, Column(Order = 1)]
        [Required]
        [Display(Name = "Rtli tem ID")]
        public long RTLItemID { get; set; }

        [Required]
        [Display(Name = "Rtlh eader ID")]
        public int RTLHeaderID { get; set; }

        [Required]
        [Display(Name = "Calculation group ID")]
        public int CalculationGroupID { get; set; }

        /// <summary>
        /// This is the only nullable foreign key; rows without a calculation item keep
        /// CalculationItem null.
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

        /// <summary>
        /// These are filled only when loaded with Include or already tracked, since they are not
        /// virtual and cannot be lazy-loaded.
        /// </summary>
        public CalculationGroup CalculationGroup { get; set; }
        public CalculationItem CalculationItem { get; set; }
        public RTLHeader RTLHeader { get; set; }
        public TaxYear TaxYear { get; set; }
        public User CreatedByUser { get; set; }
        public User ModifiedByUser { get; set; }

        #endregion

        public RTLItem()
        {
            // There are two separate DateTime.Now reads in local time, so the dates can differ
            // slightly, and nothing in this class updates DateModified after construction.
            DateCreated   = DateTime.Now;
            DateModified  = DateTime.Now;
            Active  = true;
        }

        public override string ToString()
        {
            // Decimal scale survives formatting: a Value of 100m prints "Value: 100", but 100.00m
            // prints "Value: 100.00".
            return string.Format(CultureInfo.InvariantCulture,
                                 "Value: {0}",
                                 this.Value);
        }
    }
}
