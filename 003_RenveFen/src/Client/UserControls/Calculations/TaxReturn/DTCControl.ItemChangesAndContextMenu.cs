/*
 * Handles the context-menu and toolbar actions of the dgvDTC grid in this part of the control.
 * Each action handler first asks the user to confirm. It then reads the DTCInfo stored under
 * "DTInfo" in the current row's LocalData and opens a modal dialog seeded with the lock, company,
 * calculation and item IDs. When that dialog returns OK, it refreshes both this control and the
 * program. The shared _showFC flag, set by the FC toggle, is passed to the adjustment dialogs and
 * decides which mapping column the menu-opening handler checks for the clicked cell.
 */
using System ;
using System.ComponentModel ;
using System.Drawing ;
using System.Linq ;
using System.DirectoryServices.AccountManagement ;
using System.Windows.Forms ;

using DevExpress.XtraEditors ;
using DevExpress.XtraGrid ;
using DevExpress.XtraGrid.Views.Grid ;

using DevEx = DevExpress ;

using Enumerable = System.Linq.Enumerable ;
using Newtonsoft.Json ;

using RenveFen.Client.Helpers.Components ;
using RenveFen.Client.Helpers.GridView ;
using RenveFen.Client.Properties ;
using RenveFen.Client.UserControls.Base ;
using RenveFen.Core ;
using RenveFen.Client.Forms.Dialogs.Calculations.TaxReturn.DTC ;

using RenveFen.Data ;
using RenveFen.Data.Grid ;
using RenveFen.Logic ;

using Task = System.Threading.Tasks.Task ;

using Utilities = RenveFen.Utilities ;
using Tracer = RenveFen.Tracer.Serilog;
using Serilog;
using Cursors = System.Windows.Forms.Cursors;

using Font = System.Drawing.Font;
using System.Diagnostics.Tracing;
using MoreLinq.Extensions;

namespace RenveFen.Client.UserControls.Calculations.TaxReturn
{
  public partial class DTCControl : MappableControl
  {
    #region Specific Calculation Control Functions

    /// <summary>
    /// Opens TRDTRateChange without setting AfterCurrentYear, which is the "during the year" case
    /// in the prompt; the handler below differs only by that flag.
    /// </summary>
    private void normalTaxRateToolStripMenuItem_Click(object sender, EventArgs e) {
      try {
        if (XtraMessageBox.Show("Perform change in tax rate during the year for selected item?",
          "Change Tax Rate?",
          MessageBoxButtons.YesNo,
          MessageBoxIcon.Question) == DialogResult.No)
          return;
        // The item comes from the row's Tag, not from the grid cells. The ContainsKey check avoids
        // a missing-key error, and "as" turns a value of another type into null, which the next
        // check stops on.
        var row = dgvDTC.CurrentRow.Tag as Row;
        DTCInfo DTInfo = null;
        if (row.LocalData.ContainsKey("DTInfo"))
          DTInfo = row.LocalData["DTInfo"] as DTCInfo;

        if (DTInfo == null)
          return;
        // An item that is not populated is treated like a missing one: the handler returns quietly
        // and no dialog opens.
        if (!DTInfo.IsPopulated)
          return;

        // The using block disposes the dialog once it closes, because a form shown with ShowDialog
        // is not disposed when it is closed.
        using (var form = new TRDTRateChange {
          CurrentLockID = ThisLock.ID,
          CurrentCompanyID = CurrentCompanyID,
          CurrentCalculationID = CurrentTRYearID,
          CurrentItemID = DTInfo.ID
        }) {
          // Initialise runs after the object initializer, so it already sees the IDs set above.
          form.Initialise();
          if (form.ShowDialog(this) == DialogResult.OK) {
            // Both refreshes run only on OK; a cancelled dialog leaves the grid and the rest of
            // the program untouched.
            DoRefresh();
            Program.DoRefresh(Identity);
          }
        }
      }

      catch (Exception ex) {
        // Any exception, including one thrown inside the dialog, is passed to Program.HandleError
        // instead of leaving the click event.
        Program.HandleError(ex);
      }
    }

    /// <summary>
    /// Same flow as the handler above, except AfterCurrentYear is true so the dialog applies the
    /// rate change after the current year.
    /// </summary>
    private void currentYearTaxRateToolStripMenuItem_Click(object sender, EventArgs e) {
      try {
        if (XtraMessageBox.Show("Perform change in tax rate after current year for selected item?",
          "Change Tax Rate?",
          MessageBoxButtons.YesNo,
          MessageBoxIcon.Question) == DialogResult.No)
          return;
        var row = dgvDTC.CurrentRow.Tag as Row;
        DTCInfo DTInfo = null;
        if (row.LocalData.ContainsKey("DTInfo"))
          DTInfo = row.LocalData["DTInfo"] as DTCInfo;

        if (DTInfo == null)
          return;
        if (!DTInfo.IsPopulated)
          return;

        using (var form = new TRDTRateChange {
          CurrentLockID = ThisLock.ID,
          CurrentCompanyID = CurrentCompanyID,
          CurrentCalculationID = CurrentTRYearID,
          CurrentItemID = DTInfo.ID,
          AfterCurrentYear = true
        }) {
          form.Initialise();
          if (form.ShowDialog(this) == DialogResult.OK) {
            DoRefresh();
            Program.DoRefresh(Identity);
          }
        }
      }

      catch (Exception ex) {
        Program.HandleError(ex);
      }
    }

