/*
 * Holds one controlled foreign company's reporting details as a flat set of properties, each
 * backed by a private field and tagged with attributes that a reporting layer reads. The class
 * attribute gives a start cell and a vertical repeat direction, and each mapped property carries
 * an offset pair from that anchor. Some boolean flags name one of two converter types, and some
 * properties are marked editable with the standard data-annotation attribute. The company
 * identifier is fixed at construction and carries no offset, so it stays with the record but has
 * no position in the region.
 */
using System;
using RenveFen.Data.Reporting;
using RenveFen.Utilities;
using System.ComponentModel.DataAnnotations;

// ReSharper disable InconsistentNaming

namespace RenveFen.Data.DTO.CFC
{
    /// <summary>
    /// The anchor string combines a sheet-style name with a cell, and the repeat direction is
    /// vertical. Every offset below is measured from this anchor for each record.
    /// </summary>
    [RepeatingElement("CFCInformation!A4", RepeatDirection.Vertical)]
    public class IT10BRecord
    {

        /// <summary>
        /// Get-only and unmapped: it has no offset attribute, so it is not one of the positioned
        /// values, and it cannot change after the constructor runs.
        /// </summary>
        public int ControlledForeignCompanyId { get { return this.controlledForeignCompanyId; } }
        /// <summary>
        /// Every offset in this class has a first value of 0, and the second value runs from 0 to
        /// 33, used once each. A new mapped property needs an unused second value, or two
        /// properties will claim the same position.
        /// </summary>
        [OffsetPosition(0, 0)]
        public int CfcNo { get { return this.cfcNo; } set { this.cfcNo = value; } }
        /// <summary>
        /// Only the properties marked Editable(true) carry this flag. Computed-looking values such
        /// as NetProfit, the income amounts and most of the exemption flags are left unmarked.
        /// </summary>
        [OffsetPosition(0, 1)]
        [Editable(true)]
        public string RegisteredName { get { return this.registeredName; } set { this.registeredName = value; } }
        [OffsetPosition(0, 2)]
        [Editable(true)]
        public string RegisteredAddress { get { return this.registeredAddress; } set { this.registeredAddress = value; } }
        [OffsetPosition(0, 3)]
        [Editable(true)]
        public string PhysicalAddress { get { return this.physicalAddress; } set { this.physicalAddress = value; } }
        [OffsetPosition(0, 4)]
        [Editable(true)]
        public string ContactEmail { get { return this.contactEmail; } set { this.contactEmail = value; } }
        [OffsetPosition(0, 5)]
        [Editable(true)]
        public string ContactPhoneNumber { get { return this.contactPhoneNumber; } set { this.contactPhoneNumber = value; } }
        [OffsetPosition(0, 6)]
        [Editable(true)]
        public string ForeignTaxReference { get { return this.foreignTaxReference; } set { this.foreignTaxReference = value; } }
        [OffsetPosition(0, 7)]
        [Editable(true)]
        public DateTime CFCFinancialYearEnd { get { return this.cfcFinancialYearEnd; } set { this.cfcFinancialYearEnd = value; } }
        [OffsetPosition(0, 8)]
        [Editable(true)]
        public string CountryOfEffectiveManagement { get { return this.countryOfEffectiveManagement; } set { this.countryOfEffectiveManagement = value; } }
        [OffsetPosition(0, 9)]
        [Editable(true)]
        public string CountryOfIncorporation { get { return this.countryOfIncorporation; } set { this.countryOfIncorporation = value; } }
        [OffsetPosition(0, 10)]
        [Editable(true)]
        public string PrimaryActivity { get { return this.primaryActivity; } set { this.primaryActivity = value; } }
        [OffsetPosition(0, 11)]
        [Editable(true)]
        public int NumberOfEmployees { get { return this.numberOfEmployees; } set { this.numberOfEmployees = value; } }
        /// <summary>
        /// A decimal with no converter, and not marked editable, unlike the descriptive text fields
        /// above it.
        /// </summary>
        [OffsetPosition(0, 12)]
        public decimal NetProfit { get { return this.netProfit; } set { this.netProfit = value; } }
        [OffsetPosition(0, 13)]
        [ReportingTypeConverter(typeof(BooleanToYNConverter))]
        [Editable(true)]
        public bool ProtectedCellCompany { get { return this.protectedCellCompany; } set { this.protectedCellCompany = value; } }
        [OffsetPosition(0, 14)]
        [ReportingTypeConverter(typeof(BooleanToYNConverter))]
        [Editable(true)]
        public bool TaxableAsPartOfAGroupTaxation { get { return this.taxableAsPartOfAGroupTaxation; } set { this.taxableAsPartOfAGroupTaxation = value; } }
        [OffsetPosition(0, 15)]
        public decimal ImputedNetIncome { get { return this.imputedNetIncome; } set { this.imputedNetIncome = value; } }
        [OffsetPosition(0, 16)]
        public decimal ForeignTaxCreditClaimed { get { return this.foreignTaxCreditClaimed; } set { this.foreignTaxCreditClaimed = value; } }
        [OffsetPosition(0, 17)]
        public decimal PortionOfNetIncomeAttributableToFBE { get { return this.portionOfNetIncomeAttributableToFBE; } set { this.portionOfNetIncomeAttributableToFBE = value; } }
        /// <summary>
        /// FBEExemption and HighTaxExemption share the Y/N converter with their neighbours but,
        /// unlike them, are not marked editable.
        /// </summary>
        [OffsetPosition(0, 18)]
        [ReportingTypeConverter(typeof(BooleanToYNConverter))]
        public bool FBEExemption { get { return this.fbeExemption; } set { this.fbeExemption = value; } }
        [OffsetPosition(0, 19)]
        [ReportingTypeConverter(typeof(BooleanToYNConverter))]
        public bool HighTaxExemption { get { return this.highTaxExemption; } set { this.highTaxExemption = value; } }
        [OffsetPosition(0, 20)]
        [ReportingTypeConverter(typeof(BooleanToYNConverter))]
        [Editable(true)]
        public bool ParticipationRightsExcluded { get { return this.participationRightsExcluded; } set { this.participationRightsExcluded = value; } }
        /// <summary>
        /// Eight income flags (offsets 21 to 28) followed by five exemption flags (offsets 29 to
        /// 33) all use the same converter. Each flag is independent, and nothing in this class
        /// stops several of them from being true at once.
        /// </summary>
        [OffsetPosition(0, 21)]
        [ReportingTypeConverter(typeof(BooleanToXConverter))]
        public bool Section9D9AaiIncome { get { return this.section9D9AaiIncome; } set { this.section9D9AaiIncome = value; } }
        [OffsetPosition(0, 22)]
        [ReportingTypeConverter(typeof(BooleanToXConverter))]
        public bool Section9D9AaiAIncome { get { return this.section9D9AaiAIncome; } set { this.section9D9AaiAIncome = value; } }
        [OffsetPosition(0, 23)]
        [ReportingTypeConverter(typeof(BooleanToXConverter))]
        public bool Section9D9AaiiIncome { get { return this.section9D9AaiiIncome; } set { this.section9D9AaiiIncome = value; } }
        [OffsetPosition(0, 24)]
        [ReportingTypeConverter(typeof(BooleanToXConverter))]
        public bool Section9D9AaiiiIncome { get { return this.section9D9AaiiiIncome; } set { this.section9D9AaiiiIncome = value; } }
        [OffsetPosition(0, 25)]
        [ReportingTypeConverter(typeof(BooleanToXConverter))]
        public bool Section9D9AaivIncome { get { return this.section9D9AaivIncome; } set { this.section9D9AaivIncome = value; } }
        [OffsetPosition(0, 26)]
        [ReportingTypeConverter(typeof(BooleanToXConverter))]
        public bool Section9D9AavIncome { get { return this.section9D9AavIncome; } set { this.section9D9AavIncome = value; } }
        [OffsetPosition(0, 27)]
        [ReportingTypeConverter(typeof(BooleanToXConverter))]
        public bool Section9D9AaviIncome { get { return this.section9D9AaviIncome; } set { this.section9D9AaviIncome = value; } }
        [OffsetPosition(0, 28)]
        [ReportingTypeConverter(typeof(BooleanToXConverter))]
        public bool Section9D9AaviiIncome { get { return this.section9D9AaviiIncome; } set { this.section9D9AaviiIncome = value; } }
        /// <summary>
        /// The space before the parentheses in these three attributes has no effect, because C#
        /// ignores whitespace there.
        /// </summary>
        [OffsetPosition (0, 29)]
        [ReportingTypeConverter (typeof (BooleanToXConverter))]
        public bool Section9D9cExemption { get { return this.section9D9cExemption; } set { this.section9D9cExemption = value; } }
        [OffsetPosition (0, 30)]
        [ReportingTypeConverter (typeof (BooleanToXConverter))]
        public bool Section9D9eExemption { get { return this.section9D9eExemption; } set { this.section9D9eExemption = value; } }
        [OffsetPosition (0, 31)]
        [ReportingTypeConverter (typeof (BooleanToXConverter))]
        public bool Section9D9fExemption { get { return this.section9D9fExemption; } set { this.section9D9fExemption = value; } }
        [OffsetPosition(0, 32)]
        [ReportingTypeConverter(typeof(BooleanToXConverter))]
        public bool Section9D9fAExemption { get { return this.section9D9fAExemption; } set { this.section9D9fAExemption = value; } }
        [OffsetPosition(0, 33)]
        [ReportingTypeConverter(typeof(BooleanToXConverter))]
        public bool Section9D9fBExemption { get { return this.section9D9fBExemption; } set { this.section9D9fBExemption = value; } }

#region Backing Fields

