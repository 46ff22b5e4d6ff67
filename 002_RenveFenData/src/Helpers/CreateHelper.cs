/*
 * Extension methods that build grid definitions in a fluent style. Each method creates a Cell, Row
 * or Column through that type's Create factory, appends it to the list it extends, and returns the
 * same list so calls can be chained. The traced methods bracket their work with TraceEnter and
 * TraceLeave, which share one static logger. The timestamp from TraceEnter is handed back to
 * TraceLeave so elapsed time can be measured. On failure the exception is logged and rethrown. The
 * flag-carrying AddRow overload delegates to the plain AddRow and then sets extra properties on
 * the row it added.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using RenveFen.Data.Grid;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.Helpers
{
    public static class CreateHelper
    {
        /// <summary>
        /// One logger for the whole class, created once from the class type and used by every
        /// traced method.
        /// </summary>
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(CreateHelper));

        /// <summary>
        /// Builds a new one-element array on each call, so no options array is ever shared between
        /// calls or between the enter and leave steps.
        /// </summary>
        private static Tuple<string, string>[] TraceOptions()
        {
            return new[] { Tuple.Create("traceLevel", "4") };
        }

        /// <summary>
        /// Returns 0 when the logger declines to trace this call. Otherwise it logs the entry with
        /// the argument names and values, then returns a raw Stopwatch timestamp that the caller
        /// must pass to TraceLeave as the start.
        /// </summary>
        private static long TraceEnter(string method, string[] names, object[] values)
        {
            var options = TraceOptions();

            if (!logger.ShouldTrace(method, options, names, values))
                return 0;

            logger.TraceEnter(method, options, names, values);
            // These are Stopwatch ticks at Stopwatch.Frequency, not DateTime ticks, so they are
            // only comparable with another GetTimestamp value.
            return Stopwatch.GetTimestamp();
        }

        /// <summary>
        /// Wraps the single outcome, either a return value or an exception, in one-element arrays.
        /// ShouldTrace is asked again here with that outcome rather than reusing the decision from
        /// TraceEnter; when the entry was skipped, start arrives as 0.
        /// </summary>
        private static void TraceLeave(string method, long start, string name, object value)
        {
            var options = TraceOptions();
            var names = new[] { name };
            var values = new[] { value };

            if (logger.ShouldTrace(method, options, names, values))
                logger.TraceLeave(method, options, start, Stopwatch.GetTimestamp(), names, values);
        }

        /// <summary>
        /// T cannot be inferred from any argument, so callers must give it explicitly; calls
        /// without a type argument can only bind to the non-generic overload below.
        /// </summary>
        public static CellList AddCell<T>(
            this CellList cellList,
            int index,
            object? value = null,
            StyleName? style = null,
            int? spanColumns = null,
            string? valueGroup = null,
            CellType? tagType = null,
            long? tagValue = null, 
            bool readOnly = true, 
            string? toolTip = null,
            Color? indicatorColour = null,
            string? indicatorText = null,
            Color? indicatorTextColour = null,
            IndicatorAlignment indicatorAlignment = IndicatorAlignment.Left,
            params IXmlGenerator[] children)
        {
            // This hand-written signature identifies the overload in trace output. Nothing derives
            // it from the real parameter list, so it must be edited whenever a parameter is added,
            // removed or retyped.
            const string method = "AddCell(CellList, Int32, Object, Nullable`1, Nullable`1, String, Nullable`1, Nullable`1, Boolean, String, Nullable`1, String, Nullable`1, IndicatorAlignment, IXmlGenerator[])";

            Cell c;

            // The names array and the values array are paired by position, so both must keep the
            // same order and length. Value-type arguments are boxed into the object array.
            var start = TraceEnter(method,
                new[] {
                    nameof(cellList), nameof(index), nameof(value), nameof(style), nameof(spanColumns),
                    nameof(valueGroup), nameof(tagType), nameof(tagValue), nameof(readOnly), nameof(toolTip),
                    nameof(indicatorColour), nameof(indicatorText), nameof(indicatorTextColour),
                    nameof(indicatorAlignment), nameof(children)
                },
                new object[] {
                    cellList, index, value, style, spanColumns,
                    valueGroup, tagType, tagValue, readOnly, toolTip,
                    indicatorColour, indicatorText, indicatorTextColour,
                    indicatorAlignment, children
                });

            CellList result;

            try
            {
                // The cell is built before anything touches the list, so if Create throws, the
                // list is left unchanged.
                c = Cell.Create<T>(index, value, style, spanColumns, valueGroup, tagType, tagValue, readOnly, toolTip,
                                   indicatorColour, indicatorText, indicatorTextColour, indicatorAlignment, children);
                cellList.Add(c);

                result = cellList;
            }
            catch (Exception ex)
            {
                // The name "$exception" marks a thrown outcome. The bare throw that follows
                // rethrows the original exception with its stack trace intact.
                TraceLeave(method, start, "$exception", ex);
                throw;
            }

            // A null name marks a normal return, and the logged value is the list itself.
            TraceLeave(method, start, null, result);
            return result;
        }

        /// <summary>
        /// Unlike the generic overload, this one also takes systemMetaInfo and calls the
        /// non-generic Cell.Create.
        /// </summary>
        public static CellList AddCell(
            this CellList cellList,
            int index,
            object? value = null,
            StyleName? style = null,
            int? spanColumns = null,
            string? valueGroup = null,
            CellType? tagType = null,
            long? tagValue = null,
            bool readOnly = true,
            string? toolTip = null,
            Color? indicatorColour = null,
            string? indicatorText = null,
            Color? indicatorTextColour = null,
            IndicatorAlignment indicatorAlignment = IndicatorAlignment.Left,
            string? systemMetaInfo = null,
            params IXmlGenerator[] children)
        {
            const string method = "AddCell(CellList, Int32, Object, Nullable`1, Nullable`1, String, Nullable`1, Nullable`1, Boolean, String, Nullable`1, String, Nullable`1, IndicatorAlignment, String, IXmlGenerator[])";

            Cell c;

            var start = TraceEnter(method,
                new[] {
                    nameof(cellList), nameof(index), nameof(value), nameof(style), nameof(spanColumns),
                    nameof(valueGroup), nameof(tagType), nameof(tagValue), nameof(readOnly), nameof(toolTip),
                    nameof(indicatorColour), nameof(indicatorText), nameof(indicatorTextColour),
                    nameof(indicatorAlignment), nameof(systemMetaInfo), nameof(children)
                },
                new object[] {
                    cellList, index, value, style, spanColumns,
                    valueGroup, tagType, tagValue, readOnly, toolTip,
                    indicatorColour, indicatorText, indicatorTextColour,
                    indicatorAlignment, systemMetaInfo, children
                });

            CellList result;

            try
            {
                // systemMetaInfo is passed last, after children, which is not its position in this
                // method's own parameter list.
                c = Cell.Create(index, value, style, spanColumns, valueGroup, tagType, tagValue, readOnly,
                                toolTip, indicatorColour, indicatorText, indicatorTextColour,
                                indicatorAlignment, children, systemMetaInfo);
                cellList.Add(c);

                result = cellList;
            }
            catch (Exception ex)
            {
                TraceLeave(method, start, "$exception", ex);
                throw;
            }

            TraceLeave(method, start, null, result);
            return result;
        }

        /// <summary>
        /// Builds the row with only the basic options. The flag-carrying overload below relies on
        /// this one to do the creation and the tracing.
        /// </summary>
        public static RowList AddRow(
            this RowList rowList,
            int index,
            string defaultStyle = null,
            bool readOnly = true,
            bool? frozen = null,
            bool? autoResize = null,
            int? calculationGroupID = null,
            string calculationGroupCode = null,
            long? calculationItemID = null,
            int? calculationItemSequence = null,
            string tag = null,
            CellList cells = null,
            string section = null,
            params IXmlGenerator[] children)
        {
            const string method = "AddRow(RowList, Int32, String, Boolean, Nullable`1, Nullable`1, Nullable`1, String, Nullable`1, Nullable`1, String, CellList, String, IXmlGenerator[])";

            // The variable holds a Row despite its name.
            Row c;

            var start = TraceEnter(method,
                new[] {
                    nameof(rowList), nameof(index), nameof(defaultStyle), nameof(readOnly), nameof(frozen),
                    nameof(autoResize), nameof(calculationGroupID), nameof(calculationGroupCode),
                    nameof(calculationItemID), nameof(calculationItemSequence), nameof(tag),
                    nameof(cells), nameof(section), nameof(children)
                },
                new object[] {
                    rowList, index, defaultStyle, readOnly, frozen,
                    autoResize, calculationGroupID, calculationGroupCode,
                    calculationItemID, calculationItemSequence, tag,
                    cells, section, children
                });

            RowList result;

            try
            {
                c = Row.Create(index, defaultStyle, readOnly, frozen, autoResize, calculationGroupID,
                               calculationGroupCode, calculationItemID, calculationItemSequence, tag, cells, section, children);
                // rowList is returned after this append, so chained AddRow calls add rows in call
                // order.
                rowList.Add(c);

                result = rowList;
            }
            catch (Exception ex)
            {
                TraceLeave(method, start, "$exception", ex);
                throw;
            }

            TraceLeave(method, start, null, result);
            return result;
        }

        /// <summary>
        /// Adds a row that also carries the group, total and selection flags. The children are
        /// an array here, not params, so calls that pass children positionally bind to the
        /// overload above.
        /// </summary>
        public static RowList AddRow(
            this RowList rowList,
            int index,
            string defaultStyle = null,
            bool readOnly = true,
            bool? frozen = null,
            bool? autoResize = null,
            int? calculationGroupID = null,
            string calculationGroupCode = null,
            long? calculationItemID = null,
            int? calculationItemSequence = null,
            string tag = null,
            CellList cells = null,
            string section = null,
            bool? showAsGroup = null,
            bool? grandTotal = null,
            bool? total = null,
            bool? allowSelect = null,
            bool? allowFocus = null,
            IXmlGenerator[] children = null,
            bool? headRow = null,
            bool hidden = false)
        {
            // Thirteen positional arguments ending in an array cannot bind to this overload,
            // because its thirteenth parameter is showAsGroup of type bool?, so this call goes to
            // the traced overload above and does not recurse. A null children argument is replaced
            // with an empty array so that Row.Create never receives null.
            rowList.AddRow(index, defaultStyle, readOnly, frozen, autoResize, calculationGroupID, calculationGroupCode,
                           calculationItemID, calculationItemSequence, tag, cells, section, children ?? new IXmlGenerator[0]);
            // Relies on the inner AddRow having appended the new row at the end of the list.
            var row = rowList[rowList.Count - 1];
            // The flags are set after the traced call has already returned, so the trace output
            // does not show them. Nullable flags are copied as given, and null is assigned when
            // the caller omits one.
            row.ShowAsGroup = showAsGroup;
            row.GrandTotal = grandTotal;
            row.Total = total;
            row.AllowSelect = allowSelect;
            row.AllowFocus = allowFocus;
            row.HeadRow = headRow;
            // hidden is a plain bool that defaults to false, so this line always overwrites
            // whatever Row.Create set.
            row.Hidden = hidden;
            return rowList;
        }

        /// <summary>
        /// sortMode defaults to DataGridViewColumnSortMode.NotSortable rather than null, so a
        /// column is unsortable unless the caller passes another mode or passes null explicitly.
        /// </summary>
        public static ColumnList AddColumn<T>(
            this ColumnList columnList,
            int index,
            string name,
            int width,
            Column.ColumnTypes type = Column.ColumnTypes.Text,
            int baseWidth = 0,
            int minWidth = 0,
            string headerText = null,
            string image = null,
            StyleName? defaultStyle = null,
            bool? visible = null,
            bool readOnly = true,
            bool? frozen = null,
            DataGridViewColumnSortMode? sortMode = DataGridViewColumnSortMode.NotSortable,
            params IXmlGenerator[] children)
        {
            const string method = "AddColumn(ColumnList, Int32, String, Int32, ColumnTypes, Int32, Int32, String, String, Nullable`1, Nullable`1, Boolean, Nullable`1, Nullable`1, IXmlGenerator[])";

            // The variable holds a Column despite its name.
            Column c;

            var start = TraceEnter(method,
                new[] {
                    nameof(columnList), nameof(index), nameof(name), nameof(width), nameof(type),
                    nameof(baseWidth), nameof(minWidth), nameof(headerText), nameof(image),
                    nameof(defaultStyle), nameof(visible), nameof(readOnly), nameof(frozen),
                    nameof(sortMode), nameof(children)
                },
                new object[] {
                    columnList, index, name, width, type,
                    baseWidth, minWidth, headerText, image,
                    defaultStyle, visible, readOnly, frozen,
                    sortMode, children
                });

            ColumnList result;

            try
            {
                // As with cells, the column is created before the list is touched, so a failing
                // Create leaves columnList as it was.
                c = Column.Create<T>(index, name, width, type, baseWidth, minWidth, headerText, image, defaultStyle,
                               visible, readOnly, frozen, sortMode, children);
                columnList.Add(c);

                result = columnList;
            }
            catch (Exception ex)
            {
                TraceLeave(method, start, "$exception", ex);
                throw;
            }

            // Logs the normal return with the list as its value, then returns that same list for
            // further chaining.
            TraceLeave(method, start, null, result);
            return result;
        }
    }
}
