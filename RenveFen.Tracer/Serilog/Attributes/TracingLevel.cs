// Part of the RenveFen tracer library: the class-level tracing level given to TraceLevelAttribute (the client's
// TrialBalanceControl); its numeric value is the trace level the tracer compares (as Adapters.TraceLevel).
namespace RenveFen.Tracer.Serilog.Attributes
{
    /// <summary>Named class-level tracing levels; the number is the trace level (1 coarse ... 5 finest).</summary>
    public enum TracingLevel
    {
        /// <summary>Entry and exit of each member are traced, at the detailed level.</summary>
        EnterExit = 3,
    }
}
