/*
 * Pairs a boolean value with the name of another field; the getters return both values exactly as
 * given to the constructor. AttributeUsage limits the attribute to properties, and because
 * AllowMultiple is left at its default of false, a property can carry only one. Both values are
 * fixed at construction in readonly fields. The constructor and each getter use the same tracing
 * wrapper, gating the entry and leave traces with ShouldTrace and rethrowing any caught exception
 * after tracing it.
 */
using System;
using System.Diagnostics;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.DTO.CarbonX
{
    /// <summary>
    /// Attribute used to hide a property/column/field when publishing reports if a boolean satisfies some condition
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class HideOtherOnBooleanValueAttribute : Attribute
    {
        /// <summary>
        /// Set only by the constructor and fixed afterwards, as both fields are readonly.
        /// </summary>
        private readonly bool _predicateValue;
        /// <summary>
        /// Stored as a plain string; the constructor does not check that a member with this name
        /// exists or that the string is non-null.
        /// </summary>
        private readonly string _otherFieldName;
        /// <summary>
        /// Logger shared by all instances; its initializer runs once, before any member is first
        /// used.
        /// </summary>
        private static LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(HideOtherOnBooleanValueAttribute));

        /// <summary>
        /// The value of the boolean which for the others to be hidden
        /// </summary>
        public bool PredicateValue
        {
            // Example: [HideOtherOnBooleanValue(false, "Price")] makes this getter return false
            // and OtherFieldName return "Price".
            get
            {
                // The getters use trace level "4", while the constructor uses "5".
                var configParameters = new[] { Tuple.Create("traceLevel", "4") };
                long startTimestamp = 0;
                if (Log.ShouldTrace("get_PredicateValue()", configParameters, null, null))
                {
                    Log.TraceEnter("get_PredicateValue()", configParameters, null, null);
                    // The timestamp is taken after TraceEnter, so time spent writing the entry
                    // trace is not counted in the span passed to the leave call.
                    startTimestamp = Stopwatch.GetTimestamp();
                }
                bool result;
                try
                {
                    result = _predicateValue;
                }
                catch (Exception exception)
                {
                    var exceptionNames = new[] { "$exception" };
                    var exceptionValues = new object[] { exception };
                    if (Log.ShouldTrace("get_PredicateValue()", configParameters, exceptionNames, exceptionValues))
                    {
                        Log.TraceLeave("get_PredicateValue()", configParameters, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }
                    throw;
                }
                // Reports the returned boolean under a null name, separate from the "$exception"
                // entry used on failure.
                var resultNames = new string[] { null };
                var resultValues = new object[] { result };
                if (Log.ShouldTrace("get_PredicateValue()", configParameters, resultNames, resultValues))
                {
                    Log.TraceLeave("get_PredicateValue()", configParameters, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
                }
                return result;
            }
        }

        /// <summary>
        /// The name of the field to be hidden
        /// </summary>
        public string OtherFieldName
        {
            get
            {
                var configParameters = new[] { Tuple.Create("traceLevel", "4") };
                long startTimestamp = 0;
                if (Log.ShouldTrace("get_OtherFieldName()", configParameters, null, null))
                {
                    Log.TraceEnter("get_OtherFieldName()", configParameters, null, null);
                    startTimestamp = Stopwatch.GetTimestamp();
                }
                string result;
                try
                {
                    result = _otherFieldName;
                }
                catch (Exception exception)
                {
                    var exceptionNames = new[] { "$exception" };
                    var exceptionValues = new object[] { exception };
                    if (Log.ShouldTrace("get_OtherFieldName()", configParameters, exceptionNames, exceptionValues))
                    {
                        Log.TraceLeave("get_OtherFieldName()", configParameters, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }
                    throw;
                }
                var resultNames = new string[] { null };
                var resultValues = new object[] { result };
                if (Log.ShouldTrace("get_OtherFieldName()", configParameters, resultNames, resultValues))
                {
                    Log.TraceLeave("get_OtherFieldName()", configParameters, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
                }
                return result;
            }
        }

        /// <summary>
        /// Declared after the getters; member order has no effect, since the readonly fields get
        /// their values only here.
        /// </summary>
        public HideOtherOnBooleanValueAttribute(bool predicateValue, string otherFieldName)
        {
            var configParameters = new[] { Tuple.Create("traceLevel", "5") };
            var parameterNames = new[] { "predicateValue", "otherFieldName" };
            var parameterValues = new object[] { predicateValue, otherFieldName };
            long startTimestamp = 0;
            if (Log.ShouldTrace(".ctor(Boolean, String)", configParameters, parameterNames, parameterValues))
            {
                Log.TraceEnter(".ctor(Boolean, String)", configParameters, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            // The two plain assignments cannot throw, but the try/catch gives this constructor the
            // same tracing shape as the other members.
            try
            {
                _predicateValue = predicateValue;
                _otherFieldName = otherFieldName;
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (Log.ShouldTrace(".ctor(Boolean, String)", configParameters, exceptionNames, exceptionValues))
                {
                    Log.TraceLeave(".ctor(Boolean, String)", configParameters, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            // Passing null names and values marks a leave with no result, since a constructor
            // returns nothing.
            if (Log.ShouldTrace(".ctor(Boolean, String)", configParameters, null, null))
            {
                Log.TraceLeave(".ctor(Boolean, String)", configParameters, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }
    }
}
