/*
 * Describes one year in the carbonx area: its date range, description, carbon tax rate and owning
 * data provider. It also holds allowance and intensity figures and the CalculationLabel used for
 * output. It owns company-year and device-year collections, and carbonx_YearConfiguration maps it
 * to the carbonx schema.
 */
using System;
using System.Collections.Generic;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Framework.Model.Custom.CarbonX;

namespace RenveFen.Framework.Model
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    
    public class carbonx_Year : IIdItem
    {
        [Key]
        [Column(Order=1)]
        [Required]
        [Display(Name="Id")]
        public int Id { get; set; }
    
        [Required]
        [Display(Name="Start date")]
        public System.DateTime StartDate { get; set; }
    
        [Required]
        [Display(Name="End date")]
        public System.DateTime EndDate { get; set; }
    
        /// <summary>
        /// MaxLength and StringLength both cap the text at 100 characters, matching nvarchar(100).
        /// An empty description passes validation, but null does not.
        /// </summary>
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Description")]
        public string Description { get; set; }
    
        [Required]
        [Display(Name="Carbon tax rate")]
        public decimal CarbonTaxRate { get; set; }
    
        [Required]
        [Display(Name="Data provider ID")]
        public int DataProviderId { get; set; }
    
        [Required]
        [Display(Name="Trade exposure allowance")]
        public decimal TradeExposureAllowance { get; set; }
    
        [Required]
        [Display(Name="Benchmark")]
        public decimal Benchmark { get; set; }
    
        [Required]
        [Display(Name="Emission intensity")]
        public decimal EmissionIntensity { get; set; }
    
        [Required]
        [Display(Name="Carbon budget allowance")]
        public decimal CarbonBudgetAllowance { get; set; }
    
        [Required]
        [Display(Name="Offset allowance")]
        public decimal OffsetAllowance { get; set; }
    
        /// <summary>
        /// The value is stored as an int column, so renumbering CalculationLabel members would
        /// change the meaning of rows already saved.
        /// </summary>
        [Required]
        [Display(Name="Carbon tax output choice")]
        public CalculationLabel CarbonTaxOutputChoice { get; set; }
    
        public ICollection<carbonx_CompanyYear> carbonx_CompanyYear { get; set; }
        public ICollection<carbonx_DeviceYearValues> carbonx_DeviceYearValues { get; set; }
        public carbonx_DataProvider carbonx_DataProvider { get; set; }

        /// <summary>
        /// Zeroes the allowance figures and sets the output choice to Basic. It also creates empty
        /// lists, so both collections can be added to before Entity Framework loads them. Dates,
        /// the rate and DataProviderId keep their defaults.
        /// </summary>
        public carbonx_Year()
        {
            TradeExposureAllowance = 0;
            Benchmark = 0;
            EmissionIntensity = 0;
            CarbonBudgetAllowance = 0;
            OffsetAllowance = 0;
            CarbonTaxOutputChoice = CalculationLabel.Basic;
            this.carbonx_CompanyYear = new List<carbonx_CompanyYear>();
            this.carbonx_DeviceYearValues = new List<carbonx_DeviceYearValues>();
        }
    }
}
