/*
 * Holds one device record: its name, type, count, comment and validity start, plus links to an
 * activity, per-year values and period inputs. The constructor fills in ValidFrom and empty
 * collections, so a new instance can be filled and saved without null checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace RenveFen.Framework.Model.Entities
{
    public class carbonx_Device : RenveFen.Framework.Model.Custom.CarbonX.IIdItem
    {
        public carbonx_Device()
        {
            // Set from the local clock at construction; an object initializer or loader that sets
            // ValidFrom afterwards replaces it.
            this.ValidFrom = System.DateTime.Now;
            // Empty lists let callers add child rows at once; code that assigns these properties
            // later swaps the whole collection.
            this.carbonx_DeviceYearValues = new List<carbonx_DeviceYearValues>();
            this.carbonx_PeriodInput = new List<carbonx_PeriodInput>();
        
        }

        /// <summary>
        /// Null fails Required here but an empty string passes, since AllowEmptyStrings is true;
        /// length is capped at 100 characters.
        /// </summary>
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Name")]
        public string Name { get; set; }
    
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Type")]
        public string Type { get; set; }
    
        [Required]
        [Display(Name = "Number of devices")]
        public int NumberOfDevices { get; set; }
    
        [MaxLength(200)]
        [StringLength(200)]
        [Display(Name = "Comment")]
        public string Comment { get; set; }
    
        /// <summary>
        /// ActivityId and the carbonx_Activity reference are separate properties, and nothing here
        /// keeps them in step.
        /// </summary>
        [Required]
        [Display(Name = "Activity ID")]
        public int ActivityId { get; set; }
    
        [Required]
        [Display(Name = "Valid from")]
        public System.DateTime ValidFrom { get; set; }
    
        public ICollection<carbonx_DeviceYearValues> carbonx_DeviceYearValues { get; set; }
        public ICollection<carbonx_PeriodInput> carbonx_PeriodInput { get; set; }
        public carbonx_Activity carbonx_Activity { get; set; }
        
        /// <summary>
        /// Primary Key
        /// </summary>
         [Key]
         [Column(Order = 1)]
         [Required]
         [Display(Name = "Id")]
         public int Id { get; set; }
         

    }
}
