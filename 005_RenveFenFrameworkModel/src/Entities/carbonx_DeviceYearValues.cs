/*
 * Ties one device to one year by their Ids and stores a calculation label plus four optional
 * string keys naming reference table entries. The class holds no logic: the Id properties and the
 * carbonx_Device and carbonx_Year references are set independently, and nothing here checks that
 * they agree.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Data.DTO.CarbonX;

namespace RenveFen.Framework.Model.Entities
{
    public class carbonx_DeviceYearValues
    {
        public carbonx_DeviceYearValues()
        {
        }

        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Id")]
        public int Id { get; set; }
    
        /// <summary>
        /// Required on an int always passes, so an unset YearId stays 0 and still validates.
        /// </summary>
        [Required]
        [Display(Name = "Year ID")]
        public int YearId { get; set; }
    
        [Required]
        [Display(Name = "Device ID")]
        public int DeviceId { get; set; }
    
        [Required]
        [Display(Name = "Calculation label")]
        public CalculationLabel CalculationLabel { get; set; }
    
        /// <summary>
        /// The four key fields have no Required attribute, so null passes validation; each is
        /// capped at 100 characters.
        /// </summary>
        [MaxLength(100)]
        [StringLength(100)]
        [Display(Name = "Reference table ncvk ey")]
        public string ReferenceTableNCVKey { get; set; }
    
        [MaxLength(100)]
        [StringLength(100)]
        [Display(Name = "Reference table efco 2 key")]
        public string ReferenceTableEFCO2Key { get; set; }
    
        [MaxLength(100)]
        [StringLength(100)]
        [Display(Name = "Reference table efch 4 key")]
        public string ReferenceTableEFCH4Key { get; set; }
    
        [MaxLength(100)]
        [StringLength(100)]
        [Display(Name = "Reference table efn 2 ok ey")]
        public string ReferenceTableEFN2OKey { get; set; }
    
        public carbonx_Device carbonx_Device { get; set; }
    
        public carbonx_Year carbonx_Year { get; set; }

    }
}
