using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Data;
using RenveFen.Logic.Calculations;
using RenveFen.Logic.Global;
using RenveFen.Logic.Comments;

namespace RenveFen.Logic
{
  public static partial class DTCLogic
  {
#if OTHER_VERSION // the field built is in DTCLogic.Logger.cs
    private static readonly Tracer.Serilog.Adapters.LoggerAdapter logger = Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(DTCLogic));
#endif

    /// <summary>
    /// Update Calculation Items and CalcHeader when Template Grid changes.
    /// </summary>
    /// <param name="db"></param>
    /// <param name="cellValues"></param>
    /// <param name="lockInfo"></param>
    /// <returns></returns>
    public static async Task<List<string>> UpdateCalculationItem(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
    {
      /* Using var turns tracing into a sandwich */
      /* Can't be a using (LogDeferment deferment = ...) because we need to await methods before deferring */
      var deferment = logger.BeginDeferrableTrace($"{nameof(UpdateCalculationItem)}(IRenveFenDbContext, List`1, LockInfo)", "traceLevel", "1");
      try
      {
        /* Using try-catch-finally with lockInfo allows us to clear the lock (which also renews it),
         * if an exception occurs.  Normal functionality still has the lock retained.
         */

        List<string> cells = new List<string>();
        bool dependentUpdated = false;

        await AccessLogic.GetLockOrFail(db, lockInfo);

        // Stays an empty header when every cell was skipped; it is read only when a rename
        // happened.
        CalcHeader calcHeader = new CalcHeader();

        foreach (var cell in cellValues)
        {
          var items = FetchHelper.SelectCalculationItemsDTCByHeader(db, cell.CalcHeaderID);

          var calcItem = items.FilterItem(cell.TemplateCalculationID);

          var displayText = calcItem.DisplayText;
          var calculationGroupID = calcItem.CalculationGroupID;

          var displayTextExists = false;

          // A duplicate name is checked only within the item's own calculation group; a match
          // skips the whole cell and reports its text back to the caller.
          foreach (var item in items.FilterByGroup(calcItem.CalculationGroupID))
          {
            if (item.DisplayText == cell.CellDisplaytext)
            {
              displayTextExists = true;
              cells.Add(cell.CellDisplaytext);
              break;
            }
          }

          if (displayTextExists)
            continue;

          // Detaching gives the cell's item its own copy and returns that copy's ID; every later
          // lookup in this iteration uses the new ID, while the DTC item is still looked up by the
          // template ID.
          long newlinkedCalcItemID = await DTCLogic._detachCalculationItem(db, cell.CalcHeaderID, cell.TemplateCalculationID, lockInfo);

          // Reload after detaching, because the list fetched before it does not contain the new
          // item.
          items = FetchHelper.SelectCalculationItemsDTCByHeader(db, cell.CalcHeaderID);

          calcItem = items.FilterItem(newlinkedCalcItemID);

          var dtcItems = await DatabaseSelector.SelectDTCItems(db, cell.CalcHeaderID);

          var dtcItem = DatabaseSelector.TrackDTCItem(db, cell.TemplateCalculationID);

          InitHelper.ProxyWithCopyBack(calcItem, item =>
          item.DisplayText = cell.CellDisplaytext);

          foreach (var item in dtcItems)
          {
            // Only the first DTC item linked to this one is renamed; its name is always the new
            // item text, a space, then its own group's text, e.g. "Plant" + " " + "Opening" gives
            // "Plant Opening".
            if (item.LinkedDTCItemID == dtcItem.DTCItemID)
            {
              var linkedCalculationItem = DatabaseSelector.TrackCalculationItem(db, item.CalculationItemID);
              var linkedCalculationGroup = DatabaseSelector.SelectCalculationGroup(db, linkedCalculationItem.CalculationGroupID);
              InitHelper.ProxyWithCopyBack(linkedCalculationItem, linked => linked.DisplayText = calcItem.DisplayText + " " + linkedCalculationGroup.DisplayText);
              break;
            }
          }

          calcHeader = await DatabaseSelector.SelectCalcHeader(db, cell.CalcHeaderID);

          // The old display text and group were captured before the rename so that comments keyed
          // on them can be moved to the new item ID.
          CommentsLogic.RenameCommentItemName(db, calcHeader.TaxPeriodId, cell.TemplateCalculationID, newlinkedCalcItemID, cell.CellDisplaytext, calculationGroupID, displayText);

          // Saving per cell means cells already processed stay saved even if a later cell throws.
          await db.SaveChangesAsync();

          dependentUpdated = true;
        }

        // Recalculate once after the loop, and only if at least one cell was renamed; calcHeader
        // then holds the header of the last renamed cell.
        if (dependentUpdated == true)
        {
          // Refresh dependents here
          await CalculationLogic.CalculateDisbs(db, calcHeader.TaxPeriodId, lockInfo);
        }

        return cells;
      }
      finally
      {
        // A one-off lock is released whether the method succeeds or throws; other locks are kept
        // for the caller.
        if (lockInfo.OnceOff)
          await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
        deferment.End();
      }
    }

#if OTHER_VERSION // the copy built is DTCLogic.ItemOperations.cs (saves the pasted closing CA/TB only); this one (locks, goes through UpdateItemPassthrough, whose old-method journal posting is left out, and recalculates) compiles too now
    /// <summary>
    /// Update CalcHeader and DTC Items.
    /// </summary>
    /// <param name="db"></param>
    /// <param name="cellValues"></param>
    /// <param name="lockInfo"></param>
    /// <returns></returns>
    public static async Task UpdateItem(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
    {
      /* Using var turns tracing into a sandwich */
      /* Can't be a using (LogDeferment deferment = ...) because we need to await methods before deferring */
      var deferment = logger.BeginDeferrableTrace($"{nameof(UpdateItem)}(IRenveFenDbContext, List`1, LockInfo)", "traceLevel", "1");
      try
      {
        /* Using try-catch-finally with lockInfo allows us to clear the lock (which also renews it),
         * if an exception occurs.  Normal functionality still has the lock retained.
         */

        await AccessLogic.GetLockOrFail(db, lockInfo);

        DTCItem dtcItem = new DTCItem();
        var JournalHeaderID = 0;
        CalcHeader calcHeader = new CalcHeader();

        foreach (var cell in cellValues)
        {
          // The cell's CalculationItemID is used as the key for the tracked DTC item, and the same
          // ID also filters the metadata rows.
          dtcItem = DatabaseSelector.TrackDTCItem(db, cell.CalculationItemID);

          var decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);

          calcHeader = await DatabaseSelector.SelectCalcHeader(db, cell.CalcHeaderID);

          // Despite its name this holds the last cell's calc header ID, which is what CalculateDTC
          // receives after the loop.
          JournalHeaderID = cell.CalcHeaderID;

          var journalHeader = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, cell.CalcHeaderID);

          var metadatas = DatabaseSelector
                            .TrackExcelMetasByCalculationTypeAndID(db, "TP", calcHeader.TaxPeriodId)
                            .FilterByItemType("DTC")
                            .FilterByItem(cell.CalculationItemID);
          var calculationGroup = DatabaseSelector.SelectCalculationGroup(db, dtcItem.CalculationGroupID);

          var isNewJnlMethodValid = await ManagerLogic.IsNewJnlMethodValid(db, calcHeader.DateCreated);

          DTCLogic.UpdateItemPassthrough(db, calcHeader.CompanyId, calcHeader.TaxPeriodId, dtcItem, metadatas, cell.IsFC, cell.ODT, cell.CCA, cell.CTB, cell.JournalName, cell.DRJournal, cell.CRJournal, calculationGroup, journalHeader.TaxJournalHeaderID, decimalPlaces, isNewJnlMethodValid, lockInfo);

          // Changes must be saved before the per-item journal is recalculated, so the calculation
          // sees the edited settings.
          await db.SaveChangesAsync();

          await CalculationLogic.CalculateDTCJournal(db, dtcItem.DTCItemID, lockInfo);
        }

        // Header-wide and period-wide recalculation run once after all cells, using the header and
        // period of the last cell; an empty list passes 0 and an unset period.
        await CalculationLogic.CalculateDTC(db, JournalHeaderID, lockInfo);
        await CalculationLogic.CalculateJournal(db, calcHeader.TaxPeriodId, lockInfo);

      }
      finally
      {
        if (lockInfo.OnceOff)
          await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
        deferment.End();
      }
    }
#endif

#if NOT_YET_COMPILING // another model: DTCItem.CCA/CRJournal/CTB/Comment/DRJournal/IsFC/JournalName/ODT, DatabaseSelector.TrackHJournalLineByCalcItem, TaxJournalLine, FetchHelper.SelectCalculationItems exist nowhere
    /// <summary>
    /// Transfers a DTC item's settings to the item of another period and relinks its journal line.
    /// </summary>
    /// <param name="db"></param>
    /// <param name="displayText"></param>
    /// <param name="calcHeaderID"></param>
    /// <param name="calculationItemID"></param>
    /// <param name="dtCalculationItemID"></param>
    /// <param name="lockInfo"></param>
    /// <returns></returns>
    public static async Task DTCTransferToOtherPeriod(IRenveFenDbContext db, string displayText, int calcHeaderID, long calculationItemID, long dtCalculationItemID, LockInfo lockInfo)
    {
      var dtcItems = await DatabaseSelector.SelectDTCItems(db, calcHeaderID);
      var calcItems = FetchHelper.SelectCalculationItems(db);

      var dtcItem = calcItems.SelectDTCItem(dtcItems, calculationItemID);
      var targetDTCItem = calcItems.SelectDTCItem(dtcItems, dtCalculationItemID);

      // Either item without a link leaves everything unchanged, including the display text.
      if (dtcItem.LinkedDTCItemID == 0)
        return;

      if (targetDTCItem.LinkedDTCItemID == 0)
        return;

      var linkedItem = DatabaseSelector.SelectCalculationItem(db, (long)dtcItem.CalculationItemID);
      InitHelper.ProxyWithCopyBack(linkedItem, item => item.DisplayText = displayText);
      // Copies only the journal settings and comment; the target keeps its own IDs and link.
      InitHelper.ProxyWithCopyBack(targetDTCItem, item =>
                                   {
                                     item.IsFC = dtcItem.IsFC;
                                     item.Comment = dtcItem.Comment;
                                     item.DRJournal = dtcItem.DRJournal;
                                     item.CRJournal = dtcItem.CRJournal;
                                     item.JournalName = dtcItem.JournalName;
                                     item.ODT = dtcItem.ODT;
                                     item.CCA = dtcItem.CCA;
                                     item.CTB = dtcItem.CTB;
                                   });
      // The journal line tied to the source's linked item is repointed below to the calculation
      // item behind the target's linked item.
      TaxJournalLine calcHJournalLine = DatabaseSelector.TrackHJournalLineByCalcItem(db, dtcItem.LinkedDTCItemID);

      var targetCalcItems = FetchHelper.SelectCalculationItems(db);
      var targetLinkedItem = targetCalcItems.SelectDTCItem(dtcItems, (long)targetDTCItem.LinkedDTCItemID);
      var targetCalcHItem = DatabaseSelector.SelectCalculationItem(db, (long)targetLinkedItem.CalculationItemID);
      InitHelper.ProxyWithCopyBack(calcHJournalLine, item => item.CalculationItemID = targetCalcHItem.CalculationItemID);
      // This method takes no lock itself and never saves; the caller is expected to hold the lock,
      // and the recalculation runs against the unsaved changes.
      var calcHeader = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);
      await CalculationLogic.CalculateJournal(db, calcHeader.TaxPeriodId, lockInfo);
    }
#endif
  }
}
