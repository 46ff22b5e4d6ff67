/*
 * Defines one row of a reference table keyed by an IPCC code, holding descriptive text, a
 * threshold amount and unit, and optional allowance percentages for sections 7 to 13 plus a
 * maximum. Data-annotation attributes carry the rules: Required, StringLength and MaxLength bound
 * the text fields, Range bounds the percentages, and Display sets field order and labels.
 * DisplayIPCCCode is derived from two other properties on every read, and Clone yields an
 * independent shallow copy.
 */
using DevExpress.Data.Filtering.Helpers;
using DevExpress.Spreadsheet;
using EnumsNET;
using Newtonsoft.Json;
using NJsonSchema.Annotations;
using System;
using System.ComponentModel.DataAnnotations;
using System.Windows.Forms;

namespace RenveFen.Data.DTO.CarbonX
{
    /// <summary>
    /// The attribute gets the type name first, then the listed columns in order; Category, the
    /// threshold fields, IndustryActivity and MaximumAllowance are not among them.
    /// </summary>
    [DisplayColumns(nameof(ReferenceTableIPCCCodeDto),
        nameof(IPCCCode), nameof(CalculationType), nameof(DisplayIPCCCode), nameof(Activity), 
        nameof(Industry), nameof(EffectiveDate), 
        nameof(AllowanceSection7), nameof(AllowanceSection8), nameof(AllowanceSection9), 
        nameof(AllowanceSection10), nameof(AllowanceSection11), nameof(AllowanceSection12), nameof(AllowanceSection13))]
    public class ReferenceTableIPCCCodeDto : ReferenceTableDtoBase
    {
        /// <summary>
        /// Static, so one logger is shared by every instance of this type.
        /// </summary>
        static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter _log4net = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(ReferenceTableIPCCCodeDto));

        /// <summary>
        /// With AllowEmptyStrings false, Required fails for null, empty and whitespace-only values,
        /// so the code must hold at least one visible character and at most 50.
        /// </summary>
        [Required(AllowEmptyStrings = false)]
        [StringLength(50)]   // max length
        [MaxLength(50)]      // extra safety
        [Display(Order = 1)]
        public string IPCCCode { get; set; }

        /// <summary>
        /// Stored as an int, but EnumDataType fails validation unless the number is a defined
        /// CarbonCalculationType value.
        /// </summary>
        [EnumDataType(typeof(CarbonCalculationType))]
        [EnumsNetDataType(typeof(CarbonCalculationType), EnumFormat.Description)]
        public int CalculationType
        {
            get; set;
        }

        /// <summary>
        /// Recomputed on each read with no setter, e.g. IPCCCode "1.A" and Category "Energy" give
        /// "1.A - Energy"; a null part concatenates as empty, so a null Category gives "1.A - ".
        /// </summary>
        [Display(AutoGenerateField = false)]
        public string DisplayIPCCCode => IPCCCode + " - " + Category;

        [Required(AllowEmptyStrings = false)]
        [StringLength(100)]   // max length
        [MaxLength(100)]      // extra safety
        [Display(Order = 2)]
        public string Category { get; set; }

        [Required(AllowEmptyStrings = false)]
        [StringLength(200)]   // max length
        [MaxLength(200)]      // extra safety
        [Display(Order = 3)]
        public string Activity { get; set; }

        /// <summary>
        /// Industry and IndustryActivity carry no Required, so null passes; the length limits only
        /// apply to non-null text.
        /// </summary>
        [StringLength(200)]   // max length
        [MaxLength(200)]      // extra safety
        [Display(Order = 4)]
        public string Industry { get; set; }

        [StringLength(200)]   // max length
        [MaxLength(200)]      // extra safety
        [Display(Order = 5)]
        public string IndustryActivity { get; set; }

        [Required(AllowEmptyStrings = false)]
        [StringLength(100)]   // max length
        [MaxLength(100)]      // extra safety
        [Display(Order = 6)]
        public string ThresholdDescription { get; set; }

        [Required]
        [NullHandling(true, "N/A")]
        [Display(Order = 7)]
        public decimal ThresholdNumericAmount { get; set; }

        /// <summary>
        /// A plain int with no enum check, so any integer passes validation.
        /// </summary>
        [Required]
        [Display(Order = 8)]
        public int ThresholdUnit
        {
            get; set;
        }

        /// <summary>
        /// Null means no allowance and passes Range; a non-null value must lie from 0 to 100
        /// inclusive. The same rules hold for sections 8 to 13.
        /// </summary>
        [Display(Order = 9, Name = "Allowance section 7")]
        [Range(0, 100)]
        [NumericEditMask("P", UseMaskAsDisplayFormat = true)] // using percent numeric display and edit mask
        public decimal? AllowanceSection7
        {
            get; set;
        }


        [Display(Order = 10, Name = "Allowance section 8")]
        [Range(0, 100)]
        [NumericEditMask("P", UseMaskAsDisplayFormat = true)] // using percent numeric display and edit mask
        public decimal? AllowanceSection8
        {
            get; set;
        }


        [Display(Order = 11, Name = "Allowance section 9")]
        [Range(0, 100)]
        [NumericEditMask("P", UseMaskAsDisplayFormat = true)] // using percent numeric display and edit mask
        public decimal? AllowanceSection9
        {
            get; set;
        }


        [Display(Order = 12, Name = "Allowance section 10")]
        [Range(0, 100)]
        [NumericEditMask("P", UseMaskAsDisplayFormat = true)] // using percent numeric display and edit mask
        public decimal? AllowanceSection10
        {
            get; set;
        }


        [Display(Order = 13, Name = "Allowance section 11")]
        [Range(0, 100)]
        [NumericEditMask("P", UseMaskAsDisplayFormat = true)] // using percent numeric display and edit mask
        public decimal? AllowanceSection11
        {
            get; set;
        }


        [Display(Order = 14, Name = "Allowance section 12")]
        [Range(0, 100)]
        [NumericEditMask("P", UseMaskAsDisplayFormat = true)] // using percent numeric display and edit mask
        public decimal? AllowanceSection12
        {
            get; set;
        }


        [Display(Order = 15, Name = "Allowance section 13")]
        [Range(0, 100)]
        [NumericEditMask("P", UseMaskAsDisplayFormat = true)] // using percent numeric display and edit mask
        public decimal? AllowanceSection13
        {
            get; set;
        }

        /// <summary>
        /// Uses the same nullable 0 to 100 rule as the section allowances.
        /// </summary>
        [Display(Order = 16, Name = "Maximum allowance")]
        [Range(0, 100)]
        [NumericEditMask("P", UseMaskAsDisplayFormat = true)] // using percent numeric display and edit mask
        public decimal? MaximumAllowance
        {
            get; set;
        }

        /// <summary>
        /// perform shallow copy of this object
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // Every property declared here is a string, a number or a nullable number, so setting
            // one on the copy leaves the original unchanged.
            return MemberwiseClone();               // refer to https://stackoverflow.com/questions/7132510/c-sharp-clone-an-object
        }
    }
}
