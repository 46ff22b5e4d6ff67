namespace RenveFen.Framework.Model.Entities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using RenveFen.Framework.Model.Infrastructure;

    /// <summary>
    /// Current tax item for a tax return year. It is exposed to calculation code through the item
    /// interfaces, and has no ToString tracing.
    /// </summary>
    public class TRCTCItem : ModifiedFieldsWithActiveBaseObject,ICalcItemWithIncomeCategory, ICalculationValueItem, ICalcItem
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public TRCTCItem(): base()
        {
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            Active = true;
            // Empty mapping list so mappings can be added before the item is saved.
            this.TRDTCMapping = new List<TRDTCMapping>();
        }

        /// <summary>
        /// Gets or sets the trctci tem ID
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Trctci tem ID")]
        public long TRCTCItemID { get; set; }

        /// <summary>
        /// Gets or sets the try ear ID
        /// </summary>
        [Required]
        [Display(Name = "Try ear ID")]
        public int TRYearID { get; set; }

        /// <summary>
        /// Gets or sets the calculation group ID
        /// </summary>
        [Required]
        [Display(Name = "Calculation group ID")]
        public int CalculationGroupID { get; set; }

        /// <summary>
        /// Gets or sets the calculation item ID
        /// </summary>
        [Display(Name = "Calculation item ID")]
        public Nullable<long> CalculationItemID { get; set; }

        /// <summary>
        /// Gets or sets the calculation value
        /// </summary>
        [Display(Name = "Calculation value")]
        public Nullable<decimal> CalculationValue { get; set; }

        /// <summary>
        /// Gets or sets the fcc alculation value
        /// </summary>
        [Display(Name = "Fcc alculation value")]
        public Nullable<decimal> FCCalculationValue { get; set; }

        /// <summary>
        /// Gets or sets the new calculation value
        /// </summary>
        [Required]
        [Display(Name = "New calculation value")]
        public decimal NewCalculationValue { get; set; }

        /// <summary>
        /// Gets or sets the new fcc alculation value
        /// </summary>
        [Required]
        [Display(Name = "New fcc alculation value")]
        public decimal NewFCCalculationValue { get; set; }

        /// <summary>
        /// Gets or sets the company income category ID
        /// </summary>
        [Display(Name = "Company income category ID")]
        public Nullable<int> CompanyIncomeCategoryID { get; set; }

        /// <summary>
        /// Gets or sets whether the row is a group level row
        /// </summary>
        [Required]
        [Display(Name = "Is group level row")]
        public bool IsGroupLevelRow { get; set; }

        /// <summary>
        /// Gets or sets whether the row is an item level row
        /// </summary>
        [Required]
        [Display(Name = "Is item level row")]
        public bool IsItemLevelRow { get; set; }

        /// <summary>
        /// Gets or sets whether the row is a total row
        /// </summary>
        [Required]
        [Display(Name = "Is total row")]
        public bool IsTotalRow { get; set; }

        /// <summary>
        /// Gets or sets the trdtc mapping
        /// </summary>
        public ICollection<TRDTCMapping> TRDTCMapping { get; set; }
        /// <summary>
        /// Gets or sets the calculation group
        /// </summary>
        public CalculationGroup CalculationGroup { get; set; }
        /// <summary>
        /// Gets or sets the calculation item
        /// </summary>
        public CalculationItem CalculationItem { get; set; }
        /// <summary>
        /// Gets or sets the tr year
        /// </summary>
        public TRYear TRYear { get; set; }

		/// <summary>
		/// Interface view of the key, so shared calculation code can address this item by id.
		/// </summary>
		public long CalcItemId { get { return this.TRCTCItemID; } }

		/// <summary>
		/// The identifier for calculations is the tax return year, so all items of one year share
		/// it.
		/// </summary>
		public int CalculationIdentifierId => this.TRYearID;

		/// <summary>
		/// Explicit interface member that reads and writes NewCalculationValue, not the nullable
		/// CalculationValue column. Code that goes through the interface never touches
		/// CalculationValue.
		/// </summary>
		decimal ICalculationValueItem.CalculationValue { get => NewCalculationValue; set => this.NewCalculationValue = value; }
    }
}
