/*
 * Handles workbook view events and keeps grouping cells, mapping state and the modified flag in
 * step with the server and with other views. The post-save path takes the workbook set lock,
 * pushes mappings to the server, walks the mapping sheet, then broadcasts a refresh and reloads
 * the local mapped-cell list. The modified flag is compared with the state WorkbookManager holds,
 * and only a change leads to a server lock update and a refresh broadcast. Invalidation, layout,
 * region and mouse-down events redraw the graphic highlights, and cell edits are cancelled unless
 * the control is editable or in admin debug mode.
 */
#region Using

using DevExpress.Spreadsheet;
using DevExpress.XtraSpreadsheet;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Client.Helpers;
using RenveFen.Utilities;
using RenveFen.Client.UserControls.Base;

using DevExpress.XtraEditors.Controls;
using RenveFen.Client.Helpers.Objects;
using static RenveFen.Client.Program;
using Timer = System.Timers.Timer;
using DevExpress.XtraBars;
using AutoMapper;
using UnitsNet.Serialization.JsonNet;
using RenveFen.Client.Forms;
using RenveFen.Logic;

using RefreshData = RenveFen.Client.Helpers.Objects.RefreshData;
using System.Collections.Concurrent;
using System.Net.Http;
using EventWaitHandle = System.Threading.EventWaitHandle;
using Action = System.Action;

#endregion

namespace RenveFen.Client.UserControls.Base
{
    public partial class WorkbookControl : MappableControl
    {
        #region Events

        private void tscMain_ContentPanel_RegionChanged(object sender, EventArgs e)
        {
            DrawWorkBookGraphicHighlights();

        }

