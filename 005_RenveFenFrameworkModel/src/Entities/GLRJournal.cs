/*
 * Stores one journal line that ties two GLRItem rows together, one through DRItemID and one
 * through CRItemID. Each line carries a Value, an FCValue, a Swap flag and optional additional
 * data for each side. The constructor clears Swap, stamps local creation and modification times
 * and marks the row active. The CRItem, DRItem and GLRHeader navigations carry the related
 * objects.
 */
namespace RenveFen.Framework.Model.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    public class GLRJournal : ModifiedFieldsWithActiveBaseObject
    {    
        public GLRJournal()
        {
            // Apart from the inherited audit fields, Swap is the only field given an explicit
            // starting value; Value and FCValue start at the decimal default of zero.
            this.Swap = false;
            this.DateCreated = System.DateTime.Now;
            this.DateModified = System.DateTime.Now;
            this.Active = true;
        }
    
        [Key]
        [Column(Order=1)]
        [Required]
        [Display(Name="Glrj ournal ID")]
        public long GLRJournalID { get; set; }
        
        [Required]
        [Display(Name="Glrh eader ID")]
        public int GLRHeaderID { get; set; }
        
        /// <summary>
        /// Both item IDs are required, so every journal line names an item on the DR side and on
        /// the CR side.
        /// </summary>
        [Required]
        [Display(Name="Dri tem ID")]
        public long DRItemID { get; set; }
        
        [Required]
        [Display(Name="Cri tem ID")]
        public long CRItemID { get; set; }
        
        [Required]
        [Display(Name="Value")]
        public decimal Value { get; set; }
        
        [Required]
        [Display(Name="Swap")]
        public bool Swap { get; set; }
        
        [Required]
        [Display(Name="Fcv alue")]
        public decimal FCValue { get; set; }
        
        /// <summary>
        /// Each side has its own additional-data text, and either may be null.
        /// </summary>
        [Display(Name="Additional data credit")]
        public string AdditionalDataCredit { get; set; }
        
        [Display(Name="Additional data debit")]
        public string AdditionalDataDebit { get; set; }
        
        /// <summary>
        /// The credit amount pasted into the passthrough column; CompressedPassthroughCRAmount is
        /// 0 when the pasted cell was blank and 1 when it held a value.
        /// </summary>
        [Display(Name="Passthrough cra mount")]
        public decimal PassthroughCRAmount { get; set; }
        
        [Display(Name="Compressed passthrough cra mount")]
        public byte CompressedPassthroughCRAmount { get; set; }
    
        public GLRHeader GLRHeader { get; set; }
        public GLRItem CRItem { get; set; }
        public GLRItem DRItem { get; set; }
    }
}
