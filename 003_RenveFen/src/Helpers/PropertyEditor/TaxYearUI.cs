/*
 * Wraps a tax year for editing in a property grid, where the attributes set each property's
 * category, label, visibility and read-only state, and the two dates display through the DateUI
 * converter. The parameterless constructor only sets defaults. The other copies the values from a
 * TaxYear and the ID from a Company. Both trace entry and exit through a static logger shared by
 * the class.
 */
using System;
using RenveFen.Data;
using RenveFen.Tracer.Serilog.Adapters;
using System.ComponentModel;

namespace RenveFen.Helpers.PropertyEditor
{
  public class TaxYearUI
  {
    #region Fields & Properties

    /// <summary>
    /// TaxYearID is hidden and read-only only in the editor; code can still set it, as the copying
    /// constructor does.
    /// </summary>
    [Description("This is a required field.")]
    [Category("Details")]
    [DisplayName("TaxYear ID")]
    [Browsable(false)]  // hide value from the property editor, because it cannot be changed.
    [ReadOnly(true)]  // make value read-only in the property editor, because it cannot be changed.
    public int TaxYearID
    {
      get { return this._taxyearid; }
      set { this._taxyearid = value; }
    }
    private int _taxyearid;

    [Description("Tax Rate.")]
    [Category("Details")]
    [DisplayName("Tax Rate (%)")]
    public decimal TaxRate
    {
      get { return this._taxrate; }
      set { this._taxrate = value; }
    }
    private decimal _taxrate;

    [Description("This is a required field.")]
    [Category("Details")]
    public String Description
    {
      get { return this._description; }
      set { this._description = value; }
    }
    private String _description;

    [TypeConverter(typeof(DateUI))]
    [Description("This is a required field.")]
    [Category("Details")]
    [DisplayName("Tax Year Begins On")]
    public DateTime StartDate
    {
      get { return this._startdate; }
      // Only the date part is kept, so 5 April at 14:30 is stored as 5 April at 00:00; EndDate
      // does the same.
      set { this._startdate = value.Date; }
    }
    private DateTime _startdate;

    [TypeConverter(typeof(DateUI))]
    [Description("This is a required field.")]
    [Category("Details")]
    [DisplayName("Tax Year Ends On")]
    public DateTime EndDate
    {
      get { return this._enddate; }
      set { this._enddate = value.Date; }
    }
    private DateTime _enddate;

    [Description("Is this tax year for display purposes only.")]
    [Category("Details")]
    [DisplayName("Display Only")]
    [ReadOnly(true)]  // value is read-only in the property editor, because value set when created.
    public bool IsDisplayOnly
    {
      get { return this._isdisplayonly; }
      set { this._isdisplayonly = value; }
    }
    private bool _isdisplayonly;

    [Browsable(false)]  // This hides it within the client.
    public int CompanyID
    {
      get { return this._companyid; }
      set { this._companyid = value; }
    }
    private int _companyid;

    #endregion

    #region Constructors

    public TaxYearUI()
    {
      TaxYearUITracer.TraceEnter();

      // Description starts as an empty string rather than null, and both dates start at
      // Company.MIN_DATE until real values are assigned.
      this._description = String.Empty;
      this._startdate = Company.MIN_DATE;
      this._enddate = Company.MIN_DATE;

      TaxYearUITracer.TraceLeave();
    }

    public TaxYearUI(TaxYear taxYear, Company company)
    {
      TaxYearUITracer.TraceEnter("{0}", taxYear);

      this._description = String.Empty;
      this._startdate = Company.MIN_DATE;
      this._enddate = Company.MIN_DATE;

      try
      {
        // The values are assigned through the properties rather than the fields, so the incoming
        // start and end dates lose their time of day.
        this.TaxYearID = taxYear.ID;
        this.Description = taxYear.Description;
        this.StartDate = taxYear.StartDate;
        this.EndDate = taxYear.EndDate;
        this.TaxRate = taxYear.TaxRate;
        this.IsDisplayOnly = taxYear.IsDisplayOnly;
        // A null taxYear or company makes a member access throw here, and the catch traces it and
        // rethrows it with its stack intact.
        this.CompanyID = company.ID;
      }
      catch (Exception eException)
      {
        TaxYearUITracer.TraceException(eException);
        throw;
      }

      TaxYearUITracer.TraceLeave();
    }

    #endregion

    #region Class Logger

    /// <summary>
    /// The logger is created once for the class and shared by every instance.
    /// </summary>
    static LoggerAdapter TaxYearUITracer = LogManagerAdapter.GetLogger(typeof(TaxYearUI));

    #endregion
  }
}
