using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Generic;
namespace RenveFen.Framework.Model
{
	/// <summary>
	/// A wrapper entity for the CalcReviewComment entity
	/// Any business logic should be placed here
	/// Lazy loading of all navigation properties has been disabled do prevent unauthorised object access
	/// To load particular entity relationships eager load the required property with the Include keyword after initial retieval from the DbContext
	/// </summary>
    public class CalcReviewComment
    {
        /// <summary>
        /// Identity int key, smaller than the bigint keys used for documents and document items.
        /// </summary>
        [Key][Column(Order = 1)][Required][Display(Name = "Calc review comment ID")]
        public int CalcReviewCommentID { get; set; }

        [Required][Display(Name = "Tax period ID")]
        public int TaxPeriodID { get; set; }

        [Required][Display(Name = "Calculation type ID")]
        public int CalculationTypeID { get; set; }

        [Required][Display(Name = "Calculation group ID")]
        public int CalculationGroupID { get; set; }

        /// <summary>
        /// Optional; when null the comment applies to the whole calculation group rather than to
        /// one item.
        /// </summary>
        [Display(Name = "Calculation item ID")]
        public long? CalculationItemID { get; set; }

        [Required][Display(Name = "Is closed")]
        public bool IsClosed { get; set; }

        [Required][Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; }

        [Required][Display(Name = "Date created")]
        public DateTime DateCreated { get; set; }

        [Required][Display(Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; }

        [Required][Display(Name = "Date modified")]
        public DateTime DateModified { get; set; }

        [Required][Display(Name = "Active")]
        public bool Active { get; set; }

        /// <summary>
        /// Nullable, so a review comment may exist without a calculation header; such comments are
        /// tied only by tax period, type and group.
        /// </summary>
        [Display(Name = "Calc header ID")]
        public int? CalcHeaderId { get; set; }

        /// <summary>
        /// Starts as an empty list so items can be added to a new comment; for a loaded comment it
        /// is filled only when eager loaded with Include.
        /// </summary>
        public ICollection<CalcReviewCommentItem> CalcReviewCommentItem { get; set; }

        public CalcHeader CalcHeader { get; set; }

        public CalculationGroup CalculationGroup { get; set; }

        public CalculationItem CalculationItem { get; set; }

        public CalculationType CalculationType { get; set; }

        public TaxPeriod TaxPeriod { get; set; }

        public User CreatedByUser { get; set; }

        public User ModifiedByUser { get; set; }

        public CalcReviewComment()
        {
            // New review comments start open for review.
            this.IsClosed = false;
            this.DateCreated = DateTime.Now;
            this.DateModified = DateTime.Now;
            this.Active = true;
            this.CalcReviewCommentItem = new List<CalcReviewCommentItem>();
        }
    }
}
