/*
 * Reads a grid description from XML into a Grid model and a map of named cell styles, then draws
 * that model either on a DevExpress spreadsheet worksheet or on a custom DataGridView.
 * ParseGridXml returns the grid together with a style-name-to-DataGridViewCellStyle dictionary.
 * Both DrawGrid overloads look styles up in that dictionary by name, so the pair must come from
 * the same parse. The DataGridView path also swaps in combo box, calendar and check box cells, and
 * attaches shared combo and dirty-state handlers. It turns calculation issues held in each cell's
 * LocalData into displayed values, indicators and tooltips. The remaining helpers read those
 * issues, count decimal places and build text drawing flags for an alignment.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using DevExpress.Spreadsheet;
using DevExpress.XtraSpreadsheet;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Logic.CarbonX;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Utilities.Extensions;
using RenveFen.Utilities.Xml;
using Cell = RenveFen.Data.Grid.Cell;
using CellValue = RenveFen.Data.Grid.CellValue;
using Color = System.Drawing.Color;
using Column = RenveFen.Data.Grid.Column;
using Font = System.Drawing.Font;
using Row = RenveFen.Data.Grid.Row;
using CalculationIssue = RenveFen.Data.CalculationIssue; // XmlDataControl stores RenveFen.Data issues in LocalData

namespace RenveFen.Client.Helpers.GridView
{
    public static class GridViewHelper

    {
        #region Delegates

        /// <summary>
        /// Called once for each parsed column with its ColumnIndex and the column's "d" child node,
        /// which is null when the column has no such node; the returned dictionary becomes the
        /// column's LocalData.
        /// </summary>
        public delegate Dictionary<string, object> ProcessColumnDelegate(int columnIndex, XPathNavigator data);

        /// <summary>
        /// Called once for each parsed row with its RowIndex and the row's "d" child node, or null
        /// if there is none; the result is stored as the row's LocalData and is not otherwise
        /// inspected during parsing.
        /// </summary>
        public delegate Dictionary<string, object> ProcessRowDelegate(int rowIndex, XPathNavigator data);

        /// <summary>
        /// Called once for each cell with the owning row's RowIndex, the cell's ColumnIndex and the
        /// cell's "d" node, which may be null. Its result becomes the cell's LocalData.
        /// GetCalculationIssues later reads that dictionary's "CalculationIssues" entry, so this
        /// delegate is where calculation issues enter the drawing code.
        /// </summary>
        public delegate Dictionary<string, object> ProcessCellDelegate(
            int rowIndex,
            int columnIndex,
            XPathNavigator data);

        #endregion

        public static Color BorderColor = SystemColors.ControlDark;

        [SuppressMessage("ReSharper", "NotAccessedField.Local")]
        private static readonly LoggerAdapter
            log = LogManagerAdapter.GetLogger(typeof(GridViewHelper)); // Method entry/exit and data tracing

        /// <summary>
        /// Non-generic entry point that parses into a plain Grid; the XML walk is the same as in
        /// the generic overload.
        /// </summary>
        public static (Grid gridData, Dictionary<string, DataGridViewCellStyle> styleData) ParseGridXml(
            XPathNavigator root,
            ProcessRowDelegate processRow,
            ProcessColumnDelegate processColumn,
            ProcessCellDelegate processCell,
            string xpathPrefix = "/u")
        {
            return ParseGridXml<Grid>(root, processRow, processColumn, processCell, xpathPrefix);
        }

        /// <summary>
        /// Builds the grid model in a fixed order: grid attributes and print data, then styles,
        /// value groups, income categories, columns, and finally rows with their cells. Each list
        /// is sorted after it is filled, so callers see the order given by the item types'
        /// comparison and not document order. The three delegates run during the walk, once per
        /// column, row and cell, with a "d" child node or null. The returned style dictionary is
        /// keyed by style Name. If two styles share a name, the later one replaces the earlier in
        /// the dictionary, although both stay in grid.Styles.
        /// </summary>
        public static (T gridData, Dictionary<string, DataGridViewCellStyle> styleData) ParseGridXml<T>(
            XPathNavigator root,
            ProcessRowDelegate processRow,
            ProcessColumnDelegate processColumn,
            ProcessCellDelegate processCell,
            string xpathPrefix = "/u")
            where T : Grid, new()
        {
            // The grid's own attributes are read relative to xpathPrefix. gridPath is then the
            // grid element itself, and every later selection is relative to it.
            var grid = root.ParseAndCreateFromXML<T>(xpathPrefix);
            var gridPath = root.SelectSingleNode(XmlHelpers.GenerateNormalisedXPathSelect(xpathPrefix,
                grid.XmlElementName));
            grid.PrintData = gridPath.ParseAndCreateFromXML<PrintData>();

            var style = new RenveFenStyle();
            var styleData = new Dictionary<string, DataGridViewCellStyle>();
            grid.Styles = new RenveFenStyleList();
            // The freshly constructed style is used only to obtain its XmlElementName for the path
            // "sl/<element>"; each loop pass replaces it with the parsed instance.
            foreach (XPathNavigator styleNode in gridPath.Select("sl/" + style.XmlElementName))
            {
                style = styleNode.CreateFromXML<RenveFenStyle>();
                grid.Styles.Add(style);
                // Converting to a DataGridViewCellStyle here means DrawGrid can assign ready-made
                // style objects. Later lookups use cell.Style.ToString(), so names must match that
                // string form, or the dictionary indexer throws KeyNotFoundException.
                styleData[style.Name] = style.CreateDataGridViewCellStyle();
            }

            grid.Styles.Sort();

            var valueGroup = new CellValueGroup();
            grid.CellValueGroups = new CellValueGroupList();
            foreach (XPathNavigator valueGroupNode in gridPath.Select("cvgl/" + valueGroup.XmlElementName))
            {
                valueGroup = valueGroupNode.CreateFromXML<CellValueGroup>();
                // Each value group's entries are parsed from its own node and sorted, so combo
                // boxes built from the group list the entries in sorted order.
                valueGroup.ValueList = valueGroupNode.ParseAndCreateListFromXML<CellValue>();
                valueGroup.ValueList.Sort();
                grid.CellValueGroups.Add(valueGroup);
            }

            grid.CellValueGroups.Sort();

            var companyIncomeCategory = new CompanyIncomeCategory();
            // Income categories are always read from the fixed path /u/d, not from under
            // xpathPrefix or gridPath. That node must exist, because Select is called directly on
            // the result of SelectSingleNode.
            var cicl = root.SelectSingleNode("/u/d").Select("cicl/" + companyIncomeCategory.XmlElementName);
            var cicList = new List<CompanyIncomeCategory>();
            foreach (XPathNavigator cicNode in cicl)
            {
                companyIncomeCategory = cicNode.CreateFromXML<CompanyIncomeCategory>();
                cicList.Add(companyIncomeCategory);
            }

            grid.IncomeCategories = cicList;

            var column = new Column();
            grid.Columns = new ColumnList();
            foreach (XPathNavigator columnNode in gridPath.Select("cl/" + column.XmlElementName))
            {
                column = columnNode.CreateFromXML<Column>();
                var columnData = columnNode.SelectSingleNode("d");
                // Data keeps the raw outer XML of the "d" node, or an empty string when absent.
                // The navigator itself, possibly null, is what processColumn receives.
                column.Data = (columnData != null) ? columnData.OuterXml : string.Empty;
                column.LocalData = processColumn(column.ColumnIndex, columnData);
                grid.Columns.Add(column);
            }

            grid.Columns.Sort();

            var row = new Row();
            var rowList = new RowList();
            // Rows carry their cells inside "cl" under each row element, the same relative path
            // name the grid uses for its column list, so the two are told apart only by the node
            // they are selected from.
            foreach (XPathNavigator rowNode in gridPath.Select("rl/" + row.XmlElementName))
            {
                row = rowNode.CreateFromXML<Row>();
                var rowData = rowNode.SelectSingleNode("d");
                row.Data = (rowData != null) ? rowData.OuterXml : string.Empty;
                row.LocalData = processRow(row.RowIndex, rowData);
                var cell = new Cell();
                row.Cells = new CellList();
                foreach (XPathNavigator cellNode in rowNode.Select("cl/" + cell.XmlElementName))
                {
                    cell = cellNode.CreateFromXML<Cell>();
                    var cellData = cellNode.SelectSingleNode("d");
                    cell.Data = (cellData != null) ? cellData.OuterXml : string.Empty;
                    // The cell callback gets the row's index from the enclosing row, because the
                    // cell element carries only its ColumnIndex.
                    cell.LocalData = processCell(row.RowIndex, cell.ColumnIndex, cellData);
                    row.Cells.Add(cell);
                }

                // Cells are sorted within each row before the row is added. The drawing code walks
                // row.Cells by position but places each cell by its own ColumnIndex, so gaps in a
                // row are allowed.
                row.Cells.Sort();
                rowList.Add(row);
            }

            rowList.Sort();
            grid.Rows = rowList;

            return (grid, styleData);
        }

        /// <summary>
        /// Renders the parsed grid onto the active worksheet inside a BeginUpdate/EndUpdate pair,
        /// so the control repaints once at the end. Column widths and rows are taken by position in
        /// the sorted lists, and cells are placed by their ColumnIndex. The worksheet is protected
        /// at the end, which makes the per-cell Locked flags take effect.
        /// </summary>
        public static void DrawGrid(SpreadsheetControl spreadsheetControl, Grid gridData,
            Dictionary<string, DataGridViewCellStyle> styleData)
        {
            spreadsheetControl.BeginUpdate();

            var worksheet = spreadsheetControl.Document.Worksheets.ActiveWorksheet;

            // Builds name/value pairs for a value group. Value falls back to DisplayValue when
            // ActualValue is null or empty; for example DisplayValue "Yes" with an empty
            // ActualValue gives Name "Yes", Value "Yes".
            NameValue[] GetValueArray(CellValueGroup valueGroup)
            {
                return valueGroup.ValueList
                    .Select(cv => new NameValue
                    {
                        Name = cv.DisplayValue,
                        Value = string.IsNullOrEmpty(cv.ActualValue) ? cv.DisplayValue : cv.ActualValue
                    })
                    .ToArray();
            }

            // Keeps only the horizontal part of a DataGridView alignment: each Left, Center or
            // Right variant maps to the matching spreadsheet value, and NotSet or any other value
            // falls to General.
            SpreadsheetHorizontalAlignment GetHorizontalAlignment(DataGridViewContentAlignment alignment)
            {
                switch (alignment)
                {
                    case DataGridViewContentAlignment.BottomLeft:
                    case DataGridViewContentAlignment.MiddleLeft:
                    case DataGridViewContentAlignment.TopLeft:
                        return SpreadsheetHorizontalAlignment.Left;
                    case DataGridViewContentAlignment.BottomCenter:
                    case DataGridViewContentAlignment.MiddleCenter:
                    case DataGridViewContentAlignment.TopCenter:
                        return SpreadsheetHorizontalAlignment.Center;
                    case DataGridViewContentAlignment.BottomRight:
                    case DataGridViewContentAlignment.MiddleRight:
                    case DataGridViewContentAlignment.TopRight:
                        return SpreadsheetHorizontalAlignment.Right;
                    default:
                        return SpreadsheetHorizontalAlignment.General;
                }
            }

            // Keeps only the vertical part of the alignment. Unknown values and NotSet fall back
            // to Center rather than General, so an unset style still centres text vertically.
            SpreadsheetVerticalAlignment GetVerticalAlignment(DataGridViewContentAlignment alignment)
            {
                switch (alignment)
                {
                    case DataGridViewContentAlignment.BottomLeft:
                    case DataGridViewContentAlignment.BottomCenter:
                    case DataGridViewContentAlignment.BottomRight:
                        return SpreadsheetVerticalAlignment.Bottom;
                    case DataGridViewContentAlignment.MiddleLeft:
                    case DataGridViewContentAlignment.MiddleCenter:
                    case DataGridViewContentAlignment.MiddleRight:
                        return SpreadsheetVerticalAlignment.Center;
                    case DataGridViewContentAlignment.TopLeft:
                    case DataGridViewContentAlignment.TopCenter:
                    case DataGridViewContentAlignment.TopRight:
                        return SpreadsheetVerticalAlignment.Top;
                    default:
                        return SpreadsheetVerticalAlignment.Center;
                }
            }

            for (var i = 0; i < gridData.Columns.Count; i++)
            {
                var column = gridData.Columns[i];
                // Widths are applied by list position i, so the first sorted column sizes
                // worksheet column 0 whatever its ColumnIndex is.
                worksheet.Columns[i].WidthInPixels = column.Width;
            }

            for (var i = 0; i < gridData.Rows.Count; i++)
            {
                var row = gridData.Rows[i];
                // Worksheet rows are addressed by position in the sorted row list, not by the
                // row's RowIndex.
                var spreadsheetRow = worksheet.Rows[i];
                for (var j = 0; j < row.Cells.Count; j++)
                {
                    var cell = row.Cells[j];
                    var spreadsheetCell = spreadsheetRow[cell.ColumnIndex];

                    if (!string.IsNullOrEmpty(cell.ValueGroup))
                    {
                        // Only the display names are offered in the worksheet combo box, joined
                        // with commas; ActualValue is not written to the sheet, and a display name
                        // that contains a comma would be split into two choices.
                        var v = GetValueArray(gridData.CellValueGroups[cell.ValueGroup]);
                        worksheet.CustomCellInplaceEditors.Add(spreadsheetCell,
                            CustomCellInplaceEditorType.ComboBox,
                            string.Join(",", v.Select(x => x.Name)));
                    }

                    if (cell.ReadOnly.HasValue)
                    {
                        // Locked only has an effect once the worksheet is protected, which happens
                        // after the loop.
                        spreadsheetCell.Protection.Locked = cell.ReadOnly.Value;
                    }

                    if (cell.Style.HasValue)
                    {
                        // The named style is copied field by field into worksheet formatting
                        // inside Begin/EndUpdateFormatting, so the formatting is applied to the
                        // cell in one update.
                        var style = styleData[cell.Style.Value.ToString()];
                        var formatting = spreadsheetCell.BeginUpdateFormatting();
                        formatting.Fill.BackgroundColor = style.BackColor;
                        formatting.Alignment.Horizontal = GetHorizontalAlignment(style.Alignment);
                        formatting.Alignment.Vertical = GetVerticalAlignment(style.Alignment);
                        formatting.Font.Bold = style.Font.Bold;
                        formatting.NumberFormat = style.Format;
                        // The font size written to the worksheet is two points larger than the
                        // style's. For example, a 9-point style is shown at 11 points.
                        formatting.Font.Size = style.Font.SizeInPoints + 2;

                        spreadsheetCell.EndUpdateFormatting(formatting);
                    }

                    if (cell.SpanColumns.HasValue)
                    {
                        // Merges from the cell's own column through ColumnIndex + SpanColumns on
                        // the same row. For example, a cell in column 3 with SpanColumns 2 merges
                        // columns 3 to 5.
                        worksheet.Range.FromLTRB(
                            spreadsheetCell.ColumnIndex,
                            spreadsheetCell.RowIndex,
                            spreadsheetCell.ColumnIndex + cell.SpanColumns.Value,
                            spreadsheetCell.RowIndex).Merge();
                    }

                    // The value is set after the formatting and merging, so it lands in the
                    // top-left cell of any merged range.
                    spreadsheetCell.SetValue(cell.Value);
                }
            }

            // Protection is added only when the sheet is not protected yet, so drawing again does
            // not re-protect it. The listed permissions are the only actions allowed beyond what
            // unlocked cells permit.
            if (!worksheet.IsProtected)
            {
                worksheet.Protect("SHEET_PROTECTION_PASSWORD",
                    WorksheetProtectionPermissions.EditObjects | WorksheetProtectionPermissions.EditScenarios);
            }

            spreadsheetControl.EndUpdate();
        }

        /// <summary>
        /// Fills or refreshes a RedrawingDataGridView from the grid model. When doRedraw is true,
        /// columns and rows are rebuilt. Otherwise the existing rows are reused, and the view must
        /// already have at least gridData.Rows.Count rows with matching columns. The current cell
        /// and the first visible row are saved first and restored in the finally block, together
        /// with skin-dependent borders, column autosizing and the end of the redraw.
        /// useExponentNotation switches small decimal values with more than four decimal places to
        /// a special number format.
        /// </summary>
        [SuppressMessage("ReSharper", "AccessToModifiedClosure")]
        public static void DrawGrid(RedrawingDataGridView gridView, Grid gridData,
            Dictionary<string, DataGridViewCellStyle> styleData, bool doRedraw, bool useExponentNotation = false)
        {
            // EditOnEnter opens the editor as soon as a cell becomes current, which is what lets
            // the combo box and check box handlers below commit on the first change.
            gridView.EditMode = DataGridViewEditMode.EditOnEnter;
            var currentRowIndex = 0;
            var currentColumnIndex = 0;
            var firstDisplayedRowIndex = gridView.FirstDisplayedScrollingRowIndex;

            // Records each drawn cell's row index, column index and position in the row's cell
            // list. The register is only consumed in the finally block, by the skin calculation.
            var cellCalcRegister = new GraphicsHelpers.CellHistoryRegister();
            if (gridView.CurrentCell != null)
            {
                currentRowIndex = gridView.CurrentCell.RowIndex;
                currentColumnIndex = gridView.CurrentCell.ColumnIndex;
            }

            try
            {
                // BeginRedraw and SuspendLayout are matched by EndRedraw and ResumeLayout in the
                // finally block, so an exception while filling still resumes painting.
                gridView.BeginRedraw();
                gridView.SuspendLayout();
                if (doRedraw)
                {
                    gridView.Rows.Clear();
                    gridView.Columns.Clear();
                    // Columns are added in list order and then addressed as gridView.Columns[i].
                    // This holds only while every earlier column was Text or Image, because other
                    // column types add nothing.
                    for (var i = 0; i < gridData.Columns.Count; i++)
                    {
                        var column = gridData.Columns[i];
                        if (column.ColumnType == Column.ColumnTypes.Text)
                        {
                            var c = new DataGridViewSpanningTextBoxColumn(column.BaseWidth)
                            {
                                Name = column.ColumnName,
                                HeaderText = column.HeaderText ?? string.Empty
                            };
                            gridView.Columns.Add(c);
                            // Width and MinimumWidth are set after the column joins the view,
                            // through the index just added; the optional properties below are
                            // copied only when the model provides a value.
                            gridView.Columns[i].Width = column.Width;
                            gridView.Columns[i].MinimumWidth = column.MinimumWidth;
                            if (column.SortMode != null)
                            {
                                gridView.Columns[i].SortMode = (DataGridViewColumnSortMode)column.SortMode;
                            }

                            if (column.ValueType != null)
                            {
                                gridView.Columns[i].ValueType = column.ValueType;
                            }

                            if (column.Visible.HasValue)
                            {
                                gridView.Columns[i].Visible = column.Visible.Value;
                            }

                            if (column.ReadOnly.HasValue)
                            {
                                gridView.Columns[i].ReadOnly = column.ReadOnly.Value;
                            }

                            if (column.Frozen.HasValue)
                            {
                                gridView.Columns[i].Frozen = column.Frozen.Value;
                            }

                            if (column.DefaultColumnStyle.HasValue)
                            {
                                // The style object from the dictionary is assigned itself, not a
                                // copy, so every column and cell that uses the same style name
                                // shares one DataGridViewCellStyle instance.
                                gridView.Columns[i].DefaultCellStyle =
                                    styleData[column.DefaultColumnStyle.Value.ToString()];
                            }
                        }
                        else if (column.ColumnType == Column.ColumnTypes.Image)
                        {
                            // Image columns mirror the text column setup, plus an optional
                            // header-level image loaded by name through Utils.GetImage.
                            var c = new DataGridViewSpanningImageColumn(column.BaseWidth)
                            {
                                Name = column.ColumnName,
                                HeaderText = column.HeaderText ?? string.Empty
                            };
                            if (!string.IsNullOrWhiteSpace(column.Image))
                            {
                                c.Image = Utils.GetImage(column.Image);
                            }

                            gridView.Columns.Add(c);
                            gridView.Columns[i].Width = column.Width;
                            gridView.Columns[i].MinimumWidth = column.MinimumWidth;
                            if (column.SortMode != null)
                            {
                                gridView.Columns[i].SortMode = (DataGridViewColumnSortMode)column.SortMode;
                            }

                            if (column.ValueType != null)
                            {
                                gridView.Columns[i].ValueType = column.ValueType;
                            }

                            if (column.Visible.HasValue)
                            {
                                gridView.Columns[i].Visible = column.Visible.Value;
                            }

                            if (column.ReadOnly.HasValue)
                            {
                                gridView.Columns[i].ReadOnly = column.ReadOnly.Value;
                            }

                            if (column.Frozen.HasValue)
                            {
                                gridView.Columns[i].Frozen = column.Frozen.Value;
                            }

                            if (column.DefaultColumnStyle.HasValue)
                            {
                                gridView.Columns[i].DefaultCellStyle =
                                    styleData[column.DefaultColumnStyle.Value.ToString()];
                            }
                        }
                    }

                    // Rows are created against the view's column templates with CreateCells and
                    // added in one AddRange call rather than one row at a time.
                    var dataGridViewRows = new List<DataGridViewRow>();
                    for (var i = 0; i < gridData.Rows.Count; i++)
                    {
                        var row = new DataGridViewRow();
                        row.CreateCells(gridView);
                        dataGridViewRows.Add(row);
                    }

                    gridView.Rows.AddRange(dataGridViewRows.ToArray());
                }

                for (var i = 0; i < gridData.Rows.Count; i++)
                {
                    var row = gridData.Rows[i];
                    var dataGridViewRow = gridView.Rows[i];
                    // A hidden row is made invisible and given zero height. Its AutoResize is
                    // turned off so the AutoResizeRow call at the end of the row loop skips it.
                    if (row.Hidden)
                    {
                        dataGridViewRow.Visible = false;
                        dataGridViewRow.Height = 0;
                        row.AutoResize = false;
                    }

                    if (!string.IsNullOrEmpty(row.DefaultRowStyle))
                    {
                        dataGridViewRow.DefaultCellStyle = styleData[row.DefaultRowStyle];
                    }

                    if (GraphicsHelpers.GetSkinID() == (int)Skins.TaxCycle)
                    {
                        // This changes the BackColor of the row's DefaultCellStyle object itself,
                        // which may be the shared instance from styleData that was assigned just
                        // above.
                        dataGridViewRow.DefaultCellStyle.BackColor = Color.LightGray;
                    }

                    if (row.ReadOnly.HasValue)
                    {
                        dataGridViewRow.ReadOnly = row.ReadOnly.Value;
                    }

                    if (row.Frozen.HasValue)
                    {
                        dataGridViewRow.Frozen = row.Frozen.Value;
                    }

                    // The row model is stored in Tag so event handlers can get back from a view
                    // row to its Row.
                    dataGridViewRow.Tag = row;

                    for (var j = 0; j < row.Cells.Count; j++)
                    {
                        var cell = row.Cells[j];
                        cellCalcRegister.AddCell(i, cell.ColumnIndex, j);
                        // The view cell is chosen by the model cell's ColumnIndex, so a row with
                        // gaps leaves the cells in between untouched.
                        var gridViewCell = dataGridViewRow.Cells[cell.ColumnIndex];
                        if (cell.Style.HasValue)
                        {
                            gridViewCell.Style = styleData[cell.Style.Value.ToString()];
                            // Style name "T" gets a sea-green background, with white text added
                            // under the skin. Because gridViewCell.Style is the shared dictionary
                            // style, the change applies to every cell that uses "T".
                            if (cell.Style.Value.ToString() == "T")
                            {
                                gridViewCell.Style.BackColor = Color.LightSeaGreen;
                                if (GraphicsHelpers.GetSkinID() == (int)Skins.TaxCycle)
                                    gridViewCell.Style.ForeColor = Color.White;
                            }

                            // Under the skin, bold editable cells switch to a 9-point Helvetica
                            // font with the same style flags and a light control background;
                            // non-bold cells keep their font.
                            if (cell.ReadOnly == false && GraphicsHelpers.GetSkinID() == (int)Skins.TaxCycle)
                            {
                                var f = new Font("Helvetica", 9,
                                    gridViewCell.Style.Font.Style);
                                if (gridViewCell.Style.Font.Bold)
                                {
                                    gridViewCell.Style.BackColor = SystemColors.ControlLight;
                                    gridViewCell.Style.Font = f;
                                }
                            }
                        }
                        else if (GraphicsHelpers.GetSkinID() == (int)Skins.TaxCycle)
                        {
                            gridViewCell.Style.BackColor = Color.White;
                        }

                        // Under the skin this runs after the branches above, so the background set
                        // there is replaced for every cell.
                        if (GraphicsHelpers.GetSkinID() == (int)Skins.TaxCycle)
                        {
                            gridViewCell.Style.BackColor = SystemColors.ControlLightLight;
                        }

                        if (gridViewCell.GetType()
                            .IsAssignableFrom(typeof(DataGridViewImageCell)))
                        {
                            gridViewCell.Style.BackColor = Color.White;
                        }

                        // Any indicator text left from an earlier draw is cleared first. The
                        // IndicatorText branch and the calculation-issue code below set it again
                        // when needed.
                        if (gridViewCell is DataGridViewIndicatorCell indicatorCell)
                        {
                            indicatorCell.IndicatorText = null;
                        }

                        // The first matching branch decides the editor. A value group gives a
                        // combo box, DateTime gives a calendar cell, bool gives a check box, and
                        // only otherwise can indicator text be applied. Replacing a cell discards
                        // the object the style code above modified, so gridViewCell is re-read
                        // after each swap.
                        if (!string.IsNullOrEmpty(cell.ValueGroup))
                        {
                            var comboBox = new DataGridViewComboBoxCell();
                            NameValue[] GetValueArray(CellValueGroup valueGroup)
                            {
                                return valueGroup.ValueList
                                    .Select(cv => new NameValue
                                    {
                                        Name = cv.DisplayValue,
                                        Value = string.IsNullOrEmpty(cv.ActualValue) ? cv.DisplayValue : cv.ActualValue
                                    })
                                    .ToArray();
                            }

                            // Unlike the spreadsheet path, the combo box binds the whole NameValue
                            // array. It shows Name and stores Value, so the cell value becomes
                            // ActualValue when one is set.
                            var vs = GetValueArray(gridData.CellValueGroups[cell.ValueGroup]);
                            comboBox.DisplayMember = "Name";
                            comboBox.ValueMember = "Value";
                            comboBox.DataSource = vs;
                            comboBox.FlatStyle = FlatStyle.Flat;
                            comboBox.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
                            dataGridViewRow.Cells[cell.ColumnIndex] = comboBox;
                            // The handlers hang off the owning DataGridView, so registration must
                            // come after the cell is placed in the row, when its DataGridView is
                            // set.
                            RegisterComboBoxEvents(comboBox);
                            gridViewCell = dataGridViewRow.Cells[cell.ColumnIndex];
                        }
                        else if (cell.ValueType == typeof(DateTime))
                        {
                            var dateTime = new DataGridViewCalendarCell();
                            dataGridViewRow.Cells[cell.ColumnIndex] = dateTime;
                            gridViewCell = dataGridViewRow.Cells[cell.ColumnIndex];
                        }
                        else if (cell.ValueType == typeof(bool))
                        {
                            var b = new DataGridViewCheckBoxCell();
                            b.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                            dataGridViewRow.Cells[cell.ColumnIndex] = b;
                            gridViewCell = dataGridViewRow.Cells[cell.ColumnIndex];
                        }
                        else if (!string.IsNullOrWhiteSpace(cell.IndicatorText))
                        {
                            // Indicator text is applied only if the existing cell is an indicator
                            // cell; for any other cell type the model's indicator settings are
                            // ignored.
                            if (dataGridViewRow.Cells[cell.ColumnIndex] is DataGridViewIndicatorCell indicator)
                            {
                                indicator.IndicatorText = cell.IndicatorText;
                                indicator.IndicatorAlignment = cell.IndicatorAlignment;
                                if (cell.IndicatorColour.HasValue)
                                {
                                    indicator.IndicatorColour = cell.IndicatorColour.Value;
                                }

                                if (cell.IndicatorTextColour.HasValue)
                                {
                                    indicator.IndicatorTextColour = cell.IndicatorTextColour.Value;
                                }
                            }
                        }
                        else if (GraphicsHelpers.GetSkinID() == (int)Skins.TaxCycle)
                        {
                            gridViewCell.Style.BackColor = Color.Green;
                        }

                        // ValueType is set on the cell that is finally in place, so the decimal
                        // check below sees the model's type even after a swap.
                        if (cell.ValueType != null)
                        {
                            gridViewCell.ValueType = cell.ValueType;
                        }

                        gridViewCell.ToolTipText = cell.ToolTipText;
                        if (cell.ReadOnly.HasValue)
                        {
                            gridViewCell.ReadOnly = cell.ReadOnly.Value;
                        }

                        if (cell.ReadOnly.HasValue && gridViewCell.ReadOnly != cell.ReadOnly.Value)
                        {
                            gridViewCell.ReadOnly = cell.ReadOnly.Value;
                        }

                        var column = gridData.Columns[cell.ColumnIndex];
                        // An empty value shows as blank unless the cell has an error-level
                        // calculation issue, in which case it goes on to be shown as "-".
                        if (string.IsNullOrEmpty(cell.Value) && !cell.HasCalculationError())
                        {
                            gridViewCell.Value = null;
                        }
                        else
                        {
                            if (column.ColumnType == Column.ColumnTypes.Text)
                            {
                                // Issues are read once from LocalData. An empty list means no
                                // error or warning decoration further down.
                                var issues = cell.GetCalculationIssues();

                                if (gridViewCell.ValueType == typeof(decimal))
                                {
                                    // Parsing tries the invariant culture first and falls back to
                                    // the current culture. "1234.5" parses invariantly. A
                                    // current-culture string such as "1234,5" fails the invariant
                                    // parse, because NumberStyles.Float does not allow thousands
                                    // separators, and is then read with the user's separators. If
                                    // both fail, val stays 0 and is displayed as 0.
                                    if (!decimal.TryParse(cell.Value, NumberStyles.Float,
                                        CultureInfo.InvariantCulture, out var val))
                                    {
                                        _ = decimal.TryParse(cell.Value, NumberStyles.Float,
                                            CultureInfo.CurrentCulture, out val);
                                    }
                                    else
                                    {
                                        // The style is cloned before wrapping is turned off,
                                        // because gridViewCell.Style may be the shared dictionary
                                        // instance and the change must stay on this cell.
                                        var cellStyle = gridViewCell.Style.Clone();
                                        cellStyle.WrapMode = DataGridViewTriState.False;
                                        gridViewCell.Style = cellStyle;
                                    }

                                    // Exponent format is used only for values strictly between 0
                                    // and 1 with scale above four, when the format has no percent
                                    // sign and the caller asked for it. For example, 0.00012 has
                                    // scale 5 and qualifies; 0.1234 has scale 4 and does not.
                                    if (val > 0 && val < 1 && GetDecimalCount(val) > 4 &&
                                        !gridViewCell.Style.Format.Contains("%") && useExponentNotation)
                                    {
                                        var cellStyle = gridViewCell.Style.Clone();
                                        cellStyle.Format = StringExtensions.RenveFenNumberFormatString;
                                        gridViewCell.Style = cellStyle;
                                    }

                                    gridViewCell.Value = val;
                                    if (!cell.HasCalculationError())
                                    {
                                        // The unformatted decimal is appended to the tooltip,
                                        // after a blank line when a tooltip already exists, so
                                        // users can see digits the display format hides.
                                        gridViewCell.ToolTipText +=
                                            $"{(!string.IsNullOrWhiteSpace(gridViewCell.ToolTipText) ? Environment.NewLine + Environment.NewLine : string.Empty)}Full value: {val}";
                                    }
                                }
                                else
                                {
                                    // Non-decimal text cells keep the raw string value.
                                    gridViewCell.Value = cell.Value;
                                }

                                if (issues.Any())
                                {
                                    // An error-level issue replaces the value with "-" and locks
                                    // the cell, overriding any ReadOnly set from the model above.
                                    if (cell.HasCalculationError())
                                    {
                                        gridViewCell.Value = "-";
                                        gridViewCell.ReadOnly = true;
                                    }

                                    if (gridViewCell is DataGridViewIndicatorCell ind)
                                    {
                                        // One error among the issues makes the indicator read
                                        // "Error" in red; otherwise there are only non-error
                                        // issues and it reads "Warning" in yellow.
                                        if (issues.Any(x => x.Severity == CalculationIssueSeverity.Error.ToString()))
                                        {
                                            ind.IndicatorText = "Error";
                                            ind.IndicatorTextColour = Color.Red;
                                        }
                                        else
                                        {
                                            ind.IndicatorText = "Warning";
                                            ind.IndicatorTextColour = Color.Yellow;
                                        }
                                    }

                                    // Each issue becomes one "Severity - Message" line under a
                                    // "Calculation Issues:" heading, after a blank line when
                                    // tooltip text is already present.
                                    var tooltipString = string.Join(Environment.NewLine,
                                        issues.Select(x => x.Severity + " - " + x.Message));

                                    gridViewCell.ToolTipText +=
                                        (!string.IsNullOrWhiteSpace(gridViewCell.ToolTipText)
                                            ? Environment.NewLine + Environment.NewLine
                                            : string.Empty) +
                                        "Calculation Issues:" + Environment.NewLine + tooltipString;
                                }
                            }
                            else if (column.ColumnType == Column.ColumnTypes.Image)
                            {
                                if (!string.IsNullOrWhiteSpace(cell.Value))
                                {
                                    // Values starting with "Text:" are kept as strings, prefix
                                    // included; presumably the image column's cell draws them as
                                    // text.
                                    if (cell.Value.StartsWith("Text:"))
                                    {
                                        gridViewCell.Value = cell.Value;
                                    }
                                    else
                                    {
                                        var image = Utils.GetImage(cell.Value);
                                        // An image that cannot be resolved leaves only this cell's
                                        // value unset. The remaining cells and rows are still drawn.
                                        if (image != null)
                                        {
                                            // The image's Tag keeps the name it was loaded from,
                                            // so the original cell value can be recovered from the
                                            // displayed image.
                                            image.Tag = cell.Value;
                                            gridViewCell.Value = image;
                                        }
                                    }
                                }
                            }
                        }

                        if (!string.IsNullOrEmpty(cell.TagType))
                        {
                            // TagType is parsed into a CellType and TagValue becomes ItemID. Cells
                            // without a TagType get type N, so every drawn cell carries a CellTag
                            // that points back to its model cell.
                            var tag = new CellTag
                            {
                                CellType = cell.TagType.ParseAsEnum<CellType>(),
                                ItemID = cell.TagValue,
                                Cell = cell
                            };
                            gridViewCell.Tag = tag;
                        }
                        else
                        {
                            var tag = new CellTag
                            {
                                CellType = CellType.N,
                                Cell = cell
                            };
                            gridViewCell.Tag = tag;
                        }

                        // The cell in place at this point, including any swapped-in combo box,
                        // calendar or check box cell, must implement ISpanningCell, or the cast
                        // throws InvalidCastException.
                        if (cell.SpanColumns.HasValue)
                        {
                            ((ISpanningCell)dataGridViewRow.Cells[cell.ColumnIndex]).SpanColumns =
                                cell.SpanColumns.Value;
                        }
                    }

                    // AutoResize is nullable, so only an explicit true resizes the row; hidden
                    // rows had it set to false above.
                    if (row.AutoResize.HasValue && row.AutoResize.Value)
                    {
                        gridView.AutoResizeRow(dataGridViewRow.Index);
                    }
                }
            }
            finally
            {
                // The skin gets borderless light-gray styling plus the cell calculation and
                // function cells built from the register. Any other skin gets single borders. This
                // runs in finally, so the borders are set even if filling failed partway.
                if (GraphicsHelpers.GetSkinID() == (int)Skins.TaxCycle)
                {
                    gridView.GridColor = Color.LightGray;
                    gridView.BackgroundColor = Color.LightGray;
                    gridView.CellBorderStyle = DataGridViewCellBorderStyle.None;
                    gridView.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
                    gridView.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
                    GraphicsHelpers.SkinCalulation(cellCalcRegister, gridView);
                    GraphicsHelpers.AddFunctionsCells(gridView);
                }
                else
                {
                    gridView.GridColor = SystemColors.ControlDark;
                    gridView.CellBorderStyle = DataGridViewCellBorderStyle.Single;
                    gridView.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
                    gridView.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
                }

                // The cell that was current before the redraw is restored only if its row and
                // column still exist in the rebuilt view.
                if (currentColumnIndex < gridView.Columns.Count && currentRowIndex < gridView.Rows.Count)
                {
                    gridView.CurrentCell = gridView.Rows[currentRowIndex].Cells[currentColumnIndex];
                }

                try
                {
                    // The saved scroll position is reapplied only for an existing, non-frozen row.
                    // The setter can still throw, so the catch keeps a failure here from skipping
                    // the autosize and EndRedraw calls after it.
                    if (firstDisplayedRowIndex >= 0 && firstDisplayedRowIndex < gridView.RowCount &&
                        !gridView.Rows[firstDisplayedRowIndex].Frozen)
                    {
                        gridView.FirstDisplayedScrollingRowIndex = firstDisplayedRowIndex;
                    }
                }
                catch (Exception)
                {
                    // ignore any failure here
                }

                // Columns are autosized after all values and styles are in place, then layout and
                // painting resume in the reverse order of how they were suspended.
                gridView.AutoResizeColumns();
                gridView.ResumeLayout();
                gridView.EndRedraw();
            }
        }

        /// <summary>
        /// Reads the issue list that processCell stored under the "CalculationIssues" key of
        /// LocalData; a missing key gives an empty list.
        /// </summary>
        private static IEnumerable<CalculationIssue> GetCalculationIssues(this Cell cell)
        {
            return cell.LocalData.ContainsKey("CalculationIssues")
                ? cell.LocalData["CalculationIssues"] as List<CalculationIssue>
                : new List<CalculationIssue>();
        }

        /// <summary>
        /// Severity is held as a string, so it is compared with the enum member's name; an issue
        /// counts as an error only on an exact match.
        /// </summary>
        public static bool HasCalculationError(this Cell cell)
        {
            return cell.GetCalculationIssues().Any(x => x.Severity == CalculationIssueSeverity.Error.ToString());
        }

        /// <summary>
        /// Each handler is removed before it is added. The method runs once for every combo box
        /// cell, yet the grid ends up with one subscription per event.
        /// </summary>
        private static void RegisterComboBoxEvents(this DataGridViewComboBoxCell comboBoxCell)
        {
            comboBoxCell.DataGridView.EditingControlShowing -= DataGridViewOnEditingControlShowing;
            comboBoxCell.DataGridView.EditingControlShowing += DataGridViewOnEditingControlShowing;
            comboBoxCell.DataGridView.CurrentCellDirtyStateChanged -= DataGridViewOnCurrentCellDirtyStateChanged;
            comboBoxCell.DataGridView.CurrentCellDirtyStateChanged += DataGridViewOnCurrentCellDirtyStateChanged;
        }

        /// <summary>
        /// For combo box and check box cells the edit is committed as soon as the cell turns dirty,
        /// so value-changed handling happens at once instead of when the user leaves the cell. The
        /// current cell is reassigned right away, and clearing it is queued with BeginInvoke to run
        /// after the current event handling has finished.
        /// </summary>
        private static void DataGridViewOnCurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            var grid = sender as DataGridView;
            if (grid != null && grid.CurrentCell != null)
            {
                if (grid.CurrentCell is DataGridViewComboBoxCell || grid.CurrentCell is DataGridViewCheckBoxCell)
                {
                    grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
                    grid.EndEdit();
                    var currentCell = grid.CurrentCell;
                    grid.BeginInvoke(new Action(() => { grid.CurrentCell = null; }));
                    grid.CurrentCell = currentCell;
                }
            }
        }

        /// <summary>
        /// DataGridView reuses its editing control, so the handler is detached and attached again
        /// each time the control is shown, and it fires once per selection.
        /// </summary>
        private static void DataGridViewOnEditingControlShowing(object sender,
            DataGridViewEditingControlShowingEventArgs e)
        {
            var comboBoxEditingControl = e.Control as ComboBox;
            if (comboBoxEditingControl != null)
            {
                comboBoxEditingControl.SelectedIndexChanged -= ComboOnSelectedIndexChanged;
                comboBoxEditingControl.SelectedIndexChanged += ComboOnSelectedIndexChanged;
            }
        }

        // When the selected index changes, if the new value has a different value 
        // to the previous value, send a cell value changed event.
        private static void ComboOnSelectedIndexChanged(object sender, EventArgs e)
        {
            // The sender is expected to be the grid's combo box editing control. Ending the edit
            // on its owning grid commits the newly selected item to the cell.
            var dataGridViewEditingControl = sender as DataGridViewComboBoxEditingControl;
            dataGridViewEditingControl.EditingControlDataGridView.EndEdit();
        }

        /// <summary>
        /// Reads the scale byte from the decimal's flag word, which is bits 16 to 23 of the fourth
        /// element returned by GetBits. For example 0.12345m has scale 5, and trailing zeros count,
        /// so 1.50m has scale 2.
        /// </summary>
        private static int GetDecimalCount(decimal value)
        {
            return BitConverter.GetBytes(decimal.GetBits(value)[3])[2];
        }

        /// <summary>
        /// Converts a DataGridView content alignment into TextFormatFlags for drawing cell text.
        /// Left and Right are swapped when rightToLeft is set. Top rows rely on Top and Left being
        /// zero-valued flags, and any unknown alignment is centred both ways. Any wrapMode other
        /// than False, NotSet included, adds WordBreak; False adds SingleLine. NoPrefix stops
        /// '&amp;' from being drawn as a mnemonic underline. For example, MiddleLeft with
        /// rightToLeft true and wrapMode NotSet gives VerticalCenter, Right, WordBreak, NoPrefix,
        /// PreserveGraphicsClipping and RightToLeft.
        /// </summary>
        public static TextFormatFlags ComputeTextFormatFlagsForCellStyleAlignment(
            bool rightToLeft,
            DataGridViewContentAlignment alignment,
            DataGridViewTriState wrapMode)
        {
            TextFormatFlags textFormatFlags;

            switch (alignment)
            {
                case DataGridViewContentAlignment.TopLeft:
                    var flag1 = TextFormatFlags.Default;
                    textFormatFlags = ((!rightToLeft) ? flag1 | TextFormatFlags.Left : flag1 | TextFormatFlags.Right);
                    break;
                case DataGridViewContentAlignment.TopCenter:
                    textFormatFlags = TextFormatFlags.HorizontalCenter;
                    break;
                case DataGridViewContentAlignment.TopRight:
                    var flag2 = TextFormatFlags.Default;
                    textFormatFlags = ((!rightToLeft) ? flag2 | TextFormatFlags.Right : flag2 | TextFormatFlags.Left);
                    break;
                case DataGridViewContentAlignment.MiddleLeft:
                    var flag3 = TextFormatFlags.VerticalCenter;
                    textFormatFlags = ((!rightToLeft) ? flag3 | TextFormatFlags.Left : flag3 | TextFormatFlags.Right);
                    break;
                case DataGridViewContentAlignment.MiddleCenter:
                    textFormatFlags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
                    break;
                case DataGridViewContentAlignment.MiddleRight:
                    var flag4 = TextFormatFlags.VerticalCenter;
                    textFormatFlags = ((!rightToLeft) ? flag4 | TextFormatFlags.Right : flag4 | TextFormatFlags.Left);
                    break;
                case DataGridViewContentAlignment.BottomLeft:
                    var flag5 = TextFormatFlags.Bottom;
                    textFormatFlags = ((!rightToLeft) ? flag5 | TextFormatFlags.Left : flag5 | TextFormatFlags.Right);
                    break;
                case DataGridViewContentAlignment.BottomCenter:
                    textFormatFlags = TextFormatFlags.Bottom | TextFormatFlags.HorizontalCenter;
                    break;
                case DataGridViewContentAlignment.BottomRight:
                    var flag6 = TextFormatFlags.Bottom;
                    textFormatFlags = ((!rightToLeft) ? flag6 | TextFormatFlags.Right : flag6 | TextFormatFlags.Left);
                    break;
                default:
                    textFormatFlags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
                    break;
            }

            // NoPrefix and PreserveGraphicsClipping are always added, whichever alignment or wrap
            // mode is given.
            var result = (((wrapMode != DataGridViewTriState.False) ? (textFormatFlags | TextFormatFlags.WordBreak) : (textFormatFlags | TextFormatFlags.SingleLine)) | TextFormatFlags.NoPrefix | TextFormatFlags.PreserveGraphicsClipping);
            if (rightToLeft)
            {
                // The RightToLeft flag is added on top of the swapped horizontal flag, for
                // right-to-left reading order.
                result |= TextFormatFlags.RightToLeft;
            }

            return result;
        }
    }
}
