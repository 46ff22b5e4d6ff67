/*
 * A DataGridView subclass that starts editing a text-box cell on the first left click and, on
 * right click, makes the clicked cell current and shows its own Copy/Paste menu. Copy and paste
 * are reached from that menu and from Ctrl+C, Ctrl+Insert, Ctrl+V and Shift+Insert in
 * ProcessCmdKey, and both paths share DoCopy and DoPaste. Their boolean result decides whether the
 * key is consumed or passed on to the base grid. Copy writes tab-delimited text and CSV for a
 * multi-cell selection, and paste writes one clipboard line per cell, storing numbers as decimals.
 * Cell painting draws button cells with an icon chosen by the cell's Tag string.
 * singleClickColumns limits one-click editing to chosen columns; when it is empty, every editable
 * text-box column qualifies.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using RenveFen.Helpers;
using System.Runtime.InteropServices;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Helpers.GridView
{
/// <summary>
/// Adds one-click editing, a copy/paste menu and clipboard shortcuts on top of
/// RedrawingDataGridView; the three public flags and the single-click column list tune these
/// behaviours.
/// </summary>
public class OneClickEditDataGridView: RedrawingDataGridView
{
    /// <summary>
    /// Used by OnMouseDown to replay a left click into the editing text box, so the caret lands
    /// where the user clicked.
    /// </summary>
    [DllImport("user32.dll")]
    static extern bool SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

    const int WM_LBUTTONDOWN = 0x0201;
    const int WM_LBUTTONUP = 0x0202;

    bool addEditContextMenu = true;
    bool makeCurrentOnRightClick = true;
    bool selectAllOnClick = true;

    /// <summary>
    /// When true, button cells keep their painted background but get no Add/Delete/Up/Down icon
    /// drawn over them.
    /// </summary>
    public bool OverideCellSkinButtons;

    /// <summary>
    /// Built by CreateContextMenu and shared between the grid's ContextMenuStrip and the explicit
    /// Show call on right click; its items are found by name in editContextMenu_Opening.
    /// </summary>
    private ContextMenuStrip _editContextMenu;

    [Browsable(true), Description("Add a default editing context menu on right-clicking."), DefaultValue(true)]
    public bool AddEditContextMenu
    {
        get
        {
            return this.addEditContextMenu;
        }
        set
        {
            this.addEditContextMenu = value;
        }
    }

    [Browsable(true), Description("Make the cell under the mouse the current cell on right-clicking."), DefaultValue(true)]
    public bool MakeCurrentOnRightClick
    {
        get
        {
            return this.makeCurrentOnRightClick;
        }
        set
        {
            this.makeCurrentOnRightClick = value;
        }
    }

    [Browsable(true), Description("Select cell contents on click."), DefaultValue(true)]
    public bool SelectAllOnClick
    {
        get
        {
            return this.selectAllOnClick;
        }
        set
        {
            this.selectAllOnClick = value;
        }
    }

    /// <summary>
    /// Columns allowed to start editing on a single click; empty means no restriction. Filled only
    /// through DefineSingleClickColumns, which clears it first.
    /// </summary>
    List<DataGridViewColumn> singleClickColumns;

    public OneClickEditDataGridView()
        :
        base()
    {
        try
        {
            // The context menu must exist before it is assigned as the grid's menu, and the column
            // list before any mouse event can read it.
            this.DoubleBuffered = true;
            AddEditContextMenu = false;
            CreateContextMenu();
            this.ContextMenuStrip = _editContextMenu;
            this.singleClickColumns = new List<DataGridViewColumn>();

            // The paint handlers are attached here; the SelectionChanged handler is attached only
            // inside InitializeComponent.
            CellPainting += new DataGridViewCellPaintingEventHandler(OneClickEditDataGridView_CellPainting);
            RowPostPaint += new DataGridViewRowPostPaintEventHandler(OneClickEditDataGridView_RowPostPaint);
            RowPrePaint += new DataGridViewRowPrePaintEventHandler(OneClickEditDataGridView_RowPrePaint);
        }
        catch (Exception ex)
        {
            throw;
        }
    }

    private  void OneClickEditDataGridView_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
    {

        // Any exception from repainting the row is swallowed, so one failing row does not abort
        // the paint pass for the rest.
        try
        {
            e.PaintCells(e.ClipBounds, DataGridViewPaintParts.None);
        }
        catch
        {
        }
    }

    private  void OneClickEditDataGridView_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
    {
        try
        {
            e.PaintCells(e.ClipBounds, DataGridViewPaintParts.None);
        }
        catch
        { }
    }

    private void OneClickEditDataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
    {
        try
        {
            // A column or row index of -1 means a header cell; returning leaves e.Handled false,
            // so headers keep the default painting.
            if (e.ColumnIndex == -1 || e.RowIndex == -1) return;

            if (Columns[e.ColumnIndex].CellType == typeof(DataGridViewButtonCell))
            {
                DataGridViewButtonCell btn = (DataGridViewButtonCell)Rows[e.RowIndex].Cells[e.ColumnIndex];
                // A button with a Tag gets the normal control colour and one without gets the
                // lighter colour, so untagged buttons stand out before the icon step.
                e.CellStyle.BackColor = btn.Tag != null ? SystemColors.Control : SystemColors.ControlLight;

                //button background
                e.Paint(e.CellBounds, DataGridViewPaintParts.Background | DataGridViewPaintParts.ContentBackground | DataGridViewPaintParts.ContentForeground | DataGridViewPaintParts.ErrorIcon | DataGridViewPaintParts.Focus | DataGridViewPaintParts.SelectionBackground);

                // The icon is stretched to the whole cell bounds; a Tag whose text is none of the
                // four names draws no icon but still gets the background above.
                if (!OverideCellSkinButtons && btn.Tag != null)
                {
                    e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                    if (btn.Tag.ToString() == "Add") e.Graphics.DrawImage(Properties.Resources.add, e.CellBounds);
                    if (btn.Tag.ToString() == "Delete") e.Graphics.DrawImage(Properties.Resources.delete, e.CellBounds);
                    if (btn.Tag.ToString() == "Up") e.Graphics.DrawImage(Properties.Resources.triangle_up, e.CellBounds);
                    if (btn.Tag.ToString() == "Down") e.Graphics.DrawImage(Properties.Resources.triangle_down, e.CellBounds);
                }

                // Marking the event handled stops the grid from painting the cell again over the
                // custom drawing.
                e.Handled = true;
            }
            else
            {
                // Both skin cases paint every part with the default renderer and then mark the
                // cell handled.
                if (GraphicsHelpers.GetSkinID() == 0)
                {
                    e.Paint(e.CellBounds, DataGridViewPaintParts.All);
                }
                else
                {
                    e.Paint(e.CellBounds, DataGridViewPaintParts.All);
                }
                e.Handled = true;
            }

        }
        catch (Exception ex)
        {
            throw;
        }
    }

    /// <summary>
    /// Copies the selection to the clipboard and returns true only if something was placed there;
    /// ProcessCmdKey uses false to fall back to the base grid's handling.
    /// </summary>
    private bool DoCopy()
    {
        try
        {
            if (SelectedCells != null)
            {
                string selectedCellsClipBoardString = "";
                string selectedCellsClipBoardString_csv = "";
                Dictionary<string, DataGridViewTextBoxCell> cellsDict = new Dictionary<string, DataGridViewTextBoxCell>();
                // With several cells selected, the output covers the bounding rectangle of the
                // selection, so gaps in it become empty fields.
                if (SelectedCells.Count > 1)
                {
                    int minRow = int.MaxValue;
                    int maxRow = 0;
                    int minCol = int.MaxValue;
                    int maxCol = 0;

                    for (int i = 0; i < SelectedCells.Count; i++)
                    {
                        if (SelectedCells[i].RowIndex > maxRow) maxRow = SelectedCells[i].RowIndex;
                        if (SelectedCells[i].RowIndex < minRow) minRow = SelectedCells[i].RowIndex;
                        if (SelectedCells[i].ColumnIndex > maxCol) maxCol = SelectedCells[i].ColumnIndex;
                        if (SelectedCells[i].ColumnIndex < minCol) minCol = SelectedCells[i].ColumnIndex;

                        // The key is "column|row". The cast and Add sit in an empty catch, so
                        // cells that are not text-box cells, or a duplicate key, are skipped and
                        // later print as empty fields.
                        string t = string.Format("{0}|{1}", SelectedCells[i].ColumnIndex, SelectedCells[i].RowIndex);
                        try { cellsDict.Add(t, (DataGridViewTextBoxCell)SelectedCells[i]); }
                        catch { }
                    }

                    // Example: cells (col 1,row 0)="a", (col 2,row 0)="b", (col 1,row 1)="c" give
                    // a 2x2 rectangle and the text "a\tb\t\r\nc\t\t\r\n"; every field, including
                    // the last in a row, is followed by a tab.
                    for (int r = minRow; r <= maxRow; r++)
                    {
                        for (int c = minCol; c <= maxCol; c++)
                        {
                            string tpCellKey = c.ToString() + "|" + r.ToString();

                            DataGridViewTextBoxCell xcell = null;
                            try
                            {
                                if (cellsDict.ContainsKey(tpCellKey)) xcell = cellsDict[tpCellKey];
                            }
                            catch { }
                            if (xcell != null)
                            {
                                if (xcell.Value != null)
                                {
                                    // A line break would split the row in tab-delimited text, so
                                    // it becomes a space there; the CSV copy keeps it and wraps
                                    // the field in double quotes instead.
                                    if (xcell.Value.ToString().Contains("\n"))
                                    {
                                        selectedCellsClipBoardString += xcell.Value.ToString().Replace("\n", " ") + "\t";
                                        selectedCellsClipBoardString_csv += "\"" + xcell.Value.ToString() + "\",";
                                    }
                                    else
                                    {
                                        selectedCellsClipBoardString += xcell.Value.ToString() + "\t";
                                        selectedCellsClipBoardString_csv += xcell.Value.ToString() + ",";
                                    }
                                }
                                else
                                {
                                    selectedCellsClipBoardString += "\t";
                                    selectedCellsClipBoardString_csv += ",";
                                }
                            }
                            else
                            {
                                selectedCellsClipBoardString += "\t";
                                selectedCellsClipBoardString_csv += ",";
                            }
                        }
                        selectedCellsClipBoardString += "\r\n";
                        selectedCellsClipBoardString_csv += "\r\n";
                    }
                }
                else
                {
                    string selectedNonTableCellText = "";

                    // With one or no cell selected, copying takes the highlighted text when
                    // editing in a DataGridViewCustomTextBoxEditingControl, else the current
                    // cell's value, else the single selected cell's value.
                    if (IsCurrentCellInEditMode)
                    {
                        DataGridViewCustomTextBoxEditingControl txtBox = EditingControl as DataGridViewCustomTextBoxEditingControl;
                        if (txtBox != null)
                        {
                            if (txtBox.SelectedText != null)
                                selectedNonTableCellText = txtBox.SelectedText;
                        }
                        else if (CurrentCell != null && CurrentCell.Value != null)
                            selectedNonTableCellText = CurrentCell.Value.ToString();
                    }
                    else
                        if (SelectedCells.Count == 1)
                        {
                            if (SelectedCells[0].Value != null)
                                selectedNonTableCellText = SelectedCells[0].Value.ToString();
                        }

                    // An empty result clears the clipboard and returns false, so a copy never
                    // leaves stale content behind.
                    if (selectedNonTableCellText.Length > 0)
                    {
                        System.Windows.Forms.Clipboard.SetText(selectedNonTableCellText);
                        return true;
                    }
                    else
                    {
                        System.Windows.Forms.Clipboard.Clear();
                        return false;
                    }
                }
                if (selectedCellsClipBoardString.Length > 0)
                {
                    //sets the output to Text format that is tab delimited
                    DataObject d = new DataObject();
                    d.SetText(selectedCellsClipBoardString);

                    //also export the CSV format
                    MemoryStream memStream = new MemoryStream(Encoding.UTF8.GetBytes(selectedCellsClipBoardString_csv));
                    d.SetData(DataFormats.CommaSeparatedValue, memStream);

                    // Passing true asks Windows to keep the data on the clipboard after the
                    // application exits.
                    Clipboard.SetDataObject(d, true);
                    return true;
                }
                else return false;
            }
            else
            {
                // Reached only when SelectedCells is null; it copies from the current text-box
                // cell instead.
                if (this.CurrentCell != null && this.CurrentCell is DataGridViewTextBoxCell)
                {
                    if (this.CurrentCell.IsInEditMode)
                    {
                        System.Windows.Forms.DataGridViewTextBoxEditingControl txtCtrl = EditingControl as DataGridViewTextBoxEditingControl;
                        // When text is highlighted in the editor, only that part is copied;
                        // otherwise the whole cell value is.
                        if (txtCtrl.SelectionLength > 0)
                        {
                            System.Windows.Forms.Clipboard.SetText(txtCtrl.SelectedText);
                            return true;
                        }
                        else
                        {
                            if (CurrentCell.Value != null)
                            {
                                if (CurrentCell.ValueType == typeof(decimal))
                                {
                                    // Decimal values are copied rounded to two places, for example
                                    // 3.14159 becomes "3.14".
                                    decimal dval = Math.Round((decimal)CurrentCell.Value, 2);
                                    System.Windows.Forms.Clipboard.SetText(dval.ToString());
                                }
                                else
                                {
                                    System.Windows.Forms.Clipboard.SetText(CurrentCell.Value.ToString());
                                }
                                return true;
                            }
                        }
                    }
                    else
                    {
                        if (CurrentCell.Value != null)
                        {
                            if (CurrentCell.ValueType == typeof(decimal))
                            {
                                decimal dval = Math.Round((decimal)CurrentCell.Value, 2);
                                System.Windows.Forms.Clipboard.SetText(dval.ToString());
                            }
                            else
                            {
                                System.Windows.Forms.Clipboard.SetText(CurrentCell.Value.ToString());
                            }
                            return true;
                        }
                    }
                }

            }
            return false;
        }
        catch (Exception ex)
        {
            throw;
        }
    }

    /// <summary>
    /// Pastes clipboard text into the grid and returns true when the paste was handled, including
    /// when the user cancels the warning; it returns false when there is no text or no selected
    /// cell, so the base grid can handle the key.
    /// </summary>
    private bool DoPaste()
    {
        try
        {
            if (Clipboard.ContainsText())
            {
                if (SelectedCells != null)
                {
                    var pasteCellsString = Clipboard.GetText();
                    // Line endings are normalised to "\n" and trailing ones removed, so a copy
                    // ending in "\r\n" does not yield a final empty value.
                    pasteCellsString = pasteCellsString.Replace("\r\n", "\n").Replace("\r", "\n");
                    while (pasteCellsString.EndsWith("\n") || pasteCellsString.EndsWith("\r"))
                    {
                        pasteCellsString = pasteCellsString.Remove(pasteCellsString.Length - 1);
                    }

                    // Each line becomes one value; tabs are not split, so a line with several
                    // fields goes whole into one cell.
                    var rowTexts = pasteCellsString.Split('\n');
                    // With several cells selected, lines are handed out in order to the writable
                    // text-box cells, sorted by row.
                    if (SelectedCells.Count > 1)
                    {
                        //Get a list of all cells that have not been made Read Only and sort them by row
                        List<System.Drawing.Point> visibleCellsSelected = SelectedCells.OfType<DataGridViewTextBoxCell>().Where(cell => !cell.ReadOnly).OrderBy(cell => cell.RowIndex).Select(cell => new System.Drawing.Point(cell.RowIndex, cell.ColumnIndex)).ToList();

                        // textIndx moves forward for every cell, including cells skipped because
                        // their value is null, so such a cell still uses up a line.
                        int textIndx = 0;
                        foreach (System.Drawing.Point selectedCellIndex in visibleCellsSelected)
                        {
                            if (textIndx >= rowTexts.Length) break;
                            if (Rows[selectedCellIndex.X].Cells[selectedCellIndex.Y] != null && Rows[selectedCellIndex.X].Cells[selectedCellIndex.Y].Value != null )
                            {
                                // PrepareNumberString returns an invariant number string or empty;
                                // empty means the line is not a number and the raw line is used.
                                string rowText = PrepareNumberString(rowTexts[textIndx]);
                                if (rowText.Length == 0) rowText = rowTexts[textIndx];
                                
                                //Anything pasted with decimals will convert to invariantCulture
                                //Anything not decimal will convert back to EditFormatting, which would be currentCulture
                                if (decimal.TryParse(rowText,System.Globalization.NumberStyles.Any,System.Globalization.CultureInfo.InvariantCulture,out decimal dvalue))
                                    Rows[selectedCellIndex.X].Cells[selectedCellIndex.Y].Value = dvalue;
                                else
                                    Rows[selectedCellIndex.X].Cells[selectedCellIndex.Y].Value = rowText;
                            }
                            textIndx++;
                        }
                        return true;
                    }
                    else
                    {
                        if (SelectedCells.Count == 1)
                        {
                            // Pasting several lines into one cell overwrites a run of cells down
                            // the column, so the user confirms first; Button2 (Cancel) is the
                            // default, and cancelling returns true so nothing else handles the
                            // key.
                            if (rowTexts.Count() > 1)
                            {
                                if (XtraMessageBox.Show("You are pasting multiple values. If you continue, multiple cell values will be updated at once.\n\nIt is recommended that you do an export of this sheet before continuing, so as to have a record of the values that will be replaced.\n\nAre you sure that you would like to continue?", "Pasting Multiple Values", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) != System.Windows.Forms.DialogResult.OK)
                                    return true;
                            }
                            // Commits any edit in progress before values are written directly to
                            // cells.
                            EndEdit();

                            var selectedCell = SelectedCells[0];
                            int startRow = SelectedCells[0].RowIndex;
                            int startCol = SelectedCells[0].ColumnIndex;
                            // Lines fill the starting column downwards, one row per line; a
                            // read-only cell is skipped but still uses up its line.
                            foreach (var rowText in rowTexts)
                            {
                                if (!Rows[startRow].Cells[startCol].ReadOnly)
                                {
                                    string rtext =PrepareNumberString(rowText);
                                    if (rtext.Length == 0) rtext = rowText;

                                    //Anything pasted with decimals will convert to invariantCulture
                                    //Anything not decimal will convert back to EditFormatting, which would be currentCulture
                                    if (decimal.TryParse(rtext, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out decimal dvalue))
                                        Rows[startRow].Cells[startCol].Value = dvalue;
                                    else
                                        Rows[startRow].Cells[startCol].Value = rtext;
                                }
                                startRow += 1;
                                // Pasting stops at the last row, so extra lines are dropped rather
                                // than adding rows.
                                if (startRow >= Rows.Count) return true;
                            }
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        catch (Exception ex)
        {

            throw;
        }
    }

    /// <summary>
    /// Turns a number written in invariant or current-culture style into its invariant-culture
    /// string; returns an empty string when neither parse succeeds. Invariant parsing is tried
    /// first, so text valid in both cultures is read the invariant way.
    /// </summary>
    private static string PrepareNumberString(string text)
    {
        try
        {
            string cvtText;
            decimal d;
            if (decimal.TryParse(text, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out d))
            {
                cvtText = d.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                decimal dC;
                if (decimal.TryParse(text, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CurrentCulture, out dC))
                {
                    cvtText = dC.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                    cvtText = String.Empty;
            }
            return cvtText;
        }
        catch (Exception ex)
        {
            throw;
        }
    }

    /// <summary>
    /// Creates the Copy and Paste items with fixed names that editContextMenu_Opening looks up by
    /// key, plus a named separator after them.
    /// </summary>
    private void CreateContextMenu()
    {
        try
        {
            _editContextMenu = new ContextMenuStrip();
            ToolStripMenuItem copyItem = new ToolStripMenuItem("&Copy");
            copyItem.Click += new EventHandler(copyItem_Click);
            copyItem.Name = "oneClickCopyItem";
            _editContextMenu.Items.Add(copyItem);
            ToolStripMenuItem pasteItem = new ToolStripMenuItem("&Paste");
            pasteItem.Click += new EventHandler(pasteItem_Click);
            pasteItem.Name = "oneClickPasteItem";
            _editContextMenu.Items.Add(pasteItem);
            ToolStripSeparator sepItem = new ToolStripSeparator();
            sepItem.Name = "oneClickSepItem";
            _editContextMenu.Items.Add(sepItem);

            _editContextMenu.Opening += new CancelEventHandler(editContextMenu_Opening);

        }
        catch (Exception ex)
        {
            throw;
        }
    }

    /// <summary>
    /// Both items are disabled first and re-enabled only when their condition holds, so their state
    /// never carries over from the last time the menu opened.
    /// </summary>
    void editContextMenu_Opening(object sender, CancelEventArgs e)
    {
        try
        {
            _editContextMenu.Items["oneClickCopyItem"].Enabled = false;
            _editContextMenu.Items["oneClickPasteItem"].Enabled = false;

            // Copy depends only on the current cell having a value, although DoCopy itself works
            // on the whole selection.
            if ((this.CurrentCell != null && CurrentCell is DataGridViewTextBoxCell) && CurrentCell.Value != null)
                _editContextMenu.Items["oneClickCopyItem"].Enabled = true;

            // Paste needs clipboard text and a writable grid and current cell, and the current
            // cell must be a text-box cell.
            if (Clipboard.ContainsText() && !ReadOnly && this.CurrentCell != null && !this.CurrentCell.ReadOnly && this.CurrentCell is DataGridViewTextBoxCell)
                _editContextMenu.Items["oneClickPasteItem"].Enabled = true;
        }
        catch (Exception ex)
        {
            throw;
        }
    }

    void copyItem_Click(object sender, EventArgs e)
    {
        try
        {
            DoCopy();
        }
        catch (Exception ex)
        {
            throw;
        }
    }

    void pasteItem_Click(object sender, EventArgs e)
    {
        try
        {
            DoPaste();
        }
        catch (Exception ex)
        {
            throw;
        }
    }

    /// <summary>
    /// Replaces the single-click column list; passing no columns clears it, which enables one-click
    /// editing for every text-box column.
    /// </summary>
    public void DefineSingleClickColumns(params DataGridViewColumn[] columns)
    {
        try
        {
            this.singleClickColumns.Clear();
            foreach (DataGridViewColumn c in columns)
            {
                // The list is cleared first, so if a later column fails this check, the columns
                // before it stay in the list.
                if (this.Columns.IndexOf(c) == -1)
                    throw new ArgumentException("Instance of column (" + c.Name + ") is not in this DataGridView");
                this.singleClickColumns.Add(c);
            }
        }
        catch (Exception ex)
        {
            throw;
        }
    }

    /// <summary>
    /// Same as the column overload but takes indexes, each of which must lie in 0..Columns.Count-1.
    /// </summary>
    public void DefineSingleClickColumns(params int[] columnIndexes)
    {
        try
        {
            this.singleClickColumns.Clear();
            foreach (int c in columnIndexes)
            {
                if (c < 0 || c >= this.Columns.Count)
                    throw new ArgumentOutOfRangeException("Column index (" + c.ToString() + ") is out of range");
                this.singleClickColumns.Add(this.Columns[c]);
            }
        }
        catch (Exception ex)
        {
            throw;
        }
    }

    /// <summary>
    /// Left clicks on writable text-box cells start editing at once; right clicks can move the
    /// current cell and show the edit menu. Every other case goes to the base handler unchanged.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e)
    {
        try
        {
            // Any held modifier key keeps the default behaviour, so Shift and Ctrl clicks still
            // extend or toggle the selection.
            if (ModifierKeys != System.Windows.Forms.Keys.None)
            {
                base.OnMouseDown(e);
                return;
            }

            if (e.Button == MouseButtons.Left)
            {
                System.Windows.Forms.DataGridView.HitTestInfo info = HitTest(e.X, e.Y);
                if (info.Type!= System.Windows.Forms.DataGridViewHitTestType.Cell || !(Columns[info.ColumnIndex] is DataGridViewTextBoxColumn) || Columns[info.ColumnIndex].ReadOnly/*Always single click editing*/)
                {
                    base.OnMouseDown(e);
                    return;
                }

                // A non-empty column list means only listed columns get one-click editing; the
                // rest behave normally.
                if (this.singleClickColumns.Count >= 1 && this.singleClickColumns.IndexOf(Columns[info.ColumnIndex]) == -1)
                {
                    base.OnMouseDown(e);
                    return;
                }

                System.Windows.Forms.DataGridViewCell cell = Rows[info.RowIndex].Cells[info.ColumnIndex];
                // The base handler moves the current cell; if it still is not the clicked cell
                // (for example, validation held it back), editing is not forced.
                if (this.CurrentCell != cell)
                {
                    base.OnMouseDown(e);
                    if (this.CurrentCell != cell)
                        return;
                }

                // A cell already in edit mode gets the normal click, so the text box places the
                // caret itself.
                if (this.CurrentCell.IsInEditMode)
                {
                    base.OnMouseDown(e);
                    return;
                }

                // BeginEdit(true) selects the whole content. With false, the click is replayed
                // into the text box at the clicked x and y=0 so the caret lands where the user
                // clicked.
                this.BeginEdit(selectAllOnClick);
                if (!selectAllOnClick)
                {
                    System.Windows.Forms.TextBoxBase textBox = this.EditingControl as TextBoxBase;
                    if (textBox != null)
                    {
                        textBox.SelectAll();
                        // The x is made relative to the editor. Example: e.X=130 in a column
                        // starting at 100, with the editor's Left at 2, gives 28.
                        int X = e.X - info.ColumnX - this.EditingControl.Left;
                        int lParam = this.MakeLong(X, 0);
                        SendMessage(this.EditingControl.Handle, WM_LBUTTONDOWN, 0, lParam);
                        SendMessage(this.EditingControl.Handle, WM_LBUTTONUP, 0, lParam);
                    }
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                if (!this.makeCurrentOnRightClick)
                {
                    base.OnMouseDown(e);
                    return;
                }

                System.Windows.Forms.DataGridView.HitTestInfo info = HitTest(e.X, e.Y);
                if (info.Type != System.Windows.Forms.DataGridViewHitTestType.Cell)
                {
                    base.OnMouseDown(e);
                    return;
                }

                System.Windows.Forms.DataGridViewCell cell = Rows[info.RowIndex].Cells[info.ColumnIndex];
                if (this.CurrentCell != cell)
                {
                    // The base handler only moves the current cell for a left click, so a
                    // left-button copy of the event is passed to it.
                    MouseEventArgs args = new MouseEventArgs(System.Windows.Forms.MouseButtons.Left, e.Clicks, e.X, e.Y, e.Delta);
                    base.OnMouseDown(args);
                    if (this.CurrentCell != cell)
                        return;
                }

                // The editor gets an empty menu of its own, so its own menu does not appear for
                // this right click.
                if (this.EditingControl != null)
                    this.EditingControl.ContextMenuStrip = new ContextMenuStrip();
                if (_editContextMenu == null)
                    this.CreateContextMenu();
                // The menu is shown at the click point before the base handler runs with the
                // original right-button event.
                this._editContextMenu.Show(this, e.X, e.Y);
                base.OnMouseDown(e);
            }
            else
            {
                base.OnMouseDown(e);
                return;
            }
        }
        catch (Exception ex)
        {
            throw;
        }
    }

    /// <summary>
    /// Maps Shift+Insert and Ctrl+V to DoPaste, and Ctrl+C and Ctrl+Insert to DoCopy. The modifiers
    /// must match exactly, so Ctrl+Shift+V is not caught; when the helper returns false, the key
    /// goes on to the base grid.
    /// </summary>
    protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData)
    {
        try
        {
            var keyCode = keyData & System.Windows.Forms.Keys.KeyCode;
            var modifiers = keyData & System.Windows.Forms.Keys.Modifiers;

            bool pasting = false;
            if (modifiers == System.Windows.Forms.Keys.Shift)
            {
                if (keyCode == System.Windows.Forms.Keys.Insert)
                    pasting = true;
            }
            else if (modifiers == System.Windows.Forms.Keys.Control)
            {
                if (keyCode == System.Windows.Forms.Keys.V)
                    pasting = true;
                else if (keyCode == System.Windows.Forms.Keys.C)
                {
                    if (DoCopy()) return true;
                }
                else if (keyCode == System.Windows.Forms.Keys.Insert)
                    if (DoCopy()) return true;
            }

            if (pasting)
            {
                if (DoPaste()) return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
        catch (Exception ex)
        {
            throw;
        }
    }


    /// <summary>
    /// Packs two values into a message lParam: low word in bits 0-15, high word above. &amp; binds
    /// tighter than |, so MakeLong(28, 3) = 3*65536 + 28 = 196636, and a negative low word is cut
    /// to 16 bits.
    /// </summary>
    private int MakeLong(int loWord, int hiWord) 
    {
        try
        {
            return hiWord << 16 | loWord & 0xffff;
        }
        catch (Exception ex)
        {

            throw;
        }
    }



    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
        try
        {
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // OneClickEditDataGridView
            // 
            this.SelectionChanged += OneClickEditDataGridView_SelectionChanged;
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }
        catch (Exception ex)
        {
            throw;
        }

    }
    #endregion

    /// <summary>
    /// Ends a running edit as soon as the selection grows past one cell, so multi-cell copy and
    /// paste do not work against an open text box.
    /// </summary>
    private void OneClickEditDataGridView_SelectionChanged(object sender, EventArgs e)
    {
        try
        {
            if (SelectedCells.Count > 1 && IsCurrentCellInEditMode)
                this.EndEdit();
        }
        catch (Exception ex)
        {
            throw;
        }
    }
    /// <summary>
    /// One logger is shared by every instance of this grid type.
    /// </summary>
    static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(OneClickEditDataGridView));
}
}
