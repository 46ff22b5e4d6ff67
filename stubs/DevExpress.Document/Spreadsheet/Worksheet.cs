// Stand-in for the DevExpress library (DevExpress.Spreadsheet): a worksheet holding its cells in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Spreadsheet
{
    public enum WorksheetVisibilityType { Visible, Hidden, VeryHidden }

    /// <summary>A sheet of a workbook (all sheets are worksheets here).</summary>
    public abstract class Sheet
    {
        public abstract string Name { get; set; }
        public abstract bool Visible { get; set; }
    }

    public class Worksheet : Sheet
    {
        private readonly Dictionary<long, Cell> _cells = new Dictionary<long, Cell>();
        private readonly HashSet<Cell> _used = new HashSet<Cell>();
        internal readonly FormatData DefaultFormat = new FormatData();
        internal readonly Dictionary<int, FormatData> RowFormats = new Dictionary<int, FormatData>();
        internal readonly Dictionary<int, FormatData> ColumnFormats = new Dictionary<int, FormatData>();

        /// <summary>The formatting a cell without its own takes: its row's, else its column's, else the sheet's.</summary>
        internal FormatData DefaultFormatFor(int row, int column) =>
            row >= 0 && RowFormats.TryGetValue(row, out var rf) ? rf
            : column >= 0 && ColumnFormats.TryGetValue(column, out var cf) ? cf : DefaultFormat;
        internal readonly Dictionary<int, double> RowHeights = new Dictionary<int, double>();
        internal readonly Dictionary<int, double> ColumnWidths = new Dictionary<int, double>();
        internal readonly HashSet<int> HiddenRows = new HashSet<int>();
        internal readonly HashSet<int> HiddenColumns = new HashSet<int>();
        private string _name;

        internal Worksheet(Workbook workbook, string name)
        {
            Workbook = workbook;
            _name = name;
            Cells = new CellCollection(this);
            Rows = new RowCollection(this);
            Columns = new ColumnCollection(this);
            Range = new RangeProvider(this);
            DefinedNames = new DefinedNameCollection(workbook, this);
            ProtectedRanges = new ProtectedRangeCollection(this);
        }

        public Workbook Workbook { get; }

        public override string Name
        {
            get => _name;
            set
            {
                if (value == _name) return;
                if (Workbook.Worksheets.Contains(value)) throw new ArgumentException("A worksheet with this name already exists: " + value);
                _name = value;
            }
        }

        public int Index => Workbook.Worksheets.IndexOf(this);
        public CellCollection Cells { get; }
        public RowCollection Rows { get; }
        public ColumnCollection Columns { get; }
        public RangeProvider Range { get; }
        public DefinedNameCollection DefinedNames { get; }

        public WorksheetVisibilityType VisibilityType { get; set; }
        public override bool Visible
        {
            get => VisibilityType == WorksheetVisibilityType.Visible;
            set => VisibilityType = value ? WorksheetVisibilityType.Visible : WorksheetVisibilityType.Hidden;
        }

        internal string ProtectionPassword;
        /// <summary>The protection read from a file, which checks a password against the stored hash.</summary>
        internal ClosedXML.Excel.IXLSheetProtection LoadedProtection;
        public bool IsProtected => ProtectionPassword != null || LoadedProtection != null;

        public void Protect(string password, WorksheetProtectionPermissions permissions = WorksheetProtectionPermissions.Default)
        {
            LoadedProtection = null;
            ProtectionPassword = password ?? string.Empty;
        }

        /// <summary>Removes protection; a wrong password throws. Returns true when the sheet is now unprotected.</summary>
        public bool Unprotect(string password)
        {
            if (!IsProtected) return true;
            if (LoadedProtection != null)
            {
                if (LoadedProtection.IsPasswordProtected)
                {
                    try { ((ClosedXML.Excel.IXLSheetProtection)LoadedProtection.Clone()).Unprotect(password ?? string.Empty); }
                    catch (Exception e) { throw new InvalidOperationException("The password is incorrect.", e); }
                }
            }
            else if (ProtectionPassword.Length > 0 && ProtectionPassword != (password ?? string.Empty))
                throw new InvalidOperationException("The password is incorrect.");
            LoadedProtection = null;
            ProtectionPassword = null;
            return true;
        }

        internal static long Key(int row, int column) => (long)row * CellReference.MaxColumns + column;

        internal Cell GetCell(int row, int column)
        {
            if (row < 0 || column < 0 || row >= CellReference.MaxRows || column >= CellReference.MaxColumns)
                throw new ArgumentOutOfRangeException(nameof(row), "The cell is outside the worksheet.");
            long key = Key(row, column);
            if (!_cells.TryGetValue(key, out var cell))
            {
                cell = new Cell(this, row, column);
                _cells[key] = cell;
            }
            return cell;
        }

        internal Cell TryGetExisting(int row, int column) => _cells.TryGetValue(Key(row, column), out var c) ? c : null;

        internal void OnCellUsed(Cell cell)
        {
            _used.Add(cell);
            long key = Key(cell.RowIndex, cell.ColumnIndex);
            if (!_cells.ContainsKey(key)) _cells[key] = cell;    // a cell removed earlier and written again comes back
        }
        internal IEnumerable<Cell> UsedCells => _used;

        /// <summary>Empties a cell (value, formula, formatting, tag); the cell object stays the one for its position.</summary>
        internal void ResetCell(Cell cell)
        {
            cell.SetContent(CellValue.Empty, null);
            cell.Format = null;
            cell.Tag = null;
            cell.Used = false;
            _used.Remove(cell);
        }

        /// <summary>The smallest range holding every cell with a value, formula or formatting (A1 for an empty sheet).</summary>
        public CellRange GetUsedRange()
        {
            if (_used.Count == 0) return Range.FromLTRB(0, 0, 0, 0);
            return Range.FromLTRB(0, 0, _used.Max(c => c.ColumnIndex), _used.Max(c => c.RowIndex));
        }

        /// <summary>The smallest range holding every cell with a value or formula, from its top-left data cell.</summary>
        public CellRange GetDataRange()
        {
            var data = _used.Where(c => !c.RawValue.IsEmpty || c.HasFormula).ToList();
            if (data.Count == 0) return Range.FromLTRB(0, 0, 0, 0);
            return Range.FromLTRB(data.Min(c => c.ColumnIndex), data.Min(c => c.RowIndex), data.Max(c => c.ColumnIndex), data.Max(c => c.RowIndex));
        }

        /// <summary>Shifts cells at or after <paramref name="index"/> by <paramref name="delta"/> rows (or columns); cells moved before index are removed.
        /// With a band, only cells whose column (or row) lies in bandStart..bandEnd move.</summary>
        internal void Shift(bool rows, int index, int delta, int bandStart = 0, int bandEnd = int.MaxValue)
        {
            bool full = bandStart == 0 && bandEnd >= (rows ? CellReference.MaxColumns - 1 : CellReference.MaxRows - 1);
            var moving = _cells.Values.Where(c => (rows ? c.RowIndex : c.ColumnIndex) >= index)
                .Where(c => { int cross = rows ? c.ColumnIndex : c.RowIndex; return cross >= bandStart && cross <= bandEnd; }).ToList();
            foreach (var c in moving) _cells.Remove(Key(c.RowIndex, c.ColumnIndex));
            foreach (var c in moving)
            {
                int pos = (rows ? c.RowIndex : c.ColumnIndex);
                if (delta < 0 && pos < index - delta) { c.Used = false; _used.Remove(c); continue; }   // deleted
                int newPos = pos + delta;
                int limit = rows ? CellReference.MaxRows : CellReference.MaxColumns;
                if (newPos >= limit) { c.Used = false; _used.Remove(c); continue; }
                if (rows) c.MoveTo(newPos, c.ColumnIndex); else c.MoveTo(c.RowIndex, newPos);
                _cells[Key(c.RowIndex, c.ColumnIndex)] = c;
            }
            if (!full) return;
            Formulas.ReferenceAdjuster.Adjust(this, rows, index, delta);
            ShiftIndexes(rows ? RowHeights : ColumnWidths, index, delta);
            ShiftIndexes(rows ? RowFormats : ColumnFormats, index, delta);
            ShiftIndexes(rows ? HiddenRows : HiddenColumns, index, delta);
        }

        private static void ShiftIndexes<T>(Dictionary<int, T> map, int index, int delta)
        {
            var moved = map.Where(kv => kv.Key >= index).ToList();
            foreach (var kv in moved) map.Remove(kv.Key);
            foreach (var kv in moved) if (!(delta < 0 && kv.Key < index - delta)) map[kv.Key + delta] = kv.Value;
        }

        private static void ShiftIndexes(HashSet<int> set, int index, int delta)
        {
            var moved = set.Where(i => i >= index).ToList();
            foreach (var i in moved) set.Remove(i);
            foreach (var i in moved) if (!(delta < 0 && i < index - delta)) set.Add(i + delta);
        }

        public void Calculate() => Workbook.CalculateSheet(this);

        public object Tag { get; set; }
        public WorksheetView ActiveView { get; } = new WorksheetView();
        public HyperlinkCollection Hyperlinks { get; } = new HyperlinkCollection();
        public CommentCollection Comments { get; } = new CommentCollection();
        public ThreadedCommentCollection ThreadedComments { get; } = new ThreadedCommentCollection();
        public ShapeCollection Shapes { get; } = new ShapeCollection();
        public ProtectedRangeCollection ProtectedRanges { get; }
        internal readonly List<CellRange> MergedRanges = new List<CellRange>();
        public SheetAutoFilter AutoFilter { get; } = new SheetAutoFilter();
        public TableCollection Tables { get; } = new TableCollection();
        public DataValidationCollection DataValidations { get; } = new DataValidationCollection();
        public ConditionalFormattingCollection ConditionalFormattings { get; } = new ConditionalFormattingCollection();

        public CustomCellInplaceEditorCollection CustomCellInplaceEditors { get; } = new CustomCellInplaceEditorCollection();

        private CellRange _selection;
        private Cell _selectedCell;
        /// <summary>The selected range (A1 until something is selected).</summary>
        public CellRange Selection
        {
            get => _selection ?? GetCell(0, 0);
            set { _selection = value; _selectedCell = value?[0, 0]; }
        }
        /// <summary>The active cell of the selection.</summary>
        public Cell SelectedCell { get => _selectedCell ?? Selection[0, 0]; set => _selectedCell = value; }

        /// <summary>Selects the ranges; the first one is kept as Selection (merged-cell expansion does not apply here).</summary>
        public void SetSelectedRanges(IList<CellRange> ranges, bool expandToMergedCells)
        {
            if (ranges == null || ranges.Count == 0) return;
            Selection = ranges[0];
        }

        public Cell this[int rowIndex, int columnIndex] => GetCell(rowIndex, columnIndex);

        private int _updateLevel;
        /// <summary>Starts a batch of changes; disposing the result ends it.</summary>
        public IDisposable BeginUpdate()
        {
            _updateLevel++;
            return new UpdateScope(this);
        }

        private sealed class UpdateScope : IDisposable
        {
            private Worksheet _sheet;
            public UpdateScope(Worksheet sheet) { _sheet = sheet; }
            public void Dispose() { if (_sheet != null && _sheet._updateLevel > 0) _sheet._updateLevel--; _sheet = null; }
        }

        public WorksheetDataContext DataContext => new WorksheetDataContext(this);
        public CellRange this[string reference] => Range[reference];

        /// <summary>The cells that hold a value, formula or formatting, row by row.</summary>
        public IEnumerable<Cell> GetExistingCells() => _used.OrderBy(c => c.RowIndex).ThenBy(c => c.ColumnIndex).ToList();

        public void Clear(CellRange range) => range.Clear();
        public void ClearFormats(CellRange range) => range.ClearFormats();

        /// <summary>Writes the items into consecutive cells from (firstRowIndex, firstColumnIndex), down a column or along a row.</summary>
        public void Import(System.Collections.IEnumerable items, int firstRowIndex, int firstColumnIndex, bool isVertical)
        {
            int i = 0;
            foreach (var item in items)
            {
                var cell = isVertical ? GetCell(firstRowIndex + i, firstColumnIndex) : GetCell(firstRowIndex, firstColumnIndex + i);
                cell.Value = CellValue.FromObject(item);
                i++;
            }
        }

        /// <summary>Moves this worksheet behind the worksheet named <paramref name="sheetName"/>.</summary>
        public void MoveAfter(string sheetName)
        {
            var target = Workbook.Worksheets[sheetName];
            Workbook.Worksheets.Move(this, Workbook.Worksheets.IndexOf(target) + (Index < Workbook.Worksheets.IndexOf(target) ? 0 : 1));
        }

        /// <summary>Keeps the top <paramref name="rowOffset"/>+1 rows in view.</summary>
        public void FreezeRows(int rowOffset) { ActiveView.FrozenRows = rowOffset + 1; ActiveView.FrozenColumns = 0; }
        public void FreezeColumns(int columnOffset) { ActiveView.FrozenColumns = columnOffset + 1; ActiveView.FrozenRows = 0; }
        public void UnfreezePanes() { ActiveView.FrozenRows = 0; ActiveView.FrozenColumns = 0; }

        /// <summary>Moves this worksheet in front of the worksheet named <paramref name="sheetName"/>.</summary>
        public void MoveBefore(string sheetName) => Workbook.Worksheets.Move(this, Workbook.Worksheets.IndexOf(Workbook.Worksheets[sheetName]));

        public void Move(int position) => Workbook.Worksheets.Move(this, position);

        /// <summary>Scrolls the view so that the given cell is at its top-left corner.</summary>
        public void ScrollTo(int rowIndex, int columnIndex) { ActiveView.TopRowIndex = rowIndex; ActiveView.LeftColumnIndex = columnIndex; }

        public override string ToString() => Name;
    }

    [Flags]
    public enum WorksheetProtectionPermissions { Default = 0, SelectLockedCells = 1, SelectUnlockedCells = 2, FormatCells = 4, FormatColumns = 8, FormatRows = 16, InsertRows = 32, DeleteRows = 64, AutoFilter = 128, EditObjects = 256, Objects = EditObjects, EditScenarios = 512, Scenarios = EditScenarios }

    /// <summary>All cells of a worksheet, addressable by zero-based indexes or by A1 reference.</summary>
    public class CellCollection : CellRange
    {
        internal CellCollection(Worksheet worksheet) : base(worksheet, 0, 0, CellReference.MaxRows - 1, CellReference.MaxColumns - 1) { }

        public new Cell this[int rowIndex, int columnIndex] => Worksheet.GetCell(rowIndex, columnIndex);

        public Cell this[string reference]
        {
            get
            {
                var area = CellReference.ParseArea(reference);
                return Worksheet.GetCell(area.Top, area.Left);
            }
        }
    }

    /// <summary>Gives ranges of a worksheet by reference or by bounds.</summary>
    public class RangeProvider
    {
        private readonly Worksheet _sheet;
        internal RangeProvider(Worksheet sheet) { _sheet = sheet; }

        public CellRange this[string reference]
        {
            get
            {
                var area = CellReference.ParseArea(reference);
                var sheet = area.Sheet == null ? _sheet : _sheet.Workbook.Worksheets[area.Sheet];
                return sheet.Range.FromLTRB(area.Left, area.Top, area.Right, area.Bottom);
            }
        }

        public CellRange FromLTRB(int leftColumnIndex, int topRowIndex, int rightColumnIndex, int bottomRowIndex)
        {
            if (leftColumnIndex == rightColumnIndex && topRowIndex == bottomRowIndex) return _sheet.GetCell(topRowIndex, leftColumnIndex);
            return new CellRange(_sheet, topRowIndex, leftColumnIndex, bottomRowIndex, rightColumnIndex);
        }
    }

    /// <summary>The calculation settings reached through a worksheet.</summary>
    public class WorksheetDataContext
    {
        internal WorksheetDataContext(Worksheet sheet) { FormulaCalculation = new FormulaCalculation(sheet.Workbook); }
        public FormulaCalculation FormulaCalculation { get; }
    }

    /// <summary>Formula dependency settings. Formula values here are recalculated when read after any change,
    /// so the dependency chain is always up to date; the switch is kept as set.</summary>
    public class FormulaCalculation
    {
        private readonly Workbook _workbook;
        internal FormulaCalculation(Workbook workbook) { _workbook = workbook; }
        public bool AutomaticDependencyChainUpdate { get => _workbook.AutomaticDependencyChainUpdate; set => _workbook.AutomaticDependencyChainUpdate = value; }
        /// <summary>Marks every formula for recalculation on its next read.</summary>
        public void DelayDependencyUpdateTillAllCellsLoaded() => _workbook.ContentVersion++;
    }

    /// <summary>One worksheet row.</summary>
    public class Row : CellRange
    {
        internal Row(Worksheet sheet, int index) : base(sheet, index, 0, index, CellReference.MaxColumns - 1) { }
        /// <summary>The row's cells by column index (Cells[3] is the cell in column D).</summary>
        public CellRange Cells => this;
        public int Index => TopRowIndex;
        public double Height
        {
            get => Worksheet.RowHeights.TryGetValue(Index, out var h) ? h : 15d;
            set => Worksheet.RowHeights[Index] = value;
        }
        public bool Visible
        {
            get => !Worksheet.HiddenRows.Contains(Index);
            set { if (value) Worksheet.HiddenRows.Remove(Index); else Worksheet.HiddenRows.Add(Index); }
        }
        public void Delete() => Worksheet.Rows.Remove(Index);
        public void Insert() => Worksheet.Rows.Insert(Index);
        /// <summary>Inserts a blank row here; this row and those below move down.</summary>
        public void Insert(InsertMode mode) => Worksheet.Rows.Insert(Index);
    }

    /// <summary>One worksheet column.</summary>
    public class Column : CellRange
    {
        internal Column(Worksheet sheet, int index) : base(sheet, 0, index, CellReference.MaxRows - 1, index) { }
        public int Index => LeftColumnIndex;
        public string Heading => CellReference.ColumnName(Index);
        public double Width
        {
            get => Worksheet.ColumnWidths.TryGetValue(Index, out var w) ? w : 64d;
            set => Worksheet.ColumnWidths[Index] = value;
        }
        public bool Visible
        {
            get => !Worksheet.HiddenColumns.Contains(Index);
            set { if (value) Worksheet.HiddenColumns.Remove(Index); else Worksheet.HiddenColumns.Add(Index); }
        }
        public void Delete() => Worksheet.Columns.Remove(Index);
        /// <summary>The width in screen pixels at 96 dpi.</summary>
        public int WidthInPixels { get => (int)Math.Round(Width * 96 / 72); set => Width = value * 72d / 96; }
        /// <summary>The width in points (same storage as Width).</summary>
        public double ColumnWidth { get => Width; set => Width = value; }
        /// <summary>Sets the width to fit the longest displayed text of the column.</summary>
        public void AutoFit()
        {
            var cells = Worksheet.UsedCells.Where(c => c.ColumnIndex == Index).ToList();
            if (cells.Count == 0) return;
            Width = Math.Round(cells.Max(c => c.DisplayText.Split('\n').Max(l => l.Length) * c.Format.FontSize * 0.6) + 6, 2);
        }
        public void Insert() => Worksheet.Columns.Insert(Index);
    }

    public class RowCollection : IEnumerable<Row>
    {
        private readonly Worksheet _sheet;
        internal RowCollection(Worksheet sheet) { _sheet = sheet; }
        public Row this[int index] => new Row(_sheet, index);
        public Row this[string heading] => new Row(_sheet, int.Parse(heading) - 1);
        public int Count => CellReference.MaxRows;
        /// <summary>Sets each row from first to last to the height of its tallest content (one line per text line).</summary>
        public void AutoFit(int first, int last)
        {
            foreach (var g in _sheet.UsedCells.Where(c => c.RowIndex >= first && c.RowIndex <= last).GroupBy(c => c.RowIndex))
            {
                int lines = g.Max(c => Math.Max(1, c.DisplayText.Split('\n').Length));
                double size = g.Max(c => c.Format.FontSize);
                _sheet.RowHeights[g.Key] = Math.Round(lines * size * 1.36, 2);
            }
        }
        public int LastUsedIndex => _sheet.UsedCells.Any() ? _sheet.UsedCells.Max(c => c.RowIndex) : -1;
        public void Insert(int index, int count = 1) => _sheet.Shift(true, index, count);
        public void Remove(int index, int count = 1) => _sheet.Shift(true, index, -count);
        /// <summary>The rows that hold used cells, top to bottom.</summary>
        public IEnumerator<Row> GetEnumerator() =>
            _sheet.UsedCells.Select(c => c.RowIndex).Distinct().OrderBy(i => i).Select(i => new Row(_sheet, i)).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ColumnCollection : IEnumerable<Column>
    {
        private readonly Worksheet _sheet;
        internal ColumnCollection(Worksheet sheet) { _sheet = sheet; }
        public Column this[int index] => new Column(_sheet, index);
        public Column this[string heading] => new Column(_sheet, CellReference.ColumnIndex(heading));
        public int Count => CellReference.MaxColumns;
        public void AutoFit(int first, int last) { for (int i = first; i <= last; i++) this[i].AutoFit(); }
        public int LastUsedIndex => _sheet.UsedCells.Any() ? _sheet.UsedCells.Max(c => c.ColumnIndex) : -1;
        public void Insert(int index, int count = 1) => _sheet.Shift(false, index, count);
        public void Remove(int index, int count = 1) => _sheet.Shift(false, index, -count);
        public IEnumerator<Column> GetEnumerator() =>
            _sheet.UsedCells.Select(c => c.ColumnIndex).Distinct().OrderBy(i => i).Select(i => new Column(_sheet, i)).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
