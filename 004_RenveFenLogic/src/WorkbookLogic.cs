using DevExpress.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Drawing;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using RenveFen.Data.DTO;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using RenveFen.Utilities.Comments;
using static RenveFen.Logic.WorkbookLogic;
using Grid = RenveFen.Data.Grid.Grid;
using GridCell = RenveFen.Data.Grid.Cell;
using GridColumn = RenveFen.Data.Grid.Column;
using GridRow = RenveFen.Data.Grid.Row;
using StyleName = RenveFen.Data.Grid.StyleName;

namespace RenveFen.Logic
{
    public static partial class WorkbookLogic
    {
        private static readonly SHA1CryptoServiceProvider Sha1CryptoServiceProvider = new SHA1CryptoServiceProvider();
        private const string CALCULATION_TYPE_ACCRUAL = "TP";
        private const string CALCULATION_TYPE_PROVISIONAL = "PH";
        private const string CALCULATION_TYPE_TAXRETURN = "TR";

#if NOT_YET_COMPILING // written for another program: Asset, EdsAssembly/db.EdsAssemblies, TaxPropertyValue, WorkFile, CalcSkittle exist nowhere; no caller in 004 (the client has its own CalculationMappingManager.GetCalculationItemDescription)
        public static async Task<string> GetCalculationItemDescription(this IRenveFenDbContext db, int ItemID, string SourceItemTable, string ItemFieldName, string CalcType)
        {
            string returnString = string.Empty;

            // An item with no ID, no table and no field name is shown as "Expected". If only some
            // of these are missing, the normal lookup runs.
            if (ItemID <= 0
                && string.IsNullOrEmpty(SourceItemTable)
                && string.IsNullOrEmpty(ItemFieldName))
            {
                return "Expected";
            }

            // Spaces become underscores so that table names with spaces match the entity type
            // names.
            string tableName = SourceItemTable?.Replace(' ', '_');

            if (string.Equals(tableName, nameof(Asset), StringComparison.OrdinalIgnoreCase))
            {
                // FirstOrDefaultAsync returns null when no row matches, so the caller can get null
                // as well as an empty string.
                returnString = await db.EdsAssemblies.Where((EdsAssembly x) => x.AssetID == ItemID).Select(x => x.EDS_ASSY_Name).FirstOrDefaultAsync();
            }
            else if (string.Equals(tableName, nameof(TaxPropertyValue), StringComparison.OrdinalIgnoreCase))
            {
                returnString = await db.EdsAssemblies.Where((EdsAssembly x) => x.TaxPropertyValueID == ItemID).Select(x => x.EDS_ASSY_Name).FirstOrDefaultAsync();
            }
            else if (string.Equals(tableName, nameof(WorkFile), StringComparison.OrdinalIgnoreCase)
                || string.Equals(tableName, nameof(CalcSkittle), StringComparison.OrdinalIgnoreCase))
            {
                returnString = await db.CalcSkittles.Where((CalcSkittle cs) => cs.CalcSkittleID == ItemID).Select(cs => cs.CalcSkittleName).FirstOrDefaultAsync();
            }

            return returnString;
        }
#endif

