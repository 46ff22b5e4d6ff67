/*
 * Entity for one calculated value row under a calculation header, exposing its key, header, group
 * and item through the calculation interfaces it implements. The constructor stamps both dates
 * with local time, marks the row active and gives each mapping collection an empty list, so a new
 * row can collect children before it is saved.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Globalization;
using RenveFen.Data.DTO;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Entities
{
    public class CTCItem : ModifiedFieldsWithActiveBaseObject, ICalcItemTemplateInfo, ICalcItem, IModifiedFieldsObject,
        ICalcItemWithIncomeCategory, ICalculationValueItem
    {
        public CTCItem()
        {
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            Active = true;
            // Empty lists instead of null let callers add DISBSMapping and DTCMapping children
            // straight away. The two DISBSMapping collections are kept apart only by property
            // name, one per relation.
            DISBSMapping_CTCItemID = new List<DISBSMapping>();
            DISBSMapping_PreviousCTCItemID = new List<DISBSMapping>();
            DTCMapping = new List<DTCMapping>();
        }

        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Ctci tem ID")]
        public long CTCItemID { get; set; }

        [Required]
        [Display(Name = "Calc header ID")]
        public int CalcHeaderID { get; set; }

        [Required]
        [Display(Name = "Fcc alculation value")]
        public decimal FCCalculationValue { get; set; }

        [Required]
        [Display(Name = "Item level")]
        public int ItemLevel { get; set; }

        public IncomeStatementDestination Destination { get; set; }

        public ICollection<DISBSMapping> DISBSMapping_CTCItemID { get; set; }

        public ICollection<DISBSMapping> DISBSMapping_PreviousCTCItemID { get; set; }

        public ICollection<DTCMapping> DTCMapping { get; set; }

        public CalcHeader CalcHeader { get; set; }

        public CompanyIncomeCategory CompanyIncomeCategory { get; set; }

        /// <summary>
        /// Read-only alias of CTCItemID for the interface, so setting the key changes this value
        /// too.
        /// </summary>
        public long CalcItemId => CTCItemID;

        [Required]
        [Display(Name = "Calculation group ID")]
        public int CalculationGroupID { get; set; }

        [Display(Name = "Calculation item ID")]
        public long? CalculationItemID { get; set; }

        [Display(Name = "Expense code")]
        public string ExpenseCode { get; set; }

        /// <summary>
        /// Names the split a generated row belongs to (e.g. "CummulativeCICTotals" for the cumulative
        /// totals per company income category); null on ordinary rows.
        /// </summary>
        [Display(Name = "Split detail")]
        public string SplitDetail { get; set; }

        /// <summary>
        /// Explicit implementation, so the header ID can be read as CalculationIdentifierId only
        /// through an ICalcItem reference.
        /// </summary>
        int ICalcItem.CalculationIdentifierId => CalcHeaderID;

        public CalculationGroup CalculationGroup { get; set; }

        public CalculationItem CalculationItem { get; set; }

        [Display(Name = "Company income category ID")]
        public int? CompanyIncomeCategoryID { get; set; }

        [Required]
        [Display(Name = "Calculation value")]
        public decimal CalculationValue { get; set; }

        public override string ToString()
        {
            // Invariant culture keeps the decimal point fixed whatever the thread culture, so
            // 1234.5 prints as "Value: 1234.5". FCCalculationValue is not shown.
            return string.Format(CultureInfo.InvariantCulture, "Value: {0}", CalculationValue);
        }
    }
}
