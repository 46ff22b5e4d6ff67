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
    /// Defines the master table for ITLOB worksheet records.
    /// </summary>
    public class ITLOBHeader
    {
        /// <summary>
        /// Gets or sets the ITLOB header ID.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Itlobh eader ID")]
        public int ITLOBHeaderID { get; set; }

        /// <summary>
        /// Gets or sets the company id.
        /// </summary>
        [Required]
        [Display(Name = "Company ID")]
        public int CompanyID { get; set; }

        /// <summary>
        /// Gets or sets if the entity is accepted.
        /// </summary>
        [Required]
        [Display(Name = "Is accepted")]
        public bool IsAccepted { get; set; }

        /// <summary>
        /// Gets or sets the last accepted tax year id.
        /// </summary>
        [Display(Name = "Last accepted tax year ID")]
        public int? LastAcceptedTaxYearID { get; set; }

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
        public ICollection<ITLOBItem> ITLOBItem { get; set; }

        /// <summary>
        /// Gets or sets the navigation property for many-to-one relationship
        /// </summary>
        public Company Company { get; set; }

        /// <summary>
        /// Gets or sets the navigation property for many-to-one relationship
        /// </summary>
        public TaxYear TaxYear { get; set; }

        /// <summary>
        /// Gets or sets the navigation property for many-to-one relationship
        /// </summary>
        public User CreatedByUser { get; set; }

        /// <summary>
        /// Gets or sets the navigation property for many-to-one relationship
        /// </summary>
        public User ModifiedByUser { get; set; }

        /// <summary>
        /// Initializes a new instance of the ITLOBHeader class.
        /// </summary>
        public ITLOBHeader()
        {
            // As with ITL headers, both timestamps are local time taken when the object is built,
            // and an update must set DateModified by hand.
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            // New opening balance headers start active and, since IsAccepted is a bool left at its
            // default, unaccepted.
            Active = true;
            // Starts empty so items can be added to an unsaved header without a null check.
            this.ITLOBItem = new List<ITLOBItem>();
        }
    }
}
