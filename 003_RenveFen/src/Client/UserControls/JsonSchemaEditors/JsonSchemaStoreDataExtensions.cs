/*
 * Converts a DevExpress LayoutControl's saved layout to and from a Base64 string held in
 * JsonSchemaStoreData.LayoutData, so item positions and sizes can be stored with the schema data.
 * Saving writes the layout into a memory stream, reads it back as text, encodes that text as UTF-8
 * and then as Base64. Restoring reverses those steps and feeds the text to the control through a
 * second memory stream. The two methods are inverses only when the string passed to restore came
 * from save. Both trace entry and exit, and rethrow any exception after tracing it.
 */
using DevExpress.XtraLayout;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using RenveFen.Data.JsonSchemas;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities.Extensions;


namespace RenveFen.Client.UserControls.JsonSchemaEditors
{
    /// <inheritdoc />
    public static class JsonSchemaStoreDataExtensions
    {
        #region Private Static Fields
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(JsonSchemaStoreDataExtensions));
        #endregion Private Static Fields

        #region Public Methods
        /// <summary>
        /// Saves the layout control's layout, which contains the position and size of items in the control, as an encoded
        /// base 64 Utf-8 string into the supplied <see cref="JsonSchemaStoreData" /> object.
        /// </summary>
        /// <param name="jsonSchemaStoreData">
        /// The target <see cref="JsonSchemaStoreData" /> object that will containg the encoded data.
        /// </param>
        /// <param name="layoutControl">The source <see cref="DevExpress.XtraLayout.LayoutControl" /> locations.</param>
        public static void SaveAndEncodeLayoutData(this JsonSchemaStoreData jsonSchemaStoreData, LayoutControl layoutControl)
        {
            const string methodName = "SaveAndEncodeLayoutData(JsonSchemaStoreData, LayoutControl)";
            var parameterNames = new[] { "jsonSchemaStoreData", "layoutControl" };
            var parameterValues = new object[] { jsonSchemaStoreData, layoutControl };
            var traceParameters = new[] { Tuple.Create("traceLevel", "1") };
            long current = 0;
            if (log.ShouldTrace(methodName, traceParameters, parameterNames, parameterValues))
            {
                log.TraceEnter(methodName, traceParameters, parameterNames, parameterValues);
                current = Stopwatch.GetTimestamp();
            }

            try
            {
                using (var ms = new MemoryStream())
                {
                    layoutControl.SaveLayoutToStream(ms);
                    // SaveLayoutToStream leaves the position at the end of what it wrote;
                    // rewinding to 0 lets the reader see the whole layout instead of an empty
                    // string.
                    ms.Seek(0, SeekOrigin.Begin);
                    // The reader decodes as UTF-8 unless a byte order mark says otherwise, and
                    // disposing it also closes the memory stream, so the layout must be fully read
                    // inside this block.
                    using (var reader = new StreamReader(ms))
                    {
                        var formLayoutData = reader.ReadToEnd();

                        var dataToSave = Encoding.UTF8.GetBytes(formLayoutData);

                        // Example: a layout text of "ab" becomes the UTF-8 bytes 0x61 0x62 and is
                        // stored as "YWI="; any earlier LayoutData value is overwritten.
                        jsonSchemaStoreData.LayoutData = Convert.ToBase64String(dataToSave);
                    }
                }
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

            if (log.ShouldTrace(methodName, traceParameters, null, null))
            {
                log.TraceLeave(methodName, traceParameters, current, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Decodes the custom layout control data in a given <see cref="JsonSchemaStoreData" /> object and assigns it to a
        /// <see cref="DevExpress.XtraLayout.LayoutControl" />.
        /// </summary>
        /// <param name="jsonSchemaStoreData">
        /// The object to source an encoded <see cref="DevExpress.XtraLayout.LayoutControl" /> string.
        /// </param>
        /// <param name="layoutControl">The target <see cref="DevExpress.XtraLayout.LayoutControl" /> to update.</param>
        public static void DecodeAndRestoreLayoutData(this JsonSchemaStoreData jsonSchemaStoreData, LayoutControl layoutControl)
        {
            const string methodName = "DecodeAndRestoreLayoutData(JsonSchemaStoreData, LayoutControl)";
            var parameterNames = new[] { "jsonSchemaStoreData", "layoutControl" };
            var parameterValues = new object[] { jsonSchemaStoreData, layoutControl };
            var traceParameters = new[] { Tuple.Create("traceLevel", "1") };
            long current = 0;
            if (log.ShouldTrace(methodName, traceParameters, parameterNames, parameterValues))
            {
                log.TraceEnter(methodName, traceParameters, parameterNames, parameterValues);
                current = Stopwatch.GetTimestamp();
            }

            try
            {
                // A null LayoutData makes FromBase64String throw ArgumentNullException and a
                // malformed value throws FormatException; both are traced and rethrown below
                // before the control is touched.
                var dataBytes = Convert.FromBase64String(jsonSchemaStoreData.LayoutData);
                var dataString = Encoding.UTF8.GetString(dataBytes);

                using (var ms = new MemoryStream())
                {
                    // AutoFlush pushes each write straight into the memory stream; without it the
                    // text could still sit in the writer's buffer when the stream is rewound, and
                    // the control would read nothing.
                    using (var sw = new StreamWriter(ms) { AutoFlush = true })
                    {
                        sw.Write(dataString);
                        ms.Seek(0, SeekOrigin.Begin);
                        // Must run inside the writer's using block, because disposing the writer
                        // also closes the memory stream.
                        layoutControl.RestoreLayoutFromStream(ms);
                    }
                }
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

            if (log.ShouldTrace(methodName, traceParameters, null, null))
            {
                log.TraceLeave(methodName, traceParameters, current, Stopwatch.GetTimestamp(), null, null);
            }
        }
        #endregion Public Methods
    }
}
