/*
 * Creates the Entity Framework 6 context through the IDbContextFactory interface and wraps the
 * construction in enter and leave trace calls. Create checks the shared static logger first,
 * records a start timestamp only when tracing is on, and then reports either the new context or
 * the thrown exception through TraceLeave.
 */
using System;
using System.Diagnostics;
using System.Data.Entity.Infrastructure;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
    public class RenveFenDbContextFactory : IDbContextFactory<RenveFenDbContext>
    {
        private const string CreateMethodName = "Create()";

        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(RenveFenDbContextFactory));

        public RenveFenDbContext Create()
        {
            // Stays 0 when entry tracing is off, so any leave trace written later gets no real
            // start time.
            long startTimestamp = 0;
            Tuple<string, string>[] traceSettings = TraceSettings();
            if (logger.ShouldTrace(CreateMethodName, traceSettings, null, null))
            {
                logger.TraceEnter(CreateMethodName, traceSettings, null, null);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            RenveFenDbContext context;
            try
            {
                // With the "Name=" prefix, Entity Framework looks up the connection string called
                // Default in the application config instead of treating the text as a database
                // name, and it throws if that entry is missing.
                context = new RenveFenDbContext("Name=Default");
            }
            catch (Exception ex)
            {
                // The exception is traced under the name "$exception", then rethrown with a bare
                // throw so the original stack trace is kept.
                TraceLeave(startTimestamp, "$exception", ex);
                throw;
            }

            TraceLeave(startTimestamp, null, context);
            return context;
        }

        private static Tuple<string, string>[] TraceSettings()
        {
            return new[] { Tuple.Create("traceLevel", "1") };
        }

        private static void TraceLeave(long startTimestamp, string valueName, object value)
        {
            // The logger takes parallel name and value arrays, so the single result is wrapped; on
            // success the name is null and the value is the context.
            string[] valueNames = new string[] { valueName };
            object[] values = new object[] { value };
            Tuple<string, string>[] traceSettings = TraceSettings();
            if (logger.ShouldTrace(CreateMethodName, traceSettings, valueNames, values))
            {
                logger.TraceLeave(CreateMethodName, traceSettings, startTimestamp, Stopwatch.GetTimestamp(), valueNames, values);
            }
        }
    }
}
