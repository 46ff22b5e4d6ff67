/*
 * Identifies a cached workbook by a calculation type string and a calculation id, with value
 * equality so two keys built from the same pair match in hash-based lookups. Equals, GetHashCode
 * and ToString all go through the same tracing pattern. Each one calls TraceEnter to get a start
 * timestamp, computes its result, and then calls TraceLeave with that result. If an exception
 * occurs, it calls TraceLeave with the exception instead and rethrows it unchanged.
 */
using RenveFen.Tracer.Serilog.Adapters;
using System;
using System.Diagnostics;

namespace RenveFen.Framework.Cache
{
    public class WorkbookCacheKey: IEquatable<WorkbookCacheKey>
    {
        #region Fields

        /// <summary>
        /// One logger is shared by every instance, so all keys trace through the same logger.
        /// </summary>
        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(WorkbookCacheKey));

        #endregion

        #region Ctor

        public WorkbookCacheKey(string calculationType, int calculationId)
        {
            CalculationType = calculationType;
            CalculationId = calculationId;
        }

        #endregion


        #region Implementation

        public bool Equals(WorkbookCacheKey other)
        {
            const string methodName = "Equals(WorkbookCacheKey)";
            // The timestamp is 0 when tracing is off for this call. It is only carried through to
            // TraceLeave.
            long startTimestamp = TraceEnter(methodName, new[] { "other" }, new object[] { other });

            bool toReturn;
            try
            {
                if (other == null)
                {
                    toReturn = false;
                }
                else if (ReferenceEquals(this, other))
                {
                    toReturn = true;
                }
                else
                {
                    // String == compares by value, so two keys whose calculation types are both
                    // null count as equal if their ids match.
                    toReturn = CalculationType == other.CalculationType && CalculationId == other.CalculationId;
                }
            }
            catch (Exception exception)
            {
                // The exception is reported under the result name "$exception". The bare throw
                // keeps the original stack trace.
                TraceLeave(methodName, startTimestamp, "$exception", exception);
                throw;
            }

            TraceLeave(methodName, startTimestamp, null, toReturn);
            return toReturn;
        }

        public override bool Equals(Object obj)
        {
            const string methodName = "Equals(Object)";
            long startTimestamp = TraceEnter(methodName, new[] { "obj" }, new object[] { obj });

            bool toReturn;
            try
            {
                if (obj == null)
                {
                    toReturn = false;
                }
                else if (ReferenceEquals(this, obj))
                {
                    toReturn = true;
                }
                else if (!(obj is WorkbookCacheKey typed))
                {
                    toReturn = false;
                }
                else
                {
                    // Delegating to the typed overload keeps a single definition of key equality,
                    // but it also produces a nested trace entry inside this one.
                    toReturn = Equals(typed);
                }
            }
            catch (Exception exception)
            {
                TraceLeave(methodName, startTimestamp, "$exception", exception);
                throw;
            }

            TraceLeave(methodName, startTimestamp, null, toReturn);
            return toReturn;
        }

        public override int GetHashCode()
        {
            const string methodName = "GetHashCode()";
            long startTimestamp = TraceEnter(methodName, null, null);

            int toReturn;
            try
            {
                // The hash is built from the same two values that Equals compares, so equal keys
                // always hash alike. HashCode.Combine is seeded per process, so the number changes
                // between runs and must not be persisted.
                toReturn = HashCode.Combine(CalculationType, CalculationId);
            }
            catch (Exception exception)
            {
                TraceLeave(methodName, startTimestamp, "$exception", exception);
                throw;
            }

            TraceLeave(methodName, startTimestamp, null, toReturn);
            return toReturn;
        }
        #endregion


        #region Properties

        public string CalculationType { get; set; }
        public int CalculationId { get; set; }

        #endregion

        #region Overridden

        public override string ToString()
        {
            const string methodName = "ToString()";
            long startTimestamp = TraceEnter(methodName, null, null);

            string toReturn;
            try
            {
                // For example, type "Risk" with id 42 gives "Risk-42". A null type gives "-42".
                toReturn = $"{CalculationType}-{CalculationId}";
            }
            catch (Exception exception)
            {
                TraceLeave(methodName, startTimestamp, "$exception", exception);
                throw;
            }

            TraceLeave(methodName, startTimestamp, null, toReturn);
            return toReturn;
        }
        #endregion

        #region Tracing

        /// <summary>
        /// Each call is marked with trace level "1". Only when the logger agrees to trace this
        /// method and these arguments is the entry written and a real timestamp taken; otherwise 0
        /// is returned.
        /// </summary>
        private static long TraceEnter(string methodName, string[] parameterNames, object[] parameterValues)
        {
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            if (_logger.ShouldTrace(methodName, traceLevel, parameterNames, parameterValues))
            {
                _logger.TraceEnter(methodName, traceLevel, parameterNames, parameterValues);
                return Stopwatch.GetTimestamp();
            }

            return 0;
        }

        private static void TraceLeave(string methodName, long startTimestamp, string resultName, object resultValue)
        {
            // The single result name and value are wrapped in one-element arrays so they match the
            // logger's parameter-list signature.
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            var resultNames = new[] { resultName };
            var resultValues = new[] { resultValue };
            // Whether to trace is decided again here from the result rather than the arguments,
            // independently of the decision made at entry.
            if (_logger.ShouldTrace(methodName, traceLevel, resultNames, resultValues))
            {
                _logger.TraceLeave(methodName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
        }

        #endregion
    }
}
