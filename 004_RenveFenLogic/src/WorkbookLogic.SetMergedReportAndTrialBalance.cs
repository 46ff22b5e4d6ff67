/*
 * Stores an uploaded report, either a worksheet report or a trial balance, as a merged-report row
 * and relinks its classifiers. SetMergedReport decodes the file, then either inserts a new row or
 * updates the tracked one. It then replaces every classifier link of that row with the given
 * allocation and calls RemoveReferences for the row's calculation. SetTrialBalance wraps that
 * path: it takes the lock, updates the workbook, stores the trial balance against the latest one,
 * hands all trial balances to SequenceTrialBalanceVersions, and releases a once-off lock before
 * any exception is rethrown.
 */
using DevExpress.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Web;
using RenveFen.Data;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities.WaitOperations;
using MergedReport = RenveFen.Framework.Model.Entities.MergedReport;

#pragma warning disable 1591

namespace RenveFen.Logic
{
    public static partial class WorkbookLogic
    {
        public static async Task<int> SetMergedReport(
            IRenveFenDbContext db, int companyId, string calculationType, int calculationId,
            int mergedReportId, RenveFen.Data.MergedReport mr, Dictionary<string, int> classifierAllocation, LockInfo lockInfo)
        {
            // Step 0: Initialize.
            MergedReport currentMergedReport = DatabaseSelector.TrackMergedReport(db, mergedReportId);

            // The file is decoded once, before any database change, so a bad Base64 string throws
            // FormatException and leaves nothing half-written.
            byte[] mrFile = Convert.FromBase64String(mr.OriginalFile);

            int resultMergedReportId = currentMergedReport.MergedReportID;
            // Because && binds tighter than ||, a new row is made either for a worksheet report
            // whose tracked row has CreatedByUserID 0, or for a trial balance whose own ID is 0.
            // For example, a trial balance with ID 5 updates the tracked row even if that row's
            // CreatedByUserID is 0.
            if (mr is WorksheetReport && currentMergedReport.CreatedByUserID == 0 ||
                mr is TrialBalance && mr.ID == 0)
            {
                // The new row holds what the report carries in the model's fields: a worksheet
                // report its worksheet row, a trial balance its version.
                MergedReport newMergedReport = db.MergedReport.Create();
                db.MergedReport.Add(newMergedReport);
                LogLogic.LogChange<MergedReport>(db.TransactionID, newMergedReport.MergedReportID, lockInfo.UserID, newMergedReport,
                    x =>
                    {
                        x.CompanyID = companyId;
                        x.CalculationType = calculationType;
                        x.CalculationID = calculationId;
                        x.WorksheetRow = (mr as WorksheetReport)?.WorksheetRow;
                        x.Version = (mr as TrialBalance)?.Version;
                        x.OriginalFile = mrFile;
                        x.SelectedColumns = mr.SelectedColumns;
                        x.ColumnTypes = mr.ColumnTypes;
                        x.Designators = mr.Designators ?? "";
                        x.SelectedRows = mr.SelectedRows;
                        x.KeyColumn = mr.KeyColumn;
                        x.CreatedByUserID = lockInfo.UserID;
                        x.ModifiedByUserID = lockInfo.UserID;
                    });
                // Saved here so the new row has its ID before the classifiers below link to it.
                await db.SaveChangesAsync();
                resultMergedReportId = newMergedReport.MergedReportID;
                // From here on currentMergedReport is the new row, so RemoveReferences below reads
                // this call's calculationType and calculationId.
                currentMergedReport = newMergedReport;
            }
            else
            {
                // Company, calculation, worksheet row, version and creator are left as stored, so
                // an update cannot move a report to another calculation.
                LogLogic.LogChange<MergedReport>(db.TransactionID, currentMergedReport.MergedReportID, lockInfo.UserID, currentMergedReport,
                    x =>
                    {
                        x.OriginalFile = mrFile;
                        x.SelectedColumns = mr.SelectedColumns;
                        x.ColumnTypes = mr.ColumnTypes;
                        x.Designators = mr.Designators ?? "";
                        x.SelectedRows = mr.SelectedRows;
                        x.KeyColumn = mr.KeyColumn;
                        x.ModifiedByUserID = lockInfo.UserID;
                    });

                // The updated row is saved here (a new row was saved above). The classifier removals and additions below
                // are saved together by the SaveChangesAsync before RemoveReferences.
                await db.SaveChangesAsync();
            }

            // Step 1: clear old Merged Report Classifiers
            foreach (MergedReportClassifier mrc in DatabaseSelector.TrackMergedReportClassifiersByMergedReport(db, resultMergedReportId))
            {
                // Every existing link of the report is removed, so afterwards the links match
                // classifierAllocation exactly. An empty dictionary leaves the report with no
                // classifiers.
                db.MergedReportClassifier.Remove(mrc);
            }

            // Step 2: build connection between MR and classifiers
            foreach (var alloc in classifierAllocation)
            {
                // The passthrough only creates the classifier; it is added to the set here so the
                // save below stores it.
                db.MergedReportClassifier.Add(AddMergedReportClassifierPassthrough(db, companyId,
                    resultMergedReportId, alloc.Value, alloc.Key, lockInfo));
            }


            // Step 4: handle references
            await db.SaveChangesAsync();
            // The calculation is read from the tracked row, not from the parameters, so on the
            // update path it is the row's stored calculation.
            await RemoveReferences(db, currentMergedReport.CalculationType, currentMergedReport.CalculationID, lockInfo.UserID, null);

            // This is the new row's ID when one was inserted, otherwise the mergedReportId passed
            // in.
            return resultMergedReportId;
        }

