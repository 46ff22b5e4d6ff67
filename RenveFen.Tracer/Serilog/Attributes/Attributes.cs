// Part of the RenveFen tracer library: marker attributes of the RenveFen.Tracer.Serilog.Attributes namespace.
using System;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Tracer.Serilog.Attributes
{
    /// <summary>Which members a class-level trace attribute covers.</summary>
    public enum Scope
    {
        All,
        Public,
        Private,
    }

    /// <summary>The logging library a trace attribute writes through.</summary>
    public enum LogLibrary
    {
        Tracer,
        Serilog,
    }

    /// <summary>Default levels of <see cref="LogLevelAttribute"/>.</summary>
    public enum LogLevelDefaults
    {
        Important = 1,
        Details = 3,
        Trace = 5,
    }

    /// <summary>The trace level of the marked member (a number, a name or an enum value).</summary>
    public class TraceLevelAttribute : TracingAttributeBase
    {
        public TraceLevelAttribute(object level) : base(level) { }
    }

    public class TracedAttribute : TracingAttributeBase
    {
        public TracedAttribute(object traceLevel = null) : base(traceLevel) { }
    }

    /// <summary>The marked class is the root of a traced object graph.</summary>
    public class TraceRootAttribute : TracingAttributeBase { }

    public class TraceScopeAttribute : TracingAttributeBase
    {
        public TraceScopeAttribute(Scope scope = Scope.All, LogLibrary library = LogLibrary.Tracer)
        {
            Scope = scope;
            Library = library;
        }

        public Scope Scope { get; }
        public LogLibrary Library { get; }
    }

    /// <summary>The marked settings class is traced through the adapter.</summary>
    public class TraceAdapterAttribute : TracingAttributeBase { }

    public class TraceLoggerAttribute : TracingAttributeBase { }

    public class TraceFunctionAttribute : TracingAttributeBase { }

    public class MethodAttribute : TracingAttributeBase { }

    /// <summary>Traces the marked method: <paramref name="entryLevel"/> on entry and exit, <paramref name="errorLevel"/> on exceptions.</summary>
    public class LogTraceMethodAttribute : TracingAttributeBase
    {
        public LogTraceMethodAttribute(object entryLevel = null, object errorLevel = null) : base(entryLevel)
        {
            ErrorLevel = errorLevel;
        }

        public object ErrorLevel { get; }
    }

    public class LogLevelAttribute : TracingAttributeBase
    {
        public LogLevelAttribute(LogLevelDefaults level) : base((int)level) { }
    }
}

namespace RenveFen.Tracer.Serilog.Attributes
{
    /// <summary>The marked member is traced (attribute namespace style).</summary>
    public class TraceAttribute : TracingAttributeBase
    {
        public TraceAttribute() { }
        public TraceAttribute(object level) : base(level) { }
    }
}

namespace RenveFen.Tracer.Serilog.Attributes
{
    /// <summary>The marked method is traced as an aspect at <c>traceLevel</c>.</summary>
    public class LogMethodAspectAttribute : TracingAttributeBase
    {
        public LogMethodAspectAttribute(int traceLevel = 1) : base(traceLevel) { }
    }

    /// <summary>The marked method is logged on entry and exit.</summary>
    public class MethodLoggerAttribute : TracingAttributeBase
    {
        public MethodLoggerAttribute(object traceLevel = null) : base(traceLevel) { }
    }
}
