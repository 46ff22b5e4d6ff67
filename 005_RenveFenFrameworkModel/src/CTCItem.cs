using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Globalization;

namespace RenveFen.Framework.Model
{
    // tbl_CTCItem
    public class CTCItem : ICalcItem
    {
        /// <summary>
        /// CTCItemID is a long because CTCItemConfiguration maps it to a bigint identity column.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name="Ctci tem ID")]
        public long CTCItemID { get; set; } // CTCItemID (Primary key)

        [Required]
        [Display(Name="Calc header ID")]
        public int CalcHeaderID { get; set; } // CalcHeaderID

        [Required]
        [Display(Name="Calculation group ID")]
        public int CalculationGroupID { get; set; } // CalculationGroupID

        /// <summary>
        /// CalculationItemID and CompanyIncomeCategoryID are nullable because their foreign keys
        /// are optional; null means the item has no parent of that kind.
        /// </summary>
        [Display(Name="Calculation item ID")]
        public long? CalculationItemID { get; set; } // CalculationItemID

        [Display(Name="Company income category ID")]
        public int? CompanyIncomeCategoryID { get; set; } // CompanyIncomeCategoryID

        /// <summary>
        /// CalculationValue and FCCalculationValue are stored separately and neither is derived
        /// from the other in this class; both are stored with scale 9 per CTCItemConfiguration.
        /// </summary>
        [Required]
        [Display(Name="Calculation value")]
        public decimal CalculationValue { get; set; } // CalculationValue

        [Required]
        [Display(Name="Fcc alculation value")]
        public decimal FCCalculationValue { get; set; } // FCCalculationValue

        [Required]
        [Display(Name="Created by user ID")]
        public int CreatedByUserID { get; set; } // CreatedByUserID

        [Required]
        [Display(Name="Date created")]
        public System.DateTime DateCreated { get; set; } // DateCreated

        [Required]
        [Display(Name="Modified by user ID")]
        public int ModifiedByUserID { get; set; } // ModifiedByUserID

        [Required]
        [Display(Name="Date modified")]
        public System.DateTime DateModified { get; set; } // DateModified

        [Required]
        [Display(Name="Active")]
        public bool Active { get; set; } // Active

        // Reverse navigation

        /// <summary>
        /// Child DISBSMapping where [DISBSMapping].[CTCItemID] point to this entity (FK_DISBSMapping_CTCItem)
        /// </summary>
        public System.Collections.Generic.ICollection<DISBSMapping> DISBSMapping_CTCItemID { get; set; } // DISBSMapping.FK_DISBSMapping_CTCItem

        /// <summary>
        /// Child DISBSMapping where [DISBSMapping].[PreviousCTCItemID] point to this entity (FK_DISBSMapping_CTCItem1)
        /// </summary>
        public System.Collections.Generic.ICollection<DISBSMapping> DISBSMapping_PreviousCTCItemID { get; set; } // DISBSMapping.FK_DISBSMapping_CTCItem1

        /// <summary>
        /// Child DTCMapping where [DTCMapping].[CTCItemID] point to this entity (FK_DTCMapping_CTCItem)
        /// </summary>
        public ICollection<DTCMapping> DTCMapping { get; set; } // DTCMapping.FK_DTCMapping_CTCItem

        // Foreign keys

        /// <summary>
        /// Parent CalcHeader pointed by [CTCItem].([CalcHeaderID]) (FK_CTCItem_CalcHeader)
        /// </summary>
        public CalcHeader CalcHeader { get; set; } // FK_CTCItem_CalcHeader

        /// <summary>
        /// Parent CalculationGroup pointed by [CTCItem].([CalculationGroupID]) (FK_CTCItem_CalculationGroup)
        /// </summary>
        public CalculationGroup CalculationGroup { get; set; } // FK_CTCItem_CalculationGroup

        /// <summary>
        /// Parent CalculationItem pointed by [CTCItem].([CalculationItemID]) (FK_CTCItem_CalculationItem)
        /// </summary>
        public CalculationItem CalculationItem { get; set; } // FK_CTCItem_CalculationItem

        /// <summary>
        /// Parent CompanyIncomeCategory pointed by [CTCItem].([CompanyIncomeCategoryID]) (FK_CTCItem_CompanyIncomeCategory)
        /// </summary>
        public CompanyIncomeCategory CompanyIncomeCategory { get; set; } // FK_CTCItem_CompanyIncomeCategory

        /// <summary>
        /// Parent User pointed by [CTCItem].([CreatedByUserID]) (FK_CTCItem_User)
        /// </summary>
        public User CreatedByUser { get; set; } // FK_CTCItem_User

        /// <summary>
        /// Parent User pointed by [CTCItem].([ModifiedByUserID]) (FK_CTCItem_User1)
        /// </summary>
        public User ModifiedByUser { get; set; } // FK_CTCItem_User1

        /// <summary>
        /// New items start active with both audit dates at the local time; the user IDs default to
        /// 0 and need real values before saving, or the required User foreign keys fail.
        /// </summary>
        public CTCItem()
        {
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            Active = true;
            // Both DISBSMapping collections start empty; an item can be referenced either as the
            // current CTCItemID or as PreviousCTCItemID, each through its own collection.
            DISBSMapping_CTCItemID = new List<DISBSMapping>();
            DISBSMapping_PreviousCTCItemID = new List<DISBSMapping>();
            DTCMapping = new List<DTCMapping>();
        }

        /// <summary>
        /// Explicit implementation: through ICalcItem the identifier is the CalcHeaderID, not
        /// CTCItemID, and it is not visible on a CTCItem reference without a cast.
        /// </summary>
        int ICalcItem.CalculationIdentifierId => this.CalcHeaderID;

        public override string ToString()
        {
            // InvariantCulture always gives a period as decimal separator, for example "Value:
            // 1234.5".
            string returnValue = string.Format(CultureInfo.InvariantCulture, "Value: {0}", CalculationValue);
            return returnValue;
        }
    }
}
