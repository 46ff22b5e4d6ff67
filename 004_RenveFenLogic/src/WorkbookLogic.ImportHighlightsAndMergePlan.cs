using DevExpress.Data.Filtering;
using DevExpress.Office.Utils;
using DevExpress.Spreadsheet;
using Microsoft.AspNet.SignalR.Hubs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.DTO;
using RenveFen.Framework;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Utilities;
using RenveFen.Utilities.WorkbookAttachments;
using RenveFen.Utilities.WorkbookLogging;

namespace RenveFen.Logic
{
    public static partial class WorkbookLogic
    {
        #region Formulas

        /// <summary>
        /// Builds the JSON log entry for a legacy trial balance import, anchored at cell A1 of the
        /// RenveFen_TB sheet and with no live cell reference.
        /// </summary>
        private static string GetImportTBLogEntry(string ForUser)
        {
            var entries = new List<WorkbookLogUtils.WorkbookEventLogEntry>
            {
                new WorkbookLogUtils.WorkbookEventLogEntry
                {
                    WorkbookEvent = WorkbookLogUtils.WorkbookEvents.LegacyTrialBalanceImported,
                    EntryName = WorkbookLogUtils.WorkbookEvents.LegacyTrialBalanceImported.ToString(),
                    Description = "Legacy Trial Balance Imported",
                    cell = null,
                    originalCellAddress = "RenveFen_TB!A1",
                    originalWorksheetName = "RenveFen_TB",
                    UserName = ForUser
                }
            };

            // The output is a JSON array with one entry, so it has the same shape as multi-entry
            // workbook logs.
            return JsonConvert.SerializeObject(entries);
        }

