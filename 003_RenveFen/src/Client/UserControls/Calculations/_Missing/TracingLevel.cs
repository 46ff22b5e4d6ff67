// Written for the client: the class-level tracing level given to TraceLevelAttribute (TrialBalanceControl). Missing from
// the RenveFen tracer library; its numeric value is the trace level the tracer compares (as RenveFen.Tracer.Serilog.Adapters.TraceLevel).
namespace RenveFen.Tracer.Serilog.Attributes
{
    /// <summary>Named class-level tracing levels; the number is the trace level (1 coarse ... 5 finest).</summary>
    public enum TracingLevel
    {
        /// <summary>Entry and exit of each member are traced, at the detailed level.</summary>
        EnterExit = 3,
    }
}
