/*
 * Presents a company record for editing in a property grid: the constructor copies values from a
 * Company and the start date of its first TaxYear, and the attributes on each property set the
 * grid's category, label, help text, visibility and custom editor. Acquisition and disposal dates
 * are held as "yyyy/MM/dd" strings so their setters can reject any other text, with an empty
 * string meaning no date. The UseCBC setter clears IncorporatedIn when switched off, so the
 * constructor must assign UseCBC before IncorporatedIn.
 */
namespace RenveFen.Helpers.PropertyEditor;

using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using Data;
using Utilities;

public class CompanyUI
{
	// Fields.
	private int _companyid;
	private string _companyname = string.Empty;
	private bool _isforconsolidation;
	private bool _isforeign;
	private bool _isdivision;
	private string _acquisitiondate = string.Empty;
	private string _disposaldate = string.Empty;
	/// <summary>
	/// Starts at 100 but is always replaced by the company's own percentage in the constructor.
	/// </summary>
	private decimal _inclusionpercentage = 100;
	private string _companyReference;
	private string _groups;
	private DateTime? _firsttaxyearstart;
	private bool _usecbc;
	private string _taxjurisdiction;
	private string _incorporatedin;
	private string _classifiertemplate;
	private bool _useroyalty;

	[Description("This is a required field.")]
	[Category("Details")]
	[DisplayName("Company ID")]
	[Browsable(false)]
	[ReadOnly(true)]
	public int CompanyID
	{
		get {
			return this._companyid;
		}

		set {
			this._companyid = value;
		}
	}

	[Description("This is a required field.")]
	[Category("Details")]
	[DisplayName("Company Name")]
	public string CompanyName
	{
		get {
			return this._companyname;
		}

		set {
			this._companyname = value;
		}
	}

	[Description("Is this company a consolidation company?")]
	[Category("Details")]
	[DefaultValue(false)]
	[DisplayName("Is Consolidation Company")]
	public bool IsForConsolidation
	{
		get {
			return this._isforconsolidation;
		}

		set {
			this._isforconsolidation = value;
		}
	}

	[Description("Is this company a foreign company?")]
	[Category("Details")]
	[DefaultValue(false)]
	[DisplayName("Is Foreign")]
	public bool IsForeign
	{
		get {
			return this._isforeign;
		}

		set {
			this._isforeign = value;
		}
	}

	[Description("Is this company a division?")]
	[Category("Details")]
	[DefaultValue(false)]
	[DisplayName("Is Division")]
	public bool IsDivision
	{
		get {
			return this._isdivision;
		}

		set {
			this._isdivision = value;
		}
	}

