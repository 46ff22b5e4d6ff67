/*
 * Handles the DDT grid's edit and selection events and the toolbar and menu items for views and
 * mappings, and exposes this control's calc options to callers. An edited cell is sent to the
 * server either as a data value or as the row item's display text, after which the lists are
 * reloaded, the grid is repopulated and Program.DoRefresh is called. Managing or picking a view
 * updates ThisCalcOptions.CurrentViewId before DoRefresh runs, and the mapping dialogs open
 * against the current company, tax period and view.
 */
namespace RenveFen.Client.UserControls.Calculations.Standard;

using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Windows.Forms;

using Newtonsoft.Json;

using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DDT;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;

public partial class DDTControl : ExportableControl
{
  #region Event Handlers

  private void dgvDDT_CellValueChanged(object sender, DataGridViewCellEventArgs e)
  {
    // Skip while the grid is being redrawn, so changes made while it is repopulated are not posted
    // back as user edits.
    if (dgvDDT.Redrawing) return;

    try
    {
      DataGridViewCell cell = dgvDDT.Rows[e.RowIndex].Cells[e.ColumnIndex];
      CellTag ct = (CellTag)cell.Tag;
      Row tagRow = dgvDDT.Rows[e.RowIndex].Tag as Row;
      if (ct.CellType == CellType.DataCell)
      {
        // The cast expects a data cell to hold a decimal; a null or other type throws and is
        // handled by the catch below.
        var ClickedCell = (decimal)cell.Value;
        bool fc = false;

        // Only edits to the OCLastYear column are sent with FC true; every other data column sends
        // false.
        if (dgvDDT.Columns[e.ColumnIndex].Name == "OCLastYear")
        {
          fc = true;
        }

        Utils.ServerPostCall<string>("DDT/UpdateCellValue", new Dictionary<string, object>{
          {"DDTItemID", (int)ct.ItemID.Value},
          {"Value", ClickedCell},
          {"FC", fc},
          {"LockInfo", LockInfo},
        });
      }
      else if (ct.CellType == CellType.StaticText)
      {
        // Blank text is not sent, yet the grid is still reloaded below, so the blank is replaced
        // by whatever the reload returns.
        if (cell.Value != null && !string.IsNullOrEmpty(cell.Value.ToString()))
        {
          // a static text cell was edited
          Utils.ServerPostCall<string>("DDT/UpdateCalculationItem", new Dictionary<string, object>{
            {"ViewId", ThisCalcOptions.CurrentViewId},
            {"CalculationGroupID", tagRow.CalculationGroup.Value},
            {"CalculationItemID", tagRow.CalculationItem.Value},
            {"DisplayText", cell.Value.ToString()},
            {"LockInfo", LockInfo},
          });
        }
      }
      // Reloading after every edit keeps the grid in step with the server; the catch reloads too,
      // so a failed edit does not leave the typed value showing.
      LoadLists();
      PopulateGrid(true);

      // Reached only after the server calls succeed; the catch path skips it.
      Program.DoRefresh(Identity);
    }
    catch (Exception exc)
    {
      Program.HandleError(exc);
      LoadLists();
      PopulateGrid(true);
    }
  }
  private void dgvDDT_SelectionChanged(object sender, EventArgs e)
  {
    SetNumOp(dgvDDT);
  }
  private void tsbManageViews_Click(object sender, EventArgs e)
  {
    MultiViewControlManager form =
      new(Views, ThisCompanyGroups, ViewGroupMappings, "DDT", ThisCalcOptions.Editable);
    form.ShowDialog(this);

    // If the dialog reports no change, nothing is reloaded.
    if (form.NeedsRefresh == true)
    {
      //if our current view has been deleted, reset the current view id
      if (form.DeletedViews.Contains(ThisCalcOptions.CurrentViewId))
      {
        // The reset happens before the switch check, so if view 5 was deleted and the dialog asks
        // to switch to view 7, the current view ends up as 7, not 0.
        ThisCalcOptions.CurrentViewId = 0;
      }

      //if we need to switch to a new view id, do this now.
      if (form.SwitchToViewId.HasValue)
      {
        ThisCalcOptions.CurrentViewId = form.SwitchToViewId.Value;
      }

      DoRefresh();
    }
  }
  private void tscbViews_SelectedIndexChanged(object sender, EventArgs e)
  {
    ThisCalcOptions.CurrentViewId =
      (tscbViews.SelectedItem as MultiViewItem).ViewId;

    // While _loading is set the chosen view id is still stored, but the refresh is left to the
    // loading code.
    if (!_loading)
    {
      DoRefresh();
    }
  }
  private void currentYearMappingsToolStripMenuItem_Click(object sender, EventArgs e)
  {
    try
    {
      // Passing false here and true in the previous-year handler is the only difference between
      // the two mapping handlers.
      DDTMapping ddtMapping = new(false);
      ddtMapping.CurrentCompanyID = CurrentCompanyID;
      ddtMapping.CurrentTaxPeriodID = CurrentTaxPeriodID;
      ddtMapping.CurrentViewID = ThisCalcOptions.CurrentViewId;
      ddtMapping.ShowDialog(this);

    }
    catch (Exception exc)
    {
      Program.HandleError(exc);
      return;
    }
  }
  private void previousYearMappingsToolStripMenuItem_Click(object sender, EventArgs e)
  {
    try
    {
      DDTMapping ddtMapping = new(true);
      ddtMapping.CurrentCompanyID = CurrentCompanyID;
      ddtMapping.CurrentTaxPeriodID = CurrentTaxPeriodID;
      ddtMapping.CurrentViewID = ThisCalcOptions.CurrentViewId;
      ddtMapping.ShowDialog(this);

    }
    catch (Exception exc)
    {
      Program.HandleError(exc);
      return;
    }
  }
  private void testMappingToolStripMenuItem_Click(object sender, EventArgs e)
  {
    // Unlike the other dialogs, this one is shown without an owner window.
    FullMapping form = new(ThisCalcOptions.CurrentViewId);
    form.ShowDialog();
  }

  #endregion

  #region Public Methods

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

  #endregion

  #region Private Methods

  #endregion

  #region Overridden Methods

  protected override void Dispose(bool disposing)
  {
    // components is null when the designer created none, so it is disposed only if it exists and
    // only on an explicit dispose.
    if (disposing && (components != null))
    {
      components.Dispose();
    }

    base.Dispose(disposing);
  }

  #endregion

  #region Windows Form Logic

  #region Class Initialize/Terminate

  #endregion

  #endregion
}
