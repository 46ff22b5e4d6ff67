using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers
{
    /// <summary>
    /// <c>nameof(x).LogParam(x)</c>: a traced argument with its name, for <c>log.Enter(...)</c>.
    /// </summary>
    public static class TraceParameterExtensions
    {
        public static TraceParameter LogParam(this string name, object value) => new TraceParameter(name, value);
    }
}
