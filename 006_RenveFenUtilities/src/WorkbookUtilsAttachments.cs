using DevExpress.Spreadsheet;

namespace RenveFen.Utilities
{
    public static partial class WorkbookUtils
    {
        /// <summary>
        /// The hidden attachment sheet of the workbook, added when missing. It holds one row per attachment:
        /// column 0 the target cell as a formula (='Sheet'!$B$4), column 1 the attachment id, column 2 the file name.
        /// </summary>
        public static Worksheet GetAttachmentWorksheet(IWorkbook workbook)
        {
            return FindOrAddHiddenSheet(workbook, ATTACHMENT_SHEET_NAME);
        }

        /// <summary>
        /// Writes an attachment row (target cell formula, id, file name) below the rows already on the attachment sheet.
        /// </summary>
        public static void AddAttachmentToAttachmentSheet(Worksheet attachmentSheet, string id, string targetAddress, string filename)
        {
            int row = 0;
            while (!attachmentSheet.Cells[row, 0].Value.IsEmpty || !attachmentSheet.Cells[row, 1].Value.IsEmpty)
                row++;
            attachmentSheet.Cells[row, 0].Formula = "=" + targetAddress;
            attachmentSheet.Cells[row, 1].Value = id;
            attachmentSheet.Cells[row, 2].Value = filename;
        }
    }
}
