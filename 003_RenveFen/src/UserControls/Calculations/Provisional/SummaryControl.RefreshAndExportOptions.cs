/*
 * Handles one summary screen's data and output hooks. RefreshForm inspects broadcast refresh
 * objects and decides whether to reload the summary, jump to a cell, or do nothing. The
 * ProcessXxxLocalData overrides turn server XML into typed entries in the local data dictionaries.
 * The print and export overrides supply dialog choices and file names. LoadData posts the header
 * ID, lock info and roles to the server, then reads back the LocalData entries stored under the
 * same keys that ProcessUpdateLocalData writes, and calls Workflow only after every field is set.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using DevExpress.Docs.Model;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraSpreadsheet.Commands;
using DevExpress.XtraSpreadsheet.Commands.NewClasses;
using DevExpress.XtraSpreadsheet.Commands.View;
using DevExpress.XtraSpreadsheet.Components;
using DevExpress.XtraSpreadsheet.Model;
using DevExpress.XtraSpreadsheet.Services;
using DevExpress.XtraSpreadsheet.Utils;
using DevExpress.XtraSpreadsheet.View.Painters;
using Newtonsoft.Json;
using Syroot.KnownFolders;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Roles;
using RenveFen.Data.WebServices;
using RenveFen.Forms.Dialogs;
using RenveFen.Framework.Validation;
using RenveFen.Helpers;
using RenveFen.Helpers.Events;
using RenveFen.Helpers.XtraSpreadsheet;
using RenveFen.Helpers.XtraSpreadsheet.Intellisense;
using RenveFen.Properties;
using RenveFen.UserControls.Base;
using RenveFen.UserControls.Spreadsheet;
using RenveFen.Utilities;
using RenveFen.Utilities.Converters;
using RenveFen.Utilities.Linq;
using RenveFen.Utilities.Xml;
using static RenveFen.Data.CalcOptions.SummaryCalcOptions.UseSCTValues;
using static RenveFen.Helpers.Width;
using static RenveFen.Helpers.XtraSpreadsheet.SpreadsheetUtils;
using static RenveFen.Helpers.XtraSpreadsheet.SummaryUtils;
using static RenveFen.Utilities.Converters.CellReferenceConverter;
using Column = DevExpress.Spreadsheet.Column;
using MoreLinq;
using DataTable = System.Data.DataTable;
using static RenveFen.UserControls.Base.FrameworkMappableForm;
using RenveFen.Tracer.Serilog.Attributes;
using RenveFen.Tracer.Serilog.Adapters;
using PropertyDescriptor = RenveFen.Helpers.PropertyDescriptor;

#endregion

namespace RenveFen.UserControls.Calculations.Provisional
{
    public partial class SummaryControl : MappableControl
    {
        /// <summary>
        /// Builds two flags from the broadcast: ph requests a full refresh, and nav requests
        /// selecting a cell. Several conditions can each set ph. Nothing is acted on until all
        /// checks have run.
        /// </summary>
        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            try
            {
                base.RefreshForm(sender, e);

                // The base refresh has already run, so a broadcast without objects simply ends
                // here.
                if (e.Objects == null) return;

                bool ph = false;
                bool nav = false;
                string window = string.Empty;

                // A mapping-value update counts only when IsMatch accepts the same objects.
                if (e.Objects.ContainsKey("UPDATE-MAPPING-VALUES") && IsMatch(e.Objects)) ph = true;

                if (e.Objects.ContainsKey("UPDATE-LINE-MODE") && e.Objects.ContainsKey("ProvHeaderID"))
                {
                    // IDs are compared as strings, so a current header ID of 42 matches only the
                    // text "42", not "042" or " 42".
                    if (e.Objects["ProvHeaderID"] == CurrentProvHeaderID.ToString()) ph = true;
                }

                if (e.Objects.ContainsKey("PROVISIONAL-STATE-CHANGED") && e.Objects.ContainsKey("ProvHeaderID"))
                {
                    if (e.Objects["ProvHeaderID"] == CurrentProvHeaderID.ToString()) ph = true;
                }

                if (e.Objects.ContainsKey("PH-NAVIGATE") && e.Objects.ContainsKey("ProvHeaderID"))
                {
                    if (e.Objects["ProvHeaderID"] == CurrentProvHeaderID.ToString()) nav = true;
                }

                // When a Window key is present, only four window names are handled. Any other name
                // returns before DoRefresh or SelectCell, which discards any ph or nav flag
                // already set above.
                if (e.Objects.ContainsKey("Window"))
                {
                    window = e.Objects["Window"];

                    if (window != "ProvTaxYearManager" && window != "ProvCTC" && window != "ProvWorkbook" &&
                        window != "ExchangeRateManager") return;

                    if (window == "ExchangeRateManager")
                    {
                        // A missing or non-numeric currency value throws here, and the catch at
                        // the end of the method reports it.
                        var originCurrencyID = int.Parse(e.Objects["OriginCurrencyID"]);
                        var destinationCurrencyID = int.Parse(e.Objects["DestinationCurrencyID"]);

                        // Because && binds tighter than ||, this matches a rate in either
                        // direction between the local and functional currency, for example LC→FC
                        // or FC→LC.
                        if (originCurrencyID == ThisLC.ID && destinationCurrencyID == ThisFC.ID ||
                            originCurrencyID == ThisFC.ID && destinationCurrencyID == ThisLC.ID) ph = true;
                    }

                    if (e.Objects.ContainsKey("ProvHeaderID") &&
                        e.Objects["ProvHeaderID"] == CurrentProvHeaderID.ToString()) ph = true;
                }

                // When both flags are set, the refresh runs before the cell selection.
                if (ph) DoRefresh();
                if (nav)
                {
                    // A navigation broadcast is expected to carry ItemID and Qualifier. If either
                    // is missing or ItemID is malformed, the code throws into the catch below.
                    var itemID = Convert.ToInt64(e.Objects["ItemID"]);
                    var qualifier = e.Objects["Qualifier"];
                    SelectCell(itemID, qualifier);
                }
            }
            catch (Exception ex)
            {
                // Failures are reported at Medium severity instead of being passed to the caller.
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
        }

        /// <summary>
        /// Adds typed objects to the base dictionary. With null data, only the base entries are
        /// returned.
        /// </summary>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            var localData = base.ProcessUpdateLocalData(data);

            if (data == null) return localData;

            localData["CalcOptions"] = XmlHelpers.ParseAndCreateFromXML<GeneralCalcOptions>(data);
            localData["LocalCurrency"] = XmlHelpers.ParseAndCreateFromXML<LocalCurrency>(data);
            localData["FunctionalCurrency"] = XmlHelpers.ParseAndCreateFromXML<FunctionalCurrency>(data);
            localData["TaskHeader"] = XmlHelpers.ParseAndCreateFromXML<TaskHeader>(data);
            localData["TaskMessage"] = XmlHelpers.ParseAndCreateFromXML<TaskMessage>(data);

            var clones = new List<ProvHeader>();
            var cloneValues = new Dictionary<int, List<ProvHeaderValue>>();

            // Reads each ProvHeader element under phl, using the element name from a fresh
            // ProvHeader instance. Each clone's phvl value list is keyed by the clone's ID. If two
            // clones share an ID, both stay in the list, but the later value list replaces the
            // earlier one.
            foreach (XPathNavigator node in data.Select("phl/" + ((XmlObject)new ProvHeader()).XmlElementName))
            {
                var clone = XmlHelpers.CreateFromXML<ProvHeader>(node);
                clones.Add(clone);
                cloneValues[clone.ID] = XmlHelpers.ParseAndCreateListFromXML<ProvHeaderValue>(node, "phvl");
            }

            localData["ProvHeaderClones"] = clones;
            localData["ProvHeaderCloneValues"] = cloneValues;

            localData["ProvTaxPeriod"] = XmlHelpers.ParseAndCreateFromXML<ProvTaxPeriod>(data);
            localData["ProvTaxYear"] = XmlHelpers.ParseAndCreateFromXML<ProvTaxYear>(data);

            return localData;
        }

        /// <summary>
        /// Each row's local data gains its estimation type, parsed from that row's XML.
        /// </summary>
        protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
        {
            var localData = base.ProcessRowLocalData(rowIndex, data);

            if (data == null) return localData;

            localData["ProvEstimationType"] = XmlHelpers.ParseAndCreateFromXML<ProvEstimationType>(data);

            return localData;
        }

        /// <summary>
        /// Each column's local data gains its header column object, parsed from that column's XML.
        /// </summary>
        protected override Dictionary<string, object> ProcessColumnLocalData(int colIndex, XPathNavigator data)
        {
            var localData = base.ProcessColumnLocalData(colIndex, data);

            if (data == null) return localData;

            localData["ProvHeaderCol"] = XmlHelpers.ParseAndCreateFromXML<ProvHeaderCol>(data);

            return localData;
        }

        /// <summary>
        /// The only export option passed on is the ShowFC choice, stored as its string form.
        /// </summary>
        protected override object GetPrintExportOptions()
        {
            return new Dictionary<CalculationSelection, string>
            {
                { CalculationSelection.ShowFC, _showFC.ToString() }
            };
        }

        /// <summary>
        /// Cancelling the selector returns None. RTC can be chosen only when the calc options
        /// report royalty as available.
        /// </summary>
        protected override CalculationSelection GetSelectPrintCalculations()
        {
            var selector = new ProvCalculationSelector
            {
                AllowRTC = ThisCalcOptions.RoyaltyAvailable
            };

            if (selector.ShowDialog(this) != DialogResult.OK) return CalculationSelection.None;

            return selector.SelectedCalculations;
        }

        /// <summary>
        /// Same as the print selection, except that export also offers the workbook choice.
        /// </summary>
        protected override CalculationSelection GetSelectExportCalculations()
        {
            var selector = new ProvCalculationSelector
            {
                AllowRTC = ThisCalcOptions.RoyaltyAvailable,
                AllowWorkbook = true
            };

            if (selector.ShowDialog(this) != DialogResult.OK) return CalculationSelection.None;

            return selector.SelectedCalculations;
        }

        /// <summary>
        /// Underscores in the calculation type become spaces. For example, a type value
        /// "Tax_Summary" gives "Co - Tax Summary - Year - Period.xlsx".
        /// </summary>
        protected override string GetIndividualExportFileName()
        {
            return ThisCompany.Name + " - " + ThisCalculationType.Value.Replace("_", " ") + " - " +
                   ThisProvTaxYear.Description + " - " + ThisProvTaxPeriod.Description + ".xlsx";
        }

        protected override string GetWorkbookExportFileName()
        {
            return ThisCompany.Name + " - Workbook - " + ThisProvTaxYear.Description + " - " +
                   ThisProvTaxPeriod.Description + ".xlsx";
        }

        protected override string GetCombinedExportFileName()
        {
            return ThisCompany.Name + " - Prov - " + ThisProvTaxYear.Description + " - " +
                   ThisProvTaxPeriod.Description + ".xlsx";
        }

        /// <summary>
        /// Loads the summary from the server and fills every This… field before the workflow runs.
        /// </summary>
        private void LoadData()
        {
            ParseReceivedXML(Utils.ServerPostCall<string>("ProvHeader/GetProvSummaryXML", new Dictionary<string, object>
            {
                { "ProvHeaderID", CurrentProvHeaderID },
                { "LockInfo", LockInfo },
                { "Roles", Program.Roles }
            }));

            // The lock info is sent with the request first. After the XML has been parsed, it
            // takes the ID of the lock the response carried.
            LockInfo.LockID = ThisLock.ID;

            // These casts rely on the keys and types that ProcessUpdateLocalData stores. A missing
            // key throws.
            ThisCalcOptions = (GeneralCalcOptions)LocalData["CalcOptions"];

            ThisLC = (Currency)LocalData["LocalCurrency"];
            ThisFC = (Currency)LocalData["FunctionalCurrency"];

            ThisTaskHeader = (TaskHeader)LocalData["TaskHeader"];
            ThisTaskMessage = (TaskMessage)LocalData["TaskMessage"];

            ThisProvHeaderClones = (List<ProvHeader>)LocalData["ProvHeaderClones"];
            ThisProvHeaderCloneValues = (Dictionary<int, List<ProvHeaderValue>>)LocalData["ProvHeaderCloneValues"];

            // Find returns null when no clone carries the current header ID.
            ThisProvHeader = ThisProvHeaderClones.Find(ph => ph.ID == CurrentProvHeaderID);

            ThisProvTaxPeriod = (ProvTaxPeriod)LocalData["ProvTaxPeriod"];
            ThisProvTaxYear = (ProvTaxYear)LocalData["ProvTaxYear"];

            // Runs last, so that the workflow sees the currencies, task data, headers and period
            // fields just loaded.
            Workflow();
        }
    }
}
