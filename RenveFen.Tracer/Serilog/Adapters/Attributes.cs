// Part of the RenveFen tracer library: marker attributes naming how a member is traced (read by the tracer's tooling; no weaving).
using System;

namespace RenveFen.Tracer.Serilog.Adapters
{
    /// <summary>Base of the tracing attributes: the trace level and options given on the member.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public abstract class TracingAttributeBase : Attribute
    {
        protected TracingAttributeBase(object level = null)
        {
            Level = level;
        }

        /// <summary>The trace level: an enum value or a number.</summary>
        public object Level { get; set; }

        /// <summary>The same level under the name some call sites use.</summary>
        public object TraceLevel { get => Level; set => Level = value; }

        /// <summary>The numeric trace level, when <see cref="Level"/> gives one.</summary>
        public int? NumericLevel => TraceFormat.ToLevel(Level);
    }

    /// <summary>Traces the marked member; positional strings are option names and values ("traceLevel", "1").</summary>
    public class TraceAttribute : TracingAttributeBase
    {
        public TraceAttribute() { }
        public TraceAttribute(object level) : base(level) { }
        public TraceAttribute(params string[] options) : base(TraceFormat.LevelFromOptions(options)) { Options = options; }

        /// <summary>The option strings, or the <see cref="TracerOption"/> flags.</summary>
        public object Options { get; set; }
        public object Verbosity { get; set; }
    }

    public class TracedAttribute : TracingAttributeBase
    {
        public TracedAttribute(object traceLevel = null) : base(traceLevel) { }
    }

    public class LogFlowAttribute : TracingAttributeBase
    {
        public LogFlowAttribute(object traceLevel = null) : base(traceLevel) { }
    }

    public class TpEntryAndExitAttribute : TracingAttributeBase { }

    public class LoggedMethodAttribute : TracingAttributeBase
    {
        public LoggedMethodAttribute(object traceLevel = null) : base(traceLevel) { }
    }

    /// <summary>Marks the logger member of a class.</summary>
    public class LoggerAttribute : TracingAttributeBase { }

    public class TracePropertyAttribute : TracingAttributeBase { }

    public class TraceMethodAttribute : TracingAttributeBase
    {
        public TraceMethodAttribute(object traceLevel = null) : base(traceLevel) { }
    }

    public class TraceArgumentsAttribute : TracingAttributeBase { }

    public class TraceEnterLeaveAttribute : TracingAttributeBase { }

    public class TraceParameterAttribute : TracingAttributeBase
    {
        public TraceParameterAttribute(ParameterType parameterType = ParameterType.Value) { ParameterType = parameterType; }
        public ParameterType ParameterType { get; }
    }

    public class TraceLevel1Attribute : TracingAttributeBase { public TraceLevel1Attribute() : base(1) { } }
    public class TraceLevel2Attribute : TracingAttributeBase { public TraceLevel2Attribute() : base(2) { } }
    public class TraceLevel3Attribute : TracingAttributeBase { public TraceLevel3Attribute() : base(3) { } }

    /// <summary>Marks a class whose members are traced at the default level.</summary>
    public class RenveFenTraceAttribute : TracingAttributeBase { }

    public class MethodEntryExitTraceLogAttribute : TracingAttributeBase
    {
        public MethodEntryExitTraceLogAttribute(TraceLogLevel level = TraceLogLevel.Debug) : base(level) { }
    }

    /// <summary>The execution time of the marked method is traced.</summary>
    public class ExecutionTimeAttribute : TracingAttributeBase { }

    /// <summary>Exceptions leaving the marked method are logged at Error.</summary>
    public class ErrorAttribute : TracingAttributeBase { }

    public class ClassTraceAttribute : TracingAttributeBase
    {
        public object AssemblyTraceLevel { get => Level; set => Level = value; }
    }

    /// <summary>The named parameters of the marked method are kept out of its trace context.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor, AllowMultiple = true)]
    public class TraceContextExcludeParameterAttribute : TracingAttributeBase
    {
        public TraceContextExcludeParameterAttribute(params string[] parameterNames) { ParameterNames = parameterNames; }

        public string[] ParameterNames { get; }
    }

    /// <summary>The marked method is decorated with the tracer's entry and exit tracing.</summary>
    public class DecorateMethodAttribute : TracingAttributeBase { }
}
