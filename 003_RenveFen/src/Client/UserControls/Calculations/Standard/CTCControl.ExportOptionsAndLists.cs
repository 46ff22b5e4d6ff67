/*
 * Supplies the CTC control's row parsing, print and export choices, export file names, a missing
 * exchange rate check and the main data load, all around one shared tracer. Every method uses the
 * same wrapper: ShouldTrace gates a TraceEnter that records a start timestamp, each return passes
 * its value to TraceLeave, and any exception is traced under "$exception" and rethrown. LoadLists
 * posts to "CTC/GetCTXML", hands the reply to ParseReceivedXML, copies typed entries from
 * LocalData into fields and only then runs Workflow. The print and export selectors read
 * ThisCTCCalcOptions, which LoadLists assigns, so they depend on a successful load.
 */
#pragma warning disable IDE1006
#region Using Directives
using DevExpress.XtraEditors;
using System;
using System.Xml.XPath;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Forms.Dialogs.Calculations.Accrual;
using RenveFen.Client.Helpers;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data.CalcOptions;

using RenveFen.Data;
using RenveFen.Utilities.Exceptions;
using RenveFen.Utilities.Xml;
using System.Collections.Generic;
using DevExpress.XtraPrinting;
using System.Windows.Forms;
using RenveFen.Data.Extensions;
using DevExpress.XtraTreeList.Nodes;
using System.ComponentModel.DataAnnotations;
#endregion
namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class CTCControl : MappableControl
    {
        #region Private Variables

        /// <summary>
        /// One static tracer, categorised by the CTCControl type, is shared by every instance and
        /// every method here; each call names its method by signature string so entries and exits
        /// can be matched in the log.
        /// </summary>
        private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter
            CTCControlTracer =
                new
                    RenveFen.Tracer.Serilog.Adapters.LoggerAdapter(typeof(RenveFen.Client.UserControls.Calculations.Standard.CTCControl)
                    );

        #endregion

        /// <summary>
        /// Builds the per-row dictionary by starting from the base implementation and, when XML is
        /// supplied, adding four parsed objects under the keys "Annotation", "Move", "AddDelete"
        /// and "Validate". The indexer assignments replace any entries the base already put under
        /// those keys.
        /// </summary>
        protected override Dictionary<string, object>
        ProcessRowLocalData(int rowIndex, XPathNavigator data)
        {
            // Start timestamp handed to TraceLeave for elapsed time; it stays 0 when ShouldTrace
            // skipped the entry trace.
            long _dir_sw = 0;

            // The level tuple, parameter names and values are built on every call, even when
            // tracing is off, because ShouldTrace needs them to decide.
            if (CTCControlTracer.ShouldTrace("ProcessRowLocalData(Int32, XPathNavigator)",
                    new[] { Tuple.Create("traceLevel", "2") },
                    new[] { "rowIndex", "data" },
                    new object[] { rowIndex, data })) {
                CTCControlTracer.TraceEnter("ProcessRowLocalData(Int32, XPathNavigator)",
                    new[] { Tuple.Create("traceLevel", "2") },
                    new[] { "rowIndex", "data" },
                    new object[] { rowIndex, data });
                _dir_sw = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try {
                // The base call runs first and before the null check, so even a row with no XML
                // still gets the base entries.
                var ThisDict = base.ProcessRowLocalData(rowIndex, data);
                // With null data the method returns the base dictionary as is, so callers can't
                // assume the four parsed keys exist for every row.
                if (data == null) {
                    {
                        // The cast is to the dictionary's own type; the value is only traced and
                        // returned.
                        var __trace_result =
                            ((System.Collections.Generic.Dictionary<string,
                              object>)ThisDict);

                        // The return value is traced under a single null name, which is how each
                        // method here marks a result rather than a parameter.
                        if (CTCControlTracer.ShouldTrace(
                            "ProcessRowLocalData(Int32, XPathNavigator)",
                            new[] { Tuple.Create("traceLevel", "2") },
                            new string[] { null },
                            new object[] { __trace_result })) {
                            CTCControlTracer.TraceLeave(
                                "ProcessRowLocalData(Int32, XPathNavigator)",
                                new[] { Tuple.Create("traceLevel", "2") },
                                _dir_sw,
                                System.Diagnostics.Stopwatch.GetTimestamp(),
                                new string[] { null },
                                new object[] { __trace_result });
                        }

                        return __trace_result;
                    };
                }

                // All four parses read the same navigator with a null second argument, so each
                // type picks its own part from the same row XML.
                ThisDict["Annotation"] =
                    XmlHelpers.ParseAndCreateFromXML<Annotation>(data, null);

                ThisDict["Move"] =
                    XmlHelpers.ParseAndCreateFromXML<Move>(data, null);

                ThisDict["AddDelete"] =
                    XmlHelpers.ParseAndCreateFromXML<AddDelete>(data, null);

                // The Validate entry is the last one added before the dictionary is returned.
                ThisDict["Validate"] =
                    XmlHelpers.ParseAndCreateFromXML<Validate>(data, null);

                {
                    var __trace_result =
                        ((System.Collections.Generic.Dictionary<string,
                          object>)ThisDict);

                    if (CTCControlTracer.ShouldTrace(
                        "ProcessRowLocalData(Int32, XPathNavigator)",
                        new[] { Tuple.Create("traceLevel", "2") },
                        new string[] { null },
                        new object[] { __trace_result })) {
                        CTCControlTracer.TraceLeave(
                            "ProcessRowLocalData(Int32, XPathNavigator)",
                            new[] { Tuple.Create("traceLevel", "2") },
                            _dir_sw, System.Diagnostics.Stopwatch.GetTimestamp(),
                            new string[] { null },
                            new object[] { __trace_result });
                    }

                    return __trace_result;
                };
            } catch (Exception exception) {
                // Exceptions from the base call or any parse are traced here and then rethrown
                // with throw; so the original stack trace is kept.
                if (CTCControlTracer.ShouldTrace("ProcessRowLocalData(Int32, XPathNavigator)",
                        new[] { Tuple.Create("traceLevel", "2") },
                        new[] { "$exception" },
                        new object[] { exception })) {
                    CTCControlTracer.TraceLeave("ProcessRowLocalData(Int32, XPathNavigator)",
                        new[] { Tuple.Create("traceLevel", "2") }, _dir_sw,
                        System.Diagnostics.Stopwatch.GetTimestamp(),
                        new[] { "$exception" },
                        new object[] { exception });
                }

                throw;
            };
        }

        /// <summary>
        /// Returns one option: the ByLC selection mapped to the text of _showFC, the same flag
        /// LoadLists sends to the server as ShowFC. The result is typed as object, so a caller must
        /// cast it back to a Dictionary keyed by CalculationSelection to read it.
        /// </summary>
        protected override object GetPrintExportOptions()
        {
            long _dir_sw = 0;

            if (CTCControlTracer.ShouldTrace("GetPrintExportOptions()",
                    new[] { Tuple.Create("traceLevel", "2") }, null, null)) {
                CTCControlTracer.TraceEnter("GetPrintExportOptions()",
                    new[] { Tuple.Create("traceLevel", "2") }, null, null);
                _dir_sw = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try {
                // The collection initializer gives a new dictionary on each call, so callers can
                // change it without affecting later calls.
                System.Collections.Generic.Dictionary<RenveFen.Data.CalculationSelection,
                    string> __trace_result = (new
                    System.Collections.Generic.Dictionary<RenveFen.Data.CalculationSelection,
                    string>
                {
                {
                    (RenveFen.Data.CalculationSelection)CalculationSelection.ByLC,
                    this._showFC.ToString()
                }
                });

                // Only the finished dictionary is traced; an exception from _showFC.ToString()
                // goes to the catch below.
                if (CTCControlTracer.ShouldTrace("GetPrintExportOptions()",
                        new[] { Tuple.Create("traceLevel", "2") },
                        new string[] { null },
                        new object[] { __trace_result })) {
                    CTCControlTracer.TraceLeave("GetPrintExportOptions()",
                        new[] { Tuple.Create("traceLevel", "2") }, _dir_sw,
                        System.Diagnostics.Stopwatch.GetTimestamp(),
                        new string[] { null },
                        new object[] { __trace_result });
                }

                return __trace_result;
            } catch (Exception exception) {
                if (CTCControlTracer.ShouldTrace("GetPrintExportOptions()",
                        new[] { Tuple.Create("traceLevel", "2") },
                        new[] { "$exception" },
                        new object[] { exception })) {
                    CTCControlTracer.TraceLeave("GetPrintExportOptions()",
                        new[] { Tuple.Create("traceLevel", "2") }, _dir_sw,
                        System.Diagnostics.Stopwatch.GetTimestamp(),
                        new[] { "$exception" },
                        new object[] { exception });
                }

                throw;
            };
        }

        /// <summary>
        /// Lets the user pick what to print. Royalty and CBC are offered only as far as the loaded
        /// calculation options allow; unlike the export variant, AllowWorkbook is not set here.
        /// </summary>
        protected override RenveFen.Data.CalculationSelection
        GetSelectPrintCalculations()
        {
            long _dir_sw = 0;

            if (CTCControlTracer.ShouldTrace("GetSelectPrintCalculations()",
                    new[] { Tuple.Create("traceLevel", "2") }, null, null)) {
                CTCControlTracer.TraceEnter("GetSelectPrintCalculations()",
                    new[] { Tuple.Create("traceLevel", "2") }, null, null);
                _dir_sw = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try {
                // Reads ThisCTCCalcOptions, which LoadLists fills from LocalData["CalcOptions"],
                // so this relies on a completed load.
                var ToCalcSelector =
                        new AccCalculationSelector
                        {
                            AllowRoyalty =
                                ThisCTCCalcOptions.RoyaltyAvailable,
                            AllowCBC =
                                ThisCTCCalcOptions.CBCAvailable
                        };

                // The dialog is modal with this control as owner; any result other than OK, such
                // as Cancel or closing the window, gives CalculationSelection.None so the caller
                // prints nothing.
                if (ToCalcSelector.ShowDialog(this) != DialogResult.OK) {
                    {
                        var __trace_result =
                            (RenveFen.Data.CalculationSelection)CalculationSelection
                                .None;

                        if (CTCControlTracer.ShouldTrace("GetSelectPrintCalculations()",
                            new[] { Tuple.Create("traceLevel", "2") },
                            new string[] { null },
                            new object[] { __trace_result })) {
                            CTCControlTracer.TraceLeave("GetSelectPrintCalculations()",
                                new[] { Tuple.Create("traceLevel", "2") },
                                _dir_sw,
                                System.Diagnostics.Stopwatch.GetTimestamp(),
                                new string[] { null },
                                new object[] { __trace_result });
                        }

                        return __trace_result;
                    }
                }


                {
                    // After OK the dialog's SelectedCalculations is returned through a cast to
                    // CalculationSelection, with no further checks here.
                    var __trace_result =
                        (RenveFen.Data.CalculationSelection)ToCalcSelector.SelectedCalculations;

                    if (CTCControlTracer.ShouldTrace("GetSelectPrintCalculations()",
                        new[] { Tuple.Create("traceLevel", "2") },
                        new string[] { null },
                        new object[] { __trace_result })) {
                        CTCControlTracer.TraceLeave("GetSelectPrintCalculations()",
                            new[] { Tuple.Create("traceLevel", "2") }, _dir_sw,
                            System.Diagnostics.Stopwatch.GetTimestamp(),
                            new string[] { null },
                            new object[] { __trace_result });
                    }

                    return __trace_result;
                };
            } catch (Exception exception) {
                // Failures such as the dialog failing to open are traced and rethrown.
                if (CTCControlTracer.ShouldTrace("GetSelectPrintCalculations()",
                        new[] { Tuple.Create("traceLevel", "2") },
                        new[] { "$exception" },
                        new object[] { exception })) {
                    CTCControlTracer.TraceLeave("GetSelectPrintCalculations()",
                        new[] { Tuple.Create("traceLevel", "2") }, _dir_sw,
                        System.Diagnostics.Stopwatch.GetTimestamp(),
                        new[] { "$exception" },
                        new object[] { exception });
                }

                throw;
            };
        }

        /// <summary>
        /// Same flow as GetSelectPrintCalculations, but the selector also offers the workbook
        /// choice via AllowWorkbook, so exports can include it and prints can't.
        /// </summary>
        protected override RenveFen.Data.CalculationSelection
        GetSelectExportCalculations()
        {
            long _dir_sw = 0;

            if (CTCControlTracer.ShouldTrace("GetSelectExportCalculations()",
                    new[] { Tuple.Create("traceLevel", "2") }, null, null)) {
                CTCControlTracer.TraceEnter("GetSelectExportCalculations()",
                    new[] { Tuple.Create("traceLevel", "2") }, null, null);
                _dir_sw = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try {
                // Royalty and CBC come from the loaded options, as for printing; only the workbook
                // flag is forced on.
                var ToCalcSelector =
                        new AccCalculationSelector
                        {
                            AllowRoyalty =
                                ThisCTCCalcOptions.RoyaltyAvailable,
                            AllowCBC =
                                ThisCTCCalcOptions.CBCAvailable,
                            AllowWorkbook = true
                        };

                // Any result other than OK means None, which the caller must treat as nothing to
                // export.
                if (ToCalcSelector.ShowDialog(this) != DialogResult.OK) {
                    {
                        var __trace_result =
                            (RenveFen.Data.CalculationSelection)CalculationSelection
                                .None;

                        if (CTCControlTracer.ShouldTrace("GetSelectExportCalculations()",
                            new[] { Tuple.Create("traceLevel", "2") },
                            new string[] { null },
                            new object[] { __trace_result })) {
                            CTCControlTracer.TraceLeave("GetSelectExportCalculations()",
                                new[] { Tuple.Create("traceLevel", "2") },
                                _dir_sw,
                                System.Diagnostics.Stopwatch.GetTimestamp(),
                                new string[] { null },
                                new object[] { __trace_result });
                        }

                        return __trace_result;
                    }
                }


                {
                    // The chosen selection is returned as is; any combination the dialog allows
                    // passes through.
                    var __trace_result =
                        (RenveFen.Data.CalculationSelection)ToCalcSelector.SelectedCalculations;

                    if (CTCControlTracer.ShouldTrace("GetSelectExportCalculations()",
                        new[] { Tuple.Create("traceLevel", "2") },
                        new string[] { null },
                        new object[] { __trace_result })) {
                        CTCControlTracer.TraceLeave("GetSelectExportCalculations()",
                            new[] { Tuple.Create("traceLevel", "2") }, _dir_sw,
                            System.Diagnostics.Stopwatch.GetTimestamp(),
                            new string[] { null },
                            new object[] { __trace_result });
                    }

                    return __trace_result;
                };
            } catch (Exception exception) {
                if (CTCControlTracer.ShouldTrace("GetSelectExportCalculations()",
                        new[] { Tuple.Create("traceLevel", "2") },
                        new[] { "$exception" },
                        new object[] { exception })) {
                    CTCControlTracer.TraceLeave("GetSelectExportCalculations()",
                        new[] { Tuple.Create("traceLevel", "2") }, _dir_sw,
                        System.Diagnostics.Stopwatch.GetTimestamp(),
                        new[] { "$exception" },
                        new object[] { exception });
                }

                throw;
            };
        }

        /// <summary>
        /// Builds the file name for a single calculation export as "company - calculation type -
        /// period.xlsx", with every underscore in the type value turned into a space. For example,
        /// company "North Ltd", type "CTC_Accrual" and period "Period 1" give "North Ltd - CTC
        /// Accrual - Period 1.xlsx".
        /// </summary>
        protected override string GetIndividualExportFileName()
        {
            long _dir_sw = 0;

            if (CTCControlTracer.ShouldTrace("GetIndividualExportFileName()",
                    new[] { Tuple.Create("traceLevel", "2") }, null, null)) {
                CTCControlTracer.TraceEnter("GetIndividualExportFileName()",
                    new[] { Tuple.Create("traceLevel", "2") }, null, null);
                _dir_sw = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try {
                // ThisCompany, ThisCalculationType and ThisTaxPeriod must be loaded; a null one
                // throws and is traced and rethrown by the catch below.
                System.String __trace_result = (ThisCompany.Name + " - " +
                                                ThisCalculationType.Value
                                                    .Replace("_", " ") + " - " +
                                                ThisTaxPeriod.Description + ".xlsx");

                if (CTCControlTracer.ShouldTrace("GetIndividualExportFileName()",
                        new[] { Tuple.Create("traceLevel", "2") },
                        new string[] { null },
                        new object[] { __trace_result })) {
                    CTCControlTracer.TraceLeave("GetIndividualExportFileName()",
                        new[] { Tuple.Create("traceLevel", "2") }, _dir_sw,
                        System.Diagnostics.Stopwatch.GetTimestamp(),
                        new string[] { null },
                        new object[] { __trace_result });
                }

                return __trace_result;
            } catch (Exception exception) {
                if (CTCControlTracer.ShouldTrace("GetIndividualExportFileName()",
                        new[] { Tuple.Create("traceLevel", "2") },
                        new[] { "$exception" },
                        new object[] { exception })) {
                    CTCControlTracer.TraceLeave("GetIndividualExportFileName()",
                        new[] { Tuple.Create("traceLevel", "2") }, _dir_sw,
                        System.Diagnostics.Stopwatch.GetTimestamp(),
                        new[] { "$exception" },
                        new object[] { exception });
                }

                throw;
            };
        }

        /// <summary>
        /// Workbook export name: company, the fixed word "Workbook" and the period, e.g. "North Ltd
        /// - Workbook - Period 1.xlsx"; the calculation type is left out.
        /// </summary>
        protected override string GetWorkbookExportFileName()
        {
            long _dir_sw = 0;

            if (CTCControlTracer.ShouldTrace("GetWorkbookExportFileName()",
                    new[] { Tuple.Create("traceLevel", "2") }, null, null)) {
                CTCControlTracer.TraceEnter("GetWorkbookExportFileName()",
                    new[] { Tuple.Create("traceLevel", "2") }, null, null);
                _dir_sw = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try {
                // Uses the same company and period parts as the other two names, so the three file
                // names differ only in their middle part.
                System.String __trace_result = (ThisCompany.Name +
                                                " - Workbook - " +
                                                ThisTaxPeriod.Description + ".xlsx");

                if (CTCControlTracer.ShouldTrace("GetWorkbookExportFileName()",
                        new[] { Tuple.Create("traceLevel", "2") },
                        new string[] { null },
                        new object[] { __trace_result })) {
                    CTCControlTracer.TraceLeave("GetWorkbookExportFileName()",
                        new[] { Tuple.Create("traceLevel", "2") }, _dir_sw,
                        System.Diagnostics.Stopwatch.GetTimestamp(),
                        new string[] { null },
                        new object[] { __trace_result });
                }

                return __trace_result;
            } catch (Exception exception) {
                if (CTCControlTracer.ShouldTrace("GetWorkbookExportFileName()",
                        new[] { Tuple.Create("traceLevel", "2") },
                        new[] { "$exception" },
                        new object[] { exception })) {
                    CTCControlTracer.TraceLeave("GetWorkbookExportFileName()",
                        new[] { Tuple.Create("traceLevel", "2") }, _dir_sw,
                        System.Diagnostics.Stopwatch.GetTimestamp(),
                        new[] { "$exception" },
                        new object[] { exception });
                }

                throw;
            };
        }

        /// <summary>
        /// Combined export name: company and period only, e.g. "North Ltd - Period 1.xlsx", the
        /// shortest of the three names.
        /// </summary>
        protected override string GetCombinedExportFileName()
        {
            long _dir_sw = 0;

            if (CTCControlTracer.ShouldTrace("GetCombinedExportFileName()",
                    new[] { Tuple.Create("traceLevel", "2") }, null, null)) {
                CTCControlTracer.TraceEnter("GetCombinedExportFileName()",
                    new[] { Tuple.Create("traceLevel", "2") }, null, null);
                _dir_sw = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try {
                // With no middle part, two combined exports for the same company and period get
                // the same name.
                System.String __trace_result = (ThisCompany.Name + " - " +
                                                ThisTaxPeriod.Description + ".xlsx");

                if (CTCControlTracer.ShouldTrace("GetCombinedExportFileName()",
                        new[] { Tuple.Create("traceLevel", "2") },
                        new string[] { null },
                        new object[] { __trace_result })) {
                    CTCControlTracer.TraceLeave("GetCombinedExportFileName()",
                        new[] { Tuple.Create("traceLevel", "2") }, _dir_sw,
                        System.Diagnostics.Stopwatch.GetTimestamp(),
                        new string[] { null },
                        new object[] { __trace_result });
                }

                return __trace_result;
            } catch (Exception exception) {
                if (CTCControlTracer.ShouldTrace("GetCombinedExportFileName()",
                        new[] { Tuple.Create("traceLevel", "2") },
                        new[] { "$exception" },
                        new object[] { exception })) {
                    CTCControlTracer.TraceLeave("GetCombinedExportFileName()",
                        new[] { Tuple.Create("traceLevel", "2") }, _dir_sw,
                        System.Diagnostics.Stopwatch.GetTimestamp(),
                        new[] { "$exception" },
                        new object[] { exception });
                }

                throw;
            };
        }



        /// <summary>
        /// Decides whether the control can open, given the missing exchange rates check for this
        /// CTC accrual calculation. It returns false only when MaybeShow gives Cancel; every other
        /// result gives true. It traces at level 1, unlike the level 2 used by the other methods
        /// here.
        /// </summary>
        public bool CanShow(IWin32Window parent)
        {
            long _dir_sw = 0;

            if (CTCControlTracer.ShouldTrace("CanShow(IWin32Window)",
                    new[] { Tuple.Create("traceLevel", "1") },
                    new[] { "parent" },
                    new object[] { parent })) {
                CTCControlTracer.TraceEnter("CanShow(IWin32Window)",
                    new[] { Tuple.Create("traceLevel", "1") },
                    new[] { "parent" },
                    new object[] { parent });
                _dir_sw = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try {
                // The popup is scoped to the CTC_Accrual calculation type and to the current
                // calculation header and company IDs, so those must be set before this is called.
                var toRatesPopup =
                       new MissingExchangeRates
                       {
                           CurrentCalculationType =
                               ERCalculationSelection.CTC_Accrual,
                           CurrentCalculationID = CurrentCalcHeaderID,
                           CurrentCompanyID = CurrentCompanyID
                       };

                // MaybeShow takes the caller's window as owner; only Cancel blocks, so a result
                // such as OK or None lets the control open.
                if (toRatesPopup.MaybeShow(parent) == DialogResult.Cancel) {
                    {
                        var __trace_result = false;

                        if (CTCControlTracer.ShouldTrace("CanShow(IWin32Window)",
                            new[] { Tuple.Create("traceLevel", "1") },
                            new string[] { null },
                            new object[] { __trace_result })) {
                            CTCControlTracer.TraceLeave("CanShow(IWin32Window)",
                                new[] { Tuple.Create("traceLevel", "1") },
                                _dir_sw,
                                System.Diagnostics.Stopwatch.GetTimestamp(),
                                new string[] { null },
                                new object[] { __trace_result });
                        }

                        return __trace_result;
                    }
                }

                {
                    // Reached for every result except Cancel.
                    var __trace_result = true;

                    if (CTCControlTracer.ShouldTrace("CanShow(IWin32Window)",
                        new[] { Tuple.Create("traceLevel", "1") },
                        new string[] { null },
                        new object[] { __trace_result })) {
                        CTCControlTracer.TraceLeave("CanShow(IWin32Window)",
                            new[] { Tuple.Create("traceLevel", "1") }, _dir_sw,
                            System.Diagnostics.Stopwatch.GetTimestamp(),
                            new string[] { null },
                            new object[] { __trace_result });
                    }

                    return __trace_result;
                };
            } catch (Exception exception) {
                // An exception from building or showing the popup is traced and rethrown, so the
                // caller gets neither true nor false.
                if (CTCControlTracer.ShouldTrace("CanShow(IWin32Window)",
                        new[] { Tuple.Create("traceLevel", "1") },
                        new[] { "$exception" },
                        new object[] { exception })) {
                    CTCControlTracer.TraceLeave("CanShow(IWin32Window)",
                        new[] { Tuple.Create("traceLevel", "1") }, _dir_sw,
                        System.Diagnostics.Stopwatch.GetTimestamp(),
                        new[] { "$exception" },
                        new object[] { exception });
                }

                throw;
            };
        }

        /// <summary>
        /// Loads the calculation from the server and fills the control's fields from the parsed
        /// reply, then runs Workflow. When returnCapexBreakdown is true the request asks the server
        /// for the capex breakdown, which ends up in capexBreakdown. On a load error other than a
        /// lock override it shows the message, closes the screen and returns normally without
        /// touching the fields.
        /// </summary>
        private void LoadLists(bool returnCapexBreakdown = false)
        {
            long _dir_sw = 0;

            if (CTCControlTracer.ShouldTrace("LoadLists(Boolean)",
                    new[] { Tuple.Create("traceLevel", "2") },
                    new[] { "returnCapexBreakdown" },
                    new object[] { returnCapexBreakdown })) {
                CTCControlTracer.TraceEnter("LoadLists(Boolean)",
                    new[] { Tuple.Create("traceLevel", "2") },
                    new[] { "returnCapexBreakdown" },
                    new object[] { returnCapexBreakdown });
                _dir_sw = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try {
                // Tracks whether the server call and parse worked, so a failed load skips the
                // field assignments and Workflow while the method still exits normally.
                var dataLoaded = true;

                // This inner try covers only the server call and parsing; errors in the later
                // field assignments bypass it and reach the outer catch, which rethrows them.
                try {
                    //Returns an XML colllection of this Calc Header and its LockingInformation.
                    ParseReceivedXML(Utils.ServerPostCall<string>(
                        "CTC/GetCTXML",
                        new Dictionary<string, dynamic>
                        {
                            {"CalcHeaderID", CurrentCalcHeaderID},
                            {"ShowFC", _showFC},
                            {"LockInfo", LockInfo},
                            {"Roles", Program.Roles},
                            {"ReturnCapexBreakdown", returnCapexBreakdown}
                        }));
                } catch (Exception ex) {
                    // A LockOverrideException is not handled here: it leaves through the outer
                    // catch, which traces and rethrows it, so the screen is not closed for it.
                    if (ex is LockOverrideException) {
                        throw;
                    }

                    // Every other error is shown as a message box with the exception text, then
                    // the screen is closed; the message box blocks until dismissed.
                    System.Windows.Forms.MessageBox.Show(ex.Message,
                        "Data Setup Error:");
                    // Closes the hosting window by this control's ScreenId and sets CloseControl,
                    // so other code can see the control should not be used.
                    Program.MainTCForm.CloseWindowByID(this.ScreenId);
                    this.CloseControl = true;
                    dataLoaded = false;
                }

                if (dataLoaded) {
                    // LockInfo is sent in the GetCTXML request, so copying the lock ID and dummy
                    // flag from the parsed ThisLock makes a later reload send the lock obtained
                    // here.
                    LockInfo.LockID = ThisLock.ID;
                    LockInfo.isDummyLock = ThisLock.isDummyLock;

                    //This also returns the TaxPeriod as a calcuation header.
                    CalculationID = ThisTaxPeriod.ID;

                    // Publishes the loaded calculation to the main form, so the form reflects this
                    // control's data after each successful load.
                    Program.MainTCForm.ThisCalculation = ThisCalculation;

                    // Each field below is a direct cast from LocalData as filled by
                    // ParseReceivedXML; an entry of another type throws InvalidCastException,
                    // which the outer catch traces and rethrows before Workflow runs.
                    ThisCTCCalcOptions =
                        (CTCCalcOptions)LocalData["CalcOptions"];

                    //Pass the Calculation options to the comments controller for it to check against the comment validation rule.
                    Helpers.Comments.CommentsController.RebindCalcOptions(
                        this.CalculationID, this.ThisCTCCalcOptions);

                    // ThisLC and ThisFC hold the local and functional currencies; the ShowFC flag
                    // sent in the request is also what GetPrintExportOptions reports.
                    ThisLC =
                        (Currency)LocalData["LocalCurrency"];

                    ThisFC =
                        (Currency)LocalData["FunctionalCurrency"];

                    // The income categories come back as one List<CompanyIncomeCategory> under
                    // "CompanyIncomeCategories".
                    ThisICs =
                        (List<CompanyIncomeCategory>)LocalData[
                            "CompanyIncomeCategories"];

                    // ThisFixedRebate is read from the "FixedRebate" entry of the same reply.
                    ThisFixedRebate =
                        (FixedRebate)LocalData["FixedRebate"];

                    // ThisTaskHeader and ThisTaskMessage come from the "TaskHeader" and
                    // "TaskMessage" entries of the same reply.
                    ThisTaskHeader =
                        (TaskHeader)LocalData["TaskHeader"];

                    ThisTaskMessage =
                        (TaskMessage)LocalData["TaskMessage"];

                    // ThisCBC is read from the "CBC" entry.
                    ThisCBC =
                        (CBC)LocalData["CBC"];

                    // The key "CBC Group" contains a space, unlike the other keys, and must match
                    // it exactly.
                    ThisCBCGroup =
                        (Group)LocalData["CBC Group"];

                    // The breakdown is read from the "Workbook" entry; the request flag
                    // returnCapexBreakdown asks the server for it.
                    capexBreakdown =
                        (Workbook)LocalData["Workbook"];

                    // Workflow runs last, only after every field above is set, and only on a
                    // successful load.
                    Workflow();
                }
            } catch (Exception exception) {
                // Rethrown exceptions include the lock override from the inner catch and any cast
                // failure from the assignments.
                if (CTCControlTracer.ShouldTrace("LoadLists(Boolean)",
                        new[] { Tuple.Create("traceLevel", "2") },
                        new[] { "$exception" },
                        new object[] { exception })) {
                    CTCControlTracer.TraceLeave("LoadLists(Boolean)",
                        new[] { Tuple.Create("traceLevel", "2") }, _dir_sw,
                        System.Diagnostics.Stopwatch.GetTimestamp(),
                        new[] { "$exception" },
                        new object[] { exception });
                }

                throw;
            };

            // The exit trace has no result and is written after both a successful load and a
            // handled failure, since both return normally.
            if (CTCControlTracer.ShouldTrace("LoadLists(Boolean)",
                    new[] { Tuple.Create("traceLevel", "2") }, null, null)) {
                CTCControlTracer.TraceLeave("LoadLists(Boolean)",
                    new[] { Tuple.Create("traceLevel", "2") }, _dir_sw,
                    System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }
    }
}
#pragma warning restore IDE1006
