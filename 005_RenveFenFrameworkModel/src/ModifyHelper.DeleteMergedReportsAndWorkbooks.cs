using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using System.Data.Entity;
using RenveFen.Framework.Cache;


namespace RenveFen.Framework.Model
{
    public static partial class ModifyHelper
    {
        public static void DeleteTaxYearsByCompany(this IRenveFenDbContext db, int companyId)
        {
            RemoveRange(db, db.TaxYear.Where(ty => ty.CompanyID == companyId), db.TaxYear);
        }

        public static void SequenceTemplateItemsInGroup(this IRenveFenDbContext db, int templateGroupId)
        {
            // The order returned here sets the new numbering, and the items must be tracked for
            // the Sequence changes to be saved.
            var templateItems = DatabaseSelector.TrackTemplateItemsByGroup(db, templateGroupId).ToList();

            for (int i = 0; i < templateItems.Count; i ++)
            {
                // Numbering is 1-based and has no gaps; for three items the sequences become 1, 2,
                // 3 whatever they were before.
                templateItems[i].Sequence = i + 1;
            }

            db.SaveChanges();
        }

        public static void DeleteCBCNotesByCompany(this IRenveFenDbContext db, int companyId)
        {
            // CBC notes carry no company ID, so they are found through their tax year; run this
            // before DeleteTaxYearsByCompany, or the join finds no rows.
            RemoveRange(db,
                db.CBCNote.Join(db.TaxYear, cbcn => cbcn.TaxYearID, ty => ty.TaxYearID, (cbcn, ty) => new { cbcn, ty })
                    .Where(x => x.ty.CompanyID == companyId)
                    .Select(x => x.cbcn),
                db.CBCNote);
        }

        public static void DeleteMergedReportClassifiersByCompany(this IRenveFenDbContext db, int companyId)
        {
            RemoveRange(db, db.MergedReportClassifier.Where(mrc => mrc.CompanyID == companyId), db.MergedReportClassifier);
        }

        public static void DeleteMergedReportsByCompany(this IRenveFenDbContext db, int companyId)
        {
            RemoveRange(db, db.MergedReport.Where(mr => mr.CompanyID == companyId), db.MergedReport);
        }

        public static void DeleteWorkbooksByCompany(this IRenveFenDbContext db, int companyId)
        {
            var workbookIds = Framework.Cache.WorkbookCacheHelper.GetWorkbookIdsByCompanyId(db, companyId);

            // Item1 of each entry is used as the workbook ID.
            foreach(var wb in workbookIds)
            {
                // Removal goes from children to parents: mapped columns, then map definitions and
                // integration columns, then integration definitions, then the workbooks
                // themselves.
                var integrationdefinitions = db.IntegrationDefinition.Where(d => d.WorkBookID == wb.Item1).ToList();
                foreach(var integrationdefinition in integrationdefinitions)
                {
                    // Both lists are loaded before anything is removed, so the queries do not run
                    // against a set that is being changed.
                    var integrationcolumns = db.IntegrationColumn.Where(d => d.IntegrationDefinitionID == integrationdefinition.ID).ToList();
                    var mapdefs = db.DataImportMapDefinition.Where(d => d.IntegrationDefinitionID == integrationdefinition.ID).ToList();

                    foreach(var mapdef in mapdefs)
                    {
                        RemoveRange(db, db.DataImportMappedColumn.Where(d => d.DefinitionID == mapdef.Id), db.DataImportMappedColumn);
                    }

                    if (mapdefs.Any())
                    {
                        db.DataImportMapDefinition.RemoveRange(mapdefs);
                    }

                    if (integrationcolumns.Any())
                    {
                        db.IntegrationColumn.RemoveRange(integrationcolumns);
                    }
                }

                if (integrationdefinitions.Any())
                {
                    db.IntegrationDefinition.RemoveRange(integrationdefinitions);
                }
            }

            // Workbooks are removed only after every dependent row is queued, and one SaveChanges
            // commits the whole batch.
            Framework.Cache.WorkbookCacheHelper.DeleteWorkbooksByIds(db, workbookIds);
            
            db.SaveChanges();
        }

#if OTHER_VERSION // other version of DeleteWorksheetMappingsByWorkbook (its body is written for the other entity set); the copy built is the one in ModifyHelper.DeleteWorksheetDataByWorkbook.cs
        public static async Task DeleteWorksheetMappingsByWorkbook(this IRenveFenDbContext db, int calculationId)
        {
            // Only documents whose Type is exactly this string are selected.
            var docs = db.XmlDocument.Where(xd => xd.ReportCalculationID == calculationId && xd.Type == "WORKSHEET.MAPPINGS");
            RemoveRange(db, docs, db.XmlDocument);

            
            // The count covers every change pending on this context, not only the documents queued
            // above.
            var removed = await db.SaveChangesAsync();
            ModifyHelperTracer.ActionableException("Removed Mapping object", $"Workbook ID = {calculationId}, Count = {removed}");
        }
#endif

#if OTHER_VERSION // other version of DeleteWorksheetAttachmentsByWorkbook (its body is written for the other entity set); the copy built is the one in ModifyHelper.DeleteWorksheetDataByWorkbook.cs
        public static async Task DeleteWorksheetAttachmentsByWorkbook(this IRenveFenDbContext db, int calculationId)
        {
            var docs = db.XmlDocument.Where(xd => xd.ReportCalculationID == calculationId && xd.Type == "WORKSHEET.ATTACHMENTS");
            RemoveRange(db, docs, db.XmlDocument);


            var removed = await db.SaveChangesAsync();
            ModifyHelperTracer.ActionableException("Removed Attachment object", $"Workbook ID = {calculationId}, Count = {removed}");
        }
#endif

        public static async Task DeleteWorksheetAttachmentNewByWorkbook(this IRenveFenDbContext db, int workbookId)
        {
            var removed = await db.SaveChangesAsync();
            ModifyHelperTracer.ActionableException("Removed Attachment New object", $"Workbook ID = {workbookId}, Count = {removed}");
        }

        public static async Task DeleteDataSheetDataByWorkbook(this IRenveFenDbContext db, int workbookId)
        {
            var removed = await db.SaveChangesAsync();
            ModifyHelperTracer.ActionableException("Removed Data Sheet Data object", $"Workbook ID = {workbookId}, Count = {removed}");
        }
    }
}
