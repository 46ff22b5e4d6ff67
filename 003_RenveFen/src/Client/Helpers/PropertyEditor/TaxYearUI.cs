/*
 * Wraps a tax year and its owning company's ID in an editable object whose System.ComponentModel
 * attributes set how a property grid groups, labels, hides or locks each value. The two-argument
 * constructor copies the values through the property setters, so the date rules there apply to
 * loaded data too.
 */
using System;
using System.ComponentModel;
using RenveFen.Data;

namespace RenveFen.Client.Helpers.PropertyEditor
{
    public class TaxYearUI
    {
        #region Constructors
        public TaxYearUI()
        {
        }

        /// <summary>
        /// Only the company's ID is kept, not the company itself; a null taxYear or company throws
        /// NullReferenceException at its first dereference.
        /// </summary>
        public TaxYearUI(TaxYear taxYear, Company company)
        {
            TaxYearID = taxYear.ID;
            Description = taxYear.Description;
            StartDate = taxYear.StartDate;
            EndDate = taxYear.EndDate;
            TaxRate = taxYear.TaxRate;
            IsDisplayOnly = taxYear.IsDisplayOnly;
            CompanyID = company.ID;
        }
        #endregion

        #region Private Fields
        private int _taxyearid;
        private decimal _taxrate;
        string _description = string.Empty;
        /// <summary>
        /// Without the copying constructor, both dates start at Company.MIN_DATE rather than
        /// DateTime.MinValue.
        /// </summary>
        DateTime _startdate = Company.MIN_DATE;
        DateTime _enddate = Company.MIN_DATE;
        bool _isdisplayonly;
        int _companyid;
        #endregion

        #region Properties
        /// <summary>
        /// Browsable(false) keeps the ID out of the grid, and ReadOnly(true) still blocks edits
        /// wherever it is shown.
        /// </summary>
        [Description("This is a required field.")]
        [Category("Details")]
        [DisplayName("TaxYear ID")]
        [Browsable(false)]
        [ReadOnly(true)]
        public int TaxYearID
        {
            get { return this._taxyearid; }
            set { _taxyearid = value; }
        }

        [Description("Tax Rate.")]
        [Category("Details")]
        [DisplayName("Tax Rate (%)")]
        public decimal TaxRate
        {
            get { return this._taxrate; }
            set { _taxrate = value; }
        }

        [Description("This is a required field.")]
        [Category("Details")]
        public string Description
        {
            get { return this._description; }
            set { _description = value; }
        }

        [TypeConverter(typeof(DateUI))]
        [Description("This is a required field.")]
        [Category("Details")]
        [DisplayName("Tax Year Begins On")]
        public DateTime StartDate
        {
            get { return this._startdate; }
            // Taking value.Date drops the time of day, so 14:30 on a date is stored as midnight of
            // that date.
            set { _startdate = value.Date; }
        }

        [TypeConverter(typeof(DateUI))]
        [Description("This is a required field.")]
        [Category("Details")]
        [DisplayName("Tax Year Ends On")]
        public DateTime EndDate
        {
            get { return this._enddate; }
            set { _enddate = value.Date; }
        }

        [Description("Is this tax year for display purposes only.")]
        [Category("Details")]
        [DisplayName("Display Only")]
        [ReadOnly(true)]
        public bool IsDisplayOnly
        {
            get { return this._isdisplayonly; }
            set { _isdisplayonly = value; }
        }

        /// <summary>
        /// Hidden from the grid and set by the constructor from company.ID.
        /// </summary>
        [Browsable(false)]
        public int CompanyID
        {
            get { return this._companyid; }
            set { _companyid = value; }
        }
        #endregion
    }
}
