/*
 * Maps a displayed grid's cells into an address table, then derives system comments for its
 * calculated cells. Each constructor stores the on-screen grid and its backing grid data and calls
 * BuildAddressTable at once. That method walks the screen rows twice: first it registers column
 * groups and column headers, flagging income category, mine and gold mine columns; then it
 * registers every other tagged cell with the section, group, item and calculation group in force
 * at that row. After MarryColumns it calls BuildSystemComments, which asks CommentsController for
 * template text per cell and keeps the non-empty results. Each call replaces addressTable and
 * clears SystemComments first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities.Comments;


namespace RenveFen.Client.Helpers.Comments
{
    /// <summary>
    /// One window's grid registration: the screen grid, its data grid, the address table built from
    /// them and the system comments derived from that table.
    /// </summary>
    public class GridRegistationDef
    {
        private static LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(GridRegistationDef));


        /// <summary>
        /// Compared against "ProvSummary", "DTC", "ProvCTC" and "CTL" to choose special cases, and
        /// copied into each system comment as its calculation type.
        /// </summary>
        public string WindowName="";
        /// <summary>
        /// Set only by the five-argument constructor; the other one leaves it empty.
        /// </summary>
        public string TemplateType = "";

        /// <summary>
        /// Only rows whose Tag holds a RenveFen.Data.Grid.Row are addressed; other rows are skipped
        /// in both passes.
        /// </summary>
        public OneClickEditSpanningDataGridView ScreenGrid;

        public RenveFen.Data.Grid.Grid RenveFenGrid;
        public AddressTable addressTable;
        /// <summary>
        /// Filled by BuildSystemComments; read by callers after construction.
        /// </summary>
        public List<CommentItemDto> SystemComments = new List<CommentItemDto>();

        /// <summary>
        /// Builds the address table inside the constructor, so the grid rows and gridData
        /// (including its IncomeCategories) must already be populated.
        /// </summary>
        public GridRegistationDef(string windowName, string windowType, OneClickEditSpanningDataGridView grid, RenveFen.Data.Grid.Grid gridData, XmlDataControl xmlDataControl)
        {
            _xmlDataControl = xmlDataControl;
            this.WindowName = windowName;
            this.TemplateType = windowType;
            this.ScreenGrid = grid;
            this.RenveFenGrid = gridData;
            BuildAddressTable();

        }

        /// <summary>
        /// Leaves TemplateType empty and the XmlDataControl field null, since that field is only
        /// assigned by the other constructor.
        /// </summary>
        public GridRegistationDef(string windowName, OneClickEditSpanningDataGridView grid, RenveFen.Data.Grid.Grid gridData)
        {
            
            this.ScreenGrid = grid;
            this.RenveFenGrid = gridData;
            this.WindowName = windowName;
            BuildAddressTable();

        }

        private readonly XmlDataControl _xmlDataControl;
        /// <summary>
        /// Returns whatever the five-argument constructor stored, or null after the three-argument
        /// one.
        /// </summary>
        public XmlDataControl XmlDataControl
        {
            get
            {
                using (_log.VerboseCall())
                {

                    XmlDataControl x = _xmlDataControl;
                    return x;
                }
            }

        }
        /// <summary>
        /// Two passes are needed because cell addresses refer to columns that must already be
        /// registered from the header rows; the columns are then joined and the system comments
        /// rebuilt from the finished table.
        /// </summary>
        public void BuildAddressTable()
        {
            
            using (_log.VerboseCall())
            {
                try
                {

                    
                    addressTable = new AddressTable();
                    SystemComments.Clear();//ensure empty.


                    // The as-cast yields null if IncomeCategories is not a List of
                    // CompanyIncomeCategory.
                    List<RenveFen.Data.CompanyIncomeCategory> incomeCats = RenveFenGrid.IncomeCategories as List<RenveFen.Data.CompanyIncomeCategory>;

                    // A row with a null or empty Section inherits the last non-empty section seen
                    // above it.
                    String currentSection = "";
                    foreach (DataGridViewRow gridRow in ScreenGrid.Rows)
                    {//header preprocess.
                        RenveFen.Data.Grid.Row r = gridRow.Tag as RenveFen.Data.Grid.Row;
                        if (r != null)
                        {
                            if (r.Section != null && r.Section.Length > 0)
                            { currentSection = r.Section; }

                            foreach (RenveFen.Data.Grid.Cell cell in r.Cells)
                            {

                                if (cell.TagType == "ColumnGroup")
                                {
                                    // A null SpanColumns is passed as 0.
                                    addressTable.AddColumnGroup(cell.Value, cell.TagValue.ToString(), cell.ColumnIndex, r.RowIndex, cell.SpanColumns ?? 0, currentSection);
                                }
                                if (cell.TagType == "ColumnHeader")
                                {//common section.

                                    // A header with no TagValue keeps -1, which reaches the
                                    // address table as the string "-1" and leaves all three flags
                                    // false.
                                    int incomeCatID = -1;
                                    RenveFen.Data.CompanyIncomeCategory incomeCat = null;
                                    if (cell.TagValue.HasValue)
                                    {
                                        // int.Parse throws on a tag value that is not an integer;
                                        // the outer catch rethrows it, aborting the build.
                                        incomeCatID = int.Parse(cell.TagValue.ToString());
                                        incomeCat = incomeCats.FirstOrDefault(x => x.ID == incomeCatID);


                                    }
                                    // A column is a mine column only when its category's
                                    // MineNumber is above 0, and gold is checked only then; a
                                    // category with MineNumber 0 and MineType Gold gives isMineCol
                                    // false and isGoldMine false.
                                    bool isMineCol = false, isGoldMine = false, incomeCatDef = false;

                                    if (incomeCat != null)
                                    {
                                        incomeCatDef = true;
                                        isMineCol = incomeCat.MineNumber > 0;
                                        if (isMineCol)
                                        {
                                            isGoldMine = incomeCat.MineType == MineTypeEnum.Gold;
                                        }

                                    }

                                    Serilog.Log.Verbose("Add Column:" + cell.Value);
                                    // The header text is passed for two parameters, and a null
                                    // TagValue becomes a null key.
                                    addressTable.AddColumnAddress(currentSection, cell.TagValue?.ToString(), cell.Value, cell.Value, r.RowIndex, cell.ColumnIndex
                                        , isIncomeCat: incomeCatDef, isMine: isMineCol, isGoldMine, incomeCatID.ToString());

                                }
                            }
                        }
                    }
                    //Main grid processing loop
                    String currentCalcGroupID = "";
                    // Group and item carry forward across rows until a GroupTitle, an overriding
                    // item title or a blank title row changes them.
                    String currentGroup = "", currentItem = "";
                    // Reset so the second pass tracks sections from the top again.
                    currentSection = "";

                    foreach (DataGridViewRow gridRow in ScreenGrid.Rows)
                    {
                        RenveFen.Data.Grid.Row r = gridRow.Tag as RenveFen.Data.Grid.Row;
                        if (r != null)
                        {
                            if (r != null && r.Section != null && r.Section.Length > 0)
                            { currentSection = r.Section; }
                            // A non-null code, even an empty one, replaces the calculation group
                            // for this and later rows.
                            if (r.CalculationGroupCode != null)
                            {
                                currentCalcGroupID = r.CalculationGroupCode;
                            }

                            String calculationItem = "";
                            String itemName = "";
                            if (r != null && r.CalculationItem != null)
                            {
                                calculationItem = r.CalculationItem.ToString();
                            }

                            if (r.Cells.Count > 0)
                            {
                                // The first cell is the row's title cell, which alone decides
                                // group, item and item name.
                                RenveFen.Data.Grid.Cell cTitle = r.Cells[0];
                                if (cTitle.TagType == "GroupTitle")
                                {
                                    currentGroup = cTitle.Value;
                                    currentItem = cTitle.TagValue?.ToString() ?? "";
                                }
                                if (cTitle.TagType == "ItemTitle" || cTitle.TagType == "GLRAccountNumber")
                                {
                                    itemName = cTitle.Value;
                                    // An override sets both group and item to the same text, so
                                    // the item key used for system comments follows the override.
                                    if (cTitle.OverrideGroup.Length > 0)
                                    {
                                        currentGroup = cTitle.OverrideGroup;
                                        currentItem = cTitle.OverrideGroup;//used for system comments
                                    }
                                }
                                //special case for cBFT addresses.
                                if (WindowName == "ProvSummary")
                                {
                                    // In ProvSummary these placeholder tag types stand in for the
                                    // item name, so such rows are addressed by tag rather than by
                                    // their displayed text.
                                    if (cTitle.TagType == "PH_APB" || cTitle.TagType == "PH_AA" || cTitle.TagType == "PH_BF" || cTitle.TagType == "PH_ETP" || cTitle.TagType == "PH_APB_R" || cTitle.TagType == "PH_AA_R" || cTitle.TagType == "PH_BF_R")
                                    {
                                        itemName = cTitle.TagType;
                                    }
                                    else if (cTitle.Value == "Estimated tax payable")
                                    {
                                        itemName = "Estimated tax payable";
                                    }
                                }
                                //Add groups that are empty..
                                if (cTitle.TagType == "" && cTitle.Value == "" && WindowName != "ProvSummary")
                                {
                                    // A row whose title cell has empty tag type and text clears
                                    // group and item for it and the rows after it, except in
                                    // ProvSummary.
                                    currentItem = ""; currentGroup = "";
                                }

                                //DTC Windows the cell is its own group.
                                if (WindowName == "DTC")
                                {
                                    // Runs after all the title checks, so in DTC windows the
                                    // section always wins as the item.
                                    currentItem = currentSection;
                                }

                                foreach (RenveFen.Data.Grid.Cell c2 in r.Cells)
                                {//2nd pass add cell data.
                                    try
                                    {
                                        // Title cells pass this test too, so they get addresses of
                                        // their own; only header cells, column group cells and
                                        // untagged cells are left out.
                                        if (c2.TagType != "ColumnHeader" && c2.TagType != "ColumnGroup" && c2.TagType != null)
                                        {

                                            try
                                            {
                                                // The indexer takes column then row, using the
                                                // indexes stored on the data cell and row; an
                                                // out-of-range pair throws here and the cell is only
                                                // logged and skipped.
                                                var clickableCell = ScreenGrid[c2.ColumnIndex, r.RowIndex];

                                                addressTable.AddCellAddress(clickableCell, calculationItem, c2.TagValue?.ToString(), currentSection, currentItem, currentGroup, itemName, c2.TagType, currentCalcGroupID, c2.SystemInfoMetaData, c2.ReadOnly ?? false);
                                            }
                                            catch
                                            {
                                                Serilog.Log.Verbose("Cell Address Creation Error:c,r: " + c2.ColumnIndex + ":" + r.RowIndex);
                                            };

                                        }
                                    }
                                    catch { MessageBox.Show("Error Building Addresses"); }
                                }

                            }

                        }

                    }

                    // Must run after every cell is added and before BuildSystemComments, which
                    // relies on GetColumnByXY.
                    addressTable.MarryColumns();

                    BuildSystemComments();
                }
                catch (Exception ex)
                {
                    // Rethrows with the original stack, so callers see the underlying failure.
                    throw;
                }
            }
        }

        /// <summary>
        /// Turns each qualifying address-table cell into a CommentItemDto if the template lookup
        /// returns text; the list is cleared first, so calling it twice does not duplicate entries.
        /// </summary>
        public void BuildSystemComments()
        {
            using (_log.VerboseCall())
            {
                try
                {
                    SystemComments.Clear();
                    // With no data grid the list is left empty.
                    if (RenveFenGrid != null)
                    {
               
                        string currentSection = "";

                        foreach (var cell in this.addressTable.Cells)
                        {
                            bool IsInputRulesRow = false;

                            if (this.WindowName == "ProvCTC" || this.WindowName == "CTL")
                            {
                                if (cell.Value.CellTypeName == "Input" && cell.Value.IsReadOnly)
                                {//Input - Rules Occurs only in ProvCTC as a secondary template.
                                    IsInputRulesRow = true;
                                }

                            }
                            // In every window, read-only Input cells are treated like Calculation
                            // cells and may get a system comment.
                            if (cell.Value.CellTypeName == "Input" && cell.Value.IsReadOnly) { IsInputRulesRow = true; }


                            if (cell.Value.CellTypeName == "Calculation" || IsInputRulesRow == true)
                            {
                                // Finds the column box covering this cell; a cell outside any
                                // registered column gets no comment.
                                CellAddressingUtils.CellAddressBox m = addressTable.GetColumnByXY(cell.Value.CurrentRowIndex, cell.Value.CurrentColumnIndex);

                                if (m != null)
                                {//column row header lookups.

                                    // Assumes the cell's row index is also valid in
                                    // RenveFenGrid.Rows; a mismatch throws and aborts the build.
                                    string calcGroup = RenveFenGrid.Rows[cell.Value.CurrentRowIndex].CalculationGroupCode ?? "";
                                    // The section only changes on a non-empty value, so rows with
                                    // no section keep the last one found in address-table order.
                                    string section = RenveFenGrid.Rows[cell.Value.CurrentRowIndex].Section??"";
                                    if(section.Length>0 && currentSection != section)
                                    {//ensure section lookup is always on for OD only.
                                        currentSection = section;
                                            Serilog.Log.Verbose("Sys Comments section encountered : " + currentSection);
                                     
                                    }
                                    SystemCommentFlags flags = SystemCommentFlags.None;
                                    // The first flag is assigned, the rest are ORed in: an income
                                    // category gold mine column gives IncomeCategory | MineIncome
                                    // | GoldMine, while a mine column without a category gives
                                    // MineIncome alone.
                                    if (m.IsIncomeCategory) { flags = SystemCommentFlags.IncomeCategory; }
                                    if (m.IsMiningIncome) { flags |= SystemCommentFlags.MineIncome; }
                                    if (m.IsGoldMine) { flags |= SystemCommentFlags.GoldMine; }

                                    var colKey = m.ColumnKey;
                                    var colGroupKey = m.ColumnGroupKey;

                                    // A null sequence is looked up as 0.
                                    var rowSequence = RenveFenGrid.Rows[cell.Value.CurrentRowIndex].CalculationItemSequence ?? 0;
                                    string sysComment = "";

                                    // The lookup key is window, calculation group, column key,
                                    // column group key (null sent as empty), row sequence and
                                    // flags; an empty result means no comment for this cell.
                                    sysComment = CommentsController.GetSystemTemplateCommentText(this.WindowName, calcGroup, colKey, colGroupKey ?? "", rowSequence, flags);
                                    if (sysComment.Length == 0)
                                    {
                                           Serilog.Log.Verbose("System comment no lookup for: " + this.WindowName + "> " + calcGroup + "::" + colKey + ", " + rowSequence);
                                    }

                                    if (sysComment.Length != 0)
                                    {//Drop Rows controle the inclusion.

                                        int groupInt = 0;
                                        // TryParse leaves 0 when GroupID is null or not numeric.
                                        int.TryParse(cell.Value.GroupID, out groupInt);


                                        // Every system comment gets state "(all)", type "System"
                                        // and the fixed value -101 for both ID and TaxPeriodID.
                                        CommentItemDto newComm = new CommentItemDto()
                                        {
                                            CalculationType = WindowName,
                                            ColumnName = m.ColumnName,
                                            ColumnKey = m.ColumnKey,
                                            CalculationState = "(all)",
                                            CommentType = "System",
                                            GroupName = cell.Value.GroupName,
                                            CalculationGroupID = groupInt,
                                            ItemName = cell.Value.ItemName,
                                            Comment = sysComment,
                                            ColumnGroupName = cell.Value.ColumnGroup,
                                            ColumnGroupKey = cell.Value.ColumnGroupKey,
                                            Section = currentSection,
                                            TaxPeriodID = -101,
                                            ID = -101,
                                           
                                        };
                                        // The column index comes from the matched column box,
                                        // while the row index comes from the cell itself.
                                        newComm.current_col_index = m.CurrentColumnIndex;
                                        newComm.current_row_index = cell.Value.CurrentRowIndex;

                                        SystemComments.Add(newComm);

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
        /// Read-only bundle of one grid cell with its row, grid, XML control and the section, group
        /// and item names in force for it.
        /// </summary>
        public class CellInfo
        {
            public CellInfo(RenveFen.Data.Grid.Cell cell, Row row, RenveFen.Data.Grid.Grid grid,
            XmlDataControl xmlDataControl, string currentRowSection, string groupKey, string groupName,
            string itemName)

            {
                {
                    Cell = cell;
                    // A null row is replaced by a placeholder with sequence -1 and an empty group
                    // code, so readers of Row never get null.
                    Row = row ?? new Row { CalculationItemSequence = -1, CalculationGroupCode = string.Empty };
                    Grid = grid;
                    XmlDataControl = xmlDataControl;
                    CurrentRowSection = currentRowSection;
                    GroupKey = groupKey;
                    GroupName = groupName;
                    ItemName = itemName;
                    // Starts as an empty list; the property has no setter, but the list itself can
                    // still be added to.
                    SystemComments = new List<string>();
                }
                
            }

            public RenveFen.Data.Grid.Cell Cell { get; }
            public Row Row { get; }
            public RenveFen.Data.Grid.Grid Grid { get; }
            public XmlDataControl XmlDataControl { get; }
            public string CurrentRowSection { get; }
            public string GroupKey { get; }
            public string GroupName { get; }
            public string ItemName { get; }
            public List<string> SystemComments { get; }
        }
    }


   
   
}
