using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace RenveFen.Framework.Model
{
    // tbl_ProvEstimationType
    public class ProvEstimationType 
    {
        /// <summary>
        /// The int identity key; child tables such as tbl_ProvCTCItem and tbl_ProvCTCLineMode hold
        /// it as ProvEstimationTypeID.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display (Name = "Prov estimation type ID")]
        public int ProvEstimationTypeID { get; set; } // ProvEstimationTypeID (Primary key)

        /// <summary>
        /// Code is capped at 5 characters and Description at 100, and the mapping enforces the same
        /// limits, so longer text fails validation before it reaches the database.
        /// </summary>
        [MaxLength(5)]
        [StringLength(5)]
        [Required(AllowEmptyStrings=true)]
        [Display (Name = "Code")]
        public string Code { get; set; } // Code (length: 5)

        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings=true)]
        [Display (Name = "Description")]
        public string Description { get; set; } // Description (length: 100)

        /// <summary>
        /// The three Use flags are independent bits, and nothing here stops more than one, or none,
        /// from being set.
        /// </summary>
        [Required]
        [Display (Name = "Use accrual")]
        public bool UseAccrual { get; set; } // UseAccrual

        [Required]
        [Display (Name = "Use estimate")]
        public bool UseEstimate { get; set; } // UseEstimate

        [Required]
        [Display (Name = "Use projection")]
        public bool UseProjection { get; set; } // UseProjection

        /// <summary>
        /// As on every table in this model, both user IDs are required and must reference existing
        /// users.
        /// </summary>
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

        // Reverse navigation

        /// <summary>
        /// Child ProvCTCItems where [tbl_ProvCTCItem].[ProvEstimationTypeID] point to this entity (FK_tbl_ProvCTCItem_tbl_ProvEstimationType)
        /// </summary>
        public ICollection<ProvCTCItem> ProvCTCItem { get; set; } // tbl_ProvCTCItem.FK_tbl_ProvCTCItem_tbl_ProvEstimationType

        /// <summary>
        /// Child ProvCTCLineModes where [tbl_ProvCTCLineMode].[ProvEstimationTypeID] point to this entity (FK_tbl_ProvCTCLineMode_tbl_ProvEstimationType)
        /// </summary>
        public ICollection<ProvCTCLineMode> ProvCTCLineMode { get; set; } // tbl_ProvCTCLineMode.FK_tbl_ProvCTCLineMode_tbl_ProvEstimationType

        /// <summary>
        /// Child ProvHeaderColValues where [tbl_ProvHeaderColValue].[ProvEstimationTypeID] point to this entity (FK_tbl_ProvHeaderColValue_tbl_ProvEstimationType)
        /// </summary>
        public ICollection<ProvHeaderColValue> ProvHeaderColValue { get; set; } // tbl_ProvHeaderColValue.FK_tbl_ProvHeaderColValue_tbl_ProvEstimationType

        /// <summary>
        /// Child ProvHeaderValues where [tbl_ProvHeaderValue].[ProvEstimationTypeID] point to this entity (FK_tbl_ProvHeaderValue_tbl_ProvEstimationType)
        /// </summary>
        public ICollection<ProvHeaderValue> ProvHeaderValue { get; set; } // tbl_ProvHeaderValue.FK_tbl_ProvHeaderValue_tbl_ProvEstimationType

        /// <summary>
        /// Child ProvRTCGlobalValues where [tbl_ProvRTCGlobalValue].[ProvEstimationTypeID] point to this entity (FK_tbl_ProvRTCGlobalValue_tbl_ProvEstimationType)
        /// </summary>
        public ICollection<ProvRTCGlobalValue> ProvRTCGlobalValue { get; set; } // tbl_ProvRTCGlobalValue.FK_tbl_ProvRTCGlobalValue_tbl_ProvEstimationType

        /// <summary>
        /// Child ProvRTCItems where [tbl_ProvRTCItem].[ProvEstimationTypeID] point to this entity (FK_tbl_ProvRTCItem_tbl_ProvEstimationType)
        /// </summary>
        public ICollection<ProvRTCItem> ProvRTCItem { get; set; } // tbl_ProvRTCItem.FK_tbl_ProvRTCItem_tbl_ProvEstimationType

        /// <summary>
        /// Child ProvRTCLineModes where [tbl_ProvRTCLineMode].[ProvEstimationTypeID] point to this entity (FK_tbl_ProvRTCLineMode_tbl_ProvEstimationType)
        /// </summary>
        public ICollection<ProvRTCLineMode> ProvRTCLineMode { get; set; } // tbl_ProvRTCLineMode.FK_tbl_ProvRTCLineMode_tbl_ProvEstimationType

        // Foreign keys

        /// <summary>
        /// Parent User pointed by [tbl_ProvEstimationType].([CreatedByUserID]) (FK_tbl_ProvEstimationType_tbl_User)
        /// </summary>
        public User CreatedByUser { get; set; } // FK_tbl_ProvEstimationType_tbl_User

        /// <summary>
        /// Parent User pointed by [tbl_ProvEstimationType].([ModifiedByUserID]) (FK_tbl_ProvEstimationType_tbl_User1)
        /// </summary>
        public User ModifiedByUser { get; set; } // FK_tbl_ProvEstimationType_tbl_User1

        /// <summary>
        /// New types start with all Use flags off and as active, and get both timestamps from local
        /// time.
        /// </summary>
        public ProvEstimationType() {
            UseAccrual = false;
            UseEstimate = false;
            UseProjection = false;
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            Active = true;
            // Every child collection starts as an empty list, so code can add to or loop over it
            // on a new object without a null check.
            this.ProvCTCItem = new System.Collections.Generic.List<ProvCTCItem>();
            this.ProvCTCLineMode = new System.Collections.Generic.List<ProvCTCLineMode>();
            this.ProvHeaderColValue = new System.Collections.Generic.List<ProvHeaderColValue>();
            this.ProvHeaderValue = new System.Collections.Generic.List<ProvHeaderValue>();
            this.ProvRTCGlobalValue = new System.Collections.Generic.List<ProvRTCGlobalValue>();
            this.ProvRTCItem = new System.Collections.Generic.List<ProvRTCItem>();
            this.ProvRTCLineMode = new System.Collections.Generic.List<ProvRTCLineMode>();
        }
    }
}
