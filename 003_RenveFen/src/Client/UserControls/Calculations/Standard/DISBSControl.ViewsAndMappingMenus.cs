/*
 * Handles user actions on the DISBS grid, its view selector and its mapping menus. An edited cell
 * is sent to one of three server endpoints, picked by its CellTag type, and the lists and grid are
 * then reloaded from the server. Changing or managing views updates ThisCalcOptions.CurrentViewId
 * and then calls DoRefresh. The overrides expose the control's options, its calculation type and
 * whether a trial balance is available.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DISBS;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class DISBSControl : MappableControl
    {
        #region Event Handlers

        private void dgvDISBS_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Edits raised while the grid reports Redrawing are ignored, so values written
                // during repopulation are not posted back to the server.
                if (!dgvDISBS.Redrawing)
                {
                    var cell = dgvDISBS.Rows[e.RowIndex].Cells[e.ColumnIndex];
                    var cellTag = (CellTag)cell.Tag;
                    var row = dgvDISBS.Rows[e.RowIndex].Tag as Row;

                    if (cellTag.CellType == CellType.SheetCell)
                    {
                        // This unboxing needs a boxed decimal; any other type throws, and the
                        // catch below reloads the grid.
                        var value = (decimal)cell.Value;

                        var previousYear = false;
                        var fc = false;

                        // The column name sets the flags: "LastYear" sends PreviousYear=true and
                        // FC=false, "OCLastYear" sends FC=true and PreviousYear=false, and any
                        // other column sends both as false.
                        var column = dgvDISBS.Columns[e.ColumnIndex];
                        if (column.Name == "LastYear")
                            previousYear = true;
                        else if (column.Name == "OCLastYear")
                            fc = true;

                        const string method = "DISBS/UpdateCellValue";
                        var parameters = new Dictionary<string, object>
                        {
                            {"DISBSItemID", (int)cellTag.ItemID.Value},
                            {"Value", value},
                            {"PreviousYear", previousYear},
                            {"FC", fc},
                            {"LockInfo", LockInfo}
                        };

                        Utils.ServerPostCall<string>(method, parameters);
                    }
                    else if (cellTag.CellType == CellType.AddRow)
                    {
                        // Null or empty text sends nothing to the server, but the reload below
                        // still runs.
                        if (cell.Value != null && !string.IsNullOrEmpty(cell.Value.ToString()))

                        {
                            // The calculation group and item come from the Row held in the row's
                            // Tag, and the text becomes the item's DisplayText in the current
                            // view.
                            var method = "DISBS/UpdateCalculationItem";
                            var parameters = new Dictionary<string, object>
                            {
                                {"ViewId", ThisCalcOptions.CurrentViewId},
                                {"CalculationGroupID", row.CalculationGroup.Value},
                                {"CalculationItemID", row.CalculationItem.Value},
                                {"DisplayText", cell.Value.ToString()},
                                {"LockInfo", LockInfo}
                            };

                            Utils.ServerPostCall<string>(method, parameters);
                        }
                    }
                    else if (cellTag.CellType == CellType.RowRowLabel)
                    {
                        if (cell.Value != null && !string.IsNullOrEmpty(cell.Value.ToString()))
                        {
                            var method = "DISBS/UpdateSplitItem";
                            var parameters = new Dictionary<string, object>
                            {
                                {"DISBSSplitMappingID", (int)cellTag.ItemID.Value},
                                {"Description", cell.Value.ToString()},
                                {"LockInfo", LockInfo}
                            };

                            Utils.ServerPostCall<string>(method, parameters);
                        }
                    }


                    // This runs after every branch, including cell types with no server call, so
                    // the grid always shows freshly loaded data after an edit.
                    LoadLists();
                    PopulateGrid(true);

                    // Tells the rest of the program to refresh anything tied to this control's
                    // Identity.
                    Program.DoRefresh(Identity);
                }
            }
            catch (Exception ex)
            {
                // On any failure the error is reported and the grid is rebuilt, dropping the edit
                // the server did not accept.
                Program.HandleError(ex, Program.Severity.Medium);
                LoadLists();
                PopulateGrid(true);
            }
        }

        private void dgvDISBS_SelectionChanged(object sender, EventArgs e)
        {
            SetNumOp(dgvDISBS);
        }

        private void tsbManageViews_Click(object sender, EventArgs e)
        {
            var viewForm = new MultiViewControlManager(Views, ThisCompanyGroups, ViewGroupMappings, "DISBS", ThisCalcOptions.Editable);
            viewForm.ShowDialog(this);

            if (viewForm.NeedsRefresh)
            {
                // The current view is reset to 0 if it was deleted, and only then replaced by
                // SwitchToViewId. If the dialog sets both, the switch target wins.
                if (viewForm.DeletedViews.Contains(ThisCalcOptions.CurrentViewId))
                    ThisCalcOptions.CurrentViewId = 0;

                if (viewForm.SwitchToViewId.HasValue)
                    ThisCalcOptions.CurrentViewId = viewForm.SwitchToViewId.Value;
                DoRefresh();
            }
        }

        private void tscbViews_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The view id is stored even while _loading is set, but the refresh is skipped then.
            ThisCalcOptions.CurrentViewId = (tscbViews.SelectedItem as MultiViewItem).ViewId;

            if (!_loading)
                DoRefresh();
        }

        private void currentYearMappingsToolStripMenuItem_Click(object sender, EventArgs e)
        
        {
            try
            {
                // Passing false opens the mapping dialog for the current year; the previous-year
                // handler below passes true. Both pass the same company, tax period and view.
                var form = new DISBSMapping(false);
                form.CurrentCompanyID = CurrentCompanyID;
                form.CurrentTaxPeriodID = CurrentTaxPeriodID;
                form.CurrentViewID = ThisCalcOptions.CurrentViewId;

                form.ShowDialog(this);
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
                var form = new DISBSMapping(true);
                form.CurrentCompanyID = CurrentCompanyID;
                form.CurrentTaxPeriodID = CurrentTaxPeriodID;
                form.CurrentViewID = ThisCalcOptions.CurrentViewId;

                form.ShowDialog(this);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// These overrides return the state this control keeps, with no server call.
        /// </summary>
        public override GeneralCalcOptions GetCalcOptions()
        {
            return ThisCalcOptions;
        }

        public override CalculationSelection GetCalculationTypeSelection()
        {
            return CurrentCalculationType;
        }

        public override bool HasTrialBalance()
        {
            return ThisCalcOptions.TBAvailable;
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer components only on an explicit Dispose, then lets the base
            // class release its own resources.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
