// Stand-in for SpreadsheetGear (SpreadsheetGear.Windows.Forms.WorkbookView / FormulaBar): a WinForms control that shows the
// active worksheet of a workbook as a grid, keeps a range selection and runs commands through its command manager.
// Only the members RenveFen calls (003 Client base WorkbookControl), written from those callers.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using SpreadsheetGear.Commands;

namespace SpreadsheetGear.Windows.Forms
{
    public class ActiveTabChangedEventArgs : EventArgs
    {
        public ActiveTabChangedEventArgs(int tabIndex) { TabIndex = tabIndex; }
        /// <summary>The position of the newly active sheet among the workbook's sheets (-1 when there is none).</summary>
        public int TabIndex { get; }
    }
    public delegate void ActiveTabChangedEventHandler(object sender, ActiveTabChangedEventArgs e);

    public class CellBeginEditEventArgs : CancelEventArgs { }
    public delegate void CellBeginEditEventHandler(object sender, CellBeginEditEventArgs e);

    public class CellEndEditEventArgs : EventArgs { }
    public delegate void CellEndEditEventHandler(object sender, CellEndEditEventArgs e);

    public class RangeChangedEventArgs : EventArgs
    {
        public RangeChangedEventArgs(IRange range) { Range = range; }
        public IRange Range { get; }
    }
    public delegate void RangeChangedEventHandler(object sender, RangeChangedEventArgs e);

    public class RangeSelectionChangedEventArgs : EventArgs
    {
        public RangeSelectionChangedEventArgs(IRange rangeSelection) { RangeSelection = rangeSelection; }
        public IRange RangeSelection { get; }
    }
    public delegate void RangeSelectionChangedEventHandler(object sender, RangeSelectionChangedEventArgs e);

    public class RangeSelectionChangingEventArgs : CancelEventArgs
    {
        public RangeSelectionChangingEventArgs(IRange rangeSelection) { RangeSelection = rangeSelection; }
        public IRange RangeSelection { get; }
    }
    public delegate void RangeSelectionChangingEventHandler(object sender, RangeSelectionChangingEventArgs e);

    public class ShapeActionEventArgs : CancelEventArgs { }
    public delegate void ShapeActionEventHandler(object sender, ShapeActionEventArgs e);

    public class ScrollPositionChangedEventArgs : EventArgs { }
    public delegate void ScrollPositionChangedEventHandler(object sender, ScrollPositionChangedEventArgs e);

    /// <summary>A text line above the view that shows the address and formula of the active cell.</summary>
    public class FormulaBar : Control
    {
        private WorkbookView view;

        internal void Attach(WorkbookView workbookView)
        {
            view = workbookView;
            Invalidate();
        }

        /// <summary>
        /// This stub only paints the active cell's address and formula as text and takes no input,
        /// unlike the SpreadsheetGear FormulaBar, which also lets the user type and edit the
        /// formula.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var cell = view?.ActiveCell;
            if (cell == null) return;
            string text = Range.ColumnName(cell.Column) + (cell.Row + 1) + "   " + cell.Formula;
            TextRenderer.DrawText(e.Graphics, text, Font, ClientRectangle, ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
        }
    }

    /// <summary>Shows the active worksheet of the active workbook; a click selects a cell.</summary>
    public partial class WorkbookView : Control
    {
        /// <summary>
        /// Header width, column width and row height are fixed in this stub. Drawing, hit-testing
        /// and RangeToLocation therefore ignore each row's and column's own size, which
        /// SpreadsheetGear uses.
        /// </summary>
        private const int RowHeaderWidth = 40, ColumnWidth = 80, RowHeight = 20;
        private IWorkbook activeWorkbook;
        private IWorksheet activeWorksheet;
        private IRange rangeSelection;
        private FormulaBar formulaBar;

        public WorkbookView()
        {
            DoubleBuffered = true;
            ActiveWorkbookSet = Factory.GetWorkbookSet(CultureInfo.CurrentCulture);
            ActiveWorkbookSet.EndCalculate += OnWorkbookSetEndCalculate;
            ActiveWorkbook = ActiveWorkbookSet.Workbooks.Add();
        }

        /// <summary>
        /// These three flags are only stored and nothing in this stub reads them. In
        /// SpreadsheetGear they decide whether the view offers the explorer and designer commands.
        /// </summary>
        public bool AllowShapeExplorer { get; set; }
        public bool AllowWorkbookDesigner { get; set; }
        public bool AllowWorkbookExplorer { get; set; }
        /// <summary>Designer-serialised state of the workbook set; kept as given.</summary>
        public string WorkbookSetState { get; set; }

