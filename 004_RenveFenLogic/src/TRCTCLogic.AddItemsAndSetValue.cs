using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Newtonsoft.Json;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Extensions;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Runtime.Remoting.Contexts;
using System.Security.AccessControl;
using System.Web.UI.WebControls;
using Z.EntityFramework.Extensions;

using RenveFen.Tracer.Serilog.Attributes;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;

namespace RenveFen.Logic
{
    public static partial class TRCTCLogic
    {
        public static async Task AddItems(IRenveFenDbContext db, int calculationGroupID, int trYearID,
            string itemTitle, int itemCount, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var allItems = db.SelectCalculationItemsCTCByTaxReturn(trYearID);
                var thatGroup = db.SelectCalculationGroup(calculationGroupID);
                var incomeCategories = db.SelectIncomeCategoriesByTaxReturn(trYearID);
                var groupItems = allItems.FilterByGroup(calculationGroupID).ToList();

                // Each pass adds one item; the name gets the lowest free numeric suffix, so "Item"
                // then "Item2", "Item3". The suffix starts at 2, and a bare title counts as number
                // 1.
                for (int i = 0; i < itemCount; i++)
                {
                    var newName = itemTitle;
                    var cx = 1;

                    while (true)
                    {
                        if (cx == 1)
                            newName = itemTitle;
                        else
                            newName = string.Format("{0}{1}", itemTitle, cx);

                        // groupItems gains each new item below, so two items added in one call
                        // never get the same name.
                        if (groupItems.Any(y => y.DisplayText == newName))
                        {
                            cx++;
                            continue;
                        }
                        else
                            break;
                    }

                    var newItem = db.CalculationItem.Create();
                    db.CalculationItem.Add(newItem);
                    LogLogic.LogChange(db.TransactionID, newItem.CalculationItemID,
                        lockInfo.UserID, newItem,
                        x =>
                        {
                            x.CalculationGroupID = calculationGroupID;
                            x.DisplayText = newName;
                            // Sequence starts as the group ID and is only a placeholder;
                            // SequenceCalculationItems renumbers the whole group after the loop.
                            x.Sequence = calculationGroupID;
                            x.CreatedByUserID = lockInfo.UserID;
                            x.DateCreated = DateTime.Now;
                            x.ModifiedByUserID = lockInfo.UserID;
                            x.DateModified = x.DateCreated;
                        });

                    // Adding to the list here is what lets the next pass see this name as taken.
                    groupItems.Add(newItem);

                    var newEntry = db.TRCTCItem.Create();
                    LogLogic.LogChange(db.TransactionID, newEntry.TRCTCItemID,
                        lockInfo.UserID, newEntry,
                        x =>
                        {
                            x.CalculationGroupID = calculationGroupID;
                            x.CalculationItem = newItem;
                            x.NewCalculationValue = 0;
                            x.CreatedByUserID = lockInfo.UserID;
                            x.DateCreated = DateTime.Now;
                            x.ModifiedByUserID = lockInfo.UserID;
                            x.DateModified = x.DateCreated;
                            x.TRYearID = trYearID;
                            // The entry is saved inside the logging callback, so each entry is
                            // stored at once rather than batched with the final SaveChangesAsync.
                            db.TRCTCItem.Add(x);
                            db.SaveChanges();
                        });

                    // Groups that allow special income get one extra zero-value entry per income
                    // category, on top of the base entry that has no category. With no categories,
                    // only the base entry exists.
                    if (thatGroup.AllowSpecialIncome)
                    {
                        if (incomeCategories.Count > 0)
                        {
                            foreach (var companyIncomeCategory in incomeCategories)
                            {
                                var newEntryCIC = db.TRCTCItem.Create();
                                LogLogic.LogChange(db.TransactionID, newEntryCIC.TRCTCItemID,
                                    lockInfo.UserID, newEntryCIC,
                                    x =>
                                    {
                                        x.CalculationGroupID = calculationGroupID;
                                        x.CalculationItemID = newItem.CalculationItemID;
                                        x.CompanyIncomeCategoryID = companyIncomeCategory.CompanyIncomeCategoryID;
                                        x.NewCalculationValue = 0;
                                        x.CreatedByUserID = lockInfo.UserID;
                                        x.DateCreated = DateTime.Now;
                                        x.ModifiedByUserID = lockInfo.UserID;
                                        x.DateModified = x.DateCreated;
                                        x.TRYearID = trYearID;
                                        db.TRCTCItem.Add(x);
                                        db.SaveChanges();
                                    });
                            }
                        }
                    }
                }

                await db.SaveChangesAsync();

                // Reloads from the database so that sequencing runs on the stored items, with
                // their IDs, and not on the in-memory list.
                groupItems = db.SelectCalculationItemsCTCByTaxReturn(trYearID).FilterByGroup(calculationGroupID).ToList();
                db.SequenceCalculationItems(groupItems);
            }
            finally
            {
                // A once-off lock is released even when adding fails. Other lock holders keep
                // their lock.
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

#if NOT_YET_COMPILING // another program: int.GetTRYearID/GetCalculationGroupID, DbSet.RemoveWhere, TRCTCWorksheetItem, ReportSettings and the worksheet-cell selectors (SelectTrCtcWorksheet, SelectWorkSheetCells, SelectReportSettings...) exist nowhere; no caller
        /// <summary>
        /// All IDs are taken to belong to one tax return and one group. Both are read from the
        /// first ID, and Single throws if a later ID is not in that group.
        /// </summary>
        public static async Task RemoveItems(IRenveFenDbContext db, int[] calculationItemIDs, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            // An empty ID array throws here, before anything is removed.
            var trYearID = calculationItemIDs[0].GetTRYearID(db.CalculationItem);
            var calculationGroupID = calculationItemIDs[0].GetCalculationGroupID(db.CalculationItem);
            var groupItems = db.SelectCalculationItemsCTCByTaxReturn(trYearID).FilterByGroup(calculationGroupID).ToList();
            var removedEntries = db.SelectTRCTCItems(trYearID).ToList().Where(x => calculationItemIDs.Any(id => id == x.CalculationItemID)).ToList();

            foreach (var calculationItemID in calculationItemIDs)
            {
                var thatCalculationItem = groupItems.Single(x => x.CalculationItemID == calculationItemID);

                // Entries are removed before their calculation item, because every TRCTCItem
                // points at a CalculationItem.
                db.TRCTCItem.RemoveWhere(x => x.CalculationItemID == thatCalculationItem.CalculationItemID);
                db.CalculationItem.RemoveWhere(x => x.CalculationItemID == thatCalculationItem.CalculationItemID);

                groupItems.Remove(thatCalculationItem);
            }
                

            //Clean up any widgets associated with Calculation Items
            //All reports are deleted as this is a new CR Worksheet
            var workSteet = db.SelectTrCtcWorksheet(trYearID);
            var allItemsFromTheWorksheet = db.SelectWorkSheetCells(workSteet.WorkSheetID);
            var allReportsFromTheWorksheet = db.SelectReportSettings(workSteet.WorkSheetID);
            var allWorkSheetMapings = db.SelectWorksheetMappings();

            // This loop walks the entries of the removed items, not the items that remain.
            foreach (var ci in removedEntries)
            {
                TRCTCWorksheetItem oneTrCtcWorkSheetItem = allItemsFromTheWorksheet.SingleOrDefault(x => x.TRCTCItemID == ci.TRCTCItemID);

                if (oneTrCtcWorkSheetItem != null)
                    db.WorkSheetCell.Remove(oneTrCtcWorkSheetItem);

                ReportSettings oneReportSettingsItem = allReportsFromTheWorksheet.SingleOrDefault(x => x.TRCTCItemID == ci.TRCTCItemID);
                // Each pass looks the setting up again in the same list. The loop only ends if
                // RemoveReportSettings takes the setting out of allReportsFromTheWorksheet, and
                // SingleOrDefault throws if two settings match.
                while (oneReportSettingsItem != null)
                {
                    await db.RemoveReportSettings(oneReportSettingsItem, lockInfo);
                    oneReportSettingsItem = allReportsFromTheWorksheet.SingleOrDefault(x => x.TRCTCItemID == ci.TRCTCItemID);
                }

                WorksheetMapping workSheetMappingItem = allWorkSheetMapings.SingleOrDefault(x => x.ItemID == ci.CalculationItemID);
                // The same rule applies to mappings: the loop ends only once the removed mapping
                // no longer shows up in allWorkSheetMapings.
                while (workSheetMappingItem != null)
                {
                    await db.RemoveWorksheetMapping(workSheetMappingItem, lockInfo);
                    workSheetMappingItem = allWorkSheetMapings.SingleOrDefault(x =>
                        x.ItemID == ci.CalculationItemID);
                }
            }

            await db.SaveChangesAsync();

            groupItems = db.SelectCalculationItemsCTCByTaxReturn(trYearID).FilterByGroup(calculationGroupID).ToList();
            db.SequenceCalculationItems(groupItems);

            // This method has no try/finally, so a once-off lock stays held if anything above
            // throws.
            if (lockInfo.OnceOff)
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
        }
#endif

#if NOT_YET_COMPILING // another program: db.SelectCalculationGroupsCTCTaxReturnID, CalculationGroupCode, TRCTCItem.Sequence, worksheet-mapping selectors (SelectWorksheetMappings, SelectTrCtcWorksheet, SelectWorkSheetTasks...), AppConfiguration, SourceData exist nowhere; no caller
        /// <summary>
        /// Old mappings for every assessed-loss entry are always cleared first. A new mapping is
        /// made only when the source setting is not Current, a mapping-table row exists for the
        /// configured cell, and the task count matches the configured count.
        /// </summary>
        public static async Task SelectByAssessableLossMapping(IRenveFenDbContext db, int taxReturnYearId, LockInfo lockInfo)
        {
            var trctcCalculationGroupList = db.SelectCalculationGroupsCTCTaxReturnID(taxReturnYearId);
            // Single throws unless the return has exactly one assessed-loss group.
            var assessableLossGroupItem = trctcCalculationGroupList.Single(x => x.GroupCode == CalculationGroupCode.Ass_Loss);
            var trctcItemListForAssLoss = db.SelectTRCTCItems(taxReturnYearId).Where(x => x.CalculationGroupID == assessableLossGroupItem.CalculationGroupID)
                .OrderBy(x => x.Sequence).ToList();
            var trctcLinkageList = db.SelectWorksheetMappings();

            foreach (var cellItem in trctcItemListForAssLoss)
            { 
                // Mappings are matched on TRCTCItemID here, while RemoveItems matches on
                // CalculationItemID.
                var nextAssessableLossMappingItem = trctcLinkageList.SingleOrDefault(x => x.ItemID == cellItem.TRCTCItemID);
                if (nextAssessableLossMappingItem != null)
                    await db.RemoveWorksheetMapping(nextAssessableLossMappingItem, lockInfo);
            }
            
            // Removals are saved before the early returns below, so clearing happens even when no
            // new mapping is made.
            await db.SaveChangesAsync();

            if (AppConfiguration.CompanyAssessableLossSource == CompanyAssessableLossSource.Current)
                return;

            var ctrcWorksheet = db.SelectTrCtcWorksheet(taxReturnYearId);
            var workSheetTaskList = db.SelectWorkSheetTasks(ctrcWorksheet.WorkSheetID);
            var assessableLossMappingItem = db.SelectWorksheetMappingFromMappingTable(
                AppConfiguration.CompanyAssessableLossPageNumber, AppConfiguration.CompanyAssessableLossCellRow,
                AppConfiguration.CompanyAssessableLossCellColumn);

            if (assessableLossMappingItem == null)
                return;

            // Only tasks taken from the current-year computation, by task number, and pointing at
            // the mapped source task are counted.
            int newAssessableLossMappingItemCount = workSheetTaskList.Count(x => x.Source == (int)TaxReturnSource.CurrentYearTaxComputation && x.ActivityType == (int)SourceData.TaskNumer && x.TaskNumber == assessableLossMappingItem.SourceTaskNumber);

            if (newAssessableLossMappingItemCount != AppConfiguration.AssessableLossSourceCount)
                return;

            await db.CreateWorksheetMapping(string.Format("CTC_08"), 0, 0,
                WorksheetMappingItemSource.CurrentTaxReturn, (int)SourceData.TaskNumer, (int)assessableLossMappingItem.SourceTaskNumber,
                AppConfiguration.CompanyAssessableLossPageNumber, AppConfiguration.CompanyAssessableLossCellRow,
                AppConfiguration.CompanyAssessableLossCellColumn, 0,
                lockInfo);
        }
#endif

#if NOT_YET_COMPILING // SetState*/RevertToPreviousState/SetTaxRate: another program - CalculationStateLevels, AppEnum, AuditLogic, db.SelectCalculationStates exist nowhere; no caller
        public static async Task SetStateFinalised(IRenveFenDbContext db, int trYearId, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            // All four state setters share one pattern: lock, write a history row holding the old
            // and new state, switch the state, save, release a once-off lock. They differ only in
            // the audit call made afterwards.
            var newState = db.SelectCalculationState(CalculationStateLevels.Finalised);
            var _trYear = db.SelectTRYear(trYearId);

            LogLogic.LogChange(db.TransactionID, _trYear.TRYearID, lockInfo.UserID, _trYear,
                x =>
                {
                    // The history row must be built before CalculationStateID is overwritten, or
                    // PreviousStateID would record the new state.
                    db.CalculationStateHistory.Add(new CalculationStateHistory()
                    {
                        TRYearID = x.TRYearID, PreviousStateID = x.CalculationStateID, NewStateID = newState.CalculationStateID, ChangedUserID = lockInfo.UserID
                    });

                    x.CalculationStateID = newState.CalculationStateID;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                });

            await db.SaveChangesAsync();

            if (lockInfo.OnceOff)
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);

            // The summary is written after the save and after the lock is released, so it reads
            // the finalised state.
            AuditLogic.TaxReturnSummary(db, trYearId);
        }

