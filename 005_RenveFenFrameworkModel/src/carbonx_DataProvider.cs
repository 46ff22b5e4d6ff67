/*
 * Holds one data provider's codes, names and postal address as plain columns, plus optional ids
 * pointing to address-book and contact rows with matching navigation properties. It also holds
 * collections of the years and companies that refer back to it. Data annotations here drive
 * validation and display labels. The column mapping lives in carbonx_DataProviderConfiguration,
 * which repeats the same length limits.
 */
#pragma warning disable

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Custom.CarbonX;

namespace RenveFen.Framework.Model
{
    public class carbonx_DataProvider  : IIdItem
    {
        /// <summary>
        /// id (Primary key)
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Id")]
        public int Id { get; set; } // id (Primary key)

        /// <summary>
        /// AllowEmptyStrings = true means validation rejects only null, so "" passes;
        /// StringLength(100) rejects 101 characters or more, matching the nvarchar(100) column.
        /// </summary>
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Warehouse number")]
        public string WarehouseNumber { get; set; } // WarehouseNumber

        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Excise code")]
        public string ExciseCode { get; set; } // ExciseCode

        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Licensee")]
        public string Licensee { get; set; } // Licensee

        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Trading as")]
        public string TradingAs { get; set; } // TradingAs

        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Address line 1")]
        public string AddressLine1 { get; set; } // AddressLine1

        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Address line 2")]
        public string AddressLine2 { get; set; } // AddressLine2

        /// <summary>
        /// The postal code is capped at 15 characters, unlike the 100 used for the other text
        /// fields.
        /// </summary>
        [MaxLength(15)]
        [StringLength(15)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Postal code")]
        public string PostalCode { get; set; } // PostalCode

        /// <summary>
        /// Both overrides are nullable and null means no override is stored; nothing in this class
        /// checks that a start comes before an end.
        /// </summary>
        [Display(Name = "Accounting period start override")]
        public DateTime? AccountingPeriodStartOverride { get; set; } // AccountingPeriodStartOverride

        [Display(Name = "Accounting period end override")]

        public DateTime? AccountingPeriodEndOverride { get; set; } // AccountingPeriodEndOverride

        /// <summary>
        /// Null leaves the provider without a physical address; when set, the value must match an
        /// AddressBook row through FK_DataProvider_PhysicalAddress.
        /// </summary>
        [Display(Name = "Physical address ID")]
        public int? PhysicalAddressId { get; set; } // PhysicalAddressId

        [Display(Name = "Mailing address ID")]
        public int? MailingAddressId { get; set; } // MailingAddressId

        /// <summary>
        /// This flag is stored apart from MailingAddressId and PhysicalAddressId; nothing in this
        /// class copies one id to the other when it is true.
        /// </summary>
        [Required]
        [Display(Name = "Mailing address same as physical address")]
        public bool MailingAddressSameAsPhysicalAddress { get; set; } // MailingAddressSameAsPhysicalAddress

        [Display(Name = "Acoc ontact ID")]

        public int? ACOContactId { get; set; } // ACOContactId

        [Display(Name = "General contact ID")]
        public int? GeneralContactId { get; set; } // GeneralContactId

        /// <summary>
        /// Works like the address flag: a stored bool that nothing in this class ties to the values
        /// of ACOContactId or GeneralContactId.
        /// </summary>
        [Required]
        [Display(Name = "General contact same as acoc ontact")]
        public bool GeneralContactSameAsACOContact { get; set; } // GeneralContactSameAsACOContact
        
        // Reverse navigation

        /// <summary>
        /// Child carbonx_Year where [carbonx_Year].[DataProviderId] point to this entity (FK_Year_DataProvider)
        /// </summary>
        public System.Collections.Generic.ICollection<RenveFen.Framework.Model.carbonx_Year> carbonx_Year { get; set; } // Year.FK_Year_DataProvider
        /// <summary>
        /// Child Companies where [Company].[DataProviderId] point to this entity (FK_Company_DataProvider)
        /// </summary>
        public System.Collections.Generic.ICollection<RenveFen.Framework.Model.Company> Company { get; set; } // Company.FK_Company_DataProvider

        // Foreign keys

        /// <summary>
        /// Parent AddressBook pointed by [DataProvider].([MailingAddressId]) (FK_DataProvider_MailingAddress)
        /// </summary>
        public RenveFen.Framework.Model.AddressBook MailingAddress { get; set; } // FK_DataProvider_MailingAddress

        /// <summary>
        /// Parent AddressBook pointed by [DataProvider].([PhysicalAddressId]) (FK_DataProvider_PhysicalAddress)
        /// </summary>
        public RenveFen.Framework.Model.AddressBook PhysicalAddress { get; set; } // FK_DataProvider_PhysicalAddress

        /// <summary>
        /// Parent Contact pointed by [DataProvider].([ACOContactId]) (FK_DataProvider_ACOContact)
        /// </summary>
        public RenveFen.Framework.Model.Contact ACOContact { get; set; } // FK_DataProvider_ACOContact

        /// <summary>
        /// Parent Contact pointed by [DataProvider].([GeneralContactId]) (FK_DataProvider_GeneralContact)
        /// </summary>
        public RenveFen.Framework.Model.Contact GeneralContact { get; set; } // FK_DataProvider_GeneralContact

        /// <summary>
        /// Seeds the address lines and postal code with "" so a new provider passes their Required
        /// checks before any address is entered; WarehouseNumber, ExciseCode, Licensee and
        /// TradingAs stay null and fail validation until they are set.
        /// </summary>
        public carbonx_DataProvider()
        {
            AddressLine1 = "";
            AddressLine2 = "";
            PostalCode = "";
            // Empty child collections let callers add companies or years to a new provider without
            // a null check; EF may fill or replace them when it loads related rows.
            this.Company = new System.Collections.Generic.List<RenveFen.Framework.Model.Company>();
            this.carbonx_Year = new System.Collections.Generic.List<RenveFen.Framework.Model.carbonx_Year>();
        }
    }
}
#pragma warning restore 1591
