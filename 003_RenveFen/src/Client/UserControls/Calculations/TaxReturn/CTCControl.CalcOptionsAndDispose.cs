/*
 * Handles the CTC control's toolbar and grid events and supplies its calculation options to the
 * base control. Changing the grid selection calls SetNumOp. One button shows or hides a CFC
 * management panel, which is created on first use. Another button posts a designated-entity
 * calculation request to the server and then refreshes the view. Every method shown wraps its body
 * in the same tracing pattern: it asks the shared tracer whether to trace, logs entry with a start
 * timestamp, runs the body, and logs the exit with the result or the exception. The options
 * accessors and Dispose read state held elsewhere in the partial class (_thisCtcCalcOptions,
 * CurrentCalculationType, components).
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;
using RenveFen.Client.Helpers;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.DTO;
using RenveFen.Data.DTO.CFC;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using DevExpress.XtraGrid.Columns;

namespace RenveFen.Client.UserControls.Calculations.TaxReturn
{
    public partial class CTCControl : MappableControl
    {
        /// <summary>
        /// A single static tracer serves every instance of the control, so trace output from
        /// different instances is told apart only by method name and argument values.
        /// </summary>
        private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter CTCControlTracer = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(CTCControl));
        private void dgvCTC_SelectionChanged(object sender, EventArgs e)
        {
            const string traceName = "dgvCTC_SelectionChanged(Object, EventArgs)";
            // The level travels as a name/value pair to each ShouldTrace call; here event handlers
            // and Dispose pass "2" and the three option accessors pass "1".
            var traceLevel = new[] { Tuple.Create("traceLevel", "2") };
            var argNames = new[] { "sender", "e" };
            var argValues = new object[] { sender, e };
            // This stays 0 when entry is not traced, so a later traced exit gets 0 as its start
            // time.
            long startTimestamp = 0;
            // ShouldTrace is asked again on exception and on normal exit, so entry and exit can be
            // traced independently; the argument names and values are passed so the tracer can
            // decide based on them.
            if (CTCControlTracer.ShouldTrace(traceName, traceLevel, argNames, argValues))
            {
                CTCControlTracer.TraceEnter(traceName, traceLevel, argNames, argValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            try
            {
                // The grid is passed to SetNumOp on every selection change, including changes made
                // in code.
                SetNumOp(dgvCTC);
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (CTCControlTracer.ShouldTrace(traceName, traceLevel, exceptionNames, exceptionValues))
                {
                    CTCControlTracer.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                // A bare throw keeps the original stack trace, and because control leaves here,
                // the normal exit trace below is skipped.
                throw;
            }

            if (CTCControlTracer.ShouldTrace(traceName, traceLevel, null, null))
            {
                CTCControlTracer.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }
        private void tsiManageCfcs_Click(object sender, EventArgs e)
        {
            const string traceName = "tsiManageCfcs_Click(Object, EventArgs)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "2") };
            var argNames = new[] { "sender", "e" };
            var argValues = new object[] { sender, e };
            long startTimestamp = 0;
            if (CTCControlTracer.ShouldTrace(traceName, traceLevel, argNames, argValues))
            {
                CTCControlTracer.TraceEnter(traceName, traceLevel, argNames, argValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            try
            {
                // The manager is built only when Panel2 holds no controls, so it is created once
                // on first click and reused afterwards; if anything else already sits in Panel2,
                // no manager is ever added.
                if (splitContainerControl1.Panel2.Controls.Count == 0)
                {

                    // The company ID, tax return year ID, year start date and the TaxReturn parent
                    // kind are read at creation time.
                    var mgr = new ManageCfcs( ThisCompany.ID, ThisTRYear.ID, CfcParent.TaxReturn, ThisTRYear.StartDate)
                    {
                        Dock = DockStyle.Fill
                    };
                    // Assigning Parent adds the control to Panel2.Controls, and moving it to index
                    // 0 puts it at the front of the z-order, which affects how a Fill-docked
                    // control is laid out against its siblings.
                    mgr.Parent = splitContainerControl1.Panel2;
                    splitContainerControl1.Panel2.Controls.SetChildIndex(mgr, 0);
                }

                // Toggles the visibility: if both panels show, it collapses to Panel1 and hides
                // the manager; from any other state, including Panel2 alone, it goes to Both.
                splitContainerControl1.PanelVisibility = splitContainerControl1.PanelVisibility == SplitPanelVisibility.Both ? 
                                                                                                                    SplitPanelVisibility.Panel1 : SplitPanelVisibility.Both;
                // The menu item's check mark is derived from the visibility after the toggle, so
                // it stays in sync no matter which state the splitter started in.
                tsiManageCfcs.Checked = splitContainerControl1.PanelVisibility == SplitPanelVisibility.Both;
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (CTCControlTracer.ShouldTrace(traceName, traceLevel, exceptionNames, exceptionValues))
                {
                    CTCControlTracer.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }

            if (CTCControlTracer.ShouldTrace(traceName, traceLevel, null, null))
            {
                CTCControlTracer.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        private void tsbTryDeCalc_Click(object sender, EventArgs e)
        {
            const string traceName = "tsbTryDeCalc_Click(Object, EventArgs)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "2") };
            var argNames = new[] { "sender", "e" };
            var argValues = new object[] { sender, e };
            long startTimestamp = 0;
            if (CTCControlTracer.ShouldTrace(traceName, traceLevel, argNames, argValues))
            {
                CTCControlTracer.TraceEnter(traceName, traceLevel, argNames, argValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            try
            {

                // Only InvalidOperationException is caught here and shown as a warning; any other
                // exception goes to the outer catch, is traced and rethrown, and DoRefresh is
                // skipped.
                try
                {
                    // CalculationID is sent under the key TaxYearID together with the current
                    // LockInfo; the returned string is discarded.
                    Utils.ServerPostCall<string>("TRCTC/TryDeCalc", new Dictionary<string, object>()
                    {
                        {"TaxYearID",  CalculationID},
                        {"LockInfo", LockInfo},
                    });
                }
                catch (InvalidOperationException ex)
                {
                    MessageBox.Show(ex.Message, "Designated Entity Calculation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                // The refresh runs after a success and also after a warning was shown, so the grid
                // reflects whatever state the server left.
                DoRefresh();
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (CTCControlTracer.ShouldTrace(traceName, traceLevel, exceptionNames, exceptionValues))
                {
                    CTCControlTracer.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }

            if (CTCControlTracer.ShouldTrace(traceName, traceLevel, null, null))
            {
                CTCControlTracer.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Returns the stored options object itself rather than building a new one, so callers
        /// share the same instance the control holds.
        /// </summary>
        public override GeneralCalcOptions GetCalcOptions()
        {
            const string traceName = "GetCalcOptions()";
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            long startTimestamp = 0;
            if (CTCControlTracer.ShouldTrace(traceName, traceLevel, null, null))
            {
                CTCControlTracer.TraceEnter(traceName, traceLevel, null, null);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            // Declared outside the try so it is definitely assigned and still in scope for the
            // exit trace and the return.
            GeneralCalcOptions result;
            try
            {
                result = _thisCtcCalcOptions;
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (CTCControlTracer.ShouldTrace(traceName, traceLevel, exceptionNames, exceptionValues))
                {
                    CTCControlTracer.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }

            // A single null name marks the one traced value as the unnamed return value rather
            // than a parameter.
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (CTCControlTracer.ShouldTrace(traceName, traceLevel, resultNames, resultValues))
            {
                CTCControlTracer.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        /// <summary>
        /// Reports the currently stored calculation selection as-is; nothing is recomputed here.
        /// </summary>
        public override CalculationSelection GetCalculationTypeSelection()
        {
            const string traceName = "GetCalculationTypeSelection()";
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            long startTimestamp = 0;
            if (CTCControlTracer.ShouldTrace(traceName, traceLevel, null, null))
            {
                CTCControlTracer.TraceEnter(traceName, traceLevel, null, null);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            CalculationSelection result;
            try
            {
                result = this.CurrentCalculationType;
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (CTCControlTracer.ShouldTrace(traceName, traceLevel, exceptionNames, exceptionValues))
                {
                    CTCControlTracer.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }

            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (CTCControlTracer.ShouldTrace(traceName, traceLevel, resultNames, resultValues))
            {
                CTCControlTracer.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        /// <summary>
        /// Reads TBAvailable from the stored options; if _thisCtcCalcOptions is null, the resulting
        /// NullReferenceException is traced and rethrown like any other failure.
        /// </summary>
        public override bool HasTrialBalance()
        {
            const string traceName = "HasTrialBalance()";
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            long startTimestamp = 0;
            if (CTCControlTracer.ShouldTrace(traceName, traceLevel, null, null))
            {
                CTCControlTracer.TraceEnter(traceName, traceLevel, null, null);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            bool result;
            try
            {
                result = _thisCtcCalcOptions.TBAvailable;
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (CTCControlTracer.ShouldTrace(traceName, traceLevel, exceptionNames, exceptionValues))
                {
                    CTCControlTracer.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }

            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (CTCControlTracer.ShouldTrace(traceName, traceLevel, resultNames, resultValues))
            {
                CTCControlTracer.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        protected override void Dispose(bool disposing)
        {
            const string traceName = "Dispose(Boolean)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "2") };
            var argNames = new[] { "disposing" };
            var argValues = new object[] { disposing };
            long startTimestamp = 0;
            if (CTCControlTracer.ShouldTrace(traceName, traceLevel, argNames, argValues))
            {
                CTCControlTracer.TraceEnter(traceName, traceLevel, argNames, argValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            try
            {
                // Child components are released only when disposing is true, meaning an explicit
                // Dispose call; on the finalizer path (false) managed objects are left alone.
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                // The base class is always called, whatever the value of disposing, so its own
                // cleanup runs after this control's components are released.
                base.Dispose(disposing);
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (CTCControlTracer.ShouldTrace(traceName, traceLevel, exceptionNames, exceptionValues))
                {
                    CTCControlTracer.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }

            if (CTCControlTracer.ShouldTrace(traceName, traceLevel, null, null))
            {
                CTCControlTracer.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }
    }
}
