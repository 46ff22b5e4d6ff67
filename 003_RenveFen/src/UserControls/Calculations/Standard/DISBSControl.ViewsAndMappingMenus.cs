/*
 * Handles edits made in the dgvDISBS grid, plus the commands that switch or manage views and open
 * the mapping dialogs. A cell edit goes to the server through one of three endpoints, chosen by
 * the CellType stored in the cell's CellTag. After the call, LoadLists and PopulateGrid(true)
 * rebuild the grid from fresh data. View changes set ThisCalcOptions.CurrentViewId before
 * DoRefresh runs, so the refresh uses the new id. The mapping dialogs receive the current company,
 * tax period and view ids before they are shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Enums.NET;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Events;
using RenveFen.Data.Grid;
using RenveFen.Data.Selectors;
using RenveFen.Data.Views;
using RenveFen.Forms.Dialogs;
using RenveFen.Helpers;
using RenveFen.Helpers.GridView;
using RenveFen.UserControls.Base;
using RenveFen.Data.Information;
using static RenveFen.Data.ConstantItem;
using static RenveFen.Data.GroupSpecs;
using static RenveFen.Data.SystemSpecs;

namespace RenveFen.UserControls.Calculations.Standard
{
    public partial class DISBSControl : MappableControl
    {
        private void dgvDISBS_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Changes raised while the grid is redrawing are ignored, so values written during a
            // repopulate are not posted back to the server.
            if (!dgvDISBS.Redrawing)
            {
                try
                {
                    DataGridViewCell cell = dgvDISBS.Rows[e.RowIndex].Cells[e.ColumnIndex];
                    // A missing or wrong tag, like a non-decimal value in the cast below, throws
                    // here. The catch then reports the error and reloads the grid.
                    CellTag ThisCT = (CellTag)cell.Tag;
                    Row ThisRow = dgvDISBS.Rows[e.RowIndex].Tag as Row;

                    if (ThisCT.CellType == CellType.DisplayText)
                    {
                        decimal NewValue = (decimal)cell.Value;

                        var previousYear = false;
                        var fc = false;

                        // The column name sets the two flags. "LastYear" sets PreviousYear,
                        // "OCLastYear" sets FC, and any other column sends both as false.
                        var thisColumn = dgvDISBS.Columns[e.ColumnIndex];
                        if (thisColumn.Name == "LastYear")
                        {
                            previousYear = true;
                        }
                        else if (thisColumn.Name == "OCLastYear")
                        {
                            fc = true;
                        }

                        // The server call is keyed by the item id held in the cell's tag, not by
                        // the row or column position.
                        Utils.ServerPostCall<string>("DISBS/UpdateCellValue",
                            new Dictionary<string, object>
                            {
                            { "DISBSItemID", (int)ThisCT.ItemID.Value },
                            { "Value", NewValue },
                            { "PreviousYear", previousYear },
                            { "FC", fc },
                            { "LockInfo", LockInfo }
                            });
                    }
                    else if (ThisCT.CellType == CellType.SelectDescription)
                    {
                        // Null or empty text posts nothing, so clearing a description is not
                        // saved. The reload below still runs and shows the stored text again.
                        if (cell.Value != null && !string.IsNullOrEmpty(cell.Value.ToString()))
                        {
                            // Description edits are keyed by the current view together with the
                            // row's CalculationGroup and CalculationItem, so the same item can be
                            // renamed per view.
                            Utils.ServerPostCall<string>("DISBS/UpdateCalculationItem",
                                new Dictionary<string, object>
                                {
                                    { "ViewId", ThisCalcOptions.CurrentViewId },
                                    { "CalculationGroupID", ThisRow.CalculationGroup.Value },
                                    { "CalculationItemID", ThisRow.CalculationItem.Value },
                                    { "DisplayText", cell.Value.ToString() },
                                    { "LockInfo", LockInfo }
                                });
                        }
                    }
                    else if (ThisCT.CellType == CellType.SplitDescription)
                    {
                        if (cell.Value != null && !string.IsNullOrEmpty(cell.Value.ToString()))
                        {
                            Utils.ServerPostCall<string>("DISBS/UpdateSplitItem",
                                new Dictionary<string, object>
                                {
                                    { "DISBSSplitMappingID", (int)ThisCT.ItemID.Value },
                                    { "Description", cell.Value.ToString() },
                                    { "LockInfo", LockInfo }
                                });
                        }
                    }

                    // This reload runs after every edit type, including skipped empty
                    // descriptions, so the grid always reflects server data rather than what was
                    // typed.
                    LoadLists();
                    PopulateGrid(true);
                    // This runs only when the edit succeeded. The catch path reloads the grid but
                    // does not make this call.
                    Program.DoRefresh(Identity);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                    LoadLists();
                    PopulateGrid(true);
                }
            }
        }

        private void dgvDISBS_SelectionChanged(object sender, EventArgs e)
        {
            SetNumOp(dgvDISBS);
        }

        private void tsbManageViews_Click(object sender, EventArgs e)
        {
            // The dialog works on the loaded Views, ThisCompanyGroups and ViewGroupMappings under
            // the "DISBS" key, and is told whether the options are editable.
            var f = new MultiViewControlManager(Views, ThisCompanyGroups, ViewGroupMappings, "DISBS", ThisCalcOptions.Editable);
            f.ShowDialog(this);

            if (f.NeedsRefresh)
            {
                // The order of these checks matters. A deleted current view first falls back to id
                // 0, and a SwitchToViewId then overrides that. Example: current view 5 is deleted
                // and the switch is 7, giving 7; with no switch the result is 0.
                if (f.DeletedViews.Contains(ThisCalcOptions.CurrentViewId))
                {
                    ThisCalcOptions.CurrentViewId = 0;
                }

                if (f.SwitchToViewId.HasValue)
                {
                    ThisCalcOptions.CurrentViewId = f.SwitchToViewId.Value;
                }

                DoRefresh();
            }
        }

        private void tscbViews_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The id is stored even while loading. _loading only suppresses DoRefresh, so setting
            // the combo during a load does not trigger a refresh.
            ThisCalcOptions.CurrentViewId = (tscbViews.SelectedItem as MultiViewItem).ViewId;
            if (!_loading)
            {
                DoRefresh();
            }
        }

        private void currentYearMappingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Passing false opens the current-year mappings; the previous-year handler below
                // passes true. Both handlers are otherwise the same.
                var f = new DISBSMapping(false)
                {
                    CurrentCompanyID = CurrentCompanyID,
                    CurrentTaxPeriodID = CurrentTaxPeriodID,
                    CurrentViewID = ThisCalcOptions.CurrentViewId
                };
                f.ShowDialog(this);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void previousYearMappingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Passing true selects previous-year mappings for the same company, tax period and
                // view.
                var f = new DISBSMapping(true)
                {
                    CurrentCompanyID = CurrentCompanyID,
                    CurrentTaxPeriodID = CurrentTaxPeriodID,
                    CurrentViewID = ThisCalcOptions.CurrentViewId
                };
                f.ShowDialog(this);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
