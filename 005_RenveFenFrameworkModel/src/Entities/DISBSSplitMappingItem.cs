/*
 * Entity that groups the split mappings of one DISBSView under a described, ordered item. Each
 * DISBSSplitMapping points back here through its DISBSSplitMappingItemID.
 */
namespace RenveFen.Framework.Model.Entities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using RenveFen.Utilities.Extensions;

    public class DISBSSplitMappingItem : ModifiedFieldsWithActiveBaseObject
    {
        public DISBSSplitMappingItem()
        {
            // Sequence starts at 1. The DISBSSplitMapping collection starts as an empty list, so a
            // new item can take mappings before any are loaded.
            this.Sequence = 1;
            this.DateCreated = DateTime.Now;
            this.DateModified = DateTime.Now;
            this.Active = true;
            this.DISBSSplitMapping = new List<DISBSSplitMapping>();
        }

        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Disbss plit mapping item ID")]
        public int DISBSSplitMappingItemID { get; set; }

        [Required]
        [Display(Name = "Disbsv iew ID")]
        public int DISBSViewID { get; set; }

        [MaxLength(300)]
        [StringLength(300)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Description")]
        public String Description { get; set; }

        [Required]
        [Display(Name = "Sequence")]
        public int Sequence { get; set; }

        public ICollection<DISBSSplitMapping> DISBSSplitMapping { get; set; }

        public DISBSView DISBSView { get; set; }

    }
}
