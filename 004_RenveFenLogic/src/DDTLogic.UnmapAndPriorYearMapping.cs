/*
 * Deletes selected DDT mappings and recalculates the view's tax period, all under a lock, and
 * links current-year mappings to prior-year items. UnmapItems saves the deletions before
 * recalculating and may release the lock afterwards. TryMapPriorYearItems loads a view's
 * current-item and previous-item mappings, pairs them by DDTItemID, and looks up matching items
 * from the previous tax year's last period.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Logic {
  public static partial class DDTLogic {
    public static async System.Threading.Tasks.Task UnmapItems(IRenveFenDbContext db, Int32 viewId, Boolean overwrite, List<MapInfo> mapItems, LockInfo lockInfo) {
      // Taken outside the try, so a failed lock attempt never reaches the release in finally.
      await AccessLogic.GetLockOrFail(db, lockInfo);
      try {
        // The header supplies the TaxPeriodID needed for the recalculation after the deletions.
        var view = db.DDTView.Include(x => x.DDTHeader).Single(x => x.DDTViewID == viewId);
        foreach (var mapItem in mapItems) {
          var mapping = DatabaseSelector.TrackDDTMapping(db, mapItem.ID);
          db.DDTMapping.Remove(mapping);
        }
        await db.SaveChangesAsync();
        await CalculationLogic.CalculateDDT(db, view.DDTHeader.TaxPeriodID, lockInfo);
      } finally {
        // Only a once-off lock is released here; any other lock stays held after the call.
        if (lockInfo.OnceOff) {
          await Global.LockLogic.RemoveScreenLock(db, lockInfo);
        }
      }
    }

    public static async System.Threading.Tasks.Task TryMapPriorYearItems(IRenveFenDbContext db, Int32 viewId, Boolean overwrite) {
      var mappableDTCGroups = new List<String> { "DTC_A", "DTC_C" };

      var header = (await db.DDTView
        .Include(x => x.DDTHeader.TaxPeriod)
        .SingleAsync(x => x.DDTViewID == viewId)).DDTHeader;

      // These rows hold a current-year item and no previous item; the rows below are the reverse,
      // and both kinds are keyed by DDTItemID.
      var currentMappings = db.DDTMapping
        .Include(x => x.DTCItem_DTCItemID.CalculationGroup)
        .Include(x => x.DTCItem_DTCItemID.CalculationItem)
        .Where(x => x.DDTViewID == viewId && x.PreviousDTCItemID == null)
        .ToList();

      var previousMappings = db.DDTMapping
        .Include(x => x.PreviousDTCItem.CalculationGroup)
        .Include(x => x.PreviousDTCItem.CalculationItem)
        .Where(x => x.DDTViewID == viewId && x.DTCItemID == null)
        .ToList();

      var previousTaxYear = DatabaseSelector.SelectTaxYearPreviousByTaxYear(db, header.TaxPeriod.TaxYearID);
      var previousYearLastTaxPeriod = DatabaseSelector.SelectTaxPeriodLastForTaxYear(db, previousTaxYear.TaxYearID);

      // Candidates come only from groups DTC_A and DTC_C and must have a calculation item.
      var previousItems = db.DTCItem
        .Include(x => x.CalculationGroup)
        .Include(x => x.CalculationItem)
        .Where(x => mappableDTCGroups.Contains(x.CalculationGroup.GroupCode)
                    && x.CalculationItem != null
                    && x.CalcHeader.TaxPeriodId == previousYearLastTaxPeriod.TaxPeriodID)
        .OrderBy(x => x.CalculationGroup.Sequence)
        .ThenBy(x => x.CalculationItem.Sequence)
        .ToList();

      foreach (var ddtMapping in currentMappings) {
        // SingleOrDefault throws if two previous-item rows share a DDTItemID.
        var previousMapping = previousMappings.SingleOrDefault(x => x.DDTItemID == ddtMapping.DDTItemID);
        if (previousMapping == null || overwrite) {
          // Matches on the same group and item entities, so A/Item3 this year pairs with A/Item3
          // last year.
          var previousItem = previousItems.SingleOrDefault(x => x.CalculationGroup == ddtMapping.DTCItem_DTCItemID.CalculationGroup
                                                                && x.CalculationItem == ddtMapping.DTCItem_DTCItemID.CalculationItem);
          if (previousItem != null) {
            // When overwrite is set and a row exists, it is updated in place rather than
            // duplicated.
            if (previousMapping == null) {
              previousMapping = db.DDTMapping.Create();
              db.DDTMapping.Add(previousMapping);
            }
            previousMapping.DDTViewID = viewId;
            previousMapping.PreviousDTCItemID = previousItem.DTCItemID;
            previousMapping.DDTItemID = ddtMapping.DDTItemID;
          }
        }
      }

      await db.SaveChangesAsync();
    }
  }
}
