/*
 * Shows a dialog for choosing a currency, a date and a spot rate, and hands the chosen values back
 * through its three public properties. The caller can preset those properties before showing it.
 * Load fills the currency combo from a server XML list and selects the last item. Shown then
 * copies the presets into the controls, which relies on Load having already filled the combo. Done
 * parses the inputs back into the properties, with dates carried as invariant "yyyy/MM/dd" strings
 * throughout.
 */
#region Imports Directives

using System;
using System.Linq;
using System.IO;
using System.Xml.XPath;
using System.Xml;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

using Utils = RenveFen.Client.Helpers.Utils;
using Xml = RenveFen.Utilities.Xml;
using RenveFen.Client.Helpers;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Client.Forms.Base;

using RenveFen.Data;
using RenveFen.Utilities.Extensions;
// end using

#endregion Imports Directives

namespace RenveFen.Client.Forms.Dialogs.Managers
{
    public partial class ChangeLocalCurrency : AutoCloseBaseForm
    {
        /// <summary>
        /// One logger shared by every instance; property accessors trace at level 3 and event
        /// handlers at level 2.
        /// </summary>
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(ChangeLocalCurrency));

        public ChangeLocalCurrency()
        {
            InitializeComponent();
            // The default uses the same pattern that Shown reads with ParseExact, so any date
            // string a caller sets must also follow "yyyy/MM/dd" or Shown throws.
            SelectedDate = DateTime.Today.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture);
            // A zero default is shown in the text box as "0".
            SpotRate = decimal.Zero;
        }

        /// <summary>
        /// Stays null until a caller sets it or Done copies the combo selection.
        /// </summary>
        Currency selectedCurrency;
        public Currency SelectedCurrency
        {
            get
            {
                log.TraceEnter(new { traceLevel = 3 });
                try
                {
                    return selectedCurrency;
                }
                catch (Exception) { throw; }
                finally { log.TraceLeave(new { traceLevel = 3 }, selectedCurrency); }
            }
            set
            {
                log.TraceEnter(new { traceLevel = 3 }, new { value });
                try
                {
                    selectedCurrency = value;
                }
                catch (Exception) { throw; }
                finally { log.TraceLeave(new { traceLevel = 3 }); }
            }
        }

        string selectedDate;
        public string SelectedDate
        {
            get
            {
                log.TraceEnter(new { traceLevel = 3 });
                try
                {
                    return selectedDate;
                }
                catch (Exception) { throw; }
                finally { log.TraceLeave(new { traceLevel = 3 }, selectedDate); }
            }
            set
            {
                log.TraceEnter(new { traceLevel = 3 }, new { value });
                try
                {
                    selectedDate = value;
                }
                catch (Exception) { throw; }
                finally { log.TraceLeave(new { traceLevel = 3 }); }
            }
        }

        decimal selectedSpotRate;
        public decimal SpotRate
        {
            get
            {
                log.TraceEnter(new { traceLevel = 3 });
                try
                {
                    return selectedSpotRate;
                }
                catch (Exception) { throw; }
                finally { log.TraceLeave(new { traceLevel = 3 }, selectedSpotRate); }
            }
            set
            {
                log.TraceEnter(new { traceLevel = 3 }, new { value });
                try
                {
                    selectedSpotRate = value;
                }
                catch (Exception) { throw; }
                finally { log.TraceLeave(new { traceLevel = 3 }); }
            }
        }

        private void ChangeLocalCurrency_Load(object sender, EventArgs e)
        {
            log.TraceEnter(new { traceLevel = 2 }, new { sender, e });
            try
            {
                #region Populate Currency Combo

                // A blocking server call; the returned XML string is parsed, and the helper turns
                // its "cl" elements into Currency items.
                XPathDocument xd = new XPathDocument(new StringReader(Utils.ServerPostCall<string>("Manager/GetCurrencyListXML", null)));
                XPathNavigator xn = xd.CreateNavigator();

                ComboBoxItemCollection coll = this.cmbCurrencies.Properties.Items;
                // Batches the clear and refill into one repaint; the finally block ends the update
                // even if parsing throws.
                coll.BeginUpdate();
                try
                {
                    coll.Clear();
                    coll.AddRange(Xml.XmlHelpers.ParseAndCreateListFromXML<Currency>(xn, "cl"));
                }
                finally { coll.EndUpdate(); }

                // Defaults to the last item; with an empty list Count - 1 is -1, which leaves
                // nothing selected.
                this.cmbCurrencies.SelectedIndex = coll.Count - 1;
                #endregion
            }
            catch (Exception) { throw; }
            finally { log.TraceLeave(new { traceLevel = 2 }); }
        }

        private void ChangeLocalCurrency_Shown(object sender, EventArgs e)
        {
            log.TraceEnter(new { traceLevel = 2 }, new { sender, e });
            try
            {
                // Throws FormatException if SelectedDate is not exactly in "yyyy/MM/dd" form.
                this.calDate.DateTime = DateTime.ParseExact(SelectedDate, "yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture);
                // Whole values print without decimals, e.g. 3.0 gives "3"; otherwise up to ten
                // decimals are kept, so 12.5 minus 12 is 0.5 and the text becomes "12.5".
                if (SpotRate - (int)SpotRate == decimal.Zero)   // Determines if value is an integer
                    this.txtSpotRate.Text = SpotRate.ToString("0");
                else
                    this.txtSpotRate.Text = SpotRate.ToString("0.##########");

                // An ID of 0 counts as no preset, so the Load default stays.
                if (SelectedCurrency != null && SelectedCurrency.ID != 0)
                {
                    // Matches on ID because the combo holds new objects parsed in Load rather than
                    // the caller's instance.
                    Currency rate = (from x in this.cmbCurrencies.Properties.Items.OfType<Currency>().ToList() where x.ID == SelectedCurrency.ID select x).FirstOrDefault();
                    // With no match, the last-item default chosen in Load stays selected.
                    if (rate != null)
                        this.cmbCurrencies.SelectedItem = rate;
                }
            }
            catch (Exception) { throw; }
            finally { log.TraceLeave(new { traceLevel = 2 }); }
        }

        private void txtSpotRate_Enter(object sender, EventArgs e)
        {
            log.TraceEnter(new { traceLevel = 2 }, new { sender, e });
            try
            {
                // Selecting the whole text on focus lets typing replace the rate instead of
                // appending to it.
                this.txtSpotRate.SelectAll();
            }
            catch (Exception) { throw; }
            finally { log.TraceLeave(new { traceLevel = 2 }); }
        }

        /// <summary>
        /// After an OnClick event will save data changes and close window.
        /// </summary>
        private void btnDone_Click(object sender, EventArgs e)
        {
            log.TraceEnter(new { traceLevel = 2 }, new { sender, e });
            try
            {
                // Drops the time part and writes the date back in the same pattern Shown parses.
                // This happens before the rate check, so it is kept even if the rate is rejected.
                this.SelectedDate = this.calDate.DateTime.Date.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture);

                decimal? spotRate;
                if (this.txtSpotRate.Text.ToString().CompleteTryParse(out spotRate))
                    this.SpotRate = spotRate.Value;
                else
                {
                    // On a rate that fails to parse, the text is passed to the user feedback
                    // helper. The return leaves DialogResult unset, so the dialog stays open for
                    // correction.
                    RenveFen.Data.feedbackMessages.FeedbackToUser(this.txtSpotRate.Text);
                    return;
                }

                // Can be null if the combo has no selection.
                this.SelectedCurrency = (Currency)this.cmbCurrencies.SelectedItem;

                // Setting DialogResult on a modal form closes it and reports OK to the caller.
                DialogResult = DialogResult.OK;
            }
            catch (Exception) { throw; }
            finally { log.TraceLeave(new { traceLevel = 2 }); }
        }

        protected override void Dispose(bool disposing)
        {
            // Clean up any resources being used.
            log.TraceEnter(new { traceLevel = 2 }, new { disposing });
            try
            {
                // Releases designer-created components only on an explicit dispose, then lets the
                // base form clean up.
                if (disposing && (components != null))
                    components.Dispose();

                base.Dispose(disposing);
            }
            catch (Exception) { throw; }
            finally { log.TraceLeave(new { traceLevel = 2 }); }
        }
    }
}
