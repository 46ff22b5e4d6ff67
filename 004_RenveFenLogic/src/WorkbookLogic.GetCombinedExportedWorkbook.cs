/*
 * Builds one exported Excel workbook from a list of calculation grid results, using the passed
 * workbook as the style base or as the existing file to extend. Each calculation is written to a
 * new sheet at the front of the workbook. Each sheet's Tag carries an ExportSheetData holding the
 * comments and cell mappings to apply later. Hidden metadata sheets are then removed, protected
 * sheets are unprotected where possible, and mappings and comments are added. Temporary "tx__"
 * sheet names are resolved and the index sheet is rebuilt. The workbook is saved as XLSX bytes and
 * returned with any protection messages, while progress is reported in five steps over the
 * wait-operation channel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.Spreadsheet;
using MoreLinq;
using Serilog;
using RenveFen.Data;
using RenveFen.Data.DTO;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer;
using RenveFen.Utilities;
using RenveFen.Utilities.Comments;
using RenveFen.Utilities.WaitOperations;
using RenveFen.Framework.Model;

namespace RenveFen.Logic
{
    /// <summary>
    /// Functions related to the RenveFen Excel addin.
    /// </summary>
    public static partial class WorkbookLogic
    {
        /// <summary>
        ///     Exports grid results to a combined workbook, using a provided workbook as a style base.
        /// </summary>
        /// <param name="db">Database context.</param>
        /// <param name="calculations">List of grid results to combine and export.</param>
        /// <param name="workbook">Workbook to create the new workbook from.</param>
        /// <param name="newCommentsForPeriod">List of new comments to export, each with optional cell range location.</param>
        /// <param name="indexDate">Date used to increase comment date range by three months and display on the index sheet.</param>
        /// <returns>A workbook beloning to a result set with information about protected sheets encountered during export.</returns>
        public static async Task<ExportedWorkbookData> GetCombinedExportedWorkbook(
            IRenveFenDbContext db,
            List<GridResult> calculations,
            IWorkbook workbook,
            List<CommentStoreItems> newCommentsForPeriod,
            Dictionary<string, string> usersList,
            DateTime indexDate)
        {
            using (ScopedWatch.TraceLeave(new Traceable(), nameof(GetCombinedExportedWorkbook), ("traceLevel", "2").ToTraceType()))
            {
                // Batches the workbook changes until the matching EndUpdate near the end of the
                // method.
                workbook.BeginUpdate();

                IWaitOperationUpdateChannel updateChannel = WaitOperationUpdateChannel.GetWaitOperationUpdateChannel();

                // The total of 5 steps matches the progress updates sent below, numbered 1 to 4.
                var operation = new MeasuredWaitOperationTask("Constructing export workbook...", "Building file...", 5);

                await updateChannel.SendUpdateAsync(operation);

                List<ExportProtectionIssue> sheetProtectionIssues = new();
                List<Worksheet> unableToUnprotectSheets = new();
                List<Worksheet> unableToFindProtectedSheets = new();

                // A base workbook with more than one sheet is treated as an existing export to
                // extend; a single sheet is only the style template.
                var addToExisting = workbook.Sheets.Count > 1;
                await AddRenveFenStylesToWorkbook(db, workbook);

                // Kept as a reference to this sheet object, so it stays valid after the
                // calculation sheets are inserted in front of it.
                var renvefenStyleSheet = workbook.Worksheets[0];

                if (addToExisting)
                {
                    await updateChannel.SendUpdateAsync(operation.UpdateTask("Processing calculation workbook...", 1));

                    // Each row of the hidden comment sheet holds a key in column 0 and a formula
                    // naming a cell in column 1. For example, a row "Key1" | "=Sheet1!B5" resolves
                    // to cell Sheet1!B5 and collects every new comment whose CellAddressBox is
                    // "Key1". Rows with no text key are skipped, repeated keys keep the first row,
                    // and keys pointing at the same cell have their comments merged.
                    var commentStateMap = GetUsedRangeAsRows(WorkbookUtils.GetHiddenCommentWorkSheet(workbook))
                        .Where(x => x[0, 0].Value != null && x[0, 0].Value.TextValue != null)
                        .DistinctBy(x => x[0, 0].Value.TextValue)
                        .ToDictionary(x => x[0, 0].Value.TextValue, x => x[0, 1])
                        .Select(x => new
                        {
                            Cell = workbook.Range[x.Value.Formula.TrimStart('=')][0, 0],
                            Comment = (newCommentsForPeriod ?? new List<CommentStoreItems>()).Where(y => y.CellAddressBox == x.Key).ToList()
                        })
                        .GroupBy(x => x.Cell)
                        .ToDictionary(x => x.Key, x => x.SelectMany(y => y.Comment).ToList());
                    // Every sheet present at this point is tagged with only the comments whose
                    // cells lie on that sheet, and with no mappings.
                    workbook.Worksheets.ToList().ForEach(x => x.Tag = new ExportSheetData(true, commentStateMap.Where(y => y.Key.Worksheet.Name == x.Name).ToDictionary(y => y.Key, y => y.Value.AsReadOnly()), null));
                }

                await updateChannel.SendUpdateAsync(operation.UpdateTask("Combining exported calculation data...", 2));

                // Counts the CFC calculations so that each can get a numbered sheet name;
                // FirstOrDefault with ?. lets results without a CalcType count as non-CFC.
                var calcCounter = calculations.Count(x => (x.LocalData.FirstOrDefault(y => y is CalcType) as CalcType)?.Value == "CFC");
                List<GridResult> reversedcalcs = new(calculations);
                // Each sheet is inserted at index 0, so walking the list backwards leaves the
                // sheets in the original order: for A, B, C the inserts give [C], then [B, C],
                // then [A, B, C].
                reversedcalcs.Reverse();
                string txPrefix = "tx__";
                foreach (var calc in reversedcalcs)
                {
                    var grid = calc.Grid;
                    // First throws InvalidOperationException if a result has no CalcType entry.
                    var calculationType = calc.LocalData.First(x => x is CalcType) as CalcType;
                    var sheetNames = workbook.Sheets.Select(s => s.Name).ToList();

                    var existingName = txPrefix + calculationType.Value;

                    if (existingName == txPrefix + "CFC")
                    {
                        // CFC sheets skip the tx__ prefix and count down; with three CFC results,
                        // the last one gets "CFC 3" and the first gets "CFC 1".
                        existingName = ("CFC " + calcCounter).EscapeName();
                        calcCounter--;
                    }

                    // When the helper returns a different name, the sheet already holding
                    // existingName is renamed to it, which frees that name for the new sheet.
                    var adjustedName = Global.CreateUniqueName(existingName, sheetNames);

                    if (existingName != adjustedName)
                    {
                        workbook.Worksheets[existingName].Name = adjustedName.EscapeName();
                    }

                    var newSheet = workbook.Worksheets.Insert(0);
                    newSheet.Name = existingName.EscapeName();

                    WriteCalculationToWorksheet(calc, newSheet);

                    // Maps the address of every cell marked "W" to itself. ToDictionary throws if
                    // two such cells share an address.
                    var cellTable = grid.Rows.Where(x => x.Cells != null).SelectMany(x =>
                        x.Cells.Where(y => y.IndicatorText == "W").Select(cell => new { CellDefinition = cell, RowDefinition = x }))
                        .ToDictionary(x => grid.Rows[grid.Rows.IndexOf(x.RowDefinition)].Cells[x.RowDefinition.Cells.IndexOf(x.CellDefinition)].CellAddress, x => grid.Rows[grid.Rows.IndexOf(x.RowDefinition)].Cells[x.RowDefinition.Cells.IndexOf(x.CellDefinition)].CellAddress);

                    var calcKey = calculationType.Value;

                    // The calculation type values below are turned into the shorter keys that are
                    // passed to RebuildAddressMatrix.
                    if (calcKey == "GL_Recon" || calcKey == "GL_Reconciliation")
                    {
                        calcKey = "GLRecon";
                    }

                    if (calcKey == "Provisional_Summary")
                    {
                        calcKey = "ProvSummary";
                    }

                    if (calcKey == "Provisional_CTC")
                    {
                        calcKey = "ProvCTC";
                    }

                    if (calcKey == "Disclosure_DT")
                    {
                        calcKey = "DDT";
                    }

                    if (calcKey == "Disclosure_IS")
                    {
                        calcKey = "DISBS";
                    }

                    // Runs before the comment mapping below, which resolves comment addresses
                    // through this grid.
                    grid.RebuildAddressMatrix(calcKey);

                    Dictionary<DevExpress.Spreadsheet.Cell, ReadOnlyCollection<CommentStoreItems>> commentAddressMapping;
                    // Comments without an address, or whose address does not convert, are dropped.
                    // The rest are grouped by the cell they resolve to on the new sheet.
                    commentAddressMapping = (newCommentsForPeriod ?? new List<CommentStoreItems>()).Where(x => x.CellAddressBox != null).Select(
                        x => new { CellAddressBox = x.CellAddressBox.ToCellAddressBox(), Comment = x })
                        .Where(x => x.CellAddressBox != null).Select(
                            x => new { Cell = x.CellAddressBox.GetCell(grid, newSheet), Comment = x.Comment }).GroupBy(x => x.Cell).Select(
                                x => new { Cell = x.Key, Comment = x.Select(y => y.Comment).ToList() }).ToDictionary(
                                    x => x.Cell,
                                    x => x.Comment.AsReadOnly());

                    // Calculation sheets are marked false and carry the "W" cell table as their
                    // mappings.
                    newSheet.Tag = new ExportSheetData(false, commentAddressMapping, cellTable);
                }

                // These metadata sheets are removed from the export.
                List<Worksheet> worksheets = workbook.Worksheets.Where(s => s.Name == "#####MAPPINGS#####"
                  || s.Name == "#####GROUPINGS#####"
                  || s.Name == "#####REPORTS#####"
                  || s.Name == "#####COMMENTS#####"
                  || s.Name == "#####ATTACHMENTS#####").ToList();

                foreach (Worksheet sheet in worksheets)
                {
                    workbook.Worksheets.Remove(sheet);
                }
                List<Worksheet> updatedWorksheets = new(workbook.Worksheets);
                // A snapshot is taken after the removals. Sheets that fail to unprotect are
                // reported in the returned messages; sheets that succeed go into
                // unableToFindProtectedSheets, which is not reported.
                foreach (Worksheet sheet in updatedWorksheets)
                {
                    if (sheet.IsProtected && !unableToUnprotectSheets.Contains(sheet) && !unableToFindProtectedSheets.Contains(sheet))
                    {
                        if (WorkbookUtils.TryUnprotectSheet(sheet, true) != WorkbookUtils.UnprotectSheetResult.SucessfullyExposed)
                        {
                            unableToUnprotectSheets.Add(sheet);
                        }
                        else
                        {
                            unableToFindProtectedSheets.Add(sheet);
                        }
                    }
                }

                if (!addToExisting)
                {
                    // With no existing export, the style template sheet is dropped once its styles
                    // have been copied in.
                    renvefenStyleSheet.Workbook.Worksheets.Remove(renvefenStyleSheet);
                }

                await updateChannel.SendUpdateAsync(operation.UpdateTask("Rebuilding workbook index page...", 3));

                if (addToExisting)
                {
                    // Builds the index once here, and again after the tx__ renames below.
                    CreateIndexSheetForExportedFile(workbook, indexDate);
                }

                await updateChannel.SendUpdateAsync(operation.UpdateTask("Adding calculation navigation and comments to exported workbook...", 4));
                // For each sheet: recon formulas are stripped, shapes are cleared, and the tagged
                // mappings and comments are applied, collecting any protection issues. The view is
                // then reset to A1.
                foreach (var wb in workbook.Worksheets)
                {
                    if (WorkbookUtils.IsReconSheet(wb))
                    {
                        WorkbookUtils.RemoveReconFormulas(wb);
                    }

                    if (wb.IsProtected)
                    {
                        // The result is ignored here; unprotect failures were already recorded
                        // above.
                        WorkbookUtils.TryUnprotectSheet(wb, false);
                    }
                  
                    if (wb.Shapes != null && wb.Shapes.Any())
                    {
                        wb.Shapes.Clear();
                    }

                    if (wb.Tag is ExportSheetData)
                    {
                        var sheetTag = (ExportSheetData)wb.Tag;
                        var cellAddressComment = AddCalculationMappingsToWorkBook(sheetTag.Mappings);
                        sheetProtectionIssues.AddRange(cellAddressComment);
                        sheetProtectionIssues.AddRange(AddCommentsToWorkbook(sheetTag.Comments, usersList));
                    }

                    // Any error from resetting the selection or scroll position is swallowed, so
                    // that one sheet cannot stop the export.
                    try
                    {
                        wb.Cells["$A$1"].Select();
                        wb.ScrollTo(0, 0);
                        wb.ActiveView.IsSelected = false;
                    }
                    catch
                    {
                        // Ignore.
                    }
                }

                // Pairs each temporary name with its plain form, for example "tx__GL_Recon" with
                // "GL_Recon".
                var conflictingSheets = workbook.Worksheets.Where(x => x.Name.StartsWith(txPrefix)).ToDictionary(x => x.Name, x => x.Name.Substring(txPrefix.Length));

                foreach (var name in conflictingSheets)
                {
                    var conflictingSheet = workbook.Worksheets.SingleOrDefault(x => x.Name == name.Value);
                    if (conflictingSheet != null)
                    {
                        // A sheet already holding the plain name gets the first free suffix, such
                        // as "GL_Recon 0", then "GL_Recon 1", so the exported sheet can take the
                        // name.
                        var uniqueName = Enumerable.Range(0, int.MaxValue).Select(i => conflictingSheet.Name + " " + i).First(x => workbook.Worksheets.All(s => s.Name != x));
                        Log.Information("Calculation Export: Renaming exported sheet from {0} to name {1}", conflictingSheet.Name, uniqueName);
                        conflictingSheet.Name = uniqueName;
                    }

                    Log.Information("Calculation Export: Renaming exported sheet from {0} to name {1}", name.Key, name.Value);
                    workbook.Worksheets[name.Key].Name = name.Value;
                }

                if (addToExisting)
                {
                    // Rebuilt after the renames so that it runs against the final sheet names.
                    CreateIndexSheetForExportedFile(workbook, indexDate);
                }

                // Ends the batch begun at the start, before the per-sheet view changes and the
                // save.
                workbook.EndUpdate();
                foreach (Worksheet worksheet in workbook.Worksheets)
                {
                    worksheet.ActiveView.IsSelected = false;
                }

                // The first sheet, which is the first calculation, becomes the active sheet in the
                // saved file.
                workbook.Worksheets.ActiveWorksheet = workbook.Worksheets[0];
                workbook.Sheets.ActiveSheet = workbook.Worksheets[0];

                byte[] file = workbook.SaveDocument(DocumentFormat.Xlsx);

                // Unprotect failures are listed first, followed by the issues raised while adding
                // mappings and comments.
                List<string> list = new();
                list.AddRange(unableToUnprotectSheets.Select(x => "Unable to unprotect sheet " + x.Name + "."));
                list.AddRange(sheetProtectionIssues.Select(x => x.Message));

                // Clears the progress task before returning the saved bytes.
                await updateChannel.ClearTaskAsync(operation);

                return new ExportedWorkbookData(file, list);
            }
        }
    }
}
