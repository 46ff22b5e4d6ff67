/*
 * Drives the DTC tax-return screen's reaction to broadcast refresh events, turns server XML into
 * local data, and supplies the print and export choices and file names. RefreshForm reads the
 * event's key/value pairs and sets two flags. It then reloads the screen, closes it when the
 * missing-rate check is cancelled, or selects a cell. LoadLists posts the year, currency flag,
 * lock and roles to the server and parses the reply. It then reads the same four LocalData keys
 * that ProcessUpdateLocalData fills, so those key strings must stay in step, and finishes by
 * calling Workflow.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Forms.Dialogs.Calculations.TaxReturn;
using RenveFen.Client.Forms.Dialogs.Calculations.TaxReturn.DTC;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.UserControls.Base;
using RenveFen.Client.UserControls.Calculations;
using RenveFen.Utilities.Xml;
using RenveFen.Client.Helpers;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.UserControls.Calculations.TaxReturn
{
    public partial class DTCControl : MappableControl
    {

        #region Traced Methods

        [Trace(Level = TraceLevel.Debug)]
        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            try
            {
                base.RefreshForm(sender, e);

                // Both flags are collected across all checks, so an event matching several rules
                // still triggers one refresh at most, and the refresh always runs before any
                // selection.
                bool doRefresh = false;
                bool doSelect = false;

                if (e.Objects is not null)
                {
                    if (e.Objects.ContainsKey("UPDATE-MAPPING-VALUES") && IsMatch(e.Objects))
                    {
                        doRefresh = true;
                    }

                    if (e.Objects.ContainsKey("TAX-RETURN-STATE-CHANGED") && e.Objects.ContainsKey("TRYearID"))
                    {
                        var TRYear = e.Objects["TRYearID"];

                        // Years are compared as strings, so a TRYearID of "42" matches
                        // CurrentTRYearID 42. Events for any other year are ignored.
                        if (TRYear == CurrentTRYearID.ToString())
                        {
                            doRefresh = true;
                        }
                    }

                    // A navigate event only selects a cell and never reloads the data.
                    if (e.Objects.ContainsKey("TRDTC-NAVIGATE") && e.Objects.ContainsKey("TRYearID"))
                    {
                        var TRYear = e.Objects["TRYearID"];

                        if (TRYear == CurrentTRYearID.ToString())
                        {
                            doSelect = true;
                        }
                    }

                    var window = string.Empty;

                    if (e.Objects.ContainsKey("Window"))
                    {
                        window = e.Objects["Window"];

                        // Only these four window names can set the flag, and any other Window
                        // value leaves both flags unchanged.
                        if (window == "TRCTC" || window == "TRDTMapping" || window == "TRReviewComment" || window == "ExchangeRateManager")
                        { 
                            if (window == "ExchangeRateManager")
                            {
                                // A non-numeric currency ID throws here and lands in the catch
                                // below, so no refresh or selection happens.
                                var currencyID1 = int.Parse(e.Objects["OriginCurrencyID"]);
                                var currencyID2 = int.Parse(e.Objects["DestinationCurrencyID"]);

                                // The pair matches in either direction. With local currency ID 3
                                // and functional ID 7, both 3→7 and 7→3 refresh.
                                if ((currencyID1 == ThisLC.ID && currencyID2 == ThisFC.ID) || (currencyID1 == ThisFC.ID && currencyID2 == ThisLC.ID))
                                {
                                    doRefresh = true;
                                }
                            }

                            if (window == "TRReviewComment")
                            {
                                var calculationType = e.Objects["CalculationType"];
                                var TRYear = e.Objects["TRYearID"];

                                if (calculationType == "DTC")
                                { 
                                    if (TRYear == CurrentTRYearID.ToString())
                                    {
                                        doRefresh = true;
                                    }
                                }
                            }

                            else if (e.Objects.ContainsKey("TRYearID"))
                            {
                                var TRYear = e.Objects["TRYearID"];

                                if (TRYear == CurrentTRYearID.ToString())
                                {
                                    doRefresh = true;
                                }
                            }
                        }
                    }
                }

                if (doRefresh)
                {
                    // CanShow may open the missing exchange rates dialog. Cancelling it closes
                    // this window, and the early return skips any pending selection.
                    if (CanShow(this))
                    {
                        DoRefresh();
                    }
                    else
                    {
                        Program.MainTCForm.CloseWindowByID(ScreenId);
                        return;
                    }
                }

                if (doSelect)
                {
                    // ItemID must be convertible to a long. Qualifier is passed through as the
                    // cell identifier.
                    var ID = Convert.ToInt64(e.Objects["ItemID"]);
                    var cell = e.Objects["Qualifier"];

                    SelectCell(ID, cell);
                }
            }
            catch (Exception ex)
            {
                // Any failure is reported at medium severity and the event is otherwise dropped.
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
        }

        [Trace(Level = TraceLevel.Debug)]
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            var localData = base.ProcessUpdateLocalData(data);

            // With no XML, the base dictionary is returned without the DTC entries, and LoadLists'
            // reads of those keys would then fail.
            if (data == null) { return localData; }

            // These four keys are read back and cast by LoadLists right after parsing.
            localData["CalcOptions"] = XmlHelpers.ParseAndCreateFromXML<DTCCalcOptions>(data);
            localData["LocalCurrency"] = XmlHelpers.ParseAndCreateFromXML<LocalCurrency>(data);
            localData["FunctionalCurrency"] = XmlHelpers.ParseAndCreateFromXML<FunctionalCurrency>(data);

            localData["TRYear"] = XmlHelpers.ParseAndCreateFromXML<TRYear>(data);

            return localData;
        }

        [Trace(Level = TraceLevel.Debug)]
        protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
        {
            var localData = base.ProcessRowLocalData(rowIndex, data);

            if (data == null) { return localData; }

            // Per-row entries are parsed from the row's own XML node and keyed separately for each
            // row index.
            localData["Annotation"] = XmlHelpers.ParseAndCreateFromXML<Annotation>(data);
            localData["DTInfo"] = XmlHelpers.ParseAndCreateFromXML<DTCInfo>(data);
            localData["CalculationGroup"] = XmlHelpers.ParseAndCreateFromXML<CalculationGroup>(data);
            localData["AddDelete"] = XmlHelpers.ParseAndCreateFromXML<AddDelete>(data);
            localData["Move"] = XmlHelpers.ParseAndCreateFromXML<Move>(data);
            localData["Validate"] = XmlHelpers.ParseAndCreateFromXML<Validate>(data);

            return localData;
        }

        [Trace(Level = TraceLevel.Debug)]
        protected override object GetPrintExportOptions()
        {
            // The single entry carries the functional-currency display flag as "True" or "False"
            // from bool.ToString().
            return new Dictionary<CalculationSelection, string>()
            {
                { CalculationSelection.DisplayFC, _showFC.ToString() },
            };
        }

        [Trace(Level = TraceLevel.Debug)]
        protected override CalculationSelection GetSelectPrintCalculations()
        {
            var frm = new TRCalculationSelector
            {
                AllowRTC = ThisCalcOptions.RoyaltyAvailable,
            };

            // Cancelling returns the zero enum value, meaning nothing was selected.
            if (frm.ShowDialog(this) != DialogResult.OK) { return 0; }

            return frm.SelectedCalculations;
        }

        [Trace(Level = TraceLevel.Debug)]
        protected override CalculationSelection GetSelectExportCalculations()
        {
            // Export differs from print only in also offering the workbook option.
            var frm = new TRCalculationSelector
            {
                AllowRTC = ThisCalcOptions.RoyaltyAvailable,
                AllowWorkbook = true
            };

            if (frm.ShowDialog(this) != DialogResult.OK) { return 0; }

            return frm.SelectedCalculations;
        }

        [Trace(Level = TraceLevel.Debug)]
        protected override string GetIndividualExportFileName()
        {
            // Underscores in the calculation type become spaces, and the name has the form
            // "<company> - <type> - <year description>.xlsx".
            var filename = ThisCompany.Name + " - " + ThisCalculationType.Value.Replace("_", " ") + " - " + ThisTRYear.Description + ".xlsx";

            return filename;
        }

        [Trace(Level = TraceLevel.Debug)]
        protected override string GetWorkbookExportFileName()
        {
            // Uses the fixed word "Workbook" in place of the calculation type.
            var filename = ThisCompany.Name + " - Workbook - " + ThisTRYear.Description + ".xlsx";

            return filename;
        }

        [Trace(Level = TraceLevel.Debug)]
        protected override string GetCombinedExportFileName()
        {
            // Uses the fixed word "TR" for the combined export.
            var filename = ThisCompany.Name + " - TR - " + ThisTRYear.Description + ".xlsx";

            return filename;
        }

        [Trace(Level = TraceLevel.Info)]
        public bool CanShow(IWin32Window parent)
        {
            var frm = new MissingExchangeRates
            {
                CurrentCalculationType = ERCalculationSelection.DTC,
                CurrentCalculationID = CurrentTRYearID,
                CurrentCompanyID = CurrentCompanyID
            };

            // Only a Cancel result blocks showing. Any other result of MaybeShow counts as
            // allowed.
            if (frm.MaybeShow(parent) == DialogResult.Cancel) { return false; }

            return true;
        }

        #endregion


        #region Internal/Private Methods/Properties
        [Trace(Level = TraceLevel.Debug)]
        internal void CheckMapping()
        {
            // The mapping dialog opens only when the calculation options require mapping, and its
            // result is not examined.
            if (ThisCalcOptions.MappingRequired)
            {
                var frmMapping = new TRDTMapping
                {
                    CurrentCompanyID = CurrentCompanyID,
                    CurrentCalculationID = CurrentTRYearID
                };
                frmMapping.ShowDialog(this);
            }
        }

        [Trace(Level = TraceLevel.Debug)]
        private void LoadLists()
        {
            // The response XML is parsed into LocalData before the cached fields below are read
            // from it.
            ParseReceivedXML(Utils.ServerPostCall<string>("TRDTC/GetDTXML",
                new Dictionary<string, object>
                {
                    {"TRYearID", CurrentTRYearID },
                    {"ShowFC", _showFC },
                    {"LockInfo", LockInfo },
                    {"Roles", Program.Roles }
                }));

            // After parsing, the lock ID sent to the server is replaced with the ID of the lock
            // the reply produced.
            LockInfo.LockID = ThisLock.ID;

            // The casts depend on ProcessUpdateLocalData having stored objects of these types
            // under these keys.
            ThisCalcOptions = (DTCCalcOptions)LocalData["CalcOptions"];

            ThisLC = (RenveFen.Data.Currency)LocalData["LocalCurrency"];
            ThisFC = (RenveFen.Data.Currency)LocalData["FunctionalCurrency"];

            ThisTRYear = (RenveFen.Data.TRYear)LocalData["TRYear"];

            // Workflow runs last so it sees the refreshed options, currencies and year.
            Workflow();
        }

        #endregion
    }
}
