/*
 * Describes a facility row that belongs to one company and may point to an address book entry and
 * a contact. Entity Framework uses it together with carbonx_FacilityConfiguration. The navigation
 * properties mirror the foreign key fields CompanyId, AddressId and ContactId. The constructor
 * gives every new instance a start time and an empty activity list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Custom.CarbonX;
namespace RenveFen.Framework.Model
{
    
    public class carbonx_Facility : IIdItem
    {
    	[Key]
    	[Column(Order = 1)]
    	[Required]
    	[Display(Name = "Id")]
    	public System.Int32 Id { get; set; }
        
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name = "Name")]
    	public string Name { get; set; }
        
        [Required]
        [Display(Name = "Company ID")]
    	public System.Int32 CompanyId { get; set; }
        
        [Display(Name = "Facility commissioning date")]
    	public System.DateTime? FacilityCommissioningDate { get; set; }
        
        [Display(Name = "Address ID")]
    	public System.Int32? AddressId { get; set; }
        
        [Display(Name = "Contact ID")]
    	public System.Int32? ContactId { get; set; }
        
        [Required]
        [Display(Name = "Facility contact same as data provider contact")]
    	public System.Boolean FacilityContactSameAsDataProviderContact { get; set; }
        
        [Required]
        [Display(Name = "Valid from")]
    	public System.DateTime ValidFrom { get; set; }

    	public ICollection<carbonx_Activity> carbonx_Activity { get; set; }
    	public AddressBook AddressBook { get; set; }
    	public Company Company { get; set; }
    	public Contact Contact { get; set; }
    	
    	public carbonx_Facility()
    	{
    		// Defaults to local time when the object is built. When Entity Framework loads a row,
    		// it overwrites this with the stored value after construction.
    		ValidFrom = System.DateTime.Now;
    		
    		// Starts empty so code can add activities to a new facility without a null check.
    		carbonx_Activity = new List<carbonx_Activity>();
    	}
    }
}
