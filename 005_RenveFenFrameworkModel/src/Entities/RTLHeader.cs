/*
 * Groups RTLItem rows for one company and tax period and links to both. The constructor stamps
 * local creation and modification times, marks the header active and starts an empty item list.
 * Unlike the item classes, it declares no logger and does not override ToString.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model.Entities
{
    public class RTLHeader : ModifiedFieldsWithActiveBaseObject
    {
        #region Constructor
        public RTLHeader()
        {
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            Active = true;
            RTLItem = new List<RTLItem>();
        }

        #endregion

        #region Assigned from DB

        /// <summary>
        /// Key supplied by the database; a new instance holds 0 here.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Rtlh eader ID")]
        public int RTLHeaderID { get; set; }

        #endregion

        #region Fields

        [Required]
        [Display(Name = "Company ID")]
        public int CompanyID { get; set; }

        [Required]
        [Display(Name = "Tax period ID")]
        public int TaxPeriodID { get; set; }

        #endregion

        #region Navigation Properties

        public ICollection<RTLItem> RTLItem { get; set; }
        public Company Company { get; set; }
        public TaxPeriod TaxPeriod { get; set; }

        #endregion
    }
}
