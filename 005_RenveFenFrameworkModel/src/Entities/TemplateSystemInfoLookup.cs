namespace RenveFen.Framework.Model.Entities
{
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// Lookup row pairing text with flag data. It has no audit fields, and only ID is required.
    /// </summary>
    public class TemplateSystemInfoLookup
    {
        /// <summary>
        /// Gets or sets the id
        /// </summary>
        [Required]
        [Display(Name = "Id")]
        public int ID { get; set; }
    
        /// <summary>
        /// Gets or sets the text
        /// </summary>
        [Display(Name = "Text")]
        public string Text { get; set; }
    
        /// <summary>
        /// Gets or sets the flag data
        /// </summary>
        [Display(Name = "Flag data")]
        public string FlagData { get; set; }
    }
}
