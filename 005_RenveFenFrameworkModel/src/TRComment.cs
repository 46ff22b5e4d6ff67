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
    /// TRComment Audit Model
    /// </summary>
    public class TRComment
    {
        /// <summary>
        /// Returns string that represents this instance.
        /// </summary>
        /// <returns>String that represents this instance.</returns>
        [Trace("1")]
        public override string ToString()
        {
            // A null Comment formats as an empty string here, so ToString never returns null.
            // InvariantCulture keeps the output the same whatever the thread culture is.
            return string.Format(CultureInfo.InvariantCulture, "{0}", this.Comment);
        }

        #region Fields
        /// <summary>
        /// 1. Primary key. This column is required.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Trc omment ID")]
        public long TRCommentID { get; set; }
        /// <summary>
        /// 2. Foreign key to table 'TRYear'. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Try ear ID")]
        public int TRYearID { get; set; }
        /// <summary>
        /// 3. Required column.
        /// </summary>
        [Required]
        [Display(Name = "Calculation type ID")]
        public int CalculationTypeID { get; set; }
        /// <summary>
        /// 4. Foreign key to table 'CalculationGroup'. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Calculation group ID")]
        public int CalculationGroupID { get; set; }
        /// <summary>
        /// 5. Foreign key to table 'CalculationItem'. This column is optional.
        /// </summary>
        [Display(Name = "Calculation item ID")]
        public long? CalculationItemID { get; set; }
        /// <summary>
        /// 6. Required column.
        /// </summary>
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Comment")]
        public string Comment { get; set; }
        /// <summary>
        /// 7. Foreign key to table 'User'. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; }
        /// <summary>
        /// 8. If not provided, insert GetDate(). This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Date created")]
        public DateTime DateCreated { get; set; }
        /// <summary>
        /// 9. Foreign key to table 'User'. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; }
        /// <summary>
        /// 10. If not provided, insert GetDate(). This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Date modified")]
        public DateTime DateModified { get; set; }
        /// <summary>
        /// 11. Indicates if this record is active. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Active")]
        public bool Active { get; set; }
        #endregion

        #region Navigation Properties
        /// <summary>
        /// Gets or sets the calculation group.
        /// </summary>
        /// <value>The calculation group.</value>
        public CalculationGroup CalculationGroup { get; set; }
        /// <summary>
        /// Gets or sets the calculation item.
        /// </summary>
        /// <value>The calculation item.</value>
        public CalculationItem CalculationItem { get; set; }
        /// <summary>
        /// Gets or sets the calculation type.
        /// </summary>
        /// <value>The calculation type.</value>
        public CalculationType CalculationType { get; set; }
        /// <summary>
        /// Gets or sets the TR year.
        /// </summary>
        /// <value>The TR year.</value>
        public TRYear TRYear { get; set; }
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
        /// Initializes a new instance of the <see cref="TRComment"/> class.
        /// </summary>
        public TRComment()
        {
            // A new comment starts with calculation type 1. Set CalculationTypeID before saving if
            // the record belongs to another type, or it is stored under type 1.
            this.CalculationTypeID = 1;
            // DateTime.Now is local server time, not UTC. Any code that compares these stamps with
            // UTC values must convert them first.
            this.DateCreated = DateTime.Now;
            // This is a separate DateTime.Now call, so DateModified can be a few ticks later than
            // DateCreated on a new record. Don't rely on the two being equal.
            this.DateModified = DateTime.Now;
            // New records are active by default. Clear this flag explicitly to create an inactive
            // record.
            this.Active = true;
        }
        #endregion
    }
}
