using System.Collections.Generic;
using SpreadsheetGear;

namespace RenveFen.Client.UserControls.Base
{
    /// <summary>
    /// Writes new formulas/values into named cells of one sheet of a workbook.
    /// </summary>
    public class UpdateSpreadsheetCells
    {
        private readonly IWorkbook workbook;

        public UpdateSpreadsheetCells(IWorkbook workbook)
        {
            this.workbook = workbook;
        }

        /// <summary>
        /// Sets each cell of sheet sheetName whose defined name is a key of updates to the key's text
        /// (a formula when asFormula and the text starts with "=", else a plain value). sheetKind and
        /// code are taken as the caller passes them; they do not change what is written. Returns the count of cells set.
        /// </summary>
        public int UpdateValue(string sheetKind, Dictionary<string, string> updates, string sheetName, bool asFormula, string code)
        {
            var sheet = workbook?.Worksheets[sheetName];
            if (sheet == null || updates == null) return 0;
            int updated = 0;
            foreach (IRange cell in sheet.UsedRange)
            {
                if (cell.Name == null || !updates.TryGetValue(cell.Name, out var text)) continue;
                if (asFormula) cell.Formula = text; else cell.Value = text;
                updated++;
            }
            return updated;
        }
    }

    public partial class WorkbookControl
    {
        /// <summary>Updates named cells of the control's workbook.</summary>
        private UpdateSpreadsheetCells UpdateSpreadsheetCells => new UpdateSpreadsheetCells(wbMain.ActiveWorkbook);
    }
}
