// Stand-in for the DevExpress library (DevExpress.Spreadsheet): cell formatting (font, fill, alignment, number format, protection, borders).
using System;
using System.Collections.Generic;
using System.Drawing;

namespace DevExpress.Spreadsheet
{
    public enum SpreadsheetHorizontalAlignment { General, Left, Center, Right, Fill, Justify, CenterContinuous, Distributed }
    public enum SpreadsheetVerticalAlignment { Top, Center, Bottom, Justify, Distributed }
    public enum PatternType { None, Solid, MediumGray, DarkGray, LightGray }
    public enum BorderLineStyle { None, Thin, Medium, Dashed, Dotted, Thick, Double, Hair }
    public enum SpreadsheetFontStyle { Regular, Bold, Italic, BoldItalic }
    public enum FillType { Pattern, Gradient, Solid }
    public enum UnderlineType { None, Single, Double, SingleAccounting, DoubleAccounting }

    /// <summary>The formatting stored for one cell or one named style.</summary>
    internal sealed class FormatData
    {
        public bool Bold, Italic, Strikethrough;
        public UnderlineType Underline;
        public double FontSize = 11;
        public string FontName = "Calibri";
        public Color FontColor = Color.Empty;
        public Color BackgroundColor = Color.Empty;
        public Color PatternColor = Color.Empty;
        public bool MergeCells;
        public PatternType Pattern = PatternType.None;
        public string NumberFormat = "General";
        public SpreadsheetHorizontalAlignment Horizontal = SpreadsheetHorizontalAlignment.General;
        public SpreadsheetVerticalAlignment Vertical = SpreadsheetVerticalAlignment.Bottom;
        public bool WrapText, ShrinkToFit;
        public int Indent, RotationAngle;
        public bool Locked = true, Hidden;
        public readonly Dictionary<BorderIndex, (BorderLineStyle Style, Color Color)> Borders = new Dictionary<BorderIndex, (BorderLineStyle, Color)>();
        public Style Style;

        public FormatData Clone()
        {
            var copy = (FormatData)MemberwiseClone();
            var borders = copy.Borders;
            borders.Clear();
            foreach (var kv in Borders) borders[kv.Key] = kv.Value;
            return copy;
        }
    }

    /// <summary>Where a formatting object reads (first cell) and writes (every cell) its settings.</summary>
    internal interface IFormatTarget
    {
        FormatData ReadFormat();
        void WriteFormat(Action<FormatData> change);
    }

    public abstract class FormatPart
    {
        internal readonly IFormatTarget Target;
        internal FormatPart(IFormatTarget target) { Target = target; }
        internal T Get<T>(Func<FormatData, T> read) => read(Target.ReadFormat());
        internal void Set(Action<FormatData> change) => Target.WriteFormat(change);
    }

    public class SpreadsheetFont : FormatPart
    {
        internal SpreadsheetFont(IFormatTarget t) : base(t) { }
        public bool Bold { get => Get(f => f.Bold); set => Set(f => f.Bold = value); }
        public bool Italic { get => Get(f => f.Italic); set => Set(f => f.Italic = value); }
        public bool Strikethrough { get => Get(f => f.Strikethrough); set => Set(f => f.Strikethrough = value); }
        public UnderlineType UnderlineType { get => Get(f => f.Underline); set => Set(f => f.Underline = value); }
        public double Size { get => Get(f => f.FontSize); set => Set(f => f.FontSize = value); }
        public string Name { get => Get(f => f.FontName); set => Set(f => f.FontName = value); }
        public Color Color { get => Get(f => f.FontColor); set => Set(f => f.FontColor = value); }
        public SpreadsheetFontStyle FontStyle
        {
            get => Get(f => f.Bold ? (f.Italic ? SpreadsheetFontStyle.BoldItalic : SpreadsheetFontStyle.Bold) : (f.Italic ? SpreadsheetFontStyle.Italic : SpreadsheetFontStyle.Regular));
            set => Set(f => { f.Bold = value == SpreadsheetFontStyle.Bold || value == SpreadsheetFontStyle.BoldItalic; f.Italic = value == SpreadsheetFontStyle.Italic || value == SpreadsheetFontStyle.BoldItalic; });
        }
    }

