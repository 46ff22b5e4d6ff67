using DevExpress.Office;
using DevExpress.Office.Utils;
using DevExpress.Spreadsheet;
using Serilog.Context;
using Serilog.Events;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SqlClient;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using System.Security.Cryptography;
using MergedReport = RenveFen.Framework.Model.Entities.MergedReport;

namespace RenveFen.Logic
{
    public static partial class WorkbookLogic
    {
#if OTHER_VERSION // the same field is built from WorkbookLogic.cs
        readonly static SHA1CryptoServiceProvider Sha1CryptoServiceProvider = new SHA1CryptoServiceProvider();
#endif
#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.WorkbookAndReportXml.cs
        public static async Task<string> GetWorkbookMappingListXML(IRenveFenDbContext db, string calculationType, int calculationID, int userId)
        {
            var result = await ReportMappingsXml.BuildAsync(db, calculationType, calculationID);

            return result;
        }
#endif

#if OTHER_VERSION // the copy built is WorkbookLogic.CreateWorkbookAttachmentXML.cs (this one calls WorkbookAttachmentResultBuilder, which exists nowhere)
        internal static async Task<GridResult> CreateWorkbookAttachmentXML(IRenveFenDbContext db, string calculationType, int calculationID, string sheetAddress, LockInfo lockInfo, string[] roles)
        {
            var result = await WorkbookAttachmentResultBuilder.CreateAsync(db, calculationType, calculationID, sheetAddress, lockInfo, roles);

            return result;
        }
#endif

#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.WorkbookDownloadAndLog.cs
        public static async Task<string> GetWorkbookAttachmentXML(IRenveFenDbContext db, string calculationType, int calculationID, string sheetAddress, LockInfo lockInfo, string[] roles)
        {
            var c = await CreateWorkbookAttachmentXML(db, calculationType, calculationID, sheetAddress, lockInfo, roles);
            return c.XML;
        }
#endif

#if OTHER_VERSION // the copy built is WorkbookLogic.ReportRowsAndWorkbookLookup.cs (this one calls TrialBalanceLogic, which exists nowhere, and reads MergedReport.Title/Items/Columns/KeyPath)
        static async Task<(int, MergedReport, bool)> FindComparativeTB(IRenveFenDbContext db, string calculationType, int calculationID, int compareVersion, bool canCompareToPreviousPeriod, MergedReport currentTrialBalance, int previousCalculationID)
        {
            var comparativeTBversion = -1;
            var comparativeTrialBalance = new MergedReport();
            var foundTB = true;

            var tbSummary = await TrialBalanceLogic.GetTrialBalanceSummary(db, calculationType, calculationID);

            // A FinalTBVersion of -1 means there is no final trial balance, so the result is
            // version -1, an empty report and found = true.
            if (tbSummary.FinalTBVersion == -1)
                return (comparativeTBversion, comparativeTrialBalance, foundTB);

            // A compareVersion of -1 means the caller asks for the default comparison. That
            // default is the final version when it is above 1; otherwise, if allowed, the previous
            // period's version 1 is used; and failing both, the final version.
            if (compareVersion == -1)
            {
                if (tbSummary.FinalTBVersion > 1)
                {
                    comparativeTBversion = tbSummary.FinalTBVersion;
                    comparativeTrialBalance = await TrialBalanceLogic.GetTrialBalance(db, calculationType, calculationID, comparativeTBversion);
                }
                else if (canCompareToPreviousPeriod)
                {
                    if (previousCalculationID > 0)
                    {
                        var prevTBSummary = await TrialBalanceLogic.GetTrialBalanceSummary(db, calculationType, previousCalculationID);

                        if (prevTBSummary.FinalTBVersion > 0)
                        {
                            var currentTrialBalanceData = await TrialBalanceLogic.GetTrialBalanceData(db, calculationType, calculationID, 1);

                            MergedReport prevMerged;

                            // When no current detail carries a FormGroupCode, the previous
                            // period's report is used as it is. Otherwise its rows are converted
                            // through the current link items and merged onto the current details,
                            // so the groupings line up.
                            if (!currentTrialBalanceData.Details.Any(x => !string.IsNullOrEmpty(x.FormGroupCode)))
                            {
                                prevMerged = await TrialBalanceLogic.GetTrialBalance(db, calculationType, previousCalculationID, 1);
                            }
                            else
                            {
                                var prevTrialBalance = await TrialBalanceLogic.GetTrialBalanceData(db, calculationType, previousCalculationID, 1);
                                var currentTrialBalanceLinkItems = await TrialBalanceLogic.GetLinkItems(db, calculationType, calculationID, 1, 1, userId: 0);

                                var convertedTB = TrialBalanceLogic.ConvertPreviousTrialBalance(prevTrialBalance.MappingMetadata, prevTrialBalance.Details, currentTrialBalanceLinkItems);

                                MergedReportRowHighlight[] highlights;

                                prevMerged = TrialBalanceLogic.MergeTrialBalances(
                                    currentTrialBalanceData.Details,
                                    convertedTB,
                                    out highlights,
                                    prevTBSummary.FinalTBVersion);
                            }

                            prevMerged.Title = prevTBSummary.CalculationTitle; // Overwrite for use in workbook output
                            // A version of 0 in the result marks that the comparison comes from
                            // the previous period rather than from a version of this calculation.
                            return (0, prevMerged, foundTB);
                        }
                    }
                }

                comparativeTBversion = tbSummary.FinalTBVersion;
                comparativeTrialBalance = await TrialBalanceLogic.GetTrialBalance(db, calculationType, calculationID, comparativeTBversion);
            }
            else if (compareVersion > 0)
            {
                var comparativeTBSummary = await TrialBalanceLogic.GetTrialBalanceSummary(db, calculationType, calculationID, compareVersion);

                if (comparativeTBSummary != null)
                {
                    comparativeTBversion = compareVersion;

                    // A full fetch is done unless there is a non-empty current report to compare
                    // against and the requested version is a draft.
                    if (currentTrialBalance == null || currentTrialBalance.Items.Count == 0 || !comparativeTBSummary.IsDraft)
                        comparativeTrialBalance = await TrialBalanceLogic.GetTrialBalance(db, calculationType, calculationID, comparativeTBversion);

                    else if (comparativeTBSummary.IsDraft) // If its a draft, we should also try and clone from earlier version too
                    {
                        var compareData = await TrialBalanceLogic.GetTrialBalanceData(db, calculationType, calculationID, compareVersion);

                        var comparativeColumn = currentTrialBalance.Columns.FirstOrDefault(c => c.Version == comparativeTBversion);
                        var currentColumn = currentTrialBalance.Columns.LastOrDefault(c => c.Version == currentTrialBalance.Columns.Max(cc => cc.Version));

                        var latestVersion = currentTrialBalance.Columns.Max(c => c.Version);
                        var otherVersions = TrialBalanceLogic.GetOtherTrialBalanceVersions(compareData, currentTrialBalance);

                        if (comparativeColumn == null)
                        {
                            comparativeTrialBalance = await TrialBalanceLogic.GetTrialBalance(db, calculationType, calculationID, comparativeTBversion);
                            // found = false tells the caller that the requested version had no
                            // column in the current report.
                            foundTB = false;
                        }

                        else if (!comparativeColumn.HasData)
                            comparativeTrialBalance = await TrialBalanceLogic.GetTrialBalance(db, calculationType, calculationID, comparativeTBversion);

                        else if (comparativeColumn.Version == currentColumn.Version) // If we are doing a merge on ourselves
                            comparativeTrialBalance = await TrialBalanceLogic.GetTrialBalance(db, calculationType, calculationID, comparativeTBversion);

                        else if (otherVersions.Length > comparativeTBversion)
                        {
                            if (currentTrialBalance.KeyPath != null ||
                                currentTrialBalance.Items.Any(j => !string.IsNullOrEmpty(j.FormGroupCode)))
                            {
                                RawMergedReportRowInfo[] highlights;
                                comparativeTrialBalance = TrialBalanceLogic.GetClonedMergedTrialBalance(null, latestVersion, currentTrialBalance, otherVersions, out highlights, canRecalc: true);
                            }
                            else
                                comparativeTrialBalance = currentTrialBalance;
                        }
                    }
                }
            }

            return (comparativeTBversion, comparativeTrialBalance, foundTB);
        }
#endif

#if OTHER_VERSION // the copy built is WorkbookLogic.TrialBalanceQueries.cs (this one calls TrialBalanceLogic, which exists nowhere, and sets TBVersionInfo.Version/BaseVersion/CompareVersion/FinalTBVersion/Status)
        internal static async Task<(TBVersionInfo currentTB, TrialBalance compareTB)> GetMergedTrialBalanceInfo(IRenveFenDbContext db, string calculationType, int calculationID, int version, int compareVersion)
        {
            var tbSummary = await TrialBalanceLogic.GetTrialBalanceSummary(db, calculationType, calculationID);
            var tbData = await TrialBalanceLogic.GetTrialBalanceData(db, calculationType, calculationID, version);
            // The lookup is given null as the current report and -1 as the previous calculation
            // ID. For compareVersion -1 this skips the previous-period comparison, and for a
            // positive compareVersion it always fetches that version in full.
            var cTB = await FindComparativeTB(db, calculationType, calculationID, compareVersion, true, null, -1);

            return (new TBVersionInfo() { Version = version, BaseVersion = cTB.Item1, CompareVersion = compareVersion, FinalTBVersion = tbSummary.FinalTBVersion, Status = tbData.CalcSummary.CalculationReviewStatus }, cTB.Item2);
        }
#endif

#if OTHER_VERSION // the copy built is WorkbookLogic.CreateTrialBalanceXML.cs (this one calls TrialBalanceResultBuilder, which exists nowhere)
        internal static async Task<GridResult> CreateTrialBalanceXML(IRenveFenDbContext db, string calculationType, int calculationID, int version, int compareVersion, LockInfo lockInfo)
        {
            var result = await TrialBalanceResultBuilder.CreateAsync(db, calculationType, calculationID, version, compareVersion, lockInfo);

            return result;
        }
#endif

#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.TrialBalanceQueries.cs
        public static async Task<string> GetTrialBalanceXML(IRenveFenDbContext db, string calculationType, int calculationID, int version, int compareVersion, LockInfo lockInfo)
        {
            var c = await CreateTrialBalanceXML(db, calculationType, calculationID, version, compareVersion, lockInfo);
            return c.XML;
        }
#endif