        public static async Task SetStatePresented(IRenveFenDbContext db, int trYearId, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            var newState = db.SelectCalculationState(CalculationStateLevels.Presented);
            var _trYear = db.SelectTRYear(trYearId);

            LogLogic.LogChange(db.TransactionID, _trYear.TRYearID, lockInfo.UserID, _trYear,
                x =>
                {
                    db.CalculationStateHistory.Add(new CalculationStateHistory()
                    {
                        TRYearID = x.TRYearID,
                        PreviousStateID = x.CalculationStateID,
                        NewStateID = newState.CalculationStateID,
                        ChangedUserID = lockInfo.UserID
                    });

                    x.CalculationStateID = newState.CalculationStateID;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;

                });

            await db.SaveChangesAsync();

            if (lockInfo.OnceOff)
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
        }

        public static async Task SetStateOpen(IRenveFenDbContext db, int trYearId, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            var newState = db.SelectCalculationState(CalculationStateLevels.Open);
            var _trYear = db.SelectTRYear(trYearId);

            LogLogic.LogChange(db.TransactionID, _trYear.TRYearID, lockInfo.UserID, _trYear,
                x =>
                {
                    db.CalculationStateHistory.Add(new CalculationStateHistory()
                    {
                        TRYearID = x.TRYearID, PreviousStateID = x.CalculationStateID, NewStateID = newState.CalculationStateID, ChangedUserID = lockInfo.UserID
                    });

                    x.CalculationStateID = newState.CalculationStateID;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                });

            await db.SaveChangesAsync();

            if (lockInfo.OnceOff)
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);

