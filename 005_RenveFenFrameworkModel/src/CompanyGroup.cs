/*
 * Holds one row of tbl_CompanyGroup, which pairs a group with a company, plus audit fields and an
 * Active flag. Annotations mark the key and required fields, and CompanyGroupConfiguration
 * supplies the fluent mapping that decides column types and relationships. The constructor stamps
 * both audit dates with the current local time and starts the row active.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.ModelConfiguration;
using System.Text.RegularExpressions;
using RenveFen.Framework.Model.StoredProcedures;

namespace RenveFen.Framework.Model
{
    public class CompanyGroup
    {
        /// <summary>
        /// The database assigns this key on insert, so it stays 0 until the row is saved.
        /// </summary>
        [Key, Column(Order = 1)]
        [Required]
        [Display(Name = "Company group ID")]
        public int CompanyGroupID { get; set; } //CompanyGroupID (Primary key)

        /// <summary>
        /// [Required] cannot fail on an int; GroupID and CompanyID default to 0 and must be set to
        /// existing rows before saving.
        /// </summary>
        [Required]
        [Display(Name = "Group ID")]
        public int GroupID { get; set; } //GroupID

        [Required]
        [Display(Name = "Company ID")]
        public int CompanyID { get; set; } //CompanyID

        [Required]
        [Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; } //CreatedByUserID

        [Required]
        [Display(Name = "Date created")]
        public DateTime DateCreated { get; set; } //DateCreated

        [Required]
        [Display(Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; } //ModifiedByUserID

        [Required]
        [Display(Name = "Date modified")]
        public DateTime DateModified { get; set; } //DateModified

        [Required]
        [Display(Name = "Active")]
        public bool Active { get; set; } //Active

        // Foreign keys

        /// <summary>
        /// Parent Company pointed by [tbl_CompanyGroup].([CompanyID])
        /// </summary>
        public Company Company { get; set; }

        /// <summary>
        /// Parent Group pointed by [tbl_CompanyGroup].([GroupID])
        /// </summary>
        public Group Group { get; set; }

        /// <summary>
        /// Parent User pointed by [tbl_CompanyGroup].([CreatedByUserID])
        /// </summary>
        public User CreatedByUser { get; set; }

        /// <summary>
        /// Parent User pointed by [tbl_CompanyGroup].([ModifiedByUserID])
        /// </summary>
        public User ModifiedByUser { get; set; }
        // Constructors
        public CompanyGroup()
        {
            // Both timestamps come from DateTime.Now, which is local rather than UTC; the user IDs
            // are left at 0 for the caller to fill.
            this.DateCreated = DateTime.Now;
            this.DateModified = DateTime.Now;
            this.Active = true;
        }
    }
}
