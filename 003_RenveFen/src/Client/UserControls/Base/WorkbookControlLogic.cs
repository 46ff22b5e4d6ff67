/*
 * Draws highlight overlays on top of the workbook grid, resets the active sheet before drawing an
 * integration definition, and handles the freeze-panel and highlight-option menu commands.
 * DrawWorkBookGraphicHighlights turns the `_highlights` entries for the active sheet into pixel
 * rectangles in `_currentSheetHighlights`. PaintHighlightsTask then snapshots the control into a
 * bitmap and wraps `highlightCallback` in an unstarted task that owns copies of the highlight list
 * and icons. Each new drawing pass signals cancellation to the previous task through
 * `_highlightFlashCancelToken`. The option toggles share the `_show…` and `_flash…` flags with the
 * painter, repaint the control and persist the user's settings. Workbook reads and writes are
 * bracketed by GetLock/ReleaseLock.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Ribbon;
using MoreLinq;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;
using RenveFen.Data.DataIntegration;
using RenveFen.Client.Forms;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.WBHighlights;
using RenveFen.Utilities;
using RenveFen.Utilities.WaitOperations;
using Color = System.Drawing.Color;

namespace RenveFen.Client.UserControls.Base
{
    public partial class WorkbookControl : MappableControl
    {

        #region Methods

        /// <summary>
        /// Outlines the path produced by RoundedRect for the given bounds and radius. Null graphics
        /// or pen throws ArgumentNullException before any path is built.
        /// </summary>
        public void DrawRoundedRectangle(Graphics graphics, Pen pen, Rectangle bounds, int cornerRadius)
        {
            if (graphics == null)
                throw new ArgumentNullException(nameof(graphics));

            if (pen == null)
                throw new ArgumentNullException(nameof(pen));

            // The path is disposed as soon as it has been drawn, so each call builds its own.
            using (GraphicsPath path = RoundedRect(bounds, cornerRadius))
            {
                graphics.DrawPath(pen, path);
            }
        }

        #region DesignMode highlighting tools

        /// <summary>
        /// Runs inside a blocking wait operation on ParentForm. It resets the active sheet to a
        /// plain layout, rebuilds the highlights (saving first when redesign is true) and then
        /// hands off to DrawIntegration.
        /// </summary>
        private void DrawSheetFromCurrentIntegrationDefinition(bool redesign = false)
        {
            WaitOperationManager.Instance.StartBlockingWaitOperation(ParentForm, new IndeterminateWaitOperationTask("Drawing DataSheet...", String.Empty),
                (controller) =>
                {

                    // The lock covers the sheet reset and the highlight rebuild, and is released
                    // before DrawIntegration runs.
                    wbMain.GetLock();
                    //Lets put the sheet back to normal appearance.
                    int offsetrows = 3;
                    var reconsheet = WorkbookUtils.IsReconSheet(wbMain.ActiveWorksheet);
                    if (reconsheet)
                    {
                        offsetrows = 3;
                    }
                    // Wipes the sheet to plain contents: no formulas or values, left aligned, not
                    // bold, white fill, with workbook tabs hidden.
                    wbMain.ActiveWorksheet.Cells.ClearFormulas();
                    wbMain.ActiveWorksheet.Cells.Clear();
                    wbMain.ActiveWorksheet.Cells.HorizontalAlignment = HAlign.Left;
                    wbMain.ActiveWorksheet.Cells.Font.Bold = false;
                    wbMain.ActiveWorksheet.Cells.Interior.Color = Color.White;
                    wbMain.ActiveWorkbook.DisplayWorkbookTabs = false;
                    // The layout uses a fixed extent of 500 rows and 15 columns, not one taken
                    // from the sheet's content.
                    var lastusedrow = 500;
                    var lastusedcol = 15;

                    // Column widths overwrite each other in order. Columns 6–15 become 9, then 5–6
                    // become 0.66 (column 6 ends narrow), then column 11 becomes 4.5 and column 15
                    // becomes 3.
                    wbMain.ActiveWorksheet.Cells[0, 6, lastusedrow, lastusedcol].ColumnWidth = 9;
                    wbMain.ActiveWorksheet.Cells[0, 5, lastusedrow, 6].ColumnWidth = 0.66;
                    wbMain.ActiveWorksheet.Cells[lastusedrow + 15, lastusedcol + 15].RowHeight = 13.35;
                    // Fill, bold and underline are reset over rows 0–515 and columns 0–30, a
                    // margin beyond the sized area.
                    wbMain.ActiveWorksheet.Cells[0, 0, lastusedrow + 15, lastusedcol + 15].Interior.Color = Color.White;
                    wbMain.ActiveWorksheet.Cells[0, 0, lastusedrow + 15, lastusedcol + 15].Font.Bold = false;
                    wbMain.ActiveWorksheet.Cells[0, 0, lastusedrow + 15, lastusedcol + 15].Font.Underline = UnderlineStyle.None;
                    wbMain.ActiveWorksheet.Cells[0, 11, lastusedrow, 11].ColumnWidth = 4.5;
                    wbMain.ActiveWorksheet.Cells[0, 15, lastusedrow, 15].ColumnWidth = 3;
                    // Leaves the view unfrozen and scrolled to the top, the same state the
                    // unfreeze branch of FreezePanelContextMenuItem_Click sets.
                    wbMain.ActiveWorksheetWindowInfo.FreezePanes = false;
                    wbMain.ActiveWorksheetWindowInfo.SplitVertical = 0;
                    wbMain.ActiveWorksheetWindowInfo.ScrollRow = 0;


                    // Old highlights are removed before the optional save, so AddNewHighlights
                    // starts from an empty set.
                    ClearHighlights();

                    // With redesign false, highlights are rebuilt from the workbook as it stands,
                    // without saving.
                    if (redesign)
                    {
                        // The highlights are built from the hidden mapping/grouping sheets, which reach the
                        // server with the workbook save.
                        SaveAndUpdateValues();
                    }
                    AddNewHighlights();

                    wbMain.ReleaseLock();

                    // Draws the active sheet from CurrentIntegrationDefinition (offsetrows is always 3).
                    DrawIntegration(redesign);

                });
        }

        /// <summary>
        /// Returns quietly when highlights are suspended, a pass is already running, or there is no
        /// active sheet or pane. Any exception while checking these also returns.
        /// </summary>
        private void DrawWorkBookGraphicHighlights()
        {
            if (_suspendHighlights)
            {
                return;
            }
            // Set below and cleared at the end, this keeps a second call from rebuilding
            // `_currentSheetHighlights` while a pass is in progress.
            if (_isDrawingHighlights)
            {
                return;
            }
            try
            {
                if (wbMain?.ActiveWorksheet == null)
                {
                    return;
                }
                if (wbMain.ActiveWorksheetWindowInfo?.ActivePane == null)
                {
                    return;
                }
            }
            catch
            {
                return;
            }

            _isDrawingHighlights = true;

            // The icons are read from the image lists once, the first time `_highlightMapBitmap`
            // is still null.
            if (_highlightMapBitmap == null)
            {
                _highlightGroupingBackingBitmap = imagelistHighlightIcons.Images[0];
                _highlightMapBitmap = imagelistHighlightIcons.Images[1];
                _highlightGroupingOpenBitmap = imagelistHighlightIcons.Images[2];
                _highlightGroupingCloseBitmap = imagelistHighlightIcons.Images[3];
                _highlightAttachBitmap = imageCollection1.Images[0];
                _highlightLookupBitmap = imagelistHighlightIcons.Images[4];
            }

            // Signals the previous flash task's token before a new list is built, so the older
            // drawing can be stopped.
            if (_highlightFlashTask != null)
            {
                _highlightFlashCancelToken.Cancel();
            }

            var location = RangeLocationFlags.View;
            _currentSheetHighlights = new List<HighlightDefinitionRecord>();
            //At this point we need to check to see if the highlight is within the current view range.
            wbMain.GetLock();
            var reconsheet = WorkbookUtils.IsReconSheet(wbMain.ActiveWorksheet);
            // Pane index 1 is the frozen-rows pane, so coordinates are computed relative to it
            // instead of the scrolling view.
            if (wbMain.ActiveWorksheetWindowInfo.ActivePane.Index == 1)
            {
                location = RangeLocationFlags.FrozenRows;
            }

            foreach (var highlight in _highlights)
            {
                // Only highlights on the active sheet at or below the pane's first visible row are
                // kept. Rows scrolled above the view are dropped.
                if (highlight.Value.Worksheet == wbMain.ActiveWorksheet &&
                    highlight.Value.Row >= wbMain.ActiveWorksheetWindowInfo.ActivePane.ScrollRow)
                {
                    var highlightDefinitionRecord = new HighlightDefinitionRecord()
                    {
                        ToolTipText = _highlightTips[highlight.Key],
                        DrawBackground = _showHighlightBackground
                    };

                    // Alpha 50 and 20 over the highlight's colour give the two ends of its fill.
                    var colour1 = Color.FromArgb(50, highlight.Key.Color);//start all highlights dark formatted
                    var colour2 = Color.FromArgb(20, highlight.Key.Color);

                    highlightDefinitionRecord.colour1 = colour1;
                    highlightDefinitionRecord.colour2 = colour2;


                    var canvasrect = wbMain.ClientRectangle;
                    // Converting the cell's corner and the corner of the next cell diagonally
                    // gives the cell's pixel box. For cell (10,2), the box runs from (10,2)'s
                    // corner to (11,3)'s corner.
                    wbMain.RangeToLocation(highlight.Value.Row, highlight.Value.Column, out var xpos, out var ypos, location);
                    wbMain.RangeToLocation(highlight.Value.Row + 1, highlight.Value.Column + 1, out var xpos2, out var ypos2, location);
                    // Skips cells whose bottom edge falls within 35 px of the control's bottom, or
                    // whose left edge is off to the left.
                    if (ypos2 > canvasrect.Bottom - 35 || xpos < 0) //place a margin in so we keep it away from the grabbers.
                    {
                        continue;
                    }
                    highlightDefinitionRecord.xpos = xpos;
                    highlightDefinitionRecord.ypos = ypos;
                    highlightDefinitionRecord.xpos2 = xpos2;
                    highlightDefinitionRecord.ypos2 = ypos2;

                    // Zero or negative width, such as a hidden column, leaves nothing to draw, so
                    // the entry is skipped.
                    if (highlightDefinitionRecord.xpos == highlightDefinitionRecord.xpos2 || highlightDefinitionRecord.xpos > highlightDefinitionRecord.xpos2)
                    {
                        continue;
                    }
                    highlightDefinitionRecord.hasattachment = highlight.Key.HasAttachment;
                    highlightDefinitionRecord.isclosinggrouping = highlight.Key.IsClosingGrouping;
                    highlightDefinitionRecord.isopengrouping = highlight.Key.IsOpenGrouping;
                    highlightDefinitionRecord.ismappable = highlight.Key.IsMappable;
                    highlightDefinitionRecord.islookup = highlight.Key.IsLookup;
                    highlightDefinitionRecord.isComment = highlight.Key.IsComment;
                    highlightDefinitionRecord.isCommentValidated = highlight.Key.isCommentValidated;
                    highlightDefinitionRecord.CanCommentValidate = highlight.Key.isCommentValidatable;
                    highlightDefinitionRecord.mappedCount = highlight.Key.MappedCount;

                    // Coordinates are truncated to int before the size is taken. For example, xpos
                    // 10.7 and xpos2 74.2 give x 10 and width 64.
                    Point Position = new Point((int)xpos, (int)ypos);
                    Size PopupBoxSize = new Size((int)xpos2 - (int)xpos, (int)ypos2 - (int)ypos);
                    Rectangle PopupRectangle = new Rectangle(Position, PopupBoxSize);
                    highlightDefinitionRecord.rectangle = PopupRectangle;
                    _currentSheetHighlights.Add(highlightDefinitionRecord);
                }

            }

            // The lock is released before painting starts; the recon check was read while it was
            // still held.
            wbMain.ReleaseLock();

            if (reconsheet)
            {
                this.wbMain.SuspendLayout();
            }
            try
            {
                // A task is made only when some highlight survived filtering. A null return from
                // PaintHighlightsTask means nothing is started, and exceptions here are swallowed.
                if (_currentSheetHighlights.Count > 0)
                {
                    var task = PaintHighlightsTask();
                    if (task != null)
                    {
                        _highlightFlashTask = task;
                        _highlightFlashTask.Start();
                    }
                }

            }
            catch
            {
            }

            if (reconsheet)
            {
                this.wbMain.ResumeLayout();
            }
            // Cleared so the next call can run. The early returns above exit before this flag is
            // set.
            _isDrawingHighlights = false;
        }

        /// <summary>
        /// Creates a fresh CancellationTokenSource, replacing the field that the next pass will
        /// cancel. The drawer gets its own copy of the highlight list, a Graphics for the control
        /// and a bitmap snapshot of the current rendering. The icons are cloned so the task never
        /// draws with the cached bitmaps. The task is returned unstarted for the caller to start,
        /// or null if anything throws.
        /// </summary>
        public Task PaintHighlightsTask()
        {
            try
            {
                _highlightFlashCancelToken = new CancellationTokenSource();
                var CancelToken = _highlightFlashCancelToken.Token;
                var multithreaddrawer = new multithreaddrawer()
                {
                    Highlights = _currentSheetHighlights.ToList(),
                    canvascopy = wbMain.CreateGraphics(),
                    buffer = new Bitmap(wbMain.Width, wbMain.Height),
                };

                // Captures what the control currently shows into a buffer of the same size.
                wbMain.DrawToBitmap(multithreaddrawer.buffer, new Rectangle(0, 0, multithreaddrawer.buffer.Width, multithreaddrawer.buffer.Height));

                multithreaddrawer.DrawBacking = _showHighlightBackground;
                multithreaddrawer.Flash = _flashHighlightsOption;
                multithreaddrawer.drawBorders = _showHighlightBorders;
                multithreaddrawer.drawIcons = _showHighlightIconsOption;
                multithreaddrawer.cbGroupicon = (Bitmap)_highlightGroupingCloseBitmap.Clone();
                multithreaddrawer.obGroupicon = (Bitmap)_highlightGroupingOpenBitmap.Clone();
                multithreaddrawer.attacmenticon = (Bitmap)_highlightAttachBitmap.Clone();
                multithreaddrawer.mapicon = (Bitmap)_highlightMapBitmap.Clone();
                // Frozen state is inferred from the menu text. Any text other than "Freeze Panel"
                // means panes are frozen, and `_frozenPanelRect` is passed on.
                if (_freezePanelContextMenuItem != null)
                {
                    if (_freezePanelContextMenuItem.Text != "Freeze Panel")
                    {
                        multithreaddrawer.panefrozen = true;
                        multithreaddrawer.panelrect = _frozenPanelRect;
                    }
                }

                multithreaddrawer.iconBacking = (Bitmap)_highlightGroupingBackingBitmap.Clone();


                // The token is passed with the task, so it is tied to this pass's
                // CancellationTokenSource.
                var t = new Task(highlightCallback, multithreaddrawer, CancelToken);
                return t;
            }
            catch
            {

            }

            return null;
        }

        /// <summary>
        /// Same as DrawRoundedRectangle but fills the path with the brush, with the same null
        /// checks.
        /// </summary>
        public void FillRoundedRectangle(Graphics graphics, Brush brush, Rectangle bounds, int cornerRadius)
        {
            if (graphics == null)
                throw new ArgumentNullException(nameof(graphics));

            if (brush == null)
                throw new ArgumentNullException(nameof(brush));

            using (GraphicsPath path = RoundedRect(bounds, cornerRadius))
            {

                graphics.FillPath(brush, path);
            }
        }

        #endregion

        /// <summary>
        /// Flips the flash option and keeps the menu check mark in step. It then invalidates the
        /// control to repaint and persists the setting.
        /// </summary>
        private void flashHighlightsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _flashHighlightsOption = !_flashHighlightsOption;
            flashHighlightsToolStripMenuItem.Checked = _flashHighlightsOption;

            wbMain.Invalidate();
            SaveUserPersonalSettings();
        }

        /// <summary>
        /// Personal settings are loaded before the Go menu items are added. Derived controls can
        /// override this setup.
        /// </summary>
        protected virtual void FormSetup()
        {
            GetUserPersonalSettings();
            AddGoMenuItems();
            wbMain.ActiveCommandManager.UndoLimit = 100; //limit the undos because of memory consumption
        }
        /// <summary>
        /// Toggles freezing at the row just below the selection. For a selection starting at row 4
        /// spanning 3 rows, SplitRows is 7, so rows 0–6 stay frozen. The menu text records the
        /// state and is read back by PaintHighlightsTask.
        /// </summary>
        private void FreezePanelContextMenuItem_Click(object sender, EventArgs e)
        {
            var freezepanerow = wbMain.RangeSelection.Row + wbMain.RangeSelection.RowCount;
            this.wbMain.ActiveWorkbookSet.GetLock();
            if (this.wbMain.ActiveWorksheetWindowInfo.FreezePanes)
            {
                this.wbMain.ActiveWorksheetWindowInfo.FreezePanes = false;
                this.wbMain.ActiveWorksheetWindowInfo.SplitVertical = 0;
                this.wbMain.ActiveWorksheetWindowInfo.ScrollRow = 0;
                _freezePanelContextMenuItem.Text = "Freeze Panel";
            }
            else
            {
                this.wbMain.ActiveWorksheetWindowInfo.SplitRows = freezepanerow;
                this.wbMain.ActiveWorksheetWindowInfo.FreezePanes = true;
                // The frozen area is the client rectangle moved down 20 px, with its height set to
                // the split position after freezing takes effect.
                _frozenPanelRect = wbMain.ClientRectangle;
                _frozenPanelRect.Y = _frozenPanelRect.Y + 20;
                _frozenPanelRect.Height = (int)this.wbMain.ActiveWorksheetWindowInfo.SplitVertical;
                _freezePanelContextMenuItem.Text = "UnFreeze Panel";
            }
            this.wbMain.ActiveWorkbookSet.ReleaseLock();
        }

        /// <summary>
        /// Adds lerpBy to R, G and B and clamps every channel, alpha included. (255, 240, 100, 0)
        /// with lerpBy 20 gives (250, 250, 120, 20). Negative values darken the colour.
        /// </summary>
        private System.Drawing.Color GetColorLerp(System.Drawing.Color startcolor, int lerpBy)
        {
            return System.Drawing.Color.FromArgb(GetColorRegister(startcolor.A), GetColorRegister(startcolor.R + lerpBy),
                GetColorRegister(startcolor.G + lerpBy), GetColorRegister(startcolor.B + lerpBy));
        }

        /// <summary>
        /// Clamps to 0–250, so even 255 comes back as 250.
        /// </summary>
        private static int GetColorRegister(int value)
        {
            return value > 250 ? 250 : value < 0 ? 0 : value;
        }

        /// <summary>
        /// Flips the border option, syncs the check mark, repaints and saves the setting, in the
        /// same way as the flash toggle.
        /// </summary>
        private void highlightBordersToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _showHighlightBorders = !_showHighlightBorders;
            highlightBordersToolStripMenuItem.Checked = _showHighlightBorders;

            wbMain.Invalidate();
            SaveUserPersonalSettings();
        }

        /// <summary>
        /// Posts WorkBookId to the server and stores the returned definitions. The list must be
        /// assigned before the current definition is chosen from the active worksheet.
        /// </summary>
        private void LoadIntegrationDefinitionsForWorkbook()
        {
            List<IntegrationDefinition> t = Helpers.Utils.ServerPostCall<List<IntegrationDefinition>>("DataIntegration/RetrieveIntegrationDefinitionsForWorkbook", WorkBookId);
            WorkBookIntegrationDefinitions = t;
            SetCurrentIntegrationDefinitionBasedOnActiveWorkSheet();
        }
        #endregion
    }

}
