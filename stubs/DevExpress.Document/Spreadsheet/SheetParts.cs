// Stand-in for the DevExpress library (DevExpress.Spreadsheet): worksheet parts kept in memory
// (view settings, hyperlinks, comments, threaded comments, shapes, protected ranges) and update-formatting batches.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace DevExpress.Spreadsheet
{
    public enum DeleteMode { ShiftCellsUp, ShiftCellsLeft, EntireRow, EntireColumn }
    public enum InsertCellsMode { ShiftCellsDown, ShiftCellsRight, EntireRow, EntireColumn }
    /// <summary>What CopyFrom pastes: Formats copies the formatting only.</summary>
    public enum PasteSpecial { Formats }
    /// <summary>How a row is inserted: ShiftDown moves the rows from it on down by one.</summary>
    public enum InsertMode { ShiftDown }

    public class WorksheetView
    {
        public Color TabColor { get; set; } = Color.Empty;
        public bool IsSelected { get; set; }
        public int FrozenRows { get; internal set; }
        public int FrozenColumns { get; internal set; }
        public int TopRowIndex { get; internal set; }
        public int LeftColumnIndex { get; internal set; }
        /// <summary>The sheet's zoom in percent (10..400).</summary>
        public int Zoom { get => zoom; set => zoom = Math.Max(10, Math.Min(400, value)); }
        private int zoom = 100;
    }

    public class Hyperlink
    {
        internal Hyperlink(CellRange range, string uri, bool isExternal, string displayText)
        {
            Range = range; Uri = uri; IsExternal = isExternal; DisplayText = displayText;
        }
        public CellRange Range { get; }
        public string Uri { get; set; }
        public bool IsExternal { get; set; }
        public string DisplayText { get; set; }
        public string TooltipText { get; set; }
    }

    public class HyperlinkCollection : IEnumerable<Hyperlink>
    {
        private readonly List<Hyperlink> _items = new List<Hyperlink>();
        public int Count => _items.Count;
        public Hyperlink this[int index] => _items[index];

        /// <summary>Adds a link on <paramref name="range"/>; the display text is written into the range's first cell.</summary>
        public Hyperlink Add(CellRange range, string uri, bool isExternal, string displayText)
        {
            var link = new Hyperlink(range, uri, isExternal, displayText);
            _items.Add(link);
            if (!string.IsNullOrEmpty(displayText)) range[0, 0].Value = displayText;
            return link;
        }

        public void Remove(Hyperlink hyperlink) => _items.Remove(hyperlink);
        public void Clear() => _items.Clear();
        public IEnumerator<Hyperlink> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Comment
    {
        internal Comment(Cell cell, string author, string text) { Cell = cell; Author = author; Text = text; }
        public Cell Cell { get; }
        public string Author { get; set; }
        public string Text { get; set; }
        public bool Visible { get; set; }
    }

    public class CommentCollection : IEnumerable<Comment>
    {
        private readonly List<Comment> _items = new List<Comment>();
        public int Count => _items.Count;
        public Comment this[int index] => _items[index];
        public Comment Add(CellRange range, string author, string text)
        {
            var c = new Comment(range[0, 0], author, text);
            _items.Add(c);
            return c;
        }
        public void Remove(Comment comment) => _items.Remove(comment);
        internal void RemoveIn(CellRange range) => _items.RemoveAll(c => range.Contains(c.Cell));
        public void Clear() => _items.Clear();
        public IList<Comment> GetComments(CellRange range) => _items.Where(c => range.Contains(c.Cell)).ToList();
        public IEnumerator<Comment> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ThreadedComment
    {
        private readonly List<ThreadedComment> _replies = new List<ThreadedComment>();
        internal ThreadedComment(CellRange reference, string author, string text) { Reference = reference; Author = author; Text = text; Date = DateTime.Now; }
        public CellRange Reference { get; }
        public string Author { get; }
        public string Text { get; set; }
        public DateTime Date { get; }
        public IList<ThreadedComment> Replies => _replies;
        public ThreadedComment Reply(string author, string text)
        {
            var r = new ThreadedComment(Reference, author, text);
            _replies.Add(r);
            return r;
        }
    }

    public class ThreadedCommentCollection : IEnumerable<ThreadedComment>
    {
        private readonly List<ThreadedComment> _items = new List<ThreadedComment>();
        public int Count => _items.Count;
        public ThreadedComment this[int index] => _items[index];
        public ThreadedComment Add(CellRange reference, string author, string text)
        {
            var c = new ThreadedComment(reference, author, text);
            _items.Add(c);
            return c;
        }
        public void Remove(ThreadedComment comment) => _items.Remove(comment);
        internal void RemoveIn(CellRange range) => _items.RemoveAll(c => c.Reference.IsIntersecting(range));
        public void Clear() => _items.Clear();
        public IEnumerator<ThreadedComment> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A drawing object on a worksheet.</summary>
    public class Shape
    {
        private readonly ShapeCollection _owner;
        internal Shape(ShapeCollection owner, string name) { _owner = owner; Name = name; }
        public string Name { get; set; }
        public void Delete() => _owner.Remove(this);
    }

    public class ShapeCollection : IEnumerable<Shape>
    {
        private readonly List<Shape> _items = new List<Shape>();
        public int Count => _items.Count;
        public Shape this[int index] => _items[index];
        internal Shape Add(string name) { var s = new Shape(this, name); _items.Add(s); return s; }
        internal void Remove(Shape shape) => _items.Remove(shape);
        public void Clear() => _items.Clear();
        public IEnumerator<Shape> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A range users may edit on a protected sheet.</summary>
    public class ProtectedRange
    {
        internal ProtectedRange(string name, CellRange range) { Name = name; Range = range; }
        public string Name { get; set; }
        public CellRange Range { get; set; }
        internal string Password;
        public bool IsProtected => !string.IsNullOrEmpty(Password);
        public void SetPassword(string password) => Password = password;
    }

    public class ProtectedRangeCollection : IEnumerable<ProtectedRange>
    {
        private readonly List<ProtectedRange> _items = new List<ProtectedRange>();
        private readonly Worksheet _sheet;
        internal ProtectedRangeCollection(Worksheet sheet) { _sheet = sheet; }
        /// <summary>Adds a protected range given by an A1 reference on this worksheet.</summary>
        public ProtectedRange Add(string name, string reference) => Add(name, _sheet.Range[reference]);
        public int Count => _items.Count;
        public ProtectedRange this[int index] => _items[index];
        public ProtectedRange Add(string name, CellRange range)
        {
            var p = new ProtectedRange(name, range);
            _items.Add(p);
            return p;
        }
        public void Remove(ProtectedRange range) => _items.Remove(range);
        public void Clear() => _items.Clear();
        public IEnumerator<ProtectedRange> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Formatting collected between BeginUpdateFormatting and EndUpdateFormatting, then applied to the range.</summary>
    public class Formatting : IFormatTarget
    {
        internal readonly FormatData Data;
        internal readonly List<Action<FormatData>> Changes = new List<Action<FormatData>>();
        internal Formatting(FormatData start) { Data = start.Clone(); }
        public SpreadsheetFont Font => new SpreadsheetFont(this);
        public Fill Fill => new Fill(this);
        public Alignment Alignment => new Alignment(this);
        public Protection Protection => new Protection(this);
        public Borders Borders => new Borders(this);
        public string NumberFormat { get => Data.NumberFormat; set => ((IFormatTarget)this).WriteFormat(f => f.NumberFormat = value); }
        FormatData IFormatTarget.ReadFormat() => Data;
        void IFormatTarget.WriteFormat(Action<FormatData> change) { change(Data); Changes.Add(change); }
    }

    public class WorkbookOptions
    {
        public CellsOptions Cells { get; } = new CellsOptions();
        /// <summary>How the workbook is written to other formats.</summary>
        public WorkbookExportOptions Export { get; } = new WorkbookExportOptions();
        /// <summary>How text files are read into the workbook.</summary>
        public WorkbookImportOptions Import { get; } = new WorkbookImportOptions();
        /// <summary>How workbooks the formulas refer to are handled.</summary>
        public ExternalOptions External { get; } = new ExternalOptions();
        /// <summary>The format a loaded document is read as when the format is not given and not recognised (not a zip package).</summary>
        public DocumentFormat DefaultFormat { get; set; } = DocumentFormat.Csv;
        /// <summary>The culture numbers are written in when cells are exported as raw values.</summary>
        public System.Globalization.CultureInfo Culture { get; set; } = System.Globalization.CultureInfo.CurrentCulture;
    }

    public class WorkbookImportOptions
    {
        public CsvImportOptions Csv { get; } = new CsvImportOptions();
    }

    public class CsvImportOptions
    {
        /// <summary>True: fields that look like formulas (=...) are read as their text; false: they become formulas.</summary>
        public bool ConvertFormulasToValues { get; set; }
        /// <summary>True: the text encoding is taken from the byte order mark (UTF-8 when there is none).</summary>
        public bool DetectEncodingAutomatically { get; set; } = true;
        /// <summary>The columns (by index in the file) that are left out when the file is read.</summary>
        public List<int> ExcludedColumns { get; } = new List<int>();
    }

    public class ExternalOptions
    {
        public ExternalWorkbookOptions Workbooks { get; } = new ExternalWorkbookOptions();
    }

    public class ExternalWorkbookOptions
    {
        /// <summary>True: workbooks referred to by formulas are not loaded (their cached values are used).</summary>
        public bool SkipLoad { get; set; }
    }

    public class WorkbookExportOptions
    {
        public CsvExportOptions Csv { get; } = new CsvExportOptions();
    }

    public class CsvExportOptions
    {
        /// <summary>True: cells are written as they are shown (number format applied); false: as their raw values.</summary>
        public bool UseCellNumberFormat { get; set; } = true;
    }

    public class CellsOptions
    {
        public bool AutoFitMergedCellRowHeight { get; set; } = true;
    }

    /// <summary>The sheets of a workbook (all are worksheets here) and the active one.</summary>
    public class SheetCollection : IEnumerable<Worksheet>
    {
        private readonly WorksheetCollection _worksheets;
        internal SheetCollection(WorksheetCollection worksheets) { _worksheets = worksheets; }
        public int Count => _worksheets.Count;
        public Worksheet this[int index] => _worksheets[index];
        public Worksheet this[string name] => _worksheets[name];
        public Worksheet ActiveSheet { get => _worksheets.ActiveWorksheet; set => _worksheets.ActiveWorksheet = value; }
        public IEnumerator<Worksheet> GetEnumerator() => _worksheets.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Helpers on ranges: sum of the numbers, merge, and clearing contents or formats.</summary>
    public static class RangeExtensions
    {
        /// <summary>The sum of the numeric values in the range (text, booleans and empty cells count as nothing).</summary>
        public static double Sum(this CellRange range) => range.ExistingCells.Where(c => c.Value.IsNumeric).Sum(c => c.Value.NumericValue);
        public static void Merge(CellRange range) => range.Merge();
        public static void ClearContents(CellRange range) => range.ClearContents();
        public static void ClearFormats(CellRange range) => range.ClearFormats();
    }

    public enum BuiltInStyleId { Normal, Comma, Heading1, Heading4, Accent1, Accent1_40percent, Accent1_60percent }
}
