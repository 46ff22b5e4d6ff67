using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Newtonsoft.Json;
using Serilog.Events;
using RenveFen.Client.Properties;
using RenveFen.Client.UserControls.Base;
using RenveFen.Client.UserControls.Calculations.Standard;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities.Extensions;
using static System.Windows.Forms.DataFormats;
using Clipboard = System.Windows.Forms.Clipboard;
using DataGridViewCell = System.Windows.Forms.DataGridViewCell;
using DataGridViewTextBoxCell= System.Windows.Forms.DataGridViewTextBoxCell;
using DataGridViewCellPaintingEventArgs = System.Windows.Forms.DataGridViewCellPaintingEventArgs;
using DataGridViewColumn = System.Windows.Forms.DataGridViewColumn;
using DataGridViewPaintParts = System.Windows.Forms.DataGridViewPaintParts;
using DataGridViewRowPostPaintEventArgs = System.Windows.Forms.DataGridViewRowPostPaintEventArgs;
using DataGridViewRowPrePaintEventArgs = System.Windows.Forms.DataGridViewRowPrePaintEventArgs;
using DataGridViewSelectedCellCollection = System.Windows.Forms.DataGridViewSelectedCellCollection;

namespace RenveFen.Client.Helpers.GridView
{
    /// <summary>
    /// The base RedrawingDataGridView supplies the Redrawing flag, which
    /// CheckForPositiveOrNegativeNumber reads so that it adds no sign corrections while the grid is
    /// redrawing.
    /// </summary>
    public class OneClickEditDataGridView : RedrawingDataGridView
    {
        /// <summary>
        /// One cell of a copied block as stored under the custom clipboard format; DoCopy
        /// serializes a list of these and GetPasteStructure reads them back.
        /// </summary>
        public class RenveFenClipboardFormatRecord
        {
            /// <summary>
            /// The class has no parameterless constructor, so Json.NET builds instances through
            /// this one and matches its parameter names to the JSON property names.
            /// </summary>
            public RenveFenClipboardFormatRecord(int row, decimal? value, int column, string cellItem)
            {
                Row = row;
                Value = value;
                Column = column;
                CellItem = cellItem;
            }

            /// <summary>
            /// Row and Column are offsets from the top-left cell of the copied block, not grid
            /// indexes; a paste adds them to the target's top-left row and column to reach each
            /// cell.
            /// </summary>
            public int Row { get; set; }
            /// <summary>
            /// Holds a decimal only when the source cell held a boxed decimal or the selected
            /// editor text parsed as one; a numeric target cell rejects a field whose record has
            /// null here.
            /// </summary>
            public decimal? Value { get; set; }
            public int Column { get; set; }
            /// <summary>
            /// The source value's text exactly as ToString gave it, newlines included; non-numeric
            /// target cells receive this text.
            /// </summary>
            public string CellItem { get; set; }

        }

        /// <summary>
        /// Carries what one paste read from the clipboard: the selection at that moment, whether
        /// the custom format was present and its records, and the clipboard text split into rows of
        /// fields.
        /// </summary>
        public class PasteStructureInfo
        {
            public DataGridViewSelectedCellCollection SelectedCells { get; set; }

            public bool IsRenveFenFormat { get; set; }

            public List<RenveFenClipboardFormatRecord> RenveFenDecimalData { get; set; } = new List<RenveFenClipboardFormatRecord>();

            /// <summary>
            /// Becomes an empty list when the clipboard text is empty or holds only blank lines, so
            /// the paste loops write nothing.
            /// </summary>
            public List<List<string>> PastedTextLines { get; set; }
                = new List<List<string>>();
        }
        
        /// <summary>
        /// The ancestor control data that DoPaste needs for its batch update and its final refresh.
        /// </summary>
        public class PasteLockContext
        {
            public Control ParentControl { get; set; }

            /// <summary>
            /// Null when the enclosing RefreshControl is not also a StatusControl; the refresh at
            /// the end of DoPaste then fails inside its empty catch and is skipped.
            /// </summary>
            public StatusControl StatusControl { get; set; }

            /// <summary>
            /// Taken from RefreshControl.GetLockInfo and passed with the batch of changed cells to
            /// UpDateCellValuesChanges.
            /// </summary>
            public LockInfo LockInfo { get; set; }
        }

        /// <summary>
        /// Every method below opens a TraceMethod scope on this logger, at the level each one
        /// names.
        /// </summary>
        private static readonly LoggerAdapter traceManager = LogManagerAdapter.GetLogger(typeof(OneClickEditDataGridView));
        private ContextMenuStrip _editContextMenu;
        /// <summary>
        /// When true, button cells still get their painted background but no Add, Delete, Up or
        /// Down icon.
        /// </summary>
        public bool OverideCellSkinButtons;

        private bool _makeCurrentOnRightClick = true;
        private bool _selectAllOnClick = true;
        private int _currentCalcHeaderID;
        private int _taxPeriodID;
        private int _taxYearID;
        private bool __showFC;

        private DTCCalcOptions _thisCalcOptions;
        /// <summary>
        /// Set in OnCellValueChanged from the subscribers' ValueToUpdate after every value change;
        /// DoPaste reads it right after each of its writes to queue that cell for the batch update.
        /// </summary>
        private XmlDataGridMultiplePaste pasteResult;
        private CurrentCalculation _thisCalculation;
        /// <summary>
        /// True while DoPaste writes pasted cells; OnCellValueChanged passes it to subscribers as
        /// the MultiplePaste argument.
        /// </summary>
        private bool _multiplePaste = false;

        /// <summary>
        /// Raised from OnCellValueChanged before the base event; subscribers get the paste flag and
        /// may set ValueToUpdate.
        /// </summary>
        public event EventHandler<CellValueChangedEventArgs> CellValueChanged;
        /// <summary>
        /// Sign corrections collected during one paste. DoPaste replaces it with a new list at the
        /// start of each paste, and CheckForPositiveOrNegativeNumber appends to it and returns it.
        /// </summary>
        private List<GridCellItemRecords> gridCellItemRecords = new List<GridCellItemRecords>();


        /// <summary>
        /// Used by OnMouseDown to send a synthetic button press and release to the editing text
        /// box, so the caret lands under the mouse.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern bool SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);


        /// <summary>
        /// Win32 message ids for left button press and release; their lParam carries the client x
        /// and y that MakeLong packs.
        /// </summary>
        private const int WM_LBUTTONDOWN = 0x201;
        private const int WM_LBUTTONUP = 0x202;
        /// <summary>
        /// Clipboard format name under which DoCopy stores the JSON records and GetPasteStructure
        /// looks for them.
        /// </summary>
        readonly string _customFormat = "RENVEFEN-DATA";
        /// <summary>
        /// Columns in which a left click on the current cell starts editing; while the list is
        /// empty, every writable text box column behaves this way.
        /// </summary>
        private readonly List<DataGridViewColumn> _singleClickColumns = new List<DataGridViewColumn>();

        private bool _addEditContextMenu = true;

        [Browsable(true), Description("Add a default editing context menu on right-clicking."), DefaultValue(true)]
        public bool AddEditContextMenu
        {
            get => _addEditContextMenu;
            set => _addEditContextMenu = value;
        }

