/*
 * Stores the settings of one device for one year: four optional reference-table keys and a
 * calculation label, with required ids and navigation properties to the device and the year.
 */
#pragma warning disable

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model;

namespace RenveFen.Framework.Model
{
    public class carbonx_DeviceYearValues
    {
        /// <summary>
        /// id (Primary key)
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Id")]
        public int Id { get; set; } // id (Primary key)

        [Required]
        [Display(Name = "Year ID")]
        public int YearId { get; set; } // YearId

        [Required]
        [Display(Name = "Device ID")]
        public int DeviceId { get; set; } // DeviceId

        /// <summary>
        /// Each of the four keys is optional and may be null; when set, it is limited to 100
        /// characters, matching the nvarchar(100) column.
        /// </summary>
        [MaxLength(100)]
        [StringLength(100)]
        [Display(Name = "Reference table ncvk ey")]
        public string ReferenceTableNCVKey { get; set; } // ReferenceTableNCVKey

        [MaxLength(100)]
        [StringLength(100)]
        [Display(Name = "Reference table efco 2 key")]
        public string ReferenceTableEFCO2Key { get; set; } // ReferenceTableEFCO2Key

        [MaxLength(100)]
        [StringLength(100)]
        [Display(Name = "Reference table efch 4 key")]
        public string ReferenceTableEFCH4Key { get; set; } // ReferenceTableEFCH4Key

        [MaxLength(100)]
        [StringLength(100)]
        [Display(Name = "Reference table efn 2 ok ey")]
        public string ReferenceTableEFN2OKey { get; set; } // ReferenceTableEFN2OKey

        /// <summary>
        /// The enum is stored as its int value, so renumbering or reordering CalculationLabel
        /// members changes what existing rows mean. Required never fails on a non-nullable enum,
        /// and an unset label stays at its zero value.
        /// </summary>
        [Required]
        [Display(Name = "Calculation label")]
        public RenveFen.Data.DTO.CarbonX.CalculationLabel CalculationLabel { get; set; } // CalculationLabel
        
        // Foreign keys

        /// <summary>
        /// Parent carbonx_Device pointed by [DeviceYearValues].([DeviceId]) (FK_DeviceYearValues_Device)
        /// </summary>
        public RenveFen.Framework.Model.carbonx_Device carbonx_Device { get; set; } // FK_DeviceYearValues_Device

        /// <summary>
        /// Parent carbonx_Year pointed by [DeviceYearValues].([YearId]) (FK_DeviceYearValues_Year)
        /// </summary>
        public RenveFen.Framework.Model.carbonx_Year carbonx_Year { get; set; } // FK_DeviceYearValues_Year

        /// <summary>
        /// The constructor sets nothing; unlike Device and CompanyYear, this class has no child
        /// collections to create.
        /// </summary>
        public carbonx_DeviceYearValues()
        {
        }
    }
}
#pragma warning restore 1591
