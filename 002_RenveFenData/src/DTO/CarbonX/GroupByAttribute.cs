/*
 * Records the column name by which the items of a sequence property are grouped, along with an
 * optional formatter type, and makes both readable through getters. The constructor checks that a
 * non-null formatter type implements IFormatProvider and throws ArgumentException otherwise.
 * Attribute instances are built when reflection reads them, so that error appears at retrieval,
 * not at compile time. The constructor and getters share the same tracing wrapper: a ShouldTrace
 * check, an entry trace with a timestamp, the body, then a leave trace on success or on exception
 * before rethrowing.
 */
using System;
using System.Diagnostics;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.DTO.CarbonX
{
    /// <summary>
    /// Attribute used on IEnumerable properties to specify how to group IEnumerable objects to print by property
    /// </summary>
    public class GroupByAttribute : Attribute
    {
        /// <summary>
        /// Stored without a null or empty check.
        /// </summary>
        private readonly string _columnName;
        /// <summary>
        /// Either null or a type assignable to IFormatProvider, as the constructor enforces.
        /// </summary>
        private readonly Type _formatter;
        private static LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(GroupByAttribute));

        /// <summary>
        /// Omitting formatter leaves it null, which skips the IFormatProvider check entirely.
        /// </summary>
        public GroupByAttribute(string columnName, Type formatter = null)
        {
            var configParameters = new[] { Tuple.Create("traceLevel", "5") };
            var parameterNames = new[] { "columnName", "formatter" };
            var parameterValues = new object[] { columnName, formatter };
            long startTimestamp = 0;
            if (Log.ShouldTrace(".ctor(String, Type)", configParameters, parameterNames, parameterValues))
            {
                Log.TraceEnter(".ctor(String, Type)", configParameters, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                _columnName = columnName;
                // IsAssignableFrom tests the type itself, not an instance. For example,
                // typeof(CultureInfo) passes because CultureInfo implements IFormatProvider, while
                // typeof(string) fails. typeof(IFormatProvider) or an abstract implementer also
                // passes, since the check does not test whether the type can be instantiated.
                if (formatter != null && !typeof(IFormatProvider).IsAssignableFrom(formatter))
                {
                    // Thrown inside the try, so the catch below records a leave trace carrying
                    // this exception before rethrowing it.
                    throw new ArgumentException("Formatter must implement IFormatProvider", nameof(formatter));
                }

                // Assigned only after the check passes; on failure the constructor throws and no
                // attribute instance is returned.
                _formatter = formatter;
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (Log.ShouldTrace(".ctor(String, Type)", configParameters, exceptionNames, exceptionValues))
                {
                    Log.TraceLeave(".ctor(String, Type)", configParameters, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (Log.ShouldTrace(".ctor(String, Type)", configParameters, null, null))
            {
                Log.TraceLeave(".ctor(String, Type)", configParameters, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Returns the stored column name unchanged, including null.
        /// </summary>
        public string ColumnName
        {
            get
            {
                var configParameters = new[] { Tuple.Create("traceLevel", "4") };
                long startTimestamp = 0;
                if (Log.ShouldTrace("get_ColumnName()", configParameters, null, null))
                {
                    Log.TraceEnter("get_ColumnName()", configParameters, null, null);
                    startTimestamp = Stopwatch.GetTimestamp();
                }
                string result;
                try
                {
                    result = _columnName;
                }
                catch (Exception exception)
                {
                    var exceptionNames = new[] { "$exception" };
                    var exceptionValues = new object[] { exception };
                    if (Log.ShouldTrace("get_ColumnName()", configParameters, exceptionNames, exceptionValues))
                    {
                        Log.TraceLeave("get_ColumnName()", configParameters, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }
                    throw;
                }
                // The return value travels in single-element arrays under a null name so that the
                // leave trace can log it.
                var resultNames = new string[] { null };
                var resultValues = new object[] { result };
                if (Log.ShouldTrace("get_ColumnName()", configParameters, resultNames, resultValues))
                {
                    Log.TraceLeave("get_ColumnName()", configParameters, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
                }
                return result;
            }
        }

        /// <summary>
        /// The type of IFormatProvider to use
        /// </summary>
        public Type Formatter
        {
            // Returns null when the attribute was declared without a formatter.
            get
            {
                var configParameters = new[] { Tuple.Create("traceLevel", "4") };
                long startTimestamp = 0;
                if (Log.ShouldTrace("get_Formatter()", configParameters, null, null))
                {
                    Log.TraceEnter("get_Formatter()", configParameters, null, null);
                    startTimestamp = Stopwatch.GetTimestamp();
                }
                Type result;
                try
                {
                    result = _formatter;
                }
                catch (Exception exception)
                {
                    var exceptionNames = new[] { "$exception" };
                    var exceptionValues = new object[] { exception };
                    if (Log.ShouldTrace("get_Formatter()", configParameters, exceptionNames, exceptionValues))
                    {
                        Log.TraceLeave("get_Formatter()", configParameters, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }
                    throw;
                }
                var resultNames = new string[] { null };
                var resultValues = new object[] { result };
                if (Log.ShouldTrace("get_Formatter()", configParameters, resultNames, resultValues))
                {
                    Log.TraceLeave("get_Formatter()", configParameters, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
                }
                return result;
            }
        }

    }
}
