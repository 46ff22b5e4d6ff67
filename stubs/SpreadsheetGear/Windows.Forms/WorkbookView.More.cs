// Stand-in for SpreadsheetGear (SpreadsheetGear.Windows.Forms.WorkbookView): editing state, cut/copy of the selection as
// tab-separated text, and cell positions on screen. Only the members RenveFen calls (003 Client base WorkbookControl).
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace SpreadsheetGear
{
    /// <summary>Where a cell is measured from: the scrolled view, or the frozen rows at the top (not scrolled).</summary>
    public enum RangeLocationFlags { View, FrozenRows }

    public interface IPane
    {
        int Index { get; }
        int ScrollRow { get; }
    }

    /// <summary>
    /// The pane of a window that has the focus. Without frozen panes the window has one pane (index 0); with frozen rows the
    /// scrolling pane below them (index 2) is the one that takes the focus in this view.
    /// </summary>
    internal sealed class Pane : IPane
    {
        private readonly IWorksheetWindowInfo window;
        public Pane(IWorksheetWindowInfo window) { this.window = window; }
        public int Index => window.FreezePanes && window.SplitRows > 0 ? 2 : 0;
        public int ScrollRow => window.ScrollRow;
    }
}

namespace SpreadsheetGear.Windows.Forms
{
    public class CalculateEventArgs : EventArgs { }
    public delegate void CalculateEventHandler(object sender, CalculateEventArgs e);

    public partial class WorkbookView
    {
        /// <summary>Raised after the workbook set of the view has recalculated (after cell entries and pastes).</summary>
        public event CalculateEventHandler Calculate;

        private void OnWorkbookSetEndCalculate(object sender, EndCalculateEventArgs e) => Calculate?.Invoke(this, new CalculateEventArgs());

        /// <summary>False makes the view read-only: typing and pasting are ignored.</summary>
        public bool AllowEditCommands { get; set; } = true;

        /// <summary>True while a cell entry is being typed.</summary>
        public bool IsEditing { get; private set; }

        /// <summary>Ends the cell entry being typed without raising CellEndEdit.</summary>
        public void CancelEdit() => IsEditing = false;

        /// <summary>Copies the selection to the clipboard as tab-separated text, one row a line.</summary>
        public void Copy()
        {
            var selection = RangeSelection;
            if (selection == null) return;
            var text = new StringBuilder();
            int rows = (int)Math.Min(selection.RowCount, selection.Worksheet.UsedRange.Row + selection.Worksheet.UsedRange.RowCount - selection.Row);
            int columns = (int)Math.Min(selection.ColumnCount, selection.Worksheet.UsedRange.Column + selection.Worksheet.UsedRange.ColumnCount - selection.Column);
            for (int r = 0; r < Math.Max(1, rows); r++)
                text.AppendLine(string.Join("\t", Enumerable.Range(0, Math.Max(1, columns)).Select(c => selection[r, c].Formula)));
            Clipboard.SetText(text.ToString());
        }

        /// <summary>Copies the selection to the clipboard and clears its values and formulas.</summary>
        public void Cut()
        {
            if (!AllowEditCommands || RangeSelection == null) return;
            Copy();
            RangeSelection.Clear(RangeClearOptions.Formulas);
            Invalidate();
        }

        /// <summary>The client position of the top-left corner of cell (row, column).</summary>
        public void RangeToLocation(int row, int column, out double x, out double y, RangeLocationFlags flags)
        {
            var window = ActiveWorksheetWindowInfo;
            int scrollRow = flags == RangeLocationFlags.FrozenRows ? 0 : window.ScrollRow;
            x = RowHeaderWidth + (column - window.ScrollColumn) * ColumnWidth;
            y = RowHeight + (row - scrollRow) * RowHeight;
        }
    }
}
