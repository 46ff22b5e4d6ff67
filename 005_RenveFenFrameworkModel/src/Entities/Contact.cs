/*
 * Holds a person's contact details for one company, with three collections of carbonx provider and
 * facility rows that start empty, not null. The two provider lists share an element type but are
 * kept as separate lists, one per contact role named in their suffixes.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Custom.CarbonX;

namespace RenveFen.Framework.Model.Entities
{
    public class Contact : IIdItem
    {
        public Contact()
        {
            this.carbonx_DataProvider_ACOContactId = new List<carbonx_DataProvider>();
            this.carbonx_DataProvider_GeneralContactId = new List<carbonx_DataProvider>();
            this.carbonx_Facility = new List<carbonx_Facility>();
        }

        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Id")]
        public int Id { get; set; }

        /// <summary>
        /// ContactLabel, FirstName and LastName accept "" but not null, and the constructor leaves
        /// them null, so each must be set before validation passes.
        /// </summary>
        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [MaxLength(100)]
        [Display(Name = "Contact label")]
        public string ContactLabel { get; set; }

        /// <summary>
        /// Title, MiddleName, EmailAddress and PhoneNumber are optional: null is valid, and only
        /// their length is capped.
        /// </summary>
        [StringLength(100)]
        [MaxLength(100)]
        [Display(Name = "Title")]
        public string Title { get; set; }

        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [MaxLength(100)]
        [Display(Name = "First name")]
        public string FirstName { get; set; }

        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [MaxLength(100)]
        [Display(Name = "Last name")]
        public string LastName { get; set; }

        [StringLength(100)]
        [MaxLength(100)]
        [Display(Name = "Middle name")]
        public string MiddleName { get; set; }

        [StringLength(200)]
        [MaxLength(200)]
        [Display(Name = "Email address")]
        public string EmailAddress { get; set; }

        [StringLength(100)]
        [MaxLength(100)]
        [Display(Name = "Phone number")]
        public string PhoneNumber { get; set; }

        [Required]
        [Display(Name = "Company ID")]
        public int CompanyId { get; set; }

        public ICollection<carbonx_DataProvider> carbonx_DataProvider_ACOContactId { get; set; }

        public ICollection<carbonx_DataProvider> carbonx_DataProvider_GeneralContactId { get; set; }

        public ICollection<carbonx_Facility> carbonx_Facility { get; set; }

        public Company Company { get; set; }
    }
}
