/*
 * Holds one facility of a company: a name, an optional commissioning date, optional address and
 * contact Ids, a flag for sharing the data provider's contact, and a validity start. It also links
 * to its activities, address book entry, company and contact. The constructor sets ValidFrom and
 * an empty activity list, and later assignments override both.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace RenveFen.Framework.Model.Entities
{
    public class carbonx_Facility : RenveFen.Framework.Model.Custom.CarbonX.IIdItem
    {
        public carbonx_Facility()
        {
            // Taken from the local clock when the object is built.
            this.ValidFrom = System.DateTime.Now;
            this.carbonx_Activity = new List<carbonx_Activity>();
        
        }

        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Name")]
        public string Name { get; set; }
    
        [Required]
        [Display(Name = "Company ID")]
        public int CompanyId { get; set; }
    
        /// <summary>
        /// These nullable fields carry no Required attribute, so null means the value was not given
        /// and still passes validation.
        /// </summary>
        [Display(Name = "Facility commissioning date")]
        public Nullable<System.DateTime> FacilityCommissioningDate { get; set; }
    
        [Display(Name = "Address ID")]
        public Nullable<int> AddressId { get; set; }
    
        [Display(Name = "Contact ID")]
        public Nullable<int> ContactId { get; set; }
    
        /// <summary>
        /// Required on a bool cannot fail; an unset flag reads as false.
        /// </summary>
        [Required]
        [Display(Name = "Facility contact same as data provider contact")]
        public bool FacilityContactSameAsDataProviderContact { get; set; }
    
        [Required]
        [Display(Name = "Valid from")]
        public System.DateTime ValidFrom { get; set; }
    
        public ICollection<carbonx_Activity> carbonx_Activity { get; set; }
    
        public AddressBook AddressBook { get; set; }
    
        public Company Company { get; set; }
    
        public Contact Contact { get; set; }
        
        /// <summary>
        /// Primary Key
        /// </summary>
         [Key]
         [Column(Order = 1)]
         [Required]
         [Display(Name = "Id")]
         public int Id { get; set; }
         

    }
}
