/*
 * Holds one address-book entry tied to a company, as a data-transfer object built on DtoBase. Each
 * property keeps its value in a private field and wraps every get and set in a debug logging
 * scope, with the set scope given the new value. Data-annotation attributes supply length limits,
 * required rules and display names to validators and UI code.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace RenveFen.Data.DTO.CarbonX
{
    public class AddressBookDto : DtoBase
    {

        /// <summary>
        /// Created once for the type and shared by every instance; each accessor opens a using
        /// scope on it, so even reading a property makes a log call.
        /// </summary>
        private static Tracer.Serilog.Adapters.LoggerAdapter Log = Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(AddressBookDto));

        #region Database-backed properties

        private string _addressLabel;
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Address label")]
        public string AddressLabel
        {
            get { using (Log.DebugCall()) { return _addressLabel; } }
            set { using (Log.DebugCall(value)) { _addressLabel = value; } }
        }

        private string _addressLine1;
        [MaxLength(200)]
        [StringLength(200)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Address line 1")]
        public string AddressLine1
        {
            get { using (Log.DebugCall()) { return _addressLine1; } }
            set { using (Log.DebugCall(value)) { _addressLine1 = value; } }
        }

        private string _addressLine2;
        /// <summary>
        /// Unlike the other text properties this has no Required attribute, so null passes
        /// validation.
        /// </summary>
        [MaxLength(200)]
        [StringLength(200)]
        [Display(Name = "Address line 2")]
        public string AddressLine2
        {
            get { using (Log.DebugCall()) { return _addressLine2; } }
            set { using (Log.DebugCall(value)) { _addressLine2 = value; } }
        }

        private string _stateOrProvince;
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "State or province")]
        public string StateOrProvince
        {
            get { using (Log.DebugCall()) { return _stateOrProvince; } }
            set { using (Log.DebugCall(value)) { _stateOrProvince = value; } }
        }

        private string _postCode;
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Post code")]
        public string PostCode
        {
            get { using (Log.DebugCall()) { return _postCode; } }
            set { using (Log.DebugCall(value)) { _postCode = value; } }
        }

        /// <summary>
        /// No range attributes limit latitude or longitude, and either may be null independently of
        /// the other.
        /// </summary>
        private decimal? _latitude;
        [Display(Name = "Latitude")]
        public decimal? Latitude
        {
            get { using (Log.DebugCall()) { return _latitude; } }
            set { using (Log.DebugCall(value)) { _latitude = value; } }
        }

        private decimal? _longitude;
        [Display(Name = "Longitude")]
        public decimal? Longitude
        {
            get { using (Log.DebugCall()) { return _longitude; } }
            set { using (Log.DebugCall(value)) { _longitude = value; } }
        }

        private int _companyId;
        [Required]
        [Display(Name = "Company ID", AutoGenerateField = false)]
        [Browsable(false)]
        public int CompanyId
        {
            get { using (Log.DebugCall()) { return _companyId; } }
            set { using (Log.DebugCall(value)) { _companyId = value; } }
        }
        #endregion

        #region Constructors

        public AddressBookDto() : base()
        {
            // The body is empty, so construction only records a verbose log scope.
            using (Log.VerboseCall())
            {
            }
        }
        #endregion

        #region Clone

        public override object Clone()
        {
            using (Log.DebugCall())
            {
                // Shallow copy of every field, base fields included; those declared here are
                // strings and value types, so setting a property on the clone leaves the original
                // unchanged.
                return MemberwiseClone();
            }
        }
        #endregion
    }
}
