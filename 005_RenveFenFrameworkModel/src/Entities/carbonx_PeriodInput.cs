/*
 * Stores one activity amount with its unit for a device in a period, and an optional gas type. The
 * decimal amount keeps base-ten precision. The Id properties are set apart from the carbonx_Device
 * and carbonx_Period references.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
    public class carbonx_PeriodInput
    {
        public carbonx_PeriodInput()
        {
        }

        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Id")]
        public int Id { get; set; }
    
        [Required]
        [Display(Name = "Activity amount")]
        public decimal ActivityAmount { get; set; }
    
        [MaxLength(50)]
        [StringLength(50)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Activity unit")]
        public string ActivityUnit { get; set; }
    
        [Required]
        [Display(Name = "Device ID")]
        public int DeviceId { get; set; }
    
        [Required]
        [Display(Name = "Period ID")]
        public int PeriodId { get; set; }
    
        /// <summary>
        /// A null GasType is allowed and passes validation; set values get no range check.
        /// </summary>
        [Display(Name = "Gas type")]
        public Nullable<int> GasType { get; set; }
    
        public carbonx_Device carbonx_Device { get; set; }
    
        public carbonx_Period carbonx_Period { get; set; }

    }
}