            // Reopening a return deletes its audit summary.
            AuditLogic.TaxReturnSummaryDelete(db, trYearId);
        }

        public static async Task SetStateApproved(IRenveFenDbContext db, int trYearId, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            var newState = db.SelectCalculationState(CalculationStateLevels.Approved);
            var calcStates = db.SelectCalculationStates();

            var trYear = db.SelectTRYear(trYearId);
            // The previous state's name is captured before the update, because it decides whether
            // the audit summary is written.
            var prevState = calcStates.Single(x => x.CalculationStateID == trYear.CalculationStateID).State;
            // Finding the Approved state by name gives the same row as newState, and the update
            // uses this row.
            var approvedState = calcStates.Single(x => x.State == AppEnum.GetName(CalculationStateLevels.Approved));

            LogLogic.LogChange(db.TransactionID, trYear.TRYearID, lockInfo.UserID, trYear,
                x =>
                {
                    db.CalculationStateHistory.Add(new CalculationStateHistory()
                    {
                        TRYearID = x.TRYearID, PreviousStateID = x.CalculationStateID, NewStateID = approvedState.CalculationStateID, ChangedUserID = lockInfo.UserID
                    });

                    x.CalculationStateID = approvedState.CalculationStateID;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                });

            await db.SaveChangesAsync();

            if (lockInfo.OnceOff)
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);