        /// <summary>
        /// The only readonly field, assigned solely in the constructor. Every other field has a
        /// public setter.
        /// </summary>
        private readonly int controlledForeignCompanyId;
        private int cfcNo;
        private string registeredName;
        private string registeredAddress;
        private string physicalAddress;
        private string contactEmail;
        private string contactPhoneNumber;
        private string foreignTaxReference;
        private DateTime cfcFinancialYearEnd;
        private string countryOfEffectiveManagement;
        private string countryOfIncorporation;
        private string primaryActivity;
        private int numberOfEmployees;
        private decimal netProfit;
        private bool protectedCellCompany;
        private bool taxableAsPartOfAGroupTaxation;
        private decimal imputedNetIncome;
        private decimal foreignTaxCreditClaimed;
        private decimal portionOfNetIncomeAttributableToFBE;
        private bool fbeExemption;
        private bool highTaxExemption;
        private bool participationRightsExcluded;
        private bool section9D9AaiIncome;
        private bool section9D9AaiAIncome;
        private bool section9D9AaiiIncome;
        private bool section9D9AaiiiIncome;
        private bool section9D9AaivIncome;
        private bool section9D9AavIncome;
        private bool section9D9AaviIncome;
        private bool section9D9AaviiIncome;
        private bool section9D9cExemption;
        private bool section9D9eExemption;
        private bool section9D9fExemption;
        private bool section9D9fAExemption;
        private bool section9D9fBExemption;

#endregion
        /// <summary>
        /// This is the only constructor, so the class has no parameterless one. Any code that
        /// creates records, including reflection-based creation, must pass the company identifier.
        /// No range check is made on the value.
        /// </summary>
        public IT10BRecord(int controlledForeignCompanyId)
        {
            this.controlledForeignCompanyId = controlledForeignCompanyId;
        }
        
#region Tracing
        /// <summary>
        /// A static logger, created once for the type and shared by all instances.
        /// </summary>
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter log = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(IT10BRecord));
#endregion
    }
}
