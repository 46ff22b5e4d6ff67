using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace RenveFen.Framework.Model
{
    // tbl_ProvCTCLineMode
    public class ProvCTCLineMode 
    {
        /// <summary>
        /// The display name text is shown exactly as written, so any UI label built from it reads
        /// that way.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display (Name = "Prov ctcl ine mode ID")]
        public long ProvCTCLineModeID { get; set; } // ProvCTCLineModeID (Primary key) (length: 8)

        /// <summary>
        /// These three required IDs and the optional CalculationItemID mirror the columns of
        /// ProvCTCItem, so a line mode lines up with the items of the same header, type and group.
        /// </summary>
        [Required]
        [Display (Name = "Prov header ID")]
        public int ProvHeaderID { get; set; } // ProvHeaderID

        [Required]
        [Display (Name = "Prov estimation type ID")]
        public int ProvEstimationTypeID { get; set; } // ProvEstimationTypeID

        [Required]
        [Display (Name = "Calculation group ID")]
        public int CalculationGroupID { get; set; } // CalculationGroupID

        [Display (Name = "Calculation item ID")]
        public long? CalculationItemID { get; set; } // CalculationItemID (length: 8)

        /// <summary>
        /// A single fixed-width character; AllowEmptyStrings lets an empty string pass validation,
        /// but null still fails it.
        /// </summary>
        [MaxLength(1)]
        [StringLength(1)]
        [Required(AllowEmptyStrings=true)]
        [Display (Name = "Line mode")]
        public string LineMode { get; set; } // LineMode (length: 1)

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

        // Foreign keys

        /// <summary>
        /// Parent CalculationGroup pointed by [tbl_ProvCTCLineMode].([CalculationGroupID]) (FK_tbl_ProvCTCLineMode_tbl_CalculationGroup)
        /// </summary>
        public CalculationGroup CalculationGroup { get; set; } // FK_tbl_ProvCTCLineMode_tbl_CalculationGroup

        /// <summary>
        /// Parent CalculationItem pointed by [tbl_ProvCTCLineMode].([CalculationItemID]) (FK_tbl_ProvCTCLineMode_tbl_CalculationItem)
        /// </summary>
        public CalculationItem CalculationItem { get; set; } // FK_tbl_ProvCTCLineMode_tbl_CalculationItem

        /// <summary>
        /// Parent ProvEstimationType pointed by [tbl_ProvCTCLineMode].([ProvEstimationTypeID]) (FK_tbl_ProvCTCLineMode_tbl_ProvEstimationType)
        /// </summary>
        public ProvEstimationType ProvEstimationType { get; set; } // FK_tbl_ProvCTCLineMode_tbl_ProvEstimationType

        /// <summary>
        /// Parent ProvHeader pointed by [tbl_ProvCTCLineMode].([ProvHeaderID]) (FK_tbl_ProvCTCLineMode_tbl_ProvHeader)
        /// </summary>
        public ProvHeader ProvHeader { get; set; } // FK_tbl_ProvCTCLineMode_tbl_ProvHeader

        /// <summary>
        /// Parent User pointed by [tbl_ProvCTCLineMode].([CreatedByUserID]) (FK_tbl_ProvCTCLineMode_tbl_User)
        /// </summary>
        public User CreatedByUser { get; set; } // FK_tbl_ProvCTCLineMode_tbl_User

        /// <summary>
        /// Parent User pointed by [tbl_ProvCTCLineMode].([ModifiedByUserID]) (FK_tbl_ProvCTCLineMode_tbl_User1)
        /// </summary>
        public User ModifiedByUser { get; set; } // FK_tbl_ProvCTCLineMode_tbl_User1

        /// <summary>
        /// New line modes start active, with both timestamps set to local time at construction; the
        /// two DateTime.Now calls may differ by a few ticks.
        /// </summary>
        public ProvCTCLineMode() {
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            Active = true;
        }
    }
}
