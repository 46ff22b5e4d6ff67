/*
 * Holds one data provider's identity, address and contact references, plus its companies and
 * years, as a transfer object whose annotations set how editing forms group, order and validate
 * each field. Scalar properties read and write private fields directly. The two collections are
 * created once and shared by reference. Clone returns a shallow copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using RenveFen.Utilities;

namespace RenveFen.Data.DTO.CarbonX
{
    /// <summary>
    /// The four columns are given with nameof, so renaming a property updates this list or fails to
    /// compile.
    /// </summary>
    [DisplayColumns("SimpleList", nameof(TradingAs),nameof( Licensee), nameof(ExciseCode), nameof(WarehouseNumber))]
    public class DataProviderDto : DtoBase
    {
        /// <summary>
        /// Every group path below starts with RootGroup, so changing it moves all four groups
        /// together.
        /// </summary>
        private const string RootGroup = "<Root|>";
        private const string KeyDetailsGroup = RootGroup + "/[Details]";
        private const string AccountingGroup = RootGroup + "/[Accounting-]";
        private const string ContactDetailsGroup = RootGroup + "/[Contact Details]>";
        private const string InfoGroup = RootGroup + "/[Information (Can not be edited)|]";

        /// <summary>
        /// The tenant's own data provider this one belongs to; null on the tenant's provider itself.
        /// </summary>
        public DataProviderDto TenantDataProvider { get; set; }

        #region Private fields

        private String wareHouseNumber;
        private String exciseCode;
        private String licensee;
        private String tradingAs;
        private String addressLine1;
        private String addressLine2;
        private String postalCode;
        private Boolean generalContactSameAsACOContact = false;
        /// <summary>
        /// These are readonly and set only in the constructor, so callers can change the contents
        /// but never swap the list instances.
        /// </summary>
        private readonly ICollection<CompanyDto> companies;
        private readonly ICollection<YearDto> years;
        private int? aCOContactId;
        private int? generalContactId;

        #endregion

        public DataProviderDto()
        {
            // Creating both lists here means Companies and Years are never null on a new instance.
            companies = new List<CompanyDto>();
            years = new List<YearDto>();
        }

        /// <summary>
        /// MaxLength and StringLength give the same limit and should stay equal; Required with
        /// AllowEmptyStrings false also rejects strings that are only whitespace.
        /// </summary>
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = false)]
        [Display(Name = "Warehouse number", GroupName = KeyDetailsGroup, Order = 3)]
        public String WarehouseNumber
        {
            get => this.wareHouseNumber;
            set => this.wareHouseNumber = value;
        }

        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = false)]
        [Display(Name = "Excise code", GroupName = KeyDetailsGroup, Order = 2)]
        public String ExciseCode
        {
            get => this.exciseCode;
            set => this.exciseCode = value;
        }

        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = false)]
        [Display(Name = "Licensee", GroupName = KeyDetailsGroup, Order = 1)]
        [DataType(DataType.Text)]
        public String Licensee
        {
            get => this.licensee;
            set => this.licensee = value;
        }

        /// <summary>
        /// TradingAs, Licensee, ExciseCode and WarehouseNumber take Order 0 to 3, but the address
        /// fields below also use Order 0 and so tie with TradingAs.
        /// </summary>
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = false)]
        [Display(Name = "Trading as", GroupName = KeyDetailsGroup, Order = 0)]
        public String TradingAs
        {
            get => this.tradingAs;
            set => this.tradingAs = value;
        }

        [MaxLength(200)]
        [StringLength(200)]
        [Required(AllowEmptyStrings = false)]
        [Display(Name = "Address Line 1", GroupName = KeyDetailsGroup, Order = 0)]
        public String AddressLine1
        {
            get => this.addressLine1;
            set => this.addressLine1 = value;
        }

        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = false)]
        [Display(Name = "Address Line 2", GroupName = KeyDetailsGroup, Order = 0)]
        public String AddressLine2
        {
            get => this.addressLine2;
            set => this.addressLine2 = value;
        }

        [MaxLength(15)]
        [StringLength(15)]
        [Required(AllowEmptyStrings = false)]
        [Display(Name = "Postal Code", GroupName = KeyDetailsGroup, Order = 0)]
        public String PostalCode
        {
            get => this.postalCode;
            set => this.postalCode = value;
        }

        /// <summary>
        /// Required on a non-nullable bool always passes because the field defaults to false; the
        /// other attribute links the value true to GeneralContactId.
        /// </summary>
        [Required]
        [Display(Name = "General contact same as ACO Contact", GroupName = ContactDetailsGroup, Order = 4)]
        [ExcludeFromNewObject]
        [DisableOtherOnBooleanValue(true, nameof(GeneralContactId))]
        public Boolean GeneralContactSameAsACOContact
        {
            get => this.generalContactSameAsACOContact;
            set => this.generalContactSameAsACOContact = value;
        }

        /// <summary>
        /// Editable false and the getter-only property both keep this list from being replaced
        /// through the form.
        /// </summary>
        [ExcludeFromNewObject]
        [Editable(false)]
        [Display(Name = "Companies/Divisions", GroupName = InfoGroup, Order = 0)]
        [DisplayColumns("Name", nameof(CompanyDto.Name))]
        public ICollection<CompanyDto> Companies => this.companies;

        [ExcludeFromNewObject]
        [Editable(false)]
        [Display(GroupName = InfoGroup, Order = 1)]
        public ICollection<YearDto> Years => this.years;

        /// <summary>
        /// Orders 3, 4 and 5 put the boolean flag between the ACO contact id and the general
        /// contact id.
        /// </summary>
        [ExcludeFromNewObject]
        [Display(GroupName = ContactDetailsGroup, Order = 3)]
        public int? ACOContactId
        {
            get => this.aCOContactId;

            set => this.aCOContactId = value;
        }

        [ExcludeFromNewObject]
        [Display(GroupName = ContactDetailsGroup, Order = 5)]
        public int? GeneralContactId
        {
            get => this.generalContactId;

            set => this.generalContactId = value;
        }

        /// <summary>
        /// MemberwiseClone copies fields shallowly, so the clone shares the same Companies and
        /// Years lists and TenantDataProvider object, and adding a company through the clone also
        /// changes the original.
        /// </summary>
        public override object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
