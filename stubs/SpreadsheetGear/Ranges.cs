// Stand-in for SpreadsheetGear: more of a range (address, text, borders, fill pattern, locking, rows/columns, select,
// clear, delete and insert with shifting, R1C1 formulas) and the rows/columns commands of the command manager.
// Only the members RenveFen calls (003 Client base WorkbookControl), written from those callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace SpreadsheetGear
{
    public enum BordersIndex { EdgeLeft, EdgeTop, EdgeBottom, EdgeRight }
    public enum LineStyle { None, Continuous, Dash, Dot, Double }
    public enum BorderWeight { Hairline, Thin, Medium, Thick }
    public enum Pattern { None, Solid, Gray75 }
    public enum ValueType { Empty, Number, Text, Logical, Error }
    public enum DeleteShiftDirection { Left, Up }

    [Flags]
    public enum RangeClearOptions { Formulas = 1, Interior = 2 }

    /// <summary>Colour indexes of the workbook palette; only "none" is used.</summary>
    public static class ColorIndex
    {
        public const int xlColorIndexNone = -4142;
    }

    public static class Colors
    {
        public static Color Orange => Color.FromArgb(255, 165, 0);
        public static Color Transparent => Color.FromArgb(0x00FFFFFF);
        public static Color YellowGreen => Color.FromArgb(154, 205, 50);
        public static Color PaleVioletRed => Color.FromArgb(219, 112, 147);
        public static Color BlueViolet => Color.FromArgb(138, 43, 226);
        public static Color BurlyWood => Color.FromArgb(222, 184, 135);
    }

    /// <summary>The note attached to a cell.</summary>
    public interface IComment
    {
        string Text { get; set; }
        /// <summary>Removes the note from its cell.</summary>
        void Delete();
    }

    public interface IBorder
    {
        LineStyle LineStyle { get; set; }
        BorderWeight Weight { get; set; }
    }

    public interface IBorders
    {
        IBorder this[BordersIndex index] { get; }
    }

    public partial interface IFont
    {
        string Name { get; set; }
        double Size { get; set; }
    }

    public partial interface IInterior
    {
        Pattern Pattern { get; set; }
        Color PatternColor { get; set; }
        /// <summary>Setting <see cref="SpreadsheetGear.ColorIndex.xlColorIndexNone"/> removes the fill.</summary>
        int ColorIndex { get; set; }
    }

    public partial interface IRange : IEnumerable<IRange>
    {
        /// <summary>Cells of this range from (row1, column1) to (row2, column2), relative to its top-left cell.</summary>
        IRange this[int row1, int column1, int row2, int column2] { get; }
        /// <summary>The cells at an A1 address ("B3", "A1:C4"), relative to this range's top-left cell.</summary>
        IRange this[string address] { get; }
        /// <summary>Absolute A1 address ("$B$3" or "$A$1:$C$4").</summary>
        string Address { get; }
        /// <summary>The top-left cell's value as shown (the value as text).</summary>
        string Text { get; }
        string FormulaR1C1 { get; set; }
        ValueType ValueType { get; }
        long CellCount { get; }
        bool IsEntireRows { get; }
        bool IsEntireColumns { get; }
        /// <summary>The same cells; enumerating it gives one range per row.</summary>
        IRange Rows { get; }
        /// <summary>The same cells; enumerating it gives one range per column.</summary>
        IRange Columns { get; }
        IBorders Borders { get; }
        bool Locked { get; set; }
        int HorizontalIndent { get; set; }
        bool MergeCellsDefined { get; }
        IWorkbookSet WorkbookSet { get; }
        /// <summary>Makes this range the selection of its sheet and the sheet the active one.</summary>
        void Select();
        void Clear(RangeClearOptions options);
        /// <summary>Removes the cells; the cells below (Up) or to the right (Left) move in.</summary>
        void Delete(DeleteShiftDirection shift);
        /// <summary>Sets each column's width to fit its longest text.</summary>
        void AutoFit();
        /// <summary>The top-left cell as entered: its formula, or its value as text.</summary>
        string Entry { get; }
        /// <summary>Width of the range's columns in characters (that of the first column when read).</summary>
        double ColumnWidth { get; set; }
        /// <summary>Height of the range's rows in points (that of the first row when read).</summary>
        double RowHeight { get; set; }
        /// <summary>Removes values, formulas and formatting.</summary>
        void Clear();
        /// <summary>Removes values and formulas, keeping formatting.</summary>
        void ClearFormulas();
        /// <summary>Removes values and formulas, keeping formatting (as <see cref="ClearFormulas"/>).</summary>
        void ClearContents();
        /// <summary>The note of the top-left cell, or null when it has none.</summary>
        IComment Comment { get; }
        /// <summary>Attaches a note with the text to the top-left cell (replacing its note).</summary>
        IComment AddComment(string text);
    }

    internal sealed partial class CellFormat
    {
        public bool Locked = true;
        public string FontName = "Arial";
        public double FontSize = 10;
        public Pattern Pattern;
        public Color PatternColor = Color.FromArgb(0, 0, 0);
        public int HorizontalIndent;
        public LineStyle[] BorderStyles = new LineStyle[4];
        public BorderWeight[] BorderWeights = { BorderWeight.Thin, BorderWeight.Thin, BorderWeight.Thin, BorderWeight.Thin };

        public CellFormat Clone()
        {
            var copy = (CellFormat)MemberwiseClone();
            copy.BorderStyles = (LineStyle[])BorderStyles.Clone();
            copy.BorderWeights = (BorderWeight[])BorderWeights.Clone();
            return copy;
        }
    }

    internal sealed partial class Worksheet
    {
        internal IRange Selection;
        internal readonly Dictionary<int, double> ColumnWidths = new Dictionary<int, double>();
        internal readonly Dictionary<int, double> RowHeights = new Dictionary<int, double>();
        internal readonly Dictionary<(int Row, int Column), IComment> Comments = new Dictionary<(int Row, int Column), IComment>();
        internal const double StandardWidth = 8.43, StandardHeight = 12.75;

        /// <summary>Moves every cell at or after (row, column) by the given rows and columns; cells moved before row/column 0 are dropped.</summary>
        internal void Shift(int fromRow, int fromColumn, int toRow, int toColumn, int rows, int columns)
        {
            var moved = CellStore.Where(c => c.Key.Row >= fromRow && c.Key.Row <= toRow && c.Key.Column >= fromColumn && c.Key.Column <= toColumn).ToList();
            foreach (var cell in moved) CellStore.Remove(cell.Key);
            foreach (var cell in moved)
            {
                int r = cell.Key.Row + rows, c = cell.Key.Column + columns;
                if (r >= 0 && c >= 0 && r < MaxRows && c < MaxColumns) CellStore[(r, c)] = cell.Value;
            }
        }
    }

    internal enum RangeUnit { Cells, Rows, Columns }

    internal sealed partial class Range
    {
        internal RangeUnit Unit { get; set; }

        public IRange this[int row1, int column1, int row2, int column2]
        {
            get
            {
                int top = Row + Math.Min(row1, row2), left = Column + Math.Min(column1, column2);
                return new Range(sheet, top, left, Math.Abs(row2 - row1) + 1, Math.Abs(column2 - column1) + 1);
            }
        }

        public IRange this[string address]
        {
            get
            {
                var parts = address.Replace("$", "").Split(':');
                var (r1, c1) = ParseCell(parts[0]);
                var (r2, c2) = parts.Length > 1 ? ParseCell(parts[1]) : (r1, c1);
                return this[r1, c1, r2, c2];
            }
        }

        private static (int Row, int Column) ParseCell(string cell)
        {
            var match = Regex.Match(cell.Trim(), "^([A-Za-z]+)([0-9]+)$");
            if (!match.Success) throw new ArgumentException("Not an A1 cell address: " + cell, nameof(cell));
            int column = 0;
            foreach (char ch in match.Groups[1].Value.ToUpperInvariant()) column = column * 26 + (ch - 'A' + 1);
            return (int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture) - 1, column - 1);
        }

        internal static string ColumnName(int column)
        {
            string name = string.Empty;
            for (int c = column + 1; c > 0; c = (c - 1) / 26) name = (char)('A' + (c - 1) % 26) + name;
            return name;
        }

        public string Address
        {
            get
            {
                string first = "$" + ColumnName(Column) + "$" + (Row + 1);
                if (RowCount == 1 && ColumnCount == 1) return first;
                return first + ":$" + ColumnName(Column + ColumnCount - 1) + "$" + (Row + RowCount);
            }
        }

        public string Text => Convert.ToString(Value, CultureInfo.CurrentCulture) ?? string.Empty;

        public ValueType ValueType
        {
            get
            {
                var value = Value;
                if (value == null) return ValueType.Empty;
                if (value is bool) return ValueType.Logical;
                if (value is string) return ValueType.Text;
                if (value is double || value is int || value is long || value is decimal || value is float || value is DateTime) return ValueType.Number;
                return ValueType.Error;
            }
        }

        public string FormulaR1C1
        {
            get
            {
                var formula = Formula;
                if (!formula.StartsWith("=")) return formula;
                return Regex.Replace(formula, @"\$?([A-Z]{1,3})\$?([0-9]+)", m =>
                {
                    var (r, c) = ParseCell(m.Groups[1].Value + m.Groups[2].Value);
                    return "R" + (r + 1) + "C" + (c + 1);
                });
            }
            set
            {
                // R1C1 references (absolute RnCm or relative R[n]C[m] to this cell) are turned into A1 references.
                Formula = value == null ? null : Regex.Replace(value, @"R(\[-?[0-9]+\]|[0-9]+)?C(\[-?[0-9]+\]|[0-9]+)?(?![A-Za-z])", m =>
                {
                    int Part(Group g, int own) => !g.Success ? own : g.Value.StartsWith("[") ? own + int.Parse(g.Value.Trim('[', ']'), CultureInfo.InvariantCulture) : int.Parse(g.Value, CultureInfo.InvariantCulture) - 1;
                    return ColumnName(Part(m.Groups[2], Column)) + (Part(m.Groups[1], Row) + 1);
                });
            }
        }

        public long CellCount => (long)RowCount * ColumnCount;
        public bool IsEntireRows => ColumnCount == SpreadsheetGear.Worksheet.MaxColumns;
        public bool IsEntireColumns => RowCount == SpreadsheetGear.Worksheet.MaxRows;
        public IRange Rows => new Range(sheet, Row, Column, RowCount, ColumnCount) { Unit = RangeUnit.Rows };
        public IRange Columns => new Range(sheet, Row, Column, RowCount, ColumnCount) { Unit = RangeUnit.Columns };
        public IBorders Borders => new RangeBorders(this);
        public IWorkbookSet WorkbookSet => (sheet.Workbook as Workbook)?.Set;

        public bool Locked
        {
            get => ReadFormat().Locked;
            set => WriteFormat(f => f.Locked = value);
        }

        public int HorizontalIndent
        {
            get => ReadFormat().HorizontalIndent;
            set => WriteFormat(f => f.HorizontalIndent = value);
        }

        public bool MergeCellsDefined => Used().Any(key => sheet.CellStore[key].Format?.Merged == true);

        /// <summary>The stored cells inside this range.</summary>
        private IEnumerable<(int Row, int Column)> Used() =>
            sheet.CellStore.Keys.Where(k => k.Row >= Row && k.Row < Row + RowCount && k.Column >= Column && k.Column < Column + ColumnCount).ToList();

        public void Select()
        {
            sheet.Selection = this;
            sheet.Select();
        }

        public void Clear(RangeClearOptions options)
        {
            foreach (var key in Used())
            {
                var data = sheet.CellStore[key];
                if ((options & RangeClearOptions.Formulas) != 0) { data.Value = null; data.Formula = null; }
                if ((options & RangeClearOptions.Interior) != 0 && data.Format != null)
                {
                    data.Format.Pattern = Pattern.None;
                    data.Format.FillColor = Color.FromArgb(255, 255, 255);
                }
            }
            if (sheet.Workbook is Workbook workbook) workbook.IsModified = true;
        }

        public void Delete(DeleteShiftDirection shift)
        {
            foreach (var key in Used()) sheet.CellStore.Remove(key);
            if (shift == DeleteShiftDirection.Up)
                sheet.Shift(Row + RowCount, Column, SpreadsheetGear.Worksheet.MaxRows, Column + ColumnCount - 1, -RowCount, 0);
            else
                sheet.Shift(Row, Column + ColumnCount, Row + RowCount - 1, SpreadsheetGear.Worksheet.MaxColumns, 0, -ColumnCount);
            if (sheet.Workbook is Workbook workbook) workbook.IsModified = true;
        }

        /// <summary>Moves the cells at and below (down) or at and right of (right) this range away to make room.</summary>
        internal void Insert(bool down)
        {
            if (down)
                sheet.Shift(Row, Column, SpreadsheetGear.Worksheet.MaxRows, Column + ColumnCount - 1, RowCount, 0);
            else
                sheet.Shift(Row, Column, Row + RowCount - 1, SpreadsheetGear.Worksheet.MaxColumns, 0, ColumnCount);
            if (sheet.Workbook is Workbook workbook) workbook.IsModified = true;
        }

        public void AutoFit()
        {
            foreach (var column in Used().GroupBy(k => k.Column))
            {
                int longest = column.Max(k => (Convert.ToString(sheet.CellStore[k].Value, CultureInfo.CurrentCulture) ?? string.Empty).Length);
                sheet.ColumnWidths[column.Key] = Math.Max(1, longest + 1);
            }
        }

        public string Entry => Formula;

        public double ColumnWidth
        {
            get => sheet.ColumnWidths.TryGetValue(Column, out var width) ? width : SpreadsheetGear.Worksheet.StandardWidth;
            set { for (int c = Column; c < Column + ColumnCount; c++) sheet.ColumnWidths[c] = value; }
        }

        public double RowHeight
        {
            get => sheet.RowHeights.TryGetValue(Row, out var height) ? height : SpreadsheetGear.Worksheet.StandardHeight;
            set
            {
                var (lastRow, _) = LastFormattedCell();
                for (int r = Row; r < Row + RowCount && r <= Math.Max(lastRow, Row); r++) sheet.RowHeights[r] = value;
            }
        }

        public void Clear()
        {
            foreach (var key in Used()) sheet.CellStore.Remove(key);
            if (sheet.Workbook is Workbook workbook) workbook.IsModified = true;
        }

        public void ClearFormulas() => Clear(RangeClearOptions.Formulas);

        public void ClearContents() => Clear(RangeClearOptions.Formulas);

        public IComment Comment => sheet.Comments.TryGetValue((Row, Column), out var comment) ? comment : null;

        public IComment AddComment(string text)
        {
            var comment = new CellComment(sheet, (Row, Column)) { Text = text };
            sheet.Comments[(Row, Column)] = comment;
            if (sheet.Workbook is Workbook workbook) workbook.IsModified = true;
            return comment;
        }

        private sealed class CellComment : IComment
        {
            private readonly Worksheet sheet;
            private readonly (int Row, int Column) cell;
            public CellComment(Worksheet sheet, (int Row, int Column) cell) { this.sheet = sheet; this.cell = cell; }
            public string Text { get; set; }
            public void Delete() => sheet.Comments.Remove(cell);
        }

        public IEnumerator<IRange> GetEnumerator()
        {
            // Large ranges (whole rows, columns or sheet) are walked only up to the last stored cell.
            var (lastRow, lastColumn) = LastFormattedCell();
            if (Unit == RangeUnit.Rows)
            {
                for (int r = Row; r < Row + RowCount && r <= lastRow; r++) yield return new Range(sheet, r, Column, 1, ColumnCount);
            }
            else if (Unit == RangeUnit.Columns)
            {
                for (int c = Column; c < Column + ColumnCount && c <= lastColumn; c++) yield return new Range(sheet, Row, c, RowCount, 1);
            }
            else
            {
                for (int r = Row; r < Row + RowCount && r <= lastRow; r++)
                    for (int c = Column; c < Column + ColumnCount && c <= lastColumn; c++)
                        yield return new Range(sheet, r, c, 1, 1);
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        private sealed partial class RangeFont
        {
            public string Name { get => range.ReadFormat().FontName; set => range.WriteFormat(f => f.FontName = value); }
            public double Size { get => range.ReadFormat().FontSize; set => range.WriteFormat(f => f.FontSize = value); }
        }

        private sealed partial class RangeInterior
        {
            public Pattern Pattern { get => range.ReadFormat().Pattern; set => range.WriteFormat(f => f.Pattern = value); }
            public Color PatternColor { get => range.ReadFormat().PatternColor; set => range.WriteFormat(f => f.PatternColor = value); }

            public int ColorIndex
            {
                get => range.ReadFormat().Pattern == Pattern.None ? SpreadsheetGear.ColorIndex.xlColorIndexNone : 0;
                set
                {
                    if (value == SpreadsheetGear.ColorIndex.xlColorIndexNone)
                        range.WriteFormat(f => { f.Pattern = Pattern.None; f.FillColor = Color.FromArgb(255, 255, 255); });
                }
            }
        }

        private sealed class RangeBorders : IBorders
        {
            private readonly Range range;
            public RangeBorders(Range range) { this.range = range; }
            public IBorder this[BordersIndex index] => new RangeBorder(range, (int)index);
        }

        private sealed class RangeBorder : IBorder
        {
            private readonly Range range;
            private readonly int side;
            public RangeBorder(Range range, int side) { this.range = range; this.side = side; }
            public LineStyle LineStyle { get => range.ReadFormat().BorderStyles[side]; set => range.WriteFormat(f => f.BorderStyles[side] = value); }
            public BorderWeight Weight { get => range.ReadFormat().BorderWeights[side]; set => range.WriteFormat(f => f.BorderWeights[side] = value); }
        }
    }
}

namespace SpreadsheetGear.Commands
{
    public partial class CommandManager
    {
        /// <summary>A command deleting the rows (or, for whole columns, the columns) of the range.</summary>
        public Command CreateCommandDelete(IRange range) => new CommandShiftCells(range, insert: false);

        /// <summary>A command inserting as many rows (or, for whole columns, columns) as the range has, at the range.</summary>
        public Command CreateCommandInsert(IRange range) => new CommandShiftCells(range, insert: true);
    }

    /// <summary>Deletes or inserts whole rows or columns; undo puts back the sheet's cells as they were.</summary>
    internal sealed class CommandShiftCells : Command
    {
        private readonly Range range;
        private readonly bool insert;

        public CommandShiftCells(IRange range, bool insert)
            : base((range ?? throw new ArgumentNullException(nameof(range))).Worksheet.Workbook)
        {
            this.range = (Range)range;
            this.insert = insert;
        }

        private bool Columns => range.IsEntireColumns && !range.IsEntireRows;
        public override string DisplayText => (insert ? "Insert " : "Delete ") + (Columns ? "Columns" : "Rows");
        public override CommandUndoSupport UndoSupport => CommandUndoSupport.Full;

        protected override bool Execute()
        {
            var sheet = range.Sheet;
            var rows = Columns ? new Range(sheet, 0, range.Column, SpreadsheetGear.Worksheet.MaxRows, range.ColumnCount)
                               : new Range(sheet, range.Row, 0, range.RowCount, SpreadsheetGear.Worksheet.MaxColumns);
            if (insert) rows.Insert(down: !Columns);
            else rows.Delete(Columns ? DeleteShiftDirection.Left : DeleteShiftDirection.Up);
            return true;
        }

        internal override Action CaptureUndo()
        {
            var store = range.Sheet.CellStore;
            var saved = store.Select(c => (c.Key, Data: new CellData { Value = c.Value.Value, Formula = c.Value.Formula, Format = c.Value.Format?.Clone() })).ToList();
            return () =>
            {
                store.Clear();
                foreach (var cell in saved) store[cell.Key] = cell.Data;
            };
        }
    }
}
