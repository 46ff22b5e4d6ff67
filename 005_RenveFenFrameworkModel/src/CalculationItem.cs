/*
 * Holds one calculation item: a line inside a calculation group, with its order, display text,
 * optional tax year, optional link to another item and audit fields. Data annotations give the key
 * and the validation rules, while CalculationItemConfiguration maps the same properties to
 * tbl_CalculationItem; where the two disagree, Entity Framework applies the fluent settings. The
 * constructor fills in defaults and empty child collections, so a freshly built item can be filled
 * and saved without null checks. The navigation properties at the end are the other ends of the
 * foreign keys that the configuration declares.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model
{
	public class CalculationItem
    {
        /// <summary>
        /// This is the single key column. The database assigns it as an identity bigint, so a new
        /// item reads 0 until it is saved.
        /// </summary>
        [Key]
        [Column(Order=1)]
        [Required]
        [Display(Name = "Calculation item ID")]
        public long CalculationItemID { get; set; }

        [Required]
        [Display(Name = "Calculation group ID")]
        public int CalculationGroupID { get; set; }

        /// <summary>
        /// Null when the item links to no other item. When set, it must name an existing
        /// CalculationItemID, and that target item lists this one in its CalculationItem1
        /// collection.
        /// </summary>
        [Display(Name = "Linked calculation item ID")]
        public long? LinkedCalculationItemID { get; set; }

        /// <summary>
        /// AllowEmptyStrings lets "" pass validation while null still fails. StringLength enforces
        /// the 300-character limit during validation, and MaxLength sizes the column.
        /// </summary>
        [Required(AllowEmptyStrings = true)]
        [StringLength(300)]
        [MaxLength(300)]
        [Display(Name = "Display text")]
        public string DisplayText { get; set; }

        [Required]
        [Display(Name = "Sequence")]
        public int Sequence { get; set; }

        [Required]
        [Display(Name = "For template")]
        public bool ForTemplate { get; set; }

        /// <summary>
        /// Nullable, because an item need not belong to a tax year.
        /// </summary>
        [Display(Name = "Tax year ID")]
        public int? TaxYearID { get; set; }

        /// <summary>
        /// The constructor does not set this, so it stays 0 until a caller assigns an existing
        /// user's ID. The required foreign key needs a real user row.
        /// </summary>
        [Required]
        [Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; }

        [Required]
        [Display(Name = "Date created")]
        public System.DateTime DateCreated { get; set; }

        [Required]
        [Display(Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; }

        [Required]
        [Display(Name = "Date modified")]
        public System.DateTime DateModified { get; set; }

        [Required]
        [Display(Name = "Active")]
        public bool Active { get; set; }

        [Required]
        [Display(Name = "Allow edit")]
        public bool AllowEdit { get; set; }

        /// <summary>
        /// New items start active, editable, marked for template use and at sequence 0. DateCreated
        /// and DateModified come from two separate local DateTime.Now calls, so they may differ
        /// slightly.
        /// </summary>
        public CalculationItem()
        {
            Sequence = (int)0;
            ForTemplate = true;
            DateCreated = System.DateTime.Now;
            DateModified = System.DateTime.Now;
            Active = true;
            AllowEdit = true;
            // Every child collection starts empty rather than null, so code can Add to any of them
            // straight away.
            CalcComment = new List<CalcComment>();
            CalcReviewComment = new List<CalcReviewComment>();
            CalculationItem1 = new List<CalculationItem>();
            CTCItem = new List<CTCItem>();
            DDTItem = new List<DDTItem>();
            DISBSItem = new List<DISBSItem>();
            DTCItem = new List<DTCItem>();
            DTCOpeningBalance = new List<DTCOpeningBalance>();
            FixedRebate = new List<FixedRebate>();
            ITLItem = new List<ITLItem>();
            ITLOBItem = new List<ITLOBItem>();
            ProvCTCItem = new List<ProvCTCItem>();
            ProvCTCLineMode = new List<ProvCTCLineMode>();
            ProvRTCItem = new List<ProvRTCItem>();
            ProvRTCLineMode = new List<ProvRTCLineMode>();
            RTCItem = new List<RTCItem>();
            RTLItem = new List<RTLItem>();
            RTLOBItem = new List<RTLOBItem>();
            TaxJournalItem = new List<TaxJournalItem>();
            TRComment = new List<TRComment>();
            TRCTCItem = new List<TRCTCItem>();
            TRDocumentItem = new List<TRDocumentItem>();
            TRDTCItem = new List<TRDTCItem>();
            TRFixedRebate = new List<TRFixedRebate>();
            TRJournalItem = new List<TRJournalItem>();
            TRReviewComment = new List<TRReviewComment>();
            TRRTCItem = new List<TRRTCItem>();
        }

        /// <summary>
        /// Formats the item as "Sequence: DisplayText" using the invariant culture. For example,
        /// Sequence 3 and DisplayText "Revenue" give "3: Revenue", and a null DisplayText gives "3:
        /// ".
        /// </summary>
        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}: {1}", Sequence, DisplayText);
        }

        public System.Collections.Generic.ICollection<CalcComment> CalcComment { get; set; }
        public System.Collections.Generic.ICollection<CalcReviewComment> CalcReviewComment { get; set; }
        /// <summary>
        /// Holds the items whose LinkedCalculationItemID points at this item; it is the inverse of
        /// CalculationItem_LinkedCalculationItemID.
        /// </summary>
        public System.Collections.Generic.ICollection<CalculationItem> CalculationItem1 { get; set; }
        public System.Collections.Generic.ICollection<CTCItem> CTCItem { get; set; }
        public System.Collections.Generic.ICollection<DDTItem> DDTItem { get; set; }
        public System.Collections.Generic.ICollection<DISBSItem> DISBSItem { get; set; }
        public System.Collections.Generic.ICollection<DTCItem> DTCItem { get; set; }
        public System.Collections.Generic.ICollection<DTCOpeningBalance> DTCOpeningBalance { get; set; }
        public System.Collections.Generic.ICollection<FixedRebate> FixedRebate { get; set; }
        public System.Collections.Generic.ICollection<ITLItem> ITLItem { get; set; }
        public System.Collections.Generic.ICollection<ITLOBItem> ITLOBItem { get; set; }
        public System.Collections.Generic.ICollection<ProvCTCItem> ProvCTCItem { get; set; }
        public System.Collections.Generic.ICollection<ProvCTCLineMode> ProvCTCLineMode { get; set; }
        public System.Collections.Generic.ICollection<ProvRTCItem> ProvRTCItem { get; set; }
        public System.Collections.Generic.ICollection<ProvRTCLineMode> ProvRTCLineMode { get; set; }
        public System.Collections.Generic.ICollection<RTCItem> RTCItem { get; set; }
        public System.Collections.Generic.ICollection<RTLItem> RTLItem { get; set; }
        public System.Collections.Generic.ICollection<RTLOBItem> RTLOBItem { get; set; }
        public System.Collections.Generic.ICollection<TaxJournalItem> TaxJournalItem { get; set; }
        public System.Collections.Generic.ICollection<TRComment> TRComment { get; set; }
        public System.Collections.Generic.ICollection<TRCTCItem> TRCTCItem { get; set; }
        public System.Collections.Generic.ICollection<TRDocumentItem> TRDocumentItem { get; set; }
        public System.Collections.Generic.ICollection<TRDTCItem> TRDTCItem { get; set; }
        public System.Collections.Generic.ICollection<TRFixedRebate> TRFixedRebate { get; set; }
        public System.Collections.Generic.ICollection<TRJournalItem> TRJournalItem { get; set; }
        public System.Collections.Generic.ICollection<TRReviewComment> TRReviewComment { get; set; }
        public System.Collections.Generic.ICollection<TRRTCItem> TRRTCItem { get; set; }

        public CalculationGroup CalculationGroup { get; set; }
        /// <summary>
        /// The item this one links to through LinkedCalculationItemID; it is null when that key is
        /// null.
        /// </summary>
        public CalculationItem CalculationItem_LinkedCalculationItemID { get; set; }
        public TaxYear TaxYear { get; set; }
        /// <summary>
        /// There are two separate User references, one for each audit key, and each is matched to
        /// its own collection on User.
        /// </summary>
        public User CreatedByUser { get; set; }
        public User ModifiedByUser { get; set; }
    }

}