        #endregion

#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.DeleteReportAndTrialBalance.cs
        /// <summary>
        /// Deletes the given trial balance rows for one version, then rebuilds the row classifier
        /// allocation. Every exception other than a lock denial counts toward the retry limit; once
        /// it is reached, a locking failure throws ApplicationException and any other error is rethrown.
        /// </summary>
        public static async Task DeleteTrialBalanceRows(IRenveFenDbContext db, string calculationType, int calculationID, int version, List<int> rowsToDelete, LockInfo lockInfo)
        {
            int retryCount = 0;
            // Each pass checks the lock first, so a lock lost between retries surfaces as
            // LockDeniedException instead of a partial delete.
            while (retryCount < SharedConstants.TransactionRetryCount)
            {
                try
                {
                    ShowCalculationLogic.CheckLock(db, calculationType, calculationID, lockInfo);

                    // Approval metadata rows reference the row versions, so they are removed
                    // before the rows themselves. The criteria limit the match to the given
                    // version, the listed row IDs and this calculation's type and ID.
                    await db.DeleteToDS(TBRowVersionApprovalMetadata.XPClassInfo, TBRowVersionApprovalMetadata.Fields.TBRowVersionID.IncludeCriteria(CriteriaOperator.And(TBRowVersion.Fields.Version == version, TBRowVersion.Fields.XPID.In(rowsToDelete.ToArray()), TBRowVersion.Fields.CalculationModelVersion.SetModelAlias<TBRowVersion.CalculationModelVersion>().IsCollectionCriteria(
                        CriteriaOperator.And(TBRowVersion.CalculationModelVersion.Fields.CalculationType == calculationType, TBRowVersion.CalculationModelVersion.Fields.CalculationID == calculationID)))));
                    await db.DeleteTrialBalanceRows(calculationType, calculationID, version, rowsToDelete);
                    // CIT calculations look up their aggregation type from the CIT setup; every
                    // other type treats calculationID as a BaseFiling. A null aggregation type or
                    // classifier ID throws on .Value and is handled like any other non-lock error.
                    int? aggregationType;
                    if (calculationType == CalculationModelVersion.Type_CIT)
                        aggregationType = db.GetCITType(calculationID);
                    else
                        aggregationType = db.GetBaseFilingType((BaseFiling)calculationID);
                    await db.PopulateRowClassifierAllocation(calculationType, calculationID, version, classification: BaseSetupLogic.GetClassifierIDForTypeID(aggregationType.Value).Value);
                    break; //No exceptions, we move on
                }
                catch (Exception ex)
                {
                    string message = "Error deleting Trial Balance rows.";
                    // Lock denials propagate at once and are never retried.
                    if (ex is LockDeniedException) throw; //This has already been logged
                    else if (ex is DevExpress.Xpo.DB.Exceptions.LockingException)
                    {
                        message = "Another user is deleting from this Trial Balance please retry again later.";
                        retryCount++;
                        // With TransactionRetryCount at 3, the third locking failure throws, so
                        // there are at most two waits between attempts.
                        if (retryCount >= SharedConstants.TransactionRetryCount)
                            throw new ApplicationException(message);
                    }
                    else if (++retryCount >= SharedConstants.TransactionRetryCount)
                    {
                        Log.Append(message, ex);
                        throw;
                    }
                    // The delay grows with retryCount.
                    await System.Threading.Tasks.Task.Delay(ExtensionUtils.CalculateMSForExponentialBackoff(retryCount));
                    Log.Append(message, ex);
                }
            }
        }
#endif

#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.ImportTrialBalanceAndReport.cs
        /// <summary>
        /// Imports a trial balance under the calculation lock and retries on record locking
        /// conflicts. Here CheckLock sits outside the try, so a lock denial leaves the method
        /// directly.
        /// </summary>
        public static async Task ImportTrialBalance(IRenveFenDbContext db, int companyID, string calculationType, int calculationID, string rowFilterSheetName, string colFilterSheetName, TrialBalance newTrialBalance, string newSelectedRows, List<string[]> leftFileLines, List<string[]> rightFileLines, List<string> deletedKeysToKeep, Dictionary<string, int> classifierAllocation, LockInfo lockInfo)
        {
            int retryCount = 0;
            while (retryCount < SharedConstants.TransactionRetryCount)
            {
                ShowCalculationLogic.CheckLock(db, calculationType, calculationID, lockInfo);
                try
                {
                    // Each sheet name may come from the new trial balance or from the argument;
                    // the import is refused only when both are absent.
                    if (newTrialBalance.GLPathExcelSheetName == null && String.IsNullOrEmpty(colFilterSheetName))
                        throw new InvalidOperationException("Trial Balance Import can't be performed when GLPathExcelSheetName is missing");
                    if (newTrialBalance.RowFilterExcelSheetName == null && String.IsNullOrEmpty(rowFilterSheetName))
                        throw new InvalidOperationException("Trial Balance Import can't be performed when RowFilterExcelSheetName is missing");
                    // Finds existing trial balances with the same GL path and row filter sheets.
                    // For CIT the GL sheet comes from newTrialBalance, otherwise from
                    // colFilterSheetName. With a null collection existingTBs stays null and is
                    // passed on as it is.
                    IList<TrialBalance> existingTBs = calculationType == CalculationModelVersion.Type_CIT ? db.Company.First(x => x.Id == companyID).GetTrialBalances?.Where(x => x.GLPathExcelSheetName == newTrialBalance.GLPathExcelSheetName && x.RowFilterExcelSheetName == rowFilterSheetName)?.ToList() : ((BaseFiling)calculationID).GetTrialBalances?.Where(x => x.GLPathExcelSheetName == colFilterSheetName && x.RowFilterExcelSheetName == rowFilterSheetName)?.ToList();

                    // The import is attributed to the process account from Environment.UserName,
                    // not to an application user.
                    await db.ImportTrialBalance(calculationType, calculationID, newTrialBalance, newSelectedRows, leftFileLines, rightFileLines, deletedKeysToKeep, classifierAllocation, existingTBs, Environment.UserName);
                    Log.Append("Finished updating Trial Balance for RenveFen to Db!");

                    break; //No exceptions, we move on
                }
                catch (Exception ex)
                {
                    string message = "Error updating Trial Balance.";
                    if (ex is LockDeniedException) throw; //This has already been logged
                    else if (ex is DevExpress.Xpo.DB.Exceptions.LockingException)
                    {
                        retryCount++;
                        // Unlike the delete methods, the delay happens only on a locking failure
                        // that still has tries left. Other errors are logged and retried
                        // immediately, with no backoff.
                        if (retryCount == SharedConstants.TransactionRetryCount)
                        {
                            throw new ApplicationException(message);
                        }
                        else
                        {
                            await System.Threading.Tasks.Task.Delay(ExtensionUtils.CalculateMSForExponentialBackoff(retryCount));
                        }
                    }
                    else if (++retryCount >= SharedConstants.TransactionRetryCount)
                    {
                        Log.Append(message, ex);
                        throw;
                    }
                    Log.Append(message, ex);
                }
            }
        }
#endif

#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.DeleteReportAndTrialBalance.cs
        /// <summary>
        /// Removes the whole trial balance for a calculation, using the same lock check and retry
        /// rules as DeleteTrialBalanceRows.
        /// </summary>
        public static async System.Threading.Tasks.Task DeleteTrialBalance(IRenveFenDbContext db, string calculationType, int calculationID, LockInfo lockInfo)
        {
            int retryCount = 0;
            while (retryCount < SharedConstants.TransactionRetryCount)
            {
                try
                {
                    ShowCalculationLogic.CheckLock(db, calculationType, calculationID, lockInfo);

                    // Report rows tied to the classifiers are deleted before the trial balance
                    // they come from.
                    await db.DeleteReportRowsByClassifierID(calculationType, calculationID);

                    await db.DeleteTrialBalance(calculationType, calculationID);

                    break; //No exceptions, we move on
                }
                catch (Exception ex)
                {
                    string message = "Error deleting Trial Balance rows.";
                    if (ex is LockDeniedException) throw; //This has already been logged
                    else if (ex is DevExpress.Xpo.DB.Exceptions.LockingException)
                    {
                        message = "Another user is deleting from this Trial Balance please retry again later.";
                        retryCount++;
                        if (retryCount >= SharedConstants.TransactionRetryCount)
                            throw new ApplicationException(message);
                    }
                    else if (++retryCount >= SharedConstants.TransactionRetryCount)
                    {
                        Log.Append(message, ex);
                        throw;
                    }
                    await System.Threading.Tasks.Task.Delay(ExtensionUtils.CalculateMSForExponentialBackoff(retryCount));
                    Log.Append(message, ex);
                }
            }
        }
#endif

