using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
    /// <summary>
    /// One named enumeration entry of a customer, a row of [DD_Enumerations]; the customer name and
    /// the entry name together identify it (DatabaseSelector.TrackDDEnumeration selects by both).
    /// </summary>
    public class DDEnumeration
    {
        [Key]
        [Column(Order = 1)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Customer name")]
        public string CustomerName { get; set; }

        [Key]
        [Column(Order = 2)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Name")]
        public string Name { get; set; }
    }
}
