/*
 * Holds one facility's data: its name, owning company, commissioning and validity dates, optional
 * address and contact references, and its activities. Data annotations on the properties set
 * validation limits and display labels, and Clone gives a shallow copy.
 */
namespace RenveFen.Data.DTO.CarbonX
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;

    using RenveFen.Utilities;

    [DisplayColumns(new string[] { "Name", "FacilityCommissioningDate", "ValidFrom" })]
    public class FacilityDto :
        DtoBase
    {
        #region Attributes

        private string _Name;
        private int _CompanyId;
        private System.DateTime _FacilityCommissioningDate;
        private int? _AddressId;
        private int? _ContactId;
        private bool _FacilityContactSameAsDataProviderContact;
        // Readonly and set only in the constructor, so the list reference never changes; callers
        // change activities by editing this list in place through Activities.
        private readonly ICollection<ActivityDto> _Activities;
        private System.DateTime _ValidFrom;

        #endregion


        #region Constructors

        public FacilityDto() :
            base()
        {
            this._Activities = new List<ActivityDto>();
        }

        #endregion


        #region Properties

        // Required with AllowEmptyStrings false rejects both null and an empty string, and names
        // longer than 100 characters fail validation.
        [Required(AllowEmptyStrings = false)]
        [StringLength(100)]
        [MaxLength(100)]
        [Display(Name = "Name")]
        public string Name { get => _Name; set => _Name = value; }
        // Kept out of generated forms and property grids, though validation still requires it.
        [Required]
        [Display(Name = "Division", AutoGenerateField = false)]
        [Browsable(false)]
        public int CompanyId { get => _CompanyId; set => _CompanyId = value; }
        [Required]
        [Display(Name = "Facility commissioning date")]
        public System.DateTime FacilityCommissioningDate { get => _FacilityCommissioningDate; set => _FacilityCommissioningDate = value; }
        [Display(Name = "Address")]
        public int? AddressId { get => _AddressId; set => _AddressId = value; }
        [Display(Name = "Contact")]
        public int? ContactId { get => _ContactId; set => _ContactId = value; }
        [Required]
        [DisableOtherOnBooleanValue(true, nameof(ContactId))]
        [Display(Name = "Facility contact same as data provider contact")]
        public bool FacilityContactSameAsDataProviderContact { get => _FacilityContactSameAsDataProviderContact; set => _FacilityContactSameAsDataProviderContact = value; }
        [Editable(false)]
        public ICollection<ActivityDto> Activities => this._Activities;
        public System.DateTime ValidFrom { get => _ValidFrom; set => _ValidFrom = value; }

        #endregion


        #region Methods

        // MemberwiseClone copies the fields, so the copy and the original share one Activities
        // list; an activity added to either shows up in both.
        public override object Clone()
        {
            return this.MemberwiseClone() as FacilityDto;
        }

        #endregion


        // Static, so all instances share one logger for this type.
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter Logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(FacilityDto));
    }
}
