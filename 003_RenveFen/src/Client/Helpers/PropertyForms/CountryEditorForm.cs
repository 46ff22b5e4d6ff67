/*
 * Lets the user pick one country from a list fetched from the server and returns it through the
 * Country property. On load, LoadLists posts to the server for an XML country code list and parses
 * it into _CountryCodes. DisplayCountries then fills the list view and preselects the entry whose
 * three-letter code matches the current Country. Each key release in the filter box reruns
 * DisplayCountries with the trimmed text. OK or activating an item calls SelectItem, which writes
 * "Name (CODE)", or empty when nothing is selected, and closes the form. Cancel closes without
 * writing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Client.Forms.Base;
using RenveFen.Utilities.Xml;
using RenveFen.Data;
using RenveFen.Tracer.Serilog.Adapters;
using static RenveFen.Client.Program;
using System.Diagnostics;
namespace RenveFen.Client.Helpers.PropertyForms
{
    public partial class CountryEditorForm : AutoCloseBaseForm
    {
        private static LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(CountryEditorForm));
        /// <summary>
        /// Backing field for Country. The caller may set it before showing the form to preselect an
        /// entry, and reads it back after the form closes.
        /// </summary>
        private string _country;
        public string Country
        {
            get
            {
                using(Log.WithLevel(LoggerAdapter.Level.Verbose).Trace(new { value = _country }))
                    return _country;
            }
            set
            {
                using(Log.WithLevel(LoggerAdapter.Level.Verbose).Trace(new { value }))
                    _country = value;
            }
        }
        /// <summary>
        /// Trimmed text of the filter box. When it is empty, the full list is shown.
        /// </summary>
        private string _filter = string.Empty;
        /// <summary>
        /// Full parsed list, filled only by LoadLists. It stays null until then, so
        /// DisplayCountries must not run before LoadLists has succeeded.
        /// </summary>
        private List<CountryCode> _CountryCodes;
        public CountryEditorForm()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Fetches the country list as an XML string from the server and parses it with the "ccl"
        /// name passed to the helper. Exceptions are logged and rethrown, so the Load handler
        /// reports them.
        /// </summary>
        private void LoadLists()
        {
            using(Log.WithLevel(LoggerAdapter.Level.Debug).Trace())
                try
                {
                    //Fetch the xml doc with the Country Code List
                    var document = Utils.ServerPostCall<string>("Manager/GetCountryCodeListXML", null);
                    // The XML arrives as a string, so a StringReader feeds it to the read-only
                    // XPathDocument.
                    XPathDocument xmlDocument = new XPathDocument(new StringReader(document));
                    XPathNavigator navigator = xmlDocument.CreateNavigator(); //Create a navigator for it

                    //Parse the xml doc to acquire the list.
                    _CountryCodes = XmlHelpers.ParseAndCreateListFromXML<CountryCode>(navigator, "ccl");
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                    throw;
                }
        }
        private void DisplayCountries()
        {
            using(Log.WithLevel(LoggerAdapter.Level.Debug).Trace())
                try
                {
                    List<CountryCode> countries = _CountryCodes;

                    // The filter is applied to the full list every time, not to the last result,
                    // so deleting characters widens the list again.
                    if(!string.IsNullOrEmpty(_filter))
                        countries = countries.FilterByCountryOr3LetterCode(_filter);

                    ListViewItem selectedItem = null;
                    // Repainting is held off while the items are rebuilt. The finally block
                    // ensures EndUpdate runs even if adding items throws.
                    lvCountryCodes.BeginUpdate();
                    try
                    {
                        lvCountryCodes.Items.Clear();

                        string threeLetterCode = string.Empty;

                        // A null Country is turned into an empty string, so the string calls below
                        // and later readers never see null.
                        if(string.IsNullOrEmpty(Country))
                            Country = string.Empty;
                        else if(Country.LastIndexOf(')') >= 0)
                        {
                            // Country is expected as "Name (CODE)", the format SelectItem writes.
                            // The code is the text between the last '(' and the last ')', e.g.
                            // "France (FRA)" gives "FRA". A non-empty value with no ')' leaves
                            // the code empty, so nothing is preselected.
                            string country = Country.Remove(Country.LastIndexOf(')'));
                            // If there is no '(' then LastIndexOf returns -1 and nothing is
                            // removed. For example, "FRA)" yields "FRA".
                            threeLetterCode = country.Remove(0, country.LastIndexOf('(') + 1);
                        }

                        foreach(CountryCode code in countries)
                        {
                            var item = new ListViewItem(code.Country) { Tag = code };
                            lvCountryCodes.Items.Add(item);

                            // When no code was parsed, threeLetterCode is empty, so only an entry
                            // with an empty three-letter code could be selected. selectedItem
                            // holds the last match.
                            if(code.ThreeLetterCode == threeLetterCode)
                            {
                                item.Selected = true;
                                selectedItem = item;
                            }
                        }
                    }
                    finally
                    {
                        lvCountryCodes.EndUpdate();
                    }

                    // Scrolling is done after EndUpdate so the preselected entry is brought into
                    // view in the rebuilt list.
                    if(selectedItem != null)
                        selectedItem.EnsureVisible();
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                    throw;
                }
        }
        /// <summary>
        /// Shared by the OK button and item activation. The "Name (CODE)" text it writes is the
        /// same format DisplayCountries parses back when the form opens with a value.
        /// </summary>
        private void SelectItem()
        {
            using(Log.WithLevel(LoggerAdapter.Level.Debug).Trace())
                try
                {
                    if(lvCountryCodes.SelectedItems.Count == 0)
                    {
                        Country = string.Empty;
                        this.Close();
                        return;
                    }

                    var code = (CountryCode) lvCountryCodes.SelectedItems[0].Tag;
                    Country = code.Country + " (" + code.ThreeLetterCode + ")";
                    this.Close();
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                    throw;
                }
        }

        /// <summary>
        /// Disposes the designer's components container only when called with disposing true, then
        /// defers to the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            using(Log.WithLevel(LoggerAdapter.Level.Debug).Trace(new { disposing }))
                try
                {
                    if(disposing && (components != null))
                        components.Dispose();
                    base.Dispose(disposing);
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                    throw;
                }
        }

        #region Control Events
        /// <summary>
        /// Loading must precede display. Errors go to Program.HandleError instead of escaping the
        /// event, so the form can stay open with an empty list.
        /// </summary>
        private void CountryEditorForm_Load(object sender, EventArgs e)
        {
            using(Log.WithLevel(LoggerAdapter.Level.Debug).Trace(new { sender, e }))
                try
                {
                    LoadLists();
                    DisplayCountries();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
        }

        /// <summary>
        /// Activating an item has the same effect as pressing OK on the current selection.
        /// </summary>
        private void lvCountryCodes_ItemActivate(object sender, EventArgs e)
        {
            using(Log.WithLevel(LoggerAdapter.Level.Debug).Trace(new { sender, e }))
                try
                {
                    SelectItem();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
        }

        /// <summary>
        /// Closes without calling SelectItem, so Country keeps whatever value it had, which is an
        /// empty string if it was null on load.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            using(Log.WithLevel(LoggerAdapter.Level.Debug).Trace(new { sender, e }))
                try
                {
                    Close();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            using(Log.WithLevel(LoggerAdapter.Level.Debug).Trace(new { sender, e }))
                try
                {
                    SelectItem();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
        }

        /// <summary>
        /// Runs on every key release, including keys that do not change the text, and rebuilds the
        /// list from the full set each time.
        /// </summary>
        private void txtFilter_KeyUp(object sender, KeyEventArgs e)
        {
            using(Log.WithLevel(LoggerAdapter.Level.Debug).Trace(new { sender, e }))
                try
                {
                    _filter = txtFilter.Text.Trim();
                    DisplayCountries();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
        }
        #endregion
    }
}
