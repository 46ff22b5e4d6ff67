using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

using RenveFen.Data.Model;
using RenveFen.Utilities;
using RenveFen.Data;

namespace RenveFen.Framework.Model
{
    /// <summary>
    /// Defines the journal pushing configuration per tax period.
    /// </summary>
    public class JournalPushingDefinition
    {
        /// <summary>
        /// Gets or sets the master identifier.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Id")]
        public int ID { get; set; }

        /// <summary>
        /// Gets or sets the tax period ID.
        /// </summary>
        [Required]
        [Display(Name = "Tax period ID")]
        public int TaxPeriodID { get; set; }

        /// <summary>
        /// Gets or sets the last edit date.
        /// </summary>
        [Required]
        [Display(Name = "Last edit date")]
        public DateTime LastEditDate { get; set; }

        /// <summary>
        /// Gets or sets the last edit by.
        /// </summary>
        [StringLength(250)]
        [Required(AllowEmptyStrings=true)]
        [MaxLength(250)]
        [Display(Name = "Last edit by")]
        public string LastEditBy { get; set; }

        /// <summary>
        /// Gets or sets the pushing is active.
        /// </summary>
        [Required]
        [Display(Name = "Active")]
        public bool Active { get; set; }

        /// <summary>
        /// Gets or sets the pushing template type.
        /// </summary>
        [StringLength(500)]
        [Required(AllowEmptyStrings=true)]
        [MaxLength(500)]
        [Display(Name = "Template type")]
        public string TemplateType { get; set; }

        /// <summary>
        /// Gets or sets the serialized settings.
        /// </summary>
        [Required(AllowEmptyStrings=true)]
        [Display(Name = "Settings")]
        public string Settings { get; set; }

        /// <summary>
        /// Gets or sets the navigation property for one-to-many relationship.
        /// </summary>
        public ICollection<JournalPushingHistory> JournalPushingHistory { get; set; }

        /// <summary>
        /// Gets or sets the navigation property for many-to-one relationship.
        /// </summary>
        public TaxPeriod TaxPeriod { get; set; }

        /// <summary>
        /// Initializes a new instance of the JournalPushingDefinition class.
        /// </summary>
        public JournalPushingDefinition()
        {
            // New definitions start active; LastEditDate, LastEditBy, TemplateType and Settings
            // are not set here and must be filled before saving, the strings because they are
            // required.
            Active = true;
            // Starts empty so history entries can be added before the definition is saved.
            this.JournalPushingHistory = new List<JournalPushingHistory>();
        }
    }
}
