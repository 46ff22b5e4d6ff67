/*
 * Named business activity with an int key, linked to companies through CompanyBusinessActivity
 * join rows. The activity name may be empty but not null.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
    public class BusinessActivity : ModifiedFieldsWithActiveBaseObject
    {
        [Required]
        [Display(Name="Business activity ID")]
        [Column( Order =1)]
        [Key]
        public int BusinessActivityId { get; set; }
        
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Activity name")]
        public string ActivityName { get; set; }

        /// <summary>
        /// Starts empty, so join rows can be added straight away.
        /// </summary>
        public ICollection<CompanyBusinessActivity> CompanyBusinessActivity { get; set; } = new List<CompanyBusinessActivity>();
    }
}
