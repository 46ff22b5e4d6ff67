using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace RenveFen.Framework.Model
{
    // tbl_ProvHeader
    public class ProvHeader 
    {
        /// <summary>
        /// ProvHeader is the parent of the item, line mode and value rows of one calculation, and
        /// its int key appears as ProvHeaderID in each of those tables.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display (Name = "Prov header ID")]
        public int ProvHeaderID { get; set; } // ProvHeaderID (Primary key)

        /// <summary>
        /// Each header belongs to one ProvTaxPeriod; TaxPeriodEndDate is a separate nullable value
        /// and is not derived from that period here.
        /// </summary>
        [Required]
        [Display (Name = "Prov tax period ID")]
        public int ProvTaxPeriodID { get; set; } // ProvTaxPeriodID

        [Display (Name = "Tax period end date")]
        public DateTime? TaxPeriodEndDate { get; set; } // TaxPeriodEndDate

        /// <summary>
        /// Sequence is a required int with no uniqueness rule in this model, so keeping it ordered
        /// within a period is up to the code that writes headers.
        /// </summary>
        [Required]
        [Display (Name = "Sequence")]
        public int Sequence { get; set; } // Sequence

        /// <summary>
        /// GroupID is nullable and has no navigation property or foreign key on this class.
        /// </summary>
        [Display (Name = "Group ID")]
        public int? GroupID { get; set; } // GroupID

        /// <summary>
        /// EstimatedTaxPayable is required and has no default value, so a new header starts at 0.
        /// </summary>
        [Required]
        [Display (Name = "Estimated tax payable")]
        public decimal EstimatedTaxPayable { get; set; } // EstimatedTaxPayable

        [Required]
        [Display (Name = "Created by user ID")]
        public int CreatedByUserID { get; set; } // CreatedByUserID

        [Required]
        [Display (Name = "Date created")]
        public DateTime DateCreated { get; set; } // DateCreated

        [Required]
        [Display (Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; } // ModifiedByUserID

        [Required]
        [Display (Name = "Date modified")]
        public DateTime DateModified { get; set; } // DateModified

        [Required]
        [Display (Name = "Active")]
        public bool Active { get; set; } // Active

        /// <summary>
        /// CalculationStateID is required and links to CalculationState, and
        /// CalculationStateHistory keeps earlier states per header; the model does not update that
        /// history when this value changes.
        /// </summary>
        [Required]
        [Display (Name = "Calculation state ID")]
        public int CalculationStateID { get; set; } // CalculationStateID

        // Reverse navigation

        /// <summary>
        /// Child CalculationStateHistories where [tbl_CalculationStateHistory].[ProvHeaderID] point to this entity (FK_tbl_CalculationStateHistory_tbl_ProvHeader)
        /// </summary>
        public ICollection<CalculationStateHistory> CalculationStateHistory { get; set; } // tbl_CalculationStateHistory.FK_tbl_CalculationStateHistory_tbl_ProvHeader

        /// <summary>
        /// Child ProvCTCItems where [tbl_ProvCTCItem].[ProvHeaderID] point to this entity (FK_tbl_ProvCTCItem_tbl_ProvHeader)
        /// </summary>
        public ICollection<ProvCTCItem> ProvCTCItem { get; set; } // tbl_ProvCTCItem.FK_tbl_ProvCTCItem_tbl_ProvHeader

        /// <summary>
        /// Child ProvCTCLineModes where [tbl_ProvCTCLineMode].[ProvHeaderID] point to this entity (FK_tbl_ProvCTCLineMode_tbl_ProvHeader)
        /// </summary>
        public ICollection<ProvCTCLineMode> ProvCTCLineMode { get; set; } // tbl_ProvCTCLineMode.FK_tbl_ProvCTCLineMode_tbl_ProvHeader

        /// <summary>
        /// Child ProvHeaderCols where [tbl_ProvHeaderCol].[ProvHeaderID] point to this entity (FK_tbl_ProvHeaderCol_tbl_ProvHeader)
        /// </summary>
        public ICollection<ProvHeaderCol> ProvHeaderCol { get; set; } // tbl_ProvHeaderCol.FK_tbl_ProvHeaderCol_tbl_ProvHeader

        /// <summary>
        /// Child ProvHeaderValues where [tbl_ProvHeaderValue].[ProvHeaderID] point to this entity (FK_tbl_ProvHeaderValue_tbl_ProvHeader)
        /// </summary>
        public ICollection<ProvHeaderValue> ProvHeaderValue { get; set; } // tbl_ProvHeaderValue.FK_tbl_ProvHeaderValue_tbl_ProvHeader

        /// <summary>
        /// Child ProvRTCGlobalValues where [tbl_ProvRTCGlobalValue].[ProvHeaderID] point to this entity (FK_tbl_ProvRTCGlobalValue_tbl_ProvHeader)
        /// </summary>
        public ICollection<ProvRTCGlobalValue> ProvRTCGlobalValue { get; set; } // tbl_ProvRTCGlobalValue.FK_tbl_ProvRTCGlobalValue_tbl_ProvHeader

        /// <summary>
        /// Child ProvRTCItems where [tbl_ProvRTCItem].[ProvHeaderID] point to this entity (FK_tbl_ProvRTCItem_tbl_ProvHeader)
        /// </summary>
        public ICollection<ProvRTCItem> ProvRTCItem { get; set; } // tbl_ProvRTCItem.FK_tbl_ProvRTCItem_tbl_ProvHeader

        /// <summary>
        /// Child ProvRTCLineModes where [tbl_ProvRTCLineMode].[ProvHeaderID] point to this entity (FK_tbl_ProvRTCLineMode_tbl_ProvHeader)
        /// </summary>
        public ICollection<ProvRTCLineMode> ProvRTCLineMode { get; set; } // tbl_ProvRTCLineMode.FK_tbl_ProvRTCLineMode_tbl_ProvHeader

        // Foreign keys

        /// <summary>
        /// Parent CalculationState pointed by [tbl_ProvHeader].([CalculationStateID]) (FK_tbl_ProvHeader_tbl_CalculationState)
        /// </summary>
        public CalculationState CalculationState { get; set; } // FK_tbl_ProvHeader_tbl_CalculationState

        /// <summary>
        /// Parent ProvTaxPeriod pointed by [tbl_ProvHeader].([ProvTaxPeriodID]) (FK_tbl_ProvHeader_tbl_ProvTaxPeriod)
        /// </summary>
        public ProvTaxPeriod ProvTaxPeriod { get; set; } // FK_tbl_ProvHeader_tbl_ProvTaxPeriod

        /// <summary>
        /// Parent User pointed by [tbl_ProvHeader].([CreatedByUserID]) (FK_tbl_ProvHeader_tbl_User)
        /// </summary>
        public User CreatedByUser { get; set; } // FK_tbl_ProvHeader_tbl_User

        /// <summary>
        /// Parent User pointed by [tbl_ProvHeader].([ModifiedByUserID]) (FK_tbl_ProvHeader_tbl_User1)
        /// </summary>
        public User ModifiedByUser { get; set; } // FK_tbl_ProvHeader_tbl_User1

        /// <summary>
        /// New headers start active with both timestamps set to local time.
        /// </summary>
        public ProvHeader() {
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            Active = true;
            // Every child collection starts as an empty list, so a header built in code can be
            // filled before it is saved without null checks.
            this.CalculationStateHistory = new System.Collections.Generic.List<CalculationStateHistory>();
            this.ProvCTCItem = new System.Collections.Generic.List<ProvCTCItem>();
            this.ProvCTCLineMode = new System.Collections.Generic.List<ProvCTCLineMode>();
            this.ProvHeaderCol = new System.Collections.Generic.List<ProvHeaderCol>();
            this.ProvHeaderValue = new System.Collections.Generic.List<ProvHeaderValue>();
            this.ProvRTCGlobalValue = new System.Collections.Generic.List<ProvRTCGlobalValue>();
            this.ProvRTCItem = new System.Collections.Generic.List<ProvRTCItem>();
            this.ProvRTCLineMode = new System.Collections.Generic.List<ProvRTCLineMode>();
        }
    }
}
