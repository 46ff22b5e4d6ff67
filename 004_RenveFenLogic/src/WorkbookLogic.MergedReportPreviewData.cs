using Newtonsoft.Json;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Security;
using RenveFen.Utilities;
using System.Threading.Tasks;
using DevExpress.Spreadsheet;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Web.UI;
using System.Globalization;
using System.Data;
using System.Web.UI.WebControls;
using System.Runtime.Remoting.Contexts;
using System.Security.AccessControl;
using System.Windows.Forms;
using System.Runtime.Remoting.Lifetime;
using System.Data.Entity;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Linq.Expressions;
using System.Data.Entity.Infrastructure.MappingViews;
using System.Data.Entity.Migrations;
using RenveFen.Utilities.Exceptions;
using System.Drawing;

namespace RenveFen.Logic
{
    public static partial class WorkbookLogic
    {
        private static string GetWorksheetCellText(Cell cell)
        {
            // A missing cell reads as an empty string.
            if (cell == null)
                return String.Empty;
            else if (cell.Value.IsNumeric)
                return cell.Value.NumericValue.ToString("G17", CultureInfo.InvariantCulture);
            else
                return cell.Value.TextValue ?? cell.Value.ToString();
        }

        /// <summary>
        /// Rows are keyed by worksheet row index. Only existing cells inside the data range and
        /// left of projectedColumnCount are read. Rows without meaningful content are dropped, and
        /// the result is ordered by row index.
        /// </summary>
        private static List<WorksheetProjectedRowData> BuildWorksheetProjectedRows(Worksheet worksheet, int projectedColumnCount, int projectedKeyColumnIndex = -1)
        {
            // A zero column count means nothing is projected, so the worksheet is not read at all.
            if (projectedColumnCount == 0)
                return new List<WorksheetProjectedRowData>();
            var dataRange = worksheet.GetDataRange();
            if (dataRange == null)
                return new List<WorksheetProjectedRowData>();
            var rowsByIndex = new Dictionary<int, WorksheetProjectedRowData>();
            foreach (var cell in dataRange.ExistingCells)
            {
                if (cell.RowIndex < dataRange.TopRowIndex || cell.RowIndex > dataRange.BottomRowIndex || cell.ColumnIndex < 0 || cell.ColumnIndex >= projectedColumnCount)
                    continue;
                if (!rowsByIndex.TryGetValue(cell.RowIndex, out WorksheetProjectedRowData projectedRow))
                {
                    projectedRow = new WorksheetProjectedRowData(cell.RowIndex, projectedColumnCount);
                    rowsByIndex[cell.RowIndex] = projectedRow;
                }
                // The key-column flag lets the row record data specific to that column, such as
                // the key fill colour used later.
                projectedRow.ApplyCell(cell, cell.ColumnIndex, cell.ColumnIndex == projectedKeyColumnIndex);
            }
            return rowsByIndex.Values
                .Where(row => row.HasMeaningfulContent)
                .OrderBy(row => row.RowIndex)
                .ToList();
        }

        /// <summary>
        /// Places each projected value back at its original column position. For example, selected
        /// columns {0, 3} give lines of width 4, where slots 1 and 2 stay null and slots 0 and 3
        /// hold the values.
        /// </summary>
        private static List<string[]> RebuildLeftFileLinesFromProjectedRows(IReadOnlyList<WorksheetProjectedRowData> projectedRows, IReadOnlyList<int> originalSelectedColumnList)
        {
            var width = originalSelectedColumnList.Count == 0 ? 0 : originalSelectedColumnList.Max() + 1;
            var leftFileLines = new List<string[]>(projectedRows.Count);
            foreach (var projectedRow in projectedRows)
            {
                var line = new string[width];
                for (var i = 0; i < originalSelectedColumnList.Count; i++)
                {
                    var originalIndex = originalSelectedColumnList[i];
                    // A null value becomes an empty string, so the selected positions are never
                    // null.
                    line[originalIndex] = projectedRow.ProjectedValues[i] ?? String.Empty;
                }
                leftFileLines.Add(line);
            }
            return leftFileLines;
        }