        public static async Task<int> SetTrialBalance(
            IRenveFenDbContext db, int companyID, string calculationType, int calculationID, TrialBalance tb,
            RenderedWorkbookContainer workbook,
            Dictionary<string, int> classifierAllocation, LockInfo lockInfo)
        {
            // This runs outside the try, so a failure here propagates at once and the once-off
            // lock release below is skipped.
            await AccessLogic.GetLockOrFail(db, lockInfo);
            // The exception is held rather than thrown so the lock can be released first.
            Exception secondException = null;
            int result = 0;
            try
            {
                string logEntry = null;
                RenveFen.Framework.Model.Entities.User user = db.User.FirstOrDefault(x => x.UserID == lockInfo.UserID);
                if (user != null)
                {
                    // The user's name goes into the import log entry; when no user matches the
                    // lock's UserID, the machine name is used instead.
                    logEntry = user.FirstAndLastName();
                }
                else
                {
                    logEntry = "Machine Name:" + lockInfo.MachineName;
                }

                string logListItem = GetImportTBLogEntry(logEntry);

                // The workbook is updated before the latest trial balance is looked up.
                await UpdateWorkbook(db, calculationType, calculationID, workbook, false, logListItem, lockInfo);

                // The new trial balance is merged onto the latest stored one; whether a row is
                // inserted still depends on tb.ID being 0.
                MergedReport newReport = DatabaseSelector.TrackLatestTrialBalanceByCalculationTypeAndID(db, calculationType, calculationID);
                // SetMergedReport copies Version only when it inserts a row, so this value reaches
                // the database only on that path. All trial balances are then passed to
                // SequenceTrialBalanceVersions.
                tb.Version = 9999;

                int trialBalanceId = await SetMergedReport(db, companyID, calculationType, calculationID, newReport.MergedReportID, tb, classifierAllocation, lockInfo);

                List<MergedReport> trialBalances = DatabaseSelector.SelectTrialBalancesByCalculationTypeAndID(db, calculationType, calculationID);

                ModifyHelper.SequenceTrialBalanceVersions(db, trialBalances);

                result = trialBalanceId;
            }
            catch (Exception ex)
            {
                secondException = ex;
            }

            // This runs on both success and failure, so a once-off lock never outlives the call.
            if (lockInfo.OnceOff)
            {
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }

            if (secondException != null)
            {
                //Exception rethrow
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(secondException).Throw();
            }

            // This line is reached only on success, so the returned value is always the ID
            // returned by SetMergedReport.
            return result;
        }
    }
}
