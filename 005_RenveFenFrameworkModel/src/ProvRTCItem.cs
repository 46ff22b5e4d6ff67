/*
 * Maps one row under a ProvHeader for Entity Framework with two decimal results, CalculationValue
 * and ProvCalculationValue, for a calculation group. Its fields match those of ProvCTCItem, except
 * that it carries no FC values. Through ICalcItem it reports the header ID as its calculation
 * identifier, and the nullable IDs mark the optional calculation item, company and income category
 * links.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Web;
using System.Web.Security;

namespace RenveFen.Framework.Model
{
    public class ProvRTCItem : ICalcItem
    {
        
        #region Properties

        /// <summary>
        /// This is visible only through an ICalcItem reference and mirrors ProvHeaderID, so
        /// changing the header ID changes the identifier too.
        /// </summary>
        int ICalcItem.CalculationIdentifierId => this.ProvHeaderID;

        [Key, Column(Order = 1)]
        [Required]
        [Display(Name = "Prov rtci tem ID")]
        public long ProvRTCItemID { get; set; }

        [Required]
        [Display(Name = "Prov header ID")]
        public int ProvHeaderID { get; set; }

        [Required]
        [Display(Name = "Prov estimation type ID")]
        public int ProvEstimationTypeID { get; set; }

        [Required]
        [Display(Name = "Calculation group ID")]
        public int CalculationGroupID { get; set; }

        [Display(Name = "Calculation item ID")]
        public long? CalculationItemID { get; set; }

        [Display(Name = "Company ID")]
        public int? CompanyID { get; set; }

        [Display(Name = "Company income category ID")]
        public int? CompanyIncomeCategoryID { get; set; }

        [Required]
        [Display(Name = "Calculation value")]
        public decimal CalculationValue { get; set; }

        [Required]
        [Display(Name = "Prov calculation value")]
        public decimal ProvCalculationValue { get; set; }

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
        /// Non-virtual navigation properties are never lazy-loaded; callers must Include them, or
        /// they remain null.
        /// </summary>
        public CalculationGroup CalculationGroup { get; set; }
        public CalculationItem CalculationItem { get; set; }
        public Company Company { get; set; }
        public CompanyIncomeCategory CompanyIncomeCategory { get; set; }
        public ProvEstimationType ProvEstimationType { get; set; }
        public ProvHeader ProvHeader { get; set; }
        public User CreatedByUser { get; set; }
        public User ModifiedByUser { get; set; }

        #endregion

        /// <summary>
        /// These defaults apply to new items only: when EF materializes a row it runs this
        /// constructor and then sets the stored dates and Active flag.
        /// </summary>
        public ProvRTCItem()
        {
            DateCreated   = DateTime.Now;
            DateModified  = DateTime.Now;
            Active  = true;
        }
    }
}
