namespace RenveFen.Framework.Model.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Linq;

    /// <summary>
    /// One history step for a deferred tax item. Sequence orders the steps, and each step records
    /// the from and to amounts and rates.
    /// </summary>
    public class TRDTCHistory : ModifiedFieldsWithActiveBaseObject
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public TRDTCHistory()
        {
            Sequence = 0;
            // Journal starts as an empty string rather than null, which meets its required rule.
            Journal = "";
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            Active = true;
        }

        /// <summary>
        /// Gets or sets the trdtch istory ID
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Trdtch istory ID")]
        public long TRDTCHistoryID { get; set; }

        /// <summary>
        /// Gets or sets the trdtci tem ID
        /// </summary>
        [Required]
        [Display(Name = "Trdtci tem ID")]
        public long TRDTCItemID { get; set; }

        /// <summary>
        /// Gets or sets the sequence
        /// </summary>
        [Required]
        [Display(Name = "Sequence")]
        public int Sequence { get; set; }

        /// <summary>
        /// Gets or sets the operation
        /// </summary>
        [MaxLength(20)]
        [StringLength(20)]
        [Required (AllowEmptyStrings = true)]
        [Display(Name = "Operation")]
        public string Operation { get; set; }

        /// <summary>
        /// Gets or sets the journal
        /// </summary>
        [MaxLength(100)]
        [StringLength(100)]
        [Required (AllowEmptyStrings = true)]
        [Display(Name = "Journal")]
        public string Journal { get; set; }

        /// <summary>
        /// The CR display text of the row's journal, as set from the DT journal editor.
        /// </summary>
        [Display(Name = "CR display text")]
        public string CRDisplayText { get; set; }

        /// <summary>
        /// Gets or sets the from td
        /// </summary>
        [Display(Name = "From td")]
        public Nullable<decimal> FromTD { get; set; }

        /// <summary>
        /// Gets or sets the to td
        /// </summary>
        [Display(Name = "To td")]
        public Nullable<decimal> ToTD { get; set; }

        /// <summary>
        /// Gets or sets the from rate
        /// </summary>
        [Display(Name = "From rate")]
        public Nullable<decimal> FromRate { get; set; }

        /// <summary>
        /// Gets or sets the to rate
        /// </summary>
        [Display(Name = "To rate")]
        public Nullable<decimal> ToRate { get; set; }

        [Display(Name = "Schema DT")]
        public string SchemaDT { get; set; }

        [Display(Name = "Schema CT")]
        public string SchemaCT { get; set; }

        /// <summary>
        /// Gets or sets the trdtc item
        /// </summary>
        public TRDTCItem TRDTCItem { get; set; }
    }
}