        public static void CreateIndexSheetForExportedFile(IWorkbook wb, DateTime calculationDate)
        {
            var tabs = WorkbookUtils.GetTabDescriptions(wb);

            // wsCount is used only to size the clearing range. Unlike the listing loop, this
            // switch does not subtract "#####TABS#####", so with that sheet present the cleared
            // range starts one row lower than the last entry needs.
            int wsCount = wb.Worksheets.Count;
            Worksheet ws = null;
            foreach (Worksheet w in wb.Worksheets)
            {
                switch (w.Name)
                {
                    case "_Index_":
                        ws = w;
                        // The index sheet itself is not counted, so wsCount ends up as the number
                        // of sheets that will get an entry.
                        wsCount--;
                        break;

                    case "#####MAPPINGS#####":
                    case "#####GROUPINGS#####":
                    case "#####REPORTS#####":
                    case "#####ATTACHMENTS#####":
                        wsCount--;
                        break; // Skip over special sheets
                }
            }

            if (ws == null)
            {
                ws = wb.Worksheets.Add("_Index_");
            }

            // The index is always made the first tab, whether it was just added or already existed
            // in another position.
            if (ws != wb.Worksheets[0])
            {
                ws.MoveBefore(wb.Worksheets[0].Name);
            }

            // The sheet is unprotected before editing because it is protected again at the end; a
            // sheet left over from an earlier export will already carry that protection.
            ws.TryUnprotectSheet(true);
            // Clears rows from just below the last entry the index can hold (header row 2 plus one
            // row per listed sheet, starting at row 3) down 1000 rows, so entries left from a
            // longer earlier index are removed while the rows about to be rewritten stay in place.
            ws.Range.FromLTRB(0, wsCount + 3, 5, wsCount + 3 + 1000).Delete(DeleteMode.ShiftCellsUp);
            // The shapes are copied into a list before deleting, so the Shapes collection is not
            // changed while it is being enumerated.
            foreach (var s in new List<Shape>(ws.Shapes.Cast<Shape>()))
                s.Delete();

            ws.Range.FromLTRB(0, 0, 2, 0).Merge();
            ws.Cells[0, 0].Value = "Index of Sheets";
            ws.Cells[0, 0].Font.Bold = true;
            ws.Cells[0, 0].Font.UnderlineType = UnderlineType.Single;
            ws.Cells[0, 0].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;

            // The date is written as text, so the "mmm yyyy" number format only has an effect if
            // the spreadsheet turns that text into a date.
            ws.Cells[0, 4].Value = calculationDate.ToString("dd MMM yyyy");
            ws.Cells[0, 4].NumberFormat = "mmm yyyy";
            ws.Cells[0, 4].Font.Bold = true;
            ws.Cells[0, 4].Font.UnderlineType = UnderlineType.Single;
            ws.Cells[0, 4].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Right;

            var c = ws.Cells[2, 0];
            c.Value = "Number";
            c.Font.Bold = true;
            c.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Center;
            c = ws.Cells[2, 1];
            c.Value = "Sheet Name";
            c.Font.Bold = true;
            c.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Center;
            c = ws.Cells[2, 2];
            c.Value = "Description";
            c.Font.Bold = true;
            c.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Center;
            c.ClearComments();
            // The "Cells in this row may be edited" note marks the Description column. Its cells
            // are left unlocked below, while the number and link cells are locked again.
            ws.Comments.Add(c, "", "Cells in this row may be edited");

            // Entries start at row 3, under the title in row 0, the blank row 1 and the column
            // headers in row 2. The numbering i counts only listed sheets, so hidden special
            // sheets leave no gaps.
            var num = 3;
            var i = 0;
            foreach (Worksheet w in wb.Worksheets)
            {
                switch (w.Name)
                {
                    case "_Index_":
                    case "#####MAPPINGS#####":
                    case "#####GROUPINGS#####":
                    case "#####REPORTS#####":
                    case "#####ATTACHMENTS#####":
                    case "#####TABS#####":
                        break; // Skip over special sheets
                    default:
                        {
                            var r = ws.Rows[num];
                            var cell = r[0, 0];
                            i++;

                            cell.Protection.Locked = false;

                            // The leading apostrophe makes "1." be stored as text instead of being
                            // parsed as a number.
                            cell.Value = $"'{i}.";
                            cell.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;

                            cell.Protection.Locked = true;

                            var link = r[0, 1];
                            link.Protection.Locked = false;
                            // The apostrophe keeps sheet names that look like numbers or formulas
                            // as literal text.
                            link.Value = $"'{w.Name}";

                            var absoluteAddress = WorkbookUtils.AbsoluteAddressWithSheetDevX(w.Cells["$A$1"]);
                            // Adding a hyperlink can change the cell's style, so the previous
                            // style is put back before the link font and colour are set
                            // explicitly.
                            var prevStyle = link.Style;
                            ws.Hyperlinks.Add(link, absoluteAddress, false, w.Name);
                            link.Style = prevStyle;
                            link.Font.UnderlineType = UnderlineType.Single;
                            link.Font.Color = Color.Blue;

                            link.FillColor = w.ActiveView.TabColor; //attempt to show the sheet tab color for consistency

                            link.Protection.Locked = true;

                            var r2 = r[0, 2];
                            r2.Protection.Locked = false;
                            string description;
                            // Description priority: first the saved tab description, then the
                            // sheet name for sheets that came from the original workbook, and
                            // otherwise a live formula showing that sheet's A1.
                            if (tabs.TryGetValue(w.Name, out description))
                            {
                                r2.Value = description;
                            }
                            else if (w.Tag is ExportSheetData && ((ExportSheetData)w.Tag).OriginalWorkbookSheet)
                            {
                                r2.Value = w.Name;
                            }
                            else
                            {
                                //default to the formula which points to the A1 cell if we can't work out anything
                                var a1Cell = w.Cells[0, 0];
                                r2.Formula = $"={WorkbookUtils.AbsoluteAddressWithSheetDevX(a1Cell)}";
                            }

                            num++;
                            break;
                        }
                }
            }

            for (int c1 = 0; c1 < 5; c1++)
            {
                ws.Columns[c1].AutoFit();
            }

            // Column 3 is kept narrow as a spacer between the description and the date in column
            // 4.
            ws.Columns[3].ColumnWidth = 5;

            // Protection is applied only when the sheet is not already protected, so an existing
            // password or permission set is left as is. The permissions given still allow editing
            // objects and scenarios on the protected sheet.
            if (!ws.IsProtected)
            {
                ws.Protect("RenveFen123", WorksheetProtectionPermissions.Objects |
                                         WorksheetProtectionPermissions.Scenarios);
            }
        }

