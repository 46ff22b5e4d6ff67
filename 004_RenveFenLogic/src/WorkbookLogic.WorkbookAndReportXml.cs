using DevExpress.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml.Linq;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Utilities;

namespace RenveFen.Logic
{
    /// <summary>
    /// A class holding common useful workbook functionality.
    /// </summary>
    public static partial class WorkbookLogic
    {
        /// <summary>
        /// Gets all mappings found in the mapping worksheet of the specified calculation types uploaded workbook.
        /// </summary>
        /// <param name="db">The database context for which to access the database.</param>
        /// <param name="calculationType">The type of calculation from which the report is being sourced.</param>
        /// <param name="calculationID">The identifier for the calculation whose mappings to return.</param>
        /// <param name="version">Not used; the most recent version of the calculation is always used.</param>
        /// <returns>An XML encoded string format of all of the mappings found in the calculations workbook formula cell mapping sheet.</returns>
        public static async Task<string> GetWorkbookMappingListXML(IRenveFenDbContext db, string calculationType, int calculationID, int version = 0)
        {
            // The rendered workbook comes from the cache helper, so the mapping rows reflect the
            // cached rendering rather than a fresh render.
            RenderedWorkbookContainer container = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, calculationType, calculationID, 0);
            List<CellRange> usedRows = WorkbookUtils.GetUsedRows(WorkbookUtils.GetHiddenMappingWorksheet(container.RenderedWorkbook));

            // Stored mappings are read separately from the workbook rows and are not matched
            // against them here; both lists go into the result side by side.
            List<RenveFen.Framework.Model.Entities.WorksheetMapping> mappings = DatabaseSelector.SelectWorksheetMappingsByCalculationTypeAndID(db, calculationType, calculationID);
            XmlList cellsList = new XmlList("cl");
            foreach (CellRange row in usedRows)
            {
                // Rows that GetUsedRows returns but that are empty by the special-row rule are
                // skipped, so the cell list has no entries for them and its length can be smaller
                // than the used row count.
                if (!WorkbookUtils.IsSpecialRowEmpty(row))
                {
                    (int id, bool isInvalid, double tolerance, string locationName, string sheetLocation) = WorkbookUtils.GetMappingInfo(row);

                    string formula = ((CellRange)row[0, 0]).Formula;
                    // Only SUMIF formulas are checked for a linked identifier; every other formula
                    // keeps the invalid flag read from the mapping row. StartsWith is ordinal and
                    // case-sensitive here, so a lowercase "=sumif" is not checked.
                    if (formula.StartsWith("=SUMIF"))
                    {
                        // The method name is passed in so parse problems can be attributed to this
                        // caller.
                        SumIfFormulaParts sumIfParts = new SumIfFormulaParts(formula, nameof(GetWorkbookMappingListXML));
                        // The lookup is by the sheet name parsed from the SUMIF's value range, so
                        // the name must match a worksheet in the rendered workbook exactly.
                        if (WorkbookUtils.IsReconDataSheet(container.RenderedWorkbook.Worksheets[sumIfParts.ValueLookupSheetName]))
                        {
                            string reconCalcCellLink = WorkbookUtils.LookupLinkedCellFromDatasheet(formula, container.RenderedWorkbook);
                            if (reconCalcCellLink.Length == 0)
                            {
                                // An invalid flag already set by GetMappingInfo is never cleared
                                // here; this check can only add invalidity, so a mapping flagged
                                // earlier stays flagged.
                                isInvalid = true; // If the sheet is a recon data sheet, and the Unique Identifier that it looks up does not contain an id, then the mapping is invalid.
                            }
                        }
                    }

                    WorksheetCell sqlCell = new WorksheetCell()
                    {
                        ID = id,
                        SheetLocation = sheetLocation,
                        LocationName = locationName,
                        IsInvalid = isInvalid
                    };
                    cellsList.Add(sqlCell);
                }
            }

            XmlList mappingsList = new XmlList("ml");
            foreach (RenveFen.Framework.Model.Entities.WorksheetMapping mapping in mappings)
                mappingsList.Add(InitHelper.CopyFrom(new RenveFen.Data.WorksheetMapping(), mapping));

