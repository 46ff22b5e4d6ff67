/*
 * Holds one year's carbon tax settings and allowances, along with that year's per-device values.
 * Setting StartDate triggers a chain: it sets EndDate to the end of the same year, and that setter
 * then sets Description to the year as text. So assigning StartDate after EndDate or Description
 * overwrites both. Set them afterwards to keep custom values.
 */
#pragma warning disable CS1591
#region using

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Exceptionless.DateTimeExtensions;

#endregion

namespace RenveFen.Data.DTO.CarbonX
{
    public class YearDto : DtoBase
    {
        /// <summary>
        /// Starts with an empty list so devices can be added straight after construction. The
        /// public setter can still replace it.
        /// </summary>
        public YearDto() => DeviceYearValues = new List<DeviceYearValuesDto>();

        [Key, Column(Order = 1), Required]
        [Display(Name = "Start date")] // "Start date"
        public DateTime StartDate
        {
            get => _startDate;
            set
            {
                _startDate = value;
                // For example, a start of 15 March 2021 gives an end date in late 2021. Through
                // the EndDate setter, Description also becomes "2021".
                EndDate = _startDate.EndOfYear();
            }
        }


        [Required]
        [Display(Name = "End date")] // "End date"
        public DateTime EndDate
        {
            get => _endDate; set
            {
                _endDate = value;
                // Any direct assignment to EndDate also replaces Description with the new end
                // date's year.
                Description = EndDate.Year.ToString();
            }
        }


        [MaxLength(100), StringLength(100), Required(AllowEmptyStrings = false)]
        [Display(Name = "Description")]
        public string Description { get; set; }

        /// <summary>
        /// The year's identifier in the system it was imported from (matched with CompanyYearDto.ImportIdentifier).
        /// </summary>
        public string ExternalId { get; set; }


        [Required]
        [Display(Name = "Carbon tax rate")]
        public decimal CarbonTaxRate { get; set; }


        [Required]
        [Display(AutoGenerateField = false, Name = "Data provider ID")]
        public int DataProviderId { get; set; }


        [Required]
        [Display(Name = "Trade Exposure (section 10)")]
        // "Trade Exposure (section 10)",
        public decimal TradeExposureAllowance { get; set; }


        [Required]
        [Display(Name = "Benchmark (section 11)")]
        // "Benchmark (section 11)"
        public decimal Benchmark { get; set; }


        [Required]
        [Display(Name = "Emission Intensity (section 11)")]
        // "Emission Intensity (section 11)",
        public decimal EmissionIntensity { get; set; }


        [Required]
        [Display(Name = "Carbon Budget (section 12)")]
        // Carbon Budget (section 12)
        public decimal CarbonBudgetAllowance { get; set; }


        [Required]
        [Display(Name = "Offset Allowance (section 13)")]
        public decimal OffsetAllowance { get; set; }


        [Display(Name = "Current Year Device Settings")]
        public ICollection<DeviceYearValuesDto> DeviceYearValues { get; set; }


        [Display(Name = "Carbon Tax Calculation Method")] // Carbon Tax Calculation Method
        public CalculationLabel CarbonTaxOutputChoice { get; set; }


        public bool HasOutOfDateValues { get; set; } = false;


        public bool HasNullReferenceValues { get; set; } = false;


        private DateTime _endDate;

        private DateTime _startDate;

        public override object Clone()
        {
            // The copy is shallow, so the clone and the original share the same DeviceYearValues
            // collection and its items.
            return MemberwiseClone();
        }
    }
}
#pragma warning restore CS1591