        /// <summary>
        /// Use to check CalculationTypes that require recalculation
        /// </summary>
        public class RequiresRecalculationAreas
        {
            public void AddArea(string area)
            {
                // Areas keeps each code at most once; adding a code that is already present does
                // nothing.
                if (Areas.Contains(area))
                    return;

                Areas.Add(area);
            }

            public bool RequiresFullRecalc()
            {
                if (Areas.Contains("CTC"))
                    return true;

                return false;
            }

            public bool RequiresDTCorCTLorRTC()
            {
                if (Areas.Contains("DTC") || Areas.Contains("CTL") || Areas.Contains("RTC"))
                    return true;

                return false;
            }

            public bool RecalcDTC()
            {
                if (Areas.Contains("DTC"))
                    return true;

                return false;
            }

            public bool RecalcDDT()
            {
                if (Areas.Contains("DDT"))
                    return true;

                return false;
            }

            public bool RecalcCTL()
            {
                if (Areas.Contains("CTL"))
                    return true;

                return false;
            }

            public bool RecalcRTC()
            {
                if (Areas.Contains("RTC"))
                    return true;

                return false;
            }

            public bool RecalcRTL()
            {
                if (Areas.Contains("RTL"))
                    return true;

                return false;
            }

            public bool RecalcCBC()
            {
                if (Areas.Contains("CBC"))
                    return true;

                return false;
            }

