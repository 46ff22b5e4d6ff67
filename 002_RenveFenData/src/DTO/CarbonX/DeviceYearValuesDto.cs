/*
 * Holds one device's settings for one year as a copyable data object that derives from DtoBase.
 * YearId and DeviceId identify the record. The descriptive fields and CalculationType are marked
 * read-only for display. The nine reference-table keys are each a string of up to 100 characters.
 * A calculation label is required but hidden. The attributes carry validation and UI hints only;
 * every property is a plain field-backed get/set, so nothing is enforced when a value is assigned.
 */
using System.ComponentModel.DataAnnotations;

using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.DTO.CarbonX
{
    public class DeviceYearValuesDto : DtoBase
    {
        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(DeviceYearValuesDto));

        /// <summary>
        /// Each property reads and writes exactly one of these backing fields, so the fields and
        /// properties always hold the same values.
        /// </summary>
        private int _YearId;
        private int _DeviceId;
        private string _CompanyName;
        private string _Activity;
        private string _Facility;
        private CarbonCalculationType _CalculationType;
        private string _DeviceName;
        private string _ReferenceTableA1Key;
        private string _ReferenceTableA2Key;
        private string _ReferenceTableB1Key;
        private string _ReferenceTableC1Key;
        private string _ReferenceTableD1Key;
        private string _ReferenceTableNCVKey;
        private string _ReferenceTableEFCO2Key;
        private string _ReferenceTableEFCH4Key;
        private string _ReferenceTableEFN2OKey;
        private CalculationLabel _CalculationLabel;


        #region Required Properties

        /// <summary>
        /// YearId and DeviceId together identify which device-and-year record this object
        /// describes. AutoGenerateField = false and Browsable(false) keep both keys out of
        /// generated forms and property grids.
        /// </summary>
        [Required]
        [Display(AutoGenerateField = false, Name = "Year ID")]
        [System.ComponentModel.Browsable(false)]
        public int YearId { get => _YearId; set => _YearId = value; }

        [Required]
        [Display(AutoGenerateField = false, Name = "Device ID")]
        [System.ComponentModel.Browsable(false)]
        public int DeviceId { get => _DeviceId; set => _DeviceId = value; }

        #endregion Required Properties

        #region Non-Required Properties

        /// <summary>
        /// ReadOnly(true) only tells designers and grids not to offer editing; code can still set
        /// CompanyName and the other descriptive fields through their public setters.
        /// </summary>
        [System.ComponentModel.ReadOnly(true)]
        public string CompanyName { get => _CompanyName; set => _CompanyName = value; }

        [System.ComponentModel.ReadOnly(true)]
        public string Activity { get => _Activity; set => _Activity = value; }

        [System.ComponentModel.ReadOnly(true)]
        public string Facility { get => _Facility; set => _Facility = value; }

        [System.ComponentModel.ReadOnly(true)]
        public CarbonCalculationType CalculationType { get => _CalculationType; set => _CalculationType = value; }

        [System.ComponentModel.ReadOnly(true)]
        public string DeviceName { get => _DeviceName; set => _DeviceName = value; }

        /// <summary>
        /// MaxLength and StringLength both cap the key at 100 characters, so both storage-oriented
        /// and validation-oriented checks apply the limit; a 101-character key fails validation but
        /// can still be assigned. The Display name is the label shown for this reference table.
        /// </summary>
        [MaxLength(100), StringLength(100)]
        [Display(Name = "IPCC - Combustion - Stationary")]
        public string ReferenceTableA1Key { get => _ReferenceTableA1Key; set => _ReferenceTableA1Key = value; }

        [MaxLength(100), StringLength(100)]
        [Display(Name = "IPCC - Combustion - Mobile")]
        public string ReferenceTableA2Key { get => _ReferenceTableA2Key; set => _ReferenceTableA2Key = value; }

        [MaxLength(100), StringLength(100)]
        [Display(Name = "Fugitive Emssion")]
        public string ReferenceTableB1Key { get => _ReferenceTableB1Key; set => _ReferenceTableB1Key = value; }

        [MaxLength(100), StringLength(100)]
        [Display(Name = "South Africa - Combustion")]
        public string ReferenceTableC1Key { get => _ReferenceTableC1Key; set => _ReferenceTableC1Key = value; }

        [MaxLength(100), StringLength(100)]
        [Display(Name = "South Africa - NCV Fuel")]
        public string ReferenceTableD1Key { get => _ReferenceTableD1Key; set => _ReferenceTableD1Key = value; }

        [MaxLength(100), StringLength(100)]
        [Display(Name = "NCV")]
        public string ReferenceTableNCVKey { get => _ReferenceTableNCVKey; set => _ReferenceTableNCVKey = value; }

        [MaxLength(100), StringLength(100)]
        [Display(Name = "EF CO2")]
        public string ReferenceTableEFCO2Key { get => _ReferenceTableEFCO2Key; set => _ReferenceTableEFCO2Key = value; }

        [MaxLength(100), StringLength(100)]
        [Display(Name = "EF CH4")]
        public string ReferenceTableEFCH4Key { get => _ReferenceTableEFCH4Key; set => _ReferenceTableEFCH4Key = value; }

        [MaxLength(100), StringLength(100)]
        [Display(Name = "EF N2O")]
        public string ReferenceTableEFN2OKey { get => _ReferenceTableEFN2OKey; set => _ReferenceTableEFN2OKey = value; }

        /// <summary>
        /// CalculationLabel is marked Required and is also hidden from generated fields and grids,
        /// so it must be filled in by code rather than by the user.
        /// </summary>
        [Required]
        [Display(AutoGenerateField = false, Name = "Calculation label")]
        [System.ComponentModel.Browsable(false), System.ComponentModel.ReadOnly(true)]
        public CalculationLabel CalculationLabel { get => _CalculationLabel; set => _CalculationLabel = value; }

        #endregion Non-Required Properties


        /// <summary>
        /// MemberwiseClone gives a shallow copy. Value fields and strings are copied, but any
        /// reference-type field keeps pointing at the same object as the original.
        /// </summary>
        public override object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
