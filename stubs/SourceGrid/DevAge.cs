// Stand-in for the DevAge drawing types used with SourceGrid (not served by any registry here).
// Only the members the RenveFen client calls, with working behaviour.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevAge.Drawing
{
    /// <summary>Where text or an image sits inside a cell.</summary>
    public enum ContentAlignment
    {
        TopLeft, TopCenter, TopRight,
        MiddleLeft, MiddleCenter, MiddleRight,
        BottomLeft, BottomCenter, BottomRight
    }

    /// <summary>Inner spacing of a cell, in pixels.</summary>
    public struct Padding
    {
        public Padding(float left, float top, float right, float bottom)
        {
            Left = left; Top = top; Right = right; Bottom = bottom;
        }

        public float Left { get; set; }
        public float Top { get; set; }
        public float Right { get; set; }
        public float Bottom { get; set; }

        public static readonly Padding Empty = new Padding(0, 0, 0, 0);

        public RectangleF Apply(RectangleF area)
        {
            return new RectangleF(area.X + Left, area.Y + Top, Math.Max(0, area.Width - Left - Right), Math.Max(0, area.Height - Top - Bottom));
        }
    }

    /// <summary>One side of a cell border: colour and width (0 = not drawn).</summary>
    public struct BorderLine
    {
        public BorderLine(Color color, float width)
        {
            Color = color; Width = width;
        }

        public BorderLine(Color color) : this(color, 1) { }

        public Color Color { get; set; }
        public float Width { get; set; }
    }

    public interface IBorder
    {
        void Draw(Graphics graphics, RectangleF area);
    }

    /// <summary>The four sides of a cell border. The two-line constructor sets right and bottom (cells share edges).</summary>
    public struct RectangleBorder : IBorder
    {
        public RectangleBorder(BorderLine all) : this(all, all, all, all, 0) { }

        public RectangleBorder(BorderLine right, BorderLine bottom)
            : this(new BorderLine(right.Color, 0), new BorderLine(bottom.Color, 0), right, bottom, 0) { }

        private RectangleBorder(BorderLine left, BorderLine top, BorderLine right, BorderLine bottom, int order)
        {
            Left = left; Top = top; Right = right; Bottom = bottom;
        }

        public BorderLine Left { get; set; }
        public BorderLine Top { get; set; }
        public BorderLine Right { get; set; }
        public BorderLine Bottom { get; set; }

        public static readonly RectangleBorder NoBorder = new RectangleBorder(new BorderLine(Color.Empty, 0));

        /// <summary>Two borders are equal when their four lines have the same colours and widths.</summary>
        public static bool operator ==(RectangleBorder a, RectangleBorder b) => a.Equals(b);
        public static bool operator !=(RectangleBorder a, RectangleBorder b) => !a.Equals(b);
        public override bool Equals(object obj) => obj is RectangleBorder o && Same(Left, o.Left) && Same(Top, o.Top) && Same(Right, o.Right) && Same(Bottom, o.Bottom);
        public override int GetHashCode() => Left.Color.ToArgb() ^ Top.Color.ToArgb() * 7 ^ Right.Color.ToArgb() * 31 ^ Bottom.Color.ToArgb() * 127;
        private static bool Same(BorderLine a, BorderLine b) => a.Color.ToArgb() == b.Color.ToArgb() && a.Width == b.Width;

        public void Draw(Graphics graphics, RectangleF area)
        {
            DrawLine(graphics, Top, area.Left, area.Top + Top.Width / 2, area.Right, area.Top + Top.Width / 2);
            DrawLine(graphics, Bottom, area.Left, area.Bottom - Bottom.Width / 2, area.Right, area.Bottom - Bottom.Width / 2);
            DrawLine(graphics, Left, area.Left + Left.Width / 2, area.Top, area.Left + Left.Width / 2, area.Bottom);
            DrawLine(graphics, Right, area.Right - Right.Width / 2, area.Top, area.Right - Right.Width / 2, area.Bottom);
        }

        private static void DrawLine(Graphics graphics, BorderLine line, float x1, float y1, float x2, float y2)
        {
            if (line.Width <= 0 || line.Color.A == 0)
                return;
            using (var pen = new Pen(line.Color, line.Width))
                graphics.DrawLine(pen, x1, y1, x2, y2);
        }
    }

    internal static class AlignmentUtils
    {
        public static StringFormat ToStringFormat(ContentAlignment alignment, bool wordWrap)
        {
            var format = new StringFormat();
            if (!wordWrap)
                format.FormatFlags |= StringFormatFlags.NoWrap;
            format.Trimming = StringTrimming.EllipsisCharacter;
            switch (alignment)
            {
                case ContentAlignment.TopLeft: case ContentAlignment.MiddleLeft: case ContentAlignment.BottomLeft: format.Alignment = StringAlignment.Near; break;
                case ContentAlignment.TopRight: case ContentAlignment.MiddleRight: case ContentAlignment.BottomRight: format.Alignment = StringAlignment.Far; break;
                default: format.Alignment = StringAlignment.Center; break;
            }
            switch (alignment)
            {
                case ContentAlignment.TopLeft: case ContentAlignment.TopCenter: case ContentAlignment.TopRight: format.LineAlignment = StringAlignment.Near; break;
                case ContentAlignment.BottomLeft: case ContentAlignment.BottomCenter: case ContentAlignment.BottomRight: format.LineAlignment = StringAlignment.Far; break;
                default: format.LineAlignment = StringAlignment.Center; break;
            }
            return format;
        }

        public static PointF Place(ContentAlignment alignment, RectangleF area, SizeF size)
        {
            float x, y;
            switch (alignment)
            {
                case ContentAlignment.TopLeft: case ContentAlignment.MiddleLeft: case ContentAlignment.BottomLeft: x = area.Left; break;
                case ContentAlignment.TopRight: case ContentAlignment.MiddleRight: case ContentAlignment.BottomRight: x = area.Right - size.Width; break;
                default: x = area.Left + (area.Width - size.Width) / 2; break;
            }
            switch (alignment)
            {
                case ContentAlignment.TopLeft: case ContentAlignment.TopCenter: case ContentAlignment.TopRight: y = area.Top; break;
                case ContentAlignment.BottomLeft: case ContentAlignment.BottomCenter: case ContentAlignment.BottomRight: y = area.Bottom - size.Height; break;
                default: y = area.Top + (area.Height - size.Height) / 2; break;
            }
            return new PointF(x, y);
        }
    }
}