        #region Helpers

#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.UpdateMappingPercentageAndWorkbook.cs
        private static async System.Threading.Tasks.Task UpdateWorkbook(IRenveFenDbContext db, string calculationType, int calculationId,
            RenderedWorkbookContainer workbook, bool isNewWorkbook, LockInfo lockInfo)
        {
            await UpdateWorkbook(db, calculationType, calculationId, workbook, isNewWorkbook, "n/a", lockInfo);
        }
#endif

#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.UpdateMappingPercentageAndWorkbook.cs
        private static async System.Threading.Tasks.Task UpdateWorkbook(IRenveFenDbContext db, string calculationType, int calculationId,
            RenderedWorkbookContainer workbook, bool isNewWorkbook, string actionLogBlock, LockInfo lockInfo)
        {
            await UpdateWorkbook(db, calculationType, calculationId, workbook, isNewWorkbook, actionLogBlock, null, null, null, lockInfo);
        }
#endif

#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.UpdateMappingPercentageAndWorkbook.cs
        /// <summary>
        /// Builds the rendered workbook from raw bytes and hands it to the merge overload. Failures
        /// other than a lock denial are logged and swallowed, so callers do not learn that the save
        /// failed.
        /// </summary>
        public static async System.Threading.Tasks.Task UpdateWorkbook(IRenveFenDbContext db, string calculationType, int calculationId,
            Byte[] workbookData, bool isNewWorkbook, string actionLogBlock, List<WBAttachmentTransport> attachmentData, List<int> integrationDefinitionsToDelete, List<IntegrationDefinitionAtomicReference> integrationDefinitionsToUpdate, LockInfo lockInfo)
        {
            RenderedWorkbookContainer wb = null;

            try
            {
                wb = await WBUtils.Instance.CreateRenderedWorkbookFromRawAsync(db, calculationType, calculationId, workbookData, SingleColumnDataSetupLogic.GetAllRegisteredColumnTags());

                // Merge the wb into WBL unless there is a more recent wb saved.
                await UpdateWorkbook(db, calculationType, calculationId, wb, isNewWorkbook, actionLogBlock, attachmentData, integrationDefinitionsToDelete, integrationDefinitionsToUpdate, lockInfo);
            }
            catch (Exception ex)
            {
                if (ex is LockDeniedException) throw; //This has already been logged
                Log.Append("Failed to merge workbook", ex);
            }
            finally
            {
                wb = null;
                // Dropping the reference and forcing a collection frees the large rendered
                // workbook. Every call pays the fixed two second sleep.
                WBUtils.Instance.RunGCWithSleep(2000);
            }
        }
#endif

#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.UpdateWorkbook.cs
        /// <summary>
        /// Filters formula warnings against the calculation's suppression settings before the
        /// workbook is merged.
        /// </summary>
        private static async System.Threading.Tasks.Task UpdateWorkbook(IRenveFenDbContext db, string calculationType, int calculationId, RenderedWorkbookContainer wb, bool isNewWorkbook,
             string actionLogBlock, List<WBAttachmentTransport> attachmentData, List<int> integrationDefinitionsToDelete, List<IntegrationDefinitionAtomicReference> integrationDefinitionsToUpdate, LockInfo lockInfo)
        {
            try
            {
                var warnings = WorkbookFormulaWarningsUtils.GetAllWarnings(wb.Workbook);

                // Get suppressed warning functions as well as any ignore rows
                var set = db.GetWorkbookLogic(calculationType, calculationId);

                var suppressedWarningFunctions = WarningConfig.parseIgnoreCalculationWarningsFriendlyCompareString(set.WarningDelimitedIgnoreString);

                // When no function suppressions are configured, IF, VLOOKUP and INDEX warnings
                // matching three digits are suppressed by default.
                if (suppressedWarningFunctions.Item1 == null || suppressedWarningFunctions.Item1.Count < 1)
                {
                    suppressedWarningFunctions.Item1 = new Dictionary<string, string>();
                    suppressedWarningFunctions.Item1.Add("IF", "[0-9][0-9][0-9]");
                    suppressedWarningFunctions.Item1.Add("VLOOKUP", "[0-9][0-9][0-9]");
                    suppressedWarningFunctions.Item1.Add("INDEX", "[0-9][0-9][0-9]");
                }

                // When no region suppressions are configured, regions matching "-.*" are
                // suppressed by default.
                if (suppressedWarningFunctions.Item2 == null || suppressedWarningFunctions.Item2.Count < 1)
                {
                    suppressedWarningFunctions.Item2 = new Dictionary<string, string>();
                    suppressedWarningFunctions.Item2.Add(WarningConfig.REGIONKEY, "-.*");
                }

                // If nothing to warn about ignore the other steps.
                if (warnings != null)
                {
                    WorkbookFormulaWarningsUtils.RemoveSuppressedWarnings(set,  warnings, suppressedWarningFunctions);
                }
                else
                {
                    // With no warnings at all, any ignore rows stored earlier are cleared.
                    set.IgnoreRows = null;
                }

                // Merge the wb into WBL unless there is a more recent wb saved.
                await UpdateWorkbook(db, calculationType, calculationId, wb, isNewWorkbook, warnings, actionLogBlock, attachmentData, integrationDefinitionsToDelete, integrationDefinitionsToUpdate, lockInfo);
            }
            catch (Exception ex)
            {
                if (ex is LockDeniedException) throw; //This has already been logged
                Log.Append("Failed to merge workbook", ex);
            }
            finally
            {
                wb = null;
                WBUtils.Instance.RunGCWithSleep(2000);
            }
        }
#endif

#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.UpdateWorkbookAtomicTransaction.cs
        /// <summary>
        /// Applies mapping changes for every workbook section, then saves the workbook bytes.
        /// Cached templates are invalidated first so that later reads rebuild them from the altered
        /// mappings.
        /// </summary>
        public static async System.Threading.Tasks.Task UpdateWorkbookAtomicTransaction(IRenveFenDbContext db, string calculationType, int calculationId, Byte[] workbook, bool isNewWorkbook,
            MappingAlterations alteredMappings, string actionLogBlock, List<WBAttachmentTransport> attachmentData, List<int> integrationDefinitionsToDelete, List<IntegrationDefinitionAtomicReference> integrationDefinitionsToUpdate, LockInfo lockInfo)
        {
            RenderedWorkbookContainer wb = null;

            try
            {
                // Sheet names are lower-cased here, while UpdateTemplate below receives them
                // unchanged.
                db.UpdateSheets((from f in alteredMappings.AlteredCells select f.SheetName.ToLower()).ToHashSet());

                // Remove all cached templates and limited workflow values associated with the collection of altered cells
                if (alteredMappings.WBL.AlteredCells != null)
                    foreach (var h in alteredMappings.WBL.AlteredCells)
                        db.UpdateTemplate(h.SheetName, false);

                if (alteredMappings.AWPAA.AlteredCells != null)
                    foreach (var i in alteredMappings.AWPAA.AlteredCells)
                        db.UpdateTemplate(i.SheetName, false);

                if (alteredMappings.AWPBS.AlteredCells != null)
                    foreach (var j in alteredMappings.AWPBS.AlteredCells)
                        db.UpdateTemplate(j.SheetName, false);

                if (alteredMappings.AWPEA.AlteredCells != null)
                    foreach (var k in alteredMappings.AWPEA.AlteredCells)
                        db.UpdateTemplate(k.SheetName, false);

                if (alteredMappings.DTTD.AlteredCells != null)
                    foreach (var l in alteredMappings.DTTD.AlteredCells)
                        db.UpdateTemplate(l.SheetName, false);

                if (alteredMappings.CPOA.AlteredCells != null)
                    foreach (var m in alteredMappings.CPOA.AlteredCells)
                        db.UpdateTemplate(m.SheetName, false);

                if (alteredMappings.Subledgers.AlteredCells != null)
                    foreach (var o in alteredMappings.Subledgers.AlteredCells)
                        db.UpdateTemplate(o.SheetName, false);

                if (alteredMappings.QuickFacts.AlteredCells != null)
                    foreach (var p in alteredMappings.QuickFacts.AlteredCells)
                        db.UpdateTemplate(p.SheetName, false);

                if (alteredMappings.WorkbookData.AlteredCells != null)
                    foreach (var p in alteredMappings.WorkbookData.AlteredCells)
                        db.UpdateTemplate(p.SheetName, false);

                // Errors inside this transaction, including duplicate keys, are logged and not
                // rethrown, so the later sections and the workbook save still run.
                MutableTransactionProxy.InTransaction(() =>
                {
                    try
                    {

                        /*We are ok with sharing dupe check keys on different sheets as long as they aren't either of these sheets.*/
                        db.UpdateDuplicatesForWBL(alteredMappings.WorkbookData.AlteredCells, alteredMappings.WorkbookData.RemovedMappingIDs);

                        db.UpdateMappingsAction(alteredMappings.WorkbookData.AlteredCells, alteredMappings.WorkbookData.RemovedMappingIDs, WorkbookMapping.ACTION_WBL, calculationType, calculationId);
                    }
                    catch (DuplicateKeyException de)
                    {
                        System.Diagnostics.Debug.WriteLineIf(System.Diagnostics.Debugger.IsAttached, de.ToString());
                        Log.Append("Abandoning save updates for imported workbook due to duplicate keys.\n" + de.Message + "\n" + de.StackTrace);
                    }
                    catch (Exception ex)
                    {
                        Log.Append("Abandoning save updates for imported workbook due to following error occurring while processing.\n" + ex.Message + "\n" + ex.StackTrace);
                    }
                });

                // Each section runs in its own transaction with a ten second flush timeout, so a
                // failure in one does not roll back the others.
                MutableTransactionProxy.InTransaction(() => { MutableTransactionProxy.OnFlushBufferedUpdatesSetTimeout(10000); db.UpdateMappingsAction(alteredMappings.AWPAA.AlteredCells, alteredMappings.AWPAA.RemovedMappingIDs, WorkbookMapping.ACTION_AFFIRMATIONWP_ESTIMATESTEP, calculationType, calculationId); });
                MutableTransactionProxy.InTransaction(() => { MutableTransactionProxy.OnFlushBufferedUpdatesSetTimeout(10000); db.UpdateMappingsAction(alteredMappings.AWPBS.AlteredCells, alteredMappings.AWPBS.RemovedMappingIDs, WorkbookMapping.ACTION_ROWALIAS_WP, calculationType, calculationId); });
                MutableTransactionProxy.InTransaction(() => { MutableTransactionProxy.OnFlushBufferedUpdatesSetTimeout(10000); db.UpdateMappingsAction(alteredMappings.DTTD.AlteredCells, alteredMappings.DTTD.RemovedMappingIDs, WorkbookMapping.ACTION_ROWALIAS_WP_DETAILS, calculationType, calculationId); });

                MutableTransactionProxy.InTransaction(() =>
                {
                    // This section is skipped when it has nothing to change. It assumes both lists
                    // are non-null, unlike the null checks above.
                    if (alteredMappings.AWPEA.AlteredCells.Count > 0 || alteredMappings.AWPEA.RemovedMappingIDs.Count > 0)
                    {
                        MutableTransactionProxy.OnFlushBufferedUpdatesSetTimeout(10000);
                        db.UpdateMappingsAction(alteredMappings.AWPEA.AlteredCells, alteredMappings.AWPEA.RemovedMappingIDs, WorkbookMapping.ACTION_IE_INITIALESTIMATE_PBCCLIENT_IMPLEMENTATION, calculationType, calculationId);
                        db.UpdateAffirmationWPEstimateStepTypeHeader();
                        // Fix problem with 1017 on initial Estimates showing up on 1018 test
                        db.PopulateRowClassifierAllocation(calculationType, calculationId, classification: 1018).GetAwaiter().GetResult();
                    }
                });

                MutableTransactionProxy.InTransaction(() => { MutableTransactionProxy.OnFlushBufferedUpdatesSetTimeout(10000); db.UpdateMappingsAction(alteredMappings.CPOA.AlteredCells, alteredMappings.CPOA.RemovedMappingIDs, WorkbookMapping.ACTION_IE_CONSOLIDATED_POSTADJUSTMENTS, calculationType, calculationId); });
                MutableTransactionProxy.InTransaction(() => { MutableTransactionProxy.OnFlushBufferedUpdatesSetTimeout(10000); db.UpdateMappingsAction(alteredMappings.Subledgers.AlteredCells, alteredMappings.Subledgers.RemovedMappingIDs, WorkbookMapping.ACTION_SUBLEDGERS, calculationType, calculationId); });
                MutableTransactionProxy.InTransaction(() => { MutableTransactionProxy.OnFlushBufferedUpdatesSetTimeout(10000); db.UpdateProFormaMappingsAction(alteredMappings.QuickFacts.AlteredCells, alteredMappings.QuickFacts.RemovedMappingIDs, WorkbookMapping.ACTION_QUICKFACTS_WP, calculationType, calculationId); });

                // Merge the wb into WBL unless there is a more recent wb saved.
                await UpdateWorkbook(db, calculationType, calculationId, workbook, isNewWorkbook, actionLogBlock, attachmentData, integrationDefinitionsToDelete, integrationDefinitionsToUpdate, lockInfo);
            }
            catch (Exception ex)
            {
                if (ex is LockDeniedException) throw; //This has already been logged
                else Log.Append("Failed to merge workbook", ex);
            }
            finally
            {
                wb = null;
                WBUtils.Instance.RunGCWithSleep(2000);
            }
        }
#endif