            // A summary is written only when the return goes from Presented straight to Approved.
            if (prevState == AppEnum.GetName(CalculationStateLevels.Presented))
            {
                AuditLogic.TaxReturnSummary(db, trYearId);
            }
        }

        public static async Task RevertToPreviousState(IRenveFenDbContext db, int trYearId, LockInfo lockInfo)
        {
            // The revert is awaited, so errors from it reach the caller. No state history is
            // written.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            await AuditLogic.TaxReturnSummaryRevert(db, trYearId);

            if (lockInfo.OnceOff)
                await LockLogic.RemoveScreenLock(db, lockInfo);
        }

        public static async Task SetTaxRate(IRenveFenDbContext db, int trYearId, decimal rate, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            var _trYear = db.SelectTRYear(trYearId);

            LogLogic.LogChange(db.TransactionID, _trYear.TRYearID, lockInfo.UserID, _trYear,
                x =>
                {
                    x.TaxRate = rate;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                });

            await db.SaveChangesAsync();

            if (lockInfo.OnceOff)
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);

            // A rate change deletes the audit summary, so any stored summary for this return goes
            // away.
            AuditLogic.TaxReturnSummaryDelete(db, trYearId);
        }
#endif

        /// <summary>
        /// Only the one entry changes; its sibling category entries under the same item keep their
        /// values.
        /// </summary>
        public static async Task SetCalculationValue(IRenveFenDbContext db, int trctcItemID, decimal newValue, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            var _trctcItem = db.TrackTRCTCItem(trctcItemID);

            LogLogic.LogChange(db.TransactionID, _trctcItem.TRCTCItemID, lockInfo.UserID, _trctcItem,
                x =>
                {
                    x.NewCalculationValue = newValue;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                });

            await db.SaveChangesAsync();

            if (lockInfo.OnceOff)
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
        }

