/*
 * Each virtual member of this WinForms control base runs inside the same tracing wrapper, driven
 * by one static logger shared by every instance. The wrapper asks ShouldTrace before logging entry
 * and takes a Stopwatch timestamp only when entry was traced. It then runs the body. On success it
 * logs leave with the return value; on an exception it logs leave with the exception under
 * "$exception" and rethrows. Validation is delegated to WinForms child validation, and subscribers
 * learn of parameter changes through the ParametersUpdated event, raised by the protected
 * OnRaiseParametersUpdated.
 */
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using RenveFen.Utilities.WaitOperations;
using RenveFen.Tracer.Serilog.Adapters;
namespace RenveFen.Client.Forms.Integration.DataSources;

// Provides a base class for user controls that configure a data source.

[System.Diagnostics.CodeAnalysis.SuppressMessage("CODE-QUALITY", "IDE0079:Remove unnecessary suppression", Justification = "<Pending>")]
[System.Diagnostics.CodeAnalysis.SuppressMessage("MAINTAINABILITY", "ucr10103", Justification = "It doesn't be used by SignalR")]
public class DataSourceUserControlBase : UserControl {

    /// <summary>
    /// One logger per type, created once on first use of the class and shared by every instance and
    /// member. Each trace call names its member by a hand-written signature string, so renaming a
    /// member means updating those strings as well.
    /// </summary>
    private static LoggerAdapter mvarLogger = LogManagerAdapter.GetLogger(typeof(DataSourceUserControlBase));

