using System.Threading.Tasks;

using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Cache
{
    /// <summary>
    /// A cache of rendered workbooks, indexed by calculation type and calculation ID.
    /// </summary>
    public interface IWorkbookCache
    {
        /// <summary>
        /// Gets the rendered workbook for the given calculation.
        /// </summary>
        /// <param name="calculationType">The calculation type.</param>
        /// <param name="calculationId">The calculation ID.</param>
        /// <returns></returns>
        Task<RenderedWorkbookContainer> GetWorkbook(string calculationType, int calculationId);

        /// <summary>
        /// Gets the rendered workbook for the given calculation, adding it to the cache if it is not already there.
        /// </summary>
        /// <param name="calculationType">The calculation type.</param>
        /// <param name="calculationId">The calculation ID.</param>
        /// <returns></returns>
        Task<RenderedWorkbookContainer> GetOrAddWorkbook(string calculationType, int calculationId);

        /// <summary>
        /// Adds or updates the rendered version of the given workbook in the cache.
        /// </summary>
        /// <param name="workbook">The workbook.</param>
        /// <returns></returns>
        Task<RenderedWorkbookContainer> AddOrUpdateWorkbook(Workbook workbook);

        /// <summary>
        /// Adds or updates the given rendered workbook in the cache.
        /// </summary>
        /// <param name="renderedWorkbook">The rendered workbook.</param>
        /// <returns></returns>
        Task<RenderedWorkbookContainer> AddOrUpdateWorkbookAsync(RenderedWorkbookContainer renderedWorkbook);

        /// <summary>
        /// Removes the given workbook from the cache.
        /// </summary>
        /// <param name="workbook">The workbook.</param>
        void RemoveWorkbookFromCache(Workbook workbook);

        /// <summary>
        /// Clones an existing rendered workbook to a new calculation period.
        /// </summary>
        /// <param name="newCalculationType">The calculation type of the new period.</param>
        /// <param name="newCalculationId">The calculation ID of the new period.</param>
        /// <param name="userId">The user ID.</param>
        /// <param name="originalWorkbook">The workbook to clone.</param>
        /// <returns></returns>
        Task<RenderedWorkbookContainer> CloneWorkbookToNewPeriod(string newCalculationType, int newCalculationId, int userId, RenderedWorkbookContainer originalWorkbook);

        /// <summary>
        /// Creates a new workbook for the given calculation period.
        /// </summary>
        /// <param name="calculationType">The calculation type.</param>
        /// <param name="calculationId">The calculation ID.</param>
        /// <param name="userId">The user ID.</param>
        /// <returns></returns>
        Task<RenderedWorkbookContainer> CreateNewWorkbookForPeriod(string calculationType, int calculationId, int userId);

        /// <summary>
        /// Creates a rendered workbook from the given workbook data.
        /// </summary>
        /// <param name="calculationType">The calculation type.</param>
        /// <param name="calculationId">The calculation ID.</param>
        /// <param name="workbookData">The workbook data.</param>
        /// <returns></returns>
        Task<RenderedWorkbookContainer> CreateRenderedWorkbookFromBytes(string calculationType, int calculationId, byte[] workbookData);
    }
}
