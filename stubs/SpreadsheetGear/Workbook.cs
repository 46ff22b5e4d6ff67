// Stand-in for SpreadsheetGear: an in-memory workbook of named worksheets whose cells hold values and formulas.
// Only the members RenveFen calls (004 ITLLogic.CreateITLXML.cs / ITLLogic.CalculationScopes.cs), written from those callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SpreadsheetGear
{
    public partial interface IWorkbook
    {
        string Name { get; set; }
        IWorksheets Worksheets { get; }
    }

    public partial interface IWorksheets : IEnumerable<IWorksheet>
    {
        int Count { get; }
        IWorksheet this[int index] { get; }
        IWorksheet this[string name] { get; }
        IWorksheet Add(string name);
    }

    public partial interface IWorksheet
    {
        string Name { get; set; }
        IWorkbook Workbook { get; }
        /// <summary>All cells of the sheet; Cells[row, column] is zero-based.</summary>
        IRange Cells { get; }
        IRange UsedRange { get; }
    }

    public partial interface IRange
    {
        /// <summary>Cells of this range, addressed relative to its top-left cell (zero-based).</summary>
        IRange Cells { get; }
        IRange this[int rowOffset, int columnOffset] { get; }
        IWorksheet Worksheet { get; }
        /// <summary>Zero-based row of the top-left cell.</summary>
        int Row { get; }
        /// <summary>Zero-based column of the top-left cell.</summary>
        int Column { get; }
        int RowCount { get; }
        int ColumnCount { get; }
        /// <summary>Value of the top-left cell (null when empty).</summary>
        object Value { get; set; }
        /// <summary>Formula of the top-left cell, or its value as text when it has none.</summary>
        string Formula { get; set; }
        IRange EntireRow { get; }
    }

    /// <summary>Creates workbooks.</summary>
    public static partial class Factory
    {
        public static IWorkbook GetWorkbook() => new Workbook("Book1");

        /// <summary>
        /// Reads an .xlsx workbook held in memory: every sheet with each non-empty cell's value
        /// (the value last calculated and stored in the file) and formula.
        /// </summary>
        public static IWorkbook OpenFromMemory(byte[] data)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            var workbook = new Workbook("Book1", addDefaultSheet: false);
            using (var stream = new System.IO.MemoryStream(data, writable: false))
            using (var source = new ClosedXML.Excel.XLWorkbook(stream))
            {
                foreach (var sourceSheet in source.Worksheets)
                {
                    var sheet = (Worksheet)workbook.Worksheets.Add(sourceSheet.Name);
                    // Only values, formulas, sheet visibility and single-block defined names are
                    // read. Formats, styles and the rest of the file are dropped, whereas
                    // SpreadsheetGear loads them.
                    foreach (var cell in sourceSheet.CellsUsed(ClosedXML.Excel.XLCellsUsedOptions.Contents))
                    {
                        var data1 = new CellData();
                        if (cell.HasFormula) data1.Formula = "=" + cell.FormulaA1;
                        data1.Value = cell.HasFormula ? cell.CachedValue : cell.Value;
                        if (data1.Value is string text && text.Length == 0) data1.Value = null;
                        sheet.CellStore[(cell.Address.RowNumber - 1, cell.Address.ColumnNumber - 1)] = data1;
                    }
                    sheet.Visible = sourceSheet.Visibility == ClosedXML.Excel.XLWorksheetVisibility.Hidden ? SheetVisibility.Hidden
                        : sourceSheet.Visibility == ClosedXML.Excel.XLWorksheetVisibility.VeryHidden ? SheetVisibility.VeryHidden : SheetVisibility.Visible;
                }
                // Defined names (workbook-level) that refer to one cell block of a sheet.
                foreach (var named in source.NamedRanges)
                {
                    var block = named.Ranges.FirstOrDefault();
                    var target = block == null ? null : (Worksheet)workbook.Worksheets[block.Worksheet.Name];
                    if (target == null) continue;
                    workbook.DefinedNames[named.Name] = (target, block.RangeAddress.FirstAddress.RowNumber - 1, block.RangeAddress.FirstAddress.ColumnNumber - 1,
                        block.RowCount(), block.ColumnCount());
                }
            }

            return workbook;
        }
    }

    internal sealed partial class Workbook : IWorkbook
    {
        public Workbook(string name, bool addDefaultSheet = true)
        {
            Name = name;
            Worksheets = new Worksheets(this);
            if (addDefaultSheet) Worksheets.Add("Sheet1");
        }

        public string Name { get; set; }
        public IWorksheets Worksheets { get; }
    }

    internal sealed partial class Worksheets : IWorksheets
    {
        private readonly List<Worksheet> sheets = new List<Worksheet>();
        private readonly Workbook workbook;

        public Worksheets(Workbook workbook) { this.workbook = workbook; }

        public int Count => sheets.Count;
        public IWorksheet this[int index] => sheets[index];
        public IWorksheet this[string name] => sheets.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));

        public IWorksheet Add(string name)
        {
            if (this[name] != null) throw new ArgumentException("A worksheet named '" + name + "' already exists.", nameof(name));
            var sheet = new Worksheet(workbook, name);
            sheets.Add(sheet);
            return sheet;
        }

        public IEnumerator<IWorksheet> GetEnumerator() => sheets.Cast<IWorksheet>().GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    internal sealed partial class CellData
    {
        public object Value;
        public string Formula;
    }

    internal sealed partial class Worksheet : IWorksheet
    {
        internal const int MaxRows = 1048576;
        internal const int MaxColumns = 16384;
        internal readonly Dictionary<(int Row, int Column), CellData> CellStore = new Dictionary<(int, int), CellData>();

        public Worksheet(IWorkbook workbook, string name)
        {
            Workbook = workbook;
            Name = name;
        }

        public string Name { get; set; }
        public IWorkbook Workbook { get; }
        public IRange Cells => new Range(this, 0, 0, MaxRows, MaxColumns);

        /// <summary>The smallest range holding every non-empty cell (A1 when the sheet is empty).</summary>
        public IRange UsedRange
        {
            get
            {
                // Only cells with a value or formula count here. SpreadsheetGear's used range also
                // takes in cells that carry only formatting.
                var used = CellStore.Where(c => c.Value.Value != null || !string.IsNullOrEmpty(c.Value.Formula)).Select(c => c.Key).ToList();
                if (used.Count == 0) return new Range(this, 0, 0, 1, 1);
                int top = used.Min(k => k.Row), left = used.Min(k => k.Column);
                return new Range(this, top, left, used.Max(k => k.Row) - top + 1, used.Max(k => k.Column) - left + 1);
            }
        }
    }

    internal sealed partial class Range : IRange
    {
        private readonly Worksheet sheet;

        public Range(Worksheet sheet, int row, int column, int rowCount, int columnCount)
        {
            this.sheet = sheet;
            Row = row;
            Column = column;
            RowCount = rowCount;
            ColumnCount = columnCount;
        }

        public IRange Cells => this;
        public IWorksheet Worksheet => sheet;
        public int Row { get; }
        public int Column { get; }
        public int RowCount { get; }
        public int ColumnCount { get; }

        public IRange this[int rowOffset, int columnOffset]
        {
            get
            {
                int r = Row + rowOffset, c = Column + columnOffset;
                if (r < 0 || c < 0 || r >= SpreadsheetGear.Worksheet.MaxRows || c >= SpreadsheetGear.Worksheet.MaxColumns) throw new ArgumentOutOfRangeException(nameof(rowOffset));
                return new Range(sheet, r, c, 1, 1);
            }
        }

        public IRange EntireRow => new Range(sheet, Row, 0, RowCount, SpreadsheetGear.Worksheet.MaxColumns);

        private CellData Data(bool create)
        {
            if (sheet.CellStore.TryGetValue((Row, Column), out var data) || !create) return data;
            data = new CellData();
            sheet.CellStore[(Row, Column)] = data;
            return data;
        }

        public object Value
        {
            get => Data(false)?.Value;
            set { var d = Data(true); d.Value = value; d.Formula = null; }
        }

        public string Formula
        {
            get
            {
                var d = Data(false);
                if (d == null) return string.Empty;
                return d.Formula ?? Convert.ToString(d.Value, System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
            }
            set
            {
                var d = Data(true);
                // A formula is stored but never evaluated, so Value keeps whatever it held before.
                // Text without "=" is kept as a string. SpreadsheetGear instead calculates
                // formulas and enters text such as 12 as a number.
                if (value != null && value.StartsWith("=")) { d.Formula = value; }
                else { d.Formula = null; d.Value = value; }
            }
        }
    }
}
