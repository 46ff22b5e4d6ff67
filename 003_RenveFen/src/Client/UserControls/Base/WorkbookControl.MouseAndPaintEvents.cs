/*
 * Handles mouse, resize and range events for the workbook view, and provides the refresh and
 * bring-to-front overrides. Mouse movement tests the cursor against the rectangles in
 * _currentSheetHighlights and shows a tooltip for the first one it is inside.
 * _lastMappingToolRegion remembers that rectangle, so nothing is redone while the cursor stays
 * within it. Range changes, Ctrl+wheel and resizing redraw highlights through
 * DrawWorkBookGraphicHighlights. When one cell is selected, its absolute address is matched
 * against the comment worksheet to find the comment name passed to CommentsController.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Utilities;

namespace RenveFen.Client.UserControls.Base
{
    public partial class WorkbookControl : MappableControl
    {
        #region EVENTS

        #region Workbook

        private void wbMain_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // The position comes from the global cursor converted to wbMain client coordinates,
            // not from the event arguments.
            var point = this.wbMain.PointToClient(System.Windows.Forms.Cursor.Position);
            if (_lastMappingToolRegion.Contains(point) == false)
            {
                // Leaving the remembered rectangle resets it to a 1x1 box at the origin and hides
                // any tooltip before the hit-test runs again.
                _lastMappingToolRegion = new Rectangle(0, 0, 1, 1); //just reset the last region
                
                if (_highlightstoolTip.Active == true)
                {
                    _highlightstoolTip.Hide(this.wbMain);   
                }
                
               // Only the first highlight containing the point is used, because the loop breaks
               // after showing its tooltip.
               foreach (var highlightDefinitionRecord in _currentSheetHighlights)
                {
                    if (highlightDefinitionRecord.rectangle.Contains(point))
                    {
                        _lastMappingToolRegion = highlightDefinitionRecord.rectangle;
                        
                        System.Windows.Forms.ToolTipIcon icon = ToolTipIcon.None;
                        string name = string.Empty;

                        // Both the back and fore colours are set to the highlight's first colour.
                        _highlightstoolTip.BackColor = highlightDefinitionRecord.colour1;
                        _highlightstoolTip.ForeColor = highlightDefinitionRecord.colour1;
                        
                         // Later checks overwrite earlier ones, so the title order is attachment
                         // over opening balance over closing balance over mappable. For example, a
                         // mappable cell that also has an attachment shows "Attachments:" with no
                         // icon.
                         if (highlightDefinitionRecord.ismappable)
                         {
                             icon = ToolTipIcon.Info;
                             if (!highlightDefinitionRecord.islookup)
                             {
                                 name = "Mappable Cell:";
                             }
                             else
                             {
                                 name = "Lookup Mappable Cell:";
                             }
                         }
                         
                         if (highlightDefinitionRecord.isclosinggrouping)
                         {
                             icon = ToolTipIcon.None;
                             name = "Closing Balance:";
                         }
                         
                         if (highlightDefinitionRecord.isopengrouping)
                         {
                             icon = ToolTipIcon.None;
                             name = "Opening Balance:";
                         }
                         
                         if (highlightDefinitionRecord.hasattachment)
                         {
                             icon = ToolTipIcon.None;
                             name = "Attachments:";
                         }

                         _highlightstoolTip.ToolTipIcon = icon;
                         _highlightstoolTip.ToolTipTitle = name;
                         
                         var size = System.Windows.Forms.TextRenderer.MeasureText(highlightDefinitionRecord.ToolTipText, System.Drawing.SystemFonts.DefaultFont);

                         // Highlights in the right half of the control get their tooltip to the
                         // left, at xpos minus (100 + text width). For example, xpos 800 with a
                         // text width of 150 gives x 550. Otherwise the tooltip is placed 12 px
                         // past xpos2. Both cases place it 10 px above ypos.
                         if (highlightDefinitionRecord.xpos > this.Width / 2)
                         {
                             _highlightstoolTip.Show(highlightDefinitionRecord.ToolTipText, this.wbMain, (int)highlightDefinitionRecord.xpos - (100 + size.Width), (int)highlightDefinitionRecord.ypos - 10);
                         }
                         else
                         {
                             _highlightstoolTip.Show(highlightDefinitionRecord.ToolTipText, this.wbMain, (int)highlightDefinitionRecord.xpos2 + 12, (int)highlightDefinitionRecord.ypos - 10);
                         }
                         break;
                    }
                }
            }
        }

        private void wbMain_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Refreshes the toolbar after a mouse selection, using the view-level lock instead of
            // the workbook set lock.
            this.wbMain.GetLock();
            this.CheckToolbar(this.wbMain.RangeSelection);
            this.wbMain.ReleaseLock();
        }
        
        private void WbMain_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            //such an expensive method to call, so we only do it on ctrl+scroll which would be the scenario for zoom in/out
            if (System.Windows.Forms.Control.ModifierKeys.HasFlag(System.Windows.Forms.Keys.Control) == true)
            {
                this.DrawWorkBookGraphicHighlights();
            }
        }

        private void wbMain_Paint(object sender, PaintEventArgs e)
        {
        }

        private void wbMain_RangeChanged(object sender, SpreadsheetGear.Windows.Forms.RangeChangedEventArgs e)
        {
            // An edit can change whether an attachment may be inserted and where highlights fall,
            // so both are refreshed.
            this.CanInsertAttachmentAtActiveCell();
            this.DrawWorkBookGraphicHighlights();
        }

        /// <summary>
        /// Returns the column-0 value of the first comment-sheet row whose column-1 formula, with
        /// '=' removed, exactly equals addressRaw, or "" if no row matches. The comparison is
        /// case-sensitive, so addressRaw must be in the same format the comment sheet stores.
        /// </summary>
        public string GetCommentCellNameByRef(string addressRaw)
        {
            string entry;
            entry = "";
            IWorksheet cws = WorkbookUtils.GetCommentWorkSheet(this.wbMain.ActiveWorkbook);
            this.wbMain.GetLock();
            try
            {
                IRange crng = cws.UsedRange;
                for (int i = 0; i < crng.RowCount; i++)
                {
                    if (crng[i, 1].Formula.Replace("=", "") == addressRaw)
                    {
                        entry = crng[i, 0].Value.ToString();
                        break;
                    }
                }
            }
            finally
            {
                this.wbMain.ReleaseLock();
            }
            return entry;
        }

        /// <summary>
        /// Highlights the Comment record for the current cell selection
        /// </summary>
        public void HighlightCommentRecord()
        {
            if (CommentsController.SyncingToDocsInternal == true) //in internal comment mode - is being advised by CommentsController to not special event
            {
                return;
            }

            if (this.wbMain.RangeSelection.CellCount > 1)
            {
                return; //skip the refresh
            }
            
            // The returned comments are discarded here.
            CommentsController.GetCommentsForWorkbook(this.CalculationID);
            
            // The active cell's absolute address includes its sheet, so it can match the
            // sheet-qualified references stored on the comment worksheet.
            string cellRefAddress = WorkbookUtils.AbsoluteAddressWithSheet(this.wbMain.ActiveCell);
            string nameByRef = GetCommentCellNameByRef(cellRefAddress);

            CommentsController.HighlightOrFilterComments(this.CalculationID, nameByRef);
        }

        public SpreadsheetGear.Windows.Forms.WorkbookView GetSpreadsheetControl()
        {
            return wbMain;
        }

        private void wbMain_RangeSelectionChanging(object sender, RangeSelectionChangingEventArgs e)
        {
        }

        private void wbMain_SizeChanged(object sender, EventArgs e)
        {
            // A running flash task is cancelled while _isDrawingHighlights is set. The UI thread
            // then blocks in 10 ms sleeps until the task completes, and the active sheet is
            // re-selected before the flag is cleared.
            if (_highlightFlashTask != null)
            {
                _isDrawingHighlights = true;
                _highlightFlashCancelToken.Cancel();

                while (!_highlightFlashTask.IsCompleted) Thread.Sleep(10);

                DoActiveSheetTap();
                _isDrawingHighlights = false;
            }

            this.wbMain.Refresh();
            DrawWorkBookGraphicHighlights();
        }

        private void WorkbookControl_Resize(object sender, EventArgs e)
        {
        }

        #endregion

        #endregion

        #region METHODS

        #region Form methods
        
        public void DoActiveSheetTap()
        {
            //sometimes the wb screen doesnt get redrawn when coming back to a form - this fixes that
            if (this.wbMain.ActiveWorkbook != null)
            {
                // The lock is taken only when it is not already held and released only in that
                // case, so callers that already hold it can use this method.
                bool hasLock = wbMain.ActiveWorkbookSet.HasLock;
                if (!hasLock) this.wbMain.ActiveWorkbookSet.GetLock();
                
                IWorksheet sheet = this.wbMain.ActiveWorksheet;
                this.wbMain.SuspendLayout();
                sheet.Select();
                this.wbMain.ResumeLayout();
                this.wbMain.Refresh();
                
                if (!hasLock) this.wbMain.ActiveWorkbookSet.ReleaseLock();
            }
        }

        public override void DoRefresh()
        {
            // Lists, workflow, workbook contents, the mapping cell list, integration definitions
            // and save status are reloaded in this order before the base refresh runs.
            this.LoadLists();
            this.Workflow();
            this.PopulateWorkBook();
            this.LocalRefreshMappingCellList();
            this.LoadIntegrationDefinitionsForWorkbook();
            this.UpdateWorkbookSaveStatus();

            base.DoRefresh();
        }
        
        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            // The base decision wins. Only when it declines does a match list with
            // RequestedWindowType "Workbook" and a successful IsMatch bring this control forward.
            // Errors are reported at medium severity and leave the base result in place.
            bool result = base.CanBringToFront(matchList);

            try
            {
                if (!result)
                {
                    if (matchList != null)
                    {
                        if (matchList.ContainsKey("RequestedWindowType") && matchList["RequestedWindowType"] == "Workbook")
                        {
                            if (IsMatch(matchList))
                            {
                                result = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }

            return result;
        }
        #endregion

        #endregion
    }
}
