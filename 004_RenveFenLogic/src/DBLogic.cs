/*
 * Reads the highest VersionNumber from the context's Version set and returns it, with enter and
 * leave tracing through one static logger shared by the class. The entry trace and its start
 * timestamp are recorded only when ShouldTrace agrees. If the query throws, the exception is
 * traced as the leave value and rethrown; otherwise the version itself is traced on leave.
 */
using System;
using System.Diagnostics;
using System.Linq;

using RenveFen.Data;
using RenveFen.Framework.Model;

using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
    public static class DBLogic
    {
        private static readonly LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(DBLogic));

        public static decimal GetDatabaseVersion(IRenveFenDbContext db)
        {
            const string methodName = "GetDatabaseVersion(IRenveFenDbContext)";

            string[] names = { "db" };
            object[] values = { db };
            var traceSettings = new[] { Tuple.Create("traceLevel", "1") };
            long startTimestamp = 0;

            // startTimestamp stays 0 when the entry is not traced, and TraceLeave still receives
            // that 0.
            if (logger.ShouldTrace(methodName, traceSettings, names, values))
            {
                logger.TraceEnter(methodName, traceSettings, names, values);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            decimal version;
            try
            {
                // A failure anywhere in this query goes to the catch below, so the leave trace is
                // written on both the failing and the succeeding path.
                version = db.Version.Max(x => x.VersionNumber);
            }
            catch (Exception e)
            {
                names = new[] { "$exception" };
                values = new object[] { e };
                traceSettings = new[] { Tuple.Create("traceLevel", "1") };
                if (logger.ShouldTrace(methodName, traceSettings, names, values))
                {
                    logger.TraceLeave(methodName, traceSettings, startTimestamp, Stopwatch.GetTimestamp(), names, values);
                }
                // A bare throw rethrows the same exception with its original stack trace after it
                // has been traced.
                throw;
            }

            // On success the leave trace pairs a single null name with the computed version.
            names = new string[] { null };
            values = new object[] { version };
            traceSettings = new[] { Tuple.Create("traceLevel", "1") };
            if (logger.ShouldTrace(methodName, traceSettings, names, values))
            {
                logger.TraceLeave(methodName, traceSettings, startTimestamp, Stopwatch.GetTimestamp(), names, values);
            }
            return version;
        }
    }
}
