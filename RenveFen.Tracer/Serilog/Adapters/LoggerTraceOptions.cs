// Part of the RenveFen tracer library: the trace subject and verbosity holders the client's GoMenuDevX imports
// with `using static`; no member of them is called there, so they hold none yet.
namespace RenveFen.Tracer.Serilog.Adapters
{
    /// <summary>What a trace line is about.</summary>
    public static class LoggerTraceSubject
    {
    }

    /// <summary>How much a trace line says.</summary>
    public static class LoggerTraceVerbosity
    {
    }
}
