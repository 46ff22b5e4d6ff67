using Microsoft.AspNet.SignalR;
using AutoMapper;
using DevExpress.Spreadsheet;
using DevExpress.XtraSpreadsheet;
using DevExpress.XtraSpreadsheet.Commands;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Extensions;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using UnitsNet;
using MergedReport = RenveFen.Framework.Model.Entities.MergedReport;
using WorksheetAttachment = RenveFen.Framework.Model.Entities.WorksheetAttachment;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;

namespace RenveFen.Logic {
    public static partial class WorkbookLogic {
        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(WorkbookLogic));

        public static async Task RemoveMissingReportsPassthrough(IRenveFenDbContext db, string calculationType, int calculationID, int userID) {
            _logger.TraceEnter(nameof(RemoveMissingReportsPassthrough), traceLevel: LoggerAdapter.TraceLevel.Trace);
            try {

                var renderedWorkbook = (await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, calculationType, calculationID, userID)); //cache is expected to be up to date!
                await CleanupOrphanedReportRowsAsync(db, calculationType, calculationID, renderedWorkbook, userID);

            } catch(Exception ex) {
                _logger.TraceLeave(nameof(RemoveMissingReportsPassthrough), exception: ex, traceLevel: LoggerAdapter.TraceLevel.Trace);
                throw;
            }
            _logger.TraceLeave(nameof(RemoveMissingReportsPassthrough), traceLevel: LoggerAdapter.TraceLevel.Trace);
        }

        public static async Task RemoveMissingNamesPassthrough(IRenveFenDbContext db, string calculationType, int calculationID, int userID) {
            _logger.TraceEnter(nameof(RemoveMissingNamesPassthrough), traceLevel: LoggerAdapter.TraceLevel.Trace);
            try {

                // The attachments are tracked so that Remove on the context can delete them; the
                // deletion reaches the database at the next SaveChangesAsync.
                var attachments = DatabaseSelector.TrackWorksheetAttachmentsByCalculationTypeAndID(db, calculationType, calculationID); //tracked, as missing attachments will be removed
                var renderedWorkbook = (await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, calculationType, calculationID, userID)); //cache is expected to be up to date!
                // Without a cached workbook nothing can be compared, so nothing is removed and
                // nothing is saved.
                if (renderedWorkbook != null) {
                    var allExcelNames = renderedWorkbook.RenderedWorkbook.DefinedNames;
                    var allExcelNamesStrings = allExcelNames.Select(n => n.Name);
                    // A defined name counts as broken when its RefersTo text contains "#REF!", the
                    // marker left after the referenced range was deleted.
                    var missingNames = allExcelNames.Where(n => n.RefersTo.Contains("#REF!"));
                    var missingNamesStrings = missingNames.Select(n => n.Name);
                    // An attachment is missing when no defined name in the cached workbook has its
                    // WorksheetName. For example, with names {A, B} and attachments {A, C}, only C
                    // is picked.
                    var missingAttachments = attachments.Where(a => !allExcelNamesStrings.Contains(a.DefinedName)).ToList();
                    // Attachments whose name exists but refers to "#REF!" are added here, so this
                    // list can hold an attachment that is already in it.
                    missingAttachments.AddRange(attachments.Where(a => missingNamesStrings.Contains(a.DefinedName))); //these point at broken names
                    // The cache is saved only when something changed, so a clean workbook is never
                    // rewritten.
                    if (missingNames.Any() || missingAttachments.Count() > 0) {

                        foreach (var ma in missingAttachments) {
                            db.WorksheetAttachment.Remove(ma);
                        }

                        // ToList takes a copy of the broken names first, because removing from
                        // DefinedNames while enumerating the lazy query over it would change the
                        // source during the loop.
                        foreach (var mn in missingNames.ToList()) {
                            renderedWorkbook.RenderedWorkbook.DefinedNames.Remove(mn);
                        }

                        //now persist the cache
                        await WorkbookCacheHelper.SaveUpdatedRenderedWorkbookAsync(db, renderedWorkbook, userID);

                    }
                }



            } catch(Exception ex) {
                _logger.TraceLeave(nameof(RemoveMissingNamesPassthrough), exception: ex, traceLevel: LoggerAdapter.TraceLevel.Trace);
                throw;
            }
            _logger.TraceLeave(nameof(RemoveMissingNamesPassthrough), traceLevel: LoggerAdapter.TraceLevel.Trace);
        }

        /// <summary>
        /// Removes orphaned report rows, worksheet mappings, attachments and defined names of a calculation
        /// </summary>
        /// <param name="db"></param>
        /// <param name="calculationType"></param>
        /// <param name="calculationID"></param>
        /// <param name="userId"></param>
        /// <param name="mappingsToRemove"></param>
        /// <returns></returns>
        public static async Task RemoveReferences(IRenveFenDbContext db, string calculationType, int calculationID, int userId, List<WorksheetMapping> mappingsToRemove = null) {
            _logger.TraceEnter(nameof(RemoveReferences), traceLevel: LoggerAdapter.TraceLevel.Debug);
            try {

                // The report cleanup runs before the mapping and name cleanups. The rest of the
                // steps may change the cached workbook or the tracked rows it relies on.
                await WorkbookLogic.RemoveMissingReportsPassthrough(db, calculationType, calculationID, userId); //must be done first since it actually reads the cache
                // A null list falls back to the overload that works out the mappings to drop by
                // itself.
                if (mappingsToRemove != null) {
                    await WorkbookLogic.RemoveMissingMappingsPassthrough(db, calculationType, calculationID, userId, mappingsToRemove.ConvertAll(m => (int)m.WorksheetMappingID));
                } else {
                    await WorkbookLogic.RemoveMissingMappingsPassthrough(db, calculationType, calculationID, userId);
                }
                await WorkbookLogic.RemoveMissingNamesPassthrough(db, calculationType, calculationID, userId);

                await WorkbookLogic.RemoveMissingMergedReportClassifiersPassthrough(db, calculationType, calculationID, userId);

                // This final save commits what the passthroughs removed through the context, such
                // as the tracked attachments.
                await db.SaveChangesAsync();

            } catch(Exception ex) {
                _logger.TraceLeave(nameof(RemoveReferences), exception: ex, traceLevel: LoggerAdapter.TraceLevel.Debug);
                throw;
            }
            _logger.TraceLeave(nameof(RemoveReferences), traceLevel: LoggerAdapter.TraceLevel.Debug);
        }


        /// <summary>
        /// Selects worksheet attachments filtered by CalcID
        /// </summary>
        /// <param name="db"></param>
        /// <param name="CalcID"></param>
        /// <returns></returns>
        public static async Task<List<WorksheetAttachment>> SelectWorksheetAttachmentsByCalculationID(IRenveFenDbContext db, int CalcID) {
            _logger.TraceEnter(nameof(SelectWorksheetAttachmentsByCalculationID), traceLevel: LoggerAdapter.TraceLevel.Debug);
            List<WorksheetAttachment> result;
            try {

                result = await RenveFen.Framework.Model.DatabaseSelector.SelectWorksheetAttachmentsByCalculationID(db, CalcID);

            } catch(Exception ex) {
                _logger.TraceLeave(nameof(SelectWorksheetAttachmentsByCalculationID), exception: ex, traceLevel: LoggerAdapter.TraceLevel.Debug);
                throw;
            }
            _logger.TraceLeave(nameof(SelectWorksheetAttachmentsByCalculationID), traceLevel: LoggerAdapter.TraceLevel.Debug);
            return result;
        }

