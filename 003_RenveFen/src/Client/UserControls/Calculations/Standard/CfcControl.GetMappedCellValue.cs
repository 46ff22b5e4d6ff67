/*
 * Looks up the worksheet cell whose ID matches a mapping's row and returns its value as a decimal,
 * or zero when no cell matches.
 */
using RenveFen.Client.UserControls.Base;
using RenveFen.Core;
using RenveFen.Data;
using RenveFen.Data.Services;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class CfcControl : CalculationWindowMappableControl
    {
        private static LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(CfcControl));

        protected decimal GetMappedCellValue(WorksheetMapping mapping)
        {
            WorksheetCell cell = ThisWorksheetCells.Find(c => c.ID == mapping.WorksheetRow);

            // Because a missing cell returns zero, callers cannot tell an unmapped row from a cell
            // holding zero.
            if (cell == null) return 0.0m;

            return (decimal)cell.Value;

        }
    }
}
