/*
 * Address record owned by one company and linked from data-provider and facility rows. Validation
 * and column sizes come only from attributes. Four text fields reject null but accept empty text.
 * The second address line and both coordinates may be left unset.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Custom.CarbonX;

namespace RenveFen.Framework.Model.Entities
{
    public class AddressBook: IIdItem 
    {
        /// <summary>
        /// MaxLength and StringLength carry the same limit so that the column size and the
        /// validation check agree; change both together.
        /// </summary>
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Address label")]
        public string AddressLabel { get; set; }
        
        [MaxLength(200)]
        [StringLength(200)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Address line 1")]
        public string AddressLine1 { get; set; }
        
        [MaxLength(200)]
        [StringLength(200)]
        [Display(Name="Address line 2")]
        public string AddressLine2 { get; set; }
        
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="State or province")]
        public string StateOrProvince { get; set; }
        
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Post code")]
        public string PostCode { get; set; }
        
        /// <summary>
        /// No range is enforced, so out-of-range coordinates still pass validation. Longitude below
        /// follows the same rule.
        /// </summary>
        [Display(Name="Latitude")]
        public decimal? Latitude { get; set; }
        
        [Display(Name="Longitude")]
        public decimal? Longitude { get; set; }
        
        [Required]
        [Display(Name="Id")]
        [Column( Order =1)]
        [Key]
        public int Id { get; set; }

        /// <summary>
        /// Required on an int never fails, since an int always has a value, so a CompanyId of 0
        /// still passes validation.
        /// </summary>
        [Required]
        [Display(Name="Company ID")]
        public int CompanyId { get; set; }

        public Company Company { get; set; }

        /// <summary>
        /// Two collections of the same type keep the two kinds of link from provider rows apart.
        /// Each starts empty, so callers can add to it without a null check.
        /// </summary>
        public ICollection<carbonx_DataProvider> carbonx_DataProvider_MailingAddressId { get; set; } = new List<carbonx_DataProvider>();

        public ICollection<carbonx_DataProvider> carbonx_DataProvider_PhysicalAddressId { get; set; } = new List<carbonx_DataProvider>();

        public ICollection<carbonx_Facility> carbonx_Facility { get; set; } = new List<carbonx_Facility>();
      }
}