            public bool RecalcDISBS()
            {
                if (Areas.Contains("DISBS"))
                    return true;

                return false;
            }

            public bool RecalcGLR()
            {
                if (Areas.Contains("GLR"))
                    return true;

                return false;
            }

            /// <summary>
            /// Journals need recalculating for CTC, RTC, DTC, CTL or RTL, but not for DDT, CBC,
            /// DISBS or GLR.
            /// </summary>
            public bool RequireRecalculationOfJournals()
            {
                if (Areas.Contains("CTC") || Areas.Contains("RTC") || Areas.Contains("DTC") || Areas.Contains("CTL") || Areas.Contains("RTL"))
                    return true;

                return false;
            }

            public List<string> Areas = new List<string>();
        }

        private class ExportSheetData
        {
            public ExportSheetData(bool originalWorkbookSheet, IReadOnlyDictionary<Cell, ReadOnlyCollection<CommentStoreItems>> comments, IReadOnlyDictionary<Cell, Cell> mappings)
            {
                this.OriginalWorkbookSheet = originalWorkbookSheet;
                // Null dictionaries are replaced with empty ones, so readers never need to check
                // for null.
                this.Comments = comments ?? new Dictionary<Cell, ReadOnlyCollection<CommentStoreItems>>();
                this.Mappings = mappings ?? new Dictionary<Cell, Cell>();
            }

