/*
 * Stores one group condition for a column, with every property access and the constructor wrapped
 * in enter and leave trace calls through one static logger. TraceEnter asks the logger whether to
 * trace and returns a Stopwatch timestamp, or 0 when it declines. TraceLeave takes that timestamp
 * and logs the result or the thrown exception, which is then rethrown.
 */
using RenveFen.Tracer.Serilog.Adapters;
using System;
using System.Diagnostics;

namespace RenveFen.Data.DataIntegration
{
    /// <summary>
    /// Metadata for a single integration column.
    /// </summary>
    public class IntegrationColumnSettings
    {
        /// <summary>
        /// Shared by all instances; both trace helpers log through it.
        /// </summary>
        private static readonly LoggerAdapter ProblemLogger = LogManagerAdapter.GetLogger(typeof(IntegrationColumnSettings));
        private GroupCondition _groupFormula;

        public GroupCondition GroupFormula
        {
            get
            {
                long startTimestamp = TraceEnter("get_GroupFormula()", "4", null, null);
                GroupCondition getterValue;
                try
                {
                    getterValue = _groupFormula;
                }
                catch (Exception ex)
                {
                    // The exception is logged under the "$exception" name, and the bare throw
                    // rethrows it with its original stack trace.
                    TraceLeave("get_GroupFormula()", "4", startTimestamp, new[] { "$exception" }, new object[] { ex });
                    throw;
                }

                // A single slot with a null name carries the return value.
                TraceLeave("get_GroupFormula()", "4", startTimestamp, new string[] { null }, new object[] { getterValue });
                return getterValue;
            }
            set
            {
                long startTimestamp = TraceEnter("set_GroupFormula(GroupCondition)", "4", new[] { "value" }, new object[] { value });
                try
                {
                    _groupFormula = value;
                }
                catch (Exception ex)
                {
                    TraceLeave("set_GroupFormula(GroupCondition)", "4", startTimestamp, new[] { "$exception" }, new object[] { ex });
                    throw;
                }

                // Names and values are null because a setter returns nothing.
                TraceLeave("set_GroupFormula(GroupCondition)", "4", startTimestamp, null, null);
            }
        }

        public IntegrationColumnSettings()
        {
            // The constructor only traces, at level "5" rather than the property's "4".
            long startTimestamp = TraceEnter(".ctor()", "5", null, null);
            TraceLeave(".ctor()", "5", startTimestamp, null, null);
        }

        private static long TraceEnter(string methodInfo, string traceLevel, string[] paramNames, object[] paramValues)
        {
            var configParameters = new[] { Tuple.Create("traceLevel", traceLevel) };
            if (!ProblemLogger.ShouldTrace(methodInfo, configParameters, paramNames, paramValues))
            {
                // Returning 0 skips both the enter log and the timestamp read.
                return 0;
            }

            ProblemLogger.TraceEnter(methodInfo, configParameters, paramNames, paramValues);
            return Stopwatch.GetTimestamp();
        }

        private static void TraceLeave(string methodInfo, string traceLevel, long startTimestamp, string[] paramNames, object[] paramValues)
        {
            var configParameters = new[] { Tuple.Create("traceLevel", traceLevel) };
            // The logger decides again here with the leave-time names and values, and nothing
            // checks whether the matching enter call traced.
            if (ProblemLogger.ShouldTrace(methodInfo, configParameters, paramNames, paramValues))
            {
                ProblemLogger.TraceLeave(methodInfo, configParameters, startTimestamp, Stopwatch.GetTimestamp(), paramNames, paramValues);
            }
        }
    }
}
