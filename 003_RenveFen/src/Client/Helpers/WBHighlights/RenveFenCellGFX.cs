/*
 * Draws the small coloured status glyphs that mark worksheet cells, either straight onto a cell's
 * rectangle at paint time or into cached icons and bitmaps that Init builds once. Each kind of
 * glyph has a GDI+ Graphics overload and a DevExpress GraphicsCache overload. Both overloads place
 * the glyph with GetPlacementRect or OffsetPolyToBounds and draw it through the FillRectangle,
 * DrawRectangle and DrawString helpers, using colours derived by TintColour. Init calls
 * CreateIcon, which calls CreateBitmap; that method enlarges the shared glyph size, outline width
 * and fonts, paints through the Graphics overloads onto a transparent canvas, then restores the
 * small defaults. GetIconByCellDefinition and PaintDEVXCellByCellType map a cell's type and state
 * to the matching cached icon or paint call, and every method wraps its body in the same
 * enter/leave tracing and rethrows any exception after tracing it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;
using SourceGrid;
using RenveFen.Client.Forms;
using RenveFen.Client.Helpers;
using RenveFen.Client.Properties;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities.RenveFenCells;

namespace RenveFen.Client.Helpers.WBHighlights
{
    /// <summary>
    /// Static class, so its glyph size, outline width, fonts, string format and cached images are
    /// shared by every caller in the process. CreateBitmap changes several of these values for the
    /// length of one icon draw, so any paint call made in that window draws with the enlarged size
    /// and fonts.
    /// </summary>
    public static class RenveFenCellGFX
    {
        /// <summary>
        /// One logger for the whole class. Every method asks it ShouldTrace before writing an entry
        /// or leave trace, so with tracing off each call costs only the small argument and name
        /// arrays built beforehand.
        /// </summary>
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(RenveFenCellGFX));
        /// <summary>
        /// Glyph kinds this class draws and colours. The enum shares its name with the
        /// RenveFenCellTypes enum in RenveFen.Utilities.RenveFenCells, and inside this class the
        /// short name resolves to this nested type, which is why the cell lookups further down
        /// spell the other enum out in full.
        /// </summary>
        public enum RenveFenCellTypes
        {
            Mappable,
            Mapped,
            OpeningBalance,
            ClosingBalance,
            ReconBalanced,
            ReconUnbalanced,
            CommentValid,
            CommentInvalid,
            CommentNoValidation,
            /// <summary>
            /// No glyph is painted for Blank, and GetColourSetting maps it, like the three comment
            /// kinds, to white.
            /// </summary>
            Blank
        }
        /// <summary>
        /// Size in pixels of one placed glyph and also the step between the three bottom-row slots
        /// in GetPlacementRect. CreateBitmap overwrites both values with the icon glyph size while
        /// drawing and then sets them back to literal 10s, so a change to this default must be
        /// matched there.
        /// </summary>
        private static int glyfWidth = 10;
        private static int glyfHeight = 10;
        /// <summary>
        /// Pen width of the optional glyph outline: 1 when painting cells, raised to 2 by
        /// CreateBitmap for icons and reset to 1 afterwards.
        /// </summary>
        private static int glyfOutlineWidth = 1;

        /// <summary>
        /// Family name for the first pair of label fonts. Those fonts serve only until the first
        /// CreateBitmap call, which replaces both with fonts built from system caption font
        /// families.
        /// </summary>
        private static string fontName = "smalle.fon";
        /// <summary>
        /// Factor handed to TintColour for the letter's drop shadow. At 0.6 each channel drops to
        /// 60 percent with truncation, so mappedColor (83,141,213) gives a shadow of (49,84,127).
        /// </summary>
        private static float textDropShadowTint = 0.6f;
        /// <summary>
        /// RGB fill colours of the square glyphs. The paint methods derive the outline from the
        /// same colour tinted by 0.8, and the letter shadow from it tinted by textDropShadowTint.
        /// </summary>
        private static Color mappedColor = Color.FromArgb(83, 141, 213);
        private static Color mappableColor = Color.FromArgb(32, 196, 244);
        private static Color mappedLookupColor = Color.FromArgb(255, 204, 0);
        private static Color openBalanaceColor = Color.FromArgb(153, 153, 255);
        private static Color closeBalanaceColor = Color.FromArgb(153, 51, 255);
        private static Color reconColorBalanced = Color.FromArgb(146, 208, 80);
        private static Color reconColorUnBalanced = Color.FromArgb(255, 165, 0);
        /// <summary>
        /// Base colours of the comment triangle. Before filling, the paint methods brighten them by
        /// 1.5: Color.Green (0,128,0) becomes (0,192,0) and Gray becomes (192,192,192), while pure
        /// Red stays (255,0,0) because each channel is capped at 255.
        /// </summary>
        private static Color commentValid = Color.Green;
        private static Color commentInvalid = Color.Red;
        private static Color commentNoValidationReq = Color.Gray;
        /// <summary>
        /// NoClip lets a letter spill past its 10-pixel square instead of being cut at the edge.
        /// The alignments keep the StringFormat defaults (near, near) until Init centres them in
        /// both directions, so a letter drawn before Init sits at the top-left of its box.
        /// </summary>
        private static StringFormat format = new StringFormat(StringFormatFlags.NoClip);
        /// <summary>
        /// DrawString draws the letter in the regular face and the offset shadow beneath it in the
        /// bold face. CreateBitmap swaps both fonts out, so these field values change at run time.
        /// </summary>
        private static Font labelfont = new Font(fontName, 10f, FontStyle.Regular);
        private static Font labelfontshadow = new Font(fontName, 10f, FontStyle.Bold);
        /// <summary>
        /// Right-angled triangle for the comment marker, given as offsets from a cell's top-left
        /// corner, with 8-pixel legs. The fourth point repeats the first. OffsetPolyToBounds copies
        /// only the first three, and polygon fill and draw close the shape themselves.
        /// </summary>
        private static Point[] PollyTopLeft = new Point[]
        {
            new Point(0, 0),
            new Point(8, 0),
            new Point(0, 8),
            new Point(0, 0)
        };
        /// <summary>
        /// Cached icons, all null until Init runs. Init assigns every one except BlankIcon twice,
        /// and the value that remains is the one from the second, 32-pixel pass.
        /// </summary>
        public static Icon BlankIcon;
        public static Icon MappableCellIcon;
        public static Icon MappedCellIcon;
        public static Icon OpenBalanceCellIcon;
        public static Icon CloseBalanceCellIcon;
        public static Icon ReconUnbalancedCellIcon;
        public static Icon ReconBalancedCellIcon;
        public static Icon CommentValidCellIcon;
        public static Icon CommentInValidCellIcon;
        public static Icon CommentWithNoValidionRequiredCellIcon;
        /// <summary>
        /// Init fills these from the icons of its second pass, so they have the size of those
        /// 32-pixel icons. GetImageList returns them.
        /// </summary>
        public static Bitmap MappableCellBitmap24;
        public static Bitmap MappedCellBitmap24;
        public static Bitmap OpenBalanceCellBitmap24;
        public static Bitmap CloseBalanceCellBitmap24;
        public static Bitmap ReconUnbalancedCellBitmap24;
        public static Bitmap ReconBalancedCellBitmap24;
        public static Bitmap CommentValidCellBitmap24;
        public static Bitmap CommentInValidCellBitmap24;
        public static Bitmap CommentWithNoValidionRequiredCellBitmap24;
        /// <summary>
        /// 12x12 scaled copies of the first-pass icons, each a 22-pixel glyph on a 24-pixel canvas.
        /// GetBMPList12 returns them.
        /// </summary>
        public static Bitmap MappableCellBitmap12;
        public static Bitmap MappedCellBitmap12;
        public static Bitmap OpenBalanceCellBitmap12;
        public static Bitmap CloseBalanceCellBitmap12;
        public static Bitmap ReconUnbalancedCellBitmap12;
        public static Bitmap ReconBalancedCellBitmap12;
        public static Bitmap CommentValidCellBitmap12;
        public static Bitmap CommentInValidCellBitmap12;
        public static Bitmap CommentWithNoValidionRequiredCellBitmap12;
        /// <summary>
        /// Overlay that PaintMappableCellMarkedForDelete stretches over a mapping glyph. Init
        /// fetches it from the main form by key.
        /// </summary>
        public static Bitmap RenveFenCellToBeDeleted;
        /// <summary>
        /// PaintAlertCell draws this bitmap. WarningImageIcon is an icon made from the same
        /// bitmap's handle.
        /// </summary>
        public static Bitmap WarningImage;
        public static Icon WarningImageIcon;

        /// <summary>
        /// Builds every cached icon and bitmap, and must complete before any Paint* method or list
        /// getter is used. Until then the image fields are null; in particular, PaintAlertCell
        /// needs WarningImage and the deleted marker needs RenveFenCellToBeDeleted.
        /// </summary>
        public static void Init(MainForm mainForm)
        {
            // Trace boilerplate shared by every method. Argument values and names are packed for
            // the logger, and the entry trace is written and a start timestamp taken only when
            // ShouldTrace agrees. When the entry trace is skipped, etime stays 0, so any leave
            // trace written afterwards carries a zero start time.
            object[] obj = new object[] { mainForm };
            Tuple<string, string>[] traceTags = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            long etime = 0l;
            if (logger.ShouldTrace("Init(MainForm)", traceTags, new string[] { "mainForm" }, obj))
            {
                logger.TraceEnter("Init(MainForm)", traceTags, new string[] { "mainForm" }, obj);
                etime = Stopwatch.GetTimestamp();
            }
            try
            {
                // Raised for the whole build and lowered only as the last step of the try block,
                // so the flag stays true if any step throws.
                initializing = true;
                // Centring has to be in place before any glyph is drawn, so that the letters baked
                // into the cached icons sit in the middle of their squares.
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                format.Trimming = StringTrimming.None;

                // First pass. CreateIcon passes res to CreateBitmap as the glyph size and width as
                // the canvas size, so each glyph here is 22x22 on a 24x24 transparent canvas.
                int res = 22;
                int width = 24;
                // Nine of the ten kinds are built in this pass; Blank is built only in the second
                // pass.
                MappableCellIcon = CreateIcon(RenveFenCellTypes.Mappable, res, width);
                MappedCellIcon = CreateIcon(RenveFenCellTypes.Mapped, res, width);
                OpenBalanceCellIcon = CreateIcon(RenveFenCellTypes.OpeningBalance, res, width);
                CloseBalanceCellIcon = CreateIcon(RenveFenCellTypes.ClosingBalance, res, width);
                ReconUnbalancedCellIcon = CreateIcon(RenveFenCellTypes.ReconUnbalanced, res, width);
                ReconBalancedCellIcon = CreateIcon(RenveFenCellTypes.ReconBalanced, res, width);
                CommentValidCellIcon = CreateIcon(RenveFenCellTypes.CommentValid, res, width);
                CommentInValidCellIcon = CreateIcon(RenveFenCellTypes.CommentInvalid, res, width);
                CommentWithNoValidionRequiredCellIcon = CreateIcon(RenveFenCellTypes.CommentNoValidation, res, width);
                // Fetched from the main form by the key "cross". PaintMappableCellMarkedForDelete
                // draws this bitmap, so it must be set before any cell is painted as marked for
                // delete.
                RenveFenCellToBeDeleted = mainForm.GetStandardBitmap("cross");

                // The 12-pixel bitmaps must be made at this point, while the icon fields still
                // hold the first-pass 24-pixel icons; the second pass below overwrites those
                // fields. new Bitmap(image, 12, 12) scales each 24x24 image down to 12x12.
                MappableCellBitmap12 = new Bitmap(MappableCellIcon.ToBitmap(), 12, 12);
                MappedCellBitmap12 = new Bitmap(MappedCellIcon.ToBitmap(), 12, 12);
                OpenBalanceCellBitmap12 = new Bitmap(OpenBalanceCellIcon.ToBitmap(), 12, 12);
                CloseBalanceCellBitmap12 = new Bitmap(CloseBalanceCellIcon.ToBitmap(), 12, 12);
                ReconUnbalancedCellBitmap12 = new Bitmap(ReconUnbalancedCellIcon.ToBitmap(), 12, 12);
                ReconBalancedCellBitmap12 = new Bitmap(ReconBalancedCellIcon.ToBitmap(), 12, 12);
                CommentValidCellBitmap12 = new Bitmap(CommentValidCellIcon.ToBitmap(), 12, 12);
                CommentInValidCellBitmap12 = new Bitmap(CommentInValidCellIcon.ToBitmap(), 12, 12);
                CommentWithNoValidionRequiredCellBitmap12 = new Bitmap(CommentWithNoValidionRequiredCellIcon.ToBitmap(), 12, 12);

                // Second pass: a 30-pixel glyph on a 32-pixel canvas. These icons replace the
                // first-pass ones, and they are what GetIconByCellDefinition hands out.
                res = 30;
                width = 32;
                // BlankIcon is made only at this size. CreateBitmap paints nothing for Blank, so
                // the icon is fully transparent.
                BlankIcon = CreateIcon(RenveFenCellTypes.Blank, res, width);
                MappableCellIcon = CreateIcon(RenveFenCellTypes.Mappable, res, width);
                MappedCellIcon = CreateIcon(RenveFenCellTypes.Mapped, res, width);
                OpenBalanceCellIcon = CreateIcon(RenveFenCellTypes.OpeningBalance, res, width);
                CloseBalanceCellIcon = CreateIcon(RenveFenCellTypes.ClosingBalance, res, width);
                ReconUnbalancedCellIcon = CreateIcon(RenveFenCellTypes.ReconUnbalanced, res, width);
                ReconBalancedCellIcon = CreateIcon(RenveFenCellTypes.ReconBalanced, res, width);
                CommentValidCellIcon = CreateIcon(RenveFenCellTypes.CommentValid, res, width);
                CommentInValidCellIcon = CreateIcon(RenveFenCellTypes.CommentInvalid, res, width);
                CommentWithNoValidionRequiredCellIcon = CreateIcon(RenveFenCellTypes.CommentNoValidation, res, width);

                // ToBitmap on the 32-pixel icons. The resulting bitmaps keep that size whatever
                // the field names say.
                MappableCellBitmap24 = MappableCellIcon.ToBitmap();
                MappedCellBitmap24 = MappedCellIcon.ToBitmap();
                OpenBalanceCellBitmap24 = OpenBalanceCellIcon.ToBitmap();
                CloseBalanceCellBitmap24 = CloseBalanceCellIcon.ToBitmap();
                ReconUnbalancedCellBitmap24 = ReconUnbalancedCellIcon.ToBitmap();
                ReconBalancedCellBitmap24 = ReconBalancedCellIcon.ToBitmap();
                CommentValidCellBitmap24 = CommentValidCellIcon.ToBitmap();
                CommentInValidCellBitmap24 = CommentInValidCellIcon.ToBitmap();
                CommentWithNoValidionRequiredCellBitmap24 = CommentWithNoValidionRequiredCellIcon.ToBitmap();
                // The warning image comes from the project resources. Its GDI icon handle is then
                // wrapped as WarningImageIcon.
                WarningImage = Resources.warningSmall;
                WarningImageIcon = Icon.FromHandle(WarningImage.GetHicon());
                initializing = false;
            }
            catch (Exception exception)
            {
                // On failure the exception is traced with its timing and rethrown by throw, which
                // keeps the original stack trace. Fields already assigned keep their new values
                // and the rest stay null.
                Exception ex = exception;
                object[] objArray1 = new object[] { ex };
                Tuple<string, string>[] traceTags1 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
                if (logger.ShouldTrace("Init(MainForm)", traceTags1, new string[] { "$exception" }, objArray1))
                {
                    logger.TraceLeave("Init(MainForm)", traceTags1, etime, Stopwatch.GetTimestamp(), new string[] { "$exception" }, objArray1);
                }
                throw;
            }
            // Success leave trace. Methods with no return value pass null names and values here.
            Tuple<string, string>[] traceTags2 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            if (logger.ShouldTrace("Init(MainForm)", traceTags2, null, null))
            {
                logger.TraceLeave("Init(MainForm)", traceTags2, etime, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Draws the mapping glyph in slot index of bounds. A positive MappedCount gives the darker
        /// mapped colour with the letter M; otherwise the lighter mappable colour is used with no
        /// letter. CreateBitmap and PaintDEVXCellByCellType both call this overload.
        /// </summary>
        public static void PaintMappableCell(Graphics graphics, int index, Rectangle bounds, int MappedCount)
        {
            object[] obj = new object[] { graphics, index, bounds, MappedCount };
            Tuple<string, string>[] traceTags = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            long etime = 0l;
            if (logger.ShouldTrace("PaintMappableCell(Graphics, Int32, Rectangle, Int32)", traceTags, new string[] { "graphics", "index", "bounds", "MappedCount" }, obj))
            {
                logger.TraceEnter("PaintMappableCell(Graphics, Int32, Rectangle, Int32)", traceTags, new string[] { "graphics", "index", "bounds", "MappedCount" }, obj);
                etime = Stopwatch.GetTimestamp();
            }
            try
            {
                // Unlike the other Graphics paint methods, this one moves the slot one pixel up
                // and one pixel left before drawing. For bounds (100,50,80,20) and index 0, the
                // slot (100,60,10,10) becomes (99,59,10,10). In CreateBitmap the 22-pixel glyph
                // therefore starts at (-1,-1) on its canvas.
                Rectangle rectangle = GetPlacementRect(bounds, index);
                int x = rectangle.X - 1;
                int y = rectangle.Y - 1;
                Size size = rectangle.Size;
                int width = size.Width;
                size = rectangle.Size;
                rectangle = new Rectangle(x, y, width, size.Height);
                // Zero and negative counts both take the unmapped branch.
                if (MappedCount > 0)
                {
                    FillRectangle(graphics, rectangle, mappedColor);
                    // The outline is drawn only while the public OutlineGlyphs switch is on. Its
                    // colour is the fill darkened to 80 percent: mappedColor (83,141,213) gives
                    // (66,112,170).
                    if (OutlineGlyphs)
                        DrawRectangle(graphics, rectangle, TintColour(mappedColor, 0.8f), glyfOutlineWidth);
                    // DrawString returns without drawing unless UseTextInGlyphs is on, so by
                    // default only the coloured square appears.
                    DrawString(graphics, rectangle, "M", Color.White, TintColour(mappedColor, textDropShadowTint));
                }
                else
                {
                    // The unmapped glyph is a plain coloured square with no letter, whatever
                    // UseTextInGlyphs says.
                    FillRectangle(graphics, rectangle, mappableColor);
                    if (OutlineGlyphs)
                        DrawRectangle(graphics, rectangle, TintColour(mappableColor, 0.8f), glyfOutlineWidth);
                }
            }
            catch (Exception exception)
            {
                Exception ex = exception;
                object[] objArray1 = new object[] { ex };
                Tuple<string, string>[] traceTags1 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
                if (logger.ShouldTrace("PaintMappableCell(Graphics, Int32, Rectangle, Int32)", traceTags1, new string[] { "$exception" }, objArray1))
                {
                    logger.TraceLeave("PaintMappableCell(Graphics, Int32, Rectangle, Int32)", traceTags1, etime, Stopwatch.GetTimestamp(), new string[] { "$exception" }, objArray1);
                }
                throw;
            }
            Tuple<string, string>[] traceTags2 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            if (logger.ShouldTrace("PaintMappableCell(Graphics, Int32, Rectangle, Int32)", traceTags2, null, null))
            {
                logger.TraceLeave("PaintMappableCell(Graphics, Int32, Rectangle, Int32)", traceTags2, etime, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Draws WarningImage in slot index, moved one pixel up and left in the same way as
        /// PaintMappableCell.
        /// </summary>
        public static void PaintAlertCell(Graphics graphics, int index, Rectangle bounds)
        {
            object[] obj = new object[] { graphics, index, bounds };
            Tuple<string, string>[] traceTags = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            long etime = 0l;
            if (logger.ShouldTrace("PaintAlertCell(Graphics, Int32, Rectangle)", traceTags, new string[] { "graphics", "index", "bounds" }, obj))
            {
                logger.TraceEnter("PaintAlertCell(Graphics, Int32, Rectangle)", traceTags, new string[] { "graphics", "index", "bounds" }, obj);
                etime = Stopwatch.GetTimestamp();
            }
            try
            {
                Rectangle rectangle = GetPlacementRect(bounds, index);
                int x = rectangle.X - 1;
                int y = rectangle.Y - 1;
                Size size = rectangle.Size;
                int width = size.Width;
                size = rectangle.Size;
                rectangle = new Rectangle(x, y, width, size.Height);
                // DrawImage stretches the warning bitmap to fit the 10x10 slot, whatever the
                // bitmap's native size.
                graphics.DrawImage(WarningImage, rectangle);
            }
            catch (Exception exception)
            {
                Exception ex = exception;
                object[] objArray1 = new object[] { ex };
                Tuple<string, string>[] traceTags1 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
                if (logger.ShouldTrace("PaintAlertCell(Graphics, Int32, Rectangle)", traceTags1, new string[] { "$exception" }, objArray1))
                {
                    logger.TraceLeave("PaintAlertCell(Graphics, Int32, Rectangle)", traceTags1, etime, Stopwatch.GetTimestamp(), new string[] { "$exception" }, objArray1);
                }
                throw;
            }
            Tuple<string, string>[] traceTags2 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            if (logger.ShouldTrace("PaintAlertCell(Graphics, Int32, Rectangle)", traceTags2, null, null))
            {
                logger.TraceLeave("PaintAlertCell(Graphics, Int32, Rectangle)", traceTags2, etime, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Fills slot index with the opening-balance colour, outlines it when OutlineGlyphs is on,
        /// and marks it with the letter O. The slot is used exactly as GetPlacementRect returns it,
        /// with no one-pixel shift.
        /// </summary>
        public static void PaintOpenBalanceCell(Graphics graphics, int index, Rectangle bounds)
        {
            object[] obj = new object[] { graphics, index, bounds };
            Tuple<string, string>[] traceTags = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            long etime = 0l;
            if (logger.ShouldTrace("PaintOpenBalanceCell(Graphics, Int32, Rectangle)", traceTags, new string[] { "graphics", "index", "bounds" }, obj))
            {
                logger.TraceEnter("PaintOpenBalanceCell(Graphics, Int32, Rectangle)", traceTags, new string[] { "graphics", "index", "bounds" }, obj);
                etime = Stopwatch.GetTimestamp();
            }
            try
            {
                Rectangle rectangle = GetPlacementRect(bounds, index);
                FillRectangle(graphics, rectangle, openBalanaceColor);
                if (OutlineGlyphs)
                    DrawRectangle(graphics, rectangle, TintColour(openBalanaceColor, 0.8f), glyfOutlineWidth);
                DrawString(graphics, rectangle, "O", Color.White, TintColour(openBalanaceColor, textDropShadowTint));
            }
            catch (Exception exception)
            {
                Exception ex = exception;
                object[] objArray1 = new object[] { ex };
                Tuple<string, string>[] traceTags1 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
                if (logger.ShouldTrace("PaintOpenBalanceCell(Graphics, Int32, Rectangle)", traceTags1, new string[] { "$exception" }, objArray1))
                {
                    logger.TraceLeave("PaintOpenBalanceCell(Graphics, Int32, Rectangle)", traceTags1, etime, Stopwatch.GetTimestamp(), new string[] { "$exception" }, objArray1);
                }
                throw;
            }
            Tuple<string, string>[] traceTags2 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            if (logger.ShouldTrace("PaintOpenBalanceCell(Graphics, Int32, Rectangle)", traceTags2, null, null))
            {
                logger.TraceLeave("PaintOpenBalanceCell(Graphics, Int32, Rectangle)", traceTags2, etime, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Same steps as PaintOpenBalanceCell, using the closing-balance colour and the letter C.
        /// </summary>
        public static void PaintCloseBalanceCell(Graphics graphics, int index, Rectangle bounds)
        {
            object[] obj = new object[] { graphics, index, bounds };
            Tuple<string, string>[] traceTags = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            long etime = 0l;
            if (logger.ShouldTrace("PaintCloseBalanceCell(Graphics, Int32, Rectangle)", traceTags, new string[] { "graphics", "index", "bounds" }, obj))
            {
                logger.TraceEnter("PaintCloseBalanceCell(Graphics, Int32, Rectangle)", traceTags, new string[] { "graphics", "index", "bounds" }, obj);
                etime = Stopwatch.GetTimestamp();
            }
            try
            {
                Rectangle rectangle = GetPlacementRect(bounds, index);
                FillRectangle(graphics, rectangle, closeBalanaceColor);
                if (OutlineGlyphs)
                    DrawRectangle(graphics, rectangle, TintColour(closeBalanaceColor, 0.8f), glyfOutlineWidth);
                DrawString(graphics, rectangle, "C", Color.White, TintColour(closeBalanaceColor, textDropShadowTint));
            }
            catch (Exception exception)
            {
                Exception ex = exception;
                object[] objArray1 = new object[] { ex };
                Tuple<string, string>[] traceTags1 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
                if (logger.ShouldTrace("PaintCloseBalanceCell(Graphics, Int32, Rectangle)", traceTags1, new string[] { "$exception" }, objArray1))
                {
                    logger.TraceLeave("PaintCloseBalanceCell(Graphics, Int32, Rectangle)", traceTags1, etime, Stopwatch.GetTimestamp(), new string[] { "$exception" }, objArray1);
                }
                throw;
            }
            Tuple<string, string>[] traceTags2 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            if (logger.ShouldTrace("PaintCloseBalanceCell(Graphics, Int32, Rectangle)", traceTags2, null, null))
            {
                logger.TraceLeave("PaintCloseBalanceCell(Graphics, Int32, Rectangle)", traceTags2, etime, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Covers both reconciliation states in one method. balanced chooses reconColorBalanced and
        /// false chooses reconColorUnBalanced, and the outline and shadow are both tinted from
        /// whichever colour was chosen.
        /// </summary>
        public static void PaintReconCell(Graphics graphics, int index, Rectangle bounds, bool balanced)
        {
            object[] obj = new object[] { graphics, index, bounds, balanced };
            Tuple<string, string>[] traceTags = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            long etime = 0l;
            if (logger.ShouldTrace("PaintReconCell(Graphics, Int32, Rectangle, Boolean)", traceTags, new string[] { "graphics", "index", "bounds", "balanced" }, obj))
            {
                logger.TraceEnter("PaintReconCell(Graphics, Int32, Rectangle, Boolean)", traceTags, new string[] { "graphics", "index", "bounds", "balanced" }, obj);
                etime = Stopwatch.GetTimestamp();
            }
            try
            {
                Rectangle rectangle = GetPlacementRect(bounds, index);
                // Starts with the balanced colour and switches only when balanced is false.
                Color color = reconColorBalanced;
                if (!balanced)
                {
                    color = reconColorUnBalanced;
                }
                FillRectangle(graphics, rectangle, color);
                if (OutlineGlyphs)
                    DrawRectangle(graphics, rectangle, TintColour(color, 0.8f), glyfOutlineWidth);
                // Both states carry the letter R, so colour alone tells them apart.
                DrawString(graphics, rectangle, "R", Color.White, TintColour(color, textDropShadowTint));
            }
            catch (Exception exception)
            {
                Exception ex = exception;
                object[] objArray1 = new object[] { ex };
                Tuple<string, string>[] traceTags1 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
                if (logger.ShouldTrace("PaintReconCell(Graphics, Int32, Rectangle, Boolean)", traceTags1, new string[] { "$exception" }, objArray1))
                {
                    logger.TraceLeave("PaintReconCell(Graphics, Int32, Rectangle, Boolean)", traceTags1, etime, Stopwatch.GetTimestamp(), new string[] { "$exception" }, objArray1);
                }
                throw;
            }
            Tuple<string, string>[] traceTags2 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            if (logger.ShouldTrace("PaintReconCell(Graphics, Int32, Rectangle, Boolean)", traceTags2, null, null))
            {
                logger.TraceLeave("PaintReconCell(Graphics, Int32, Rectangle, Boolean)", traceTags2, etime, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Draws the comment marker, the small triangle at the top-left corner of bounds. The
        /// method takes no slot index, so the marker never moves with the bottom-row slot
        /// positions.
        /// </summary>
        public static void PaintCommentCell(Graphics graphics, Rectangle bounds, bool valid, bool RequiresValidation)
        {
            object[] obj = new object[] { graphics, bounds, valid, RequiresValidation };
            Tuple<string, string>[] traceTags = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            long etime = 0l;
            if (logger.ShouldTrace("PaintCommentCell(Graphics, Rectangle, Boolean, Boolean)", traceTags, new string[] { "graphics", "bounds", "valid", "RequiresValidation" }, obj))
            {
                logger.TraceEnter("PaintCommentCell(Graphics, Rectangle, Boolean, Boolean)", traceTags, new string[] { "graphics", "bounds", "valid", "RequiresValidation" }, obj);
                etime = Stopwatch.GetTimestamp();
            }
            try
            {
                // Triangle corners in cell coordinates: bounds with its corner at (100,50) gives
                // (100,50), (108,50) and (100,58).
                Point[] points = OffsetPolyToBounds(bounds);
                SolidBrush solidBrush;
                // RequiresValidation is tested first, and valid matters only when validation is
                // required. A comment that needs no validation is grey whatever valid says.
                if (RequiresValidation)
                {
                    if (!valid)
                    {
                        solidBrush = new SolidBrush(TintColour(commentInvalid, 1.5f));
                        graphics.FillPolygon(solidBrush, points);
                    }
                    else
                    {
                        solidBrush = new SolidBrush(TintColour(commentValid, 1.5f));
                        graphics.FillPolygon(solidBrush, points);
                    }
                }
                else
                {
                    solidBrush = new SolidBrush(TintColour(commentNoValidationReq, 1.5f));
                    graphics.FillPolygon(solidBrush, points);
                }
                // The outline colour comes from the chosen fill, darkened to 80 percent. The
                // brightened green (0,192,0) therefore gets an outline of (0,153,0).
                Pen pen = new Pen(TintColour(solidBrush.Color, 0.8f), 1f);
                graphics.DrawPolygon(pen, points);
                // The pen and brush are created on every call and disposed here once both shapes
                // are drawn.
                pen.Dispose();
                solidBrush.Dispose();
            }
            catch (Exception exception)
            {
                Exception ex = exception;
                object[] objArray1 = new object[] { ex };
                Tuple<string, string>[] traceTags1 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
                if (logger.ShouldTrace("PaintCommentCell(Graphics, Rectangle, Boolean, Boolean)", traceTags1, new string[] { "$exception" }, objArray1))
                {
                    logger.TraceLeave("PaintCommentCell(Graphics, Rectangle, Boolean, Boolean)", traceTags1, etime, Stopwatch.GetTimestamp(), new string[] { "$exception" }, objArray1);
                }
                throw;
            }
            Tuple<string, string>[] traceTags2 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            if (logger.ShouldTrace("PaintCommentCell(Graphics, Rectangle, Boolean, Boolean)", traceTags2, null, null))
            {
                logger.TraceLeave("PaintCommentCell(Graphics, Rectangle, Boolean, Boolean)", traceTags2, etime, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// GraphicsCache overload of the mapping glyph. It uses the same colours and branches as
        /// the Graphics version, but draws in the slot exactly as GetPlacementRect returns it,
        /// without the one-pixel shift.
        /// </summary>
        public static void PaintMappableCell(GraphicsCache graphics, int index, Rectangle bounds, int MappedCount)
        {
            object[] obj = new object[] { graphics, index, bounds, MappedCount };
            Tuple<string, string>[] traceTags = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            long etime = 0l;
            if (logger.ShouldTrace("PaintMappableCell(GraphicsCache, Int32, Rectangle, Int32)", traceTags, new string[] { "graphics", "index", "bounds", "MappedCount" }, obj))
            {
                logger.TraceEnter("PaintMappableCell(GraphicsCache, Int32, Rectangle, Int32)", traceTags, new string[] { "graphics", "index", "bounds", "MappedCount" }, obj);
                etime = Stopwatch.GetTimestamp();
            }
            try
            {
                // For bounds (100,50,80,20) and index 2 this gives (120,60,10,10).
                Rectangle rectangle = GetPlacementRect(bounds, index);
                if (MappedCount > 0)
                {
                    // A positive MappedCount gives the darker fill plus the M letter; zero or less
                    // gives the lighter fill only.
                    FillRectangle(graphics, rectangle, mappedColor);
                    if (OutlineGlyphs)
                        DrawRectangle(graphics, rectangle, TintColour(mappedColor, 0.8f), glyfOutlineWidth);
                    DrawString(graphics, rectangle, "M", Color.White, TintColour(mappedColor, textDropShadowTint));
                }
                else
                {
                    FillRectangle(graphics, rectangle, mappableColor);
                    if (OutlineGlyphs)
                        DrawRectangle(graphics, rectangle, TintColour(mappableColor, 0.8f), glyfOutlineWidth);
                }
            }
            catch (Exception exception)
            {
                Exception ex = exception;
                object[] objArray1 = new object[] { ex };
                Tuple<string, string>[] traceTags1 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
                if (logger.ShouldTrace("PaintMappableCell(GraphicsCache, Int32, Rectangle, Int32)", traceTags1, new string[] { "$exception" }, objArray1))
                {
                    logger.TraceLeave("PaintMappableCell(GraphicsCache, Int32, Rectangle, Int32)", traceTags1, etime, Stopwatch.GetTimestamp(), new string[] { "$exception" }, objArray1);
                }
                throw;
            }
            Tuple<string, string>[] traceTags2 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            if (logger.ShouldTrace("PaintMappableCell(GraphicsCache, Int32, Rectangle, Int32)", traceTags2, null, null))
            {
                logger.TraceLeave("PaintMappableCell(GraphicsCache, Int32, Rectangle, Int32)", traceTags2, etime, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Draws the mapping glyph as the GraphicsCache PaintMappableCell does, then draws the
        /// RenveFenCellToBeDeleted bitmap over the same 10x10 slot.
        /// </summary>
        public static void PaintMappableCellMarkedForDelete(GraphicsCache graphics, int index, Rectangle bounds, int MappedCount)
        {
            object[] obj = new object[] { graphics, index, bounds, MappedCount };
            Tuple<string, string>[] traceTags = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            long etime = 0l;
            if (logger.ShouldTrace("PaintMappableCellMarkedForDelete(GraphicsCache, Int32, Rectangle, Int32)", traceTags, new string[] { "graphics", "index", "bounds", "MappedCount" }, obj))
            {
                logger.TraceEnter("PaintMappableCellMarkedForDelete(GraphicsCache, Int32, Rectangle, Int32)", traceTags, new string[] { "graphics", "index", "bounds", "MappedCount" }, obj);
                etime = Stopwatch.GetTimestamp();
            }
            try
            {
                // The fill, outline and overlay all use this slot.
                Rectangle rectangle = GetPlacementRect(bounds, index);
                Rectangle rectangle2 = GetPlacementRectOversize(bounds, index);
                if (MappedCount > 0)
                {
                    FillRectangle(graphics, rectangle, mappedColor);
                    if (OutlineGlyphs)
                        DrawRectangle(graphics, rectangle, TintColour(mappedColor, 0.8f), glyfOutlineWidth);
                    DrawString(graphics, rectangle, "M", Color.White, TintColour(mappedColor, textDropShadowTint));
                    // The overlay is drawn last so that it sits above the fill, the outline and
                    // the letter.
                    graphics.DrawImage(RenveFenCellToBeDeleted, rectangle);
                }
                else
                {
                    FillRectangle(graphics, rectangle, mappableColor);
                    if (OutlineGlyphs)
                        DrawRectangle(graphics, rectangle, TintColour(mappableColor, 0.8f), glyfOutlineWidth);
                    // The unmapped branch gets the same overlay, so a marked cell shows the marker
                    // whatever its mapping count.
                    graphics.DrawImage(RenveFenCellToBeDeleted, rectangle);
                }
            }
            catch (Exception exception)
            {
                Exception ex = exception;
                object[] objArray1 = new object[] { ex };
                Tuple<string, string>[] traceTags1 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
                if (logger.ShouldTrace("PaintMappableCellMarkedForDelete(GraphicsCache, Int32, Rectangle, Int32)", traceTags1, new string[] { "$exception" }, objArray1))
                {
                    logger.TraceLeave("PaintMappableCellMarkedForDelete(GraphicsCache, Int32, Rectangle, Int32)", traceTags1, etime, Stopwatch.GetTimestamp(), new string[] { "$exception" }, objArray1);
                }
                throw;
            }
            Tuple<string, string>[] traceTags2 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            if (logger.ShouldTrace("PaintMappableCellMarkedForDelete(GraphicsCache, Int32, Rectangle, Int32)", traceTags2, null, null))
            {
                logger.TraceLeave("PaintMappableCellMarkedForDelete(GraphicsCache, Int32, Rectangle, Int32)", traceTags2, etime, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// GraphicsCache overload of PaintOpenBalanceCell, with the same slot, colours and letter.
        /// </summary>
        public static void PaintOpenBalanceCell(GraphicsCache graphics, int index, Rectangle bounds)
        {
            object[] obj = new object[] { graphics, index, bounds };
            Tuple<string, string>[] traceTags = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            long etime = 0l;
            if (logger.ShouldTrace("PaintOpenBalanceCell(GraphicsCache, Int32, Rectangle)", traceTags, new string[] { "graphics", "index", "bounds" }, obj))
            {
                logger.TraceEnter("PaintOpenBalanceCell(GraphicsCache, Int32, Rectangle)", traceTags, new string[] { "graphics", "index", "bounds" }, obj);
                etime = Stopwatch.GetTimestamp();
            }
            try
            {
                Rectangle rectangle = GetPlacementRect(bounds, index);
                FillRectangle(graphics, rectangle, openBalanaceColor);
                if (OutlineGlyphs)
                    DrawRectangle(graphics, rectangle, TintColour(openBalanaceColor, 0.8f), glyfOutlineWidth);
                DrawString(graphics, rectangle, "O", Color.White, TintColour(openBalanaceColor, textDropShadowTint));
            }
            catch (Exception exception)
            {
                Exception ex = exception;
                object[] objArray1 = new object[] { ex };
                Tuple<string, string>[] traceTags1 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
                if (logger.ShouldTrace("PaintOpenBalanceCell(GraphicsCache, Int32, Rectangle)", traceTags1, new string[] { "$exception" }, objArray1))
                {
                    logger.TraceLeave("PaintOpenBalanceCell(GraphicsCache, Int32, Rectangle)", traceTags1, etime, Stopwatch.GetTimestamp(), new string[] { "$exception" }, objArray1);
                }
                throw;
            }
            Tuple<string, string>[] traceTags2 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            if (logger.ShouldTrace("PaintOpenBalanceCell(GraphicsCache, Int32, Rectangle)", traceTags2, null, null))
            {
                logger.TraceLeave("PaintOpenBalanceCell(GraphicsCache, Int32, Rectangle)", traceTags2, etime, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// GraphicsCache overload of PaintCloseBalanceCell, with the same slot, colours and letter.
        /// </summary>
        public static void PaintCloseBalanceCell(GraphicsCache graphics, int index, Rectangle bounds)
        {
            object[] obj = new object[] { graphics, index, bounds };
            Tuple<string, string>[] traceTags = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            long etime = 0l;
            if (logger.ShouldTrace("PaintCloseBalanceCell(GraphicsCache, Int32, Rectangle)", traceTags, new string[] { "graphics", "index", "bounds" }, obj))
            {
                logger.TraceEnter("PaintCloseBalanceCell(GraphicsCache, Int32, Rectangle)", traceTags, new string[] { "graphics", "index", "bounds" }, obj);
                etime = Stopwatch.GetTimestamp();
            }
            try
            {
                Rectangle rectangle = GetPlacementRect(bounds, index);
                FillRectangle(graphics, rectangle, closeBalanaceColor);
                if (OutlineGlyphs)
                    DrawRectangle(graphics, rectangle, TintColour(closeBalanaceColor, 0.8f), glyfOutlineWidth);
                DrawString(graphics, rectangle, "C", Color.White, TintColour(closeBalanaceColor, textDropShadowTint));
            }
            catch (Exception exception)
            {
                Exception ex = exception;
                object[] objArray1 = new object[] { ex };
                Tuple<string, string>[] traceTags1 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
                if (logger.ShouldTrace("PaintCloseBalanceCell(GraphicsCache, Int32, Rectangle)", traceTags1, new string[] { "$exception" }, objArray1))
                {
                    logger.TraceLeave("PaintCloseBalanceCell(GraphicsCache, Int32, Rectangle)", traceTags1, etime, Stopwatch.GetTimestamp(), new string[] { "$exception" }, objArray1);
                }
                throw;
            }
            Tuple<string, string>[] traceTags2 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            if (logger.ShouldTrace("PaintCloseBalanceCell(GraphicsCache, Int32, Rectangle)", traceTags2, null, null))
            {
                logger.TraceLeave("PaintCloseBalanceCell(GraphicsCache, Int32, Rectangle)", traceTags2, etime, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// GraphicsCache overload of PaintReconCell. The balanced flag selects the colour in the
        /// same way.
        /// </summary>
        public static void PaintReconCell(GraphicsCache graphics, int index, Rectangle bounds, bool balanced)
        {
            object[] obj = new object[] { graphics, index, bounds, balanced };
            Tuple<string, string>[] traceTags = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            long etime = 0l;
            if (logger.ShouldTrace("PaintReconCell(GraphicsCache, Int32, Rectangle, Boolean)", traceTags, new string[] { "graphics", "index", "bounds", "balanced" }, obj))
            {
                logger.TraceEnter("PaintReconCell(GraphicsCache, Int32, Rectangle, Boolean)", traceTags, new string[] { "graphics", "index", "bounds", "balanced" }, obj);
                etime = Stopwatch.GetTimestamp();
            }
            try
            {
                Rectangle rectangle = GetPlacementRect(bounds, index);
                Color color = reconColorBalanced;
                if (!balanced)
                {
                    color = reconColorUnBalanced;
                }
                FillRectangle(graphics, rectangle, color);
                if (OutlineGlyphs)
                    DrawRectangle(graphics, rectangle, TintColour(color, 0.8f), glyfOutlineWidth);
                DrawString(graphics, rectangle, "R", Color.White, TintColour(color, textDropShadowTint));
            }
            catch (Exception exception)
            {
                Exception ex = exception;
                object[] objArray1 = new object[] { ex };
                Tuple<string, string>[] traceTags1 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
                if (logger.ShouldTrace("PaintReconCell(GraphicsCache, Int32, Rectangle, Boolean)", traceTags1, new string[] { "$exception" }, objArray1))
                {
                    logger.TraceLeave("PaintReconCell(GraphicsCache, Int32, Rectangle, Boolean)", traceTags1, etime, Stopwatch.GetTimestamp(), new string[] { "$exception" }, objArray1);
                }
                throw;
            }
            Tuple<string, string>[] traceTags2 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            if (logger.ShouldTrace("PaintReconCell(GraphicsCache, Int32, Rectangle, Boolean)", traceTags2, null, null))
            {
                logger.TraceLeave("PaintReconCell(GraphicsCache, Int32, Rectangle, Boolean)", traceTags2, etime, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Uses the same triangle and the same fill choice as the Graphics version. The outline,
        /// though, is tinted from the plain base colours rather than from the brightened fill:
        /// Color.Green (0,128,0) gives (0,102,0), Color.Red gives (204,0,0) and Gray gives
        /// (102,102,102).
        /// </summary>
        public static void PaintCommentCell(GraphicsCache graphics, Rectangle bounds, bool valid, bool RequiresValidation)
        {
            object[] obj = new object[] { graphics, bounds, valid, RequiresValidation };
            Tuple<string, string>[] traceTags = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            long etime = 0l;
            if (logger.ShouldTrace("PaintCommentCell(GraphicsCache, Rectangle, Boolean, Boolean)", traceTags, new string[] { "graphics", "bounds", "valid", "RequiresValidation" }, obj))
            {
                logger.TraceEnter("PaintCommentCell(GraphicsCache, Rectangle, Boolean, Boolean)", traceTags, new string[] { "graphics", "bounds", "valid", "RequiresValidation" }, obj);
                etime = Stopwatch.GetTimestamp();
            }
            try
            {
                Point[] points = OffsetPolyToBounds(bounds);
                // Every branch below overwrites this initial value.
                Color c = Color.Red;

                // As in the Graphics version, valid is consulted only when RequiresValidation is
                // true.
                if (RequiresValidation)
                {
                    if (!valid)
                    {
                        graphics.FillPolygon(points, TintColour(commentInvalid, 1.5f));
                        c = TintColour(Color.Red, 0.8f);
                    }
                    else
                    {
                        graphics.FillPolygon(points, TintColour(commentValid, 1.5f));
                        c = TintColour(Color.Green, 0.8f);
                    }
                }
                else
                {
                    graphics.FillPolygon(points, TintColour(commentNoValidationReq, 1.5f));
                    c = TintColour(Color.Gray, 0.8f);
                }
                // The cache is handed colours and a width directly, so no Pen or SolidBrush is
                // created here.
                graphics.DrawPolygon(points, c, 1);
            }
            catch (Exception exception)
            {
                Exception ex = exception;
                object[] objArray1 = new object[] { ex };
                Tuple<string, string>[] traceTags1 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
                if (logger.ShouldTrace("PaintCommentCell(GraphicsCache, Rectangle, Boolean, Boolean)", traceTags1, new string[] { "$exception" }, objArray1))
                {
                    logger.TraceLeave("PaintCommentCell(GraphicsCache, Rectangle, Boolean, Boolean)", traceTags1, etime, Stopwatch.GetTimestamp(), new string[] { "$exception" }, objArray1);
                }
                throw;
            }
            Tuple<string, string>[] traceTags2 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            if (logger.ShouldTrace("PaintCommentCell(GraphicsCache, Rectangle, Boolean, Boolean)", traceTags2, null, null))
            {
                logger.TraceLeave("PaintCommentCell(GraphicsCache, Rectangle, Boolean, Boolean)", traceTags2, etime, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Moves the PollyTopLeft triangle to the top-left of bounds by adding bounds.Left and
        /// bounds.Top to each of its first three points. The width and height of bounds play no
        /// part, so the triangle has 8-pixel legs at every cell size, including the 22 and 30 pixel
        /// icon glyphs.
        /// </summary>
        private static Point[] OffsetPolyToBounds(Rectangle bounds)
        {
            object[] obj = new object[] { bounds };
            Tuple<string, string>[] traceTags = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
            long etime = 0l;
            if (logger.ShouldTrace("OffsetPolyToBounds(Rectangle)", traceTags, new string[] { "bounds" }, obj))
            {
                logger.TraceEnter("OffsetPolyToBounds(Rectangle)", traceTags, new string[] { "bounds" }, obj);
                etime = Stopwatch.GetTimestamp();
            }
            Point[] point;
            try
            {
                // A fresh array is built on each call, so every caller gets its own points and
                // PollyTopLeft itself is never changed.
                Point[] point3 = new Point[] { new Point(), new Point(), new Point() };
                point3[0].X = bounds.Left + PollyTopLeft[0].X;
                point3[0].Y = bounds.Top + PollyTopLeft[0].Y;
                point3[1].X = bounds.Left + PollyTopLeft[1].X;
                point3[1].Y = bounds.Top + PollyTopLeft[1].Y;
                point3[2].X = bounds.Left + PollyTopLeft[2].X;
                point3[2].Y = bounds.Top + PollyTopLeft[2].Y;
                point = point3;
            }
            catch (Exception exception)
            {
                Exception ex = exception;
                object[] objArray1 = new object[] { ex };
                Tuple<string, string>[] traceTags1 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
                if (logger.ShouldTrace("OffsetPolyToBounds(Rectangle)", traceTags1, new string[] { "$exception" }, objArray1))
                {
                    logger.TraceLeave("OffsetPolyToBounds(Rectangle)", traceTags1, etime, Stopwatch.GetTimestamp(), new string[] { "$exception" }, objArray1);
                }
                throw;
            }
            // Methods that return a value trace the result under a single null name.
            object[] objArray2 = new object[] { point };
            Tuple<string, string>[] traceTags2 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
            if (logger.ShouldTrace("OffsetPolyToBounds(Rectangle)", traceTags2, new string[] { null }, objArray2))
            {
                logger.TraceLeave("OffsetPolyToBounds(Rectangle)", traceTags2, etime, Stopwatch.GetTimestamp(), new string[] { null }, objArray2);
            }
            return point;
        }

        /// <summary>
        /// Picks one of three glyph-sized slots along the bottom edge of bounds, from left to
        /// right. Slot n starts glyfWidth times n pixels from the left edge and ends on the bottom
        /// edge. With glyfWidth 10 and bounds (100,50,80,20), index 1 gives (110,60,10,10) and
        /// index 2 gives (120,60,10,10).
        /// </summary>
        private static Rectangle GetPlacementRect(Rectangle bounds, int index)
        {
            object[] obj = new object[] { bounds, index };
            Tuple<string, string>[] traceTags = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
            long etime = 0l;
            if (logger.ShouldTrace("GetPlacementRect(Rectangle, Int32)", traceTags, new string[] { "bounds", "index" }, obj))
            {
                logger.TraceEnter("GetPlacementRect(Rectangle, Int32)", traceTags, new string[] { "bounds", "index" }, obj);
                etime = Stopwatch.GetTimestamp();
            }
            Rectangle rectangle;
            try
            {
                // Any index other than 0, 1 or 2 falls through the switch and returns bounds
                // unchanged, so the glyph then fills the whole cell.
                rectangle = bounds;
                // Both offsets are zero, so slots sit flush against the left and bottom edges.
                int num = 0;
                int num2 = 0;
                switch (index)
                {
                    case 0:
                        // Slot 0. CreateBitmap also uses this slot: its bounds are exactly one
                        // glyph in size, so the slot equals bounds.
                        rectangle = new Rectangle(bounds.Left + num, bounds.Bottom - glyfHeight - num2, glyfWidth, glyfHeight);
                        break;
                    case 1:
                        rectangle = new Rectangle(bounds.Left + glyfWidth + num, bounds.Bottom - glyfHeight - num2, glyfWidth, glyfHeight);
                        break;
                    case 2:
                        rectangle = new Rectangle(bounds.Left + glyfWidth * 2 + num, bounds.Bottom - glyfHeight - num2, glyfWidth, glyfHeight);
                        break;
                }
            }
            catch (Exception exception)
            {
                Exception ex = exception;
                object[] objArray1 = new object[] { ex };
                Tuple<string, string>[] traceTags1 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
                if (logger.ShouldTrace("GetPlacementRect(Rectangle, Int32)", traceTags1, new string[] { "$exception" }, objArray1))
                {
                    logger.TraceLeave("GetPlacementRect(Rectangle, Int32)", traceTags1, etime, Stopwatch.GetTimestamp(), new string[] { "$exception" }, objArray1);
                }
                throw;
            }
            object[] objArray2 = new object[] { rectangle };
            Tuple<string, string>[] traceTags2 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
            if (logger.ShouldTrace("GetPlacementRect(Rectangle, Int32)", traceTags2, new string[] { null }, objArray2))
            {
                logger.TraceLeave("GetPlacementRect(Rectangle, Int32)", traceTags2, etime, Stopwatch.GetTimestamp(), new string[] { null }, objArray2);
            }
            return rectangle;
        }

        /// <summary>
        /// Returns the same three slots as GetPlacementRect, grown by 2 pixels toward the top and
        /// left while the right and bottom edges stay put. For bounds (100,50,80,20) and index 0
        /// the result is (98,58,12,12), where GetPlacementRect gives (100,60,10,10).
        /// </summary>
        private static Rectangle GetPlacementRectOversize(Rectangle bounds, int index)
        {
            object[] obj = new object[] { bounds, index };
            Tuple<string, string>[] traceTags = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
            long etime = 0l;
            if (logger.ShouldTrace("GetPlacementRectOversize(Rectangle, Int32)", traceTags, new string[] { "bounds", "index" }, obj))
            {
                logger.TraceEnter("GetPlacementRectOversize(Rectangle, Int32)", traceTags, new string[] { "bounds", "index" }, obj);
                etime = Stopwatch.GetTimestamp();
            }
            Rectangle rectangle;
            try
            {
                // As in GetPlacementRect, an out-of-range index returns bounds unchanged.
                rectangle = bounds;
                // Negative x and y offsets with matching size increases leave the right and bottom
                // edges where the normal slot has them.
                int num = -2;
                int num2 = -2;
                int num3 = 2;
                int num4 = 2;
                switch (index)
                {
                    case 0:
                        rectangle = new Rectangle(bounds.Left + num, bounds.Bottom - glyfHeight + num2, glyfWidth + num3, glyfHeight + num4);
                        break;
                    case 1:
                        rectangle = new Rectangle(bounds.Left + glyfWidth + num, bounds.Bottom - glyfHeight + num2, glyfWidth + num3, glyfHeight + num4);
                        break;
                    case 2:
                        rectangle = new Rectangle(bounds.Left + glyfWidth * 2 + num, bounds.Bottom - glyfHeight + num2, glyfWidth + num3, glyfHeight + num4);
                        break;
                }
            }
            catch (Exception exception)
            {
                Exception ex = exception;
                object[] objArray1 = new object[] { ex };
                Tuple<string, string>[] traceTags1 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
                if (logger.ShouldTrace("GetPlacementRectOversize(Rectangle, Int32)", traceTags1, new string[] { "$exception" }, objArray1))
                {
                    logger.TraceLeave("GetPlacementRectOversize(Rectangle, Int32)", traceTags1, etime, Stopwatch.GetTimestamp(), new string[] { "$exception" }, objArray1);
                }
                throw;
            }
            object[] objArray2 = new object[] { rectangle };
            Tuple<string, string>[] traceTags2 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
            if (logger.ShouldTrace("GetPlacementRectOversize(Rectangle, Int32)", traceTags2, new string[] { null }, objArray2))
            {
                logger.TraceLeave("GetPlacementRectOversize(Rectangle, Int32)", traceTags2, etime, Stopwatch.GetTimestamp(), new string[] { null }, objArray2);
            }
            return rectangle;
        }

        /// <summary>
        /// Fills with a solid brush that is created and disposed on every call. Being private, it
        /// serves only the Graphics paint methods.
        /// </summary>
        private static void FillRectangle(Graphics graphics, Rectangle rectangle, Color color)
        {
            object[] obj = new object[] { graphics, rectangle, color };
            Tuple<string, string>[] traceTags = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
            long etime = 0l;
            if (logger.ShouldTrace("FillRectangle(Graphics, Rectangle, Color)", traceTags, new string[] { "graphics", "rectangle", "color" }, obj))
            {
                logger.TraceEnter("FillRectangle(Graphics, Rectangle, Color)", traceTags, new string[] { "graphics", "rectangle", "color" }, obj);
                etime = Stopwatch.GetTimestamp();
            }
            try
            {
                SolidBrush solidBrush = new SolidBrush(color);
                graphics.FillRectangle(solidBrush, rectangle);
                solidBrush.Dispose();
            }
            catch (Exception exception)
            {
                Exception ex = exception;
                object[] objArray1 = new object[] { ex };
                Tuple<string, string>[] traceTags1 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
                if (logger.ShouldTrace("FillRectangle(Graphics, Rectangle, Color)", traceTags1, new string[] { "$exception" }, objArray1))
                {
                    logger.TraceLeave("FillRectangle(Graphics, Rectangle, Color)", traceTags1, etime, Stopwatch.GetTimestamp(), new string[] { "$exception" }, objArray1);
                }
                throw;
            }
            Tuple<string, string>[] traceTags2 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
            if (logger.ShouldTrace("FillRectangle(Graphics, Rectangle, Color)", traceTags2, null, null))
            {
                logger.TraceLeave("FillRectangle(Graphics, Rectangle, Color)", traceTags2, etime, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Public GraphicsCache counterpart. It is traced at level 1, where the private helpers use
        /// level 2.
        /// </summary>
        public static void FillRectangle(GraphicsCache graphics, Rectangle rectangle, Color color)
        {
            object[] obj = new object[] { graphics, rectangle, color };
            Tuple<string, string>[] traceTags = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            long etime = 0l;
            if (logger.ShouldTrace("FillRectangle(GraphicsCache, Rectangle, Color)", traceTags, new string[] { "graphics", "rectangle", "color" }, obj))
            {
                logger.TraceEnter("FillRectangle(GraphicsCache, Rectangle, Color)", traceTags, new string[] { "graphics", "rectangle", "color" }, obj);
                etime = Stopwatch.GetTimestamp();
            }
            try
            {
                SolidBrush solidBrush = new SolidBrush(color);
                graphics.FillRectangle(solidBrush, rectangle);
                solidBrush.Dispose();
            }
            catch (Exception exception)
            {
                Exception ex = exception;
                object[] objArray1 = new object[] { ex };
                Tuple<string, string>[] traceTags1 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
                if (logger.ShouldTrace("FillRectangle(GraphicsCache, Rectangle, Color)", traceTags1, new string[] { "$exception" }, objArray1))
                {
                    logger.TraceLeave("FillRectangle(GraphicsCache, Rectangle, Color)", traceTags1, etime, Stopwatch.GetTimestamp(), new string[] { "$exception" }, objArray1);
                }
                throw;
            }
            Tuple<string, string>[] traceTags2 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            if (logger.ShouldTrace("FillRectangle(GraphicsCache, Rectangle, Color)", traceTags2, null, null))
            {
                logger.TraceLeave("FillRectangle(GraphicsCache, Rectangle, Color)", traceTags2, etime, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Outlines rectangle with a pen of the given width. GDI+ DrawRectangle puts the right and
        /// bottom edges at X+Width and Y+Height, so with a one-pixel pen a 10x10 outline covers
        /// 11x11 pixels, one more than the fill beneath it.
        /// </summary>
        private static void DrawRectangle(Graphics graphics, Rectangle rectangle, Color color, int width)
        {
            object[] obj = new object[] { graphics, rectangle, color, width };
            Tuple<string, string>[] traceTags = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
            long etime = 0l;
            if (logger.ShouldTrace("DrawRectangle(Graphics, Rectangle, Color, Int32)", traceTags, new string[] { "graphics", "rectangle", "color", "width" }, obj))
            {
                logger.TraceEnter("DrawRectangle(Graphics, Rectangle, Color, Int32)", traceTags, new string[] { "graphics", "rectangle", "color", "width" }, obj);
                etime = Stopwatch.GetTimestamp();
            }
            try
            {
                Pen pen = new Pen(color, (float)width);
                graphics.DrawRectangle(pen, rectangle);
                pen.Dispose();
            }
            catch (Exception exception)
            {
                Exception ex = exception;
                object[] objArray1 = new object[] { ex };
                Tuple<string, string>[] traceTags1 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
                if (logger.ShouldTrace("DrawRectangle(Graphics, Rectangle, Color, Int32)", traceTags1, new string[] { "$exception" }, objArray1))
                {
                    logger.TraceLeave("DrawRectangle(Graphics, Rectangle, Color, Int32)", traceTags1, etime, Stopwatch.GetTimestamp(), new string[] { "$exception" }, objArray1);
                }
                throw;
            }
            Tuple<string, string>[] traceTags2 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
            if (logger.ShouldTrace("DrawRectangle(Graphics, Rectangle, Color, Int32)", traceTags2, null, null))
            {
                logger.TraceLeave("DrawRectangle(Graphics, Rectangle, Color, Int32)", traceTags2, etime, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// GraphicsCache counterpart, with the same per-call pen lifetime.
        /// </summary>
        public static void DrawRectangle(GraphicsCache graphics, Rectangle rectangle, Color color, int width)
        {
            object[] obj = new object[] { graphics, rectangle, color, width };
            Tuple<string, string>[] traceTags = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            long etime = 0l;
            if (logger.ShouldTrace("DrawRectangle(GraphicsCache, Rectangle, Color, Int32)", traceTags, new string[] { "graphics", "rectangle", "color", "width" }, obj))
            {
                logger.TraceEnter("DrawRectangle(GraphicsCache, Rectangle, Color, Int32)", traceTags, new string[] { "graphics", "rectangle", "color", "width" }, obj);
                etime = Stopwatch.GetTimestamp();
            }
            try
            {
                Pen pen = new Pen(color, (float)width);
                graphics.DrawRectangle(pen, rectangle);
                pen.Dispose();
            }
            catch (Exception exception)
            {
                Exception ex = exception;
                object[] objArray1 = new object[] { ex };
                Tuple<string, string>[] traceTags1 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
                if (logger.ShouldTrace("DrawRectangle(GraphicsCache, Rectangle, Color, Int32)", traceTags1, new string[] { "$exception" }, objArray1))
                {
                    logger.TraceLeave("DrawRectangle(GraphicsCache, Rectangle, Color, Int32)", traceTags1, etime, Stopwatch.GetTimestamp(), new string[] { "$exception" }, objArray1);
                }
                throw;
            }
            Tuple<string, string>[] traceTags2 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            if (logger.ShouldTrace("DrawRectangle(GraphicsCache, Rectangle, Color, Int32)", traceTags2, null, null))
            {
                logger.TraceLeave("DrawRectangle(GraphicsCache, Rectangle, Color, Int32)", traceTags2, etime, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Writes a one-letter label centred in rectangle, with a drop shadow, but only when
        /// UseTextInGlyphs is on. With the default false the call does nothing beyond tracing.
        /// </summary>
        private static void DrawString(Graphics graphics, Rectangle rectangle, string text, Color color, Color shadowcolor)
        {
            object[] obj = new object[] { graphics, rectangle, text, color, shadowcolor };
            Tuple<string, string>[] traceTags = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
            long etime = 0l;
            if (logger.ShouldTrace("DrawString(Graphics, Rectangle, String, Color, Color)", traceTags, new string[] { "graphics", "rectangle", "text", "color", "shadowcolor" }, obj))
            {
                logger.TraceEnter("DrawString(Graphics, Rectangle, String, Color, Color)", traceTags, new string[] { "graphics", "rectangle", "text", "color", "shadowcolor" }, obj);
                etime = Stopwatch.GetTimestamp();
            }
            try
            {
                if (UseTextInGlyphs)
                {
                    // The letter box is rectangle raised by one pixel. The shadow box is that
                    // letter box moved one pixel right and one down, which puts it back at the
                    // original top. For rectangle (0,0,22,22) the letter goes in (0,-1,22,22) and
                    // the shadow in (1,0,22,22).
                    Point location = rectangle.Location;
                    int x = location.X;
                    location = rectangle.Location;
                    int y = location.Y - 1;
                    Size size = rectangle.Size;
                    int width = size.Width;
                    size = rectangle.Size;
                    Rectangle rectangle2 = new Rectangle(x, y, width, size.Height);
                    location = rectangle2.Location;
                    int num = location.X + 1;
                    int num2 = rectangle2.Y + 1;
                    size = rectangle.Size;
                    int width2 = size.Width;
                    size = rectangle.Size;
                    Rectangle rectangle3 = new Rectangle(num, num2, width2, size.Height);
                    // Single-bit, grid-fitted text without anti-aliasing. These settings remain on
                    // the caller's Graphics after the method returns.
                    graphics.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
                    graphics.TextContrast = 0;
                    SolidBrush solidBrush = new SolidBrush(color);
                    SolidBrush solidBrush2 = new SolidBrush(shadowcolor);
                    // The shadow is drawn first, in the bold face and the darker colour, so the
                    // regular letter lands on top of it.
                    graphics.DrawString(text, labelfontshadow, solidBrush2, rectangle3, format);
                    graphics.DrawString(text, labelfont, solidBrush, rectangle2, format);
                    solidBrush.Dispose();
                    solidBrush2.Dispose();
                }
            }
            catch (Exception exception)
            {
                Exception ex = exception;
                object[] objArray1 = new object[] { ex };
                Tuple<string, string>[] traceTags1 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
                if (logger.ShouldTrace("DrawString(Graphics, Rectangle, String, Color, Color)", traceTags1, new string[] { "$exception" }, objArray1))
                {
                    logger.TraceLeave("DrawString(Graphics, Rectangle, String, Color, Color)", traceTags1, etime, Stopwatch.GetTimestamp(), new string[] { "$exception" }, objArray1);
                }
                throw;
            }
            Tuple<string, string>[] traceTags2 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
            if (logger.ShouldTrace("DrawString(Graphics, Rectangle, String, Color, Color)", traceTags2, null, null))
            {
                logger.TraceLeave("DrawString(Graphics, Rectangle, String, Color, Color)", traceTags2, etime, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Same layout as the Graphics version. It sets the text rendering hint on the cache but
        /// leaves TextContrast alone.
        /// </summary>
        private static void DrawString(GraphicsCache graphics, Rectangle rectangle, string text, Color color, Color shadowcolor)
        {
            object[] obj = new object[] { graphics, rectangle, text, color, shadowcolor };
            Tuple<string, string>[] traceTags = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
            long etime = 0l;
            if (logger.ShouldTrace("DrawString(GraphicsCache, Rectangle, String, Color, Color)", traceTags, new string[] { "graphics", "rectangle", "text", "color", "shadowcolor" }, obj))
            {
                logger.TraceEnter("DrawString(GraphicsCache, Rectangle, String, Color, Color)", traceTags, new string[] { "graphics", "rectangle", "text", "color", "shadowcolor" }, obj);
                etime = Stopwatch.GetTimestamp();
            }
            try
            {
                if (UseTextInGlyphs)
                {
                    Point location = rectangle.Location;
                    int x = location.X;
                    location = rectangle.Location;
                    int y = location.Y - 1;
                    Size size = rectangle.Size;
                    int width = size.Width;
                    size = rectangle.Size;
                    Rectangle rectangle2 = new Rectangle(x, y, width, size.Height);
                    graphics.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
                    location = rectangle2.Location;
                    int num = location.X + 1;
                    location = rectangle2.Location;
                    int num2 = location.Y + 1;
                    size = rectangle2.Size;
                    int width2 = size.Width;
                    size = rectangle2.Size;
                    // Here the shadow size is read from the raised box rather than from rectangle.
                    // Both boxes have the same size, so the result matches the Graphics version.
                    Rectangle rectangle3 = new Rectangle(num, num2, width2, size.Height);
                    SolidBrush solidBrush = new SolidBrush(color);
                    SolidBrush solidBrush2 = new SolidBrush(shadowcolor);
                    graphics.DrawString(text, labelfontshadow, solidBrush2, rectangle3, format);
                    graphics.DrawString(text, labelfont, solidBrush, rectangle2, format);
                    solidBrush.Dispose();
                    solidBrush2.Dispose();
                }
            }
            catch (Exception exception)
            {
                Exception ex = exception;
                object[] objArray1 = new object[] { ex };
                Tuple<string, string>[] traceTags1 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
                if (logger.ShouldTrace("DrawString(GraphicsCache, Rectangle, String, Color, Color)", traceTags1, new string[] { "$exception" }, objArray1))
                {
                    logger.TraceLeave("DrawString(GraphicsCache, Rectangle, String, Color, Color)", traceTags1, etime, Stopwatch.GetTimestamp(), new string[] { "$exception" }, objArray1);
                }
                throw;
            }
            Tuple<string, string>[] traceTags2 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
            if (logger.ShouldTrace("DrawString(GraphicsCache, Rectangle, String, Color, Color)", traceTags2, null, null))
            {
                logger.TraceLeave("DrawString(GraphicsCache, Rectangle, String, Color, Color)", traceTags2, etime, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Draws one glyph kind at icon size. It builds a transparent canvas canvasWidth pixels
        /// square and a glyph rectangle fullWidth pixels square at the origin, then calls the
        /// Graphics paint method for that kind with slot 0. Glyph size, outline width and both
        /// label fonts are shared statics, so the method enlarges them for the draw and restores
        /// them afterwards.
        /// </summary>
        private static Bitmap CreateBitmap(RenveFenCellTypes cellType, int fullWidth, int canvasWidth)
        {
            object[] obj = new object[] { cellType, fullWidth, canvasWidth };
            Tuple<string, string>[] traceTags = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
            long etime = 0l;
            if (logger.ShouldTrace("CreateBitmap(RenveFenCellTypes, Int32, Int32)", traceTags, new string[] { "cellType", "fullWidth", "canvasWidth" }, obj))
            {
                logger.TraceEnter("CreateBitmap(RenveFenCellTypes, Int32, Int32)", traceTags, new string[] { "cellType", "fullWidth", "canvasWidth" }, obj);
                etime = Stopwatch.GetTimestamp();
            }
            Bitmap bitmap;
            try
            {
                // The new bitmap is 32-bit ARGB, and filling it with the Transparent brush leaves
                // it fully transparent. The border between a 22-pixel glyph and a 24-pixel canvas
                // therefore stays clear.
                Bitmap bitmap2 = new Bitmap(canvasWidth, canvasWidth);
                Rectangle rectangle = new Rectangle(0, 0, fullWidth, fullWidth);
                Graphics graphics = Graphics.FromImage(bitmap2);
                graphics.FillRectangle(System.Drawing.Brushes.Transparent, new Rectangle(0, 0, canvasWidth, canvasWidth));
                // With glyfWidth equal to fullWidth, GetPlacementRect's slot 0 of
                // (0,0,fullWidth,fullWidth) is that same rectangle: for 22, a bottom of 22 minus a
                // height of 22 gives y 0.
                glyfWidth = fullWidth;
                glyfHeight = fullWidth;
                // 18-point caption-family fonts, so the letter scales with the larger glyph. Both
                // are disposed once the glyph is drawn.
                labelfont = new Font(SystemFonts.CaptionFont.FontFamily, 18f, FontStyle.Regular);
                labelfontshadow = new Font(SystemFonts.CaptionFont.FontFamily, 18f, FontStyle.Bold);
                // Icons get a 2-pixel outline, where cell painting uses 1.
                glyfOutlineWidth = 2;
                // RenveFenCellTypes.Blank has no case here, so a Blank request returns the
                // untouched transparent canvas. Init relies on this for BlankIcon.
                switch (cellType)
                {
                    case RenveFenCellTypes.Mappable:
                        // A MappedCount of 0 selects the lighter mappable glyph, and the Mapped
                        // case below passes 1 to get the darker glyph with its M.
                        PaintMappableCell(graphics, 0, rectangle, 0);
                        break;
                    case RenveFenCellTypes.Mapped:
                        PaintMappableCell(graphics, 0, rectangle, 1);
                        break;
                    case RenveFenCellTypes.OpeningBalance:
                        PaintOpenBalanceCell(graphics, 0, rectangle);
                        break;
                    case RenveFenCellTypes.ClosingBalance:
                        PaintCloseBalanceCell(graphics, 0, rectangle);
                        break;
                    case RenveFenCellTypes.ReconBalanced:
                        PaintReconCell(graphics, 0, rectangle, true);
                        break;
                    case RenveFenCellTypes.ReconUnbalanced:
                        PaintReconCell(graphics, 0, rectangle, false);
                        break;
                    case RenveFenCellTypes.CommentInvalid:
                        // CommentInvalid passes valid false with validation required, so the red
                        // fill is used.
                        PaintCommentCell(graphics, rectangle, false, true);
                        break;
                    case RenveFenCellTypes.CommentValid:
                        PaintCommentCell(graphics, rectangle, true, true);
                        break;
                    case RenveFenCellTypes.CommentNoValidation:
                        // Here valid is true, but RequiresValidation false decides the result,
                        // giving the grey fill.
                        PaintCommentCell(graphics, rectangle, true, false);
                        break;
                }
                // Restores the cell-painting defaults. The restored fonts are 8-point
                // small-caption fonts, not the fontName fonts from the field initialisers, so
                // after Init every cell letter uses these.
                graphics.Dispose();
                labelfont.Dispose();
                labelfontshadow.Dispose();
                glyfWidth = 10;
                glyfHeight = 10;
                glyfOutlineWidth = 1;
                labelfont = new Font(SystemFonts.SmallCaptionFont.FontFamily, 8f, FontStyle.Regular);
                labelfontshadow = new Font(SystemFonts.SmallCaptionFont.FontFamily, 8f, FontStyle.Bold);
                // The caller owns the returned bitmap.
                bitmap = bitmap2;
            }
            catch (Exception exception)
            {
                Exception ex = exception;
                object[] objArray1 = new object[] { ex };
                Tuple<string, string>[] traceTags1 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
                if (logger.ShouldTrace("CreateBitmap(RenveFenCellTypes, Int32, Int32)", traceTags1, new string[] { "$exception" }, objArray1))
                {
                    logger.TraceLeave("CreateBitmap(RenveFenCellTypes, Int32, Int32)", traceTags1, etime, Stopwatch.GetTimestamp(), new string[] { "$exception" }, objArray1);
                }
                throw;
            }
            object[] objArray2 = new object[] { bitmap };
            Tuple<string, string>[] traceTags2 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
            if (logger.ShouldTrace("CreateBitmap(RenveFenCellTypes, Int32, Int32)", traceTags2, new string[] { null }, objArray2))
            {
                logger.TraceLeave("CreateBitmap(RenveFenCellTypes, Int32, Int32)", traceTags2, etime, Stopwatch.GetTimestamp(), new string[] { null }, objArray2);
            }
            return bitmap;
        }

        /// <summary>
        /// Builds an icon by drawing the wingdingCharForMarkedDelecte string in red, in a 16-point
        /// Wingdings 2 font, with high-quality smoothing. The bitmap is res pixels square and the
        /// text layout box is width pixels square.
        /// </summary>
        private static Icon CreateDeleteMarker(int res, int width)
        {
            object[] obj = new object[] { res, width };
            Tuple<string, string>[] traceTags = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
            long etime = 0l;
            if (logger.ShouldTrace("CreateDeleteMarker(Int32, Int32)", traceTags, new string[] { "res", "width" }, obj))
            {
                logger.TraceEnter("CreateDeleteMarker(Int32, Int32)", traceTags, new string[] { "res", "width" }, obj);
                etime = Stopwatch.GetTimestamp();
            }
            Icon icon4;
            try
            {
                Bitmap bitmap = new Bitmap(res, res);
                Rectangle rectangle = new Rectangle(0, 0, width, width);
                Graphics graphics = Graphics.FromImage(bitmap);
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                Font font = new Font("Wingdings 2", 16f);
                graphics.DrawString(wingdingCharForMarkedDelecte, font, System.Drawing.Brushes.Red, rectangle);
                // The bitmap's HICON is wrapped as the returned Icon.
                icon4 = Icon.FromHandle(bitmap.GetHicon());
            }
            catch (Exception exception)
            {
                Exception ex = exception;
                object[] objArray1 = new object[] { ex };
                Tuple<string, string>[] traceTags1 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
                if (logger.ShouldTrace("CreateDeleteMarker(Int32, Int32)", traceTags1, new string[] { "$exception" }, objArray1))
                {
                    logger.TraceLeave("CreateDeleteMarker(Int32, Int32)", traceTags1, etime, Stopwatch.GetTimestamp(), new string[] { "$exception" }, objArray1);
                }
                throw;
            }
            object[] objArray2 = new object[] { icon4 };
            Tuple<string, string>[] traceTags2 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
            if (logger.ShouldTrace("CreateDeleteMarker(Int32, Int32)", traceTags2, new string[] { null }, objArray2))
            {
                logger.TraceLeave("CreateDeleteMarker(Int32, Int32)", traceTags2, etime, Stopwatch.GetTimestamp(), new string[] { null }, objArray2);
            }
            return icon4;
        }

        /// <summary>
        /// Thin wrapper over CreateBitmap. res becomes the glyph size and width the canvas size,
        /// and the bitmap's HICON is wrapped as an Icon. Init calls it with 22/24 and then with
        /// 30/32.
        /// </summary>
        private static Icon CreateIcon(RenveFenCellTypes cellType, int res, int width)
        {
            object[] obj = new object[] { cellType, res, width };
            Tuple<string, string>[] traceTags = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
            long etime = 0l;
            if (logger.ShouldTrace("CreateIcon(RenveFenCellTypes, Int32, Int32)", traceTags, new string[] { "cellType", "res", "width" }, obj))
            {
                logger.TraceEnter("CreateIcon(RenveFenCellTypes, Int32, Int32)", traceTags, new string[] { "cellType", "res", "width" }, obj);
                etime = Stopwatch.GetTimestamp();
            }
            Icon icon;
            try
            {
                icon = Icon.FromHandle(CreateBitmap(cellType, res, width).GetHicon());
            }
            catch (Exception exception)
            {
                Exception ex = exception;
                object[] objArray1 = new object[] { ex };
                Tuple<string, string>[] traceTags1 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
                if (logger.ShouldTrace("CreateIcon(RenveFenCellTypes, Int32, Int32)", traceTags1, new string[] { "$exception" }, objArray1))
                {
                    logger.TraceLeave("CreateIcon(RenveFenCellTypes, Int32, Int32)", traceTags1, etime, Stopwatch.GetTimestamp(), new string[] { "$exception" }, objArray1);
                }
                throw;
            }
            object[] objArray2 = new object[] { icon };
            Tuple<string, string>[] traceTags2 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
            if (logger.ShouldTrace("CreateIcon(RenveFenCellTypes, Int32, Int32)", traceTags2, new string[] { null }, objArray2))
            {
                logger.TraceLeave("CreateIcon(RenveFenCellTypes, Int32, Int32)", traceTags2, etime, Stopwatch.GetTimestamp(), new string[] { null }, objArray2);
            }
            return icon;
        }

        /// <summary>
        /// Maps a cell's type and state to one of the cached icons and returns the shared field
        /// itself, so every caller gets the same Icon instance. Cell types without a case fall back
        /// to MappableCellIcon.
        /// </summary>
        public static Icon GetIconByCellDefinition(RenveFenCell cell)
        {
            object[] obj = new object[] { cell };
            Tuple<string, string>[] traceTags = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            long etime = 0l;
            if (logger.ShouldTrace("GetIconByCellDefinition(RenveFenCell)", traceTags, new string[] { "cell" }, obj))
            {
                logger.TraceEnter("GetIconByCellDefinition(RenveFenCell)", traceTags, new string[] { "cell" }, obj);
                etime = Stopwatch.GetTimestamp();
            }
            Icon icon;
            try
            {
                Icon icon2 = MappableCellIcon;
                switch (cell.cellType)
                {
                    case RenveFen.Utilities.RenveFenCells.RenveFenCellTypes.MappingCell:
                        // A mapping cell counts as mapped once GetMappedEndpointCount is positive,
                        // the same test PaintMappableCell applies to MappedCount.
                        if (cell.GetMappedEndpointCount() > 0)
                        {
                            icon2 = MappedCellIcon;
                        }
                        else
                        {
                            icon2 = MappableCellIcon;
                        }
                        break;
                    case RenveFen.Utilities.RenveFenCells.RenveFenCellTypes.OpeningBalanceCell:
                        icon2 = OpenBalanceCellIcon;
                        break;
                    case RenveFen.Utilities.RenveFenCells.RenveFenCellTypes.ClosingBalanceCell:
                        icon2 = CloseBalanceCellIcon;
                        break;
                    case RenveFen.Utilities.RenveFenCells.RenveFenCellTypes.CommentCell:
                        // Only validated or not validated is checked here. The
                        // no-validation-required icon is never returned, whereas
                        // PaintDEVXCellByCellType also asks IsCommentValidatable.
                        if (cell.IsCommentValidated())
                        {
                            icon2 = CommentValidCellIcon;
                        }
                        else
                        {
                            icon2 = CommentInValidCellIcon;
                        }
                        break;
                    case RenveFen.Utilities.RenveFenCells.RenveFenCellTypes.ReconSheetSourceCell:
                        // Balanced and unbalanced recon cells map to the two recon icons; the
                        // source cell type is the only recon type handled.
                        if (cell.IsReconBalanced())
                        {
                            icon2 = ReconBalancedCellIcon;
                        }
                        else
                        {
                            icon2 = ReconUnbalancedCellIcon;
                        }
                        break;
                }
                icon = icon2;
            }
            catch (Exception exception)
            {
                Exception ex = exception;
                object[] objArray1 = new object[] { ex };
                Tuple<string, string>[] traceTags1 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
                if (logger.ShouldTrace("GetIconByCellDefinition(RenveFenCell)", traceTags1, new string[] { "$exception" }, objArray1))
                {
                    logger.TraceLeave("GetIconByCellDefinition(RenveFenCell)", traceTags1, etime, Stopwatch.GetTimestamp(), new string[] { "$exception" }, objArray1);
                }
                throw;
            }
            object[] objArray2 = new object[] { icon };
            Tuple<string, string>[] traceTags2 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            if (logger.ShouldTrace("GetIconByCellDefinition(RenveFenCell)", traceTags2, new string[] { null }, objArray2))
            {
                logger.TraceLeave("GetIconByCellDefinition(RenveFenCell)", traceTags2, etime, Stopwatch.GetTimestamp(), new string[] { null }, objArray2);
            }
            return icon;
        }

        /// <summary>
        /// Paints the live glyph for a cell through the Graphics overloads, despite the parameter
        /// name cache. Cell types without a case draw nothing. The mapping, balance and recon
        /// glyphs go in slot index; the comment triangle ignores index.
        /// </summary>
        public static void PaintDEVXCellByCellType(RenveFenCell cell, int index, Graphics cache, Rectangle bounds)
        {
            object[] obj = new object[] { cell, index, cache, bounds };
            Tuple<string, string>[] traceTags = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            long etime = 0l;
            if (logger.ShouldTrace("PaintDEVXCellByCellType(RenveFenCell, Int32, Graphics, Rectangle)", traceTags, new string[] { "cell", "index", "cache", "bounds" }, obj))
            {
                logger.TraceEnter("PaintDEVXCellByCellType(RenveFenCell, Int32, Graphics, Rectangle)", traceTags, new string[] { "cell", "index", "cache", "bounds" }, obj);
                etime = Stopwatch.GetTimestamp();
            }
            try
            {
                switch (cell.cellType)
                {
                    case RenveFen.Utilities.RenveFenCells.RenveFenCellTypes.MappingCell:
                        // The endpoint count goes straight through as MappedCount, so any positive
                        // count draws the mapped glyph.
                        PaintMappableCell(cache, index, bounds, cell.GetMappedEndpointCount());
                        break;
                    case RenveFen.Utilities.RenveFenCells.RenveFenCellTypes.OpeningBalanceCell:
                        PaintOpenBalanceCell(cache, index, bounds);
                        break;
                    case RenveFen.Utilities.RenveFenCells.RenveFenCellTypes.ClosingBalanceCell:
                        PaintCloseBalanceCell(cache, index, bounds);
                        break;
                    case RenveFen.Utilities.RenveFenCells.RenveFenCellTypes.CommentCell:
                        // IsCommentValidatable feeds RequiresValidation, so a comment that cannot
                        // be validated is drawn grey whatever IsCommentValidated returns.
                        PaintCommentCell(cache, bounds, cell.IsCommentValidated(), cell.IsCommentValidatable());
                        break;
                    case RenveFen.Utilities.RenveFenCells.RenveFenCellTypes.ReconSheetSourceCell:
                        PaintReconCell(cache, index, bounds, cell.IsReconBalanced());
                        break;
                }
            }
            catch (Exception exception)
            {
                Exception ex = exception;
                object[] objArray1 = new object[] { ex };
                Tuple<string, string>[] traceTags1 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
                if (logger.ShouldTrace("PaintDEVXCellByCellType(RenveFenCell, Int32, Graphics, Rectangle)", traceTags1, new string[] { "$exception" }, objArray1))
                {
                    logger.TraceLeave("PaintDEVXCellByCellType(RenveFenCell, Int32, Graphics, Rectangle)", traceTags1, etime, Stopwatch.GetTimestamp(), new string[] { "$exception" }, objArray1);
                }
                throw;
            }
            Tuple<string, string>[] traceTags2 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            if (logger.ShouldTrace("PaintDEVXCellByCellType(RenveFenCell, Int32, Graphics, Rectangle)", traceTags2, null, null))
            {
                logger.TraceLeave("PaintDEVXCellByCellType(RenveFenCell, Int32, Graphics, Rectangle)", traceTags2, etime, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// The order here is not the enum order, because ReconUnbalanced comes before
        /// ReconBalanced. Index into this array by list position, not by a RenveFenCellTypes value.
        /// It holds nulls until Init has run.
        /// </summary>
        public static Image[] GetImageList()
        {
            Tuple<string, string>[] traceTags = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            long etime = 0l;
            if (logger.ShouldTrace("GetImageList()", traceTags, null, null))
            {
                logger.TraceEnter("GetImageList()", traceTags, null, null);
                etime = Stopwatch.GetTimestamp();
            }
            Image[] array;
            try
            {
                // A new array on every call, holding the same cached bitmap objects. Disposing an
                // entry therefore affects the cache and every later caller.
                Image[] array2 = new List<Image>
                {
                    MappableCellBitmap24,
                    MappedCellBitmap24,
                    OpenBalanceCellBitmap24,
                    CloseBalanceCellBitmap24,
                    ReconUnbalancedCellBitmap24,
                    ReconBalancedCellBitmap24,
                    CommentValidCellBitmap24,
                    CommentInValidCellBitmap24,
                    CommentWithNoValidionRequiredCellBitmap24
                }.ToArray();
                array = array2;
            }
            catch (Exception exception)
            {
                Exception ex = exception;
                object[] objArray1 = new object[] { ex };
                Tuple<string, string>[] traceTags1 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
                if (logger.ShouldTrace("GetImageList()", traceTags1, new string[] { "$exception" }, objArray1))
                {
                    logger.TraceLeave("GetImageList()", traceTags1, etime, Stopwatch.GetTimestamp(), new string[] { "$exception" }, objArray1);
                }
                throw;
            }
            object[] objArray2 = new object[] { array };
            Tuple<string, string>[] traceTags2 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            if (logger.ShouldTrace("GetImageList()", traceTags2, new string[] { null }, objArray2))
            {
                logger.TraceLeave("GetImageList()", traceTags2, etime, Stopwatch.GetTimestamp(), new string[] { null }, objArray2);
            }
            return array;
        }

        /// <summary>
        /// The same nine kinds in the same order as GetImageList, taken from the 12-pixel set;
        /// Blank is missing from both. A new List is built on every call over the shared bitmaps.
        /// </summary>
        public static List<Bitmap> GetBMPList12()
        {
            Tuple<string, string>[] traceTags = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            long etime = 0l;
            if (logger.ShouldTrace("GetBMPList12()", traceTags, null, null))
            {
                logger.TraceEnter("GetBMPList12()", traceTags, null, null);
                etime = Stopwatch.GetTimestamp();
            }
            List<Bitmap> list;
            try
            {
                List<Bitmap> list2 = new List<Bitmap>
                {
                    MappableCellBitmap12,
                    MappedCellBitmap12,
                    OpenBalanceCellBitmap12,
                    CloseBalanceCellBitmap12,
                    ReconUnbalancedCellBitmap12,
                    ReconBalancedCellBitmap12,
                    CommentValidCellBitmap12,
                    CommentInValidCellBitmap12,
                    CommentWithNoValidionRequiredCellBitmap12
                };
                list = list2;
            }
            catch (Exception exception)
            {
                Exception ex = exception;
                object[] objArray1 = new object[] { ex };
                Tuple<string, string>[] traceTags1 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
                if (logger.ShouldTrace("GetBMPList12()", traceTags1, new string[] { "$exception" }, objArray1))
                {
                    logger.TraceLeave("GetBMPList12()", traceTags1, etime, Stopwatch.GetTimestamp(), new string[] { "$exception" }, objArray1);
                }
                throw;
            }
            object[] objArray2 = new object[] { list };
            Tuple<string, string>[] traceTags2 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            if (logger.ShouldTrace("GetBMPList12()", traceTags2, new string[] { null }, objArray2))
            {
                logger.TraceLeave("GetBMPList12()", traceTags2, etime, Stopwatch.GetTimestamp(), new string[] { null }, objArray2);
            }
            return list;
        }

        /// <summary>
        /// Scales red, green and blue by tintAmount, truncating toward zero and capping at 255, and
        /// keeps alpha unchanged. Factors below 1 darken and factors above 1 brighten: (83,141,213)
        /// tinted by 0.8 gives (66,112,170). Nothing clamps the low end, so a negative factor
        /// produces negative channels and Color.FromArgb throws ArgumentException.
        /// </summary>
        public static Color TintColour(Color color, float tintAmount)
        {
            object[] obj = new object[] { color, tintAmount };
            Tuple<string, string>[] traceTags = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            long etime = 0l;
            if (logger.ShouldTrace("TintColour(Color, Single)", traceTags, new string[] { "color", "tintAmount" }, obj))
            {
                logger.TraceEnter("TintColour(Color, Single)", traceTags, new string[] { "color", "tintAmount" }, obj);
                etime = Stopwatch.GetTimestamp();
            }
            Color color2;
            try
            {
                // The cast truncates: 83 times 0.8 is 66.4 and becomes 66.
                int r = Math.Min((int)(color.R * tintAmount), 255);
                int g = Math.Min((int)(color.G * tintAmount), 255);
                int b = Math.Min((int)(color.B * tintAmount), 255);
                color2 = Color.FromArgb((int)color.A, r, g, b);
            }
            catch (Exception exception)
            {
                Exception ex = exception;
                object[] objArray1 = new object[] { ex };
                Tuple<string, string>[] traceTags1 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
                if (logger.ShouldTrace("TintColour(Color, Single)", traceTags1, new string[] { "$exception" }, objArray1))
                {
                    logger.TraceLeave("TintColour(Color, Single)", traceTags1, etime, Stopwatch.GetTimestamp(), new string[] { "$exception" }, objArray1);
                }
                throw;
            }
            object[] objArray2 = new object[] { color2 };
            Tuple<string, string>[] traceTags2 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            if (logger.ShouldTrace("TintColour(Color, Single)", traceTags2, new string[] { null }, objArray2))
            {
                logger.TraceLeave("TintColour(Color, Single)", traceTags2, etime, Stopwatch.GetTimestamp(), new string[] { null }, objArray2);
            }
            return color2;
        }

        /// <summary>
        /// Returns the fill colour of a glyph kind from the same fields the paint methods use.
        /// Blank and the three comment kinds have no case and come back white.
        /// </summary>
        public static Color GetColourSetting(RenveFenCellTypes cellType)
        {
            object[] obj = new object[] { cellType };
            Tuple<string, string>[] traceTags = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            long etime = 0l;
            if (logger.ShouldTrace("GetColourSetting(RenveFenCellTypes)", traceTags, new string[] { "cellType" }, obj))
            {
                logger.TraceEnter("GetColourSetting(RenveFenCellTypes)", traceTags, new string[] { "cellType" }, obj);
                etime = Stopwatch.GetTimestamp();
            }
            Color color2;
            try
            {
                Color color = Color.White;
                switch (cellType)
                {
                    case RenveFenCellTypes.OpeningBalance:
                        color = openBalanaceColor;
                        break;
                    case RenveFenCellTypes.ClosingBalance:
                        color = closeBalanaceColor;
                        break;
                    case RenveFenCellTypes.Mappable:
                        color = mappableColor;
                        break;
                    case RenveFenCellTypes.Mapped:
                        color = mappedColor;
                        break;
                    case RenveFenCellTypes.ReconBalanced:
                        color = reconColorBalanced;
                        break;
                    case RenveFenCellTypes.ReconUnbalanced:
                        color = reconColorUnBalanced;
                        break;
                }
                color2 = color;
            }
            catch (Exception exception)
            {
                Exception ex = exception;
                object[] objArray1 = new object[] { ex };
                Tuple<string, string>[] traceTags1 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
                if (logger.ShouldTrace("GetColourSetting(RenveFenCellTypes)", traceTags1, new string[] { "$exception" }, objArray1))
                {
                    logger.TraceLeave("GetColourSetting(RenveFenCellTypes)", traceTags1, etime, Stopwatch.GetTimestamp(), new string[] { "$exception" }, objArray1);
                }
                throw;
            }
            object[] objArray2 = new object[] { color2 };
            Tuple<string, string>[] traceTags2 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            if (logger.ShouldTrace("GetColourSetting(RenveFenCellTypes)", traceTags2, new string[] { null }, objArray2))
            {
                logger.TraceLeave("GetColourSetting(RenveFenCellTypes)", traceTags2, etime, Stopwatch.GetTimestamp(), new string[] { null }, objArray2);
            }
            return color2;
        }

        /// <summary>
        /// Builds a closed path of four quarter arcs, one per corner, joined by the straight edges
        /// GraphicsPath adds between them. The radius is capped at half the height only: for bounds
        /// (0,0,40,20) and radius 15 it becomes 10, and each corner arc is drawn in a 20x20 box. A
        /// radius of 0 gives a plain rectangle. The caller owns the returned path and must dispose
        /// it.
        /// </summary>
        public static GraphicsPath RoundedRect(Rectangle bounds, int radius)
        {
            object[] obj = new object[] { bounds, radius };
            Tuple<string, string>[] traceTags = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            long etime = 0l;
            if (logger.ShouldTrace("RoundedRect(Rectangle, Int32)", traceTags, new string[] { "bounds", "radius" }, obj))
            {
                logger.TraceEnter("RoundedRect(Rectangle, Int32)", traceTags, new string[] { "bounds", "radius" }, obj);
                etime = Stopwatch.GetTimestamp();
            }
            GraphicsPath graphicsPath2;
            try
            {
                int num = radius;
                // Integer halving, so a height of 21 caps the radius at 10.
                if (num > bounds.Height / 2)
                {
                    num = bounds.Height / 2;
                }
                // The arc box is the diameter on each side, first placed at the top-left corner of
                // bounds.
                int num2 = num * 2;
                Size size = new Size(num2, num2);
                Rectangle rectangle = new Rectangle(bounds.Location, size);
                GraphicsPath graphicsPath = new GraphicsPath();
                if (radius == 0)
                {
                    graphicsPath.AddRectangle(bounds);
                    graphicsPath2 = graphicsPath;
                }
                else
                {
                    // GDI+ measures angles clockwise from the positive x axis. The arcs run 180 to
                    // 270 at the top-left, 270 to 360 at the top-right, 0 to 90 at the
                    // bottom-right and 90 to 180 at the bottom-left, with the box moved to each
                    // corner in turn.
                    graphicsPath.AddArc(rectangle, 180f, 90f);
                    rectangle.X = bounds.Right - num2;
                    graphicsPath.AddArc(rectangle, 270f, 90f);
                    rectangle.Y = bounds.Bottom - num2;
                    graphicsPath.AddArc(rectangle, 0f, 90f);
                    rectangle.X = bounds.Left;
                    graphicsPath.AddArc(rectangle, 90f, 90f);
                    // CloseFigure adds the left edge, joining the last arc back to the start of
                    // the first.
                    graphicsPath.CloseFigure();
                    graphicsPath2 = graphicsPath;
                }
            }
            catch (Exception exception)
            {
                Exception ex = exception;
                object[] objArray1 = new object[] { ex };
                Tuple<string, string>[] traceTags1 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
                if (logger.ShouldTrace("RoundedRect(Rectangle, Int32)", traceTags1, new string[] { "$exception" }, objArray1))
                {
                    logger.TraceLeave("RoundedRect(Rectangle, Int32)", traceTags1, etime, Stopwatch.GetTimestamp(), new string[] { "$exception" }, objArray1);
                }
                throw;
            }
            object[] objArray2 = new object[] { graphicsPath2 };
            Tuple<string, string>[] traceTags2 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            if (logger.ShouldTrace("RoundedRect(Rectangle, Int32)", traceTags2, new string[] { null }, objArray2))
            {
                logger.TraceLeave("RoundedRect(Rectangle, Int32)", traceTags2, etime, Stopwatch.GetTimestamp(), new string[] { null }, objArray2);
            }
            return graphicsPath2;
        }

        /// <summary>
        /// Strokes the RoundedRect path with the caller's pen. The caller keeps ownership of
        /// graphics and pen, while the path is created and disposed here.
        /// </summary>
        public static void DrawRoundedRectangle(Graphics graphics, Pen pen, Rectangle bounds, int cornerRadius)
        {
            object[] obj = new object[] { graphics, pen, bounds, cornerRadius };
            Tuple<string, string>[] traceTags = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            long etime = 0l;
            if (logger.ShouldTrace("DrawRoundedRectangle(Graphics, Pen, Rectangle, Int32)", traceTags, new string[] { "graphics", "pen", "bounds", "cornerRadius" }, obj))
            {
                logger.TraceEnter("DrawRoundedRectangle(Graphics, Pen, Rectangle, Int32)", traceTags, new string[] { "graphics", "pen", "bounds", "cornerRadius" }, obj);
                etime = Stopwatch.GetTimestamp();
            }
            try
            {
                // The null checks run before the path is built. The ArgumentNullException then
                // passes through the outer catch, which traces and rethrows it like any other
                // failure.
                if (graphics == null)
                {
                    throw new ArgumentNullException("graphics");
                }
                if (pen == null)
                {
                    throw new ArgumentNullException("pen");
                }
                GraphicsPath graphicsPath = RoundedRect(bounds, cornerRadius);
                // The finally disposes the path even when DrawPath throws.
                try
                {
                    graphics.DrawPath(pen, graphicsPath);
                }
                finally
                {
                    if (graphicsPath != null)
                        ((IDisposable)graphicsPath).Dispose();
                }
            }
            catch (Exception exception)
            {
                Exception ex = exception;
                object[] objArray1 = new object[] { ex };
                Tuple<string, string>[] traceTags1 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
                if (logger.ShouldTrace("DrawRoundedRectangle(Graphics, Pen, Rectangle, Int32)", traceTags1, new string[] { "$exception" }, objArray1))
                {
                    logger.TraceLeave("DrawRoundedRectangle(Graphics, Pen, Rectangle, Int32)", traceTags1, etime, Stopwatch.GetTimestamp(), new string[] { "$exception" }, objArray1);
                }
                throw;
            }
            Tuple<string, string>[] traceTags2 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            if (logger.ShouldTrace("DrawRoundedRectangle(Graphics, Pen, Rectangle, Int32)", traceTags2, null, null))
            {
                logger.TraceLeave("DrawRoundedRectangle(Graphics, Pen, Rectangle, Int32)", traceTags2, etime, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Clamps a channel value into the range 0 to 250: 260 becomes 250, -5 becomes 0 and 120 is
        /// returned unchanged. The upper limit is 250, not 255.
        /// </summary>
        private static int GetColorRegister(int value)
        {
            object[] obj = new object[] { value };
            Tuple<string, string>[] traceTags = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
            long etime = 0l;
            if (logger.ShouldTrace("GetColorRegister(Int32)", traceTags, new string[] { "value" }, obj))
            {
                logger.TraceEnter("GetColorRegister(Int32)", traceTags, new string[] { "value" }, obj);
                etime = Stopwatch.GetTimestamp();
            }
            int @register;
            try
            {
                if (value <= 250)
                {
                    if (value >= 0)
                    {
                        @register = value;
                    }
                    else
                    {
                        @register = 0;
                    }
                }
                else
                {
                    @register = 250;
                }
            }
            catch (Exception exception)
            {
                Exception ex = exception;
                object[] objArray1 = new object[] { ex };
                Tuple<string, string>[] traceTags1 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
                if (logger.ShouldTrace("GetColorRegister(Int32)", traceTags1, new string[] { "$exception" }, objArray1))
                {
                    logger.TraceLeave("GetColorRegister(Int32)", traceTags1, etime, Stopwatch.GetTimestamp(), new string[] { "$exception" }, objArray1);
                }
                throw;
            }
            object[] objArray2 = new object[] { @register };
            Tuple<string, string>[] traceTags2 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
            if (logger.ShouldTrace("GetColorRegister(Int32)", traceTags2, new string[] { null }, objArray2))
            {
                logger.TraceLeave("GetColorRegister(Int32)", traceTags2, etime, Stopwatch.GetTimestamp(), new string[] { null }, objArray2);
            }
            return @register;
        }

        /// <summary>
        /// Shifts red, green and blue by the same lerpBy, positive to lighten and negative to
        /// darken, and clamps each result through GetColorRegister. For example, (83,141,213) with
        /// lerpBy 40 gives (123,181,250), because 253 is capped at 250.
        /// </summary>
        public static Color GetColorLerp(Color startcolor, int lerpBy)
        {
            object[] obj = new object[] { startcolor, lerpBy };
            Tuple<string, string>[] traceTags = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            long etime = 0l;
            if (logger.ShouldTrace("GetColorLerp(Color, Int32)", traceTags, new string[] { "startcolor", "lerpBy" }, obj))
            {
                logger.TraceEnter("GetColorLerp(Color, Int32)", traceTags, new string[] { "startcolor", "lerpBy" }, obj);
                etime = Stopwatch.GetTimestamp();
            }
            Color color;
            try
            {
                color = Color.FromArgb(GetColorRegister(startcolor.A), GetColorRegister(startcolor.R + lerpBy), GetColorRegister(startcolor.G + lerpBy), GetColorRegister(startcolor.B + lerpBy));
            }
            catch (Exception exception)
            {
                Exception ex = exception;
                object[] objArray1 = new object[] { ex };
                Tuple<string, string>[] traceTags1 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
                if (logger.ShouldTrace("GetColorLerp(Color, Int32)", traceTags1, new string[] { "$exception" }, objArray1))
                {
                    logger.TraceLeave("GetColorLerp(Color, Int32)", traceTags1, etime, Stopwatch.GetTimestamp(), new string[] { "$exception" }, objArray1);
                }
                throw;
            }
            object[] objArray2 = new object[] { color };
            Tuple<string, string>[] traceTags2 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            if (logger.ShouldTrace("GetColorLerp(Color, Int32)", traceTags2, new string[] { null }, objArray2))
            {
                logger.TraceLeave("GetColorLerp(Color, Int32)", traceTags2, etime, Stopwatch.GetTimestamp(), new string[] { null }, objArray2);
            }
            return color;
        }
        /// <summary>
        /// Set by Init for the duration of the image build.
        /// </summary>
        private static bool initializing;
        /// <summary>
        /// Global switch read by both DrawString overloads. While it is false no glyph shows its
        /// letter, including the icons Init bakes, so it must be set before Init for the cached
        /// icons to carry letters.
        /// </summary>
        public static bool UseTextInGlyphs = false;
        /// <summary>
        /// Global switch read by every square-glyph paint method. Like UseTextInGlyphs, its value
        /// at Init time is baked into the cached icons, while live cell painting reads it again on
        /// every call.
        /// </summary>
        public static bool OutlineGlyphs = false;

        /// <summary>
        /// Text that CreateDeleteMarker draws in the Wingdings 2 font.
        /// </summary>
        static string wingdingCharForMarkedDelecte = "Ð";

    }

}
