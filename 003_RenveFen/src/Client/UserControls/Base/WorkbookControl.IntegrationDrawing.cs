/*
 * Draws the workbook's highlight overlay on a worker thread, rebuilds the active sheet from its
 * integration definition, switches the hidden support sheets between debug and normal view, and
 * keeps reconciliation sheets tidy. highlightCallback takes a multithreaddrawer bundle, paints one
 * static frame onto the supplied canvas and then repaints it every 50 ms with a shifting flash
 * phase until the shared cancelToken is cancelled. After that it disposes the bitmaps and graphics
 * it was handed. DrawIntegration and UpdateDebugMode hold a wbMain lock while they change the
 * workbook, and the row and column helpers unprotect the active sheet only for the length of their
 * edit.
 */
using System;
using System.Windows.Forms;
using DevExpress.Spreadsheet;
using SpreadsheetGear;
using RenveFen.Data;
using RenveFen.Data.DataIntegration;
using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.WBHighlights;
using RenveFen.Logic;
using RenveFen.Utilities;
using RenveFen.Utilities.WaitOperations;
using RenveFen.Utilities.Comments;
using DevExpress.Spreadsheet.Validation;
using DevExpress.Utils;
using DevExpress.XtraSpreadsheet.Commands;
using System.Globalization;
using System.Drawing;
using System.Threading;
using DevExpress.XtraLayout;
using DevExpress.XtraSpreadsheet;
using DevExpress.Utils.Serializing;
using System.Collections.Generic;
using DevExpress.DataProcessing;
using DevExpress.Spreadsheet.Navigation;
using DevExpress.Utils.Menu;
using DevExpress.XtraGrid.Implementation;
using System.Collections.Concurrent;
using DevExpress.XtraEditors;
using DevExpress.Spreadsheet.Commands;
using Color = System.Drawing.Color;

