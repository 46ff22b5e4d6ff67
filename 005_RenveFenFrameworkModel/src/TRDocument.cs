namespace RenveFen.Framework.Model
{
    #region Using directives
    using global::Audit.EntityFramework;
    using global::Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Globalization;
    using RenveFen.Tracer.Serilog.Adapters;
    #endregion

    /// <summary>
    /// TRDocument Audit Model
    /// </summary>
    public class TRDocument
    {
        /// <summary>
        /// Returns string that represents this instance.
        /// </summary>
        /// <returns>String that represents this instance.</returns>
        [Trace("1")]
        public override string ToString()
        {
            // A null FileName formats as an empty string, and InvariantCulture keeps the output
            // independent of culture. The document bytes are never part of the string.
            return string.Format(CultureInfo.InvariantCulture, "{0}", this.FileName);
        }

        #region Fields
        /// <summary>
        /// 1. Primary key. This column is required.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Trd ocument ID")]
        public long TRDocumentID { get; set; }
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
        /// 4. Maximum Length: 300
        /// </summary>
        [MaxLength(300)]
        [StringLength(300)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "File name")]
        public string FileName { get; set; }
        /// <summary>
        /// 5. Required column.
        /// </summary>
        [Required]
        [Display(Name = "Supporting document")]
        public byte[] SupportingDocument { get; set; }
        /// <summary>
        /// 6. Foreign key to table 'User'. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; }
        /// <summary>
        /// 7. If not provided, insert GetDate(). This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Date created")]
        public DateTime DateCreated { get; set; }
        /// <summary>
        /// 8. Foreign key to table 'User'. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; }
        /// <summary>
        /// 9. If not provided, insert GetDate(). This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Date modified")]
        public DateTime DateModified { get; set; }
        /// <summary>
        /// 10. Indicates if this record is active. This column is required.
        /// </summary>
        [Required]
        [Display(Name = "Active")]
        public bool Active { get; set; }
        #endregion

        #region Child Navigation Properties
        /// <summary>
        /// Gets or sets the TRDocumentItem.
        /// </summary>
        /// <value>The TRDocumentItem.</value>
        public ICollection<TRDocumentItem> TRDocumentItem { get; set; }
        #endregion

        #region Navigation Properties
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
        /// Initializes a new instance of the <see cref="TRDocument"/> class.
        /// </summary>
        public TRDocument()
        {
            // New documents default to calculation type 1. Set the type before saving when the
            // document belongs to another type.
            this.CalculationTypeID = 1;
            // This is local time, not UTC, and it is taken separately from DateModified, so the
            // two can differ slightly.
            this.DateCreated = DateTime.Now;
            this.DateModified = DateTime.Now;
            // New documents are active unless the caller clears the flag.
            this.Active = true;
            // The collection is created empty so that items can be added straight away. Setting it
            // to null makes later adds throw.
            this.TRDocumentItem = new List<TRDocumentItem>();
        }
        #endregion
    }
}
