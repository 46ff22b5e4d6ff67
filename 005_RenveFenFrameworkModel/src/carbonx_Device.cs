/*
 * Describes a group of devices under one activity: a name, a type, a count, an optional comment
 * and a ValidFrom stamp, with a required ActivityId and navigation to the parent activity. It also
 * exposes the per-year value rows and period input rows that point back to it. Both collections
 * start as empty lists, so a new device can collect children at once.
 */
#pragma warning disable

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Custom.CarbonX;

namespace RenveFen.Framework.Model
{
    public class carbonx_Device  : IIdItem
    {
        /// <summary>
        /// id (Primary key)
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Id")]
        public int Id { get; set; } // id (Primary key)

        /// <summary>
        /// Required with AllowEmptyStrings rejects only null, so "" is a valid name up to the
        /// 100-character limit.
        /// </summary>
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Name")]
        public string Name { get; set; } // Name

        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Type")]
        public string Type { get; set; } // Type

        /// <summary>
        /// Required on a non-nullable int never fails, so a device created without a count is
        /// stored with 0.
        /// </summary>
        [Required]
        [Display(Name = "Number of devices")]
        public int NumberOfDevices { get; set; } // NumberOfDevices

        /// <summary>
        /// There is no Required attribute here, so null passes validation and is stored as NULL;
        /// only the 200-character limit applies.
        /// </summary>
        [MaxLength(200)]
        [StringLength(200)]
        [Display(Name = "Comment")]
        public string Comment { get; set; } // Comment

        [Required]
        [Display(Name = "Activity ID")]
        public int ActivityId { get; set; } // ActivityId

        [Required]
        [Display(Name = "Valid from")]
        public DateTime ValidFrom { get; set; } // ValidFrom
        
        // Reverse navigation

        /// <summary>
        /// Child carbonx_DeviceYearValues where [carbonx_DeviceYearValues].[DeviceId] point to this entity (FK_DeviceYearValues_Device)
        /// </summary>
        public System.Collections.Generic.ICollection<RenveFen.Framework.Model.carbonx_DeviceYearValues> carbonx_DeviceYearValues { get; set; } // DeviceYearValues.FK_DeviceYearValues_Device
        /// <summary>
        /// Child carbonx_PeriodInputs where [carbonx_PeriodInput].[DeviceId] point to this entity (FK_PeriodInput_Device)
        /// </summary>
        public System.Collections.Generic.ICollection<RenveFen.Framework.Model.carbonx_PeriodInput> carbonx_PeriodInput { get; set; } // PeriodInput.FK_PeriodInput_Device

        // Foreign keys

        /// <summary>
        /// Parent carbonx_Activity pointed by [Device].([ActivityId]) (FK_Device_Activity)
        /// </summary>
        public RenveFen.Framework.Model.carbonx_Activity carbonx_Activity { get; set; } // FK_Device_Activity

        public carbonx_Device()
        {
            // ValidFrom defaults to local time at construction; when EF loads a row it sets the
            // stored value afterwards, so this default only affects new devices.
            ValidFrom = System.DateTime.Now;
            this.carbonx_DeviceYearValues = new System.Collections.Generic.List<RenveFen.Framework.Model.carbonx_DeviceYearValues>();
            this.carbonx_PeriodInput = new System.Collections.Generic.List<RenveFen.Framework.Model.carbonx_PeriodInput>();
        }
    }
}
#pragma warning restore 1591
