using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class ModifyHelper
    {
        public static async Task DeleteWorksheetAttachmentsByWorkbook(this IRenveFenDbContext db, int calculationId)
        {
            await RemoveRangeAsync(db,
                db.WorksheetAttachment.Where(x => x.CalculationID == calculationId)
                , db.WorksheetAttachment);
        }
        public static async Task DeleteWorksheetMappingsByWorkbook(this IRenveFenDbContext db, int calculationId)
        {
            await RemoveRangeAsync(db,
                db.WorksheetMapping.Where(x => x.CalculationID == calculationId)
                , db.WorksheetMapping);
        }
#if OTHER_VERSION // other version of DeleteWorksheetAttachmentNewByWorkbook; the copy built is the extension method in ModifyHelper.DeleteMergedReportsAndWorkbooks.cs
        public static async Task DeleteWorksheetAttachmentNewByWorkbook(IRenveFenDbContext db, int workbookId)
        {
            // The links are staged for removal before the unused-attachment cleanup runs.
            await RemoveRangeAsync(db, db.WorkbookAttachmentToWorkbook.Where(x => x.WorkbookId == workbookId)
                , db.WorkbookAttachmentToWorkbook);

            // Now clean up WorkbookAttachments which have no pointers
            await CleanupUnusedWorkbookAttachmentsNew(db);
        }
#endif

#if OTHER_VERSION // other version of RemoveRangeAsync; the copy built is the extension method in ModifyHelper.cs
        /// <summary>
        /// Stages deletion of every row the query matches without saving, so the caller must call
        /// SaveChanges. An empty match stages nothing.
        /// </summary>
        private static async Task RemoveRangeAsync<TEntity>(IRenveFenDbContext db, IQueryable<TEntity> query,
            DbSet<TEntity> set)
            where TEntity : class
        {
            // RemoveRange takes entity instances, so the matching rows are loaded into the context
            // first.
            var list = await query.ToListAsync();
            set.RemoveRange(list);
        }
#endif
    }
}
