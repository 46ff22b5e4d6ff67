/*
 * Maps one row under a ProvHeader for Entity Framework, holding four decimal results for a
 * calculation group, with optional links to a calculation item, a company and a company income
 * category. It also serves as an ICalcItem, exposing the header ID as its calculation identifier.
 * Foreign-key IDs sit beside their navigation properties, and the constructor presets the audit
 * fields for new rows.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Web;
using System.Web.Security;

namespace RenveFen.Framework.Model
{
    public class ProvCTCItem : ICalcItem
    {
        
        #region Properties

        /// <summary>
        /// This is an explicit, get-only implementation, reachable only through an ICalcItem
        /// reference and not a public settable property, so EF does not map it as a column; it
        /// always equals ProvHeaderID.
        /// </summary>
        int ICalcItem.CalculationIdentifierId => this.ProvHeaderID;

        [Key, Column(Order = 1)]
        [Required]
        [Display(Name = "Prov ctci tem ID")]
        public long ProvCTCItemID { get; set; }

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

        /// <summary>
        /// CompanyID and CompanyIncomeCategoryID are nullable, so either link may be absent, and
        /// the matching navigation property is then null.
        /// </summary>
        [Display(Name = "Company ID")]
        public int? CompanyID { get; set; }

        [Display(Name = "Company income category ID")]
        public int? CompanyIncomeCategoryID { get; set; }

        [Required]
        [Display(Name = "Calculation value")]
        public decimal CalculationValue { get; set; }

        [Required]
        [Display(Name = "Fcc alculation value")]
        public decimal FCCalculationValue { get; set; }

        [Required]
        [Display(Name = "Prov calculation value")]
        public decimal ProvCalculationValue { get; set; }

        [Required]
        [Display(Name = "Prov fcc alculation value")]
        public decimal ProvFCCalculationValue { get; set; }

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
        /// These are not virtual, so they are never lazy-loaded; they are filled only by Include or
        /// by entities the context already tracks.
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
        /// DateTime.Now is local time and is read twice, so DateCreated and DateModified may differ
        /// by a tick on the same new item.
        /// </summary>
        public ProvCTCItem()
        {
            DateCreated   = DateTime.Now;
            DateModified  = DateTime.Now;
            Active  = true;
        }
    }
}
