/*
 * Defines the RTLHeader entity, which is tied to one company and one tax period, owns a list of
 * RTLItem rows, and records who created and last modified it. Annotations supply validation and
 * display labels, while the table mapping comes from RTLHeaderConfiguration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model
{
    public class RTLHeader
    {
        [Key]
        [Column(Order = 1)]
		[Required]
        [Display(Name = "Rtlh eader ID")]
        public int RTLHeaderID { get; set; }
		
        /// <summary>
        /// Required on an int never fails validation, since 0 counts as a value, so an ID with no
        /// matching row is caught only by the foreign key on save.
        /// </summary>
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

        // Lists

        public ICollection<RTLItem> RTLItem { get; set; }

        // Parents

        public Company Company { get; set; }
        public TaxPeriod TaxPeriod { get; set; }
        public User CreatedByUser { get; set; }
        public User ModifiedByUser { get; set; }

        /// <summary>
        /// Both dates start at the current local time, inside the datetime column range that a
        /// default year-1 DateTime falls outside. Active starts true, and the empty list lets items
        /// be added without a null check.
        /// </summary>
        public RTLHeader()
		{
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            Active = true;

            RTLItem = new List<RTLItem>();
		}
    }
}