    public class Fill : FormatPart
    {
        internal Fill(IFormatTarget t) : base(t) { }
        public Color BackgroundColor
        {
            get => Get(f => f.BackgroundColor);
            set => Set(f => { f.BackgroundColor = value; f.Pattern = value.IsEmpty ? PatternType.None : PatternType.Solid; });
        }
        public PatternType PatternType { get => Get(f => f.Pattern); set => Set(f => f.Pattern = value); }
        public Color PatternColor { get => Get(f => f.PatternColor); set => Set(f => f.PatternColor = value); }
        /// <summary>Solid and Pattern fill with the colours above; Gradient is kept as a solid fill here.</summary>
        public FillType FillType
        {
            get => Get(f => f.Pattern == PatternType.Solid ? FillType.Solid : FillType.Pattern);
            set => Set(f => { if (value != FillType.Pattern) f.Pattern = PatternType.Solid; });
        }
    }

    public class Alignment : FormatPart
    {
        internal Alignment(IFormatTarget t) : base(t) { }
        public SpreadsheetHorizontalAlignment Horizontal { get => Get(f => f.Horizontal); set => Set(f => f.Horizontal = value); }
        public SpreadsheetVerticalAlignment Vertical { get => Get(f => f.Vertical); set => Set(f => f.Vertical = value); }
        public bool WrapText { get => Get(f => f.WrapText); set => Set(f => f.WrapText = value); }
        public bool ShrinkToFit { get => Get(f => f.ShrinkToFit); set => Set(f => f.ShrinkToFit = value); }
        public int Indent { get => Get(f => f.Indent); set => Set(f => f.Indent = value); }
        public int RotationAngle { get => Get(f => f.RotationAngle); set => Set(f => f.RotationAngle = value); }
        /// <summary>Whether cells formatted with this style are merged (Default reads as not merged).</summary>
        public DevExpress.Utils.DefaultBoolean MergeCells
        {
            get => Get(f => f.MergeCells) ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
            set => Set(f => f.MergeCells = value == DevExpress.Utils.DefaultBoolean.True);
        }
    }

    public class Protection : FormatPart
    {
        internal Protection(IFormatTarget t) : base(t) { }
        public bool Locked { get => Get(f => f.Locked); set => Set(f => f.Locked = value); }
        public bool Hidden { get => Get(f => f.Hidden); set => Set(f => f.Hidden = value); }
    }

    public enum BorderIndex { Left, Top, Right, Bottom, InsideHorizontal, InsideVertical, DiagonalUp, DiagonalDown }

    public class Border : FormatPart
    {
        private readonly BorderIndex _index;
        internal Border(IFormatTarget t, BorderIndex index) : base(t) { _index = index; }
        public BorderLineStyle LineStyle
        {
            get => Get(f => f.Borders.TryGetValue(_index, out var b) ? b.Style : BorderLineStyle.None);
            set => Set(f => f.Borders[_index] = (value, f.Borders.TryGetValue(_index, out var b) ? b.Color : Color.Black));
        }
        public Color Color
        {
            get => Get(f => f.Borders.TryGetValue(_index, out var b) ? b.Color : Color.Empty);
            set => Set(f => f.Borders[_index] = (f.Borders.TryGetValue(_index, out var b) ? b.Style : BorderLineStyle.Thin, value));
        }
    }

    public class Borders : FormatPart
    {
        internal Borders(IFormatTarget t) : base(t) { }
        public Border LeftBorder => new Border(Target, BorderIndex.Left);
        public Border TopBorder => new Border(Target, BorderIndex.Top);
        public Border RightBorder => new Border(Target, BorderIndex.Right);
        public Border BottomBorder => new Border(Target, BorderIndex.Bottom);
        public Border this[BorderIndex index] => new Border(Target, index);

        /// <summary>Sets all four outside borders.</summary>
        public void SetOutsideBorders(Color color, BorderLineStyle style)
        {
            foreach (var i in new[] { BorderIndex.Left, BorderIndex.Top, BorderIndex.Right, BorderIndex.Bottom })
                Set(f => f.Borders[i] = (style, color));
        }

