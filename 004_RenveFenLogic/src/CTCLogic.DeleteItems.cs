using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Logic.Helpers;
using RenveFen.Logic.Calculations.Accrual.CFC;
using DevExpress.Spreadsheet;
using RenveFen.Logic.Services;
using RenveFen.Utilities.Extensions;
using RenveFen.Logic.Calculations.Accrual;
using Workbook = RenveFen.Framework.Model.Entities.Workbook;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;

namespace RenveFen.Logic
{
    public static partial class CTCLogic
    {
#if NOT_YET_COMPILING // waits on CalculationLogic.GetCTCDesignatedEntityAssessableLossLimitationDataStandalone (CalculationLogic.ReviewCommentsAndCombinedCtcValues.cs/CalculationLogic.GetAllReviewCommentXML.cs, not in the build)
        public static async Task<Workbook> GetAssessableLossLimitationBreakdown(IRenveFenDbContext db, int taxPeriodId, LockInfo lockInfo)
        {
            // Exactly one header must exist for the tax period, or SingleAsync throws.
            var header = await db.CalcHeader.Include(x => x.Company).SingleAsync(x => x.TaxPeriodId == taxPeriodId);

            var isADesignatedEntity = CompanyLogic.IsADesignatedEntity(db, header.CompanyId);
            var taxPeriod = db.TaxPeriod.Single(x => x.TaxPeriodID == taxPeriodId);

            // Designated entities use the standalone data path, which honours the lock; all others
            // are built from the header's company and tax period.
            var data = isADesignatedEntity
                ? await CalculationLogic.GetCTCDesignatedEntityAssessableLossLimitationDataStandalone(db, taxPeriodId, lockInfo)
                : GetAssessableLossLimitationDataForCtc(db, header.Id, header.Company, taxPeriod);

            return AssessableLossLimitationCalculator.GetBreakdown(data);
        }
#endif

#if NOT_YET_COMPILING // written for another program: RetrieveCorporateIncomeTaxBreakdown, CTCInputBreakdownCacheManager, LockInfo.WorkingPeriodID exist nowhere
        public static async Task<string> RetrieveCorporateIncomeTaxBreakdownToCache(
		    IRenveFenDbContext db,
            IServerVersionInfoService serverVersionInfoService,
            int calcHeaderID,
            bool showFC,
            LockInfo lockInfo,
            string[] roles,
            bool returnCapexBreakdown)
        {
            var result = await RetrieveCorporateIncomeTaxBreakdown(
                db,
                calcHeaderID,
                showFC,
                lockInfo,
                roles,
                returnCapexBreakdown);

            var serverVersionInfoKey = serverVersionInfoService.GetServerVersionInfoKey();
            CTCInputBreakdownCacheManager.AddToCache(calcHeaderID, result, lockInfo.WorkingPeriodID, serverVersionInfoKey);

            // The returned key is built from the same three values passed to AddToCache, e.g.
            // header 12, working period 3 and version key "v" give "12_3_v", so callers can look
            // the breakdown up again.
            return calcHeaderID + "_" + lockInfo.WorkingPeriodID + "_" + serverVersionInfoKey;
        }
#endif