        /// <summary>
        /// Yields one range per row from row 0 through the last used cell, each spanning columns 0
        /// to the last used column. The start is always A1, not the used range's own start.
        /// </summary>
        private static IEnumerable<CellRange> GetUsedRangeAsRows(this Worksheet worksheet)
        {
            Cell lastCell = worksheet.GetUsedRange().BottomRightCell;
            for (int rowIndex = 0; rowIndex <= lastCell.RowIndex; rowIndex++)
            {
                yield return worksheet.Range.FromLTRB(0, rowIndex, lastCell.ColumnIndex, rowIndex);
            }
        }

#if NOT_YET_COMPILING // GetCombinedExportedWorkbook: the copy to build is WorkbookLogic.GetCombinedExportedWorkbook.cs (public, the signature its callers use); this one reads GridResult.Calculation/catCalculationMappings/InterweaveCommentStoreIDs, ExportedWorkbookData.ExportedWorkbook and CommentStoreItems.RootID/ParentCommentID, which exist nowhere
        internal static async Task<ExportedWorkbookData> GetCombinedExportedWorkbook(IRenveFenDbContext db, List<GridResult> calculations, IWorkbook workbook, List<CommentStoreItems>? newCommentsForPeriod, Dictionary<int, string> usersList, DateTime indexDate)
        {
            IEnumerable<ExportProtectionIssue>? protectionIssues = Enumerable.Empty<ExportProtectionIssue>();
            IEnumerable<ExportProtectionIssue>? xlsxMappingIssues = Enumerable.Empty<ExportProtectionIssue>();
            IEnumerable<ExportProtectionIssue>? xlsxCommentIssues = Enumerable.Empty<ExportProtectionIssue>();

            // Default newCommentsForPeriod to empty list if null parameter given.
            newCommentsForPeriod ??= new List<CommentStoreItems>();

            // Helper variables.
            Worksheet targetSheet;

            // If multiple calculations have been given, combine them into a single workbook,
            // otherwise just return the single calculation workbook.
            if (calculations.Count > 1)
            {
                foreach (GridResult? calcGridResult in calculations)
                {
                    // The worksheet at the same index as the calculation holds its original grid
                    // sheet. It is hidden after a new sheet is built from the same result. IndexOf
                    // uses equality, so duplicate entries all resolve to the first index.
                    Worksheet calcSheet = workbook.Worksheets[calculations.IndexOf(calcGridResult)];

                    targetSheet = workbook.Worksheets.Add(calcGridResult.SheetName);
                    WriteCalculationToWorksheet(calcGridResult, targetSheet);
                    targetSheet.FreezeRows(0);

                    if (calcGridResult.Calculation.AppendMappingsToCsv)
                    {
                        ReadOnlyCollection<ExportProtectionIssue>? xlsxMappingIssuesTemp = AddCalculationMappingsToWorkBook(calcGridResult.catCalculationMappings);

                        xlsxMappingIssues = xlsxMappingIssues
                            .Concat(xlsxMappingIssuesTemp);
                    }

                    if (calcGridResult.Calculation.AppendCommentsToCsv)
                    {
                        ReadOnlyCollection<ExportProtectionIssue> xlsxCommentIssuesTemp = AddCommentsToWorkbook(calcGridResult.catPerPeriodCellComments, usersList);

                        xlsxCommentIssues = xlsxCommentIssues
                            .Concat(xlsxCommentIssuesTemp);
                    }

                    calcSheet.Visible = false;
                }

                // After merging, sheet 0 (the first original sheet, now hidden) is made active.
                // Interwoven comments below are placed on each calculation's own new sheet.
                targetSheet = workbook.Worksheets[0];
                workbook.Worksheets.ActiveWorksheet = targetSheet;

                foreach (GridResult calcGridResult in calculations)
                {
                    if (calcGridResult.Calculation.InterweaveComments)
                    {
                        targetSheet = workbook.Worksheets[calcGridResult.SheetName];
                        foreach (long commentID in calcGridResult.InterweaveCommentStoreIDs)
                        {
                            CommentStoreItems? rootComment = newCommentsForPeriod
                                .FirstOrDefault(x => x.RootID == commentID);

                            if (rootComment == null)
                            {
                                continue;
                            }

                            List<CommentStoreItems>? replyComments = newCommentsForPeriod
                                .Where(x => x.ParentCommentID == rootComment.CommentID)
                                .OrderBy(x => x.CommentDateTime).ToList();

                            // Comments for cell addresses that never appear in the usage counter
                            // are skipped, not added.
                            if (!calcGridResult.CommentFieldUsageCounter.ContainsKey(rootComment.CellAddress))
                            {
                                continue;
                            }

                            // For each earlier use of this cell address, replies tagged with that
                            // legacy reference are put in front of the date-ordered replies.
                            // Higher indexes are inserted later, so they come first. Replies
                            // matched here also stay in the date-ordered list, so they can appear
                            // twice.
                            for (int i = 0; i < calcGridResult.CommentFieldUsageCounter[rootComment.CellAddress]; i++)
                            {
                                replyComments.InsertRange(0, newCommentsForPeriod.Where(comment => comment.ParentCommentID == rootComment.CommentID && comment.CommentReferenceLegacy == i));
                            }

                            CellAddressingUtils.CellAddressBox? cellAddressBox = CellAddressingUtils.FormatCellAddress(rootComment.CellAddress);

                            Cell target = cellAddressBox.GetCellFromAddressBox(targetSheet);

                            ReadOnlyCollection<ExportProtectionIssue> xlsxCommentIssuesTemp = AddCommentsToWorkbook(new Dictionary<Cell, ReadOnlyCollection<CommentStoreItems>>
                                {
                                    {
                                        target, new[] { rootComment }
                                            .Concat(replyComments)
                                            .ToList()
                                            .AsReadOnly()
                                    }
                                }, usersList);

                            xlsxCommentIssues = xlsxCommentIssues
                                .Concat(xlsxCommentIssuesTemp);
                        }
                    }
                }

                if (xlsxMappingIssues.Any())
                {
                    targetSheet = workbook.Worksheets.Add("Source Mapping");

                    // Count() and ElementAt() re-run the Concat chain on each pass. This makes
                    // writing the list quadratic in the number of issues.
                    for (int i = 0; i < xlsxMappingIssues.Count(); i++)
                    {
                        // Each blocked mapping goes on its own row in column A, starting at A1.
                        targetSheet.Range[$"A{i + 1}"].SetValueFromText(xlsxMappingIssues.ElementAt(i).Message);
                    }
                }

                if (xlsxCommentIssues.Any())
                {
                    targetSheet = workbook.Worksheets.Add("Source Comments");

                    for (int i = 0; i < xlsxCommentIssues.Count(); i++)
                    {
                        targetSheet.Range[$"A{i + 1}"].SetValueFromText(xlsxCommentIssues.ElementAt(i).Message);
                    }
                }

                // Only mapping and comment issues are returned. The first enumerable is always
                // empty here.
                protectionIssues = protectionIssues
                    .Concat(xlsxMappingIssues)
                    .Concat(xlsxCommentIssues);
            }
            else if (calculations.Count == 1)
            {
                targetSheet = workbook.Worksheets[0];
                WriteCalculationToWorksheet(calculations.First(), targetSheet);
                targetSheet.FreezeRows(0);

                if (calculations.Single().Calculation.AppendMappingsToCsv)
                {
                    ReadOnlyCollection<ExportProtectionIssue> xlsxMappingIssuesTemp = AddCalculationMappingsToWorkBook(calculations.Single().catCalculationMappings);

                    xlsxMappingIssues = xlsxMappingIssues
                        .Concat(xlsxMappingIssuesTemp);
                }

                if (calculations.Single().Calculation.AppendCommentsToCsv)
                {
                    ReadOnlyCollection<ExportProtectionIssue> xlsxCommentIssuesTemp = AddCommentsToWorkbook(calculations.Single().catPerPeriodCellComments, usersList);

                    xlsxCommentIssues = xlsxCommentIssues
                        .Concat(xlsxCommentIssuesTemp);
                }

                if (calculations.Single().Calculation.InterweaveComments)
                {
                    foreach (long commentID in calculations.Single().InterweaveCommentStoreIDs)
                    {
                        CommentStoreItems? rootComment = newCommentsForPeriod
                            .FirstOrDefault(x => x.RootID == commentID);

                        if (rootComment == null)
                        {
                            continue;
                        }

                        List<CommentStoreItems>? replyComments = newCommentsForPeriod
                            .Where(x => x.ParentCommentID == rootComment.CommentID)
                            .OrderBy(x => x.CommentDateTime).ToList();

                        if (!calculations.Single().CommentFieldUsageCounter.ContainsKey(rootComment.CellAddress))
                        {
                            continue;
                        }

                        for (int i = 0; i < calculations.Single().CommentFieldUsageCounter[rootComment.CellAddress]; i++)
                        {
                            replyComments.InsertRange(0, newCommentsForPeriod.Where(comment => comment.ParentCommentID == rootComment.CommentID && comment.CommentReferenceLegacy == i));
                        }

                        CellAddressingUtils.CellAddressBox? cellAddressBox = CellAddressingUtils.FormatCellAddress(rootComment.CellAddress);

                        Cell target = cellAddressBox.GetCellFromAddressBox(targetSheet);

                        ReadOnlyCollection<ExportProtectionIssue> xlsxCommentIssuesTemp = AddCommentsToWorkbook(new Dictionary<Cell, ReadOnlyCollection<CommentStoreItems>>
                            {
                                {
                                    target, new[] { rootComment }
                                    .Concat(replyComments)
                                    .ToList()
                                    .AsReadOnly()
                                }
                            }, usersList);

                        xlsxCommentIssues = xlsxCommentIssues
                            .Concat(xlsxCommentIssuesTemp);
                    }
                }

                if (xlsxMappingIssues.Any())
                {
                    targetSheet = workbook.Worksheets.Add("Source Mapping");

                    for (int i = 0; i < xlsxMappingIssues.Count(); i++)
                    {
                        targetSheet.Range[$"A{i + 1}"].SetValueFromText(xlsxMappingIssues.ElementAt(i).Message);
                    }
                }

                if (xlsxCommentIssues.Any())
                {
                    targetSheet = workbook.Worksheets.Add("Source Comments");

                    for (int i = 0; i < xlsxCommentIssues.Count(); i++)
                    {
                        targetSheet.Range[$"A{i + 1}"].SetValueFromText(xlsxCommentIssues.ElementAt(i).Message);
                    }
                }

                protectionIssues = protectionIssues
                    .Concat(xlsxMappingIssues)
                    .Concat(xlsxCommentIssues);
            }
            else
            {
                // With no calculations, an empty result is returned and the workbook is not saved.
                return new();
            }

            foreach (Worksheet worksheet in workbook.Worksheets.Cast<Worksheet>())
            {
                foreach (CellRange cell in worksheet.GetDataRange())
                {
                    // Text cells that the spreadsheet read as dates are written back as real
                    // dates, unless their format names DateTime or their parsed date is in 1899.
                    // 1899 is the epoch year of spreadsheet serial dates.
                    if (cell.Value.IsDateTime &&
                        cell.EditValueType == CellValueType.Text &&
                        !cell.GetCellFormatString().Contains("DateTime") &&
                        !cell.GetCellFormatAsParsedDateTime().Year.Equals(1899))
                    {
                        cell.Value = cell.Value.DateTimeValue;
                    }

                    // Formulas that evaluate to an error are removed, so the saved file carries no
                    // error formulas.
                    if (cell.Formula != "" && cell.Value.IsError)
                    {
                        cell.Formula = "";
                    }
                }
            }

            return new ExportedWorkbookData()
            {
                ExportedWorkbook = calculations.First().IsMapSheet
                    ? workbook.SaveDocument(DocumentFormat.Xlam)
                    : workbook.SaveDocument(DocumentFormat.Xlsx),

                HasMergedSheets = calculations.Count > 1,
                ExportProtectionIssues = protectionIssues
            };
        }
#endif

