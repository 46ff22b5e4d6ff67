/*
 * Models a review comment raised on a calculation for a tax period and calculation type. It is
 * tied to a calculation group and optionally to one calculation item and one header. Its text is
 * held as ordered CalcReviewCommentItem entries, alongside a closed flag and the user who reviewed
 * it. The constructor sets the defaults for a new comment.
 */
namespace RenveFen.Framework.Model.Entities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using RenveFen.Framework.Model.Infrastructure;
    
    public class CalcReviewComment : ModifiedFieldsWithActiveBaseObject, ITemplateInfoProvider
    {
        public CalcReviewComment()
        {
            // New comments start open, active and stamped with the local time, not UTC.
            this.IsClosed = false;
            // DateCreated and DateModified each read the clock separately, so the two values may
            // differ by a tick.
            this.DateCreated = DateTime.Now;
            this.DateModified = DateTime.Now;
            this.Active = true;
            // An empty item list lets the first entries be added at once without a null check.
            this.CalcReviewCommentItem = new List<CalcReviewCommentItem>();
        }
    
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Calc review comment ID")]
        public int Id { get; set; }
    
        [Required]
        [Display(Name = "Tax period ID")]
        public int TaxPeriodId { get; set; }
    
        [Required]
        [Display(Name = "Calculation type ID")]
        public int CalculationTypeId { get; set; }
    
        [Required]
        [Display(Name = "Is closed")]
        public bool IsClosed { get; set; }

        /// <summary>
        /// The user who closed the review comment; null while it is open.
        /// </summary>
        [Display(Name = "Reviewed by user ID")]
        public int? ReviewedByUserID { get; set; }
    
        [Display(Name = "Calc header ID")]
        public Nullable<int> CalcHeaderId { get; set; }
    
        public ICollection<CalcReviewCommentItem> CalcReviewCommentItem { get; set; }
        public CalcHeader CalcHeader { get; set; }
        public CalculationType CalculationType { get; set; }
        public TaxPeriod TaxPeriod { get; set; }
        [Required]
        [Display(Name = "Calculation group ID")]
        public int CalculationGroupID { get; set; }
    
        /// <summary>
        /// Nullable, so a comment can address a whole group without naming one item.
        /// </summary>
        [Display(Name = "Calculation item ID")]
        public Nullable<long> CalculationItemID { get; set; }
        public CalculationGroup CalculationGroup { get; set; }
        public CalculationItem CalculationItem { get; set; }
    }
}
