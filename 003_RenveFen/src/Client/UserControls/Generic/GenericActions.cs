/*
 * Bundles three caller-supplied callbacks so a control can hand them to shared actions as a single
 * object: one returns the selected DtoBase, one reloads data asynchronously and reports success as
 * a bool, and one reports unsaved changes. The constructor stores the delegates in readonly
 * fields. Each property getter returns its delegate without invoking it, wrapped in the same
 * tracing pattern: an enter trace that starts a timestamp, then a leave trace carrying either the
 * returned delegate or the caught exception, which is rethrown. Nothing is validated, so a null
 * argument comes back as null from its getter.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Tracer.Serilog.Adapters;


namespace RenveFen.Client.UserControls.Generic
{
    /// <inheritdoc />
    public class GenericActions
    {
        #region Private Static Fields
        /// <summary>
        /// Shared by all instances; every trace call in this class goes through this logger, keyed
        /// by the GenericActions type.
        /// </summary>
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(GenericActions));
        #endregion Private Static Fields

        #region Public Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="GenericActions" /> class.
        /// </summary>
        /// <param name="getSelectedObject">A function to get the selected object.</param>
        /// <param name="reloadDataAsync">A function to refresh the data.</param>
        /// <param name="getIsDirty">A function to get a value indicating whether this has unsaved changes.</param>
        public GenericActions(Func<DtoBase> getSelectedObject, Func<Task<bool>> reloadDataAsync, Func<bool> getIsDirty)
        {
            // The delegates are captured once here and cannot be replaced afterwards, since the
            // backing fields are readonly; whatever state they close over is read only when a
            // caller invokes them.
            this.getSelectedObject = getSelectedObject;
            this.reloadDataAsync = reloadDataAsync;
            this.getIsDirty = getIsDirty;
        }
        #endregion Public Constructors

        #region Public Properties
        /// <summary>
        /// A function to get the selected object.
        /// </summary>
        public Func<DtoBase> GetSelectedObject
        {
            get
            {
                // The name passed to the tracer follows the compiler's accessor naming, get_ plus
                // the property name, so trace output matches the accessor.
                const string methodName = "get_GetSelectedObject()";
                var traceParameters = new[] { Tuple.Create("traceLevel", "3") };
                long current = 0;
                // The start timestamp is taken only when the enter trace is written; otherwise
                // current stays 0, and that 0 is what the leave calls receive.
                if (log.ShouldTrace(methodName, traceParameters, null, null))
                {
                    log.TraceEnter(methodName, traceParameters, null, null);
                    current = Stopwatch.GetTimestamp();
                }

                Func<DtoBase> result;
                try
                {
                    // Returns the delegate itself; the selected object is fetched only when the
                    // caller invokes it, so each call can see a different selection.
                    result = getSelectedObject;
                }
                catch (Exception exception)
                {
                    var exceptionNames = new[] { "$exception" };
                    var exceptionValues = new object[] { exception };
                    if (log.ShouldTrace(methodName, traceParameters, exceptionNames, exceptionValues))
                    {
                        log.TraceLeave(methodName, traceParameters, current, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }
                    // A bare throw rethrows the caught exception with its original stack trace
                    // after the leave trace has recorded it.
                    throw;
                }

                // A single null name pairs with the one result value, so the leave trace logs the
                // returned delegate without a parameter name.
                var resultNames = new string[] { null };
                var resultValues = new object[] { result };
                if (log.ShouldTrace(methodName, traceParameters, resultNames, resultValues))
                {
                    log.TraceLeave(methodName, traceParameters, current, Stopwatch.GetTimestamp(), resultNames, resultValues);
                }

                return result;
            }
        }

        /// <summary>
        /// A function which is used to reload the data.
        /// </summary>
        public Func<Task<bool>> ReloadDataAsync
        {
            get
            {
                const string methodName = "get_ReloadDataAsync()";
                var traceParameters = new[] { Tuple.Create("traceLevel", "3") };
                long current = 0;
                if (log.ShouldTrace(methodName, traceParameters, null, null))
                {
                    log.TraceEnter(methodName, traceParameters, null, null);
                    current = Stopwatch.GetTimestamp();
                }

                Func<Task<bool>> result;
                try
                {
                    // The caller must invoke and await the returned delegate; the bool its task
                    // yields is whatever the supplied reload function reports.
                    result = reloadDataAsync;
                }
                catch (Exception exception)
                {
                    var exceptionNames = new[] { "$exception" };
                    var exceptionValues = new object[] { exception };
                    if (log.ShouldTrace(methodName, traceParameters, exceptionNames, exceptionValues))
                    {
                        log.TraceLeave(methodName, traceParameters, current, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }
                    throw;
                }

                var resultNames = new string[] { null };
                var resultValues = new object[] { result };
                if (log.ShouldTrace(methodName, traceParameters, resultNames, resultValues))
                {
                    log.TraceLeave(methodName, traceParameters, current, Stopwatch.GetTimestamp(), resultNames, resultValues);
                }

                return result;
            }
        }

        /// <summary>
        /// A function to get a value indicating whether this instance is dirty.
        /// </summary>
        public Func<bool> GetIsDirty
        {
            get
            {
                const string methodName = "get_GetIsDirty()";
                var traceParameters = new[] { Tuple.Create("traceLevel", "3") };
                long current = 0;
                if (log.ShouldTrace(methodName, traceParameters, null, null))
                {
                    log.TraceEnter(methodName, traceParameters, null, null);
                    current = Stopwatch.GetTimestamp();
                }

                Func<bool> result;
                try
                {
                    // As with the other getters, invoking the returned function is what asks for
                    // the current dirty state; reading this property alone does not.
                    result = getIsDirty;
                }
                catch (Exception exception)
                {
                    var exceptionNames = new[] { "$exception" };
                    var exceptionValues = new object[] { exception };
                    if (log.ShouldTrace(methodName, traceParameters, exceptionNames, exceptionValues))
                    {
                        log.TraceLeave(methodName, traceParameters, current, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }
                    throw;
                }

                var resultNames = new string[] { null };
                var resultValues = new object[] { result };
                if (log.ShouldTrace(methodName, traceParameters, resultNames, resultValues))
                {
                    log.TraceLeave(methodName, traceParameters, current, Stopwatch.GetTimestamp(), resultNames, resultValues);
                }

                return result;
            }
        }
        #endregion Public Properties

        #region Private Fields
        /// <summary>
        /// Backing fields for the three properties, set only by the constructor.
        /// </summary>
        private readonly Func<DtoBase> getSelectedObject;
        private readonly Func<Task<bool>> reloadDataAsync;
        private readonly Func<bool> getIsDirty;
        #endregion Private Fields
    }
}
