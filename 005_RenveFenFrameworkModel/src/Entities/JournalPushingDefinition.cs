/*
 * Holds the settings for pushing journals for one tax period, with a template type, last-edit
 * details and the history of pushes made under it. The constructor only marks the definition
 * active and creates an empty history list. LastEditDate, LastEditBy, TemplateType and Settings
 * are left for the caller to set.
 */
namespace RenveFen.Framework.Model.Entities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    public class JournalPushingDefinition
    {    
        public JournalPushingDefinition()
        {
            this.Active = true;
            this.JournalPushingHistory = new List<JournalPushingHistory>();
        }
    
        [Key]
        [Column(Order=1)]
        [Required]
        [Display(Name="Id")]
        public int ID { get; set; }
        
        [Required]
        [Display(Name="Tax period ID")]
        public int TaxPeriodID { get; set; }
        
        /// <summary>
        /// No default is assigned, so a new instance holds DateTime's default value until the
        /// caller sets it.
        /// </summary>
        [Required]
        [Display(Name="Last edit date")]
        public System.DateTime LastEditDate { get; set; }
        
        [MaxLength(250)]
        [StringLength(250)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Last edit by")]
        public string LastEditBy { get; set; }
        
        [Required]
        [Display(Name="Active")]
        public bool Active { get; set; }
        
        [MaxLength(500)]
        [StringLength(500)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Template type")]
        public string TemplateType { get; set; }
        
        /// <summary>
        /// Settings has no length cap and no default. Leaving it null fails Required validation,
        /// while an empty string passes.
        /// </summary>
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Settings")]
        public string Settings { get; set; }
    
        public ICollection<JournalPushingHistory> JournalPushingHistory { get; set; }
        public TaxPeriod TaxPeriod { get; set; }
    }
}