        /// <summary>
        /// Groups worksheet row indexes by upper-cased key, so "ab" and "AB" count as the same key.
        /// A blank key still forms a group of its own.
        /// </summary>
        private static Dictionary<string, List<int>> GetWorksheetProjectedKeyRows(IReadOnlyList<WorksheetProjectedRowData> projectedRows, int projectedKeyColumnIndex)
        {
            var rowsByKey = new Dictionary<string, List<int>>();
            if (projectedRows == null || projectedKeyColumnIndex < 0)
                return rowsByKey;
            foreach (var projectedRow in projectedRows)
            {
                var normalizedKey = (projectedRow.ProjectedValues[projectedKeyColumnIndex] ?? String.Empty).ToUpperInvariant();
                if (!rowsByKey.TryGetValue(normalizedKey, out List<int> rowIndexes))
                {
                    rowIndexes = new List<int>();
                    rowsByKey[normalizedKey] = rowIndexes;
                }
                rowIndexes.Add(projectedRow.RowIndex);
            }
            return rowsByKey;
        }

        /// <summary>
        /// Collects upper-cased keys whose key cell has exactly the palette fill for the given
        /// highlight. Blank keys are left out.
        /// </summary>
        private static HashSet<string> GetWorksheetProjectedKeysWithHighlight(IReadOnlyList<WorksheetProjectedRowData> projectedRows, int projectedKeyColumnIndex, MergedReportRowHighlight highlight)
        {
            var keys = new HashSet<string>();
            var expectedFill = MergedReportRowHighlightPalette.GetFillColor(highlight);
            if (projectedRows == null || projectedKeyColumnIndex < 0)
                return keys;
            foreach (var projectedRow in projectedRows)
            {
                if (projectedRow.KeyFillColor != expectedFill)
                    continue;
                var normalizedKey = (projectedRow.ProjectedValues[projectedKeyColumnIndex] ?? String.Empty).ToUpperInvariant();
                if (!String.IsNullOrWhiteSpace(normalizedKey))
                    keys.Add(normalizedKey);
            }
            return keys;
        }

        /// <summary>
        /// Clears the "previous duplicate, now unique" fill once a key occurs in exactly one row.
        /// Keys are matched against upper-cased dictionary keys, so callers must pass them
        /// upper-cased.
        /// </summary>
        private static void ClearDuplicateHighlightForNowUniqueKeys(Worksheet worksheet, int projectedKeyColumnIndex, int projectedColumnCount, IEnumerable<string> affectedKeys)
        {
            // The worksheet is re-read here so that the counts reflect its current contents, not
            // an earlier snapshot.
            var projectedKeyRows = GetWorksheetProjectedKeyRows(BuildWorksheetProjectedRows(worksheet, projectedColumnCount), projectedKeyColumnIndex);
            foreach (var key in affectedKeys.Where(key => key != null).Distinct())
            {
                if (!projectedKeyRows.TryGetValue(key, out List<int> rowIndexes) || rowIndexes.Count != 1)
                    continue;
                var rowIndex = rowIndexes[0];
                for (var column = 0; column < projectedColumnCount; column++)
                {
                    var cell = worksheet.Cells[rowIndex, column];
                    // Only cells with exactly this fill are cleared. Any other colour in the row
                    // is left alone.
                    if (cell.FillColor == MergedReportRowHighlightPalette.GetFillColor(MergedReportRowHighlight.PreviousImportDuplicateNowUnique))
                        cell.FillColor = Color.Transparent;
                }
            }
        }

