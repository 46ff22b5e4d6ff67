/*
 * A text-box cell that can stretch across the columns to its right. It stores its span as a count
 * of extra columns and widens its paint and editor bounds by the widths of the visible cells it
 * covers. A cell that lies under a spanning cell to its left is not painted. When the span is
 * larger than one and the grid is a OneClickEditSpanningDataGridView, the row index is added to
 * that grid's SpanningRows, both when the span is set and when the cell joins a grid. Under the
 * TaxCycle skin, borders are suppressed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.GridView {
  public class DataGridViewSpanningTextBoxCell : DataGridViewIndicatorCell, ISpanningCell {
    private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter _log = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(DataGridViewSpanningTextBoxCell));



    /// <summary>
    /// Holds only the extra columns beyond this cell, so a SpanColumns of 3 is stored as 2; the
    /// default of 0 reads back as a span of 1.
    /// </summary>
    private int _spanColumns;
    public int SpanColumns {
      get {
        using (_log.RunTimer(traceLevel: 3, gettersOrSetters: true)) {
          return _spanColumns + 1;
        }
      }
      set {
        using (_log.RunTimer(new { value }, traceLevel: 3, gettersOrSetters: true)) {
          // Zero or negative spans throw; a value of 1 stores 0 and registers nothing.
          if (value > 0) {
            _spanColumns = value - 1;
            // Registration here needs the cell to already be in a grid; a cell added later is
            // registered by OnDataGridViewChanged instead.
            if (this.DataGridView != null && _spanColumns > 0 && this.DataGridView is OneClickEditSpanningDataGridView spanDataGridView) {
              spanDataGridView.SpanningRows.Add(this.RowIndex);
            }
          } else {
            throw new ArgumentException("Number of columns to span must be greater than zero.");
          }
        }
      }
    }

    private int _baseWidth;
    public int BaseWidth {
      get {
        using (_log.RunTimer(traceLevel: 3, gettersOrSetters: true)) {
          return _baseWidth;
        }
      }
      set {
        using (_log.RunTimer(new { value }, traceLevel: 3, gettersOrSetters: true)) {
          if (value >= 0) {
            _baseWidth = value;
          } else {
            throw new ArgumentException("Base width must be greater than or equal to zero.");
          }
        }
      }
    }

    public override object Clone() {
      using (_log.RunTimer(traceLevel: 1)) {
        // The base clone does not carry these private fields, so they are copied here to keep the
        // span and base width on the copy.
        DataGridViewSpanningTextBoxCell cell = (DataGridViewSpanningTextBoxCell)base.Clone();
        cell._spanColumns = this._spanColumns;
        cell._baseWidth = this._baseWidth;
        return cell;
      }
    }

    protected override Size GetPreferredSize(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex, Size constraintSize) {
      using (_log.RunTimer(new { graphics, cellStyle, rowIndex, constraintSize }, traceLevel: 2)) {
        Size size = base.GetPreferredSize(graphics, cellStyle, rowIndex, constraintSize);
        // A spanning cell reports BaseWidth as its preferred width instead of the measured width,
        // so its text, which flows into the covered columns, does not set this column's width.
        if (this.SpanColumns > 1) {
          size.Width = this.BaseWidth;
        }
        return size;
      }
    }

    protected override void PaintBorder(Graphics graphics, Rectangle clipBounds, Rectangle bounds, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle) {
      using (_log.RunTimer(new { graphics, clipBounds, bounds, cellStyle, advancedBorderStyle }, traceLevel: 2)) {
        // Under the TaxCycle skin the border style is set to None and the base border drawing is
        // skipped.
        if (GraphicsHelpers.GetSkinID() == (int)Skins.TaxCycle) {
          advancedBorderStyle.All = DataGridViewAdvancedCellBorderStyle.None;
        } else {
          base.PaintBorder(graphics, clipBounds, bounds, cellStyle, advancedBorderStyle);
        }
      }
    }

    protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts) {
      using (_log.RunTimer(new { graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts }, traceLevel: 2)) {
        DataGridView dataGridView = this.DataGridView;
        var cells = dataGridView.Rows[rowIndex].Cells;
        int colIndex = this.ColumnIndex;
        if (colIndex > 0) {
          bool drawThis = true;
          // Scans leftward for a spanning cell that covers this column; a cell at index i with
          // span s covers columns i through i+s-1. For example, a cell at column 1 with
          // SpanColumns 3 covers column 3, since 1+3-1 = 3, so the cell at column 3 is not drawn.
          for (int i = colIndex - 1; i >= 0; i--) {
            DataGridViewCell dataCell = cells[i];
            if (dataCell is ISpanningCell spanningCell) {
              int leftSpan = spanningCell.SpanColumns;
              if (leftSpan > 1 && i + leftSpan - 1 >= colIndex) {
                drawThis = false;
                // Selecting a covered cell selects the cell that covers it.
                if ((cellState & DataGridViewElementStates.Selected) != 0) {
                  dataCell.Selected = true;
                }
                break;
              }
            }
          }
          if (!drawThis) {
            return;
          }
        }
        Rectangle newCellBounds = cellBounds;
        int columnCount = dataGridView.Columns.Count;
        // Adds the widths of the next _spanColumns cells, stopping at the last column; hidden
        // cells add nothing. For example, a 100-pixel cell with span 3 and visible neighbours of
        // 80 and 60 paints 240 pixels wide.
        for (int i = 0; i < _spanColumns; i++) {
          int col = colIndex + i + 1;
          if (col >= columnCount) {
            break;
          }
          DataGridViewCell c = cells[col];
          if (c.Visible) {
            newCellBounds.Width += c.Size.Width;
          }
        }
        // Under TaxCycle the Border part is masked out, matching the suppressed border in
        // PaintBorder.
        if (GraphicsHelpers.GetSkinID() == (int)Skins.TaxCycle) {
          base.Paint(graphics, clipBounds, newCellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts & ~DataGridViewPaintParts.Border);
        } else {
          base.Paint(graphics, clipBounds, newCellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
        }
      }
    }

    /// <summary>
    /// Neither mouse handler calls the base method, so base hover handling does not run; only the
    /// timer is recorded.
    /// </summary>
    protected override void OnMouseEnter(int rowIndex) {
      using (_log.RunTimer(new { rowIndex }, traceLevel: 2)) {

      }
    }

    protected override void OnMouseLeave(int rowIndex) {
      using (_log.RunTimer(new { rowIndex }, traceLevel: 2)) {

      }
    }

    protected override void OnDataGridViewChanged() {
      using (_log.RunTimer(traceLevel: 2)) {
        base.OnDataGridViewChanged();
        // Runs each time the cell is attached to a grid, so spans set before attachment still
        // register the row.
        if (this.DataGridView != null && this.SpanColumns > 1 && this.DataGridView is OneClickEditSpanningDataGridView spanDataGridView) {
          if (this.SpanColumns > 1) {
            spanDataGridView.SpanningRows.Add(this.RowIndex);
          }
        }
      }
    }

    public override System.Type EditType {
      get {
        using (_log.RunTimer(traceLevel: 3, gettersOrSetters: true)) {
          return typeof(DataGridViewCustomTextBoxEditingControl);
        }
      }
    }

    /// <summary>
    /// Widens the editing panel by the same rule as Paint, so the editor spans the same columns.
    /// The cells are taken from the grid's CurrentRow.
    /// </summary>
    public override Rectangle PositionEditingPanel(Rectangle cellBounds, Rectangle cellClip, DataGridViewCellStyle cellStyle, bool singleVerticalBorderAdded, bool singleHorizontalBorderAdded, bool isFirstDisplayedColumn, bool isFirstDisplayedRow) {
      using (_log.RunTimer(new { cellBounds, cellClip, cellStyle, singleVerticalBorderAdded, singleHorizontalBorderAdded, isFirstDisplayedColumn, isFirstDisplayedRow }, traceLevel: 1)) {
        var cells = this.DataGridView.CurrentRow.Cells;
        int colIndex = this.ColumnIndex;
        int columnCount = this.DataGridView.Columns.Count;
        Rectangle newCellBounds = cellBounds;
        for (int i = 0; i < _spanColumns; i++) {
          int colDex = colIndex + i + 1;
          if (colDex >= columnCount) {
            break;
          }
          DataGridViewCell c = cells[colDex];
          if (c.Visible) {
            newCellBounds.Width += c.Size.Width;
          }
        }
        return base.PositionEditingPanel(newCellBounds, cellClip, cellStyle, singleVerticalBorderAdded, singleHorizontalBorderAdded, isFirstDisplayedColumn, isFirstDisplayedRow);
      }
    }
  }
}
