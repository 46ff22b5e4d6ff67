/*
 * Covers calculation items on a tax-return year: it builds one combined XML payload, deletes
 * selected items under a lock, maps an item id back to its year and produces a loss-limitation
 * breakdown workbook. DeleteItems takes the lock first, then handles each calculation item in
 * turn. For each one it removes the item's rows, their worksheet mappings and the item itself,
 * logs every removal and saves. It then resequences the group before the CTC and journal figures
 * are recalculated once at the end.
 */
using DevExpress.Spreadsheet;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Xml.Linq;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Logic.Helpers;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;
using RenveFen.Utilities.Extensions;
using System.Threading.Tasks;
using SaveOptions = System.Xml.Linq.SaveOptions;
using Workbook = DevExpress.Spreadsheet.Workbook;

namespace RenveFen.Logic {
  public static partial class TRCTCLogic {

    //--------------------------------------------------------------------------

    public static async Task<string> GetCTXML(IRenveFenDbContext db, int trYearID, bool showFC, LockInfo lockInfo, string[] roles) {

      // Both parts of the returned tuple go under one "u" root, with the item XML added before the
      // grid.
      var (ctcXml, grid) = await CreateCTXML(db, trYearID, showFC, lockInfo, roles);

      var xml = new XmlList("u");
      xml.Add(ctcXml);
      xml.Add(grid);

      // DisableFormatting returns the XML as one compact string with no indentation.
      return xml.ToXML().ToString(SaveOptions.DisableFormatting);
    }

    //--------------------------------------------------------------------------

    public static async Task DeleteItems(IRenveFenDbContext db, int trYearID, List<long> currentItemIDs
        , LockInfo lockInfo) {

      // The lock is taken before the try block, so a failed acquisition never reaches the release
      // calls below.
      await AccessLogic.GetLockOrFail(db, lockInfo);
      try {
        DatabaseSelector.SelectTRYear(db, trYearID);
        // One id per calculation item: a row's income-category cells carry their own rows' ids.
        var yearItems = DatabaseSelector.SelectTRCTCItems(db, trYearID);
        // Keeps the first id for each calculation item. For example, ids 10, 11 and 12, where 10
        // and 11 share calculation item 5, become [10, 12].
        currentItemIDs = currentItemIDs.GroupBy(id => yearItems.FilterItem(id).CalculationItemID).Select(ids => ids.First()).ToList();
        foreach (long currentItemID in currentItemIDs) {
          // Items are selected again on each pass because an earlier pass has already saved its
          // deletions.
          var items = DatabaseSelector.SelectTRCTCItems(db, trYearID);
          var trctcItem = items.FilterItem(currentItemID);
          var calcGroup = DatabaseSelector.SelectCalculationGroup(db, trctcItem.CalculationGroupID);
          var calcItem = DatabaseSelector.SelectCalculationItem(db, trctcItem.CalculationItemID!.Value);
          var worksheetMappings = DatabaseSelector
              .TrackWorksheetMappingsByCalculationTypeAndID(db, "TR", trYearID)
              .FilterByType("TRCTC");
          // Every row at this item's level, meaning the same group and calculation item, is
          // deleted, not just the chosen id.
          foreach (var item in items.FilterItemLevelRow(trctcItem.CalculationGroupID, trctcItem.CalculationItemID)) {
            var worksheetMapping = worksheetMappings.FilterDetail("TRCTC", string.Empty, item.TRCTCItemID);
            // A mapping whose CreatedByUserID is 0 is left in place.
            if (worksheetMapping.CreatedByUserID != 0) {
              db.WorksheetMapping.Remove(worksheetMapping);
              LogLogic.LogDelete(db.TransactionID, worksheetMapping, lockInfo.UserID);
            }
            var trItem = DatabaseSelector.TrackTRCTCItem(db, item.TRCTCItemID);
            db.TRCTCItem.Remove(trItem);
            LogLogic.LogDelete(db.TransactionID, trItem, lockInfo.UserID);
          }
          var trackedCalcItem = DatabaseSelector.TrackCalculationItem(db, calcItem.CalculationItemID);
          db.CalculationItem.Remove(trackedCalcItem);
          LogLogic.LogDelete(db.TransactionID, trackedCalcItem, lockInfo.UserID);
          // Saving before the fetch below keeps the removed item out of the group that gets
          // renumbered.
          await db.SaveChangesAsync();

          var itemsCTC = FetchHelper.SelectCalculationItemsCTCByTaxReturn(db, trYearID);
          var calcItemsForGroup = itemsCTC.FilterByGroup(calcGroup.CalculationGroupID);
          ModifyHelper.SequenceCalculationItems(db, calcItemsForGroup);
        }
        // CTC is recalculated before the journal.
        await TRCalculationLogic.CalculateTRCTC(db, trYearID, lockInfo);
        await TRCalculationLogic.CalculateTRJournal(db, trYearID, lockInfo);
      }
      catch (Exception) {
        // A once-off lock is released here and the original exception is then rethrown unchanged.
        if (lockInfo.OnceOff) await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
        throw;
      }
      if (lockInfo.OnceOff) await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
    }

    //--------------------------------------------------------------------------

    public static async Task<int> GetTaxYearIDFromItemID(IRenveFenDbContext db, int ctcItemID) {
      var item = await db.TRCTCItem.FirstOrDefaultAsync(x => x.TRCTCItemID == ctcItemID);
      if (item != null) {
        return item.TRYearID;
      }
      // -1 means no item has that id.
      return -1;
    }

    //--------------------------------------------------------------------------

    public static async Task<Workbook> GetAssessableLossLimitationBreakdown(IRenveFenDbContext db
        , int taxReturnYearId, LockInfo lockInfo) {

      // SingleAsync throws when no year matches. The Company is included because it is passed to
      // the calculation data below.
      var ty = await db.TRYear.Include(x => x.Company).SingleAsync(x => x.TRYearID == taxReturnYearId);

      CompanyLogic.IsADesignatedEntity(db, ty.CompanyID);

      var sheet = AssessableLossLimitationCalculator.GetBreakdown(
              TRCalculationLogic.GetAssessableLossLimitationDataForTaxReturnCtc(db, taxReturnYearId, ty.Company));
      return sheet;
    }
  }
}