        private static MergedReportPreviewData BuildMergedReportPreviewData(List<string[]> leftFileLines, List<string[]> rightFileLines, int keyColumn, List<string> deletedKeysToKeep, bool blankKeptDeletedRows, ISet<string> deletedButKeptKeys = null)
        {
            var originalLines = leftFileLines ?? new List<string[]>();
            var newLines = rightFileLines ?? new List<string[]>();
            // Keys compare case-insensitively through ToUpperInvariant. A null line, or one too
            // short to reach the key column, gets an empty key instead of throwing.
            var merger = new Merger<string[], string>(originalLines, newLines, line =>
            {
                if (line == null || keyColumn < 0 || line.Length <= keyColumn)
                    return String.Empty;
                return line[keyColumn] == null ? String.Empty : line[keyColumn].ToUpperInvariant();
            }, String.IsNullOrEmpty);
            // A null list means every key the merger found deleted is kept. An empty list keeps
            // none. Keys are upper-cased to match the merger's key selector.
            var effectiveDeletedKeysToKeep = (deletedKeysToKeep ?? merger.DeletedKeys.ToList())
                .Select(key => (key ?? String.Empty).ToUpperInvariant())
                .ToList();
            Func<string[], string[]> deletedRowTransformer = null;
            if (blankKeptDeletedRows)
            {
                deletedRowTransformer = row => BuildBlankedMergedReportRow(row, keyColumn);
            }
            var plan = merger.BuildMergePlan(effectiveDeletedKeysToKeep, deletedRowTransformer);
            var mergedLines = plan.Rows.Select(row => row.Item).ToList();
            var highlightedRows = BuildMergeRowHighlights(plan.Rows, keyColumn, deletedButKeptKeys);
            var previewData = new MergedReportPreviewData
            {
                LeftFileLines = originalLines,
                RightFileLines = newLines,
                MergedLines = mergedLines,
                InsertedRows = plan.NewItems,
                DeletedRows = plan.DeletedItems,
                RowHighlights = highlightedRows,
                InsertedRowCount = merger.NewKeys.Count,
                DeletedRowCount = merger.DeletedKeys.Count
            };
            return previewData;
        }

        /// <summary>
        /// Blanks a kept deleted row for the preview: every field but the key column is emptied, so
        /// the row keeps its place and its key (which the row highlights look up) without its old values.
        /// </summary>
        private static string[] BuildBlankedMergedReportRow(string[] row, int keyColumn)
        {
            if (row == null)
                return null;
            var blankedRow = new string[row.Length];
            for (int i = 0; i < row.Length; i++)
                blankedRow[i] = i == keyColumn ? row[i] : String.Empty;
            return blankedRow;
        }

