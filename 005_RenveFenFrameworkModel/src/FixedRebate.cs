/*
 * Holds one fixed rebate row: a percentage tied to a calc header and a calculation item, with
 * audit fields for who created and last modified it and an active flag. The constructor presets a
 * percentage of 100, both timestamps to the current local time and Active to true, while the user
 * and foreign key IDs stay 0 until set.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;

namespace RenveFen.Framework.Model
{
    public class FixedRebate
    {
        public FixedRebate()
        {
            // 100 is the value a new rebate keeps when no other percentage is assigned.
            this.Percentage = ((decimal)(100));
            // DateTime.Now is read separately for the two dates, so they can differ by a few
            // ticks.
            this.DateCreated = System.DateTime.Now;
            this.DateModified = System.DateTime.Now;
            this.Active = true;
        }

        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Fixed rebate ID")]
        public int FixedRebateID { get; set; }

        [Required]
        [Display(Name = "Calc header ID")]
        public int CalcHeaderID { get; set; }

        [Required]
        [Display(Name = "Calculation item ID")]
        public long CalculationItemID { get; set; }

        [Required]
        [Display(Name = "Percentage")]
        public decimal Percentage { get; set; }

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

        public CalcHeader CalcHeader { get; set; }
        public CalculationItem CalculationItem { get; set; }
        public User CreatedByUser { get; set; }
        public User ModifiedByUser { get; set; }
    }
}
