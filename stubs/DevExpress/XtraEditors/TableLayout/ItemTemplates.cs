// Stand-in for the DevExpress WinForms library (DevExpress.XtraEditors.TableLayout item templates), written from the project's callers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraEditors
{
    public enum TileItemContentAlignment { Default, TopLeft, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight, Manual }
    public enum TileItemImageScaleMode { Default, NoScale, Stretch, StretchHorizontal, StretchVertical, ZoomInside, ZoomOutside, Squeeze }
}

namespace DevExpress.XtraEditors.TableLayout
{
    public enum TableDefinitionLengthType { Pixel, Star, Percent }

    public class TableDefinitionLength
    {
        public double Value { get; set; } = 1;
        public TableDefinitionLengthType Type { get; set; } = TableDefinitionLengthType.Pixel;
    }

    public class TableColumnDefinition { public TableDefinitionLength Length { get; } = new TableDefinitionLength(); }
    public class TableRowDefinition { public TableDefinitionLength Length { get; } = new TableDefinitionLength { Value = 20 }; }

    public class TableSpan
    {
        public int RowIndex { get; set; }
        public int ColumnIndex { get; set; }
        public int RowSpan { get; set; } = 1;
        public int ColumnSpan { get; set; } = 1;
    }

    public class TemplatedItemElementImageOptions
    {
        public Image Image { get; set; }
        public DevExpress.Utils.Svg.SvgImage SvgImage { get; set; }
        public TileItemContentAlignment ImageAlignment { get; set; }
        public TileItemImageScaleMode ImageScaleMode { get; set; }
        public Size ImageSize { get; set; }
    }

    public class TemplatedItemElementAppearance
    {
        public AppearanceObjectEx Normal { get; } = new AppearanceObjectEx();
        public AppearanceObjectEx Hovered { get; } = new AppearanceObjectEx();
        public AppearanceObjectEx Selected { get; } = new AppearanceObjectEx();
    }

    /// <summary>One cell element of a template: fixed text or the value of FieldName, and an optional image.</summary>
    public class TemplatedItemElement
    {
        public string Text { get; set; } = string.Empty;
        public string FieldName { get; set; }
        public int RowIndex { get; set; }
        public int ColumnIndex { get; set; }
        public TileItemContentAlignment TextAlignment { get; set; }
        public TemplatedItemElementImageOptions ImageOptions { get; } = new TemplatedItemElementImageOptions();
        public TemplatedItemElementAppearance Appearance { get; } = new TemplatedItemElementAppearance();
        public bool Visible { get; set; } = true;
    }

    /// <summary>A table-shaped drawing template for list items.</summary>
    public class ItemTemplateBase
    {
        public string Name { get; set; }
        public List<TableColumnDefinition> Columns { get; } = new List<TableColumnDefinition>();
        public List<TableRowDefinition> Rows { get; } = new List<TableRowDefinition>();
        public List<TemplatedItemElement> Elements { get; } = new List<TemplatedItemElement>();
        public List<TableSpan> Spans { get; } = new List<TableSpan>();

        internal int Height => Math.Max(16, (int)Rows.Sum(r => r.Length.Type == TableDefinitionLengthType.Pixel ? r.Length.Value : 20));

