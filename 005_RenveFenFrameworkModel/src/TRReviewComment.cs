/*
 * Defines a review comment attached to a year, a calculation type and a calculation group, and
 * optionally to one calculation item. The comment text itself is held in the child
 * TRReviewCommentItem collection. An open or closed state sits alongside the usual audit and
 * active fields. The constructor starts a comment open and active, stamps both dates with local
 * time and gives it an empty item list.
 */
using System;
using System.Collections.Generic;

namespace RenveFen.Framework.Model
{
    public class TRReviewComment
    {
        /// <summary>
        /// The int key is the only key property, so Column(Order = 1) has no further effect.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Key, System.ComponentModel.DataAnnotations.Schema.Column(Order = 1)]
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "Trr eview comment ID")]
        public int TRReviewCommentID { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "Try ear ID")]
        public int TRYearID { get; set; }
        /// <summary>
        /// Required never fails on these int IDs, because an unset value is 0 and still counts as
        /// present.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "Calculation type ID")]
        public int CalculationTypeID { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "Calculation group ID")]
        public int CalculationGroupID { get; set; }
        /// <summary>
        /// This is the only optional link; null means the comment applies to no single calculation
        /// item, and long? matches the bigint key type of items.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Calculation item ID")]
        public long? CalculationItemID { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "Is closed")]
        public bool IsClosed { get; set; } // bit
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "Date created")]
        public DateTime DateCreated { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "Date modified")]
        public DateTime DateModified { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "Active")]
        public bool Active { get; set; } // bit

        /// <summary>
        /// Child entries are kept in this collection rather than in a text field on the comment,
        /// and it is never null on a new instance.
        /// </summary>
        public ICollection<TRReviewCommentItem> TRReviewCommentItem { get; set; } // FK_tbl_TRReviewCommentItem_tbl_TRReviewComment
    
        public CalculationGroup CalculationGroup { get; set; } // FK_tbl_TRReviewComment_tbl_CalculationGroup
        /// <summary>
        /// CalculationItem stays null when CalculationItemID is null or when it has not been
        /// loaded.
        /// </summary>
        public CalculationItem CalculationItem { get; set; } // FK_tbl_TRReviewComment_tbl_CalculationItem
        public CalculationType CalculationType { get; set; } // FK_tbl_TRReviewComment_tbl_CalculationType
        public TRYear TRYear { get; set; } // FK_tbl_TRReviewComment_tbl_TRYear
        public User CreatedByUser { get; set; } // FK_tbl_TRReviewComment_tbl_User_Created
        public User ModifiedByUser { get; set; } // FK_tbl_TRReviewComment_tbl_User_Modified

        /// <summary>
        /// Entity Framework runs this constructor before filling in stored values, so these
        /// defaults apply only to comments created in code.
        /// </summary>
        public TRReviewComment()
        {
            // A new comment starts open.
            IsClosed = false;
            // DateCreated and DateModified are read from separate DateTime.Now calls in local time
            // and may differ slightly.
            DateCreated = System.DateTime.Now;
            DateModified = System.DateTime.Now;
            Active = true;
            // Starting with an empty list lets callers add comment items right away without a null
            // check.
            TRReviewCommentItem = new System.Collections.Generic.List<TRReviewCommentItem>();
        }
    }
}
