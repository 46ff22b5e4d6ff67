namespace RenveFen.Framework.Model
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Linq;
    using System.Threading.Tasks;
    using RenveFen.Framework.Cache;
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Tracer.Serilog.Adapters;

    public static partial class ModifyHelper
    {
        private static readonly LoggerAdapter Log = LogManagerAdapter.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        // Clean up for all possible records for a workbook from all possible tables
        public static async Task CleanUpFullWorkbook(this IRenveFenDbContext db, int workbookId)
        {
            Log.TraceEnter(new Tuple<string, string>("traceLevel", "1"));
            // The calculation id is read before any deletion, so the lookup runs while the
            // workbook still exists; mappings and attachments are keyed by it, the later steps by
            // workbookId.
            int wbCalculationId = await WorkbookCacheHelper.GetWorkbookCalculationIdByWorkbookIdAsync(db, workbookId);
            await DeleteWorksheetMappingsByWorkbook(db, wbCalculationId);
            await DeleteWorksheetAttachmentsByWorkbook(db, wbCalculationId);
            await DeleteWorksheetAttachmentNewByWorkbook(db, workbookId);
            await DeleteDataSheetDataByWorkbook(db, workbookId);
            // The workbook row goes last, after every table that refers to it has been cleared.
            await WorkbookCacheHelper.DeleteWorkbookAsync(db, workbookId);
            Log.TraceLeave(new Tuple<string, string>("traceLevel", "1"));
        }
        
        private static async Task CleanupUnusedWorkbookAttachmentsNew(this IRenveFenDbContext db)
        {
            Log.TraceEnter(new Tuple<string, string>("traceLevel", "1"));
            // Selects only attachments that no workbook links to through
            // WorkbookAttachmentToWorkbook.
            await RemoveRangeAsync(db, db.WorkbookAttachments_New.Where(x => x.WorkbookAttachmentToWorkbook.Count == 0), db.WorkbookAttachments_New);
            Log.TraceLeave(new Tuple<string, string>("traceLevel", "1"));
        }
        
        // Deletes the DataSheetData that are in the Integration Definitions
        // That are associated with a Particular Workbook. Also removes references to any Import Mappings and
        // Import Mapped Columns
#if OTHER_VERSION // other version of DeleteDataSheetDataByWorkbook; the copy built is the extension method in ModifyHelper.DeleteMergedReportsAndWorkbooks.cs
        private static async Task DeleteDataSheetDataByWorkbook(IRenveFenDbContext db, int workbookId)
        {
            Log.TraceEnter(new Tuple<string, string>("traceLevel", "1"));
            // Loaded into a list so the definitions can be iterated and then passed to
            // RemoveRange; an empty list leaves nothing to remove.
            List<IntegrationDefinition> integrations = await db.IntegrationDefinition.Where(d => d.WorkBookID == workbookId).ToListAsync();

            foreach (IntegrationDefinition integrationDefinition in integrations)
            {
                List<DataImportMapDefinition> importMaps = await db.DataImportMapDefinition.Where(d => d.IntegrationDefinitionID == integrationDefinition.ID).ToListAsync();

                // Remove the data imported Mapped Columns for importMaps defined
                foreach (DataImportMapDefinition dataImportMapDefinition in importMaps)
                {
                    // Mapped columns are removed before their import map definitions are marked
                    // for removal, children ahead of parents.
                    await RemoveRangeAsync(db.DataImportMappedColumn.Where(d => d.DefinitionID == dataImportMapDefinition.Id), db.DataImportMappedColumn);
                }

                // Remove the Import Mappings
                db.DataImportMapDefinition.RemoveRange(importMaps);

                // remove the IntegrationColumns for this IntegrationDefinition
                await RemoveRangeAsync(db.IntegrationColumn.Where(d => d.IntegrationDefinitionID == integrationDefinition.ID), db.IntegrationColumn);
            }

            // remove the  IntegrationDefinitions for this WorkBook 
            db.IntegrationDefinition.RemoveRange(integrations);

            // One save commits all removals staged in this method; rows staged by RemoveRange are
            // not deleted until this call.
            await db.SaveChangesAsync();
            Log.TraceLeave(new Tuple<string, string>("traceLevel", "1"));
        }
#endif
        
        private static async Task DeleteWorkbookByCalculationId(this IRenveFenDbContext db, int calculationId, string calculationType, int userId)
        {
            Log.TraceEnter(new Tuple<string, string>("traceLevel", "1"));
            // The rendered workbook is looked up by calculation type, id and user, and only its
            // WorkbookId is used for the full clean-up.
            var wbContainer = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, calculationType, calculationId, userId);
            await CleanUpFullWorkbook(db, wbContainer.WorkbookId);
            Log.TraceLeave(new Tuple<string, string>("traceLevel", "1"));
        }
    }
}
