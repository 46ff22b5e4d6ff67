/*
 * Entity for a per-company header row that owns a set of CTLOBItem rows and records whether it is
 * accepted and, optionally, the last accepted tax year.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
    
    public class CTLOBHeader : ModifiedFieldsWithActiveBaseObject
    {

        #region Constructors
        /// <summary>
        /// New headers start active, with both inherited timestamps set to the local time of
        /// construction and an empty item list, so items can be added without a null check.
        /// </summary>
        public CTLOBHeader()
        {
            this.DateCreated = DateTime.Now;
            this.DateModified = DateTime.Now;
            this.Active = true;
            this.CTLOBItem = new List<CTLOBItem>();
			
        }
        #endregion

        #region Properties
        
        /// <summary>
        /// Column(Order = 1) puts the key first in the generated column order.
        /// </summary>
        [Key]
        [Required]
		[Column(Order = 1)]
		[Display(Name = "Itlobh eader ID")]
        public int CTLOBHeaderID { get; set; }
        
        [Required]
		[Display(Name = "Company ID")]
        public int CompanyID { get; set; }
        
        [Required]
		[Display(Name = "Is accepted")]
        public bool IsAccepted { get; set; }
        
		[Display(Name = "Last accepted tax year ID")]
        public Nullable<int> LastAcceptedTaxYearID { get; set; }

        #endregion

        #region Relationship properties
        public ICollection<CTLOBItem> CTLOBItem { get; set; }
        public Company Company { get; set; }
        public TaxYear TaxYear { get; set; }
        #endregion

    }

}
