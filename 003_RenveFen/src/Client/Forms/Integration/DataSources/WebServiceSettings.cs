/*
 * Holds one AdvancedHttpRequestSettings value behind a property whose getter and setter each run
 * inside an entry/leave tracing wrapper at traceLevel "3", using a static logger shared by all
 * instances. The getter returns whatever was last assigned, or the field's default if nothing was.
 * The setter stores the value without checks, so null is accepted.
 */
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using RenveFen.Client.Helpers.Integration;
using RenveFen.Tracer.Serilog.Adapters;
namespace RenveFen.Client.Forms.Integration.DataSources;

public class WebServiceSettings {

    /// <summary>
    /// Created once per type and shared by all instances. Trace calls identify each accessor by a
    /// hand-written signature string.
    /// </summary>
    private static LoggerAdapter mvarLogger = LogManagerAdapter.GetLogger(typeof(WebServiceSettings));

    /// <summary>
    /// Backing field that starts at its default and is changed only by the setter.
    /// </summary>
    private AdvancedHttpRequestSettings mvarAdvancedHttpRequestSettings;

    public AdvancedHttpRequestSettings AdvancedHttpRequestSettings {
        get {
            System.Tuple<string, string>[] argTraceMetadata = new[] { System.Tuple.Create("traceLevel", "3") };
            // Remains 0 unless entry was traced, and the leave calls receive it as the start
            // timestamp.
            long traceSw = default;
            if (mvarLogger.ShouldTrace("get_AdvancedHttpRequestSettings()", argTraceMetadata, default, default)) {
                mvarLogger.TraceEnter("get_AdvancedHttpRequestSettings()", argTraceMetadata, default, default);
                traceSw = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            AdvancedHttpRequestSettings return_v;
            try {
                return_v = mvarAdvancedHttpRequestSettings;
            } catch (global::System.Exception events) {
                object ex = events;
                string[] exNames = new[] { "$exception" };
                object[] exValues = new[] { ex };
                if (mvarLogger.ShouldTrace("get_AdvancedHttpRequestSettings()", argTraceMetadata, exNames, exValues)) {
                    mvarLogger.TraceLeave("get_AdvancedHttpRequestSettings()", argTraceMetadata, traceSw, System.Diagnostics.Stopwatch.GetTimestamp(), exNames, exValues);
                }
                throw;
            }
            // The returned settings are logged as one value with a null name.
            string[] returnNames = new string[] { null };
            object[] returnValues = new object[] { return_v };
            if (mvarLogger.ShouldTrace("get_AdvancedHttpRequestSettings()", argTraceMetadata, returnNames, returnValues)) {
                mvarLogger.TraceLeave("get_AdvancedHttpRequestSettings()", argTraceMetadata, traceSw, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnValues);
            }
            return return_v;
        }

        set {
            // The incoming value is passed to ShouldTrace and TraceEnter under the name "value",
            // so entry traces can show what is being assigned.
            string[] argNames = new[] { "value" };
            object[] argValues = new object[] { value };
            System.Tuple<string, string>[] argTraceMetadata = new[] { System.Tuple.Create("traceLevel", "3") };
            long traceSw = default;
            if (mvarLogger.ShouldTrace("set_AdvancedHttpRequestSettings(AdvancedHttpRequestSettings)", argTraceMetadata, argNames, argValues)) {
                mvarLogger.TraceEnter("set_AdvancedHttpRequestSettings(AdvancedHttpRequestSettings)", argTraceMetadata, argNames, argValues);
                traceSw = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try {
                // Plain assignment with no comparison or change notification, so a later set
                // replaces the earlier value.
                mvarAdvancedHttpRequestSettings = value;
            } catch (global::System.Exception events) {
                object ex = events;
                string[] exNames = new[] { "$exception" };
                object[] exValues = new[] { ex };
                if (mvarLogger.ShouldTrace("set_AdvancedHttpRequestSettings(AdvancedHttpRequestSettings)", argTraceMetadata, exNames, exValues)) {
                    mvarLogger.TraceLeave("set_AdvancedHttpRequestSettings(AdvancedHttpRequestSettings)", argTraceMetadata, traceSw, System.Diagnostics.Stopwatch.GetTimestamp(), exNames, exValues);
                }
                // Rethrows with the original stack trace once the exception has been traced.
                throw;
            }
            // The success leave passes no names or values because a setter returns nothing.
            if (mvarLogger.ShouldTrace("set_AdvancedHttpRequestSettings(AdvancedHttpRequestSettings)", argTraceMetadata, default, default)) {
                mvarLogger.TraceLeave("set_AdvancedHttpRequestSettings(AdvancedHttpRequestSettings)", argTraceMetadata, traceSw, System.Diagnostics.Stopwatch.GetTimestamp(), default, default);
            }
        }
    }

}
