/*
 * Stores the header of a tax journal for one calculation header. Its journal lines sit in the
 * TaxJournalItem collection, and each line joins back through TaxJournalHeaderID.
 */
namespace RenveFen.Framework.Model.Entities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class TaxJournalHeader : ModifiedFieldsWithActiveBaseObject
    {
        public TaxJournalHeader()
        {
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            Active = true;
            // Starting with an empty list lets callers add lines to a new header before it is
            // saved, without a null check.
            this.TaxJournalItem = new List<TaxJournalItem>();
        }
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Tax journal header ID")]
        public int TaxJournalHeaderID { get; set; }
        [Required]
        [Display(Name = "Calc header ID")]
        public int CalcHeaderID { get; set; }
        [Display(Name = "Company ID")]
        public int CompanyID { get; set; }

        public ICollection<TaxJournalItem> TaxJournalItem { get; set; }
        public CalcHeader CalcHeader { get; set; }
    }
}