    public virtual string DataSourceSummaryTitle {
        get {
            // Getters trace at traceLevel "3", the public operations below use "1" and the event
            // raiser uses "2". The metadata array is rebuilt on every call.
            System.Tuple<string, string>[] argTraceMetadata = new[] { System.Tuple.Create("traceLevel", "3") };
            // Stays 0 unless entry tracing ran. If ShouldTrace declines at entry but accepts at
            // leave, TraceLeave receives 0 as the start timestamp.
            long traceSw = default;
            // A getter has no parameters, so ShouldTrace and TraceEnter get no argument names or
            // values.
            if (mvarLogger.ShouldTrace("get_DataSourceSummaryTitle()", argTraceMetadata, default, default)) {
                mvarLogger.TraceEnter("get_DataSourceSummaryTitle()", argTraceMetadata, default, default);
                traceSw = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try {
                throw new System.NotImplementedException();
            } catch (global::System.Exception events) {
                object ex = events;
                // The exception travels as a one-entry name/value pair, the same parallel-array
                // shape that TraceEnter gets for arguments and TraceLeave gets for return values.
                string[] exNames = new[] { "$exception" };
                object[] exValues = new[] { ex };
                if (mvarLogger.ShouldTrace("get_DataSourceSummaryTitle()", argTraceMetadata, exNames, exValues)) {
                    mvarLogger.TraceLeave("get_DataSourceSummaryTitle()", argTraceMetadata, traceSw, System.Diagnostics.Stopwatch.GetTimestamp(), exNames, exValues);
                }
                // A bare throw rethrows the caught exception, so after tracing the caller still
                // receives that same exception with its original stack trace.
                throw;
            }
        }
    }

    public virtual string Title {
        get {
            System.Tuple<string, string>[] argTraceMetadata = new[] { System.Tuple.Create("traceLevel", "3") };
            long traceSw = default;
            if (mvarLogger.ShouldTrace("get_Title()", argTraceMetadata, default, default)) {
                mvarLogger.TraceEnter("get_Title()", argTraceMetadata, default, default);
                traceSw = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            // The result is held in a local so the leave trace can record it after the try block
            // and before the return.
            string return_v;
            try {
                return_v = null;
            } catch (global::System.Exception events) {
                object ex = events;
                string[] exNames = new[] { "$exception" };
                object[] exValues = new[] { ex };
                if (mvarLogger.ShouldTrace("get_Title()", argTraceMetadata, exNames, exValues)) {
                    mvarLogger.TraceLeave("get_Title()", argTraceMetadata, traceSw, System.Diagnostics.Stopwatch.GetTimestamp(), exNames, exValues);
                }
                throw;
            }
            // A return value is logged as a single entry with a null name, unlike arguments and
            // the exception, which carry names.
            string[] returnNames = new string[] { null };
            object[] returnValues = new object[] { return_v };
            if (mvarLogger.ShouldTrace("get_Title()", argTraceMetadata, returnNames, returnValues)) {
                mvarLogger.TraceLeave("get_Title()", argTraceMetadata, traceSw, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnValues);
            }
            return return_v;
        }
    }

    public virtual Image Icon {
        get {
            System.Tuple<string, string>[] argTraceMetadata = new[] { System.Tuple.Create("traceLevel", "3") };
            long traceSw = default;
            if (mvarLogger.ShouldTrace("get_Icon()", argTraceMetadata, default, default)) {
                mvarLogger.TraceEnter("get_Icon()", argTraceMetadata, default, default);
                traceSw = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try {
                throw new System.NotImplementedException();
            } catch (global::System.Exception events) {
                object ex = events;
                string[] exNames = new[] { "$exception" };
                object[] exValues = new[] { ex };
                if (mvarLogger.ShouldTrace("get_Icon()", argTraceMetadata, exNames, exValues)) {
                    mvarLogger.TraceLeave("get_Icon()", argTraceMetadata, traceSw, System.Diagnostics.Stopwatch.GetTimestamp(), exNames, exValues);
                }
                throw;
            }
        }
    }

    public virtual DataTable GetData(WaitOperationManager.BlockingWaitOperationController waitOperationController) {
        // Arguments reach ShouldTrace and TraceEnter as parallel name and value arrays, so an
        // entry trace can show which controller the call received.
        string[] argNames = new[] { "waitOperationController" };
        object[] argValues = new object[] { waitOperationController };
        System.Tuple<string, string>[] argTraceMetadata = new[] { System.Tuple.Create("traceLevel", "1") };
        long traceSw = default;
        if (mvarLogger.ShouldTrace("GetData(BlockingWaitOperationController)", argTraceMetadata, argNames, argValues)) {
            mvarLogger.TraceEnter("GetData(BlockingWaitOperationController)", argTraceMetadata, argNames, argValues);
            traceSw = System.Diagnostics.Stopwatch.GetTimestamp();
        }
        try {
            throw new System.NotImplementedException();
        } catch (global::System.Exception events) {
            object ex = events;
            string[] exNames = new[] { "$exception" };
            object[] exValues = new[] { ex };
            if (mvarLogger.ShouldTrace("GetData(BlockingWaitOperationController)", argTraceMetadata, exNames, exValues)) {
                mvarLogger.TraceLeave("GetData(BlockingWaitOperationController)", argTraceMetadata, traceSw, System.Diagnostics.Stopwatch.GetTimestamp(), exNames, exValues);
            }
            throw;
        }
    }

    /// <summary>
    /// Returns what Control.ValidateChildren reports: validation is raised on the child controls
    /// and the result is true only when they all pass. An exception thrown from a child's
    /// validation handler is traced and rethrown. Being virtual, a derived control can replace or
    /// extend this check.
    /// </summary>
    public virtual bool IsValidConfiguration() {
        System.Tuple<string, string>[] argTraceMetadata = new[] { System.Tuple.Create("traceLevel", "1") };
        long traceSw = default;
        if (mvarLogger.ShouldTrace("IsValidConfiguration()", argTraceMetadata, default, default)) {
            mvarLogger.TraceEnter("IsValidConfiguration()", argTraceMetadata, default, default);
            traceSw = System.Diagnostics.Stopwatch.GetTimestamp();
        }
        bool return_v;
        try {
            return_v = this.ValidateChildren();
        } catch (global::System.Exception events) {
            object ex = events;
            string[] exNames = new[] { "$exception" };
            object[] exValues = new[] { ex };
            if (mvarLogger.ShouldTrace("IsValidConfiguration()", argTraceMetadata, exNames, exValues)) {
                mvarLogger.TraceLeave("IsValidConfiguration()", argTraceMetadata, traceSw, System.Diagnostics.Stopwatch.GetTimestamp(), exNames, exValues);
            }
            throw;
        }
        string[] returnNames = new string[] { null };
        object[] returnValues = new object[] { return_v };
        if (mvarLogger.ShouldTrace("IsValidConfiguration()", argTraceMetadata, returnNames, returnValues)) {
            mvarLogger.TraceLeave("IsValidConfiguration()", argTraceMetadata, traceSw, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnValues);
        }
        return return_v;
    }

    /// <summary>
    /// Raised through OnRaiseParametersUpdated, which passes this control as the sender.
    /// </summary>
    public event System.EventHandler<DataSourceParametersUpdatedEventArgs>ParametersUpdated;

    /// <summary>
    /// Protected and virtual, so derived controls can raise the event through it or override it. An
    /// override that skips the base call leaves subscribers unnotified.
    /// </summary>
    protected virtual void OnRaiseParametersUpdated(DataSourceParametersUpdatedEventArgs e) {
        long traceSw = default;
        string[] argNames = new[] { "e" };
        object[] argValues = new object[] { e };
        System.Tuple<string, string>[] argTraceMetadata = new[] { System.Tuple.Create("traceLevel", "2") };
        if (mvarLogger.ShouldTrace("OnRaiseParametersUpdated(DataSourceParametersUpdatedEventArgs)", argTraceMetadata, argNames, argValues)) {
            mvarLogger.TraceEnter("OnRaiseParametersUpdated(DataSourceParametersUpdatedEventArgs)", argTraceMetadata, argNames, argValues);
            traceSw = System.Diagnostics.Stopwatch.GetTimestamp();
        }
        try {
            // Copying the delegate to a local first means a subscriber removed on another thread
            // between the null check and the call cannot leave a null to invoke.
            var handler = ParametersUpdated;
            if (handler != null) {
                // Handlers run synchronously in subscription order. If one throws, the later ones
                // are skipped and the exception is traced and rethrown to whoever raised the
                // event.
                handler(this, e);
            }
        } catch (global::System.Exception events) {
            object ex = events;
            string[] exNames = new[] { "$exception" };
            object[] exValues = new[] { ex };
            if (mvarLogger.ShouldTrace("OnRaiseParametersUpdated(DataSourceParametersUpdatedEventArgs)", argTraceMetadata, exNames, exValues)) {
                mvarLogger.TraceLeave("OnRaiseParametersUpdated(DataSourceParametersUpdatedEventArgs)", argTraceMetadata, traceSw, System.Diagnostics.Stopwatch.GetTimestamp(), exNames, exValues);
            }
            throw;
        }
        // The success leave carries no names or values because the method returns nothing.
        if (mvarLogger.ShouldTrace("OnRaiseParametersUpdated(DataSourceParametersUpdatedEventArgs)", argTraceMetadata, default, default)) {
            mvarLogger.TraceLeave("OnRaiseParametersUpdated(DataSourceParametersUpdatedEventArgs)", argTraceMetadata, traceSw, System.Diagnostics.Stopwatch.GetTimestamp(), default, default);
        }
    }

    /// <summary>
    /// The settings string is passed to the trace calls as an argument, so entry traces can include
    /// its full content.
    /// </summary>
    public virtual void LoadSettings(string settings) {
        string[] argNames = new[] { "settings" };
        object[] argValues = new object[] { settings };
        System.Tuple<string, string>[] argTraceMetadata = new[] { System.Tuple.Create("traceLevel", "1") };
        long traceSw = default;
        if (mvarLogger.ShouldTrace("LoadSettings(String)", argTraceMetadata, argNames, argValues)) {
            mvarLogger.TraceEnter("LoadSettings(String)", argTraceMetadata, argNames, argValues);
            traceSw = System.Diagnostics.Stopwatch.GetTimestamp();
        }
        try {
            throw new System.NotImplementedException();
        } catch (global::System.Exception events) {
            object ex = events;
            string[] exNames = new[] { "$exception" };
            object[] exValues = new[] { ex };
            if (mvarLogger.ShouldTrace("LoadSettings(String)", argTraceMetadata, exNames, exValues)) {
                mvarLogger.TraceLeave("LoadSettings(String)", argTraceMetadata, traceSw, System.Diagnostics.Stopwatch.GetTimestamp(), exNames, exValues);
            }
            throw;
        }
    }

    /// <summary>
    /// Traced at level "1" with no arguments. An exception from the body is traced with the time
    /// measured from traceSw and then rethrown.
    /// </summary>
    public virtual string SaveSettings() {
        System.Tuple<string, string>[] argTraceMetadata = new[] { System.Tuple.Create("traceLevel", "1") };
        long traceSw = default;
        if (mvarLogger.ShouldTrace("SaveSettings()", argTraceMetadata, default, default)) {
            mvarLogger.TraceEnter("SaveSettings()", argTraceMetadata, default, default);
            traceSw = System.Diagnostics.Stopwatch.GetTimestamp();
        }
        try {
            throw new System.NotImplementedException();
        } catch (global::System.Exception events) {
            object ex = events;
            string[] exNames = new[] { "$exception" };
            object[] exValues = new[] { ex };
            if (mvarLogger.ShouldTrace("SaveSettings()", argTraceMetadata, exNames, exValues)) {
                mvarLogger.TraceLeave("SaveSettings()", argTraceMetadata, traceSw, System.Diagnostics.Stopwatch.GetTimestamp(), exNames, exValues);
            }
            throw;
        }
    }
}