        /// <summary>
        /// Checks if a cell's fill color matches a managed merged-report import highlight color.
        /// </summary>
        /// <param name="fillColor">Color captured from the import workbook cell.</param>
        /// <returns>True when the color belongs to the managed import highlight palette.</returns>
        private static bool IsImportHighlightColor(System.Drawing.Color fillColor)
        {
            return MergedReportRowHighlightPalette.IsManagedHighlightColor(fillColor);
        }

        /// <summary>
        /// Resets any fill formatting applied by prior import highlighting.
        /// </summary>
        /// <param name="range">Range that should have import highlight fills removed.</param>
        private static void ClearImportHighlights(CellRange range)
        {
            if (range == null) return;
            // All fill properties are set inside one begin/end block, so they apply as a single
            // formatting update to the whole range.
            var highlightFormatting = range.BeginUpdateFormatting();
            highlightFormatting.Fill.BackgroundColor = System.Drawing.Color.Transparent;
            highlightFormatting.Fill.PatternColor = System.Drawing.Color.Transparent;
            highlightFormatting.Fill.PatternType = PatternType.None;
            range.EndUpdateFormatting(highlightFormatting);
        }

        /// <summary>
        /// Merges the left file with the right file and merges them.
        /// </summary>
        /// <param name="mergedReport">Merged Report file.  This has all columns, all header data and the right file needs to be merged into it.</param>
        /// <param name="merger">merger between the left file and the right file.</param>
        /// <param name="deletedRowsToKeep">Rows that were deleted and the data is to be preserved at the bottom of the sheet.</param>
        /// <param name="processKeptDeletedRow">Transforms each deleted row that is kept.</param>
        /// <param name="sheetName">The sheet name we will be merging</param>
        /// <param name="originalSelectedColumns">This is the original row key for determining if we are processed or not</param>
        /// <param name="workbook">The wb associated with this merge, so we may generate the atomic list and add it to the workbook</param>
        /// <param name="deletedButKeptKeys">Composite row keys that are kept but flagged for deletion.</param>
        private static void MergeWorkbook(MergedReport mergedReport, Merger<string[], string> merger, List<string> deletedRowsToKeep, Func<string[], string[]> processKeptDeletedRow, string sheetName, String originalSelectedColumns, RenderedWorkbookContainer workbook, ISet<string> deletedButKeptKeys = null)
        {
            // The plan carries the merged rows plus the kept deleted rows, already transformed by
            // processKeptDeletedRow. The overload below writes them after the left list.
            var plan = merger.BuildMergePlan(deletedRowsToKeep, processKeptDeletedRow);
            MergeWorkbook(mergedReport, merger.LeftList.ToList(), plan.Rows, sheetName, originalSelectedColumns, workbook, deletedButKeptKeys);
        }

        #endregion
    }

}
