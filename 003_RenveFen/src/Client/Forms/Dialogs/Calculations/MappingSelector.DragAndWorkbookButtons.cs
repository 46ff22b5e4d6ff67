/*
 * Lets the user drag a saved mappable cell record out of the grid and drop it on a calculation
 * template cell to create a link, and also holds toolbar handlers and small state accessors for
 * the control. A left mouse press arms a drag check by storing the time and screen cursor position
 * in shared fields. StartDragOperation hit-tests a grid point, refuses deleted or unsaved records,
 * builds a translucent drag cursor and runs the blocking DoDragDrop. After a Copy drop it reads
 * the target from static fields of CalculationMappingManager, asks for confirmation and creates
 * the link. Every method uses the same tracing wrapper: it traces entry when allowed, traces
 * exceptions and rethrows them, and traces exit with any return value.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using RenveFen.Tracer.Serilog.Adapters;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using System.Drawing.Imaging;
using RenveFen.Data;
using RenveFen.Client.Helpers;

namespace RenveFen.Client.Forms.Dialogs.Calculations
{
    public partial class MappingSelector : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// Only a left press while no drag check is pending arms one. A second press while
        /// CheckForDrag is already true keeps the first recorded time and point. Cursor.Position is
        /// in screen coordinates, not the grid-relative e.Location.
        /// </summary>
        private void gridControl1_MouseDown(object sender, MouseEventArgs e)
        {
            // Tracing setup shared by every method here. Private handlers use trace level 2, and
            // the public methods further down use level 1. traceStart stays 0 when entry tracing
            // is skipped, so a later TraceLeave then receives a zero start timestamp.
            const String traceMethod = "gridControl1_MouseDown(Object, MouseEventArgs)";
            Tuple<String, String>[] traceLevel = { Tuple.Create("traceLevel", "2") };
            String[] traceNames = { "sender", "e" };
            Object[] traceValues = { sender, e };
            long traceStart = 0;

            // ShouldTrace is asked separately at entry, on exception and at exit, each time with
            // the names and values that call would log.
            if (MappingSelectorTracer.ShouldTrace(traceMethod, traceLevel, traceNames, traceValues))
            {
                MappingSelectorTracer.TraceEnter(traceMethod, traceLevel, traceNames, traceValues);
                traceStart = Stopwatch.GetTimestamp();
            }

            try
            {
                if (!CheckForDrag && e.Button == MouseButtons.Left)
                {
                    CheckForDrag = true;
                    DragCheckStart = DateTime.Now;
                    DragStartPoint = Cursor.Position;
                }
            }
            catch (Exception _ex)
            {
                String[] exNames = { "$exception" };
                Object[] exValues = { _ex };
                if (MappingSelectorTracer.ShouldTrace(traceMethod, traceLevel, exNames, exValues))
                    MappingSelectorTracer.TraceLeave(traceMethod, traceLevel, traceStart, Stopwatch.GetTimestamp(), exNames, exValues);

                // A bare throw rethrows the same exception with its stack trace intact, so tracing
                // only observes the failure and never swallows it.
                throw;
            }

            // A normal exit from a void method is traced with null name and value arrays because
            // there is no result to log.
            if (MappingSelectorTracer.ShouldTrace(traceMethod, traceLevel, (String[])null, (Object[])null))
                MappingSelectorTracer.TraceLeave(traceMethod, traceLevel, traceStart, Stopwatch.GetTimestamp(), (String[])null, (Object[])null);
        }

        /// <summary>
        /// Location is a point in grid coordinates, passed straight to CalcHitInfo. Only a hit on a
        /// real data cell, with a column and a row handle of zero or more, can start a drag.
        /// DevExpress uses negative handles for group and special rows, so those are ignored.
        /// </summary>
        private void StartDragOperation(Point Location)
        {
            const String traceMethod = "StartDragOperation(Point)";
            Tuple<String, String>[] traceLevel = { Tuple.Create("traceLevel", "2") };
            String[] traceNames = { "Location" };
            Object[] traceValues = { Location };
            long traceStart = 0;

            if (MappingSelectorTracer.ShouldTrace(traceMethod, traceLevel, traceNames, traceValues))
            {
                MappingSelectorTracer.TraceEnter(traceMethod, traceLevel, traceNames, traceValues);
                traceStart = Stopwatch.GetTimestamp();
            }

            try
            {
                GridHitInfo location = gridView1.CalcHitInfo(Location);

                if (location != null && location.Column != null && location.RowHandle >= 0)
                {
                    // Create drag end object
                    RenveFen.Client.Helpers.CalculationMappingManager.MappableRecord record = gridView1.GetRow(location.RowHandle) as RenveFen.Client.Helpers.CalculationMappingManager.MappableRecord;

                    // Records flagged for deletion and records with unsaved changes are refused
                    // with a message box. In these two branches no drag starts, and isDraggingLink
                    // and CheckForDrag are left unchanged.
                    if (record.FlaggedForDeletion == true)
                    {
                        MessageBox.Show("This mappable cell definition will be deleted on the next save and can no longer be used for mapping.", "Map definition marked for deletion.");
                    }
                    else if (record.RequiresSave == true)
                    {
                        MessageBox.Show("This mappable cell definition is not saved. Please save your workbook before trying to link this definition to a calculation template cell.", "Unsaved map definition");
                    }
                    else
                    {
                        // The flag is raised before DoDragDrop so that IsDragging reports true for
                        // the whole modal drag loop.
                        isDraggingLink = true;

                        GridViewInfo viewInfo = gridView1.GetViewInfo() as GridViewInfo;
                        GridRowInfo rowInfo = viewInfo.GetGridRowInfo(location.RowHandle);

                        // Transparency setup
                        Rectangle rc = new Rectangle(0, 0, 280, 50);
                        // The drag image is 280 by 50 pixels. round is the right-hand 250 pixels
                        // starting at x 30, which leaves the left strip for the 24-pixel cell icon
                        // drawn at (1, 1). rect is the lower half of that area, y 25 to 50, where
                        // the value is written.
                        Rectangle round = new Rectangle(30, 00, 250, 50);
                        Rectangle rect = new Rectangle(30, 25, 250, 25);

                        Bitmap bmp = new Bitmap(rc.Width, rc.Height);
                        Graphics gm = Graphics.FromImage(bmp);
                        // Draws a white rounded box with corner radius 15 and a gray outline. The
                        // selected cell's location name goes in its upper part, padded with three
                        // leading spaces to clear the curved corner.
                        gm.FillPath(Brushes.White, GraphicsHelpers.RoundedRect(round, 15));
                        gm.DrawPath(Pens.Gray, GraphicsHelpers.RoundedRect(round, 15));
                        gm.DrawString($"   {SelectedCell.LocationName}", System.Drawing.SystemFonts.DefaultFont, ((System.Drawing.Brush)(System.Drawing.Brushes.Black)), round);

                        // Far alignment right-aligns the value inside rect. With no trimming the
                        // text is not cut short with an ellipsis. The "#,##0.00" format turns
                        // 1234567.8 into "1,234,567.80" and -5 into "-5.00".
                        StringFormat format = new StringFormat(StringFormatFlags.FitBlackBox);
                        format.Alignment = StringAlignment.Far;
                        format.Trimming = StringTrimming.None;

                        Font font = new Font("Courier New", 10, FontStyle.Bold);

                        // Uses SelectedCell.Value and LocationName, not the dragged record. These
                        // come from whichever cell is currently selected on the control.
                        gm.DrawString($"{SelectedCell.Value.ToString("#,##0.00")}", font, Brushes.Black, rect, format);

                        // gm is flushed and disposed before bmp is read back as a source image, so
                        // all drawing is committed first.
                        gm.Flush();
                        gm.Dispose();

                        Bitmap bmp2 = new Bitmap(rc.Width, rc.Height);
                        Bitmap bmp3 = new Bitmap(rc.Width, rc.Height);

                        Graphics gm2 = Graphics.FromImage(bmp2);
                        Graphics gm3 = Graphics.FromImage(bmp3);

                        ImageAttributes attributes2 = new ImageAttributes();
                        // The matrix (1, 1, 1, 0.9) leaves colors as they are and scales alpha to
                        // 90%. An opaque pixel with alpha 255 becomes about 229, so the cursor
                        // image is slightly see-through.
                        attributes2.SetColorMatrix(new ColorMatrix(GetColorMatrix(1f, 1f, 1f, 0.9f)), ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

                        ImageAttributes attributes3 = new ImageAttributes();
                        attributes3.SetColorMatrix(new ColorMatrix(GetColorMatrix(2.1f, 1.3f, 1.3f, 0.8f)), ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

                        // Copies the whole 280 by 50 source into bmp2 through the alpha-reducing
                        // attributes. bmp2 is the image that becomes the accepting cursor.
                        gm2.DrawImage(bmp, rc, 0, 0, 280, 50, GraphicsUnit.Pixel, attributes2);

                        gm3.DrawImage(bmp, rc, 0, 0, 280, 50, GraphicsUnit.Pixel, attributes3);

                        // The icon shows the record's link state. The mapped icon is the default,
                        // and it is swapped for the plain mappable icon when the record has no
                        // linked endpoints yet (Count == 0).
                        Bitmap cellBitmap = global::RenveFen.Client.Helpers.WBHighlights.RenveFenCellGFX.MappedCellBitmap24;

                        if (record.LinkedEndpoints.Count == 0)
                        {
                            cellBitmap = global::RenveFen.Client.Helpers.WBHighlights.RenveFenCellGFX.MappableCellBitmap24;
                        }

                        // The icon is drawn unscaled after the translucent copy, so it stays fully
                        // opaque on top of the faded image.
                        gm2.DrawImageUnscaled(cellBitmap, 1, 1);
                        gm3.DrawImageUnscaled(global::RenveFen.Client.Helpers.WBHighlights.RenveFenCellGFX.MappableCellBitmap24, 1, 1);

                        // The accepting cursor is built from an icon handle made from bmp2 and
                        // stored in a static field of CalculationMappingManager. The refusing
                        // cursor is the standard No cursor. The GiveFeedback handler turns off the
                        // default drag cursors so these can be used instead.
                        RenveFen.Client.Helpers.CalculationMappingManager.DragMapCursorOK = RenveFen.Client.Helpers.CalculationMappingManager.CreateDragCursor(bmp2.GetHicon(), 0, 10);
                        RenveFen.Client.Helpers.CalculationMappingManager.DragMapCursorBAD = Cursors.No;

                        Cursor = RenveFen.Client.Helpers.CalculationMappingManager.DragMapCursorOK;

                        // DoDragDrop blocks until the user drops or cancels. The payload is
                        // record.Tag and only Copy is offered, so a result of Copy means a drop
                        // target accepted it.
                        DragDropEffects result = RootGridControll.DoDragDrop(record.Tag, DragDropEffects.Copy);

                        // Once DoDragDrop has returned, whatever the result, the drag objects are
                        // cleaned up, the default cursor is restored, both drag flags are cleared
                        // and the Font is disposed.
                        CalculationMappingManager.CleanupDragObjects();

                        Cursor = Cursors.Default;

                        isDraggingLink = false;
                        CheckForDrag = false;

                        font.Dispose();

                        // On an accepted drop, the target control, the item ID and the drop cell
                        // are read from static fields of CalculationMappingManager that were
                        // filled in during the drop. linkDesc is built from the control's
                        // calculation type, the item tag and DragDropItemID.
                        if (result == DragDropEffects.Copy)
                        {
                            CellTag endpoint = (CellTag)(CalculationMappingManager.DropTargetCell.Tag);
                            String linkDesc = CalculationMappingManager.GetCalculationItemDescription(CalculationMappingManager.MappingToControl.CalculationType, CalculationMappingManager.GetItemTag(CalculationMappingManager.GetMappableControlCalculationType(CalculationMappingManager.MappingToControl)), CalculationMappingManager.DragDropItemID);

                            // The link is created only when the user presses OK. It uses the
                            // target control, the dropped item ID and the record's MapSheetRowID.
                            // Cancel leaves everything unlinked.
                            if (MessageBox.Show($"Link mappable cell '{record.SheetName}: {record.Name}'\nto calculation '{CalculationMappingManager.GetMappableControlCalculationType(CalculationMappingManager.MappingToControl)}:\n{linkDesc}\n\nAre you sure?", "Create New Link:", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                            {
                                LinkMappableCellToCalculation(CalculationMappingManager.MappingToControl, CalculationMappingManager.DragDropItemID, record.MapSheetRowID);
                            }
                        }

                        // MappingToControl is cleared after every completed drag, accepted or not,
                        // so a later drag cannot read an old target.
                        CalculationMappingManager.MappingToControl = null;
                    }
                }
            }
            catch (Exception _ex)
            {
                String[] exNames = { "$exception" };
                Object[] exValues = { _ex };
                if (MappingSelectorTracer.ShouldTrace(traceMethod, traceLevel, exNames, exValues))
                    MappingSelectorTracer.TraceLeave(traceMethod, traceLevel, traceStart, Stopwatch.GetTimestamp(), exNames, exValues);

                throw;
            }

            if (MappingSelectorTracer.ShouldTrace(traceMethod, traceLevel, (String[])null, (Object[])null))
                MappingSelectorTracer.TraceLeave(traceMethod, traceLevel, traceStart, Stopwatch.GetTimestamp(), (String[])null, (Object[])null);
        }

        /// <summary>
        /// Builds a 5 by 5 GDI+ color matrix that scales R, G, B and A by r, g, b and a along the
        /// diagonal. The last row and column form the zero-offset homogeneous part. For example,
        /// with r=2.1 a gray channel of 128 becomes 268.8, and GDI+ clamps that to 255. This method
        /// does no clamping itself.
        /// </summary>
        private float[][] GetColorMatrix(float r, float g, float b, float a)
        {
            const String traceMethod = "GetColorMatrix(Single, Single, Single, Single)";
            Tuple<String, String>[] traceLevel = { Tuple.Create("traceLevel", "2") };
            String[] traceNames = { "r", "g", "b", "a" };
            Object[] traceValues = { r, g, b, a };
            long traceStart = 0;

            if (MappingSelectorTracer.ShouldTrace(traceMethod, traceLevel, traceNames, traceValues))
            {
                MappingSelectorTracer.TraceEnter(traceMethod, traceLevel, traceNames, traceValues);
                traceStart = Stopwatch.GetTimestamp();
            }

            float[][] retVal;

            try
            {
                retVal = new float[][]{
					new float[]{r,0,0,0,0},
					new float[]{0,g,0,0,0},
					new float[]{0,0,b,0,0},
					new float[]{0,0,0,a,0}, //alpha values
					new float[]{0,0,0,0,1}};
            }
            catch (Exception _ex)
            {
                String[] exNames = { "$exception" };
                Object[] exValues = { _ex };
                if (MappingSelectorTracer.ShouldTrace(traceMethod, traceLevel, exNames, exValues))
                    MappingSelectorTracer.TraceLeave(traceMethod, traceLevel, traceStart, Stopwatch.GetTimestamp(), exNames, exValues);

                throw;
            }

            // The return value is traced under a null name, since it has no parameter name.
            String[] retNames = { null };
            Object[] retValues = { retVal };
            if (MappingSelectorTracer.ShouldTrace(traceMethod, traceLevel, retNames, retValues))
                MappingSelectorTracer.TraceLeave(traceMethod, traceLevel, traceStart, Stopwatch.GetTimestamp(), retNames, retValues);

            return retVal;
        }

        /// <summary>
        /// The button hides itself before SaveNameChanges runs. If SaveNameChanges throws, the
        /// button stays hidden.
        /// </summary>
        private void barButtonItem1_ItemClick(object sender, ItemClickEventArgs e)
        {
            const String traceMethod = "barButtonItem1_ItemClick(Object, ItemClickEventArgs)";
            Tuple<String, String>[] traceLevel = { Tuple.Create("traceLevel", "2") };
            String[] traceNames = { "sender", "e" };
            Object[] traceValues = { sender, e };
            long traceStart = 0;

            if (MappingSelectorTracer.ShouldTrace(traceMethod, traceLevel, traceNames, traceValues))
            {
                MappingSelectorTracer.TraceEnter(traceMethod, traceLevel, traceNames, traceValues);
                traceStart = Stopwatch.GetTimestamp();
            }

            try
            {
                barButtonItem1.Visibility = BarItemVisibility.Never;
                SaveNameChanges();
            }
            catch (Exception _ex)
            {
                String[] exNames = { "$exception" };
                Object[] exValues = { _ex };
                if (MappingSelectorTracer.ShouldTrace(traceMethod, traceLevel, exNames, exValues))
                    MappingSelectorTracer.TraceLeave(traceMethod, traceLevel, traceStart, Stopwatch.GetTimestamp(), exNames, exValues);

                throw;
            }

            if (MappingSelectorTracer.ShouldTrace(traceMethod, traceLevel, (String[])null, (Object[])null))
                MappingSelectorTracer.TraceLeave(traceMethod, traceLevel, traceStart, Stopwatch.GetTimestamp(), (String[])null, (Object[])null);
        }

        /// <summary>
        /// Opens the linked workbook at no particular location by relying on OpenWorkbook's empty
        /// default for toLocation.
        /// </summary>
        private void goToWorkbookButton_ItemClick(object sender, ItemClickEventArgs e)
        {
            const String traceMethod = "goToWorkbookButton_ItemClick(Object, ItemClickEventArgs)";
            Tuple<String, String>[] traceLevel = { Tuple.Create("traceLevel", "2") };
            String[] traceNames = { "sender", "e" };
            Object[] traceValues = { sender, e };
            long traceStart = 0;

            if (MappingSelectorTracer.ShouldTrace(traceMethod, traceLevel, traceNames, traceValues))
            {
                MappingSelectorTracer.TraceEnter(traceMethod, traceLevel, traceNames, traceValues);
                traceStart = Stopwatch.GetTimestamp();
            }

            try
            {
                OpenWorkbook();
            }
            catch (Exception _ex)
            {
                String[] exNames = { "$exception" };
                Object[] exValues = { _ex };
                if (MappingSelectorTracer.ShouldTrace(traceMethod, traceLevel, exNames, exValues))
                    MappingSelectorTracer.TraceLeave(traceMethod, traceLevel, traceStart, Stopwatch.GetTimestamp(), exNames, exValues);

                throw;
            }

            if (MappingSelectorTracer.ShouldTrace(traceMethod, traceLevel, (String[])null, (Object[])null))
                MappingSelectorTracer.TraceLeave(traceMethod, traceLevel, traceStart, Stopwatch.GetTimestamp(), (String[])null, (Object[])null);
        }

        /// <summary>
        /// Does nothing when LinkedWindowLockInfo is null. Otherwise it picks a workbook viewer on
        /// MainTCForm by the calculation type code "TP", "PH" or "TR", passing the company ID,
        /// calculation ID, lock ID, toLocation and false. The three tests are separate ifs, but the
        /// codes differ, so at most one runs. Any other code opens nothing.
        /// </summary>
        private void OpenWorkbook(String toLocation = "")
        {
            const String traceMethod = "OpenWorkbook(String)";
            Tuple<String, String>[] traceLevel = { Tuple.Create("traceLevel", "2") };
            String[] traceNames = { "toLocation" };
            Object[] traceValues = { toLocation };
            long traceStart = 0;

            if (MappingSelectorTracer.ShouldTrace(traceMethod, traceLevel, traceNames, traceValues))
            {
                MappingSelectorTracer.TraceEnter(traceMethod, traceLevel, traceNames, traceValues);
                traceStart = Stopwatch.GetTimestamp();
            }

            try
            {
                if (LinkedWindowLockInfo != null)
                {
                    if (CurrentMapDataBlock.CurrentCalculationType == "TP")
                    {
                        Program.MainTCForm.ShowWorkbook(CurrentMapDataBlock.CurrentCompanyID, CurrentMapDataBlock.CurrentCalculationID, LinkedWindowLockInfo.LockID, toLocation, false);
                    }
                    if (CurrentMapDataBlock.CurrentCalculationType == "PH")
                    {
                        Program.MainTCForm.ShowProvWorkbook(CurrentMapDataBlock.CurrentCompanyID, CurrentMapDataBlock.CurrentCalculationID, LinkedWindowLockInfo.LockID, toLocation, false);
                    }
                    if (CurrentMapDataBlock.CurrentCalculationType == "TR")
                    {
                        Program.MainTCForm.ShowTRWorkbook(CurrentMapDataBlock.CurrentCompanyID, CurrentMapDataBlock.CurrentCalculationID, LinkedWindowLockInfo.LockID, toLocation, false);
                    }
                }
            }
            catch (Exception _ex)
            {
                String[] exNames = { "$exception" };
                Object[] exValues = { _ex };
                if (MappingSelectorTracer.ShouldTrace(traceMethod, traceLevel, exNames, exValues))
                    MappingSelectorTracer.TraceLeave(traceMethod, traceLevel, traceStart, Stopwatch.GetTimestamp(), exNames, exValues);

                throw;
            }

            if (MappingSelectorTracer.ShouldTrace(traceMethod, traceLevel, (String[])null, (Object[])null))
                MappingSelectorTracer.TraceLeave(traceMethod, traceLevel, traceStart, Stopwatch.GetTimestamp(), (String[])null, (Object[])null);
        }

        /// <summary>
        /// Sets the status caption and its look together. A warning gets a red background, yellow
        /// bold text and CaptionGlyph paint style. Otherwise the label gets green with white
        /// regular text and Caption only. A new Font based on the system caption font is created on
        /// each call.
        /// </summary>
        public void SetStatusMessage(String message, Boolean warning)
        {
            const String traceMethod = "SetStatusMessage(String, Boolean)";
            Tuple<String, String>[] traceLevel = { Tuple.Create("traceLevel", "1") };
            String[] traceNames = { "message", "warning" };
            Object[] traceValues = { message, warning };
            long traceStart = 0;

            if (MappingSelectorTracer.ShouldTrace(traceMethod, traceLevel, traceNames, traceValues))
            {
                MappingSelectorTracer.TraceEnter(traceMethod, traceLevel, traceNames, traceValues);
                traceStart = Stopwatch.GetTimestamp();
            }

            try
            {
                StatusLabel.Caption = message;

                if (warning == true)
                {
                    System.Drawing.Font boldFont = new System.Drawing.Font(SystemFonts.CaptionFont, FontStyle.Bold);
                    StatusLabel.ItemAppearance.Normal.BackColor = System.Drawing.Color.Red;
                    StatusLabel.ItemAppearance.Normal.ForeColor = System.Drawing.Color.Yellow;
                    StatusLabel.PaintStyle = BarItemPaintStyle.CaptionGlyph;
                    StatusLabel.ItemAppearance.Normal.Font = boldFont;
                }
                else
                {
                    System.Drawing.Font notBoldFont = new System.Drawing.Font(SystemFonts.CaptionFont, FontStyle.Regular);
                    StatusLabel.ItemAppearance.Normal.BackColor = System.Drawing.Color.Green;
                    StatusLabel.ItemAppearance.Normal.ForeColor = System.Drawing.Color.White;
                    StatusLabel.PaintStyle = BarItemPaintStyle.Caption;
                    StatusLabel.ItemAppearance.Normal.Font = notBoldFont;
                }
            }
            catch (Exception _ex)
            {
                String[] exNames = { "$exception" };
                Object[] exValues = { _ex };
                if (MappingSelectorTracer.ShouldTrace(traceMethod, traceLevel, exNames, exValues))
                    MappingSelectorTracer.TraceLeave(traceMethod, traceLevel, traceStart, Stopwatch.GetTimestamp(), exNames, exValues);

                throw;
            }

            if (MappingSelectorTracer.ShouldTrace(traceMethod, traceLevel, (String[])null, (Object[])null))
                MappingSelectorTracer.TraceLeave(traceMethod, traceLevel, traceStart, Stopwatch.GetTimestamp(), (String[])null, (Object[])null);
        }

        /// <summary>
        /// Returns the calculation ID held in CurrentMapDataBlock. It is traced at level 1 like the
        /// other public accessors here.
        /// </summary>
        public Int32 GetCalculationID()
        {
            const String traceMethod = "GetCalculationID()";
            Tuple<String, String>[] traceLevel = { Tuple.Create("traceLevel", "1") };
            long traceStart = 0;

            if (MappingSelectorTracer.ShouldTrace(traceMethod, traceLevel, (String[])null, (Object[])null))
            {
                MappingSelectorTracer.TraceEnter(traceMethod, traceLevel, (String[])null, (Object[])null);
                traceStart = Stopwatch.GetTimestamp();
            }

            Int32 retVal;

            try
            {
                retVal = CurrentMapDataBlock.CurrentCalculationID;
            }
            catch (Exception _ex)
            {
                String[] exNames = { "$exception" };
                Object[] exValues = { _ex };
                if (MappingSelectorTracer.ShouldTrace(traceMethod, traceLevel, exNames, exValues))
                    MappingSelectorTracer.TraceLeave(traceMethod, traceLevel, traceStart, Stopwatch.GetTimestamp(), exNames, exValues);

                throw;
            }

            String[] retNames = { null };
            Object[] retValues = { retVal };
            if (MappingSelectorTracer.ShouldTrace(traceMethod, traceLevel, retNames, retValues))
                MappingSelectorTracer.TraceLeave(traceMethod, traceLevel, traceStart, Stopwatch.GetTimestamp(), retNames, retValues);

            return retVal;
        }

        /// <summary>
        /// Setting UseDefaultCursors to false stops WinForms from replacing the cursor with its
        /// standard drag cursors during the drag started from this grid.
        /// </summary>
        private void gridControl1_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            const String traceMethod = "gridControl1_GiveFeedback(Object, GiveFeedbackEventArgs)";
            Tuple<String, String>[] traceLevel = { Tuple.Create("traceLevel", "2") };
            String[] traceNames = { "sender", "e" };
            Object[] traceValues = { sender, e };
            long traceStart = 0;

            if (MappingSelectorTracer.ShouldTrace(traceMethod, traceLevel, traceNames, traceValues))
            {
                MappingSelectorTracer.TraceEnter(traceMethod, traceLevel, traceNames, traceValues);
                traceStart = Stopwatch.GetTimestamp();
            }

            try
            {
                e.UseDefaultCursors = false;
            }
            catch (Exception _ex)
            {
                String[] exNames = { "$exception" };
                Object[] exValues = { _ex };
                if (MappingSelectorTracer.ShouldTrace(traceMethod, traceLevel, exNames, exValues))
                    MappingSelectorTracer.TraceLeave(traceMethod, traceLevel, traceStart, Stopwatch.GetTimestamp(), exNames, exValues);

                throw;
            }

            if (MappingSelectorTracer.ShouldTrace(traceMethod, traceLevel, (String[])null, (Object[])null))
                MappingSelectorTracer.TraceLeave(traceMethod, traceLevel, traceStart, Stopwatch.GetTimestamp(), (String[])null, (Object[])null);
        }

        /// <summary>
        /// Hiding is delegated to CalculationMappingManager.HideMappingFlyout. This control keeps
        /// no state of its own for it.
        /// </summary>
        private void hideWindowButton_ItemClick(object sender, ItemClickEventArgs e)
        {
            const String traceMethod = "hideWindowButton_ItemClick(Object, ItemClickEventArgs)";
            Tuple<String, String>[] traceLevel = { Tuple.Create("traceLevel", "2") };
            String[] traceNames = { "sender", "e" };
            Object[] traceValues = { sender, e };
            long traceStart = 0;

            if (MappingSelectorTracer.ShouldTrace(traceMethod, traceLevel, traceNames, traceValues))
            {
                MappingSelectorTracer.TraceEnter(traceMethod, traceLevel, traceNames, traceValues);
                traceStart = Stopwatch.GetTimestamp();
            }

            try
            {
                CalculationMappingManager.HideMappingFlyout();
            }
            catch (Exception _ex)
            {
                String[] exNames = { "$exception" };
                Object[] exValues = { _ex };
                if (MappingSelectorTracer.ShouldTrace(traceMethod, traceLevel, exNames, exValues))
                    MappingSelectorTracer.TraceLeave(traceMethod, traceLevel, traceStart, Stopwatch.GetTimestamp(), exNames, exValues);

                throw;
            }

            if (MappingSelectorTracer.ShouldTrace(traceMethod, traceLevel, (String[])null, (Object[])null))
                MappingSelectorTracer.TraceLeave(traceMethod, traceLevel, traceStart, Stopwatch.GetTimestamp(), (String[])null, (Object[])null);
        }

        /// <summary>
        /// Returns true only between the start of StartDragOperation's drag and the reset after
        /// DoDragDrop returns. Deleted or unsaved records never raise the flag.
        /// </summary>
        public bool IsDragging()
        {
            const String traceMethod = "IsDragging()";
            Tuple<String, String>[] traceLevel = { Tuple.Create("traceLevel", "1") };
            long traceStart = 0;

            if (MappingSelectorTracer.ShouldTrace(traceMethod, traceLevel, (String[])null, (Object[])null))
            {
                MappingSelectorTracer.TraceEnter(traceMethod, traceLevel, (String[])null, (Object[])null);
                traceStart = Stopwatch.GetTimestamp();
            }

            bool retVal;

            try
            {
                retVal = isDraggingLink;
            }
            catch (Exception _ex)
            {
                String[] exNames = { "$exception" };
                Object[] exValues = { _ex };
                if (MappingSelectorTracer.ShouldTrace(traceMethod, traceLevel, exNames, exValues))
                    MappingSelectorTracer.TraceLeave(traceMethod, traceLevel, traceStart, Stopwatch.GetTimestamp(), exNames, exValues);

                throw;
            }

            String[] retNames = { null };
            Object[] retValues = { retVal };
            if (MappingSelectorTracer.ShouldTrace(traceMethod, traceLevel, retNames, retValues))
                MappingSelectorTracer.TraceLeave(traceMethod, traceLevel, traceStart, Stopwatch.GetTimestamp(), retNames, retValues);

            return retVal;
        }

        /// <summary>
        /// Static, so it can only read NavigatingToCell as a static member. The answer is therefore
        /// shared by every instance of this control, not tied to one.
        /// </summary>
        public static bool IsNavigating()
        {
            const String traceMethod = "IsNavigating()";
            Tuple<String, String>[] traceLevel = { Tuple.Create("traceLevel", "1") };
            long traceStart = 0;

            if (MappingSelectorTracer.ShouldTrace(traceMethod, traceLevel, (String[])null, (Object[])null))
            {
                MappingSelectorTracer.TraceEnter(traceMethod, traceLevel, (String[])null, (Object[])null);
                traceStart = Stopwatch.GetTimestamp();
            }

            bool retVal;

            try
            {
                retVal = NavigatingToCell;
            }
            catch (Exception _ex)
            {
                String[] exNames = { "$exception" };
                Object[] exValues = { _ex };
                if (MappingSelectorTracer.ShouldTrace(traceMethod, traceLevel, exNames, exValues))
                    MappingSelectorTracer.TraceLeave(traceMethod, traceLevel, traceStart, Stopwatch.GetTimestamp(), exNames, exValues);

                throw;
            }

            String[] retNames = { null };
            Object[] retValues = { retVal };
            if (MappingSelectorTracer.ShouldTrace(traceMethod, traceLevel, retNames, retValues))
                MappingSelectorTracer.TraceLeave(traceMethod, traceLevel, traceStart, Stopwatch.GetTimestamp(), retNames, retValues);
            return retVal;
        }
    }
}
