// Stand-in for the DevExpress WinForms library (DevExpress.Utils.Drawing, Design, Svg palette helpers), written from the project's callers.
using DevExpress.LookAndFeel;

namespace DevExpress.Utils.Drawing
{
    using System.Drawing;

    /// <summary>The letter case of the text drawn as a stand-in glyph.</summary>
    public enum GlyphTextCaseMode { Default, UpperCase, LowerCase }

    /// <summary>Drawing helpers handed to custom-draw handlers.</summary>
    public class GraphicsCache
    {
        public GraphicsCache(Graphics graphics) { Graphics = graphics; }
        public Graphics Graphics { get; }
        public void FillRectangle(Brush brush, Rectangle r) => Graphics.FillRectangle(brush, r);
        public void FillRectangle(Color color, Rectangle r) { using (var b = new SolidBrush(color)) Graphics.FillRectangle(b, r); }
        public void DrawRectangle(Pen pen, Rectangle r) => Graphics.DrawRectangle(pen, r);
        public void DrawString(string s, Font font, Brush brush, Rectangle r, StringFormat format) => Graphics.DrawString(s, font, brush, r, format);
        public void DrawImage(Image image, Rectangle r) => Graphics.DrawImage(image, r);
        public Brush GetSolidBrush(Color color) => new SolidBrush(color);
        public Pen GetPen(Color color) => new Pen(color);
        public void FillPolygon(Point[] points, Color color) { using (var b = new SolidBrush(color)) Graphics.FillPolygon(b, points); }
        public void FillPolygon(Brush brush, Point[] points) => Graphics.FillPolygon(brush, points);
        public void DrawPolygon(Pen pen, Point[] points) => Graphics.DrawPolygon(pen, points);
        public void DrawPolygon(Point[] points, Color color, int width) { using (var p = new Pen(color, width)) Graphics.DrawPolygon(p, points); }
        public System.Drawing.Text.TextRenderingHint TextRenderingHint { get => Graphics.TextRenderingHint; set => Graphics.TextRenderingHint = value; }
    }

    public enum ObjectState { Normal = 0, Hot = 1, Pressed = 2, Disabled = 4, Selected = 8 }
}

namespace DevExpress.Utils.Design
{
    /// <summary>Colours used to paint SVG images for a skin and state.</summary>
    public interface ISvgPaletteProvider
    {
        string SkinName { get; }
        DevExpress.Utils.Drawing.ObjectState State { get; }
    }
}

namespace DevExpress.Utils.Svg
{
    public static class SvgPaletteHelper
    {
        private sealed class Palette : DevExpress.Utils.Design.ISvgPaletteProvider
        {
            public string SkinName { get; set; }
            public DevExpress.Utils.Drawing.ObjectState State { get; set; }
        }

        /// <summary>The palette for the look-and-feel's active skin in the given state.</summary>
        public static DevExpress.Utils.Design.ISvgPaletteProvider GetSvgPalette(UserLookAndFeel lookAndFeel, DevExpress.Utils.Drawing.ObjectState state)
            => new Palette { SkinName = lookAndFeel?.ActiveSkinName ?? UserLookAndFeel.Default.SkinName, State = state };
    }
}
