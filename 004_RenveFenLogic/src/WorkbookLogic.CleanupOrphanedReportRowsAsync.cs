/*
 * Reconciles the report worksheet of a rendered workbook with the tracked merged-report records
 * for one calculation. Non-empty rows are indexed by row and by the sheet their first-cell formula
 * references. Rows with a blank or #REF! formula are marked broken, and later rows naming an
 * already-seen sheet map to that sheet's first row. Records on missing, broken or already claimed
 * rows are deleted and the rest are moved to the canonical row. Duplicate or unreferenced rows are
 * blanked, and then the workbook or only the database is saved.
 */
using AutoMapper.Internal;
using AutoMapper.Execution;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.Spreadsheet;
using RenveFen.Data;
using RenveFen.Utilities;
using RenveFen.Data.Grid;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Logic
{
  /// <summary>
  /// Represents the workbook logic
  /// </summary>
  public static partial class WorkbookLogic
  {
    private static async Task<bool> CleanupOrphanedReportRowsAsync(IRenveFenDbContext db, string calculationType, int calculationID, RenderedWorkbookContainer renderedWorkbookContainer, int userID)
    {
      // Without a rendered workbook there is nothing to reconcile, and false reports that nothing
      // changed.
      if (renderedWorkbookContainer?.RenderedWorkbook == null) return false;

      var existingMergedReports = DatabaseSelector.TrackWorksheetReportsByCalculationTypeAndID(db, calculationType, calculationID);
      var worksheet = WorkbookHelper.GetReportWorksheet(renderedWorkbookContainer.RenderedWorkbook);
      var reportRows = worksheet.GetUsedRows().Where(row => !row.IsSpecialRowEmpty()).ToList();

      if (existingMergedReports.Count == 0 && reportRows.Count == 0) return false;

      var reportRowInfoByRow = new Dictionary<int, ReportRowInfo>();
      var duplicateRowToCanonicalRow = new Dictionary<int, int>();
      // Sheet names compare case-insensitively, so rows naming 'data' and 'Data' count as
      // duplicates.
      var firstRowForSheet = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

      // Ascending row order makes the lowest row for a sheet canonical: rows 3 and 7 both naming
      // Data give 7 → 3.
      foreach (var row in reportRows.OrderBy(row => row.TopRowIndex))
      {
        var formula = Convert.ToString(row[0, 0].Formula);
        var isBrokenReference = string.IsNullOrWhiteSpace(formula) || formula.Contains("#REF!");
        var sheetName = string.Empty;

        if (!isBrokenReference)
        {
          // The leading character of the formula is dropped before parsing; a null parse result or
          // a blank sheet name makes the row broken.
          sheetName = WorkbookUtils.GetSheetAndCell(formula.Remove(0 ,1))?.Item1.RemoveQuotes() ?? string.Empty;
          if (string.IsNullOrWhiteSpace(sheetName)) isBrokenReference = true;
        }

        var reportRowInfo = new ReportRowInfo
        {
          Row = row,
          RowIndex = row.TopRowIndex,
          SheetName = sheetName,
          IsBrokenReference = isBrokenReference
        };

        reportRowInfoByRow[reportRowInfo.RowIndex] = reportRowInfo;

        // Broken rows stay in the row index so that their records are deleted and the rows are
        // blanked later.
        if (reportRowInfo.IsBrokenReference) continue;

        if (firstRowForSheet.TryGetValue(reportRowInfo.SheetName, out var canonicalRowIndex))
        {
          duplicateRowToCanonicalRow[reportRowInfo.RowIndex] = canonicalRowIndex;
        }
        else
        {
          firstRowForSheet[reportRowInfo.SheetName] = reportRowInfo.RowIndex;
        }
      }

      var renderedWorkbookChanged = false;
      var mergedReportsChanged = false;
      var seenMergedReportRows = new HashSet<int>();
      var referencedCanonicalRows = new HashSet<int>();

      foreach (var mergedReport in existingMergedReports.OrderBy(report => report.WorksheetRow))
      {
        // A null WorksheetRow becomes -1, which matches no indexed row, so that record is removed.
        var worksheetRow = mergedReport.WorksheetRow ?? -1;

        if (!reportRowInfoByRow.TryGetValue(worksheetRow, out var reportRowInfo) || reportRowInfo.IsBrokenReference)
        {
          db.MergedReport.Remove(mergedReport);
          mergedReportsChanged = true;
          continue;
        }

        var canonicalRow = duplicateRowToCanonicalRow.TryGetValue(worksheetRow, out var mappedRow) ? mappedRow : worksheetRow;

        // Records are visited in row order, so the first record to reach a canonical row keeps it
        // and any later one is deleted.
        if (!seenMergedReportRows.Add(canonicalRow))
        {
          db.MergedReport.Remove(mergedReport);
          mergedReportsChanged = true;
          continue;
        }

        if (mergedReport.WorksheetRow != canonicalRow)
        {
          mergedReport.WorksheetRow = canonicalRow;
          mergedReportsChanged = true;
        }

        referencedCanonicalRows.Add(canonicalRow);
      }

      // Broken rows are never referenced, so they are always cleared. Duplicate rows are cleared
      // even when their record was moved to the canonical row.
      var rowsToClear = reportRowInfoByRow.Values
        .Where(row => duplicateRowToCanonicalRow.ContainsKey(row.RowIndex) || !referencedCanonicalRows.Contains(row.RowIndex))
        .OrderBy(row => row.RowIndex)
        .ToList();

      if (rowsToClear.Count > 0)
      {
        // The finally block restores protection even if a cell write throws.
        WorkbookUtils.UnprotectSheet(worksheet);
        try
        {
          foreach (var reportRowInfo in rowsToClear)
          {
            reportRowInfo.Row[0, 0].Formula = string.Empty;
            reportRowInfo.Row[0, 0].Value = "EMPTY";
            reportRowInfo.Row[0, 1].Value = "EMPTY";
          }
        }
        finally
        {
          WorkbookUtils.ProtectSheet(worksheet, WorksheetProtectionPermissions.SelectLockedCells | WorksheetProtectionPermissions.SelectUnlockedCells);
        }

        renderedWorkbookChanged = true;
      }

      if (!renderedWorkbookChanged && !mergedReportsChanged) return false;

      // When the sheet is unchanged, only the pending record edits need saving.
      if (renderedWorkbookChanged)
      {
        await WorkbookCacheHelper.SaveUpdatedRenderedWorkbookAsync(db, renderedWorkbookContainer, userID);
      }
      else
      {
        await db.SaveChangesAsync();
      }
      return true;
    }
  }
}
