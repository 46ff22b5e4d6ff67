/*
 * Shows an image in a grid cell, or plain text when the value starts with "Text:", and can stretch
 * its drawing across the following columns of the same row. SpanColumns keeps its count minus one
 * in a private field. When the cell is in a OneClickEditSpanningDataGridView and spans more than
 * one column, its row index is added to that grid's SpanningRows, either when the property is set
 * or later in OnDataGridViewChanged. Paint and GetContentBounds both go through PaintPrivate,
 * which either draws or only computes bounds. A cell covered by an earlier spanning cell skips its
 * own drawing. GetPreferredSize measures "Text:" values with static helpers for border widths,
 * free dimension and text format flags.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using RenveFen.Data.Grid;
using RenveFen.Data;
using RenveFen.Logic;
using RenveFen.Utilities;


namespace RenveFen.Client.Helpers.GridView
{
    public class DataGridViewSpanningImageCell : DataGridViewImageCell, ISpanningCell
    {
        /// <summary>
        /// Number of extra columns covered beyond this one, so 0 means no spanning; PaintPrivate
        /// loops over this value directly.
        /// </summary>
        private int _spanColumns;
        /// <summary>
        /// Width that GetPreferredSize reports for a spanning image cell in place of the measured
        /// image width.
        /// </summary>
        private int _baseWidth;

        /// <summary>
        /// The public count includes this cell: setting 3 stores 2, and reading gives 3 back. Zero
        /// or negative values throw. A cell that is not yet in a grid is registered later by
        /// OnDataGridViewChanged.
        /// </summary>
        public int SpanColumns
        {
            get { return _spanColumns + 1; }
            set
            {
                if (value > 0)
                {
                    _spanColumns = value - 1;
                    if (this.DataGridView != null && _spanColumns > 0 &&
                        this.DataGridView is OneClickEditSpanningDataGridView)
                    {
                        //add css to list of spans
                        var spanningGridView = this.DataGridView as OneClickEditSpanningDataGridView;
                        // The row index is added on every set above one column. Whether repeats
                        // are stored depends on the collection behind SpanningRows.
                        spanningGridView.SpanningRows.Add(this.RowIndex);
                    }
                }
                else
                    throw new ArgumentException("Number of columns to span must be greater than zero.");
            }
        }

        /// <summary>
        /// Must be zero or more; negative values throw and leave the old width in place.
        /// </summary>
        public int BaseWidth
        {
            get { return _baseWidth; }
            set
            {
                if (value >= 0)
                    _baseWidth = value;
                else
                    throw new ArgumentException("Base width must be greater than or equal to zero.");
            }
        }

        /// <summary>
        /// The span and base width live in private fields, so they are copied onto the clone
        /// explicitly. The clone is registered in SpanningRows only once it joins a grid, through
        /// OnDataGridViewChanged.
        /// </summary>
        public override object Clone()
        {
            var newCell =
                (DataGridViewSpanningImageCell)base.Clone();
            newCell._spanColumns = this._spanColumns;
            newCell._baseWidth = this._baseWidth;

            return newCell;
        }

        /// <summary>
        /// The base border painting is never called, so this cell draws no border here;
        /// PaintPrivate draws its own lines instead. Under the skin matched by the Skins
        /// comparison, the passed style object is also set to no borders.
        /// </summary>
        protected override void PaintBorder(Graphics graphics,
            Rectangle clipBounds, Rectangle bounds,
            DataGridViewCellStyle cellStyle,
            DataGridViewAdvancedBorderStyle advancedBorderStyle)
        {
            if (GraphicsHelpers.GetSkinID() == (int)Skins.TaxCycle)
                advancedBorderStyle.All = DataGridViewAdvancedCellBorderStyle.None;
        }

        /// <summary>
        /// Values with the "Text:" prefix format to null, so the image formatting never sees them;
        /// PaintPrivate draws their text from the raw value. Empty or whitespace strings become the
        /// "blank" image. Everything else, and any case where that image lookup yields null, goes
        /// to the base formatting.
        /// </summary>
        protected override object GetFormattedValue(object value,
            int rowIndex, ref DataGridViewCellStyle cellStyle,
            TypeConverter valueTypeConverter,
            TypeConverter formattedValueTypeConverter,
            DataGridViewDataErrorContexts context)
        {
            object formattedValue = null; ;

            var strValue = value as string;
            if (strValue != null)
            {
                // A value such as "Text:Total" returns here before any image is looked up.
                if (strValue.StartsWith("Text:"))
                    return null;

                if (string.IsNullOrWhiteSpace(strValue))
                    formattedValue = Utils.GetImage("blank");
            }

            if (formattedValue == null)
                formattedValue = base.GetFormattedValue(value, rowIndex, ref cellStyle,
                                        valueTypeConverter, formattedValueTypeConverter,
                                        context);

            // The source string is kept on the bitmap's Tag, so code holding only the bitmap can
            // recover the string it came from.
            var bmp = formattedValue as Bitmap;
            if (bmp != null && value is string)
                bmp.Tag = value;

            return formattedValue;
        }

        /// <summary>
        /// A detached cell returns (-1, -1). Image values take the base size, with the width
        /// replaced by BaseWidth when spanning. "Text:" values are measured as text; the whole
        /// string, prefix included, is measured.
        /// </summary>
        protected override Size GetPreferredSize(Graphics graphics,
            DataGridViewCellStyle cellStyle, int rowIndex,
            Size constraintSize)
        {
            if (this.DataGridView == null)
                return new Size(-1, -1);
            if (cellStyle == null)
                throw new ArgumentNullException("cellStyle");

            var strValue = this.Value as string;
            if (strValue == null || !strValue.StartsWith("Text:"))
            {
                var size = base.GetPreferredSize(graphics, cellStyle, rowIndex, constraintSize);
                // With SpanColumns 3 and BaseWidth 40, the preferred width is 40 whatever the
                // image size, so autosizing does not size the column from the image alone.
                if (SpanColumns > 1)
                    size.Width = BaseWidth;
                return size;
            }

            Size retSize;

            // BorderWidths puts the left and top widths in Left and Top, and the right and bottom
            // widths in Width and Height. With 1-pixel borders on every side and a horizontal
            // padding of 4, horizBorder is 1 + 1 + 4 = 6.
            Rectangle borders = this.StdBorderWidths;
            int horizBorder = borders.Left + borders.Width + cellStyle.Padding.Horizontal;
            int vertBorder = borders.Top + borders.Height + cellStyle.Padding.Vertical;
            // A constraint of (0, 0) frees both dimensions, (0, h) frees the width, and (w, 0)
            // frees the height.
            DataGridViewFreeDimension freeDimension = GetFreeDimensionFromConstraint(constraintSize);
            string valAux = strValue;
            if (String.IsNullOrEmpty(valAux))
            {
                valAux = " ";
            }
            TextFormatFlags flags = ComputeTextFormatFlagsForCellStyleAlignment(this.DataGridView.RightToLeft == RightToLeft.Yes, cellStyle.Alignment, cellStyle.WrapMode);
            // Wrapping measurement is used only when WrapMode is True and the text has more than
            // one character.
            if (cellStyle.WrapMode == DataGridViewTriState.True && valAux.Length > 1)
            {
                switch (freeDimension)
                {
                    case DataGridViewFreeDimension.Height:
                        // With the height free, the text wraps within the constraint width less
                        // the borders, kept at one pixel or more.
                        retSize = new Size(0, DataGridViewCell.MeasureTextHeight(
                            graphics, valAux, cellStyle.Font, Math.Max(1, constraintSize.Width - horizBorder), flags));
                        break;
                    case DataGridViewFreeDimension.Width:
                        retSize = new Size(
                            DataGridViewCell.MeasureTextWidth(graphics, valAux, cellStyle.Font, Math.Max(1, constraintSize.Height - vertBorder - 1 - 1), flags), 0);
                        break;
                    default:
                        // With both dimensions free, 5.0f is the largest width-to-height ratio
                        // allowed in the measurement.
                        retSize = DataGridViewCell.MeasureTextPreferredSize(
                            graphics, valAux, cellStyle.Font, 5.0f, flags);
                        break;
                }
            }
            else
            {
                // Without wrapping, one single-line measurement supplies the free dimension, or
                // both.
                switch (freeDimension)
                {
                    case DataGridViewFreeDimension.Height:
                        retSize = new Size(0, DataGridViewCell.MeasureTextSize(graphics, valAux,
                            cellStyle.Font, flags).Height);
                        break;
                    case DataGridViewFreeDimension.Width:
                        retSize = new Size(DataGridViewCell.MeasureTextSize(graphics,
                            valAux, cellStyle.Font, flags).Width, 0);
                        break;
                    default:
                        retSize = DataGridViewCell.MeasureTextSize(graphics, valAux,
                            cellStyle.Font, flags);
                        break;
                }
            }
            // Borders and padding are added only to the dimension that was measured. For example,
            // an unwrapped text 13 pixels high with vertBorder 2 gives a height of 13 + 2 + 1 + 2
            // = 18.
            if (freeDimension != DataGridViewFreeDimension.Height)
            {
                retSize.Width += horizBorder;
            }
            if (freeDimension != DataGridViewFreeDimension.Width)
            {
                int rowHeadTextHeight = (cellStyle.WrapMode == DataGridViewTriState.True) ? 1 : 2;
                retSize.Height += rowHeadTextHeight + 1 + vertBorder;
            }
            return retSize;
        }

        /// <summary>
        /// Border widths for the grid's cell border style, adjusted as for a cell that is neither
        /// in the first column nor the first row, with no extra single borders. A detached cell
        /// gives Rectangle.Empty.
        /// </summary>
        internal Rectangle StdBorderWidths
        {
            get
            {
                if (this.DataGridView == null)
                {
                    return Rectangle.Empty;
                }

                DataGridViewAdvancedBorderStyle dgvabsTemp = new DataGridViewAdvancedBorderStyle();
                DataGridViewAdvancedBorderStyle dgvabsStdBorders = this.AdjustCellBorderStyle(
                    this.DataGridView.AdvancedCellBorderStyle, dgvabsTemp, false /*singleVerticalBorderAdded*/, false /*singleHorizontalBorderAdded*/, false /*isFirstDisplayedColumn*/, false /*isFirstDisplayedRow*/);

                return this.BorderWidths(dgvabsStdBorders);
            }
        }

        /// <summary>
        /// A negative width or height throws. If both are non-zero it also throws, because only one
        /// dimension may be constrained at a time.
        /// </summary>
        internal static DataGridViewFreeDimension GetFreeDimensionFromConstraint(Size constraintSize)
        {
            if (constraintSize.Width < 0 || constraintSize.Height < 0)
            {
                throw new ArgumentException();
            }
            if (constraintSize.Width == 0)
            {
                if (constraintSize.Height == 0)
                {
                    return DataGridViewFreeDimension.Both;
                }
                return DataGridViewFreeDimension.Width;
            }
            if (constraintSize.Height != 0)
            {
                throw new ArgumentException();
            }
            return DataGridViewFreeDimension.Height;
        }

        /// <summary>
        /// Maps the cell alignment to TextRenderer flags, swapping Left and Right for the side
        /// alignments when rightToLeft is set. It then adds WordBreak or SingleLine, NoPrefix,
        /// PreserveGraphicsClipping and, for right-to-left text, RightToLeft.
        /// </summary>
        internal static TextFormatFlags ComputeTextFormatFlagsForCellStyleAlignment(bool rightToLeft, DataGridViewContentAlignment alignment, DataGridViewTriState wrapMode)
        {
            TextFormatFlags flags;

            /* Compute alignment and wrapping flags */
            switch (alignment)
            {
                case DataGridViewContentAlignment.TopLeft:
                    // Default adds no bits. The TopLeft alignment becomes Top|Left, or Top|Right
                    // in right-to-left mode.
                    flags = TextFormatFlags.Default | TextFormatFlags.Top;
                    if (!rightToLeft)
                    {
                        flags |= TextFormatFlags.Left;
                    }
                    else
                    {
                        flags |= TextFormatFlags.Right;
                    }
                    break;

                case DataGridViewContentAlignment.TopCenter:
                    // Centered alignments need no swap, because centering reads the same in either
                    // direction.
                    flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.Top;
                    break;

                case DataGridViewContentAlignment.TopRight:
                    flags = TextFormatFlags.Default | TextFormatFlags.Top;
                    if (!rightToLeft)
                    {
                        flags |= TextFormatFlags.Right;
                    }
                    else
                    {
                        flags |= TextFormatFlags.Left;
                    }
                    break;

                case DataGridViewContentAlignment.MiddleLeft:
                    flags = TextFormatFlags.VerticalCenter;
                    if (!rightToLeft)
                    {
                        flags |= TextFormatFlags.Left;
                    }
                    else
                    {
                        flags |= TextFormatFlags.Right;
                    }
                    break;

                case DataGridViewContentAlignment.MiddleCenter:
                    flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
                    break;

                case DataGridViewContentAlignment.MiddleRight:
                    flags = TextFormatFlags.VerticalCenter;
                    if (!rightToLeft)
                    {
                        flags |= TextFormatFlags.Right;
                    }
                    else
                    {
                        flags |= TextFormatFlags.Left;
                    }
                    break;

                case DataGridViewContentAlignment.BottomLeft:
                    flags = TextFormatFlags.Bottom;
                    if (!rightToLeft)
                    {
                        flags |= TextFormatFlags.Left;
                    }
                    else
                    {
                        flags |= TextFormatFlags.Right;
                    }
                    break;

                case DataGridViewContentAlignment.BottomCenter:
                    flags = TextFormatFlags.Bottom | TextFormatFlags.HorizontalCenter;
                    break;

                case DataGridViewContentAlignment.BottomRight:
                    flags = TextFormatFlags.Bottom;
                    if (!rightToLeft)
                    {
                        flags |= TextFormatFlags.Right;
                    }
                    else
                    {
                        flags |= TextFormatFlags.Left;
                    }
                    break;

                // NotSet, or any value not listed, centers in both directions. This case adds the
                // same trailing flags itself and returns early.
                default:
                    flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
                    if (wrapMode != DataGridViewTriState.False)
                    {
                        flags |= TextFormatFlags.WordBreak;
                    }
                    else
                    {
                        flags |= TextFormatFlags.SingleLine;
                    }
                    flags |= TextFormatFlags.NoPrefix;
                    flags |= TextFormatFlags.PreserveGraphicsClipping;
                    if (rightToLeft)
                    {
                        flags |= TextFormatFlags.RightToLeft;
                    }
                    return flags;
            }

            // For example, MiddleLeft in right-to-left mode with wrap False gives
            // VerticalCenter|Right|SingleLine|NoPrefix|PreserveGraphicsClipping|RightToLeft.
            if (wrapMode != DataGridViewTriState.False)
            {
                flags |= TextFormatFlags.WordBreak;
            }
            else
            {
                flags |= TextFormatFlags.SingleLine;
            }
            // NoPrefix makes an ampersand show literally instead of marking a mnemonic.
            flags |= TextFormatFlags.NoPrefix;
            flags |= TextFormatFlags.PreserveGraphicsClipping;

            if (rightToLeft)
            {
                flags |= TextFormatFlags.RightToLeft;
            }
            return flags;
        }

        #region PaintingMethods

        /// <summary>
        /// Runs PaintPrivate with paint false to reuse its layout. It returns the text rectangle
        /// when one was computed, otherwise the widened cell rectangle, with the cell's own area
        /// placed at (0, 0). A null style throws. A detached cell, a header row index or a missing
        /// column gives Rectangle.Empty.
        /// </summary>
        protected override Rectangle GetContentBounds(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex)
        {
            if (cellStyle == null)
            {
                throw new ArgumentNullException("cellStyle");
            }

            if (this.DataGridView == null || rowIndex < 0 || this.OwningColumn == null)
            {
                return Rectangle.Empty;
            }

            object value = this.GetValue(rowIndex);
            object formattedValue = this.GetFormattedValue(value, rowIndex, ref cellStyle,
                null /*valueTypeConverter*/, null /*formattedValueTypeConverter*/, DataGridViewDataErrorContexts.Formatting);

            DataGridViewAdvancedBorderStyle dgvabsEffective;
            DataGridViewElementStates cellState;
            Rectangle cellBounds;

            // The bounds start at the origin with the cell's own size; PaintPrivate adds the
            // spanned widths.
            ComputeBorderStyleCellStateAndCellBounds(rowIndex, out dgvabsEffective, out cellState, out cellBounds);

            return this.PaintPrivate(
                graphics,
                cellBounds /*clipBounds*/,
                cellBounds,
                rowIndex,
                cellState,
                formattedValue,
                null /*formattedValue*/,
                null /*errorText*/,
                cellStyle,
                dgvabsEffective,
                DataGridViewPaintParts.ContentForeground,
                false /*paint*/);
        }

        /// <summary>
        /// Chooses border style and state for one of four cases: a data cell, a column header, the
        /// top-left header or a row header. The single-border flags are true only when the matching
        /// headers are hidden and the grid uses Single borders.
        /// </summary>
        private void ComputeBorderStyleCellStateAndCellBounds(
            int rowIndex,
            out DataGridViewAdvancedBorderStyle dgvabsEffective,
            out DataGridViewElementStates cellState, out Rectangle cellBounds)
        {
            // Set when row headers are hidden and the grid's border style is Single.
            bool singleVerticalBorderAdded = (!this.DataGridView.RowHeadersVisible && this.DataGridView.AdvancedCellBorderStyle.All == DataGridViewAdvancedCellBorderStyle.Single);
            bool singleHorizontalBorderAdded = (!this.DataGridView.ColumnHeadersVisible && this.DataGridView.AdvancedCellBorderStyle.All == DataGridViewAdvancedCellBorderStyle.Single);
            DataGridViewAdvancedBorderStyle dgvabsTemp = new DataGridViewAdvancedBorderStyle();
            if (rowIndex > -1 && this.OwningColumn != null)
            {
                dgvabsEffective = this.AdjustCellBorderStyle(this.DataGridView.AdvancedCellBorderStyle, dgvabsTemp, singleVerticalBorderAdded, singleHorizontalBorderAdded, false /*isFirstDisplayedColumn*/, false /*isFirstDisplayedRow*/);
                DataGridViewElementStates rowState = this.DataGridView.Rows.GetRowState(rowIndex);
                cellState = this.CellStateFromColumnRowStates(rowState);
                cellState |= this.State;
            }
            else if (this.OwningColumn != null)
            {
                // Column header cell

                DataGridViewColumn lastColumn = this.DataGridView.Columns.GetLastColumn(DataGridViewElementStates.Visible, DataGridViewElementStates.None);
                bool isLastVisibleColumn = lastColumn != null && lastColumn.Index == this.ColumnIndex;

                dgvabsEffective = this.DataGridView.AdjustColumnHeaderBorderStyle(this.DataGridView.AdvancedColumnHeadersBorderStyle, dgvabsTemp, false /*isFirstDisplayedColumn*/, isLastVisibleColumn);

                cellState = this.OwningColumn.State | this.State;
            }
            else if (this.OwningRow == null)
            {
                // Top-left header cell
                dgvabsEffective = this.DataGridView.AdjustedTopLeftHeaderBorderStyle;
                cellState = this.State;
            }
            else
            {
                // Row header cell
                dgvabsEffective = this.OwningRow.AdjustRowHeaderBorderStyle(this.DataGridView.AdvancedRowHeadersBorderStyle, dgvabsTemp, singleVerticalBorderAdded, singleHorizontalBorderAdded, false /*isFirstDisplayedRow*/, rowIndex == this.DataGridView.Rows.GetLastRow(DataGridViewElementStates.Visible));
                cellState = this.OwningRow.GetState(rowIndex) | this.State;
            }
            // The size comes from GetSize for this row, placed at (0, 0).
            cellBounds = new Rectangle(new Point(0, 0), this.GetSize(rowIndex));
        }

        /// <summary>
        /// ReadOnly, Resizable and Selected apply if either the column or the row has them.
        /// Displayed, Frozen and Visible apply only if both have them. For example, a column that
        /// is Frozen|Visible and a row that is Visible|Selected give Selected|Visible.
        /// </summary>
        private DataGridViewElementStates CellStateFromColumnRowStates(DataGridViewElementStates rowState)
        {
            const DataGridViewElementStates stateMask = DataGridViewElementStates.ReadOnly | DataGridViewElementStates.Resizable | DataGridViewElementStates.Selected;
            const DataGridViewElementStates displayMask = DataGridViewElementStates.Displayed | DataGridViewElementStates.Frozen | DataGridViewElementStates.Visible;
            return (this.OwningColumn.State & stateMask) | (rowState & stateMask) | (this.OwningColumn.State & rowState & displayMask);
        }

        /// <summary>
        /// Shared drawing and layout routine. A cell covered by an earlier spanning cell returns at
        /// once. Otherwise it widens the bounds over the spanned columns, runs either a border-only
        /// pass or a full pass with "Text:" rendering and slim lines, and then a border pass. It
        /// returns the text bounds when computed, otherwise the widened bounds.
        /// </summary>
        private Rectangle PaintPrivate(
            Graphics graphics,
            Rectangle clipBounds,
            Rectangle cellBounds,
            int rowIndex,
            DataGridViewElementStates elementState,
            object value,
            object formattedValue,
            string errorText,
            DataGridViewCellStyle cellStyle,
            DataGridViewAdvancedBorderStyle advancedBorderStyle,
            DataGridViewPaintParts paintParts, bool paint)
        {
            Rectangle? textBounds = null;
            var dataGridView = this.DataGridView;
            var cells = dataGridView.Rows[rowIndex].Cells;
            var columnIndex = this.ColumnIndex;
            bool paintBorder = (paintParts & DataGridViewPaintParts.Border) == DataGridViewPaintParts.Border;
            bool paintBackground = (paintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background;
            bool paintFocus = (paintParts & DataGridViewPaintParts.Focus) == DataGridViewPaintParts.Focus;

            //---- if this cell is covered by a preceding base cell we skip it
            //     and select the base cell along with it ----
            if (columnIndex > 0)
            {
                // Stays true unless some earlier spanning cell reaches this column. Cells that are
                // not ISpanningCell, or that span one column, are passed over.
                var abort = true;
                for (int index = columnIndex - 1; index >= 0; index--)
                {
                    var cell = cells[index];
                    var span = cell as ISpanningCell;
                    if (span == null) continue;

                    //if base cell found get span info
                    var spans = span.SpanColumns;
                    if (spans > 1)
                    {
                        // A base cell at column 2 with SpanColumns 3 covers columns 3 and 4. For
                        // column 4 the test is 2 + 3 - 1 = 4 ≥ 4, so column 4 is covered.
                        if (index + spans - 1 >= columnIndex)
                        {
                            abort = false;
                            // Selecting a covered cell also selects its base cell, so the widened
                            // area shows as selected.
                            if ((elementState & DataGridViewElementStates.Selected) != 0) cell.Selected = true; //ipso facto, base cell is too...
                            break;
                        }
                    }
                }
                // A covered cell returns its own bounds unpainted, so the base cell's widened
                // drawing stays visible over it.
                if (!abort) return cellBounds;
            }

            //---- this stretches over the spanned columns ----
            Rectangle newCellBounds = cellBounds;
            var columnCount = dataGridView.Columns.Count;
            // Each following visible cell adds its width, and the loop stops at the last column.
            // For example, a 50-pixel cell spanning two more cells of 30 and 40 pixels gives 120.
            // Hidden cells add nothing but still count toward the span.
            for (int i = 0; i < _spanColumns; i++)
            {
                int xCol = columnIndex + i + 1;
                if (xCol > columnCount - 1) break;
                DataGridViewCell currCell = cells[xCol];
                if (currCell.Visible)
                    newCellBounds.Width += currCell.Size.Width;
            }
            // Standard borders are turned off for the base painting, because this routine draws
            // its own lines.
            advancedBorderStyle.All = DataGridViewAdvancedCellBorderStyle.None;
            // This branch runs for a border-only pass, meaning Border is requested without
            // Background or Focus. Under the matched skin, the XOR clears the Border bit, which is
            // known to be set here.
            if (paintBorder && (!paintBackground && !paintFocus))
            {
                if (GraphicsHelpers.GetSkinID() == (int)Skins.TaxCycle)
                    paintParts = paintParts ^ DataGridViewPaintParts.Border;

                if (paint)
                    base.Paint(graphics, clipBounds, newCellBounds, rowIndex, elementState, value,
                        formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
            }
            else
            {
                // The focus part is removed, so no focus rectangle is drawn across the widened
                // area.
                paintParts &= ~DataGridViewPaintParts.Focus;
                if (paint)
                    base.Paint(graphics, clipBounds, newCellBounds, rowIndex, elementState, value,
                        formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);

                //---- text ----
                var strValue = value as string;
                if (strValue != null && strValue.StartsWith("Text:"))
                {
                    // Drops the five-character prefix, so "Text:Total" draws "Total".
                    var txt = strValue.Substring(5);
                    var isSelected = (elementState & DataGridViewElementStates.Selected) != 0;
                    // These flags come from the GridViewHelper version of the alignment mapping,
                    // not from this class's own.
                    var flags = GridViewHelper.ComputeTextFormatFlagsForCellStyleAlignment(this.DataGridView.RightToLeft == RightToLeft.Yes,
                        cellStyle.Alignment, cellStyle.WrapMode);

                    // Selected cells use SelectionForeColor; others use ForeColor. Without
                    // painting, only the text rectangle is computed.
                    if (paint)
                        TextRenderer.DrawText(graphics, txt, cellStyle.Font, newCellBounds,
                                                isSelected ? cellStyle.SelectionForeColor : cellStyle.ForeColor, flags);
                    else
                        textBounds = GetTextBounds(newCellBounds, txt, flags, cellStyle, cellStyle.Font);
                }

                //---- slim border ----
                newCellBounds.Width -= 1;
                // The width was reduced by one just above, so the right-hand line at Right falls
                // inside the cell. The top line sits one pixel above the cell and the bottom line
                // on its last row.
                using (var pen = new Pen(GridViewHelper.BorderColor, 0.1f))
                {
                    graphics.DrawLine(pen, newCellBounds.Left, newCellBounds.Top - 1, newCellBounds.Right, newCellBounds.Top - 1);
                    graphics.DrawLine(pen, newCellBounds.Left, newCellBounds.Bottom - 1, newCellBounds.Right, newCellBounds.Bottom - 1);
                    graphics.DrawLine(pen, newCellBounds.Right, newCellBounds.Top, newCellBounds.Right, newCellBounds.Bottom);
                }
            }

            //---- current cell's border on top (after pen over spanning area above) ----
            if (paintBorder)
            {
                // Under the matched skin, a row whose Tag holds a model row is checked for an
                // "Annotation" entry. The direct cast throws if Tag holds any other type.
                var row = dataGridView.Rows[this.RowIndex];
                if ((row.Tag != null) && (GraphicsHelpers.GetSkinID() == (int)Skins.TaxCycle))
                {
                    var pRow = (RenveFen.Data.Grid.Row)(row.Tag);
                    object outVal;
                    if (pRow.LocalData.TryGetValue("Annotation", out outVal))
                    {
                        var annotation = outVal as Annotation;
                        // Because & binds tighter than &&, the null check guards the rest, and
                        // GetCell runs whenever an annotation exists, even when paint is false.
                        // The rounded outline uses the cell's own bounds, not the widened ones.
                        if ((annotation != null) && (annotation.IsPopulated) & (pRow.GetCell(this.ColumnIndex) != null) & paint)
                            GraphicsHelpers.DrawRoundRecRidged(graphics, cellBounds, GridViewHelper.BorderColor, GridViewHelper.BorderColor);
                    }
                }
                else if (paint)
                {
                    //---- slim border ----
                    newCellBounds.Width -= 1;
                    // In other skins, a thicker pen draws top and bottom lines across the widened
                    // area, with the bottom line on Bottom instead of Bottom - 1.
                    using (var pen = new Pen(GridViewHelper.BorderColor, 0.5f))
                    {
                        graphics.DrawLine(pen, newCellBounds.Left, newCellBounds.Top - 1, newCellBounds.Right, newCellBounds.Top - 1);
                        graphics.DrawLine(pen, newCellBounds.Left, newCellBounds.Bottom, newCellBounds.Right, newCellBounds.Bottom);
                    }
                }
            }

            return textBounds == null ? newCellBounds : textBounds.Value;
        }

        /// <summary>
        /// Ordinary painting always takes the drawing path of PaintPrivate; its returned rectangle
        /// is not used.
        /// </summary>
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates elementState, object value, object formattedValue,
            string errorText, DataGridViewCellStyle cellStyle,
            DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            PaintPrivate(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts, true);
        }

        /// <summary>
        /// Single-line text wider than the cell gets an end ellipsis. The text is then measured
        /// within the cell size and clamped to it. If the result differs from the cell size, the
        /// rectangle is placed by alignment; otherwise the whole cell is returned. For example,
        /// 60×15 text in a 100×20 MiddleCenter cell at (0, 0) lands at (20, 2).
        /// </summary>
        internal static Rectangle GetTextBounds(Rectangle cellBounds, string text,
            TextFormatFlags flags, DataGridViewCellStyle cellStyle, Font font)
        {
            if ((flags & TextFormatFlags.SingleLine) != 0)
            {
                // The text is first measured with no limit, to find out whether it would overflow
                // the cell width.
                Size sizeunrestrictedRowText = TextRenderer.MeasureText(text, font, new Size(Int32.MaxValue, Int32.MaxValue), flags);

                if (sizeunrestrictedRowText.Width > cellBounds.Width)
                {
                    flags |= TextFormatFlags.EndEllipsis;
                }
            }

            Size maximumSize = new Size(cellBounds.Width, cellBounds.Height);
            Size sizeRowText = TextRenderer.MeasureText(text, font, maximumSize, flags);
            if (sizeRowText.Width > maximumSize.Width)
            {
                sizeRowText.Width = maximumSize.Width;
            }
            if (sizeRowText.Height > maximumSize.Height)
            {
                sizeRowText.Height = maximumSize.Height;
            }
            if (sizeRowText != maximumSize)
            {
                return new Rectangle(GetTextLocation(cellBounds, sizeRowText, flags, cellStyle), sizeRowText);
            }
            else
            {
                return cellBounds;
            }
        }

        /// <summary>
        /// In right-to-left mode, left and right alignments are swapped before positioning. An
        /// alignment that matches no branch, such as NotSet, returns (0, 0).
        /// </summary>
        internal static Point GetTextLocation(Rectangle cellBounds, Size sizeText, TextFormatFlags flags, DataGridViewCellStyle cellStyle)
        {
            Point location = new Point(0, 0);
            DataGridViewContentAlignment alignmentCode = cellStyle.Alignment;

            if ((flags & TextFormatFlags.RightToLeft) != 0)
            {
                /* Invert alignments */
                switch (alignmentCode)
                {
                    case DataGridViewContentAlignment.TopRight:
                        alignmentCode = DataGridViewContentAlignment.TopLeft;
                        break;
                    case DataGridViewContentAlignment.TopLeft:
                        alignmentCode = DataGridViewContentAlignment.TopRight;
                        break;
                    case DataGridViewContentAlignment.MiddleRight:
                        alignmentCode = DataGridViewContentAlignment.MiddleLeft;
                        break;
                    case DataGridViewContentAlignment.MiddleLeft:
                        alignmentCode = DataGridViewContentAlignment.MiddleRight;
                        break;
                    case DataGridViewContentAlignment.BottomRight:
                        alignmentCode = DataGridViewContentAlignment.BottomLeft;
                        break;
                    case DataGridViewContentAlignment.BottomLeft:
                        alignmentCode = DataGridViewContentAlignment.BottomRight;
                        break;
                }
            }

            /* DataGridViewContentAlignment.TopLeft */
            if (alignmentCode == DataGridViewContentAlignment.TopLeft)
            {
                location.X = cellBounds.X;
                location.Y = cellBounds.Y;
            }
            /* DataGridViewContentAlignment.TopCenter */
            else if (alignmentCode == DataGridViewContentAlignment.TopCenter)
            {
                // Centering uses integer division: 100-pixel bounds and 61-pixel text give an
                // offset of 19.
                location.X = cellBounds.X + (cellBounds.Width - sizeText.Width) / 2;
                location.Y = cellBounds.Y;
            }
            /* DataGridViewContentAlignment.TopRight */
            else if (alignmentCode == DataGridViewContentAlignment.TopRight)
            {
                location.X = cellBounds.Right - sizeText.Width;
                location.Y = cellBounds.Y;
            }
            /* DataGridViewContentAlignment.MiddleRight */
            else if (alignmentCode == DataGridViewContentAlignment.MiddleRight)
            {
                location.X = cellBounds.Right - sizeText.Width;
                location.Y = cellBounds.Y + (cellBounds.Height - sizeText.Height) / 2;
            }
            /* DataGridViewContentAlignment.MiddleLeft */
            else if (alignmentCode == DataGridViewContentAlignment.MiddleLeft)
            {
                location.X = cellBounds.X;
                location.Y = cellBounds.Y + (cellBounds.Height - sizeText.Height) / 2;
            }
            /* DataGridViewContentAlignment.MiddleCenter */
            else if (alignmentCode == DataGridViewContentAlignment.MiddleCenter)
            {
                location.X = cellBounds.X + (cellBounds.Width - sizeText.Width) / 2;
                location.Y = cellBounds.Y + (cellBounds.Height - sizeText.Height) / 2;
            }
            /* DataGridViewContentAlignment.BottomRight */
            else if (alignmentCode == DataGridViewContentAlignment.BottomRight)
            {
                location.X = cellBounds.Right - sizeText.Width;
                location.Y = cellBounds.Bottom - sizeText.Height;
            }
            /* DataGridViewContentAlignment.BottomLeft */
            else if (alignmentCode == DataGridViewContentAlignment.BottomLeft)
            {
                location.X = cellBounds.X;
                location.Y = cellBounds.Bottom - sizeText.Height;
            }
            /* DataGridViewContentAlignment.BottomCenter */
            else if (alignmentCode == DataGridViewContentAlignment.BottomCenter)
            {
                location.X = cellBounds.X + (cellBounds.Width - sizeText.Width) / 2;
                location.Y = cellBounds.Bottom - sizeText.Height;
            }
            return location;
        }

        #endregion

        /// <summary>
        /// The body is empty, so entering the cell runs no code in this class and the base handler
        /// is not called.
        /// </summary>
        protected override void OnMouseEnter(int rowIndex)
        {
        }

        /// <summary>
        /// The body is empty, so leaving the cell runs nothing either.
        /// </summary>
        protected override void OnMouseLeave(int rowIndex)
        {
        }

        /// <summary>
        /// Registers the row in SpanningRows once the cell joins a spanning grid with a span above
        /// one column. Detaching leaves the registration untouched.
        /// </summary>
        protected override void OnDataGridViewChanged()
        {
            // The base call runs first, so DataGridView and RowIndex reflect the new grid before
            // they are read.
            base.OnDataGridViewChanged();

            if (this.DataGridView != null && SpanColumns > 1)
            {
                //add css to list of spans after this falls into context
                var spanningGridView = this.DataGridView as OneClickEditSpanningDataGridView;
                if (spanningGridView != null && this.SpanColumns > 1)
                    spanningGridView.SpanningRows.Add(this.RowIndex);
            }
        }
    }
}
