/*
 * Builds grid cell appearance from a stored RenveFenStyle, once for a WinForms DataGridView and
 * once for a SourceGrid TaggedCellView. Both read the same nullable fields and fall back to the
 * same defaults: regular font, black text and an empty background colour. They differ in the
 * alignment fallback, in where the format string goes, and in padding, which only the DataGridView
 * version applies. Each call creates a new Font, so every returned style holds its own font
 * object.
 */
using RenveFen.Client.Helpers.Objects;

using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using ContentAlignment = DevAge.Drawing.ContentAlignment;

using RenveFen.Data.Grid;

using SourceGrid.Cells.Views;

namespace RenveFen.Client.Helpers
{
    /// <summary>
    /// Turns a stored RenveFenStyle into a cell style for a DataGridView or for SourceGrid.
    /// </summary>
    public static class ExtensionMethods
    {
        /// <summary>
        /// Unset nullable fields fall back to defaults, so a style with only FontName and FontSize
        /// set gives regular black text, no background colour and NotSet alignment.
        /// </summary>
        public static DataGridViewCellStyle CreateDataGridViewCellStyle(this RenveFenStyle style)
        {
            FontStyle fontStyle = FontStyle.Regular;
            if (style.FontStyle.HasValue)
                fontStyle = style.FontStyle.Value;

            Color fontColour = Color.Black;
            if (style.FontColour.HasValue)
                fontColour = style.FontColour.Value;

            // Color.Empty leaves the background unset rather than forcing white.
            Color backColour = Color.Empty;
            if (style.BackgroundColour.HasValue)
                backColour = style.BackgroundColour.Value;

            // NotSet leaves alignment to whatever the grid applies by default.
            DataGridViewContentAlignment alignment = DataGridViewContentAlignment.NotSet;
            if (style.Alignment.HasValue)
                alignment = style.Alignment.Value;

            var format = string.Empty;
            if (!string.IsNullOrEmpty(style.Format))
                format = style.Format;

            var result = new DataGridViewCellStyle()
            {
                Font = new System.Drawing.Font(style.FontName, style.FontSize, fontStyle),
                ForeColor = fontColour,
                BackColor = backColour,
                Alignment = alignment
            };

            // Format is set only when present, paired with the invariant culture, so "N2" shows
            // 1234.5 as "1,234.50" whatever the user's regional settings.
            if (!string.IsNullOrEmpty(format))
            {
                result.Format = format;
                result.FormatProvider = CultureInfo.InvariantCulture;
            }

            // Padding is assigned only when at least one side is given; sides left null stay 0, so
            // PadLeft = 4 alone gives Padding(4, 0, 0, 0).
            if (style.PadLeft.HasValue || style.PadTop.HasValue || style.PadRight.HasValue || style.PadBottom.HasValue)
            {
                Padding padding = new Padding();
                if (style.PadLeft.HasValue)
                    padding.Left = style.PadLeft.Value;
                if (style.PadTop.HasValue)
                    padding.Top = style.PadTop.Value;
                if (style.PadRight.HasValue)
                    padding.Right = style.PadRight.Value;
                if (style.PadBottom.HasValue)
                    padding.Bottom = style.PadBottom.Value;

                result.Padding = padding;
            }

            // The source style is kept on the cell style so code holding the DataGridViewCellStyle
            // can reach the RenveFenStyle it came from.
            result.Tag = style;

            return result;
        }

        /// <summary>
        /// Unlike the DataGridView version, this applies no padding and defaults alignment to
        /// MiddleCenter instead of NotSet.
        /// </summary>
        public static TaggedCellView CreateSourceGridCellStyle(this RenveFenStyle style)
        {
            var result = new TaggedCellView();

            FontStyle fontStyle = FontStyle.Regular;
            if (style.FontStyle.HasValue)
                fontStyle = style.FontStyle.Value;

            Color fontColour = Color.Black;
            if (style.FontColour.HasValue)
                fontColour = style.FontColour.Value;

            Color backColour = Color.Empty;
            if (style.BackgroundColour.HasValue)
                backColour = style.BackgroundColour.Value;

            // MiddleCenter stays in place when Alignment is null, and also for NotSet or any value
            // the switch below does not list.
            ContentAlignment alignment = ContentAlignment.MiddleCenter;
            if (style.Alignment.HasValue)
            {
                // Each of the nine placed DataGridView alignments maps to the SourceGrid value
                // with the same name.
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

            var format = string.Empty;
            if (!string.IsNullOrEmpty(style.Format))
                format = style.Format;

            result.Font = new System.Drawing.Font(style.FontName, style.FontSize, fontStyle);
            result.ForeColor = fontColour;
            result.BackColor = backColour;
            // Image and text share one alignment, so an icon and its label sit in the same spot in
            // the cell.
            result.ImageAlignment = alignment;
            result.TextAlignment = alignment;

            // The format string is stored only in Tag, not as a formatter with a culture; applying
            // it is left to whatever reads Tag.
            if (!string.IsNullOrEmpty(format))
                result.Tag = format;

            return result;
        }
    }
}
