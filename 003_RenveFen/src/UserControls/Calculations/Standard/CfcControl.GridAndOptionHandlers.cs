/*
 * Handles user input on the CFC calculation view and sends each change to the server before
 * redrawing. Cell edits in the calculation grid are posted to a server route chosen by the cell's
 * kind, and option boxes and menu commands post their updates the same way. After an update
 * succeeds, the view reloads itself and then calls Program.DoRefresh(Identity) so other views can
 * refresh. Every post carries LockInfo along with the current header or CFC calculation id, and
 * navigation depends on whether _thisTrYear is set.
 */
using System;
using System.Collections.Generic;
using DXS = DevExpress.Spreadsheet;
using System.Resources;
using System.Windows.Forms;
using DevExpress.Spreadsheet;
using DevExpress.XtraEditors;
using DevExpress.XtraPrinting;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework;
using RenveFen.Helpers;
using RenveFen.Helpers.GridView;
using RenveFen.Logic;
using RenveFen.Logic.Comparers;
using RenveFen.Logic.GridBuilders;
using RenveFen.Logic.Guards;
using RenveFen.Logic.Utils;
using RenveFen.UserControls.Controls;
using RenveFen.Utilities;
using static RenveFen.Helpers.Utils;
using DevExpress.XtraSpreadsheet;
using DevExpress.XtraSpreadsheet.Layout;
using RenveFen.Data.Layout.CustomItems.Base;
using static RenveFen.Helpers.WindowUtils;
using DevExpress.XtraDialogs;
using System.Net.Http;
using RenveFen.Data.ExcelData;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraEditors.Controls;
using RenveFen.Logic.Exceptions;

namespace RenveFen.UserControls.Calculations.Standard
{
    public partial class CfcControl
    {
        /// <summary>
        /// Builds a server update from the edited cell's CellTag, then reloads the lists and the
        /// grid. An input cell sends a decimal value, and group or item cells send their display
        /// text.
        /// </summary>
        private void dgvCTC_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                var grid = sender as OneClickEditSpanningDataGridView;

                // Changes raised while the grid is redrawing are ignored, so filling cells during
                // PopulateGrid does not post values back to the server.
                if (grid.Redrawing)
                {
                    return;
                }

                var valueCell = grid.Rows[e.RowIndex].Cells[e.ColumnIndex];
                // The cell's Tag must be a CellTag. Any other type makes this cast throw, and the
                // catch block below handles it.
                var cellTag = (CellTag)valueCell.Tag;
                if (cellTag.CellType == CellType.Input)
                {
                    // This unboxing cast needs Value to hold a boxed decimal. Any other type
                    // throws InvalidCastException, which is reported and followed by a grid
                    // reload.
                    var val = (decimal)valueCell.Value;

                    Dictionary<string, object> paramList = new Dictionary<string, object>
                    {
                        { "CalcHeaderID", CurrentCalcHeaderId },
                        { "CTCalculationItemID", cellTag.ItemID.Value },
                        { "Value",  val },
                        { "LockInfo", LockInfo }
                    };

                    // The route is prefixed by the current calculation type, whereas group and
                    // item renames always go to CTC routes.
                    Utils.ServerPostCall<string>(ThisCalculationType.Value + "/UpdateCellValue", paramList);
                }
                else if (cellTag.CellType == CellType.CalculationGroup)
                {
                    // Null or empty text is not sent, so clearing a group name posts nothing, but
                    // the grid is still reloaded below.
                    if (!string.IsNullOrEmpty(valueCell.Value?.ToString()))
                    {
                        // GetValueOrDefault sends 0 when the row has no calculation group.
                        var row = grid.Rows[e.RowIndex].Tag as Row;

                        Dictionary<string, object> paramList = new Dictionary<string, object>
                        {
                            { "CalcHeaderID", CurrentCalcHeaderId },
                            { "CalculationGroupID", row.CalculationGroup.GetValueOrDefault() },
                            { "DisplayText",  valueCell.Value.ToString() },
                            { "LockInfo", LockInfo }
                        };

                        Utils.ServerPostCall<string>("CTC/UpdateCalculationGroup", paramList);
                    }
                }
                else if (cellTag.CellType == CellType.CalculationItem)
                {
                    if (!string.IsNullOrEmpty(valueCell.Value?.ToString()))
                    {
                        var row = grid.Rows[e.RowIndex].Tag as Row;

                        Dictionary<string, object> paramList = new Dictionary<string, object>
                        {
                            { "CalcHeaderID", CurrentCalcHeaderId },
                            { "CalculationItemID", row.CalculationItem.GetValueOrDefault() },
                            { "DisplayText",  valueCell.Value.ToString() },
                            { "LockInfo", LockInfo }
                        };

                        Utils.ServerPostCall<string>("CTC/UpdateCalculationItem", paramList);
                    }
                }