        [Browsable(true), Description("Make the cell under the mouse the current cell on right-clicking."), DefaultValue(true)]
        public bool MakeCurrentOnRightClick
        {
            get => _makeCurrentOnRightClick;
            set => _makeCurrentOnRightClick = value;
        }

        /// <summary>
        /// Passed to BeginEdit; when false, OnMouseDown places the caret at the click point instead
        /// of leaving all text selected.
        /// </summary>
        [Browsable(true), Description("Select cell contents on click."), DefaultValue(true)]
        public bool SelectAllOnClick
        {
            get => _selectAllOnClick;
            set => _selectAllOnClick = value;
        }

        public int CurrentCalcHeaderID
        {
            get => _currentCalcHeaderID;
            set => _currentCalcHeaderID = value;
        }

        public int TaxPeriodID
        {
            get => _taxPeriodID;
            set => _taxPeriodID = value;
        }

        public int TaxYearID
        {
            get => _taxYearID;
            set => _taxYearID = value;
        }

        public bool _showFC
        {
            get => __showFC;
            set => __showFC = value;
        }

        public DTCCalcOptions ThisCalcOptions
        {
            get => _thisCalcOptions;
            set => _thisCalcOptions = value;
        }

        public CurrentCalculation ThisCalculation
        {
            get => _thisCalculation;
            set => _thisCalculation = value;
        }

        /// <summary>
        /// Wraps each value change in CellValueChangedEventArgs carrying the paste flag, raises
        /// this class's event, keeps the returned ValueToUpdate in pasteResult, then lets the base
        /// grid raise its own notification.
        /// </summary>
        protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
        {
            using (traceManager.TraceMethod(parameters: new { e }))
            {
                try
                {
                    var args = new CellValueChangedEventArgs(e.ColumnIndex, e.RowIndex, MultiplePaste);

                    CellValueChanged?.Invoke(this, args);

                    // This assignment runs on every value change, paste or not; a subscriber that
                    // leaves ValueToUpdate null sets pasteResult to null, so DoPaste queues
                    // nothing for that write.
                    pasteResult = args.ValueToUpdate;

                    base.OnCellValueChanged(e);
                }
                catch (Exception)
                {

                    throw;
                }

            }
        }

        private bool MultiplePaste
        {
            get => _multiplePaste;
            set => _multiplePaste = value;
        }

        /// <summary>
        /// The parameter defaults to false, so a call with no argument clears the flag.
        /// </summary>
        private void IsMultiplePaste(bool multiplePaste = false)
        {
            using (traceManager.TraceMethod(LogEventLevel.Verbose, parameters: new { multiplePaste }))
            {
                try
                {
                    MultiplePaste = multiplePaste;
                }
                catch (Exception)
                {

                    throw;
                }
            }
        }


        #region Construction

        /// <summary>
        /// The menu is built before it is assigned to ContextMenuStrip, and the paint and click
        /// handlers are attached once for the grid's lifetime.
        /// </summary>
        public OneClickEditDataGridView()
        {
            DoubleBuffered = true;
            CreateContextMenu();
            ContextMenuStrip = _editContextMenu;
            AllowDrop = true;
            CellPainting += OneClickEditDataGridView_CellPainting;
            RowPostPaint += OneClickEditDataGridView_RowPostPaint;
            RowPrePaint += OneClickEditDataGridView_RowPrePaint;
            CellClick += OneClickEditDataGridView_CellClick;
        }

