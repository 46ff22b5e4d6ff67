// Stand-in for the DevExpress WinForms library (DevExpress.XtraEditors.WindowsFormsSettings), written from the project's callers.
using DevExpress.Utils;

namespace DevExpress.XtraEditors
{
    /// <summary>Application-wide painting and scaling options. The stand-in paints with GDI+ only, so it keeps the choices for callers that read them.</summary>
    public static class WindowsFormsSettings
    {
        public static bool IsDirectXPaintForced { get; private set; }
        public static void ForceDirectXPaint() => IsDirectXPaintForced = true;
        public static DefaultBoolean UseAdvancedTextEdit { get; set; }
        public static bool AllowDpiScale { get; set; } = true;
        public static DefaultBoolean AllowRoundedWindowCorners { get; set; }
        public static System.Drawing.Font DefaultFont { get; set; }
        public static bool AllowDefaultSvgImages { get; set; } = true;
    }
}