#if NOT_YET_COMPILING // written for another model: Company.ID, MergedReport.ReportID/MergeProjectTemplateID/Name/IsReadOnly/LoadedAt/SnapshotFileID, db.ActiveMergedReport/ProjectTemplate, LockInfo.ExcelFileTypeReportingPeriodAccountingPeriod, CalculationThreadsManager, GraphLogic, DatabaseManipulator exist nowhere; no caller
        /// <summary>
        /// Loads the "main report" for an MRT calculation
        /// </summary>
        /// <param name="db"></param>
        /// <param name="calculationType"></param>
        /// <param name="calculationId"></param>
        /// <param name="userId"></param>
        /// <returns>
        /// The number of allocated classifiers
        /// </returns>
        public static async Task<int> LoadMergedReportAsync(IRenveFenDbContext db, int companyId, string calculationType, int calculationId, MergedReport mr, LockInfo lockInfo, int userId) {
            _logger.TraceEnter(nameof(LoadMergedReportAsync), traceLevel: LoggerAdapter.TraceLevel.Info);
            try {

                // First throws when the company ID does not exist.
                var company = db.Company.First(c => c.ID == companyId);
                var mergedReportId = mr.ReportID;

                if (calculationType == CalculationType.MergedReportTemplate.Name) {

                    Dictionary<string, int> classifierAllocation = new Dictionary<string, int>();
                    // This loop always runs exactly once because of the break; it just scopes the
                    // query.
                    do {

                        // Each distinct classification path gets one entry, so every count ends at
                        // 1 and the result equals the number of distinct paths.
                        classifierAllocation = db.ActiveMergedReport.Where(amr => amr.MergedReportID == mergedReportId).Select(amr => amr.DstMergedRptClassificationPath).Distinct().ToDictionary(cpg2 => cpg2, cpg2 => 0);
                        foreach (var c in classifierAllocation.Keys.ToList()) {
                            classifierAllocation[c]++;
                        }
                        break;

                    } while(true);

                    // The token is cancelled either by the calculation's export lock token or when
                    // the client disconnects. OwinContextLogic.GetContext() must be available, so
                    // this path needs a live request.
                    using (var ctsDisconnect = CancellationTokenSource.CreateLinkedTokenSource(CalculationThreadsManager.GetOrCreateCancellationTokenSource(lockInfo.ExcelFileTypeReportingPeriodAccountingPeriod.ID, userId, LockType.ExportCalculationUserLockRow.Name).Token, OwinContextLogic.GetContext().Response.ClientDisconnectToken)) {
                        await GraphLogic.GetGraphGenerationInfoAsync(ctsDisconnect.Token, userId, db, company, lockInfo, null);
                    }

                    _logger.TraceLeave(nameof(LoadMergedReportAsync), traceLevel: LoggerAdapter.TraceLevel.Info);
                    return classifierAllocation.Count();

                } else {

                    var ptId = mr.MergeProjectTemplateID;
                    // First throws when the project template or its merged report template link is
                    // missing, so both must exist.
                    var ptMrt = db.ProjectTemplate.First(p => p.ID == ptId).PolicyTemplateMergedReportTemplate.First();
                    var ptMrtID = ptMrt.MergedReportTemplateID;
                    var ptName = ptMrt.MergedReportTemplate.Name;
                    var ptDateCreated = ptMrt.MergedReportTemplate.DateCreated;
                    var ptExcelFile = ptMrt.MergedReportTemplate.ExcelFileTypeReportingPeriodAccountingPeriodID;

                    // The report is detached from the project template and tied to its merged
                    // report template from now on. Read-only is set when the user lacks the
                    // ApplyChanges right.
                    mr.MergeProjectTemplateID = null;
                    mr.MergedReportTemplateID = ptMrtID;
                    mr.Name = ptName;
                    mr.ExcelFileTypeReportingPeriodAccountingPeriodID = ptExcelFile;
                    mr.IsReadOnly = !ActiveCalculationsExtensions.GetProjectTemplateCalculationRight(calculationId, userId, db).ApplyChanges;
                    await db.SaveChangesAsync();

                    Dictionary<string, int> classifierAllocation;
                    // The old classifier rows are deleted and saved before the copy is made. If
                    // the template ID and mr.ReportID were ever equal, the query below would still
                    // see the template's rows.
                    var activeClassifierRows = db.ActiveMergedReport.Where(amr => amr.MergedReportID == mr.ReportID).ToList();
                    db.ActiveMergedReport.RemoveRange(activeClassifierRows);
                    await db.SaveChangesAsync();

                    // The template's rows are grouped by classification path, and every row is
                    // copied under this report's ID.
                    var newClassifierRows = db.ActiveMergedReport.Where(amr => amr.MergedReportID == ptMrtID).GroupBy(amr => amr.DstMergedRptClassificationPath).Select(g => new {
                        CRP = g.Key,
                        Rows = g.ToList()
                    }).ToList();

                    classifierAllocation = newClassifierRows.Select(cr => cr.CRP).ToDictionary(cpg2 => cpg2, cpg2 => 0);
                    foreach (var classifierRow in newClassifierRows) {
                        foreach (var row in classifierRow.Rows) {
                            var amr = new ActiveMergedReport() {
                                MergedReportID = mr.ReportID,
                                DstMergedRptClassificationPath = classifierRow.CRP,
                                DstRow = row.DstRow
                            };
                            db.ActiveMergedReport.Add(amr);
                        }

                        // This counts once per path, not once per row. For example, 3 paths
                        // holding 7 rows give 3 entries, each set to 1.
                        classifierAllocation[classifierRow.CRP]++;

                    }

                    await db.SaveChangesAsync();

                    // The load time is stored, and any existing snapshot is deleted because it no
                    // longer matches the reloaded rows.
                    mr.LoadedAt = DateTime.Now;
                    if (mr.SnapshotFileID != null) {
                        await DatabaseManipulator.DeleteSnapshotAsync(db, mr.ReportID);
                    }
                    await db.SaveChangesAsync();

                    using (var ctsDisconnect = CancellationTokenSource.CreateLinkedTokenSource(CalculationThreadsManager.GetOrCreateCancellationTokenSource(lockInfo.ExcelFileTypeReportingPeriodAccountingPeriod.ID, userId, LockType.ExportCalculationUserLockRow.Name).Token, OwinContextLogic.GetContext().Response.ClientDisconnectToken)) {
                        await GraphLogic.GetGraphGenerationInfoAsync(ctsDisconnect.Token, userId, db, company, lockInfo, null);
                    }

                    _logger.TraceLeave(nameof(LoadMergedReportAsync), traceLevel: LoggerAdapter.TraceLevel.Info);
                    return classifierAllocation.Count();

                }
            } catch(Exception ex) {
                _logger.TraceLeave(nameof(LoadMergedReportAsync), exception: ex, traceLevel: LoggerAdapter.TraceLevel.Info);
                throw;
            }
        }
#endif
    }
}
