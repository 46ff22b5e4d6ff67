#pragma warning disable IDE1005

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraSpreadsheet.Tables.Export;
using RenveFen.Data;
using RenveFen.Data.DTO.CFC;
using RenveFen.Data.Grid;
using RenveFen.Helpers;
using RenveFen.Helpers.GridView;
using RenveFen.Tracer.Serilog.Attributes;
using RenveFen.UserControls.Base;
using static RenveFen.Program;

namespace RenveFen.UserControls.Calculations.TaxReturn;

public partial class CTCControl : MappableControl
{
    private void dgvCTC_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
    {
        try
        {
            // if the user double-clicks on a value cell to which there is a mapping, take them to the worksheep at the mapped location and select the cell
            var cell = (CellTag)dgvCTC.CurrentCell.Tag;
            if (cell is { CellType: CellType.Value })
            {
                // A missing ItemID becomes 0 here, which is still passed to the mapping lookup.
                long tryearid = cell.ItemID.GetValueOrDefault();
                var worksheetMapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "TRCTC", string.Empty, tryearid);
                if (worksheetMapping.IsPopulated) // if there is a mapping for this value cell, take to the workbook location(s) which are sourcing the value here
                {
                    // Only the first workbook cell for the mapping is opened, even when several
                    // cells source this value.
                    var sourceCell = ThisWorksheetCells.Where(wsc => wsc.MappingID==worksheetMapping.ID).FirstOrDefault();
                    if (sourceCell != null && sourceCell.IsPopulated)
                        Program.MainTCForm.ShowTRWorkbook(CurrentCompanyID, CalculationID, ThisLock.ID, sourceCell.SheetLocation);
                }
            }
        }
        catch (Exception ex)
        {
            HandleError(ex, Severity.Medium);
        }
    }
    private void dgvCTC_CellValueChanged(object sender, DataGridViewCellEventArgs e)
    {
        try
        {
            // Programmatic value changes made while the grid is being redrawn also raise this
            // event; skipping them keeps a repopulation from posting every cell back to the
            // server.
            if (!dgvCTC.Redrawing)
            {
                var changedCell = dgvCTC.Rows[e.RowIndex].Cells[e.ColumnIndex];
                var cell = (CellTag)changedCell.Tag;
                if (cell.CellType == CellType.Value) // adjust the active TRCTCalculation for TaxYearID and CTCategoryItemID
                {
                    // The unboxing cast only succeeds when the cell holds a decimal; any other
                    // type throws and falls into the reload path below.
                    var nValue = (decimal)changedCell.Value;
                    Utils.ServerPostCall<string>("TRCTC/UpdateCellValue", new Dictionary<string, object>
                    {
                        { "TRYearID", CalculationID },
                        { "TRCTCalculationItemID", cell.ItemID.Value }, // the item represented by the cell which has changed; the cell values reflect the CTC category for the item
                        { "Value", nValue },
                        { "LockInfo", LockInfo }
                    });
                }
                else if (cell.CellType == CellType.Label) // this means the label has changed in the grid
                {
                    if (changedCell.Value != null && !string.IsNullOrEmpty(changedCell.Value.ToString()))
                    {
                        // cell is a label
                        var gridrow = dgvCTC.Rows[e.RowIndex].Tag as Row;
                        Utils.ServerPostCall<string>("TRCTC/UpdateCalculationGroup", new Dictionary<string, object>
                        {
                            { "CalculationGroupID", gridrow.CalculationGroup.GetValueOrDefault() },
                            { "DisplayText", changedCell.Value.ToString() },
                            { "LockInfo", LockInfo }
                        });
                    }
                }
                else if (cell.CellType == CellType.Data) // this means the value has changed in the grid
                {
                    if (changedCell.Value != null && !string.IsNullOrEmpty(changedCell.Value.ToString()))
                    {
                        var gridrow = dgvCTC.Rows[e.RowIndex].Tag as Row;
                        Utils.ServerPostCall<string>("TRCTC/UpdateCalculationItem", new Dictionary<string, object>
                        {
                            { "TRYearID", CalculationID },
                            { "CalculationItemID", gridrow.CalculationItem.GetValueOrDefault() },
                            { "DisplayText", changedCell.Value.ToString() },
                            { "LockInfo", LockInfo }
                        });
                    }
                }
                // Every branch, including an empty label or item name that posts nothing, reloads
                // the lists and rebuilds the grid, so the cell shows the server's stored value
                // rather than the raw edit.
                LoadLists();
                PopulateGrid(refresh: true);
                Program.DoRefresh(Identity);
                
            }
        }
        catch (Exception ex)
        {
            HandleError(ex, Severity.Medium);
            // After a failed post the grid is rebuilt from reloaded lists so the rejected edit
            // does not stay on screen as if it had been saved.
            LoadLists();
            PopulateGrid(refresh: true);
        }
    }

    private void dgvCTC_SelectionChanged(object sender, EventArgs e)
    {
        SetNumOp(dgvCTC);
    }

    private void tsiManageCfcs_Click(object sender, EventArgs e)
    {
        // The CFC form is built once, on the first click; later clicks only toggle the panel, so
        // the form keeps its state while hidden.
        if (splitContainerControl1.Panel2.Controls.Count == 0) // add the CFC form to the control if it's empty
        {
            // The company, tax year and start date are fixed when the form is built, so later
            // changes to them on this screen do not reach an existing form.
            ManageCfcs cfcform = new (ThisCompany.ID, ThisTRYear.ID, CfcParent.TaxReturnCalc, ThisTRYear.StartDate)
            {
                Dock = DockStyle.Fill
            };
            cfcform.Parent = splitContainerControl1.Panel2;
            splitContainerControl1.Panel2.Controls.SetChildIndex(cfcform, 0);
        }

        // Toggle the visibility of the panel and set the state change of the toolStripButton
        splitContainerControl1.PanelVisibility = splitContainerControl1.PanelVisibility == DevExpress.XtraEditors.SplitPanelVisibility.Both ?
            DevExpress.XtraEditors.SplitPanelVisibility.Panel1 : DevExpress.XtraEditors.SplitPanelVisibility.Both;
        // The button's checked state follows the panel's visibility, so Both means checked.
        tsiManageCfcs.Checked = splitContainerControl1.PanelVisibility == DevExpress.XtraEditors.SplitPanelVisibility.Both;
    }
     private void tsbTryDeCalc_Click(object sender, EventArgs e)
    {
        try
        {
            // Only InvalidOperationException is caught, and it is shown to the user as a warning;
            // any other exception from the call leaves this handler before the refresh.
            Utils.ServerPostCall<string>("TRCTC/TryDeCalc", new Dictionary<string, object> { { "TaxYearID", CalculationID }, { "LockInfo", LockInfo } });
        }
        catch (InvalidOperationException ex) // sheets or checkpoint need to be completed before running
        {
            MessageBox.Show(ex.Message,
            "Designated Entity Calculation",
            MessageBoxButtons.OK,
            MessageBoxIcon.Exclamation);
        }

        // The screen is refreshed after a successful run and after a reported
        // InvalidOperationException.
        DoRefresh();
    } 

    protected override void Dispose(bool disposing)
    {
        // The base class disposes its own resources after the designer components.
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

}
