/*
 * Entity holding one row of DTC totals per ID and calculation header, with an optional group and
 * group code. It carries the same 27 decimal amount fields as DTCItem: opening, closing, FC,
 * Original, movement and TD/DT. It has no links, flags, journal or ToString, so it is a flat
 * record filled from outside.
 */
namespace RenveFen.Framework.Model.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    /// <summary>
    /// There is no constructor and no base class. Decimals start at 0, strings and the nullable
    /// group start at null, and there are no Active or date fields.
    /// </summary>
    public class DTCItemTotals
    {
        /// <summary>
        /// The two [Key] properties, ordered 1 and 2 by Column, form a composite key. A
        /// DTCItemTotalID is therefore unique only together with CalcHeaderID.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Dtci tem total ID")]
        public long DTCItemTotalID { get; set; }

        [Key]
        [Column(Order = 2)]
        [Required]
        [Display(Name = "Calc header ID")]
        public int CalcHeaderID { get; set; }

        /// <summary>
        /// Nullable here, unlike DTCItem.CalculationGroupID, so a totals row need not belong to a
        /// calculation group.
        /// </summary>
        [Display(Name = "Calculation group ID")]
        public int? CalculationGroupID { get; set; }

        [Required]
        [Display(Name = "Closing ca")]
        public Decimal ClosingCA { get; set; }

        [Required]
        [Display(Name = "Closing tb")]
        public Decimal ClosingTB { get; set; }

        /// <summary>
        /// Rates are plain decimals with no range check. In DTCItem's ToString, a rate such as 30
        /// prints as 30.00%.
        /// </summary>
        [Required]
        [Display(Name = "Closing rate")]
        public Decimal ClosingRate { get; set; }

        [Required]
        [Display(Name = "Opening ca")]
        public Decimal OpeningCA { get; set; }

        [Required]
        [Display(Name = "Opening tb")]
        public Decimal OpeningTB { get; set; }

        [Required]
        [Display(Name = "Opening rate")]
        public Decimal OpeningRate { get; set; }

        [Required]
        [Display(Name = "Original closing ca")]
        public Decimal OriginalClosingCA { get; set; }

        [Required]
        [Display(Name = "Original closing tb")]
        public Decimal OriginalClosingTB { get; set; }

        [Required]
        [Display(Name = "Original closing rate")]
        public Decimal OriginalClosingRate { get; set; }

        [Required]
        [Display(Name = "Original opening ca")]
        public Decimal OriginalOpeningCA { get; set; }

        [Required]
        [Display(Name = "Original opening tb")]
        public Decimal OriginalOpeningTB { get; set; }

        [Required]
        [Display(Name = "Original opening rate")]
        public Decimal OriginalOpeningRate { get; set; }

        /// <summary>
        /// As in DTCItem, the FC amounts have CA and TB parts but no rate.
        /// </summary>
        [Required]
        [Display(Name = "Fcc losing ca")]
        public Decimal FCClosingCA { get; set; }

        [Required]
        [Display(Name = "Fcc losing tb")]
        public Decimal FCClosingTB { get; set; }

        [Required]
        [Display(Name = "Fco pening ca")]
        public Decimal FCOpeningCA { get; set; }

        [Required]
        [Display(Name = "Fco pening tb")]
        public Decimal FCOpeningTB { get; set; }

        [Required]
        [Display(Name = "Original fcc losing ca")]
        public Decimal OriginalFCClosingCA { get; set; }

        [Required]
        [Display(Name = "Original fcc losing tb")]
        public Decimal OriginalFCClosingTB { get; set; }

        [Required]
        [Display(Name = "Original fco pening ca")]
        public Decimal OriginalFCOpeningCA { get; set; }

        [Required]
        [Display(Name = "Original fco pening tb")]
        public Decimal OriginalFCOpeningTB { get; set; }

        /// <summary>
        /// Optional text of up to 50 characters. MaxLength sizes the column and StringLength limits
        /// the value in validation.
        /// </summary>
        [MaxLength(50)]
        [StringLength(50)]
        [Display(Name = "Group code")]
        public String GroupCode { get; set; }

        [Required]
        [Display(Name = "Movement td")]
        public Decimal MovementTD { get; set; }

        [Required]
        [Display(Name = "Movement ctc")]
        public Decimal MovementCTC { get; set; }

        /// <summary>
        /// Decimal fields marked Required always have a value, 0 when unset, because decimal cannot
        /// be null.
        /// </summary>
        [Required]
        [Display(Name = "Calculated ob")]
        public Decimal CalculatedOB { get; set; }

        [Required]
        [Display(Name = "Closing td")]
        public Decimal ClosingTD { get; set; }

        [Required]
        [Display(Name = "Closing dt")]
        public Decimal ClosingDT { get; set; }

        [Required]
        [Display(Name = "Opening td")]
        public Decimal OpeningTD { get; set; }

        [Required]
        [Display(Name = "Opening dt")]
        public Decimal OpeningDT { get; set; }

    }
}
