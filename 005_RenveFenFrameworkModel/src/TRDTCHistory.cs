/*
 * Entity class for one history row kept against a TRDTCItem, with From/To decimal pairs, an
 * operation label, journal text and audit fields. The attributes drive validation and display
 * names, while TRDTCHistoryConfiguration supplies the column mapping. The constructor sets Journal
 * to "" but leaves Operation unset.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model
{
    public class TRDTCHistory
    {
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Trdtch istory ID")]
        public long TRDTCHistoryID { get; set; }

        [Required]
        [Display(Name = "Trdtci tem ID")]
        public long TRDTCItemID { get; set; }

        [Required]
        [Display(Name = "Sequence")]
        public int Sequence { get; set; }

        /// <summary>
        /// AllowEmptyStrings lets validation accept "" but still reject null, matching the NOT NULL
        /// column; Operation has no constructor default, so it must be set before saving.
        /// </summary>
        [MaxLength(20)]
        [StringLength(20)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Operation")]
        public string Operation { get; set; }

        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Journal")]
        public string Journal { get; set; }

        [Display(Name = "From td")]
        public decimal? FromTD { get; set; }

        [Display(Name = "To td")]
        public decimal? ToTD { get; set; }

        [Display(Name = "From rate")]
        public decimal? FromRate { get; set; }

        [Display(Name = "To rate")]
        public decimal? ToRate { get; set; }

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
        /// These navigation properties are not virtual, so Entity Framework cannot lazy-load them;
        /// they stay null unless loaded with Include or fixed up from entities already tracked.
        /// </summary>
        public TRDTCItem TRDTCItem { get; set; }

        public User CreatedByUser { get; set; }

        public User ModifiedByUser { get; set; }

        public TRDTCHistory()
        {
            Sequence = 0;
            Journal = "";
            // Both timestamps use local time from two separate reads of the clock, so they can
            // differ by a few ticks.
            DateCreated = System.DateTime.Now;
            DateModified = System.DateTime.Now;
            Active = true;
        }
    }
}
