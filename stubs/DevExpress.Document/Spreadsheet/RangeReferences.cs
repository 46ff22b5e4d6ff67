// Stand-in for the DevExpress Office File API (DevExpress.Spreadsheet.CellRange.GetRangeWithRelativeReference), written from the project's callers.
namespace DevExpress.Spreadsheet
{
    public static class CellRangeReferenceExtensions
    {
        /// <summary>
        /// The same cells as a range whose reference is relative. Ranges here keep no absolute flag (their A1 reference is
        /// relative unless asked otherwise), so this is a new range over the same rows and columns.
        /// </summary>
        public static CellRange GetRangeWithRelativeReference(this CellRange range)
        {
            return new CellRange(range.Worksheet, range.TopRowIndex, range.LeftColumnIndex, range.BottomRowIndex, range.RightColumnIndex);
        }
    }
}