            public bool OriginalWorkbookSheet { get; }
            public IReadOnlyDictionary<Cell, ReadOnlyCollection<CommentStoreItems>> Comments { get; }
            public IReadOnlyDictionary<Cell, Cell> Mappings { get; }
        }

#if OTHER_VERSION // the same nested type is built from WorkbookLogic.cs (its callers there construct it with a Cell)
        public class ExportProtectionIssue
        {
            public ExportProtectionIssue(Type issueType, CellRange targetRange, string message)
            {
                this.IssueType = issueType;
                this.TargetRange = targetRange;
                this.Message = message;
            }

            public Type IssueType { get; }
            public CellRange TargetRange { get; }
            public string Message { get; }

            public enum Type
            {
                Comment,
                Mapping,
                OtherRenveFenReference,
                Other
            }
        }
#endif

        private sealed class ReportRowInfo
        {
            public CellRange Row { get; set; }
            public int RowIndex { get; set; }
            public string SheetName { get; set; }
            public bool IsBrokenReference { get; set; }
        }

        private sealed class WorksheetProjectedRowData
        {
            public WorksheetProjectedRowData(int rowIndex, int projectedColumnCount)
            {
                this.RowIndex = rowIndex;
                this.ProjectedValues = new string[projectedColumnCount];
            }

