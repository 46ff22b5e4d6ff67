/*
 * Handles the CTC grid's click, double-click, edit and selection events, the toolbar actions
 * around the grid, and saving the calculation's workbook to disk. A click on a cell is routed by
 * its CellTag to the row buttons, the comment or attachment dialogs, or review comments, and a
 * double-click on an amount opens the workbook at the mapped cell. Edits to amount, description
 * and generic label cells become XmlDataGridMultiplePaste records that are sent at once unless the
 * edit is part of a multi-cell paste. After such a single edit the lists and grid are rebuilt. The
 * edit handler and the toolbar button both request a designated-entity recalculation through
 * CTC/TryDeCalc with CalculationID and LockInfo.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Utilities;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.DTO.CFC;
using RenveFen.Data.Grid;
using RenveFen.Utilities.WaitOperations;
using Control = System.Windows.Forms.Control;
using CellType = RenveFen.Data.CellType;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
  partial class CTCControl
  {
    private void dgvCTC_CellClick(object sender, DataGridViewCellEventArgs e)
    {
      // The four callbacks map the row buttons to add, delete, up and down. A true result means
      // the click was consumed, so no cell-type handling runs.
      if (CheckGridButtons(dgvCTC, e.RowIndex, () => btnAddNew_Click(null, EventArgs.Empty),
        () => btnDelete_Click(null, EventArgs.Empty), () => btnUp_Click(null, EventArgs.Empty),
        () => btnDown_Click(null, EventArgs.Empty)))
        return;

      try
      {
        // The tag comes from CurrentCell, not from e's indexes. Cells without a tag are ignored.
        // Any exception, including a failed cast, goes to Program.HandleError.
        CellTag cellTag = (CellTag)dgvCTC.CurrentCell.Tag;
        if (cellTag != null)
        {
          if (cellTag.CellType == CellType.Comments)
          {
            LaunchCommentDialog();
          }
          else if (cellTag.CellType == CellType.Attachments)
          {
            LaunchAttachmentDialog();
          }
          else if (cellTag.CellType == CellType.ReviewComments)
          {
            var currentRow = dgvCTC.CurrentRow.Tag as Row;
            // A row with no calculation group has nothing to attach review comments to, so the
            // click does nothing.
            if (currentRow.CalculationGroup == null)
              return;
            Program.MainTCForm.ShowReviewComments(this, CurrentCompanyID, ThisTaxPeriod.ID,
              "CTC", currentRow.CalculationGroup.Value,
currentRow.CalculationItem);
          }
        }
      }
      catch (Exception ex)
      {
        Program.HandleError(ex);
      }
    }

    private void dgvCTC_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
    {
      try
      {
        CellTag cellTag = (CellTag)dgvCTC.CurrentCell.Tag;
        if (cellTag != null)
        {
          if (cellTag.CellType == CellType.Amount)
          {
            // The mapping is looked up under "CTC" with an empty second key and the amount's item
            // ID, which is 0 when the ID is null. The workbook opens only when three things hold:
            // the mapping is populated, a worksheet cell shares its ID, and that cell is
            // populated.
            var mapping = ThisWorksheetMappings.SelectDetail("CTC", "", cellTag.ItemID.GetValueOrDefault());
            if (mapping.IsPopulated)
            {
              var cell = ThisWorksheetCells.Where(x => mapping.ID == x.ID).FirstOrDefault();
              if (cell != null)
              {
                if (cell.IsPopulated)
                {
                  Program.MainTCForm.ShowWorkbook(companyID:CurrentCompanyID, taxPeriodID:ThisTaxPeriod.ID,
                    lockID: ThisLock.ID, sheetLocation:cell.SheetLocation);
                }
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        Program.HandleError(ex);
      }
    }

    private void dgvCTC_CellValueChanged(object sender, CellValueChangedEventArgs e)
    {
      // Holds the record for this cell. The cell-type branches test different types, so at most
      // one entry is ever added per call.
      List<XmlDataGridMultiplePaste> multiplePasteCells = new List<XmlDataGridMultiplePaste>();
      var calculationControlNames = new CalculationControlNames();
      calculationControlNames.controlType = "CTC";

      try
      {
        // Values changed while the grid is being redrawn are not sent back to the server. This
        // guard also skips the reload and recalculation below.
        if (!dgvCTC.Redrawing)
        {
          var cell = dgvCTC.Rows[e.RowIndex].Cells[e.ColumnIndex];
          var cellTag = (CellTag)cell.Tag;

          if (cellTag.CellType == CellType.Amount)
          {
            //Send dgv control data to server for updating
            e.ValueToUpdate = new XmlDataGridMultiplePaste
            {
              CalcHeaderID = CurrentCalcHeaderID,
              CalculationItemID = (long)cellTag.ItemID,
              CellValue = (decimal)cell.Value,
              CellType = cellTag.CellType,
              ControlType = "CTC"

            };
            multiplePasteCells.Add(e.ValueToUpdate);

            // The record is always placed on e.ValueToUpdate. The server call happens here only
            // for a single edit, not for one cell of a paste.
            if (!e.MultiplePasteCells)
            {
              OneClickDataGridMultiplePasteApi oneClickDataGridMultiplePasteApi = new OneClickDataGridMultiplePasteApi();
              oneClickDataGridMultiplePasteApi.UpDateCellValuesChanges(multiplePasteCells, LockInfo);
            }

          }
         
          // Description edits are keyed by the row's CalculationItem, sent as
          // TemplateCalculationID, with 0 when the item is null. Null or empty text is not sent.
          if (cellTag.CellType == CellType.Description && cell.Value != null && !string.IsNullOrEmpty(cell.Value.ToString()))
          {
            //Send dgv control data to server for updating
            var row = dgvCTC.Rows[e.RowIndex].Tag as Row;

            e.ValueToUpdate = new XmlDataGridMultiplePaste
            {
              CalcHeaderID = CurrentCalcHeaderID,
              TemplateCalculationID = row.CalculationItem.GetValueOrDefault(),
              CellDisplaytext = cell.Value.ToString(),
              CellType = cellTag.CellType,
              ControlType = "CTC"

            };
            multiplePasteCells.Add(e.ValueToUpdate);

            if (!e.MultiplePasteCells)
            {
              OneClickDataGridMultiplePasteApi oneClickDataGridMultiplePasteApi = new OneClickDataGridMultiplePasteApi();
              oneClickDataGridMultiplePasteApi.UpDateCellValuesChanges(multiplePasteCells, LockInfo);
            }
          }
         
          // Generic label edits are keyed by the row's CalculationGroup, sent as GroupID. As with
          // descriptions, blank text is skipped.
          if (cellTag.CellType == CellType.Genericlable && cell.Value != null && !string.IsNullOrEmpty(cell.Value.ToString()))
          {

            //Send dgv control data to server for updating
            var row = dgvCTC.Rows[e.RowIndex].Tag as Row;

            e.ValueToUpdate = new XmlDataGridMultiplePaste
            {
              CalcHeaderID = CurrentCalcHeaderID,
              GroupID = row.CalculationGroup.GetValueOrDefault(),
              CellDisplaytext = cell.Value.ToString(),
              CellType = cellTag.CellType,
              ControlType = "CTC"

            };
            multiplePasteCells.Add(e.ValueToUpdate);

            if (!e.MultiplePasteCells)
            {
              OneClickDataGridMultiplePasteApi oneClickDataGridMultiplePasteApi = new OneClickDataGridMultiplePasteApi();
              oneClickDataGridMultiplePasteApi.UpDateCellValuesChanges(multiplePasteCells, LockInfo);
            }

          }

          // For a designated entity this runs after every change that passes the redraw guard,
          // whatever the cell type and even during a paste. Only InvalidOperationException is
          // shown as a warning here; other failures reach the outer catch.
          if (ThisCTCCalcOptions.IsDesignatedEntity)
          {
            try
            {
              Helpers.Utils.ServerPostCall<string>(
                "CTC/TryDeCalc",
                new Dictionary<string, object>
                {
                  { "TaxPeriodID", CalculationID },
                  { "LockInfo", LockInfo }
                }
              );
            }
            catch (InvalidOperationException ex)
            {
              DevExpress.XtraEditors.XtraMessageBox.Show(
                ex.Message,
                "Designated Entity Calculation",
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning
              );     
            }
          }

          // Reloading and refreshing happen only for single edits, so a paste does not rebuild the
          // grid once per cell.
          if (!e.MultiplePasteCells)
          {
              LoadLists(false);
              PopulateGrid(true);
              Program.DoRefresh(Identity);
          }
        }
      }
      catch (Exception ex)
      {
        Program.HandleError(ex);

        // After a failure the lists and grid are reloaded, so the grid shows the server's values
        // rather than the edited value.
        LoadLists(false);
        PopulateGrid(true);
      }
    }

    private void dgvCTC_SelectionChanged(object sender, EventArgs e)
    {
      SetNumOp(dgvCTC);
    }

    private void tsiManageCfcs_Click(object sender, EventArgs e)
    {
      // The ManageCfcs control is created only on the first click, while Panel2 is still empty.
      // Later clicks only toggle visibility.
      if (splitContainerControl1.Panel2.Controls.Count == 0)
      {
        ManageCfcs managecfc =
          new ManageCfcs(
            ThisCompany.ID,
            CurrentCalcHeaderID,
            CfcParent.CTC,
            ThisTaxPeriod.StartDate
          )
        {
          Dock = DockStyle.Fill
        };
        managecfc.Parent = splitContainerControl1.Panel2;
        // Index 0 places the new control at the front of Panel2's z-order.
        splitContainerControl1.Panel2.Controls.SetChildIndex(managecfc, 0);
      }
      // Switches between showing both panels and showing only Panel1. The menu item's check state
      // then mirrors whether Panel2 is visible.
      splitContainerControl1.PanelVisibility
        = splitContainerControl1.PanelVisibility == DevExpress.XtraEditors.SplitPanelVisibility.Both
        ? DevExpress.XtraEditors.SplitPanelVisibility.Panel1 : DevExpress.XtraEditors.SplitPanelVisibility.Both;
      tsiManageCfcs.Checked = splitContainerControl1.PanelVisibility == DevExpress.XtraEditors.SplitPanelVisibility.Both;
    }

    private void tsbTryDeCalc_Click(object sender, EventArgs e)
    {
      // The server call runs inside a blocking wait operation. A recalculation refusal is shown
      // through the controller's message box instead of XtraMessageBox.
      WaitOperationManager.Instance.StartBlockingWaitOperation(
        FindForm(),
        new IndeterminateWaitOperationTask(
          "Recalculating Designated Entity...",
          "Updating values..."
        ),
        (controller) =>
        {
          try
          {
            Helpers.Utils.ServerPostCall<string>(
              "CTC/TryDeCalc",
              new Dictionary<string, object>
              {
                { "TaxPeriodID", CalculationID },
                { "LockInfo", LockInfo }
              }
            );
          }
          catch (InvalidOperationException ex)
          {
            controller.ShowMessageBox(
              ex.Message,
              "Designated Entity Calculation",
              MessageBoxButtons.OK,
              MessageBoxIcon.Warning
            );
          }
        }
      );

      // Both refreshes run after StartBlockingWaitOperation returns, whether or not the
      // recalculation reported a warning.
      Program.DoRefresh(Identity);
      DoRefresh();
    }

    private void toolStripButton1_Click(object sender, EventArgs e)
    {
    }

    private void btnExtractworkbook_Click(object sender, EventArgs e)
    {
      try
      {
        // The server returns the workbook with its file content held as a Base64 string in
        // OriginalFile, which is decoded below.
        var workbook = Helpers.Utils.ServerPostCall<RenveFen.Data.Workbook>(
          "Workbook/GetWorkbook",
          new Dictionary<string, object>
          {
            { "CalculationType", CalculationType },
            { "CalculationID", CalculationID },
            { "LockInfo", LockInfo },
            { "Roles", Program.Roles }
          }
        );

        // Convert Base64 string to byte array
        byte[] fileBytes = Convert.FromBase64String(workbook.OriginalFile);

        // Define the fixed file name
        string fileName = "RenveFen Workbook";

        // Create a SaveFileDialog to let the user pick the save location
        SaveFileDialog saveFileDialog = new SaveFileDialog
        {
          Title = "Save Excel Workbook",
          Filter = "Excel Files (*.xlsx)|*.xlsx",
          FileName = fileName + ".xlsx"
        };

        // Show the dialog
        if (saveFileDialog.ShowDialog() == DialogResult.OK)
        {
          // Write byte array to a file
          System.IO.File.WriteAllBytes(saveFileDialog.FileName, fileBytes);
        }
        else
        {
          // Cancelling the dialog returns without writing anything and without the success
          // message.
          return;
        }

        // Inform the user of success
        DevExpress.XtraEditors.XtraMessageBox.Show("Workbook saved successfully!", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
      }
      catch (Exception ex)
      {
        // Failures are reported here in a plain MessageBox, not through Program.HandleError. This
        // covers the server call, Base64 decoding and the file write.
        MessageBox.Show("An error occurred: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    private void SaveWorkbookToFile(DevExpress.Spreadsheet.Workbook workbook, string filePath)
    {
      // Always saves in Xlsx format, whatever extension filePath has.
      workbook.SaveDocument(filePath, DevExpress.Spreadsheet.DocumentFormat.Xlsx);
    }
    #region Develop
    /// <summary>
    /// Returns the raw bytes of the chosen file, or null if the dialog is cancelled. The file's
    /// contents are not checked, and the dialog is disposed by the using block.
    /// </summary>
    public byte[] SelectWorkbook()
    {
      using (var openFileDialog = new OpenFileDialog())
      {
        openFileDialog.Title = "Select a Workbook";
        openFileDialog.Filter = "Excel Files|*.xlsx;*.xlsm;*.xlsb;*.xls";
        openFileDialog.DefaultExt = "xlsx";

        if (openFileDialog.ShowDialog() == DialogResult.OK)
        {
          var sa= System.IO.File.ReadAllBytes(openFileDialog.FileName);
          return sa;
        }
        return null;
      }
    }
    #endregion
  }
}
