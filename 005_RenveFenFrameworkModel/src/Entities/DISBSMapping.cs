/*
 * Persistence entity tying one DISBSItem in a DISBSView to an optional CTCItem and to a second
 * optional CTCItem kept as the previous one. Both links use nullable long keys, so a mapping can
 * exist with neither of them set.
 */
namespace RenveFen.Framework.Model.Entities
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using RenveFen.Utilities.Extensions;

    public class DISBSMapping
    {
        /// <summary>
        /// Active starts true for new instances. This class has its own Active flag instead of
        /// inheriting one, and it has no created or modified dates.
        /// </summary>
        public DISBSMapping() { this.Active = true; }

        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Disbsm apping ID")]
        public long DISBSMappingID { get; set; }

        [Required]
        [Display(Name = "Disbsv iew ID")]
        public int DISBSViewID { get; set; }

        [Display(Name = "Ctci tem ID")]
        public long? CTCItemID { get; set; }

        [Required]
        [Display(Name = "Disbsi tem ID")]
        public long DISBSItemID { get; set; }

        [Required]
        [Display(Name = "Active")]
        public bool Active { get; set; }

        [Display(Name = "Previous ctci tem ID")]
        public long? PreviousCTCItemID { get; set; }

        public CTCItem CTCItem_CTCItemID { get; set; }

        public CTCItem PreviousCTCItem { get; set; }

        public DISBSItem DISBSItem { get; set; }

        public DISBSView DISBSView { get; set; }

    }
}