        /// <summary>
        /// Gets the cell at the box's current row and column as a single-cell range.
        /// </summary>
        private static Cell GetCellFromAddressBox(this CellAddressingUtils.CellAddressBox cellAddressBox, Worksheet worksheet)
        {
            // treat this method as a workaround for accessing cell as specified
            return worksheet.Range
                .FromLTRB(
                    cellAddressBox.CurrentColumnIndex,
                    cellAddressBox.CurrentRowIndex,
                    cellAddressBox.CurrentColumnIndex,
                    cellAddressBox.CurrentRowIndex)[0];
        }

        private static void WriteCalculationToWorksheet(GridResult gridResult, Worksheet targetSheet)
        {
            // Only notes styles wrap text. Every other named style has wrapping turned off.
            ReadOnlyCollection<StyleName> requiresWrapText = new(new List<StyleName>() { StyleName.Notes_Style_UnProtected, StyleName.Notes_Style_Protected, StyleName.Notes_Style_Table_UnProtected });

            Grid grid = gridResult.Grid;

            List<int> indexesToIgnore = new();
            // Collect hidden column indexes from last to first, so the list is in descending
            // order. Each cell at or after a hidden column moves one place left per such column.
            // Example: with columns 1 and 3 hidden, a cell in column 4 lands in column 2.
            for (int i = grid.Columns.Count - 1; i >= 0; i--)
            {
                if (grid.Columns[i]?.Visible == false)
                {
                    indexesToIgnore.Add(i);
                }
            }

            foreach (GridRow? row in grid.Rows)
            {
                if (row.Cells is null)
                {
                    continue;
                }

                CellRange? tRow = targetSheet.Rows[row.RowIndex];
                foreach (GridCell cell in row.Cells)
                {
                    GridColumn? colTemp = grid.Columns[cell.ColumnIndex];

                    if (indexesToIgnore.Contains(cell.ColumnIndex))
                    {
                        continue;
                    }

                    int adjustedCellColumnIndex = cell.ColumnIndex;

                    // Cells in hidden columns are skipped above, so only visible cells are
                    // shifted here.
                    foreach (int ignoreColumnIndex in indexesToIgnore)
                    {
                        if (cell.ColumnIndex >= ignoreColumnIndex)
                        {
                            adjustedCellColumnIndex--;
                        }
                    }

                    CellRange? cellRange = tRow[0, adjustedCellColumnIndex];

                    if (cell.SpanColumns.HasValue)
                    {
                        int spanColumns = cell.SpanColumns.Value;

                        // The span shrinks by one for each hidden column that lies inside the
                        // columns it covers.
                        foreach (int ignoreColumnIndex in indexesToIgnore)
                        {
                            if (ignoreColumnIndex >= cell.ColumnIndex && ignoreColumnIndex < cell.ColumnIndex + cell.SpanColumns.Value)
                            {
                                spanColumns--;
                            }
                        }

                        int adjustedCellLastColumn = adjustedCellColumnIndex + spanColumns - 1;
                        // Merge only when the adjusted span covers two or more columns. A span of
                        // 1 or less keeps the single cell picked above.
                        if (adjustedCellLastColumn - adjustedCellColumnIndex > 0)
                        {
                            cellRange = targetSheet.Range.FromLTRB(
                                adjustedCellColumnIndex,
                                row.RowIndex,
                                adjustedCellLastColumn,
                                row.RowIndex);

                            RangeExtensions.Merge(cellRange);
                        }
                    }

                    if (cell.Style.HasValue)
                    {
                        // The style is looked up by its enum name, so the workbook must already
                        // contain a style with that name.
                        cellRange.Style = targetSheet.Workbook.Styles[cell.Style.Value.ToString()];
                        cellRange.Alignment.WrapText = requiresWrapText.Contains(cell.Style.Value);
                    }
                    else
                    {
                        // Cells without a style get a fixed 8pt Arial font.
                        cellRange.Font.Name = "Arial";
                        cellRange.Font.Size = 8;
                    }

                    if (colTemp.ColumnType == GridColumn.ColumnTypes.Data)
                    {
                        if (cell.ValueType == null)
                        {
                            if (cell.Value != null)
                            {
                                // Commas become dots before parsing with the invariant culture, so
                                // "1,5" is stored as the number 1.5. A value that still fails to
                                // parse is written as text.
                                if (double.TryParse(cell.Value.Replace(",", ".").Trim(), System.Globalization.NumberStyles.Float,
                                    System.Globalization.CultureInfo.InvariantCulture, out double number2))
                                {
                                    cellRange.Value = number2;
                                }
                                else
                                {
                                    cellRange.SetValueFromText(cell.Value.Trim());
                                }
                            }
                            else
                            {
                                cellRange.Value = cell.Value;
                            }

                        }
                        else if (cell.ValueType == typeof(string))
                        {
                            // The leading apostrophe keeps the spreadsheet from reading a string
                            // value as a number, date or formula.
                            cellRange.Value = "'" + cell.Value;
                        }
                        else if (cell.ValueType == typeof(decimal))
                        {
                            // Unlike the untyped branch, this does not check for null, so a
                            // decimal cell needs a non-null value.
                            if (double.TryParse(cell.Value.Replace(",", ".").Trim(), System.Globalization.NumberStyles.Float,
                                System.Globalization.CultureInfo.InvariantCulture, out double number))
                            {
                                cellRange.Value = number;
                            }
                            else
                            {
                                cellRange.SetValueFromText(cell.Value.Trim());
                            }
                        }
                        else
                        {
                            cellRange.Value = cell.Value;
                        }
                    }
                }
            }

            foreach (GridColumn? column in grid.Columns)
            {
                // Map the grid column to its worksheet column by subtracting the number of hidden
                // columns that come before it.
                int adjustedColumnIndex = column.ColumnIndex - indexesToIgnore.Count(x => x < column.ColumnIndex);

                Column workbookColumn = targetSheet.Columns[adjustedColumnIndex];
                workbookColumn.AutoFit();
                // Adds two units to each auto-fitted width as padding.
                workbookColumn.ColumnWidth += 2;
            }

            // Assumes the grid has at least one row. An empty row list makes Last() throw.
            targetSheet.Rows.AutoFit(0, grid.Rows.Last().RowIndex);
        }