namespace DevAge.ComponentModel
{
    public enum SelectionMode
    {
        None, Single, Multiple
    }
}

namespace DevAge.Windows.Forms
{
    /// <summary>
    /// A drop-down list of colours (each item painted with its colour) whose SelectedColor can be read and set.
    /// </summary>
    public class ColorPicker : ComboBox
    {
        public ColorPicker()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            DrawMode = DrawMode.OwnerDrawFixed;
            foreach (KnownColor known in Enum.GetValues(typeof(KnownColor)))
            {
                var color = Color.FromKnownColor(known);
                if (!color.IsSystemColor)
                    Items.Add(color);
            }
        }

        public event EventHandler SelectedColorChanged;

        public Color SelectedColor
        {
            get => SelectedItem is Color color ? color : Color.Empty;
            set
            {
                var index = -1;
                for (var i = 0; i < Items.Count; i++)
                    if (((Color)Items[i]).ToArgb() == value.ToArgb()) { index = i; break; }
                if (index < 0 && value != Color.Empty)
                    index = Items.Add(value);
                SelectedIndex = index;
            }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            SelectedColorChanged?.Invoke(this, e);
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0)
            {
                var color = (Color)Items[e.Index];
                var swatch = new Rectangle(e.Bounds.Left + 2, e.Bounds.Top + 2, 20, e.Bounds.Height - 4);
                using (var brush = new SolidBrush(color))
                    e.Graphics.FillRectangle(brush, swatch);
                e.Graphics.DrawRectangle(Pens.Black, swatch);
                TextRenderer.DrawText(e.Graphics, color.IsNamedColor ? color.Name : "#" + color.ToArgb().ToString("X8"), e.Font,
                    new Point(swatch.Right + 4, e.Bounds.Top + 1), e.ForeColor);
            }
            e.DrawFocusRectangle();
        }
    }
}
