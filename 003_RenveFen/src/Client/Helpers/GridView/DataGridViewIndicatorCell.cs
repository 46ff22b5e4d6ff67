using System;
using System.Drawing;
using System.Windows.Forms;
using RenveFen.Client.Helpers.WBHighlights;
using RenveFen.Data.Grid;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.GridView;

/// <summary>
/// Custom Cell Template class
/// When used as the cell template with a Column, allows mapping information/
/// error types etc. be mapped to cells with colour information and more
/// injection of said colour and type information as text into the cell with appropriate alignment
/// </summary>
public class DataGridViewIndicatorCell : DataGridViewTextBoxCell
{
    static readonly LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(DataGridViewIndicatorCell));

    readonly Font _indicatorFont = new("Small Fonts", 6.5f);
    Size _indicatorTextSize;
    Color _indicatorColour = Color.Transparent;
    Color _indicatorTextColour = Color.Black;
    string? _indicatorText;
    IndicatorAlignment _indicatorAlignment;

    /// <summary>
    /// Gets or sets the colour of the indicator
    /// </summary>
    public Color IndicatorColour {
        get {
            using var _ = Logger.InfoMethod();
            return _indicatorColour;
        }
        set {
            using var _ = Logger.InfoMethod(new { value });
            _indicatorColour = value;
        }
    }

    /// <summary>
    /// Gets or sets the colour of the indicator text
    /// </summary>
    public Color IndicatorTextColour {
        get {
            using var _ = Logger.InfoMethod();
            return _indicatorTextColour;
        }
        set {
            using var _ = Logger.InfoMethod(new { value });
            _indicatorTextColour = value;
        }
    }

    /// <summary>
    /// Gets or sets the indicator text to be displayed alongside the value
    /// </summary>
    public string? IndicatorText {
        get {
            using var _ = Logger.InfoMethod();
            return _indicatorText;
        }
        set {
            using var _ = Logger.InfoMethod(new { value });
            _indicatorText = value;
            RecalculateIndicatorSizing();
        }
    }

    /// <summary>
    /// Gets or sets the alignment of the indicator text
    /// </summary>
    public IndicatorAlignment IndicatorAlignment {
        get {
            using var _ = Logger.InfoMethod();
            return _indicatorAlignment;
        }
        set {
            using var _ = Logger.InfoMethod(new { value });
            _indicatorAlignment = value;
            RecalculateIndicatorSizing();
        }
    }

    /// <summary>
    /// Must run whenever the text or alignment changes, because Paint relies on the cached
    /// _indicatorTextSize and the padding set here.
    /// </summary>
    void RecalculateIndicatorSizing() {
        using var _ = Logger.DebugMethod();

        // Null or empty text clears all padding so the value uses the full cell width, and the
        // cached text size is left stale because Paint skips the indicator in this case.
        if (string.IsNullOrEmpty(_indicatorText)) {
            Style.Padding = new Padding(0);
            return;
        }

        // Measured against an unbounded size so the label never wraps; NoPrefix keeps '&' literal
        // and must match the flags used when drawing, or the box and the text widths differ.
        _indicatorTextSize = TextRenderer.MeasureText(IndicatorText, _indicatorFont, new Size(int.MaxValue, int.MaxValue), TextFormatFlags.NoPrefix);
        var p = new Padding(0);

        switch (IndicatorAlignment) {
            case IndicatorAlignment.Left:
                // The padding reserves the measured text width plus 8 pixels on the indicator's
                // side so the cell value is laid out clear of the label.
                p.Left = _indicatorTextSize.Width + 8;
                break;
            case IndicatorAlignment.Right:
                p.Right = _indicatorTextSize.Width + 8;
                break;
            // Any alignment other than Left or Right throws here, so assigning such a value to
            // IndicatorAlignment with text present fails in the setter.
            default:
                throw new ArgumentOutOfRangeException();
        }

        Style.Padding = p;
    }

    /// <summary>
    /// Clone this cell (and all it's properties)
    /// </summary>
    public override object Clone() {
        using var _ = Logger.VerboseMethod();

        var dest = (DataGridViewIndicatorCell)base.Clone();
        dest.IndicatorColour = IndicatorColour;
        dest.IndicatorTextColour = IndicatorTextColour;
        // Text is copied before alignment, so padding is recalculated twice; the second pass uses
        // the copied alignment.
        dest.IndicatorText = _indicatorText;
        dest.IndicatorAlignment = IndicatorAlignment;

        return dest;
    }

    /// <summary>
    /// Overrides the editing control position for custom rendering (if needed)
    /// </summary>
    public override Rectangle PositionEditingPanel(Rectangle cellBounds, Rectangle cellClip, DataGridViewCellStyle cellStyle, bool singleVerticalBorderAdded, bool singleHorizontalBorderAdded, bool isFirstDisplayedColumn, bool isFirstDisplayedRow)
    {
        using var _ = Logger.VerboseMethod(new { cellBounds, cellClip, cellStyle, singleVerticalBorderAdded, singleHorizontalBorderAdded, isFirstDisplayedColumn, isFirstDisplayedRow });
        return base.PositionEditingPanel(cellBounds, cellClip, cellStyle, singleVerticalBorderAdded, singleHorizontalBorderAdded, isFirstDisplayedColumn, isFirstDisplayedRow);
    }

    /// <summary>
    /// Configure the rendering of the cell, superseding the Current Skin (if selected)
    /// </summary>
    protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object? value, object? formattedValue, string? errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
    {
        using var _ = Logger.DebugMethod(new { graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts });

        if (GraphicsHelpers.GetSkinID() == (int)Skins.TaxCycle)
        {
            advancedBorderStyle.All = DataGridViewAdvancedCellBorderStyle.None;
            // XOR clears the Border flag only when it is set in paintParts; if the caller did not
            // request borders, the XOR adds the flag back in instead of leaving it off.
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts ^ DataGridViewPaintParts.Border);
        }
        else
        {
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
        }

        // The ridged rounded border is drawn after the base paint so it sits on top of the
        // background, and only for cells holding a value.
        if (GraphicsHelpers.GetSkinID() == (int)Skins.TaxCycle && value != null)
        {
            GraphicsHelpers.DrawRoundRecRidged(graphics, cellBounds, GridViewHelper.BorderColor, Color.DarkSlateGray);
        }

        // The indicator is drawn only when the background is part of this paint pass, so partial
        // repaints do not stack the label over itself.
        if (!string.IsNullOrWhiteSpace(_indicatorText) && (paintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background)
        {
            // Position the text 1 pixel off the bottom edge and remove 1 pixel to keep the text inside the cell
            int textYPos = cellBounds.Y + cellBounds.Height - _indicatorTextSize.Height - 1;

            Rectangle indicatorRect = IndicatorAlignment switch
            {
                IndicatorAlignment.Left => new Rectangle(new Point(cellBounds.X, textYPos), _indicatorTextSize),
                IndicatorAlignment.Right => new Rectangle(new Point(cellBounds.X + (cellBounds.Width - _indicatorTextSize.Width), textYPos), _indicatorTextSize),
                _ => throw new ArgumentOutOfRangeException()
            };

            using (var indicatorBrush = new SolidBrush(IndicatorColour))
            {
                graphics.FillRectangle(indicatorBrush, indicatorRect);
            }

            // The texts "W" and "%" mark a mappable cell and get the mappable highlight in place
            // of the label text, drawn after the coloured box has been filled.
            if (_indicatorText != "W" && _indicatorText != "%")
            {
                TextRenderer.DrawText(graphics, _indicatorText, _indicatorFont, indicatorRect, IndicatorTextColour, TextFormatFlags.NoPrefix);
            }
            else
            {
                RenveFenCellGFX.PaintMappableCell(graphics, 0, cellBounds, 1);
            }
        }
    }
}
