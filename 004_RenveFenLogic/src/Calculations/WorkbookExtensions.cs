using DevExpress.Spreadsheet;

namespace RenveFen.Logic.Helpers
{
    /// <summary>
    /// Helpers that combine spreadsheet workbooks built by the logic (e.g. one breakdown per
    /// provisional estimation type into one result workbook).
    /// </summary>
    public static class WorkbookExtensions
    {
        /// <summary>
        /// Appends a copy of every worksheet of <paramref name="source"/> after the worksheets of
        /// <paramref name="target"/>, keeping values, formulas, formatting and column widths. A sheet
        /// whose name is already taken in the target gets " (2)", " (3)", ... added.
        /// </summary>
        public static void Append(Workbook target, Workbook source)
        {
            foreach (var sourceSheet in source.Worksheets)
            {
                var name = sourceSheet.Name;
                for (var n = 2; target.Worksheets.Contains(name); n++)
                    name = sourceSheet.Name + " (" + n + ")";

                var sheet = target.Worksheets.Add(name);
                var used = sourceSheet.GetUsedRange();
                sheet.Range.FromLTRB(used.LeftColumnIndex, used.TopRowIndex, used.RightColumnIndex, used.BottomRowIndex).CopyFrom(used);
                for (var c = used.LeftColumnIndex; c <= used.RightColumnIndex; c++)
                    sheet.Columns[c].ColumnWidth = sourceSheet.Columns[c].ColumnWidth;
                sheet.Visible = sourceSheet.Visible;
            }
        }
    }
}
