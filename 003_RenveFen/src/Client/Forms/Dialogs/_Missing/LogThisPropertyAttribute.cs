using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers
{
    /// <summary>Levels a <see cref="LogThisPropertyAttribute"/> logs the marked property at.</summary>
    public enum LogLevel
    {
        Trace,
        Debug,
        Information,
        Warning,
        Error,
        Fatal,
    }

    /// <summary>The value of the marked property is logged at <see cref="TracingAttributeBase.Level"/> (a <see cref="LogLevel"/>).</summary>
    [System.AttributeUsage(System.AttributeTargets.Property)]
    public class LogThisPropertyAttribute : TracingAttributeBase
    {
    }
}
