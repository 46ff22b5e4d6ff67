namespace RenveFen.Framework.Model
{
    #region Using directives
    using global::Audit.EntityFramework;
    using global::Newtonsoft.Json;
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Globalization;
    using RenveFen.Tracer.Serilog.Adapters;
    #endregion

    /// <summary>
    /// TRReviewCommentItem Audit Model
    /// </summary>
    public class TRReviewCommentItem
    {
        /// <summary>
        /// Returns string that represents this instance.
        /// </summary>
        /// <returns>String that represents this instance.</returns>
        [Trace("1")]
        public override string ToString()
        {
            // This gives the sequence and the quoted comment. For example, Sequence 3 with the
            // comment "ok" gives 3:"ok". Quotes inside the comment are not escaped, and a null
            // comment shows as "".
            return string.Format(CultureInfo.InvariantCulture, "{0}:\"{1}\"", this.Sequence, this.Comment);
        }

        #region Fields
        /// <summary>
        /// 1. Primary key. This column is required.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Trr eview comment item ID")]
        public long TRReviewCommentItemID { get; set; }
        /// <summary>
        /// 2. Foreign key to table 'TRReviewComment'. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Trr eview comment ID")]
        public int TRReviewCommentID { get; set; }
        /// <summary>
        /// 3. Required column.
        /// </summary>
        [Required]
        [Display(Name = "Sequence")]
        public int Sequence { get; set; }
        /// <summary>
        /// 4. Required column.
        /// </summary>
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Comment")]
        public string Comment { get; set; }
        /// <summary>
        /// 5. Foreign key to table 'User'. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; }
        /// <summary>
        /// 6. If not provided, insert GetDate(). This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Date created")]
        public DateTime DateCreated { get; set; }
        /// <summary>
        /// 7. Foreign key to table 'User'. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; }
        /// <summary>
        /// 8. If not provided, insert GetDate(). This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Date modified")]
        public DateTime DateModified { get; set; }
        /// <summary>
        /// 9. Indicates if this record is active. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Active")]
        public bool Active { get; set; }
        #endregion

        #region Navigation Properties
        /// <summary>
        /// Gets or sets the TR review comment.
        /// </summary>
        /// <value>The TR review comment.</value>
        public TRReviewComment TRReviewComment { get; set; }
        /// <summary>
        /// Gets or sets the created by user.
        /// </summary>
        /// <value>The created by user.</value>
        public User CreatedByUser { get; set; }
        /// <summary>
        /// Gets or sets the modified by user.
        /// </summary>
        /// <value>The modified by user.</value>
        public User ModifiedByUser { get; set; }
        #endregion

        #region Default Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="TRReviewCommentItem"/> class.
        /// </summary>
        public TRReviewCommentItem()
        {
            // New items start at sequence 0. Nothing here assigns or checks a unique sequence
            // within a review comment, so callers must set the order themselves.
            this.Sequence = 0;
            // This is local server time, and DateModified is taken by a separate call.
            this.DateCreated = DateTime.Now;
            this.DateModified = DateTime.Now;
            // New items are active by default.
            this.Active = true;
        }
        #endregion
    }
}
