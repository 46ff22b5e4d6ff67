namespace RenveFen.UserControls.Calculations.Standard
{
    using System;
    using System.Linq;
    using System.Windows.Forms;

    using RenveFen.Data;
    using RenveFen.Data.Grid;
    using RenveFen.Fingerprint;
    using RenveFen.Forms.Dialogs;
    using RenveFen.Framework;
    using RenveFen.Helpers;
    using RenveFen.Helpers.CellUtil;
    using RenveFen.Helpers.Comments;
    using RenveFen.Helpers.Documents;
    using RenveFen.Helpers.GridUtil;
    using RenveFen.Helpers.GridView;
    using RenveFen.UserControls.Base;
    using RenveFen.Utilities;
    using RenveFen.Tracer.Serilog.Adapters;

    public partial class CTCControl : MappableControl
    {
  private void SetPercentage_Click(object sender, EventArgs e)

  {

   try

      {

CellTag tag = (CellTag)dgvCTC.CurrentCell.Tag;

if (tag == null)

{

return;

}

var itemId = tag.ItemID.GetValueOrDefault();

var detail = ThisWorksheetMappings.SelectDetail("CTC", string.Empty, itemId);

MappingPercentage dialog = new MappingPercentage();

dialog.Percentage = detail.Percentage;

if (dialog.ShowDialog(this) != DialogResult.OK)

{

return;

}

Utils.ServerPostCall<string>(
"Workbook/UpdateMappingPercentage",
new System.Collections.Generic.Dictionary<string, object>()
{
{"MappingID", detail.ID},
{"Percentage", dialog.Percentage},
{"LockInfo", LockInfo},
});

LoadLists();

PopulateGrid(true);

Program.DoRefresh(this.Identity);

}

 catch (Exception ex)

        {

           Program.HandleError(ex, Program.Severity.Medium);

        }

 }

           private void SetFixedRebate_Click(object sender, EventArgs e)

  {

   try

      {

DataGridViewCell cell = dgvCTC.CurrentCell;

      CellTag tag = (CellTag)cell.Tag;

if (tag == null)

{

return;

}

MappingPercentage dialog = new MappingPercentage();

dialog.Percentage = 100;

if (dialog.ShowDialog(this) != DialogResult.OK)

{

return;

}

var calcItemId = (dgvCTC.Rows[cell.RowIndex].Tag as RenveFen.Data.Grid.Row).CalculationItem.GetValueOrDefault();

Utils.ServerPostCall<string>(
            "CTC/SetFixedRebate",
            new System.Collections.Generic.Dictionary<string, object>()
            {
                {"CalcHeaderID", CurrentCalcHeaderID},
                {"CalculationItemID", calcItemId},
                {"Percentage", dialog.Percentage},
                {"LockInfo", LockInfo},
            });

LoadLists();

PopulateGrid(true);

Program.DoRefresh(this.Identity);

}

 catch (Exception ex)

        {

           Program.HandleError(ex, Program.Severity.Medium);

        }

 }

           private void ChangeRebatePercentage_Click(object sender, EventArgs e)

  {

   try

      {

CellTag tag = (CellTag)dgvCTC.CurrentCell.Tag;

if (tag == null)

{

return;

}

MappingPercentage dialog = new MappingPercentage();

dialog.Percentage = ThisFixedRebate.Percentage;

if (dialog.ShowDialog(this) != DialogResult.OK)

{

return;

}

Utils.ServerPostCall<string>(
        "CTC/UpdateFixedRebatePercentage",
        new System.Collections.Generic.Dictionary<string, object>()
        {
            {"FixedRebateID", ThisFixedRebate.ID},
            {"Percentage", dialog.Percentage},
            {"LockInfo", LockInfo},
        });

LoadLists();

PopulateGrid(true);

Program.DoRefresh(this.Identity);

}

 catch (Exception ex)

        {

           Program.HandleError(ex, Program.Severity.Medium);

        }

 }

           private void ClearFixedRebate_Click(object sender, EventArgs e)

  {

   try

      {

CellTag tag = (CellTag)dgvCTC.CurrentCell.Tag;

if (tag == null)

{

return;

}

Utils.ServerPostCall<string>(
    "CTC/ClearFixedRebate",
    new System.Collections.Generic.Dictionary<string, object>()
    {
        {"FixedRebateID", ThisFixedRebate.ID},
        {"LockInfo", LockInfo},
    });

LoadLists();

PopulateGrid(true);

}

 catch (Exception ex)

        {

           Program.HandleError(ex, Program.Severity.Medium);

        }

 }

private void dgvCTC_CurrentCellChanged(object sender, EventArgs e)
{
  try
  {
    if (dgvCTC.Redrawing) { return; }
    btnAddComment.Enabled = false;
    btnAttachFile.Enabled = false;
    btnCalculationDocuments.Enabled = false;
    btnReviewComments.Enabled = false;
    btnAddNew.Enabled = false;
    btnDelete.Enabled = false;
    btnUp.Enabled = false;
    btnDown.Enabled = false;

    RenveFen.Data.Grid.Row row = dgvCTC.Rows[dgvCTC.CurrentCell.RowIndex].Tag as RenveFen.Data.Grid.Row;
    Annotation annotation = null;
    if (row.LocalData.ContainsKey("Annotation"))
    {
      annotation = row.LocalData["Annotation"] as Annotation;
    }
    if (annotation != null && annotation.IsPopulated)
    {
      if (annotation.AddComments)
      {
        btnAddComment.Enabled = true;
      }
      if (annotation.AddDocuments)
      {
        btnAttachFile.Enabled = true;
        btnCalculationDocuments.Enabled = true;
      }
      if (annotation.AddReviewComments)
      {
        btnReviewComments.Enabled = true;
      }
    }

    AddDelete addDelete = null;
    if (row.LocalData.ContainsKey("AddDelete"))
    {
      addDelete = row.LocalData["AddDelete"] as AddDelete;
    }
    if (addDelete != null && addDelete.IsPopulated)
    {
      if (addDelete.Add)
      {
        btnAddNew.Enabled = true;
      }
      if (addDelete.Delete)
      {
        btnDelete.Enabled = true;
      }
    }

    Move move = null;
    if (row.LocalData.ContainsKey("Move"))
    {
      move = row.LocalData["Move"] as Move;
    }
    if (move != null && move.IsPopulated)
    {
      if (move.Up)
      {
        btnUp.Enabled = true;
      }
      if (move.Down)
      {
        btnDown.Enabled = true;
      }
    }
  }
  catch (Exception ex)
  {
    Program.HandleError(ex, Program.Severity.Medium);
  }
}

private void dgvCTC_CellClick(object sender, DataGridViewCellEventArgs e)
{
  if (CheckGridButtons(
    dgvCTC,
    e.RowIndex,
    () => btnAddNew_Click(null, EventArgs.Empty),
    () => btnDelete_Click(null, EventArgs.Empty),
    () => btnUp_Click(null, EventArgs.Empty),
    () => btnDown_Click(null, EventArgs.Empty)))
  {
    return;
  }
  try
  {
    var currentCell = (CellTag)dgvCTC.CurrentCell.Tag;
    if (currentCell != null)
    {
      if (currentCell.CellType == CellType.Comments)
      {
        LaunchCommentDialog();
      }
      else if (currentCell.CellType == CellType.Attachments)
      {
        LaunchAttachmentDialog();
      }
      else if (currentCell.CellType == CellType.ReviewComments)
      {
        var itemRow = dgvCTC.CurrentRow.Tag as RenveFen.Data.Grid.Row;
        if (!itemRow.CalculationGroup.HasValue) { return; }
        Program.MainTCForm.ShowReviewComments(
          this,
          CurrentCompanyID,
          ThisTaxPeriod.ID,
          "CTC",
          itemRow.CalculationGroup.Value,
          itemRow.CalculationItem,
          null);
      }
    }
  }
  catch (Exception ex)
  {
    Program.HandleError(ex, Program.Severity.Medium);
  }
}

private void dgvCTC_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
{
  try
  {
    var currentCell = (CellTag)dgvCTC.CurrentCell.Tag;
    if (currentCell != null && currentCell.CellType == CellType.CalcValue)
    {
      var itemId = currentCell.ItemID.GetValueOrDefault();
      var mapping = ThisWorksheetMappings
        .SelectDetail("CTC", string.Empty, itemId);
      if (!mapping.IsPopulated) { return; }

      var target = ThisWorksheetCells
        .Where(w => w.MappingID == mapping.ID && w.SheetLocation != whitespaceSpacer && w.SheetLocation != valueSpacer).FirstOrDefault();
      if (target == null) { return; }
      if (!target.IsPopulated) { return; }
      Program.MainTCForm.ShowWorkbook(CurrentCompanyID, ThisTaxPeriod.ID, ThisLock.ID, target.SheetLocation);
    }
  }
  catch (Exception ex)
  {
    Program.HandleError(ex, Program.Severity.Medium);
  }
}

private void dgvCTC_CellValueChanged(object sender, DataGridViewCellEventArgs e)
{
  try
  {
    if (dgvCTC.Redrawing) { return; }

    DataGridViewCell cell = dgvCTC.Rows[e.RowIndex].Cells[e.ColumnIndex];
    CellTag tag = (CellTag)cell.Tag;
    CommentsController.GetTriangleNames(cell);

    if (tag.CellType == CellType.CalcValue)
    {
      decimal calcValue = decimal.Parse(cell.Value.ToString());
      MeasuredWaitOperationTask waitTask = new MeasuredWaitOperationTask(
        "Recalculating CTC...",
        "Updating value...",
        ThisCTCCalcOptions.IsDesignatedEntity ? 2 : 1);
      RenveFen.Forms.WaitOperationManager.Instance.StartBlockingWaitOperation(
        this.FindForm(),
        waitTask,
        controller =>
        {
          return;
        });
    }
    else if (tag.CellType == CellType.CalculationGroup)
    {
      if (cell.Value != null && !string.IsNullOrEmpty(cell.Value.ToString()))
      {
        var row = dgvCTC.Rows[e.RowIndex].Tag as RenveFen.Data.Grid.Row;
        Utils.ServerPostCall<string>(
          "CTC/UpdateCalculationGroup",
          new System.Collections.Generic.Dictionary<string, object>()
          {
            {"CalcHeaderID", CurrentCalcHeaderID},
            {"CalculationGroupID", row.CalculationGroup.GetValueOrDefault()},
            {"DisplayText", cell.Value.ToString()},
            {"LockInfo", LockInfo},
          });
      }
    }
    else if (tag.CellType == CellType.CalculationItem)
    {
      if (cell.Value != null && !string.IsNullOrEmpty(cell.Value.ToString()))
      {
        var row = dgvCTC.Rows[e.RowIndex].Tag as RenveFen.Data.Grid.Row;
        Utils.ServerPostCall<string>(
          "CTC/UpdateCalculationItem",
          new System.Collections.Generic.Dictionary<string, object>()
          {
            {"CalcHeaderID", CurrentCalcHeaderID},
            {"CalculationItemID", row.CalculationItem.GetValueOrDefault()},
            {"DisplayText", cell.Value.ToString()},
            {"LockInfo", LockInfo},
          });
      }
    }

    LoadLists();
    PopulateGrid(true);
    Program.DoRefresh(Identity);
  }
  catch (Exception ex)
  {
    Program.HandleError(ex, Program.Severity.Medium);
    LoadLists();
    PopulateGrid(true);
  }
}

private void dgvCTC_SelectionChanged(object sender, EventArgs e)
{
  SetNumOp(dgvCTC);
}

    }
}