namespace RenveFen.Client.UserControls.Base
{
    public partial class WorkbookControl : MappableControl
    {
        #region Instance Variables
        /// <summary>
        /// Static, so every WorkbookControl instance writes through the same logger.
        /// </summary>
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(WorkbookControl));
        /// <summary>
        /// Holds the display state of one highlight: its flags, mapped count and colour. Id starts
        /// as an empty string and Color starts as white until they are assigned.
        /// </summary>
        public class HighlightObjectData
        {
            public string Id = "";
            public bool IsMappable;
            public bool IsLookup;
            public bool IsOpenGrouping;
            public bool IsClosingGrouping;
            public bool IsComment;
            public bool isCommentValidated;
            public bool isCommentValidatable;
            public bool HasAttachment;
            public System.Drawing.Color Color = System.Drawing.Color.White;
            public int MappedCount;
        }
        #endregion
        #region Multithread Drawers
        /// <summary>
        /// Carries everything highlightCallback needs as a single object argument. Once a bundle is
        /// handed over, the callback owns canvascopy and buffer and disposes both when it stops, so
        /// the caller must not use them afterwards.
        /// </summary>
        public class multithreaddrawer
        {
            public List<HighlightDefinitionRecord> Highlights;
            /// <summary>
            /// Target of all drawing. The first frame is painted straight onto it, and each later
            /// frame is composed off-screen and then copied onto it.
            /// </summary>
            public Graphics canvascopy;
            /// <summary>
            /// Base image that every animated frame starts from. Its size also sets the size of the
            /// callback's off-screen frame bitmap.
            /// </summary>
            public Bitmap buffer;
            public Bitmap mapicon;
            public Bitmap lookupicon;
            public Bitmap obGroupicon;
            public Bitmap cbGroupicon;
            /// <summary>
            /// Drawn centred on any record with an attachment. Its Width is read, so it has to be
            /// set whenever such a record exists.
            /// </summary>
            public Bitmap attacmenticon;
            public Bitmap iconBacking;
            public bool DrawBacking;
            public bool Animate;
            /// <summary>
            /// When set, highlight colours are passed through GetColorLerp with the current flash
            /// phase, so their appearance changes from frame to frame.
            /// </summary>
            public bool Flash;
            public bool drawBorders;
            public bool drawIcons;
            public bool panefrozen;
            public Rectangle panelrect;
        }
        /// <summary>
        /// Runs as a thread or pool callback with a multithreaddrawer. It makes up to four passes
        /// over Highlights (gradient backings, dashed borders, the icon strip, and attachment and
        /// comment markers), first onto the canvas and then in a loop through an off-screen bitmap.
        /// It returns only after cancellation and always disposes its drawing resources before
        /// returning.
        /// </summary>
        void highlightCallback(Object highlights)
        {
            // Direction of the flash phase: false means alpha is rising and true means it is
            // falling.
            bool forward = false;
            multithreaddrawer drawerparams = (multithreaddrawer)highlights;
            Graphics highlightbacking = drawerparams.canvascopy;
            // Same-size copy of buffer that each animated frame is composed on before being copied
            // onto the canvas.
            Bitmap highlightborders = new Bitmap(drawerparams.buffer,
            new Size(drawerparams.buffer.Width, drawerparams.buffer.Height));
            Graphics borderdrawer = Graphics.FromImage(highlightborders);
            Bitmap attachment = drawerparams.attacmenticon;

            // Flash phase passed to GetColorLerp. It starts at 1 and moves in steps of 16 between
            // -100 and 100.
            int alpha = 1;
            int len = 0;
            // A custom dash pattern is measured in multiples of the pen width, so with the 4 px
            // pens below, { 1, 1 } gives 4 px dashes and 4 px gaps.
            List<float[]> dashstyles = new List<float[]>()
            {
                new float[] { 1f, 1f }
            };

            bool goforever = true;

            // Short delay before the first frame. If cancellation arrives during it, no drawing
            // happens and control goes straight to the disposal at the end.
            Thread.Sleep(15);
            if (!cancelToken.IsCancellationRequested)
            {
                if (drawerparams.DrawBacking)
                {
                    // The first frame is painted directly onto the canvas, so highlights show
                    // before the first 50 ms tick.
                    foreach (HighlightDefinitionRecord record in drawerparams.Highlights)
                    {
                        // Attachment records and comment-only records are left to the marker pass
                        // at the end. A comment is drawn here only if it also marks a mappable or
                        // grouping cell.
                        if (record.hasattachment == true) continue;
                        if (record.isComment == true && record.ismappable == false && record.isopengrouping == false && record.isclosinggrouping == false) { continue; }

                        System.Drawing.Point inflatedtopleft = new Point((int)record.xpos, (int)record.ypos);
                        // Size comes from the two corner coordinates, truncated to int. For
                        // example, xpos 10.7 and xpos2 110.2 become 10 and 110, giving a width of
                        // 100.
                        Size sizeofrect = new System.Drawing.Size((int)record.xpos2 - (int)record.xpos, (int)record.ypos2 - (int)record.ypos);
                        Rectangle rect = new System.Drawing.Rectangle(inflatedtopleft, sizeofrect);
                        Color colour1 = record.colour1;
                        Color colour2 = record.colour2;
                        if (drawerparams.Flash)
                        {
                            colour1 = GetColorLerp(record.colour1, alpha);
                            colour2 = GetColorLerp(record.colour2, alpha);
                        }

                        // The gradient runs diagonally from the top-left corner in colour1 to the
                        // bottom-right corner in colour2.
                        System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(new System.Drawing.Point((int)record.xpos, (int)record.ypos), new System.Drawing.Point((int)record.xpos2, (int)record.ypos2), colour1, colour2);

                        // This break only leaves the current pass. Each later pass stops at its
                        // own check, the marker pass has no check, and the while loop then exits
                        // at its first test.
                        if (cancelToken.IsCancellationRequested) break;
                        FillRoundedRectangle(highlightbacking, brush, rect, 10);
                    }
                }
                if (drawerparams.drawBorders)
                {
                    foreach (HighlightDefinitionRecord record in drawerparams.Highlights)
                    {
                        if (record.hasattachment == true) continue;
                        if (record.isComment == true && record.ismappable == false && record.isopengrouping == false && record.isclosinggrouping == false) { continue; }

                        var colour1 = record.colour1;
                        if (drawerparams.Flash)
                        {
                            colour1 = GetColorLerp(record.colour1, alpha);
                        }


                        // A 4 px pen using the dash pattern above, with its offset scaled from
                        // len, drawn as a rounded rectangle with radius 10.
                        Pen pen = new Pen(colour1, 4f) { DashPattern = dashstyles[0], DashStyle = System.Drawing.Drawing2D.DashStyle.Custom, DashOffset = (float)(len * -0.33) };

                        Point inflatedtopleft = new Point((int)record.xpos, (int)record.ypos);
                        Size sizeofrect = new Size((int)record.xpos2 - (int)record.xpos, (int)record.ypos2 - (int)record.ypos);
                        Rectangle rect = new Rectangle(inflatedtopleft, sizeofrect);

                        if (cancelToken.IsCancellationRequested) break;
                        DrawRoundedRectangle(highlightbacking, pen, rect, 10);
                        pen.Dispose();
                    }
                }
                // Each icon is a 9 px wide strip starting 4 px left of xpos and as tall as
                // record.rectangle, bevelled with light lines on its top and left edges.
                if (drawerparams.drawIcons)
                {
                    foreach (HighlightDefinitionRecord record in drawerparams.Highlights)
                    {
                        if (record.hasattachment == true) continue;
                        if (record.isComment == true && record.ismappable == false && record.isopengrouping == false && record.isclosinggrouping == false) { continue; }

                        // Letters are anchored at the record rectangle's top-left corner moved 4
                        // px left, which places them on the strip.
                        System.Drawing.Point inflatedtopleft = record.rectangle.Location;
                        inflatedtopleft.X -= 4;

                        System.Drawing.Point buttontopleft = new Point((int)(record.xpos - 4), (int)record.ypos);
                        Size buttonheight = new System.Drawing.Size(9, record.rectangle.Height);
                        Rectangle rect = new System.Drawing.Rectangle(buttontopleft, buttonheight);
                        // The strip uses colour1 at full opacity, whatever alpha the record colour
                        // carries.
                        Color colour1 = Color.FromArgb(255, record.colour1);
                        Color colour2 = record.colour2;
                        if (drawerparams.Flash)
                        {
                            colour2 = GetColorLerp(record.colour2, alpha);
                        }
                        SolidBrush cBrush = new SolidBrush(colour1);
                        if (cancelToken.IsCancellationRequested) break;
                        highlightbacking.FillRectangle(cBrush, rect);
                        highlightbacking.DrawRectangle(Pens.Black, rect);
                        highlightbacking.DrawLine(Pens.LightGray, rect.Left, rect.Top, rect.Left, rect.Bottom);
                        highlightbacking.DrawLine(Pens.LightGray, rect.Left, rect.Top, rect.Right, rect.Top);

                        Font font = new Font("Tahoma", 6, FontStyle.Bold);
                        // Mappable cells show "M", or "L" for a lookup. A mapped count above zero,
                        // such as 3, is written 11 px lower and 1 px to the right of the letter.
                        if (record.ismappable)
                        {
                            inflatedtopleft.Y += 1;
                            if (record.islookup == false)
                            {
                                highlightbacking.DrawString("M", font, Brushes.White, inflatedtopleft);
                            }
                            else
                            {
                                highlightbacking.DrawString("L", font, Brushes.White, inflatedtopleft);
                            }
                            if (record.mappedCount > 0)
                            {
                                System.Drawing.Point p = inflatedtopleft;
                                p.Y += 11;
                                p.X += 1;
                                highlightbacking.DrawString(record.mappedCount.ToString(), font, Brushes.White, p);
                            }
                        }
                        // Grouping letters sit near the strip's bottom. With a height of 20 the
                        // anchor moves 9 px down, or 10 px when the cell is also mappable, because
                        // of the earlier +1.
                        if (record.isopengrouping)
                        {
                            inflatedtopleft.Y += (record.rectangle.Height - 11);
                            highlightbacking.DrawString("O", font, Brushes.White, inflatedtopleft);
                        }
                        if (record.isclosinggrouping)
                        {
                            inflatedtopleft.Y += (record.rectangle.Height - 11);
                            highlightbacking.DrawString("C", font, Brushes.White, inflatedtopleft);
                        }

                    }
                }
                // This pass runs whatever the flags are set to, so attachment and comment markers
                // appear even when backing, borders and icons are all turned off.
                foreach (HighlightDefinitionRecord record in drawerparams.Highlights)
                {
                    if (record.hasattachment == true)
                    {
                        Point loc = record.rectangle.Location;
                        // Centres the icon horizontally. A 60 px wide cell with a 16 px icon gives
                        // an offset of 30 − 8 = 22 px.
                        loc.X += (record.rectangle.Width / 2) - attachment.Width / 2;
                        highlightbacking.DrawImage(attachment, loc);
                    }
                    // The colour checks run in order, so Gray (the comment cannot be validated)
                    // overrides IndianRed (not validated), which overrides LightGreen (validated).
                    if (record.isComment == true)
                    {
                        Brush brush = Brushes.LightGreen;
                        if (record.isCommentValidated == false)
                        {
                            brush = Brushes.IndianRed;
                        }
                        if (record.CanCommentValidate == false)
                        {
                            brush = Brushes.Gray;
                        }
                        // When a comment shares a cell with a mappable or grouping icon that is
                        // being drawn, its triangle moves 4 px right, and continue skips the plain
                        // corner triangle.
                        if (record.ismappable == true || record.isclosinggrouping == true || record.isopengrouping == true)
                        {
                            if (drawerparams.drawIcons == true)
                            {
                                Point[] curvePoints = {
                                                    new Point(record.rectangle.Left+4, record.rectangle.Top),
                                                    new Point(record.rectangle.Left + 12, record.rectangle.Top),
                                                    new Point(record.rectangle.Left+4, record.rectangle.Top + 8),
                                                    new Point(record.rectangle.Left+4, record.rectangle.Top),
                                                };

                                highlightbacking.FillPolygon(brush, curvePoints);
                                highlightbacking.DrawPolygon(Pens.Black, curvePoints);
                                continue;
                            }
                        }
                        // The plain marker is a right triangle with 8 px legs in the cell's
                        // top-left corner.
                        Point[] cornerPoints = {
                                                new Point(record.rectangle.Left, record.rectangle.Top),
                                                new Point(record.rectangle.Left + 8, record.rectangle.Top),
                                                new Point(record.rectangle.Left, record.rectangle.Top + 8),
                                                new Point(record.rectangle.Left, record.rectangle.Top),
                                            };

                        highlightbacking.FillPolygon(brush, cornerPoints);
                        highlightbacking.DrawPolygon(Pens.Black, cornerPoints);
                    }
                }
                // Pushes any pending drawing to the canvas before the animation starts.
                highlightbacking.Flush();
            }
            else
            {
                goforever = false;
            }
            // Animation loop: one frame every 50 ms, repeating the same passes with the current
            // flash phase until cancellation is seen.
            while (goforever == true)
            {
                if (cancelToken.IsCancellationRequested)
                {
                    goforever = false;
                    break;
                }

                Thread.Sleep(50);
                if (cancelToken.IsCancellationRequested)
                {
                    goforever = false;
                    break;
                }
                // Each frame starts again from the base snapshot, so the previous frame's flashed
                // colours do not build up under the new ones.
                borderdrawer.DrawImageUnscaled(drawerparams.buffer, 0, 0);
                if (drawerparams.DrawBacking)
                {
                    foreach (HighlightDefinitionRecord record in drawerparams.Highlights)
                    {
                        if (record.hasattachment == true) continue;
                        if (record.isComment == true && record.ismappable == false && record.isopengrouping == false && record.isclosinggrouping == false) { continue; }

                        System.Drawing.Point inflatedtopleft = new Point((int)record.xpos, (int)record.ypos);
                        Size sizeofrect = new System.Drawing.Size((int)record.xpos2 - (int)record.xpos, (int)record.ypos2 - (int)record.ypos);
                        Rectangle rect = new System.Drawing.Rectangle(inflatedtopleft, sizeofrect);
                        Color colour1 = record.colour1;
                        Color colour2 = record.colour2;
                        if (drawerparams.Flash)
                        {
                            colour1 = GetColorLerp(record.colour1, alpha);
                            colour2 = GetColorLerp(record.colour2, alpha);
                        }

                        using System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(new System.Drawing.Point((int)record.xpos, (int)record.ypos), new System.Drawing.Point((int)record.xpos2, (int)record.ypos2), colour1, colour2);

                        // Clearing goforever makes the while loop end after this frame, even
                        // though break only leaves this foreach.
                        if (cancelToken.IsCancellationRequested)
                        {
                            goforever = false;
                            break;
                        }
                        FillRoundedRectangle(borderdrawer, brush, rect, 10);
                    }
                }
                if (drawerparams.drawBorders)
                {
                    foreach (HighlightDefinitionRecord record in drawerparams.Highlights)
                    {
                        if (record.hasattachment == true) continue;
                        if (record.isComment == true && record.ismappable == false && record.isopengrouping == false && record.isclosinggrouping == false) { continue; }

                        var colour1 = record.colour1;
                        if (drawerparams.Flash)
                        {
                            colour1 = GetColorLerp(record.colour1, alpha);
                        }


                        Pen pen = new Pen(colour1, 4f) { DashPattern = dashstyles[0], DashStyle = System.Drawing.Drawing2D.DashStyle.Custom, DashOffset = (float)(len * -0.33) };

                        Point inflatedtopleft = new Point((int)record.xpos, (int)record.ypos);
                        Size sizeofrect = new Size((int)record.xpos2 - (int)record.xpos, (int)record.ypos2 - (int)record.ypos);
                        Rectangle rect = new Rectangle(inflatedtopleft, sizeofrect);

                        if (cancelToken.IsCancellationRequested)
                        {
                            goforever = false;
                            break;
                        }
                        DrawRoundedRectangle(borderdrawer, pen, rect, 10);
                        pen.Dispose();
                    }
                }
                if (drawerparams.drawIcons)
                {
                    foreach (HighlightDefinitionRecord record in drawerparams.Highlights)
                    {
                        if (record.hasattachment == true) continue;
                        if (record.isComment == true && record.ismappable == false && record.isopengrouping == false && record.isclosinggrouping == false) { continue; }

                        System.Drawing.Point inflatedtopleft = record.rectangle.Location;
                        inflatedtopleft.X -= 4;

                        System.Drawing.Point buttontopleft = new Point((int)(record.xpos - 4), (int)record.ypos);
                        Size buttonheight = new System.Drawing.Size(9, record.rectangle.Height);
                        Rectangle rect = new System.Drawing.Rectangle(buttontopleft, buttonheight);
                        // The brush and font in this pass are using declarations, so they are
                        // disposed at the end of each record's iteration.
                        Color colour1 = Color.FromArgb(255, record.colour1);
                        using SolidBrush cBrush = new SolidBrush(colour1);
                        if (cancelToken.IsCancellationRequested)
                        {
                            goforever = false;
                            break;
                        }
                        borderdrawer.FillRectangle(cBrush, rect);
                        borderdrawer.DrawRectangle(Pens.Black, rect);
                        borderdrawer.DrawLine(Pens.Gray, rect.Left, rect.Top, rect.Left, rect.Bottom);
                        borderdrawer.DrawLine(Pens.Gray, rect.Left, rect.Top, rect.Right, rect.Top);

                        using Font font = new Font("Tahoma", 6, FontStyle.Bold);
                        if (record.ismappable)
                        {
                            inflatedtopleft.Y += 1;
                            if (record.islookup == false)
                            {
                                borderdrawer.DrawString("M", font, Brushes.White, inflatedtopleft);
                            }
                            else
                            {
                                borderdrawer.DrawString("L", font, Brushes.White, inflatedtopleft);
                            }
                            if (record.mappedCount > 0)
                            {
                                System.Drawing.Point p = inflatedtopleft;
                                p.Y += 11;
                                p.X += 1;
                                borderdrawer.DrawString(record.mappedCount.ToString(), font, Brushes.White, p);
                            }
                        }
                        if (record.isopengrouping)
                        {
                            inflatedtopleft.Y += (record.rectangle.Height - 11);
                            borderdrawer.DrawString("O", font, Brushes.White, inflatedtopleft);
                        }
                        if (record.isclosinggrouping)
                        {
                            inflatedtopleft.Y += (record.rectangle.Height - 11);
                            borderdrawer.DrawString("C", font, Brushes.White, inflatedtopleft);
                        }

                    }
                }
                foreach (HighlightDefinitionRecord record in drawerparams.Highlights)
                {
                    if (record.hasattachment == true)
                    {
                        Point loc = record.rectangle.Location;
                        loc.X += (record.rectangle.Width / 2) - attachment.Width / 2;
                        borderdrawer.DrawImage(attachment, loc);
                    }
                    if (record.isComment == true)
                    {
                        Brush brush = Brushes.LightGreen;
                        if (record.isCommentValidated == false)
                        {
                            brush = Brushes.IndianRed;
                        }
                        if (record.CanCommentValidate == false)
                        {
                            brush = Brushes.Gray;
                        }
                        if (record.ismappable == true || record.isclosinggrouping == true || record.isopengrouping == true)
                        {
                            if (drawerparams.drawIcons == true)
                            {
                                Point[] curvePoints = {
                                                    new Point(record.rectangle.Left+4, record.rectangle.Top),
                                                    new Point(record.rectangle.Left + 12, record.rectangle.Top),
                                                    new Point(record.rectangle.Left+4, record.rectangle.Top + 8),
                                                    new Point(record.rectangle.Left+4, record.rectangle.Top),
                                                };

                                borderdrawer.FillPolygon(brush, curvePoints);
                                borderdrawer.DrawPolygon(Pens.Black, curvePoints);
                                continue;
                            }
                        }
                        Point[] cornerPoints = {
                                                new Point(record.rectangle.Left, record.rectangle.Top),
                                                new Point(record.rectangle.Left + 8, record.rectangle.Top),
                                                new Point(record.rectangle.Left, record.rectangle.Top + 8),
                                                new Point(record.rectangle.Left, record.rectangle.Top),
                                            };

                        borderdrawer.FillPolygon(brush, cornerPoints);
                        borderdrawer.DrawPolygon(Pens.Black, cornerPoints);
                    }
                }
                // The finished frame reaches the canvas in a single copy rather than element by
                // element, so a partly drawn frame is never shown.
                highlightbacking.DrawImageUnscaled(highlightborders, 0, 0);

                if (cancelToken.IsCancellationRequested)
                {
                    goforever = false;
                    break;
                }
                // Trace of the phase: 1, 17, 33 … 97, then 113 is clamped to 100 and the direction
                // flips; it falls 84, 68 … −92, then −108 is clamped to −100 and it rises again.
                if (forward == false)
                {
                    alpha += 16;
                }
                else
                {
                    alpha += -16;
                }

                if (alpha > 100)
                {
                    forward = !forward;
                    alpha = 100;
                }
                if (alpha < (-100))
                {
                    forward = !forward;
                    alpha = -100;
                }
                if (len >= 18)
                {
                    len = 0;
                }
                if (cancelToken.IsCancellationRequested)
                {
                    goforever = false;
                }
            }
            // The callback owns these objects: the base bitmap, the frame bitmap and both Graphics
            // are disposed here on every path out, including cancellation before the first frame.
            drawerparams.buffer.Dispose();
            highlightborders.Dispose();
            borderdrawer.Dispose();
            highlightbacking.Dispose();
        }
        #endregion
        /// <summary>
        /// Rebuilds the active sheet from the current integration definition. The sheet is exported
        /// to xlsx bytes and opened in a temporary DevExpress workbook, redrawn there in RunMode,
        /// and saved back as base64 into ThisWorkbook.OriginalFile, which PopulateWorkBook then
        /// loads.
        /// </summary>
        public void DrawIntegration(bool redesign)
        {
            // Definitions are loaded before CurrentIntegrationDefinition is read below for the
            // sheet name and the drawing.
            LoadIntegrationDefinitionsForWorkbook();

            DevExpress.Spreadsheet.Workbook csTemp = new DevExpress.Spreadsheet.Workbook();
            // The workbook set stays locked while the sheet is exported, rebuilt and re-read, so
            // the sheet is not changed partway through. PopulateWorkBook swaps in a new workbook
            // set, so the set locked here is the one released below.
            var lockedWorkbookSet = wbMain.ActiveWorkbookSet;
            lockedWorkbookSet.GetLock();
            try
            {

            var data = wbMain.ActiveWorksheet.SaveToMemory(FileFormat.Xlsx);
            csTemp.LoadDocument(data, DevExpress.Spreadsheet.DocumentFormat.OpenXml);

            // The temporary workbook uses the current UI culture, so values and formats are read
            // the same way the user sees them.
            CultureInfo culture = CultureInfo.CurrentCulture;
            csTemp.Options.Culture = culture;
            // The sheet is chosen by the definition's SheetName, so that sheet has to exist in the
            // exported document.
            DevExpress.Spreadsheet.Worksheet wsTemp = csTemp.Worksheets[CurrentIntegrationDefinition.SheetName];
            IntegrationDefinitionUtils.DrawSheetFromIntegrationDefinition(IntegrationDefinitionUtils.DrawingModes.RunMode, wsTemp, CurrentIntegrationDefinition, redesign);

            // The redrawn document becomes the workbook's stored file. This must happen before
            // PopulateWorkBook so that the rebuild picks up the new content.
            ThisWorkbook.OriginalFile = Convert.ToBase64String(csTemp.SaveDocument(DevExpress.Spreadsheet.DocumentFormat.OpenXml));

            PopulateWorkBook();
            // Runs while the lock is still held, so values are saved and refreshed against the
            // rebuilt workbook before anything else can touch it.
            SaveAndUpdateValues();
            }
            finally
            {
                lockedWorkbookSet.ReleaseLock();
                // The temporary DevExpress workbook is disposed here, whether or not the redraw
                // succeeded.
                csTemp.Dispose();
            }
            // Runs again after the rebuild, outside the lock, so the loaded definitions match the
            // workbook that PopulateWorkBook installed.
            LoadIntegrationDefinitionsForWorkbook();
        }
        /// <summary>
        /// Runs DrawIntegration without redesign behind a blocking wait form with the Redraw
        /// action. The using block's body is empty because all the work is done in the delegate
        /// given to the wait operation.
        /// </summary>
        public void DisplayWaitDrawingIntegration()
        {
               bool redesign = false;
               using( new BlockingWaitOperation((int)DisplayWaitForm.ActionEnum.Redraw, controller =>
               {
                   DrawIntegration(redesign);
               }) )
               {
               }

        }