        void UpdateCalculationMappings()
        {
            try
            {
                // Sends calculation type, id and lock info to the server. The string result is
                // ignored, and any failure reaches the caller because the catch only rethrows.
                RenveFen.Client.Helpers.Utils.ServerPostCall<string>("Workbook/UpdateAllMappings", new Dictionary<string, object>()
                {
                    { "CalculationType", CalculationType },
                    { "CalculationID", CalculationID },
                    {"LockInfo", LockInfo }
                });
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public void UpdateGroupingsFromGroupingSheet()
        {
            {
                // Holds the workbook set lock while the grouping sheet is read. The release
                // below sits in the finally, so the lock is freed even if a row throws.
                wbMain.GetLock();
                try
                {

                    // Row indexes are relative to the used range, not the sheet, and each row is
                    // read as name in column 0, OB in column 1 and CB in column 2. Formula is read
                    // rather than Text so the cell reference itself is parsed.
                    var myWorksheet = RenveFen.Utilities.WorkbookUtils.GetGroupingWorksheet(wbMain.ActiveWorkbook);
                    var usedRange = myWorksheet.UsedRange;
                    for (int i = 0; i < usedRange.RowCount; i++)
                    {
                        string groupingOB = usedRange.Rows[i, 1].Formula;
                        string groupingCB = usedRange.Rows[i, 2].Formula;
                        string groupingName = usedRange.Rows[i, 0].Text;

                        // Every grouping whose name matches is updated, so duplicate names all get
                        // the same cells. A sheet row whose name matches no grouping changes
                        // nothing.
                        foreach (var grouping in _thisGroupings)
                        {
                            if (grouping.GroupingName == groupingName)
                            {
                                Tuple<string, string> obLocation = WorkbookUtils.GetSheetAndCell(groupingOB);
                                Tuple<string, string> cbLocation = WorkbookUtils.GetSheetAndCell(groupingCB);

                                // Quotes and equals signs are stripped from the sheet part. If a
                                // formula parses to Item1 "='Sheet 1'" and Item2 "B4", the stored
                                // cell becomes "Sheet 1!B4".
                                string obSheet = obLocation.Item1.Replace("'", "").Replace("=", "");
                                string cbSheet = cbLocation.Item1.Replace("'", "").Replace("=", "");

                                grouping.OBCell = obSheet + "!" + obLocation.Item2;
                                grouping.CBCell = cbSheet + "!" + cbLocation.Item2;
                            }
                        }

                    }
                }
                catch (Exception exc)
                {
                    throw;
                }
                finally
                {
                    wbMain.ReleaseLock();
                }
            }
        }

        public void UpdateMappedValuesPostSave()
        {
            // The lock covers the server update, the local mapping update, the refresh
            // broadcast and the cell list refresh. It is released whether or not they succeed.
            wbMain.ActiveWorkbookSet.GetLock();
            // Server mappings are updated before the local sheet is read. If the server call
            // throws, the later steps are skipped, but the finally still releases the lock.
            try
            {

                //Update our Server Side Mappings
                UpdateCalculationMappings();

                //Update the Mappings
                UpdateMappingsFromMappingSheet();

                RefreshData myRef = new RefreshData("WorkbookEditor-UpdateMappedValues")
                    {"UPDATE-MAPPING-VALUES", {"CalculationType", CalculationType} };

                // CalculationID is added as a string after the initializer, so the broadcast
                // carries both the type and the id of this calculation.
                myRef.Add("CalculationID", CalculationID.ToString());

                Program.DoRefresh(myRef);

                LocalRefreshMappingCellList();
            }
            catch (Exception exc)
            {
                throw;
            }
            finally
            {
                wbMain.ActiveWorkbookSet.ReleaseLock();
            }
        }

        public void UpdateMappingsFromMappingSheet()
        {
            {
                try
                {
                    var myWorksheet = RenveFen.Utilities.WorkbookUtils.GetMappingWorksheet(wbMain.ActiveWorkbook);
                    var usedRange = myWorksheet.UsedRange;
                    // Mappings are matched to rows by comparing WorksheetRow with the used-range
                    // index i. Row 0 is therefore the used range's first row, which need not be
                    // sheet row 1.
                    for (int i = 0; i < usedRange.RowCount; i++)
                    {
                        string mappingCell = usedRange.Rows[i, 0].Formula;
                        string mappingName = usedRange.Rows[i, 1].Text;

                        foreach (var mapping in ThisWorksheetMappings)
                        {
                            if (mapping.WorksheetRow == i)
                            {
                                Tuple<string, string> mappingLocation = WorkbookUtils.GetSheetAndCell(mappingCell);
                            }

                        }

                    }
                }
                catch (Exception exc)
                {
                    throw;
                }
            }
        }

        internal void UpdateWorkbookModifiedFlag(bool handleError = true, bool? optionalModifiedFlagValue = null)
        {
            // A supplied value overwrites IsModified first, so the comparison below sees it.
            // Passing false makes newState false even if the sheet was edited.
            if (optionalModifiedFlagValue.HasValue) wbMain.ActiveWorkbook.IsModified = optionalModifiedFlagValue.Value;
            // A null or non-editable calculation skips all tracking, although any optional value
            // above has already been written to the workbook.
            if (ThisCalculation is object && ThisCalculation.Editable)
            {
                bool currentState = WorkbookManager.IsWorkbookModified(this);
                bool newState = wbMain.ActiveWorkbook.IsModified;

                // Work happens only on a change of state, so repeated invalidations with the same
                // state send no server call and no broadcast.
                if (currentState != newState)
                {
                    WorkbookManager.SetWorkbookModified(this, newState);

                    // Only a change to modified updates the server lock. A change back to
                    // unmodified is just recorded and broadcast.
                    if (newState == true)
                    {
                        try
                        {
                            RenveFen.Client.Helpers.Utils.ServerPostCall<string>("Workbook/UpdateWorkbookLockFromWorkbookModified", new Dictionary<string, object>()
                            {
                                {"LockInfo", LockInfo }
                            });
                        }
                        catch (Exception exc)
                        {
                            // With handleError true (the default) the failure is reported at
                            // medium severity and the broadcast still runs. With false it is
                            // rethrown, the broadcast is skipped, and WorkbookManager keeps the
                            // new state it was already given.
                            if (handleError)
                            {
                                Program.HandleError(exc, Program.Severity.Medium);
                            }
                            else
                                throw;
                        }
                    }

                    RefreshData myRef = new RefreshData("Workbookmodifiedstatus")
                {"WORKBOOK-STATE-CHANGE", {"CalculationType", CalculationType} };

                    myRef.Add("CalculationID", CalculationID.ToString());

                    Program.DoRefresh(myRef);
                }
            }
        }
        #endregion
        private void wbMain_CellBeginEdit(object sender, SpreadsheetGear.Windows.Forms.CellBeginEditEventArgs e)
        {
            try
            {
                if (!_editable && !_adminDebugMode)
                {
                    // Cancelling here stops the edit from starting, so read-only workbooks can't
                    // be typed into unless admin debug mode is on.
                    e.Cancel = true;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void wbMain_CellEndEdit(object sender, SpreadsheetGear.Windows.Forms.CellEndEditEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void wbMain_DragOver(object sender, DragEventArgs e)
        {
            try
            {
                

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void WbMain_Invalidated(object sender, InvalidateEventArgs e)
        {
            try
            {
                // The modified flag is checked on every invalidation, before the highlights are
                // redrawn.
                UpdateWorkbookModifiedFlag();

                DrawWorkBookGraphicHighlights();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        protected void wbMain_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {

            }
            catch (Exception ex)
            {
                throw;
            }

        }

        private void wbMain_Layout(object sender, LayoutEventArgs e)
        {
            try
            {
                // Drawing failures during layout are swallowed here, so highlight drawing never
                // throws out of a layout pass.
                try
                {
                    DrawWorkBookGraphicHighlights();
                }
                catch
                {
                    // ignored
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        

        private void WbMain_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void wbMain_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                // The lock covers only the toolbar check. It is released before the highlights are
                // redrawn, so the drawing runs without it.
                wbMain.GetLock();

                // Have to Refresh Lines Again when mouse is done depressed, the label doesnt update properly ... no idea why yet?
                CheckToolbar(wbMain.RangeSelection);

                wbMain.ReleaseLock();

                DrawWorkBookGraphicHighlights();
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
