/*
 * Holds a rendered spreadsheet together with the calculation, company and user it belongs to, can
 * serialize it to OpenXml bytes, and can produce a copy carrying another entity's metadata.
 */
using DevExpress.Spreadsheet;
using System.Threading.Tasks;

namespace RenveFen.Framework.Cache
{
	public class RenderedWorkbookContainer
	{
		/// <summary>
		/// Calculation id and type are copied out of the cache key; the key itself is not kept.
		/// </summary>
		public RenderedWorkbookContainer(int id, long size, WorkbookCacheKey cacheKey, int companyId, int createdByUserId, Workbook workbook)
		{
			WorkbookId = id;
			Size = size;

			CalculationId = cacheKey.CalculationId;
			CalculationType = cacheKey.CalculationType;
			CompanyId = companyId;
			CreatedByUserId = createdByUserId;
			RenderedWorkbook = workbook;
		}
		public int CompanyId { get; private set; }
		public int CalculationId { get; private set; }
		public string CalculationType { get; private set; }
		public int WorkbookId { get; }
		public int CreatedByUserId { get; private set; }
		public long Size { get; }
		public Workbook RenderedWorkbook { get; private set; }

		public async Task<byte[]> GetBytes()
		{
			// Each call saves the workbook again rather than returning stored bytes.
			var xlsBytes = await RenderedWorkbook.SaveDocumentAsync(DevExpress.Spreadsheet.DocumentFormat.OpenXml);

			return xlsBytes;
		}

		public RenderedWorkbookContainer WithWorkbookMetadata(Model.Entities.Workbook workbook)
		{
			// A null entity leaves this instance unchanged.
			if (workbook == null)
				return this;
			// The new container reuses the same Workbook reference, and Size falls back to the
			// current value when OriginalFile is null.
			return new RenderedWorkbookContainer(workbook.WorkbookID, workbook.OriginalFile?.Length ?? Size, new WorkbookCacheKey(workbook.CalculationType, workbook.CalculationID), workbook.CompanyID, workbook.CreatedByUserID, RenderedWorkbook);
		}
	}
}
