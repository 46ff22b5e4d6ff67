/*
 * Holds a currency's ID, code, name and reporting flag as plain properties whose
 * System.ComponentModel attributes set each one's caption, category and help text in a property
 * editor. One constructor starts blank, and the other copies the matching fields of a Currency.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraVerticalGrid;
using RenveFen.Logic;
using RenveFen.Data;
using RenveFen.Utilities;
using DevExpress.XtraEditors;

namespace RenveFen.Helpers.PropertyEditor
{
    public class CurrencyUI
    {
        
        /// <summary>
        /// Browsable(false) hides the ID from the editor and ReadOnly blocks edits, so it is
        /// carried along without being shown.
        /// </summary>
        private int _currencyid;
        [Description("This is a required field.")]
        [Category("Details")]
        [DisplayName("Currency ID")]
        [Browsable(false)]
        [ReadOnly(true)]
        public int CurrencyID
        {
            get { return _currencyid; }
            set { _currencyid = value; }
        }

        private string _currencycode;
        [Description("This is a required field.")]
        [Category("Details")]
        [DisplayName("Currency Code")]
        public string CurrencyCode
        {
            get { return _currencycode; }
            set { _currencycode = value; }
        }

        private string _currencyname;
        [Description("This is a required field.")]
        [Category("Details")]
        [DisplayName("Currency Name")]
        public string CurrencyName
        {
            get { return _currencyname; }
            set { _currencyname = value; }
        }

        /// <summary>
        /// Defaults to false when the object is not built from a Currency.
        /// </summary>
        private bool _isreportingcurrency = false;
        [Description("This is a required field.")]
        [Category("Details")]
        [DisplayName("Is this a presentation currency?")]
        public bool IsReportingCurrency
        {
            get { return _isreportingcurrency; }
            set { _isreportingcurrency = value; }
        }

        public CurrencyUI()
        {
            // Starts both text fields as empty strings rather than null.
            _currencycode = string.Empty;
            _currencyname = string.Empty;
        }

        public CurrencyUI(Currency currency)
        {
            _currencycode = string.Empty;
            _currencyname = string.Empty;

            try
            {
                // A null currency throws here, and the catch rethrows it unchanged. A null Code or
                // Name replaces the empty default with null.
                CurrencyID = currency.ID;
                CurrencyCode = currency.Code;
                CurrencyName = currency.Name;
                IsReportingCurrency = currency.IsReportingCurrency;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