        /// <summary>
        /// Read by highlightCallback before each drawing step. Once it is cancelled, the drawing
        /// thread finishes its current frame at most, then disposes its resources and returns.
        /// </summary>
        private CancellationToken cancelToken;

        /// <summary>
        /// Switches the five hidden support sheets (mapping, attachment, grouping, comment and
        /// report) together, behind a blocking wait form and under a wbMain lock. The menu check
        /// mark and the save button follow the new mode.
        /// </summary>
        public void UpdateDebugMode(bool newValue)
        {
            #region Wait Operation
            using (new BlockingWaitOperation((int)DisplayWaitForm.ActionEnum.ShowDev, conroller =>
            {
            #endregion
                // The field and the menu check are updated before the sheets, so they change even
                // if switching a sheet fails.
                _adminDebugMode = newValue;
                debugModeToolStripMenuItem.Checked = _adminDebugMode;

                wbMain.GetLock();
                try
                {

                #region Mapping Sheet
                var workSheet = WorkbookUtils.GetMappingWorksheet(wbMain.ActiveWorkbook);
                // In debug mode each sheet is unprotected and then made visible. Otherwise it is
                // set to VeryHidden, which the user cannot unhide from the sheet tabs, and
                // protected again.
                if (_adminDebugMode)
                {
                    WorkbookUtils.UnprotectSheet(workSheet);
                    workSheet.Visible = SheetVisibility.Visible;
                    // Debug mode always enables saving.
                    btnSave.Enabled = true;
                }
                else
                {
                    workSheet.Visible = SheetVisibility.VeryHidden;
                    WorkbookUtils.ProtectSheet(workSheet);
                    // Leaving debug mode disables saving only for a non-editable workbook; an
                    // editable one keeps its current save button state.
                    if (!_editable)
                    {
                        btnSave.Enabled = false;
                    }
                }
                #endregion
                #region Attachment Sheet
                var attachmentSheet = WorkbookUtils.GetAttachmentWorksheet(wbMain.ActiveWorkbook);
                if (_adminDebugMode)
                {
                    WorkbookUtils.UnprotectSheet(attachmentSheet);
                    attachmentSheet.Visible = SheetVisibility.Visible;
                }
                else
                {
                    attachmentSheet.Visible = SheetVisibility.VeryHidden;
                    WorkbookUtils.ProtectSheet(attachmentSheet);
                }
                #endregion
                #region Grouping Sheet
                var groupingSheet = WorkbookUtils.GetGroupingWorksheet(wbMain.ActiveWorkbook);
                if (_adminDebugMode)
                {
                    WorkbookUtils.UnprotectSheet(groupingSheet);
                    groupingSheet.Visible = SheetVisibility.Visible;
                }
                else
                {
                    groupingSheet.Visible = SheetVisibility.VeryHidden;
                    WorkbookUtils.ProtectSheet(groupingSheet);
                }
                #endregion
                #region Comment Sheet
                var commentSheet = WorkbookUtils.GetCommentWorkSheet(wbMain.ActiveWorkbook);
                if (_adminDebugMode)
                {
                    WorkbookUtils.UnprotectSheet(commentSheet);
                    commentSheet.Visible = SheetVisibility.Visible;
                }
                else
                {
                    commentSheet.Visible = SheetVisibility.VeryHidden;
                    WorkbookUtils.ProtectSheet(commentSheet);
                }
                #endregion
                #region Report Sheet
                var reportSheet = WorkbookUtils.GetHiddenReportWorksheet(wbMain.ActiveWorkbook);
                if (_adminDebugMode)
                {
                    WorkbookUtils.UnprotectSheet(reportSheet);
                    reportSheet.Visible = SheetVisibility.Visible;
                }
                else
                {
                    reportSheet.Visible = SheetVisibility.VeryHidden;
                    WorkbookUtils.ProtectSheet(reportSheet);
                }
                #endregion
                }
                finally
                {
                    // The lock taken above is released after all five sheets have been switched, or if switching fails.
                    wbMain.ReleaseLock();
                }
            #region Wait Operation
            })) {}
            #endregion 
        }
        #region general events

