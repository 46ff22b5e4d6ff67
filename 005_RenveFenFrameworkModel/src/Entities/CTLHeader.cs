/*
 * Entity for a header that groups CTLItem rows for one company and tax period. The constructor
 * stamps both dates with local time, marks the header active and starts CTLItem as an empty list,
 * so items can be added before saving.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
    public class CTLHeader : ModifiedFieldsWithActiveBaseObject
    {
        public CTLHeader()
        {
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            Active = true;
            CTLItem = new List<CTLItem>();
        }

        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Itlh eader ID")]
        public int CTLHeaderID { get; set; }

        [Required]
        [Display(Name = "Company ID")]
        public int CompanyID { get; set; }

        [Required]
        [Display(Name = "Tax period ID")]
        public int TaxPeriodID { get; set; }

        public ICollection<CTLItem> CTLItem { get; set; }

        public Company Company { get; set; }

        public TaxPeriod TaxPeriod { get; set; }
    }
}
