/*
 * Declares a contract for asynchronously getting, adding, updating and removing DevExpress
 * spreadsheet workbooks, which are looked up by calculation type and id.
 */
using RenveFen.Framework.Model.Entities;
using System.Threading.Tasks;

namespace RenveFen.Utilities.WorkbookCacheUtils
{
    public interface IWorkbookCache
    {
        Task<DevExpress.Spreadsheet.Workbook> GetWorkbook(string calculationType, int calculationId);
        Task<DevExpress.Spreadsheet.Workbook> GetOrAddWorkbook(string calculationType, int calculationId);
        /// <summary>
        /// Takes the unqualified Workbook type, which is not the DevExpress spreadsheet workbook
        /// that the method returns.
        /// </summary>
        Task<DevExpress.Spreadsheet.Workbook> AddOrUpdateWorkbook(Workbook workbook);
        void RemoveWorkbook(Workbook workbook);
    }
}
