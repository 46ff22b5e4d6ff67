using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
    /// <summary>
    /// The type of a calculation item, a row of [tbl_CalculationItemType]; its entity type code ("TAX", "REC", ...)
    /// says what the item's EntityID refers to.
    /// </summary>
    public class CalculationItemType
    {
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Calculation item type ID")]
        public int CalculationItemTypeID { get; set; }

        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Entity type code")]
        public string EntityTypeCode { get; set; }
    }
}
