/*
 * Holds a free-text note for a tax year, with creator, modifier, date and active audit fields, and
 * is mapped by CBCNoteConfiguration.
 */
using System;

namespace RenveFen.Framework.Model
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class CBCNote
    {
        [Key]
        [Column(Order=1)]
        [Required]
        [Display(Name="Cbcn ote ID")]
        public int CBCNoteID { get; set; }
    
        [Required]
        [Display(Name="Tax year ID")]
        public int TaxYearID { get; set; }
    
        /// <summary>
        /// AllowEmptyStrings lets an empty note pass validation while null still fails, which
        /// matches the non-nullable column.
        /// </summary>
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Note")]
        public string Note { get; set; }
    
        [Required]
        [Display(Name="Created by user ID")]
        public int CreatedByUserID { get; set; }
    
        [Required]
        [Display(Name="Date created")]
        public System.DateTime DateCreated { get; set; }
    
        [Required]
        [Display(Name="Modified by user ID")]
        public int ModifiedByUserID { get; set; }
    
        [Required]
        [Display(Name="Date modified")]
        public System.DateTime DateModified { get; set; }
    
        [Required]
        [Display(Name="Active")]
        public bool Active { get; set; }

        public TaxYear TaxYear { get; set; }
        public User CreatedByUser { get; set; }
        public User ModifiedByUser { get; set; }

        /// <summary>
        /// Stamps both dates with the local clock and marks the note active. TaxYearID and the user
        /// IDs stay 0 until they are set.
        /// </summary>
        public CBCNote()
        {
            DateCreated = System.DateTime.Now;
            DateModified = System.DateTime.Now;
            Active = true;
        }
    }
}
