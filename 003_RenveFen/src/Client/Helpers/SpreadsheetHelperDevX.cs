/*
 * Static helpers for DevExpress workbooks. One compares the key columns of two row lists and
 * reports keys that have fewer rows in the new list. Another recognises the index sheet by its
 * name. The rest maintain the hidden grouping and mapping worksheets reached through
 * WorkbookUtils. Grouping edits unprotect the hidden sheet, change it, then protect it again if it
 * is still unprotected. Deleted grouping and mapping rows are overwritten with "EMPTY" rather than
 * removed, and each unused mapping is also deleted on the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using DevExpress.Spreadsheet;
using Workbook = DevExpress.Spreadsheet.Workbook;
using RenveFen.Data;
using RenveFen.Utilities;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace RenveFen.Client.Helpers
{
    public static class SpreadsheetHelperDevX
    {
        /// <summary>
        /// Returns one tuple per distinct old key: the key, every old row index holding it, and
        /// every new row index holding it. A key is reported only when it appears in the new list
        /// but fewer times than in the old. For example, a key in old rows 0 and 3 and new row 5
        /// gives (key, [0,3], [5]); a key missing from the new list is not reported.
        /// </summary>
        public static List<Tuple<String, List<int>, List<int>>> CheckMergeIssues(List<string[]> oldSheet, Int32 oldKeyColumn, List<string[]> newSheet, Int32 newKeyColumn)
        {
            var retVal = new List<Tuple<String, List<int>, List<int>>>();

            // Records the later duplicates of a key so that each key is grouped once, starting
            // from its first old row.
            HashSet<int> alreadyGrouped = new HashSet<int>();

            for (int i = 0; i < oldSheet.Count; i++)
            {
                if (!alreadyGrouped.Contains(i))
                {
                    string myGuid = oldSheet[i][oldKeyColumn];
                    var positionOldList = new List<int>() { i };
                    int countOld = 1;
                    for (int j = i + 1; j < oldSheet.Count; j++)
                    {
                        if (oldSheet[j][oldKeyColumn] == myGuid)
                        {
                            countOld++;
                            positionOldList.Add(j);
                            alreadyGrouped.Add(j);
                        }
                    }
                    var positionNewList = new List<int>();

                    int countNew = 0;
                    for (int j = 0; j < newSheet.Count; j++)
                    {
                        if (newSheet[j][newKeyColumn] == myGuid)
                        {
                            countNew++;
                            positionNewList.Add(j);
                        }
                    }

                    // The countNew > 0 test excludes keys that were dropped entirely, so only
                    // partial losses count.
                    if (countOld > countNew && countNew > 0)
                    {
                        retVal.Add(Tuple.Create(myGuid, positionOldList, positionNewList));
                    }
                }
            }

            return retVal;
        }

        public static bool IsIndexSheet(Worksheet sheet)
        {
            // Exact, case-sensitive match on the sheet name.
            if (sheet.Name != "_Index_") return false;

            return true;
        }

        #region Grouping

        public static void AddGrouping(IWorkbook wb, String groupingName, String openingCell, String closingCell)
        {
            var newGroupingSheet = WorkbookUtils.GetHiddenGroupingWorksheet(wb);
            newGroupingSheet.Unprotect("");

            WorkbookUtils.AddGrouping(newGroupingSheet, groupingName, openingCell, closingCell);

            // Protection is restored only if the sheet did not end up protected.
            if (!newGroupingSheet.IsProtected)
            {
                newGroupingSheet.Protect("", WorksheetProtectionPermissions.Default);
            }
        }

        public static void DeleteGrouping(IWorkbook wb, String groupingName)
        {
            Worksheet newGroupingSheet = WorkbookUtils.GetHiddenGroupingWorksheet(wb);

            CellRange foundRow = WorkbookUtils.FindGroupingRow(newGroupingSheet, groupingName);
            if (foundRow != null)
            {
                newGroupingSheet.Unprotect("");
                // Overwriting the name and both cells with the "EMPTY" marker keeps later rows in
                // place. If no row matches, the sheet is left untouched and still protected.
                foundRow[0, 0].Value = "EMPTY";
                foundRow[0, 1].Value = "EMPTY";
                foundRow[0, 2].Value = "EMPTY";

                if (!newGroupingSheet.IsProtected)
                {
                    newGroupingSheet.Protect("", WorksheetProtectionPermissions.Default);
                }
            }
        }

        /// <summary>
        /// Removes from the caller's list, in place, each grouping whose name matches no first cell
        /// of a used row on the hidden grouping sheet.
        /// </summary>
        public static void CleanupGroupingList(Workbook wb, List<RenveFen.Data.WorksheetGrouping> groupings)
        {
            var usedGroupingRows = WorkbookUtils.GetUsedRows(WorkbookUtils.GetHiddenGroupingWorksheet(wb));

            // Remove unnecessary
            List<int> removalList = new List<int>();
            int i = 0;
            foreach (RenveFen.Data.WorksheetGrouping x in groupings) // Loop through List with foreach
            {
                bool hit = false;
                foreach (var row in usedGroupingRows)
                {
                    if (row[0, 0].Value.ToString() == x.GroupingName)
                    {
                        hit = true;
                        break;
                    }
                }
                if (!hit)
                {
                    removalList.Add(i);
                }
                i++;
            }

            // Removing from the highest index down keeps the earlier indices valid. For example,
            // [1,3] removes 3 and then 1.
            removalList.Reverse();

            // Actually remove them
            foreach (var j in removalList)
            {
                groupings.RemoveAt(j);
            }
        }

        public static void CleanUpMappingsAndDeleteFromServer(IWorkbook wb, int CalcID, RenveFen.Data.LockInfo lockInfo)
        {
            // Find unused mappings
            var mRows = WorkbookUtils.GetUsedRows(WorkbookUtils.GetHiddenMappingWorksheet(wb));
            // Rows are collected first and only changed after the sheet is unprotected below.
            List<CellRange> delList = new List<CellRange>();
            foreach (var row in mRows)
            {
                var rowInfo = WorkbookUtils.GetMappingInfo(row);
                // Error Mapping gets its own "REFERENCE" string for cell contents, we use this to determine whether it was referenced.
                if (rowInfo.Item5.Contains("REF") || rowInfo.Item4 == "EMPTY" || String.IsNullOrEmpty(rowInfo.Item5))
                {
                    delList.Add(row);
                }
            }
            WorkbookUtils.GetHiddenMappingWorksheet(wb).Unprotect("RenveFen123");

            foreach (var del in delList)
            {
                // The server record is deleted using the ID read from the row before the row's
                // cells are blanked.
                DeleteMappingRecord(WorkbookUtils.GetMappingInfo(del).Item1, CalcID, lockInfo);

                // breaks formula references
                del[0, 0].Formula = "";
                del[0, 0].Value = "EMPTY";
                del[0, 1].Value = "EMPTY";
            }
        }

        /// <summary>
        /// Posts the mapping ID, calculation ID and lock info to the server; the string result is
        /// discarded.
        /// </summary>
        private static void DeleteMappingRecord(int ID, int CalcID, RenveFen.Data.LockInfo lockInfo)
        {
            Utils.ServerPostCall<string>("Workbook/DeleteMappingNew", new Dictionary<String, object>
            {
                { "MappingID", ID },
                { "CalcID", CalcID },
                { "LockInfo", lockInfo }
            });
        }

        #endregion
    }
}
