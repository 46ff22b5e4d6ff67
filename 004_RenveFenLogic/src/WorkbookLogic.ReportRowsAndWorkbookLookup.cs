using DevExpress.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Utilities.WaitOperations;
using static RenveFen.Framework.Model.DatabaseSelector;
using MergedReport = RenveFen.Framework.Model.Entities.MergedReport;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;

// ReSharper disable InconsistentNaming
// ReSharper disable LocalVariableHidesMember
#pragma warning disable CS0661 // Type defines operator == or operator != but does not override Object.GetHashCode()
#pragma warning disable CS0660 // Type defines operator == or operator != but does not override Object.Equals(object o)

namespace RenveFen.Logic {
    public static partial class WorkbookLogic {

#if OTHER_VERSION // the same field is built from WorkbookLogic.Logger.cs
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(WorkbookLogic));
#endif


        /// <summary>
        /// Deletes the given rows from the merged report behind one row of the worksheet report,
        /// reporting progress in three steps under the caller's screen lock.
        /// </summary>
        public static async Task DeleteWorksheetReportRows(IRenveFenDbContext db, string calculationType, int calculationID, int worksheetRow, List<int> rowsToDelete, LockInfo lockInfo) {
            using (var _ = logger.TraceDebugScope(("rowsToDelete", rowsToDelete), ("calculationType", calculationType), ("calculationID", calculationID), ("worksheetRow", worksheetRow), ("lockInfo", lockInfo))) {
                // An empty list returns before the lock is taken, so no lock is acquired or
                // released.
                if (rowsToDelete.Count == 0)
                    return;

                // The lock must be held before any progress task is created; if this fails, the
                // finally block is never reached and the lock is not removed.
                await AccessLogic.GetLockOrFail(db, lockInfo);

                var waitOperationUpdateChannel = WaitOperationUpdateChannel.GetWaitOperationUpdateChannel();
                var waitOperation = WaitOperationUpdateChannel.CreateMeasuredTask("Deleting worksheet report rows...", 3);

                try {
                    await waitOperationUpdateChannel.SendUpdateAsync(waitOperation);
                    await waitOperationUpdateChannel.SendUpdateAsync(waitOperation.UpdateTask("Loading worksheet report...", 1));
                    var mergedReport = await DatabaseSelector.SelectWorksheetReportByCalculationTypeIDAndRow(db, calculationType, calculationID, worksheetRow);
                    // A CreatedByUserID of zero is treated as no stored report, and nothing is
                    // deleted.
                    if (mergedReport.CreatedByUserID != 0) {
                        string sheetCode = "RenveFen_TB";

                        // Get worksheet identity
                        var renderedWorkbookContainer = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, calculationType, calculationID, lockInfo.UserID);
                        var rows = WorkbookUtils.GetUsedRows(WorkbookHelper.GetReportWorksheet(renderedWorkbookContainer?.RenderedWorkbook));

                        // Rows beyond the used range of the rendered report are ignored, so a
                        // stale row index deletes nothing.
                        if (worksheetRow < rows.Count) {
                            var row = rows[worksheetRow];
                            if (!WorkbookUtils.IsSpecialRowEmpty(row)) {
                                // The first cell of the row holds a formula such as "=Sheet!A1";
                                // dropping the leading "=" leaves a sheet-and-cell reference whose
                                // sheet part becomes the sheet code, replacing the "RenveFen_TB"
                                // default.
                                var worksheetReference = WorkbookUtils.GetSheetAndCell(((CellRange)row[0, 0]).Formula.Remove(0, 1));
                                sheetCode = worksheetReference.Item1;

                                // Set before the deletion so that its own progress updates nest
                                // under this three-step operation; it is always cleared in the
                                // finally block.
                                WaitOperationUpdateChannel.SetAmbientParentTask(waitOperation);
                                await waitOperationUpdateChannel.SendUpdateAsync(waitOperation.UpdateTask("Applying row deletions...", 2));
                                await WorkbookLogic.DeleteMergedReportRows(db, mergedReport.MergedReportID, sheetCode, rowsToDelete, lockInfo);
                                await waitOperationUpdateChannel.SendUpdateAsync(waitOperation.UpdateTask("Finalizing worksheet report row deletions...", 3));
                            }
                        }
                    }
                }
                finally {                    
                    WaitOperationUpdateChannel.ClearAmbientParentTask();
                    await waitOperationUpdateChannel.ClearTaskAsync(waitOperation);
                    // A once-off lock is released here even when loading or deleting fails, so the
                    // screen is never left locked after this call.
                    if (lockInfo.OnceOff) {
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                    }
                }                
            }
        }

        /// <summary>
        /// Chooses the trial balance to compare with: the opening period's latest one when allowed
        /// and different, otherwise a given version, the previous version for -1, or the current
        /// one for 0.
        /// </summary>
        public static async Task<(int compareVersion, MergedReport compareReport, bool compareToOpeningPeriod)> FindComparativeTB(IRenveFenDbContext db, string calculationType, 
            int previousCalculationID, int calculationID, bool canCompareToPreviousPeriod, MergedReport currentTrialBalance, int compareVersion) {
            using (var _ = logger.TraceInfoScope((nameof(calculationType), calculationType),
                (nameof(previousCalculationID), previousCalculationID),
                (nameof(calculationID), calculationID),
                (nameof(compareVersion), compareVersion),
                (nameof(currentTrialBalance), currentTrialBalance),
                (nameof(canCompareToPreviousPeriod), canCompareToPreviousPeriod))) {
                var compareToOpeningPeriod = false;

                if (compareVersion == -1 && canCompareToPreviousPeriod) {
                    var openingPeriodTrialBalance = await DatabaseSelector.SelectLatestTrialBalanceByCalculationTypeAndID(db, calculationType, previousCalculationID) ?? new MergedReport();

                    // Ensure this is not going to be a "compare to self" situation
                    if (openingPeriodTrialBalance.CreatedByUserID != 0 && Convert.ToBase64String(openingPeriodTrialBalance.OriginalFile) != Convert.ToBase64String(currentTrialBalance.OriginalFile)) {
                        compareToOpeningPeriod = true;

                        return (compareVersion, openingPeriodTrialBalance, compareToOpeningPeriod);
                    }            
               
                    // If this point is reached then the opening period does not have a valid trial balance.
                    // Compare against the first version of the current trial balance instead
                    var firstTrialBalance = DatabaseSelector.SelectTrialBalanceByCalculationTypeIDAndVersion(db, calculationType, calculationID, 1);
                    // When the opening period is unusable, the result is always version 1 of the
                    // current calculation, even if that is the current trial balance itself.
                    compareVersion = firstTrialBalance.Version.Value;
                    return (compareVersion, firstTrialBalance, compareToOpeningPeriod);
                }

                if (compareVersion == -1) {
                    // A request of -1 means the version just before the current one; for current
                    // version 4 this compares against version 3. For current version 1 it becomes
                    // 0 and falls through to the next check.
                    compareVersion = currentTrialBalance.Version.Value - 1;
                }

                // Zero means comparing the current trial balance with itself, so no lookup is made
                // and its own version is returned.
                if (compareVersion == 0) {
                    compareVersion = currentTrialBalance.Version.Value;
                    return (compareVersion, currentTrialBalance, compareToOpeningPeriod);
                }

                var compareTrialBalance = DatabaseSelector.SelectTrialBalanceByCalculationTypeIDAndVersion(db, calculationType, calculationID, compareVersion);
                return (compareVersion, compareTrialBalance, compareToOpeningPeriod);
            }
        }

        public static async Task<Dictionary<int, string>> GetAllWorkbooksForCompany(IRenveFenDbContext db, int companyId) {
            using (var _ = logger.TraceDebugScope("CompanyID", companyId)) {
                var resultDictionary = new Dictionary<int, string>();
                var allWorkbooksRaw = WorkbookCacheHelper.GetWorkbookIdsByCompanyId(db, companyId).ToList();
                foreach (var workbookDetails in allWorkbooksRaw) {
                    // One query per workbook; a missing tax period throws, since FirstAsync fails
                    // on no match.
                    TaxPeriod taxPeriod = await db.TaxPeriod.FirstAsync(x => x.TaxPeriodID == workbookDetails.Item2);
                    // Add throws if the same workbook ID appears twice.
                    resultDictionary.Add(workbookDetails.Item1, $"{taxPeriod.Description} [{workbookDetails.Item3}]");
                }
                return resultDictionary;
            }
        }

