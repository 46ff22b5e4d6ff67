/*
 * Deletes parts of a calculation's workbook-backed reports: one worksheet report, the whole trial
 * balance, or chosen trial-balance rows. Each method takes the lock through
 * AccessLogic.GetLockOrFail before doing anything, except that a row deletion with an empty list
 * returns first. The work runs inside a try that only captures the exception, so a once-off screen
 * lock is still released before the captured exception is rethrown. The two whole-report deletions
 * load the cached rendered workbook, remove sheets, persist, and then call
 * UpdateAllMappingsAndRecalculate, while row deletion hands off to DeleteMergedReportRows for the
 * "RenveFen_TB" sheet.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using RenveFen.Tracer.Serilog;
using RenveFen.Utilities.WaitOperations;
using static RenveFen.Utilities.FileUtils;

namespace RenveFen.Logic
{
    using AutoMapper;
    using DevExpress.Spreadsheet;
    using System.Data;
    using RenveFen.Data;
    using RenveFen.Utilities;
    using DevExpress.Office.Utils;
    using static RenveFen.Utilities.WorkbookUtils;
    using System.Security.Cryptography;
    using Microsoft.AspNet.SignalR.Client.Transports;
    using System.Xml.Linq;
    using Org.BouncyCastle.Utilities.Collections;
    using System.Security.Policy;
    using Org.BouncyCastle.Asn1.X509;
    using RenveFen.Data;
    using RenveFen.Framework.Model;
    using RenveFen.Framework.Cache;

    public static partial class WorkbookLogic
    {
        /// <summary>
        /// Looks up the report row for sheet on the report worksheet. If a row is found, it removes
        /// that worksheet, writes "EMPTY" into the row, saves the workbook, deletes the stored
        /// report keyed by the row's top index and recalculates. If no row is found, nothing
        /// changes, but the progress task is still cleared and the lock still handled.
        /// </summary>
        public static async Task DeleteReportSheet(
            IRenveFenDbContext db,
            string calculationType,
            int calculationId,
            string sheet,
            LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            var updateChannel = WaitOperationUpdateChannel.GetWaitOperationUpdateChannel();
            // A measured task with 4 steps; the UpdateTask calls below report steps 1 through 4 in
            // order.
            var task = WaitOperationUpdateChannel.CreateMeasuredTask("Deleting worksheet report...", 4);

            await updateChannel.SendUpdateAsync(task);

            // Holding the exception instead of letting it escape lets the progress clear and the
            // lock release below run first.
            Exception exception = null;
            try
            {
                await updateChannel.SendUpdateAsync(task.UpdateTask("Loading workbook and report metadata...", 1));

                var rendered = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, calculationType, calculationId, lockInfo.UserID);
                var updatedWorkbook = rendered?.RenderedWorkbook;

                var ws = WorkbookHelper.GetReportWorksheet(updatedWorkbook);
                var modelRows = WorkbookHelper.FindReportRow(ws, sheet);
                if (modelRows != null)
                {
                    // Read before anything is changed because this index is the key for the
                    // stored-report lookup in step 3.
                    int topRowIndex = modelRows.TopRowIndex;

                    await updateChannel.SendUpdateAsync(task.UpdateTask("Removing worksheet report sheet...", 2));

                    // The worksheet collection is indexed by the name with quotes removed, while
                    // FindReportRow above received sheet unchanged.
                    Worksheet worksheetToDelete = updatedWorkbook.Worksheets[sheet.RemoveQuotes()];
                    worksheetToDelete.Workbook.Worksheets.Remove(worksheetToDelete);
                    ws.UnprotectSheet();
                    // Cell [0, 1] is the first row, second column of the found range. Protection
                    // is lifted only around this write and then restored with default permissions.
                    modelRows[0, 1].Value = "EMPTY";
                    ws.ProtectSheet(WorksheetProtectionPermissions.Default);

                    // The workbook is saved first, and the stored-report removal goes through its
                    // own SaveChangesAsync afterwards.
                    await WorkbookCacheHelper.SaveUpdatedRenderedWorkbookAsync(db, rendered, lockInfo.UserID);
                    await db.SaveChangesAsync();

                    await updateChannel.SendUpdateAsync(task.UpdateTask("Removing worksheet report metadata...", 3));
                    var mergedReport = DatabaseSelector.TrackWorksheetReportByCalculationTypeIDAndRow(db, calculationType, calculationId, topRowIndex);
                    // A CreatedByUserID of 0 is treated as meaning there is no stored report to
                    // remove.
                    if (mergedReport.CreatedByUserID != 0)
                    {
                        db.MergedReport.Remove(mergedReport);
                        await db.SaveChangesAsync();
                    }
                    await updateChannel.SendUpdateAsync(task.UpdateTask("Updating mappings and recalculating...", 4));
                    await UpdateAllMappingsAndRecalculate(db, calculationType, calculationId, lockInfo);
                }
            }
            catch (Exception ex)
            {
                exception = ex;
            }

            //update the wait operation task.
            await updateChannel.ClearTaskAsync(task);

            // Runs whether or not the work threw, and only after the progress task has been
            // cleared.
            if (lockInfo.OnceOff)
            {
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }

            if (exception != null)
            {
                // Rethrowing through ExceptionDispatchInfo keeps the original stack trace, which a
                // plain throw of the variable would reset.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();
            }
        }

        /// <summary>
        /// Stages the removal of every trial-balance record for the calculation and drops both
        /// trial-balance sheets from the workbook if they exist. It then persists the workbook and
        /// recalculates. Unlike DeleteReportSheet, it sends no progress updates.
        /// </summary>
        public static async Task DeleteTrialBalance(
            IRenveFenDbContext db,
            string calculationType,
            int calculationID,
            LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            Exception exception = null;
            try
            {
                var mergedReports = DatabaseSelector.TrackTrialBalancesByCalculationTypeAndID(db, calculationType, calculationID);
                // RemoveRange only marks the tracked records as deleted in the context; they are
                // written when a later save on db runs.
                if (mergedReports.Count > 0)
                    db.MergedReport.RemoveRange(mergedReports);

                var rendered = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, calculationType, calculationID, lockInfo.UserID);
                var workbook = rendered.RenderedWorkbook;
                // The names are captured once, before any removal, so both Contains checks test
                // the original sheet list.
                var existingWorksheetNames = workbook.Worksheets.Select(worksheet => worksheet.Name).ToList();

                if (existingWorksheetNames.Contains("RenveFen_TB_ColumnFilter"))
                {
                    workbook.Worksheets.Remove(workbook.Worksheets["RenveFen_TB_ColumnFilter"]);
                }

                if (existingWorksheetNames.Contains("RenveFen_TB"))
                {
                    workbook.Worksheets.Remove(workbook.Worksheets["RenveFen_TB"]);
                }

                // The workbook is persisted before mappings are recalculated against it.
                await UpdateWorkbook(db, calculationType, calculationID, rendered, false, lockInfo);
                await UpdateAllMappingsAndRecalculate(db, calculationType, calculationID, lockInfo);

            }
            catch (Exception ex)
            {
                exception = ex;
            }

            if (lockInfo.OnceOff)
            {
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }

            if (exception != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();
            }
        }
        /// <summary>
        /// Deletes chosen rows from the trial balance of the given version on the "RenveFen_TB"
        /// sheet.
        /// </summary>
        public static async Task DeleteTrialBalanceRows(
            IRenveFenDbContext db,
            string calculationType,
            int calculationID,
            int version,
            List<int> rowsToDelete,
            LockInfo lockInfo)
        {
            // An empty list returns before the lock is taken, so there is also no lock to release.
            if (rowsToDelete.Count == 0)
            {
                return;
            }

            await AccessLogic.GetLockOrFail(db, lockInfo);

            Exception exception = null;
            try
            {
                // version picks which trial-balance record the rows belong to.
                var mergedReport = DatabaseSelector.TrackTrialBalanceByCalculationTypeIDAndVersion(db, calculationType, calculationID, version);
                // The same zero check as in DeleteReportSheet; with no stored record, no rows are
                // deleted.
                if (mergedReport.CreatedByUserID != 0)
                {
                    await DeleteMergedReportRows(
                        db,
                        mergedReport.MergedReportID,
                        "RenveFen_TB",
                        rowsToDelete,
                        lockInfo);
                }
            }
            catch (Exception ex)
            {
                exception = ex;
            }

            if (lockInfo.OnceOff)
            {
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }

            if (exception != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();
            }
        }
    }
}