	[Editor(typeof(NullDateEditor), typeof(UITypeEditor))]
	[Description("This field may be blank.")]
	[Category("Details")]
	[DisplayName("Acquisition Date")]
	public string AcquisitionDate
	{
		get {
			return this._acquisitiondate;
		}

		set {
			// Null or empty is stored as-is to mean no date; any other text must match the pattern
			// exactly or the setter throws FormatException and leaves the old value in place. For
			// example "2021/03/01" is accepted, while "2021-03-01" and "2021/3/1" are rejected.
			if (!string.IsNullOrEmpty(value)) {
				if (!DateTime.TryParseExact(value, "yyyy/MM/dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsedDate)) {
					throw new FormatException("Invalid date format.");
				}
			}

			this._acquisitiondate = value;
		}
	}

	[Editor(typeof(NullDateEditor), typeof(UITypeEditor))]
	[Description("This field may be blank.")]
	[Category("Details")]
	[DisplayName("Disposal Date")]
	public string DisposalDate
	{
		get {
			return this._disposaldate;
		}

		set {
			if (!string.IsNullOrEmpty(value)) {
				// Same rule as AcquisitionDate: blank means no disposal date, and anything else
				// must be an exact "yyyy/MM/dd" date.
				if (!DateTime.TryParseExact(value, "yyyy/MM/dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsedDate)) {
					throw new FormatException("Invalid date format.");
				}
			}

			this._disposaldate = value;
		}
	}

	[Editor(typeof(GroupEditor), typeof(UITypeEditor))]
	[Category("Details")]
	[TypeConverter(typeof(ReadOnlyTypeConverter))]
	public string Groups
	{
		get {
			return this._groups;
		}

		set {
			this._groups = value;
		}
	}

	[Editor(typeof(NullDateEditor), typeof(UITypeEditor))]
	[Description("This is a private field.")]
	[Category("Details")]
	[DisplayName("First Tax Year Starts On")]
	[Browsable(false)]
	public DateTime? FirstTaxYearStart
	{
		get {
			return this._firsttaxyearstart;
		}

		set {
			// Keeps only the calendar date, so 2020/07/01 14:30 is stored as 2020/07/01 00:00;
			// null stays null.
			this._firsttaxyearstart = value?.Date;
		}
	}

	[Description("Percentage of company to include in group reports")]
	[Category("Details")]
	[DefaultValue(false)]
	[DisplayName("Inclusion Percentage")]
	public decimal InclusionPercentage
	{
		get {
			return this._inclusionpercentage;
		}

		set {
			this._inclusionpercentage = value;
		}
	}

	[Description("Company Reference")]
	[Category("Details")]
	[DefaultValue(false)]
	[DisplayName("Company Reference")]
	public string CompanyReference
	{
		get {
			return this._companyReference;
		}

		set {
			this._companyReference = value;
		}
	}

	[Description("Can country-by-country data be captured for this company?")]
	[Category("Details")]
	[DefaultValue(false)]
	[DisplayName("Use CbCR")]
	public bool UseCBC
	{
		get {
			return this._usecbc;
		}

		set {
			this._usecbc = value;
			// Switching CbCR off wipes the country of incorporation. Switching it back on does not
			// restore the old value.
			if (!this._usecbc) {
				this._incorporatedin = string.Empty;
			}
		}
	}

	[Editor(typeof(CountryEditor), typeof(UITypeEditor))]
	[Category("Details")]
	[DisplayName("Tax Jurisdiction")]
	[TypeConverter(typeof(ReadOnlyTypeConverter))]
	public string TaxJurisdiction
	{
		get {
			return this._taxjurisdiction;
		}

		set {
			this._taxjurisdiction = value;
		}
	}

	[Editor(typeof(CountryEditor), typeof(UITypeEditor))]
	[Category("Details")]
	[DisplayName("Country of Incorporation")]
	[TypeConverter(typeof(ReadOnlyTypeConverter))]
	public string IncorporatedIn
	{
		get {
			return this._incorporatedin;
		}

		set {
			this._incorporatedin = value;
		}
	}

	[Editor(typeof(ClassifierTemplateEditor), typeof(UITypeEditor))]
	[Category("Details")]
	[DisplayName("Classifier Template")]
	[TypeConverter(typeof(ReadOnlyTypeConverter))]
	public string ClassifierTemplate
	{
		get {
			return this._classifiertemplate;
		}

		set {
			this._classifiertemplate = value;
		}
	}

	[Description("Are royalties calculated for this company?")]
	[Category("Details")]
	[DefaultValue(false)]
	[DisplayName("Use Royalty")]
	public bool UseRoyalty
	{
		get {
			return this._useroyalty;
		}

		set {
			this._useroyalty = value;
		}
	}

	public CompanyUI(Company company, string groups, TaxYear firstTaxYear)
	{
		// Copy the company record into the screen fields.
		this.CompanyID = company.ID;
		this.CompanyName = company.Name;
		this.IsForConsolidation = company.IsForConsolidation;
		this.IsForeign = company.IsForeign;
		this.IsDivision = company.IsDivision;
		// Written with the invariant culture and the same pattern the setter checks, so a stored
		// date always passes validation. A missing date becomes an empty string instead of
		// reaching the setter as null.
		this.AcquisitionDate = company.AcquisitionDate == null ? string.Empty : company.AcquisitionDate.Value.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
		this.DisposalDate = company.DisposalDate == null ? string.Empty : company.DisposalDate.Value.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
		this.Groups = groups;
		this.FirstTaxYearStart = firstTaxYear.StartDate;
		this.InclusionPercentage = company.InclusionPercentage;
		this.CompanyReference = company.CompanyReference;
		// Must run before IncorporatedIn is assigned. If it ran after, a company with UseCBC false
		// would have its copied IncorporatedIn value cleared, and the result would depend on
		// assignment order.
		this.UseCBC = company.UseCBC;
		this.TaxJurisdiction = company.TaxJurisdiction;
		this.IncorporatedIn = company.IncorporatedIn;
		this.ClassifierTemplate = company.ClassifierTemplate;
		this.UseRoyalty = company.UseRoyalty;
	}
}
