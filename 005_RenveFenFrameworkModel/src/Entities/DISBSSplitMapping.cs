/*
 * Entity row that assigns an Amount of one split mapping item, within a DISBSView, to a company
 * income category. The three int keys pair by name with the navigation properties below.
 */
namespace RenveFen.Framework.Model.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using RenveFen.Utilities.Extensions;

    public class DISBSSplitMapping : ModifiedFieldsWithActiveBaseObject
    {
        /// <summary>
        /// DateCreated, DateModified and Active are inherited from
        /// ModifiedFieldsWithActiveBaseObject. Each date reads DateTime.Now separately in local
        /// time, so the two values can differ by a few ticks.
        /// </summary>
        public DISBSSplitMapping()
        {
            this.DateCreated = DateTime.Now;
            this.DateModified = DateTime.Now;
            this.Active = true;
        }

        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Disbss plit mapping ID")]
        public long DISBSSplitMappingID { get; set; }

        [Required]
        [Display(Name = "Disbsv iew ID")]
        public int DISBSViewID { get; set; }

        /// <summary>
        /// This is an int to match the int key of DISBSSplitMappingItem, while this row's own key
        /// is a long.
        /// </summary>
        [Required]
        [Display(Name = "Disbss plit mapping item ID")]
        public int DISBSSplitMappingItemID { get; set; }

        [Required]
        [Display(Name = "Company income category ID")]
        public int CompanyIncomeCategoryID { get; set; }

        /// <summary>
        /// The amount mapped to the income category.
        /// </summary>
        [Required]
        [Display(Name = "Amount")]
        public decimal Amount { get; set; }

        public CompanyIncomeCategory CompanyIncomeCategory { get; set; }

        public DISBSSplitMappingItem DISBSSplitMappingItem { get; set; }

        public DISBSView DISBSView { get; set; }

    }
}
