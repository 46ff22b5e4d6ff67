/*
 * Loads a spreadsheet file into a DevExpress Workbook, first with a plain load call and, if that
 * fails, by retrying with a fixed sequence of explicit formats. The first successful load ends the
 * search. If none succeeds, the user sees a message box and the caller gets a null workbook with
 * false.
 */
using DevExpress.Spreadsheet;
using System.Windows.Forms;

namespace RenveFen.Client.Helpers.NewWorkbookUtils
{
    using DocumentFormat = DevExpress.Spreadsheet.DocumentFormat;
    public static class ImportWorkbookHelper
    {
        /// <summary>
        /// Callers must check the returned flag before using the workbook, since the failure path
        /// returns null.
        /// </summary>
        public static (Workbook workbook, bool success) TryImportWorkbook(string filePathWithExtension)
        {
            var workbook = new Workbook();
            var format = DocumentFormat.Undefined;

            // LoadDocument reports failure through its bool result, which drives the retry loop
            // below.
            var success = workbook.LoadDocument(filePathWithExtension);

            // If loading fails, try importing using all formats until one succeeds.
            if (!success)
            {
                var continueLooping = true;
                // The counter picks the next format to try; it runs from 1 to 12, one value per
                // pass.
                var f = 0;
                while (!success && continueLooping)
                {
                    f = f + 1;
                    // At 13 every listed format has been tried, so the loop ends with success
                    // still false.
                    if (f > 12)
                    {
                        continueLooping = false;
                        break;
                    }
                    switch (f)
                    {
                        case 1:
                            format = DocumentFormat.Xls;
                            break;
                        case 2:
                            format = DocumentFormat.Xlsx;
                            break;
                        case 3:
                            format = DocumentFormat.Csv;
                            break;
                        case 4:
                            format = DocumentFormat.OpenXml;
                            break;
                        case 5:
                            format = DocumentFormat.Text;
                            break;
                        case 6:
                            format = DocumentFormat.OpenXml;
                            break;
                        case 7:
                            format = DocumentFormat.Xlsm;
                            break;
                        case 8:
                            format = DocumentFormat.Xlt;
                            break;
                        case 9:
                            format = DocumentFormat.Xltx;
                            break;
                        case 10:
                            format = DocumentFormat.Xltm;
                            break;
                        case 11:
                            format = DocumentFormat.Xlsb;
                            break;
                        case 12:
                            format = DocumentFormat.XmlSpreadsheet2003;
                            break;
                    }
                    // For counters 4 and 6 the format is set but no load is attempted, so at most
                    // ten explicit formats are tried.
                    switch (f)
                    {
                        case 4:
                        case 6:
                            break;
                        default:
                            success = workbook.LoadDocument(filePathWithExtension, format);
                            break;
                    }
                }
                if (!success)
                {
                    MessageBox.Show("Could not open the selected file.", "Error:");
                    // The partly used Workbook is dropped here rather than returned.
                    return (null, false); // early exit!
                }
            }

            // Reached only after a load succeeded, either the first call or a retry.
            return (workbook, true);
        }
    }
}
