namespace RenveFen.Framework.Model
{
    #region Using directives
    using global::Audit.EntityFramework;
    using global::Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using RenveFen.Tracer.Serilog.Adapters;
    #endregion

    /// <summary>
    /// TRCTCItem Audit Model
    /// </summary>
    public class TRCTCItem : ICalcItem
    {
        /// <summary>
        /// Gets the calculation identifier id as TRYearID.
        /// </summary>
        public int CalculationIdentifierId
        {
            // Every item in the same tax year returns the same identifier. It does not identify a
            // single row; use TRCTCItemID for that.
            get
            {
                // This is read-only and derived from TRYearID, so changing TRYearID changes the
                // identifier.
                return this.TRYearID;
            }
        }

        /// <summary>
        /// This is an explicit interface member. Through ICalcItem, CalculationValue reads and
        /// writes NewCalculationValue, not the nullable public CalculationValue property that has
        /// the same name. Code holding a TRCTCItem reference sees the nullable column, while code
        /// holding an ICalcItem sees the required new value.
        /// </summary>
        decimal ICalcItem.CalculationValue
        {
            get
            {
                // It never returns null, because NewCalculationValue is a required non-nullable
                // decimal.
                return this.NewCalculationValue;
            }
            set
            {
                // A set through the interface leaves the public CalculationValue and
                // FCCalculationValue unchanged. Only NewCalculationValue is written.
                this.NewCalculationValue = value;
            }
        }

        #region Fields
        /// <summary>
        /// 1. Primary key. This column is required.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Trctci tem ID")]
        public long TRCTCItemID { get; set; }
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
        [Display(Name = "Company income category ID")]
        public int? CompanyIncomeCategoryID { get; set; }
        /// <summary>
        /// 6. This column is optional.
        /// </summary>
        [Display(Name = "Calculation value")]
        public decimal? CalculationValue { get; set; }
        /// <summary>
        /// 7. This column is optional.
        /// </summary>
        [Display(Name = "Fcc alculation value")]
        public decimal? FCCalculationValue { get; set; }
        /// <summary>
        /// 8. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "New calculation value")]
        public decimal NewCalculationValue { get; set; }
        /// <summary>
        /// 9. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "New fcc alculation value")]
        public decimal NewFCCalculationValue { get; set; }
        /// <summary>
        /// 10. Foreign key to table 'User'. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; }
        /// <summary>
        /// 11. If not provided, insert GetDate(). This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Date created")]
        public DateTime DateCreated { get; set; }
        /// <summary>
        /// 12. Foreign key to table 'User'. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; }
        /// <summary>
        /// 13. If not provided, insert GetDate(). This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Date modified")]
        public DateTime DateModified { get; set; }
        /// <summary>
        /// 14. Indicates if this record is active. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Active")]
        public bool Active { get; set; }
        #endregion

        #region Child Navigation Properties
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
        /// Initializes a new instance of the <see cref="TRCTCItem"/> class.
        /// </summary>
        public TRCTCItem()
        {
            // This uses local time, the same as the other models, and it is set before the record
            // is persisted.
            this.DateCreated = DateTime.Now;
            this.DateModified = DateTime.Now;
            // New items are active unless the caller clears the flag.
            this.Active = true;
            // The collection is created empty so that callers can add mappings without a null
            // check. If it is replaced with null, code that adds to it will throw.
            this.TRDTCMapping = new List<TRDTCMapping>();
        }
        #endregion
    }
}