        private static ReadOnlyCollection<ExportProtectionIssue> AddCalculationMappingsToWorkBook(IReadOnlyDictionary<Cell, Cell> mappings)
        {
            List<ExportProtectionIssue> protectionIssues = new();

            // Mappings with no target are skipped. The key itself is assumed to be non-null.
            foreach (KeyValuePair<Cell, Cell> mapping in mappings.Where(x => x.Value != null))
            {
                Cell? sourceCell = mapping.Key;
                Cell? targetCell = mapping.Value;

                // Setting hyperlinks on protected sheet will throw an exception.
                if (sourceCell.Worksheet.IsProtected)
                {
                    protectionIssues.Add(new ExportProtectionIssue(
                        ExportProtectionIssue.Type.Mapping, sourceCell, $"Unable to add source mapping for mapping from {sourceCell.AbsoluteAddressWithSheet()} to {targetCell.AbsoluteAddressWithSheet()}."));
                }
                else
                {
                    // Link the source cell to the target.
                    Style oldSourceStyle = sourceCell.Style;

                    sourceCell.Worksheet.Hyperlinks.Add(sourceCell, targetCell.GetReferenceA1(ReferenceElement.RowAbsolute | ReferenceElement.ColumnAbsolute | ReferenceElement.IncludeSheetName), false, sourceCell.Value.TextValue);

                    sourceCell.Style = oldSourceStyle;
                    sourceCell.Font.UnderlineType = UnderlineType.Single;
                    sourceCell.Font.Color = Color.Blue;
                }

                // Setting hyperlinks on protected sheet will throw an exception.
                if (targetCell.Worksheet.IsProtected)
                {
                    protectionIssues.Add(new ExportProtectionIssue(
                        ExportProtectionIssue.Type.Mapping, sourceCell, $"Unable to add target mapping for mapping from {sourceCell.AbsoluteAddressWithSheet()} to {targetCell.AbsoluteAddressWithSheet()}."));
                }
                else
                {
                    // Link the target cell to the source.
                    Style oldTargetStyle = targetCell.Style;
                    // The target's number format is also saved and restored, so the link does not
                    // change how its value is shown.
                    string oldTargetNumberFormat = targetCell.NumberFormat;

                    targetCell.Worksheet.Hyperlinks.Add(targetCell, sourceCell.GetReferenceA1(ReferenceElement.RowAbsolute | ReferenceElement.ColumnAbsolute | ReferenceElement.IncludeSheetName), false, targetCell.Value.TextValue);

                    targetCell.Style = oldTargetStyle;
                    targetCell.NumberFormat = oldTargetNumberFormat;
                    targetCell.Font.UnderlineType = UnderlineType.Single;
                    targetCell.Font.Color = Color.Blue;
                }
            }

            return protectionIssues.AsReadOnly();
        }

