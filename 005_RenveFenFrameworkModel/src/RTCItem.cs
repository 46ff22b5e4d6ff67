/*
 * Maps one row of an RTCHeader for Entity Framework, holding a single CalculationValue for a
 * calculation group, with optional links to a calculation item and a company income category. As
 * an ICalcItem it reports its header ID as the calculation identifier, and ToString shows just the
 * value.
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
    public class RTCItem : ICalcItem
    {
        
        #region Properties

        /// <summary>
        /// This is not a mapped column: the explicit get-only property just forwards RTCHeaderID,
        /// the int key of the owning RTCHeader.
        /// </summary>
        int ICalcItem.CalculationIdentifierId => this.RTCHeaderID;

        [Key, Column(Order = 1)]
        [Required]
        [Display(Name = "Rtci tem ID")]
        public long RTCItemID { get; set; }

        [Required]
        [Display(Name = "Rtch eader ID")]
        public int RTCHeaderID { get; set; }

        [Required]
        [Display(Name = "Calculation group ID")]
        public int CalculationGroupID { get; set; }

        [Display(Name = "Calculation item ID")]
        public long? CalculationItemID { get; set; }

        /// <summary>
        /// This is nullable, so an item may carry no income category; unlike the ProvHeader items,
        /// this class has no company link.
        /// </summary>
        [Display(Name = "Company income category ID")]
        public int? CompanyIncomeCategoryID { get; set; }

        [Required]
        [Display(Name = "Calculation value")]
        public decimal CalculationValue { get; set; }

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
        public CompanyIncomeCategory CompanyIncomeCategory { get; set; }
        public RTCHeader RTCHeader { get; set; }
        public User CreatedByUser { get; set; }
        public User ModifiedByUser { get; set; }

        #endregion

        /// <summary>
        /// Active defaults to true and both dates default to the local time of construction; for
        /// loaded rows EF overwrites them afterwards.
        /// </summary>
        public RTCItem()
        {
            DateCreated   = DateTime.Now;
            DateModified  = DateTime.Now;
            Active  = true;            
        }

        public override string ToString()
        {
            // With InvariantCulture, a CalculationValue of -7.5m renders as "Value: -7.5"
            // regardless of thread culture.
            return string.Format(CultureInfo.InvariantCulture,
                                 "Value: {0}",
                                 this.CalculationValue);
        }
    }
}
