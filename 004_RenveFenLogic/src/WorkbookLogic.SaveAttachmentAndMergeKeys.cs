using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using Z.EntityFramework.Plus;
using Task = System.Threading.Tasks.Task;
using MergedReport = RenveFen.Framework.Model.Entities.MergedReport;
using WorksheetAttachment = RenveFen.Data.WorksheetAttachment;

namespace RenveFen.Logic
{
    public static partial class WorkbookLogic
    {
        public static bool SaveAttachment_New(IRenveFenDbContext db, int workbookid, string Id, string filename, byte[] fileData, int userID)
        {
            using (LogContexts.TraceLevel.Push("1"))
            using (WorkbookLogicTracer.Context("db", db)
                .Arg("workbookid", workbookid)
                .Arg("Id", Id)
                .Arg("filename", filename)
                .Arg("fileData", fileData)
                .Arg("userID", userID))
            {
                try
                {
                    byte[] hash = Sha1CryptoServiceProvider.ComputeHash(fileData);
                    var Doc = new WorkbookAttachments();
                    Doc.ID = Id;
                    Doc.FileName = filename;
                    Doc.FileData = fileData;
                    Doc.Hash = hash;
                    // Nothing is saved to the database here. The added entities are written only
                    // when the caller saves the context, so true means the changes are staged, not
                    // stored.
                    try
                    {
                        // The attachment body is stored once per Id and shared by every workbook
                        // that links to it. A second save with the same Id keeps the first file's
                        // data and hash.
                        if (db.WorkbookAttachments.Any(x => x.ID == Id) == false)
                        {
                            db.WorkbookAttachments.Add(Doc);
                        }

                        // Each workbook/attachment pair gets at most one link. Saving the same
                        // pair again adds nothing.
                        var link = db.WorkbookAttachmentsLink.FirstOrDefault(x => x.WorkbookID == workbookid && x.AttachmentID == Id);
                        if (link == null)
                        {
                            var newLink = new WorkbookAttachmentsLink();
                            newLink.AttachmentID = Id;
                            newLink.WorkbookID = workbookid;
                            newLink.DateAdded = DateTime.Now;
                            newLink.AddedByUser = userID.ToString();
                            db.WorkbookAttachmentsLink.Add(newLink);
                        }
                    }
                    catch
                    {
                        // Only failures of the existence checks and the staging return false. A
                        // failure while hashing propagates instead.
                        return false;
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }


#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.GetWorkbooksAndAttachments.cs
        public static async Task<string[]> GetAttachment_New(IRenveFenDbContext db, string ID)
        {
            using (LogContexts.TraceLevel.Push("1"))
            using (WorkbookLogicTracer.Context("db", db)
                .Arg("ID", ID))
            {
                try
                {
                    var att = await db.WorkbookAttachments.FirstOrDefaultAsync(x => x.ID == ID);

                    // Returns the file name, creation date and Base64 data in that order. An
                    // unknown ID gives a null att, so this line throws.
                    string[] attachment = new string[] { att.FileName, att.DateCreated.ToString(), Convert.ToBase64String(att.FileData) };

                    return attachment;
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }
#endif


#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.RemoveMissingReportsAndNames.cs
        public static async Task<List<RenveFen.Framework.Model.Entities.WorksheetAttachment>> SelectWorksheetAttachmentsByCalculationID(IRenveFenDbContext db, int CalcID)
        {
            using (LogContexts.TraceLevel.Push("1"))
            using (WorkbookLogicTracer.Context("db", db)
                .Arg("CalcID", CalcID))
            {
                try
                {
                    List<RenveFen.Framework.Model.Entities.WorksheetAttachment> ret;

                    var attachmentResults = await db.WorksheetAttachment.Where(x => x.CalculationID == CalcID).ToListAsync();
                    ret = attachmentResults;
                    return ret;
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }
#endif


#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.WorkbookAndReportXml.cs
        public static async Task<string> GetWorksheetReportListXML(IRenveFenDbContext db, string calculationType, int calculationID)
        {
            using (LogContexts.TraceLevel.Push("1"))
            using (WorkbookLogicTracer.Context("db", db)
                .Arg("calculationType", calculationType)
                .Arg("calculationID", calculationID))
            {
                try
                {
                    // ToDictionaryAsync throws if two reports share the same worksheet row.
                    var reports = await db.GetWorksheetReports(calculationType, calculationID).ToDictionaryAsync(x => x.WorksheetSheetRow, x => x.ReportName);
                    return ReportWorksheetContainer.CreateXML(reports);
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }
#endif

#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.WorkbookAndReportXml.cs
        public static async Task<WorksheetReport> GetWorksheetReport(IRenveFenDbContext db, string calculationType, int calculationID, int worksheetRow)
        {
            using (LogContexts.TraceLevel.Push("1"))
            using (WorkbookLogicTracer.Context("db", db)
                .Arg("calculationType", calculationType)
                .Arg("calculationID", calculationID)
                .Arg("worksheetRow", worksheetRow))
            {
                try
                {
                    var res = await db.GetWorksheetReportAsync(calculationType, calculationID, worksheetRow);

                    // A result without a report name counts as no report, so callers get null for
                    // it.
                    if (!string.IsNullOrEmpty(res.ReportName))
                        return res;
                    else
                        return null;
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }
#endif

#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.SetWorksheetReportAndSwapSign.cs
        internal static async Task<int> SetWorksheetReport(IRenveFenDbContext db, int companyID, string calculationType, int calculationID, int worksheetRow, WorksheetReport worksheetReport, ReportWorksheet rw, RenderedWorkbookContainer workbook, Dictionary<string, int> classifierAllocation, LockInfo lockInfo)
        {
            using (LogContexts.TraceLevel.Push("1"))
            using (WorkbookLogicTracer.Context("db", db)
                .Arg("companyID", companyID)
                .Arg("calculationType", calculationType)
                .Arg("calculationID", calculationID)
                .Arg("worksheetRow", worksheetRow)
                .Arg("worksheetReport", worksheetReport)
                .Arg("rw", rw)
                .Arg("workbook", workbook)
                .Arg("classifierAllocation", classifierAllocation)
                .Arg("lockInfo", lockInfo))
            {
                bool updatingCurrentWorkbook = false;
                int calcID = 0;
                CalculationStorageTypes? certainStorageType = null;
                try
                {
                    DateTime checkLockTime;

                    // An InMemory save takes its timestamp from ConcurrentOperationManager and
                    // takes no database lock. Any other state looks up the calculation reference
                    // and locks it in the database first.
                    if (lockInfo.SaveState != WorkbookModifiedAfterSaveState.InMemory)
                    {
                        // The DataWarehouse reference is tried before the Calculation one, so when
                        // both exist, the DataWarehouse storage type is the one that gets locked.
                        // FirstOrDefaultAsync returns 0 when nothing matches, so 0 means no
                        // reference was found.
                        calcID = await db.CalculationReferences.Where(c => c.CalculationTypeID == calculationID && c.CalculationTypeName == calculationType && c.CalculationType.StorageTypeID == (int)CalculationStorageTypes.DataWarehouse).Select(c => c.CalculationID).FirstOrDefaultAsync();
                        if (calcID > 0)
                        {
                            certainStorageType = CalculationStorageTypes.DataWarehouse;
                        }
                        else
                        {
                            calcID = await db.CalculationReferences.Where(c => c.CalculationTypeID == calculationID && c.CalculationTypeName == calculationType && c.CalculationType.StorageTypeID == (int)CalculationStorageTypes.Calculation).Select(c => c.CalculationID).FirstOrDefaultAsync();
                            if (calcID > 0)
                            {
                                certainStorageType = CalculationStorageTypes.Calculation;
                            }
                        }
                        if (calcID > 0)
                        {
                            checkLockTime = DateTime.UtcNow;
                            await WorkbookLogic.AcquireLock(db, calcID, certainStorageType, checkLockTime, lockInfo.UserID, lockInfo.LockID, lockInfo.MachineName);
                            updatingCurrentWorkbook = true;
                        }
                        else
                        {
                            // With no calculation reference, MinValue fails the 1900 check below,
                            // and the method returns -2 without writing anything.
                            checkLockTime = DateTime.MinValue;
                        }
                    }
                    else
                    {
                        checkLockTime = ConcurrentOperationManager.Instance.GetLastModified(companyID, calculationType, calculationID);
                    }

                    // Only a real lock or modification time lets the save go ahead. MinValue, or
                    // an InMemory timestamp at or before 1900-01-01, returns -2.
                    if (checkLockTime > new DateTime(1900, 1, 1))
                    {
                        var logicRow = null as ReportWorksheet;

                        if (rw != null)
                            logicRow = rw;
                        else
                            logicRow = await db.GetReportWorksheetAsync(companyID, worksheetRow);

                        // -1 means that neither a report worksheet row nor an incoming report was
                        // available.
                        if (logicRow != null && worksheetReport != null)
                        {
                            worksheetReport.WorksheetSheetRow = worksheetRow;
                            worksheetReport.LastModified = checkLockTime;
                            if (logicRow.SortOrder.HasValue)
                                worksheetReport.SortOrder = logicRow.SortOrder.Value;
                            else
                                worksheetReport.SortOrder = 0;

                            IEnumerable<int> reportRowsIends;
                            List<string> distinctclsid;

                            if (workbook != null)
                            {
                                var ws = workbook.ReportsWorkbook;

                                // Get report rows using the processed workbook
                                worksheetReport.Sheet = WorkbookLogic.GetDocumentVariable(ws, logicRow.SheetName + "_" + worksheetReport.WorksheetSheetRow);
                                worksheetReport.FullSheet = WorkbookLogic.GetDocumentVariable(ws, logicRow.SheetName + "_" + worksheetReport.WorksheetSheetRow + "_full");
                                byte[] includedRows2 = WorkbookLogic.GetDocumentVariable(ws, logicRow.SheetName + "_" + worksheetReport.WorksheetSheetRow + "_rows");
                                var processedRows00 = ReportProcessor.GetListFromByteArray(includedRows2);

                                distinctclsid = processedRows00.distinctclsid.ToList();

                                reportRowsIends = processedRows00.includedRowNumbers;
                            }
                            else
                            {
                                // Get report rows from the database, if there was no processed workbook parameter.

                                await db.ExecuteSqlAsync("DELETE FROM WorksheetReport WHERE isnull(ReportName, '') = '<undefined>' AND WorksheetSheetRow = @WorksheetSheetRow AND CalculationTypeID = @CalculationID AND CalculationType = @CalculationType", new Dictionary<string, object>
                                {
                                     { "@WorksheetSheetRow", worksheetRow },
                                     { "@CalculationID", calculationID },
                                     { "@CalculationType", calculationType }
                                });

                                if (logicRow.Sheet != null)
                                    worksheetReport.Sheet = logicRow.Sheet;
                                else
                                    worksheetReport.Sheet = null;

                                if (logicRow.FullSheet != null)
                                    worksheetReport.FullSheet = logicRow.FullSheet;
                                else
                                    worksheetReport.FullSheet = null;

                                var includedRows2 = await db.GetIncludedRowsAsync(calculationType, calculationID, worksheetRow);
                                var processedRows00 = ReportProcessor.GetListFromByteArray(includedRows2);

                                distinctclsid = processedRows00.distinctclsid.ToList();

                                reportRowsIends = processedRows00.includedRowNumbers;
                            }


                            var newItemIDs = new List<int>();
                            foreach (var page in reportRowsIends)
                            {
                                // A page that has no allocation entry gets classifier 0. The key
                                // format is "type:id:row:page", for example "Tax:12:5:3", and
                                // distinctclsid uses the same format below.
                                classifierAllocation.TryGetValue(calculationType + ":" + calculationID + ":" + worksheetRow + ":" + page, out var classifierID);

                                newItemIDs.Add(classifierID);
                            }


                            var existingRecords = await db.GetWorksheetReportRecordsAsync(calculationID, calculationType, worksheetRow);

                            var recordList = existingRecords.ToList();
                            // Existing records whose classifier is no longer among the new pages
                            // are removed. Records with a null ClassifierID are always kept, even
                            // though 0 stands for null inside the Contains test.
                            var deletedRecords = recordList.Where(x => !newItemIDs.Contains(x.ClassifierID.HasValue ? x.ClassifierID.Value : 0) && x.ClassifierID.HasValue);
                            db.WorksheetReports.RemoveRange(deletedRecords);
                            // deletedRecords is a lazy query, but it runs over the same unchanged
                            // list, so Except drops exactly the rows that were just removed.
                            recordList = recordList.Except(deletedRecords).ToList();

                            // newItemIDs and reportRowsIends line up by index, so ElementAt(i)
                            // pairs each page with its classifier.
                            for (int i = 0; i < reportRowsIends.Count(); i++)
                            {
                                db.BeginReportUpdate((ReportWorksheetsRow)worksheetReport);

                                var addedRecords = recordList.Where(x => x.ClassifierID.HasValue && x.ClassifierID.Value == newItemIDs.ElementAt(i));
                                // No matching record means a new row is created, one matching
                                // record is updated in place, and more than one is treated as a
                                // data error. Pages that share classifier 0 all match the same
                                // record.
                                if (addedRecords.Count() == 0)
                                {
                                    var itemsNew = new WorksheetReport();
                                    OperatorPrime.CloneEntrant((ReportWorksheetsRow)itemsNew, (ReportWorksheetsRow)worksheetReport);
                                    itemsNew.CompanyID = companyID;
                                    itemsNew.CalculationType = calculationType;
                                    itemsNew.CalculationTypeID = calculationID;
                                    itemsNew.PageNumber = reportRowsIends.ElementAt(i);
                                    itemsNew.IsDistinctClassifier = distinctclsid.Contains(calculationType + ":" + calculationID + ":" + worksheetRow + ":" + itemsNew.PageNumber);
                                    itemsNew.ClassifierID = newItemIDs.ElementAt(i);
                                    itemsNew.ModifiedAfterSave = true;
                                    db.WorksheetReports.Add(itemsNew);
                                }
                                else if (addedRecords.Count() == 1)
                                {
                                    var singleRecord = addedRecords.Single();
                                    OperatorPrime.CloneEntrant((ReportWorksheetsRow)singleRecord, (ReportWorksheetsRow)worksheetReport);
                                    singleRecord.IsDistinctClassifier = distinctclsid.Contains(calculationType + ":" + calculationID + ":" + worksheetRow + ":" + singleRecord.PageNumber);
                                }
                                else
                                {
                                    throw new InvalidOperationException("Multiple worksheet reports records with same key found: WorksheetRow=" + worksheetRow + ", ClassifierID=" + newItemIDs.ElementAt(i));
                                }

                                db.EndReportUpdate((ReportWorksheetsRow)worksheetReport);
                            }

                            // Every add, update and removal above is written in this one save,
                            // after the loop has finished.
                            await db.SaveChangesAsync();

                            if (updatingCurrentWorkbook)
                            {
                                // The report list is refreshed only when a database lock was
                                // taken, which never happens on the InMemory path.
                                await UpdateReportList(db, companyID, calculationType, calculationID);
                            }

                            // InMemory saves record the timestamp they used, so the next caller
                            // sees this save through GetLastModified.
                            if (lockInfo.SaveState != WorkbookModifiedAfterSaveState.InMemory)
                            {
                                await WorkbookLogic.ReleaseLock(db, calcID, certainStorageType.Value, lockInfo.UserID);
                            }
                            else
                            {
                                ConcurrentOperationManager.Instance.RecordSave(companyID, calculationType, calculationID, checkLockTime);
                            }

                            return 1;
                        }
                        else
                        {
                            if (updatingCurrentWorkbook)
                                await WorkbookLogic.ReleaseLock(db, calcID, certainStorageType.Value, lockInfo.UserID);
                            return -1;
                        }
                    }

                    return -2;
                }
                catch (Exception ex)
                {
                    if (updatingCurrentWorkbook)
                        await WorkbookLogic.ReleaseLock(db, calcID, certainStorageType.Value, lockInfo.UserID);
                    throw;
                }
            }
        }
#endif
#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.DeleteReportAndTrialBalance.cs
        public static async Task DeleteReportSheet(IRenveFenDbContext db, string calculationType, int calculationId, string sheet, LockInfo lockInfo)
        {
            using (LogContexts.TraceLevel.Push("1"))
            using (WorkbookLogicTracer.Context("db", db)
                .Arg("calculationType", calculationType)
                .Arg("calculationId", calculationId)
                .Arg("sheet", sheet)
                .Arg("lockInfo", lockInfo))
            {
                try
                {
                    var container = ReportWorksheetContainer.CreateFromDatabase(db, calculationType, calculationId);

                    container.Remove(sheet);

                    await container.SaveToDatabase(db, calculationType, calculationId, lockInfo);
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }
#endif

#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.ReportRowsAndWorkbookLookup.cs
        public static async Task DeleteWorksheetReportRows(IRenveFenDbContext db, string calculationType, int calculationID, int worksheetRow, List<int> rowsToDelete, LockInfo lockInfo)
        {
            using (LogContexts.TraceLevel.Push("1"))
            using (WorkbookLogicTracer.Context("db", db)
                .Arg("calculationType", calculationType)
                .Arg("calculationID", calculationID)
                .Arg("worksheetRow", worksheetRow)
                .Arg("rowsToDelete", rowsToDelete)
                .Arg("lockInfo", lockInfo))
            {
                try
                {
                    await db.DeleteWorksheetReportRowsAsync(calculationType, calculationID, worksheetRow, rowsToDelete);
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }
#endif

#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.CleanupOrphanedReportRowsAsync.cs
        /// <summary>
        /// Removes WorksheetReports and MergedReportRows for report names/sheets that are
        /// no longer present among the calculation's sheets.
        /// Returns true if any orphans were found and cleaned up.
        /// </summary>
        internal static async Task<bool> CleanupOrphanedReportRowsAsync(IRenveFenDbContext db, string calculationType, int calculationID, RenderedWorkbookContainer renderedWorkbookContainer, int userID)
        {
            using (LogContexts.TraceLevel.Push("1"))
            using (WorkbookLogicTracer.Context("db", db)
                .Arg("calculationType", calculationType)
                .Arg("calculationID", calculationID)
                .Arg("renderedWorkbookContainer", renderedWorkbookContainer)
                .Arg("userID", userID))
            {
                // Cleanup runs only for this one calculation type, and only when a rendered
                // workbook was passed in. Every other case reports that no orphans were found.
                if (calculationType != "PrepareConsolidateTaxUK" || renderedWorkbookContainer == null)
                {
                    return false;
                }

                // A report name is valid only when its sheet is not marked deleted. Worksheet
                // report rows and merged report rows are both checked against this same set.
                var validReportNames = (await db.ReportSheets.Where(s => !s.Deleted && s.CalculationTypeID == calculationID).Select(s => s.SheetTitle).ToListAsync()).ToHashSet();

                var worksheetHasOrphans = await db.WorksheetReports.AnyAsync(r => r.CalculationType == calculationType && r.CalculationTypeID == calculationID && !validReportNames.Contains(r.ReportName));
                // When this data warehouse calculation has no merged report, no merged row orphans are reported.
                var mergedReport = await db.DataWarehouseCalculations.Where(c => c.CalculationID == calculationID).SelectMany(c => c.MergedReports).FirstOrDefaultAsync();
                var mergedReportHasOrphans = mergedReport != null && await db.MergedReportRows.AnyAsync(r => r.MergedReportID == mergedReport.MergedReportID && r.SourceCalculationTypeID.HasValue && r.SourceCalculationTypeID.Value == calculationID && !validReportNames.Contains(r.SheetName));

                // One cleanup pass handles both tables, so it runs if either one has orphans.
                if (worksheetHasOrphans || mergedReportHasOrphans)
                {
                    await WorkbookLogic.RemoveMissingReportsPassthrough(db, calculationType, calculationID, userID);
                    return true;
                }

                return false;
            }
        }
#endif

#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.RemoveMissingReportsAndNames.cs (this one calls ReportCleanup.RemoveMissingReports, which exists nowhere)
        static async System.Threading.Tasks.Task RemoveMissingReportsPassthrough(IRenveFenDbContext db, string calculationType, int calculationID, int userID)
        {
            using (LogContexts.TraceLevel.Push("1"))
            using (WorkbookLogicTracer.Context("db", db)
                .Arg("calculationType", calculationType)
                .Arg("calculationID", calculationID)
                .Arg("userID", userID))
            {
                await ReportCleanup.RemoveMissingReports(db, calculationType, calculationID, userID);
            }
        }
#endif

#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.ImportWorksheetReport.cs; this one is another program (OfficeReadingGateway, ReportAligner, NeuralNetwork, MergedReportBuilder... exist nowhere)
        public static async Task ImportWorksheetReport(IRenveFenDbContext db, int companyID, string calculationType, int calculationID, int worksheetRow, string reportName, string rowFilterSheetName, WorksheetReport newWorksheetReport, string newSelectedRows, List<string[]> leftFileLines, List<string[]> modifiedRightFileLines, List<string> deletedKeysToKeep, Dictionary<string, int> classifierAllocation, LockInfo lockInfo)
        {
            using (LogContexts.TraceLevel.Push("1"))
            using (WorkbookLogicTracer.Context("db", db)
                .Arg("companyID", companyID)
                .Arg("calculationType", calculationType)
                .Arg("calculationID", calculationID)
                .Arg("worksheetRow", worksheetRow)
                .Arg("reportName", reportName)
                .Arg("rowFilterSheetName", rowFilterSheetName)
                .Arg("newWorksheetReport", newWorksheetReport)
                .Arg("newSelectedRows", newSelectedRows)
                .Arg("leftFileLines", leftFileLines)
                .Arg("modifiedRightFileLines", modifiedRightFileLines)
                .Arg("deletedKeysToKeep", deletedKeysToKeep)
                .Arg("classifierAllocation", classifierAllocation)
                .Arg("lockInfo", lockInfo))
            {
                try
                {
                    var existingRow = await WorkbookLogic.GetWorksheetReport(db, calculationType, calculationID, worksheetRow);
                    WorksheetReport thisWorksheetReport;

                    if (existingRow != null)
                        thisWorksheetReport = existingRow;
                    else
                        thisWorksheetReport = new WorksheetReport();

                    var sheetData = await OfficeReadingGateway.ReadWorkbookFromFileStream(newWorksheetReport.Sheet, "xlsx");

                    // The width is the longest line, so short lines are padded out to it. An empty
                    // leftFileLines makes Max throw.
                    var sheetWidth = leftFileLines.Max(l => l.Length);
                    var sheetHeight = leftFileLines.Count;

                    // The sheet is aligned twice with the two sheet names swapped. The second
                    // pass, with no kept-deleted keys, gives the bytes that get exported and
                    // saved.
                    var sheet = ReportAligner.AlignSheet(sheetData, reportName, rowFilterSheetName, sheetWidth, sheetHeight, deletedKeysToKeep);

                    var tempFileName = GeneralLogic.GetTempFileName("xlsx");
                    newWorksheetReport.Sheet = ReportAligner.AlignSheet(sheet, rowFilterSheetName, reportName, sheetWidth, sheetHeight, null);

                    var sheets = new List<Tuple<string, string, int, int>>();
                    sheets.Add(new Tuple<string, string, int, int>(reportName, "A1", sheetHeight, sheetWidth));

                    await IOService.IOServiceOperation((ioService) =>
                    {
                        return OfficeExportGateway.ExportSheets(sheets, newWorksheetReport.Sheet, tempFileName);
                    });

                    var message = new ReportWorksheetsRow();
                    OperatorPrime.CloneEntrant((ReportWorksheetsRow)thisWorksheetReport, message);
                    GeneralLogic.triggerUpdateClient = true;

                    // thisWorksheetReport is saved before the builders below read its Sheet and
                    // rows. The result code from SetWorksheetReport is not checked.
                    await WorkbookLogic.SetWorksheetReport(db, companyID, calculationType, calculationID, worksheetRow, thisWorksheetReport, null, null, classifierAllocation, lockInfo);

                    // Calculation IDs of 0 or less skip rebuilding both the row queue and the
                    // merged report.
                    if (calculationID > 0)
                    {
                        using (var queueBuilder = new ReportWorksheetBuilder(thisWorksheetReport.Sheet))
                        {
                            ReportProcessorResult selectedRowsResult = new ReportProcessorResult();
                            selectedRowsResult.NewRows = new List<int>();
                            selectedRowsResult.ChangedRows = new List<int>();
                            selectedRowsResult.DeletedRows = new List<int>();
                            selectedRowsResult.KeptRows = new List<int>();
                            selectedRowsResult.HiddenRows = new List<int>();
                            selectedRowsResult.HeaderRows = new List<int>();
                            selectedRowsResult.TotalRows = new List<int>();
                            selectedRowsResult.SkippedRows = new List<int>();

                            NeuralNetwork.SaveOptimizedRows((ReportWorksheetsRow)thisWorksheetReport, newSelectedRows, true, selectedRowsResult);

                            await queueBuilder.AddRows((ReportWorksheetsRow)thisWorksheetReport, new List<int>());
                            await BlockHandler.Flush(db);
                        }

                        using (var mergedBuilder = new MergedReportBuilder(db))
                        {
                            var constraint = MergeConstraint.Create();
                            constraint.Left = null;

                            if (modifiedRightFileLines != null)
                                constraint.Right.AddRange(modifiedRightFileLines);

                            // -1 is passed as a fixed argument to ProcessMerge.
                            var mergeResult = await OrganizeCollaboration.ProcessMerge(calculationType, calculationID, reportName, db, companyID, constraint, rowFilterSheetName, -1, true, classifierAllocation, null, null);

                            await mergedBuilder.AddRows(mergeResult);
                            await mergedBuilder.Save();
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }
#endif

#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.SetMergedReportAndTrialBalance.cs (this one is another model: DataWarehouseCalculations/Calculations, MergedReport.Sheets)
        internal static async Task<int> SetMergedReport(IRenveFenDbContext db, int companyId, string calculationType, int calculationId, int mergedReportId, MergedReport mr, Dictionary<string, int> classifierAllocation, LockInfo lockInfo)
        {
            using (LogContexts.TraceLevel.Push("1"))
            using (WorkbookLogicTracer.Context("db", db)
                .Arg("companyId", companyId)
                .Arg("calculationType", calculationType)
                .Arg("calculationId", calculationId)
                .Arg("mergedReportId", mergedReportId)
                .Arg("mr", mr)
                .Arg("classifierAllocation", classifierAllocation)
                .Arg("lockInfo", lockInfo))
            {
                try
                {
                    var storageType = WorkbookLogic.GetCalculationStorageType(calculationType);
                    var isWarehouse = storageType == CalculationStorageTypes.DataWarehouse;
                    // A data warehouse calculation must have exactly one merged report, so Single
                    // throws otherwise. A regular calculation takes the first one and gets null
                    // when there is none, which makes the next line throw.
                    var workbook = isWarehouse ? db.Entry(db.DataWarehouseCalculations.First(c => c.CalculationID == calculationId)).Collection(c => c.MergedReports).Query().Single() : db.Entry(db.Calculations.First(c => c.CalculationID == calculationId)).Collection(c => c.MergedReports).Query().FirstOrDefault();
                    // The mergedReportId argument is always replaced by the ID of the workbook
                    // that was loaded.
                    mergedReportId = workbook.ID;
                    if (mr.Sheets != null)
                    {
                        if (isWarehouse == false)
                        {
                            // Only for non-warehouse calculations, sheets that come from this
                            // calculation have their source re-tagged with the calculation type.
                            var savedReports = mr.Sheets.Where(s => s.Source.Id == calculationId).ToList();

                            foreach (var report in savedReports)
                            {
                                report.Source = (calculationType, calculationId);
                            }
                        }
                    }

                    return 1;
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }
#endif


#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.DeleteMergedReportRows.cs
        internal static async Task DeleteMergedReportRows(IRenveFenDbContext db, int mergedReportId, string sheetName, List<int> rowsToDelete, LockInfo lockInfo)
        {
            using (LogContexts.TraceLevel.Push("1"))
            using (WorkbookLogicTracer.Context("db", db)
                .Arg("mergedReportId", mergedReportId)
                .Arg("sheetName", sheetName)
                .Arg("rowsToDelete", rowsToDelete)
                .Arg("lockInfo", lockInfo))
            {
                try
                {
                    await MergedReportStore.DeleteRowsAsync(db, mergedReportId, sheetName, rowsToDelete);
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }
#endif

        private static string GetMergeKey(string[] fields, int keyColumn)
        {
            using (LogContexts.TraceLevel.Push("2"))
            using (WorkbookLogic.WorkbookLogicTracer.Context("fields", fields)
                .Arg("keyColumn", keyColumn))
            {
                try
                {
                    // A null row, a negative column or a column past the end of the row gives an
                    // empty key instead of throwing. For example, with three fields, keyColumn 3
                    // returns "".
                    if (fields == null || keyColumn < 0 || keyColumn >= fields.Length)
                    return string.Empty;

                    return fields[keyColumn] ?? string.Empty;
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Uses the invariant culture so key matching does not change with the server locale.
        /// </summary>
        private static string GetComparableMergeKey(string[] fields, int keyColumn)
        {
            using (LogContexts.TraceLevel.Push("2"))
            using (WorkbookLogic.WorkbookLogicTracer.Context("fields", fields)
                .Arg("keyColumn", keyColumn))
            {
                try
                {
                    return WorkbookLogic.GetMergeKey(fields, keyColumn)
                        .ToUpperInvariant();
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }

        private static bool IsMergeKeyBlank(string[] fields, int keyColumn)
        {
            using (LogContexts.TraceLevel.Push("2"))
            using (WorkbookLogic.WorkbookLogicTracer.Context("fields", fields)
                .Arg("keyColumn", keyColumn))
            {
                try
                {
                    return string.IsNullOrWhiteSpace(WorkbookLogic.GetMergeKey(fields, keyColumn));
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Gives each merge-plan row a flag set, keyed by its index in rows. Flags combine with
        /// bitwise OR, so a row can be New, KeptDeleted and DuplicateKey at once. The
        /// SortedDictionary keeps the result in plan order.
        /// </summary>
        private static SortedDictionary<int, MergedReportRowHighlight> BuildMergeRowHighlights(List<Merger<string[], string>.MergePlanRow> rows, int keyColumn, ISet<string> deletedButKeptKeys = null)
        {
            using (LogContexts.TraceLevel.Push("2"))
            using (WorkbookLogic.WorkbookLogicTracer.Context("rows", rows)
                .Arg("keyColumn", keyColumn)
                .Arg("deletedButKeptKeys", deletedButKeptKeys))
            {
                try
                {
                    var highlights = new SortedDictionary<int, MergedReportRowHighlight>();
                    var nonBlankRowsByKey = new Dictionary<string, List<int>>();

                    for (int rowIndex = 0; rowIndex < rows.Count; rowIndex++)
                    {
                        var row = rows[rowIndex];
                        var currentHighlight = MergedReportRowHighlight.None;

                        if (row.IsNew)
                            currentHighlight |= MergedReportRowHighlight.New;
                        if (row.IsKeptDeleted)
                            currentHighlight |= MergedReportRowHighlight.KeptDeleted;
                        // Rows with a blank key are never added to nonBlankRowsByKey. Several
                        // blank-key rows are therefore flagged BlankKey but never DuplicateKey.
                        if (WorkbookLogic.IsMergeKeyBlank(row.Item, keyColumn))
                            currentHighlight |= MergedReportRowHighlight.BlankKey;
                        else
                        {
                            // Keys are compared after upper-casing, so "ab" and "AB" count as the
                            // same key both here and in the deletedButKeptKeys lookup. That set
                            // has to hold upper-cased keys to match.
                            var key = WorkbookLogic.GetComparableMergeKey(row.Item, keyColumn);

                            // DeletedButKept is only set for rows that are neither new nor already
                            // KeptDeleted, so a row never carries both kept flags from this test.
                            if (!row.IsNew && !row.IsKeptDeleted && deletedButKeptKeys != null && deletedButKeptKeys.Contains(key))
                                currentHighlight |= MergedReportRowHighlight.DeletedButKept;

                            if (!nonBlankRowsByKey.TryGetValue(key, out var matchingRows))
                            {
                                matchingRows = new List<int>();
                                nonBlankRowsByKey[key] = matchingRows;
                            }

                            matchingRows.Add(rowIndex);
                        }

                        highlights[rowIndex] = currentHighlight;
                    }

                    // Duplicates are marked only after every row has been seen, because an earlier
                    // row cannot know about a later row with the same key. For example, keys "a1",
                    // "A1", "b" give index lists [0,1] and [2], so rows 0 and 1 get DuplicateKey
                    // and row 2 does not.
                    foreach (var duplicateKeyRows in nonBlankRowsByKey.Values.Where(v => v.Count > 1))
                    {
                        foreach (var rowIndex in duplicateKeyRows)
                            highlights[rowIndex] |= MergedReportRowHighlight.DuplicateKey;
                    }

                    return highlights;
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }
    }
}