        /// <summary>
        /// Unprotects the active sheet to resize its reconciliation columns. The sheet is
        /// re-protected in finally on every path, whether or not it was protected beforehand.
        /// </summary>
        void AutoSizeReconColumns()
        {
            SpreadsheetGear.IWorksheet ws=wbMain.ActiveWorkbook.ActiveWorksheet;
            try
            {
                WorkbookUtils.UnprotectSheet(ws);
                WorkbookUtils.ResizeReconColumns(ws);
            }
            finally
            {
                WorkbookUtils.ProtectSheet(ws);
            }
        }
        /// <summary>
        /// Adds rowsToAdd reconciliation rows one at a time. A count of zero or less adds nothing
        /// but still unprotects and re-protects the sheet.
        /// </summary>
        void AddRows(int rowsToAdd)
        {
            SpreadsheetGear.IWorksheet ws= wbMain.ActiveWorkbook.ActiveWorksheet;
            try
            {
                // Layout is suspended so the control is not laid out again after every added row.
                // ResumeLayout in finally restores it even if adding a row throws.
                this.wbMain.SuspendLayout();
                WorkbookUtils.UnprotectSheet(ws);
                for (int i = 0; i < rowsToAdd; i++)
                {
                    WorkbookUtils.AddReconRow(ws);
                }
            }
            finally
            {
                WorkbookUtils.ProtectSheet(ws);
                this.wbMain.ResumeLayout();
            }
        }
        /// <summary>
        /// Deletes rowsToDelete reconciliation rows one at a time on the active sheet, which is
        /// unprotected for the loop and always re-protected afterwards.
        /// </summary>
        void DeleteRows(int rowsToDelete)
        {
            var ws = wbMain.ActiveWorkbook.ActiveWorksheet;
            try
            {
                WorkbookUtils.UnprotectSheet(ws);
                for (int i = 0; i < rowsToDelete; i++)
                {
                    WorkbookUtils.DeleteReconRow(ws);
                }
            }
            finally
            {
                WorkbookUtils.ProtectSheet(ws);
            }
        }
       
