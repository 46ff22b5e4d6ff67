namespace RenveFen.Framework.Model.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// Lookup row for group and row placement on a screen. RowSequence and ColumnKey are strings,
    /// so they sort as text, not as numbers.
    /// </summary>
    public class TemplateSystemInfoSimpleLookup
    {
        /// <summary>
        /// Gets or sets the id
        /// </summary>
        [Required]
        [Display(Name = "Id")]
        public int ID { get; set; }
    
        /// <summary>
        /// Gets or sets the group code
        /// </summary>
        [MaxLength(200)]
        [StringLength(200)]
        [Display(Name = "Group code")]
        public string GroupCode { get; set; }
    
        /// <summary>
        /// Gets or sets the text
        /// </summary>
        [Display(Name = "Text")]
        public string Text { get; set; }
    
        /// <summary>
        /// Gets or sets the row sequence
        /// </summary>
        [MaxLength(25)]
        [StringLength(25)]
        [Display(Name = "Row sequence")]
        public string RowSequence { get; set; }
    
        /// <summary>
        /// Gets or sets the column key
        /// </summary>
        [Display(Name = "Column key")]
        public string ColumnKey { get; set; }
    
        /// <summary>
        /// Gets or sets the meta data
        /// </summary>
        [Display(Name = "Meta data")]
        public string MetaData { get; set; }
    
        /// <summary>
        /// Gets or sets the flags
        /// </summary>
        [Display(Name = "Flags")]
        public Nullable<int> Flags { get; set; }
    
        /// <summary>
        /// Gets or sets the screen code
        /// </summary>
        [MaxLength(30)]
        [StringLength(30)]
        [Display(Name = "Screen code")]
        public string ScreenCode { get; set; }
    
        /// <summary>
        /// Gets or sets the column group key
        /// </summary>
        [MaxLength(25)]
        [StringLength(25)]
        [Display(Name = "Column group key")]
        public string ColumnGroupKey { get; set; }
    }
}
