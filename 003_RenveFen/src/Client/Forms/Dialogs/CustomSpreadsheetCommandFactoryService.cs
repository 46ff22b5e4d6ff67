/*
 * Wraps the spreadsheet's command factory so that FileSaveAs produces a CustomSaveAsCommand, while
 * every other command id goes to the wrapped service.
 */
using DevExpress.XtraSpreadsheet;
using DevExpress.XtraSpreadsheet.Commands;
using DevExpress.XtraSpreadsheet.Services;
using SpreadsheetCommand = DevExpress.XtraSpreadsheet.Commands.SpreadsheetCommand;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Forms.Dialogs
{
	public class CustomSpreadsheetCommandFactoryService : SpreadsheetCommandFactoryServiceWrapper
	{
		private static readonly LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(CustomSpreadsheetCommandFactoryService));

		private SpreadsheetControl control;

		public CustomSpreadsheetCommandFactoryService(ISpreadsheetCommandFactoryService service) : base(service) { }

		/// <summary>
		/// CreateCommand passes this value straight to the save command, so it should be set before
		/// Save As is invoked.
		/// </summary>
		public SpreadsheetControl Control { get { return control; } set { control = value; } }

		public override SpreadsheetCommand CreateCommand(SpreadsheetCommandId id)
		{
			if (id == SpreadsheetCommandId.FileSaveAs)
				return new CustomSaveAsCommand(Control);
			return base.CreateCommand(id);
		}
	}
}
