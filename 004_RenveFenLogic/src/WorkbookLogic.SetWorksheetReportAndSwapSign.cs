/*
 * Saves a worksheet's report entry into a rendered workbook and flips the sign flag of a worksheet
 * mapping, each under a lock taken through AccessLogic. SetWorksheetReport reports four progress
 * steps. It loads the stored merged report, finds or adds this sheet's row in the hidden report
 * worksheet, then saves the merged report metadata and the workbook. SwapMappingSign toggles
 * SignChange through LogLogic, saves, then calls UpdateMapping. When the lock is marked OnceOff,
 * both release the screen lock in their finally blocks.
 */
using DevExpress.Office.Utils;
using DevExpress.XtraSpreadsheet.Model;
using DevExpress.Spreadsheet;
using Microsoft.SqlServer.Server;
using RenveFen.Data;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Threading.Tasks;
using RenveFen.Utilities;
using System.DirectoryServices.ActiveDirectory;
using RenveFen.Logic.Global;
using RenveFen.Utilities.WaitOperations;
using RenveFen.Tracer.Core;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
    public static partial class WorkbookLogic
    {
        #region new API

        public async static Task<int> SetWorksheetReport(IRenveFenDbContext db, int companyID, string calculationType, int calculationID, int worksheetRow, WorksheetReport worksheetReport, ReportWorksheet rw, RenderedWorkbookContainer workbook, Dictionary<string, int> classifierAllocation, LockInfo lockInfo)
        {
            // The lock is taken before the try, so a failure here neither clears a progress task
            // nor removes a screen lock.
            await AccessLogic.GetLockOrFail(db, lockInfo);
            var update = WaitOperationUpdateChannel.GetWaitOperationUpdateChannel();

            // The task is created with a total of 4, matching the progressCurrentValue steps 1 to
            // 4 sent below.
            var reportTask = WaitOperationUpdateChannel.CreateMeasuredTask("Saving worksheet report...", 4);
            await update.SendUpdateAsync(reportTask);

            try
            {
                await update.SendUpdateAsync(reportTask.UpdateTask(description: "Loading current worksheet report...", progressCurrentValue: 1));
                // Only its MergedReportID is used later, when the merged report is saved.
                var mergedReport = await DatabaseSelector.SelectWorksheetReportByCalculationTypeIDAndRow(db, calculationType, calculationID, worksheetRow);

                await update.SendUpdateAsync(reportTask.UpdateTask(description: "Loading workbook report index...", progressCurrentValue: 2));
                var reportSheet = WorkbookUtils.GetHiddenReportWorksheet(workbook.RenderedWorkbook);

                await update.SendUpdateAsync(reportTask.UpdateTask(description: "Updating workbook report references...", progressCurrentValue: 3));
                // The report sheet stays unprotected only while its rows are edited, and is
                // protected again once the row is chosen.
                WorkbookUtils.UnprotectSheet(reportSheet);
                WorkbookHelper.CleanupDuplicateReportRows(reportSheet, rw.Sheet);
                // Both branches below overwrite this reset. The row becomes either the index
                // returned by AddReport or the top row of the existing match.
                worksheetReport.WorksheetRow = 0;
                var existingLocation = WorkbookHelper.FindReportRow(reportSheet, rw.Sheet);
                if (existingLocation == null)
                {
                    worksheetReport.WorksheetRow = WorkbookHelper.AddReport(reportSheet, rw.Sheet, rw.ReportName);
                }
                else
                {
                    // Column 1 of the matched row receives the report name, prefixed with an
                    // apostrophe.
                    existingLocation[0, 1].Value = "'" + rw.ReportName;
                    worksheetReport.WorksheetRow = existingLocation.TopRowIndex;
                }

                WorkbookUtils.ProtectSheet(reportSheet);

                await update.SendUpdateAsync(reportTask.UpdateTask(description: "Saving merged report metadata...", progressCurrentValue: 4));
                var mergedReportID = await SetMergedReport(db, companyID, calculationType, calculationID, mergedReport.MergedReportID, worksheetReport, classifierAllocation, lockInfo);
                // The workbook is saved only after the merged report. A failure in SetMergedReport
                // skips this call.
                await UpdateWorkbook(db, calculationType, calculationID, workbook, false, lockInfo);
                return mergedReportID;
            }
            finally
            {
                // Runs on success and on failure, so the progress task is always cleared.
                await update.ClearTaskAsync(reportTask);

                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        #endregion

        public async static Task SwapMappingSign(IRenveFenDbContext db, long mappingID, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            
            try
            {
                var track = DatabaseSelector.TrackWorksheetMapping(db, mappingID);
                // The lambda inverts the current value, so true becomes false. A second call
                // restores the original.
                LogLogic.LogChange(db.TransactionID, track.WorksheetMappingID, lockInfo.UserID, track, (a) => a.SignChange = !a.SignChange);
                // The flipped flag is saved before UpdateMapping runs for the same mapping.
                await db.SaveChangesAsync();
                await UpdateMapping(db, mappingID, lockInfo);
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
    }
}
