/*
 * Shows a confirmation dialog that lists the RenveFen cells on the active worksheet of a workbook
 * copy, then flags or deletes the listed ones. The constructor copies the control's workbook into
 * a DevExpress workbook and reads the hidden mapping and grouping sheets and the calculation's
 * comments. Callers may then set a target range and a hidden lookup row, which must happen before
 * the form loads. On Load, one builder per enabled cell kind fills its own list-view group, tags
 * each item with the anchor or comment it stands for, and then locks the check boxes. Confirm runs
 * RemoveRenveFenCells, which writes delete flags into the hidden sheets of the copy and clears
 * recon formulas, and then RemoveComments, which deletes comments through the controller and logs
 * each removal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Spreadsheet;
using DevExpress.XtraEditors;
using RenveFen.Data;
using RenveFen.Utilities.Comments;
using RenveFen.Utilities.RenveFenCells;
using System.Runtime.InteropServices;
using RenveFen.Utilities.WorkbookLogging;
using RenveFen.Tracer.Serilog.Adapters;
using Serilog;
using Serilog.Context;
using static RenveFen.Tracer.Serilog.Adapters.TraceLogExtensions;

namespace RenveFen.Client.Forms.Base.Dialogs
{
    /// <summary>
    /// AffectCellTypes drives two things: which groups Load builds, and which cell kinds
    /// RemoveRenveFenCells acts on. Listing and deletion for mapping and grouping cells therefore
    /// always agree.
    /// </summary>
    public class WorkBookMappingsEditor : XtraForm
    {
        private static readonly LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(WorkBookMappingsEditor));


        /// <summary>
        /// Pairs a comment ID with the worksheet cell it is anchored to. RemoveComments uses this
        /// pairing only to pass a cell to the audit log.
        /// </summary>
        public class commentAnchorDef
        {
            public string ID;
            public Cell cell;
        }

        List<WorksheetMapping> MappingList_CalculationLinkInfo;
        /// <summary>
        /// Filled by BuildCommentCellAnchorList, and only when comment cells are enabled. Otherwise
        /// it stays empty, and RemoveComments then logs no cell for deleted comments.
        /// </summary>
        List<commentAnchorDef> commentAnchorsList = new List<commentAnchorDef>();
        Worksheet MappingSheet;
        Worksheet GroupingSheet;
        List<CommentItemDto> CommentsList;
        /// <summary>
        /// Set through SetTargetRange. Worksheet cells inside it are the only ones the map, group
        /// and recon builders add to the list. If it is still null at Load, those groups get no
        /// items from the sheet.
        /// </summary>
        CellRange targetRange;
        /// <summary>
        /// Compared with each comment's GroupName, so only comments of this sheet are listed.
        /// </summary>
        string WorksheetName = "";
        /// <summary>
        /// Active sheet of the copy, not of the control's own workbook. All builders scan its
        /// existing cells, and all recon formula clearing goes through its Workbook.
        /// </summary>
        readonly Worksheet currentlyActiveWorksheet;
        readonly int taxPeriodID;
        /// <summary>
        /// True until Load has built every list. While it is true, listView1_ItemCheck lets check
        /// states change; afterwards every change is reverted.
        /// </summary>
        private bool opening = true;
        /// <summary>
        /// Bit flags. The constructor replaces this default with the caller's value, so the default
        /// only holds until construction finishes.
        /// </summary>
        RenveFen.Utilities.WorkbookUtils.RenveFenWorksheetCellTypes AffectCellTypes = RenveFen.Utilities.WorkbookUtils.RenveFenWorksheetCellTypes.RenveFenMapCells;

        public IWorkbook workbook;
        /// <summary>
        /// A value of -1, or any value of zero or less, means no hidden lookup row. A positive
        /// value makes BuildMapCellList add a phantom item for that mapping-sheet row. After a
        /// successful confirm it is reset to -1.
        /// </summary>
        public int HiddenLookupIDToDelete = -1;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ColumnHeader MapsFromCell;
        private System.Windows.Forms.ColumnHeader LinkCol;
        private System.Windows.Forms.Button btnContinue;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.ColumnHeader colValue;
        private System.Windows.Forms.Label label2;

        /// <summary>
        /// Passed to every audit-log call, and its CalculationID selects which comments are loaded.
        /// </summary>
        public RenveFen.Client.UserControls.Base.WorkbookControl linkedWorkbookControl;
        /// <summary>
        /// Only reads data here; nothing is listed until Load. SetTargetRange and
        /// SetHiddenLookupToDelete must be called between construction and showing the form, or the
        /// builders will not see their values.
        /// </summary>
        public WorkBookMappingsEditor(RenveFen.Client.UserControls.Base.WorkbookControl workbookControl, string worksheetName, RenveFen.Utilities.WorkbookUtils.RenveFenWorksheetCellTypes affectCellTypes, int TaxPeriodID)
        {
            InitializeComponent();
            linkedWorkbookControl = workbookControl;
            // The editor works on a DevExpress copy of the control's SpreadsheetGear workbook, made through xlsx.
            var workbookCopy = new DevExpress.Spreadsheet.Workbook();
            // The bytes are an OpenXML workbook saved from the control, loaded as Xlsx. Every
            // later flag or formula change lands in this copy, which the caller can read back
            // through the public workbook field.
            workbookCopy.LoadDocument(linkedWorkbookControl.GetWorkbookDocument().SaveToMemory(SpreadsheetGear.FileFormat.OpenXMLWorkbook), DevExpress.Spreadsheet.DocumentFormat.Xlsx);
            workbook = workbookCopy;
            // Both hidden sheets come from the copy, so the flags written in RemoveRenveFenCells
            // go into the copy's sheets.
            MappingSheet = RenveFen.Utilities.WorkbookUtils.GetHiddenMappingWorksheet(workbook);
            GroupingSheet = RenveFen.Utilities.WorkbookUtils.GetHiddenGroupingWorksheet(workbook);
            WorksheetName = worksheetName;
            // Holds every comment for the calculation; BuildCommentCellList later narrows this to
            // the current sheet.
            CommentsList = RenveFen.Client.Helpers.Comments.CommentsController.GetCommentsForWorkbook(workbookControl.CalculationID);
            AffectCellTypes = affectCellTypes;
            currentlyActiveWorksheet = workbook.Worksheets.ActiveWorksheet;
            taxPeriodID = TaxPeriodID;
        }

        /// <summary>
        /// Stores the mapping-sheet row that BuildMapCellList turns into a phantom "Lookup not
        /// found" item. Pass a positive row; zero or less adds nothing.
        /// </summary>
        public void SetHiddenLookupToDelete(int RowID)
        {
            using (Log.TraceExecuteMethod(0, new Tag("RowID", RowID)))
            {
                try
                {
                    HiddenLookupIDToDelete = RowID;
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Cells inside this range are the only worksheet cells shown in the dialog. With them, the
        /// map, group and recon groups are built checked and in bold.
        /// </summary>
        public void SetTargetRange(CellRange TargetRange)
        {
            using (Log.TraceExecuteMethod(0, new Tag("TargetRange", TargetRange)))
            {
                try
                {
                    targetRange = TargetRange;
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Reads the hidden comment sheet row by row. Column 0 holds the comment ID and column 1 a
        /// formula pointing at the anchored cell. Rows with an empty ID are skipped. If the sheet
        /// is missing, the list stays empty.
        /// </summary>
        private void BuildCommentCellAnchorList()
        {
            using (Log.TraceExecuteMethod())
            {
                try
                {
                    var commentSheet = RenveFen.Utilities.WorkbookUtils.GetHiddenCommentWorkSheet(workbook);
                    if (commentSheet != null)
                    {
                        for (int i = 0; i < commentSheet.GetDataRange().RowCount; i++)
                        {
                            if (((commentSheet[i, 0]).Value != null) && !((commentSheet[i, 0]).Value.IsEmpty))
                            {
                                string ID = ((commentSheet[i, 0]).Value).ToString();
                                // The reference formula loses its equals sign so GetCell can
                                // resolve it as an address; for example "=Sheet1!C5" becomes
                                // "Sheet1!C5".
                                string address = ((commentSheet[i, 1]).Formula).ToString().Replace("=", "").Trim();
                                // Takes the first cell of the resolved range as the anchor.
                                Cell cell = (RenveFen.Utilities.WorkbookUtils.GetCell(workbook, address))[0];
                                commentAnchorDef newAddress = new commentAnchorDef();
                                newAddress.ID = ID;
                                newAddress.cell = cell;
                                commentAnchorsList.Add(newAddress);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Acts only on checked items whose Tag is a CommentItemDto. Map, group and recon items are
        /// skipped here because RemoveRenveFenCells handles them.
        /// </summary>
        public void RemoveComments()
        {
            using (Log.TraceExecuteMethod())
            {
                try
                {
                    bool doinvalidate = false;
                    foreach (ListViewItem item in listView1.Items)
                    {
                        if (item.Checked)
                        {
                            var citem = item.Tag as CommentItemDto;
                            if (citem != null)
                            {
                                doinvalidate = true;
                                RenveFen.Client.Helpers.Comments.CommentsController.DeleteComment(citem.ID);
                                // Also drops the comment from the controller's in-memory library
                                // for the comment's own tax period, so the cached list matches the
                                // server after deletion.
                                RenveFen.Client.Helpers.Comments.CommentsController.LoadedLibraries[citem.TaxPeriodID].commentItems.Remove(citem);

                                // Comments are matched to anchors by ItemName against the anchor
                                // ID. If no anchor matches, the comment is still deleted but no
                                // audit event is logged.
                                var anchore = commentAnchorsList.FirstOrDefault(a => a.ID == citem.ItemName);
                                if (anchore != null)
                                {
                                    RenveFen.Client.Helpers.WorkbookManager.LogRenveFenRelevantEvent(linkedWorkbookControl, anchore.cell, WorkbookLogUtils.WorkbookEvents.CommentDeleted, "Comment Deleted");
                                }
                            }
                        }
                    }
                    // The UIs for this period are rebound once, after the loop, and only when at
                    // least one comment was deleted.
                    if (doinvalidate)
                    {
                        RenveFen.Client.Helpers.Comments.CommentsController.RebindUIsForPeriod(taxPeriodID);
                    }
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Walks every checked item whose Tag is a RenveFenCellAnchor and visits every RenveFenCell
        /// of that anchor. An anchor holding both opening and closing balance cells therefore flags
        /// both rows, even though its list item names only one.
        /// </summary>
        public void RemoveRenveFenCells()
        {
            using (Log.TraceExecuteMethod())
            {
                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    // Both lookups are taken once, before the loop. The XRef_RowKey of each cell
                    // indexes into them: a mapping flag goes in column 2 of that used row, and a
                    // grouping flag goes in column 3 of the grouping sheet's used range.
                    var usedMapRows = RenveFen.Utilities.WorkbookUtils.GetUsedRows(MappingSheet);
                    var usedGroupingRows = GroupingSheet.GetUsedRange();
                    // Both hidden sheets are unprotected only while the flags are written and
                    // protected again at the end, even if anything throws in between.
                    RenveFen.Utilities.WorkbookUtils.UnprotectSheet(MappingSheet);
                    RenveFen.Utilities.WorkbookUtils.UnprotectSheet(GroupingSheet);
                    foreach (ListViewItem item in listView1.Items)
                    {
                        if (item.Checked)
                        {
                            RenveFenCellAnchor CellAnchor = item.Tag as RenveFenCellAnchor;
                            if (CellAnchor != null)
                            {
                                foreach (RenveFenCell cell in CellAnchor.RenveFenCells)
                                {
                                    if (cell != null)
                                    {
                                        if (AffectCellTypes.HasFlag(RenveFen.Utilities.WorkbookUtils.RenveFenWorksheetCellTypes.RenveFenMapCells))
                                        {
                                            if (cell.cellType == RenveFenCellTypes.MappingCell)
                                            {
                                                //indicates mapping cell flagged for deletion
                                                var RealRow = cell.Property<int>(RenveFenCellPropertyTypes.XRef_RowKey);
                                                (usedMapRows[RealRow][0, 2]).SetValueFromText(RenveFen.Utilities.WorkbookUtils.RENVEFEN_CELL_FLAG_FOR_DELETE);
                                                // Besides the flag written in the sheet, the row is
                                                // also marked for deletion in the calculation
                                                // mapping manager for this tax period.
                                                RenveFen.Client.Helpers.CalculationMappingManager.MarkMapCellForDelete(taxPeriodID, RealRow);
                                                // The audit entry names the anchor's cell and the
                                                // RenveFen cell name, so one anchor with several
                                                // cells logs one entry per cell.
                                                RenveFen.Client.Helpers.WorkbookManager.LogRenveFenRelevantEvent(linkedWorkbookControl, CellAnchor.AnchorCell, WorkbookLogUtils.WorkbookEvents.MappingCellMarkedForDelete, "Mapping cell marked for delete [" + cell.Name + "]");
                                            }
                                        }
                                        if (AffectCellTypes.HasFlag(RenveFen.Utilities.WorkbookUtils.RenveFenWorksheetCellTypes.RenveFenGroupingCells))
                                        {
                                            if (cell.cellType == RenveFenCellTypes.OpeningBalanceCell ||
                                                cell.cellType == RenveFenCellTypes.ClosingBalanceCell)
                                            {
                                                //indicates balance group cell flagged for deletion
                                                var RealRow = cell.Property<int>(RenveFenCellPropertyTypes.XRef_RowKey);
                                                (usedGroupingRows[RealRow,3]).SetValueFromText(RenveFen.Utilities.WorkbookUtils.RENVEFEN_CELL_FLAG_FOR_DELETE);
                                                // Grouping rows are only flagged in the sheet;
                                                // unlike mapping rows, no manager call is made here.
                                                RenveFen.Client.Helpers.WorkbookManager.LogRenveFenRelevantEvent(linkedWorkbookControl, CellAnchor.AnchorCell, WorkbookLogUtils.WorkbookEvents.GroupingCellMarkedForDelete, "Balance grouping marked for delete [" + cell.Name + "]");
                                            }
                                        }
                                        if (AffectCellTypes.HasFlag(RenveFen.Utilities.WorkbookUtils.RenveFenWorksheetCellTypes.RenveFenReconCells))
                                        {
                                            // The recon cell's Name is used as a worksheet name.
                                            // The recon address stored for that sheet gives the
                                            // cell whose formula is cleared.
                                            if (cell.cellType == RenveFenCellTypes.ReconSheetSourceCell)
                                            {
                                                //indicates recon source cell flagged for deletion
                                                var address = RenveFen.Utilities.WorkbookUtils.GetReconCellAddress(currentlyActiveWorksheet.Workbook.Worksheets[cell.Name]);
                                                CellRange origcell = RenveFen.Utilities.WorkbookUtils.GetCell(currentlyActiveWorksheet.Workbook, address);
                                                // The formula is cleared, and the event logged, only
                                                // when the address resolves to a cell that already
                                                // exists.
                                                if (origcell.ExistingCells.Count() > 0)
                                                {
                                                    origcell.ExistingCells.First().Formula = "";
                                                    RenveFen.Client.Helpers.WorkbookManager.LogRenveFenRelevantEvent(linkedWorkbookControl, CellAnchor.AnchorCell, WorkbookLogUtils.WorkbookEvents.Recon_SourceCell_Deleted, "Recon source cell deleted");
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw;
                }
                finally
                {
                    // Re-protects both hidden sheets and restores the cursor on success and on
                    // failure alike.
                    RenveFen.Utilities.WorkbookUtils.ProtectSheet(MappingSheet);
                    RenveFen.Utilities.WorkbookUtils.ProtectSheet(GroupingSheet);
                    this.Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Lists anchors that carry a recon source cell. The icon depends on whether the recon
        /// balances, and the Details column depends on whether it links to a datasheet (Datasheet)
        /// or not (Legacy).
        /// </summary>
        private void BuildReconCellList()
        {
            using (Log.TraceExecuteMethod())
            {
                try
                {
                    ListViewGroup Group;
                    Group = new ListViewGroup();
                    Group.Name = "Recon Cells";
                    Group.Header = "Recon Cells";
                    listView1.Groups.Add(Group);

                    // Any cell with a Tag is cast without a null check. A Tag that is not an
                    // RenveFenCellAnchor would throw here, unlike in BuildMapCellList.
                    foreach (var c in currentlyActiveWorksheet.GetExistingCells().Where(x => x.Tag != null))
                    {
                        RenveFenCellAnchor CellAnchor = c.Tag as RenveFenCellAnchor;
                        if (CellAnchor.HasReconSourceCell())
                        {
                            // HasReconSourceCell has already passed, yet a null result is still
                            // skipped, so an anchor with no matching cell type adds nothing.
                            var reconcell = CellAnchor.RenveFenCells.FirstOrDefault(x => x.cellType == RenveFenCellTypes.ReconSheetSourceCell);
                            if (reconcell != null)
                            {
                                ListViewItem item = new ListViewItem(RenveFen.Utilities.WorkbookUtils.RelativeAddressDevX(c) + ":" + reconcell.Name) { Tag = CellAnchor };
                                if (CellAnchor.IsReconBalanced())
                                {
                                    item.ImageKey = "reconbal";
                                }
                                else
                                {
                                    item.ImageKey = "reconun";
                                }
                                string AddInfo = "";
                                if (CellAnchor.IsReconDatasheetSheetLink())
                                {
                                    AddInfo = "Recon Source Cell [Datasheet]";
                                }
                                else
                                {
                                    AddInfo = "Recon Source Cell [Legacy]";
                                }
                                // The format has a positive and a negative section: 1234.5 shows
                                // as "1,234.50" and -1234.5 as "(1,234.50)".
                                item.SubItems.Add((c).Value.NumericValue.ToString("#,##0.00;(#,##0.00)"));
                                item.SubItems.Add(AddInfo);

                                item.Group = listView1.Groups["Recon Cells"];
                                // Items are built for every recon anchor, but only those whose
                                // cell lies in targetRange are added, checked and bolded.
                                if (targetRange != null)
                                {
                                    if (targetRange.Contains(c))
                                    {

                                        item.Checked = true;
                                        item.Selected = false;
                                        item.Font = new Font(SystemFonts.MenuFont, FontStyle.Bold);
                                        item.EnsureVisible();
                                        listView1.Items.Add(item);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Lists anchors that have an opening or closing balance. The kind of the first balance
        /// cell found sets the icon and label. Deletion still covers every balance cell of the
        /// anchor.
        /// </summary>
        private void BuildGroupCellList()
        {
            using (Log.TraceExecuteMethod())
            {
                try
                {
                    ListViewGroup Group;
                    Group = new ListViewGroup();
                    Group.Name = "Balance Groups";
                    Group.Header = "Balance Groups";
                    listView1.Groups.Add(Group);

                    foreach (var c in currentlyActiveWorksheet.GetExistingCells().Where(x => x.Tag != null))
                    {
                        RenveFenCellAnchor CellAnchor = c.Tag as RenveFenCellAnchor;
                        if (CellAnchor.HasClosingBalance() || CellAnchor.HasOpeningBalance())
                        {
                            // First is safe here because HasClosingBalance or HasOpeningBalance
                            // has just passed. It picks whichever balance cell comes first in the
                            // anchor's list.
                            var groupcell = CellAnchor.RenveFenCells.First(x => x.cellType == RenveFenCellTypes.OpeningBalanceCell || x.cellType == RenveFenCellTypes.ClosingBalanceCell);
                            var GroupCellName = groupcell.Name;
                            ListViewItem item = new ListViewItem(RenveFen.Utilities.WorkbookUtils.RelativeAddressDevX(c) + ":" + GroupCellName) { Tag = CellAnchor };
                            string AddInfo = "";
                            if (groupcell.cellType == RenveFenCellTypes.OpeningBalanceCell)
                            {
                                item.ImageKey = "opengroup";
                                AddInfo = "Opening Balance";
                            }
                            else
                            {
                                item.ImageKey = "closegroup";
                                AddInfo = "Closing Balance";
                            }
                            item.SubItems.Add((c).Value.NumericValue.ToString("#,##0.00;(#,##0.00)"));
                            item.SubItems.Add(AddInfo);

                            item.Group = listView1.Groups["Balance Groups"];
                            // Only cells inside targetRange become list items. Any other matching
                            // anchor is built and then discarded.
                            if (targetRange != null)
                            {
                                if (targetRange.Contains(c))
                                {

                                    item.Checked = true;
                                    item.Selected = false;
                                    item.Font = new Font(SystemFonts.MenuFont, FontStyle.Bold);
                                    item.EnsureVisible();
                                    listView1.Items.Add(item);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Lists mappable anchors in the target range. It then adds at most one phantom item for
        /// HiddenLookupIDToDelete, which does not depend on targetRange.
        /// </summary>
        public void BuildMapCellList()
        {
            using (Log.TraceExecuteMethod())
            {
                try
                {
                    var usedMapRows = RenveFen.Utilities.WorkbookUtils.GetUsedRows(MappingSheet);
                    ListViewGroup Group;
                    Group = new ListViewGroup();
                    Group.Name = "Mapping Cells";
                    Group.Header = "Mapping Cells";
                    listView1.Groups.Add(Group);

                    foreach (var c in currentlyActiveWorksheet.GetExistingCells().Where(x => x.Tag != null))
                    {
                        RenveFenCellAnchor CellAnchor = c.Tag as RenveFenCellAnchor;
                        if (CellAnchor != null)
                        {
                            if (CellAnchor.HasMappable())
                            {
                                var mapcell = CellAnchor.RenveFenCells.First(x => x.cellType == RenveFenCellTypes.MappingCell);
                                var MapCellName = mapcell.Name;
                                ListViewItem item = new ListViewItem(RenveFen.Utilities.WorkbookUtils.RelativeAddressDevX(c) + ":" + MapCellName) { Tag = CellAnchor };
                                string AddInfo = "";
                                // The endpoint count picks the label: 0 gives "Mapping Enabled
                                // [Not Linked]", and 3 gives "Mapped To Calculation [3 Link(s)]".
                                var cnt = mapcell.GetMappedEndpointCount();
                                if (cnt == 0)
                                {
                                    item.ImageKey = "mappable";
                                    AddInfo = "Mapping Enabled [Not Linked]";
                                }
                                else
                                {
                                    item.ImageKey = "mapped";
                                    AddInfo = "Mapped To Calculation [" + cnt.ToString() + " Link(s)]";
                                }
                                item.SubItems.Add((c).Value.NumericValue.ToString("#,##0.00;(#,##0.00)"));
                                item.SubItems.Add(AddInfo);

                                item.Group = listView1.Groups["Mapping Cells"];
                                if (targetRange != null)
                                {
                                    if (targetRange.Contains(c))
                                    {

                                        item.Checked = true;
                                        item.Selected = false;
                                        item.Font = new Font(SystemFonts.MenuFont, FontStyle.Bold);
                                        item.EnsureVisible();
                                        listView1.Items.Add(item);
                                    }
                                }
                            }
                        }
                    }
                    if (HiddenLookupIDToDelete > 0)
                    {
                        // This anchor owns no worksheet cell; it only carries the row key, so that
                        // RemoveRenveFenCells flags the row through the same path as a real mapping
                        // cell.
                        RenveFenCellAnchor phantomAnchor = new RenveFenCellAnchor(null);
                        RenveFenCell phantomCell = new RenveFenCell();
                        phantomCell.cellType = RenveFenCellTypes.MappingCell;
                        phantomCell.AddOrUpdateProperty(RenveFenCellPropertyTypes.XRef_RowKey, HiddenLookupIDToDelete);
                        phantomAnchor.RenveFenCells.Add(phantomCell);

                        // The item text is the display text of column 1 in that mapping-sheet row.
                        // Its value column reads "NOT FOUND" because no worksheet cell backs it.
                        ListViewItem item = new ListViewItem(MappingSheet.Rows[HiddenLookupIDToDelete][1].DisplayText) { Tag = phantomAnchor };
                        string AddInfo = "Lookup not found";
                        item.SubItems.Add("NOT FOUND");
                        item.SubItems.Add(AddInfo);
                        item.ImageKey = "mapped";
                        item.Group = listView1.Groups["Mapping Cells"];
                        // The phantom item is checked unconditionally, so confirming always flags
                        // that row once it has been listed.
                        item.Checked = true;
                        item.Selected = false;
                        item.Font = new Font(SystemFonts.MenuFont, FontStyle.Bold);
                        item.EnsureVisible();
                        listView1.Items.Add(item);
                    }
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Builds the comment group from CommentsList. Each item's Tag is its CommentItemDto, which
        /// is how RemoveComments recognises it.
        /// </summary>
        private void BuildCommentCellList()
        {
            using (Log.TraceExecuteMethod())
            {
                try
                {
                    ListViewGroup Group;
                    Group = new ListViewGroup("Comments");
                    Group.Name = "Comments";
                    Group.Header = "Comments";
                    listView1.Groups.Add(Group);

                    foreach (var c in CommentsList)
                    {
                        // Only comments whose GroupName equals the worksheet name passed to the
                        // constructor are listed; the target range plays no part here.
                        if (c.GroupName == WorksheetName)
                        {
                            ListViewItem item = new ListViewItem(c.Comment) { ImageKey = "comment" };
                            item.SubItems.Add(c.ValueWhenSet.ToString("#,##0.00;(#,##0.00)"));
                            item.SubItems.Add(c.CreatedByUser);
                            // Every listed comment starts checked, and because the list locks
                            // after Load, confirming deletes all of them.
                            item.Checked = true;
                            item.Selected = false;
                            item.Group = listView1.Groups["Comments"];
                            item.Tag = c;
                            listView1.Items.Add(item);
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }



        /// <summary>
        /// Confirm path. The Cancel button sets DialogResult.Cancel through the designer and runs
        /// none of this, so nothing is flagged or deleted.
        /// </summary>
        private void btnContinue_Click(object sender, EventArgs e)
        {
            using (Log.TraceExecuteMethod())
            {
                try
                {
                    // Cells are flagged before comments are deleted. If RemoveRenveFenCells throws,
                    // the exception is rethrown, the comments stay, and the dialog stays open.
                    RemoveRenveFenCells();
                    RemoveComments();
                    // Cleared only after both removals succeed, so a reused form will not list the
                    // phantom row again.
                    HiddenLookupIDToDelete = -1;
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Once Load has finished, setting NewValue back to CurrentValue undoes every user click.
        /// The checked set is therefore exactly what the builders chose.
        /// </summary>
        private void listView1_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            using (Log.TraceExecuteMethod())
            {
                try
                {
                    if (!opening)
                    {
                        e.NewValue = e.CurrentValue;
                    }
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// The image keys registered here must match the ImageKey strings the builders assign, or
        /// items show no icon. Groups appear in build order: mapping, balance, comments, then
        /// recon.
        /// </summary>
        private void WorkBookMappingsEditor_Load(object sender, EventArgs e)
        {
            using (Log.TraceExecuteMethod())
            {
                try
                {
                    // Clearing first means a second Load does not hit keys that are already
                    // registered.
                    imageList.Images.Clear();
                    imageList.Images.Add("mappable", global::RenveFen.Client.Helpers.WBHighlights.RenveFenCellGFX.MappableCellIcon);
                    imageList.Images.Add("mapped", global::RenveFen.Client.Helpers.WBHighlights.RenveFenCellGFX.MappedCellIcon);
                    imageList.Images.Add("opengroup", global::RenveFen.Client.Helpers.WBHighlights.RenveFenCellGFX.OpenBalanceCellIcon);
                    imageList.Images.Add("closegroup", global::RenveFen.Client.Helpers.WBHighlights.RenveFenCellGFX.CloseBalanceCellIcon);
                    imageList.Images.Add("reconbal", global::RenveFen.Client.Helpers.WBHighlights.RenveFenCellGFX.ReconBalancedCellIcon);
                    imageList.Images.Add("reconun", global::RenveFen.Client.Helpers.WBHighlights.RenveFenCellGFX.ReconUnbalancedCellIcon);
                    imageList.Images.Add("comment", global::RenveFen.Client.Helpers.WBHighlights.RenveFenCellGFX.CommentInValidCellIcon);

                    // Each cell kind is listed only when its flag is set. Recon cells are always
                    // listed, but RemoveRenveFenCells acts on them only when RenveFenReconCells is
                    // also set.
                    if (AffectCellTypes.HasFlag(RenveFen.Utilities.WorkbookUtils.RenveFenWorksheetCellTypes.RenveFenMapCells))
                    {
                        BuildMapCellList();
                    }
                    if (AffectCellTypes.HasFlag(RenveFen.Utilities.WorkbookUtils.RenveFenWorksheetCellTypes.RenveFenGroupingCells))
                    {
                        BuildGroupCellList();
                    }
                    if (AffectCellTypes.HasFlag(RenveFen.Utilities.WorkbookUtils.RenveFenWorksheetCellTypes.RenveFenCommentCells))
                    {
                        BuildCommentCellAnchorList(); // load an internal list for cell - comment lookup to help with audit trail when deleting
                        BuildCommentCellList();
                    }
                    BuildReconCellList();
                    listView1.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
                    // Set last, so the list locks only after every builder has run; if a builder
                    // throws, check boxes stay editable.
                    opening = false;
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }

        private void label2_Click(object sender, EventArgs e)
        {
            using (Log.TraceExecuteMethod())
            {
                try
                {

                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// The components container owns imageList, which InitializeComponent creates with it, so
        /// disposing the container releases the icons.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The three columns Cell, Value and Details take, in order, each item's text and its two
        /// sub-items. CheckBoxes must stay on for the Checked states the removal methods read.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.listView1 = new System.Windows.Forms.ListView();
            this.MapsFromCell = new System.Windows.Forms.ColumnHeader();
            this.colValue = new System.Windows.Forms.ColumnHeader();
            this.LinkCol = new System.Windows.Forms.ColumnHeader();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.btnContinue = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // listView1
            // 
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.MapsFromCell,
            this.colValue,
            this.LinkCol});
            this.listView1.CheckBoxes = true;
            this.listView1.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.listView1.FullRowSelect = true;
            this.listView1.GridLines = true;
            this.listView1.HideSelection = false;
            this.listView1.Location = new System.Drawing.Point(12, 68);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(417, 558);
            this.listView1.SmallImageList = this.imageList;
            this.listView1.TabIndex = 0;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.listView1_ItemCheck);
            // 
            // MapsFromCell
            // 
            this.MapsFromCell.Text = "Cell";
            this.MapsFromCell.Width = 250;
            // 
            // colValue
            // 
            this.colValue.Text = "Value";
            this.colValue.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // LinkCol
            // 
            this.LinkCol.Text = "Details";
            // 
            // imageList
            // 
            this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageList.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // btnContinue
            // 
            this.btnContinue.Location = new System.Drawing.Point(15, 674);
            this.btnContinue.Name = "btnContinue";
            this.btnContinue.Size = new System.Drawing.Size(132, 22);
            this.btnContinue.TabIndex = 1;
            this.btnContinue.Text = "Confirm";
            this.btnContinue.UseVisualStyleBackColor = true;
            this.btnContinue.Click += new System.EventHandler(this.btnContinue_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(294, 674);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(132, 22);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(417, 40);
            this.label1.TabIndex = 2;
            this.label1.Text = "In order to perform the requested action, the following RenveFen Cells will be removed/disabled:";
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(9, 629);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(417, 42);
            this.label2.TabIndex = 2;
            this.label2.Text = "*NOTE:  Removing Balance Groupings will  remove both the opening and closing cells";
            this.label2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.label2.Click += new System.EventHandler(this.label2_Click);
            // 
            // WorkBookMappingsEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(442, 707);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnContinue);
            this.Controls.Add(this.listView1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "WorkBookMappingsEditor";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Confirm your delete action:";
            this.Load += new System.EventHandler(this.WorkBookMappingsEditor_Load);
            this.ResumeLayout(false);
        }
    }
}