            public int RowIndex { get; }
            public string[] ProjectedValues { get; }
            public Color KeyFillColor { get; private set; } = Color.Transparent;
            public bool HasMeaningfulContent { get; private set; }

            public void ApplyCell(Cell cell, int projectedColumnIndex, bool captureKeyFillColor)
            {
                var value = GetWorksheetCellText(cell);
                this.ProjectedValues[projectedColumnIndex] = value;

                bool hasFormulaOrValue = !string.IsNullOrEmpty(cell.Formula) || !cell.Value.IsEmpty;
                // A cell whose text comes back as "EMPTY" does not count as content, even when it
                // holds a formula or a value.
                if (hasFormulaOrValue && value != "EMPTY")
                {
                    this.HasMeaningfulContent = true;
                }

                if (captureKeyFillColor)
                {
                    this.KeyFillColor = cell.FillColor;
                }
            }
        }

        private sealed class MergeWorkbookRowState
        {
            public MergeWorkbookRowState(string[] fields, MergedReportRowHighlight highlight, int? originalRowIndex, bool canCopySourceRow)
            {
                this.Fields = fields;
                this.Highlight = highlight;
                this.OriginalRowIndex = originalRowIndex;
                this.CanCopySourceRow = canCopySourceRow;
            }

            public string[] Fields { get; set; }
            public MergedReportRowHighlight Highlight { get; set; }
            public Color FillColor => MergedReportRowHighlightPalette.GetFillColor(this.Highlight);
            public int? OriginalRowIndex { get; }
            public bool CanCopySourceRow { get; set; }

            public MergeWorkbookRowState Clone()
            {
                // Fields is cloned so that the copy can be edited without changing the original
                // row.
                return new MergeWorkbookRowState((string[])this.Fields.Clone(), this.Highlight, this.OriginalRowIndex, this.CanCopySourceRow);
            }
        }

        public class GroupIDAndDescription
        {
            public int CalculationGroupID { get; set; }

            public string Description { get; set; }
        }
    }
}
