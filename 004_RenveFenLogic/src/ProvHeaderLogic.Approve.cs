using System;
using TraceAttribute = RenveFen.Tracer.Serilog.Attributes.TraceAttribute;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Tracer;
using WorksheetAttachment = RenveFen.Framework.Model.Entities.WorksheetAttachment;
using ProvHeaderCol = RenveFen.Framework.Model.Entities.ProvHeaderCol;

namespace RenveFen.Logic
{
    public static partial class ProvHeaderLogic
    {
        [Trace]
        public static async Task Approve(this IRenveFenDbContext db, int provHeaderID, Guid taskHeaderID, RenveFen.Data.TaskMessage msg, List<RenveFen.Data.TaskMessageAttachment> attachments, LockInfo lockInfo)
        {
            // The lock is taken before the try block, so a failed lock attempt never reaches the
            // finally block and never releases a lock it does not hold.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var provHeader = db.ProvHeader
                    .Include(x => x.CalculationState)
                    .Single(ch => ch.ProvHeaderID == provHeaderID);

                //Only approve if not already in the approved state
                if (LogLogic.CheckState("Approved", provHeader.CalculationState.StateName) > 0)
                {
                    //Update calculation state
                    var provHeaderToMark = DatabaseSelector.TrackProvHeader(db, provHeader.ProvHeaderID);
                    // All states are loaded once here, and the "New" and "Needs Adjustments"
                    // lookups below reuse this list.
                    var calculationStates = DatabaseSelector.SelectAllCalculationStates(db);
                    var approvedState = calculationStates.FilterByName("Approved");
                    LogLogic.LogChange(db.TransactionID, provHeaderToMark.ProvHeaderID, lockInfo.UserID, provHeaderToMark, x => x.CalculationStateID = approvedState.CalculationStateID);

                    // The approval is saved before any carry-forward starts, so a failure further
                    // on still leaves this header approved.
                    await db.SaveChangesAsync();

                    //Generate new financial statement
                    var nextProvHeader = FetchHelper.SelectProvTaxPeriodNextByProvTaxPeriod(db, provHeaderToMark.ProvTaxPeriodID);
                    // A zero CreatedByUserID marks a placeholder record, meaning no following
                    // period exists, so nothing is carried forward and no review tasks are closed.
                    if (nextProvHeader.CreatedByUserID != 0)
                    {
                        var newState = calculationStates.FilterByName("New");
                        //Check if the next prov header is already generated or not
                        var nextCalculationState = DatabaseSelector.SelectProvHeaderLatestForProvTaxPeriod(db, nextProvHeader.ProvTaxPeriodID);
                        // A next period that has moved past "New" already holds work built on this
                        // period, so it is flagged "Needs Adjustments" before its contents are
                        // replaced below.
                        if (nextCalculationState.CalculationStateID != newState.CalculationStateID)
                        {
                            var adjustmentsState = calculationStates.FilterByName("Needs Adjustments");
                            nextCalculationState = DatabaseSelector.TrackProvHeader(db, nextCalculationState.ProvHeaderID);
                            LogLogic.LogChange(db.TransactionID, nextCalculationState.ProvHeaderID, lockInfo.UserID, nextCalculationState, x => x.CalculationStateID = adjustmentsState.CalculationStateID);
                            await db.SaveChangesAsync();
                        }

                        var provHeaderCols = DatabaseSelector.SelectProvHeaderColsForProvHeader(db, provHeaderID);
                        var provTaxPeriod = DatabaseSelector.SelectProvTaxPeriod(db, provHeaderToMark.ProvTaxPeriodID);
                        var provTaxYear = DatabaseSelector.SelectProvTaxYear(db, provTaxPeriod.ProvTaxYearID);
                        var company = await DatabaseSelector.SelectCompany(db, provTaxYear.CompanyID);
                        var reports = await DatabaseSelector.SelectWorksheetReportsByCalculationTypeAndID(db, "PH", provHeaderID);
                        // mergedReports is the same list object as reports, so adding the latest
                        // trial balance here also adds it to reports.
                        var mergedReports = reports;
                        mergedReports.Add(await DatabaseSelector.SelectLatestTrialBalanceByCalculationTypeAndID(db, "PH", provHeaderID));

                        var container = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "PH", provHeaderID, lockInfo.UserID);
                        var provHeaderWorksheetAttachmentsToMark = DatabaseSelector.TrackWorksheetAttachmentsByCalculationTypeAndID(db, "PH", provHeaderID);
                        var worksheetMappingsToMark = DatabaseSelector.TrackWorksheetMappingsByCalculationTypeAndID(db, "PH", provHeaderID);

                        var nextProvTaxYear = DatabaseSelector.SelectProvTaxYear(db, nextProvHeader.ProvTaxYearID);
                        var provHeaderColsToMark = DatabaseSelector.TrackProvHeaderColsForProvHeader(db, nextCalculationState.ProvHeaderID);
                        var nextMergedReportsToMark = DatabaseSelector.TrackWorksheetReportsByCalculationTypeAndID(db, "PH", nextCalculationState.ProvHeaderID);
                        nextMergedReportsToMark.AddRange(DatabaseSelector.TrackTrialBalancesByCalculationTypeAndID(db, "PH", nextCalculationState.ProvHeaderID));
                        var nextContainer = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "PH", nextCalculationState.ProvHeaderID, lockInfo.UserID);
                        var nextWorksheetAttachmentsToMark = DatabaseSelector.TrackWorksheetAttachmentsByCalculationTypeAndID(db, "PH", nextCalculationState.ProvHeaderID);
                        var nextWorksheetMappingsToMark = DatabaseSelector.TrackWorksheetMappingsByCalculationTypeAndID(db, "PH", nextCalculationState.ProvHeaderID);

                        //Delete all existing worksheet linking
                        var provHeaderColValuesToMark = FetchHelper.TrackProvHeaderColValuesForProvHeader(db, nextCalculationState.ProvHeaderID).ToLookup(v => v.ProvHeaderColID);
                        foreach (var provHeaderCol in provHeaderColsToMark)
                        {
                            // Its values go first, as DeleteProvHeaderCol removes them (the link does not cascade).
                            foreach (var provHeaderColValue in provHeaderColValuesToMark[provHeaderCol.ProvHeaderColID])
                            {
                                db.ProvHeaderColValue.Remove(provHeaderColValue);
                                LogLogic.LogDelete(db.TransactionID, provHeaderColValue, lockInfo.UserID);
                            }
                            db.ProvHeaderCol.Remove(provHeaderCol);
                            LogLogic.LogDelete(db.TransactionID, provHeaderCol, lockInfo.UserID);
                        }

                        //Create worksheet linking based on the old copy over
                        var provHeaderColMap = new Dictionary<int, ProvHeaderCol>();
                        foreach (var provHeaderCol in provHeaderCols)
                        {
                            var newProvHeaderCol = CreateHelper.CreateProvHeaderCol(db, nextCalculationState.ProvHeaderID, provHeaderCol.Sequence, provHeaderCol.Description, lockInfo);

                            provHeaderColMap[provHeaderCol.ProvHeaderColID] = newProvHeaderCol;
                        }

                        // A next year marked UseCurrentYear gets no copied workbook content, and
                        // its mappings are produced when needed instead.
                        if (!nextProvTaxYear.UseCurrentYear)
                        {
                            // The next period's old attachments, reports and workbook are cleared
                            // only when it already has a stored workbook. No container (the cache
                            // gives none without one) or a placeholder means nothing to clear.
                            if (nextContainer != null && nextContainer.CreatedByUserId != 0)
                            {
                                foreach (var worksheetAttachment in nextWorksheetAttachmentsToMark)
                                {
                                    db.WorksheetAttachment.Remove(worksheetAttachment);
                                    LogLogic.LogDelete(db.TransactionID, worksheetAttachment, lockInfo.UserID);
                                }

                                foreach (var mergedReport in nextMergedReportsToMark)
                                {
                                    // Placeholder entries, those with a zero CreatedByUserID, such
                                    // as an empty trial balance result, are skipped, and their
                                    // classifiers are left alone.
                                    if (mergedReport.CreatedByUserID != 0)
                                    {
                                        // Classifiers are removed before the merged report they
                                        // belong to, so no classifier is left pointing at a
                                        // deleted report.
                                        foreach (var classifier in DatabaseSelector.TrackMergedReportClassifiersByMergedReport(db, mergedReport.MergedReportID))
                                        {
                                            db.MergedReportClassifier.Remove(classifier);
                                            LogLogic.LogDelete<MergedReportClassifier>(db.TransactionID, classifier, lockInfo.UserID);
                                        }

                                        db.MergedReport.Remove(mergedReport);
                                        LogLogic.LogDelete(db.TransactionID, mergedReport, lockInfo.UserID);
                                    }
                                }

                                await WorkbookCacheHelper.DeleteWorkbookAsync(db, nextContainer);
                            }

                            // The cloned workbook replaces container, so any balance roll after
                            // this point acts on the next period's copy and leaves the approved
                            // workbook unchanged.
                            // The cache gives no container for a period with no stored workbook: there is nothing to clone then.
                            if (container != null)
                                container = await db.WorkbookCache.CloneWorkbookToNewPeriod(container.CalculationType, nextCalculationState.ProvHeaderID, lockInfo.UserID, container);

                            //Determine if we must adjust the workbook cash balances forward
                            if (container != null && provTaxPeriod.ProvTaxYearID != nextProvHeader.ProvTaxYearID)
                            {
                                WorkbookHelper.RollBalancesForward(container.RenderedWorkbook);
                            }

                            //Copy across workbook attachments
                            foreach (var existingAttachment in provHeaderWorksheetAttachmentsToMark)
                            {
                                CreateHelper.CreateWorksheetAttachment(
                                    db,
                                    existingAttachment.CalculationType,
                                    nextCalculationState.ProvHeaderID,
                                    existingAttachment.Sequence,
                                    existingAttachment.FileName,
                                    existingAttachment.DefinedName,
                                    existingAttachment.Attachment,
                                    lockInfo
                                );
                            }

                            //Copy across merged reports
                            foreach (var existingMergedReport in mergedReports)
                            {
                                if (existingMergedReport.CreatedByUserID != 0)
                                {
                                    // A versioned report restarts at version 1 in the new period,
                                    // and an unversioned one stays unversioned. Null designators
                                    // are stored as an empty string.
                                    var newMergedReport = CreateHelper.CreateMergedReport(db, existingMergedReport.CompanyID, existingMergedReport.CalculationType, nextCalculationState.ProvHeaderID, existingMergedReport.WorksheetRow, existingMergedReport.Version == null ? null : (int?)1, existingMergedReport.OriginalFile, existingMergedReport.SelectedColumns, existingMergedReport.ColumnTypes, existingMergedReport.Designators ?? "", existingMergedReport.SelectedRows, existingMergedReport.KeyColumn, lockInfo);
                                    // Saved before its classifiers read its key.
                                    await db.SaveChangesAsync();
                                    foreach (var existingClassifier in DatabaseSelector.SelectMergedReportClassifiersByMergedReport(db, existingMergedReport.MergedReportID))
                                    {
                                        CreateHelper.CreateMergedReportClassifier(db, existingClassifier.CompanyID, newMergedReport.MergedReportID, existingClassifier.KeyValue, existingClassifier.ClassifierID, lockInfo);
                                    }
                                }
                            }

                            //Delete all existing worksheet mappings
                            foreach (var worksheetMapping in nextWorksheetMappingsToMark)
                            {
                                db.WorksheetMapping.Remove(worksheetMapping);
                                LogLogic.LogDelete(db.TransactionID, worksheetMapping, lockInfo.UserID);
                            }
                            // The old mappings are deleted and saved before the new ETP mapping is
                            // created, which avoids a clash with an existing row for the same
                            // reference.
                            await db.SaveChangesAsync();

                            //Creates new worksheet mapping entries for the extract to FS
                            var prevWorksheetMappings = worksheetMappingsToMark.FilterByType("PH");
                            if (prevWorksheetMappings.Count > 0)
                            {
                                // Only the PH_ETP mapping is carried forward. Any other PH
                                // mappings are rebuilt by UpdateAllProvMappings once the save has
                                // finished.
                                var prevWorksheetMapping = prevWorksheetMappings.FilterDetail("PH", "PH_ETP", provHeaderID);
                                if (prevWorksheetMapping.CreatedByUserID != 0)
                                {
                                    var sheetRef = SelectHelper.CreateTag("PH", "PH_ETP");
                                    CreateHelper.CreateWorksheetMapping(db, prevWorksheetMapping.CalculationType, nextCalculationState.ProvHeaderID, prevWorksheetMapping.WorksheetRow, sheetRef, nextCalculationState.ProvHeaderID, prevWorksheetMapping.SignChange, prevWorksheetMapping.Percentage, lockInfo);
                                }
                            }

                            await db.SaveChangesAsync();
                            // This runs after the save so that it sees the newly created columns,
                            // reports and mapping rows.
#if NOT_YET_COMPILING // WorkbookLogic.UpdateAllProvMappings (WorkbookLogic.UpdateAllProvMappings.cs, listed out) needs the provisional layer, which is not built (ProvCalculationLogic.CalculateProvisional is of another model); until it builds, the next header's PH mappings other than PH_ETP are not rebuilt here
                            await WorkbookLogic.UpdateAllProvMappings(db, nextCalculationState.ProvHeaderID, lockInfo);
#endif
                        }
                        else
                        {
                            //Just remove the worksheet mappings, will be generated at runtime

                            //Delete all existing worksheet mappings
                            foreach (var worksheetMapping in nextWorksheetMappingsToMark)
                            {
                                db.WorksheetMapping.Remove(worksheetMapping);
                                LogLogic.LogDelete(db.TransactionID, worksheetMapping, lockInfo.UserID);
                            }
                            await db.SaveChangesAsync();
                        }

                        //Set any messages as read
                        var user = db.User.FilterItem(lockInfo.UserID);
                        var tasksToAssign = DatabaseSelector.SelectTaskHeadersProvSubmittedForReviewByProvHeader(db, provHeaderID);

                        foreach (var task in tasksToAssign)
                        {
                            // Tasks with no sender are skipped entirely. They get no reply and
                            // stay open.
                            if (task.SenderID.HasValue)
                            {
                                if (msg != null)
                                {
                                    // The user's reply is marked read before it is sent, so it
                                    // never shows as unread to the recipient.
                                    msg.IsRead = true;
                                }

                                //We stop it from sending multiple approve messages in cases where you have multiple fin statements
                                //Also ignores creating it for the current task that we're logged in under if this is just a plain approve
                                if (task.TaskHeaderID != taskHeaderID || msg == null)
                                {
                                    // The reply threads under the first message that is not itself
                                    // a response. A task with no such message would make parentMsg
                                    // null.
                                    var parentMsg = DatabaseSelector.SelectTaskMessagesByTaskHeader(db, task.TaskHeaderID)
                                        .Where(m => !m.ResponseTo.HasValue)
                                        .FirstOrDefault();

                                    var sendMsg = new RenveFen.Data.TaskMessage
                                    {
                                        RecipientID = task.SenderID.Value,
                                        ResponseTo = parentMsg?.TaskMessageID,
                                        IsRead = true,
                                        IsAutoGenerated = true,
                                        Subject = $"{task.AssociatedCalculation} - Approved",
                                        Text = $"Approved by {user.FirstName} {user.LastName}"
                                    };

                                    await MessageLogic.SendMessage(db, task.TaskHeaderID, sendMsg, null, lockInfo);
                                }
                                else
                                {
                                    await MessageLogic.SendMessage(db, task.TaskHeaderID, msg, attachments, lockInfo);
                                }

                                //Mark as done
                                await MessageLogic.MarkTaskAsDone(db, task.TaskHeaderID, lockInfo);
                            }
                        }
                    }
                }
            }
            finally
            {
                // A once-off screen lock is released whether the approval succeeds or fails. A
                // lock that is not once-off is kept.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }
    }
}
