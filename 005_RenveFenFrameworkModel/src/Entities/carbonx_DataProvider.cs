/*
 * Holds a carbon data provider's identifying codes, trading names, optional accounting period
 * overrides, address and contact references, and the years and companies it is linked to. The
 * collections and the three address text fields get their values from property initialisers. These
 * run before the empty constructor body, so a new instance has empty lists and empty strings
 * instead of nulls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Custom.CarbonX;

namespace RenveFen.Framework.Model.Entities
{
    public class carbonx_DataProvider : IIdItem
    {
        [Display(Name = "Warehouse number")]
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        public string WarehouseNumber { get; set; }

        [Display(Name = "Excise code")]
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        public string ExciseCode { get; set; }

        [Display(Name = "Licensee")]
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        public string Licensee { get; set; }

        [Display(Name = "Trading as")]
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        public string TradingAs { get; set; }

        /// <summary>
        /// Both override dates are nullable and independent; neither is required when the other is
        /// set.
        /// </summary>
        [Display(Name = "Accounting period start override")]
        public DateTime? AccountingPeriodStartOverride { get; set; }

        [Display(Name = "Accounting period end override")]
        public DateTime? AccountingPeriodEndOverride { get; set; }

        [Display(Name = "Physical address ID")]
        public int? PhysicalAddressId { get; set; }

        [Display(Name = "Mailing address ID")]
        public int? MailingAddressId { get; set; }

        /// <summary>
        /// Stored next to the nullable MailingAddressId; this class does not itself copy or clear
        /// either value based on the flag.
        /// </summary>
        [Required(AllowEmptyStrings = false)][Display(Name = "Mailing address same as physical address")]
        public bool MailingAddressSameAsPhysicalAddress { get; set; }

        [Display(Name = "Acoc ontact ID")]
        public int? ACOContactId { get; set; }

        [Display(Name = "General contact ID")]
        public int? GeneralContactId { get; set; }

        /// <summary>
        /// Same pattern as the address flag, applied to the general and ACO contacts.
        /// </summary>
        [Required(AllowEmptyStrings = false)][Display(Name = "General contact same as acoc ontact")]
        public bool GeneralContactSameAsACOContact { get; set; }

        public AddressBook MailingAddress { get; set; }

        public AddressBook PhysicalAddress { get; set; }

        public Contact ACOContact { get; set; }

        public Contact GeneralContact { get; set; }

        [Key]
        [Column(Order = 1)]
        [Required(AllowEmptyStrings = false)][Display(Name = "Id")]
        public int Id { get; set; }

        /// <summary>
        /// Starting as an empty string lets an untouched instance pass the Required check.
        /// WarehouseNumber and the other strings without initialisers start null and fail it.
        /// </summary>
        [Display(Name = "Address line 1")]
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        public string AddressLine1 { get; set; } = "";

        [Display(Name = "Address line 2")]
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        public string AddressLine2 { get; set; } = "";

        /// <summary>
        /// At most 15 characters, and also starts as an empty string.
        /// </summary>
        [Display(Name = "Postal code")]
        [MaxLength(15)]
        [StringLength(15)]
        [Required(AllowEmptyStrings = true)]
        public string PostalCode { get; set; } = "";

        public ICollection<carbonx_Year> carbonx_Year { get; set; } = new List<carbonx_Year>();

        public ICollection<Company> Company { get; set; } = new List<Company>();


        public carbonx_DataProvider()
        {
        }
    }
}
