/*
 * Defines the persisted company record. Data-annotation attributes give each column its key,
 * length limits, required flags and display labels. The constructor fills in defaults, stamps the
 * timestamps and starts each navigation collection as an empty list. `Id` exposes `CompanyID`
 * through `IIdItem`, and `GroupOverviewDisplayText` falls back to the company name until a caller
 * overrides it. `ToString` condenses the name, reference and three flags into one diagnostic line.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using RenveFen.Data;
using RenveFen.Framework.Model.Custom.CarbonX;

using RenveFen.Utilities;

namespace RenveFen.Framework.Model.Entities;

public class Company : ModifiedFieldsWithActiveBaseObject, IIdItem
{
    private readonly DateTime _IsDivisionEffectiveDate = new DateTime(2025, 2, 1);
    /// <summary>
    /// Sets defaults on a new instance: all three classification flags false, full inclusion, the
    /// feature and review toggles, both enum methods, and active. Properties not assigned here keep
    /// CLR defaults, so `CompanyID` is 0 and `CompanyName` is null until set.
    /// </summary>
    public Company() {
      IsForConsolidation = false;
      IsForeign = false;
      IsDivision = false;
      // The default is the decimal 100, not 1.
      InclusionPercentage = 100m;
      // The reference is stored as text, so the default is the string "0". `ToString` shows it in
      // brackets, for example "X (0)".
      CompanyReference = "0";
      UseCBC = false;
      UseRoyalty = false;
      // Uses local time, not UTC. The two separate `DateTime.Now` calls can differ by a few ticks.
      DateCreated = DateTime.Now;
      DateModified = DateTime.Now;
      Active = true;
      ReviewerCalculationEditable = true;
      ApproverCalculationEditable = true;
      IncludeReviewStage = false;
      AssessableLossBroughtForwardInputMethod = AssessableLossBroughtForwardInputMethod.PerCompany;
      RoyaltyCapexRingFencingMethod = RoyaltyCapexRingFencingMethod.RingFenced;
      // Each of the 32 collection properties below starts as an empty `List`, so a caller can
      // `Add` to a new company without a null check. A public setter can still replace one with
      // null later.
      this.AddressBook = new List<AddressBook>();
      this.carbonx_CompanyYear = new List<carbonx_CompanyYear>();
      this.Contact = new List<Contact>();
      ControlledForeignCompany_LinkedForeignCompanyId = new List<ControlledForeignCompany>();
      ControlledForeignCompany_ParentCompanyId = new List<ControlledForeignCompany>();
      this.carbonx_Facility = new List<carbonx_Facility>();
      this.CalcHeader = new List<CalcHeader>();
      this.CalculationTemplate = new List<CalculationTemplate>();
      this.CompanyBusinessActivity = new List<CompanyBusinessActivity>();
      this.CompanyCurrency = new List<CompanyCurrency>();
      this.CompanyGroup = new List<CompanyGroup>();
      this.CompanyIncomeCategory = new List<CompanyIncomeCategory>();
      this.CompanyJournal = new List<CompanyJournal>();
      this.CompanyUserGroup = new List<CompanyUserGroup>();
      this.UserCompanyAccess = new List<UserCompanyAccess>();
      this.DDTHeader = new List<DDTHeader>();
      this.DISBSHeader = new List<DISBSHeader>();
      this.GLRHeader = new List<GLRHeader>();
      this.Group = new List<Group>();
      this.GroupCompanyOrder = new List<GroupCompanyOrder>();
      this.CTLHeader = new List<CTLHeader>();
      this.CTLOBHeader = new List<CTLOBHeader>();
      this.MergedReport = new List<MergedReport>();
      this.MergedReportClassifier = new List<MergedReportClassifier>();
      this.ProvCTCItem = new List<ProvCTCItem>();
      this.ProvRTCItem = new List<ProvRTCItem>();
      this.ProvTaxYear = new List<ProvTaxYear>();
      this.RTLHeader = new List<RTLHeader>();
      this.RTLOBHeader = new List<RTLOBHeader>();
      this.TaxYear = new List<TaxYear>();
      this.TRYear = new List<TRYear>();
      this.Workbook = new List<Workbook>();
       }
	/// <summary>
	/// This is the single key column. `Required` on a non-nullable `int` never fails validation,
	/// because 0 is a valid value.
	/// </summary>
	[Key, Column (Order = 1)]
	[Required]
	[Display(Name = "Company ID")]
	public int CompanyID { get; set; }

	/// <summary>
	/// `MaxLength` sizes the column and `StringLength` enforces the same 300 limit during
	/// validation. `AllowEmptyStrings = true` lets "" pass while null still fails.
	/// </summary>
	[MaxLength (300)]
	[StringLength (300)]
	[Required(AllowEmptyStrings = true)]
	[Display(Name = "Company name")]
	public string CompanyName { get; set; }

	[Required]
	[Display(Name = "Is for consolidation")]
	public bool IsForConsolidation { get; set; }

	[Required]
	[Display(Name = "Is foreign")]
	public bool IsForeign { get; set; }

	[Required]
	[Display(Name = "Is division")]
	public bool IsDivision { get; set; }

	[Display(Name = "Acquisition date")]
	public DateTime? AcquisitionDate { get; set; }

	[Display(Name = "Disposal date")]
	public DateTime? DisposalDate { get; set; }

	/// <summary>
	/// This is a non-nullable `DateTime` that the constructor does not set, so a new company holds
	/// `DateTime.MinValue` until it is assigned.
	/// </summary>
	[Required]
	[Display(Name = "Date in which it started yielding taxable capital")]
	public DateTime DateInWhichItStartedYieldingTaxableCapital { get; set; }

	[Display(Name = "Business is closed on")]
	public DateTime? BusinessIsClosedOn { get; set; }

	/// <summary>
	/// This is a `decimal`, so percentage arithmetic avoids binary rounding. No range check is
	/// declared here.
	/// </summary>
	[Required]
	[Display(Name = "Inclusion percentage")]
	public decimal InclusionPercentage { get; set; }

	[MaxLength (250)]
	[StringLength (250)]
	[Display(Name = "Company reference")]
	public string CompanyReference { get; set; }

	[Required]
	[Display(Name = "Use cbc")]
	public bool UseCBC { get; set; }

	/// <summary>
	/// Nullable, so a company may have no jurisdiction. By name it pairs with the `TaxJurisdiction`
	/// navigation further down, just as `IncorporatedInID` pairs with `IncorporatedIn` and
	/// `ClassifierTemplateID` with `ClassifierTemplate`.
	/// </summary>
	[Display(Name = "Tax jurisdiction ID")]
	public int? TaxJurisdictionID { get; set; }

	[Display(Name = "Incorporated in ID")]
	public int? IncorporatedInID { get; set; }

	[Display(Name = "Classifier template ID")]
	public int? ClassifierTemplateID { get; set; }

	[Required]
	[Display(Name = "Use royalty")]
	public bool UseRoyalty { get; set; }

	[Required]
	[Display(Name = "Reviewer calculation editable")]
	public bool ReviewerCalculationEditable { get; set; }

	[Required]
	[Display(Name = "Approver calculation editable")]
	public bool ApproverCalculationEditable { get; set; }

	[Required]
	[Display(Name = "Include review stage")]
	public bool IncludeReviewStage { get; set; }

	[MaxLength (50)]
	[StringLength (50)]
	[Display(Name = "Company registration number")]
	public string CompanyRegistrationNumber { get; set; }

	[Display(Name = "Data provider ID")]
	public int? DataProviderId { get; set; }

	/// <summary>
	/// Both enum columns are marked `Required`. The constructor sets them to `PerCompany` and
	/// `RingFenced` so they never sit at an unintended default.
	/// </summary>
	[Required]
	[Display(Name = "Assessable loss brought forward input method")]
	public AssessableLossBroughtForwardInputMethod AssessableLossBroughtForwardInputMethod { get; set; }

	[Required]
	[Display(Name = "Royalty capex ring fencing method")]
	public RoyaltyCapexRingFencingMethod RoyaltyCapexRingFencingMethod { get; set; }

    /// <summary>
    /// A single related record, not a collection. It is null unless loaded or assigned, so callers
    /// must check before using its `IsDivision` method.
    /// </summary>
    public CompanyDivisionEffectiveInfo CompanyDivisionEffectiveInfo { get; set; }

	public ICollection<AddressBook> AddressBook { get; set; }
	public ICollection<CalcHeader> CalcHeader { get; set; }
	public ICollection<CalculationTemplate> CalculationTemplate { get; set; }
	public ICollection<carbonx_CompanyYear> carbonx_CompanyYear { get; set; }
	public ICollection<carbonx_Facility> carbonx_Facility { get; set; }
	public ICollection<CompanyBusinessActivity> CompanyBusinessActivity { get; set; }
	public ICollection<CompanyCurrency> CompanyCurrency { get; set; }
	public ICollection<CompanyGroup> CompanyGroup { get; set; }
	public ICollection<CompanyIncomeCategory> CompanyIncomeCategory { get; set; }
	public ICollection<CompanyJournal> CompanyJournal { get; set; }
	public ICollection<CompanyUserGroup> CompanyUserGroup { get; set; }
	public ICollection<UserCompanyAccess> UserCompanyAccess { get; set; }
	public ICollection<Contact> Contact { get; set; }
	/// <summary>
	/// Two collections of the same type; the suffix on each name tells which foreign key on
	/// `ControlledForeignCompany` points at this company. A company can therefore appear as the
	/// linked foreign company in one set and as the parent in the other.
	/// </summary>
	public ICollection<ControlledForeignCompany> ControlledForeignCompany_LinkedForeignCompanyId { get; set; }
	public ICollection<ControlledForeignCompany> ControlledForeignCompany_ParentCompanyId { get; set; }
	public ICollection<DDTHeader> DDTHeader { get; set; }
	public ICollection<DISBSHeader> DISBSHeader { get; set; }
	public ICollection<GLRHeader> GLRHeader { get; set; }
	public ICollection<Group> Group { get; set; }
	public ICollection<GroupCompanyOrder> GroupCompanyOrder { get; set; }
	public ICollection<CTLHeader> CTLHeader { get; set; }
	public ICollection<CTLOBHeader> CTLOBHeader { get; set; }
	public ICollection<MergedReport> MergedReport { get; set; }
	public ICollection<MergedReportClassifier> MergedReportClassifier { get; set; }
	public ICollection<ProvCTCItem> ProvCTCItem { get; set; }
	public ICollection<ProvRTCItem> ProvRTCItem { get; set; }
	public ICollection<ProvTaxYear> ProvTaxYear { get; set; }
	public ICollection<RTLHeader> RTLHeader { get; set; }
	public ICollection<RTLOBHeader> RTLOBHeader { get; set; }
	public ICollection<TaxYear> TaxYear { get; set; }
	public ICollection<TRYear> TRYear { get; set; }
	public ICollection<Workbook> Workbook { get; set; }

	public carbonx_DataProvider carbonx_DataProvider { get; set; }

	public ClassifierTemplate ClassifierTemplate { get; set; }

	public CountryCode IncorporatedIn { get; set; }

	public CountryCode TaxJurisdiction { get; set; }

    public bool? IsDivisionLastCheck { get; private set; }

    /// <summary>
    /// Read-only alias that satisfies `IIdItem`. The value can only change through `CompanyID`.
    /// </summary>
    public int Id { get { return CompanyID; } }

    private string _groupOverviewDisplayText;

    /// <summary>
    /// The getter returns the stored override when it is non-null, otherwise `CompanyName`. Because
    /// `??` tests only for null, an empty string override is returned as "", and setting null
    /// restores the fallback.
    /// </summary>
    public string GroupOverviewDisplayText
    {
        get { return _groupOverviewDisplayText ?? CompanyName; }
        set { _groupOverviewDisplayText = value; }
    }

    /// <summary>
    /// Formats with the invariant culture, so booleans print as True/False in every locale. For
    /// example: "X (0), Consolidation: False, Foreign: False, Division: False".
    /// </summary>
    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, "{0} ({1}), Consolidation: {2}, Foreign: {3}, Division: {4}", CompanyName, CompanyReference, IsForConsolidation, IsForeign, IsDivision);
    }
}
