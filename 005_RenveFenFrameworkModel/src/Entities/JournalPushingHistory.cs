/*
 * Records one push made under a JournalPushingDefinition: when and by whom, the settings and data
 * sent, the response received and whether it succeeded. The constructor only sets
 * PushedSuccessfully to false, so every other field is left for the caller to fill.
 */
namespace RenveFen.Framework.Model.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    public class JournalPushingHistory
    {    
        public JournalPushingHistory()
        {
            // An entry counts as unsuccessful until something sets this flag to true.
            this.PushedSuccessfully = false;
        }
    
        [Key]
        [Column(Order=1)]
        [Required]
        [Display(Name="Id")]
        public int ID { get; set; }
        
        [Required]
        [Display(Name="Journal pushing definition ID")]
        public int JournalPushingDefinitionID { get; set; }
        
        [Required]
        [Display(Name="Pushed date")]
        public System.DateTime PushedDate { get; set; }
        
        [MaxLength(250)]
        [StringLength(250)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Pushed by")]
        public string PushedBy { get; set; }
        
        /// <summary>
        /// The settings, data and response texts have no length cap and may be empty but not null
        /// under validation.
        /// </summary>
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Pushed settings")]
        public string PushedSettings { get; set; }
        
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Pushed data")]
        public string PushedData { get; set; }
        
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Response data")]
        public string ResponseData { get; set; }
        
        [Required]
        [Display(Name="Pushed successfully")]
        public bool PushedSuccessfully { get; set; }
    
        public JournalPushingDefinition JournalPushingDefinition { get; set; }
    }
}
