/*
 * Shows a check box image beside a tool strip button's text and keeps that image in step with the
 * button's Checked state. The constructor runs InitializeComponent, which sets the unchecked image
 * and subscribes to CheckStateChanged. Each later change of state raises that event, and its
 * handler calls _SetCheck to pick the matching image from the project resources. Every method is
 * wrapped in the same tracing pattern: enter and leave records are written only when the shared
 * logger's ShouldTrace agrees, and an exception is traced and then rethrown unchanged.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using RenveFen.Client.Properties;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.Components
{
    public class CheckedToolstripButton : ToolStripButton
    {
        #region Private static fields

        /// <summary>
        /// Static, so one logger serves every instance; each method asks it through ShouldTrace
        /// before writing an enter or leave record.
        /// </summary>
        private static readonly LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(CheckedToolstripButton));

        #endregion Private static fields

        #region Private instance fields

        /// <summary>
        /// Released by Dispose when disposing is true; Dispose checks it for null first.
        /// </summary>
        private IContainer components;

        #endregion Private instance fields

        #region Public constructors

        public CheckedToolstripButton()
        {
            // Must run in the constructor so the initial unchecked image and the CheckStateChanged
            // subscription are in place before anyone sets Checked; otherwise the image would not
            // follow the first state change.
            InitializeComponent();
        }

        #endregion Public constructors

        #region Protected instance methods

        protected override void Dispose(bool disposing)
        {
            var methodName = $"{nameof(Dispose)}({nameof(Boolean)})";
            var parameterNames = new[] { nameof(disposing) };
            var parameterValues = new object[] { disposing };
            var traceLevel = new[] { Tuple.Create("traceLevel", "2") };
            // Stays 0 when the enter record was skipped, so a later leave record then gets 0 as
            // its start time.
            long timestamp = default;
            if (_log.ShouldTrace(methodName, traceLevel, parameterNames, parameterValues))
            {
                _log.TraceEnter(methodName, traceLevel, parameterNames, parameterValues);
                timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // Owned components are released only on an explicit dispose (disposing true); when
                // disposing is false only the base class runs.
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (_log.ShouldTrace(methodName, traceLevel, exceptionNames, exceptionValues))
                {
                    _log.TraceLeave(methodName, traceLevel, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                // A bare throw keeps the original stack trace, so callers see the same exception
                // after it has been traced.
                throw;
            }
            if (_log.ShouldTrace(methodName, traceLevel, null, null))
            {
                _log.TraceLeave(methodName, traceLevel, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        #endregion Protected instance methods

        #region Private instance methods

        private void _SetCheck()
        {
            var methodName = $"{nameof(_SetCheck)}()";
            var traceLevel = new[] { Tuple.Create("traceLevel", "2") };
            long timestamp = default;
            if (_log.ShouldTrace(methodName, traceLevel, null, null))
            {
                _log.TraceEnter(methodName, traceLevel, null, null);
                timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // Reads Checked at the moment of the call, so it must run after the state has
                // changed; its only caller is the CheckStateChanged handler, which guarantees that
                // order.
                Image = Checked
                    ? Resources.checkbox_checked
                    : Resources.checkbox_unchecked;
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (_log.ShouldTrace(methodName, traceLevel, exceptionNames, exceptionValues))
                {
                    _log.TraceLeave(methodName, traceLevel, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (_log.ShouldTrace(methodName, traceLevel, null, null))
            {
                _log.TraceLeave(methodName, traceLevel, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        private void CheckedToolstripButton_CheckStateChanged(object sender, EventArgs e)
        {
            var methodName = $"{nameof(CheckedToolstripButton_CheckStateChanged)}({nameof(Object)}, {nameof(EventArgs)})";
            var parameterNames = new[] { nameof(sender), nameof(e) };
            var parameterValues = new object[] { sender, e };
            var traceLevel = new[] { Tuple.Create("traceLevel", "2") };
            long timestamp = default;
            if (_log.ShouldTrace(methodName, traceLevel, parameterNames, parameterValues))
            {
                _log.TraceEnter(methodName, traceLevel, parameterNames, parameterValues);
                timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // Delegates to _SetCheck; sender and e are only traced, since the button reads its
                // own Checked value.
                _SetCheck();
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (_log.ShouldTrace(methodName, traceLevel, exceptionNames, exceptionValues))
                {
                    _log.TraceLeave(methodName, traceLevel, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (_log.ShouldTrace(methodName, traceLevel, null, null))
            {
                _log.TraceLeave(methodName, traceLevel, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Sets ImageAndText so both the box image and the caption are shown, starts with the
        /// unchecked image to match the default Checked value of false, and subscribes the state
        /// handler; calling it a second time would subscribe the handler twice.
        /// </summary>
        private void InitializeComponent()
        {
            var methodName = $"{nameof(InitializeComponent)}()";
            var traceLevel = new[] { Tuple.Create("traceLevel", "2") };
            long timestamp = default;
            if (_log.ShouldTrace(methodName, traceLevel, null, null))
            {
                _log.TraceEnter(methodName, traceLevel, null, null);
                timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                Image = Resources.checkbox_unchecked;
                CheckStateChanged += CheckedToolstripButton_CheckStateChanged;
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (_log.ShouldTrace(methodName, traceLevel, exceptionNames, exceptionValues))
                {
                    _log.TraceLeave(methodName, traceLevel, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (_log.ShouldTrace(methodName, traceLevel, null, null))
            {
                _log.TraceLeave(methodName, traceLevel, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }
        #endregion Private instance methods
    }
}
