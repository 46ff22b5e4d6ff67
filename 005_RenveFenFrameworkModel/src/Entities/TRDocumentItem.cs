namespace RenveFen.Framework.Model.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    /// <summary>
    /// Link from a document to a calculation group, and optionally to one item, within a tax return
    /// year. Sequence orders the links.
    /// </summary>
    public class TRDocumentItem : ModifiedFieldsWithActiveBaseObject
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public TRDocumentItem()
        {
            // New links default to calculation type 1 and sequence 0.
            CalculationTypeID = 1;
            Sequence = 0;
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            Active = true;
        }

        /// <summary>
        /// Gets or sets the trd ocument item ID
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Trd ocument item ID")]
        public long TRDocumentItemID { get; set; }

        /// <summary>
        /// Gets or sets the try ear ID
        /// </summary>
        [Required]
        [Display(Name = "Try ear ID")]
        public int TRYearID { get; set; }

        /// <summary>
        /// Gets or sets the calculation type ID
        /// </summary>
        [Required]
        [Display(Name = "Calculation type ID")]
        public int CalculationTypeID { get; set; }

        /// <summary>
        /// Gets or sets the calculation group ID
        /// </summary>
        [Required]
        [Display(Name = "Calculation group ID")]
        public int CalculationGroupID { get; set; }

        /// <summary>
        /// Gets or sets the calculation item ID
        /// </summary>
        [Display(Name = "Calculation item ID")]
        public Nullable<long> CalculationItemID { get; set; }

        /// <summary>
        /// Gets or sets the sequence
        /// </summary>
        [Required]
        [Display(Name = "Sequence")]
        public int Sequence { get; set; }

        /// <summary>
        /// Gets or sets the trd ocument ID
        /// </summary>
        [Required]
        [Display(Name = "Trd ocument ID")]
        public long TRDocumentID { get; set; }

        /// <summary>
        /// Gets or sets the calculation group
        /// </summary>
        public CalculationGroup CalculationGroup { get; set; }
        /// <summary>
        /// Gets or sets the calculation item
        /// </summary>
        public CalculationItem CalculationItem { get; set; }
        /// <summary>
        /// Gets or sets the calculation type
        /// </summary>
        public CalculationType CalculationType { get; set; }
        /// <summary>
        /// Gets or sets the tr document
        /// </summary>
        public TRDocument TRDocument { get; set; }
        /// <summary>
        /// Gets or sets the tr year
        /// </summary>
        public TRYear TRYear { get; set; }
    }
}
