/*
 * Handles the RTC grid's report menu items and its row buttons. The menu items open related views
 * through Program.MainTCForm, passing the current company, groups, period dates and ThisLock.ID.
 * The row buttons add, delete and reorder calculation items by posting to RTC server endpoints,
 * then call DoRefresh. Every handler uses the same wrapper: optional entry tracing through logger,
 * the real work inside an inner try whose catch-all passes any exception to Program.HandleError at
 * Medium severity, and an outer catch that traces and rethrows whatever escapes that inner catch.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Forms.Dialogs;
using RenveFen.UserControls.Base;
using RenveFen.Helpers;
using DevExpress.XtraEditors;
using RenveFen.Helpers.Comments;

namespace RenveFen.UserControls.Calculations.Standard
{
  public partial class RTCControl
  : MappableControl
  {
    /// <summary>
    /// Opens the DISBS view for the current company and calculation, under the current lock's ID.
    /// </summary>
    private void incomeStatementToolStripMenuItem_Click_1(object sender, EventArgs e)
    {
      // The trace name, argument names and argument values are passed to ShouldTrace, so the
      // logger can decide per method and per argument whether this call is traced.
      const string traceName = "incomeStatementToolStripMenuItem_Click_1(Object, EventArgs)";
      string[] traceNames = new string[] { "sender", "e" };
      object[] traceValues = new object[] { sender, e };
      Tuple<string, string>[] traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
      // traceStart is set only when entry is traced; if ShouldTrace says no here but yes at leave
      // time, TraceLeave receives zero as its start timestamp.
      long traceStart = default;
      if (logger.ShouldTrace(traceName, traceConfig, traceNames, traceValues))
      {
        logger.TraceEnter(traceName, traceConfig, traceNames, traceValues);
        traceStart = Stopwatch.GetTimestamp();
      }
      try
      {
        // Any failure in the action, including a null ThisLock or a failure inside ShowDISBS, is
        // caught here and reported, so the click never raises into WinForms.
        try
        {
          Program.MainTCForm.ShowDISBS(CurrentCompanyID, CalculationID, ThisLock.ID);
        }
        catch (Exception ex)
        {
          Program.HandleError(ex, Program.Severity.Medium, null);
        }
      }
      catch (Exception exception)
      {
        // Only an exception thrown by Program.HandleError itself reaches this catch; it is traced
        // under the reserved name "$exception" and then rethrown unchanged.
        traceNames = new string[] { "$exception" };
        traceValues = new object[] { exception };
        traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
        if (logger.ShouldTrace(traceName, traceConfig, traceNames, traceValues))
        {
          logger.TraceLeave(traceName, traceConfig, traceStart, Stopwatch.GetTimestamp(), traceNames, traceValues);
        }
        throw;
      }
      // The normal leave trace passes null names and values because there is no return value to
      // record.
      traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
      if (logger.ShouldTrace(traceName, traceConfig, null, null))
      {
        logger.TraceLeave(traceName, traceConfig, traceStart, Stopwatch.GetTimestamp(), null, null);
      }
    }

    /// <summary>
    /// Opens the group view named DDT over a span that runs from the start of the tax year to the
    /// end of the tax period.
    /// </summary>
    private void groupDTToolStripMenuItem_Click(object sender, EventArgs e)
    {
      const string traceName = "groupDTToolStripMenuItem_Click(Object, EventArgs)";
      string[] traceNames = new string[] { "sender", "e" };
      object[] traceValues = new object[] { sender, e };
      Tuple<string, string>[] traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
      long traceStart = default;
      if (logger.ShouldTrace(traceName, traceConfig, traceNames, traceValues))
      {
        logger.TraceEnter(traceName, traceConfig, traceNames, traceValues);
        traceStart = Stopwatch.GetTimestamp();
      }
      try
      {
        try
        {
          // The .Date calls drop any time-of-day part, so both bounds are midnight values. For
          // example, a year starting 1 Jan and a period ending 31 Mar 14:00 are passed as 1 Jan
          // 00:00 and 31 Mar 00:00.
          Program.MainTCForm.ShowGroupDDT(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID);
        }
        catch (Exception ex)
        {
          Program.HandleError(ex, Program.Severity.Medium, null);
        }
      }
      catch (Exception exception)
      {
        traceNames = new string[] { "$exception" };
        traceValues = new object[] { exception };
        traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
        if (logger.ShouldTrace(traceName, traceConfig, traceNames, traceValues))
        {
          logger.TraceLeave(traceName, traceConfig, traceStart, Stopwatch.GetTimestamp(), traceNames, traceValues);
        }
        throw;
      }
      traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
      if (logger.ShouldTrace(traceName, traceConfig, null, null))
      {
        logger.TraceLeave(traceName, traceConfig, traceStart, Stopwatch.GetTimestamp(), null, null);
      }
    }

    /// <summary>
    /// Opens the group DISBS view with the same company, groups, year-start to period-end span and
    /// lock as the DDT handler.
    /// </summary>
    private void groupISToolStripMenuItem_Click(object sender, EventArgs e)
    {
      const string traceName = "groupISToolStripMenuItem_Click(Object, EventArgs)";
      string[] traceNames = new string[] { "sender", "e" };
      object[] traceValues = new object[] { sender, e };
      Tuple<string, string>[] traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
      long traceStart = default;
      if (logger.ShouldTrace(traceName, traceConfig, traceNames, traceValues))
      {
        logger.TraceEnter(traceName, traceConfig, traceNames, traceValues);
        traceStart = Stopwatch.GetTimestamp();
      }
      try
      {
        try
        {
          // A null ThisTaxYear or ThisTaxPeriod throws before ShowGroupDISBS runs; the inner catch
          // reports it like any other failure.
          Program.MainTCForm.ShowGroupDISBS(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID);
        }
        catch (Exception ex)
        {
          Program.HandleError(ex, Program.Severity.Medium, null);
        }
      }
      catch (Exception exception)
      {
        traceNames = new string[] { "$exception" };
        traceValues = new object[] { exception };
        traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
        if (logger.ShouldTrace(traceName, traceConfig, traceNames, traceValues))
        {
          logger.TraceLeave(traceName, traceConfig, traceStart, Stopwatch.GetTimestamp(), traceNames, traceValues);
        }
        throw;
      }
      traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
      if (logger.ShouldTrace(traceName, traceConfig, null, null))
      {
        logger.TraceLeave(traceName, traceConfig, traceStart, Stopwatch.GetTimestamp(), null, null);
      }
    }

    /// <summary>
    /// Opens the group ITL view with the same arguments as the other group handlers, including the
    /// date-only year-start and period-end bounds.
    /// </summary>
    private void groupITLToolStripMenuItem_Click(object sender, EventArgs e)
    {
      const string traceName = "groupITLToolStripMenuItem_Click(Object, EventArgs)";
      string[] traceNames = new string[] { "sender", "e" };
      object[] traceValues = new object[] { sender, e };
      Tuple<string, string>[] traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
      long traceStart = default;
      if (logger.ShouldTrace(traceName, traceConfig, traceNames, traceValues))
      {
        logger.TraceEnter(traceName, traceConfig, traceNames, traceValues);
        traceStart = Stopwatch.GetTimestamp();
      }
      try
      {
        try
        {
          Program.MainTCForm.ShowGroupITL(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID);
        }
        catch (Exception ex)
        {
          Program.HandleError(ex, Program.Severity.Medium, null);
        }
      }
      catch (Exception exception)
      {
        traceNames = new string[] { "$exception" };
        traceValues = new object[] { exception };
        traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
        if (logger.ShouldTrace(traceName, traceConfig, traceNames, traceValues))
        {
          logger.TraceLeave(traceName, traceConfig, traceStart, Stopwatch.GetTimestamp(), traceNames, traceValues);
        }
        throw;
      }
      traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
      if (logger.ShouldTrace(traceName, traceConfig, null, null))
      {
        logger.TraceLeave(traceName, traceConfig, traceStart, Stopwatch.GetTimestamp(), null, null);
      }
    }

    /// <summary>
    /// Opens the combined CTC view for the calculation and its company groups, bounded by the tax
    /// period itself rather than the tax year.
    /// </summary>
    private void combinedCTCToolStripMenuItem_Click(object sender, EventArgs e)
    {
      const string traceName = "combinedCTCToolStripMenuItem_Click(Object, EventArgs)";
      string[] traceNames = new string[] { "sender", "e" };
      object[] traceValues = new object[] { sender, e };
      Tuple<string, string>[] traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
      long traceStart = default;
      if (logger.ShouldTrace(traceName, traceConfig, traceNames, traceValues))
      {
        logger.TraceEnter(traceName, traceConfig, traceNames, traceValues);
        traceStart = Stopwatch.GetTimestamp();
      }
      try
      {
        try
        {
          // Unlike the group handlers, the period dates are passed as they are, without .Date, so
          // any time-of-day part reaches ShowCombinedCTC.
          Program.MainTCForm.ShowCombinedCTC(CurrentCompanyID, CalculationID, ThisCompanyGroups, ThisTaxPeriod.StartDate, ThisTaxPeriod.EndDate, ThisLock.ID);
        }
        catch (Exception ex)
        {
          Program.HandleError(ex, Program.Severity.Medium, null);
        }
      }
      catch (Exception exception)
      {
        traceNames = new string[] { "$exception" };
        traceValues = new object[] { exception };
        traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
        if (logger.ShouldTrace(traceName, traceConfig, traceNames, traceValues))
        {
          logger.TraceLeave(traceName, traceConfig, traceStart, Stopwatch.GetTimestamp(), traceNames, traceValues);
        }
        throw;
      }
      traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
      if (logger.ShouldTrace(traceName, traceConfig, null, null))
      {
        logger.TraceLeave(traceName, traceConfig, traceStart, Stopwatch.GetTimestamp(), null, null);
      }
    }

    /// <summary>
    /// Opens the combined RTC view with the same calculation, groups, unmodified period dates and
    /// lock as the combined CTC handler.
    /// </summary>
    private void combinedRTCToolStripMenuItem_Click(object sender, EventArgs e)
    {
      const string traceName = "combinedRTCToolStripMenuItem_Click(Object, EventArgs)";
      string[] traceNames = new string[] { "sender", "e" };
      object[] traceValues = new object[] { sender, e };
      Tuple<string, string>[] traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
      long traceStart = default;
      if (logger.ShouldTrace(traceName, traceConfig, traceNames, traceValues))
      {
        logger.TraceEnter(traceName, traceConfig, traceNames, traceValues);
        traceStart = Stopwatch.GetTimestamp();
      }
      try
      {
        try
        {
          Program.MainTCForm.ShowCombinedRTC(CurrentCompanyID, CalculationID, ThisCompanyGroups, ThisTaxPeriod.StartDate, ThisTaxPeriod.EndDate, ThisLock.ID);
        }
        catch (Exception ex)
        {
          Program.HandleError(ex, Program.Severity.Medium, null);
        }
      }
      catch (Exception exception)
      {
        traceNames = new string[] { "$exception" };
        traceValues = new object[] { exception };
        traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
        if (logger.ShouldTrace(traceName, traceConfig, traceNames, traceValues))
        {
          logger.TraceLeave(traceName, traceConfig, traceStart, Stopwatch.GetTimestamp(), traceNames, traceValues);
        }
        throw;
      }
      traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
      if (logger.ShouldTrace(traceName, traceConfig, null, null))
      {
        logger.TraceLeave(traceName, traceConfig, traceStart, Stopwatch.GetTimestamp(), null, null);
      }
    }

    /// <summary>
    /// Opens the CBC group view keyed by ThisCBCGroup.ID rather than by company, over the full tax
    /// year from its start date to its end date.
    /// </summary>
    private void groupCBCToolStripMenuItem_Click(object sender, EventArgs e)
    {
      const string traceName = "groupCBCToolStripMenuItem_Click(Object, EventArgs)";
      string[] traceNames = new string[] { "sender", "e" };
      object[] traceValues = new object[] { sender, e };
      Tuple<string, string>[] traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
      long traceStart = default;
      if (logger.ShouldTrace(traceName, traceConfig, traceNames, traceValues))
      {
        logger.TraceEnter(traceName, traceConfig, traceNames, traceValues);
        traceStart = Stopwatch.GetTimestamp();
      }
      try
      {
        try
        {
          Program.MainTCForm.ShowGroupCBC(ThisCBCGroup.ID, ThisTaxYear.StartDate, ThisTaxYear.EndDate, ThisLock.ID);
        }
        catch (Exception ex)
        {
          Program.HandleError(ex, Program.Severity.Medium, null);
        }
      }
      catch (Exception exception)
      {
        traceNames = new string[] { "$exception" };
        traceValues = new object[] { exception };
        traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
        if (logger.ShouldTrace(traceName, traceConfig, traceNames, traceValues))
        {
          logger.TraceLeave(traceName, traceConfig, traceStart, Stopwatch.GetTimestamp(), traceNames, traceValues);
        }
        throw;
      }
      traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
      if (logger.ShouldTrace(traceName, traceConfig, null, null))
      {
        logger.TraceLeave(traceName, traceConfig, traceStart, Stopwatch.GetTimestamp(), null, null);
      }
    }

    /// <summary>
    /// Adds one or more items to the calculation group of the current grid row, after the user
    /// confirms the NewItem dialog.
    /// </summary>
    private void btnAddNew_Click(object sender, EventArgs e)
    {
      const string traceName = "btnAddNew_Click(Object, EventArgs)";
      string[] traceNames = new string[] { "sender", "e" };
      object[] traceValues = new object[] { sender, e };
      Tuple<string, string>[] traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
      long traceStart = default;
      if (logger.ShouldTrace(traceName, traceConfig, traceNames, traceValues))
      {
        logger.TraceEnter(traceName, traceConfig, traceNames, traceValues);
        traceStart = Stopwatch.GetTimestamp();
      }
      try
      {
        try
        {
          // The dialog opens with "New item" as its default description; the description and
          // ItemCount the user leaves in it are what the server receives.
          NewItem newItem = new NewItem() { Description = "New item" };
          // Cancelling or closing the dialog without OK skips both the server call and the
          // refresh.
          if (newItem.ShowDialog(this) == DialogResult.OK)
          {
            // If the current row's Tag is not a Data.Grid.Row, row is null and reading
            // CalculationGroup throws; if the row has no calculation group, .Value throws. Either
            // exception goes to the inner catch, so nothing is posted.
            Data.Grid.Row row = dgvRTC.CurrentRow.Tag as Data.Grid.Row;
            // The new items go into the current row's calculation group; CalculationID is sent as
            // TaxPeriodID and LockInfo is sent with the request.
            Utils.ServerPostCall<string>("RTC/AddItems", new Dictionary<string, object>()
            {
              { "TaxPeriodID", CalculationID },
              { "CalculationGroupID", row.CalculationGroup.Value },
              { "ItemTitle", newItem.Description },
              { "ItemCount", newItem.ItemCount },
              { "LockInfo", LockInfo }
            });
            // DoRefresh runs only after ServerPostCall returns; if the post throws, the refresh is
            // skipped.
            DoRefresh();
          }
        }
        catch (Exception ex)
        {
          Program.HandleError(ex, Program.Severity.Medium, null);
        }
      }
      catch (Exception exception)
      {
        traceNames = new string[] { "$exception" };
        traceValues = new object[] { exception };
        traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
        if (logger.ShouldTrace(traceName, traceConfig, traceNames, traceValues))
        {
          logger.TraceLeave(traceName, traceConfig, traceStart, Stopwatch.GetTimestamp(), traceNames, traceValues);
        }
        throw;
      }
      traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
      if (logger.ShouldTrace(traceName, traceConfig, null, null))
      {
        logger.TraceLeave(traceName, traceConfig, traceStart, Stopwatch.GetTimestamp(), null, null);
      }
    }

    /// <summary>
    /// Deletes the calculation items behind every row touched by the grid selection, together with
    /// their comments. Deletion goes ahead only if every selected row is marked deletable.
    /// </summary>
    private void btnDelete_Click(object sender, EventArgs e)
    {
      const string traceName = "btnDelete_Click(Object, EventArgs)";
      string[] traceNames = new string[] { "sender", "e" };
      object[] traceValues = new object[] { sender, e };
      Tuple<string, string>[] traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
      long traceStart = default;
      if (logger.ShouldTrace(traceName, traceConfig, traceNames, traceValues))
      {
        logger.TraceEnter(traceName, traceConfig, traceNames, traceValues);
        traceStart = Stopwatch.GetTimestamp();
      }
      try
      {
        try
        {
          // Several selected cells in one row collapse to one index here. For example, cells in
          // rows 2, 2 and 5 give the indexes 2 and 5.
          IEnumerable<int> rowIndexes = dgvRTC.SelectedCells.Cast<DataGridViewCell>().Select(c => c.RowIndex).Distinct();
          List<long> itemIds = new List<long>();
          // canDelete starts true, so an empty selection passes the check and still reaches the
          // confirmation with an empty itemIds list.
          bool canDelete = true;
          foreach (int rowIndex in rowIndexes)
          {
            Data.Grid.Row row = dgvRTC.Rows[rowIndex].Tag as Data.Grid.Row;
            AddDelete addDelete = null;
            // A row is deletable only when its LocalData holds an AddDelete entry that is
            // populated and has Delete set; a missing or non-AddDelete entry counts as not
            // deletable.
            if (row.LocalData.ContainsKey("AddDelete"))
            {
              addDelete = row.LocalData["AddDelete"] as AddDelete;
            }
            if (addDelete is null || !addDelete.IsPopulated || !addDelete.Delete)
            {
              // The first row that fails stops the scan, so itemIds stays partial, but it is never
              // used on this path.
              canDelete = false;
              break;
            }
            // A deletable row without a CalculationItem adds nothing to itemIds and does not block
            // the deletion.
            if (row.CalculationItem.HasValue)
            {
              itemIds.Add(row.CalculationItem.Value);
            }
          }
          if (!canDelete)
          {
            // The whole selection is refused, even if only one row is not deletable; nothing is
            // sent to the server.
            XtraMessageBox.Show(this, "Some of the items you have selected may not be deleted.", "Unable to Delete", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
          }
          else if (XtraMessageBox.Show("Delete selected items?", "Delete Items?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.No)
          {
            // Every answer except No goes ahead. The item IDs go to the server in one request,
            // along with the period ID and LockInfo.
            Utils.ServerPostCall<string>("RTC/DeleteItems", new Dictionary<string, object>()
            {
              { "TaxPeriodID", CalculationID },
              { "CalculationItemIDs", itemIds },
              { "LockInfo", LockInfo }
            });
            // This second list is built from every selected cell, not from the distinct row
            // indexes. A row with three selected cells adds its ID three times, and a tagged row
            // without an item adds 0.
            List<long> deletedItemIds = new List<long>();
            foreach (DataGridViewCell cell in dgvRTC.SelectedCells)
            {
              DataGridViewRow owningRow = cell.OwningRow;
              // Rows whose Tag is null are skipped here, although the deletability scan above did
              // not skip them.
              if (owningRow.Tag != null)
              {
                Data.Grid.Row row = owningRow.Tag as Data.Grid.Row;
                deletedItemIds.Add(row.CalculationItem.GetValueOrDefault());
              }
            }
            foreach (long deletedItemId in deletedItemIds)
            {
              // Comments are removed by calculation type and item ID, with the long ID narrowed to
              // int. A repeated ID repeats the same delete call.
              CommentsController.DeleteCommentsByCalcItemRowId(CalculationID, CurrentCalculationType.ToString(), (int)deletedItemId);
            }
            // The comment address table is rebuilt from the grid while the deleted rows are still
            // present, before DoRefresh runs.
            CommentsController.RebuildAddressTable(dgvRTC, Grid);
            DoRefresh();
            // After the local refresh, Program.DoRefresh is called with this control's Identity,
            // so views outside this control are refreshed as well.
            Program.DoRefresh(Identity);
          }
        }
        catch (Exception ex)
        {
          Program.HandleError(ex, Program.Severity.Medium, null);
        }
      }
      catch (Exception exception)
      {
        traceNames = new string[] { "$exception" };
        traceValues = new object[] { exception };
        traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
        if (logger.ShouldTrace(traceName, traceConfig, traceNames, traceValues))
        {
          logger.TraceLeave(traceName, traceConfig, traceStart, Stopwatch.GetTimestamp(), traceNames, traceValues);
        }
        throw;
      }
      traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
      if (logger.ShouldTrace(traceName, traceConfig, null, null))
      {
        logger.TraceLeave(traceName, traceConfig, traceStart, Stopwatch.GetTimestamp(), null, null);
      }
    }

    /// <summary>
    /// Moves the current row's calculation item one place up through the server, then refreshes.
    /// </summary>
    private void btnUp_Click(object sender, EventArgs e)
    {
      const string traceName = "btnUp_Click(Object, EventArgs)";
      string[] traceNames = new string[] { "sender", "e" };
      object[] traceValues = new object[] { sender, e };
      Tuple<string, string>[] traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
      long traceStart = default;
      if (logger.ShouldTrace(traceName, traceConfig, traceNames, traceValues))
      {
        logger.TraceEnter(traceName, traceConfig, traceNames, traceValues);
        traceStart = Stopwatch.GetTimestamp();
      }
      try
      {
        try
        {
          // A null check is needed here because Tag may not be a Data.Grid.Row. A null CurrentRow,
          // or a row without a CalculationItem, still throws, and the inner catch reports it.
          Data.Grid.Row row = dgvRTC.CurrentRow.Tag as Data.Grid.Row;
          if (!(row is null))
          {
            // The grid is not reordered locally; the new order is shown only through the DoRefresh
            // after the server call.
            Utils.ServerPostCall<string>("RTC/MoveItemUp", new Dictionary<string, object>()
            {
              { "TaxPeriodID", CalculationID },
              { "CalculationItemID", row.CalculationItem.Value },
              { "LockInfo", LockInfo }
            });
            DoRefresh();
          }
        }
        catch (Exception ex)
        {
          Program.HandleError(ex, Program.Severity.Medium, null);
        }
      }
      catch (Exception exception)
      {
        traceNames = new string[] { "$exception" };
        traceValues = new object[] { exception };
        traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
        if (logger.ShouldTrace(traceName, traceConfig, traceNames, traceValues))
        {
          logger.TraceLeave(traceName, traceConfig, traceStart, Stopwatch.GetTimestamp(), traceNames, traceValues);
        }
        throw;
      }
      traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
      if (logger.ShouldTrace(traceName, traceConfig, null, null))
      {
        logger.TraceLeave(traceName, traceConfig, traceStart, Stopwatch.GetTimestamp(), null, null);
      }
    }

    /// <summary>
    /// Moves the current row's calculation item one place down through the server, following the
    /// same steps as btnUp_Click.
    /// </summary>
    private void btnDown_Click(object sender, EventArgs e)
    {
      const string traceName = "btnDown_Click(Object, EventArgs)";
      string[] traceNames = new string[] { "sender", "e" };
      object[] traceValues = new object[] { sender, e };
      Tuple<string, string>[] traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
      long traceStart = default;
      if (logger.ShouldTrace(traceName, traceConfig, traceNames, traceValues))
      {
        logger.TraceEnter(traceName, traceConfig, traceNames, traceValues);
        traceStart = Stopwatch.GetTimestamp();
      }
      try
      {
        try
        {
          Data.Grid.Row row = dgvRTC.CurrentRow.Tag as Data.Grid.Row;
          if (!(row is null))
          {
            // Only the endpoint differs from btnUp_Click; the same period ID, item ID and LockInfo
            // are posted.
            Utils.ServerPostCall<string>("RTC/MoveItemDown", new Dictionary<string, object>()
            {
              { "TaxPeriodID", CalculationID },
              { "CalculationItemID", row.CalculationItem.Value },
              { "LockInfo", LockInfo }
            });
            DoRefresh();
          }
        }
        catch (Exception ex)
        {
          Program.HandleError(ex, Program.Severity.Medium, null);
        }
      }
      catch (Exception exception)
      {
        traceNames = new string[] { "$exception" };
        traceValues = new object[] { exception };
        traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
        if (logger.ShouldTrace(traceName, traceConfig, traceNames, traceValues))
        {
          logger.TraceLeave(traceName, traceConfig, traceStart, Stopwatch.GetTimestamp(), traceNames, traceValues);
        }
        throw;
      }
      traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
      if (logger.ShouldTrace(traceName, traceConfig, null, null))
      {
        logger.TraceLeave(traceName, traceConfig, traceStart, Stopwatch.GetTimestamp(), null, null);
      }
    }

    /// <summary>
    /// Leaves all comment handling to LaunchCommentDialog and only adds the shared tracing and
    /// error reporting around it.
    /// </summary>
    private void btnAddComment_Click(object sender, EventArgs e)
    {
      const string traceName = "btnAddComment_Click(Object, EventArgs)";
      string[] traceNames = new string[] { "sender", "e" };
      object[] traceValues = new object[] { sender, e };
      Tuple<string, string>[] traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
      long traceStart = default;
      if (logger.ShouldTrace(traceName, traceConfig, traceNames, traceValues))
      {
        logger.TraceEnter(traceName, traceConfig, traceNames, traceValues);
        traceStart = Stopwatch.GetTimestamp();
      }
      try
      {
        try
        {
          // Any exception from the dialog is reported through Program.HandleError at Medium
          // severity, like the other handlers in this class.
          LaunchCommentDialog();
        }
        catch (Exception ex)
        {
          Program.HandleError(ex, Program.Severity.Medium, null);
        }
      }
      catch (Exception exception)
      {
        traceNames = new string[] { "$exception" };
        traceValues = new object[] { exception };
        traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
        if (logger.ShouldTrace(traceName, traceConfig, traceNames, traceValues))
        {
          logger.TraceLeave(traceName, traceConfig, traceStart, Stopwatch.GetTimestamp(), traceNames, traceValues);
        }
        throw;
      }
      traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
      if (logger.ShouldTrace(traceName, traceConfig, null, null))
      {
        logger.TraceLeave(traceName, traceConfig, traceStart, Stopwatch.GetTimestamp(), null, null);
      }
    }
  }
}
