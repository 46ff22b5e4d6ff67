/*
 * Adapts a TextFieldLayoutControlItem for a property grid by exposing two settings of its JSON
 * schema property as plain bool properties: whether the value is required, and whether the field
 * gets quick access. Getters read straight from Item.JsonSchemaProperty. Setters write the new
 * value there and then call Item.OnSchemaPropertyUpdated so the item can react to the change. The
 * Category and Description attributes let a standard property grid group both settings under Data
 * and show a hint for each. Clone returns a new wrapper built by the parameterless constructor,
 * and every member traces entry, exit and rethrown exceptions the same way.
 */
using DevExpress.XtraEditors;
using System;
using System.ComponentModel;
using System.Diagnostics;
using RenveFen.Data.JsonSchemas;
using RenveFen.Tracer.Serilog.Adapters;


namespace RenveFen.Client.UserControls.JsonSchemaEditors
{
    /// <inheritdoc />
    /// <summary>
    /// A property wrapper class for our <see cref="TextFieldLayoutControlItem" /> which exposes / shadows the relevant
    /// properties of our base <see cref="TextEdit" />.
    /// </summary>
    public class TextFieldLayoutControlItemPropertyWrapper : BaseJsonSchemaLayoutControlItemPropertyWrapper<TextFieldLayoutControlItem, TextEdit>
    {
        #region Private Static Fields
        /// <summary>
        /// Static logger for this wrapper type, separate from the logger the wrapped item uses.
        /// </summary>
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(TextFieldLayoutControlItemPropertyWrapper));
        #endregion Private Static Fields

        #region Public Properties
        /// <summary>
        /// Is the value in this field required? A field that is not required may be null.
        /// </summary>
        [Category("Data")]
        [Description("Is the value in this field required?")]
        public bool IsRequired
        {
            get
            {
                // The accessor name passed to the tracer mirrors the compiler's get_ and set_
                // naming for this property.
                const string methodName = "get_IsRequired()";
                var traceParameters = new[] { Tuple.Create("traceLevel", "3") };
                long current = 0;
                // current keeps 0 when the enter trace is skipped, and the leave traces receive
                // that 0 as their start.
                if (log.ShouldTrace(methodName, traceParameters, null, null))
                {
                    log.TraceEnter(methodName, traceParameters, null, null);
                    current = Stopwatch.GetTimestamp();
                }

                bool result;
                try
                {
                    // Item must be set before this is read; the value comes from the schema
                    // property itself, since the wrapper keeps no copy of it.
                    result = Item.JsonSchemaProperty.IsRequired;
                }
                catch (Exception exception)
                {
                    var exceptionNames = new[] { "$exception" };
                    var exceptionValues = new object[] { exception };
                    // A failed read is traced with the exception under $exception and rethrown
                    // unchanged, so tracing does not alter the caller's handling.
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

            set
            {
                const string methodName = "set_IsRequired(Boolean)";
                var parameterNames = new[] { "value" };
                var parameterValues = new object[] { value };
                var traceParameters = new[] { Tuple.Create("traceLevel", "3") };
                long current = 0;
                if (log.ShouldTrace(methodName, traceParameters, parameterNames, parameterValues))
                {
                    log.TraceEnter(methodName, traceParameters, parameterNames, parameterValues);
                    current = Stopwatch.GetTimestamp();
                }

                try
                {
                    // The schema is changed first and the notification is sent second, so whatever
                    // handles OnSchemaPropertyUpdated already sees the new value.
                    Item.JsonSchemaProperty.IsRequired = value;

                    // If the assignment above throws, this call is skipped, and the item is not
                    // told about a change that did not happen.
                    Item.OnSchemaPropertyUpdated();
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

                // Success is traced with null names because a setter returns nothing.
                if (log.ShouldTrace(methodName, traceParameters, null, null))
                {
                    log.TraceLeave(methodName, traceParameters, current, Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Should the field be shown (if possible) directly on the relevant editor screen? This is primarily used for fields
        /// that are required in order to add a new record to the database. For example, within our organisations table this
        /// would be the organisation name. Without this piece of information we would be unable to create a new record and so
        /// we show it by default rather than hiding it on a breakdown tab screen.
        /// </summary>
        [Category("Data")]
        [Description("Should the field be shown (if possible) directly on the relevant editor screen?")]
        public bool QuickAccess
        {
            get
            {
                const string methodName = "get_QuickAccess()";
                var traceParameters = new[] { Tuple.Create("traceLevel", "3") };
                long current = 0;
                if (log.ShouldTrace(methodName, traceParameters, null, null))
                {
                    log.TraceEnter(methodName, traceParameters, null, null);
                    current = Stopwatch.GetTimestamp();
                }

                bool result;
                try
                {
                    // GetQuickAccess reads the setting from the schema property, so the grid shows
                    // what the schema currently holds rather than a value cached in the wrapper.
                    result = Item.JsonSchemaProperty.GetQuickAccess();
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

            set
            {
                // Setter traces also record the incoming value under the name value before it is
                // applied.
                const string methodName = "set_QuickAccess(Boolean)";
                var parameterNames = new[] { "value" };
                var parameterValues = new object[] { value };
                var traceParameters = new[] { Tuple.Create("traceLevel", "3") };
                long current = 0;
                if (log.ShouldTrace(methodName, traceParameters, parameterNames, parameterValues))
                {
                    log.TraceEnter(methodName, traceParameters, parameterNames, parameterValues);
                    current = Stopwatch.GetTimestamp();
                }

                try
                {
                    // Same write-then-notify order as IsRequired; the item's update runs only
                    // after SetQuickAccess returns.
                    Item.JsonSchemaProperty.SetQuickAccess(value);

                    Item.OnSchemaPropertyUpdated();
                }
                catch (Exception exception)
                {
                    var exceptionNames = new[] { "$exception" };
                    var exceptionValues = new object[] { exception };
                    if (log.ShouldTrace(methodName, traceParameters, exceptionNames, exceptionValues))
                    {
                        log.TraceLeave(methodName, traceParameters, current, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }
                    // The exception is rethrown after tracing, so the caller still sees the
                    // failure.
                    throw;
                }

                if (log.ShouldTrace(methodName, traceParameters, null, null))
                {
                    log.TraceLeave(methodName, traceParameters, current, Stopwatch.GetTimestamp(), null, null);
                }
            }
        }
        #endregion Public Properties

        #region Public Methods
        /// <inheritdoc />
        public override DevExpress.XtraLayout.BasePropertyGridObjectWrapper Clone()
        {
            const string methodName = "Clone()";
            // Public methods pass the trace level "1", unlike the "3" used by the property
            // accessors.
            var traceParameters = new[] { Tuple.Create("traceLevel", "1") };
            long current = 0;
            if (log.ShouldTrace(methodName, traceParameters, null, null))
            {
                log.TraceEnter(methodName, traceParameters, null, null);
                current = Stopwatch.GetTimestamp();
            }

            DevExpress.XtraLayout.BasePropertyGridObjectWrapper result;
            try
            {
                // The copy is built with the parameterless constructor; none of this wrapper's
                // state, including Item, is passed to it here.
                result = new TextFieldLayoutControlItemPropertyWrapper();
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

            // The new wrapper is logged as the one unnamed result value.
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (log.ShouldTrace(methodName, traceParameters, resultNames, resultValues))
            {
                log.TraceLeave(methodName, traceParameters, current, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }

            return result;
        }
        #endregion Public Methods
    }
}
