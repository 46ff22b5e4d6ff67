/*
 * Entity for a view under one DISBSHeader that holds the collections of DISBS items, mappings,
 * split mappings, split mapping items and group mappings pointing at it. Clone builds a fresh,
 * unsaved copy of the view's own settings, so anything below the view has to be added to the copy
 * separately.
 */
namespace RenveFen.Framework.Model.Entities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using RenveFen.Utilities.Extensions;

    public class DISBSView
    {
        public DISBSView()
        {
            // All five collections start as empty lists, never null, so callers and the result of
            // Clone can add children right away.
            this.DISBSItem = new List<DISBSItem>();
            this.DISBSMapping = new List<DISBSMapping>();
            this.DISBSSplitMapping = new List<DISBSSplitMapping>();
            this.DISBSSplitMappingItem = new List<DISBSSplitMappingItem>();
            this.DISBSViewGroupMapping = new List<DISBSViewGroupMapping>();
        }

        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Disbsv iew ID")]
        public int DISBSViewID { get; set; }

        [MaxLength(500)]
        [StringLength(500)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Name")]
        public String Name { get; set; }

        /// <summary>
        /// Non-nullable int, so a view is always tied to a header ID, which is 0 when unset.
        /// </summary>
        [Required]
        [Display(Name = "Disbsh eader ID")]
        public int DISBSHeaderID { get; set; }

        [Required]
        [Display(Name = "Use for journals")]
        public Boolean UseForJournals { get; set; }

        /// <summary>
        /// The kind of DISBS view; views of two calculations are paired by it.
        /// </summary>
        [Display(Name = "DISBS type")]
        public RenveFen.Data.DISBSType DISBSType { get; set; }

        public ICollection<DISBSItem> DISBSItem { get; set; }

        public ICollection<DISBSMapping> DISBSMapping { get; set; }

        public ICollection<DISBSSplitMapping> DISBSSplitMapping { get; set; }

        public ICollection<DISBSSplitMappingItem> DISBSSplitMappingItem { get; set; }

        public ICollection<DISBSViewGroupMapping> DISBSViewGroupMapping { get; set; }

        public DISBSHeader DISBSHeader { get; set; }

        /// <summary>
        /// A new, unsaved view with this view's values (name, header, use for journals, type); no ID and no items or mappings.
        /// </summary>
        public DISBSView Clone()
        {
            // The object initializer runs after the constructor, so the copy gets empty
            // collections and DISBSViewID 0. DISBSHeader is the same object, shared rather than
            // copied, so edits to it show through both views.
            return new DISBSView
            {
                Name = this.Name,
                DISBSHeaderID = this.DISBSHeaderID,
                DISBSHeader = this.DISBSHeader,
                UseForJournals = this.UseForJournals,
                DISBSType = this.DISBSType
            };
        }

    }
}
