/*
 * Join row that links one DISBSView to one Group through two required IDs. These property names
 * end in Id rather than ID, and the configuration maps them exactly as they are spelled.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model
{
    public class DISBSViewGroupMapping
    {
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Disbsv iew group mapping ID")]
        public int DISBSViewGroupMappingId { get; set; }

        [Required]
        [Display(Name = "Disbsv iew ID")]
        public int DISBSViewId { get; set; }

        [Required]
        [Display(Name = "Group ID")]
        public int GroupId { get; set; }

        public DISBSView DISBSView { get; set; }
        public Group Group { get; set; }
    }
}
