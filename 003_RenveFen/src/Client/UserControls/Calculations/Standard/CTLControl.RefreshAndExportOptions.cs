/*
 * Handles refresh notifications for this calculation screen, turns server XML into keyed local
 * data at update, column, row and cell level, supplies print and export choices and file names,
 * checks for missing exchange rates and loads the screen's data from the server. Every method is
 * bracketed by TraceMethodEnter and TraceMethodLeave, passing the start timestamp from one to the
 * other and tracing either the result or the exception before rethrowing. RefreshForm uses CanShow
 * to decide whether the screen may stay open before it reloads. The four keys that
 * ProcessUpdateLocalData adds are the ones LoadLists later reads back from LocalData and casts
 * into ThisCalcOptions, ThisLastAcceptedYear, ThisLC and ThisFC before calling Workflow.
 */
using RenveFen.Tracer.Serilog.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Forms.Dialogs.Calculations.Accrual;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Utilities;
using RenveFen.Utilities.Xml;
namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class CTLControl : MappableControl
    {
        /// <summary>
        /// Returns 0 when ShouldTrace declines the call, otherwise the Stopwatch timestamp taken
        /// just after TraceEnter. Callers keep this value and hand it to TraceMethodLeave, so a 0
        /// there means the entry was not traced.
        /// </summary>
        private static long TraceMethodEnter(string methodName, string traceLevel, string[] argumentNames, object[] argumentValues)
        {
            long _startTimestamp = 0;

            // The trace level travels as a single named option. Methods in this file pass "2",
            // except CanShow, which passes "1".
            Tuple<string, string>[] _traceOptions = new Tuple<string, string>[] { Tuple.Create("traceLevel", traceLevel) };

            // ShouldTrace receives the argument names and values, so whether a call is traced can
            // depend on what was passed, not only on the method name.
            if (CTLControlTracer.ShouldTrace(methodName, _traceOptions, argumentNames, argumentValues))
            {
                CTLControlTracer.TraceEnter(methodName, _traceOptions, argumentNames, argumentValues);
                _startTimestamp = Stopwatch.GetTimestamp();
            }

            return _startTimestamp;
        }

        /// <summary>
        /// ShouldTrace is evaluated again here, independently of entry, using the result arrays.
        /// The callers' convention is a null name for a returned value, "$exception" for a thrown
        /// exception, and null arrays for a void return.
        /// </summary>
        private static void TraceMethodLeave(string methodName, string traceLevel, long startTimestamp, string[] resultNames, object[] resultValues)
        {
            Tuple<string, string>[] _traceOptions = new Tuple<string, string>[] { Tuple.Create("traceLevel", traceLevel) };

            if (CTLControlTracer.ShouldTrace(methodName, _traceOptions, resultNames, resultValues))
            {
                CTLControlTracer.TraceLeave(methodName, _traceOptions, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
        }

        /// <summary>
        /// Reacts to a broadcast refresh whose e.Objects map of string keys and values describes
        /// what changed. The outcome is a reload through DoRefresh, a cell selection, closing this
        /// window, or nothing.
        /// </summary>
        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            long RefreshForm_traceFormMemory = TraceMethodEnter("RefreshForm(Object, RefreshWindowEventArgs)", "2", new string[] { "sender", "e" }, new object[] { sender, e });

            try
            {
                // The inner catch reports any failure to Program.HandleError at medium severity
                // and lets execution continue to the final trace. The outer catch therefore only
                // sees an exception raised by that error handling itself.
                try
                {
                    base.RefreshForm(sender, e);

                    // Both flags accumulate across the independent checks below, so a single event
                    // can request both a reload and a navigation.
                    bool _updateRequired = false;

                    bool _navigateRequired = false;

                    if (e.Objects != null)
                    {
                        if (e.Objects.ContainsKey("UPDATE-MAPPING-VALUES") && IsMatch(e.Objects))
                        {
                            _updateRequired = true;
                        }
                        // Tax period IDs are compared as text against
                        // CurrentTaxPeriodID.ToString(). For example, an ID of 42 matches "42" but
                        // not "042".
                        if (e.Objects.ContainsKey("CALCULATION-STATE-CHANGED") && e.Objects.ContainsKey("TaxPeriodID") && e.Objects["TaxPeriodID"] == CurrentTaxPeriodID.ToString())
                        {
                            _updateRequired = true;
                        }
                        // Navigation also needs an "ItemID" entry, which is read only later, after
                        // any reload.
                        if (e.Objects.ContainsKey("CTL-NAVIGATE") && e.Objects.ContainsKey("TaxPeriodID") && e.Objects["TaxPeriodID"] == CurrentTaxPeriodID.ToString())
                        {
                            _navigateRequired = true;
                        }

                        string _windowName = string.Empty;
                        string _transactionWindowName = string.Empty;

                        // When a "Window" key is present, only the three window names below are
                        // handled. Any other name returns at once and discards flags set above, so
                        // "UPDATE-MAPPING-VALUES" with Window "X" does nothing. Without a "Window"
                        // key, the earlier flags stand.
                        if (e.Objects.ContainsKey("Window"))
                        {
                            _windowName = e.Objects["Window"];
                            // _transactionWindowName keeps the window name for the branch tests,
                            // while _windowName is reused below to hold the tax period ID in the
                            // CTC case.
                            _transactionWindowName = e.Objects["Window"];

                            if (_transactionWindowName == "CTC" || _transactionWindowName == "AccReviewComments" || _transactionWindowName == "ExchangeRateManager")
                            {
                                if (_transactionWindowName == "ExchangeRateManager")
                                {
                                    // int.Parse throws on a non-numeric value, and the exception
                                    // ends up in the inner catch and HandleError without
                                    // reloading.
                                    var _originCurrencyID = int.Parse(e.Objects["OriginCurrencyID"]);
                                    var _destinationCurrencyID = int.Parse(e.Objects["DestinationCurrencyID"]);
                                    // Either direction of the pair counts. For example, origin
                                    // ThisLC.ID with destination ThisFC.ID, or the reverse, both
                                    // trigger a reload, while any pair involving a third currency
                                    // does not.
                                    if ((_originCurrencyID == ThisLC.ID && _destinationCurrencyID == ThisFC.ID) || (_originCurrencyID == ThisFC.ID && _destinationCurrencyID == ThisLC.ID))
                                    {
                                        _updateRequired = true;
                                    }
                                }
                                else if (_transactionWindowName == "AccReviewComments")
                                {
                                    var _accountingCalcType = e.Objects["CalculationType"];
                                    var _accountingCalcID = e.Objects["CalculationID"];

                                    // Requires both the literal type "CTL" and the calculation ID
                                    // as the current tax period in text form.
                                    if ((_accountingCalcType == "CTL") && (_accountingCalcID == CurrentTaxPeriodID.ToString()))
                                    {
                                        _updateRequired = true;
                                    }
                                }
                                else
                                {
                                    // For "CTC", the reload depends on the tax period ID alone.
                                    // Without that key the flags are left as they were.
                                    if (e.Objects.ContainsKey("TaxPeriodID"))
                                    {
                                        _windowName = e.Objects["TaxPeriodID"];
                                        if (_windowName == CurrentTaxPeriodID.ToString())
                                        {
                                            _updateRequired = true;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                TraceMethodLeave("RefreshForm(Object, RefreshWindowEventArgs)", "2", RefreshForm_traceFormMemory, null, null);

                                return;
                            }
                        }
                    }

                    if (_updateRequired)
                    {
                        // CanShow may present the missing exchange rates dialog. If the user
                        // cancels it, this screen asks the main form to close its own window by
                        // ScreenId instead of reloading.
                        if (!CanShow(this))
                        {
                            // CLOSES ITS OWN WINDOW
                            Program.MainTCForm.CloseWindowByID(ScreenId);

                            // This traces the exit itself because returning here skips the final
                            // TraceMethodLeave.
                            TraceMethodLeave("RefreshForm(Object, RefreshWindowEventArgs)", "2", RefreshForm_traceFormMemory, null, null);

                            return;
                        }
                        else
                        {
                            DoRefresh();
                        }
                    }

                    // Runs after any DoRefresh in the same call, so the selection is made on the
                    // reloaded grid.
                    if (_navigateRequired)
                    {
                        var _ItemID = Convert.ToInt64(e.Objects["ItemID"]);
                        SelectCell(_ItemID);
                    }
                }
                catch (System.Exception _exception)
                {
                    Program.HandleError(_exception, Program.Severity.Medium, null);
                }
            }
            catch (System.Exception _exception)
            {
                TraceMethodLeave("RefreshForm(Object, RefreshWindowEventArgs)", "2", RefreshForm_traceFormMemory, new string[] { "$exception" }, new object[] { _exception });
                throw;
            }

            // Reached on normal completion and also after the inner catch has handled an error.
            TraceMethodLeave("RefreshForm(Object, RefreshWindowEventArgs)", "2", RefreshForm_traceFormMemory, null, null);
        }

        /// <summary>
        /// Adds update-level objects to the dictionary built by the base class. The keys
        /// "CalcOptions", "LastAcceptedYear", "LocalCurrency" and "FunctionalCurrency" must stay in
        /// step with the reads in LoadLists. With null data the base result is returned unchanged.
        /// </summary>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            long ProcessUpdateLocalData_traceFormMemory = TraceMethodEnter("ProcessUpdateLocalData(XPathNavigator)", "2", new string[] { "data" }, new object[] { data });

            try
            {
                var _return = base.ProcessUpdateLocalData(data);

                if (data != null)
                {
                    // Indexer assignment overwrites any entry the base already placed under the
                    // same key.
                    _return["CalcOptions"] = XmlHelpers.ParseAndCreateFromXML<Data.CalcOptions.GeneralCalcOptions>(data);
                    _return["LastAcceptedYear"] = XmlHelpers.ParseAndCreateFromXML<RenveFen.Data.TaxYear>(data);

                    _return["LocalCurrency"] = XmlHelpers.ParseAndCreateFromXML<RenveFen.Data.LocalCurrency>(data);
                    _return["FunctionalCurrency"] = XmlHelpers.ParseAndCreateFromXML<RenveFen.Data.FunctionalCurrency>(data);
                }

                TraceMethodLeave("ProcessUpdateLocalData(XPathNavigator)", "2", ProcessUpdateLocalData_traceFormMemory, new string[] { null }, new object[] { _return });

                return _return;

            }
            catch (System.Exception _exception)
            {
                TraceMethodLeave("ProcessUpdateLocalData(XPathNavigator)", "2", ProcessUpdateLocalData_traceFormMemory, new string[] { "$exception" }, new object[] { _exception });
                throw;
            }
        }

        /// <summary>
        /// Adds column-level objects under the keys "TaxYear" and "AddDeleteColumn", since nameof
        /// yields the bare type names. With null data nothing is added.
        /// </summary>
        protected override Dictionary<string, object> ProcessColumnLocalData(int colIndex, XPathNavigator data)
        {
            long ProcessColumnLocalData_traceFormMemory = TraceMethodEnter("ProcessColumnLocalData(Int32, XPathNavigator)", "2", new string[] { "colIndex", "data" }, new object[] { colIndex, data });

            try
            {
                var _return = base.ProcessColumnLocalData(colIndex, data);

                if (data != null)
                {
                    _return[nameof(TaxYear)] = XmlHelpers.ParseAndCreateFromXML<TaxYear>(data);
                    _return[nameof(AddDeleteColumn)] = XmlHelpers.ParseAndCreateFromXML<AddDeleteColumn>(data);
                }

                TraceMethodLeave("ProcessColumnLocalData(Int32, XPathNavigator)", "2", ProcessColumnLocalData_traceFormMemory, new string[] { null }, new object[] { _return });

                return _return;

            }
            catch (System.Exception _exception)
            {
                TraceMethodLeave("ProcessColumnLocalData(Int32, XPathNavigator)", "2", ProcessColumnLocalData_traceFormMemory, new string[] { "$exception" }, new object[] { _exception });
                throw;
            }
        }

        /// <summary>
        /// Adds six row-level objects. "Validate" is written as a literal, but it is the same
        /// string nameof would give, so all keys equal their type names.
        /// </summary>
        protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
        {
            long ProcessRowLocalData_traceFormMemory = TraceMethodEnter("ProcessRowLocalData(Int32, XPathNavigator)", "2", new string[] { "rowIndex", "data" }, new object[] { rowIndex, data });

            try
            {
                var _return = base.ProcessRowLocalData(rowIndex, data);

                if (data != null)
                {
                    _return[nameof(Annotation)] = XmlHelpers.ParseAndCreateFromXML<Annotation>(data);
                    _return[nameof(CalculationGroup)] = XmlHelpers.ParseAndCreateFromXML<CalculationGroup>(data);
                    _return[nameof(CalculationItem)] = XmlHelpers.ParseAndCreateFromXML<CalculationItem>(data);
                    _return[nameof(CompanyJournal)] = XmlHelpers.ParseAndCreateFromXML<CompanyJournal>(data);

                    _return[nameof(AddDelete)] = XmlHelpers.ParseAndCreateFromXML<AddDelete>(data);
                    _return["Validate"] = XmlHelpers.ParseAndCreateFromXML<Validate>(data);
                }

                TraceMethodLeave("ProcessRowLocalData(Int32, XPathNavigator)", "2", ProcessRowLocalData_traceFormMemory, new string[] { null }, new object[] { _return });

                return _return;

            }
            catch (System.Exception _exception)
            {
                TraceMethodLeave("ProcessRowLocalData(Int32, XPathNavigator)", "2", ProcessRowLocalData_traceFormMemory, new string[] { "$exception" }, new object[] { _exception });
                throw;
            }
        }

        /// <summary>
        /// Adds a single cell-level CTLInfo entry to the base dictionary when data is present.
        /// </summary>
        protected override Dictionary<string, object> ProcessCellLocalData(int rowIndex, int columnIndex, XPathNavigator data)
        {
            long ProcessCellLocalData_traceFormMemory = TraceMethodEnter("ProcessCellLocalData(Int32, Int32, XPathNavigator)", "2", new string[] { "rowIndex", "columnIndex", "data" }, new object[] { rowIndex, columnIndex, data });

            try
            {
                var _return = base.ProcessCellLocalData(rowIndex, columnIndex, data);

                if (data != null)
                {
                    _return[nameof(CTLInfo)] = XmlHelpers.ParseAndCreateFromXML<CTLInfo>(data);
                }

                TraceMethodLeave("ProcessCellLocalData(Int32, Int32, XPathNavigator)", "2", ProcessCellLocalData_traceFormMemory, new string[] { null }, new object[] { _return });

                return _return;

            }
            catch (System.Exception _exception)
            {
                TraceMethodLeave("ProcessCellLocalData(Int32, Int32, XPathNavigator)", "2", ProcessCellLocalData_traceFormMemory, new string[] { "$exception" }, new object[] { _exception });
                throw;
            }
        }

        /// <summary>
        /// Builds a fresh dictionary on each call with one entry, mapping the NonCurrent selection
        /// to the text form of _showFC. _showFC is the same flag LoadLists sends to the server as
        /// "ShowFC".
        /// </summary>
        protected override object GetPrintExportOptions()
        {
            long GetPrintExportOptions_traceFormMemory = TraceMethodEnter("GetPrintExportOptions()", "2", null, null);

            try
            {
                Dictionary<Data.CalculationSelection, string> _printExportOptions = new Dictionary<Data.CalculationSelection, string>
                {
                    { Data.CalculationSelection.NonCurrent, _showFC.ToString() },
                };

                TraceMethodLeave("GetPrintExportOptions()", "2", GetPrintExportOptions_traceFormMemory, new string[] { null }, new object[] { _printExportOptions });

                return _printExportOptions;

            }
            catch (System.Exception _exception)
            {
                TraceMethodLeave("GetPrintExportOptions()", "2", GetPrintExportOptions_traceFormMemory, new string[] { "$exception" }, new object[] { _exception });
                throw;
            }
        }

        /// <summary>
        /// Shows the calculation selector modally, with CBC and royalty choices enabled according
        /// to the current calc options. Any result other than OK returns 0, the default
        /// CalculationSelection, which is also the value traced.
        /// </summary>
        protected override RenveFen.Data.CalculationSelection GetSelectPrintCalculations()
        {
            long GetSelectPrintCalculations_traceFormMemory = TraceMethodEnter("GetSelectPrintCalculations()", "2", null, null);

            try
            {
                var _selectPrintCalculations = new AccCalculationSelector
                {
                    AllowCBC = ThisCalcOptions.CBCAvailable,
                    AllowRoyalty = ThisCalcOptions.RoyaltyAvailable
                };

                // Passing this makes the control the dialog owner, and the call blocks until the
                // dialog closes.
                DialogResult _dialogResult = _selectPrintCalculations.ShowDialog(this);

                if (_dialogResult != DialogResult.OK)
                {
                    TraceMethodLeave("GetSelectPrintCalculations()", "2", GetSelectPrintCalculations_traceFormMemory, new string[] { null }, new object[] { default(Data.CalculationSelection) });

                    return 0;
                }

                var _return = _selectPrintCalculations.SelectedCalculations;

                TraceMethodLeave("GetSelectPrintCalculations()", "2", GetSelectPrintCalculations_traceFormMemory, new string[] { null }, new object[] { _return });

                return _return;

            }
            catch (System.Exception _exception)
            {
                TraceMethodLeave("GetSelectPrintCalculations()", "2", GetSelectPrintCalculations_traceFormMemory, new string[] { "$exception" }, new object[] { _exception });
                throw;
            }
        }

        protected override RenveFen.Data.CalculationSelection GetSelectExportCalculations()
        {
            long GetSelectExportCalculations_traceFormMemory = TraceMethodEnter("GetSelectExportCalculations()", "2", null, null);

            try
            {
                // Same flow as the print selection, except that AllowWorkbook is enabled here and
                // not for printing.
                var _selectExportCalculations = new AccCalculationSelector
                {
                    AllowCBC = ThisCalcOptions.CBCAvailable,
                    AllowRoyalty = ThisCalcOptions.RoyaltyAvailable,
                    AllowWorkbook = true
                };

                DialogResult _dialogResult = _selectExportCalculations.ShowDialog(this);

                if (_dialogResult != DialogResult.OK)
                {
                    TraceMethodLeave("GetSelectExportCalculations()", "2", GetSelectExportCalculations_traceFormMemory, new string[] { null }, new object[] { default(Data.CalculationSelection) });

                    return 0;
                }

                var _return = _selectExportCalculations.SelectedCalculations;

                TraceMethodLeave("GetSelectExportCalculations()", "2", GetSelectExportCalculations_traceFormMemory, new string[] { null }, new object[] { _return });

                return _return;
            }
            catch (System.Exception _exception)
            {
                TraceMethodLeave("GetSelectExportCalculations()", "2", GetSelectExportCalculations_traceFormMemory, new string[] { "$exception" }, new object[] { _exception });
                throw;
            }
        }

        /// <summary>
        /// Builds the file name from company name, calculation type with underscores turned into
        /// spaces, and period description. For example, "Alpha", "Deferred_Tax" and "P1" give
        /// "Alpha - Deferred Tax - P1.xlsx".
        /// </summary>
        protected override string GetIndividualExportFileName()
        {
            long GetIndividualExportFileName_traceFormMemory = TraceMethodEnter("GetIndividualExportFileName()", "2", null, null);

            try
            {
                var _return = ThisCompany.Name + " - " + ThisCalculationType.Value.Replace("_", " ") + " - " + ThisTaxPeriod.Description + ".xlsx";

                TraceMethodLeave("GetIndividualExportFileName()", "2", GetIndividualExportFileName_traceFormMemory, new string[] { null }, new object[] { _return });

                return _return;
            }
            catch (System.Exception _exception)
            {
                TraceMethodLeave("GetIndividualExportFileName()", "2", GetIndividualExportFileName_traceFormMemory, new string[] { "$exception" }, new object[] { _exception });
                throw;
            }
        }

        /// <summary>
        /// Same pattern as the individual name, with the fixed word "Workbook" in place of the
        /// calculation type. For example, "Alpha - Workbook - P1.xlsx".
        /// </summary>
        protected override string GetWorkbookExportFileName()
        {
            long GetWorkbookExportFileName_traceFormMemory = TraceMethodEnter("GetWorkbookExportFileName()", "2", null, null);

            try
            {
                var _return = ThisCompany.Name + " - Workbook - " + ThisTaxPeriod.Description + ".xlsx";

                TraceMethodLeave("GetWorkbookExportFileName()", "2", GetWorkbookExportFileName_traceFormMemory, new string[] { null }, new object[] { _return });

                return _return;
            }
            catch (System.Exception _exception)
            {
                TraceMethodLeave("GetWorkbookExportFileName()", "2", GetWorkbookExportFileName_traceFormMemory, new string[] { "$exception" }, new object[] { _exception });
                throw;
            }
        }

        /// <summary>
        /// Drops the middle segment entirely. For example, "Alpha - P1.xlsx".
        /// </summary>
        protected override string GetCombinedExportFileName()
        {
            long GetCombinedExportFileName_traceFormMemory = TraceMethodEnter("GetCombinedExportFileName()", "2", null, null);

            try
            {
                var _return = ThisCompany.Name + " - " + ThisTaxPeriod.Description + ".xlsx";

                TraceMethodLeave("GetCombinedExportFileName()", "2", GetCombinedExportFileName_traceFormMemory, new string[] { null }, new object[] { _return });

                return _return;
            }
            catch (System.Exception _exception)
            {
                TraceMethodLeave("GetCombinedExportFileName()", "2", GetCombinedExportFileName_traceFormMemory, new string[] { "$exception" }, new object[] { _exception });
                throw;
            }
        }

        #region Check for missing Exchange Rates
        /// <summary>
        /// Asks the missing exchange rates dialog, scoped to this calculation type, tax period and
        /// company, whether the screen may be shown. Only a Cancel result gives false, and every
        /// other result from MaybeShow gives true.
        /// </summary>
        public bool CanShow(IWin32Window parent)
        {
            long CanShow_traceFormMemory = TraceMethodEnter("CanShow(IWin32Window)", "1", new string[] { "parent" }, new object[] { parent });

            try
            {
                MissingExchangeRates _decisionForm = new MissingExchangeRates
                {
                    CurrentCalculationType = Forms.Dialogs.Calculations.ERCalculationSelection.CTL,
                    CurrentCalculationID = CurrentTaxPeriodID,
                    CurrentCompanyID = CurrentCompanyID
                };

                if (_decisionForm.MaybeShow(parent) == DialogResult.Cancel)
                {
                    TraceMethodLeave("CanShow(IWin32Window)", "1", CanShow_traceFormMemory, new string[] { null }, new object[] { false });

                    return false;
                }

                TraceMethodLeave("CanShow(IWin32Window)", "1", CanShow_traceFormMemory, new string[] { null }, new object[] { true });

                return true;
            }
            catch (System.Exception _exception)
            {
                TraceMethodLeave("CanShow(IWin32Window)", "1", CanShow_traceFormMemory, new string[] { "$exception" }, new object[] { _exception });
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Loads the screen's data in a fixed order: server call, XML parse, lock and calculation
        /// IDs, cached option and currency values, then Workflow. The final trace is recorded only
        /// on success. A failure anywhere is traced and rethrown to the caller.
        /// </summary>
        private void LoadLists()
        {
            long LoadLists_traceFormMemory = TraceMethodEnter("LoadLists()", "2", null, null);

            try
            {
                // Posts the tax period, the foreign currency display flag, the current lock
                // information and the user's roles, and receives the screen's data as an XML
                // string.
                string _xml = Utils.ServerPostCall<string>("CTL/GetCTLXML", new Dictionary<string, object> {
                    { "TaxPeriodID", CurrentTaxPeriodID },
                    { "ShowFC", _showFC },
                    { "LockInfo", LockInfo },
                    { "Roles", Program.Roles },
                });

                ParseReceivedXML(_xml);

                // Copied after parsing so LockInfo carries the ID of ThisLock as it stands once
                // the reply has been processed.
                LockInfo.LockID = ThisLock.ID;

                CalculationID = CurrentTaxPeriodID;

                // These casts assume the parsed data left all four keys in LocalData with
                // compatible types. A missing or mismatched entry throws before any of the four
                // properties below is changed.
                Data.CalcOptions.GeneralCalcOptions _ThisCalcOptions = (Data.CalcOptions.GeneralCalcOptions)LocalData["CalcOptions"];
                Data.Currency _ThisLC = (Data.Currency)LocalData["LocalCurrency"];
                Data.Currency _ThisFC = (Data.Currency)LocalData["FunctionalCurrency"];
                TaxYear _ThisLastAcceptedYear = ((TaxYear)LocalData["LastAcceptedYear"]);

                // Assigned only after every read has succeeded, so the four properties are updated
                // together or not at all.
                ThisCalcOptions = _ThisCalcOptions;
                ThisLastAcceptedYear = _ThisLastAcceptedYear;
                ThisLC = _ThisLC;
                ThisFC = _ThisFC;

                // Runs last, so it sees the freshly assigned options, currencies and last accepted
                // year.
                Workflow();

            }
            catch (System.Exception _exception)
            {
                TraceMethodLeave("LoadLists()", "2", LoadLists_traceFormMemory, new string[] { "$exception" }, new object[] { _exception });
                throw;
            }

            TraceMethodLeave("LoadLists()", "2", LoadLists_traceFormMemory, null, null);
        }
    }
}
