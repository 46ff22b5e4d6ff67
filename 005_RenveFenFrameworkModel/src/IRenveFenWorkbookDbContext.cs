using RenveFen.Framework.Cache;

using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    /// <summary>
    /// An extension of the <see cref="IRenveFenDbContext"></see> interface which should be applied to database contexts which are used for workbook-centric activities,
    /// and for which caching is necessary in order to have already retrieved or built workbooks available for repeated use without needing to go all the way back
    /// to the database & the Excel binary object.
    /// </summary>
    public interface IRenveFenWorkbookDbContext : IRenveFenDbContext
    {
        /// <summary>
        /// Registers a rendered workbook to this database context in the event that the proper workbook depiction of this rendered workbook won't exist
        /// if/until the caller saves the underlying workbook. This happens occasionally when entire workbooks are being created outside the context of supporting
        /// things such as documents & attachments, and external manual calls to add items to the database are wasteful or simply unnecessary.
        /// </summary>
        /// <param name="workbook">The rendered workbook whose rendered version should be added to this database.</param>
        /// <param name="renderedWorkbook">The rendered workbook to use.</param>
        void RegisterPendingRenderedWorkbook(Workbook workbook, RenderedWorkbookContainer renderedWorkbook);

        /// <summary>
        /// Attempts to retrieve a registered pending rendered workbook from this database by its associated underlying workbook. Null is returned if none was registered.
        /// </summary>
        /// <param name="workbook">The underlying workbook whose associated rendered workbook should be retrieved.</param>
        /// <param name="renderedWorkbook">The rendered workbook to retrieve.</param>
        /// <returns>True if a rendered workbook was found and retrieved; otherwise, false.</returns>
        bool TryGetPendingRenderedWorkbook(Workbook workbook, out RenderedWorkbookContainer renderedWorkbook);

        /// <summary>
        /// Removes a registered pending rendered workbook from this database by its associated underlying workbook.
        /// </summary>
        /// <param name="workbook">The underlying workbook whose associated rendered workbook should be removed.</param>
        void RemovePendingRenderedWorkbook(Workbook workbook);
    }
}
