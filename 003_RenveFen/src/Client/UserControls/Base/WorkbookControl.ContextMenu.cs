/*
 * Builds the workbook control's right-click menu and handles several of its commands: listing
 * sheet names, adding a cell comment, renaming a mapping, opening sheet setup and opening
 * attachments. AddContextMenuItems creates the custom items, wires their Click handlers and places
 * them around SpreadsheetGear's built-in entries, so the handlers here only run after it has
 * completed. Every method uses the same trace wrapper: ShouldTrace and TraceEnter with a start
 * timestamp, then TraceLeave with the result on normal exit, or with the exception before
 * rethrowing it. Workbook reads and writes happen while holding the workbook set lock. Dialogs
 * shown mid-operation are modal and can keep that lock held while they are open.
 */
using RenveFen.Client.Forms.Comments;
using RenveFen.Client.Forms.Dialogs.Calculations.Workbook;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.Properties;
using RenveFen.Utilities;
using RenveFen.Utilities.Comments;
using SpreadsheetGear;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;

namespace RenveFen.Client.UserControls.Base
{
    public partial class WorkbookControl : MappableControl
    {

        /// <summary>
        /// Returns the names of the active workbook's worksheets, in workbook order. The names are
        /// read while holding the workbook set lock. They are returned as a read-only snapshot, so
        /// sheets added or renamed later do not change a list already handed out.
        /// </summary>
        public IReadOnlyList<string> GetSheetNameList()
        {
            // The timestamp stays 0 when tracing is off, and TraceLeave then receives 0 as its
            // start value. This works only because the same ShouldTrace check also guards the
            // leave record.
            long timestamp = 0L;
            // The traceLevel tuple tags this method as level 1. The logger decides from it, and
            // from the method signature string, whether entry and exit are recorded.
            if (logger.ShouldTrace("GetSheetNameList()", new Tuple<string, string>[1]
                {
    Tuple.Create("traceLevel", "1")
                }))
            {
                logger.TraceEnter("GetSheetNameList()", new Tuple<string, string>[1]
                {
    Tuple.Create("traceLevel", "1")
                });
                timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            IReadOnlyList<string> returnValue;
            try
            {
                wbMain.ActiveWorkbookSet.GetLock();
                // Worksheets is enumerated as a plain IEnumerable, so Cast is needed before the
                // LINQ projection. ToList copies the names while the lock is held, and AsReadOnly
                // stops callers from changing that copy.
                ReadOnlyCollection<string> sheetNames = Enumerable.ToList<string>(Enumerable.Select<global::SpreadsheetGear.IWorksheet, string>(Enumerable.Cast<global::SpreadsheetGear.IWorksheet>((IEnumerable)wbMain.ActiveWorkbook.Worksheets), (global::SpreadsheetGear.IWorksheet x) => x.Name)).AsReadOnly();
                wbMain.ActiveWorkbookSet.ReleaseLock();
                returnValue = sheetNames;
            }
            catch (Exception ex)
            {
                // The "$exception" name is paired with the caught exception so the leave record
                // can show what ended the call.
                string[] names = new string[1] { "$exception" };
                object[] values = new object[1] { ex };
                if (logger.ShouldTrace("GetSheetNameList()", new Tuple<string, string>[1] { Tuple.Create("traceLevel", "1") }, names, values))
                {
                    logger.TraceLeave("GetSheetNameList()", new Tuple<string, string>[1] { Tuple.Create("traceLevel", "1") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
                }
                // A bare throw rethrows the exception with its original stack trace after it has
                // been traced.
                throw;
            }
            // A null entry in the names array marks the paired value as the method's return value
            // in the trace record.
            string[] returnNames = new string[1] { null };
            object[] returnValues = new object[1] { returnValue };
            if (logger.ShouldTrace("GetSheetNameList()", new Tuple<string, string>[1] { Tuple.Create("traceLevel", "1") }, returnNames, returnValues))
            {
                logger.TraceLeave("GetSheetNameList()", new Tuple<string, string>[1] { Tuple.Create("traceLevel", "1") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnValues);
            }
            return returnValue;
        }

        /// <summary>
        /// Creates the custom menu items and stores them in fields shared with the rest of the
        /// class. It inserts them at the top of wbMain's existing context menu and appends row,
        /// column, freeze and setup commands at the bottom. It then renames or removes some
        /// built-in SpreadsheetGear entries. Each run subscribes the handlers again and adds items
        /// again, so it is meant to run once per control.
        /// </summary>
        private void AddContextMenuItems()
        {
            long timestamp = 0L;
            if (logger.ShouldTrace("AddContextMenuItems()", new Tuple<string, string>[1]
                {
                    Tuple.Create("traceLevel", "2")
                }))
            {
                logger.TraceEnter("AddContextMenuItems()", new Tuple<string, string>[1]
                {
                    Tuple.Create("traceLevel", "2")
                });
                timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // Create menu items
                _enableMapping = new ToolStripMenuItem("Enable Mapping...") { ShortcutKeys = System.Windows.Forms.Keys.F7 };
                // The Click handlers are attached here, but the items only become visible once
                // they are inserted into the context menu further down.
                _enableMapping.Click += EnableMapping_Click;

                _renameMapping = new ToolStripMenuItem("Rename Mapping");
                _renameMapping.Click += RenameMapping_Click;

                _disableMapping = new ToolStripMenuItem("Disable Mapping...");
                _disableMapping.Click += DisableMapping_Click;

                // The comment items are not created in this method; only their handlers are
                // attached. So _addComment and _viewComment must already exist before this runs,
                // or this line throws a NullReferenceException.
                _addComment.Click += _addComment_Click;
                _viewComment.Click += _viewComment_Click;

                _switchToMapping = new ToolStripMenuItem("Switch to Mapped Cell");
                _switchToMapping.Click += SwitchToMapping_Click;

                _switchToMappingMulti = new ToolStripMenuItem("Navigate to Mapped Cell");

                _WorkbookExplorerMenu = new ToolStripMenuItem("Sheet Setup...");
                _WorkbookExplorerMenu.Click += _WorkbookExplorerMenu_Click;

                // Recon dropdown menus
                _reconDropDownMenu = new ToolStripMenuItem("Recon Sheet");
                // Neither recon parent item gets a Click handler. Each one only holds the create
                // and link sub-items that are added to its DropDownItems below.
                _reconDataSheetDropDownMenu = new ToolStripMenuItem("Recon Datasheet");

                _reconSheet = new ToolStripMenuItem("Create Recon Sheet");
                _reconSheet.Click += ReconSheet_Click;

                _linkToRecon = new ToolStripMenuItem("Link To Recon Sheet...");
                _linkToRecon.Click += LinkToRecon_Click;

                _ReconDataSheet = new ToolStripMenuItem("Create Recon Datasheet");
                _ReconDataSheet.Click += ReconDataSheet_Click;

                _LinkToReconDataSheet = new ToolStripMenuItem("Link To Recon Datasheet...");
                _LinkToReconDataSheet.Click += LinkToReconDataSheet_Click;

                // This reuses the attachments toolbar button's image, so the menu entry and the
                // button show the same icon.
                _attachment = new ToolStripMenuItem("Attachments...") { Image = btnShowAttachments.Image };
                _attachment.Click += Attachment_Click;

                _markOpening = new ToolStripMenuItem("Opening Balance...");
                _markOpening.Click += MarkOpening_Click;

                _reMarkOpening = new ToolStripMenuItem("Re-Select Opening Balance");
                _reMarkOpening.Click += ReMarkOpening_Click;

                _markClosing = new ToolStripMenuItem("Closing Balance...");
                _markClosing.Click += MarkClosing_Click;

                _deleteGrouping = new ToolStripMenuItem("Delete Balance Grouping...");
                _deleteGrouping.Click += DeleteGrouping_Click;

                _obSep = new ToolStripSeparator();

                // Insert all opening/closing balance menu items at index 0
                this.wbMain.ContextMenuStrip.Items.Insert(0, _obSep);
                // Each Insert(0, …) pushes the earlier items down, so this block ends up reversed.
                // Reading from the top, it shows Opening Balance, Re-Select, Closing Balance,
                // Delete Grouping, then the separator, all above the built-in items.
                this.wbMain.ContextMenuStrip.Items.Insert(0, _deleteGrouping);
                this.wbMain.ContextMenuStrip.Items.Insert(0, _markClosing);
                this.wbMain.ContextMenuStrip.Items.Insert(0, _reMarkOpening);
                this.wbMain.ContextMenuStrip.Items.Insert(0, _markOpening);

                _attachSep = new ToolStripSeparator();
                // The attachment item and its separator are inserted after the balance block, so
                // they sit above it.
                this.wbMain.ContextMenuStrip.Items.Insert(0, _attachSep);
                this.wbMain.ContextMenuStrip.Items.Insert(0, _attachment);

                // The datasheet menu is inserted after the recon sheet menu, so it appears above
                // it. The sub-items use Add, so within each dropdown "Create" is listed before
                // "Link".
                this.wbMain.ContextMenuStrip.Items.Insert(0, _reconDropDownMenu);
                this.wbMain.ContextMenuStrip.Items.Insert(0, _reconDataSheetDropDownMenu);
                _reconDropDownMenu.DropDownItems.Add(_reconSheet);
                _reconDropDownMenu.DropDownItems.Add(_linkToRecon);
                _reconDataSheetDropDownMenu.DropDownItems.Add(_ReconDataSheet);
                _reconDataSheetDropDownMenu.DropDownItems.Add(_LinkToReconDataSheet);

                // Once both mapping blocks below are inserted, the top of the menu reads: View,
                // Add comment, separator, Rename, Enable, Disable, Navigate, Switch, separator,
                // Recon Datasheet, Recon Sheet, Attachments, separator, then the balance block.
                _mappingSep = new ToolStripSeparator();
                this.wbMain.ContextMenuStrip.Items.Insert(0, _mappingSep);
                this.wbMain.ContextMenuStrip.Items.Insert(0, _switchToMapping);
                this.wbMain.ContextMenuStrip.Items.Insert(0, _switchToMappingMulti);
                this.wbMain.ContextMenuStrip.Items.Insert(0, _disableMapping);
                this.wbMain.ContextMenuStrip.Items.Insert(0, _enableMapping);
                this.wbMain.ContextMenuStrip.Items.Insert(0, _renameMapping);

                // _mappingSep is reassigned here, so the field refers only to this second
                // separator. The first separator stays in the menu, but no field references it any
                // more.
                _mappingSep = new ToolStripSeparator();
                this.wbMain.ContextMenuStrip.Items.Insert(0, _mappingSep);
                this.wbMain.ContextMenuStrip.Items.Insert(0, _addComment);
                this.wbMain.ContextMenuStrip.Items.Insert(0, _viewComment);

                // ContextMenuStrip_Opening runs each time the menu is about to be shown, after all
                // items are in place.
                this.wbMain.ContextMenuStrip.Opening += ContextMenuStrip_Opening;

                // Right-click actions section
                this.wbMain.ContextMenuStrip.Items.Add(new ToolStripSeparator());
                // Items.Add(string) creates a menu item, appends it below every existing entry and
                // returns it as a ToolStripItem. The setup entry added last therefore ends up at
                // the very bottom.
                _newDelete = this.wbMain.ContextMenuStrip.Items.Add("Delete Row");
                _newDelete.Click += NewDeleteRow_Click;
                _newInsert = this.wbMain.ContextMenuStrip.Items.Add("Insert Row");
                _newInsert.Click += NewInsertRow_Click;
                _newDeleteCol = this.wbMain.ContextMenuStrip.Items.Add("Delete Column");
                _newDeleteCol.Click += NewDeleteCol_Click;
                _newInsertCol = this.wbMain.ContextMenuStrip.Items.Add("Insert Column");
                _newInsertCol.Click += NewInsertCol_Click;
                _freezePanelContextMenuItem = this.wbMain.ContextMenuStrip.Items.Add("Freeze Panel");
                _freezePanelContextMenuItem.Click += FreezePanelContextMenuItem_Click;
                this.wbMain.ContextMenuStrip.Items.Add(_WorkbookExplorerMenu);

                // Remove or rename existing items
                ArrayList arrayList = new ArrayList();
                // The loop visits both built-in and newly added items. It matches on exact text,
                // including the '&' mnemonic markers. Items to remove are only collected here,
                // because removing from a collection while enumerating it would invalidate the
                // enumerator.
                foreach (object o in this.wbMain.ContextMenuStrip.Items)
                {
                    ToolStripItem menuItem = o as ToolStripItem;
                    // Only the five texts listed are affected; every other item, including the
                    // custom ones, passes through unchanged.
                    switch (menuItem.Text)
                    {
                        case "Range Explorer...":
                            // This entry is renamed rather than removed, so it stays in place with
                            // its built-in behaviour.
                            menuItem.Text = "Cell Formatting...";
                            break;
                        case "Workbook Explorer...":
                            arrayList.Add(menuItem);
                            break;
                        case "SpreadsheetGear...":
                            arrayList.Add(menuItem);
                            break;
                        case "&Find and Replace...":
                            menuItem.Image = Resources.find;
                            break;
                        case "&Insert...":
                            arrayList.Add(menuItem);
                            break;
                        case "&Delete...":
                            arrayList.Add(menuItem);
                            break;
                    }
                }
                // The collected items are removed only after the enumeration above has finished.
                foreach (ToolStripItem menuItem in arrayList)
                    this.wbMain.ContextMenuStrip.Items.Remove(menuItem);
            }
            catch (Exception ex)
            {
                string[] names = new string[1] { "$exception" };
                object[] values = new object[1] { ex };
                if (logger.ShouldTrace("AddContextMenuItems()", new Tuple<string, string>[1] { Tuple.Create("traceLevel", "2") }, names, values))
                {
                    logger.TraceLeave("AddContextMenuItems()", new Tuple<string, string>[1] { Tuple.Create("traceLevel", "2") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
                }
                throw;
            }
            if (logger.ShouldTrace("AddContextMenuItems()", new Tuple<string, string>[1] { Tuple.Create("traceLevel", "2") }))
            {
                logger.TraceLeave("AddContextMenuItems()", new Tuple<string, string>[1] { Tuple.Create("traceLevel", "2") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Opens the comments manager tab for this control's calculation and options, then marks
        /// this workbook as the focused one in the comments controller. The tab is requested before
        /// the focus is set.
        /// </summary>
        private void _viewComment_Click(object sender, EventArgs e)
        {
            long timestamp = 0L;
            if (logger.ShouldTrace("_viewComment_Click(Object, EventArgs)", new Tuple<string, string>[1]
                {
                    Tuple.Create("traceLevel", "2")
                }, new string[2] { "sender", "e" }, new object[2] { sender, e }))
            {
                logger.TraceEnter(
                "_viewComment_Click(Object, EventArgs)",
                new Tuple<string, string>[1] { Tuple.Create(
                "traceLevel",
                "2") },
                new string[2] { "sender", "e" },
                new object[2] { sender, e });
                timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                CommentsController.AddManagerTab(CalculationID, this.ThisCalcOptions);
                CommentsController.SetFocusedWorkbook(this);
            }
            catch (Exception ex)
            {
                string[] names = new string[1] { "$exception" };
                object[] values = new object[1] { ex };
                if (logger.ShouldTrace("_viewComment_Click(Object, EventArgs)", new Tuple<string, string>[1] { Tuple.Create("traceLevel", "2") }, names, values))
                {
                    logger.TraceLeave("_viewComment_Click(Object, EventArgs)", new Tuple<string, string>[1] { Tuple.Create("traceLevel", "2") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
                }
                throw;
            }
            if (logger.ShouldTrace("_viewComment_Click(Object, EventArgs)", new Tuple<string, string>[1] { Tuple.Create("traceLevel", "2") }))
            {
                logger.TraceLeave("_viewComment_Click(Object, EventArgs)", new Tuple<string, string>[1] { Tuple.Create("traceLevel", "2") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Creates an audit comment anchored to the active cell. The workbook lock is held from the
        /// start through the modal EditComment dialog. On OK, the comment is sent to the
        /// CommentsController and the anchors and bound views are refreshed. Cancel, and the index
        /// sheet, both end without creating anything.
        /// </summary>
        private void _addComment_Click(object sender, EventArgs e)
        {
            long timestamp = 0L;
            if (logger.ShouldTrace("_addComment_Click(Object, EventArgs)", new Tuple<string, string>[1]
                {
    Tuple.Create("traceLevel", "2")
                }, new string[2] { "sender", "e" }, new object[2] { sender, e }))
            {
                logger.TraceEnter(
                "_addComment_Click(Object, EventArgs)",
                new Tuple<string, string>[1] { Tuple.Create(
                "traceLevel",
                "2") },
                new string[2] { "sender", "e" },
                new object[2] { sender, e });
                timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                wbMain.GetLock();
                string cellAddress = WorkbookUtils.AbsoluteAddressWithSheet(wbMain.ActiveCell);
                string sheetName = wbMain.ActiveSheet.Name;
                // Comments cannot be anchored on the sheet named "_Index_". The lock is released
                // before the message box appears, so it is not held while the user reads it.
                if (sheetName == "_Index_")
                {
                    wbMain.ReleaseLock();
                    MessageBox.Show("You can not add comments to the index sheet.", "Unable to anchor comment:");
                }
                else
                {
                    if (object.ReferenceEquals(wbMain.ActiveCell.Value, null) != true)
                    {
                        wbMain.ActiveCell.Value.ToString();
                    }
                    global::RenveFen.Client.Forms.Comments.EditComment editComment = new global::RenveFen.Client.Forms.Comments.EditComment();
                    // A fresh GUID string becomes the new comment item's identifier in
                    // PrepareNewItemInfo.
                    Guid guid = Guid.NewGuid();
                    string nextGUID = guid.ToString();
                    // The sheet name is passed twice, as the first and the last argument. The cell
                    // address is the absolute address including the sheet, taken under the lock.
                    editComment.PrepareNewItemInfo(wbMain.ActiveSheet.Name, cellAddress, "", nextGUID, "", "Audit Comment", "Workbook", "Workbook Cell", sheetName);
                    editComment.ShowDialog();
                    // Cancelling or closing the dialog only releases the lock; no comment is
                    // created.
                    if (editComment.DialogResult != DialogResult.OK)
                    {
                        wbMain.ReleaseLock();
                    }
                    else
                    {
                        string itemName = editComment.ItemName;
                        string groupName = editComment.GroupName;
                        string containingIDFromRange = cellAddress;
                        string textToPost = editComment.TextToPost;
                        string category = editComment.Category;
                        // The comment copies the calculation's current state, except that "Needs
                        // Adjustments" is recorded as "New". Every other state passes through
                        // unchanged.
                        string state = this.ThisCalcOptions.State;
                        if (state == "Needs Adjustments")
                        {
                            state = "New";
                        }
                        // The comment stores the cell's numeric value as a decimal. Text, blank
                        // and error cells give 0.
                        decimal cellValue = 0m;
                        try
                        {
                            decimal parsedValue;
                            if (wbMain.ActiveCell.ValueType == SpreadsheetGear.ValueType.Number)
                            {
                                double number = (double)wbMain.ActiveCell.Value;
                                // The "R" round-trip format turns the double into its shortest
                                // exact string, so 0.1 becomes "0.1" and parses to 0.1m.
                                // NumberStyles.Float accepts exponent forms such as "1E-05". A
                                // value above decimal's range, such as 1E+30, makes Parse throw;
                                // the empty catch then leaves cellValue at 0.
                                parsedValue = decimal.Parse(number.ToString("R"), System.Globalization.NumberStyles.Float);
                            }
                            else
                            {
                                parsedValue = 0m;
                            }
                            cellValue = parsedValue;
                        }
                        catch (Exception)
                        {
                        }
                        bool rollsForward = editComment.RollsForward;
                        // The checklist entries are copied into a new list, so the list passed on
                        // is separate from the dialog's own collection, although the entries
                        // themselves are shared.
                        List<CommentItemDto.CheckListItemDef> checkListItems = new List<CommentItemDto.CheckListItemDef>(editComment.checkListData);
                        // The nullable integer arguments are passed as null. The cell address
                        // appears both as the containing ID and as the anchor address.
                        CommentsController.CreateNewComment(CalculationID, ThisCalcOptions, sheetName, default(int?), groupName, default(int?), default(int?), itemName, default(int?), containingIDFromRange, "", "", "", cellValue, textToPost, category, "Workbook", state, "Workbook", cellAddress, checkListItems, rollsForward);
                        // Local anchors are reloaded from the controller before the period's views
                        // are rebound and the new record is highlighted.
                        RefreshCommentAnchorsFromController();
                        CommentsController.RebindUIsForPeriod(CalculationID);
                        HighlightCommentRecord();
                        // The lock is released here on the success path; an exception thrown
                        // after GetLock releases it in the catch below before it propagates.
                        wbMain.ReleaseLock();
                    }
                }
            }
            catch (Exception ex)
            {
                // The HasLock check prevents a second release when the exception happened after
                // the lock was already released, for example after the index-sheet message or the
                // cancel path.
                if (wbMain.ActiveWorkbookSet.HasLock)
                    wbMain.ReleaseLock();
                string[] names = new string[1] { "$exception" };
                object[] values = new object[1] { ex };
                if (logger.ShouldTrace("_addComment_Click(Object, EventArgs)", new Tuple<string, string>[1] { Tuple.Create("traceLevel", "2") }, names, values))
                {
                    logger.TraceLeave("_addComment_Click(Object, EventArgs)", new Tuple<string, string>[1] { Tuple.Create("traceLevel", "2") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
                }
                throw;
            }
            if (logger.ShouldTrace("_addComment_Click(Object, EventArgs)", new Tuple<string, string>[1] { Tuple.Create("traceLevel", "2") }))
            {
                logger.TraceLeave("_addComment_Click(Object, EventArgs)", new Tuple<string, string>[1] { Tuple.Create("traceLevel", "2") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Lists the mapping names stored in column 1 of the mapping worksheet, scanning rows 0
        /// through UsedRange.RowCount-1. Values that are empty, not strings, or start with "REF"
        /// are skipped, and duplicates are kept. For example, rows "Revenue", "", "REF_1" give
        /// ["Revenue"].
        /// </summary>
        private List<string> GetExistingMappingNamesList()
        {
            long timestamp = 0L;
            if (logger.ShouldTrace("GetExistingMappingNamesList()", new Tuple<string, string>[1]
                {
    Tuple.Create("traceLevel", "2")
                }))
            {
                logger.TraceEnter("GetExistingMappingNamesList()", new Tuple<string, string>[1]
                {
    Tuple.Create("traceLevel", "2")
                });
                timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            List<string> returnValue;
            try
            {
                // The lock handling allows nested use. If the caller already holds the workbook
                // set lock, this method uses it and leaves it held. Otherwise it takes the lock
                // itself and releases it at the end.
                bool hadLock = false;
                if (wbMain.ActiveWorkbookSet.HasLock)
                {
                    hadLock = true;
                }
                else
                {
                    wbMain.ActiveWorkbookSet.GetLock();
                }
                global::SpreadsheetGear.IWorksheet mappingWorksheet = WorkbookUtils.GetMappingWorksheet(wbMain.ActiveWorkbook);
                List<string> mappingNames = new List<string>();
                int row = 0;
                while (row < mappingWorksheet.UsedRange.RowCount)
                {
                    WorkbookUtils.GetMappingInfo(mappingWorksheet.Cells[row, 0, row, 2]);
                    // The `as string` cast gives null for numeric or empty cells, and the null
                    // check below then skips those rows.
                    string mappingName = mappingWorksheet.Cells[row, 1].Value as string;
                    if (mappingName != null && mappingName.Length > 0 && !mappingName.StartsWith("REF"))
                    {
                        mappingNames.Add(mappingName);
                    }
                    row++;
                }
                // The lock is only released when this method took it, so a caller's lock stays in
                // place.
                if (!hadLock)
                {
                    wbMain.ActiveWorkbookSet.ReleaseLock();
                }
                returnValue = mappingNames;
            }
            catch (Exception ex)
            {
                string[] names = new string[1] { "$exception" };
                object[] values = new object[1] { ex };
                if (logger.ShouldTrace("GetExistingMappingNamesList()", new Tuple<string, string>[1] { Tuple.Create("traceLevel", "2") }, names, values))
                {
                    logger.TraceLeave("GetExistingMappingNamesList()", new Tuple<string, string>[1] { Tuple.Create("traceLevel", "2") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
                }
                throw;
            }
            string[] returnNames = new string[1] { null };
            object[] returnValues = new object[1] { returnValue };
            if (logger.ShouldTrace("GetExistingMappingNamesList()", new Tuple<string, string>[1] { Tuple.Create("traceLevel", "2") }, returnNames, returnValues))
            {
                logger.TraceLeave("GetExistingMappingNamesList()", new Tuple<string, string>[1] { Tuple.Create("traceLevel", "2") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnValues);
            }
            return returnValue;
        }

        /// <summary>
        /// Renames the mapping attached to the current selection. The whole scan, the dialog and
        /// the write happen under one workbook set lock, and the finally block releases it even if
        /// the dialog or the write throws.
        /// </summary>
        private void RenameMapping_Click(object sender, EventArgs e)
        {
            long timestamp = 0L;
            if (logger.ShouldTrace("RenameMapping_Click(Object, EventArgs)", new Tuple<string, string>[1]
                {
    Tuple.Create("traceLevel", "2")
                }, new string[2] { "sender", "e" }, new object[2] { sender, e }))
            {
                logger.TraceEnter(
                "RenameMapping_Click(Object, EventArgs)",
                new Tuple<string, string>[1] { Tuple.Create(
                "traceLevel",
                "2") },
                new string[2] { "sender", "e" },
                new object[2] { sender, e });
                timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                wbMain.ActiveWorkbookSet.GetLock();
                try
                {
                    global::SpreadsheetGear.IRange rangeSelection = wbMain.RangeSelection;
                    Tuple <int, bool, double, string, string > selectedMapping = Tuple.Create <int, bool, double, string, string>(0, false, 0.0, "", "");
                    string currentName = "";
                    global::SpreadsheetGear.IWorksheet mappingWorksheet = WorkbookUtils.GetMappingWorksheet(wbMain.ActiveWorkbook);
                    List<string> existingNames = new List<string>();
                    int row = 0;
                    // The loop does two things at once: it gathers every usable name for the
                    // dialog's duplicate check, and it finds the row whose stored address matches
                    // the selection.
                    while (row < mappingWorksheet.UsedRange.RowCount)
                    {
                        Tuple <int, bool, double, string, string> mappingInfo = WorkbookUtils.GetMappingInfo(mappingWorksheet.Cells[row, 0, row, 2]);
                        string mappingName = mappingWorksheet.Cells[row, 1].Value as string;
                        if (mappingName != null && mappingName.Length > 0 && !mappingName.StartsWith("REF"))
                        {
                            existingNames.Add(mappingName);
                        }
                        // Quotes are stripped from the stored address and "$" from the selection
                        // address before comparing. For example, a selection of $B$4 on sheet Data
                        // gives "Data!B4", which matches a stored "'Data'!B4". When several rows
                        // match, the last one wins.
                        if (mappingInfo.Item5.Replace("'", "") == rangeSelection.Worksheet.Name + "!" + rangeSelection.Address.Replace("$", ""))
                        {
                            selectedMapping = mappingInfo;
                            currentName = mappingName;
                        }
                        row++;
                    }
                    // The dialog receives the current name together with every existing name,
                    // including the current one.
                    global::RenveFen.Client.Forms.Dialogs.Calculations.Workbook.WoorbookRenameMapping woorbookRenameMapping = new global::RenveFen.Client.Forms.Dialogs.Calculations.Workbook.WoorbookRenameMapping(currentName, existingNames);
                    woorbookRenameMapping.ShowDialog();
                    if (woorbookRenameMapping.DialogResult == DialogResult.OK)
                    {
                        // The mapping sheet is protected, so it is unprotected just long enough to
                        // write the new name into column 1 of the matched row (Item1), then
                        // protected again.
                        WorkbookUtils.UnprotectSheet(mappingWorksheet);
                        mappingWorksheet.Cells[selectedMapping.Item1, 1].Value = woorbookRenameMapping.NewName;
                        WorkbookUtils.ProtectSheet(mappingWorksheet);
                        // Both the workbook's IsModified flag and the control's own modified flag
                        // are set, and the mapping cell list is rebuilt to show the new name.
                        wbMain.ActiveWorkbook.IsModified = true;
                        UpdateWorkbookModifiedFlag(true);
                        LocalRefreshMappingCellList();
                    }
                    // The dialog is disposed whether the user confirmed or cancelled.
                    woorbookRenameMapping.Dispose();
                }
                finally
                {
                    wbMain.ActiveWorkbookSet.ReleaseLock();
                }
            }
            catch (Exception ex)
            {
                string[] names = new string[1] { "$exception" };
                object[] values = new object[1] { ex };
                if (logger.ShouldTrace("RenameMapping_Click(Object, EventArgs)", new Tuple<string, string>[1] { Tuple.Create("traceLevel", "2") }, names, values))
                {
                    logger.TraceLeave("RenameMapping_Click(Object, EventArgs)", new Tuple<string, string>[1] { Tuple.Create("traceLevel", "2") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
                }
                throw;
            }
            if (logger.ShouldTrace("RenameMapping_Click(Object, EventArgs)", new Tuple<string, string>[1] { Tuple.Create("traceLevel", "2") }))
            {
                logger.TraceLeave("RenameMapping_Click(Object, EventArgs)", new Tuple<string, string>[1] { Tuple.Create("traceLevel", "2") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Handles "Sheet Setup..." by opening the workbook explorer through ShowWorkbookExplorer.
        /// </summary>
        private void _WorkbookExplorerMenu_Click(object sender, EventArgs e)
        {
            long timestamp = 0L;
            if (logger.ShouldTrace("_WorkbookExplorerMenu_Click(Object, EventArgs)", new Tuple<string, string>[1]
                {
                    Tuple.Create("traceLevel", "2")
                }, new string[2] { "sender", "e" }, new object[2] { sender, e }))
            {
                logger.TraceEnter(
                "_WorkbookExplorerMenu_Click(Object, EventArgs)",
                new Tuple<string, string>[1] { Tuple.Create(
                "traceLevel",
                "2") },
                new string[2] { "sender", "e" },
                new object[2] { sender, e });
                timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                ShowWorkbookExplorer();
            }
            catch (Exception ex)
            {
                string[] names = new string[1] { "$exception" };
                object[] values = new object[1] { ex };
                if (logger.ShouldTrace("_WorkbookExplorerMenu_Click(Object, EventArgs)", new Tuple<string, string>[1] { Tuple.Create("traceLevel", "2") }, names, values))
                {
                    logger.TraceLeave("_WorkbookExplorerMenu_Click(Object, EventArgs)", new Tuple<string, string>[1] { Tuple.Create("traceLevel", "2") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
                }
                throw;
            }
            if (logger.ShouldTrace("_WorkbookExplorerMenu_Click(Object, EventArgs)", new Tuple<string, string>[1] { Tuple.Create("traceLevel", "2") }))
            {
                logger.TraceLeave("_WorkbookExplorerMenu_Click(Object, EventArgs)", new Tuple<string, string>[1] { Tuple.Create("traceLevel", "2") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// The body here is empty, so calling it on this class only produces trace records. Because
        /// it is protected virtual, derived controls can override it with their own items.
        /// </summary>
        protected virtual void AddGoMenuItems()
        {
            long timestamp = 0L;
            if (logger.ShouldTrace("AddGoMenuItems()", new Tuple<string, string>[1]
                {
    Tuple.Create("traceLevel", "2")
                }))
            {
                logger.TraceEnter("AddGoMenuItems()", new Tuple<string, string>[1]
                {
    Tuple.Create("traceLevel", "2")
                });
                timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
            }
            catch (Exception ex)
            {
                string[] names = new string[1] { "$exception" };
                object[] values = new object[1] { ex };
                if (logger.ShouldTrace("AddGoMenuItems()", new Tuple<string, string>[1] { Tuple.Create("traceLevel", "2") }, names, values))
                {
                    logger.TraceLeave("AddGoMenuItems()", new Tuple<string, string>[1] { Tuple.Create("traceLevel", "2") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
                }
                throw;
            }
            if (logger.ShouldTrace("AddGoMenuItems()", new Tuple<string, string>[1] { Tuple.Create("traceLevel", "2") }))
            {
                logger.TraceLeave("AddGoMenuItems()", new Tuple<string, string>[1] { Tuple.Create("traceLevel", "2") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Opens the attachment window through OpenAttachmentWindowBasic, wrapped in the same trace
        /// pattern as the other handlers.
        /// </summary>
        private void attachmentOnSelectedCellToolStripMenuItem_Click(object sender, EventArgs e)
        {
            long timestamp = 0L;
            if (logger.ShouldTrace("attachmentOnSelectedCellToolStripMenuItem_Click(Object, EventArgs)", new Tuple<string, string>[1]
                {
    Tuple.Create("traceLevel", "2")
                }, new string[2] { "sender", "e" }, new object[2] { sender, e }))
            {
                logger.TraceEnter(
                "attachmentOnSelectedCellToolStripMenuItem_Click(Object, EventArgs)",
                new Tuple<string, string>[1] { Tuple.Create(
                "traceLevel",
                "2") },
                new string[2] { "sender", "e" },
                new object[2] { sender, e });
                timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                OpenAttachmentWindowBasic();
            }
            catch (Exception ex)
            {
                string[] names = new string[1] { "$exception" };
                object[] values = new object[1] { ex };
                if (logger.ShouldTrace("attachmentOnSelectedCellToolStripMenuItem_Click(Object, EventArgs)", new Tuple<string, string>[1] { Tuple.Create("traceLevel", "2") }, names, values))
                {
                    logger.TraceLeave("attachmentOnSelectedCellToolStripMenuItem_Click(Object, EventArgs)", new Tuple<string, string>[1] { Tuple.Create("traceLevel", "2") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
                }
                throw;
            }
            if (logger.ShouldTrace("attachmentOnSelectedCellToolStripMenuItem_Click(Object, EventArgs)", new Tuple<string, string>[1] { Tuple.Create("traceLevel", "2") }))
            {
                logger.TraceLeave("attachmentOnSelectedCellToolStripMenuItem_Click(Object, EventArgs)", new Tuple<string, string>[1] { Tuple.Create("traceLevel", "2") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }
    }
}
