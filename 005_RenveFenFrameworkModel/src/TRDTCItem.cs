namespace RenveFen.Framework.Model
{
    #region Using directives
    using global::Audit.EntityFramework;
    using global::Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Globalization;
    using RenveFen.Tracer.Serilog.Adapters;
    #endregion

    /// <summary>
    /// TRDTCItem Audit Model
    /// </summary>
    public class TRDTCItem
    {
        /// <summary>
        /// Returns string that represents this instance.
        /// </summary>
        /// <returns>String that represents this instance.</returns>
        [Trace("1")]
        public override string ToString()
        {
            // This is a diagnostic string of opening, closing, foreign-currency, journal and
            // original values in invariant culture. Rates get a literal % after them, so a rate of
            // 28 shows as 28%. A null or empty journal shows as NULL. The original
            // foreign-currency values are not included.
            return string.Format(CultureInfo.InvariantCulture, "(O: {0} | {1} | {2}%) (C: {3} | {4} | {5}%) (FCO: {6} | {7}) (FCC: {8} | {9}) " +
                                                          "(J: {10})\n(OO: {11} | {12} | {13}%) (OC: {14} | {15} | {16}%)", this.OpeningCA, this.OpeningTB, this.OpeningRate, this.ClosingCA, this.ClosingTB, this.ClosingRate, this.FCOpeningCA, this.FCOpeningTB, this.FCClosingCA, this.FCClosingTB, 
                                                                                                                           string.IsNullOrEmpty(this.DefaultJournal) ? "NULL" : this.DefaultJournal,
                                                                                                                           this.OriginalOpeningCA, this.OriginalOpeningTB, this.OriginalOpeningRate, this.OriginalClosingCA, this.OriginalClosingTB, this.OriginalClosingRate);
        }

        /// <summary>
        /// Gets the Opening tax difference by calculating difference of TB - CA.
        /// </summary>
        public decimal OpeningTD
        {
            get
            {
                // The tax difference is TB minus CA. For example, TB 1000 and CA 800 give 200, and
                // a CA above TB gives a negative difference.
                return this.OpeningTB - this.OpeningCA;
            }
        }

        /// <summary>
        /// Gets the Foreign Currency Opening tax difference by calculating difference of TB - CA.
        /// </summary>
        public decimal FCOpeningTD
        {
            get
            {
                // The foreign-currency difference uses only the FC balances. For example, FC TB
                // 500 and FC CA 650 give -150.
                return this.FCOpeningTB - this.FCOpeningCA;
            }
        }

        /// <summary>
        /// Gets the opening deferred tax by multiplying the Opening Tax Difference by Opening Rate.
        /// </summary>
        public decimal OpeningDT
        {
            get
            {
                // The rate is held as a percentage, hence the division by 100. For example, a
                // difference of 200 at rate 28 gives 200 * 28 / 100 = 56. Multiplying before
                // dividing keeps decimal precision. Very large values can throw OverflowException.
                return (this.OpeningTD * this.OpeningRate) / 100;
            }
        }

        /// <summary>
        /// Gets the Foreign Currency opening deferred tax by multiplying the Opening Tax Difference by Opening Rate.
        /// </summary>
        public decimal FCOpeningDT
        {
            get
            {
                // There is no separate FC rate, so the foreign-currency deferred tax reuses
                // OpeningRate. For example, -150 at rate 28 gives -42.
                return (this.FCOpeningTD * this.OpeningRate) / 100;
            }
        }

        /// <summary>
        /// Gets the Closing tax difference by calculating difference of TB - CA.
        /// </summary>
        public decimal ClosingTD
        {
            get
            {
                // This is the same TB minus CA rule applied to the closing balances.
                return this.ClosingTB - this.ClosingCA;
            }
        }

        /// <summary>
        /// Gets the Foreign Currency Closing tax difference by calculating difference of TB - CA.
        /// </summary>
        public decimal FCClosingTD
        {
            get
            {
                // This is the same TB minus CA rule applied to the closing FC balances.
                return this.FCClosingTB - this.FCClosingCA;
            }
        }

        /// <summary>
        /// Gets the Closing deferred tax by multiplying the Closing Tax Difference by Closing Rate.
        /// </summary>
        public decimal ClosingDT
        {
            get
            {
                // This uses ClosingRate as a percentage. For example, a closing difference of 300
                // at rate 30 gives 90. A rate of 0 gives 0 whatever the difference.
                return (this.ClosingTD * this.ClosingRate) / 100;
            }
        }

        /// <summary>
        /// Gets the Closing Foreign Currency deferred tax by multiplying the Closing Foreign Currency Tax Difference by Closing Rate.
        /// </summary>
        public decimal FCClosingDT
        {
            get
            {
                // The FC closing deferred tax shares ClosingRate with the local-currency value.
                return (this.FCClosingTD * this.ClosingRate) / 100;
            }
        }

        /// <summary>
        /// Gets the Original Opening tax difference by calculating difference of TB - CA.
        /// </summary>
        public decimal OriginalOpeningTD
        {
            get
            {
                // The original values follow the same TB minus CA rule as the current ones, but
                // they read only the Original* columns. Edits to the current balances do not
                // affect them.
                return this.OriginalOpeningTB - this.OriginalOpeningCA;
            }
        }

        /// <summary>
        /// Gets the Original Foreign Currency Opening tax difference by calculating difference of TB - CA.
        /// </summary>
        public decimal OriginalFCOpeningTD
        {
            get
            {
                // This uses only the Original FC balances.
                return this.OriginalFCOpeningTB - this.OriginalFCOpeningCA;
            }
        }

        /// <summary>
        /// Gets the Original Opening deferred tax by multiplying the Original Opening Tax Difference by Original Opening Rate.
        /// </summary>
        public decimal OriginalOpeningDT
        {
            get
            {
                // It is paired with OriginalOpeningRate, not OpeningRate, so a change to the
                // current rate leaves this value unchanged.
                return (this.OriginalOpeningTD * this.OriginalOpeningRate) / 100;
            }
        }

        /// <summary>
        /// Gets the Original Opening Foreign Currency deferred tax by multiplying the Original Opening Tax Difference by Original Opening Rate.
        /// </summary>
        public decimal OriginalFCOpeningDT
        {
            get
            {
                // This reuses OriginalOpeningRate for the foreign-currency value, the same as the
                // current FC rule.
                return (this.OriginalFCOpeningTD * this.OriginalOpeningRate) / 100;
            }
        }

        /// <summary>
        /// Gets the Original Closing tax difference by calculating difference of TB - CA.
        /// </summary>
        public decimal OriginalClosingTD
        {
            get
            {
                // This uses only the original closing balances.
                return this.OriginalClosingTB - this.OriginalClosingCA;
            }
        }

        /// <summary>
        /// Gets the Original Foreign Currency Closing tax difference by calculating difference of TB - CA.
        /// </summary>
        public decimal OriginalFCClosingTD
        {
            get
            {
                // This uses only the original closing FC balances.
                return this.OriginalFCClosingTB - this.OriginalFCClosingCA;
            }
        }

        /// <summary>
        /// Gets the Original Closing deferred tax by multiplying the Original Closing Tax Difference by Original Closing Rate.
        /// </summary>
        public decimal OriginalClosingDT
        {
            get
            {
                // This uses OriginalClosingRate as a percentage, divided by 100.
                return (this.OriginalClosingTD * this.OriginalClosingRate) / 100;
            }
        }

        /// <summary>
        /// Gets the Original Closing Foreign Currency deferred tax by multiplying the Original Closing Foreign Currency Tax Difference by Original Closing Rate.
        /// </summary>
        public decimal OriginalFCClosingDT
        {
            get
            {
                // The original FC closing deferred tax shares OriginalClosingRate with the
                // local-currency value.
                return (this.OriginalFCClosingTD * this.OriginalClosingRate) / 100;
            }
        }

        #region Fields
        /// <summary>
        /// 1. Primary key. This column is required.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Trdtci tem ID")]
        public long TRDTCItemID { get; set; }
        /// <summary>
        /// 2. Foreign key to table 'TRYear'. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Try ear ID")]
        public int TRYearID { get; set; }
        /// <summary>
        /// 3. Foreign key to table 'CalculationGroup'. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Calculation group ID")]
        public int CalculationGroupID { get; set; }
        /// <summary>
        /// 4. Foreign key to table 'CalculationItem'. This column is optional.
        /// </summary>
        [Display(Name = "Calculation item ID")]
        public long? CalculationItemID { get; set; }
        /// <summary>
        /// 5. This column is optional.
        /// </summary>
        [Display(Name = "Linked trdtci tem ID")]
        public long? LinkedTRDTCItemID { get; set; }
        /// <summary>
        /// 6. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Closing ca")]
        public decimal ClosingCA { get; set; }
        /// <summary>
        /// 7. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Closing tb")]
        public decimal ClosingTB { get; set; }
        /// <summary>
        /// 8. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Closing rate")]
        public decimal ClosingRate { get; set; }
        /// <summary>
        /// 9. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Opening ca")]
        public decimal OpeningCA { get; set; }
        /// <summary>
        /// 10. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Opening tb")]
        public decimal OpeningTB { get; set; }
        /// <summary>
        /// 11. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Opening rate")]
        public decimal OpeningRate { get; set; }
        /// <summary>
        /// 12. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Original closing ca")]
        public decimal OriginalClosingCA { get; set; }
        /// <summary>
        /// 13. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Original closing tb")]
        public decimal OriginalClosingTB { get; set; }
        /// <summary>
        /// 14. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Original closing rate")]
        public decimal OriginalClosingRate { get; set; }
        /// <summary>
        /// 15. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Original opening ca")]
        public decimal OriginalOpeningCA { get; set; }
        /// <summary>
        /// 16. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Original opening tb")]
        public decimal OriginalOpeningTB { get; set; }
        /// <summary>
        /// 17. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Original opening rate")]
        public decimal OriginalOpeningRate { get; set; }
        /// <summary>
        /// 18. Maximum Length: 300
        /// </summary>
        [MaxLength(300)]
        [StringLength(300)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Default journal")]
        public string DefaultJournal { get; set; }
        /// <summary>
        /// 19. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Is non monetary")]
        public bool IsNonMonetary { get; set; }
        /// <summary>
        /// 20. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Fcc losing ca")]
        public decimal FCClosingCA { get; set; }
        /// <summary>
        /// 21. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Fcc losing tb")]
        public decimal FCClosingTB { get; set; }
        /// <summary>
        /// 22. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Fco pening ca")]
        public decimal FCOpeningCA { get; set; }
        /// <summary>
        /// 23. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Fco pening tb")]
        public decimal FCOpeningTB { get; set; }
        /// <summary>
        /// 24. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Original fcc losing ca")]
        public decimal OriginalFCClosingCA { get; set; }
        /// <summary>
        /// 25. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Original fcc losing tb")]
        public decimal OriginalFCClosingTB { get; set; }
        /// <summary>
        /// 26. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Original fco pening ca")]
        public decimal OriginalFCOpeningCA { get; set; }
        /// <summary>
        /// 27. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Original fco pening tb")]
        public decimal OriginalFCOpeningTB { get; set; }
        /// <summary>
        /// 28. Foreign key to table 'User'. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; }
        /// <summary>
        /// 29. If not provided, insert GetDate(). This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Date created")]
        public DateTime DateCreated { get; set; }
        /// <summary>
        /// 30. Foreign key to table 'User'. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; }
        /// <summary>
        /// 31. If not provided, insert GetDate(). This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Date modified")]
        public DateTime DateModified { get; set; }
        /// <summary>
        /// 32. Indicates if this record is active. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Active")]
        public bool Active { get; set; }
        #endregion

        #region Child Navigation Properties
        /// <summary>
        /// Gets or sets the TRDTCHistory.
        /// </summary>
        /// <value>The TRDTCHistory.</value>
        public ICollection<TRDTCHistory> TRDTCHistory { get; set; }
        /// <summary>
        /// Gets or sets the TRDTCItem1.
        /// </summary>
        /// <value>The TRDTCItem1.</value>
        public ICollection<TRDTCItem> TRDTCItem1 { get; set; }
        /// <summary>
        /// Gets or sets the TRDTCMapping.
        /// </summary>
        /// <value>The TRDTCMapping.</value>
        public ICollection<TRDTCMapping> TRDTCMapping { get; set; }
        #endregion

        #region Navigation Properties
        /// <summary>
        /// Gets or sets the calculation group.
        /// </summary>
        /// <value>The calculation group.</value>
        public CalculationGroup CalculationGroup { get; set; }
        /// <summary>
        /// Gets or sets the calculation item.
        /// </summary>
        /// <value>The calculation item.</value>
        public CalculationItem CalculationItem { get; set; }
        /// <summary>
        /// Gets or sets the linked TRDTC item.
        /// </summary>
        /// <value>The linked TRDTC item.</value>
        public TRDTCItem TRDTCItem_LinkedTRDTCItemID { get; set; }
        /// <summary>
        /// Gets or sets the TR year.
        /// </summary>
        /// <value>The TR year.</value>
        public TRYear TRYear { get; set; }
        /// <summary>
        /// Gets or sets the created by user.
        /// </summary>
        /// <value>The created by user.</value>
        public User CreatedByUser { get; set; }
        /// <summary>
        /// Gets or sets the modified by user.
        /// </summary>
        /// <value>The modified by user.</value>
        public User ModifiedByUser { get; set; }
        #endregion

        #region Default Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="TRDTCItem"/> class.
        /// </summary>
        public TRDTCItem()
        {
            // New items are monetary by default.
            this.IsNonMonetary = false;
            // This is local time. DateModified is set by a separate call, so the two can differ by
            // a few ticks.
            this.DateCreated = DateTime.Now;
            this.DateModified = DateTime.Now;
            // New items are active unless the caller clears the flag.
            this.Active = true;
            // All three child collections start empty, so callers can add to them without null
            // checks. Replacing any of them with null makes later adds throw.
            this.TRDTCHistory = new List<TRDTCHistory>();
            this.TRDTCItem1 = new List<TRDTCItem>();
            this.TRDTCMapping = new List<TRDTCMapping>();
        }
        #endregion
    }
}