        /// <summary>
        /// The inside horizontal and inside vertical borders are never set here, only the four
        /// outside ones; DevExpress's SetAllBorders sets the inside borders as well.
        /// </summary>
        public void SetAllBorders(Color color, BorderLineStyle style) => SetOutsideBorders(color, style);

        public void RemoveBorders() => Set(f => f.Borders.Clear());
    }

    /// <summary>A named cell style held by the workbook.</summary>
    public class Style : IFormatTarget
    {
        internal readonly FormatData Data = new FormatData();
        internal Style(string name) { Name = name; }
        public string Name { get; }
        public SpreadsheetFont Font => new SpreadsheetFont(this);
        public Fill Fill => new Fill(this);
        public Alignment Alignment => new Alignment(this);
        public Protection Protection => new Protection(this);
        public Borders Borders => new Borders(this);
        public string NumberFormat { get => Data.NumberFormat; set => Data.NumberFormat = value; }
        /// <summary>
        /// Empty here, so every change to the style applies at once; in DevExpress, changes made
        /// between BeginUpdate and EndUpdate are applied together at EndUpdate.
        /// </summary>
        public void BeginUpdate() { }
        public void EndUpdate() { }
        FormatData IFormatTarget.ReadFormat() => Data;
        void IFormatTarget.WriteFormat(Action<FormatData> change) => change(Data);
    }

    public class StyleCollection : IEnumerable<Style>
    {
        private readonly List<Style> _styles = new List<Style>();
        internal StyleCollection() { _styles.Add(new Style("Normal")); }
        public Style DefaultStyle => _styles[0];
        public int Count => _styles.Count;
        public Style this[int index] => _styles[index];
        public Style this[string name] => _styles.Find(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
        public bool Contains(string name) => this[name] != null;

        /// <summary>A built-in style; it is added to the collection the first time it is asked for.</summary>
        public Style this[BuiltInStyleId id]
        {
            get
            {
                string name = BuiltInName(id);
                var existing = this[name];
                if (existing != null) return existing;
                var s = new Style(name);
                var d = s.Data;
                // Only the six ids below get any preset formatting in this stub, so any other
                // built-in id yields a style with plain default formatting. In DevExpress, each
                // built-in style carries its own preset formatting.
                switch (id)
                {
                    case BuiltInStyleId.Comma: d.NumberFormat = "#,##0.00"; break;
                    case BuiltInStyleId.Heading1: d.Bold = true; d.FontSize = 15; d.FontColor = Color.FromArgb(0x44, 0x54, 0x6A); break;
                    case BuiltInStyleId.Heading4: d.Bold = true; d.FontColor = Color.FromArgb(0x44, 0x54, 0x6A); break;
                    case BuiltInStyleId.Accent1: d.Pattern = PatternType.Solid; d.BackgroundColor = Color.FromArgb(0x44, 0x72, 0xC4); d.FontColor = Color.White; break;
                    case BuiltInStyleId.Accent1_60percent: d.Pattern = PatternType.Solid; d.BackgroundColor = Color.FromArgb(0x8E, 0xA9, 0xDB); d.FontColor = Color.White; break;
                    case BuiltInStyleId.Accent1_40percent: d.Pattern = PatternType.Solid; d.BackgroundColor = Color.FromArgb(0xB4, 0xC6, 0xE7); break;
                }
                _styles.Add(s);
                return s;
            }
        }

        private static string BuiltInName(BuiltInStyleId id)
        {
            switch (id)
            {
                case BuiltInStyleId.Heading1: return "Heading 1";
                case BuiltInStyleId.Heading4: return "Heading 4";
                case BuiltInStyleId.Accent1_40percent: return "40% - Accent1";
                case BuiltInStyleId.Accent1_60percent: return "60% - Accent1";
                default: return id.ToString();
            }
        }
        public Style Add(string name)
        {
            if (Contains(name)) throw new ArgumentException("A style with this name already exists: " + name);
            var s = new Style(name);
            _styles.Add(s);
            return s;
        }
        public IEnumerator<Style> GetEnumerator() => _styles.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
