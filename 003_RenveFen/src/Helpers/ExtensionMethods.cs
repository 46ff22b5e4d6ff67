/*
 * Turns a Style record into one of two grid cell styles: a WinForms DataGridViewCellStyle, or a
 * SourceGrid TaggedCellView. Both methods apply the same fallbacks for unset values: regular font,
 * black text and an empty background colour. The DataGridView version keeps the whole Style in Tag
 * and applies format and padding. The SourceGrid version translates the alignment into the DevAge
 * enum and keeps only the format string in Tag. The two methods share no state and neither calls
 * the other, so either can be used alone.
 */
using RenveFen.Utilities;
using RenveFen.Data.Grid;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using SourceGrid.Cells.Views;
using System.Globalization;
using RenveFen.Helpers.Objects;
using DevAge.Drawing;
using ContentAlignment = DevAge.Drawing.ContentAlignment;

namespace RenveFen.Helpers
{
    /// <summary>
    /// Supporting methods
    /// </summary>
    public static class ExtensionMethods
    {
        #region CreateDataGridViewCellStyle
        /// <summary>
        /// Create a DataGridView Cell Style from a grid style
        /// </summary>
        /// <param name="style">Style table</param>
        /// <returns>DataGridViewCellStyle</returns>
        public static DataGridViewCellStyle CreateDataGridViewCellStyle(this Style style)
        {
            // Each optional Style value is copied only when it has a value; otherwise the local
            // default declared just above it stands.
            FontStyle fontStyle = FontStyle.Regular;
            if (style.FontStyle.HasValue)
            {
                fontStyle = style.FontStyle.Value;
            }

            Color fontColour = Color.Black;
            if (style.FontColour.HasValue)
            {
                fontColour = style.FontColour.Value;
            }

            // Color.Empty means no colour is set, so the cell falls back to the background the
            // grid already supplies.
            Color backgroundColour = Color.Empty;
            if (style.BackgroundColour.HasValue)
            {
                backgroundColour = style.BackgroundColour.Value;
            }

            // default is DataGridViewContentAlignment.NotSet, so an unset Style alignment leaves
            // the cell to inherit its alignment.
            DataGridViewContentAlignment alignment = default;
            if (style.Alignment.HasValue)
            {
                alignment = style.Alignment.Value;
            }

            string format = string.Empty;
            if (!string.IsNullOrEmpty(style.Format))
            {
                format = style.Format;
            }

            // Font name and size have no fallback, unlike the values above, so they are passed to
            // the Font constructor as they are.
            var cellStyle = new DataGridViewCellStyle
            {
                Font = new Font(style.FontName, (float)style.FontSize, fontStyle),
                ForeColor = fontColour,
                BackColor = backgroundColour,
                Alignment = alignment
            };

            // Format is applied only when it is non-empty, and it is paired with InvariantCulture
            // so numbers and dates are formatted the same way under any user locale.
            if (!string.IsNullOrEmpty(format))
            {
                cellStyle.Format = format;
                cellStyle.FormatProvider = CultureInfo.InvariantCulture;
            }

            // A Padding is created only when at least one side is given, and any side left unset
            // stays 0. For example, PadLeft = 4 alone gives Padding(4, 0, 0, 0).
            if (style.PadLeft.HasValue || style.PadTop.HasValue || style.PadRight.HasValue || style.PadBottom.HasValue)
            {
                var padding = new Padding();
                if (style.PadLeft.HasValue)
                {
                    padding.Left = style.PadLeft.Value;
                }

                if (style.PadTop.HasValue)
                {
                    padding.Top = style.PadTop.Value;
                }

                if (style.PadRight.HasValue)
                {
                    padding.Right = style.PadRight.Value;
                }

                if (style.PadBottom.HasValue)
                {
                    padding.Bottom = style.PadBottom.Value;
                }

                cellStyle.Padding = padding;
            }

            // Tag holds the source Style, so code that receives this cell style can get back to
            // the record it was built from.
            cellStyle.Tag = style;
            return cellStyle;
        }
        #endregion

        #region CreateSourceGridCellStyle
        /// <summary>
        /// Create a SourceGrid cell view from a grid style
        /// </summary>
        /// <param name="style">Style table</param>
        /// <returns>TaggedCellView</returns>
        public static TaggedCellView CreateSourceGridCellStyle(this Style style)
        {
            var cellView = new TaggedCellView();

            FontStyle fontStyle = FontStyle.Regular;
            if (style.FontStyle.HasValue)
            {
                fontStyle = style.FontStyle.Value;
            }

            Color fontColour = Color.Black;
            if (style.FontColour.HasValue)
            {
                fontColour = style.FontColour.Value;
            }

            Color backgroundColour = Color.Empty;
            if (style.BackgroundColour.HasValue)
            {
                backgroundColour = style.BackgroundColour.Value;
            }

            // Unlike the DataGridView version, alignment defaults to MiddleCenter here. Any value
            // without a case below, such as NotSet, also leaves MiddleCenter.
            ContentAlignment alignment = ContentAlignment.MiddleCenter;
            if (style.Alignment.HasValue)
            {
                switch (style.Alignment.Value)
                {
                    case DataGridViewContentAlignment.MiddleCenter:
                        alignment = ContentAlignment.MiddleCenter;
                        break;

                    case DataGridViewContentAlignment.MiddleLeft:
                        alignment = ContentAlignment.MiddleLeft;
                        break;

                    case DataGridViewContentAlignment.TopCenter:
                        alignment = ContentAlignment.TopCenter;
                        break;

                    case DataGridViewContentAlignment.TopLeft:
                        alignment = ContentAlignment.TopLeft;
                        break;

                    case DataGridViewContentAlignment.TopRight:
                        alignment = ContentAlignment.TopRight;
                        break;

                    case DataGridViewContentAlignment.BottomCenter:
                        alignment = ContentAlignment.BottomCenter;
                        break;

                    case DataGridViewContentAlignment.BottomLeft:
                        alignment = ContentAlignment.BottomLeft;
                        break;

                    case DataGridViewContentAlignment.BottomRight:
                        alignment = ContentAlignment.BottomRight;
                        break;

                    case DataGridViewContentAlignment.MiddleRight:
                        alignment = ContentAlignment.MiddleRight;
                        break;
                }
            }

            string format = string.Empty;
            if (!string.IsNullOrEmpty(style.Format))
            {
                format = style.Format;
            }

            cellView.Font = new Font(style.FontName, (float)style.FontSize, fontStyle);
            cellView.ForeColor = fontColour;
            cellView.BackColor = backgroundColour;
            // A single alignment value drives both image placement and text placement.
            cellView.ImageAlignment = alignment;
            cellView.TextAlignment = alignment;
            // The format string is stored in Tag rather than applied, and only when it is
            // non-empty. No Style is attached here and no padding is set, unlike the DataGridView
            // version.
            if (!string.IsNullOrEmpty(format))
            {
                cellView.Tag = format;
            }

            return cellView;
        }
        #endregion
    }
}
