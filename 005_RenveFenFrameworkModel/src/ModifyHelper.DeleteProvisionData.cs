using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model;

/// <summary>
/// Helper methods for adding and removing entities
/// </summary>
public static partial class ModifyHelper
{
#if OTHER_VERSION // other version of DeleteWorkbookByCalculationId (its body is written for the other entity set); the copy built is the one in ModifyHelper.WorkbookCleanup.cs
    /// <summary>
    /// Deletes the workbook(s) identified by the given arguments.
    /// </summary>
    public static async Task DeleteWorkbookByCalculationId(this IRenveFenDbContext db, int calculationId, string calculationType, int userId)
    {
        // Traces the call with its arguments so a failed rerun can be matched to the calculation,
        // type and user it was for.
        using var trace = ModifyHelperTracer.TraceWithObjectState($"{nameof(DeleteWorkbookByCalculationId)}({nameof(IRenveFenDbContext)}, {nameof(Int32)}, {nameof(String)}, {nameof(Int32)})", new { db, calculationId, calculationType, userId });

        var entitiesToDelete = new List<Workbook>();

        int customFormDefId = TBase.CustomFormDefID();
        // The calculation detail is matched on calculation id, type and user together, so the same
        // calculation id under another user or type is not touched.
        var self = await db.CalculationDetail.FirstOrDefaultAsync(cd => cd.CalculationID == calculationId && cd.CalculationType == calculationType && cd.UserID == userId);
        var selfWorkbook = await db.Workbook.FirstOrDefaultAsync(wb => wb.WorkbookID == self.WorkbookID);
        selfWorkbook.ModifiedDate = db.GetDate();

        // Each calculation type owns different dependent rows, so the cleanup is split by the type
        // string.
        if (calculationType == EPrimaryCommand.QUE.ToString())
        {
            var costMaps = await db.QuestionCostMap.Where(qcm => qcm.QuestionnaireCalculationID == calculationId).ToListAsync();
            var costMapIds = costMaps.Select(qcm => qcm.CostMapID);
            var calcCompanies = await db.CompanyCalculationDetail
                .Where(ccd => ccd.CalculationDetailID == self.CalculationDetailID)
                .ToListAsync();

            // Only company details tied to one of this questionnaire's cost maps are removed;
            // other company details on the same calculation detail stay.
            foreach (var calqcm in costMaps)
            {
                var comp = calcCompanies.FirstOrDefault(cal => cal.QuestionCostMapID == calqcm.CostMapID);

                if (comp != null)
                {
                    db.CompanyCalculationDetail.Remove(comp);
                }
            }

            db.QuestionCostMap.RemoveRange(costMaps);

            // A link can refer to this calculation by its detail id or by the calculation id, on
            // either the caller or callee side, or through one of the removed cost maps, so all
            // five forms are matched.
            var linksToRemove = await db.CalculationLink
                .Where(cl => cl.Caller_CalculationDetailID == self.CalculationDetailID
                    || cl.Caller_CalculationDetailID == calculationId
                    || cl.Callee_CalculationDetailID == self.CalculationDetailID
                    || cl.Callee_CalculationDetailID == calculationId
                    || (cl.LinkQuestionCostMapID.HasValue && costMapIds.Contains(cl.LinkQuestionCostMapID.Value)))
                .ToListAsync();
            // Links without a callee workbook are skipped. This is a deferred query over the
            // loaded list.
            var linksToRemoveWorkbookIds = linksToRemove.Where(cl => cl.Callee_WorkbookID.HasValue).Select(cl => cl.Callee_WorkbookID.Value);

            // Only callee workbooks of the calculation-link questionnaire type are collected;
            // other workbook types reached by a link are kept.
            var workbooksWithCalcLinks = await db.Workbook
                .Where(wb => linksToRemoveWorkbookIds.Contains(wb.WorkbookID) && wb.WorkbookTypeID == (int)EWorkbookType.CALCULATION_LINK_QUESTIONNAIRE)
                .ToListAsync();

            entitiesToDelete.AddRange(workbooksWithCalcLinks);

            foreach (var link in linksToRemove)
            {
                // A link found by more than one condition or by an earlier step may already be
                // marked deleted; those are left alone.
                if (db.GetState(link) != EntityState.Deleted)
                {
                    db.CalculationLink.Remove(link);
                }
            }

            // File records are read before the workbook cleanup, because that cleanup removes the
            // pages and attachments they are found through.
            var localFileInfoRecords = await GetLocalFileInfoForWorkbook(db, self.WorkbookID);
            await CleanUpFullWorkbook(db, self.WorkbookID);

            await CleanupUnusedWorkbookAttachmentsNew(db);

            // This bulk delete runs at once against the database and does not wait for
            // SaveChanges.
            await db.FileTransferInfo.Where(fti => localFileInfoRecords.Select(lf => lf.FileTransferInfoID).Contains(fti.FileTransferInfoID)).DeleteAsync();

            db.Workbook.Remove(selfWorkbook);

            var documentRequest = await db.DocumentRequest.FirstOrDefaultAsync(dr => dr.QuestionnaireCalculationID == calculationId);

            if (documentRequest != null)
            {
                selfWorkbook.DocumentRequestID = null;
                // This bulk update also runs at once, so answers lose their document request
                // before the linked workbook is deleted.
                db.QuestionnaireAnswer.
                    Where(qa => qa.DocumentRequestID == documentRequest.DocumentRequestID).
                    Update(qa => new QuestionnaireAnswer
                    {
                        DocumentRequestID = null
                    });

                await DeleteLinkedWorkbook(db, documentRequest);
            }

            // closing work items when re-running
            await db.DatabaseContext.Work.UpdateAsync(w => w.QuestionnaireCalculationID == calculationId && w.WorkStatus != EWorkStatus.CANCELLED.ToString(), w => new Work
            {
                WorkStatus = EWorkStatus.COMPLETED.ToString(),
                WorkContext = null,
                LockedDateTime = null,
                StartedDate = null,
                QuestionnaireCalculationID = null,
            });

            // Sets the calculation back to initialised so the rerun starts from a clean state.
            await CalculationDependencyManager.CalculationChanged(db, calculationId, CommandStatus.INITIALISED, QueryLog: trace.Context);
        }
        else if (calculationType == EPrimaryCommand.PRO.ToString())
        {
            // This query is not loaded yet; it runs when the loop below enumerates it, after the
            // file cleanup.
            var linksToRemove = db.CalculationLink.Where(cl => cl.Caller_CalculationDetailID == self.CalculationDetailID
                || cl.Caller_CalculationDetailID == calculationId
                || cl.Callee_CalculationDetailID == self.CalculationDetailID
                || cl.Callee_CalculationDetailID == calculationId);

            // ToList takes the file records now, before the cleanup below deletes the rows they
            // are found through.
            var localFileInfoRecords = (await GetLocalFileInfoForWorkbook(db, self.WorkbookID)).ToList();

            await CleanUpFullWorkbook(db, self.WorkbookID);
            await CleanupUnusedWorkbookAttachmentsNew(db);

            // Removes the transfer records captured above; runs at once, outside SaveChanges.
            await db.FileTransferInfo.Where(fti => localFileInfoRecords.Select(lf => lf.FileTransferInfoID).Contains(fti.FileTransferInfoID)).DeleteAsync();

            foreach (var link in linksToRemove)
            {
                if (db.GetState(link) != EntityState.Deleted)
                {
                    db.CalculationLink.Remove(link);
                }
            }

            await ClearTaxAccountingFormWBBeforegeneratingNew(db, calculationId, calculationType);

            // The stored procedures run directly on the database, so the rows they delete are gone
            // even if SaveChanges later fails.
            await db.Database.ExecuteSqlCommandAsync("dbo.h_ProvisionWPFieldValue_d @CalculationID, @ProvType", new[] { new SqlParameter("CalculationID", calculationId), new SqlParameter("ProvType", ProvisionType.WhtPro.ToString()) });
            await db.Database.ExecuteSqlCommandAsync("dbo.h_WPTaxCluster_d @CalculationID", new SqlParameter("CalculationID", calculationId));

            // Workpapers are kept but reset to a placeholder name and empty text, then filled
            // again by GenerateWpData below.
            await db.Workpaper.Where(wp => wp.CalculationID == calculationId).UpdateAsync(wp => new { Name = "--", HTMLText = (string)null, ModifiedDate = DateTime.Now, }).OtherWise(db.CommitChanges);
            await db.GenerateWpData(calculationId, CompanyCalculationType.PROVISION);

            await CalculationDependencyManager.CalculationChanged(db, calculationId, CommandStatus.INITIALISED, QueryLog: trace.Context);
        }
        else if (calculationType == EPrimaryCommand.PBC.ToString())
        {
            await ClearTaxAccountingFormWBBeforegeneratingNew(db, calculationId, calculationType);

            await db.Database.ExecuteSqlCommandAsync("dbo.h_ProvisionWPFieldValue_d @CalculationID, @ProvType", new[] { new SqlParameter("CalculationID", calculationId), new SqlParameter("ProvType", ProvisionType.WhtPro.ToString()) });
            await db.Database.ExecuteSqlCommandAsync("dbo.h_WPTaxCluster_d @CalculationID", new SqlParameter("CalculationID", calculationId));

            await db.Workpaper.Where(wp => wp.CalculationID == calculationId).UpdateAsync(wp => new { Name = "--", HTMLText = (string)null, ModifiedDate = DateTime.Now, }).OtherWise(db.CommitChanges);
            await db.GenerateWpData(calculationId, CompanyCalculationType.PBC);

            await CalculationDependencyManager.CalculationChanged(db, calculationId, CommandStatus.INITIALISED, QueryLog: trace.Context);
        }
        else if (calculationType == EPrimaryCommand.WHT.ToString())
        {
            // For withholding every company detail on this calculation detail is removed, not only
            // those tied to a cost map.
            var linkedCalcCompanies = await db.CompanyCalculationDetail
                .Where(ccd => ccd.CalculationDetailID == self.CalculationDetailID)
                .ToListAsync();

            foreach (var comp in linkedCalcCompanies)
            {
                db.CompanyCalculationDetail.Remove(comp);
            }

            var calculationLinks = await db.CalculationLink
                .Where(cl => cl.Caller_CalculationDetailID == self.CalculationDetailID
                    || cl.Caller_CalculationDetailID == calculationId
                    || cl.Callee_CalculationDetailID == self.CalculationDetailID
                    || cl.Callee_CalculationDetailID == calculationId)
                .ToListAsync();

            var linkWorkbooks = await db.Workbook.Where(wb => wb.WorkbookID == selfWorkbook.LinkWorkbookID).ToListAsync();
            var linksToRemoveWorkbookIds = calculationLinks.Where(cl => cl.Callee_WorkbookID.HasValue).Select(cl => cl.Callee_WorkbookID.Value);

            foreach (var link in calculationLinks)
            {
                if (db.GetState(link) != EntityState.Deleted)
                {
                    db.CalculationLink.Remove(link);
                }
            }

            // Attachments are read before the unused-attachment cleanup runs, so their transfer
            // ids are still known.
            var localFileInfoRecords = (await DatabaseSelector.GetAttachmentsByWorkbookId(db, self.WorkbookID)).ToList();

            await CleanupUnusedWorkbookAttachmentsNew(db);

            await db.FileTransferInfo.Where(fti => localFileInfoRecords.Select(lf => lf.FileTransferInfoID).Contains(fti.FileTransferInfoID)).DeleteAsync();

            // With linked company details the linked workbook path handles deletion; otherwise
            // only this calculation's workbook is removed.
            if (linkedCalcCompanies.Any())
            {
                await DeleteLinkedWorkbook(db, self);
            }
            else
            {
                db.Workbook.Remove(selfWorkbook);
            }

            // closing work items when re-running
            await db.DatabaseContext.Work.UpdateAsync(w => w.WithholdingCalculationID == calculationId && w.WorkStatus != EWorkStatus.CANCELLED.ToString(), w => new Work
            {
                WorkStatus = EWorkStatus.COMPLETED.ToString(),
                WorkContext = null,
                LockedDateTime = null,
                StartedDate = null,
                QuestionnaireCalculationID = null,
            });

            await CalculationDependencyManager.CalculationChanged(db, calculationId, CommandStatus.INITIALISED, QueryLog: trace.Context);
        }
        else if (calculationType == EPrimaryCommand.TAX.ToString())
        {
            var linkedCalcCompanies = await db.CompanyCalculationDetail
                .Where(ccd => ccd.CalculationDetailID == self.CalculationDetailID)
                .ToListAsync();

            foreach (var comp in linkedCalcCompanies)
            {
                db.CompanyCalculationDetail.Remove(comp);
            }

            // For tax, links are matched only on the calculation detail id, on either side.
            var calculationLinks = await db.CalculationLink
                .Where(cl => cl.Caller_CalculationDetailID == self.CalculationDetailID || cl.Callee_CalculationDetailID == self.CalculationDetailID)
                .ToListAsync();

            // Tax determination forms referenced by these links are removed with them.
            var tdfIds = calculationLinks.Where(l => l.TaxDeterminationFormID.HasValue).Select(l => l.TaxDeterminationFormID.Value).ToList();
            var tdfs = db.TaxDeterminationForm.Where(tdf => tdfIds.Contains(tdf.TaxDeterminationFormID));

            db.TaxDeterminationForm.RemoveRange(tdfs);

            foreach (var link in calculationLinks)
            {
                if (db.GetState(link) != EntityState.Deleted)
                {
                    db.CalculationLink.Remove(link);
                }
            }

            // The derived workbook of each linked company is collected along with this
            // calculation's own workbook.
            if (linkedCalcCompanies.Count != 0)
            {
                foreach (var comp in linkedCalcCompanies)
                {
                    Workbook linkedWorkbook = await db.Workbook.FirstOrDefaultAsync(wb => wb.WorkbookID == comp.DerivedWorkbookID);
                    entitiesToDelete.Add(linkedWorkbook);
                }
            }

            entitiesToDelete.Add(selfWorkbook);

            await DeleteLinkedWorkbook(db, self);
            db.Workbook.Remove(selfWorkbook);

            await CalculationDependencyManager.CalculationChanged(db, calculationId, CommandStatus.INITIALISED, QueryLog: trace.Context);
        }

        // Commits the tracked removals and updates. The bulk deletes, bulk updates and stored
        // procedures above have already run on their own.
        db.SaveChanges();
    }
#endif

#if OTHER_VERSION // other version of CleanUpFullWorkbook (its body is written for the other entity set); the copy built is the one in ModifyHelper.WorkbookCleanup.cs
    /// <summary>
    /// Deletes a workbook with its tables, answers not tied to a page, attachments, file transfers,
    /// interview comments and pages. The workbook row itself is only marked for removal and goes
    /// with the next SaveChanges.
    /// </summary>
    public static async Task CleanUpFullWorkbook(this IRenveFenDbContext db, int workbookId)
    {
        using var trace = ModifyHelperTracer.TraceWithObjectState($"{nameof(CleanUpFullWorkbook)}({nameof(IRenveFenDbContext)}, {nameof(Int32)})", new { db, workbookId });

        await db.WorkbookTable.Where(wt => wt.WorkbookID == workbookId).DeleteAsync();

        int rowStatus = (int)ERowStatus.Active;
        // Only active answers without a page are deleted here; answers on pages are not selected.
        var qans = await db.QuestionnaireAnswer.Where(q => q.WorkbookPageID == null && q.RowStatus == rowStatus && q.WorkbookID == workbookId).ToListAsync();

        if (qans.Count != 0)
        {
            await qans.DeleteAllAsync();
        }

        // A separate context is used for the batched SQL, so these deletes run on their own
        // connection, not with the caller's pending changes.
        using (var dbDiscovery = _discovery.GetNewDbContext())
        {
            // Ids are sent in batches of up to 500000 per statement to keep each IN list bounded.
            await ScriptHelper.ExecInBatchesAsync(dbDiscovery, "DELETE FROM dbo.Attachment WHERE AttachmentID IN ({0})",
                dbDiscovery.Attachment.Where(f => f.WorkbookID == workbookId && f.PageID == null).Select(f => f.AttachmentID).ToDelimitedListString(),
                500000,
                logEvent: dbDiscovery.LogEvent);

            var workbookIds = dbDiscovery.Attachment.Where(a => a.WorkbookID == workbookId).Select(a => a.WorkbookID);
            var pageIds = dbDiscovery.Attachment.Where(a => a.WorkbookID == workbookId && a.PageID != null).Select(a => a.PageID);

            await ScriptHelper.ExecInBatchesAsync(dbDiscovery, "DELETE FROM dbo.FileTransferInfo WHERE FileTransferInfoID IN ({0})",
                dbDiscovery.LocalFileInfo.Where(lfi => workbookIds.Contains(lfi.WorkbookID) || pageIds.Contains(lfi.PageID))
                .Select(lfi => lfi.FileID).ToDelimitedListString(),
                500000,
                logEvent: dbDiscovery.LogEvent);
        }

        // Comments and pages are deleted before the workbook row is marked for removal.
        await db.InterviewComment.Where(wt => wt.WorkbookID == workbookId).DeleteAsync();

        await db.WorkbookPage.Where(wp => wp.WorkbookID == workbookId).DeleteAsync();
        db.Workbook.Remove(db.Workbook.Find(workbookId));
    }
#endif

#if OTHER_VERSION // other version of CleanupUnusedWorkbookAttachmentsNew (its body is written for the other entity set); the copy built is the one in ModifyHelper.WorkbookCleanup.cs
    /// <summary>
    /// Works on all attachments in the database, not one workbook: any attachment no questionnaire
    /// answer refers to is deleted.
    /// </summary>
    public static async Task CleanupUnusedWorkbookAttachmentsNew(this IRenveFenDbContext db)
    {
        using var trace = ModifyHelperTracer.TraceWithObjectState($"{nameof(CleanupUnusedWorkbookAttachmentsNew)}({nameof(IRenveFenDbContext)})", new { db });

        var sqlQans = $@"
        DECLARE @attachmentIdsToDelete TABLE(AttachmentID INT);

        INSERT INTO @attachmentIdsToDelete (AttachmentID)
        SELECT f.AttachmentID
            FROM dbo.Attachment f
            LEFT OUTER JOIN dbo.QuestionnaireAnswer qa ON qa.AttachmentID = f.AttachmentID
            WHERE qa.QuestionnaireAnswerID IS NULL;

        DELETE FROM dbo.Attachment WHERE AttachmentID IN (SELECT AttachmentID FROM @attachmentIdsToDelete);
        ";

        // Runs directly through the discovery context; nothing here waits for SaveChanges.
        await _discovery.ExecuteSqlAsync(sqlQans, new { });

        int rowStatus = (int)ERowStatus.Active;

        // Gathers the transfer ids of attachments and local files belonging to answers that are
        // not active, then deletes local file info and transfer records as the statements below
        // select them.
        var deletedAttachmentsSql =
        @"DECLARE @deletedAttachmentsDeltas TABLE(FileTransferInfoID INT);

        INSERT INTO @deletedAttachmentsDeltas(FileTransferInfoID)
        SELECT fti.FileTransferInfoID
            FROM dbo.QuestionnaireAnswer qa
                INNER JOIN dbo.Attachment a ON a.AttachmentID = qa.AttachmentID
                INNER JOIN dbo.FileTransferInfo fti ON a.FileTransferInfoID = fti.FileTransferInfoID
                WHERE qa.RowStatus <> @rowStatus;

        INSERT INTO @deletedAttachmentsDeltas(FileTransferInfoID)
        SELECT fti.FileTransferInfoID
            FROM dbo.QuestionnaireAnswer qa
                INNER JOIN dbo.LocalFileInfo lfi ON lfi.QuestionnaireAnswerID = qa.QuestionnaireAnswerID
                INNER JOIN dbo.FileTransferInfo fti ON lfi.FileID = fti.FileTransferInfoID
                WHERE qa.RowStatus <> @rowStatus;
    
        DELETE FROM dbo.LocalFileInfo
            WHERE LocalFileInfoID IN
                (SELECT lfi.LocalFileInfoID
                FROM dbo.QuestionnaireAnswer qa
                INNER JOIN dbo.LocalFileInfo lfi ON lfi.QuestionnaireAnswerID = qa.QuestionnaireAnswerID
                WHERE qa.RowStatus <> @rowStatus);

        DELETE FROM dbo.FileTransferInfo
            WHERE FileTransferInfoID IN 
                (SELECT fti.FileTransferInfoID
                FROM dbo.FileTransferInfo fti
                INNER JOIN @deletedAttachmentsDeltas d ON d.FileTransferInfoID = fti.FileTransferInfoID);
        ";

        // Row status is passed as a parameter so the SQL compares against the same active value as
        // the code.
        await _discovery.ExecuteSqlAsync(deletedAttachmentsSql, new { rowStatus });
    }
#endif