            // Element names are kept to a few letters to keep the XML compact: "wml" wraps the
            // cell list "cl" followed by the mapping list "ml", and readers depend on that order.
            XmlList xmlList = new XmlList("wml");
            xmlList.Add(cellsList);
            xmlList.Add(mappingsList);
            // DisableFormatting leaves out indentation and line breaks, so the string carries no
            // extra whitespace.
            return xmlList.ToXML().ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Gets the XML encoded string of the specified calculation types rendered workbook together with its grid.
        /// </summary>
        /// <param name="db">The database context for which to access the database.</param>
        /// <param name="calculationType">The type of calculation from which the workbook is being sourced.</param>
        /// <param name="calculationID">The identifier for the calculation who's workbook to return.</param>
        /// <param name="lockInfo">A value containing user lock information if the workbook is being opened to alter.</param>
        /// <returns>The XML encoded string of the specified calculation types rendered workbook and its grid.</returns>
        public static async Task<string> GetWorkbookXML(IRenveFenDbContext db, string calculationType, int calculationID, LockInfo lockInfo)
        {
            (XmlList workbookXml, Grid grid) = await CreateWorkbookXML(db, calculationType, calculationID, lockInfo);

            // "u" wraps the workbook XML first and then the grid.
            XmlList xmlList = new XmlList("u");
            xmlList.Add(workbookXml);
            xmlList.Add(grid);
            return xmlList.ToXML().ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Gets the specified calculation types rendered workbook, its file as a Base64 string in OriginalFile
        /// (the client's workbook download writes it out as an .xlsx file).
        /// </summary>
        public static async Task<RenveFen.Data.Workbook> GetWorkbook(IRenveFenDbContext db, string calculationType, int calculationID, LockInfo lockInfo)
        {
            RenderedWorkbookContainer container = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, calculationType, calculationID, lockInfo.UserID);
            return await new RenveFen.Data.Workbook().CopyFrom(container);
        }

        /// <summary>
        /// Gets the report which is rendered into the calculation workbook at the given worksheet row.
        /// </summary>
        /// <param name="db">The database context with which to access the database.</param>
        /// <param name="calculationType">The type of calculation from which to get the report.</param>
        /// <param name="calculationID">The identifier for the calculation whose report to get.</param>
        /// <param name="worksheetRow">The worksheet row in which to search to find the report desired.</param>
        /// <returns>An object containing the desired report.</returns>
        public static async Task<WorksheetReport> GetWorksheetReport(IRenveFenDbContext db, string calculationType, int calculationID, int worksheetRow)
        {
            RenveFen.Framework.Model.Entities.MergedReport mergedReport = await DatabaseSelector.SelectWorksheetReportByCalculationTypeIDAndRow(db, calculationType, calculationID, worksheetRow);
            // The selected report's fields are copied onto a new WorksheetReport, so the returned
            // object is separate from the entity that was read.
            return InitHelper.CopyFrom(new WorksheetReport(), mergedReport);
        }

        /// <summary>
        /// Gets all reports which can be rendered into a workbook of the given calculation type with the given calculation id, encoded as XML.
        /// </summary>
        /// <param name="db">The database context with which to access the database.</param>
        /// <param name="calculationType">The type of calculation whose reports to get.</param>
        /// <param name="calculationID">The identifier of the calculation whose reports to get.</param>
        /// <returns>An XML encoded string containing worksheet report data from all worksheet reports which could be rendered into a workbook of the given calculation type with the given calculation id.</returns>
        public static async Task<string> GetWorksheetReportListXML(IRenveFenDbContext db, string calculationType, int calculationID)
        {
            List<RenveFen.Framework.Model.Entities.MergedReport> mergedReports = await DatabaseSelector.SelectWorksheetReportsByCalculationTypeAndID(db, calculationType, calculationID);
            XmlList reportsList = new XmlList("wrl");
            for (int i = 0; i < mergedReports.Count; i++)
            {
                RenveFen.Framework.Model.Entities.MergedReport mergedReport = mergedReports[i];
                WorksheetReport report = InitHelper.CopyFrom(new WorksheetReport(), mergedReport);
                reportsList.Add(report);
            }

            // Reports are read from the database before the workbook is fetched; the two lists are
            // built independently and only combined in the result.
            RenderedWorkbookContainer container = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, calculationType, calculationID, 0);
            List<CellRange> usedRows = WorkbookUtils.GetUsedRows(WorkbookUtils.GetHiddenReportWorksheet(container.RenderedWorkbook));

            XmlList rowList = new XmlList("rwl");
            for (int i = 0; i < usedRows.Count; i++)
            {
                CellRange row = usedRows[i];
                if (!WorkbookUtils.IsSpecialRowEmpty(row))
                {
                    // The row's zero-based top index doubles as the report's ID, which ties each
                    // entry to the worksheetRow value GetWorksheetReport takes.
                    int worksheetRow = row.TopRowIndex;
                    // The first cell holds a formula referencing the placed report's location;
                    // Remove(0, 1) strips the leading "=" before splitting it into sheet and cell,
                    // and only the sheet part is kept.
                    string sheet = WorkbookUtils.GetSheetAndCell(Convert.ToString(((CellRange)row[0, 0]).Formula).Remove(0, 1)).Item1;
                    string reportName = Convert.ToString(((CellRange)row[0, 1]).Value);

                    ReportWorksheet reportWorksheet = new ReportWorksheet() { ID = worksheetRow, Sheet = sheet, ReportName = reportName };
                    rowList.Add(reportWorksheet);
                }
            }

            // "rl" holds the report list "wrl" followed by the row list "rwl", in that order.
            XmlList xmlList = new XmlList("rl");
            xmlList.Add(reportsList);
            xmlList.Add(rowList);
            return xmlList.ToXML().ToString(SaveOptions.DisableFormatting);
        }
    }
}
