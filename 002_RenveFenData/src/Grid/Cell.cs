/*
 * Holds one grid cell's column position, styling, tag, indicator and value fields, along with
 * factory methods that fill them from optional arguments. Both Create overloads build the cell
 * with an object initializer, append any child generators to the inherited Children collection,
 * and then convert the value to a string through SetCellValue. The generic overload records
 * typeof(T) in ValueType, while the non-generic one leaves ValueType null. CompareTo orders cells
 * by ColumnIndex alone, so a collection of cells can be sorted into column order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using RenveFen.Utilities;

namespace RenveFen.Data.Grid
{
    public class Cell : XmlObject, IComparable<Cell>
    {
        public int ColumnIndex;
        public StyleName? Style;
        public int? SpanColumns;
        public string ValueGroup;
        public Type ValueType;
        public string TagType; // Value copied from the corrispondant CellType
        public long? TagValue;
        public bool? ReadOnly;
        public string ToolTipText;
        /// <summary>
        /// Text form of the cell's value, written only by SetCellValue from the Create factories; a
        /// null value or an unsupported type leaves it null.
        /// </summary>
        public string Value;
        public Color? IndicatorColour;
        public string IndicatorText;
        public IndicatorAlignment IndicatorAlignment;
        public Color? IndicatorTextColour;
        public string Data;
        /// <summary>
        /// Neither the constructor nor either Create overload sets this field, so it stays null
        /// until it is assigned elsewhere.
        /// </summary>
        public Dictionary<string, object> LocalData;
        public string OverrideGroup;
        public string SystemInfoMetaData;

        #region Constructors

        /// <summary>
        /// Passes "c" to the base XmlObject and starts OverrideGroup and SystemInfoMetaData as
        /// empty strings; both Create overloads then overwrite SystemInfoMetaData with sysInfoMeta,
        /// which defaults to null.
        /// </summary>
        public Cell() : base("c")
        {
            OverrideGroup = "";
            SystemInfoMetaData = "";
        }

        #endregion

        /// <summary>
        /// Subtracts the column indices, so a cell in column 3 compared with one in column 5
        /// returns 3 - 5 = -2 and sorts first; cells that share a column compare as equal.
        /// </summary>
        public int CompareTo(Cell other)
        {
            var result = ColumnIndex - other.ColumnIndex; // Explicitly detailed that Greater Than = positive value

            return result;
        }

        /// <summary>
        /// Picks the conversion by matching the runtime type and uses XmlConvert, so the text does
        /// not depend on culture: true becomes "true" and 1.5 becomes "1.5". A null value or any
        /// type not listed falls to the default case and leaves Value unchanged.
        /// </summary>
        static void SetCellValue(Cell cell, object value)
        {
            try
            {
                switch (value)
                {
                    case string stringValue: cell.Value = stringValue; break;
                    case bool boolValue: cell.Value = XmlConvert.ToString(boolValue); break;
                    case byte byteValue: cell.Value = XmlConvert.ToString(byteValue); break;
                    case char charValue: cell.Value = XmlConvert.ToString(charValue); break;
                    case DateTimeOffset dateTimeOffsetValue: cell.Value = XmlConvert.ToString(dateTimeOffsetValue); break;
                    case decimal decimalValue: cell.Value = XmlConvert.ToString(decimalValue); break;
                    case double doubleValue: cell.Value = XmlConvert.ToString(doubleValue); break;
                    case float floatValue: cell.Value = XmlConvert.ToString(floatValue); break;
                    case Guid guidValue: cell.Value = XmlConvert.ToString(guidValue); break;
                    case int intValue: cell.Value = XmlConvert.ToString(intValue); break;
                    case long longValue: cell.Value = XmlConvert.ToString(longValue); break;
                    case short shortValue: cell.Value = XmlConvert.ToString(shortValue); break;
                    case TimeSpan timeSpanValue: cell.Value = XmlConvert.ToString(timeSpanValue); break;
                    case uint uintValue: cell.Value = XmlConvert.ToString(uintValue); break;
                    case ulong ulongValue: cell.Value = XmlConvert.ToString(ulongValue); break;
                    case ushort ushotValue: cell.Value = XmlConvert.ToString(ushotValue); break;
                    default: break;
                }
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// ValueType comes from T and not from the value passed in, so it is set even when value is
        /// null or is of another type.
        /// </summary>
        public static Cell Create<T>(
            int index,
            object value = null,
            StyleName? style = null,
            int? spanColumns = null,
            string valueGroup = null,
            CellType? tagType = null,
            long? tagValue = null,
            bool? readOnly = null,
            string toolTip = null,
            Color? indicatorColour = null,
            string indicatorText = null,
            Color? indicatorTextColour = null,
            IndicatorAlignment indicatorAlignment = IndicatorAlignment.Left,
            IEnumerable<IXmlGenerator> children = null,
            string sysInfoMeta = null)
        {
            var cell = new Cell
            {
                ColumnIndex = index,
                Style = style,
                SpanColumns = spanColumns,
                ValueGroup = valueGroup,
                ValueType = typeof(T),
                TagType = tagType?.ToString(),
                TagValue = tagValue,
                ReadOnly = readOnly,
                ToolTipText = toolTip,
                IndicatorColour = indicatorColour,
                IndicatorText = indicatorText,
                IndicatorTextColour = indicatorTextColour,
                IndicatorAlignment = indicatorAlignment,
                SystemInfoMetaData = sysInfoMeta,
            };

            // A null sequence adds nothing; any children are appended before the value is
            // converted.
            if (children != null)
                cell.Children.AddRange(children);

            SetCellValue(cell, value);

            return cell;
        }

        /// <summary>
        /// Builds the cell the same way as Create&lt;T&gt; but sets ValueType to null, so only the
        /// generic overload records a value type.
        /// </summary>
        public static Cell Create(
            int index,
            object value = null,
            StyleName? style = null,
            int? spanColumns = null,
            string valueGroup = null,
            CellType? tagType = null,
            long? tagValue = null,
            bool? readOnly = null,
            string toolTip = null,
            Color? indicatorColour = null,
            string indicatorText = null,
            Color? indicatorTextColour = null,
            IndicatorAlignment indicatorAlignment = IndicatorAlignment.Left,
            IEnumerable<IXmlGenerator> children = null,
            string sysInfoMeta = null)
        {
            var cell = new Cell
            {
                ColumnIndex = index,
                Style = style,
                SpanColumns = spanColumns,
                ValueGroup = valueGroup,
                ValueType = null,
                TagType = tagType?.ToString(),
                TagValue = tagValue,
                ReadOnly = readOnly,
                ToolTipText = toolTip,
                IndicatorColour = indicatorColour,
                IndicatorText = indicatorText,
                IndicatorTextColour = indicatorTextColour,
                IndicatorAlignment = indicatorAlignment,
                SystemInfoMetaData = sysInfoMeta,
            };

            if (children != null)
                cell.Children.AddRange(children);

            SetCellValue(cell, value);

            return cell;
        }
    }
}
