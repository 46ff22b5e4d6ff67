// Stand-in for SpreadsheetGear: cell formatting (font, fill, alignment, number format, merge) kept per cell.
// Only the members RenveFen calls (003 Client Helpers/Undo commands), written from those callers.
using System;
using System.Collections.Generic;

namespace SpreadsheetGear
{
    /// <summary>An ARGB colour value.</summary>
    public struct Color : IEquatable<Color>
    {
        private readonly int argb;

        private Color(int argb) { this.argb = argb; }

        public static Color FromArgb(int argb) => new Color(argb);
        public static Color FromArgb(int red, int green, int blue) => new Color(unchecked((int)0xFF000000) | (red << 16) | (green << 8) | blue);

        public int ToArgb() => argb;
        public byte A => (byte)(argb >> 24);
        public byte R => (byte)(argb >> 16);
        public byte G => (byte)(argb >> 8);
        public byte B => (byte)argb;

        public bool Equals(Color other) => argb == other.argb;
        public override bool Equals(object obj) => obj is Color other && Equals(other);
        public override int GetHashCode() => argb;
        public static bool operator ==(Color left, Color right) => left.Equals(right);
        public static bool operator !=(Color left, Color right) => !left.Equals(right);

        public static implicit operator System.Drawing.Color(Color color) => System.Drawing.Color.FromArgb(color.argb);
        public static implicit operator Color(System.Drawing.Color color) => new Color(color.ToArgb());
    }

    public enum HAlign { General, Left, Center, Right, Fill, Justify, CenterAcrossSelection, Distributed }

    public enum UnderlineStyle { None, Single, Double, SingleAccounting, DoubleAccounting }

    public partial interface IFont
    {
        bool Bold { get; set; }
        bool Italic { get; set; }
        UnderlineStyle Underline { get; set; }
        Color Color { get; set; }
    }

    public partial interface IInterior
    {
        Color Color { get; set; }
    }

    public partial interface IRange
    {
        IFont Font { get; }
        IInterior Interior { get; }
        HAlign HorizontalAlignment { get; set; }
        string NumberFormat { get; set; }
        bool MergeCells { get; set; }
    }

    /// <summary>The format of one cell; a range reads its top-left cell and writes every cell it spans.</summary>
    internal sealed partial class CellFormat
    {
        public bool Bold;
        public bool Italic;
        public UnderlineStyle Underline;
        public Color FontColor = Color.FromArgb(0, 0, 0);
        public Color FillColor = Color.FromArgb(255, 255, 255);
        public HAlign HorizontalAlignment;
        public string NumberFormat = "General";
        public bool Merged;
    }

    internal sealed partial class CellData
    {
        public CellFormat Format;
    }

    internal sealed partial class Range
    {
        private CellFormat ReadFormat()
        {
            return Data(false)?.Format ?? new CellFormat();
        }

        private void WriteFormat(Action<CellFormat> change)
        {
            if (sheet.Workbook != null) sheet.Workbook.IsModified = true;
            // A large range (whole rows, columns or the sheet) is formatted up to the last used row and column only, so the sparse cell store is not filled with millions of empty cells.
            var (lastRow, lastColumn) = LastFormattedCell();
            for (int r = Row; r < Row + RowCount && r <= lastRow; r++)
            {
                for (int c = Column; c < Column + ColumnCount && c <= lastColumn; c++)
                {
                    if (!sheet.CellStore.TryGetValue((r, c), out var data))
                    {
                        data = new CellData();
                        sheet.CellStore[(r, c)] = data;
                    }
                    if (data.Format == null) data.Format = new CellFormat();
                    change(data.Format);
                }
            }
        }

        internal (int Row, int Column) LastFormattedCell()
        {
            int lastRow = Row + RowCount - 1, lastColumn = Column + ColumnCount - 1;
            // Only ranges over 100000 cells are clipped to the furthest used row and column, so a
            // cell added later beyond them keeps the default format, unlike SpreadsheetGear, where
            // formatting whole rows or columns also covers cells used later.
            if ((long)RowCount * ColumnCount <= 100000) return (lastRow, lastColumn);
            lastRow = Row; lastColumn = Column;
            foreach (var key in sheet.CellStore.Keys)
            {
                if (key.Row > lastRow) lastRow = key.Row;
                if (key.Column > lastColumn) lastColumn = key.Column;
            }
            return (lastRow, lastColumn);
        }

        public IFont Font => new RangeFont(this);
        public IInterior Interior => new RangeInterior(this);

        public HAlign HorizontalAlignment
        {
            get => ReadFormat().HorizontalAlignment;
            set => WriteFormat(f => f.HorizontalAlignment = value);
        }

        public string NumberFormat
        {
            get => ReadFormat().NumberFormat;
            set => WriteFormat(f => f.NumberFormat = value);
        }

        public bool MergeCells
        {
            get => ReadFormat().Merged;
            // Setting this only flags each cell's format and forms no merged area, unlike
            // SpreadsheetGear, which joins the range into one merged cell.
            set => WriteFormat(f => f.Merged = value);
        }

        private sealed partial class RangeFont : IFont
        {
            private readonly Range range;
            public RangeFont(Range range) { this.range = range; }
            public bool Bold { get => range.ReadFormat().Bold; set => range.WriteFormat(f => f.Bold = value); }
            public bool Italic { get => range.ReadFormat().Italic; set => range.WriteFormat(f => f.Italic = value); }
            public UnderlineStyle Underline { get => range.ReadFormat().Underline; set => range.WriteFormat(f => f.Underline = value); }
            public Color Color { get => range.ReadFormat().FontColor; set => range.WriteFormat(f => f.FontColor = value); }
        }

        private sealed partial class RangeInterior : IInterior
        {
            private readonly Range range;
            public RangeInterior(Range range) { this.range = range; }
            public Color Color { get => range.ReadFormat().FillColor; set => range.WriteFormat(f => f.FillColor = value); }
        }
    }
}
