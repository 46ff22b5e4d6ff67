/*
 * Draws a grid text cell with a small coloured label of short text in its bottom-left corner, over
 * the normal cell content. Setting IndicatorText measures the label with a small font and widens
 * the cell style's left padding so the cell's own text starts to its right. Paint draws the base
 * cell, then under skin 1 a rounded outline in place of the usual borders, and then the label.
 * Clone carries the indicator state over to copies.
 */
using System.Drawing;
using System.Windows.Forms;

namespace RenveFen.Helpers.GridView
{
    public class DataGridViewIndicatorCell : DataGridViewTextBoxCell
    {
        /// <summary>
        /// The same font is used to measure and to draw, so the padding matches the label's drawn
        /// width.
        /// </summary>
        private readonly Font indicatorFont;
        /// <summary>
        /// Cached by RecalculateIndicatorSizing and read by Paint to size the label rectangle.
        /// </summary>
        private Size _indicatorTextSize;
        protected Color _indicatorTextColour;
        protected string _indicatorText;
        private Color indicatorColour;
        public Color IndicatorColour
        {
            get
            {
                return indicatorColour;
            }
            set
            {
                indicatorColour = value;
            }
        }
        public Color IndicatorTextColour
        {
            get
            {
                return _indicatorTextColour;
            }
            set
            {
                _indicatorTextColour = value;
            }
        }
        public string IndicatorText
        {
            get
            {
                return _indicatorText;
            }
            set
            {
                _indicatorText = value;
                // Each assignment remeasures, so padding follows the new text at once.
                RecalculateIndicatorSizing();
            }
        }

        private void RecalculateIndicatorSizing()
        {
            // Null becomes empty so measuring and the padding reset still run.
            if (_indicatorText == null)
                _indicatorText = string.Empty;

            _indicatorTextSize = TextRenderer.MeasureText(IndicatorText, indicatorFont);

            var padding = Style.Padding;
            // Only the left padding changes, to the label width plus 4; a label 20 pixels wide
            // gives a left padding of 24, with top, right and bottom kept.
            padding = new Padding(_indicatorTextSize.Width + 4, padding.Top, padding.Right, padding.Bottom);
            Style.Padding = padding;
        }

        public override object Clone()
        {
            DataGridViewIndicatorCell clone;
            clone = (DataGridViewIndicatorCell)base.Clone();
            clone.IndicatorColour = IndicatorColour;
            // Fields are set directly, so no remeasuring or padding change runs on the clone.
            clone._indicatorTextColour = _indicatorTextColour;
            clone._indicatorText = _indicatorText;
            clone._indicatorTextSize = _indicatorTextSize;
            return clone;
        }

        public override Rectangle PositionEditingPanel(Rectangle cellBounds, Rectangle cellClip, DataGridViewCellStyle cellStyle, bool singleVerticalBorderAdded, bool singleHorizontalBorderAdded, bool isFirstDisplayedColumn, bool isFirstDisplayedRow)
        {
            var result = base.PositionEditingPanel(cellBounds, cellClip, cellStyle, singleVerticalBorderAdded, singleHorizontalBorderAdded, isFirstDisplayedColumn, isFirstDisplayedRow);
            return result;
        }

        protected override void PaintBorder(Graphics graphics, Rectangle clipBounds, Rectangle bounds, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle)
        {
            base.PaintBorder(graphics, clipBounds, bounds, cellStyle, advancedBorderStyle);
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            if (GraphicsHelpers.GetSkinID() == 1)
            {
                advancedBorderStyle.All = DataGridViewAdvancedCellBorderStyle.None;
                // Cell borders are cleared so the rounded outline drawn below takes their place.
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts ^ DataGridViewPaintParts.Border);
            }
            else
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);

            if (GraphicsHelpers.GetSkinID() == 1)
            {
                if (value != null)
                {
                    // The outline is drawn only for cells that have a value.
                    GraphicsHelpers.DrawRoundRecRidged(graphics, cellBounds, GridViewHelper.BorderColor, Color.DarkSlateGray);
                }

            }


            if (!string.IsNullOrWhiteSpace(_indicatorText))
            {
                // The label is drawn only on passes that paint the background, which the base
                // paint has just filled, so the label sits on top of it.
                if ((paintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background)
                {
                    // The label is anchored one pixel in from the left and one above the bottom:
                    // for a cell at Y 100, 22 high, and text 9 high, its top is at 112.
                    var textArea = new Rectangle(cellBounds.X + 1, cellBounds.Y + cellBounds.Height - (_indicatorTextSize.Height + 1), _indicatorTextSize.Width, _indicatorTextSize.Height);

                    using (var backBrush = new SolidBrush(IndicatorColour))
                        graphics.FillRectangle(backBrush, textArea);

                    TextRenderer.DrawText(
                        graphics,
                        _indicatorText,
                        indicatorFont,
                        textArea,
                        (cellState & DataGridViewElementStates.Selected) != DataGridViewElementStates.Selected ? _indicatorTextColour : Color.FromArgb(_indicatorTextColour.ToArgb() ^ Color.White.ToArgb()));
                }
            }
        }

        public DataGridViewIndicatorCell()
        {
            // Defaults are black text on a transparent label until the properties are set.
            indicatorFont = new Font("Small Fonts", 6.50F);
            _indicatorTextColour = Color.Black;
            indicatorColour = Color.Transparent;
        }

    }
}
