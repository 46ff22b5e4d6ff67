// Stand-in for SpreadsheetGear (SpreadsheetGear.Drawing.Color): turns a cell colour into a System.Drawing colour.
// Only the members RenveFen calls (003 Client base WorkbookControl), written from those callers.
namespace SpreadsheetGear.Drawing
{
    public static class Color
    {
        /// <summary>The System.Drawing colour with the same alpha, red, green and blue.</summary>
        public static System.Drawing.Color GetDrawingColor(SpreadsheetGear.Color color) => System.Drawing.Color.FromArgb(color.ToArgb());
    }
}
