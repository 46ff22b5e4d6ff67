/*
 * Exposes a currency as a flat object whose System.ComponentModel attributes group its fields
 * under "Details" for a property editor. The Currency constructor copies the record's ID, code,
 * name and reporting flag into the backing fields, while the parameterless one leaves empty
 * strings, zero and false.
 */
using System.ComponentModel;
using RenveFen.Tracer.Serilog;
using Adapters = global::RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Data;

namespace RenveFen.Client.Helpers.PropertyEditor
{
    public class CurrencyUI
    {
        private static Adapters.LoggerAdapter logger = Adapters.LogManagerAdapter.GetLogger(typeof(CurrencyUI));

        private int _currencyid;
        /// <summary>
        /// Browsable(false) hides the ID from the editor and ReadOnly(true) marks it as not
        /// editable, so it rides along with the object without being shown.
        /// </summary>
        [Category("Details"), DisplayName("Currency ID"), Description("This is a required field."), Browsable(false), ReadOnly(true)]
        public int CurrencyID { get => _currencyid; set => _currencyid = value; }
         

        /// <summary>
        /// Starting at string.Empty means a default-built object shows blank text rather than null.
        /// </summary>
        private string _currencyCode = string.Empty;
        [Category("Details"), DisplayName("Currency Code"), Description("This is a required field.")]
        public string CurrencyCode { get => _currencyCode; set => _currencyCode = value; }

        private string _currencyName = string.Empty;
        [Category("Details"), DisplayName("Currency Name"), Description("This is a required field.")]
        public string CurrencyName { get => _currencyName; set => _currencyName = value; }

        private bool isreportingcurrency;
        [Category("Details"), DisplayName("Is this a presentation currency?"), Description("This is a required field.")]
        public bool IsReportingCurrency { get => isreportingcurrency; set => isreportingcurrency = value; }

        public CurrencyUI() { }

        /// <summary>
        /// The currency argument must not be null, because its first member access would throw.
        /// </summary>
        public CurrencyUI(Currency currency)
        {
            // These are value copies, so editing this object afterwards leaves the source Currency
            // unchanged.
            CurrencyID = currency.ID;
            CurrencyCode = currency.Code;
            CurrencyName = currency.Name;
            IsReportingCurrency = currency.IsReportingCurrency;
        }
    }
}