#if NOT_YET_COMPILING // another program: DatabaseRecordsSelector exists nowhere and it awaits the synchronous SelectTRYear/SelectProvTaxPeriod; no caller
        public static async Task<Dictionary<int, string>> GetAllProvisionsForCompany(IRenveFenDbContext db, int CompanyID) {
            using (var _ = logger.TraceDebugScope("CompanyID", CompanyID)) {
                var resultDictionary = new Dictionary<int, string>();
                // Any failure is logged and whatever entries were built so far are returned, so
                // callers can receive a partial list.
                try {
                    var provisionsForCompany = await DatabaseRecordsSelector.SelectLatestProvHeaderByCompanyID(db, CompanyID);                    
                    foreach (var provision in provisionsForCompany) {
                        var taxYear = await DatabaseSelector.SelectTRYear(db, provision.TRyearID.Value);
                        var provTaxPeriod = await DatabaseSelector.SelectProvTaxPeriod(db, provision.ProvTaxPeriodID.Value);
                        var taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, provTaxPeriod.TaxPeriodID);
                        resultDictionary.Add(provision.ProvHeaderID, $"{taxYear.Description} - {taxPeriod.Description} ({provision.ProvToolTypeID})");
                    }
                }
                catch (Exception e) {
                    logger.Error(e);
                }
                return resultDictionary;
            }
        }
#endif
    }
}
