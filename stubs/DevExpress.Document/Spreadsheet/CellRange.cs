// Stand-in for the DevExpress library (DevExpress.Spreadsheet): rectangular ranges of cells and single cells.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DevExpress.Spreadsheet
{
    /// <summary>A rectangle of cells on one worksheet. Enumerates its cells row by row.</summary>
    public class CellRange : IEnumerable<Cell>, IFormatTarget
    {
        internal CellRange(Worksheet worksheet, int top, int left, int bottom, int right)
        {
            Worksheet = worksheet;
            TopRowIndex = top; LeftColumnIndex = left; BottomRowIndex = bottom; RightColumnIndex = right;
        }

        public Worksheet Worksheet { get; }
        public int TopRowIndex { get; internal set; }
        public int LeftColumnIndex { get; internal set; }
        public int BottomRowIndex { get; internal set; }
        public int RightColumnIndex { get; internal set; }
        public int RowCount => BottomRowIndex - TopRowIndex + 1;
        public int ColumnCount => RightColumnIndex - LeftColumnIndex + 1;
        /// <summary>The number of cells of the range, worked out without visiting them: with usedOnly only those inside the
        /// sheet's used range, with visibleOnly only those in rows and columns that are not hidden.</summary>
        public long Count(bool usedOnly, bool visibleOnly)
        {
            var range = this;
            if (usedOnly)
            {
                var used = Worksheet.GetUsedRange();
                if (used == null || !range.IsIntersecting(used)) return 0;
                range = range.Intersect(used);
            }
            long rows = range.RowCount, columns = range.ColumnCount;
            if (visibleOnly)
            {
                rows -= Worksheet.HiddenRows.Count(i => i >= range.TopRowIndex && i <= range.BottomRowIndex);
                columns -= Worksheet.HiddenColumns.Count(i => i >= range.LeftColumnIndex && i <= range.RightColumnIndex);
            }
            return rows * columns;
        }

        /// <summary>The cell at the row/column offset inside this range.</summary>
        public Cell this[int rowOffset, int columnOffset] => Worksheet.GetCell(TopRowIndex + rowOffset, LeftColumnIndex + columnOffset);

        /// <summary>The cell at a position counted row by row inside this range.</summary>
        public Cell this[int position] => this[position / ColumnCount, position % ColumnCount];

        public CellValue Value
        {
            get => this[0, 0].Value;
            set { foreach (var c in this) c.Value = value; }
        }

        public string Formula
        {
            get => this[0, 0].Formula;
            set { foreach (var c in this) c.Formula = value; }
        }

        public SpreadsheetFont Font => new SpreadsheetFont(this);
        public Fill Fill => new Fill(this);
        public Alignment Alignment => new Alignment(this);
        public Protection Protection => new Protection(this);
        public Borders Borders => new Borders(this);
        public string NumberFormat { get => ReadFormat().NumberFormat; set => WriteFormat(f => f.NumberFormat = value); }

        public Style Style
        {
            get => ReadFormat().Style ?? Worksheet.Workbook.Styles.DefaultStyle;
            set
            {
                var style = value ?? Worksheet.Workbook.Styles.DefaultStyle;
                WriteFormat(f => { CopyFormat(style.Data, f); f.Style = style; });
            }
        }

        private static void CopyFormat(FormatData from, FormatData to)
        {
            to.Bold = from.Bold; to.Italic = from.Italic; to.Strikethrough = from.Strikethrough; to.Underline = from.Underline;
            to.FontSize = from.FontSize; to.FontName = from.FontName; to.FontColor = from.FontColor;
            to.BackgroundColor = from.BackgroundColor; to.PatternColor = from.PatternColor; to.Pattern = from.Pattern; to.MergeCells = from.MergeCells; to.NumberFormat = from.NumberFormat;
            to.Horizontal = from.Horizontal; to.Vertical = from.Vertical; to.WrapText = from.WrapText; to.ShrinkToFit = from.ShrinkToFit;
            to.Indent = from.Indent; to.RotationAngle = from.RotationAngle; to.Locked = from.Locked; to.Hidden = from.Hidden;
            to.Borders.Clear();
            foreach (var kv in from.Borders) to.Borders[kv.Key] = kv.Value;
        }

        internal FormatData ReadFormat() => Worksheet.TryGetExisting(TopRowIndex, LeftColumnIndex)?.Format ?? Worksheet.DefaultFormatFor(TopRowIndex, LeftColumnIndex);

        /// <summary>Applies a formatting change to every cell. Whole rows, whole columns and the whole sheet keep the
        /// change as their row/column/sheet format (for cells created later) and change only the cells that exist.</summary>
        internal void WriteFormat(Action<FormatData> change)
        {
            bool fullRows = LeftColumnIndex == 0 && RightColumnIndex == CellReference.MaxColumns - 1;
            bool fullColumns = TopRowIndex == 0 && BottomRowIndex == CellReference.MaxRows - 1;
            if (!fullRows && !fullColumns)
            {
                foreach (var c in this) { change(c.WritableFormat); c.MarkUsed(); }
                return;
            }
            if (fullRows && fullColumns) change(Worksheet.DefaultFormat);
            else if (fullRows)
                for (int r = TopRowIndex; r <= BottomRowIndex; r++)
                {
                    var f = Worksheet.DefaultFormatFor(r, -1).Clone();
                    change(f);
                    Worksheet.RowFormats[r] = f;
                }
            else
                for (int c = LeftColumnIndex; c <= RightColumnIndex; c++)
                {
                    var f = Worksheet.DefaultFormatFor(-1, c).Clone();
                    change(f);
                    Worksheet.ColumnFormats[c] = f;
                }
            foreach (var c in ExistingCells) { change(c.WritableFormat); c.MarkUsed(); }
        }

        FormatData IFormatTarget.ReadFormat() => ReadFormat();
        void IFormatTarget.WriteFormat(Action<FormatData> change) => WriteFormat(change);

        /// <summary>The cells of this range that hold a value, formula or formatting.</summary>
        public IEnumerable<Cell> ExistingCells
        {
            get
            {
                long size = (long)RowCount * ColumnCount;
                if (size <= 4096)
                {
                    var list = new List<Cell>();
                    for (int r = TopRowIndex; r <= BottomRowIndex; r++)
                        for (int c = LeftColumnIndex; c <= RightColumnIndex; c++)
                        {
                            var cell = Worksheet.TryGetExisting(r, c);
                            if (cell != null && cell.Used) list.Add(cell);
                        }
                    return list;
                }
                return Worksheet.UsedCells.Where(Contains).OrderBy(c => c.RowIndex).ThenBy(c => c.ColumnIndex).ToList();
            }
        }

        internal bool Contains(Cell c) =>
            c.RowIndex >= TopRowIndex && c.RowIndex <= BottomRowIndex && c.ColumnIndex >= LeftColumnIndex && c.ColumnIndex <= RightColumnIndex;

        public string GetReferenceA1() => GetReferenceA1(ReferenceElement.None);

        public string GetReferenceA1(ReferenceElement options)
        {
            string text = CellReference.Format(TopRowIndex, LeftColumnIndex, BottomRowIndex, RightColumnIndex, options);
            if ((options & ReferenceElement.IncludeSheetName) != 0) text = CellReference.QuoteSheet(Worksheet.Name) + "!" + text;
            return text;
        }

        public CellRange Offset(int rowOffset, int columnOffset) =>
            Worksheet.Range.FromLTRB(LeftColumnIndex + columnOffset, TopRowIndex + rowOffset, RightColumnIndex + columnOffset, BottomRowIndex + rowOffset);

        public CellRange Resize(int rowCount, int columnCount) =>
            Worksheet.Range.FromLTRB(LeftColumnIndex, TopRowIndex, LeftColumnIndex + columnCount - 1, TopRowIndex + rowCount - 1);

        public bool IsIntersecting(CellRange other) =>
            other.Worksheet == Worksheet && other.TopRowIndex <= BottomRowIndex && other.BottomRowIndex >= TopRowIndex
            && other.LeftColumnIndex <= RightColumnIndex && other.RightColumnIndex >= LeftColumnIndex;

        public CellRange Intersect(CellRange other) =>
            IsIntersecting(other)
                ? Worksheet.Range.FromLTRB(Math.Max(LeftColumnIndex, other.LeftColumnIndex), Math.Max(TopRowIndex, other.TopRowIndex),
                    Math.Min(RightColumnIndex, other.RightColumnIndex), Math.Min(BottomRowIndex, other.BottomRowIndex))
                : null;

        /// <summary>Removes values, formulas and formatting.</summary>
        public void Clear() { foreach (var c in ExistingCells) Worksheet.ResetCell(c); }

        /// <summary>Removes values and formulas, keeps formatting.</summary>
        public void ClearContents() { foreach (var c in ExistingCells) c.SetContent(CellValue.Empty, null); }

        public void ClearFormats() { foreach (var c in ExistingCells) c.Format = null; }

        /// <summary>Copies values, formulas and formatting of <paramref name="source"/> to this range, starting at its top-left cell.</summary>
        public void CopyFrom(CellRange source)
        {
            var snapshot = source.ExistingCells.Select(c => (c.RowIndex - source.TopRowIndex, c.ColumnIndex - source.LeftColumnIndex,
                c.RawValue, c.RawFormula, c.Format.Clone())).ToList();
            foreach (var (r, col, value, formula, format) in snapshot)
            {
                var target = Worksheet.GetCell(TopRowIndex + r, LeftColumnIndex + col);
                target.SetContent(value, formula);
                target.Format = format;
            }
        }

        /// <summary>Copies only what the paste choice names from <paramref name="source"/> (Formats: the formatting, values stay).</summary>
        public void CopyFrom(CellRange source, PasteSpecial pasteOptions)
        {
            var snapshot = source.ExistingCells.Select(c => (c.RowIndex - source.TopRowIndex, c.ColumnIndex - source.LeftColumnIndex, c.Format.Clone())).ToList();
            foreach (var (r, col, format) in snapshot)
                if (pasteOptions == PasteSpecial.Formats) Worksheet.GetCell(TopRowIndex + r, LeftColumnIndex + col).Format = format;
        }

        /// <summary>True when any cell of the range holds a formula.</summary>
        public bool HasFormula => ExistingCells.Any(c => c.HasFormula);

        /// <summary>The cells and ranges the formulas of this range refer to directly.</summary>
        public IList<CellRange> DirectPrecedents => ExistingCells.SelectMany(c => c.DirectPrecedents).ToList();

        /// <summary>The formula cells of the workbook that refer directly to a cell of this range.</summary>
        public IList<CellRange> DirectDependents =>
            Worksheet.Workbook.Worksheets.SelectMany(s => s.GetExistingCells()).Where(c => c.HasFormula)
                .Where(c => c.DirectPrecedents.Any(p => p.IsIntersecting(this))).Cast<CellRange>().ToList();

        public bool IsMerged => Worksheet.MergedRanges.Any(r => r.IsIntersecting(this));

        public void SetValue(object value) => Value = CellValue.FromObject(value);

        /// <summary>The fill colour of the first cell; setting it fills every cell solid (empty colour: no fill).</summary>
        public System.Drawing.Color FillColor { get => Fill.BackgroundColor; set => Fill.BackgroundColor = value; }

        /// <summary>The top-left and bottom-right corners as one-based row/column numbers (WorkbookLogic.UpdateAllCalcMappings compares Row - 1 with a zero-based row).</summary>
        public CellPosition TopLeft => new CellPosition(TopRowIndex + 1, LeftColumnIndex + 1);
        public CellPosition BottomRight => new CellPosition(BottomRowIndex + 1, RightColumnIndex + 1);

        public Cell TopLeftCell => this[0, 0];
        public Cell BottomRightCell => Worksheet.GetCell(BottomRowIndex, RightColumnIndex);

        /// <summary>The A1 reference with sheet name, for comparing references.</summary>
        public string Reference => GetReferenceA1(ReferenceElement.IncludeSheetName);

        /// <summary>Sets every cell as if the text were typed: numbers, TRUE/FALSE and formulas ("=...") are recognised.</summary>
        public void SetValueFromText(string text)
        {
            foreach (var c in this)
            {
                if (text != null && text.StartsWith("=") && text.Length > 1) c.Formula = text;
                else c.Value = string.IsNullOrEmpty(text) ? CellValue.Empty : Cell.ParseTyped(text);
            }
        }

        public Formatting BeginUpdateFormatting() => new Formatting(ReadFormat());

        public void EndUpdateFormatting(Formatting formatting)
        {
            foreach (var change in formatting.Changes) WriteFormat(change);
        }

        public void ClearComments()
        {
            Worksheet.Comments.RemoveIn(this);
            Worksheet.ThreadedComments.RemoveIn(this);
        }

        /// <summary>Joins the cells into one merged cell; only the top-left value is kept.</summary>
        public void Merge()
        {
            foreach (var c in ExistingCells.Where(c => c.RowIndex != TopRowIndex || c.ColumnIndex != LeftColumnIndex))
                c.SetContent(CellValue.Empty, null);
            Worksheet.MergedRanges.RemoveAll(r => r.IsIntersecting(this));
            Worksheet.MergedRanges.Add(this);
        }

        public void UnMerge() => Worksheet.MergedRanges.RemoveAll(r => r.IsIntersecting(this));

        public void Delete(DeleteMode mode)
        {
            switch (mode)
            {
                case DeleteMode.EntireRow: Worksheet.Rows.Remove(TopRowIndex, RowCount); break;
                case DeleteMode.EntireColumn: Worksheet.Columns.Remove(LeftColumnIndex, ColumnCount); break;
                case DeleteMode.ShiftCellsUp: Worksheet.Shift(true, TopRowIndex, -RowCount, LeftColumnIndex, RightColumnIndex); break;
                default: Worksheet.Shift(false, LeftColumnIndex, -ColumnCount, TopRowIndex, BottomRowIndex); break;
            }
        }

        public void Insert(InsertCellsMode mode)
        {
            switch (mode)
            {
                case InsertCellsMode.EntireRow: Worksheet.Rows.Insert(TopRowIndex, RowCount); break;
                case InsertCellsMode.EntireColumn: Worksheet.Columns.Insert(LeftColumnIndex, ColumnCount); break;
                case InsertCellsMode.ShiftCellsDown: Worksheet.Shift(true, TopRowIndex, RowCount, LeftColumnIndex, RightColumnIndex); break;
                default: Worksheet.Shift(false, LeftColumnIndex, ColumnCount, TopRowIndex, BottomRowIndex); break;
            }
        }

        public IEnumerator<Cell> GetEnumerator()
        {
            for (int r = TopRowIndex; r <= BottomRowIndex; r++)
                for (int c = LeftColumnIndex; c <= RightColumnIndex; c++)
                    yield return Worksheet.GetCell(r, c);
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => GetReferenceA1(ReferenceElement.IncludeSheetName);
    }

    /// <summary>A one-based row and column number pair.</summary>
    public struct CellPosition
    {
        public CellPosition(int row, int column) { Row = row; Column = column; }
        public int Row { get; }
        public int Column { get; }
    }

    /// <summary>One cell: value, formula text and formatting.</summary>
    public class Cell : CellRange
    {
        private CellValue _value = CellValue.Empty;
        private string _formula;
        private FormatData _format;
        internal bool Used;

        /// <summary>The cell's own formatting, or the row/column/sheet formatting it takes while it has none.</summary>
        internal FormatData Format
        {
            get => _format ?? Worksheet.DefaultFormatFor(RowIndex, ColumnIndex);
            set => _format = value;
        }

        internal FormatData WritableFormat => _format ?? (_format = Worksheet.DefaultFormatFor(RowIndex, ColumnIndex).Clone());

        internal Cell(Worksheet worksheet, int row, int column) : base(worksheet, row, column, row, column) { }

        public int RowIndex => TopRowIndex;
        public int ColumnIndex => LeftColumnIndex;

        internal CellValue RawValue => _value;
        internal string RawFormula => _formula;

        internal void MarkUsed()
        {
            if (!Used) { Used = true; Worksheet.OnCellUsed(this); }
        }

        internal void SetContent(CellValue value, string formula)
        {
            _value = value ?? CellValue.Empty;
            _formula = formula;
            MarkUsed();
            Worksheet.Workbook.ContentVersion++;
        }

        /// <summary>The workbook content version the formula value was calculated at.</summary>
        internal long CalculatedVersion = -1;
        internal bool IsCalculated => CalculatedVersion == Worksheet.Workbook.ContentVersion;

        internal void SetCachedValue(CellValue value) => _value = value ?? CellValue.Empty;
        internal void SetFormulaText(string formula) => _formula = formula;

        internal void MoveTo(int row, int column)
        {
            TopRowIndex = BottomRowIndex = row;
            LeftColumnIndex = RightColumnIndex = column;
        }

        /// <summary>The value; a formula cell is recalculated first when the workbook changed since its last calculation.</summary>
        public new CellValue Value
        {
            get
            {
                if (_formula != null && !IsCalculated) Worksheet.Workbook.CalculateCell(this);
                return _value;
            }
            set => SetContent(value, null);
        }

        /// <summary>The formula text with its leading '='; for a cell without formula, the value as typed.</summary>
        public new string Formula
        {
            get => _formula ?? (_value.IsEmpty ? string.Empty : ValueAsFormulaText());
            set
            {
                if (string.IsNullOrEmpty(value)) SetContent(CellValue.Empty, null);
                else if (value.StartsWith("=")) { SetContent(_value, value); Worksheet.Workbook.CalculateCell(this); }
                else SetContent(ParseTyped(value), null);
            }
        }

        public new bool HasFormula => _formula != null;

        /// <summary>The formula in invariant-culture notation (formulas are kept in that notation here).</summary>
        public string FormulaInvariant { get => Formula; set => Formula = value; }

        private object _tag;
        /// <summary>Caller data kept with the cell; a tagged cell counts as an existing cell.</summary>
        public object Tag
        {
            get => _tag;
            set { _tag = value; if (value != null) MarkUsed(); }
        }

        /// <summary>The formula as an expression tree (null for a cell without formula).</summary>
        public Formulas.ParsedExpression ParsedExpression
        {
            get => _formula == null ? null : Formulas.ParsedExpression.FromFormula(_formula, Worksheet);
            set => Formula = value?.ToString();
        }

        /// <summary>The cells and ranges the formula refers to directly.</summary>
        public new IList<CellRange> DirectPrecedents
        {
            get
            {
                if (_formula == null) return new List<CellRange>();
                try { return ParsedExpression.GetRanges(); }
                catch (FormatException) { return new List<CellRange>(); }
            }
        }

        private string ValueAsFormulaText()
        {
            if (_value.IsText) return _value.TextValue;
            if (_value.IsBoolean) return _value.BooleanValue ? "TRUE" : "FALSE";
            if (_value.IsNumeric) return _value.NumericValue.ToString(CultureInfo.InvariantCulture);
            return _value.ToString();
        }

        /// <summary>Text typed into a cell: a number, TRUE/FALSE, an error name or else text.</summary>
        internal static CellValue ParseTyped(string text)
        {
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)) return d;
            if (string.Equals(text, "TRUE", StringComparison.OrdinalIgnoreCase)) return true;
            if (string.Equals(text, "FALSE", StringComparison.OrdinalIgnoreCase)) return false;
            return CellValue.ErrorFromName(text) ?? CellValue.FromText(text);
        }

        /// <summary>The value as shown, with a simple application of the number format.</summary>
        public string DisplayText => NumberFormatter.Format(Value, Format.NumberFormat);

        public override string ToString() => GetReferenceA1();
    }
}