        private static ReadOnlyCollection<ExportProtectionIssue> AddCommentsToWorkbook(IReadOnlyDictionary<Cell, ReadOnlyCollection<CommentStoreItems>> comments, Dictionary<int, string> usersList)
        {
            List<ExportProtectionIssue> protectionIssues = new();

            foreach (KeyValuePair<Cell, ReadOnlyCollection<CommentStoreItems>> storedCellComments in comments)
            {
                Cell? location = storedCellComments.Key;
                List<string>? textComponents = storedCellComments.Value.Select(x => x.Comment).ToList();

                if (location.Worksheet.IsProtected)
                {
                    // The issue reports how many comments were dropped. Nothing is written to a
                    // protected sheet.
                    protectionIssues.Add(new ExportProtectionIssue(
                        ExportProtectionIssue.Type.Comment, location, $"Unable to add {textComponents.Count} comment(s) to cell {location.AbsoluteAddressWithSheet()}."));
                    continue;
                }

                // Reuse the cell's existing comment if there is one, otherwise create an empty
                // one. New text is added after any existing text, with a blank line between
                // entries.
                Comment comment = location.Worksheet.Comments.FirstOrDefault(x => x.Cell.Reference == location.Reference) ?? location.Worksheet.Comments.Add(location, "RenveFen", string.Empty);

                if (comment.Text != string.Empty)
                {
                    textComponents.Insert(0, comment.Text);
                }
                string newCommentsForPeriod = string.Join("\n\n", textComponents);

                comment.Text = newCommentsForPeriod;
                // The author is set again because a reused comment may have had a different
                // author.
                comment.Author = "RenveFen";
                comment.Visible = true;
            }

            return protectionIssues.AsReadOnly();
        }

        /// <summary>
        /// Records a cell whose mapping or comment could not be written because its sheet is
        /// protected.
        /// </summary>
        internal class ExportProtectionIssue
        {
            public ExportProtectionIssue(Type type, Cell cell, string message)
            {
                this.IssueType = type;
                this.Cell = cell;
                this.Message = message;
            }

            public Type IssueType { get; }
            public Cell Cell { get; }
            public string Message { get; }

            public enum Type
            {
                Comment = 1,
                Mapping = 2
            }
        }
    }
}
