/*
 * Reads a grid description from XML into a Grid model and draws that model either into a
 * DevExpress spreadsheet worksheet or into a WinForms RedrawingDataGridView. ParseGridXML fills
 * styles, value groups, income categories, columns, rows and cells, and hands each column, row and
 * cell's "d" node to caller delegates whose results become LocalData. It also returns a dictionary
 * of cell styles keyed by style name. Both DrawGrid overloads look styles up in that dictionary by
 * name, so the two results must be used together. Combo box cells attach shared static handlers
 * that commit edits as soon as a value is picked, and the extension helpers read calculation
 * issues back out of a cell's LocalData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Helpers.Objects;
using RenveFen.Logic.CarbonX;
using RenveFen.Utilities;
using RenveFen.Utilities.Xml;
using Column = RenveFen.Data.Grid.Column;
using Color = System.Drawing.Color;
using Font = System.Drawing.Font;
using Row = RenveFen.Data.Grid.Row;
using Cell = RenveFen.Data.Grid.Cell;
using DataGridView = System.Windows.Forms.DataGridView;
using DataGridViewCellStyle = System.Windows.Forms.DataGridViewCellStyle;
using static DevExpress.Spreadsheet.RangeExtensions;
// Tracer Logger
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Helpers.GridView
{
    /// <summary>
    /// Stateless apart from the shared logger and BorderColor; each method's body runs inside a
    /// trace scope from that logger.
    /// </summary>
    public static class GridViewHelper
    {
        /// <summary>
        /// ParseGridXML calls the three delegates once per row, column and cell, passing the
        /// element's "d" child navigator, or null when there is none; the returned dictionary is
        /// stored as that element's LocalData.
        /// </summary>
        public delegate Dictionary<string, object> ProcessRowDelegate(int rowIndex, XPathNavigator data);

        public delegate Dictionary<string, object> ProcessColumnDelegate(int columnIndex, XPathNavigator data);

        public delegate Dictionary<string, object> ProcessCellDelegate(int rowIndex, int columnIndex, XPathNavigator data);

        public static Color BorderColor = SystemColors.ControlDark;

        /// <summary>
        /// Shared by every method here; each one opens a TraceScope with its arguments and disposes
        /// it when the method returns.
        /// </summary>
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(GridViewHelper));

        /// <summary>
        /// Non-generic entry point that parses into the base Grid type; it only forwards to the
        /// generic overload with the same arguments.
        /// </summary>
        public static (Data.Grid.Grid grid, Dictionary<string, DataGridViewCellStyle> styles) ParseGridXML(XPathNavigator root, ProcessRowDelegate processRow,
            ProcessColumnDelegate processColumn, ProcessCellDelegate processCell, string xpathPrefix = "/u")
        {
            using (logger.TraceScope(root, processRow, processColumn, processCell, xpathPrefix))
            {
                return ParseGridXML<RenveFen.Data.Grid.Grid>(root, processRow, processColumn, processCell, xpathPrefix);
            }
        }

        /// <summary>
        /// Builds the model in a fixed order: grid attributes, print setup, styles, cell value
        /// groups, income categories, columns, then rows with their cells. The column, row and cell
        /// delegates run as each element is read, so a delegate sees only its own "d" node and none
        /// of the later parts of the grid.
        /// </summary>
        public static (T grid, Dictionary<string, DataGridViewCellStyle> styles) ParseGridXML<T>(XPathNavigator root, ProcessRowDelegate processRow,
            ProcessColumnDelegate processColumn, ProcessCellDelegate processCell, string xpathPrefix = "/u") where T: Data.Grid.Grid, new()
        {
            using (logger.TraceScope(root, processRow, processColumn, processCell, xpathPrefix))
            {
                // The grid's own attributes are read from the node found under xpathPrefix.
                var grid = XmlHelpers.ParseAndCreateFromXML<T>(root, xpathPrefix);

                // The grid's element must exist under the prefix; if it does not, data is null and
                // every later Select on it throws.
                XPathNavigator data = root.SelectSingleNode(XmlHelpers.GenerateNormalisedXPathSelect(xpathPrefix, grid.XmlElementName));

                // Get print setup
                grid.PrintData = (PrintData)XmlHelpers.ParseAndCreateFromXML<PrintData>(data, null);

                // Parse style list
                Data.Grid.Style gridStyle = new Data.Grid.Style();
                // Keyed by Style.Name. DrawGrid later looks cells up with
                // cell.Style.Value.ToString(), so those strings must match the names exactly or
                // the lookup throws KeyNotFoundException.
                Dictionary<string, DataGridViewCellStyle> styles = new Dictionary<string, DataGridViewCellStyle>();

                // The Style created above is only a throwaway used for its XmlElementName; the
                // same pattern supplies the element names for value groups, income categories,
                // columns, rows and cells below.
                grid.Styles = new StyleList();
                foreach (XPathNavigator sl in data.Select("sl/" + gridStyle.XmlElementName))
                {
                    gridStyle = XmlHelpers.CreateFromXML<Data.Grid.Style>(sl);
                    grid.Styles.Add(gridStyle);
                    // If two styles share a name, both stay in grid.Styles but the dictionary
                    // keeps only the last one read.
                    styles[gridStyle.Name] = gridStyle.CreateDataGridViewCellStyle();
                }
                // Sorting happens after the dictionary is filled, so the dictionary does not
                // depend on the list's order.
                grid.Styles.Sort();

                // Parse cell value list
                CellValueGroup valueGroup = new CellValueGroup();
                grid.CellValueGroups = new CellValueGroupList();
                // Each value group carries its own list of CellValue entries read from inside the
                // group node, and that list is sorted before the group is added.
                foreach (XPathNavigator cvg in data.Select("cvgl/" + valueGroup.XmlElementName))
                {
                    valueGroup = XmlHelpers.CreateFromXML<CellValueGroup>(cvg);
                    valueGroup.ValueList = XmlHelpers.ParseAndCreateListFromXML<CellValue>(cvg, null);
                    valueGroup.ValueList.Sort();
                    grid.CellValueGroups.Add(valueGroup);
                }
                grid.CellValueGroups.Sort();

                // Parse income category list
                CompanyIncomeCategory incomeCategory = new CompanyIncomeCategory();
                // Income categories are read from the root's "/u/d" node rather than from the data
                // node selected through xpathPrefix.
                XPathNodeIterator incomeCategoryNavs = root.SelectSingleNode("/u/d").Select("cicl/" + incomeCategory.XmlElementName);
                List<CompanyIncomeCategory> incomeCategories = new List<CompanyIncomeCategory>();
                foreach (XPathNavigator category in incomeCategoryNavs)
                {
                    incomeCategory = XmlHelpers.CreateFromXML<CompanyIncomeCategory>(category);
                    incomeCategories.Add(incomeCategory);
                }
                grid.IncomeCategories = incomeCategories;

                // Parse column list
                Column column = new Column();
                grid.Columns = new ColumnList();
                // Columns keep their raw "d" XML as a string in Data, and also the delegate's
                // dictionary in LocalData.
                foreach (XPathNavigator cl in data.Select("cl/" + column.XmlElementName))
                {
                    column = XmlHelpers.CreateFromXML<Column>(cl);
                    // A missing "d" child gives empty Data, and the delegate receives null.
                    XPathNavigator colData = cl.SelectSingleNode("d");
                    column.Data = colData != null ? colData.OuterXml : string.Empty;
                    // processColumn is called with the column's parsed ColumnIndex, not its
                    // position in the XML.
                    column.LocalData = processColumn(column.ColumnIndex, colData);
                    grid.Columns.Add(column);
                }
                grid.Columns.Sort();

                // Parse row list
                Row row = new Row();
                RowList rowList = new RowList();
                foreach (XPathNavigator rl in data.Select("rl/" + row.XmlElementName))
                {
                    // Parse rows
                    row = XmlHelpers.CreateFromXML<Row>(rl);
                    // Rows follow the same pattern as columns: raw "d" XML goes into Data and the
                    // processRow result goes into LocalData.
                    XPathNavigator rowData = rl.SelectSingleNode("d");
                    row.Data = rowData != null ? rowData.OuterXml : string.Empty;
                    row.LocalData = processRow(row.RowIndex, rowData);
                    Cell cell = new Cell();
                    row.Cells = new CellList();
                    // Cells are nested under each row's own "cl" node, so every cell belongs to
                    // the row whose node contains it.
                    foreach (XPathNavigator cl in rl.Select("cl/" + cell.XmlElementName))
                    {
                        // Parse cells
                        cell = XmlHelpers.CreateFromXML<Cell>(cl);
                        XPathNavigator cellData = cl.SelectSingleNode("d");
                        cell.Data = cellData != null ? cellData.OuterXml : string.Empty;
                        // processCell receives the owning row's RowIndex and the cell's own
                        // ColumnIndex. Whatever it returns is what GetCalculationIssues later
                        // reads under the "CalculationIssues" key.
                        cell.LocalData = processCell(row.RowIndex, cell.ColumnIndex, cellData);
                        row.Cells.Add(cell);
                    }
                    // Cells are sorted within each row before the row is added, and the rows are
                    // sorted once all of them are read.
                    row.Cells.Sort();
                    rowList.Add(row);
                }
                rowList.Sort();
                grid.Rows = rowList;

                return (grid, styles);
            }
        }

        /// <summary>
        /// Writes the grid model into the active worksheet. Columns and rows are placed by their
        /// position in gridData, and cells by their ColumnIndex. Cells get value-list combo
        /// editors, lock state, formatting, merges and values, and the sheet is then protected so
        /// that the lock flags take effect.
        /// </summary>
        public static void DrawGrid(DevExpress.XtraSpreadsheet.SpreadsheetControl spreadsheetControl, Data.Grid.Grid gridData, Dictionary<string, DataGridViewCellStyle> styleData)
        {
            using (logger.TraceScope(spreadsheetControl, gridData, styleData))
            {
                // Turns a value group into NameValue pairs; Value falls back to DisplayValue when
                // ActualValue is null or empty, so DisplayValue "Yes" with ActualValue "" gives
                // Name "Yes" and Value "Yes".
                Objects.NameValue[] GetValueArray(CellValueGroup valueGroup)
                {
                    return valueGroup.ValueList.Select((cv) => new Objects.NameValue
                    {
                        Name = cv.DisplayValue,
                        Value = string.IsNullOrEmpty(cv.ActualValue)
                            ? cv.DisplayValue
                            : cv.ActualValue
                    }).ToArray();
                }

                // Maps the nine WinForms alignments to the spreadsheet's horizontal alignment by
                // their Left, Center or Right part; NotSet and anything else give General.
                DevExpress.Spreadsheet.SpreadsheetHorizontalAlignment GetHorizontalAlignment(DataGridViewContentAlignment alignment)
                {
                    if (alignment == DataGridViewContentAlignment.BottomLeft || alignment == DataGridViewContentAlignment.MiddleLeft || alignment == DataGridViewContentAlignment.TopLeft)
                        return DevExpress.Spreadsheet.SpreadsheetHorizontalAlignment.Left;
                    if (alignment == DataGridViewContentAlignment.BottomCenter || alignment == DataGridViewContentAlignment.MiddleCenter || alignment == DataGridViewContentAlignment.TopCenter)
                        return DevExpress.Spreadsheet.SpreadsheetHorizontalAlignment.Center;
                    if (alignment == DataGridViewContentAlignment.BottomRight || alignment == DataGridViewContentAlignment.MiddleRight || alignment == DataGridViewContentAlignment.TopRight)
                        return DevExpress.Spreadsheet.SpreadsheetHorizontalAlignment.Right;
                    return DevExpress.Spreadsheet.SpreadsheetHorizontalAlignment.General;
                }

                // Vertical counterpart: the Bottom, Middle and Top rows of the alignment map to
                // Bottom, Center and Top, and anything else defaults to Center.
                DevExpress.Spreadsheet.SpreadsheetVerticalAlignment GetVerticalAlignment(DataGridViewContentAlignment alignment)
                {
                    if (alignment == DataGridViewContentAlignment.BottomLeft || alignment == DataGridViewContentAlignment.BottomCenter || alignment == DataGridViewContentAlignment.BottomRight)
                        return DevExpress.Spreadsheet.SpreadsheetVerticalAlignment.Bottom;
                    if (alignment == DataGridViewContentAlignment.MiddleLeft || alignment == DataGridViewContentAlignment.MiddleCenter || alignment == DataGridViewContentAlignment.MiddleRight)
                        return DevExpress.Spreadsheet.SpreadsheetVerticalAlignment.Center;
                    if (alignment == DataGridViewContentAlignment.TopLeft || alignment == DataGridViewContentAlignment.TopCenter || alignment == DataGridViewContentAlignment.TopRight)
                        return DevExpress.Spreadsheet.SpreadsheetVerticalAlignment.Top;
                    return DevExpress.Spreadsheet.SpreadsheetVerticalAlignment.Center;
                }

                // All worksheet changes are batched between BeginUpdate and the EndUpdate at the
                // end of this method.
                spreadsheetControl.BeginUpdate();
                DevExpress.Spreadsheet.Worksheet worksheet = spreadsheetControl.Document.Worksheets.ActiveWorksheet;
                var columns = new Dictionary<string, DevExpress.Spreadsheet.Column>();
                // The column width comes from the model's Width, in pixels.
                for (int iCol = 0; iCol < gridData.Columns.Count; iCol++)
                {
                    var column = gridData.Columns[iCol];
                    // Column widths are set by position, so gridData.Columns is expected to be in
                    // display order, as the sort in ParseGridXML leaves it.
                    worksheet.Columns[iCol].WidthInPixels = column.Width;
                    columns.Add(column.ColumnName, worksheet.Columns[iCol]);
                }

                for (int iRow = 0; iRow < gridData.Rows.Count; iRow++)
                {
                    var row = gridData.Rows[iRow];
                    var docRow = worksheet.Rows[iRow];
                    for (var j = 0; j < row.Cells.Count; j++)
                    {
                        var cell = row.Cells[j];
                        // docRow is indexed by the cell's ColumnIndex, not by its position in
                        // row.Cells, so sparse cell lists land in the right columns.
                        var docCell = docRow[cell.ColumnIndex];

                        // Cells with a value group get a combo box in-place editor. Its list is
                        // only the display names joined with commas, so the ActualValue side of
                        // each pair is not used here.
                        if (!string.IsNullOrEmpty(cell.ValueGroup))
                        {
                            var cellValues = GetValueArray(gridData.CellValueGroups[cell.ValueGroup]);
                            worksheet.CustomCellInplaceEditors.Add(docCell, DevExpress.Spreadsheet.CustomCellInplaceEditorType.ComboBox,
                                string.Join(",", cellValues.Select(x => x.Name)));
                        }

                        // Protection.Locked only has an effect once the worksheet is protected
                        // below; cells without a ReadOnly value keep the worksheet default.
                        if (cell.ReadOnly.HasValue)
                        {
                            docCell.Protection.Locked = cell.ReadOnly.Value;
                        }

                        if (cell.Style.HasValue)
                        {
                            // The style key is the cell's Style value as text; a key missing from
                            // styleData throws here.
                            var style = styleData[cell.Style.Value.ToString()];

                            DevExpress.Spreadsheet.Formatting formatting = docCell.BeginUpdateFormatting();
                            formatting.Fill.BackgroundColor = style.BackColor;
                            formatting.Alignment.Horizontal = GetHorizontalAlignment(style.Alignment);
                            formatting.Alignment.Vertical = GetVerticalAlignment(style.Alignment);
                            formatting.Font.Bold = style.Font.Bold;
                            formatting.NumberFormat = style.Format;
                            // The spreadsheet font is made two points larger than the WinForms
                            // style's font, so a 9pt style is drawn at 11pt.
                            formatting.Font.Size = style.Font.SizeInPoints + 2;

                            docCell.EndUpdateFormatting(formatting);
                        }

                        if(cell.SpanColumns != null)
                        {
                            // The merge runs from the cell's column to that column plus
                            // SpanColumns on the same row. For example, ColumnIndex 2 with
                            // SpanColumns 1 merges columns 2 and 3.
                            worksheet.Range.FromLTRB(docCell.ColumnIndex, docCell.RowIndex, docCell.ColumnIndex + cell.SpanColumns.Value, docCell.RowIndex).Merge();
                        }

                        // The value is written after formatting and merging, so it ends up in the
                        // merged range's top-left cell.
                        docCell.SetValue(cell.Value);
                    }
                }

                // Protection is only applied when the sheet is not already protected, so redrawing
                // into a protected sheet leaves its existing protection as it is.
                if (!worksheet.IsProtected)
                {
                    worksheet.Protect("WORKSHEET_PROTECTION_PASSWORD", DevExpress.Spreadsheet.WorksheetProtectionPermissions.Default);
                }

                spreadsheetControl.EndUpdate();
            }
        }

        /// <summary>
        /// Fills or refreshes a WinForms grid from the model. When doRedraw is true, all columns
        /// and rows are rebuilt. Otherwise the existing rows are reused, so the view must already
        /// hold at least gridData.Rows.Count rows with matching columns. The current cell and
        /// scroll position are saved first and restored in the finally block.
        /// </summary>
        public static void DrawGrid(RedrawingDataGridView gridView, Data.Grid.Grid gridData, Dictionary<string, DataGridViewCellStyle> styleData, bool doRedraw, bool useExponentNotation = false)
        {
            using (logger.TraceScope(gridView, gridData, styleData, doRedraw, useExponentNotation))
            {

                // Local convenience function to convert the option set to an array of NameValue objects.
                Objects.NameValue[] GetValueArray(CellValueGroup valueGroup)
                {
                    // Same NameValue mapping as in the spreadsheet overload; here both sides are
                    // used, Name as the combo's display text and Value as the stored cell value.
                    return valueGroup.ValueList.Select(cv => new Objects.NameValue
                    {
                        Name = cv.DisplayValue,
                        Value = string.IsNullOrEmpty(cv.ActualValue)
                            ? cv.DisplayValue
                            : cv.ActualValue
                    }).ToArray();
                }

                // With EditOnEnter, selecting a combo or checkbox cell opens its editor straight
                // away, which the dirty-state handler below relies on to commit changes
                // immediately.
                gridView.EditMode = DataGridViewEditMode.EditOnEnter;
                // https://stackoverflow.com/questions/5323870/datagridviewcomboboxcell-setting-selecteditem-to-null
                int rowIndex = 0, colIndex = 0;
                // Saved before rows are cleared, because clearing resets the scroll position; it
                // is restored at the end only if that row still exists and is not frozen.
                int firstDisplayedRowIndex = gridView.FirstDisplayedScrollingRowIndex;

                // Records each drawn cell's row, column and list position for
                // GraphicsHelpers.SkinCalulation, which runs in the finally block when GetSkinID
                // returns 1.
                GraphicsHelpers.CellHistoryRegister register = new GraphicsHelpers.CellHistoryRegister();

                // The selection defaults to 0,0 when there is no current cell; the finally block
                // restores it only if those indices still fit the redrawn grid.
                if (gridView.CurrentCell != null)
                {
                    rowIndex = gridView.CurrentCell.RowIndex;
                    colIndex = gridView.CurrentCell.ColumnIndex;
                }

                try
                {
                    // Redraw and layout are suspended for the whole update and resumed in finally,
                    // so an exception part-way through still re-enables drawing.
                    gridView.BeginRedraw();
                    gridView.SuspendLayout();
                    // Only a full redraw clears and rebuilds the columns and rows; without it, the
                    // cells are rewritten in place.
                    if (doRedraw)
                    {
                        gridView.Rows.Clear();
                        gridView.Columns.Clear();

                        // Add grid columns
                        for (int iCol = 0; iCol < gridData.Columns.Count; iCol++)
                        {
                            var column = gridData.Columns[iCol];

                            // TEXT and IMAGE columns are built the same way apart from the column
                            // class and the optional header image; optional properties are applied
                            // only when the model provides a value, so otherwise the control
                            // defaults stay.
                            if (column.ColumnType == Column.ColumnTypes.TEXT)
                            {
                                // BaseWidth is passed to the spanning column, and Width and
                                // MinimumWidth are set after the column is added; a null
                                // HeaderText becomes an empty header.
                                DataGridViewSpanningTextBoxColumn c = new DataGridViewSpanningTextBoxColumn(column.BaseWidth) { Name = column.ColumnName, HeaderText = column.HeaderText ?? string.Empty };

                                gridView.Columns.Add(c);
                                gridView.Columns[iCol].Width = column.Width;
                                gridView.Columns[iCol].MinimumWidth = column.MinimumWidth;

                                if (column.SortMode.HasValue)
                                {
                                    gridView.Columns[iCol].SortMode = column.SortMode.Value;
                                }

                                if (column.ValueType != null)
                                {
                                    gridView.Columns[iCol].ValueType = column.ValueType;
                                }

                                if (column.Visible.HasValue)
                                {
                                    gridView.Columns[iCol].Visible = column.Visible.Value;
                                }

                                if (column.ReadOnly.HasValue)
                                {
                                    gridView.Columns[iCol].ReadOnly = column.ReadOnly.Value;
                                }

                                if (column.Frozen.HasValue)
                                {
                                    gridView.Columns[iCol].Frozen = column.Frozen.Value;
                                }

                                if (column.DefaultColumnStyle.HasValue)
                                {
                                    // A column's default style is looked up by the same name keys
                                    // as cell styles, so a missing name throws.
                                    gridView.Columns[iCol].DefaultCellStyle = styleData[column.DefaultColumnStyle.Value.ToString()];
                                }
                                
                            } else if(column.ColumnType == Column.ColumnTypes.IMAGE)
                            {
                                DataGridViewSpanningImageColumn c = new DataGridViewSpanningImageColumn(column.BaseWidth) { Name = column.ColumnName, HeaderText = column.HeaderText ?? string.Empty };

                                // The header image is loaded only when a non-blank image name is
                                // given.
                                if (!string.IsNullOrWhiteSpace(column.Image))
                                {
                                    c.Image = Utils.GetImage(column.Image);
                                }

                                gridView.Columns.Add(c);
                                gridView.Columns[iCol].Width = column.Width;
                                gridView.Columns[iCol].MinimumWidth = column.MinimumWidth;

                                if (column.SortMode.HasValue)
                                {
                                    gridView.Columns[iCol].SortMode = column.SortMode.Value;
                                }

                                if (column.ValueType != null)
                                {
                                    gridView.Columns[iCol].ValueType = column.ValueType;
                                }

                                if (column.Visible.HasValue)
                                {
                                    gridView.Columns[iCol].Visible = column.Visible.Value;
                                }

                                if (column.ReadOnly.HasValue)
                                {
                                    gridView.Columns[iCol].ReadOnly = column.ReadOnly.Value;
                                }

                                if (column.Frozen.HasValue)
                                {
                                    gridView.Columns[iCol].Frozen = column.Frozen.Value;
                                }

                                if (column.DefaultColumnStyle.HasValue)
                                {
                                    gridView.Columns[iCol].DefaultCellStyle = styleData[column.DefaultColumnStyle.Value.ToString()];
                                }
                            }

                            
                        }

                        // Rows are created off-grid and added in a single AddRange, rather than
                        // added one at a time.
                        List<DataGridViewRow> tempRows = new List<DataGridViewRow>();

                        for (int iRow = 0; iRow < gridData.Rows.Count; iRow++)
                        {
                            DataGridViewRow r = new DataGridViewRow();
                            // CreateCells gives each row one cell per column, using each column's
                            // cell template, so text columns get spanning text cells and image
                            // columns get spanning image cells.
                            r.CreateCells(gridView);
                            tempRows.Add(r);
                        }
                        gridView.Rows.AddRange(tempRows.ToArray());
                    }
                    // The model's rows map to grid rows by position, not by RowIndex.
                    for (int iRow = 0; iRow < gridData.Rows.Count; iRow++)
                    {
                        var row = gridData.Rows[iRow];
                        DataGridViewRow gridRow = gridView.Rows[iRow];
                        // Hidden rows are collapsed to zero height, and AutoResize is switched off
                        // on the model so the auto-resize at the end of this row does not give the
                        // row back its height.
                        if (row.Hidden == true)
                        {
                            gridRow.Visible = false;
                            gridRow.Height = 0;
                            row.AutoResize = false;
                        }
                        if (!string.IsNullOrEmpty(row.DefaultRowStyle))
                        {
                            // Row styles are keyed by the string in DefaultRowStyle, with no
                            // ToString conversion as used for cell styles.
                            gridRow.DefaultCellStyle = styleData[row.DefaultRowStyle];
                        }

                        // Skin Related Color Settings (Default Values)
                        if(GraphicsHelpers.GetSkinID() == 1)
                        {
                            gridRow.DefaultCellStyle.BackColor = Color.LightGray;
                        }

                        if (row.ReadOnly.HasValue)
                        {
                            gridRow.ReadOnly = row.ReadOnly.Value;
                        }

                        if (row.Frozen.HasValue)
                        {
                            gridRow.Frozen = row.Frozen.Value;
                        }

                        // The model row is kept in the row's Tag so that handlers can get back
                        // from a grid row to its source data.
                        gridRow.Tag = row;

                        // Add cell values to the grid
                        for (var j = 0; j < row.Cells.Count; j++)
                        {
                            var cell = row.Cells[j];
                            // j is the cell's position in row.Cells, recorded next to its row and
                            // column for the skin pass.
                            register.AddCell(iRow, cell.ColumnIndex, j);

                            // Cells are addressed by ColumnIndex; a cell whose index is past the
                            // last column throws here.
                            DataGridViewCell gridCell = gridRow.Cells[cell.ColumnIndex];

                            // Skin Related Color Settings (Default Values)
                            if (GraphicsHelpers.GetSkinID() == 1)
                            {
                                gridCell.Style.BackColor = SystemColors.ControlLightLight;
                            }
                            if (gridCell.GetType().IsAssignableFrom(typeof(DataGridViewImageCell)))
                            {
                                gridCell.Style.BackColor = Color.White;
                            }

                            
                            
                            
                            // Indicator text is cleared first, so a reused cell does not keep text
                            // from an earlier draw when the new data has none.
                            if (gridCell is DataGridViewIndicatorCell indicatorCell)
                            {
                                indicatorCell.IndicatorText = null;
                            }
                            // The cell kind is chosen in priority order: a value group gives a
                            // combo box, then DateTime gives a calendar cell, bool gives a
                            // checkbox, and otherwise indicator text is applied to the existing
                            // cell when present.
                            if (!string.IsNullOrEmpty(cell.ValueGroup))
                            {
                                var comboBoxCell = new DataGridViewComboBoxCell();
                                // The combo list binds NameValue items: Name is shown and Value is
                                // stored, so a cell value must match an item's Value to display.
                                var cellValues = GetValueArray(gridData.CellValueGroups[cell.ValueGroup]);

                                comboBoxCell.DisplayMember = nameof(NameValue.Name);
                                comboBoxCell.ValueMember = nameof(NameValue.Value);
                                comboBoxCell.DataSource = cellValues;
                                comboBoxCell.FlatStyle = FlatStyle.Flat;    // Skin Related
                                comboBoxCell.Style.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;    // Skin Related
                                // The new cell replaces the existing one at this column, so any
                                // earlier setting on the old gridCell is lost.
                                gridRow.Cells[cell.ColumnIndex] = comboBoxCell;
                                // This has to run after the cell is placed in the row, because it
                                // reaches the grid through comboBoxCell.DataGridView.
                                comboBoxCell.RegisterComboBoxEvents();
                                // gridCell is read again so that every later style, value and tag
                                // setting goes to the replacement cell.
                                gridCell = gridRow.Cells[cell.ColumnIndex];
                            }
                            else if (cell.ValueType == typeof(DateTime))
                            {
                                var calendarCell = new DataGridViewCalendarCell();
                                gridRow.Cells[cell.ColumnIndex] = calendarCell;
                                gridCell = gridRow.Cells[cell.ColumnIndex];
                            }
                            else if (cell.ValueType == typeof(bool))
                            {
                                var booleanCell = new DataGridViewCheckBoxCell();
                                gridRow.Cells[cell.ColumnIndex] = booleanCell;
                                gridCell = gridRow.Cells[cell.ColumnIndex];
                            }
                            else if (!string.IsNullOrWhiteSpace(cell.IndicatorText))
                            {
                                // Indicator settings apply only when the cell really is a
                                // DataGridViewIndicatorCell; the colours are optional and keep
                                // their current values when not set.
                                if (gridRow.Cells[cell.ColumnIndex] is DataGridViewIndicatorCell cellIndicatorCell)
                                {
                                    cellIndicatorCell.IndicatorText = cell.IndicatorText;

                                    if (cell.IndicatorColour.HasValue)
                                    {
                                        cellIndicatorCell.IndicatorColour = cell.IndicatorColour.Value;
                                    }

                                    if (cell.IndicatorTextColour.HasValue)
                                    {
                                        cellIndicatorCell.IndicatorTextColour = cell.IndicatorTextColour.Value;
                                    }
                                }
                            }
                            else
                            {
                                // Skin Related Color Settings (Default Value)
                                if(GraphicsHelpers.GetSkinID() == 1)
                                {
                                    gridCell.Style.BackColor = Color.Green;
                                }
                                
                            }

                            // A cell style replaces the whole Style. For cells without one, the
                            // skin-1 path sets a white background instead.
                            if (cell.Style.HasValue)
                            {
                                gridCell.Style = styleData[cell.Style.Value.ToString()];

                                // Cells using the style named "T" always get a LightSeaGreen
                                // background, plus white text when GetSkinID returns 1.
                                if(cell.Style.Value.ToString() == "T")
                                {
                                    gridCell.Style.BackColor = Color.LightSeaGreen;
                                    if (GraphicsHelpers.GetSkinID() == 1)
                                    {
                                        gridCell.Style.ForeColor = Color.White;
                                    }
                                }

                                if (cell.ReadOnly == false && GraphicsHelpers.GetSkinID() == 1)
                                {
                                    // When the skin ID is 1, an editable cell with a bold style
                                    // font gets a 9pt Helvetica font with the same font style and
                                    // a ControlLight background; non-bold fonts are left as they
                                    // are.
                                    Font f = new Font("Helvetica", 9, gridCell.Style.Font.Style);
                                    if (gridCell.Style.Font.Bold)
                                    {
                                        
                                        gridCell.Style.BackColor = SystemColors.ControlLight;
                                        gridCell.Style.Font = f;
                                    }
                                }
                            }
                            else
                            {
                                // Skin Related
                                if (GraphicsHelpers.GetSkinID() == 1)
                                {
                                    gridCell.Style.BackColor = Color.White;
                                }
                                
                            }

                            if (!string.IsNullOrWhiteSpace(cell.IndicatorText))
                            {
                                if (gridRow.Cells[cell.ColumnIndex] is DataGridViewIndicatorCell cellIndicatorCell)
                                {
                                    // The left padding is raised to at least 11 and the other
                                    // sides are kept, so left 4 becomes 11 and left 15 stays 15.
                                    Padding p = cellIndicatorCell.Style.Padding;

                                    if (p.Left < 11)
                                    {
                                        p = new Padding(11, p.Top, p.Right, p.Bottom);
                                    }

                                    cellIndicatorCell.Style.Padding = p;
                                }
                            }

                            if (cell.ValueType != null)
                            {
                                gridCell.ValueType = cell.ValueType;
                            }

                            // This replaces any previous tooltip. The value handling below may
                            // then append "Full value" and calculation-issue text to it.
                            gridCell.ToolTipText = cell.ToolTipText;

                            if (cell.ReadOnly.HasValue)
                            {
                                gridCell.ReadOnly = cell.ReadOnly.Value;
                            }

                            if (cell.ReadOnly.HasValue && gridCell.ReadOnly != cell.ReadOnly.Value)
                            {
                                gridCell.ReadOnly = cell.ReadOnly.Value;
                            }


                            // The column definition is looked up by the cell's ColumnIndex, so it
                            // must index gridData.Columns by the same positions used to build the
                            // grid columns.
                            var colDef = gridData.Columns[cell.ColumnIndex];

                            // An empty value clears the cell unless the cell has a calculation
                            // error; in that case it falls through so the error text "-" can be
                            // shown.
                            if (string.IsNullOrEmpty(cell.Value) && !cell.HasCalculationError())
                            {
                                gridCell.Value = null;
                            }
                            else if (colDef.ColumnType == Column.ColumnTypes.TEXT)
                            {
                                // Issues come from the LocalData that processCell produced in
                                // ParseGridXML.
                                IEnumerable<CalculationIssue> calcIssues = cell.GetCalculationIssues();
                                if (gridCell.ValueType == typeof(decimal))
                                {
                                    decimal num;
                                    // The value is tried in the invariant culture first and then
                                    // in the current culture. For example, "1,5" fails the
                                    // invariant parse because Float does not allow thousands
                                    // separators, but parses as 1.5 in a culture that uses a comma
                                    // as decimal separator. If both fail, num is 0.
                                    if (!decimal.TryParse(cell.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out num))
                                    {
                                        decimal.TryParse(cell.Value, NumberStyles.Float, CultureInfo.CurrentCulture, out num);
                                    }

                                    // Exponent notation is used only for values strictly between 0
                                    // and 1 with more than four stored decimal places, a format
                                    // without "%", and useExponentNotation set. For example,
                                    // 0.123456 has scale 6 and displays as 1.2346e-01.
                                    if (num > 0 && num < 1 && GetDecimalCount(num) > 4 && !(gridCell.Style.Format.Contains("%")) & useExponentNotation)
                                    {
                                        // The cell's current style is cloned and then changed, so
                                        // the style object taken from styleData keeps its original
                                        // format.
                                        DataGridViewCellStyle newCellStyle = gridCell.Style.Clone();
                                        newCellStyle.Format = "#,0.00##e00;(#,0.00##e00)";
                                        gridCell.Style = newCellStyle;
                                    }

                                    gridCell.Value = num;

                                    if (!cell.HasCalculationError())
                                    {
                                        // The unformatted number is appended to the tooltip, with
                                        // a blank line between it and any existing tooltip text.
                                        gridCell.ToolTipText += $"{(!string.IsNullOrWhiteSpace(gridCell.ToolTipText) ? Environment.NewLine + Environment.NewLine : string.Empty)}Full value: {num}";
                                    }
                                }
                                else
                                {
                                    gridCell.Value = cell.Value;
                                }

                                if (calcIssues.Any())
                                {
                                    // A calculation error replaces the shown value with "-" and
                                    // makes the cell read-only, which overrides the ReadOnly value
                                    // set above.
                                    if (cell.HasCalculationError())
                                    {
                                        gridCell.Value = "-";
                                        gridCell.ReadOnly = true;
                                    }

                                    // One Error issue is enough to label the indicator "Error" in
                                    // red; if there are only non-error issues, it shows "Warning"
                                    // in yellow.
                                    if (gridCell is DataGridViewIndicatorCell issueIndicatorCell)
                                    {
                                        if (calcIssues.Any(x => x.Severity == CalculationIssueSeverity.Error.ToString()))
                                        {
                                            issueIndicatorCell.IndicatorText = "Error";
                                            issueIndicatorCell.IndicatorTextColour = Color.Red;
                                        }
                                        else
                                        {
                                            issueIndicatorCell.IndicatorText = "Warning";
                                            issueIndicatorCell.IndicatorTextColour = Color.Yellow;
                                        }
                                    }

                                    // Each issue becomes a "Severity - Message" line under a
                                    // "Calculation Issues:" heading in the tooltip.
                                    string issueMessages = string.Join(Environment.NewLine, calcIssues.Select(x => x.Severity + " - " + x.Message));
                                    gridCell.ToolTipText += $"{(!string.IsNullOrWhiteSpace(gridCell.ToolTipText) ? Environment.NewLine + Environment.NewLine : string.Empty)}Calculation Issues:{Environment.NewLine}" + issueMessages;
                                }
                            }
                            else if (colDef.ColumnType == Column.ColumnTypes.IMAGE && !string.IsNullOrWhiteSpace(cell.Value))
                            {
                                // Image-column values that start with "Text:" are stored as the
                                // whole string, prefix included, rather than loaded as an image.
                                if (cell.Value.StartsWith("Text:"))
                                {
                                    gridCell.Value = cell.Value;
                                }
                                else
                                {
                                    Bitmap bitmap = Utils.GetImage(cell.Value);
                                    // A missing image leaves only this cell's value unset; the
                                    // remaining cells and rows are still drawn.
                                    if (bitmap != null)
                                    {
                                        // The image name is kept in the bitmap's Tag so that code
                                        // reading the cell value can tell which image it holds.
                                        bitmap.Tag = cell.Value;
                                        gridCell.Value = bitmap;
                                    }
                                }
                            }

                            // Every cell gets a CellTag that holds the model cell. TagType must
                            // parse as a CellType, and an empty TagType gives CellType.NONE with
                            // no ItemID.
                            if (!string.IsNullOrEmpty(cell.TagType))
                            {
                                var cellTag = new CellTag
                                {
                                    CellType = MiscUtils.ParseAsEnum<CellType>(cell.TagType),
                                    ItemID = cell.TagValue,
                                    Cell = cell
                                };
                                gridCell.Tag = cellTag;
                            }
                            else
                            {
                                var cellTag = new CellTag
                                {
                                    CellType = CellType.NONE,
                                    Cell = cell
                                };
                                gridCell.Tag = cellTag;
                            }


                            // Do cell merges
                            if (cell.SpanColumns.HasValue)
                            {
                                (gridRow.Cells[cell.ColumnIndex] as ISpanningCell).SpanColumns = cell.SpanColumns.Value;
                            }
                        }

                        // Auto-resizing runs per row after all its cells are filled, so it
                        // measures the final content. Hidden rows skip it because AutoResize was
                        // cleared above.
                        if (row.AutoResize.HasValue && row.AutoResize.Value)
                        {
                            gridView.AutoResizeRow(gridRow.Index);
                        }
                    }

                    // Columns are sized once, after every row is filled.
                    gridView.AutoResizeColumns();
                }
                finally
                {
                    // The grid-wide look is applied in finally, so it is in place even if filling
                    // the cells failed.
                    if (GraphicsHelpers.GetSkinID() == 1)
                    {
                        gridView.GridColor = Color.LightGray;
                        gridView.BackgroundColor = Color.LightGray;
                        gridView.CellBorderStyle = DataGridViewCellBorderStyle.None;
                        gridView.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
                        gridView.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
                        // The skin pass uses the cell positions recorded in register during the
                        // loop above.
                        GraphicsHelpers.SkinCalulation(register, gridView);
                        GraphicsHelpers.AddFunctionsCells(gridView);
                    }
                    else
                    {
                        gridView.GridColor = SystemColors.ControlDark;
                        gridView.CellBorderStyle = DataGridViewCellBorderStyle.Single;
                        gridView.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
                        gridView.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
                    }
                    // Layout and redraw are resumed only after all styling, so the grid is
                    // repainted once.
                    gridView.ResumeLayout();
                    gridView.EndRedraw();
                    // The selection is restored only if both indices fit the new grid; for
                    // example, row 12 is not restored when the grid now has 10 rows.
                    if (colIndex < gridView.Columns.Count && rowIndex < gridView.Rows.Count)
                    {
                        gridView.CurrentCell = gridView.Rows[rowIndex].Cells[colIndex];
                    }

                    // The scroll position is restored only when that row still exists and is not
                    // frozen.
                    if (firstDisplayedRowIndex >= 0 && firstDisplayedRowIndex < gridView.RowCount && !gridView.Rows[firstDisplayedRowIndex].Frozen)
                    {
                        gridView.FirstDisplayedScrollingRowIndex = firstDisplayedRowIndex;
                    }
                }
            }
        }

        private static void GridViewOnCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            using (logger.TraceScope(sender, e))
            {
                if (e.Value == null)
                    return;

                var type = e.Value;

                if (type is decimal)
                {

                }
                else if (type is double)
                {

                }
            }
        }

        /// <summary>
        /// Sets the control's non-public DoubleBuffered property through reflection. GetType
        /// returns the runtime type, so derived grid classes find the property inherited from
        /// Control.
        /// </summary>
        public static void DoubleBuffered(this DataGridView dgv, bool setting)
        {
            using (logger.TraceScope(dgv, setting))
            {
                Type dgvType = dgv.GetType();

                // If the property cannot be found, pi is null and the next line throws.
                PropertyInfo pi = dgvType.GetProperty("DoubleBuffered", BindingFlags.Instance | BindingFlags.NonPublic);
                pi.SetValue(dgv, setting, null);
            }
        }

        /// <summary>
        /// Reads the issue list that processCell stored under "CalculationIssues" in LocalData; a
        /// cell without that key gives an empty list.
        /// </summary>
        public static IEnumerable<CalculationIssue> GetCalculationIssues(this Cell cell)
        {
            using (logger.TraceScope(cell))
            {
                // Because of the "as" cast, a stored value that is not a List<CalculationIssue>
                // comes back as null.
                return cell.LocalData.ContainsKey("CalculationIssues")
                        ? cell.LocalData["CalculationIssues"] as List<CalculationIssue>
                        : new List<CalculationIssue>();
            }
        }

        /// <summary>
        /// Severity is compared as text against the name of CalculationIssueSeverity.Error, so only
        /// issues whose Severity string equals that name count as errors.
        /// </summary>
        public static bool HasCalculationError(this Cell cell)
        {
            using (logger.TraceScope(cell))
            {
                // Any Error issue makes this true; warnings alone leave it false.
                return cell.GetCalculationIssues().Any(x => x.Severity == CalculationIssueSeverity.Error.ToString());
            }
        }

        /// <summary>
        /// The handlers are static and subscribed on the whole grid; removing before adding keeps
        /// exactly one subscription even though this runs for every combo cell on every draw.
        /// </summary>
        private static void RegisterComboBoxEvents(this DataGridViewComboBoxCell comboBoxCell)
        {
            using (logger.TraceScope(comboBoxCell))
            {
                // This handler attaches the selection-change handler to each combo editor as it is
                // shown.
                comboBoxCell.DataGridView.EditingControlShowing -= DataGridViewOnEditingControlShowing;
                comboBoxCell.DataGridView.EditingControlShowing += DataGridViewOnEditingControlShowing;
                comboBoxCell.DataGridView.CurrentCellDirtyStateChanged -= DataGridViewOnCurrentCellDirtyStateChanged;
                comboBoxCell.DataGridView.CurrentCellDirtyStateChanged += DataGridViewOnCurrentCellDirtyStateChanged;
            }
        }

        /// <summary>
        /// Commits combo and checkbox edits as soon as the cell becomes dirty, so the new value is
        /// stored without leaving the cell.
        /// </summary>
        private static void DataGridViewOnCurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            using (logger.TraceScope(sender, e))
            {
                if (sender is DataGridView dataGridView && dataGridView.CurrentCell != null)
                {
                    // Other cell types are left to the grid's normal commit on leaving the cell.
                    if (dataGridView.CurrentCell is DataGridViewComboBoxCell ||
                        dataGridView.CurrentCell is DataGridViewCheckBoxCell)
                    {
                        // https://stackoverflow.com/questions/7648193/formatting-the-datagridview-combobox-selection
                        dataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
                        dataGridView.EndEdit();
                        // Re-select the current cell to refresh the displayed value.
                        var currentCell = dataGridView.CurrentCell;
                        dataGridView.CurrentCell = null;
                        dataGridView.CurrentCell = currentCell;

                    }
                }
            }
        }

        /// <summary>
        /// The grid reuses its editing control between cells, so the handler is removed before it
        /// is added to avoid stacking duplicate subscriptions.
        /// </summary>
        private static void DataGridViewOnEditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            using (logger.TraceScope(sender, e))
            {
                if (e.Control is ComboBox comboBox)
                {
                    comboBox.SelectedIndexChanged -= ComboOnSelectedIndexChanged;
                    comboBox.SelectedIndexChanged += ComboOnSelectedIndexChanged;
                }
            }
         }

        /// <summary>
        /// Ends the edit as soon as a combo selection changes. Together with the dirty-state
        /// handler, this makes a pick take effect at once.
        /// </summary>
        private static void ComboOnSelectedIndexChanged(object sender, EventArgs e)
        {
            using (logger.TraceScope(sender, e))
            {
                (sender as DataGridViewComboBoxEditingControl).EditingControlDataGridView.EndEdit();
            }
        }

        private static string RoundAndStringify(this decimal value, int decimalPlaces = 2)
        {
            using (logger.TraceScope(value, decimalPlaces))
            {
                if (value > 0 && value < 1 && GetDecimalCount(value) >= 4)
                {
                    return value.ToString("0.0E00");
                }
                else
                {
                    var rounded = Math.Round(value, decimalPlaces);
                    if (rounded != 0)
                    {
                        return rounded.ToString();
                    }
                    else
                    {
                        // If a really small number rounds to zero then double round it eg. 0.000001 -> 0.00000 -> 0
                        decimal doubleRounded = Math.Round(rounded);
                        return doubleRounded.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the decimal's scale, meaning the count of stored digits after the point.
        /// Trailing zeros count, so 0.12345m gives 5 and 0.50m gives 2.
        /// </summary>
        private static int GetDecimalCount(decimal value)
        {
            using (logger.TraceScope(value))
            {
                // Element 3 of decimal.GetBits holds the scale in bits 16 to 23, and that is byte
                // 2 of its little-endian bytes.
                return BitConverter.GetBytes(decimal.GetBits(value)[3])[2];
            }
        }

        /// <summary>
        /// Builds TextRenderer flags for a cell's alignment and wrap mode. In right-to-left
        /// layouts, Left and Right are swapped, and the RightToLeft flag is added.
        /// </summary>
        public static TextFormatFlags ComputeTextFormatFlagsForCellStyleAlignment(bool rightToLeft, DataGridViewContentAlignment alignment, DataGridViewTriState wrapMode)
        {
            using (logger.TraceScope(rightToLeft, alignment, wrapMode))
            {
                TextFormatFlags calcedFlags;
                // Left is the zero value of TextFormatFlags, so "left" cases add nothing unless
                // rightToLeft turns them into Right. For example, MiddleLeft with rightToLeft
                // gives VerticalCenter plus Right.
                switch (alignment)
                {
                    case DataGridViewContentAlignment.TopLeft:
                        calcedFlags = TextFormatFlags.Default;
                        calcedFlags |= (rightToLeft ? TextFormatFlags.Right : 0);
                        break;
                    case DataGridViewContentAlignment.TopCenter:
                        calcedFlags = TextFormatFlags.HorizontalCenter;
                        break;
                    case DataGridViewContentAlignment.TopRight:
                        calcedFlags = TextFormatFlags.Default;
                        calcedFlags |= (rightToLeft ? TextFormatFlags.Left : TextFormatFlags.Right);
                        break;
                    case DataGridViewContentAlignment.MiddleLeft:
                        calcedFlags = TextFormatFlags.VerticalCenter;
                        calcedFlags |= (rightToLeft ? TextFormatFlags.Right : 0);
                        break;
                    case DataGridViewContentAlignment.MiddleCenter:
                        calcedFlags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
                        break;
                    case DataGridViewContentAlignment.MiddleRight:
                        calcedFlags = TextFormatFlags.VerticalCenter;
                        calcedFlags |= (rightToLeft ? TextFormatFlags.Left : TextFormatFlags.Right);
                        break;
                    case DataGridViewContentAlignment.BottomLeft:
                        calcedFlags = TextFormatFlags.Bottom;
                        calcedFlags |= (rightToLeft ? TextFormatFlags.Right : 0);
                        break;
                    case DataGridViewContentAlignment.BottomCenter:
                        calcedFlags = TextFormatFlags.Bottom | TextFormatFlags.HorizontalCenter;
                        break;
                    case DataGridViewContentAlignment.BottomRight:
                        calcedFlags = TextFormatFlags.Bottom;
                        calcedFlags |= (rightToLeft ? TextFormatFlags.Left : TextFormatFlags.Right);
                        break;
                    // NotSet and any other value are centred both ways.
                    default:
                        calcedFlags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
                        break;
                }
                // Only wrapMode False gives SingleLine; True and NotSet both wrap. NoPrefix keeps
                // "&" as literal text, and PreserveGraphicsClipping keeps the caller's clip
                // region. MiddleRight with wrapping, left to right, gives VerticalCenter, Right,
                // WordBreak, PreserveGraphicsClipping and NoPrefix.
                TextFormatFlags formatFlags = calcedFlags
                                              | (wrapMode == DataGridViewTriState.False
                                                  ? TextFormatFlags.SingleLine
                                                  : TextFormatFlags.WordBreak)
                                              | TextFormatFlags.PreserveGraphicsClipping
                                              | TextFormatFlags.NoPrefix;
                // The RightToLeft flag is added on top of the swapped horizontal flags chosen in
                // the switch.
                if (rightToLeft)
                {
                    formatFlags |= TextFormatFlags.RightToLeft;
                }
                return formatFlags;
            }
        }
    }
}
