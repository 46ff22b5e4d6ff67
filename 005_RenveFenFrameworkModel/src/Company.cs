/*
 * Defines the company record as a plain class. Its attributes drive validation, display labels and
 * key selection, and its collections and references link it to related records such as tax years,
 * headers, workbooks and users. The constructor fills in defaults and empty collections, so a new
 * instance can be filled and saved without null checks. ToString gives a one-line summary, and Id
 * exposes the key through IIdItem so generic code can read it without knowing the type.
 */
namespace RenveFen.Framework.Model
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using RenveFen.Framework.Model.Custom.CarbonX;

    public class Company : IIdItem
    {
/// <summary>
/// Key with Column(Order = 1) makes CompanyID the sole key; the order only matters when a key spans
/// several columns.
/// </summary>
[Key][Column(Order = 1)][Required][Display(Name = "Company ID")]public int CompanyID {get;set;}
/// <summary>
/// AllowEmptyStrings = true lets validation accept "" but still reject null. MaxLength and
/// StringLength carry the same 300 limit, one for the schema and one for validation.
/// </summary>
[MaxLength(300)][StringLength(300)][Required(AllowEmptyStrings = true)][Display(Name = "Company name")]public string CompanyName {get;set;}
/// <summary>
/// Required on value types such as bool, int, decimal and DateTime never fails validation, because
/// they cannot be null. The real starting values come from the constructor.
/// </summary>
[Required][Display(Name = "Is for consolidation")]public bool IsForConsolidation {get;set;}
[Required][Display(Name = "Is foreign")]public bool IsForeign {get;set;}
[Required][Display(Name = "Is division")]public bool IsDivision {get;set;}
/// <summary>
/// Both dates are nullable, so a company with no acquisition or disposal date holds null here
/// rather than a placeholder date.
/// </summary>
[Display(Name = "Acquisition date")]public Nullable<System.DateTime> AcquisitionDate {get;set;}
[Display(Name = "Disposal date")]public Nullable<System.DateTime> DisposalDate {get;set;}
[Required][Display(Name = "Inclusion percentage")]public decimal InclusionPercentage {get;set;}
[MaxLength(250)][StringLength(250)][Display(Name = "Company reference")]public string CompanyReference {get;set;}
[Required][Display(Name = "Use cbc")]public bool UseCBC {get;set;}
[Display(Name = "Tax jurisdiction ID")]public Nullable<int> TaxJurisdictionID {get;set;}
[Display(Name = "Incorporated in ID")]public Nullable<int> IncorporatedInID {get;set;}
[Display(Name = "Classifier template ID")]public Nullable<int> ClassifierTemplateID {get;set;}
[Required][Display(Name = "Use royalty")]public bool UseRoyalty {get;set;}
[Required][Display(Name = "Created by user ID")]public int CreatedByUserID {get;set;}
[Required][Display(Name = "Date created")]public System.DateTime DateCreated {get;set;}
[Required][Display(Name = "Modified by user ID")]public int ModifiedByUserID {get;set;}
[Required][Display(Name = "Date modified")]public System.DateTime DateModified {get;set;}
[Required][Display(Name = "Active")]public bool Active {get;set;}
[Required][Display(Name = "Reviewer calculation editable")]public bool ReviewerCalculationEditable {get;set;}
[Required][Display(Name = "Approver calculation editable")]public bool ApproverCalculationEditable {get;set;}
[Required][Display(Name = "Include review stage")]public bool IncludeReviewStage {get;set;}
[MaxLength(50)][StringLength(50)][Display(Name = "Company registration number")]public string CompanyRegistrationNumber {get;set;}
[Display(Name = "Data provider ID")]public Nullable<int> DataProviderId {get;set;}

/// <summary>
/// These collections are not virtual, so Entity Framework cannot lazy-load them. They stay empty
/// until filled by Include, by relationship fix-up, or by code.
/// </summary>
public ICollection<AddressBook> AddressBook {get;set;}
public ICollection<CalcHeader> CalcHeader {get;set;}
public ICollection<CalculationTemplate> CalculationTemplate {get;set;}
public ICollection<carbonx_CompanyYear> carbonx_CompanyYear {get;set;}
public ICollection<carbonx_Facility> carbonx_Facility {get;set;}
public ICollection<CompanyBusinessActivity> CompanyBusinessActivity {get;set;}
public ICollection<CompanyCurrency> CompanyCurrency {get;set;}
public ICollection<CompanyGroup> CompanyGroup {get;set;}
public ICollection<CompanyIncomeCategory> CompanyIncomeCategory {get;set;}
public ICollection<CompanyJournal> CompanyJournal {get;set;}
public ICollection<CompanyUserGroup> CompanyUserGroup {get;set;}
public ICollection<Contact> Contact {get;set;}
/// <summary>
/// There are two collections of the same type, so each must be mapped to a different relationship
/// on ControlledForeignCompany.
/// </summary>
public ICollection<ControlledForeignCompany> ControlledForeignCompany_LinkedForeignCompanyId {get;set;}
public ICollection<ControlledForeignCompany> ControlledForeignCompany_ParentCompanyId {get;set;}
public ICollection<DDTHeader> DDTHeader {get;set;}
public ICollection<DISBSHeader> DISBSHeader {get;set;}
public ICollection<GLRHeader> GLRHeader {get;set;}
public ICollection<Group> Group {get;set;}
public ICollection<GroupCompanyOrder> GroupCompanyOrder {get;set;}
public ICollection<ITLHeader> ITLHeader {get;set;}
public ICollection<ITLOBHeader> ITLOBHeader {get;set;}
public ICollection<MergedReport> MergedReport {get;set;}
public ICollection<MergedReportClassifier> MergedReportClassifier {get;set;}
public ICollection<ProvCTCItem> ProvCTCItem {get;set;}
public ICollection<ProvRTCItem> ProvRTCItem {get;set;}
public ICollection<ProvTaxYear> ProvTaxYear {get;set;}
public ICollection<RTLHeader> RTLHeader {get;set;}
public ICollection<RTLOBHeader> RTLOBHeader {get;set;}
public ICollection<TaxYear> TaxYear {get;set;}
public ICollection<TRYear> TRYear {get;set;}
public ICollection<Workbook> Workbook {get;set;}
/// <summary>
/// The single references are likewise not virtual. They stay null until loaded, even when the
/// matching ID property holds a value.
/// </summary>
public carbonx_DataProvider carbonx_DataProvider {get; set;}
public ClassifierTemplate ClassifierTemplate {get; set;}
public CountryCode IncorporatedIn {get; set;}
public CountryCode TaxJurisdiction {get; set;}
public User CreatedByUser {get; set;}
public User ModifiedByUser {get; set;}

public Company()
{
    this.IsForConsolidation = false;
    this.IsForeign = false;
    this.IsDivision = false;
    // Starts at 100. No range is enforced here, so any decimal a caller sets is kept.
    this.InclusionPercentage = 100;
    // Defaults to the string "0" rather than null, so ToString shows "(0)" for a company whose
    // reference was never set.
    this.CompanyReference = "0";
    this.UseCBC = false;
    this.UseRoyalty = false;
    // Both timestamps come from DateTime.Now in local time, read in two separate calls, so they
    // can differ by a few ticks. Callers that need them equal must set them.
    this.DateCreated = DateTime.Now;
    this.DateModified = DateTime.Now;
    // A new company starts active. Both editable flags start true, while the review stage starts
    // off.
    this.Active = true;
    this.ReviewerCalculationEditable = true;
    this.ApproverCalculationEditable = true;
    this.IncludeReviewStage = false;
    // Each navigation collection starts as its own empty List, so callers can Add to it at once
    // and no two instances share a list.
    this.AddressBook = new List<AddressBook>();
    this.carbonx_CompanyYear = new List<carbonx_CompanyYear>();
    this.Contact = new List<Contact>();
    this.ControlledForeignCompany_LinkedForeignCompanyId = new List<ControlledForeignCompany>();
    this.ControlledForeignCompany_ParentCompanyId = new List<ControlledForeignCompany>();
    this.carbonx_Facility = new List<carbonx_Facility>();
    this.CalcHeader = new List<CalcHeader>();
    this.CalculationTemplate = new List<CalculationTemplate>();
    this.CompanyBusinessActivity = new List<CompanyBusinessActivity>();
    this.CompanyCurrency = new List<CompanyCurrency>();
    this.CompanyGroup = new List<CompanyGroup>();
    this.CompanyIncomeCategory = new List<CompanyIncomeCategory>();
    this.CompanyJournal = new List<CompanyJournal>();
    this.CompanyUserGroup = new List<CompanyUserGroup>();
    this.DDTHeader = new List<DDTHeader>();
    this.DISBSHeader = new List<DISBSHeader>();
    this.GLRHeader = new List<GLRHeader>();
    this.Group = new List<Group>();
    this.GroupCompanyOrder = new List<GroupCompanyOrder>();
    this.ITLHeader = new List<ITLHeader>();
    this.ITLOBHeader = new List<ITLOBHeader>();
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

public override string ToString()
{
    // Formats with the invariant culture: bools print as True or False, and a null name or
    // reference prints as empty. With the defaults, a company named A gives "A (0), Consolidation:
    // False, Foreign: False, Division: False".
    return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} ({1}), Consolidation: {2}, Foreign: {3}, Division: {4}",
                                         this.CompanyName, 
                                         this.CompanyReference, 
                                         this.IsForConsolidation, 
                                         this.IsForeign, 
                                         this.IsDivision);
}

		/// <summary>
		/// Read-only and always equal to CompanyID, so setting CompanyID changes Id too.
		/// </summary>
		public int Id => CompanyID;
    }
}
