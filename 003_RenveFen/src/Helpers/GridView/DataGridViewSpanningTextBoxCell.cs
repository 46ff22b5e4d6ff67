using System;
using System.Drawing;
using System.Windows.Forms;

namespace RenveFen.Helpers.GridView
{
    /// <summary>
    /// Represents a text box cell that can span multiple columns.
    /// </summary>
    public class DataGridViewSpanningTextBoxCell : DataGridViewIndicatorCell, ISpanningCell
    {
        #region Instance Fields

        /// <summary>
        /// The number of columns to span.
        /// </summary>
        protected int _spancolumns;

        /// <summary>
        /// The base width of the cell.
        /// </summary>
        protected int _baseWidth;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the number of columns to span.
        /// </summary>
        public int SpanColumns
        {
            get
            {
                // The field stores the number of extra columns, so the property adds one back.
                // Setting 3 stores 2 and reads back as 3. A new cell has a field of 0 and reports
                // a span of 1.
                var result = _spancolumns + 1;
                return result;
            }
            set
            {
                if (value > 0)
                {
                    _spancolumns = value - 1;
                    // The row is registered with the grid only when the cell is already attached
                    // and spans more than one column. Otherwise OnDataGridViewChanged registers it
                    // once the cell joins a grid.
                    if (DataGridView != null && _spancolumns > 0)
                    {
                        if (DataGridView is OneClickEditSpanningDataGridView grid)
                        {
                            grid.SpanningRows.Add(RowIndex);
                        }
                    }
                }
                else
                {
                    // Zero or a negative value is rejected, so the stored field is never below
                    // zero.
                    throw new ArgumentException("Number of columns to span must be greater than zero.");
                }
            }

        }

        /// <summary>
        /// Gets or sets the base width of the cell.
        /// </summary>
        public int BaseWidth
        {
            get
            {
                var result = _baseWidth;
                return result;
            }
            set
            {
                // Zero is allowed. With a base width of zero, a spanning cell prefers no width of
                // its own.
                if (value >= 0)
                {
                    _baseWidth = value;
                }
                else
                {
                    throw new ArgumentException("Base width must be greater than or equal to zero.");
                }
            }

        }

        /// <summary>
        /// Creates an exact copy of this cell.
        /// </summary>
        /// <returns>An object that represents the cloned <see cref="DataGridViewSpanningTextBoxCell"/>.</returns>
        public override object Clone()
        {
            // The base copy does not carry the span or the base width, so both fields are copied
            // explicitly to keep a cloned template cell spanning.
            DataGridViewSpanningTextBoxCell cell = (DataGridViewSpanningTextBoxCell)base.Clone();
            cell._spancolumns = _spancolumns;
            cell._baseWidth = _baseWidth;
            var result = cell;
            return result;
        }

        /// <summary>
        /// Calculates the preferred size of the cell.
        /// </summary>
        /// <param name="graphics">The graphics context.</param>
        /// <param name="cellStyle">The cell style.</param>
        /// <param name="rowIndex">The row index.</param>
        /// <param name="constraintSize">The constraint size.</param>
        /// <returns>The preferred size.</returns>
        protected override Size GetPreferredSize(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex, Size constraintSize)
        {
            Size size = base.GetPreferredSize(graphics, cellStyle, rowIndex, constraintSize);
            // A spanning cell reports BaseWidth instead of the width of its content. This keeps
            // auto-sizing from widening its own column to fit text that actually flows into the
            // neighbouring columns.
            if (SpanColumns > 1)
            {
                size.Width = BaseWidth;
            }
            var result = size;
            return result;
        }

        /// <summary>
        /// Paints the border of the cell.
        /// </summary>
        /// <param name="graphics">The graphics context.</param>
        /// <param name="clipBounds">The clipping bounds.</param>
        /// <param name="bounds">The cell bounds.</param>
        /// <param name="cellStyle">The cell style.</param>
        /// <param name="advancedBorderStyle">The advanced border style.</param>
        protected override void PaintBorder(Graphics graphics, Rectangle clipBounds, Rectangle bounds, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle)
        {
            // Under skin 1, borders are drawn by the application's own code. Clearing the border
            // style and returning stops the grid from drawing a second border on top.
            if (GraphicsHelpers.GetSkinID() == 1)
            {
                // push the grid paint responsibility into our code
                advancedBorderStyle.All = DataGridViewAdvancedCellBorderStyle.None;
                return;
            }

            base.PaintBorder(graphics, clipBounds, bounds, cellStyle, advancedBorderStyle);
        }

        /// <summary>
        /// Paints the cell.
        /// </summary>
        /// <param name="graphics">The graphics context.</param>
        /// <param name="clipBounds">The clipping bounds.</param>
        /// <param name="cellBounds">The cell bounds.</param>
        /// <param name="rowIndex">The row index.</param>
        /// <param name="cellState">The cell state.</param>
        /// <param name="value">The cell value.</param>
        /// <param name="formattedValue">The formatted value.</param>
        /// <param name="errorText">The error text.</param>
        /// <param name="cellStyle">The cell style.</param>
        /// <param name="advancedBorderStyle">The advanced border style.</param>
        /// <param name="paintParts">The paint parts.</param>
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            var dataGridView = DataGridView;
            var cells = dataGridView.Rows[rowIndex].Cells;