                // These reloads run after every cell type, including types that posted nothing.
                LoadLists();
                PopulateGrid(true);
                Program.DoRefresh(Identity);
            }
            catch (Exception ex)
            {
                // After reporting the error, the grid is rebuilt from whatever LoadLists and
                // PopulateGrid provide, not from the edit that failed.
                Program.HandleError(ex);
                LoadLists();
                PopulateGrid(true);
            }
        }

        private void dgvCTC_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                // The as-cast passes null to SetNumOp if the sender is not this grid type. Any
                // exception is rethrown unchanged.
                SetNumOp(sender as OneClickEditSpanningDataGridView);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void checkEdit_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Sends the current state of all three exemption boxes together, so the server
                // gets the full set whichever box raised the event.
                Utils.ServerPostCall<string>("CFC/UpdateFBEExemptions", new Dictionary<string, object>
                {
                    { "CFCCalcId", _thisCfcCalc.ID },
                    { "FBEExemption1", ceFBEExemption1.Checked },
                    { "FBEExemption2", ceFBEExemption2.Checked },
                    { "FBEExemption3", ceFBEExemption3.Checked },
                    { "LockInfo", LockInfo }
                });

                // The local refresh runs first, and Program.DoRefresh then notifies others using
                // this view's Identity.
                DoRefresh();

                Program.DoRefresh(Identity);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void sbResetLayout_Click(object sender, EventArgs e)
        {
            try
            {
                // Resizes the items of layoutControl2 to fit their content.
                layoutControl2.BestFit();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void cbHteCalc_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // The splitter and the HTE calculation group are always shown or hidden together,
                // so no splitter is left beside a hidden panel.
                if (cbHteCalc.Checked)
                {
                    splitterItem4.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
                    lcgHTECalc.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
                }
                else
                {
                    splitterItem4.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                    lcgHTECalc.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void tsiUseForeignCompanyValues_Click(object sender, EventArgs e)
        {
            try
            {
                // Sends only the calculation id and lock info, and the server applies the foreign
                // company values itself.
                Utils.ServerPostCall<string>("CFC/UpdateForeignCompanyValues", new Dictionary<string, object>
                {
                    { "CFCCalcId", _thisCfcCalc.ID },
                    { "LockInfo", LockInfo }
                });

                DoRefresh();

                Program.DoRefresh(Identity);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void tsbBackToCtc_Click(object sender, EventArgs e)
        {
            try
            {
                // Without a tax return year, opens the CTC view of the parent calculation header,
                // and .Value throws if ParentCalcHeaderId is null. With a year, opens the tax
                // return CTC view for that year.
                if (_thisTrYear is null)
                {
                    Program.MainTCForm.ShowCTC(ThisCompany.ID, _thisCfcCalc.ParentCalcHeaderId.Value);
                }
                else
                {
                    Program.MainTCForm.ShowTRCTC(ThisCompany.ID, _thisTrYear.ID);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Disposes the components container only when called from Dispose(true) and the container
        /// exists, then lets the base class release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
