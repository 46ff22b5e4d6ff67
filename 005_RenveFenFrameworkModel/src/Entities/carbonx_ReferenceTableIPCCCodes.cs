/*
 * Holds one row of an IPCC code reference table. It stores the code with its category, activity
 * and optional industry fields, and a threshold given both as text and as an optional number with
 * a unit Id. It also stores optional allowance amounts for sections 7 to 13 and a maximum
 * allowance, along with the calculation type, effective date and calculation label. The class
 * carries data only and implements IReferenceTableItem without a type argument, unlike the
 * emission factor tables.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Framework.Model.Custom.CarbonX;



namespace RenveFen.Framework.Model.Entities
{
    public class carbonx_ReferenceTableIPCCCodes : IReferenceTableItem
    {
        public carbonx_ReferenceTableIPCCCodes()
        {
        }

        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Ipccc ode")]
        public string IPCCCode { get; set; }

        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Category")]
        public string Category { get; set; }

        [MaxLength(200)]
        [StringLength(200)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Activity")]
        public string Activity { get; set; }

        /// <summary>
        /// Industry and IndustryActivity lack Required, so null passes; both allow up to 200
        /// characters, like Activity.
        /// </summary>
        [MaxLength(200)]
        [StringLength(200)]
        [Display(Name = "Industry")]
        public string Industry { get; set; }

        [MaxLength(200)]
        [StringLength(200)]
        [Display(Name = "Industry activity")]
        public string IndustryActivity { get; set; }

        /// <summary>
        /// ThresholdDescription is required but may be empty. ThresholdNumericAmount and
        /// ThresholdUnit may each be null on their own, so a row can carry text, a number, both or
        /// neither.
        /// </summary>
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Threshold description")]
        public string ThresholdDescription { get; set; }

        [Display(Name = "Threshold numeric amount")]
        public Nullable<decimal> ThresholdNumericAmount { get; set; }

        [Display(Name = "Threshold unit")]
        public Nullable<int> ThresholdUnit { get; set; }

        /// <summary>
        /// Each allowance section and MaximumAllowance is nullable, so null is kept apart from 0,
        /// and nothing here relates the maximum to the section amounts.
        /// </summary>
        [Display(Name = "Allowance section 7")]
        public Nullable<decimal> AllowanceSection7 { get; set; }

        [Display(Name = "Allowance section 8")]
        public Nullable<decimal> AllowanceSection8 { get; set; }

        [Display(Name = "Allowance section 9")]
        public Nullable<decimal> AllowanceSection9 { get; set; }

        [Display(Name = "Allowance section 10")]
        public Nullable<decimal> AllowanceSection10 { get; set; }

        [Display(Name = "Allowance section 11")]
        public Nullable<decimal> AllowanceSection11 { get; set; }

        [Display(Name = "Allowance section 12")]
        public Nullable<decimal> AllowanceSection12 { get; set; }

        [Display(Name = "Allowance section 13")]
        public Nullable<decimal> AllowanceSection13 { get; set; }

        [Display(Name = "Maximum allowance")]
        public Nullable<decimal> MaximumAllowance { get; set; }

        [Required]
        [Display(Name = "Calculation type")]
        public CarbonCalculationType CalculationType { get; set; }

        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Id")]
        public int Id { get; set; }

        [Required]
        [Display(Name = "Effective date")]
        public System.DateTime EffectiveDate { get; set; }

        [Required]
        [Display(Name = "Calculation label")]
        public CalculationLabel CalculationLabel { get; set; }
    }
}
