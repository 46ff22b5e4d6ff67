/*
 * Builds, for one on-screen grid and its backing grid data, a table of column and cell addresses
 * and a list of system comments. Both constructors store the grid references and then call
 * BuildAddressTable. That method walks the screen rows twice: first to register column groups and
 * column headers, then to register every other tagged cell with its section, calculation group and
 * item names. It finishes with MarryColumns and BuildSystemComments. BuildSystemComments reads the
 * finished table, looks up template text through CommentsController, and fills SystemComments.
 * CellInfo is a nested holder that pairs a cell with its row, grid and naming context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Helpers.GridView;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.UserControls.Base;
using RenveFen.Utilities;
using RenveFen.Utilities.Comments;

namespace RenveFen.Helpers.Comments
{
    /// <summary>
    /// An instance of this class holds the data related to a given grid which has been registered with CommentCentral for managemnte of
    /// comments and addressing. This class manages the addressTable for its grid, acts as a holder for this data and asstes binding to 
    /// the management comment central 
    /// </summary>
    public class GridRegistationDef
    {
        /// <summary>
        /// A static logger shared by every instance; each member wraps its body in a TraceTrack
        /// scope from this logger.
        /// </summary>
        private static readonly LoggerAdapter trace = LogManagerAdapter.GetLogger(typeof(GridRegistationDef));
        /// <summary>
        /// Only the five-argument constructor sets this, so instances built with the three-argument
        /// overload expose null through XmlDataControl.
        /// </summary>
        private readonly XmlDataControl _xmlDataControl;
        public string WindowName;
        public string TemplateType;
        public OneClickEditSpanningDataGridView ScreenGrid;
        public Grid RenveFenGrid;
        /// <summary>
        /// Each BuildAddressTable call replaces this with a new table, so a reference taken earlier
        /// keeps the old addresses.
        /// </summary>
        public AddressTable addressTable;
        /// <summary>
        /// Both build methods clear this list, and BuildSystemComments refills it; it holds only
        /// system-generated entries.
        /// </summary>
        public List<CommentItemDto> SystemComments;

        /// <summary>
        /// Capture the information for a given grid instance..
        /// </summary>
        /// <param name="windowName"></param>
        /// <param name="windowType"></param>
        /// <param name="grid"></param>
        /// <param name="gridData"></param>
        /// <param name="xmlDataControl"></param>
        public GridRegistationDef(string windowName, string windowType, OneClickEditSpanningDataGridView grid, Grid gridData, XmlDataControl xmlDataControl)
        {
            using (trace.TraceTrack(windowName, windowType, grid, gridData, xmlDataControl))
            {
                // The list must exist before BuildAddressTable runs, because that method and
                // BuildSystemComments call Clear on it.
                SystemComments = new List<CommentItemDto>();
                _xmlDataControl = xmlDataControl;
                WindowName = windowName;
                TemplateType = windowType;
                ScreenGrid = grid;
                // ScreenGrid and RenveFenGrid must both be assigned before the build call that
                // follows, because it reads the rows of both.
                RenveFenGrid = gridData;
                // in addition to remembering the grid...calc an initial address table. 
                BuildAddressTable();
            }
        }
        /// <param name="windowName"></param>
        /// <param name="grid"></param>
        /// <param name="gridData"></param>
        public GridRegistationDef(string windowName, OneClickEditSpanningDataGridView grid, Grid gridData)
        {
            using (trace.TraceTrack(windowName, grid, gridData))
            {
                // In this overload TemplateType stays empty and the XML data control is never
                // assigned; WindowName receives its real value a few lines further down.
                WindowName = "";
                TemplateType = "";
                SystemComments = new List<CommentItemDto>();
                ScreenGrid = grid;
                RenveFenGrid = gridData;
                WindowName = windowName;
                // in addition to remembering the grid...calc an initial address table. 
                BuildAddressTable();
            }
        }

        /// <summary>
        /// Returns the control passed to the five-argument constructor, or null if the instance
        /// came from the other overload.
        /// </summary>
        public XmlDataControl XmlDataControl
        {
            get
            {
                using (trace.TraceTrack())
                {
                    return _xmlDataControl;
                }
            }
        }

        /// <summary>
        /// Create a new Cell / Address Table
        /// </summary>
        public void BuildAddressTable()
        {
            using (trace.TraceTrack())
            {
                // A new table and a cleared comment list mean each call rebuilds everything from
                // the current grid state rather than adding to it.
                addressTable = new AddressTable();
                SystemComments.Clear();

                // The `as` cast gives null when IncomeCategories is not a
                // List<CompanyIncomeCategory>. In that case no header can be matched to a
                // category.
                List<CompanyIncomeCategory> incomecats = RenveFenGrid.IncomeCategories as List<CompanyIncomeCategory>;

                // The section is sticky. A row with a non-empty Section starts a new section, and
                // later rows without one inherit it; for example rows A("Sales"), B(""), C("") all
                // fall under "Sales".
                string currentRowSection = "";
                // First pass: only ColumnGroup and ColumnHeader cells are registered. Screen rows
                // whose Tag is not a Row are skipped in both passes.
                foreach (DataGridViewRow ra in ScreenGrid.Rows)
                {
                    Row renveFenRow = ra.Tag as Row;
                    if (renveFenRow != null)
                    {
                        if (renveFenRow.Section != null && renveFenRow.Section.Length > 0)
                        {
                            currentRowSection = renveFenRow.Section;
                        }

                        foreach (Cell renveFenCell in renveFenRow.Cells)
                        {
                            if (renveFenCell.TagType == "ColumnGroup")
                            {
                                // A null SpanColumns is passed as 0, and TagValue must be non-null
                                // here or ToString throws.
                                addressTable.AddColumnGroup(renveFenCell.Value, renveFenCell.TagValue.ToString(), renveFenCell.ColumnIndex,
                                    renveFenRow.RowIndex, renveFenCell.SpanColumns.GetValueOrDefault(), currentRowSection);
                            }
                            if (renveFenCell.TagType == "ColumnHeader")
                            {
                                // The -1 stays when the header has no TagValue, so that header is
                                // registered with category ID "-1" and all three flags false.
                                int incomeCatID = -1;
                                CompanyIncomeCategory incomeCategory = null;
                                if (renveFenCell.TagValue != null)
                                {
                                    // int.Parse throws on a non-numeric TagValue. This pass has no
                                    // catch, so the exception leaves BuildAddressTable, and from a
                                    // constructor it leaves the constructor.
                                    incomeCatID = int.Parse(renveFenCell.TagValue.ToString());
                                    incomeCategory = incomecats.FirstOrDefault(x => x.ID == incomeCatID);
                                }

                                bool isMining = false;
                                bool goldMine = false;
                                bool isIncomeCat = false;
                                if (incomeCategory != null)
                                {
                                    isIncomeCat = true;
                                    // A category counts as mining when MineNumber is above zero.
                                    // Gold is tested only for mining categories, so a category
                                    // with MineNumber 0 never sets goldMine, whatever its
                                    // MineType.
                                    isMining = incomeCategory.MineNumber > 0;
                                    if (isMining)
                                    {
                                        goldMine = incomeCategory.MineType==MineTypeEnum.Gold;
                                    }
                                }
                                Console.WriteLine("Add Column:" + renveFenCell.Value);
                                // The header's Value is passed for both name arguments. A null
                                // TagValue is passed as a null key.
                                addressTable.AddColumnAddress(currentRowSection, renveFenCell.TagValue?.ToString(), renveFenCell.Value, renveFenCell.Value,
                                    renveFenRow.RowIndex, renveFenCell.ColumnIndex, isIncomeCat, isMining, goldMine, incomeCatID.ToString());
                            }
                        }
                    }
                }

                // Second pass: group ID, name and code carry over from row to row until a later
                // row changes them, just as the section does.
                string cgroup_ID = "";
                string cgroup_Code = "";
                string cgroup_Name = "";
                currentRowSection = "";

                foreach (DataGridViewRow ra in ScreenGrid.Rows)
                {
                    Row renveFenRow = ra.Tag as Row;
                    if (renveFenRow != null)
                    {
                        if (renveFenRow != null && renveFenRow.Section != null && renveFenRow.Section.Length > 0)
                        {
                            currentRowSection = renveFenRow.Section;
                        }
                        // The group code is overwritten only by a non-null value, so rows without
                        // one keep the code of the last row that had one.
                        if (renveFenRow.CalculationGroupCode != null)
                        {
                            cgroup_Code = renveFenRow.CalculationGroupCode;
                        }
                        // Item ID and name reset on every row, unlike the group values above.
                        string item_ID = "";
                        string item_Name = "";
                        if (renveFenRow != null && renveFenRow.CalculationItem != null)
                        {
                            item_ID = renveFenRow.CalculationItem.ToString();
                        }

                        if (renveFenRow.Cells.Count > 0)
                        {
                            Cell c1 = renveFenRow.Cells[0];
                            // The first cell of a row decides the naming. A GroupTitle starts a
                            // new group, and the rows below it take that group's name and ID.
                            if (c1.TagType == "GroupTitle")
                            {
                                cgroup_Name = c1.Value;
                                cgroup_ID = c1.TagValue?.ToString() ?? "";
                            }
                            if (c1.TagType == "ItemTitle" || c1.TagType == "GLRAccountNumber")
                            {
                                item_Name = c1.Value;
                                // A non-empty OverrideGroup replaces both the group name and the
                                // group ID with the same text, and that change persists for the
                                // rows that follow.
                                if (c1.OverrideGroup.Length>0)
                                {
                                    cgroup_Name = c1.OverrideGroup;
                                    cgroup_ID = c1.OverrideGroup;
                                }
                            }

                            // On ProvSummary, rows whose first cell carries one of these
                            // placeholder tags use the tag itself as the item name; otherwise a
                            // row titled exactly "Estimated tax payable" uses that text.
                            if (WindowName=="ProvSummary")
                            {
                                if (c1.TagType == "PH_APB" || c1.TagType == "PH_AA" || c1.TagType == "PH_BF"|| c1.TagType == "PH_ETP")
                                {
                                    item_Name = c1.TagType;
                                }
                                else if (c1.Value== "Estimated tax payable")
                                {
                                    item_Name = "Estimated tax payable";
                                }
                            }
                            
                            // A spacer row, whose first cell has an empty tag and an empty value,
                            // ends the current group everywhere except ProvSummary. Rows after it
                            // have no group until the next GroupTitle or override. A null TagType
                            // does not match "" here.
                            if (c1.TagType =="" && c1.Value=="" && WindowName!="ProvSummary")
                            {
                                cgroup_ID = "";
                                cgroup_Name = "";
                            }


                            // On DTC the group ID is always the current section. This step runs
                            // after the spacer reset, so it wins over that reset.
                            if (WindowName=="DTC")
                            {
                                cgroup_ID = currentRowSection;
                            }

                            foreach (Cell renveFenCell in renveFenRow.Cells)
                            {
                                try
                                {
                                    // Every cell with a tag becomes a cell address, including the
                                    // title cell in column 0, except header, group and untagged
                                    // cells.
                                    if (renveFenCell.TagType != "ColumnHeader" && renveFenCell.TagType != "ColumnGroup" && renveFenCell.TagType != null)
                                    {
                                        try
                                        {
                                            // The screen cell is found by the data cell's column
                                            // index and the row's RowIndex. An out-of-range index
                                            // is caught just below and logged, and the rest of the
                                            // row still gets processed.
                                            var screenCell = ScreenGrid[renveFenCell.ColumnIndex, renveFenRow.RowIndex];

                                            addressTable.AddCellAddress(screenCell, item_ID, renveFenCell.TagValue?.ToString(), currentRowSection, cgroup_ID, cgroup_Name, item_Name, renveFenCell.TagType, cgroup_Code, renveFenCell.SystemInfoMetaData, renveFenCell.ReadOnly.GetValueOrDefault());
                                        }
                                        catch 
                                        {
                                            Console.WriteLine("Cell Address Creation Error:c,r: " + renveFenCell.ColumnIndex.ToString() + ":" + renveFenRow.RowIndex.ToString());
                                        }
                                    }
                                }
                                catch
                                {
                                    // Reached only if something outside the inner try throws; it
                                    // shows a dialog for each failing cell and then continues the
                                    // loop.
                                    MessageBox.Show("Error Building Addresses");
                                }
                            }
                        }
                    }
                }
                // Columns and cells are linked only after both passes have filled the table.
                // System comments come last because they read addressTable.Cells and call
                // GetColumnByXY.
                addressTable.MarryColumns();

                BuildSystemComments();
            }
        }


        /// <summary>
        /// Builds the list of system comments for the calculation and read-only input cells of the grid
        /// </summary>
        public void BuildSystemComments()
        {
            using (trace.TraceTrack())
            {
                // Clearing here lets this method be called on its own to refresh comments without
                // rebuilding the addresses.
                SystemComments.Clear();

                // With no data grid, the list stays empty.
                if (RenveFenGrid!=null)
                {
                    // Capture the current section 
                    string currentRowSection = "";

                    // check each cell in the address table...and for cell which are calcaulations, add a comment to the list
                    foreach (KeyValuePair<DataGridViewCell, CellAddressingUtils.CellAddressBox> entry in addressTable.Cells)
                    {
                        bool auditcomment = false;
                        if (WindowName=="ProvCTC" || WindowName== "ITL")
                        {
                            // Wherever there is an input on the ..TL, add a hidden comment for display. 
                            if (entry.Value.CellTypeName == "Input" && entry.Value.IsReadOnly == true) 
                            {
                                auditcomment = true;
                            }
                        }
                       
                        // Wherever there is an input on the ..TL, add a hidden comment for display. 
                        if (entry.Value.CellTypeName == "Input" && entry.Value.IsReadOnly == true)
                        {
                            // For every window, read-only Input cells get a comment candidate,
                            // just as Calculation cells do.
                            auditcomment = true;
                        }

                        if ((entry.Value.CellTypeName == "Calculation" || auditcomment))
                        {
                            // Stuff the system comment 
                            var ac = addressTable.GetColumnByXY(entry.Value.CurrentRowIndex, entry.Value.CurrentColumnIndex);
                            // Cells with no column address at their row and column produce no
                            // comment.
                            if (ac!=null)
                            {
                                // CurrentRowIndex indexes RenveFenGrid.Rows directly, which assumes
                                // data rows line up one-to-one with screen rows.
                                var cgroup_Code = RenveFenGrid.Rows[entry.Value.CurrentRowIndex].CalculationGroupCode ?? "";

                                // get the current row section for filtering the comment
                                var sectionOfThisRow = RenveFenGrid.Rows[entry.Value.CurrentRowIndex].Section ?? "";

                                // If a new section is being encountered, start 
                                if (sectionOfThisRow.Length>0)
                                {
                                    // The section carries over from the previously enumerated
                                    // cell, so the order in which addressTable.Cells enumerates
                                    // decides the Section stamped on cells whose row has none.
                                    if (currentRowSection != sectionOfThisRow)
                                    {
                                        currentRowSection = sectionOfThisRow;
                                        Console.WriteLine("Sys Comments section encountered : " + currentRowSection);
                                    }
                                }

                                // Flags combine with OR. For example, an income-category column
                                // for a gold mine yields UsedByIncomeCategory | UsedByMiningIncome
                                // | UsedByGoldMining.
                                SystemCommentFlags entryFlags = 0;

                                // Set some Flags for Column based comment retrieval. These are determined by virtue of the usage of the 
                                // column in tracking  gold income, and in production (gold, ) and income summary (gold,policy,surplus)

                                if (ac.IsIncomeCategory)
                                {
                                    // Plain assignment matches OR here, because entryFlags is
                                    // still 0 at this point.
                                    entryFlags = SystemCommentFlags.UsedByIncomeCategory;
                                }
                                if (ac.IsMiningIncome)
                                {
                                    entryFlags = entryFlags |  SystemCommentFlags.UsedByMiningIncome;
                                }
                                if (ac.IsGoldMine)
                                {
                                    entryFlags = entryFlags | SystemCommentFlags.UsedByGoldMining;
                                }

                                string colKey = ac.ColumnKey;
                                string colGroupKey = ac.ColumnGroupKey;
                                // A row without an item sequence looks up with sequence 0.
                                int cgroup_ItemSequence = RenveFenGrid.Rows[entry.Value.CurrentRowIndex].CalculationItemSequence.GetValueOrDefault();

                                // get the system comments...
                                string strComment = CommentsController.GetSystemTemplateCommentText(WindowName, cgroup_Code, colKey, colGroupKey ?? "", cgroup_ItemSequence, entryFlags);
                                // A failed lookup is only logged; the cell then gets no entry,
                                // because of the length test that follows.
                                if (strComment.Length == 0)
                                {
                                    Console.WriteLine("System comment no lookup for: " + WindowName + "> " + cgroup_Code + "::" + colKey + ", " + cgroup_ItemSequence);
                                }

                                if (strComment.Length != 0)
                                {
                                    int gid = 0;
                                    // TryParse leaves gid at 0 when GroupID is not numeric, for
                                    // example a group ID taken from OverrideGroup text or a DTC
                                    // section name.
                                    int.TryParse(entry.Value.GroupID, out gid);
                                    // Every system comment gets the same ID and TaxPeriodID of
                                    // -101, so these fields do not tell system comments apart. The
                                    // row and column index fields set below are what tie each
                                    // entry to a cell.
                                    var tmp = new CommentItemDto
                                    {
                                        CalculationType = WindowName,
                                        ColumnName = ac.ColumnName,
                                        ColumnKey = ac.ColumnKey,
                                        CalculationState = "(all)",
                                        CommentType = "System",
                                        GroupName = entry.Value.GroupName,
                                        CalculationGroupID = gid,
                                        ItemName = entry.Value.ItemName,
                                        Comment = strComment,
                                        ColumnGroupName = entry.Value.ColumnGroup,
                                        ColumnGroupKey = entry.Value.ColumnGroupKey,
                                        Section = currentRowSection,
                                        TaxPeriodID = -101,
                                        ID = -101,
                                    };
                                    // The column index comes from the column address, while the
                                    // row index comes from the cell's own address.
                                    tmp.current_col_index = ac.CurrentColumnIndex;
                                    tmp.current_row_index = entry.Value.CurrentRowIndex;
                                    SystemComments.Add(tmp);
                                }
                            }
                            
                        }
                        else
                        {
                            Console.WriteLine();
                        }
                        
                    }
                }
            }
        }


        /// <summary>
        /// An immutable bundle of one cell with its row, grid, XML control and the section and
        /// group names resolved for it.
        /// </summary>
        public class CellInfo
        {
            public CellInfo(Cell cell, Row row, Grid grid, XmlDataControl xmlDataControl, string currentRowSection, string groupKey, string groupName, string itemName)
            {
                Cell = cell;
                // A null row is replaced by a placeholder with sequence -1 and an empty group
                // code, so Row is never null.
                Row = row ?? new Row { CalculationItemSequence = -1, CalculationGroupCode = string.Empty };
                Grid = grid;
                XmlDataControl = xmlDataControl;
                CurrentRowSection = currentRowSection;
                GroupKey = groupKey;
                GroupName = groupName;
                ItemName = itemName;
                // Starts empty. The property has no setter, but callers can still add text to the
                // list it returns.
                SystemComments = new List<string>();
            }

            public Cell Cell { get; }
            public Row Row { get; }
            public Grid Grid { get; }
            public XmlDataControl XmlDataControl { get; }
            public string CurrentRowSection { get; }
            public string GroupKey { get; }
            public string GroupName { get; }
            public string ItemName { get; }
            public List<string> SystemComments { get; }
        }
    }
}
