/*
 * Handles clicks on the reference-data menu items of the main form, each opening a management view
 * for one kind of record. Most handlers build a small string dictionary naming the wanted window
 * type, call BringWindowToFront, and create a new user control for AddDocument only when that call
 * returns false. The exchange-rate handler first asks the user to pick a header in a modal
 * selector and includes its ID in the request, while the rollback handler opens a modal form
 * directly with no reuse check. Every handler sits inside the same tracing envelope: an optional
 * entry trace with a start timestamp, an inner catch that routes errors to Program.HandleError,
 * and a leave trace on exit.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.PivotGrid;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Serilog;
using Serilog.Events;
using RenveFen.Client.Forms.Dialogs.Managers;
using RenveFen.Client.Forms.Dialogs.General;
using RenveFen.Client.Forms.Dialogs.Global;
using RenveFen.Client.UserControls.Base;
using RenveFen.Client.UserControls.Managers;
using RenveFen.Data;

namespace RenveFen.Client.Forms
{
    public partial class MainForm : XtraForm
    {
        /// <summary>
        /// No access modifier is given, so this handler is private by default like the others. The
        /// body never reads sender or e; they are only recorded for the tracer.
        /// </summary>
        void MenuItemOnItemClick_TaxReturnYears(object sender, ItemClickEventArgs e)
        {
            // Parallel arrays: index 0 pairs the name "sender" with its value and index 1 pairs
            // "e" with its value. Both arrays must keep the same length and order if parameters
            // are added.
            string[] __ps = new string[2];
            object[] __pv = new object[2];
            __ps[0] = "sender";
            __pv[0] = sender;
            __ps[1] = "e";
            __pv[1] = e;
            // The start timestamp stays 0 unless the entry trace runs. ShouldTrace is asked again
            // at exit with different arguments, so if it says yes there but said no here,
            // TraceLeave receives 0 as the start.
            long __tl = default;
            // The signature string and the traceLevel tag of "2" identify this handler to the
            // tracer. Both are repeated word for word in every ShouldTrace and TraceLeave call
            // below, so renaming the method means editing each copy to keep entry and leave
            // records matched.
            if (MainFormTracer.ShouldTrace("MenuItemOnItemClick_TaxReturnYears(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __ps, __pv))
            {
                MainFormTracer.TraceEnter("MenuItemOnItemClick_TaxReturnYears(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __ps, __pv);
                // The timestamp is taken after TraceEnter returns, so writing the entry record is
                // not timed. Raw Stopwatch ticks are stored, and elapsed seconds are (end - start)
                // / Stopwatch.Frequency. For example, 2,500,000 ticks at a frequency of 10,000,000
                // is 0.25 s.
                __tl = global::System.Diagnostics.Stopwatch.GetTimestamp();
            }
            // The inner catch takes every Exception, so this outer try only sees an exception that
            // escapes that catch. In practice that means one thrown by Program.HandleError itself.
            try
            {
                try
                {
                    // Only the window type is supplied, so nothing in this request tells one
                    // tax-return-year view from another. Compare the exchange-rate handler, which
                    // also passes a header ID.
                    Dictionary<string, string> prms = new Dictionary<string, string>
                    {
                        { "RequestedWindowType", "TRYearManager" }
                    };
                    // A true result ends the handler with nothing more done, and false leads to a
                    // new control. Every handler in this file passes false as the second argument.
                    if (!BringWindowToFront(prms, false))
                    {
                        // The control is built with its parameterless constructor and passed to
                        // AddDocument without setting any properties first, unlike the
                        // exchange-rate control.
                        TRYearControl ctrl = new TRYearControl();
                        AddDocument(ctrl);
                    }
                }
                catch (Exception exception)
                {
                    // Failures from BringWindowToFront, the constructor or AddDocument stop here
                    // and go to Program.HandleError. The handler then returns normally, and the
                    // normal-exit leave trace below still runs.
                    Program.HandleError(exception);
                }
            }
            catch (Exception __ex)
            {
                // On the exception path, the names array carries the single entry "$exception" and
                // the values array carries the exception itself, in place of the sender and e pair
                // used on entry.
                if (MainFormTracer.ShouldTrace("MenuItemOnItemClick_TaxReturnYears(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], ["$exception"], [__ex]))
                {
                    MainFormTracer.TraceLeave("MenuItemOnItemClick_TaxReturnYears(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __tl, global::System.Diagnostics.Stopwatch.GetTimestamp(), ["$exception"], [__ex]);
                }
                // A bare throw rethrows the same exception with its original stack trace, so the
                // caller receives HandleError's failure unchanged after it has been traced.
                throw;
            }
            // Null name and value arrays mark a normal return with no result, since the handler is
            // void. This block is skipped whenever the rethrow above ran, so each call writes at
            // most one leave trace.
            if (MainFormTracer.ShouldTrace("MenuItemOnItemClick_TaxReturnYears(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], null, null))
            {
                MainFormTracer.TraceLeave("MenuItemOnItemClick_TaxReturnYears(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __tl, global::System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }
        /// <summary>
        /// Follows the same flow as the tax-return-year handler, with CurrencyManager as the
        /// requested window type and CurrencyControl as the new view.
        /// </summary>
        private void MenuItemOnItemClick_Currencies(object sender, ItemClickEventArgs e)
        {
            string[] __ps = new string[2];
            object[] __pv = new object[2];
            __ps[0] = "sender";
            __pv[0] = sender;
            __ps[1] = "e";
            __pv[1] = e;
            long __tl = default;
            if (MainFormTracer.ShouldTrace("MenuItemOnItemClick_Currencies(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __ps, __pv))
            {
                MainFormTracer.TraceEnter("MenuItemOnItemClick_Currencies(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __ps, __pv);
                __tl = global::System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                try
                {
                    // Dictionary<string, string> uses the default ordinal, case-sensitive
                    // comparer, so the key "RequestedWindowType" must be spelt exactly the same in
                    // every handler.
                    Dictionary<string, string> prms = new Dictionary<string, string>
                    {
                        { "RequestedWindowType", "CurrencyManager" }
                    };
                    if (!BringWindowToFront(prms, false))
                    {
                        CurrencyControl ctrl = new CurrencyControl();
                        AddDocument(ctrl);
                    }
                }
                catch (Exception exception)
                {
                    // The exception is reported and swallowed here, so a failure to open the
                    // currency view does not reach the menu's event dispatch.
                    Program.HandleError(exception);
                }
            }
            catch (Exception __ex)
            {
                if (MainFormTracer.ShouldTrace("MenuItemOnItemClick_Currencies(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], ["$exception"], [__ex]))
                {
                    MainFormTracer.TraceLeave("MenuItemOnItemClick_Currencies(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __tl, global::System.Diagnostics.Stopwatch.GetTimestamp(), ["$exception"], [__ex]);
                }
                throw;
            }
            if (MainFormTracer.ShouldTrace("MenuItemOnItemClick_Currencies(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], null, null))
            {
                MainFormTracer.TraceLeave("MenuItemOnItemClick_Currencies(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __tl, global::System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }
        /// <summary>
        /// Unlike the simple handlers, this one needs a user choice before any window is looked up.
        /// The traced duration therefore includes the whole time the selector dialog is open.
        /// </summary>
        private void MenuItemOnItemClick_ExchangeRates(object sender, ItemClickEventArgs e)
        {
            string[] __ps = new string[2];
            object[] __pv = new object[2];
            __ps[0] = "sender";
            __pv[0] = sender;
            __ps[1] = "e";
            __pv[1] = e;
            long __tl = default;
            if (MainFormTracer.ShouldTrace("MenuItemOnItemClick_ExchangeRates(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __ps, __pv))
            {
                MainFormTracer.TraceEnter("MenuItemOnItemClick_ExchangeRates(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __ps, __pv);
                __tl = global::System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                try
                {
                    // The selector is created with an empty object initializer, so it opens with
                    // whatever defaults its constructor sets.
                    var ERSelector = new ERSelector()
                    {
                    };
                    // ShowDialog(this) blocks until the selector closes and makes the main form
                    // its owner. Any result other than OK, such as Cancel or closing the window,
                    // ends the handler without opening anything.
                    if (ERSelector.ShowDialog(this) == DialogResult.OK)
                    {

                        // The header ID is added as a second key, turned into text with ToString
                        // because the dictionary holds only strings. For example, a selected ID of
                        // 42 is sent as "42" next to the window type ExchangeRateManager.
                        Dictionary<string, string> prms = new Dictionary<string, string>
                        {
                            { "RequestedWindowType", "ExchangeRateManager" },
                            { "ERHeaderID", ERSelector.SelectedExchangeRate.ID.ToString() },
                        };
                        // When BringWindowToFront returns false for this type and header pair, a
                        // new view is built for the same header.
                        if (!BringWindowToFront(prms, false))
                        {
                            // CurrentERHeaderID is read from the same SelectedExchangeRate as the
                            // dictionary entry, so the request and the new view name one header.
                            // If SelectedExchangeRate were null after OK, reading ID would throw a
                            // NullReferenceException, and the inner catch would send it to
                            // HandleError.
                            ExchangeRateControl ctrl = new ExchangeRateControl()
                            {
                                CurrentERHeaderID = ERSelector.SelectedExchangeRate.ID,
                            };
                            AddDocument(ctrl);
                        }
                    }
                }
                catch (Exception exception)
                {
                    // This catch covers the selector dialog as well as the window lookup and
                    // AddDocument, so an error while choosing a header is reported the same way.
                    Program.HandleError(exception);
                }
            }
            catch (Exception __ex)
            {
                if (MainFormTracer.ShouldTrace("MenuItemOnItemClick_ExchangeRates(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], ["$exception"], [__ex]))
                {
                    MainFormTracer.TraceLeave("MenuItemOnItemClick_ExchangeRates(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __tl, global::System.Diagnostics.Stopwatch.GetTimestamp(), ["$exception"], [__ex]);
                }
                throw;
            }
            if (MainFormTracer.ShouldTrace("MenuItemOnItemClick_ExchangeRates(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], null, null))
            {
                MainFormTracer.TraceLeave("MenuItemOnItemClick_ExchangeRates(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __tl, global::System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }
        /// <summary>
        /// Opens the classifier view. It has the same structure as the currency handler and differs
        /// only in the window type string and the control class.
        /// </summary>
        private void MenuItemOnItemClick_Classifiers(object sender, ItemClickEventArgs e)
        {
            string[] __ps = new string[2];
            object[] __pv = new object[2];
            __ps[0] = "sender";
            __pv[0] = sender;
            __ps[1] = "e";
            __pv[1] = e;
            long __tl = default;
            if (MainFormTracer.ShouldTrace("MenuItemOnItemClick_Classifiers(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __ps, __pv))
            {
                MainFormTracer.TraceEnter("MenuItemOnItemClick_Classifiers(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __ps, __pv);
                __tl = global::System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                try
                {
                    Dictionary<string, string> prms = new Dictionary<string, string>
                    {
                        { "RequestedWindowType", "ClassifierManager" }
                    };
                    if (!BringWindowToFront(prms, false))
                    {
                        // ClassifierControl gets no settings before AddDocument. Any data it shows
                        // is loaded by the control itself, not passed in from here.
                        ClassifierControl ctrl = new ClassifierControl();
                        AddDocument(ctrl);
                    }
                }
                catch (Exception exception)
                {
                    Program.HandleError(exception);
                }
            }
            catch (Exception __ex)
            {
                if (MainFormTracer.ShouldTrace("MenuItemOnItemClick_Classifiers(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], ["$exception"], [__ex]))
                {
                    MainFormTracer.TraceLeave("MenuItemOnItemClick_Classifiers(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __tl, global::System.Diagnostics.Stopwatch.GetTimestamp(), ["$exception"], [__ex]);
                }
                throw;
            }
            if (MainFormTracer.ShouldTrace("MenuItemOnItemClick_Classifiers(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], null, null))
            {
                MainFormTracer.TraceLeave("MenuItemOnItemClick_Classifiers(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __tl, global::System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }
        /// <summary>
        /// Opens a modal form instead of a document tab. Nothing here looks for an open instance
        /// first, so each click builds a new form.
        /// </summary>
        private void MenuItemOnItemClick_Rollback(object sender, ItemClickEventArgs e)
        {
            string[] __ps = new string[2];
            object[] __pv = new object[2];
            __ps[0] = "sender";
            __pv[0] = sender;
            __ps[1] = "e";
            __pv[1] = e;
            long __tl = default;
            if (MainFormTracer.ShouldTrace("MenuItemOnItemClick_Rollback(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __ps, __pv))
            {
                MainFormTracer.TraceEnter("MenuItemOnItemClick_Rollback(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __ps, __pv);
                __tl = global::System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                try
                {
                    // The constructor receives the literal 0. No value from the menu, the sender
                    // or the event arguments reaches the form.
                    EditApprovedCalculationForm tform = new EditApprovedCalculationForm(0);
                    // ShowDialog blocks, so the handler and its leave trace do not complete until
                    // the form closes. The recorded duration spans the whole time the user spends
                    // in it. The dialog result is not checked, so every outcome ends the handler
                    // the same way.
                    tform.ShowDialog(this);
                }
                catch (Exception exception)
                {
                    // Exceptions from constructing or showing the form are reported here rather
                    // than reaching the caller.
                    Program.HandleError(exception);
                }
            }
            catch (Exception __ex)
            {
                if (MainFormTracer.ShouldTrace("MenuItemOnItemClick_Rollback(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], ["$exception"], [__ex]))
                {
                    MainFormTracer.TraceLeave("MenuItemOnItemClick_Rollback(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __tl, global::System.Diagnostics.Stopwatch.GetTimestamp(), ["$exception"], [__ex]);
                }
                throw;
            }
            if (MainFormTracer.ShouldTrace("MenuItemOnItemClick_Rollback(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], null, null))
            {
                MainFormTracer.TraceLeave("MenuItemOnItemClick_Rollback(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __tl, global::System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }
        /// <summary>
        /// Opens the reference-type view using the same lookup-then-create pattern, keyed only by
        /// the window type ReferenceTypeManager.
        /// </summary>
        private void MenuItemOnItemClick_ReferenceTypes(object sender, ItemClickEventArgs e)
        {
            string[] __ps = new string[2];
            object[] __pv = new object[2];
            __ps[0] = "sender";
            __pv[0] = sender;
            __ps[1] = "e";
            __pv[1] = e;
            long __tl = default;
            if (MainFormTracer.ShouldTrace("MenuItemOnItemClick_ReferenceTypes(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __ps, __pv))
            {
                MainFormTracer.TraceEnter("MenuItemOnItemClick_ReferenceTypes(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __ps, __pv);
                __tl = global::System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                try
                {
                    Dictionary<string, string> prms = new Dictionary<string, string>
                    {
                        { "RequestedWindowType", "ReferenceTypeManager" }
                    };
                    if (!BringWindowToFront(prms, false))
                    {
                        // A new ReferenceTypeControl is created only when no existing window
                        // answered the request. Repeated clicks therefore depend on
                        // BringWindowToFront's answer to decide whether a second view appears.
                        ReferenceTypeControl ctrl = new ReferenceTypeControl();
                        AddDocument(ctrl);
                    }
                }
                catch (Exception exception)
                {
                    Program.HandleError(exception);
                }
            }
            catch (Exception __ex)
            {
                if (MainFormTracer.ShouldTrace("MenuItemOnItemClick_ReferenceTypes(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], ["$exception"], [__ex]))
                {
                    MainFormTracer.TraceLeave("MenuItemOnItemClick_ReferenceTypes(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __tl, global::System.Diagnostics.Stopwatch.GetTimestamp(), ["$exception"], [__ex]);
                }
                throw;
            }
            if (MainFormTracer.ShouldTrace("MenuItemOnItemClick_ReferenceTypes(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], null, null))
            {
                MainFormTracer.TraceLeave("MenuItemOnItemClick_ReferenceTypes(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __tl, global::System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }
        /// <summary>
        /// Opens the reference-code view. It has the same structure as the reference-type handler,
        /// with ReferenceCodeManager as the requested type.
        /// </summary>
        private void MenuItemOnItemClick_ReferenceCodes(object sender, ItemClickEventArgs e)
        {
            string[] __ps = new string[2];
            object[] __pv = new object[2];
            __ps[0] = "sender";
            __pv[0] = sender;
            __ps[1] = "e";
            __pv[1] = e;
            long __tl = default;
            if (MainFormTracer.ShouldTrace("MenuItemOnItemClick_ReferenceCodes(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __ps, __pv))
            {
                MainFormTracer.TraceEnter("MenuItemOnItemClick_ReferenceCodes(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __ps, __pv);
                __tl = global::System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                try
                {
                    Dictionary<string, string> prms = new Dictionary<string, string>
                    {
                        { "RequestedWindowType", "ReferenceCodeManager" }
                    };
                    if (!BringWindowToFront(prms, false))
                    {
                        // ReferenceCodeControl is added with default settings, the same way as the
                        // other parameterless views in this file.
                        ReferenceCodeControl ctrl = new ReferenceCodeControl();
                        AddDocument(ctrl);
                    }
                }
                catch (Exception exception)
                {
                    Program.HandleError(exception);
                }
            }
            catch (Exception __ex)
            {
                if (MainFormTracer.ShouldTrace("MenuItemOnItemClick_ReferenceCodes(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], ["$exception"], [__ex]))
                {
                    MainFormTracer.TraceLeave("MenuItemOnItemClick_ReferenceCodes(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __tl, global::System.Diagnostics.Stopwatch.GetTimestamp(), ["$exception"], [__ex]);
                }
                throw;
            }
            if (MainFormTracer.ShouldTrace("MenuItemOnItemClick_ReferenceCodes(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], null, null))
            {
                MainFormTracer.TraceLeave("MenuItemOnItemClick_ReferenceCodes(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __tl, global::System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }
        /// <summary>
        /// Opens the income-category view with IncomeCategoryManager as the only request parameter.
        /// </summary>
        private void MenuItemOnItemClick_IncomeCategories(object sender, ItemClickEventArgs e)
        {
            string[] __ps = new string[2];
            object[] __pv = new object[2];
            __ps[0] = "sender";
            __pv[0] = sender;
            __ps[1] = "e";
            __pv[1] = e;
            long __tl = default;
            if (MainFormTracer.ShouldTrace("MenuItemOnItemClick_IncomeCategories(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __ps, __pv))
            {
                MainFormTracer.TraceEnter("MenuItemOnItemClick_IncomeCategories(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __ps, __pv);
                __tl = global::System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                try
                {
                    Dictionary<string, string> prms = new Dictionary<string, string>
                    {
                        { "RequestedWindowType", "IncomeCategoryManager" }
                    };
                    if (!BringWindowToFront(prms, false))
                    {
                        IncomeCategoryControl ctrl = new IncomeCategoryControl();
                        AddDocument(ctrl);
                    }
                }
                catch (Exception exception)
                {
                    // The error is reported and the handler returns normally, so the normal-exit
                    // leave trace still runs after a failure.
                    Program.HandleError(exception);
                }
            }
            catch (Exception __ex)
            {
                if (MainFormTracer.ShouldTrace("MenuItemOnItemClick_IncomeCategories(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], ["$exception"], [__ex]))
                {
                    MainFormTracer.TraceLeave("MenuItemOnItemClick_IncomeCategories(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __tl, global::System.Diagnostics.Stopwatch.GetTimestamp(), ["$exception"], [__ex]);
                }
                throw;
            }
            if (MainFormTracer.ShouldTrace("MenuItemOnItemClick_IncomeCategories(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], null, null))
            {
                MainFormTracer.TraceLeave("MenuItemOnItemClick_IncomeCategories(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __tl, global::System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }
        /// <summary>
        /// Opens the calculation-template view with CalculationTemplateManager as the request type.
        /// </summary>
        private void MenuItemOnItemClick_CalculationTemplates(object sender, ItemClickEventArgs e)
        {
            string[] __ps = new string[2];
            object[] __pv = new object[2];
            __ps[0] = "sender";
            __pv[0] = sender;
            __ps[1] = "e";
            __pv[1] = e;
            long __tl = default;
            if (MainFormTracer.ShouldTrace("MenuItemOnItemClick_CalculationTemplates(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __ps, __pv))
            {
                MainFormTracer.TraceEnter("MenuItemOnItemClick_CalculationTemplates(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __ps, __pv);
                __tl = global::System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                try
                {
                    Dictionary<string, string> prms = new Dictionary<string, string>
                    {
                        { "RequestedWindowType", "CalculationTemplateManager" }
                    };
                    if (!BringWindowToFront(prms, false))
                    {
                        // CalculationTemplateControl is constructed and added in one step, with no
                        // properties set in between.
                        CalculationTemplateControl ctrl = new CalculationTemplateControl();
                        AddDocument(ctrl);
                    }
                }
                catch (Exception exception)
                {
                    Program.HandleError(exception);
                }
            }
            catch (Exception __ex)
            {
                if (MainFormTracer.ShouldTrace("MenuItemOnItemClick_CalculationTemplates(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], ["$exception"], [__ex]))
                {
                    MainFormTracer.TraceLeave("MenuItemOnItemClick_CalculationTemplates(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __tl, global::System.Diagnostics.Stopwatch.GetTimestamp(), ["$exception"], [__ex]);
                }
                // This rethrow runs only if Program.HandleError itself threw. Ordinary failures in
                // opening the view never reach it.
                throw;
            }
            if (MainFormTracer.ShouldTrace("MenuItemOnItemClick_CalculationTemplates(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], null, null))
            {
                MainFormTracer.TraceLeave("MenuItemOnItemClick_CalculationTemplates(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __tl, global::System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }
        /// <summary>
        /// Opens the company-journal view with CompanyJournalManager as the request type, using the
        /// same reuse check and control creation as the others.
        /// </summary>
        private void MenuItemOnItemClick_CompanyJournals(object sender, ItemClickEventArgs e)
        {
            string[] __ps = new string[2];
            object[] __pv = new object[2];
            __ps[0] = "sender";
            __pv[0] = sender;
            __ps[1] = "e";
            __pv[1] = e;
            long __tl = default;
            if (MainFormTracer.ShouldTrace("MenuItemOnItemClick_CompanyJournals(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __ps, __pv))
            {
                MainFormTracer.TraceEnter("MenuItemOnItemClick_CompanyJournals(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __ps, __pv);
                __tl = global::System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                try
                {
                    Dictionary<string, string> prms = new Dictionary<string, string>
                    {
                        { "RequestedWindowType", "CompanyJournalManager" }
                    };
                    if (!BringWindowToFront(prms, false))
                    {
                        // CompanyJournalControl receives no journal or company selection here,
                        // unlike the exchange-rate view, which is handed a header ID.
                        CompanyJournalControl ctrl = new CompanyJournalControl();
                        AddDocument(ctrl);
                    }
                }
                catch (Exception exception)
                {
                    Program.HandleError(exception);
                }
            }
            catch (Exception __ex)
            {
                if (MainFormTracer.ShouldTrace("MenuItemOnItemClick_CompanyJournals(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], ["$exception"], [__ex]))
                {
                    MainFormTracer.TraceLeave("MenuItemOnItemClick_CompanyJournals(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __tl, global::System.Diagnostics.Stopwatch.GetTimestamp(), ["$exception"], [__ex]);
                }
                throw;
            }
            if (MainFormTracer.ShouldTrace("MenuItemOnItemClick_CompanyJournals(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], null, null))
            {
                MainFormTracer.TraceLeave("MenuItemOnItemClick_CompanyJournals(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __tl, global::System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }
        /// <summary>
        /// Opens the classifier-template view with ClassifierTemplateManager as the request type.
        /// It is the last of the handlers that share the single-key dictionary pattern.
        /// </summary>
        private void MenuItemOnItemClick_ClassifierTemplates(object sender, ItemClickEventArgs e)
        {
            string[] __ps = new string[2];
            object[] __pv = new object[2];
            __ps[0] = "sender";
            __pv[0] = sender;
            __ps[1] = "e";
            __pv[1] = e;
            long __tl = default;
            if (MainFormTracer.ShouldTrace("MenuItemOnItemClick_ClassifierTemplates(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __ps, __pv))
            {
                MainFormTracer.TraceEnter("MenuItemOnItemClick_ClassifierTemplates(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __ps, __pv);
                __tl = global::System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                try
                {

                    Dictionary<string, string> prms = new Dictionary<string, string>
                    {
                        { "RequestedWindowType", "ClassifierTemplateManager" }
                    };
                    if (!BringWindowToFront(prms, false))
                    {
                        // The new ClassifierTemplateControl is passed to AddDocument with default
                        // settings, only when BringWindowToFront returned false.
                        ClassifierTemplateControl ctrl = new ClassifierTemplateControl();
                        AddDocument(ctrl);
                    }
                }
                catch (Exception exception)
                {
                    Program.HandleError(exception);
                }
            }
            catch (Exception __ex)
            {
                if (MainFormTracer.ShouldTrace("MenuItemOnItemClick_ClassifierTemplates(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], ["$exception"], [__ex]))
                {
                    MainFormTracer.TraceLeave("MenuItemOnItemClick_ClassifierTemplates(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __tl, global::System.Diagnostics.Stopwatch.GetTimestamp(), ["$exception"], [__ex]);
                }
                // As in every handler here, the exception is rethrown after its leave trace, so
                // tracing never hides a failure from HandleError.
                throw;
            }
            if (MainFormTracer.ShouldTrace("MenuItemOnItemClick_ClassifierTemplates(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], null, null))
            {
                MainFormTracer.TraceLeave("MenuItemOnItemClick_ClassifierTemplates(Object, ItemClickEventArgs)", [Tuple.Create("traceLevel", "2")], __tl, global::System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }
    }
}