        /// <summary>
        /// Colours each reconciliation sheet's tab and target cell orange while the sheet is not
        /// ready and transparent once it is, and runs CheckDataSheet on sheets that have an
        /// integration definition. Errors on one sheet are swallowed so that the remaining sheets
        /// are still checked.
        /// </summary>
        void CheckForReconTab()
        {
            var activeWb = wbMain.ActiveWorkbook;
            
            // The whole check is skipped when the sheet returned by Sheets.Peek() is the active
            // one.
            if (!activeWb.Sheets.Peek().Active)
            {
                foreach (SpreadsheetGear.IWorksheet sheet in activeWb.Worksheets)
                {
                    if (WorkbookUtils.IsReconSheet(sheet))
                    {
                        try
                        {
                            // The reconciliation cell address is split into a sheet name (Item1)
                            // and a cell reference (Item2), and the sheet is looked up by that
                            // name.
                            var sheetAndCell = WorkbookUtils.GetSheetAndCell(WorkbookUtils.GetReconCellAddress(sheet));
                            var reconWS = activeWb.Worksheets[sheetAndCell.Item1];
                            // A "#REF" in either part marks a broken reference, so that sheet is
                            // left uncoloured.
                            if( sheetAndCell.Item1=="#REF" || sheetAndCell.Item2=="#REF")
                            {
                                continue;
                            }
                            // UnprotectSheet reports whether the sheet was protected, so
                            // protection is put back only where it had been.
                            var wasProtected = WorkbookUtils.UnprotectSheet(reconWS);
                            var reconCell = reconWS.Cells[sheetAndCell.Item2];
                            var wasLocked = reconCell.Locked;
                            // We need to unlock the cell to change colour
                            if (wasLocked) { reconCell.Locked = false; }

                            // The readiness test is applied to the reconciliation sheet itself,
                            // while the colour goes on both its tab and the target cell, which can
                            // be on another sheet.
                            if (!WorkbookUtils.IsReconSheetReady(sheet))
                            {
                                sheet.Tab.Color = Colors.Orange;
                                reconCell.Interior.Color = Colors.Orange;
                            }
                            else
                            {
                                sheet.Tab.Color = Colors.Transparent;
                                reconCell.Interior.Color = Colors.Transparent;
                            }

                            // Restore lock state
                            if (wasLocked) { reconCell.Locked = true; }
                            // Restore protect state
                            if (wasProtected) { WorkbookUtils.ProtectSheet(reconWS); }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else
                    {
                        // Non-reconciliation sheets are checked only when an integration
                        // definition is found for their name; sheets without one are left alone.
                        var def = GetIntegrationDefinitionForWorksheet(sheet.Name);
                        if (def != null)
                        {
                            try
                            {
                                CheckDataSheet(def, sheet);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
        }

        
        #endregion
    }
}
