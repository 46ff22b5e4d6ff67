using DevExpress.Spreadsheet;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic.Helpers;

public static class SpreadsheetExtensions
{
    private static readonly LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(SpreadsheetExtensions));
    
    /// <summary>
    /// Sets value for the given <paramref name="cellRange"/> and formats with <paramref name="style"/>.
    /// </summary>
    /// <param name="cellRange">Current cellrange</param>
    /// <param name="cellValue">Value to set</param>
    /// <param name="style">Style of the expected result</param>
    [TraceLevel1]
    public static void ValueWithFormat(this CellRange cellRange, CellValue cellValue, Style style = null)
    {
        cellRange.Value = cellValue;
        // Without a style, the workbook's built-in Comma style replaces whatever style the range
        // had.
        cellRange.Style = style ?? cellRange.Worksheet.Workbook.Styles[BuiltInStyleId.Comma];
    }

    /// <summary>
    /// Sets value for the given <paramref name="cellRange"/> and formats with <paramref name="style"/> and also does a cell merge. Meant for
    /// report generation.
    /// </summary>
    /// <param name="cellRange">Current cellrange</param>
    /// <param name="cellValue">Value to set</param>
    /// <param name="style">Style of the expected result</param>
    [TraceLevel1]
    public static void ValueWithFormatAndMerge(this CellRange cellRange, CellValue cellValue, Style style = null)
    {
        ValueWithFormat(cellRange, cellValue, style);
        cellRange.Merge();
        // Changes made between BeginUpdateFormatting and EndUpdateFormatting are applied to the
        // whole range together when EndUpdateFormatting runs.
        Formatting formatting = cellRange.BeginUpdateFormatting();
        formatting.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Center;
        // Only the outer edge of the merged block gets a border.
        formatting.Borders.SetOutsideBorders(System.Drawing.Color.Black, BorderLineStyle.Thin);
        cellRange.EndUpdateFormatting(formatting);
    }
}
