using System.Data;
using System.Data.Entity;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities.PDFReports;
using System.IO;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using RenveFen.Tracer.Serilog.Logger;

namespace RenveFen.Logic.PDFReports;

/// <summary>
/// The PDF reports logic.
/// </summary>
public static class PDFReportsLogic
{
    /// <summary>
    /// The get PDFReport.
    /// </summary>
    /// <param name="db">
    /// The database context.
    /// </param>
    /// <param name="reportId">
    /// The report Id.
    /// </param>
    /// <param name="fieldData">
    /// A list of tuples where the first item is the field name and the second item is the value. This
    /// will match the field name in the PDF file and replace it with the value in the tuple.
    /// </param>
    /// <param name="tableData">
    /// A list of tuples where the first item is the table name and the second item is the DataTable value.
    /// This will match the table name in the PDF file and add the data to that table. Anything extra in the
    /// DataTable other than first row (given the first row is the header) will be added as new rows in the
    /// PDF file.
    /// </param>
    /// <returns>
    /// The generated PDF stream.
    /// </returns>
    [SuppressMessage("Layout","CA1505", Justification = "Doing stuff in a logical way.")]
    public static async Task<MemoryStream> GetPDFReport(
        IRenveFenDbContext db,
        string reportId,
        List<Tuple<string, string>> fieldData,
        List<Tuple<string, DataTable>> tableData)
    {
        using var trace = Trace.Enter(db, reportId, fieldData, tableData);
        try
        {
            // Looks up the stored template by its ReportGUID. An unknown id gives null rather than
            // an exception, so callers must check for null.
            var result = await db.PDFReportData.FirstOrDefaultAsync(x => x.ReportGUID == reportId);
            if (result == null)
            {
                return null;
            }

            // ReportData holds the definition as JSON, and PDFFileData holds the template bytes.
            // Both come from the same row.
            var reportDefinition = JsonConvert.DeserializeObject<PDFReportDefinition>(result.ReportData);

            var mainFileStream = new MemoryStream(result.PDFFileData);
            // The definition carries the raw template bytes itself, so rendering needs no further
            // database access for the main page.
            reportDefinition.SetRawPDFSourceBytesFromStream(mainFileStream);

            var annexureFiles = new List<PDFReportDefinition>();

            // Find the PDF tables with annexure pages and load those too
            foreach (var pdfTable in reportDefinition.PDFTables.Where(x => x.AnnexurePageName.Length > 0))
            {
                // An annex page is stored as its own report row, and AnnexurePageName holds that
                // row's ReportGUID. A name with no matching row is skipped silently and the report
                // renders without that annex.
                PDFReportData childDefinition =
                    await db.PDFReportData.FirstOrDefaultAsync(x => x.ReportGUID == pdfTable.AnnexurePageName);
                if (childDefinition != null)
                {
                    var def = JsonConvert.DeserializeObject<PDFReportDefinition>(childDefinition.ReportData);
                    var stream = new MemoryStream(childDefinition.PDFFileData);

                    def.SetRawPDFSourceBytesFromStream(stream);

                    // Annexes are added in the order their tables appear in PDFTables.
                    annexureFiles.Add(def);
                }
            }

            // The stream comes straight from the renderer. Its position and disposal are left to
            // the caller.
            return PDFReportUtils.RenderToPDF(reportDefinition, annexureFiles, fieldData, tableData);
        }
        catch (Exception e)
        {
            // The exception is logged through the trace and then rethrown unchanged, so callers
            // still see the original error.
            trace.LeaveException(e);
            throw;
        }
    }

    /// <summary>
    /// The get PDF report.
    /// </summary>
    /// <param name="db">
    /// The database context.
    /// </param>
    /// <param name="reportId">
    /// The report id.
    /// </param>
    /// <returns>
    /// The generated report definition.
    /// </returns>
    public static async Task<PDFReportDefinition> GetPDFReportDefinition(IRenveFenDbContext db, string reportId)
    {
        using var trace = Trace.Enter(db, reportId);
        try
        {
            var result = await db.PDFReportData.FirstOrDefaultAsync(x => x.ReportGUID == reportId);
            if (result == null)
            {
                // As with GetPDFReport, a missing id returns null. Only the JSON definition is
                // read here, and the PDF bytes are never loaded.
                return null;
            }

            var reportDefinition = JsonConvert.DeserializeObject<PDFReportDefinition>(result.ReportData);
            return reportDefinition;
        }
        catch (Exception e)
        {
            trace.LeaveException(e);
            throw;
        }
    }

    /// <summary>
    /// The get PDF definition list.
    /// </summary>
    /// <param name="db">
    /// The database context.
    /// </param>
    /// <returns>
    /// A list of all generated report definitions in alphabetical order by report name.
    /// </returns>
    public static async Task<List<PDFReportDefinition>> GetPDFDefinitionList(IRenveFenDbContext db)
    {
        using var trace = Trace.Enter(db);
        try
        {
            var reports = new List<PDFReportDefinition>();
            var result = await db.PDFReportData.ToListAsync();

            // ToListAsync returns an empty list rather than null, so with no rows the result is an
            // empty list.
            if (result != null)
            {
                foreach (var item in result)
                {
                    // Every stored row is returned, annex pages included, since annexes live in
                    // the same table.
                    var report = JsonConvert.DeserializeObject<PDFReportDefinition>(item.ReportData);
                    reports.Add(report);
                }

                // Sorted by ReportName with the default string comparison.
                return reports.OrderBy(x => x.ReportName).ToList();
            }

            return null;
        }
        catch (Exception e)
        {
            trace.LeaveException(e);
            throw;
        }
    }
}
