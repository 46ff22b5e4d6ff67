/*
 * Entity class linking a TRDocument to a year, calculation type, calculation group and,
 * optionally, a calculation item, with a Sequence number and audit fields.
 * TRDocumentItemConfiguration maps its key and relationships. The constructor sets defaults but
 * leaves every foreign key except CalculationTypeID for the caller.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model
{
    public class TRDocumentItem
    {
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Trd ocument item ID")]
        public long TRDocumentItemID { get; set; }

        [Required]
        [Display(Name = "Try ear ID")]
        public int TRYearID { get; set; }

        [Required]
        [Display(Name = "Calculation type ID")]
        public int CalculationTypeID { get; set; }

        [Required]
        [Display(Name = "Calculation group ID")]
        public int CalculationGroupID { get; set; }

        /// <summary>
        /// The only nullable key: a null CalculationItemID means the item has no CalculationItem.
        /// </summary>
        [Display(Name = "Calculation item ID")]
        public long? CalculationItemID { get; set; }

        [Required]
        [Display(Name = "Sequence")]
        public int Sequence { get; set; }

        [Required]
        [Display(Name = "Trd ocument ID")]
        public long TRDocumentID { get; set; }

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

        /// <summary>
        /// These navigations are not virtual, so they are not lazy-loaded; use Include to fill
        /// them.
        /// </summary>
        public CalculationGroup CalculationGroup { get; set; }

        public CalculationItem CalculationItem { get; set; }

        public CalculationType CalculationType { get; set; }

        public TRDocument TRDocument { get; set; }

        public TRYear TRYear { get; set; }

        public User CreatedByUser { get; set; }

        public User ModifiedByUser { get; set; }

        public TRDocumentItem()
        {
            // New items point at the CalculationType whose key is 1 unless changed, so that row
            // must exist when the item is saved.
            CalculationTypeID = 1;
            Sequence = 0;
            DateCreated = System.DateTime.Now;
            DateModified = System.DateTime.Now;
            Active = true;
        }
    }
}
