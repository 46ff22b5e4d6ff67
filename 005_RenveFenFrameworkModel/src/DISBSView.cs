/*
 * Entity class for a row of tbl_DISBSView: a named view under one DISBSHeader, flagged by
 * UseForJournals. It is the principal side for items, mappings, split mappings, split mapping
 * items and group mappings, and the configurations of those entities point their WithMany calls at
 * these collections.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model
{
    public class DISBSView
    {
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Disbsv iew ID")]
        public int DISBSViewID { get; set; }

        [MaxLength(500)]
        [StringLength(500)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name = "Name")]
        public string Name { get; set; }

        [Required]
        [Display(Name = "Disbsh eader ID")]
        public int DISBSHeaderID { get; set; }

        [Required]
        [Display(Name = "Use for journals")]
        public bool UseForJournals { get; set; }

        public ICollection<DISBSItem> DISBSItem { get; set; }
        public ICollection<DISBSMapping> DISBSMapping { get; set; }
        public ICollection<DISBSSplitMapping> DISBSSplitMapping { get; set; }
        public ICollection<DISBSSplitMappingItem> DISBSSplitMappingItem { get; set; }
        public ICollection<DISBSViewGroupMapping> DISBSViewGroupMapping { get; set; }
        public DISBSHeader DISBSHeader { get; set; }

        /// <summary>
        /// Every child collection starts as an empty List, so code can add to or enumerate a new
        /// view without null checks. No scalar defaults are set here, so UseForJournals starts
        /// false.
        /// </summary>
        public DISBSView()
        {
            this.DISBSItem = new List<DISBSItem>();
            this.DISBSMapping = new List<DISBSMapping>();
            this.DISBSSplitMapping = new List<DISBSSplitMapping>();
            this.DISBSSplitMappingItem = new List<DISBSSplitMappingItem>();
            this.DISBSViewGroupMapping = new List<DISBSViewGroupMapping>();
        }
    }
}
