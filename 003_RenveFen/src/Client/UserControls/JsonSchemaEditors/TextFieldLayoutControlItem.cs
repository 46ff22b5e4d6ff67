/*
 * Provides the layout item that edits a string-typed JSON schema property with a DevExpress
 * TextEdit. It supplies the hooks its generic base expects: CreateControl builds the editor,
 * InitialiseJsonSchemaProperty marks the schema property as a string, and JsonSafeValue moves the
 * value between the editor's Text and callers unchanged. TypeName and CustomizationName return
 * fixed strings identifying the item. Each member wraps its work in the same tracing pattern: an
 * enter trace that starts a timer, then a leave trace with the result or the exception, which is
 * rethrown.
 */
using DevExpress.XtraEditors;
using NJsonSchema;
using System;
using System.Diagnostics;
using RenveFen.Data;
using RenveFen.Data.JsonSchemas;
using RenveFen.Tracer.Serilog.Adapters;


namespace RenveFen.Client.UserControls.JsonSchemaEditors
{
    /// <inheritdoc />
    /// <summary>
    /// A UI element for editing a JsonSchema  <see cref="JsonObjectType.String" /> property.
    /// </summary>
    public class TextFieldLayoutControlItem : BaseJsonSchemaLayoutControlItem<TextEdit>
    {
        #region Private Static Fields
        /// <summary>
        /// Static logger shared by every item of this type; the tracing blocks below all report
        /// through it.
        /// </summary>
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(TextFieldLayoutControlItem));
        #endregion Private Static Fields

        #region Public Properties
        /// <inheritdoc />
        public override string TypeName
        {
            get
            {
                const string methodName = "get_TypeName()";
                // Property accessors pass the trace level "3", while the protected overrides below
                // pass "2"; the string goes unchanged to the logger's checks.
                var traceParameters = new[] { Tuple.Create("traceLevel", "3") };
                long current = 0;
                if (log.ShouldTrace(methodName, traceParameters, null, null))
                {
                    log.TraceEnter(methodName, traceParameters, null, null);
                    current = Stopwatch.GetTimestamp();
                }

                string result;
                try
                {
                    // nameof yields "TextFieldLayoutControlItem" at compile time, and the value
                    // follows the class name if the class is renamed.
                    result = nameof(TextFieldLayoutControlItem);
                }
                catch (Exception exception)
                {
                    var exceptionNames = new[] { "$exception" };
                    var exceptionValues = new object[] { exception };
                    if (log.ShouldTrace(methodName, traceParameters, exceptionNames, exceptionValues))
                    {
                        // The exception is passed to the leave trace under the name $exception
                        // together with the start timestamp, so a failure is timed like a normal
                        // return.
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

        /// <inheritdoc />
        public override string CustomizationName
        {
            get
            {
                const string methodName = "get_CustomizationName()";
                var traceParameters = new[] { Tuple.Create("traceLevel", "3") };
                long current = 0;
                // As in every member here, current stays 0 when the enter trace is skipped, and
                // that 0 is then passed to the leave traces.
                if (log.ShouldTrace(methodName, traceParameters, null, null))
                {
                    log.TraceEnter(methodName, traceParameters, null, null);
                    current = Stopwatch.GetTimestamp();
                }

                string result;
                try
                {
                    // A fixed display string; unlike TypeName it does not change if the class is
                    // renamed.
                    result = "Text Field";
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

        /// <inheritdoc />
        public override string JsonSafeValue
        {
            get
            {
                const string methodName = "get_JsonSafeValue()";
                var traceParameters = new[] { Tuple.Create("traceLevel", "3") };
                long current = 0;
                if (log.ShouldTrace(methodName, traceParameters, null, null))
                {
                    log.TraceEnter(methodName, traceParameters, null, null);
                    current = Stopwatch.GetTimestamp();
                }

                string result;
                try
                {
                    // Returns the editor text exactly as the control holds it; no escaping,
                    // trimming or conversion to null happens here.
                    result = InnerControl.Text;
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
                const string methodName = "set_JsonSafeValue(String)";
                var parameterNames = new[] { "value" };
                // The incoming value is captured before it is assigned, so the enter trace shows
                // the value being set.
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
                    // Assigning Text replaces the editor contents directly; InnerControl comes
                    // from the base type and must be non-null before this setter runs, or the
                    // assignment throws.
                    InnerControl.Text = value;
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

                // A setter has no result, so its leave trace passes null names and values.
                if (log.ShouldTrace(methodName, traceParameters, null, null))
                {
                    log.TraceLeave(methodName, traceParameters, current, Stopwatch.GetTimestamp(), null, null);
                }
            }
        }
        #endregion Public Properties

        #region Protected Methods
        /// <inheritdoc />
        protected override TextEdit CreateControl()
        {
            const string methodName = "CreateControl()";
            var traceParameters = new[] { Tuple.Create("traceLevel", "2") };
            long current = 0;
            if (log.ShouldTrace(methodName, traceParameters, null, null))
            {
                log.TraceEnter(methodName, traceParameters, null, null);
                current = Stopwatch.GetTimestamp();
            }

            TextEdit result;
            try
            {
                // Returns a new TextEdit with default settings on every call; no text, mask or
                // handlers are set here, so the editor starts empty and unconfigured.
                result = new TextEdit();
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

            // The new control is logged as the single unnamed result before it is handed back.
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (log.ShouldTrace(methodName, traceParameters, resultNames, resultValues))
            {
                log.TraceLeave(methodName, traceParameters, current, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }

            return result;
        }

        /// <inheritdoc />
        protected override void InitialiseJsonSchemaProperty()
        {
            const string methodName = "InitialiseJsonSchemaProperty()";
            var traceParameters = new[] { Tuple.Create("traceLevel", "2") };
            long current = 0;
            if (log.ShouldTrace(methodName, traceParameters, null, null))
            {
                log.TraceEnter(methodName, traceParameters, null, null);
                current = Stopwatch.GetTimestamp();
            }

            try
            {
                // Assignment replaces the whole JsonObjectType flags value, so a type of String |
                // Null, for example, becomes plain String; after this runs the property is typed
                // as String alone.
                JsonSchemaProperty.Type = JsonObjectType.String;
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (log.ShouldTrace(methodName, traceParameters, exceptionNames, exceptionValues))
                {
                    log.TraceLeave(methodName, traceParameters, current, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                // The bare throw keeps the original stack trace after the failure has been traced.
                throw;
            }

            if (log.ShouldTrace(methodName, traceParameters, null, null))
            {
                // Success is traced with no result names because the method returns nothing.
                log.TraceLeave(methodName, traceParameters, current, Stopwatch.GetTimestamp(), null, null);
            }
        }
        #endregion Protected Methods
    }
}
