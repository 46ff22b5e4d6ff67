/*
 * Compares and maintains workbook data used by the client: CheckMergeIssues finds keys that appear
 * on fewer rows after a sheet update, and the grouping and mapping helpers edit the workbook's
 * grouping and mapping worksheets through WorkbookUtils. Each edit to those sheets unprotects the
 * sheet, changes it, and then protects it again. Deleted entries are not removed as rows but
 * overwritten with "EMPTY" so the other rows keep their positions. Mapping cleanup also deletes
 * each removed mapping's record on the server before marking its row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraEditors;
using SpreadsheetGear;
using RenveFen.Data;
using RenveFen.Utilities;

namespace RenveFen.Client.Helpers
{
    public static class SpreadsheetHelper
    {
        /// <summary>
        /// Returns one tuple per key that occurs on more rows in the old sheet than in the new one
        /// but still occurs at least once in the new one; the tuple holds the key, its old row
        /// indexes and its new row indexes. For example, old keys A, A, B and new key A give (A,
        /// [0, 1], [0]); B is left out because it no longer appears at all.
        /// </summary>
        public static List<Tuple<string, List<int>, List<int>>> CheckMergeIssues(List<string[]> oldSheet, int oldKeyColumn,
                                                                                List<string[]> newSheet, int newKeyColumn)
        {
            try
            {
                List<Tuple<string, List<int>, List<int>>> mergeIssues =
                    new List<Tuple<string, List<int>, List<int>>>();
                // Later rows of an old-sheet key already grouped with an earlier row are recorded
                // here so each key is reported only once, from its first row.
                HashSet<int> currentRows = new HashSet<int>();
                int incrementer = 0;
                while (incrementer < oldSheet.Count)
                {
                    if (!currentRows.Contains(incrementer))
                    {
                        string key = oldSheet[incrementer][oldKeyColumn];
                        List<int> foundIndexes = new List<int>() { incrementer };
                        int foundInOld = 1;
                        for (int i = incrementer + 1; i < oldSheet.Count; i++)
                        {
                            // Keys are compared with string equality, which is case-sensitive, so
                            // "a" and "A" count as different keys.
                            if (oldSheet[i][oldKeyColumn] == key)
                            {
                                foundInOld++;
                                foundIndexes.Add(i);
                                currentRows.Add(i);
                            }
                        }
                        List<int> foundInNewIndexes = new List<int>();
                        int foundInNew = 0;
                        for (int i = 0; i < newSheet.Count; i++)
                        {
                            if (newSheet[i][newKeyColumn] == key)
                            {
                                foundInNew++;
                                foundInNewIndexes.Add(i);
                            }
                        }
                        // Requiring foundInNew > 0 excludes keys removed entirely; equal or higher
                        // counts in the new sheet are not issues.
                        if (foundInOld > foundInNew && foundInNew > 0) // We found a merge issue - a STRICT merge issue where it didn't go away
                        {
                            mergeIssues.Add(new Tuple<string, List<int>, List<int>>(key, foundIndexes, foundInNewIndexes));
                        }
                    }

                    incrementer++;
                }

                return mergeIssues;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// True only when the sheet's name is exactly "_Index_", compared case-sensitively.
        /// </summary>
        public static bool IsIndexSheet(IWorksheet sheet)
        {
            try
            {
                if (sheet.Name != "_Index_")
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Adds the grouping through WorkbookUtils while the grouping sheet is unprotected, then
        /// protects it again.
        /// </summary>
        public static void AddGrouping(IWorkbook wb, string groupingName, string openingCell, string closingCell)
        {
            try
            {
                IWorksheet mapSheet = WorkbookUtils.GetGroupingWorksheet(wb);
                WorkbookUtils.UnprotectSheet(mapSheet);

                WorkbookUtils.AddGrouping(mapSheet, groupingName, openingCell, closingCell);

                WorkbookUtils.ProtectSheet(mapSheet);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Does nothing, and leaves protection untouched, when no row on the grouping sheet matches
        /// the name.
        /// </summary>
        public static void DeleteGrouping(IWorkbook wb, string groupingName)
        {
            try
            {
                IWorksheet mapSheet = WorkbookUtils.GetGroupingWorksheet(wb);
                IRange targetRow = WorkbookUtils.FindGroupingRow(mapSheet, groupingName);
                if (targetRow != null)
                {
                    WorkbookUtils.UnprotectSheet(mapSheet);

                    // The first three cells are set to "EMPTY" instead of deleting the row, so
                    // rows below it do not move.
                    targetRow.Cells[0, 0].Value = "EMPTY";
                    targetRow.Cells[0, 1].Value = "EMPTY";
                    targetRow.Cells[0, 2].Value = "EMPTY";

                    WorkbookUtils.ProtectSheet(mapSheet);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Removes from the list, in place, every grouping whose name is not the first-cell value
        /// of some used row on the grouping sheet; rows blanked to "EMPTY" therefore no longer keep
        /// their grouping.
        /// </summary>
        public static void CleanupGroupingList(IWorkbook wb, List<WorksheetGrouping> groupings)
        {
            try
            {
                List<IRange> usedRows = WorkbookUtils.GetUsedRows(WorkbookUtils.GetGroupingWorksheet(wb));
                List<int> toRemove = new List<int>();
                int incrementer = 0;
                foreach (WorksheetGrouping grouping in groupings)
                {
                    bool found = false;
                    // Try to find it
                    foreach (IRange row in usedRows)
                    {
                        if (row.Cells[0, 0].Value.ToString() == grouping.GroupingName)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        toRemove.Add(incrementer);
                    }

                    incrementer++;
                }

                // Removing from the highest index down keeps the lower indexes valid: with missing
                // items at 1 and 2, removing 1 first would shift item 2 to 1 and the wrong item
                // would go.
                toRemove.Reverse();
                foreach (int removeMe in toRemove)
                {
                    groupings.RemoveAt(removeMe);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Rows whose fifth mapping value contains "REF" or is empty, or whose fourth value is
        /// "EMPTY", are all collected first, and then each is deleted on the server and blanked on
        /// the sheet.
        /// </summary>
        public static void CleanUpMappingsAndDeleteFromServer(IWorkbook wb, int CalcID, LockInfo lockInfo)
        {
            try
            {
                List<IRange> toRemove = new List<IRange>();
                foreach (IRange row in WorkbookUtils.GetUsedRows(WorkbookUtils.GetMappingWorksheet(wb)))
                {
                    var result = WorkbookUtils.GetMappingInfo(row);
                    if (result.Item5.Contains("REF") || result.Item4 == "EMPTY" || result.Item5.Length == 0)
                    {
                        toRemove.Add(row);
                    }
                }

                IWorksheet mapSheet = WorkbookUtils.GetMappingWorksheet(wb);
                WorkbookUtils.UnprotectSheet(mapSheet);

                // The mapping ID is read from the row before its cells are overwritten, because
                // afterwards the row no longer holds it.
                foreach (IRange row in toRemove)
                {
                    // Look up the ID
                    DeleteMappingRecord(WorkbookUtils.GetMappingInfo(row).Item1, CalcID, lockInfo);
                    // Mark as deleted on the sheet
                    row.Cells[0, 0].Formula = "";
                    row.Cells[0, 0].Value = "EMPTY";
                    row.Cells[0, 1].Value = "EMPTY";
                }

                WorkbookUtils.ProtectSheet(mapSheet);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Posts the mapping ID, calculation ID and lock info to the server's delete endpoint; the
        /// string result is not used.
        /// </summary>
        private static void DeleteMappingRecord(int ID, int CalcID, LockInfo lockInfo)
        {
            try
            {
                Dictionary<string, object> parms = new Dictionary<string, object>();
                parms.Add("MappingID", ID);
                parms.Add("CalcID", CalcID);
                parms.Add("LockInfo", lockInfo);

                Utils.ServerPostCall<string>("Workbook/DeleteMappingNew", parms); // Delete the database record
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