    #region ProvisionCalculation generation & WP related

    /// <summary>
    /// Removes all provision years belonging to the provided company
    /// </summary>
    public static void DeleteProvTaxYearsByCompany(this IRenveFenDbContext db, int companyId)
    {
        // Removal goes through the shared helper with the set the rows belong to; nothing is saved
        // here.
        RemoveRange(db, db.ProvTaxYear.Where(pty => pty.CompanyID == companyId), db.ProvTaxYear);
    }

    /// <summary>
    /// Removes all provision periods belonging to provision years with the provided company
    /// </summary>
    public static void DeleteProvTaxPeriodsByCompany(this IRenveFenDbContext db, int companyId)
    {
        // Periods carry no company id, so they are found through their provision year.
        RemoveRange(db, (from ptp in db.ProvTaxPeriod
         join pty in db.ProvTaxYear on ptp.ProvTaxYearID equals pty.ProvTaxYearID
         where pty.CompanyID == companyId
         select ptp), db.ProvTaxPeriod);
    }

    /// <summary>
    /// Removes all prov header values for a prov header by provision estimation type
    /// </summary>
    public static int DeleteProvHeaderValuesForProvHeaderByEstimationType(this IRenveFenDbContext db, int provHeaderId, int provEstimationTypeId)
    {
        // Returns how many header values were removed for this header and estimation type.
        int count = RemoveRangeAndCount(db, db.ProvHeaderValue.Where(v => v.ProvHeaderID == provHeaderId && v.ProvEstimationTypeID == provEstimationTypeId), db.ProvHeaderValue);

        return count;
    }

