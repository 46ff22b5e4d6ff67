/*
 * Holds one mapping row. It ties a worksheet row number within a calculation to an item given by
 * ItemType and ItemID, with a sign-change flag and a percentage. It also carries the creating and
 * modifying user IDs with their dates and an active flag. The constructor fills defaults, and
 * WorksheetMappingConfiguration maps the table and the user foreign keys.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
    public class WorksheetMapping
    {
        public WorksheetMapping()
        {
            CalculationType = "TP";
            // WorksheetRow starts at 0, so a mapping the caller never positions refers to row 0.
            WorksheetRow = 0;
            SignChange = false;
            // The default of 100 is stored as 100.000000000 in the decimal(28,9) column. Nothing
            // in this class limits the range.
            Percentage = 100;
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            Active = true;
        }

        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Worksheet mapping ID")]
        public Int64 WorksheetMappingID { get; set; }

        [Required(AllowEmptyStrings = true)]
        [MaxLength(10)]
        [StringLength(10)]
        [Display(Name = "Calculation type")]
        public String CalculationType { get; set; }

        [Required]
        [Display(Name = "Calculation ID")]
        public Int32 CalculationID { get; set; }

        [Required]
        [Display(Name = "Worksheet row")]
        public Int32 WorksheetRow { get; set; }

        /// <summary>
        /// Allows up to 200 characters; validation accepts "" but rejects null.
        /// </summary>
        [Required(AllowEmptyStrings = true)]
        [MaxLength(200)]
        [StringLength(200)]
        [Display(Name = "Item type")]
        public String ItemType { get; set; }

        /// <summary>
        /// ItemID has no foreign key in the mapping, so the database does not check it against any
        /// table.
        /// </summary>
        [Required]
        [Display(Name = "Item ID")]
        public Int64 ItemID { get; set; }

        [Required]
        [Display(Name = "Sign change")]
        public Boolean SignChange { get; set; }

        [Required]
        [Display(Name = "Percentage")]
        public Decimal Percentage { get; set; }

        [Required]
        [Display(Name = "Created by user ID")]
        public Int32 CreatedByUserID { get; set; }

        [Required]
        [Display(Name = "Date created")]
        public DateTime DateCreated { get; set; }

        [Required]
        [Display(Name = "Modified by user ID")]
        public Int32 ModifiedByUserID { get; set; }

        [Required]
        [Display(Name = "Date modified")]
        public DateTime DateModified { get; set; }

        [Required]
        [Display(Name = "Active")]
        public Boolean Active { get; set; }

        public User CreatedByUser { get; set; }

        public User ModifiedByUser { get; set; }
    }
}