        public static async Task DeleteItems(IRenveFenDbContext db, Int32 calcHeaderID, List<long> currentItemIDs, LockInfo lockInfo)
        {
            // Fails before any change is made if the lock cannot be obtained, so the finally block
            // never runs without the lock having been acquired.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                CalcHeader calcHeader = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);
                // One id per calculation item: a row's income-category cells carry their own rows' ids.
                var headerItems = DatabaseSelector.SelectCTCItems(db, calcHeaderID);
                currentItemIDs = currentItemIDs.GroupBy(id => EnumerableFilter.FilterItem(headerItems, id).CalculationItemID).Select(ids => ids.First()).ToList();

                // Every selected item is detached first, in a separate pass, before any row is
                // deleted; ctcItem.CalculationItemID must have a value or .Value throws.
                foreach (var currentItemID in currentItemIDs)
                {
                    CTCItem ctcItem = DatabaseSelector.SelectCTCItem(db, currentItemID);
                    CalculationItem calcItem = DatabaseSelector.SelectCalculationItem(db, ctcItem.CalculationItemID.Value);
                    await _detachCalculationItem(db, calcHeaderID, calcItem.CalculationItemID, lockInfo);
                }

                foreach (long itemID in currentItemIDs)
                {
                    // CTC items are re-read on every pass because the previous pass has already
                    // deleted and resequenced rows for this header.
                    var ctcItemsByHeader = DatabaseSelector.SelectCTCItems(db, calcHeaderID);
                    var selectedItem = EnumerableFilter.FilterItem(ctcItemsByHeader, itemID);

                    var calculationGroup = DatabaseSelector.SelectCalculationGroup(db, selectedItem.CalculationGroupID);
                    var calcItem = DatabaseSelector.SelectCalculationItem(db, selectedItem.CalculationItemID.Value);

#if NOT_YET_COMPILING // CalculationItem.Parent1ItemID/Parent1GroupID1 exist nowhere (the 005 item has no parent level); the list is not read below
                    // Keeps the selected item plus its direct children (Parent1 matches), ordered
                    // by Sequence.
                    var filteredItems = EnumerableFilter.FilterByGroup(
                        // filter by calc
                        FetchHelper.SelectCalculationItemsCTCByHeader(db, calcHeaderID),
                        // filter by group
                        calculationGroup.CalculationGroupID)
                            // filter by level and rows below
                            .OrderBy(ci => ci.Sequence)
                            .Where(ci => // selected item is first level item
                                (ci.CalculationItemID == calcItem.CalculationItemID 
                                 && ci.CalculationGroupID == calcItem.CalculationGroupID) 
                                // filtered item is for sub item
                                || (ci.Parent1ItemID == calcItem.CalculationItemID 
                                 && ci.Parent1GroupID1 == calcItem.CalculationGroupID))
                            .ToList();
#endif

                    var attachmentMapping = EnumerableFilter.FilterByType(DatabaseSelector.TrackWorksheetMappingsByCalculationTypeAndID(db, "TP", calcHeader.TaxPeriodId), "CTC");

                    var currentItems = EnumerableFilter.FilterItemLevelRow(ctcItemsByHeader, selectedItem.CalculationGroupID, selectedItem.CalculationItemID);
                    foreach (var ele in currentItems)
                    {
                        // A - 10
                        var worksheetMapping = EnumerableFilter.FilterDetail(attachmentMapping, "CTC", string.Empty, ele.CTCItemID);
                        // Mappings with a zero CreatedByUserID are left in place; only mappings
                        // with a non-zero creator are removed along with the item.
                        if (worksheetMapping.CreatedByUserID != 0)
                        {
                            db.WorksheetMapping.Remove(worksheetMapping);
			                LogLogic.LogDelete(db.TransactionID, worksheetMapping, lockInfo.UserID);
                        }

                        var item = DatabaseSelector.TrackCTCItem(db, ele.CTCItemID);

                        db.CTCItem.Remove(item);
                        // Sub-item rows from the same level are removed together with the selected
                        // item, so none is left pointing at a parent calculation item that no
                        // longer exists.
                        LogLogic.LogDelete(db.TransactionID, item, lockInfo.UserID); //log after remove beacuse record was removed, using the tracked item we can detect the objects was "Deleted" and the keys values, thats why we create an specific Log method for this purpose.
                    }

                    // The calculation item is removed only after the CTC items referencing it, and
                    // all of it is saved in one SaveChangesAsync per selected item.
                    var calcItemToDelete = DatabaseSelector.TrackCalculationItem(db, calcItem.CalculationItemID);
                    db.CalculationItem.Remove(calcItemToDelete);
                    LogLogic.LogDelete(db.TransactionID, calcItemToDelete, lockInfo.UserID);
                    
                    await db.SaveChangesAsync();

                    // The group is re-read after saving so that resequencing works only on the
                    // rows that remain in it.
                    var ctcItems = EnumerableFilter.FilterByGroup(FetchHelper.SelectCalculationItemsCTCByHeader(db, calcHeaderID), calculationGroup.CalculationGroupID);

                    // Sequence the items
                    ModifyHelper.SequenceCalculationItems(db, ctcItems);

                }
                // CFC headers (calculation type "CFC", as CfcOperations.CreateOrRollForwardCfcCalculation.cs creates them) are
                // recalculated through their controlled foreign company record,
                // which must exist exactly once; other types recalculate the CTC and then the
                // journal for the tax period.
                if (calcHeader.CalculationTypeId == DatabaseSelector.SelectCalculationTypeByCode(db, "CFC").CalculationTypeID)
                {
                    var src = db.ControlledForeignCompanyCalculation.Single(x => x.CalculationCalcHeaderId == calcHeaderID);
                    await CfcCalculation.CalculateCfc(db, src.Id, lockInfo);
                }
                else
                {
                    await CalculationLogic.CalculateCTC(db, calcHeaderID, lockInfo);
                    await CalculationLogic.CalculateJournal(db, calcHeader.TaxPeriodId, lockInfo);
                }
            }
            finally
            {
                // A once-off screen lock is released even when a delete or recalculation throws;
                // other locks stay held by the caller.
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
            
        }