        /// <summary>
        /// Reports keys that occur more often in the old sheet than in the new one while still
        /// present there. For example, 3 old rows and 1 new row give an issue, while 3 old and 0
        /// new give none. The nested scans make this O(old × new).
        /// </summary>
        private static List<MergedReportMergeIssue> BuildMergeIssues(List<string[]> oldSheet, int oldKeyColumn, List<string[]> newSheet, int newKeyColumn)
        {
            // Issues are emitted in the order of each key's first appearance in the old sheet.
            var issues = new List<MergedReportMergeIssue>();
            var processed = new HashSet<int>();
            for (var i = 0; i < oldSheet.Count; i++)
            {
                // Later rows with an already grouped key were marked processed, so each key is
                // reported at most once, under its first old row.
                if (processed.Contains(i))
                    continue;
                // The raw key of the first occurrence is what the issue shows. Grouping uses the
                // comparable form.
                var key = GetMergeKey(oldSheet[i], oldKeyColumn);
                var comparableKey = GetComparableMergeKey(oldSheet[i], oldKeyColumn);
                var originalRows = new List<int> { i };
                var originalCount = 1;
                for (var k = i + 1; k < oldSheet.Count; k++)
                {
                    if (GetComparableMergeKey(oldSheet[k], oldKeyColumn) == comparableKey)
                    {
                        originalCount++;
                        originalRows.Add(k);
                        processed.Add(k);
                    }
                }
                var newRows = new List<int>();
                var newCount = 0;
                for (var k = 0; k < newSheet.Count; k++)
                {
                    if (GetComparableMergeKey(newSheet[k], newKeyColumn) == comparableKey)
                    {
                        newCount++;
                        newRows.Add(k);
                    }
                }
                if (originalCount > newCount && newCount > 0)
                {
                    issues.Add(new MergedReportMergeIssue
                    {
                        Key = key,
                        OriginalRows = originalRows,
                        NewRows = newRows
                    });
                }
            }
            return issues;
        }

#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.GetMergedReportDuplicateCheck.cs
        public static async Task<MergedReportDuplicateCheckData> GetMergedReportDuplicateCheck(IRenveFenDbContext db, string calculationType, int calculationId, int? version, int? worksheetRow, string rowFilterSheetName, byte[] newFile)
        {
            return await Task<MergedReportDuplicateCheckData>.Run(() =>
            {
                // Adjust the upload before anything else, so every snapshot and comparison below
                // sees the filtered workbook rather than the raw bytes.
                newFile = PromotedHandLaborCalendarDayRowFilter.GetAdjustedWorkbookFileCopy(db, calculationType, calculationId, worksheetRow, rowFilterSheetName, newFile);
                // Only templates with a simple numeric-string duplicate key get key column 0. With
                // -1, the key-based helpers return empty results and no duplicate highlighting is
                // produced from fills.
                var projectedKeyColumnIndex = SourceStatementTemplateProcessTracker.TemplateHasSimpleNumericStringDuplicateKey(calculationType) ? 0 : -1;
                var calculationSourceStatementFileArchiveList = version.HasValue
                    ? db.SourceStatementFileArchives.Where(x => x.CalculationType == calculationType && x.CalculationID == calculationId && x.CalculationSourceStatementFileArchive.VersionNumber == version.Value && x.FileType == (byte)InputType.FileTypes.ExcelFile).OrderByDescending(x => x.ID)
                    : db.CalculationSourceStatementFileArchives.Where(x => x.CalculationType == calculationType && x.CalculationID == calculationId && x.OutputFile != null && x.VersionNumber != null).OrderByDescending(x => x.VersionNumber).Take(1).SelectMany(x => x.SourceStatementFileArchive.OrderByDescending(y => y.ID));
                // Prefer an archive that also carries SourceID and CalculationRowNumber, and fall
                // back to any .xlsx archive with a tech pack. Both lookups take the highest ID
                // first because the query is ordered descending.
                var currentArchive = calculationSourceStatementFileArchiveList.ToList().FirstOrDefault(x => x.ReportFileName != null && x.ReportFileName.ToUpper().EndsWith(".XLSX") && x.ExcelTechPack != null && x.SourceID != null && x.CalculationRowNumber != null) ?? calculationSourceStatementFileArchiveList.ToList().FirstOrDefault(x => x.ReportFileName != null && x.ReportFileName.ToUpper().EndsWith(".XLSX") && x.ExcelTechPack != null);
                if (currentArchive == null)
                    throw new Exception("Unable to find source statement file archive for " + calculationType + WorkbookLogic.DevTemplates + calculationId + ".");
                // Reload the chosen archive by ID so the rest of the method works on a single
                // tracked entity rather than the projected list entry.
                currentArchive = db.SourceStatementFileArchives.First(x => x.ID == currentArchive.ID);
                var oldSnapshot = WorkbookLogic.LoadWorksheetProjectedRows(currentArchive.ExcelTechPack, projectedKeyColumnIndex);
                var oldKeyRows = WorkbookLogic.GetWorksheetProjectedKeyRows(oldSnapshot.ProjectedRows, projectedKeyColumnIndex);
                var newSnapshot = WorkbookLogic.LoadWorksheetProjectedRows(newFile, projectedKeyColumnIndex);
                var originalKeys = WorkbookLogic.GetWorksheetProjectedKeysWithHighlight(oldSnapshot.ProjectedRows, projectedKeyColumnIndex, MergedReportRowHighlight.ValidDuplicate);
                var newKeys = WorkbookLogic.GetWorksheetProjectedKeysWithHighlight(newSnapshot.ProjectedRows, projectedKeyColumnIndex, MergedReportRowHighlight.ValidDuplicate);
                var leftComparableFileLines = WorkbookLogic.RebuildLeftFileLinesFromProjectedRows(oldSnapshot.ProjectedRows, oldSnapshot.OriginalSelectedColumnList);
                var leftComparableKeyColumn = projectedKeyColumnIndex;
                // Union already removes repeats. Keys come from both sides, so a key marked only
                // in the old archive still appears, with NewHasDuplicate false.
                var duplicateHighlightings = originalKeys
                    .Union(newKeys)
                    .Distinct()
                    .Select(key =>
                    {
                        var originalRowIndexes = oldKeyRows.TryGetValue(key, out List<int> rowIndexes) ? rowIndexes : new List<int>();
                        return new MergedReportDuplicateHighlighting
                        {
                            Key = key,
                            OriginalRowCount = originalRowIndexes.Count,
                            NewHasDuplicate = newKeys.Contains(key),
                            OriginalWasKept = oldSnapshot.ProjectedRows.Any(row => originalRowIndexes.Contains(row.RowIndex) && row.KeyFillColor != MergedReportRowHighlightPalette.GetFillColor(MergedReportRowHighlight.ValidDuplicate)),
                            OriginalRows = oldSnapshot.ProjectedRows.Where(row => originalRowIndexes.Contains(row.RowIndex)).Select(row => row.ToMergedReportDuplicateRow(oldSnapshot.ProjectedColumnHeaders)).ToList(),
                            NewRows = newSnapshot.ProjectedRows.Where(row => string.Equals((row.ProjectedValues.Count > projectedKeyColumnIndex ? row.ProjectedValues[projectedKeyColumnIndex] : string.Empty) ?? string.Empty, key, StringComparison.OrdinalIgnoreCase)).Select(row => row.ToMergedReportDuplicateRow(newSnapshot.ProjectedColumnHeaders)).ToList()
                        };
                    })
                    .ToList();
                var additionalDuplicateTableNames = WorkbookLogic.GetAdditionalDuplicateTableNames(oldSnapshot.SourceStatementSnapshot, newSnapshot.SourceStatementSnapshot);
                // An empty keep list means deleted rows are not carried into the merge. Passing
                // null instead would keep every deleted key. The new submission's ValidDuplicate
                // keys are passed so the merge can mark them as deleted-but-kept.
                var mergePreview = WorkbookLogic.BuildMergedReportPreviewData(leftComparableFileLines, newSnapshot.ProjectedRows.Select(row => row.RightFileLine).ToList(), leftComparableKeyColumn, new List<string>(), false, newKeys);
                foreach (var highlighting in duplicateHighlightings)
                {
                    // Only the first merged row carrying the key is used for the highlight. Later
                    // rows with the same key do not change it.
                    var mergedRowIndex = mergePreview.MergedLines.FindIndex(line => string.Equals(GetMergeKey(line, leftComparableKeyColumn), highlighting.Key, StringComparison.OrdinalIgnoreCase));
                    highlighting.MergedReportHighlight = mergedRowIndex >= 0 && mergePreview.RowHighlights.TryGetValue(mergedRowIndex, out MergedReportRowHighlight rowHighlight) ? rowHighlight : MergedReportRowHighlight.None;
                }
                // Yellow-highlighted new rows whose key is not already listed are reported as
                // duplicates within this submission alone, with no original rows.
                foreach (var projectedRow in newSnapshot.ProjectedRows.Where(row => row.HasYellowHighlight))
                {
                    var key = (projectedRow.ProjectedValues.Count > projectedKeyColumnIndex ? projectedRow.ProjectedValues[projectedKeyColumnIndex] : string.Empty) ?? string.Empty;
                    if (duplicateHighlightings.Any(existing => string.Equals(existing.Key, key, StringComparison.OrdinalIgnoreCase)))
                        continue;
                    duplicateHighlightings.Add(new MergedReportDuplicateHighlighting
                    {
                        Key = key,
                        OriginalRowCount = 0,
                        NewHasDuplicate = true,
                        OriginalWasKept = false,
                        MergedReportHighlight = MergedReportRowHighlight.DuplicateInCurrentSubmission,
                        OriginalRows = new List<MergedReportDuplicateRow>(),
                        NewRows = new List<MergedReportDuplicateRow> { projectedRow.ToMergedReportDuplicateRow(newSnapshot.ProjectedColumnHeaders) }
                    });
                }
                // Sort last so the rows appended from yellow highlights are ordered together with
                // the others.
                duplicateHighlightings = duplicateHighlightings.OrderBy(x => x.Key).ToList();
                // The old side uses the rebuilt left lines and the new side uses each row's
                // right-hand line. Both are keyed on the same projected key column.
                var issues = WorkbookLogic.BuildMergeIssues(leftComparableFileLines, leftComparableKeyColumn, newSnapshot.ProjectedRows.Select(row => row.RightFileLine).ToList(), projectedKeyColumnIndex);
                return new MergedReportDuplicateCheckData
                {
                    DuplicateHighlightings = duplicateHighlightings,
                    AdditionalDuplicateTables = additionalDuplicateTableNames,
                    Issues = issues
                };
            });
        }
#endif
    }
}
