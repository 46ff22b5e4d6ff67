/*
 * Handles the closing prompt for unsaved name edits, links a mappable cell to a calculation row,
 * and keeps the mapping grid in step with that work. Linking posts to the server, broadcasts a
 * refresh message, refreshes the control, copies its mappings into CurrentMapDataBlock, then
 * re-links Records to the grid and focuses the mapped row. ReBindData, ReLinkRecords,
 * RefreshDataPersistBySheetRowID and FocusOnRow share Records, CurrentMapDataBlock and the
 * relinkingDataInProgress guard. Two helpers turn a calculation type into a request key and a
 * refresh prefix. Mouse handlers share CheckForDrag, isDraggingLink and DragStartPoint to decide
 * when a drag begins.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Forms.Dialogs.Calculations
{
    public partial class MappingSelector : DevExpress.XtraEditors.XtraUserControl
    {
        #region OnClose
        #region Methods.Event.MappingSelector_FormClosing
        /// <summary>Closing the Dialogue</summary>
        private void MappingSelector_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Each method here follows one tracing pattern: entry and leave are traced only when
            // ShouldTrace allows it, and any exception is traced with TraceLeave before being
            // rethrown unchanged.
            if (MappingSelectorTracer.ShouldTrace())
                MappingSelectorTracer.TraceEnter();

            try
            {
                // The prompt appears only when DataModified is set; otherwise the close goes ahead
                // with no question.
                if (DataModified)
                {
                    DialogResult res = MessageBox.Show(
                        "You have edited some mappable cell names, but have not saved your changes.\n\n" +
                        "Do you want to save the changes?\n\n" +
                        "Clicking 'no' will discard any changes you have made. ",
                        "Unsaved Changes:",
                        MessageBoxButtons.YesNoCancel,
                        MessageBoxIcon.Exclamation);

                    // Cancel keeps the form open by setting e.Cancel. No matches neither branch,
                    // so the edits are dropped and the close proceeds. Yes saves before the close
                    // completes.
                    if (res == DialogResult.Cancel)
                        e.Cancel = true;
                    else if (res == DialogResult.Yes)
                    {
                        // barButtonItem1 is hidden before SaveNameChanges runs, so if the save
                        // throws, the item stays hidden and the exception leaves the closing
                        // handler.
                        barButtonItem1.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                        SaveNameChanges();
                    }
                }
            }
            catch (Exception exception)
            {
                if (MappingSelectorTracer.ShouldTrace())
                    MappingSelectorTracer.TraceLeave(exception);

                // A bare throw keeps the original stack trace, so callers see where the error
                // really came from.
                throw;
            }

            if (MappingSelectorTracer.ShouldTrace())
                MappingSelectorTracer.TraceLeave();
        }
        #endregion
        #endregion
        #region Methods.Event
        #region MappableCellItem Dialogue - Event Handling
        #region Methods.Event.gridControl1_MouseDoubleClick
        private void gridControl1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (MappingSelectorTracer.ShouldTrace())
                MappingSelectorTracer.TraceEnter(sender, e);

            try
            {
            }
            catch (Exception exception)
            {
                if (MappingSelectorTracer.ShouldTrace())
                    MappingSelectorTracer.TraceLeave(exception);

                throw;
            }

            if (MappingSelectorTracer.ShouldTrace())
                MappingSelectorTracer.TraceLeave();
        }

        #endregion

        #endregion
        #endregion

        #region Methods

        #region drawConnectorsOption
        /// <summary>
        /// Used to tell if the connectors are to be drawn to the grid.
        /// </summary>
        public bool drawConnectorsOption()
        {
            if (MappingSelectorTracer.ShouldTrace())
                MappingSelectorTracer.TraceEnter();

            try
            {
                // Reads the toggle's Checked state on every call, so the result follows the
                // current UI state and nothing is cached.
                bool toggle = drawConnectorToggle.Checked;

                if (MappingSelectorTracer.ShouldTrace())
                    MappingSelectorTracer.TraceLeave(toggle);

                return toggle;
            }
            catch (Exception exception)
            {
                if (MappingSelectorTracer.ShouldTrace())
                    MappingSelectorTracer.TraceLeave(exception);

                throw;
            }
        }
        #endregion

        #region LinkMappableCellToCalculation
        /// <summary>
        /// Link a mappable control to a given calculation cell
        /// </summary>
        public void LinkMappableCellToCalculation(RefreshControl toCalcControl, long CalculationItemID, int mapSheetRowID)
        {
            if (MappingSelectorTracer.ShouldTrace())
                MappingSelectorTracer.TraceEnter(toCalcControl, CalculationItemID, mapSheetRowID);

            try
            {
                // All inputs for the post are gathered first: the type from the control, its
                // CalculationID, the item tag for that type, and the control's current lock info.
                string CalculationType = CalculationMappingManager.GetMappableControlCalculationType(toCalcControl);
                int CalculationID = toCalcControl.CalculationID;
                string ItemType = GetItemTag(CalculationType);
                LockInfo LockInfo = toCalcControl.GetLockInfo();

                //  Post a call to the server (REST API)
                //...............................................
                Utils.ServerPostCall<string>($"{CalculationType}/AddMapping", new Dictionary<string, object>()
                {
                    [GetPeriodFieldNameFromCalculationType(CalculationType)] = CalculationID,
                    ["ItemType"] = ItemType,
                    ["ItemID"] = CalculationItemID,
                    ["Row"] = mapSheetRowID,
                    ["LockInfo"] = LockInfo
                });

                // The broadcast name is the refresh prefix plus "Editor-MapItem". For example,
                // "PCTC" gives "ProvCTCEditor-MapItem". The IDs are sent as strings along with the
                // "UPDATE-MAPPINGS" entry.
                Program.DoRefresh(new RefreshData(GetRefreshMessagePrefix(CalculationType) + "Editor-MapItem")
                {
                    "UPDATE-MAPPINGS",
                    { "CalculationType", CalculationType },
                    { "CalculationID", CalculationID.ToString() },
                    { "ItemID", CalculationItemID.ToString() },
                    { "FocusMapSheetRowID", mapSheetRowID.ToString() }
                });

                //  Force a refresh
                //_______________________
                toCalcControl.DoRefresh();
                // The control is refreshed first, so ThisWorksheetMappings reflects the new
                // mapping before it is copied. If toCalcControl is not a MappableControl, the
                // as-cast gives null and the property access throws, which is traced and rethrown.
                CurrentMapDataBlock.CurrentMappings = (toCalcControl as MappableControl).ThisWorksheetMappings;
                CurrentMapDataBlock.RefreshData();
                // Re-links Records to the grid and focuses and expands the row just mapped, unless
                // a re-link is already in progress.
                RefreshDataPersistBySheetRowID(mapSheetRowID);

                // A disposed linked workbook is dropped by setting the field to null, so later
                // links skip it. A live one gets its mapped values, its counts and then its
                // highlights updated, in that order.
                if (LinkedWorkbookControl != null)
                {
                    if (LinkedWorkbookControl.IsDisposed)
                    {
                        LinkedWorkbookControl = null;
                    }
                    else
                    {
                        LinkedWorkbookControl.UpdateMappedValuesPostSave();
                        LinkedWorkbookControl.DoMappedCountForCells();
                        LinkedWorkbookControl.AddNewHighlights();
                    }
                }
            }
            catch (Exception exception)
            {
                if (MappingSelectorTracer.ShouldTrace())
                    MappingSelectorTracer.TraceLeave(exception);

                throw;
            }

            if (MappingSelectorTracer.ShouldTrace())
                MappingSelectorTracer.TraceLeave();
        }
        #endregion

        #region RefreshDataPersistBySheetRowID
        /// <summary>Refresh the Mapping List and focus the mapping with Sheet Row ID</summary>
        /// <param name="rowID">Sheet Row ID</param>
        public void RefreshDataPersistBySheetRowID(int rowID)
        {
            if (MappingSelectorTracer.ShouldTrace())
                MappingSelectorTracer.TraceEnter(rowID);

            try
            {
                // While relinkingDataInProgress is set, this returns without re-linking or
                // focusing. ReLinkRecords checks the same flag.
                if (relinkingDataInProgress) return;


                ReLinkRecords();

                RootGridControll.SuspendLayout();
                // Scans the view's rows in order and stops at the first whose MapSheetRowID equals
                // rowID. If none matches, focus and expansion are left unchanged.
                for (int a = 0; a < gridView1.RowCount; a++)
                {
                    if ((gridView1.GetRow(a) as CalculationMappingManager.MappableRecord).MapSheetRowID == rowID)
                    {
                        gridView1.FocusedRowHandle = a;
                        gridView1.ExpandMasterRow(a);
                        break;
                    }
                }
                RootGridControll.ResumeLayout();
            }
            catch (Exception exception)
            {
                if (MappingSelectorTracer.ShouldTrace())
                    MappingSelectorTracer.TraceLeave(exception);

                throw;
            }

            if (MappingSelectorTracer.ShouldTrace())
                MappingSelectorTracer.TraceLeave();
        }

        #endregion

        #region ReBindData
        public void ReBindData()
        {
            if (MappingSelectorTracer.ShouldTrace())
                MappingSelectorTracer.TraceEnter();

            try
            {
                // Records is replaced from CurrentMapDataBlock, then unsaved and to-be-deleted
                // entries are blended in. Only after that is the list assigned as DataSource, so
                // the grid binds to the combined list.
                gridView1.ExpandAllGroups();
                Records = CurrentMapDataBlock.Records;

                BlendUnsaved();
                BlendToBeDeleted();
                RootGridControll.DataSource = Records;
            }
            catch (Exception exception)
            {
                if (MappingSelectorTracer.ShouldTrace())
                    MappingSelectorTracer.TraceLeave(exception);

                throw;
            }

            if (MappingSelectorTracer.ShouldTrace())
                MappingSelectorTracer.TraceLeave();
        }

        #endregion

        #region FocusOnRow
        public void FocusOnRow(int WorksheetRowID)
        {
            if (MappingSelectorTracer.ShouldTrace())
                MappingSelectorTracer.TraceEnter(WorksheetRowID);

            try
            {
                // isNavToNewRec is true only while the search runs, which includes the moment
                // FocusedRowHandle changes.
                isNavToNewRec = true;
                for (int i = 0; i < Records.Count; i++)
                {
                    // i is an index into Records, the data source. GetRowHandle converts it to the
                    // view's row handle, which can differ from i when the grid is sorted or
                    // grouped.
                    if (Records[i].MapSheetRowID == WorksheetRowID)
                    {
                        int ii = gridView1.GetRowHandle(i);
                        gridView1.FocusedRowHandle = ii;
                        break;
                    }
                }
                isNavToNewRec = false;
            }
            catch (Exception exception)
            {
                if (MappingSelectorTracer.ShouldTrace())
                    MappingSelectorTracer.TraceLeave(exception);

                throw;
            }

            if (MappingSelectorTracer.ShouldTrace())
                MappingSelectorTracer.TraceLeave();
        }

        #endregion

        #region ReLinkRecords
        public void ReLinkRecords()
        {
            if (MappingSelectorTracer.ShouldTrace())
                MappingSelectorTracer.TraceEnter();

            try
            {
                if (relinkingDataInProgress) return;

                // Unlike ReBindData, this does not blend unsaved or to-be-deleted entries. It only
                // takes Records from CurrentMapDataBlock and hands them to LinkDataToGrid.
                Records = CurrentMapDataBlock.Records;
                LinkDataToGrid();
            }
            catch (Exception exception)
            {
                if (MappingSelectorTracer.ShouldTrace())
                    MappingSelectorTracer.TraceLeave(exception);

                throw;
            }

            if (MappingSelectorTracer.ShouldTrace())
                MappingSelectorTracer.TraceLeave();
        }
        #endregion

        #region GetPeriodFieldNameFromCalculationType
        public string GetPeriodFieldNameFromCalculationType(string CalculationType)
        {
            if (MappingSelectorTracer.ShouldTrace())
                MappingSelectorTracer.TraceEnter(CalculationType);

            try
            {
                // Any type not listed falls through and returns an empty field name. That empty
                // name is then used as a key in the AddMapping post.
                string mapToCalcPeriodIDField = "";
                // Matching is exact and case-sensitive. TaxPeriodID is used for CTC, CFC, RTL,
                // RTC, CTL, DTC, GLR, DISBS and CBC. TRYearID is used for TRCTC, TRDTC and TRRTC.
                // ProvHeaderID is used for ProvHeader, PCTC, ProvCTC, PRTCGV and ProvRTC.
                switch (CalculationType)
                {
                    //Tax Cyas
                    case "CTC":
                        mapToCalcPeriodIDField = "TaxPeriodID";
                        break;
                    case "CFC":
                        mapToCalcPeriodIDField = "TaxPeriodID";
                        break;
                    case "RTL":
                        mapToCalcPeriodIDField = "TaxPeriodID";
                        break;
                    case "RTC":
                        mapToCalcPeriodIDField = "TaxPeriodID";
                        break;
                    case "CTL":
                        mapToCalcPeriodIDField = "TaxPeriodID";
                        break;
                    case "DTC":
                        mapToCalcPeriodIDField = "TaxPeriodID";
                        break;
                    case "GLR":
                        mapToCalcPeriodIDField = "TaxPeriodID";
                        break;
                    case "DISBS":
                        mapToCalcPeriodIDField = "TaxPeriodID";
                        break;
                    // Types starting with "TR" are keyed by TRYearID, provision types by
                    // ProvHeaderID, and the rest by TaxPeriodID.
                    case "TRCTC":
                        mapToCalcPeriodIDField = "TRYearID";
                        break;

                    //Provision Cyas
                    case "ProvHeader":
                        mapToCalcPeriodIDField = "ProvHeaderID";
                        break;
                    // PCTC and ProvCTC share one case, as PRTCGV and ProvRTC do below.
                    // GetRefreshMessagePrefix treats the same pairs as aliases.
                    case "PCTC":
                    case "ProvCTC":
                        mapToCalcPeriodIDField = "ProvHeaderID";
                        break;
                    case "TRDTC":
                        mapToCalcPeriodIDField = "TRYearID";
                        break;
                    case "TRRTC":
                        mapToCalcPeriodIDField = "TRYearID";
                        break;
                    case "PRTCGV":
                    case "ProvRTC":
                        mapToCalcPeriodIDField = "ProvHeaderID";
                        break;

                    //Other Cyas
                    case "CBC":
                        mapToCalcPeriodIDField = "TaxPeriodID";
                        break;
                    //No related cyas
                    case "":
                        mapToCalcPeriodIDField = "";
                        break;
                }

                if (MappingSelectorTracer.ShouldTrace())
                    MappingSelectorTracer.TraceLeave(mapToCalcPeriodIDField);

                return mapToCalcPeriodIDField;
            }
            catch (Exception exception)
            {
                if (MappingSelectorTracer.ShouldTrace())
                    MappingSelectorTracer.TraceLeave(exception);

                throw;
            }
        }

        #endregion

        #region supportRelated

        #region GetItemTag
        /// <summary>Gets the ItemTag used for the mappable db item for a given CalculationType</summary>
        /// <param name="CalculationType">discribes the Calculation being worked on</param>
        /// <returns>String itemTag</returns>
        private string GetItemTag(string CalculationType)
        {
            if (MappingSelectorTracer.ShouldTrace())
                MappingSelectorTracer.TraceEnter(CalculationType);

            try
            {
                // Adds only tracing around CalculationMappingManager.GetItemTag. The returned tag
                // is sent as ItemType in the AddMapping post.
                string itemType = CalculationMappingManager.GetItemTag(CalculationType);

                if (MappingSelectorTracer.ShouldTrace())
                    MappingSelectorTracer.TraceLeave(itemType);

                return itemType;
            }
            catch (Exception exception)
            {
                if (MappingSelectorTracer.ShouldTrace())
                    MappingSelectorTracer.TraceLeave(exception);

                throw;
            }
        }

        #endregion

        #region GetRefreshMessagePrefix
        /// <summary>Gets the RefreshMessagePrefix used for the mappable cya transactions for a given CalculationType</summary>
        /// <param name="CalculationType">discribes the Calculation being worked on</param>
        /// <returns>String GetRefreshMessagePrefix</returns>
        private string GetRefreshMessagePrefix(string CalculationType)
        {
            if (MappingSelectorTracer.ShouldTrace())
                MappingSelectorTracer.TraceEnter(CalculationType);

            try
            {
                // The prefix defaults to the type itself. For example, "RTC" stays "RTC". Only
                // PCTC and PRTCGV are renamed, to ProvCTC and ProvRTC.
                string RefreshMessagePrefix = CalculationType;
                if (CalculationType == "PCTC")
                {
                    RefreshMessagePrefix = "ProvCTC";
                }
                if (CalculationType == "PRTCGV")
                {
                    RefreshMessagePrefix = "ProvRTC";
                }

                if (MappingSelectorTracer.ShouldTrace())
                    MappingSelectorTracer.TraceLeave(RefreshMessagePrefix);

                return RefreshMessagePrefix;
            }
            catch (Exception exception)
            {
                if (MappingSelectorTracer.ShouldTrace())
                    MappingSelectorTracer.TraceLeave(exception);

                throw;
            }
        }

        #endregion

        #region GridControl - Event Handling
        #region Methods.Event.gridControl1_MouseClick
        /// <summary>MouseClick on the grid control</summary>
        private void gridControl1_MouseClick(object sender, MouseEventArgs e)
        {
            if (MappingSelectorTracer.ShouldTrace())
                MappingSelectorTracer.TraceEnter(sender, e);

            try
            {
                // A plain click clears CheckForDrag, so a later mouse move does not start a drag
                // from this press.
                CheckForDrag = false;
            }
            catch (Exception exception)
            {
                if (MappingSelectorTracer.ShouldTrace())
                    MappingSelectorTracer.TraceLeave(exception);

                throw;
            }

            if (MappingSelectorTracer.ShouldTrace())
                MappingSelectorTracer.TraceLeave();
        }
        #endregion

        #region Methods.Event.gridControl1_MouseUp
        /// <summary>MouseUp will remove the CheckForDrag option so that drag and drop actions are prevented</summary>
        private void gridControl1_MouseUp(object sender, MouseEventArgs e)
        {
            if (MappingSelectorTracer.ShouldTrace())
                MappingSelectorTracer.TraceEnter(sender, e);

            try
            {
                // Releasing the button clears both flags, so neither a new drag nor a link drag
                // stays active after mouse up.
                CheckForDrag = false;
                isDraggingLink = false;
            }
            catch (Exception exception)
            {
                if (MappingSelectorTracer.ShouldTrace())
                    MappingSelectorTracer.TraceLeave(exception);

                throw;
            }

            if (MappingSelectorTracer.ShouldTrace())
                MappingSelectorTracer.TraceLeave();
        }

        #endregion

        #region Methods.Event.gridControl1_MouseMove
        /// <summary>MouseMove on the grid control - The stage where drag and drops begin or get prevented</summary>
        private void gridControl1_MouseMove(object sender, MouseEventArgs e)
        {
            if (MappingSelectorTracer.ShouldTrace())
                MappingSelectorTracer.TraceEnter(sender, e);

            try
            {
                // A drag is considered only while the left button is held and CheckForDrag is set.
                if (CheckForDrag && (e.Button == MouseButtons.Left))
                {
                    // The offset comes from Cursor.Position, which is in screen coordinates, so
                    // DragStartPoint is compared as a screen point.
                    Point diff = Cursor.Position;
                    diff.X = diff.X - DragStartPoint.X;
                    diff.Y = Cursor.Position.Y - DragStartPoint.Y;

                    // The threshold is more than 2 pixels on either axis. With a start of
                    // (100,100), a cursor at (103,100) gives diff.X 3 and starts a drag, while
                    // (102,102) does not.
                    if (Math.Abs(diff.X) > 2 || Math.Abs(diff.Y) > 2)
                    {
                        // StartDragOperation receives e.Location, the point in the grid control's
                        // client coordinates, not the screen point used for the threshold.
                        StartDragOperation(e.Location);
                    }
                }
            }
            catch (Exception exception)
            {
                if (MappingSelectorTracer.ShouldTrace())
                    MappingSelectorTracer.TraceLeave(exception);

                throw;
            }

            if (MappingSelectorTracer.ShouldTrace())
                MappingSelectorTracer.TraceLeave();
        }

        #endregion

        #endregion
        #endregion
        #endregion
    }

}
