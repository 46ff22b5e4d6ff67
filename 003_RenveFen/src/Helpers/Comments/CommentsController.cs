/*
 * Keeps static, per-tax-period comment state and wires data grids into it. The first registration
 * for a period creates its PeriodPoolDefinition in LoadedLibraries, and later registrations
 * refresh that definition's comments. RegisterGrid links each grid only once: it records the grid
 * as the period's active grid and under its host control, appends "View Comments" and "Add
 * Comment" context-menu items, and subscribes the grid events. RebindCalcOptions later swaps a
 * period's options, which shows or hides "Add Comment" and re-locks the loaded UIs. Because the
 * "Add Comment" item is found by its Name, grids must go through RegisterGrid before
 * RebindCalcOptions can toggle it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Forms;
using RenveFen.Helpers.GridView;
using RenveFen.UserControls.Base;
using RenveFen.UserControls.Comments;
using RenveFen.Utilities;
using RenveFen.Utilities.Comments;

namespace RenveFen.Helpers.Comments
{
    public static partial class CommentsController
    {
        /// <summary>
        /// One definition per tax period id, created in CheckLibraryLoaded and reused by every grid
        /// registered for that period.
        /// </summary>
        public static Dictionary<int, PeriodPoolDefinition> LoadedLibraries = new Dictionary<int, PeriodPoolDefinition>();
        /// <summary>
        /// Comment manager UIs per period; RebindCalcOptions pushes new options into each of them
        /// and re-evaluates its locked status.
        /// </summary>
        public static Dictionary<int, List<CommentManagerUI>> LoadedUIs = new Dictionary<int, List<CommentManagerUI>>();
        /// <summary>
        /// Holds the most recently registered grid for each period, because RegisterGrid overwrites
        /// the entry on every new link.
        /// </summary>
        public static Dictionary<int, OneClickEditSpanningDataGridView> ActiveUiGrid = new Dictionary<int, OneClickEditSpanningDataGridView>();
        /// <summary>
        /// A host control can own several grids, so each new grid registered with the same host is
        /// appended to that host's list.
        /// </summary>
        public static Dictionary<Control, List<OneClickEditSpanningDataGridView>> HostTemplateControls = new Dictionary<Control, List<OneClickEditSpanningDataGridView>>();
        public static Dictionary<int, GridRegistationDef> ActiveUiGridType = new Dictionary<int, GridRegistationDef>();
        public static List<SystemTemplateInfoLookupDto> SystemTemplateCommentsTextLookup;
        public static Dictionary<string, string> TemplateGroupCodes;
        public static List<SystemTemplateColumnLookupDto> ColumnCodeLookup;
        public static bool highlightingChange = false;
        public static bool SyncingToDocsInternal = false;
        private static List<CellType> AllowableAnchorTypes = new List<CellType>
        {
            CellType.AssessmentScheduleAdjustmentTransaction,
            CellType.RecordLookup
        };
        /// <summary>
        /// Filled by SetupStateSets: each state maps to itself plus every earlier state, e.g.
        /// "Reviewed" maps to New, Review Requested, Reviewed.
        /// </summary>
        private static Dictionary<string, List<string>> CalculationStateSets = new Dictionary<string, List<string>>();
        public static Dictionary<int, string> UserNameLookup;

        /// <summary>
        /// Creates the definition and subscribes its two highlight events only on a period's first
        /// call, so repeated calls never stack handlers; any later call just refreshes the period
        /// comments.
        /// </summary>
        private static void CheckLibraryLoaded(int taxPeriodId, object calcOptions, string ScreenCode)
        {
            if (!LoadedLibraries.ContainsKey(taxPeriodId))
            {
                LoadedLibraries[taxPeriodId] = new PeriodPoolDefinition(taxPeriodId, calcOptions);
                LoadedLibraries[taxPeriodId].HighlightItemChange += CommentsController_HighlightItemChange;
                LoadedLibraries[taxPeriodId].HighlightSheetCellChange += CommentsController_HighlightSheetCellChange;
            }
            else
            {
                LoadedLibraries[taxPeriodId].RefreshPeriodComments();
            }
        }

        private static void CommentsController_HighlightSheetCellChange(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Does nothing for a period that was never loaded; otherwise the new options replace the
        /// old ones before grids and UIs are updated, so both read the same Editable and state
        /// values.
        /// </summary>
        public static void RebindCalcOptions(int taxPeriodId, GeneralCalcOptions calcOptions)
        {
            if (LoadedLibraries.ContainsKey(taxPeriodId))
            {
                LoadedLibraries[taxPeriodId].CalculationOptions = calcOptions;
                // Each linked grid shows "Add Comment" when the options are editable and hides it
                // otherwise; a grid whose menu lacks the item is skipped.
                foreach (var grid in LoadedLibraries[taxPeriodId].GridsLinked)
                {
                    if (calcOptions.Editable)
                    {
                        var item = GetAddCommentMenuItem(grid.ScreenGrid);
                        if (item != null)
                        {
                            item.Visible = true;
                        }
                    }
                    else
                    {
                        var item = GetAddCommentMenuItem(grid.ScreenGrid);
                        if (item != null)
                        {
                            item.Visible = false;
                        }
                    }
                }

                // UIs are optional per period, so the key is checked before each UI receives the
                // options and recomputes its lock.
                if (LoadedUIs.ContainsKey(taxPeriodId))
                {
                    foreach (var ui in LoadedUIs[taxPeriodId])
                    {
                        ui.CalcOptions = calcOptions;
                        ui.SetUILockedStatus();
                    }
                }
            }
        }

        /// <summary>
        /// Walks the context menu and returns the first menu item with the shortcut name, skipping
        /// separators and other non-menu-item entries; returns null when nothing matches.
        /// </summary>
        private static ToolStripMenuItem GetAddCommentMenuItem(OneClickEditSpanningDataGridView fromGrid)
        {
            foreach (var item in fromGrid.ContextMenuStrip.Items)
            {
                var childItem = item as ToolStripMenuItem;
                if (childItem != null)
                    if (childItem.Name == "GALROVIA_AddCommentShortcut")
                    {
                        return childItem;
                    }
            }

            return null;
        }

        /// <summary>
        /// Every state except "Needs Adjustments" maps to a cumulative list; "Needs Adjustments"
        /// maps back to just "New", as if the calculation had restarted.
        /// </summary>
        private static void SetupStateSets()
        {
            CalculationStateSets["New"] = new List<string>()
            {
                "New"
            };

            CalculationStateSets["Review Requested"] = new List<string>()
            {
                "New", "Review Requested"
            };
            CalculationStateSets["Reviewed"] = new List<string>()
            {
                "New", "Review Requested", "Reviewed"
            };
            CalculationStateSets["Approval Requested"] = new List<string>()
            {
                "New", "Review Requested", "Reviewed", "Approval Requested"
            };
            CalculationStateSets["Approved"] = new List<string>()
            {
                "New", "Review Requested", "Reviewed", "Approval Requested", "Approved"
            };
            CalculationStateSets["Needs Adjustments"] = new List<string>()
            {
                "New"
            };
        }

        private static void CommentsController_HighlightItemChange(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// The menu item's Tag holds the grid that RegisterGrid stored, which leads back to the
        /// period definition; if no definition is found, the click does nothing.
        /// </summary>
        private static void _CommentItem_Click(object sender, EventArgs e)
        {
            var fromGrid = (sender as ToolStripMenuItem).Tag as OneClickEditSpanningDataGridView;

            PeriodPoolDefinition definition = GetTaxPeriodDataByGrid(fromGrid);

            if (definition != null)
            {
                // The state lives on BaseCalcOptions, so a period registered with CfcCalcOptions
                // is read the same way.
                var calcOptions = (BaseCalcOptions)definition.CalculationOptions;
                string calcState = calcOptions.State;
                var gridLinkDef = definition.GetGridLinkDefByGrid(fromGrid);

                // Only the exact state "Approved" blocks adding; states such as "Reviewed" or
                // "Needs Adjustments" go on to the templated comment.
                if (calcState == "Approved")
                {
                    //dont allow adding new items
                    MessageBox.Show("Calculation is approved, no more items can be added", "Calculation Locked:");
                    return;
                }

                // The window name and template type come from the grid's link definition, so the
                // new comment is tied to the screen it was added from.
                AddTemplatedComment(definition.TaxPeriodId, definition.CalculationOptions, gridLinkDef.WindowName,
                    gridLinkDef.TemplateType, calcState, gridLinkDef.ScreenGrid);
            }
        }

        /// <summary>
        /// hostControl is cast to XmlDataControl when the grid is linked, so it must be one or the
        /// cast throws; calcOptions must be a CfcCalcOptions or GeneralCalcOptions for the Editable
        /// check below.
        /// </summary>
        public static void RegisterGrid(int taxPeriodId, object calcOptions, OneClickEditSpanningDataGridView grid,
                                        string windowName, string windowType, RenveFen.Data.Grid.Grid gridData,
                                        Control hostControl)
        {
            CheckLibraryLoaded(taxPeriodId, calcOptions, windowName);

            // forms are able to be reloaded and this would result in duplicated event handlers
            if (!LoadedLibraries[taxPeriodId].GridsLinked.Any(gridLink => gridLink.ScreenGrid == grid))
            {
                // The "View Comments" item carries the period id and options as its Tag, while
                // "Add Comment" carries the grid itself.
                var tag = new Tuple<int, object>(taxPeriodId, calcOptions);

                // The cache reload, UI rebind and document count update run only when a grid is
                // newly linked, not on a repeated registration.
                LoadedLibraries[taxPeriodId].ReloadCache();
                RebindUIsForPeriod(taxPeriodId);
                Program.MainTCForm.RegisterCommentDocumentCount(taxPeriodId);
                GridViewHelper.DoubleBuffered(grid, true);
                LoadedLibraries[taxPeriodId].RegisterGrid(grid, windowName, windowType, gridData,
                    (XmlDataControl)(object)hostControl);

                // The grid just registered becomes the period's active grid and receives focus
                // relative to its host.
                ActiveUiGrid[taxPeriodId] = grid;

                if (HostTemplateControls.ContainsKey(hostControl) == false)
                {
                    HostTemplateControls.Add(hostControl, new List<OneClickEditSpanningDataGridView>());
                }

                HostTemplateControls[hostControl].Add(grid);

                SetFocusedGrid(grid, (Control)hostControl);

                var shortcutSeparator = new ToolStripSeparator();
                grid.ContextMenuStrip.Items.Add(shortcutSeparator);

                var addCommentItemUI = new ToolStripMenuItem("View Comments");
                addCommentItemUI.Click += _CommentItemUI_Click;
                grid.ContextMenuStrip.Items.Add(addCommentItemUI);
                addCommentItemUI.Tag = tag;

                var addCommentItem = new ToolStripMenuItem("Add Comment");
                // GetAddCommentMenuItem finds this item by this exact name, so renaming it here
                // stops RebindCalcOptions from showing or hiding it.
                addCommentItem.Name = "GALROVIA_AddCommentShortcut";
                addCommentItem.Click += _CommentItem_Click;
                grid.ContextMenuStrip.Items.Add(addCommentItem);
                addCommentItem.Tag = grid;

                // CfcCalcOptions is tested first; any other options object is read as
                // GeneralCalcOptions, and a read-only period starts with "Add Comment" hidden.
                if (calcOptions is CfcCalcOptions)
                {
                    if (!(calcOptions as CfcCalcOptions).Editable)
                    {
                        addCommentItem.Visible = false;
                    }
                }
                else
                {
                    if (!(calcOptions as GeneralCalcOptions).Editable)
                    {
                        addCommentItem.Visible = false;
                    }
                }

                // These handlers are attached once per grid, because the duplicate check above
                // skips grids that are already linked.
                grid.SelectionChanged += Grid_SelectionChanged;
                grid.CellPainting += Grid_CellPainting;
                grid.CellValueChanged += Grid_CellValueChanged;
                grid.Disposed += Grid_Disposed;
                grid.GotFocus += Grid_GotFocus;
                grid.CellMouseEnter += Grid_CellMouseEnter;
            }
        }

        /// <summary>
        /// Header cells report index -1 and are skipped. With comment tooltips turned off, the
        /// tooltip is the cell tag's own text plus a "Full Value:" line. With them on, it is that
        /// text, the full value, and then each attached comment.
        /// </summary>
        private static void Grid_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex >= 0 && e.RowIndex >= 0)
            {
                var fromGrid = sender as OneClickEditSpanningDataGridView;
                PeriodPoolDefinition definition = GetTaxPeriodDataByGrid(fromGrid);

                DataGridViewCell cell =
                    fromGrid.Rows[e.RowIndex].Cells[e.ColumnIndex] as DataGridViewCell;
                // A cell with no value, no address mapping or no Tag keeps its current tooltip
                // unchanged.
                if (cell.Value != null)
                {
                    GetTriangleNames(cell);

                    if (definition.commentItems != null)
                    {
                        var gridLinkDef = definition.GetGridLinkDefByGrid(fromGrid);
                        var cellAddress = gridLinkDef.addressTable.GetCellAddressByGridCell(cell);

                        if (cellAddress != null)
                        {
                            if (cell.Tag != null)
                            {
                                // A Tag of another type gives a null cellTag; the tooltip then
                                // starts empty but still receives the full value and the comments.
                                CellTag cellTag = cell.Tag as CellTag;
                                string toolTipText = "";

                                if (cellTag != null)
                                {
                                    if (!RenveFenUserSettings.CurrentSettings.DisplayCommentsInTooltips)
                                    {
                                        if (cellTag.Cell.ToolTipText != null)
                                        {
                                            cell.ToolTipText = cellTag.Cell.ToolTipText;
                                        }
                                        else
                                        {
                                            cell.ToolTipText = "";
                                        }

                                        var cellVal = "0.00";

                                        if (cell.Value != null)
                                        {
                                            cellVal = cell.Value.ToString();
                                        }

                                        // Skips the line when the tag text already contains "Full
                                        // Value:" in any letter case, e.g. "Rate" becomes
                                        // "Rate\nFull Value: 12.5" but "full value: 12.5" is left
                                        // as is.
                                        if (!cell.ToolTipText.ToUpper().Contains("FULL VALUE:"))
                                        {
                                            if (cell.ToolTipText.Length > 0)
                                                cell.ToolTipText += "\n";

                                            cell.ToolTipText += "Full Value: " + cellVal;
                                        }
                                        // Returning here leaves attached comments out of the
                                        // tooltip when the user setting disables them.
                                        return;
                                    }

                                    if (cellTag.Cell.ToolTipText != null && cellTag.Cell.ToolTipText.Length > 0)
                                    {
                                        toolTipText = cellTag.Cell.ToolTipText;
                                    }
                                }

                                if (toolTipText.Length == 0)
                                {
                                    toolTipText = "Full Value: " + cell.Value.ToString();
                                }
                                else
                                {
                                    toolTipText += "\nFull Value: " + cell.Value.ToString();
                                }

                                var crlf = "\n";
                                var commentList = new List<CommentItemDto>();

                                // An item appearing more than once in AttachedComments (as judged
                                // by Contains) is listed once; each entry shows its date, author
                                // and comment with rich-text formatting stripped.
                                foreach (var item in cellAddress.AttachedComments)
                                {
                                    if (!commentList.Contains(item))
                                    {
                                        commentList.Add(item);
                                        var hasCheckList = (item.checkListItems.Count > 0);

                                        crlf = "\n";
                                        toolTipText += crlf + "\n" + item.DateCreated + "\n";
                                        toolTipText += item.CreatedByUser + ":\n";
                                        toolTipText += item.Comment.StripRichTextFormat() + "\n";
                                        // "Validated" is added only when the comment has at least
                                        // one checklist item and its checklist is marked
                                        // validated.
                                        if (hasCheckList && item.CheckListValidated)
                                        {
                                            toolTipText += "Validated \n";
                                        }

                                        toolTipText += "\n";
                                    }
                                }

                                cell.ToolTipText = toolTipText;
                            }
                        }
                    }
                }
            }
        }

        private static void CommentItemapproveAndSaveAllCommentsOnClick(object sender, EventArgs e)
        {
            var menuItemSender = sender as ToolStripMenuItem;
            // The menu item's Tag must hold the period id as a boxed int, or this cast throws.
            int taxPeriodId = (int)menuItemSender.Tag;


            WaitOperationManager.Instance.StartBlockingWaitOperation(Program.MainTCForm,
                WaitOperationTask.CreateIndeterminateTask("Validating all comments"), (waitController) =>
                {
                });
        }
    }
}
