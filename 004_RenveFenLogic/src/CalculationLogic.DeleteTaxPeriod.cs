/*
 * Deletes one tax period and everything recorded under it, then the workbook rendered for it, and
 * finally its tax year if no other period is left in that year. It works in a fixed order,
 * reporting progress through a wait-operation channel between groups of deletes. Each group
 * removes the rows that reach the period through a chain of navigations before the rows those
 * chains pass through, ending with the parent itself. Ids needed later (the workbook id and the
 * tax year id) are read before any row is removed. Only the final save and the tax-year cleanup
 * turn failures into a false result.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using AutoMapper;
using Serilog;
using RenveFen.Framework;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using System.Data.Entity.Validation;
using RenveFen.Tracer;
using RenveFen.Utilities.WaitOperations;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {

        /// <summary>
        /// Returns true when the final save and the optional tax-year removal succeed, and false if
        /// either throws. Exceptions raised earlier, such as a missing tax period or a failed
        /// delete, are not caught here and reach the caller.
        /// </summary>
        public static async Task<bool> DeleteTaxPeriod(IRenveFenDbContext db, int taxPeriodId)
        {
            // Progress messages for the whole run go through this channel. The task it tracks is
            // cleared only at the end, after the try/catch.
            var updateChannel = WaitOperationUpdateChannel.GetWaitOperationUpdateChannel();

            // The second argument, 66, is the same value passed with the final "Comments" update,
            // so the step numbers sent in between count towards it.
            var updateTask = WaitOperationUpdateChannel.CreateMeasuredTask("Cleaning...", 66);
            await updateChannel.SendUpdateAsync(updateTask);

            // The workbook is looked up by calculation type "TP" and the tax period id before
            // anything is deleted. Its id is kept in a local for the workbook steps after the tax
            // period row is gone. If this returns null, reading WorkbookId throws outside the try
            // block.
            var renderedWorkbook =
                await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "TP", taxPeriodId, 0);
            // WorksheetMapping rows are keyed by CalculationID, and for a tax period that id is
            // the tax period id itself.
            var calculationId = taxPeriodId;
            var workbookIdToDelete = renderedWorkbook.WorkbookId;

            // Writes any changes already tracked by the context before the query-based deletes
            // start.
            await db.SaveChangesAsync();

            // Single throws when no tax period has this id, and the exception is not caught. The
            // tax year id is read now because the TaxPeriod row is deleted further down, and the
            // year check at the end needs it.
            var taxPeriod = db.TaxPeriod.Single(x => x.TaxPeriodID == taxPeriodId);
            var taxYearId = taxPeriod.TaxYearID;

            await updateChannel.SendUpdateAsync(updateTask.UpdateTask("Deleting..: CalcComment,TaxPeriodID...", 0));
            // Comments attached straight to the tax period. Comments reached through a CalcHeader
            // are removed separately below.
            await
                db.CalcComment.Where(x => x.TaxPeriodId == taxPeriodId)
                    .DeleteFromQueryAsync();

            await updateChannel.SendUpdateAsync(updateTask.UpdateTask("Deleting..: ControlledForeignCompanyCalculation,CalculationCalcHeaderId...", 1));
            // ControlledForeignCompanyCalculation links to a CalcHeader through two navigations,
            // so it is deleted twice. The first pass filters on CalculationCalcHeader and the
            // second on CtcCalcHeader, which clears rows tied to the period through either one.
            await
                db.ControlledForeignCompanyCalculation.Where(
                    x => x.CalculationCalcHeader.TaxPeriodId == taxPeriodId)
                    .DeleteFromQueryAsync();

            await updateChannel.SendUpdateAsync(updateTask.UpdateTask("Deleting..: ControlledForeignCompanyCalculation,CtcCalcHeaderId...", 2));
            await
                db.ControlledForeignCompanyCalculation.Where(
                    x => x.CtcCalcHeader.TaxPeriodId == taxPeriodId)
                    .DeleteFromQueryAsync();

            await updateChannel.SendUpdateAsync(updateTask.UpdateTask("Deleting..: CalcComment,CalcHeaderId...", 3));
            await
                db.CalcComment.Where(
                    x => x.CalcHeader.TaxPeriodId == taxPeriodId)
                    .DeleteFromQueryAsync();

            await updateChannel.SendUpdateAsync(updateTask.UpdateTask("Deleting..: CalcDocument,CalcHeaderId...", 4));
            // Items are deleted before their CalcDocument because their filter goes through
            // CalcDocument to reach the CalcHeader. If the documents went first, these items would
            // no longer match the filter.
            await
                db.CalcDocumentItem.Where(
                    x => x.CalcDocument.CalcHeader.TaxPeriodId == taxPeriodId)
                    .DeleteFromQueryAsync();

            await
                db.CalcDocument.Where(
                    x => x.CalcHeader.TaxPeriodId == taxPeriodId)
                    .DeleteFromQueryAsync();

            await updateChannel.SendUpdateAsync(updateTask.UpdateTask("Deleting..: CalcReviewComment,CalcHeaderId...", 6));
            // Same order as the documents above: review comment items first, then the review
            // comments whose CalcHeader they navigate through.
            await
                db.CalcReviewCommentItem.Where(
                    x => x.CalcReviewComment.CalcHeader.TaxPeriodId == taxPeriodId)
                    .DeleteFromQueryAsync();

            await
                db.CalcReviewComment.Where(
                    x => x.CalcHeader.TaxPeriodId == taxPeriodId)
                    .DeleteFromQueryAsync();

            await updateChannel.SendUpdateAsync(updateTask.UpdateTask("Deleting..: CalculationStateHistory,CalcHeaderID...", 9));
            await
                db.CalculationStateHistory.Where(
                    x => x.CalcHeader.TaxPeriodId == taxPeriodId)
                    .DeleteFromQueryAsync();

            await updateChannel.SendUpdateAsync(updateTask.UpdateTask("Deleting..: CTCItem,CalcHeaderID...", 10));
            // DISBS blocklevel
            await
                db.DISBSMapping.Where(
                    x => x.CTCItem_CTCItemID.CalcHeader.TaxPeriodId == taxPeriodId)
                    .DeleteFromQueryAsync();

            await
                db.DISBSMapping.Where(
                    x => x.PreviousCTCItem.CalcHeader.TaxPeriodId == taxPeriodId)
                    .DeleteFromQueryAsync();

            // DT blocklevel

            await
                db.DTCMapping.Where(
                    x => x.CTCItem.CalcHeader.TaxPeriodId == taxPeriodId)
                    .DeleteFromQueryAsync();

            // CTCItem goes only after every mapping that reaches it: both DISBSMapping passes and
            // the DTCMapping rows filtered through CTCItem.
            await
                db.CTCItem.Where(
                    x => x.CalcHeader.TaxPeriodId == taxPeriodId)
                    .DeleteFromQueryAsync();

            await updateChannel.SendUpdateAsync(updateTask.UpdateTask("Deleting..: DTCItem,CalcHeaderID...", 14));
            // The DTC item group follows the same pattern as the CTC items. DDTMapping is cleared
            // through both DTCItem_DTCItemID and PreviousDTCItem, then history and mappings, then
            // the items themselves.
            await
                db.DDTMapping.Where(
                    x => x.DTCItem_DTCItemID.CalcHeader.TaxPeriodId == taxPeriodId)
                    .DeleteFromQueryAsync();

            await
                db.DDTMapping.Where(
                    x => x.PreviousDTCItem.CalcHeader.TaxPeriodId == taxPeriodId)
                    .DeleteFromQueryAsync();

            await
                db.DTCHistory.Where(
                    x => x.DTCItem.CalcHeader.TaxPeriodId == taxPeriodId)
                    .DeleteFromQueryAsync();

            await
                db.DTCMapping.Where(
                    x => x.DTCItem.CalcHeader.TaxPeriodId == taxPeriodId)
                    .DeleteFromQueryAsync();

            await
                db.DTCItem.Where(
                    x => x.CalcHeader.TaxPeriodId == taxPeriodId)
                    .DeleteFromQueryAsync();

            await updateChannel.SendUpdateAsync(updateTask.UpdateTask("Deleting..: DTCMapping,CalcHeaderID...", 19));
            // Removes the DTCMapping rows tied to a CalcHeader directly, as opposed to those
            // reached through a CTC or DTC item and already removed above.
            await
                db.DTCMapping.Where(
                    x => x.CalcHeader.TaxPeriodId == taxPeriodId)
                    .DeleteFromQueryAsync();

            await updateChannel.SendUpdateAsync(updateTask.UpdateTask("Deleting..: DTFCA,CalcHeaderID...", 20));
            await
                db.DTFCA.Where(
                    x => x.CalcHeader.TaxPeriodId == taxPeriodId)
                    .DeleteFromQueryAsync();

            await updateChannel.SendUpdateAsync(updateTask.UpdateTask("Deleting..: FixedRebate,CalcHeaderID...", 21));
            await
                db.FixedRebate.Where(
                    x => x.CalcHeader.TaxPeriodId == taxPeriodId)
                    .DeleteFromQueryAsync();

            //(Rebate entities)
            await updateChannel.SendUpdateAsync(updateTask.UpdateTask("Deleting..: RTCHeader,CalcHeaderID...", 22));
            // Rebate items first, because their filter reaches the CalcHeader through RTCHeader.
            await
                db.RTCItem.Where(
                    x => x.RTCHeader.CalcHeader.TaxPeriodId == taxPeriodId)
                    .DeleteFromQueryAsync();

            await
                db.RTCHeader.Where(
                    x => x.CalcHeader.TaxPeriodId == taxPeriodId)
                    .DeleteFromQueryAsync();

            await updateChannel.SendUpdateAsync(updateTask.UpdateTask("Deleting..: TaxJournalHeader,CalcHeaderID...", 24));
            // Journal items first, because their filter reaches the CalcHeader through
            // TaxJournalHeader.
            await
                db.TaxJournalItem.Where(
                    x => x.TaxJournalHeader.CalcHeader.TaxPeriodId == taxPeriodId)
                    .DeleteFromQueryAsync();

            await
                db.TaxJournalHeader.Where(
                    x => x.CalcHeader.TaxPeriodId == taxPeriodId)
                    .DeleteFromQueryAsync();

            await updateChannel.SendUpdateAsync(updateTask.UpdateTask("Deleting..: CalcHeader,TaxPeriodID...", 1));
            // Every delete above filters on CalcHeader.TaxPeriodId, so the CalcHeader rows have to
            // stay until all of those have run. Deleting them earlier would leave their children
            // unmatched by any filter.
            await
                db.CalcHeader.Where(
                    x => x.TaxPeriodId == taxPeriodId)
                    .DeleteFromQueryAsync();

            await updateChannel.SendUpdateAsync(updateTask.UpdateTask("Deleting..: CalcReviewComment,TaxPeriodID...", 27));
            // Picks up review comments that carry the tax period id themselves. Those reached
            // through a CalcHeader were removed earlier.
            await
                db.CalcReviewCommentItem.Where(
                    x => x.CalcReviewComment.TaxPeriodId == taxPeriodId)
                    .DeleteFromQueryAsync();

            await
                db.CalcReviewComment.Where(
                    x => x.TaxPeriodId == taxPeriodId)
                    .DeleteFromQueryAsync();

            await updateChannel.SendUpdateAsync(updateTask.UpdateTask("Deleting..: CBC,TaxPeriodID...", 30));
            // CBC and CICRate rows hold the tax period id directly and have no children deleted
            // here, so each needs only one pass.
            await
                db.CBC.Where(
                    x => x.TaxPeriodID == taxPeriodId)
                    .DeleteFromQueryAsync();

            await updateChannel.SendUpdateAsync(updateTask.UpdateTask("Deleting..: CICRate,TaxPeriodID...", 31));
            await
                db.CICRate.Where(
                    x => x.TaxPeriodID == taxPeriodId)
                    .DeleteFromQueryAsync();

            await updateChannel.SendUpdateAsync(updateTask.UpdateTask("Deleting..: DDTHeader,TaxPeriodID...", 32));
            // The DDT group runs from the leaves up to DDTHeader. Mappings and GLR mappings
            // reached through DDTItem go first, then mappings and group mappings on the view, then
            // items, views and headers. Each filter needs the rows it navigates through to still
            // exist.
            await
                db.DDTMapping.Where(
                    x => x.DDTItem.DDTView.DDTHeader.TaxPeriodID == taxPeriodId)
                    .DeleteFromQueryAsync();

            await
                db.GLRMapping.Where(
                    x => x.DDTItem.DDTView.DDTHeader.TaxPeriodID == taxPeriodId)
                    .DeleteFromQueryAsync();

            await
                db.DDTMapping.Where(
                    x => x.DDTView.DDTHeader.TaxPeriodID == taxPeriodId)
                    .DeleteFromQueryAsync();

            await
                db.DDTViewGroupMapping.Where(
                    x => x.DDTView.DDTHeader.TaxPeriodID == taxPeriodId)
                    .DeleteFromQueryAsync();
            await
                db.DDTItem.Where(
                    x => x.DDTView.DDTHeader.TaxPeriodID == taxPeriodId)
                    .DeleteFromQueryAsync();

            await
                db.DDTView.Where(
                    x => x.DDTHeader.TaxPeriodID == taxPeriodId)
                    .DeleteFromQueryAsync();

            await
                db.DDTHeader.Where(
                    x => x.TaxPeriodID == taxPeriodId)
                    .DeleteFromQueryAsync();


            await updateChannel.SendUpdateAsync(updateTask.UpdateTask("Deleting..: DISBSHeader,TaxPeriodID...", 39));
            // The DISBS group follows the same leaf-to-header order as the DDT group. It adds a
            // split-mapping pair, where DISBSSplitMapping goes before the DISBSSplitMappingItem it
            // navigates through.
            await
                db.DISBSMapping.Where(
                    x => x.DISBSItem.DISBSView.DISBSHeader.TaxPeriodID == taxPeriodId)
                    .DeleteFromQueryAsync();

            await
                db.GLRMapping.Where(
                    x => x.DISBSItem.DISBSView.DISBSHeader.TaxPeriodID == taxPeriodId)
                    .DeleteFromQueryAsync();

            await
                db.DISBSItem.Where(
                    x => x.DISBSView.DISBSHeader.TaxPeriodID == taxPeriodId)
                    .DeleteFromQueryAsync();

            // Split mappings are found through their DISBSSplitMappingItem, so they have to be
            // deleted before the items removed next.
            await
                db.DISBSSplitMapping.Where(
                    x => x.DISBSSplitMappingItem.DISBSView.DISBSHeader.TaxPeriodID == taxPeriodId)
                    .DeleteFromQueryAsync();

            await
                db.DISBSSplitMappingItem.Where(
                    x => x.DISBSView.DISBSHeader.TaxPeriodID == taxPeriodId)
                    .DeleteFromQueryAsync();

            await
                db.DISBSMapping.Where(
                    x => x.DISBSView.DISBSHeader.TaxPeriodID == taxPeriodId)
                    .DeleteFromQueryAsync();

            await
                db.DISBSViewGroupMapping.Where(
                    x => x.DISBSView.DISBSHeader.TaxPeriodID == taxPeriodId)
                    .DeleteFromQueryAsync();

            await
                db.DISBSView.Where(
                    x => x.DISBSHeader.TaxPeriodID == taxPeriodId)
                    .DeleteFromQueryAsync();

            await
                db.DISBSHeader.Where(
                    x => x.TaxPeriodID == taxPeriodId)
                    .DeleteFromQueryAsync();


            await updateChannel.SendUpdateAsync(updateTask.UpdateTask("Deleting..: GLRHeader,TaxPeriodID...", 49));
            // GLRJournal rows reach a GLR header either through DRItem or through CRItem, so both
            // paths are cleared before GLRItem rows are deleted. A later pass removes the journals
            // tied to the header directly.
            await
                db.GLRJournal.Where(
                    x => x.DRItem.GLRHeader.TaxPeriodID == taxPeriodId)
                    .DeleteFromQueryAsync();

            await
                db.GLRJournal.Where(
                    x => x.CRItem.GLRHeader.TaxPeriodID == taxPeriodId)
                    .DeleteFromQueryAsync();

            await
                db.GLRMapping.Where(
                    x => x.GLRItem.GLRHeader.TaxPeriodID == taxPeriodId)
                    .DeleteFromQueryAsync();

            // GLR items go only after every journal and mapping that navigates through them has
            // been removed.
            await
                db.GLRItem.Where(
                    x => x.GLRHeader.TaxPeriodID == taxPeriodId)
                    .DeleteFromQueryAsync();

            // Second pass over journals and mappings, this time those linked to GLRHeader directly
            // rather than through an item, so the header delete that follows leaves nothing
            // pointing at it.
            await
                db.GLRJournal.Where(
                    x => x.GLRHeader.TaxPeriodID == taxPeriodId)
                    .DeleteFromQueryAsync();

            await
                db.GLRMapping.Where(
                    x => x.GLRHeader.TaxPeriodID == taxPeriodId)
                    .DeleteFromQueryAsync();

            await
                db.GLRHeader.Where(
                    x => x.TaxPeriodID == taxPeriodId)
                    .DeleteFromQueryAsync();

            await updateChannel.SendUpdateAsync(updateTask.UpdateTask("Deleting..: CTLHeader,TaxPeriodID...", 56));
            // Items are deleted before their CTLHeader, because the item filter goes through that
            // header.
            await
                db.CTLItem.Where(
                    x => x.CTLHeader.TaxPeriodID == taxPeriodId)
                    .DeleteFromQueryAsync();

            await
                db.CTLHeader.Where(
                    x => x.TaxPeriodID == taxPeriodId)
                    .DeleteFromQueryAsync();

            await updateChannel.SendUpdateAsync(updateTask.UpdateTask("Deleting..: JournalPushingDefinition,TaxPeriodID...", 58));
            // History rows are found through their JournalPushingDefinition, so they are deleted
            // before the definitions.
            await
                db.JournalPushingHistory.Where(
                    x => x.JournalPushingDefinition.TaxPeriodID == taxPeriodId)
                    .DeleteFromQueryAsync();

            await
                db.JournalPushingDefinition.Where(
                    x => x.TaxPeriodID == taxPeriodId)
                    .DeleteFromQueryAsync();

            await updateChannel.SendUpdateAsync(updateTask.UpdateTask("Deleting..: RTLHeader,TaxPeriodID...", 60));
            // RTL items are deleted before their RTLHeader, in the same way as the CTL pair above.
            await
                db.RTLItem.Where(
                    x => x.RTLHeader.TaxPeriodID == taxPeriodId)
                    .DeleteFromQueryAsync();

            await
                db.RTLHeader.Where(
                    x => x.TaxPeriodID == taxPeriodId)
                    .DeleteFromQueryAsync();

            await updateChannel.SendUpdateAsync(updateTask.UpdateTask("Deleting..: TaxJournalItem,TaxPeriodID...", 62));
            // Tax journal items that carry the tax period id themselves. Those reached through a
            // TaxJournalHeader went with the CalcHeader group.
            await
                db.TaxJournalItem.Where(
                    x => x.TaxPeriodID == taxPeriodId)
                    .DeleteFromQueryAsync();

            await updateChannel.SendUpdateAsync(updateTask.UpdateTask("Deleting..: TaxPeriodER,TaxPeriodID...", 63));
            await
                db.TaxPeriodER.Where(
                    x => x.TaxPeriodID == taxPeriodId)
                    .DeleteFromQueryAsync();

            // Comment store entries keyed by the tax period id are removed here, before the
            // TaxPeriod row.
            await
                db.CommentStoreItems.Where(
                    x =>
                        x.TaxPeriodID == taxPeriodId)
                    .DeleteFromQueryAsync();

            await updateChannel.SendUpdateAsync(updateTask.UpdateTask("Deleting..: TaxPeriod,TaxPeriodID...", 0));
            // The tax period row is deleted last among the period data, after everything filtered
            // on its id or reached through its children.
            await
                db.TaxPeriod.Where(
                    x => x.TaxPeriodID == taxPeriodId)
                    .DeleteFromQueryAsync();

            await updateChannel.SendUpdateAsync(updateTask.UpdateTask("Deleting..: Workbook Intergration...", 64));
            // The integration setup of the captured workbook is removed in order: mapped columns,
            // then map definitions, both found through IntegrationDefinition. Then the
            // definition's unique-identifier column reference is cleared, then the columns, then
            // the definitions.
            await
                db.DataImportMappedColumn.Where(
                    x =>
                        x.DataImportMapDefinition.IntegrationDefinition.WorkBookID ==
                        workbookIdToDelete)
                    .DeleteFromQueryAsync();

            await
                db.DataImportMapDefinition.Where(
                    x =>
                        x.IntegrationDefinition.WorkBookID ==
                        workbookIdToDelete)
                    .DeleteFromQueryAsync();

            // UniqueIdentifierIntegrationColumnID is set to null before any IntegrationColumn row
            // is deleted, so no IntegrationDefinition still points at a column being removed.
            await
                db.IntegrationDefinition.Where(x => x.WorkBookID == workbookIdToDelete)
                    .UpdateFromQueryAsync(
                        x => new IntegrationDefinition { UniqueIdentifierIntegrationColumnID = null });

            // Columns are removed in two passes. Columns with a SourceColumnID go first, and then
            // every remaining column of the workbook's integration definitions.
            await
                db.IntegrationColumn.Where(
                    x => x.IntegrationDefinition_IntegrationDefinitionID.WorkBookID == workbookIdToDelete &&
                         (x.SourceColumnID != null))
                    .DeleteFromQueryAsync();

            await
                db.IntegrationColumn.Where(
                    x => x.IntegrationDefinition_IntegrationDefinitionID.WorkBookID == workbookIdToDelete)
                    .DeleteFromQueryAsync();

            // Definitions go after their columns, because the column filters navigate through
            // IntegrationDefinition_IntegrationDefinitionID.
            await
                db.IntegrationDefinition.Where(
                    x => x.WorkBookID == workbookIdToDelete)
                    .DeleteFromQueryAsync();

            // Only the links between this workbook and its attachments are removed here. The
            // attachments themselves are handled on the next line.
            await
                db.WorkbookAttachmentToWorkbook.Where(
                    x => x.WorkbookId == workbookIdToDelete)
                    .DeleteFromQueryAsync();

            // This filter is not limited to this workbook. It deletes every attachment in the
            // table that has no workbook link left, including any that were unlinked before this
            // run.
            await db.WorkbookAttachments_New.Where(x => !x.WorkbookAttachmentToWorkbook.Any()).DeleteFromQueryAsync();

            // Gets the workbook id captured at the start, once its integration and attachment
            // links have been removed.
            await ModifyHelper.CleanUpFullWorkbook(db, workbookIdToDelete);

            // Uses calculationId, which equals the tax period id, to remove worksheet mappings for
            // this calculation.
            await
                db.WorksheetMapping.Where(
                    x => x.CalculationID == calculationId)
                    .DeleteFromQueryAsync();

            // Step 66 matches the amount the task was created with.
            await updateChannel.SendUpdateAsync(updateTask.UpdateTask("Deleting..: Comments...", 66));
            await
                db.CommentStoreItems.Where(
                    x =>
                        x.TaxPeriodID == taxPeriodId)
                    .DeleteFromQueryAsync();

            // Only the save and the tax-year cleanup below can turn the result into false. Every
            // failure inside the try is caught, whatever its type.
            var success = true;
            try
            {
                // The query-based deletes have already been awaited one by one. This call writes
                // whatever the context itself still tracks.
                await db.SaveChangesAsync();

                // The TaxPeriod row was deleted above, so this query no longer counts it. For
                // example, in a year with periods A and B, deleting A leaves B and the year stays;
                // deleting B next finds none, so DeleteTaxYear runs.
                if (!
                    db.TaxPeriod.Any(x => (x.TaxYearID == taxYearId)))
                {
                    await
                        DeleteTaxYear(db, taxYearId);
                }
            }
            catch
            {
                success = false;
            }

            // Reached after both success and a caught failure, but not when an exception escapes
            // from the steps before the try.
            await updateChannel.ClearTaskAsync(updateTask);
            return success;
        }
    }
}
