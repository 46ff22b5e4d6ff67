/*
 * Holds a GLR header for one company and tax period, with audit fields, an active flag, a switch
 * for splitting deferred tax mappings and optional difference totals, plus its items, journals and
 * mappings. The constructor gives both timestamps the current local time, sets Active true and
 * SplitDeferredTaxMappings false, and fills the three child collections with empty lists so code
 * can add to them before the entity is loaded or saved.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;

namespace RenveFen.Framework.Model
{
    public class GLRHeader
    {
        public GLRHeader()
        {
            this.DateCreated = System.DateTime.Now;
            this.DateModified = System.DateTime.Now;
            this.Active = true;
            this.SplitDeferredTaxMappings = false;
            // Empty lists rather than null let callers add to or count the children of a new
            // header without a null check.
            this.GLRItem = new List<GLRItem>();
            this.GLRJournal = new List<GLRJournal>();
            this.GLRMapping = new List<GLRMapping>();
        }

        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Glrh eader ID")]
        public int GLRHeaderID { get; set; }

        [Required]
        [Display(Name = "Company ID")]
        public int CompanyID { get; set; }

        [Required]
        [Display(Name = "Tax period ID")]
        public int TaxPeriodID { get; set; }

        [Required]
        [Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; }

        [Required]
        [Display(Name = "Date created")]
        public System.DateTime DateCreated { get; set; }

        [Required]
        [Display(Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; }

        [Required]
        [Display(Name = "Date modified")]
        public System.DateTime DateModified { get; set; }

        [Required]
        [Display(Name = "Active")]
        public bool Active { get; set; }

        [Required]
        [Display(Name = "Split deferred tax mappings")]
        public bool SplitDeferredTaxMappings { get; set; }

        /// <summary>
        /// Null means no total is stored, which is distinct from a total of zero.
        /// </summary>
        [Display(Name = "Difference total")]
        public Nullable<decimal> DifferenceTotal { get; set; }

        [Display(Name = "Fcd ifference total")]
        public Nullable<decimal> FCDifferenceTotal { get; set; }

        public ICollection<GLRItem> GLRItem { get; set; }
        public ICollection<GLRJournal> GLRJournal { get; set; }
        public ICollection<GLRMapping> GLRMapping { get; set; }
        public Company Company { get; set; }
        public TaxPeriod TaxPeriod { get; set; }
        public User CreatedByUser { get; set; }
        public User ModifiedByUser { get; set; }
    }
}
