// Part of the RenveFen tracer library: the named trace levels the tracing attributes and scopes take.
namespace RenveFen.Tracer.Serilog.Adapters
{
    /// <summary>
    /// Named trace levels. The numeric value is the trace level compared with
    /// <see cref="LoggerAdapter.ConfiguredTracingLevel"/> (1 coarse ... 5 finest, 0 never traced).
    /// </summary>
    public enum TraceLevel
    {
        Off = 0,
        Info = 1,
        Information = 1,
        Minimum = 1,
        Low = 1,
        High = 1,
        Level1 = 1,
        TL1 = 1,
        BOUNDARY = 1,
        Publics = 1,
        AU = 1,
        Debug = 2,
        TL2 = 2,
        Hierarchy = 2,
        TraceWarning = 2,
        Verbose = 3,
        TL3 = 3,
        Detailed = 3,
        TraceVerbose = 3,
        ExitingOnly = 3,
        Fine = 4,
        Trivial = 4,
        Trace = 5,
        Maximum = 5,
        Every = 5,
        TraceAndExtractStructure = 5,
        Calls = 1,
        Method = 1,
        Rows = 4,
        All = 5,
    }

    /// <summary>The kind of a trace event written by <see cref="LoggerAdapter.MethodTrace"/>.</summary>
    public enum TraceType
    {
        MethodBegin,
        MethodEnd,
        Exception,
    }

    /// <summary>What a traced parameter is.</summary>
    public enum ParameterType
    {
        Method,
        Value,
    }

    /// <summary>Levels of <see cref="MethodEntryExitTraceLogAttribute"/>.</summary>
    public enum TraceLogLevel
    {
        Information = 1,
        Debug = 2,
        Verbose = 3,
    }

    /// <summary>Levels of <see cref="TTracer"/>.</summary>
    public enum ETraceLevel
    {
        Information = 1,
        Debug = 2,
        Verbose = 3,
    }

    /// <summary>How much of a scope is written (see <see cref="LoggerAdapter.TraceScope(string, VerbosityState, object, (string, object)[])"/>).</summary>
    public enum VerbosityState
    {
        Normal = 2,
        Verbose = 3,
    }

    /// <summary>Options of <see cref="TraceAttribute"/>.</summary>
    [System.Flags]
    public enum TracerOption
    {
        None = 0,
        Arguments = 1,
        ReturnValue = 2,
        Timing = 4,
        AllOptions = Arguments | ReturnValue | Timing,
    }

    /// <summary>Trace level constants, e.g. for <c>WithTraceInfo(args, new { TraceLevel = TraceLevelConstants.LOGIC })</c>.</summary>
    public static class TraceLevelConstants
    {
        public const int LOGIC = 1;
        public const int DATA = 3;
    }

    /// <summary>Trace level constants of the assembly-wide tracing attributes.</summary>
    public static class ConstantsAdapter
    {
        public const int AssemblyTraceLevelVerbose = 3;
    }
}
