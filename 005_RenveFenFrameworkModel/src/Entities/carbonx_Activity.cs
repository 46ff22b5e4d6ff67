/*
 * Defines a carbon activity at a facility, keyed directly by its own int Id to satisfy IIdItem. It
 * holds an IPCC code, description, start date, total capacity and a list of devices. The
 * constructor sets ValidFrom to the current local time and starts the device list empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Custom.CarbonX;

namespace RenveFen.Framework.Model.Entities
{
    public class carbonx_Activity : IIdItem
    {
        public carbonx_Activity()
        {

            //Initialize empty object variables
            ValidFrom = DateTime.Now;
            this.carbonx_Device = new List<carbonx_Device>();
        }

        [Display(Name = "Ipccc ode")]
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        public string IPCCCode { get; set; }

        /// <summary>
        /// Has no default, so it stays DateTime.MinValue until set.
        /// </summary>
        [Required(AllowEmptyStrings = false)][Display(Name = "Activity start date")]
        public System.DateTime ActivityStartDate { get; set; }

        [Display(Name = "Description")]
        [MaxLength(200)]
        [StringLength(200)]
        [Required(AllowEmptyStrings = true)]
        public string Description { get; set; }

        [Required(AllowEmptyStrings = false)][Display(Name = "Total capacity")]
        public decimal TotalCapacity { get; set; }

        [Key]
        [Column(Order = 1)]
        [Required(AllowEmptyStrings = false)][Display(Name = "Id")]
        public int Id { get; set; }

        /// <summary>
        /// Key behind the carbonx_Facility reference.
        /// </summary>
        [Required(AllowEmptyStrings = false)][Display(Name = "Facility ID")]
        public int FacilityId { get; set; }

        [Required(AllowEmptyStrings = false)][Display(Name = "Valid from")]
        public DateTime ValidFrom { get; set; }

        public ICollection<carbonx_Device> carbonx_Device { get; set; }

        public carbonx_Facility carbonx_Facility { get; set; }
    }
}
