/*
 * Holds one comment tied to a tax period and, optionally, to a calculation group, item and column,
 * along with plain-text names, state, source, address and user details stored on the row itself.
 * It has no navigation properties and its constructor sets nothing, so every field starts at its
 * type's default. Apart from the key, only TaxPeriodID, CreatedByUserID, DateCreated and
 * CommentType carry Required.
 */
using System;
using RenveFen.Utilities.TypeForwarded;
using RenveFen.Tracer.Serilog.Adapters;
using System.Web;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Core.Objects.DataClasses;

namespace RenveFen.Framework.Model
{
    public class CommentStoreItems 
    {
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Id")]
        public int ID { get; set; } // ID (Primary key)

        /// <summary>
        /// Required on a non-nullable int always passes because 0 is a value, so a period that was
        /// never set stays 0 without failing validation.
        /// </summary>
        [Required]
        [Display(Name = "Tax period ID")]
        public int TaxPeriodID { get; set; } // TaxPeriodID

        [MaxLength(255)]
        [StringLength(255)]
        [Display(Name = "Calculation type")]
        public string CalculationType { get; set; } // CalculationType (length: 255)

        /// <summary>
        /// These are nullable, so a comment can leave the calculation group, item or column unset.
        /// </summary>
        [Display(Name = "Calculation group ID")]
        public int? CalculationGroupID { get; set; } // CalculationGroupID

        [Display(Name = "Calculation item ID")]
        public long? CalculationItemID { get; set; } // CalculationItemID

        /// <summary>
        /// No length limit is declared, so the annotations allow text of any size.
        /// </summary>
        [Display(Name = "Comment")]
        public string Comment { get; set; } // Comment

        [Required]
        [Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; } // CreatedByUserID

        /// <summary>
        /// Unlike the other entities, nothing sets a default for this date, so it is
        /// DateTime.MinValue until assigned and Required still passes.
        /// </summary>
        [Required]
        [Display(Name = "Date created")]
        public DateTime DateCreated { get; set; } // DateCreated

        /// <summary>
        /// Null fails validation and an empty string passes, with a limit of 100 characters.
        /// </summary>
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Comment type")]
        public string CommentType { get; set; } // CommentType (length: 100)

        [MaxLength(100)]
        [StringLength(100)]
        [Display(Name = "Calculation type name")]
        public string CalculationTypeName { get; set; } // CalculationTypeName (length: 100)

        [MaxLength(255)]
        [StringLength(255)]
        [Display(Name = "Group name")]
        public string GroupName { get; set; } // GroupName (length: 255)

        [MaxLength(255)]
        [StringLength(255)]
        [Display(Name = "Item name")]
        public string ItemName { get; set; } // ItemName (length: 255)

        [MaxLength(50)]
        [StringLength(50)]
        [Display(Name = "Calculation state")]
        public string CalculationState { get; set; } // CalculationState (length: 50)

        [MaxLength(50)]
        [StringLength(50)]
        [Display(Name = "Source type")]
        public string SourceType { get; set; } // SourceType (length: 50)

        [MaxLength(250)]
        [StringLength(250)]
        [Display(Name = "Meta address")]
        public string MetaAddress { get; set; } // MetaAddress (length: 250)

        [Display(Name = "Workflow log")]
        public string WorkflowLog { get; set; } // WorkflowLog

        [Display(Name = "Calculation col ID")]
        public int? CalculationColID { get; set; } // CalculationColId

        [MaxLength(100)]
        [StringLength(100)]
        [Display(Name = "Column name")]
        public string ColumnName { get; set; } // ColumnName (length: 100)

        [MaxLength(100)]
        [StringLength(100)]
        [Display(Name = "User name")]
        public string UserName { get; set; } // UserName (length: 100)

        /// <summary>
        /// This is nullable, so a missing value stays distinct from zero.
        /// </summary>
        [Display(Name = "Item value")]
        public decimal? ItemValue { get; set; } // ItemValue

        /// <summary>
        /// Holds three states: true, false or null.
        /// </summary>
        [Display(Name = "Roll forward")]
        public bool? RollForward { get; set; } // rollForward

        [MaxLength(200)]
        [StringLength(200)]
        [Display(Name = "Column group name")]
        public string ColumnGroupName { get; set; } // ColumnGroupName (length: 200)

        /// <summary>
        /// This is separate from CalculationItemID, and both are optional 64-bit IDs.
        /// </summary>
        [Display(Name = "Item ID")]
        public long? ItemID { get; set; } // ItemId

        [MaxLength(100)]
        [StringLength(100)]
        [Display(Name = "Address section")]
        public string AddressSection { get; set; } // AddressSection (length: 100)

        [MaxLength(50)]
        [StringLength(50)]
        [Display(Name = "Column group key")]
        public string ColumnGroupKey { get; set; } // columnGroupKey (length: 50)

        [MaxLength(50)]
        [StringLength(50)]
        [Display(Name = "Column key")]
        public string ColumnKey { get; set; } // columnKey (length: 50)

        /// <summary>
        /// CommentType stays null here, so validation fails until it is set.
        /// </summary>
        public CommentStoreItems()
        {
        }
    }
}
