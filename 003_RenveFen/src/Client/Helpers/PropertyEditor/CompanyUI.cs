/*
 * A property-grid model for one Company record. The constructor copies the company's fields, a
 * groups string and the first tax year's start date into properties, turning nullable dates into
 * "yyyy/MM/dd" strings. Attributes on each property set its grid category, label, visibility,
 * custom editor and converter. The _isLoading flag is true only while the constructor runs, so
 * UseRoyalty asks for confirmation only on later edits. UseRoyalty is the only property that
 * raises PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms;

using RenveFen.Data;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.PropertyEditor
{
	public class CompanyUI : INotifyPropertyChanged
	{
		private static LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(CompanyUI));

		private int _companyid;
		private string _companyname = string.Empty;
		private bool _isforconsolidation;
		private bool _isforeign;
		private bool _isdivision;
		private string _acquisitiondate = string.Empty;
		private string _disposaldate = string.Empty;
		private string _companyReference;
		/// <summary>
		/// Starts at 100, but the constructor always overwrites it with the company's value.
		/// </summary>
		private decimal _inclusionpercentage = 100;
		private bool _usecbc;
		private string _taxjurisdiction;
		private string _incorporatedin;
		private string _classifiertemplate;
		private bool _useroyalty;

		private string _groups;
		private DateTime? _firsttaxyearstart;

		/// <summary>
		/// Cleared as the last step of the constructor; setters that run during construction see
		/// true.
		/// </summary>
		private bool _isLoading = true;

		private AssessableLossBroughtForwardInputMethod _assessableLossBroughtForwardInputMethod;
		private RoyaltyCapexRingFencingMethod _royaltyCapexRingFencingMethod;

		/// <summary>
		/// Assignments go through the property setters, so their checks and side effects run here.
		/// UseCBC is assigned before IncorporatedIn: if UseCBC is false its setter empties the
		/// country, and the later IncorporatedIn assignment then restores the stored value.
		/// Swapping these two lines would lose that value.
		/// </summary>
		public CompanyUI(Company company, string groups, TaxYear firstTaxYear)
		{
			CompanyID = company.ID;
			CompanyName = company.Name;
			IsForConsolidation = company.IsForConsolidation;
			IsForeign = company.IsForeign;
			IsDivision = company.IsDivision;
			// Uses the same invariant "yyyy/MM/dd" pattern that the setter checks, so the value
			// always round-trips; for example 5 March 2021 becomes "2021/03/05". A missing date
			// becomes an empty string, which the setter accepts.
			AcquisitionDate = !company.AcquisitionDate.HasValue ? string.Empty : company.AcquisitionDate.Value.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
			DisposalDate = !company.DisposalDate.HasValue ? string.Empty : company.DisposalDate.Value.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
			Groups = groups;
			FirstTaxYearStart = firstTaxYear.StartDate;
			InclusionPercentage = company.InclusionPercentage;
			CompanyReference = company.CompanyReference;
			UseCBC = company.UseCBC;
			TaxJurisdiction = company.TaxJurisdiction;
			IncorporatedIn = company.IncorporatedIn;
			ClassifierTemplate = company.ClassifierTemplate;
			UseRoyalty = company.UseRoyalty;
			RoyaltyCapexRingFencingMethod = company.RoyaltyCapexRingFencingMethod;
			AssessableLossBroughtForwardInputMethod = company.AssessableLossBroughtForwardInputMethod;
			// Must come after the UseRoyalty assignment so that loading an enabled company does
			// not show the confirmation dialog.
			_isLoading = false;
		}

		/// <summary>
		/// Hidden from the grid and marked read-only; it carries the record's key.
		/// </summary>
		[Description("This is a required field."), Category("Details"), DisplayName("Company ID"), Browsable(false), ReadOnly(true)]
		public int CompanyID
		{
			get { return _companyid; }
			set { _companyid = value; }
		}
		[Description("This is a required field."), Category("Details"), DisplayName("Company Name")]
		public string CompanyName
		{
			get { return _companyname; }
			set { _companyname = value; }
		}
		[Description("Is this company a consolidation company?"), Category("Details"), DefaultValue(false), DisplayName("Is Consolidation Company")]
		public bool IsForConsolidation
		{
			get { return _isforconsolidation; }
			set { _isforconsolidation = value; }
		}
		[Description("Is this company a foreign company?"), Category("Details"), DefaultValue(false), DisplayName("Is Foreign")]
		public bool IsForeign
		{
			get { return _isforeign; }
			set { _isforeign = value; }
		}
		[Description("Is this company a division?"), Category("Details"), DefaultValue(false), DisplayName("Is Division")]
		public bool IsDivision
		{
			get { return _isdivision; }
			set { _isdivision = value; }
		}
		[Description("This field may be blank."), Category("Details"), DisplayName("Acquisition Date"), Editor(typeof(NullDateEditor), typeof(UITypeEditor))]
		public string AcquisitionDate
		{
			get { return _acquisitiondate; }
			set
			{
				// Check for valid date format
				DateTime a;
				// Null or empty means no date and is stored without a check.
				if (!string.IsNullOrEmpty(value))
				{
					// The text must match the pattern exactly with the invariant culture;
					// "2021-03-05" fails because of its separator. On failure the exception leaves
					// the previous value in place.
					if (!DateTime.TryParseExact(value, "yyyy/MM/dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out a))
						throw new FormatException("Invalid date format.");
				}

				_acquisitiondate = value;
			}
		}
		[Description("This field may be blank."), Category("Details"), DisplayName("Disposal Date"), Editor(typeof(NullDateEditor), typeof(UITypeEditor))]
		public string DisposalDate
		{
			get { return _disposaldate; }
			set
			{
				// Check for valid date format
				DateTime a;
				if (!string.IsNullOrEmpty(value))
				{
					// Same rule as AcquisitionDate: exact "yyyy/MM/dd" or empty, and a bad value
					// throws and keeps the old one.
					if (!DateTime.TryParseExact(value, "yyyy/MM/dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out a))
						throw new FormatException("Invalid date format.");
				}

				_disposaldate = value;
			}
		}
		/// <summary>
		/// The read-only converter stops free-text entry, so the value is changed only through the
		/// group editor.
		/// </summary>
		[Category("Details"), Editor(typeof(GroupEditor), typeof(UITypeEditor)), TypeConverter(typeof(ReadOnlyTypeConverter))]
		public string Groups
		{
			get { return _groups; }
			set { _groups = value; }
		}
		[Description("This is a private field."), Category("Details"), DisplayName("First Tax Year Starts On"), Browsable(false), Editor(typeof(NullDateEditor), typeof(UITypeEditor))]
		public DateTime? FirstTaxYearStart
		{
			get { return _firsttaxyearstart; }
			// Drops the time of day, so 2021-03-01 14:30 is stored as 2021-03-01 00:00; null stays
			// null.
			set { _firsttaxyearstart = value.HasValue ? value.Value.Date : value; }
		}
		[Description("Percentage of company to include in group reports"), Category("Details"), DefaultValue(false), DisplayName("Inclusion Percentage")]
		public decimal InclusionPercentage
		{
			get { return _inclusionpercentage; }
			set { _inclusionpercentage = value; }
		}

		[Description("Company Reference"), Category("Details"), DefaultValue(false), DisplayName("Company Reference")]
		public string CompanyReference
		{
			get { return _companyReference; }
			set { _companyReference = value; }
		}

		[Description("Can country-by-country data be captured for this company?"), Category("Details"), DefaultValue(false), DisplayName("Use CbCR")]
		public bool UseCBC
		{
			get { return _usecbc; }
			set
			{
				_usecbc = value;
				// Turning CbCR off clears the country of incorporation by writing the field
				// directly. No event is raised, and turning it back on does not restore the old
				// country.
				if (!_usecbc)
					_incorporatedin = string.Empty;
			}
		}

		[Category("Details"), DisplayName("Tax Jurisdiction"), Editor(typeof(CountryEditor), typeof(UITypeEditor)), TypeConverter(typeof(ReadOnlyTypeConverter))]
		public string TaxJurisdiction
		{
			get { return _taxjurisdiction; }
			set { _taxjurisdiction = value; }
		}

		[Category("Details"), DisplayName("Country of Incorporation"), Editor(typeof(CountryEditor), typeof(UITypeEditor)), TypeConverter(typeof(ReadOnlyTypeConverter))]
		public string IncorporatedIn
		{
			get { return _incorporatedin; }
			set { _incorporatedin = value; }
		}

		[Category("Details"), DisplayName("Classifier Template"), Editor(typeof(ClassifierTemplateEditor), typeof(UITypeEditor)), TypeConverter(typeof(ReadOnlyTypeConverter))]
		public string ClassifierTemplate
		{
			get { return _classifiertemplate; }
			set { _classifiertemplate = value; }
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Invoked only from the UseRoyalty setter in this class.
		/// </summary>
		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		[Description("Are royalties calculated for this company?"), Category("Details"), DefaultValue(false), DisplayName("Use Royalty")]
		public bool UseRoyalty
		{
			get { return _useroyalty; }
			set
			{
				// During construction the value is copied without a prompt or an event.
				if (_isLoading)
				{
					_useroyalty = value;
				}
				else
				{
					// After loading, only a change from off to on asks for confirmation first.
					if (!_useroyalty)
					{
						if (value)
						{
							var result = MessageBox.Show(
												  "You are about to enable royalties for this company.\nOnce saved, this option cannot be changed back.\n\nDo you want to proceed?",
												  "Confirm Enable Royalties",
												  MessageBoxButtons.YesNo,
												  MessageBoxIcon.Question
											  );

							// Yes enables royalties and raises the event; No leaves the flag off
							// and raises nothing.
							if (result == DialogResult.Yes)
							{
								_useroyalty = true;
								OnPropertyChanged("UseRoyalty");
							}
							else
							{
								_useroyalty = false; // keep it off
							}

							// Skips the general assignment below, which would otherwise overwrite
							// the user's answer with the requested value.
							return; // ✅ EXIT EARLY
						}
					}

					// normal case (disabling, or setting while already enabled)
					_useroyalty = value;

					// Raised even when the value does not change, for example setting true while
					// already true.
					OnPropertyChanged("UseRoyalty");
				}
			}
		}

		/// <summary>
		/// Has no Category attribute; the converter turns the enum value into the text the grid
		/// shows.
		/// </summary>
		[Description("Assessable Loss brought foward input method?"), DisplayName("Assessable Loss Brought Forward Input Method"), TypeConverter(typeof(EnumDescriptionConverter))]
		public AssessableLossBroughtForwardInputMethod AssessableLossBroughtForwardInputMethod
		{
			get { return _assessableLossBroughtForwardInputMethod; }
			set { _assessableLossBroughtForwardInputMethod = value; }
		}

		/// <summary>
		/// Edited the same way as the property above, through the enum description converter and
		/// with no Category.
		/// </summary>
		[Description("RTC capex ring fencing method"), DisplayName("RTC capex ring fencing method"), TypeConverter(typeof(EnumDescriptionConverter))]
		public RoyaltyCapexRingFencingMethod RoyaltyCapexRingFencingMethod
		{
			get { return _royaltyCapexRingFencingMethod; }
			set { _royaltyCapexRingFencingMethod = value; }
		}
	}
}
