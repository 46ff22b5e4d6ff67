/*
 * Groups RTLOBItem rows for one company and records whether the set is accepted and which tax year
 * was last accepted. The constructor stamps local creation and modification times, marks the
 * header active and starts an empty item list, leaving IsAccepted at its default of false. It
 * declares no logger and does not override ToString.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model.Entities
{
    public class RTLOBHeader : ModifiedFieldsWithActiveBaseObject
    {
        #region Constructor
        public RTLOBHeader()
        {
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            Active = true;
            RTLOBItem = new List<RTLOBItem>();
        }

        #endregion

        #region Assigned from DB

        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Rtlobh eader ID")]
        public int RTLOBHeaderID { get; set; }

        #endregion

        #region Fields

        [Required]
        [Display(Name = "Company ID")]
        public int CompanyID { get; set; }

        [Required]
        [Display(Name = "Is accepted")]
        public bool IsAccepted { get; set; }

        /// <summary>
        /// Null when no tax year is recorded; nothing in this class ties this value to IsAccepted.
        /// </summary>
        [Display(Name = "Last accepted tax year ID")]
        public int? LastAcceptedTaxYearID { get; set; }

        #endregion

        #region Navigation Properties

        public ICollection<RTLOBItem> RTLOBItem { get; set; }
        public Company Company { get; set; }
        public TaxYear TaxYear { get; set; }

        #endregion
    }
}
