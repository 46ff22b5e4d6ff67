using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;

namespace RenveFen.Logic {
  public static partial class RTLLogic {

#if OTHER_VERSION // another change-tracking API (db._detachCalculationItem/_detachRTLItem/_detachCalcReviewComment extensions, CopyPropertiesTo, LogLogic.SelectRelatedRecords, CalcReviewComment.DetailID declared nowhere); the copy built is the one below, on the model of _detachCTLItem (ITLLogic.UpdateFunctions.cs)
    /// <summary>
    /// Detaches one calculation line of the period's schedule from the previous period. Returns the
    /// id of the new line, or the given id when nothing is copied.
    /// </summary>
    public static async Task<long> _detachRTLItem(IRenveFenDbContext db, int rtlHeaderID, long calculationItemID, LockInfo lockInfo) {
      try {
        // The lock has to be held before any read, because the copies below are built from the
        // rows read here.
        await AccessLogic.GetLockOrFail(db, lockInfo);

        var rtlHeader = DatabaseSelector.SelectRTLHeader(db, rtlHeaderID);
        var currCalculationItems = FetchHelper.SelectCalculationItemsRTLByRTLHeader(db, rtlHeaderID);

        var selectedCalculationItem = currCalculationItems.FilterItem(calculationItemID);

        var taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, rtlHeader.TaxPeriodID);

        var taxPeriodPrevious = FetchHelper.SelectTaxPeriodPreviousByTaxPeriod(db, taxPeriod);

        var rtlHeaderPrevious = DatabaseSelector.SelectRTLHeaderByTaxPeriod(db, taxPeriodPrevious.TaxPeriodID);

        var prevCalculationItems  = FetchHelper.SelectCalculationItemsRTLByRTLHeader(db, rtlHeaderPrevious.RTLHeaderID);
        var prevCalculationItem   = prevCalculationItems.FilterItem(calculationItemID);

        var currRTLItems  = DatabaseSelector.SelectRTLItems(db, rtlHeaderID);


        var       newCalculationItemID    = calculationItemID;
        // Copying happens only when the previous period's matching line was created by the lock
        // holder. Otherwise nothing is saved and the incoming id is returned unchanged.
        if          (prevCalculationItem.CreatedByUserID == lockInfo.UserID) {
          // The whole group of the selected line is copied in Sequence order, not just the one
          // line.
          foreach (var     ci in currCalculationItems.FilterByGroup(selectedCalculationItem.CalculationGroupID).OrderBy(ci => ci.Sequence)) {
            // The proxy carries the detached values, so the new record is filled from ciNew, not
            // from ci.
            var ciNew = InitHelper.ProxyWithCopyBack(ci, ci => db._detachCalculationItem( ci, lockInfo)); // don't use ci to update newItem
            var newItem = db.CalculationItem.Create();
            LogLogic.LogChange(db.TransactionID, newItem.CalculationItemID, lockInfo.UserID, newItem, newItem => ciNew.CopyPropertiesTo(newItem));
            // Only the line that was asked for sets the returned id. The other lines in the group
            // are copied without changing it.
            if (ci.CalculationItemID == calculationItemID) {
              newCalculationItemID  = newItem.CalculationItemID;
            }
            foreach (var rtl in currRTLItems.Where(rtl => rtl.CalculationItemID == ci.CalculationItemID)) {
              var rtlNew      = InitHelper.ProxyWithCopyBack(rtl, rtl => db._detachRTLItem(     rtl, lockInfo, unq: true)); // don't use rtl  to update newItem
              var newRTL      = db.RTLItem.Create();
              LogLogic.LogChange(db.TransactionID, newRTL.RTLItemID, lockInfo.UserID, newRTL, newRTL => rtlNew.CopyPropertiesTo (newRTL));
              // Each copied detail line is attached to the new calculation line, not the old one.
              newRTL.CalculationItem = newItem;
            }
            var calcType  = DatabaseSelector.SelectCalculationTypeByCode(db, "RTL");
            foreach (var commentRTLItem in DatabaseSelector.SelectCalcReviewCommentsByTaxPeriodAndCalcType(db, rtlHeader.TaxPeriodID, calcType.CalculationTypeID)) {
              var commentRTLItemNew   = InitHelper.ProxyWithCopyBack(commentRTLItem, commentRTLItem => db._detachCalcReviewComment(commentRTLItem, lockInfo));     // don't use calcReviewComment to update relatedRecords
              var relatedRecords      = LogLogic.SelectRelatedRecords(db.TransactionID, commentRTLItem.DetailID);
              LogLogic.LogChange(relatedRecords, newItem.CalculationItemID, newItem, newItem => commentRTLItemNew.CopyPropertiesTo(newItem.CalcReviewComment));
              // Every matching comment replaces the last one, so after the loop the new line keeps
              // the final comment from the query.
              newItem.CalcReviewComment  = commentRTLItemNew;
            }
          }
          // One save stores all the copies together, after the whole group has been processed.
          await db.SaveChangesAsync();
        }
        return newCalculationItemID;
      }
      finally {
        // A one-off lock is released even when a step above throws.
        if  (lockInfo.OnceOff) {
          await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
        }
      }
    }
#endif

    /// <summary>
    /// Detaches a calculation line of the period's RTL from the previous period, as _detachCTLItem
    /// does for the CTL: when the previous period's matching line was user-created, every line of
    /// its group gets a new calculation item, and this period's RTL items and review comments are
    /// moved to it. Returns the new id of the given line, or the given id when nothing is copied.
    /// </summary>
    private static async Task<long> _detachRTLItem(IRenveFenDbContext db, int rtlHeaderID, long calculationItemID, LockInfo lockInfo) {
      await AccessLogic.GetLockOrFail(db, lockInfo);

      var result = calculationItemID;

      try {
        var rtlHeader = DatabaseSelector.SelectRTLHeader(db, rtlHeaderID);

        var calculationItems = FetchHelper.SelectCalculationItemsRTLByRTLHeader(db, rtlHeaderID);
        var calculationItem = EnumerableFilter.FilterItem(calculationItems, calculationItemID);

        var thisTaxPeriod = await DatabaseSelector.SelectTaxPeriod(db, rtlHeader.TaxPeriodID);
        var lastTaxPeriod = FetchHelper.SelectTaxPeriodPreviousByTaxPeriod(db, thisTaxPeriod);
        var lastRTLHeader = DatabaseSelector.SelectRTLHeaderByTaxPeriod(db, lastTaxPeriod.TaxPeriodID);

        var lastCalculationItems = FetchHelper.SelectCalculationItemsRTLByRTLHeader(db, lastRTLHeader.RTLHeaderID);
        var oldCalcItem = EnumerableFilter.FilterItem(lastCalculationItems, calculationItemID);

        if (oldCalcItem.CreatedByUserID != 0) {
          var rtlItems = DatabaseSelector.SelectRTLItems(db, rtlHeaderID);
          result = CalculationLogic.DetachGroupItems(db, EnumerableFilter.FilterByGroup(calculationItems, calculationItem.CalculationGroupID),
              calculationItemID, rtlHeader.TaxPeriodID, "RTL", lockInfo,
              (oldID, newID) => {
                foreach (var item in rtlItems.Where(i => i.CalculationItemID == oldID)) {
                  item.ProxyWithCopyBack(
                      x => DatabaseSelector.TrackRTLItem(db, x.RTLItemID),
                      x => x.CalculationItemID = newID);
                }
              },
              moveCommentsAndDocuments: false);
        }
      }
      finally {
        if (lockInfo.OnceOff) {
          await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
        }
      }

      return result;
    }
  }
}