    /// <summary>
    /// Assigns sequence values to a list of provision header columns.
    /// </summary>
    public static void SequenceProvHeaderCols(this IRenveFenDbContext db, List<ProvHeaderCol> provHeaderCols)
    {
        // Sequences are 1-based and follow list order, so the caller's list order becomes the
        // column order. An empty list changes nothing.
        for (int i = 0; i < provHeaderCols.Count; i++)
        {
            // Each column is taken as tracked by id, so the new sequence is written on save.
            db.TrackProvHeaderCol(provHeaderCols[i].ProvHeaderColID).Sequence = i + 1;
        }

        // Saves at once, unlike the delete helpers in this region.
        db.SaveChanges();
    }

    /// <summary>
    /// Removes all prov header column values for a prov header by provision estimation type
    /// </summary>
    public static int DeleteProvHeaderColValuesForProvHeaderByEstimationType(
        this IRenveFenDbContext db,
        int provHeaderID,
        int provEstimationTypeID)
    {
        // Column values carry no header id, so they are matched through their column's header.
        int count = RemoveRangeAndCount(db, (from v in db.ProvHeaderColValue
                     join c in db.ProvHeaderCol
                     on v.ProvHeaderColID equals c.ProvHeaderColID
                     where c.ProvHeaderID == provHeaderID && v.ProvEstimationTypeID == provEstimationTypeID
                     select v), db.ProvHeaderColValue);

        return count;
    }

    /// <summary>
    /// Removes all CTC items for a prov header by provision estimation type
    /// </summary>
    public static int DeleteProvCTCItemsForProvHeaderByEstimationType(this IRenveFenDbContext db, int provHeaderID, int provEstimationTypeID)
    {
        // Returns the count of CTC items removed for this header and estimation type.
        int count = RemoveRangeAndCount(db, db.ProvCTCItem.Where(i => i.ProvHeaderID == provHeaderID && i.ProvEstimationTypeID == provEstimationTypeID), db.ProvCTCItem);

        return count;
    }

    /// <summary>
    /// Removes all CTC item line modes for a prov header by provision estimation type
    /// </summary>
    public static int DeleteProvCTCLineModesForProvHeaderByEstimationType(this IRenveFenDbContext db, int provHeaderID, int provEstimationTypeID)
    {
        // Returns the count of CTC line modes removed for this header and estimation type.
        int count = RemoveRangeAndCount(db, db.ProvCTCLineMode.Where(lm => lm.ProvHeaderID == provHeaderID && lm.ProvEstimationTypeID == provEstimationTypeID), db.ProvCTCLineMode);

        return count;
    }

    #endregion
}
