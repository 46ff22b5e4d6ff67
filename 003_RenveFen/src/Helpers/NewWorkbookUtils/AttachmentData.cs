/*
 * Holds one attachment's file lines and flags, plus the worksheet name and cell address it belongs
 * to, and resolves that location in a SpreadsheetGear workbook. Clone keeps the data but points it
 * at a new sheet and cell.
 */
using SpreadsheetGear;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Helpers.NewWorkbookUtils
{
    public class AttachmentData
    {
        private static LoggerAdapter Logger =
            RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(AttachmentData));

        public int Id { get; set; }

        public string Filename { get; set; } 

        public string[] FileData { get; set; } = null;

        public bool DataLoaded { get; set; } = false;

        public bool LegacyData { get; set; } = false;

        public string TargetWorksheet { get; set; }

        public string TargetCell { get; set; }

        public bool Deleted { get; set; }

        public IRange GetTargetCell(IWorkbook workbook)
        {
            // The "as" cast gives null when the named sheet is not an IWorksheet, so the Cells
            // lookup then throws.
            return (workbook.Sheets[this.TargetWorksheet] as IWorksheet).Cells[this.TargetCell];
        }

        public IWorksheet GetTargetWorksheet(IWorkbook workbook)
        {
            // Unlike GetTargetCell, a sheet that is not an IWorksheet yields null here instead of
            // an exception.
            return workbook.Sheets[this.TargetWorksheet] as IWorksheet;
        }

        public AttachmentData
            Clone(string newTargetWorksheet, string newTargetCell)
        {
            // FileData is assigned by reference, so the clone and the original share one array and
            // changes to its elements show in both.
            return new AttachmentData
            {
                Id = this.Id,
                FileData = this.FileData,
                Filename = this.Filename,
                DataLoaded = this.DataLoaded,
                LegacyData = this.LegacyData,
                TargetWorksheet = newTargetWorksheet,
                TargetCell = newTargetCell,
                Deleted = this.Deleted
            };
        }
    }

}
