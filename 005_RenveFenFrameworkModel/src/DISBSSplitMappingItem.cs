/*
 * Entity class for one row of tbl_DISBSSplitMappingItem: a described, ordered item attached to one
 * DISBSView, with creating and modifying user IDs, two timestamps and an Active flag. The data
 * annotations here drive validation and display labels. DISBSSplitMappingItemConfiguration maps
 * the same properties to columns and ties each ID property to its navigation property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model
{
    public class DISBSSplitMappingItem
    {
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
        [Required(AllowEmptyStrings=true)]
        [Display(Name = "Description")]
        public string Description { get; set; }

        [Required]
        [Display(Name = "Sequence")]
        public int Sequence { get; set; }

        [Required]
        [Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; }

        [Required]
        [Display(Name = "Date created")]
        public System.DateTime DateCreated { get; set; }

        [Required]
        [Display(Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; }

        [Required]
        [Display(Name = "Date modified")]
        public System.DateTime DateModified { get; set; }

        [Required]
        [Display(Name = "Active")]
        public bool Active { get; set; }

        public ICollection<DISBSSplitMapping> DISBSSplitMapping { get; set; }
        public DISBSView DISBSView { get; set; }
        public User CreatedByUser { get; set; }
        public User ModifiedByUser { get; set; }

        /// <summary>
        /// The defaults let a new item be saved without setting Sequence, the dates or Active. Each
        /// date reads local time through DateTime.Now when the object is built. When EF builds an
        /// entity from a row it runs this constructor first and then overwrites these values with
        /// the stored ones.
        /// </summary>
        public DISBSSplitMappingItem()
        {
			Sequence = 1;
			DateCreated = System.DateTime.Now;
			DateModified = System.DateTime.Now;
			Active = true;
            this.DISBSSplitMapping = new List<DISBSSplitMapping>();
        }
    }
}
