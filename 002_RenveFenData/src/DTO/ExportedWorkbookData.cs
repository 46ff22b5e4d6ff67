/*
 * Pairs exported workbook bytes with a list of protected-worksheet failure strings; both are set
 * only through the constructor.
 */
namespace RenveFen.Data.DTO;
using System.Collections.Generic;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;

public class ExportedWorkbookData
{
	private static LoggerAdapter sm_Log = LogManagerAdapter.GetLogger(typeof(ExportedWorkbookData));

	public byte[] Data { get; private set; }

	public List<string> ProtectedWorksheetFailures { get; private set; }

	public ExportedWorkbookData(byte[] data, List<string> protectedWorksheetFailures = null)
	{
		Data = data;
		// A null argument becomes an empty list, so this property is never null.
		ProtectedWorksheetFailures = protectedWorksheetFailures ?? new List<string>();
	}
}