    /// <summary>
    /// Uses the same confirm, lookup and refresh flow, but opens TRDTStatusChange, which takes no
    /// FC flag.
    /// </summary>
    private void btnStatus_Click(object sender, EventArgs e) {
      try {
        if (XtraMessageBox.Show("Change tax status for selected item?",
          "Change Tax Status?",
          MessageBoxButtons.YesNo,
          MessageBoxIcon.Question) == DialogResult.No)
          return;
        var row = dgvDTC.CurrentRow.Tag as Row;
        DTCInfo DTInfo = null;
        if (row.LocalData.ContainsKey("DTInfo"))
          DTInfo = row.LocalData["DTInfo"] as DTCInfo;

        if (DTInfo == null)
          return;
        if (!DTInfo.IsPopulated)
          return;

        using (var form = new TRDTStatusChange {
          CurrentLockID = ThisLock.ID,
          CurrentCompanyID = CurrentCompanyID,
          CurrentCalculationID = CurrentTRYearID,
          CurrentItemID = DTInfo.ID
        }) {
          form.Initialise();
          if (form.ShowDialog(this) == DialogResult.OK) {
            DoRefresh();
            Program.DoRefresh(Identity);
          }
        }
      }

      catch (Exception ex) {
        Program.HandleError(ex);
      }
    }

    /// <summary>
    /// Leaves AdjustmentType unset, so TRDTAdjustment uses its own default, which the prompt calls
    /// a prior year adjustment. InFC passes on whether the grid is currently in FC view.
    /// </summary>
    private void pyaToolStripMenuItem_Click(object sender, EventArgs e) {
      try {
        if (XtraMessageBox.Show("Initiate prior year adjustment for selected item?",
          "Do Prior Year Adjustment?",
          MessageBoxButtons.YesNo,
          MessageBoxIcon.Question) == DialogResult.No)
          return;
        var row = dgvDTC.CurrentRow.Tag as Row;
        DTCInfo DTInfo = null;
        if (row.LocalData.ContainsKey("DTInfo"))
          DTInfo = row.LocalData["DTInfo"] as DTCInfo;

        if (DTInfo == null)
          return;
        if (!DTInfo.IsPopulated)
          return;

        using (var form = new TRDTAdjustment {
          CurrentLockID = ThisLock.ID,
          CurrentCompanyID = CurrentCompanyID,
          CurrentCalculationID = CurrentTRYearID,
          CurrentItemID = DTInfo.ID,
          InFC = _showFC
        }) {
          form.Initialise();
          if (form.ShowDialog(this) == DialogResult.OK) {
            DoRefresh();
            Program.DoRefresh(Identity);
          }
        }
      }

      catch (Exception ex) {
        Program.HandleError(ex);
      }
    }

    /// <summary>
    /// The same TRDTAdjustment dialog as the prior year handler, with AdjustmentType set to
    /// Revaluation.
    /// </summary>
    private void revaluationToolStripMenuItem_Click(object sender, EventArgs e) {
      try {
        if (XtraMessageBox.Show("Initiate revaluation for selected item?",
          "Do Revaluation?",
          MessageBoxButtons.YesNo,
          MessageBoxIcon.Question) == DialogResult.No)
          return;
        var row = dgvDTC.CurrentRow.Tag as Row;
        DTCInfo DTInfo = null;
        if (row.LocalData.ContainsKey("DTInfo"))
          DTInfo = row.LocalData["DTInfo"] as DTCInfo;

        if (DTInfo == null)
          return;
        if (!DTInfo.IsPopulated)
          return;

        using (var form = new TRDTAdjustment {
          CurrentLockID = ThisLock.ID,
          CurrentCompanyID = CurrentCompanyID,
          CurrentCalculationID = CurrentTRYearID,
          CurrentItemID = DTInfo.ID,
          AdjustmentType = DTCOBAdjustType.Revaluation,
          InFC = _showFC
        }) {
          form.Initialise();
          if (form.ShowDialog(this) == DialogResult.OK) {
            DoRefresh();
            Program.DoRefresh(Identity);
          }
        }
      }

      catch (Exception ex) {
        Program.HandleError(ex);
      }
    }