        public FormulaBar FormulaBar
        {
            get => formulaBar;
            set { formulaBar = value; formulaBar?.Attach(this); }
        }

        public IWorkbookSet ActiveWorkbookSet { get; private set; }
        public CommandManager ActiveCommandManager { get; private set; } = new CommandManager();
        public IWorksheetWindowInfo ActiveWorksheetWindowInfo { get; private set; } = new WorksheetWindowInfo();

        public IWorkbook ActiveWorkbook
        {
            get => activeWorkbook;
            set
            {
                activeWorkbook = value;
                ActiveCommandManager = new CommandManager();
                ActiveWorksheetWindowInfo = new WorksheetWindowInfo();
                ActiveWorksheet = value?.ActiveWorksheet;
            }
        }

        public IWorksheet ActiveWorksheet
        {
            get => activeWorksheet;
            set
            {
                activeWorksheet = value;
                value?.Select();
                rangeSelection = (value as Worksheet)?.Selection ?? value?.Cells[0, 0];
                ActiveTabChanged?.Invoke(this, new ActiveTabChangedEventArgs(value == null ? -1 : value.Workbook.Worksheets.ToList().IndexOf(value)));
                RefreshView();
            }
        }

        public IWorksheet ActiveSheet => ActiveWorksheet;
        public IRange RangeSelection => rangeSelection;
        public IRange ActiveCell => rangeSelection?[0, 0];

        public event ActiveTabChangedEventHandler ActiveTabChanged;
        public event CellBeginEditEventHandler CellBeginEdit;
        public event CellEndEditEventHandler CellEndEdit;
        public event RangeChangedEventHandler RangeChanged;
        public event RangeSelectionChangedEventHandler RangeSelectionChanged;
        public event RangeSelectionChangingEventHandler RangeSelectionChanging;
        public event ShapeActionEventHandler ShapeAction;
        public event ScrollPositionChangedEventHandler ScrollPositionChanged;

        public void GetLock() => ActiveWorkbookSet.GetLock();
        public void ReleaseLock() => ActiveWorkbookSet.ReleaseLock();

        /// <summary>The on-screen rectangle of a range, in client coordinates.</summary>
        public Rectangle RangeToLocation(IRange range)
        {
            var info = ActiveWorksheetWindowInfo;
            int x = RowHeaderWidth + (range.Column - info.ScrollColumn) * ColumnWidth;
            int y = RowHeight + (range.Row - info.ScrollRow) * RowHeight;
            return new Rectangle(x, y, range.ColumnCount * ColumnWidth, range.RowCount * RowHeight);
        }

        /// <summary>Pastes clipboard text into the selection, tab-separated columns and one row a line.</summary>
        public void Paste()
        {
            if (!AllowEditCommands || rangeSelection == null || !Clipboard.ContainsText()) return;
            string[] lines = Clipboard.GetText().Replace("\r\n", "\n").TrimEnd('\n').Split('\n');
            for (int r = 0; r < lines.Length; r++)
            {
                string[] cells = lines[r].Split('\t');
                for (int c = 0; c < cells.Length; c++) rangeSelection[r, c].Formula = cells[c];
            }
            activeWorkbook.IsModified = true;
            (ActiveWorkbookSet as WorkbookSet)?.RaiseEndCalculate();
            RangeChanged?.Invoke(this, new RangeChangedEventArgs(rangeSelection));
            RefreshView();
        }

        /// <summary>Shows the print preview of the active worksheet's used cells.</summary>
        public void PrintPreview()
        {
            if (activeWorksheet == null) return;
            var used = activeWorksheet.UsedRange;
            using (var document = new System.Drawing.Printing.PrintDocument())
            using (var dialog = new PrintPreviewDialog { Document = document })
            {
                // This stub draws each used cell's formula text, unformatted, at fixed offsets on
                // a single page. SpreadsheetGear prints the formatted sheet across as many pages
                // as it needs.
                document.PrintPage += (s, e) =>
                {
                    for (int r = 0; r < used.RowCount; r++)
                        for (int c = 0; c < used.ColumnCount; c++)
                            e.Graphics.DrawString(used[r, c].Formula, Font, Brushes.Black, e.MarginBounds.Left + c * ColumnWidth, e.MarginBounds.Top + r * RowHeight);
                };
                dialog.ShowDialog(FindForm());
            }
        }