        /// <summary>
        /// Detaches a calculation item of the CTC from the previous calculation, as the DTC and RTC
        /// detach helpers do (DTCLogic.DetachCalculationItem.cs, RTCLogic.UnrefinedCreditAndDetach.cs): when the previous calculation's
        /// matching item was user-created, every item of its group gets a new calculation item,
        /// and this calculation's CTC items and fixed rebates, the period's CTC comments, document
        /// links and review comments, and the provisional CTC line modes and items of each item
        /// of the group (the rows CTCLogic.DetachCalculationItemOtherVersion.cs's copy carries over) are moved to it. Returns the new id
        /// of the given item, or the given id when nothing is copied. The caller holds the lock.
        /// </summary>
        private static async Task<long> _detachCalculationItem(IRenveFenDbContext db, int calcHeaderID, long calculationItemID, LockInfo lockInfo)
        {
            var calcHeader = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);
            var previousCalcHeader = await FetchHelper.SelectCalcHeaderPreviousByCalculation(db, calcHeaderID);

            var calculationItems = FetchHelper.SelectCalculationItemsCTCByHeader(db, calcHeaderID);
            var calculationItem = EnumerableFilter.FilterItem(calculationItems, calculationItemID);

            var oldCalcItem = EnumerableFilter.FilterItem(FetchHelper.SelectCalculationItemsCTCByHeader(db, previousCalcHeader.Id), calculationItemID);

            var result = calculationItemID;

            if (oldCalcItem.CreatedByUserID != 0)
            {
                var ctcItems = DatabaseSelector.SelectCTCItems(db, calcHeaderID);
                var fixedRebates = DatabaseSelector.SelectFixedRebatesByCalculation(db, calcHeaderID);

                result = CalculationLogic.DetachGroupItems(db, EnumerableFilter.FilterByGroup(calculationItems, calculationItem.CalculationGroupID),
                    calculationItemID, calcHeader.TaxPeriodId, "CTC", lockInfo, (oldID, newID) =>
                    {
                        foreach (var item in ctcItems.Where(i => i.CalculationItemID == oldID))
                        {
                            item.ProxyWithCopyBack(
                                x => DatabaseSelector.TrackCTCItem(db, x.CTCItemID),
                                x => x.CalculationItemID = newID);
                        }

                        foreach (var fixedRebate in fixedRebates.Where(f => f.CalculationItemID == oldID))
                        {
                            fixedRebate.ProxyWithCopyBack(
                                x => DatabaseSelector.TrackFixedRebate(db, x.FixedRebateID),
                                x => x.CalculationItemID = newID);
                        }

                        foreach (var lineMode in DatabaseSelector.SelectProvCTCLineModesByCalculationItem(db, oldID))
                        {
                            lineMode.ProxyWithCopyBack(
                                x => DatabaseSelector.TrackProvCTCLineMode(db, x.ProvCTCLineModeID),
                                x => x.CalculationItemID = newID);
                        }

                        foreach (var provItem in DatabaseSelector.SelectProvCTCItemsByCalculationItem(db, oldID))
                        {
                            provItem.ProxyWithCopyBack(
                                x => DatabaseSelector.TrackProvCTCItem(db, x.ProvCTCItemID),
                                x => x.CalculationItemID = newID);
                        }
                    });
            }

            return result;
        }
    }
}
