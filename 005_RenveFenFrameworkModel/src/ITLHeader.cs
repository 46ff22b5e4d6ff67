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
    /// Defines the master table for ITL worksheet records.
    /// </summary>
    public class ITLHeader
    {
        /// <summary>
        /// Gets or sets the ITL header id.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Itlh eader ID")]
        public int ITLHeaderID { get; set; }

        /// <summary>
        /// Gets or sets the company id.
        /// </summary>
        [Required]
        [Display(Name = "Company ID")]
        public int CompanyID { get; set; }

        /// <summary>
        /// Gets or sets the tax period ID.
        /// </summary>
        [Required]
        [Display(Name = "Tax period ID")]
        public int TaxPeriodID { get; set; }

        /// <summary>
        /// Gets or sets the created by user id.
        /// </summary>
        [Required]
        [Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; }

        /// <summary>
        /// Gets or sets the date of creation.
        /// </summary>
        [Required]
        [Display(Name = "Date created")]
        public DateTime DateCreated { get; set; }

        /// <summary>
        /// Gets or sets the modified by user id.
        /// </summary>
        [Required]
        [Display(Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; }

        /// <summary>
        /// Gets or sets the date of modification.
        /// </summary>
        [Required]
        [Display(Name = "Date modified")]
        public DateTime DateModified { get; set; }

        /// <summary>
        /// Gets or sets whether or not active.
        /// </summary>
        [Required]
        [Display(Name = "Active")]
        public bool Active { get; set; }

        /// <summary>
        /// Gets or sets the navigation property for one-to-many relationship
        /// </summary>
        public ICollection<ITLItem> ITLItem { get; set; }

        /// <summary>
        /// Gets or sets the navigation property for many-to-one relationship
        /// </summary>
        public Company Company { get; set; }

        /// <summary>
        /// Gets or sets the navigation property for many-to-one relationship
        /// </summary>
        public TaxPeriod TaxPeriod { get; set; }

        /// <summary>
        /// Gets or sets the navigation property for many-to-one relationship
        /// </summary>
        public User CreatedByUser { get; set; }

        /// <summary>
        /// Gets or sets the navigation property for many-to-one relationship
        /// </summary>
        public User ModifiedByUser { get; set; }

        /// <summary>
        /// Initializes a new instance of the ITLHeader class.
        /// </summary>
        public ITLHeader()
        {
            // Both timestamps come from local time at construction, not from the database, so a
            // new header carries the time it was built in memory rather than the time it was
            // saved. Callers updating a row must set DateModified themselves, because this
            // constructor runs only when EF materializes or code creates an instance.
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            // New headers start active, so a row saved without touching this flag will count as
            // live; the column is a required bit and never null.
            Active = true;
            // The item collection starts empty rather than null, so code can add items before
            // saving without a null check; EF fills it on load when the items are included.
            this.ITLItem = new List<ITLItem>();
        }
    }
}
