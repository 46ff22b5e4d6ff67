using SG = SpreadsheetGear;

namespace RenveFen.Client.Helpers.NewWorkbookUtils
{
    /// <summary>
    /// The attachment's target cell in a SpreadsheetGear workbook (the base workbook screen's WorkbookView).
    /// </summary>
    public partial class AttachmentData
    {
        /// <summary>The target cell; throws when the workbook has no worksheet named TargetWorksheet.</summary>
        public SG.IRange GetTargetCell(SG.IWorkbook workbook)
        {
            return (workbook.Sheets[TargetWorksheet] as SG.IWorksheet).Cells[TargetCell];
        }
    }
}
