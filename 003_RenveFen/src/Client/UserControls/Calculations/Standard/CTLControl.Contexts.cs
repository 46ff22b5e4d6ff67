using RenveFen.Client.Helpers.GridView;
using RenveFen.Data;
using RenveFen.Data.Grid;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class CTLControl
    {
        /// <summary>
        /// State of one double-click jump to the workbook: the mapping of the clicked item, and the
        /// test for the worksheet cell it points at (the cell whose ID is the mapping's worksheet row).
        /// </summary>
        private sealed class WorksheetJumpContext
        {
            public WorksheetMapping mapping;

            public bool IsMappedCell(WorksheetCell cell) => cell.ID == mapping.WorksheetRow;
        }

        /// <summary>
        /// State of one cell edit: the event arguments, and the test for the row's info cell (the cell
        /// whose LocalData carries the row's CTLInfo).
        /// </summary>
        private sealed class CellValueChangeContext
        {
            public CellValueChangedEventArgs e;

            public bool IsInfoCell(Cell cell) => cell.LocalData != null && cell.LocalData.ContainsKey("CTLInfo");
        }
    }
}