        /// <summary>
        /// Reports a click on a selected, tagged data cell to CalculationMappingManager.
        /// </summary>
        private void OneClickEditDataGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            using (traceManager.TraceMethod(LogEventLevel.Verbose, parameters: new { sender, e }))
            {
                try
                {
                    // Header clicks arrive with index -1 and are ignored.
                    if (e.ColumnIndex != -1 && e.RowIndex != -1)
                    {
                        try
                        {
                            var cell = Rows[e.RowIndex].Cells[e.ColumnIndex];

                            // Only a selected cell that carries a Tag is reported; any exception
                            // from the cell lookup or from the call is swallowed, so a click never
                            // raises.
                            if (cell.Selected && cell.Tag != null)
                            {
                                CalculationMappingManager.CalculationCellWasClicked(cell);
                            }
                        }
                        catch { }


                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Before each row is painted, asks it to paint its cells with no paint parts inside the
        /// clip bounds; any painting exception is swallowed.
        /// </summary>
        private void OneClickEditDataGridView_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
        {
            using (traceManager.TraceMethod(LogEventLevel.Verbose, parameters: new { sender, e }))
            {
                try
                {
                    try
                    {
                        e.PaintCells(e.ClipBounds, DataGridViewPaintParts.None);
                    }
                    catch { }

                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Repeats the same no-part cell paint after the row is painted, again swallowing any
        /// exception.
        /// </summary>
        private void OneClickEditDataGridView_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            using (traceManager.TraceMethod(LogEventLevel.Verbose, parameters: new { sender, e }))
            {
                try
                {
                    try
                    {
                        e.PaintCells(e.ClipBounds, DataGridViewPaintParts.None);
                    }
                    catch { }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Takes over painting of every data cell; header cells, which have index -1, keep the
        /// grid's default painting.
        /// </summary>
        private void OneClickEditDataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            using (traceManager.TraceMethod(LogEventLevel.Verbose, parameters: new { sender, e }))
            {
                try
                {
                    if (e.ColumnIndex != -1 && e.RowIndex != -1)
                    {
                        if (Columns[e.ColumnIndex].CellType == typeof(DataGridViewButtonCell))
                        {
                            var button = (DataGridViewButtonCell)Rows[e.RowIndex].Cells[e.ColumnIndex];
                            // Button cells with a Tag get the normal control color and untagged
                            // ones the lighter shade, which lets the two be told apart.
                            e.CellStyle.BackColor = button.Tag != null ? SystemColors.Control : SystemColors.ControlLight;
                            // Every part except the border is painted first, so the icon drawn
                            // below sits over the background.
                            e.Paint(e.CellBounds, DataGridViewPaintParts.Background | DataGridViewPaintParts.ContentBackground |
                                                  DataGridViewPaintParts.ContentForeground | DataGridViewPaintParts.ErrorIcon |
                                                  DataGridViewPaintParts.Focus | DataGridViewPaintParts.SelectionBackground);

                            if (OverideCellSkinButtons == false && button.Tag != null)
                            {
                                // SourceOver blends the icon's transparent pixels with the
                                // background that was just painted.
                                e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;

                                // The Tag text selects the icon, which is stretched to the full
                                // cell bounds; any other Tag text draws no icon.
                                if (button.Tag.ToString() == "Add")
                                {
                                    e.Graphics.DrawImage(Resources.add, e.CellBounds);
                                }
                                if (button.Tag.ToString() == "Delete")
                                {
                                    e.Graphics.DrawImage(Resources.delete, e.CellBounds);
                                }
                                if (button.Tag.ToString() == "Up")
                                {
                                    e.Graphics.DrawImage(Resources.triangle_up, e.CellBounds);
                                }
                                if (button.Tag.ToString() == "Down")
                                {
                                    e.Graphics.DrawImage(Resources.triangle_down, e.CellBounds);
                                }

                            }

                            // Setting Handled stops the grid's own painting from drawing over the
                            // custom result.
                            e.Handled = true;
                        }
                        else
                        {
                            if (GraphicsHelpers.GetSkinID() == 0)
                            {
                                e.Paint(e.CellBounds, DataGridViewPaintParts.All);
                            }
                            else
                            {
                                e.Paint(e.CellBounds, DataGridViewPaintParts.All);
                            }

                            // Data cells are painted in full here and marked handled, so the grid
                            // does not paint them a second time.
                            e.Handled = true;
                        }
                    }
                }
                catch (Exception)
                {

                    throw;
                }

            }
        }

        #endregion

        /// <summary>
        /// Copies the selection to the clipboard. A selection of more than one cell is stored as
        /// tab-separated text, CSV and a JSON list of RENVEFEN-DATA records that hold row and column
        /// offsets from the top-left corner of the selection. A single cell, or text selected in
        /// the editor, is stored as text, plus the custom format when it converts to a decimal.
        /// Returns false when nothing was copied.
        /// </summary>
        private bool DoCopy()
        {
            using (traceManager.TraceMethod())
            {
                try
                {
                    string _clipString = String.Empty;
                    string _csvString = string.Empty;

                    var renveFenClipboardRecords = new List<RenveFenClipboardFormatRecord>();
                    var dataObj = new DataObject();
                    // Keyed by "column|row" so that the walk over the rectangle below can look
                    // cells up by position.
                    var cellsInOrder = new Dictionary<string, DataGridViewTextBoxCell>();

                    // A multi-cell selection is written as its full bounding rectangle; cells
                    // inside that rectangle that are not selected become empty fields.
                    if (SelectedCells.Count > 1)
                    {
                        var minRow = 1000;
                        var maxRow = 0;
                        var minColumn = 1000;
                        var maxColumn = 0;

                        // A single pass over the selection widens the rectangle's bounds and
                        // indexes each cell by its key.
                        for (int cc = 0; cc < SelectedCells.Count; cc++)
                        {
                            if (SelectedCells[cc].RowIndex > maxRow)
                            {
                                maxRow = SelectedCells[cc].RowIndex;
                            }

                            if (SelectedCells[cc].RowIndex < minRow)
                            {
                                minRow = SelectedCells[cc].RowIndex;
                            }


                            if (SelectedCells[cc].ColumnIndex > maxColumn)
                            {
                                maxColumn = SelectedCells[cc].ColumnIndex;
                            }


                            if (SelectedCells[cc].ColumnIndex < minColumn)
                            {
                                minColumn = SelectedCells[cc].ColumnIndex;
                            }

                            var key = $"{SelectedCells[cc].ColumnIndex}|{SelectedCells[cc].RowIndex}";


                            // Cells that are not text box cells fail the cast and are left out, so
                            // they copy as empty fields.
                            try
                            {
                                cellsInOrder.Add(key, (DataGridViewTextBoxCell)SelectedCells[cc]);
                            }
                            catch
                            {
                            }
                        }

                        // row and column count from zero at the rectangle's top-left corner and
                        // become the record offsets.
                        var row = 0;

                        // Example: cells (column 2, row 5) = 5m, (3, 5) = null and (2, 6) =
                        // "a\nb", with (3, 6) unselected, give the text "5\t\t\r\na b\t\t\r\n",
                        // the CSV "5,,\r\n"a\nb",,\r\n" and two records, Row 0 Column 0 Value 5
                        // and Row 1 Column 0 Value null.
                        for (int rr = minRow; rr <= maxRow; rr++)
                        {
                            var column = 0;

                            for (int cc = minColumn; cc <= maxColumn; cc++)
                            {
                                var id = cc + "|" + rr;

                                DataGridViewTextBoxCell cell = null;

                                try
                                {
                                    if (cellsInOrder.ContainsKey(id))
                                    {
                                        cell = cellsInOrder[id];
                                    }
                                }
                                catch
                                {
                                }

                                if (cell != null)
                                {
                                    // A cell with a null value adds only an empty field and no
                                    // record.
                                    if (cell.Value != null)
                                    {
                                        decimal? decimalValue = null;

                                        // Only a boxed decimal fills Value; any other type, such
                                        // as int or string, leaves it null, so a paste into a
                                        // numeric cell rejects it.
                                        if (cell.Value is decimal)
                                        {
                                            decimalValue = (decimal)cell.Value;
                                        }

                                        var record = new RenveFenClipboardFormatRecord(row, decimalValue, column, cell.Value.ToString());
                                        renveFenClipboardRecords.Add(record);

                                        // A raw newline would start a new pasted row, so the tab
                                        // text gets a space in its place while the CSV field is
                                        // quoted and keeps the newline.
                                        if (cell.Value.ToString().Contains("\n"))
                                        {
                                            _clipString += cell.Value.ToString().Replace("\n", " ") + "\t";
                                            _csvString += $"\"{cell.Value}\",";
                                        }
                                        else
                                        {
                                            _clipString += cell.Value + "\t";
                                            _csvString += cell.Value + ",";
                                        }
                                    }
                                    else
                                    {
                                        _clipString += "\t";
                                        _csvString += ",";
                                    }
                                }
                                else
                                {
                                    _clipString += "\t";
                                    _csvString += ",";
                                }

                                // Every field ends with a tab or comma, the last one in a row
                                // included, so on paste each row has one trailing empty field.
                                column++;
                            }

                            _clipString += "\r\n";
                            _csvString += "\r\n";
                            row++;
                        }
                    }
                    else
                    {
                        // With one cell or none selected, the text selected in a text box editor
                        // takes priority; otherwise the single selected cell's value is copied.
                        var clipString = "";

                        // Only a text box editor has selected text; a check box or combo box cell
                        // in edit mode is copied by its value below.
                        if (IsCurrentCellInEditMode && EditingControl is DataGridViewCustomTextBoxEditingControl control)
                        {
                            if (control.SelectedText != null)
                            {
                                clipString = control.SelectedText;
                                dataObj.SetText(clipString);

                                try
                                {
                                    decimal? deci = null;

                                    // CompleteTryParse decides whether the selected text gets a
                                    // decimal Value; when it fails, Value stays null and only the
                                    // text is stored.
                                    if (clipString.CompleteTryParse(out decimal? theDecimal))
                                    {
                                        deci = theDecimal;
                                    }

                                    var record = new RenveFenClipboardFormatRecord(0, deci, 0, clipString);
                                    renveFenClipboardRecords.Add(record);

                                    if (renveFenClipboardRecords.Count > 0)
                                    {
                                        var temp = JsonConvert.SerializeObject(renveFenClipboardRecords);
                                        dataObj.SetData(_customFormat, temp);

                                        // The text and the custom format are placed together;
                                        // passing true keeps them on the clipboard after the
                                        // application exits.
                                        Clipboard.SetDataObject(dataObj, true);
                                    }
                                }
                                catch
                                {
                                    ;
                                }
                            }
                        }
                        else if (SelectedCells.Count == 1 && SelectedCells[0].Value != null)
                        {
                            clipString = SelectedCells[0].Value.ToString();
                            dataObj.SetText(clipString);

                            try
                            {
                                // A value that is not a decimal gets a null Value, so only its
                                // text is kept in the record.
                                var dataValue = SelectedCells[0].Value as decimal?;
                                var record = new RenveFenClipboardFormatRecord(0, dataValue, 0, clipString);
                                renveFenClipboardRecords.Add(record);

                                if (renveFenClipboardRecords.Count > 0)
                                {
                                    var temp = JsonConvert.SerializeObject(renveFenClipboardRecords);
                                    dataObj.SetData(_customFormat, temp);

                                    Clipboard.SetDataObject(dataObj, true);
                                }
                            }
                            catch
                            {
                                ;
                            }
                        }

                        // clipString stays empty when no cell value or editor text was copied; the
                        // clipboard is then cleared, and false lets ProcessCmdKey hand the key to
                        // the base grid.
                        if (clipString.Length == 0)
                        {
                            Clipboard.Clear();
                            return false;
                        }

                        return true;
                    }

                    // In the multi-cell path, false returns before the clipboard is touched.
                    if (_clipString.Length == 0)
                    {
                        return false;
                    }

                    dataObj.SetText(_clipString);

                    // The CSV goes on the clipboard as a UTF-8 byte stream under
                    // CommaSeparatedValue, which comes from the statically imported DataFormats.
                    var memStream = new MemoryStream(Encoding.UTF8.GetBytes(_csvString));
                    dataObj.SetData(CommaSeparatedValue, memStream);

                    if (renveFenClipboardRecords.Count > 0)
                    {
                        var temp = JsonConvert.SerializeObject(renveFenClipboardRecords);
                        dataObj.SetData(_customFormat, temp);
                    }

                    Clipboard.SetDataObject(dataObj, true);

                    return true;
                }
                catch (Exception)
                {

                    throw;
                }
            }
        }

        /// <summary>
        /// Splits text into rows on CRLF and into fields on tabs. Rows that are blank or only
        /// whitespace are dropped unless they contain a tab. Empty fields are kept, so column
        /// positions stay aligned. Text that uses only LF line ends becomes a single row.
        /// </summary>
        private List<List<string>> VerySimpleDelimitedDataRead(string data)
        {
            using (traceManager.TraceMethod(LogEventLevel.Verbose, parameters: new { data }))
            {
                try
                {
                    // Example: "1\t2\r\n\r\n3\t\r\n" splits into "1\t2", "", "3\t" and "", keeps
                    // the first and third, and yields [["1","2"],["3",""]].
                    return data.Split(new string[] { "\r\n" }, StringSplitOptions.None)
                        .Where(line => line.Contains("\t") || !string.IsNullOrWhiteSpace(line))
                        .ToArray()
                        .Select(x => x.Split(new string[] { "\t" }, StringSplitOptions.None).ToList())
                        .ToList();

                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Looks up the nearest RefreshControl ancestor and packs the data the paste needs from it;
        /// a null result makes DoPaste write only the first field.
        /// </summary>
        private PasteLockContext GetPasteLockContext()
        {
            using (traceManager.TraceMethod())
            {
                try
                {
                    var parent = FindParentRenveFenControl(this);

                    if (parent == null)
                    {
                        return null;
                    }

                    var statusControl = parent as StatusControl;
                    // FindParentRenveFenControl returns only RefreshControl instances, so
                    // refreshControl is set whenever parent is; statusControl depends on whether
                    // that ancestor is also a StatusControl.
                    var refreshControl = parent as RefreshControl;

                    var context = new PasteLockContext { ParentControl = parent, StatusControl = statusControl };

                    if (refreshControl != null)
                    {
                        context.LockInfo = refreshControl.GetLockInfo();
                    }

                    return context;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Reads the clipboard for one paste, after discarding any edit and forcing the anchor cell
        /// into the selection.
        /// </summary>
        PasteStructureInfo GetPasteStructure(DataGridViewCell currentCell)
        {
            using (traceManager.TraceMethod(LogEventLevel.Verbose, parameters: new { currentCell }))
            {
                try
                {
                    // CancelEdit drops uncommitted editor text, and selecting currentCell makes
                    // the selection read below include the anchor.
                    CancelEdit();
                    currentCell.Selected = true;

                    var selectedCells = SelectedCells;

                    var structure = new PasteStructureInfo
                    {
                        SelectedCells = selectedCells
                    };

                    var data = (DataObject)Clipboard.GetDataObject();

                    // The custom format supplies typed values, but the text is still read below
                    // because its layout of lines and fields drives the paste loops.
                    if (data != null && data.GetDataPresent(_customFormat))
                    {
                        structure.IsRenveFenFormat = true;

                        var renveFenData = (string)Clipboard.GetData(_customFormat);
                        // JSON from DoCopy deserializes through the record's constructor;
                        // malformed data throws out of this method and out of DoPaste.
                        structure.RenveFenDecimalData = JsonConvert.DeserializeObject<List<RenveFenClipboardFormatRecord>>(renveFenData);
                    }

                    var pastedTextData = Clipboard.GetText();
                    structure.PastedTextLines = VerySimpleDelimitedDataRead(pastedTextData);

                    return structure;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Pastes the clipboard at the selection's top-left cell. With no RefreshControl ancestor,
        /// it writes only the first field. With one anchor cell and several lines, it first
        /// highlights the target area and asks for confirmation. Each tagged, writable cell then
        /// gets text or a decimal, depending on its CellType. Numeric fields that fail are
        /// collected for an error message, and sign problems are collected and offered as
        /// corrections. Finally the queued changes go to the batch API and the status control is
        /// refreshed. Returns false on no current cell, no ancestor, or a cancelled sign prompt.
        /// </summary>
        private bool DoPaste()
        {
            using (traceManager.TraceMethod())
            {
                try
                {
                    var cellsWhereValueChanged = new List<XmlDataGridMultiplePaste>();
                    var renveFenClipboardRecords = new List<RenveFenClipboardFormatRecord>();
                    var cells = new List<DataGridViewCell>();
                    var negativePositiveValues = new List<GridCellItemRecords>();
                    // A fresh list for this paste, so a sign prompt never lists corrections from
                    // an earlier paste.
                    gridCellItemRecords = new List<GridCellItemRecords>();
                    var unwantedItems = new List<string>();

                    StatusControl statusControl = null;
                    var isRenveFenFormat = false;

                    try
                    {
                        // Commits a pending edit before CurrentCell is read.
                        if (IsCurrentCellInEditMode)
                        {
                            EndEdit();
                        }

                        //Get the current cell to be pasted into, and ensure that it is readonly
                        var currentCell = CurrentCell;

                        if (currentCell == null)
                        {
                            return false;
                        }

                        // The anchor's ReadOnly flag is saved and set to true, so the preview
                        // below treats the anchor as read-only; the flag is restored before the
                        // write loop, so the anchor itself can still receive a value.
                        var cellRedOnlyFlag = currentCell.ReadOnly;

                        currentCell.ReadOnly = true;

                        if (SelectedCells != null)
                        {
                            var pp = GetPasteStructure(currentCell);

                            renveFenClipboardRecords = pp.RenveFenDecimalData;
                            var pastedTextLines = pp.PastedTextLines;
                            isRenveFenFormat = pp.IsRenveFenFormat;
                            var selectedCells = pp.SelectedCells;

                            var parentInfo = GetPasteLockContext();

                            // Without a RefreshControl ancestor, only the first field is written,
                            // as a decimal when it parses, and false is returned so that Ctrl+V or
                            // Shift+Insert also reaches the base grid.
                            if (parentInfo == null)
                            {
                                if (isRenveFenFormat && decimal.TryParse(pastedTextLines[0][0], out var firstValue))
                                {
                                    // In the custom format a numeric first text field is written
                                    // as a decimal; other text is handled as plain text below.
                                    selectedCells[0].Value = firstValue;
                                }
                                else if (pastedTextLines.Count > 0)
                                {
                                    if (decimal.TryParse(pastedTextLines[0][0], out var resultNumber))
                                    {
                                        selectedCells[0].Value = resultNumber;
                                    }
                                    else
                                    {
                                        selectedCells[0].Value = pastedTextLines[0][0];
                                    }
                                }

                                return false;
                            }

                            var parentControl = parentInfo.ParentControl;
                            statusControl = parentInfo.StatusControl;
                            var lockInfo = parentInfo.LockInfo;

                            //Row and columnIndex of editable cell to be select (0,0 is included)
                            var startRow = Rows.Count;
                            var startColumn = Columns.Count;

                            //Get the start cell row and column
                            foreach (DataGridViewCell newSelectedCell in selectedCells)
                            {
                                if (newSelectedCell.RowIndex < startRow || startRow == -1)
                                {
                                    startRow = newSelectedCell.RowIndex;
                                }

                                if (newSelectedCell.ColumnIndex < startColumn || startColumn == -1)
                                {
                                    startColumn = newSelectedCell.ColumnIndex;
                                }
                            }

                            var rowIndex = 0;
                            var previewRowIndex = 0;

                            // Only a single anchor cell with more than one text row gets the
                            // highlighted preview and the confirmation; a larger selection or a
                            // one-line paste writes straight away.
                            if (SelectedCells.Count == 1 && pastedTextLines.Count > 1)
                            {
                                foreach (var textLine in pastedTextLines)
                                {
                                    var columnIndex = 0;
                                    foreach (var pastedValue in textLine)
                                    {
                                        // Empty fields keep their column position but are not
                                        // highlighted.
                                        if (pastedValue == "")
                                        {
                                            columnIndex++;
                                            continue;
                                        }

                                        DataGridViewCell cell = null;
                                        var row = previewRowIndex + startRow;
                                        var column = columnIndex + startColumn;

                                        if (row < Rows.Count && column < Columns.Count)
                                        {
                                            columnIndex++;

                                            cell = Rows[row].Cells[column];

                                            if (cell.ReadOnly == false)
                                            {
                                                cell.Selected = true;
                                            }
                                            else
                                            {
                                                cell.Selected = false;
                                            }
                                        }
                                    }

                                    previewRowIndex++;
                                }

                                // Cancel is the default button. Any answer but OK returns true, so
                                // the key counts as handled, nothing is written, and the preview
                                // highlighting stays.
                                if (XtraMessageBox.Show("You are about to paste multiple values into multiple cells in the template. This cannot be undone. The area that the data will be pasted into is currently shown on the template.", 
                                        "Pasting Multiple Values", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2)
                                    != DialogResult.OK)
                                {
                                    return true;
                                }
                            }

                            if (currentCell != null)
                            {
                                //Reinstate the ReadOnly property of the Selected Cell
                                currentCell.ReadOnly = cellRedOnlyFlag;
                            }

                            //Iterate through the members of the Array - one implicit End Of Line per array
                            foreach (List<string> line in pastedTextLines)
                            {
                                var columnIndex = 0;

                                foreach (string value in line)
                                {
                                    int row = rowIndex + startRow;
                                    int column = columnIndex + startColumn;

                                    // Fields that fall past the last row or column of the grid are
                                    // dropped.
                                    if (row < Rows.Count && column < Columns.Count)
                                    {
                                        var cell = Rows[row].Cells[column];
                                        var cellTag = (CellTag)cell.Tag;
                                        var cellValue =  Rows[row].Cells[column].Value;
                                        
                                        // Read-only targets and empty fields are stepped over
                                        // without a write; this includes the trailing empty field
                                        // that DoCopy leaves on each row.
                                        if (cell.ReadOnly || value == "")
                                        {
                                            columnIndex++;
                                            continue;
                                        }

                                        if (cellTag != null)
                                        {
                                            if (cellTag.CellType == CellType.CurrencyValue)
                                            {
                                                // The cell's value before the paste is recorded; an
                                                // empty cell is recorded as zero.
                                                var gridCellItems = new GridCellItemRecords
                                                {
                                                    RowIndex = row,
                                                    columnIndex = column,
                                                    CellValue = Convert.ToDecimal(Rows[row].Cells[column].Value)
                                                };

                                                negativePositiveValues.Add(gridCellItems);
                                            }

                                            // Set before the write, so CellValueChanged
                                            // subscribers see MultiplePaste as true for this cell.
                                            IsMultiplePaste(true);

                                            if (isRenveFenFormat)
                                            {
                                                // Currency, decimal, units-of-measure and permil
                                                // cells are the numeric targets; a cell of any other
                                                // type gets the record's text.
                                                if (cellTag.CellType != CellType.CurrencyValue && cellTag.CellType != CellType.DecimalValue
                                                    && cellTag.CellType != CellType.UnitsOfMeasure && cellTag.CellType != CellType.Permil)
                                                {
                                                    // The record is found by the same offsets as the
                                                    // text field; DoCopy wrote one for every field that
                                                    // came from a non-null cell, so First finds it when
                                                    // the clipboard came from DoCopy.
                                                    var cellItem = renveFenClipboardRecords.First(x => x.Row == rowIndex && x.Column == columnIndex).CellItem;
                                                    Rows[row].Cells[column].Value = cellItem;
                                                }
                                                else
                                                {
                                                    decimal? valueInteger = renveFenClipboardRecords.First(x => x.Row == rowIndex && x.Column == columnIndex).Value;

                                                    // An equal value is skipped, so it does not show up
                                                    // as a change or a sign prompt; an empty target is
                                                    // never equal.
                                                    if (cellValue is decimal cellDecimal && cellDecimal == valueInteger)
                                                    {
                                                        columnIndex++;
                                                        continue;
                                                    }

                                                    // A null Value means the source held something other
                                                    // than a decimal, which a numeric cell cannot take;
                                                    // it is listed for the error message and nothing is
                                                    // written.
                                                    if (valueInteger == null)
                                                    {
                                                        unwantedItems.Add(renveFenClipboardRecords.First(x => x.Row == rowIndex && x.Column == columnIndex).CellItem);
                                                        columnIndex++;

                                                        continue;
                                                    }

                                                    // Sign check runs before the write. Records pile up
                                                    // in the shared gridCellItemRecords for this paste.
                                                    CheckForPositiveOrNegativeNumber(row, column, valueInteger, parentControl);
                                                    Rows[row].Cells[column].Value = valueInteger;
                                                }
                                            }
                                            else
                                            {
                                                // A cell that already holds the same string is
                                                // skipped; a decimal never equals the pasted string,
                                                // so numeric cells are compared after parsing below.
                                                if (cellValue != null && cellValue.Equals(value))
                                                {
                                                    columnIndex++;
                                                    continue;
                                                }

                                                if (cellTag.CellType != CellType.CurrencyValue && cellTag.CellType != CellType.DecimalValue
                                                    && cellTag.CellType != CellType.UnitsOfMeasure && cellTag.CellType != CellType.Permil)
                                                {
                                                    Rows[row].Cells[column].Value = value;
                                                }
                                                else
                                                {
                                                    // When CompleteTryParse fails, the text is listed
                                                    // for the error message, nothing is written, and the
                                                    // flag stays cleared until the next tagged cell sets
                                                    // it again.
                                                    var success = value.ToString().CompleteTryParse(out decimal? valueForssibleInteger);

                                                    if (!success)
                                                    {
                                                        unwantedItems.Add(value);
                                                        IsMultiplePaste(false);
                                                        columnIndex++;
                                                        continue;
                                                    }

                                                    decimal? resultNumber = valueForssibleInteger;

                                                    // Example: a cell holding 100 and a field parsing to
                                                    // 100.00 compare equal as decimals, so the cell is
                                                    // skipped.
                                                    if (cellValue is decimal cellDecimal && resultNumber == cellDecimal)
                                                    {
                                                        columnIndex++;
                                                        continue;
                                                    }

                                                    // Unlike the custom-format branch, the value is
                                                    // written before the sign check; the check reads the
                                                    // cell's ValueType, the row's Tag and its
                                                    // description cell.
                                                    Rows[row].Cells[column].Value = valueForssibleInteger;
                                                    CheckForPositiveOrNegativeNumber(row, column, valueForssibleInteger, parentControl);
                                                }
                                            }

                                            // When the subscribers set no ValueToUpdate,
                                            // pasteResult is null and nothing is queued for this
                                            // cell.
                                            if (pasteResult != null)
                                            {
                                                cellsWhereValueChanged.Add(pasteResult);
                                            }

                                            columnIndex++;
                                        }
                                        else
                                        {
                                            // Untagged cells are stepped over without a write.
                                            columnIndex++;
                                        }
                                    }
                                }

                                rowIndex++;
                            }

                            // gridCellItemRecords holds the sign corrections recorded so far in
                            // this paste.
                            // Only one entry per item description is kept, so a row that
                            // appears in several columns is listed once.
                            var tempGridCellItem = MoreLinq.MoreEnumerable.DistinctBy(gridCellItemRecords, x => x.ItemDecription).ToList();

                            if (tempGridCellItem.Count > 0)
                            {
                                // The prompt text sorts the distinct records into values that must
                                // become negative and values that must become positive.
                                var retString = ValuesThatNeedToBeChangeToPostiveOrNegetive(tempGridCellItem);

                                DialogResult dr = DialogResult.None;

                                // A GLRControl parent gets OK and Cancel; any other parent gets
                                // Yes, No and Cancel, where No keeps the pasted values and still
                                // sends the batch.
                                if (parentControl is GLRControl)
                                {
                                    dr = XtraMessageBox.Show("Would you like to Implement the following changes?\n" + retString, "Change sign?", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                                }
                                else
                                {
                                    dr = XtraMessageBox.Show("Would you like to Implement the following changes?\n" + retString, "Change sign?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                                }

                                if (dr == DialogResult.Yes || dr == DialogResult.OK)
                                {
                                    // Every collected record is written back, not only the
                                    // distinct ones shown. Each write raises OnCellValueChanged
                                    // and refreshes pasteResult, and the queued entry with the
                                    // same CalculationItemID then takes that new CellValue.
                                    foreach (var gridCellItems in gridCellItemRecords)
                                    {
                                        Rows[gridCellItems.RowIndex].Cells[gridCellItems.columnIndex].Value = gridCellItems.CellValue;
                                        if (pasteResult != null)
                                        {
                                            var xmlPaste = cellsWhereValueChanged.FirstOrDefault(x => x.CalculationItemID == pasteResult.CalculationItemID);

                                            if (xmlPaste != null)
                                            {
                                                xmlPaste.CellValue = pasteResult.CellValue;
                                            }
                                        }
                                    }

                                    IsMultiplePaste(false);
                                }
                                else if (dr == DialogResult.Cancel)
                                {
                                    IsMultiplePaste(false);
                                    return false;
                                }
                            }

                            var abc1 = new OneClickDataGridMultiplePasteApi();

                            // Any rejected field blocks the whole batch update and shows the
                            // rejected texts; the values already written into the grid stay.
                            if (unwantedItems.Count > 0)
                            {
                                XtraMessageBox.Show(GiveUserFeedBackOnWhatIsNotANumber(unwantedItems), "Error",
                                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            }
                            else
                            {
                                abc1.UpDateCellValuesChanges(cellsWhereValueChanged, lockInfo);
                            }

                            cellsWhereValueChanged = new List<XmlDataGridMultiplePaste>();

                            IsMultiplePaste(false);

                        }
                    }
                    finally
                    {
                        cellsWhereValueChanged = new List<XmlDataGridMultiplePaste>();

                        // Refreshes the status control and the program view for its Identity; when
                        // no StatusControl was found, the call fails and the empty catch skips the
                        // refresh.
                        try
                        {
                            statusControl.DoRefresh();
                            Program.DoRefresh(statusControl.Identity);
                        }
                        catch
                        {

                        }

                        // Runs on every exit, early returns included, and leaves the current cell
                        // writable whatever its ReadOnly flag was before the paste.
                        if (CurrentCell != null)
                        {
                            CurrentCell.ReadOnly = false;
                        }
                    }

                    return true;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Builds the error text for rejected fields: a fixed message followed by one bullet per
        /// distinct text, so "abc", "abc" and "x" give two bullets. An empty list gives an empty
        /// string.
        /// </summary>
        public static string GiveUserFeedBackOnWhatIsNotANumber(List<string> unwantedItems)
        {
            using (traceManager.TraceMethodWithLevel(LogEventLevel.Information, parameters: new { unwantedItems }))
            {
                try
                {
                    if (unwantedItems.Count > 0)
                    {
                        var CleanunwantedItems = new List<string>(new HashSet<string>(unwantedItems));

                        var sb = new System.Text.StringBuilder();
                        sb.AppendLine("Your changes were not successful because description item(s) were detected in the pasted block, where numeric values were required. Please remove the description item(s) and replace them with the appropriate numbers before attempting again.");

                        foreach (var item in CleanunwantedItems)
                        {
                            sb.AppendLine("• " + item);
                        }

                        return sb.ToString();
                    }

                    return string.Empty;

                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Builds the sign prompt text after removing duplicates by the record type's own equality.
        /// Example: a record for Rent with CellValue -12.5 and Negetive false appears as "• Rent
        /// =&gt; -12.50" under the positive heading.
        /// </summary>
        public static string ValuesThatNeedToBeChangeToPostiveOrNegetive(List<GridCellItemRecords> rowAndCellInformation)
        {
            using (traceManager.TraceMethodWithLevel(LogEventLevel.Information, parameters: new { rowAndCellInformation }))
            {
                try
                {
                    if (rowAndCellInformation.Count > 0)
                    {
                        var bob = new List<GridCellItemRecords>(new HashSet<GridCellItemRecords>(rowAndCellInformation));
                        // GroupBy keeps groups in order of first appearance, so the heading shown
                        // first depends on the first record's flag.
                        var newlist = bob.GroupBy(item => item.Negetive);

                        var sb = new System.Text.StringBuilder();

                        foreach (var item in newlist)
                        {
                            if (item.Key)
                            {
                                sb.AppendLine("The following values need to be negative:");
                            }
                            else
                            {
                                sb.AppendLine("The following values need to be positive:");
                            }

                            foreach (var list in item)
                            {
                                sb.AppendLine($"• {list.ItemDecription} => {list.CellValue:F2}");
                            }

                            sb.AppendLine();
                        }

                        return sb.ToString();
                    }

                    return string.Empty;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Walks up the Parent chain from the given control, not counting the control itself, and
        /// returns the first RefreshControl found, or null once the top is reached.
        /// </summary>
        public Control FindParentRenveFenControl(Control currentControl)
        {
            using (traceManager.TraceMethod(LogEventLevel.Information, parameters: new { currentControl }))
            {
                try
                {
                    // Get the parent of the specified control
                    while (true)
                    {
                        var parentControl = currentControl.Parent;

                        // Check if there is a parent of the specified control
                        if (parentControl == null)
                        {
                            return null;
                        }

                        if (parentControl is RefreshControl)
                        {
                            return parentControl;
                        }

                        currentControl = parentControl;
                    }
                }
                catch (Exception)
                {

                    throw;
                }
            }
        }

        #region Overrides

        /// <summary>
        /// The item names are the keys editContextMenu_Opening uses to switch the items on and off.
        /// </summary>
        private void CreateContextMenu()
        {
            using (traceManager.TraceMethod())
            {
                try
                {
                    _editContextMenu = new ContextMenuStrip();

                    var copyItem = new ToolStripMenuItem("&Copy");
                    copyItem.Click += copyItem_Click;
                    copyItem.Name = "oneClickCopyItem";

                    _editContextMenu.Items.Add(copyItem);

                    var pasteItem = new ToolStripMenuItem("&Paste");
                    pasteItem.Click += pasteItem_Click;
                    pasteItem.Name = "oneClickPasteItem";

                    _editContextMenu.Items.Add(pasteItem);

                    var sep = new ToolStripSeparator();
                    sep.Name = "oneClickSepItem";

                    _editContextMenu.Items.Add(sep);

                    _editContextMenu.Opening += editContextMenu_Opening;

                }
                catch (Exception)
                {

                    throw;
                }
            }
        }

        /// <summary>
        /// Starts with both items disabled, then enables Copy for a text box cell with a value, and
        /// Paste only when the clipboard has text and both the grid and a text box current cell are
        /// writable.
        /// </summary>
        private void editContextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            using (traceManager.TraceMethod(LogEventLevel.Verbose, parameters: new { sender, e }))
            {
                try
                {
                    _editContextMenu.Items["oneClickCopyItem"].Enabled = false;
                    _editContextMenu.Items["oneClickPasteItem"].Enabled = false;

                    if (CurrentCell is DataGridViewTextBoxCell)
                    {
                        if (CurrentCell.Value != null)
                        {
                            _editContextMenu.Items["oneClickCopyItem"].Enabled = true;
                        }
                    }

                    if (Clipboard.ContainsText() && !ReadOnly && CurrentCell != null && !CurrentCell.ReadOnly && CurrentCell is DataGridViewTextBoxCell)
                    {
                        _editContextMenu.Items["oneClickPasteItem"].Enabled = true;
                    }
                }
                catch (Exception)
                {

                    throw;
                }
            }
        }

        private void copyItem_Click(object sender, EventArgs e)
        {
            using (traceManager.TraceMethod(LogEventLevel.Verbose, parameters: new { sender, e }))
            {
                try
                {
                    DoCopy();
                }
                catch (Exception)
                {

                    throw;
                }
            }
        }

        /// <summary>
        /// CancelEdit discards uncommitted editor text, so the EndEdit inside DoPaste has nothing
        /// to commit; Refresh repaints the grid before the paste reads it.
        /// </summary>
        private void pasteItem_Click(object sender, EventArgs e)
        {
            using (traceManager.TraceMethod(LogEventLevel.Verbose, parameters: new { sender, e }))
            {
                try
                {
                    CancelEdit();
                    Refresh();
                    DoPaste();
                }
                catch (Exception)
                {

                    throw;
                }
            }
        }

        /// <summary>
        /// Replaces the single-click columns with the given instances; each one must belong to this
        /// grid.
        /// </summary>
        public void DefineSingleClickColumns(params DataGridViewColumn[] columns)
        {
            using (traceManager.TraceMethodWithLevel(LogEventLevel.Information, parameters: new { columns }))
            {
                try
                {
                    // The list is cleared first, so a foreign column stops the loop with only the
                    // columns before it kept; passing no columns makes every writable text box
                    // column single-click.
                    _singleClickColumns.Clear();

                    foreach (var column in columns)
                    {
                        if (Columns.IndexOf(column) == -1)
                        {
                            throw new ArgumentException("Instance of column (" + column.Name + ") is not in this DataGridView");
                        }

                        _singleClickColumns.Add(column);
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// The same replacement by index; an index below zero or at or past Columns.Count throws
        /// and keeps only the columns added before it.
        /// </summary>
        public void DefineSingleClickColumns(params int[] columnIndexes)
        {
            using (traceManager.TraceMethodWithLevel(LogEventLevel.Information, parameters: new { columnIndexes }))
            {
                try
                {
                    _singleClickColumns.Clear();

                    foreach (int index in columnIndexes)
                    {
                        if ((index < 0) || (index >= Columns.Count))
                        {
                            throw new ArgumentOutOfRangeException("Column index (" + index.ToString() + ") is out of range");
                        }

                        _singleClickColumns.Add(Columns[index]);
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Adds a sign correction to gridCellItemRecords when the row's validation enforces a sign
        /// that the value breaks. Returns null when the grid is redrawing, when the cell's
        /// ValueType is neither decimal nor int, when the row has no Row tag, or when the row has
        /// no usable Validate entry.
        /// </summary>
        public List<GridCellItemRecords> CheckForPositiveOrNegativeNumber(int rowIndex, int columnIndex, decimal? resultNumber, Control parentControl)
        {
            using (traceManager.TraceMethodWithLevel(LogEventLevel.Information, parameters: new { rowIndex, columnIndex, resultNumber, parentControl }))
            {
                try
                {
                    var gridCellItem = new GridCellItemRecords();

                    if (Redrawing)
                    {
                        return null;
                    }

                    Type cellTypeValue = Rows[rowIndex].Cells[columnIndex].ValueType;
                    if (cellTypeValue != typeof(decimal) && cellTypeValue != typeof(int))
                    {
                        return null;
                    }

                    var gridRow = Rows[rowIndex].Tag as Row;

                    if (gridRow == null)
                    {
                        return null;
                    }

                    Validate validate = null;
                    if (gridRow.LocalData.ContainsKey("Validate"))
                    {
                        validate = gridRow.LocalData["Validate"] as Validate;
                    }

                    // A null Skip counts as true, so only rows whose validation sets Skip to false
                    // are checked.
                    if (validate == null || !validate.IsPopulated || validate.Skip.GetValueOrDefault(true))
                    {
                        return null;
                    }

                    // Example: 250 in a row whose validation expects negative numbers adds a
                    // record with the flag true, and -40 in a row expecting positive numbers adds
                    // one with the flag false. Zero and null add nothing, because both comparisons
                    // are false for them.
                    if (validate.EnforceSign)
                    {
                        if (resultNumber > 0 && validate.NegativeNumbers)
                        {
                            AddGridCellItemRecord(validate.NegativeNumbers);
                        }
                        else if (resultNumber < 0 && !validate.NegativeNumbers)
                        {
                            AddGridCellItemRecord(validate.NegativeNumbers);
                        }
                    }

                    // Returns the whole shared list, not only this call's record.
                    return gridCellItemRecords;

                    void AddGridCellItemRecord(bool negativeNumbersFlag)
                    {
                        GridCellItemRecords record;

                        // The item description comes from column 1 under a GLRControl and from
                        // column 0 elsewhere; GetGridCellItemRecords builds the record from it and
                        // the flag.
                        if (parentControl is GLRControl)
                        {
                            record = gridCellItem.GetGridCellItemRecords(columnIndex, rowIndex, (string)Rows[rowIndex].Cells[1].Value, resultNumber, negativeNumbersFlag);
                        }
                        else
                        {
                            record = gridCellItem.GetGridCellItemRecords(columnIndex, rowIndex, (string)Rows[rowIndex].Cells[0].Value, resultNumber, negativeNumbersFlag);
                        }

                        gridCellItemRecords.Add(record);
                    }
                }
                catch (Exception)
                {

                    throw;
                }
            }
        }

        /// <summary>
        /// Left-clicking the current cell of a writable text box column starts editing at once;
        /// right-clicking makes the clicked cell current or shows the edit menu. Every other case
        /// goes to the base grid.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            using (traceManager.TraceMethod(LogEventLevel.Verbose, parameters: new { e }))
            {
                try
                {
                    // Any held modifier key hands the click to the base grid, so Ctrl and Shift
                    // selection still work.
                    if (ModifierKeys != 0)
                    {
                        base.OnMouseDown(e);
                        return;
                    }

                    if (e.Button == MouseButtons.Left)
                    {
                        var hit = HitTest(e.X, e.Y);

                        // Non-cell areas, non-text columns and read-only columns get the grid's
                        // normal handling.
                        if (hit.Type != DataGridViewHitTestType.Cell || !(Columns[hit.ColumnIndex] is DataGridViewTextBoxColumn) ||
                            Columns[hit.ColumnIndex].ReadOnly)
                        {
                            base.OnMouseDown(e);
                        }
                        else if (_singleClickColumns.Count >= 1 && _singleClickColumns.IndexOf(Columns[hit.ColumnIndex]) == -1)
                        {
                            base.OnMouseDown(e);
                        }
                        else
                        {
                            var cell = Rows[hit.RowIndex].Cells[hit.ColumnIndex];

                            // Only a click on the cell that is already current starts editing
                            // here; the first click on any other cell goes to the base grid, which
                            // moves the current cell.
                            if (((CurrentCell == cell) || (CurrentCell == cell)))
                            {
                                if (CurrentCell.IsInEditMode)
                                {
                                    base.OnMouseDown(e);
                                }
                                else
                                {
                                    BeginEdit(SelectAllOnClick);
                                    if (SelectAllOnClick == false)
                                    {
                                        if (EditingControl is TextBoxBase control)
                                        {
                                            control.SelectAll();

                                            // Example: a click at e.X 137 in a column starting at
                                            // 100, with the editor's Left at 3, gives xPos 34,
                                            // which is packed as lParam 34 because the y word is
                                            // 0.
                                            int xPos = e.X - hit.ColumnX - EditingControl.Left;
                                            int cursorPos = MakeLong(xPos, 0);
                                            SendMessage(EditingControl.Handle, WM_LBUTTONDOWN, 0, cursorPos);
                                            SendMessage(EditingControl.Handle, WM_LBUTTONUP, 0, cursorPos);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                base.OnMouseDown(e);
                            }
                        }

                    }
                    else if (e.Button == MouseButtons.Right)
                    {
                        // A right click that should make the cell current is passed on as a left
                        // press, so the base grid moves the current cell and selection to the
                        // clicked cell.
                        if (MakeCurrentOnRightClick == false)
                        {
                            base.OnMouseDown(e);
                        }
                        else
                        {
                            var hit = HitTest(e.X, e.Y);

                            if (hit.Type != DataGridViewHitTestType.Cell)
                            {
                                base.OnMouseDown(e);
                            }
                            else
                            {
                                var cell = Rows[hit.RowIndex].Cells[hit.ColumnIndex];

                                if (CurrentCell != cell)
                                {
                                    MouseEventArgs me = new MouseEventArgs(MouseButtons.Left, e.Clicks, e.X, e.Y, e.Delta);
                                    base.OnMouseDown(me);
                                }
                                else
                                {
                                    if (EditingControl != null)
                                    {
                                        // Giving the editor an empty menu keeps the text box's own
                                        // menu from appearing alongside this one.
                                        EditingControl.ContextMenuStrip = new ContextMenuStrip();
                                    }

                                    if (_editContextMenu == null)
                                    {
                                        CreateContextMenu();
                                    }

                                    _editContextMenu.Show(this, e.X, e.Y);

                                    base.OnMouseDown(e);
                                }
                            }
                        }
                    }
                    else
                    {
                        base.OnMouseDown(e);
                    }
                }
                catch (Exception)
                {

                    throw;
                }
            }
        }

        /// <summary>
        /// Routes Shift+Insert and Ctrl+V to DoPaste and Ctrl+C and Ctrl+Insert to DoCopy; when the
        /// copy or paste returns false, the key falls through to the base grid.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            using (traceManager.TraceMethod(parameters: new { msg, keyData }))
            {
                try
                {
                    var keyCode = keyData & Keys.KeyCode;
                    // Modifiers are compared exactly, so Ctrl+Shift+V or Ctrl+Alt+C go to the base
                    // grid unchanged.
                    var modifiers = keyData & Keys.Modifiers;
                    bool isPasteCommand = false;

                    if (modifiers == Keys.Shift)
                    {
                        if (keyCode == Keys.Insert)
                        {
                            isPasteCommand = true;
                        }
                    }
                    else if (modifiers == Keys.Control)
                    {
                        if (keyCode == Keys.V)
                        {
                            isPasteCommand = true;
                        }
                        else if (keyCode == Keys.C)
                        {
                            if (DoCopy())
                            {
                                return true;
                            }
                        }
                        else if (keyCode == Keys.Insert)
                        {
                            if (DoCopy())
                            {
                                return true;
                            }
                        }
                    }

                    if (!isPasteCommand)
                    {
                        return base.ProcessCmdKey(ref msg, keyData);
                    }

                    if (!DoPaste())
                    {
                        return base.ProcessCmdKey(ref msg, keyData);
                    }

                    return true;
                }
                catch (Exception)
                {

                    throw;
                }
            }
        }

        /// <summary>
        /// Packs two 16-bit words into a Win32 lParam. The low word is masked, so a negative x such
        /// as -2 becomes 0xFFFE in the low word instead of setting the high word's bits.
        /// </summary>
        private int MakeLong(int loWord, int hiWord)
        {
            using (traceManager.TraceMethod(parameters: new {loWord, hiWord }))
            {
                try
                {
                    return (((hiWord << 16) | (loWord & 0xffff)));
                }
                catch (Exception)
                {

                    throw;
                }
            }
        }

        #endregion
    }
}
