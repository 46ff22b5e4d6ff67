/*
 * Entity for one value row under a CTLHeader, tied to a tax year and to a calculation group with
 * an optional calculation item. The constructor stamps both dates with local time and marks the
 * row active; there are no collections to initialise.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Globalization;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Entities
{
    public class CTLItem : ModifiedFieldsWithActiveBaseObject, ICalcItemTemplateInfo, ICalcItem
    {
        public CTLItem()
        {
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            Active = true;
        }

        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Itli tem ID")]
        public long CTLItemID { get; set; }

        [Required]
        [Display(Name = "Itlh eader ID")]
        public int CTLHeaderID { get; set; }

        [Required]
        [Display(Name = "Tax year ID")]
        public int TaxYearID { get; set; }

        [Required]
        [Display(Name = "Value")]
        public decimal Value { get; set; }

        [Required]
        [Display(Name = "Fcv alue")]
        public decimal FCValue { get; set; }
        /// <summary>
        /// Concurrency token set by the database on every write; a reload that matches it finds the row unchanged.
        /// </summary>
        [Timestamp]
        [Display(Name = "Row version")]
        public byte[] RowVersion { get; set; }

        public CTLHeader CTLHeader { get; set; }

        public TaxYear TaxYear { get; set; }

        /// <summary>
        /// Unlike CTCItem, this implements ICalcItem.CalculationIdentifierId publicly and returns
        /// the header ID, so it also reads as a plain member.
        /// </summary>
        public int CalculationIdentifierId => CTLHeaderID;

        [Required]
        [Display(Name = "Calculation group ID")]
        public int CalculationGroupID { get; set; }

        /// <summary>
        /// Nullable, so a row can belong to a group without naming a calculation item.
        /// </summary>
        [Display(Name = "Calculation item ID")]
        public long? CalculationItemID { get; set; }

        public CalculationGroup CalculationGroup { get; set; }

        public CalculationItem CalculationItem { get; set; }

        public override string ToString()
        {
            // Prints Value with invariant culture, so 1234.5 gives "Value: 1234.5". FCValue is
            // left out.
            return string.Format(CultureInfo.InvariantCulture, "Value: {0}", Value);
        }
    }
}