        /// <summary>Draws the item: each element in its cell (spans widen cells), text from FieldName when set.</summary>
        internal void Draw(Graphics g, Rectangle bounds, object item, Font font, Color foreColor, Func<object, string, object> valueOf)
        {
            var colWidths = Sizes(Columns.Select(c => c.Length).ToList(), bounds.Width);
            var rowHeights = Sizes(Rows.Select(r => r.Length).ToList(), bounds.Height);
            if (colWidths.Count == 0) colWidths.Add(bounds.Width);
            if (rowHeights.Count == 0) rowHeights.Add(bounds.Height);
            foreach (var element in Elements)
            {
                if (!element.Visible) continue;
                var col = Math.Min(element.ColumnIndex, colWidths.Count - 1);
                var row = Math.Min(element.RowIndex, rowHeights.Count - 1);
                var span = Spans.FirstOrDefault(s => s.ColumnIndex == col && s.RowIndex == row);
                int colSpan = span?.ColumnSpan ?? 1, rowSpan = span?.RowSpan ?? 1;
                var x = bounds.X + colWidths.Take(col).Sum();
                var y = bounds.Y + rowHeights.Take(row).Sum();
                var w = colWidths.Skip(col).Take(colSpan).Sum();
                var h = rowHeights.Skip(row).Take(rowSpan).Sum();
                var cell = new Rectangle(x, y, w, h);
                var image = element.ImageOptions.Image;
                if (image != null)
                {
                    // Only Default and NoScale keep the image's own size here. Every other scale
                    // mode, Stretch and ZoomOutside included, resizes the image proportionally to
                    // fit inside the cell, whereas the library's Stretch fills the cell unevenly,
                    // ZoomOutside fills it and crops, and Squeeze never enlarges. Example: a 100
                    // by 50 image in a 40 by 40 cell gets scale min(0.4, 0.8) = 0.4, so it is
                    // drawn at 40 by 20.
                    var size = element.ImageOptions.ImageScaleMode == TileItemImageScaleMode.NoScale || element.ImageOptions.ImageScaleMode == TileItemImageScaleMode.Default ? image.Size : Fit(image.Size, cell.Size);
                    g.DrawImage(image, Align(cell, size, element.ImageOptions.ImageAlignment));
                }
                var text = element.FieldName != null ? Convert.ToString(valueOf(item, element.FieldName)) : element.Text;
                if (!string.IsNullOrEmpty(text))
                {
                    // Text always takes the Normal appearance; Hovered and Selected are never read
                    // here, unlike the library, which applies them to hovered and selected items.
                    var ap = element.Appearance.Normal;
                    var f = ap.Font ?? (ap.FontStyleDelta != FontStyle.Regular ? new Font(font, font.Style | ap.FontStyleDelta) : font);
                    TextRenderer.DrawText(g, text, f, cell, ap.ForeColor.IsEmpty ? foreColor : ap.ForeColor, Flags(element.TextAlignment));
                }
            }
        }

        private static List<int> Sizes(List<TableDefinitionLength> lengths, int total)
        {
            var fixedSum = lengths.Where(l => l.Type == TableDefinitionLengthType.Pixel).Sum(l => l.Value);
            var stars = lengths.Where(l => l.Type != TableDefinitionLengthType.Pixel).Sum(l => l.Value);
            var result = new List<int>();
            foreach (var l in lengths)
                result.Add(l.Type == TableDefinitionLengthType.Pixel ? (int)l.Value : (int)(stars <= 0 ? 0 : Math.Max(0, total - fixedSum) * l.Value / stars));
            // Pixel columns of a template wider than the item shrink the last column.
            var sum = result.Sum();
            if (result.Count > 0 && sum != total && lengths.All(l => l.Type == TableDefinitionLengthType.Pixel)) result[result.Count - 1] = Math.Max(0, result[result.Count - 1] + total - sum);
            return result;
        }

        private static Size Fit(Size image, Size cell)
        {
            if (image.Width == 0 || image.Height == 0) return image;
            var scale = Math.Min((double)cell.Width / image.Width, (double)cell.Height / image.Height);
            return new Size((int)(image.Width * scale), (int)(image.Height * scale));
        }

        private static Rectangle Align(Rectangle cell, Size size, TileItemContentAlignment a)
        {
            int x = cell.X + (cell.Width - size.Width) / 2, y = cell.Y + (cell.Height - size.Height) / 2;
            var name = a.ToString();
            if (name.StartsWith("Top")) y = cell.Y; else if (name.StartsWith("Bottom")) y = cell.Bottom - size.Height;
            if (name.EndsWith("Left")) x = cell.X; else if (name.EndsWith("Right")) x = cell.Right - size.Width;
            return new Rectangle(new Point(x, y), size);
        }

        private static TextFormatFlags Flags(TileItemContentAlignment a)
        {
            var name = a.ToString();
            var flags = TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine;
            flags |= name.StartsWith("Top") ? TextFormatFlags.Top : name.StartsWith("Bottom") ? TextFormatFlags.Bottom : TextFormatFlags.VerticalCenter;
            flags |= name.EndsWith("Right") ? TextFormatFlags.Right : name.EndsWith("Center") ? TextFormatFlags.HorizontalCenter : TextFormatFlags.Left;
            return flags;
        }
    }

    public class ItemTemplateCollection : List<ItemTemplateBase>
    {
        public ItemTemplateBase this[string name] => Find(t => t.Name == name);
    }
}
