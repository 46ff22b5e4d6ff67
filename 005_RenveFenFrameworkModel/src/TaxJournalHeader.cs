/*
 * Entity class for one tax journal header row. It holds the key, the calculation header link,
 * audit user IDs and dates, and an Active flag. It also has navigation properties to its items,
 * its calculation header and the two users. TaxJournalHeaderConfiguration maps it to a table.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Generic;
using RenveFen;


namespace RenveFen.Framework.Model
{

    public class TaxJournalHeader
    {

        /// <summary>
        /// Of all the properties, only the key carries a column order.
        /// </summary>
        [Key]
        [Required]
        [Display(Name = "Tax journal header ID")]
        [Column(Order = 1)]
        public int TaxJournalHeaderID { get; set; }

        [Required]
        [Display(Name = "Calc header ID")]
        public int CalcHeaderID { get; set; }

        [Required]
        [Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; }

        [Required]
        [Display(Name = "Date created")]
        public DateTime DateCreated { get; set; }

        [Required]
        [Display(Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; }

        [Required]
        [Display(Name = "Date modified")]
        public DateTime DateModified { get; set; }

        [Required]
        [Display(Name = "Active")]
        public bool Active { get; set; }

        // Navigation properties
        public ICollection<TaxJournalItem> TaxJournalItem { get; set; }

        public CalcHeader CalcHeader { get; set; }

        // Navigation properties
        public User CreatedByUser { get; set; }

        // Navigation properties
        public User ModifiedByUser { get; set; }

        public TaxJournalHeader()
        {
            // Local time, not UTC. The two Now calls are separate, so the created and modified
            // values can differ by a few ticks.
            this.DateCreated = DateTime.Now;
            this.DateModified = DateTime.Now;
            this.Active = true;
            // Starts with an empty list so items can be added to a new header before it is saved
            // or loaded.
            this.TaxJournalItem = new List<TaxJournalItem>();
        }
    }
}