        private void RefreshView()
        {
            formulaBar?.Invalidate();
            Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (activeWorksheet == null || e.X < RowHeaderWidth || e.Y < RowHeight) return;
            var info = ActiveWorksheetWindowInfo;
            // A click always selects exactly one cell in this stub; it has no dragging or
            // shift-click to select a larger range, as SpreadsheetGear has.
            var target = activeWorksheet.Cells[info.ScrollRow + (e.Y - RowHeight) / RowHeight, info.ScrollColumn + (e.X - RowHeaderWidth) / ColumnWidth];
            var changing = new RangeSelectionChangingEventArgs(target);
            RangeSelectionChanging?.Invoke(this, changing);
            if (changing.Cancel) return;
            rangeSelection = target;
            if (activeWorksheet is Worksheet sheet) sheet.Selection = target;
            RangeSelectionChanged?.Invoke(this, new RangeSelectionChangedEventArgs(target));
            RefreshView();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            var info = ActiveWorksheetWindowInfo;
            info.ScrollRow = Math.Max(0, info.ScrollRow - Math.Sign(e.Delta) * 3);
            ScrollPositionChanged?.Invoke(this, new ScrollPositionChangedEventArgs());
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            g.Clear(System.Drawing.Color.White);
            var info = ActiveWorksheetWindowInfo;
            int rows = ClientSize.Height / RowHeight + 1, columns = ClientSize.Width / ColumnWidth + 1;
            using (var grid = new Pen(System.Drawing.Color.LightGray))
            {
                for (int c = 0; c < columns; c++)
                {
                    int x = RowHeaderWidth + c * ColumnWidth;
                    g.DrawLine(grid, x, 0, x, ClientSize.Height);
                    g.DrawString(Range.ColumnName(info.ScrollColumn + c), Font, Brushes.DimGray, x + 2, 2);
                }
                for (int r = 0; r < rows; r++)
                {
                    int y = RowHeight + r * RowHeight;
                    g.DrawLine(grid, 0, y, ClientSize.Width, y);
                    g.DrawString((info.ScrollRow + r + 1).ToString(CultureInfo.InvariantCulture), Font, Brushes.DimGray, 2, y + 2);
                }
            }
            if (activeWorksheet != null)
            {
                for (int r = 0; r < rows; r++)
                    for (int c = 0; c < columns; c++)
                    {
                        var value = activeWorksheet.Cells[info.ScrollRow + r, info.ScrollColumn + c].Value;
                        if (value != null)
                            g.DrawString(Convert.ToString(value, CultureInfo.CurrentCulture), Font, Brushes.Black, RowHeaderWidth + c * ColumnWidth + 2, RowHeight + r * RowHeight + 2);
                    }
                if (rangeSelection != null) g.DrawRectangle(Pens.Green, RangeToLocation(rangeSelection));
            }
            base.OnPaint(e);
        }

        /// <summary>Raises CellBeginEdit and, unless cancelled, CellEndEdit after a value is entered in the active cell.</summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (e.Handled || !AllowEditCommands || ActiveCell == null || char.IsControl(e.KeyChar)) return;
            var begin = new CellBeginEditEventArgs();
            CellBeginEdit?.Invoke(this, begin);
            if (begin.Cancel) return;
            IsEditing = true;
            // Each typed character is appended straight to the cell and the entry ends at once, so
            // CellBeginEdit and CellEndEdit fire for every keystroke. SpreadsheetGear instead
            // opens an in-cell editor and commits the entry on Enter or when the cell is left.
            ActiveCell.Formula = ActiveCell.Formula + e.KeyChar;
            if (!IsEditing) return;
            IsEditing = false;
            activeWorkbook.IsModified = true;
            (ActiveWorkbookSet as WorkbookSet)?.RaiseEndCalculate();
            CellEndEdit?.Invoke(this, new CellEndEditEventArgs());
            RangeChanged?.Invoke(this, new RangeChangedEventArgs(ActiveCell));
            RefreshView();
        }

        /// <summary>Raises ShapeAction for a shape click; shapes are not drawn by this view.</summary>
        protected void OnShapeAction(ShapeActionEventArgs e) => ShapeAction?.Invoke(this, e);
    }
}