            var columnIndex = ColumnIndex;
            if (columnIndex > 0)
            {
                //	check whether this painting is for this or
                //	for a spanning cell that covers this one
                var paintingThis = true;
                DataGridViewCell spanningCell = null;
                // Scan leftwards for a spanning cell that covers this column. If one does, that
                // cell paints over this area and this call must draw nothing, or it would
                // overwrite the spanned text.
                for (var i = columnIndex - 1; i >= 0; i--)
                {
                    spanningCell = cells[i];
                    if (spanningCell is not ISpanningCell spanning)
                    {
                        continue;
                    }

                    var spancolumns = spanning.SpanColumns;
                    // A cell at column i spanning n columns covers columns i to i + n - 1. For
                    // example, a cell at column 2 with SpanColumns 3 covers columns 2, 3 and 4, so
                    // column 4 gives up painting but column 5 does not.
                    if ((spancolumns <= 1) || (i + spancolumns - 1 < columnIndex))
                    {
                        continue;
                    }

                    paintingThis = false;
                    // Selecting a covered cell also selects the cell that spans it, so the
                    // highlight drawn over the whole span matches the selection.
                    if ((cellState & DataGridViewElementStates.Selected) != 0)
                    {
                        spanningCell.Selected = true;
                    }

                    break;
                }

                if (!paintingThis)
                {
                    return;
                }
            }

            var bounds = cellBounds;
            var cols = dataGridView.Columns.Count;
            // Widen the painted area by the width of each column the cell spans. Hidden columns
            // add no width, and the loop stops at the last grid column, so a span that runs past
            // the edge is clipped rather than indexing out of range.
            for (var i = 0; i < _spancolumns; i++)
            {
                var col = columnIndex + i + 1;
                if (col >= cols)
                {
                    break;
                }

                var cell = cells[col];
                if (!cell.Visible)
                {
                    continue;
                }

                bounds.Width += cell.Size.Width;
            }

            // Under skin 1 the border part is masked out of paintParts, matching PaintBorder, so
            // only the background and content are drawn across the widened bounds.
            if (GraphicsHelpers.GetSkinID() == 1)
            {
                base.Paint(graphics, clipBounds, bounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts & ~DataGridViewPaintParts.Border);
                return;
            }
            base.Paint(graphics, clipBounds, bounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
        }

        /// <summary>
        /// Handles the mouse enter event.
        /// </summary>
        /// <param name="rowIndex">The row index.</param>
        protected override void OnMouseEnter(int rowIndex)
        {
        }

        /// <summary>
        /// Handles the mouse leave event.
        /// </summary>
        /// <param name="rowIndex">The row index.</param>
        protected override void OnMouseLeave(int rowIndex)
        {
        }

        /// <summary>
        /// This runs when the cell is added to a grid or removed from one. A span that was set
        /// before the cell was attached is registered with the grid's spanning rows here.
        /// </summary>
        protected override void OnDataGridViewChanged()
        {
            base.OnDataGridViewChanged();
            if (DataGridView != null && SpanColumns > 1)
            {
                if (DataGridView is OneClickEditSpanningDataGridView grid)
                {
                    if (SpanColumns > 1)
                    {
                        grid.SpanningRows.Add(RowIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the type of the cell editing control.
        /// </summary>
        public override Type EditType
        {
            get
            {
                // The editor is the application's own text box control, not the stock DataGridView
                // text box.
                var result = typeof(DataGridViewCustomTextBoxEditingControl);
                return result;
            }
        }

        /// <summary>
        /// Positions the editing panel.
        /// </summary>
        /// <param name="cellBounds">The cell bounds.</param>
        /// <param name="cellClip">The cell clipping bounds.</param>
        /// <param name="cellStyle">The cell style.</param>
        /// <param name="singleVerticalBorderAdded">Whether a single vertical border is added.</param>
        /// <param name="singleHorizontalBorderAdded">Whether a single horizontal border is added.</param>
        /// <param name="isFirstDisplayedColumn">Whether this is the first displayed column.</param>
        /// <param name="isFirstDisplayedRow">Whether this is the first displayed row.</param>
        /// <returns>The positioned rectangle.</returns>
        public override Rectangle PositionEditingPanel(Rectangle cellBounds, Rectangle cellClip, DataGridViewCellStyle cellStyle, bool singleVerticalBorderAdded, bool singleHorizontalBorderAdded, bool isFirstDisplayedColumn, bool isFirstDisplayedRow)
        {
            var dataGridView = DataGridView;
            // Editing always happens in the current row, so the spanned neighbours are read from
            // CurrentRow rather than from a row index.
            var cells = dataGridView.CurrentRow.Cells;

            var columnIndex = ColumnIndex;
            var cols = dataGridView.Columns.Count;

            var bounds = cellBounds;
            // Same widening rule as in Paint: skip hidden columns and stop at the grid's last
            // column.
            for (var i = 0; i < _spancolumns; i++)
            {
                var col = columnIndex + i + 1;
                if (col >= cols)
                {
                    break;
                }

                var cell = cells[col];
                if (!cell.Visible)
                {
                    continue;
                }

                bounds.Width += cell.Size.Width;
            }

            var result = base.PositionEditingPanel(bounds, cellClip, cellStyle, singleVerticalBorderAdded, singleHorizontalBorderAdded, isFirstDisplayedColumn, isFirstDisplayedRow);
            return result;
        }

        #endregion

        #region Construction
        /// <summary>
        /// Initializes a new instance of the <see cref="DataGridViewSpanningTextBoxCell"/> class.
        /// </summary>
        public DataGridViewSpanningTextBoxCell()
            : base()
        {
        }

        #endregion
    }
}
