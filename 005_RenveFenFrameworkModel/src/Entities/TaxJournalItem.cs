/*
 * Holds one tax journal line under a TaxJournalHeader, with debit and credit amounts for the
 * period and year to date, in both local and foreign currency, plus a GL account code for each
 * side. The calculation group, calculation item and tax period links use nullable keys, so a line
 * may exist without them. The header and company journal keys are non-nullable. ToString shows
 * only the local-currency figures.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Globalization;

    public class TaxJournalItem : ModifiedFieldsWithActiveBaseObject
    {
        public TaxJournalItem()
        {
            IsForeignCurrency = false;
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            Active = true;
        }
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Tax journal item ID")]
        public long TaxJournalItemID { get; set; }
        [Required]
        [Display(Name = "Tax journal header ID")]
        public int TaxJournalHeaderID { get; set; }
        [Required]
        [Display(Name = "Is foreign currency")]
        public bool IsForeignCurrency { get; set; }
        [Required]
        [Display(Name = "Company journal ID")]
        public long CompanyJournalID { get; set; }
        /// <summary>
        /// Nullable, so the line can be saved with no calculation group; the same holds for
        /// CalculationItemID and TaxPeriodID.
        /// </summary>
        [Display(Name = "Calculation group ID")]
        public Nullable<int> CalculationGroupID { get; set; }
        [Display(Name = "Calculation item ID")]
        public Nullable<long> CalculationItemID { get; set; }
        [Required]
        [Display(Name = "Year to date drv alue")]
        public decimal YearToDateDRValue { get; set; }
        [Required]
        [Display(Name = "Year to date crv alue")]
        public decimal YearToDateCRValue { get; set; }
        [Required]
        [Display(Name = "Drv alue")]
        public decimal DRValue { get; set; }
        [Required]
        [Display(Name = "Crv alue")]
        public decimal CRValue { get; set; }
        [Display(Name = "Tax period ID")]
        public Nullable<int> TaxPeriodID { get; set; }
        [Required]
        [Display(Name = "Fcy ear to date drv alue")]
        public decimal FCYearToDateDRValue { get; set; }
        [Required]
        [Display(Name = "Fcy ear to date crv alue")]
        public decimal FCYearToDateCRValue { get; set; }
        [Required]
        [Display(Name = "Fcdrv alue")]
        public decimal FCDRValue { get; set; }
        [Required]
        [Display(Name = "Fccrv alue")]
        public decimal FCCRValue { get; set; }
        /// <summary>
        /// Not marked Required, but as a non-nullable int it reads 0 when never set.
        /// </summary>
        [Display(Name = "Tax journal company ID")]
        public int TaxJournalCompanyID { get; set; }
        /// <summary>
        /// Free-text account code with no length limit or Required check, so null is accepted here
        /// and for CRGLAccount.
        /// </summary>
        [Display(Name = "DR GL account")]
        public string DRGLAccount { get; set; }
        [Display(Name = "CR GL account")]
        public string CRGLAccount { get; set; }
        /// <summary>
        /// Concurrency token set by the database on every write.
        /// </summary>
        [Timestamp]
        [Display(Name = "Row version")]
        public byte[] RowVersion { get; set; }

        public CalculationGroup CalculationGroup { get; set; }
        public CalculationItem CalculationItem { get; set; }
        public CompanyJournal CompanyJournal { get; set; }
        public TaxJournalHeader TaxJournalHeader { get; set; }
        public TaxPeriod TaxPeriod { get; set; }
        /// <summary>
        /// Formats with the invariant culture, so amounts always use a dot decimal point. DR
        /// 1500.50, CR 0, YTD-DR 3000.00 and YTD-CR 0 give "DR: 1500.50, CR: 0, YTD-DR: 3000.00,
        /// YTD-CR: 0". Decimals keep their stored scale, so 0.00 prints as 0.00, not 0.
        /// </summary>
        public override string ToString()
        {
            string s = string.Format(
            CultureInfo.InvariantCulture, "DR: {0}, CR: {1}, YTD-DR: {2}, YTD-CR: {3}", this.DRValue,
                       this.CRValue, this.YearToDateDRValue,
                       this.YearToDateCRValue);
            return s;
        }
    }
}
