/*
 * Reacts to refresh broadcasts, turns the summary XML into the LocalData dictionary, and supplies
 * the print and export choices and file names for the provisional summary. RefreshForm reads
 * string keys from the event to decide whether to reload through DoRefresh, jump to a cell through
 * SelectCell, or do both. LoadData posts to the server, passes the returned XML to
 * ParseReceivedXML, then reads back the same LocalData keys that ProcessUpdateLocalData writes, so
 * the key names in both places must stay in step. The print and export overrides open
 * ProvCalculationSelector and return its choice.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Utilities.Xml;
#nullable disable

namespace RenveFen.Client.UserControls.Calculations.Provisional
{
    public partial class SummaryControl : MappableControl
    {
        #region MappableControl

        /// <summary>
        /// Each condition below only sets a flag, and several can set refresh at once. Header IDs
        /// are compared as strings against CurrentProvHeaderID.ToString(), so "42" matches 42 but
        /// "042" does not.
        /// </summary>
        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            try
            {
                base.RefreshForm(sender, e);
                
                if (e.Objects == null)
                    return;

                var refresh = false;
                var select = false;


                // Whether a mapping-values update applies to this control is left entirely to
                // IsMatch.
                if (e.Objects.ContainsKey("UPDATE-MAPPING-VALUES") && IsMatch(e.Objects))
                    refresh = true;

                if (e.Objects.ContainsKey("UPDATE-LINE-MODE") && e.Objects.ContainsKey("ProvHeaderID") && e.Objects["ProvHeaderID"] == CurrentProvHeaderID.ToString())
                    refresh = true;

                if (e.Objects.ContainsKey("PROVISIONAL-STATE-CHANGED") && e.Objects.ContainsKey("ProvHeaderID") && e.Objects["ProvHeaderID"] == CurrentProvHeaderID.ToString())
                    refresh = true;

                // Only PH-NAVIGATE with a matching header ID sets select; it never forces a
                // reload.
                if (e.Objects.ContainsKey("PH-NAVIGATE") && e.Objects.ContainsKey("ProvHeaderID") && e.Objects["ProvHeaderID"] == CurrentProvHeaderID.ToString())
                    select = true;

                var source = string.Empty;

                if (e.Objects.ContainsKey("Window"))
                {
                    source = e.Objects["Window"];

                    // A Window key naming any other source returns here, discarding refresh or
                    // select flags already set above.
                    if (!(source == "ProvTaxYearManager" || source == "ProvCTC" || source == "ProvRTC" || source == "ProvWorkbook" || source == "ExchangeRateManager"))
                        return;

                    if (source == "ExchangeRateManager")
                    {
                        // int.Parse throws if either currency key is missing or not numeric; the
                        // catch below reports that at medium severity.
                        var OriginCurrencyID = int.Parse(e.Objects["OriginCurrencyID"]);
                        var DestCurrencyID = int.Parse(e.Objects["DestinationCurrencyID"]);

                        // The pair matches in either direction, so a rate from the local to the
                        // functional currency or from the functional to the local currency both
                        // trigger a reload.
                        if ((OriginCurrencyID == ThisLC.ID && DestCurrencyID == ThisFC.ID) ||
                            (OriginCurrencyID == ThisFC.ID && DestCurrencyID == ThisLC.ID))
                            refresh = true;
                    }

                    if (e.Objects.ContainsKey("ProvHeaderID"))
                    {
                        // The source variable is reused here to hold the header ID rather than the
                        // window name.
                        source = e.Objects["ProvHeaderID"];

                        if (source == CurrentProvHeaderID.ToString())
                            refresh = true;
                    }
                }

                // Reload runs before selection, so when both flags are set the cell is selected
                // after the refresh.
                if (refresh)
                    DoRefresh();

                if (select)
                {
                    // PH-NAVIGATE events must also carry ItemID and Qualifier; a missing key
                    // throws and lands in the catch.
                    long itemID = Convert.ToInt64(e.Objects["ItemID"]);
                    string qualifier = e.Objects["Qualifier"];

                    SelectCell(itemID, qualifier);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            // The base result is kept and extended, and on null data it is returned unchanged.
            var parse = base.ProcessUpdateLocalData(data);

            if (data == null)
                return parse;

            parse["CalcOptions"] = XmlHelpers.ParseAndCreateFromXML<GeneralCalcOptions>(data);
            parse["LocalCurrency"] = XmlHelpers.ParseAndCreateFromXML<LocalCurrency>(data);
            parse["FunctionalCurrency"] = XmlHelpers.ParseAndCreateFromXML<FunctionalCurrency>(data);
            parse["TaskHeader"] = XmlHelpers.ParseAndCreateFromXML<TaskHeader>(data);
            parse["TaskMessage"] = XmlHelpers.ParseAndCreateFromXML<TaskMessage>(data);

            var phl = new List<ProvHeader>();
            var phvl = new Dictionary<int, List<ProvHeaderValue>>();
            // Each element under phl named by ProvHeader's XmlElementName becomes one clone. Its
            // phvl children are stored under that header's ID, so a repeated ID keeps both headers
            // in the list but only the last value list.
            var CloneReports = data.Select($"phl/{new ProvHeader().XmlElementName}");
            foreach (XPathNavigator report in CloneReports)
            {
                var header = XmlHelpers.CreateFromXML<ProvHeader>(report);

                phl.Add(header);
                phvl[header.ID] = XmlHelpers.ParseAndCreateListFromXML<ProvHeaderValue>(report, "phvl");
            }
            parse["ProvHeaderClones"] = phl;
            parse["ProvHeaderCloneValues"] = phvl;

            parse["ProvTaxPeriod"] = XmlHelpers.ParseAndCreateFromXML<ProvTaxPeriod>(data);
            parse["ProvTaxYear"] = XmlHelpers.ParseAndCreateFromXML<ProvTaxYear>(data);
            parse["SystemMessages"] = XmlHelpers.ParseAndCreateFromXML<RenveFen.Data.Objects.MetaMessage>(data);

            return parse;
        }

        protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
        {
            var parse = base.ProcessRowLocalData(rowIndex, data);

            if (data == null)
                return parse;

            // Each row adds only its estimation type on top of the base row data.
            parse["ProvEstimationType"] = XmlHelpers.ParseAndCreateFromXML<ProvEstimationType>(data);

            return parse;
        }

        protected override Dictionary<string, object> ProcessColumnLocalData(int colIndex, XPathNavigator data)
        {
            var parse = base.ProcessColumnLocalData(colIndex, data);

            if (data == null)
                return parse;

            // Each column adds only its header column object on top of the base column data.
            parse["ProvHeaderCol"] = XmlHelpers.ParseAndCreateFromXML<ProvHeaderCol>(data);

            return parse;
        }
        protected override object GetPrintExportOptions()
        {
            // The foreign-currency flag goes out as the bool's text, "True" or "False".
            var parameters = new Dictionary<CalculationSelection, string>()
            {
                { CalculationSelection.ShowForeignCurrency, _showFC.ToString() }
            };

            return parameters;
        }
        #endregion

        protected override CalculationSelection GetSelectPrintCalculations()
        {
            var form = new ProvCalculationSelector()
            {
                AllowRTC = ThisCalcOptions.RoyaltyAvailable
            };

            // Cancelling returns the enum's default value rather than a selection.
            if (form.ShowDialog(this) != DialogResult.OK)
                return default;

            return form.SelectedCalculations;
        }

        protected override CalculationSelection GetSelectExportCalculations()
        {
            // Unlike print, export also offers the workbook, and RTC is offered in both only when
            // royalty is available.
            var form = new ProvCalculationSelector()
            {
                AllowRTC = ThisCalcOptions.RoyaltyAvailable,
                AllowWorkbook = true
            };

            if (form.ShowDialog(this) != DialogResult.OK)
                return default;

            return form.SelectedCalculations;
        }

        protected override string GetIndividualExportFileName()
        {
            // Underscores in the calculation type become spaces, so a value "A_B" gives "Company -
            // A B - Year - Period.xlsx".
            return $"{ThisCompany.Name} - {ThisCalculationType.Value.Replace("_", " ")} - {ThisProvTaxYear.Description} - {ThisProvTaxPeriod.Description}.xlsx";
        }

        protected override string GetWorkbookExportFileName()
        {
            return $"{ThisCompany.Name} - Workbook - {ThisProvTaxYear.Description} - {ThisProvTaxPeriod.Description}.xlsx";
        }

        protected override string GetCombinedExportFileName()
        {
            // The fixed text "Prov" takes the place of the calculation type in the combined file
            // name.
            return $"{ThisCompany.Name} - {"Prov"} - {ThisProvTaxYear.Description} - {ThisProvTaxPeriod.Description}.xlsx";
        }

        #region Data - Processing
        private void LoadData()
        {
            // The server call sends the header ID, the current lock info and the program roles,
            // and its reply fills LocalData.
            ParseReceivedXML(Utils.ServerPostCall<string>
            (
                "ProvHeader/GetProvSummaryXML",
                new Dictionary<string, object>
                {
                    {"ProvHeaderID", CurrentProvHeaderID},
                    {"LockInfo", LockInfo},
                    {"Roles", Program.Roles },
                })
            );

            // The lock ID is copied only after parsing, because ThisLock comes from the reply.
            LockInfo.LockID = ThisLock.ID;

            //Load all into local data - Provisional Configuration
            ThisCalcOptions = (GeneralCalcOptions)LocalData["CalcOptions"];
            // Both currencies are read as the common Currency type, so ThisLC and ThisFC can be
            // compared by ID in RefreshForm.
            ThisLC = (Currency)LocalData["LocalCurrency"];
            ThisFC = (Currency)LocalData["FunctionalCurrency"];
            ThisTaskHeader = (TaskHeader)LocalData["TaskHeader"];
            ThisTaskMessage = (TaskMessage)LocalData["TaskMessage"];
            ThisProvHeaderClones = (List<ProvHeader>)LocalData["ProvHeaderClones"];
            ThisProvHeaderCloneValues = (Dictionary<int, List<ProvHeaderValue>>)LocalData["ProvHeaderCloneValues"];
            // List.Find yields null when the current header ID is not among the clones.
            ThisProvHeader = ThisProvHeaderClones.Find(ph => ph.ID == CurrentProvHeaderID);
            ThisProvTaxPeriod = (ProvTaxPeriod)LocalData["ProvTaxPeriod"];
            ThisProvTaxYear = (ProvTaxYear)LocalData["ProvTaxYear"];

            // Workflow runs last, after every field above has been assigned.
            Workflow();
        }
        #endregion
    }
}
