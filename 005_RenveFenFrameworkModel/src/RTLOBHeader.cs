/*
 * Defines the RTLOBHeader entity, tied to one company, with an acceptance flag and an optional
 * last accepted tax year. It owns a list of RTLOBItem rows and records the creating and modifying
 * users. Annotations drive validation and labels, and RTLOBHeaderConfiguration supplies the table
 * mapping.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model
{
    public class RTLOBHeader
    {
        [Key]
        [Column(Order = 1)]
		[Required]
        [Display(Name = "Rtlobh eader ID")]
        public int RTLOBHeaderID { get; set; }
		
        [Required]
        [Display(Name = "Company ID")]
        public int CompanyID { get; set; }
		
        [Required]
        [Display(Name = "Is accepted")]
        public bool IsAccepted { get; set; }
		
        /// <summary>
        /// Null means no tax year is recorded here. The TaxYear navigation below is loaded through
        /// this key, since the class has no TaxYearID property.
        /// </summary>
        [Display(Name = "Last accepted tax year ID")]
        public Nullable<int> LastAcceptedTaxYearID { get; set; }
		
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

        public ICollection<RTLOBItem> RTLOBItem { get; set; }

        // Parents

        public Company Company { get; set; }
        public TaxYear TaxYear { get; set; }
        public User CreatedByUser { get; set; }
        public User ModifiedByUser { get; set; }

        /// <summary>
        /// Sets both dates to the current local time, marks the row active and creates an empty
        /// item list. IsAccepted keeps its default of false.
        /// </summary>
        public RTLOBHeader()
		{
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            Active = true;

            RTLOBItem = new List<RTLOBItem>();
		}
    }
}
