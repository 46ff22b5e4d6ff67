/*
 * Defines the data record for one calculated value within a header and estimation type, tied to a
 * calculation group. The item, company and company income category links are optional. It holds a
 * calculation value and a Prov calculation value side by side, plus the same creator, modifier,
 * date and Active audit fields as the other records. Navigation properties give Entity Framework
 * object references for each ID. The constructor fills both dates and Active, so new objects meet
 * those required fields.
 */
namespace RenveFen.Framework.Model
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    // ProvRTCItem
    public class ProvRTCItem
    {
        /// <summary>
        /// The key is a long here, unlike the int keys of the header and estimation type it refers
        /// to.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Prov rtc item ID")]
        public long ProvRTCItemID { get; set; } // ProvRTCItemID (Primary key)

        [Required]
        [Display(Name = "Prov header ID")]
        public int ProvHeaderID { get; set; } // ProvHeaderID

        [Required]
        [Display(Name = "Prov estimation type ID")]
        public int ProvEstimationTypeID { get; set; } // ProvEstimationTypeID

        [Required]
        [Display(Name = "Calculation group ID")]
        public int CalculationGroupID { get; set; } // CalculationGroupID

        /// <summary>
        /// These three IDs are nullable, so a row can exist without an item, company or income
        /// category, and the matching navigation property is then null.
        /// </summary>
        [Display(Name = "Calculation item ID")]
        public long? CalculationItemID { get; set; } // CalculationItemID

        [Display(Name = "Company ID")]
        public int? CompanyID { get; set; } // CompanyID

        [Display(Name = "Company income category ID")]
        public int? CompanyIncomeCategoryID { get; set; } // CompanyIncomeCategoryID

        /// <summary>
        /// Both values are required decimals; a new object starts each at 0 unless set.
        /// </summary>
        [Required]
        [Display(Name = "Calculation value")]
        public decimal CalculationValue { get; set; } // CalculationValue

        [Required]
        [Display(Name = "Prov calculation value")]
        public decimal ProvCalculationValue { get; set; } // ProvCalculationValue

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
        /// Object references for the ID fields above; they stay null unless Entity Framework loads
        /// them or they are assigned.
        /// </summary>
        public CalculationGroup CalculationGroup { get; set; }

        public CalculationItem CalculationItem { get; set; }

        public Company Company { get; set; }

        public CompanyIncomeCategory CompanyIncomeCategory { get; set; }

        public ProvEstimationType ProvEstimationType { get; set; }

        public ProvHeader ProvHeader { get; set; }

        public User CreatedByUser { get; set; }

        public User ModifiedByUser { get; set; }


        /// <summary>
        /// Uses local time from two DateTime.Now calls, so DateCreated and DateModified can differ
        /// by a few ticks.
        /// </summary>
        public ProvRTCItem()
        {
            DateCreated = System.DateTime.Now;
            DateModified = System.DateTime.Now;
            Active = true;
        }
    }

}
