namespace RenveFen.Framework.Model.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// Read-only lookup row with no key attribute and no base audit fields. Only ID is required, so
    /// every other value may be null.
    /// </summary>
    public class TemplateSystemCommentLookup
    {
        /// <summary>
        /// Gets or sets the id
        /// </summary>
        [Required]
        [Display(Name = "Id")]
        public int ID { get; set; }
    
        /// <summary>
        /// Gets or sets the screen code
        /// </summary>
        [MaxLength(50)]
        [StringLength(50)]
        [Display(Name = "Screen code")]
        public string ScreenCode { get; set; }
    
        /// <summary>
        /// Gets or sets the details
        /// </summary>
        [Display(Name = "Details")]
        public string Details { get; set; }
    
        /// <summary>
        /// Gets or sets the column key
        /// </summary>
        [Display(Name = "Column key")]
        public Nullable<int> ColumnKey { get; set; }
    }
}