#if NOT_YET_COMPILING // another program: XmlDataGridMultiplePaste.ItemID exists nowhere; no caller
        public static async Task SetSheetName(IRenveFenDbContext db, XmlDataGridMultiplePaste cell, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            // Raw SQL runs at once and outside change tracking; the SaveChangesAsync below does
            // not cover it. The first statement renames the group whose code equals ItemID.
            await db.Database.ExecuteSqlCommandAsync("update CalculationGroup set DisplayText = @p0, ModifiedByUserID = @p1, DateModified = getdate() where CalculationGroupCode = @p2",
                cell.CellDisplaytext, lockInfo.UserID, cell.ItemID);
            // Groups whose code starts with ItemID, for example a code of "X" matching "X1", get
            // the display text plus " - ". A '%' or '_' inside ItemID also works as a LIKE
            // wildcard.
            await db.Database.ExecuteSqlCommandAsync("update CalculationGroup set DisplayText = @p0, ModifiedByUserID = @p1, DateModified = getdate() where CalculationGroupCode <> @p2 and CalculationGroupCode like @p3",
                cell.CellDisplaytext + " - ", lockInfo.UserID, cell.ItemID, cell.ItemID + "%");

            await db.SaveChangesAsync();

            if (lockInfo.OnceOff)
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
        }
#endif
    }
}
