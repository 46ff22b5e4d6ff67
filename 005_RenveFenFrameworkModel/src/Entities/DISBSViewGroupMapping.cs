/*
 * Entity linking a DISBSView to a Group, one row per pair, with a plain int key.
 */
namespace RenveFen.Framework.Model.Entities
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using RenveFen.Utilities.Extensions;

    /// <summary>
    /// There is no constructor, so the Id values start at 0 and the navigations stay null until set
    /// or loaded.
    /// </summary>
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
