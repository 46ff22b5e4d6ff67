/*
 * Chooses a row fill color from a set of highlight flags, and recognises whether a given fill
 * color is one of the highlight colors it assigns. GetFillColor checks the flags in a fixed
 * priority order and returns Transparent when none of the five it tests is set.
 * IsManagedHighlightColor tests against the same five colors, so any non-transparent fill from
 * GetFillColor is recognised. Both methods use the same gated entry and leave tracing, with
 * exceptions traced and then rethrown.
 */
using System;
using System.Drawing;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data
{
    public static class MergedReportRowHighlightPalette
    {
        /// <summary>
        /// Public so callers can compare against it. Both methods read this field, so changing it
        /// keeps them in step, but the other four colors are written out in each method and must be
        /// changed in both places.
        /// </summary>
        public static readonly Color ReImportedFillColor = Color.Tan;

        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(MergedReportRowHighlightPalette));

        /// <summary>
        /// When several flags are set, only the first match counts, in this order: BlankKey,
        /// Duplicate, ReImported, Deleted, Inserted.
        /// </summary>
        public static Color GetFillColor(MergedReportRowHighlight highlight)
        {
            const string methodName = "GetFillColor(MergedReportRowHighlight)";

            long startTimestamp = default;
            var traceTags = new[] { Tuple.Create("traceLevel", "4") };
            var argumentNames = new[] { "highlight" };
            var argumentValues = new object[] { highlight };
            if (logger.ShouldTrace(methodName, traceTags, argumentNames, argumentValues))
            {
                logger.TraceEnter(methodName, traceTags, argumentNames, argumentValues);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            Color result;
            try
            {
                // For example, Duplicate combined with Inserted fails this test, passes the next
                // one and yields LightGray. A value with none of the five bits set, including
                // zero, falls through to Transparent.
                if ((highlight & MergedReportRowHighlight.BlankKey) != 0)
                    result = Color.Coral;

                else if ((highlight & MergedReportRowHighlight.Duplicate) != 0)
                    result = Color.LightGray;

                else if ((highlight & MergedReportRowHighlight.ReImported) != 0)
                    result = ReImportedFillColor;

                else if ((highlight & MergedReportRowHighlight.Deleted) != 0)
                    result = Color.BurlyWood;

                else if ((highlight & MergedReportRowHighlight.Inserted) != 0)
                    result = Color.Gold;

                else
                    result = Color.Transparent;
            }
            catch (Exception exception)
            {
                var exceptionTags = new[] { Tuple.Create("traceLevel", "4") };
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (logger.ShouldTrace(methodName, exceptionTags, exceptionNames, exceptionValues))
                {
                    logger.TraceLeave(methodName, exceptionTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                // Rethrows the original exception after the leave trace, keeping its stack trace.
                throw;
            }

            var resultTags = new[] { Tuple.Create("traceLevel", "4") };
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (logger.ShouldTrace(methodName, resultTags, resultNames, resultValues))
            {
                logger.TraceLeave(methodName, resultTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        /// <summary>
        /// Returns true only for the five highlight colors, so Transparent, the no-highlight result
        /// of GetFillColor, gives false.
        /// </summary>
        public static bool IsManagedHighlightColor(Color fillColor)
        {
            const string methodName = "IsManagedHighlightColor(Color)";

            long startTimestamp = default;
            var traceTags = new[] { Tuple.Create("traceLevel", "4") };
            var argumentNames = new[] { "fillColor" };
            var argumentValues = new object[] { fillColor };
            if (logger.ShouldTrace(methodName, traceTags, argumentNames, argumentValues))
            {
                logger.TraceEnter(methodName, traceTags, argumentNames, argumentValues);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            bool result;
            try
            {
                // System.Drawing.Color equality compares the known-color and name state as well as
                // the ARGB value. A color built with Color.FromArgb from the same channels as Gold
                // therefore does not match here.
                result = fillColor == Color.Gold ||
                         fillColor == Color.BurlyWood ||
                         fillColor == ReImportedFillColor ||
                         fillColor == Color.LightGray ||
                         fillColor == Color.Coral;
            }
            catch (Exception exception)
            {
                var exceptionTags = new[] { Tuple.Create("traceLevel", "4") };
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (logger.ShouldTrace(methodName, exceptionTags, exceptionNames, exceptionValues))
                {
                    logger.TraceLeave(methodName, exceptionTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }

            var resultTags = new[] { Tuple.Create("traceLevel", "4") };
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (logger.ShouldTrace(methodName, resultTags, resultNames, resultValues))
            {
                logger.TraceLeave(methodName, resultTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }
    }
}