    /// <summary>
    /// The same TRDTAdjustment dialog again, with AdjustmentType set to Intercompany.
    /// </summary>
    private void intercompanyToolStripMenuItem_Click(object sender, EventArgs e) {
      try {
        if (XtraMessageBox.Show("Initiate intercompany movement for selected item?",
          "Do Intercompany?",
          MessageBoxButtons.YesNo,
          MessageBoxIcon.Question) == DialogResult.No)
          return;
        var row = dgvDTC.CurrentRow.Tag as Row;
        DTCInfo DTInfo = null;
        if (row.LocalData.ContainsKey("DTInfo"))
          DTInfo = row.LocalData["DTInfo"] as DTCInfo;

        if (DTInfo == null)
          return;
        if (!DTInfo.IsPopulated)
          return;

        using (var form = new TRDTAdjustment {
          CurrentLockID = ThisLock.ID,
          CurrentCompanyID = CurrentCompanyID,
          CurrentCalculationID = CurrentTRYearID,
          CurrentItemID = DTInfo.ID,
          AdjustmentType = DTCOBAdjustType.Intercompany,
          InFC = _showFC
        }) {
          form.Initialise();
          if (form.ShowDialog(this) == DialogResult.OK) {
            DoRefresh();
            Program.DoRefresh(Identity);
          }
        }
      }

      catch (Exception ex) {
        Program.HandleError(ex);
      }
    }

    /// <summary>
    /// Flips the button's Checked state in code, then copies it into _showFC. DoRefresh redraws the
    /// grid in the chosen view, and later menu openings and adjustment dialogs read the new value.
    /// </summary>
    private void btnFC_Click(object sender, EventArgs e) {
      try {
        btnFC.Checked = !btnFC.Checked;
        _showFC = btnFC.Checked;

        DoRefresh();
      }

      catch (Exception ex) {
        Program.HandleError(ex);
      }
    }

    #endregion

    #region Helper Functions

    /// <summary>
    /// Resets every menu item first, so each early return below leaves the menu with mapping
    /// options off and rollback disabled.
    /// </summary>
    private void ContextMenuStrip_Opening(object sender, CancelEventArgs e) {
      _MapItem.Enabled = false;
      _UnmapItem.Enabled = false;
      _SwapSign.Visible = false;
      _SetPercentage.Visible = false;
      _Rollback.Enabled = false;

      // When the control is not editable, all the items stay in the reset state.
      if (!Editable)
        return;

      var cell = dgvDTC.CurrentCell;
      if (cell == null)
        return;
      // Takes the row from CurrentCell's RowIndex, whereas the click handlers use CurrentRow.
      var row = dgvDTC.Rows[cell.RowIndex].Tag as Row;

      DTCInfo Info = null;
      if (row.LocalData.ContainsKey("DTInfo"))
        Info = row.LocalData["DTInfo"] as DTCInfo;
      if (Info == null || !Info.IsPopulated)
        return;

      // Rollback depends only on a populated item, so it is enabled even when the clicked column
      // is not mappable.
      _Rollback.Enabled = true;
      var id = Info.ID;

      // Turns the grid column into a mapping column code. In FC view only ClosingCA maps, to
      // FCCCA. Otherwise ClosingCA maps to CCA and ClosingTB maps to CTB. For example, a ClosingTB
      // cell in FC view returns here with only Rollback enabled.
      String column = null;
      if (_showFC) {
        switch (dgvDTC.Columns[cell.ColumnIndex].Name) {
          case "ClosingCA": column = "FCCCA"; break;
          default: return;
        }
      }
      else
        switch (dgvDTC.Columns[cell.ColumnIndex].Name) {
          case "ClosingCA": column = "CCA"; break;
          case "ClosingTB": column = "CTB"; break;
          default: return;
        }

      // Looks up any existing mapping for this worksheet, column code and item ID.
      var detail = ThisWorksheetMappings.SelectDetail("TRDTC", column, id);

      // Map and Unmap are mutually exclusive. Swap Sign and Set Percentage appear only when a
      // mapping already exists.
      _MapItem.Enabled = !detail.IsPopulated;
      _UnmapItem.Enabled = detail.IsPopulated;
      _SwapSign.Visible = _UnmapItem.Enabled;
      _SetPercentage.Visible = _UnmapItem.Enabled;

      // A read-only cell can still be unmapped, but it cannot be given a new mapping.
      if (cell.ReadOnly)
        _MapItem.Enabled = false;
    }

    /// <summary>
    /// Only calls DisplayMapCellHelp; this handler does no mapping itself.
    /// </summary>
    private void MapItem_Click(object sender, EventArgs e) {
      DisplayMapCellHelp();
    }

    #endregion
  }
}
