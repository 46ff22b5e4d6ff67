// Part of the RenveFen tracer library: the LogManager/ILogger entry point of the Logging namespace.
using System;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Tracer.Logging
{
    /// <summary>A tracer logger (see <see cref="Common.Interfaces.ILogger"/>).</summary>
    public interface ILogger : Common.Interfaces.ILogger
    {
    }

    /// <summary>Hands out the logger of a type.</summary>
    public static class LogManager
    {
        public static ILogger GetLogger(Type type) => LogManagerAdapter.GetLogger(type);
    }
}
