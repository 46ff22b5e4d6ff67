/*
 * Wraps the DevExpress spreadsheet command factory so that chosen command ids produce this
 * application's own commands, while every other id goes to the wrapped service. Control and
 * renveFenWorkbookControl should be set before commands are created, because each custom command
 * receives them when it is built. The wrapper only stores them. Both paste ids share one paste
 * command tied to the custom clipboard format.
 */
using DevExpress.Spreadsheet;
using DevExpress.XtraSpreadsheet;
using DevExpress.XtraSpreadsheet.Commands;
using DevExpress.XtraSpreadsheet.Services;
using RenveFen.Client.UserControls.Base;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.DevxCustomCommands
{
    public class RenveFenSpreadsheetCommandFactoryServiceWrapper : SpreadsheetCommandFactoryServiceWrapper
    {
        private static readonly LoggerAdapter _trace = LogManagerAdapter.GetLogger(typeof(RenveFenSpreadsheetCommandFactoryServiceWrapper));

        private SpreadsheetControl _control;
        /// <summary>
        /// Every paste command created here gets this clipboard format name. The command looks for
        /// clipboard data under this name before falling back to the standard paste.
        /// </summary>
        private readonly string _customFormat = "RENVEFEN-DATA";
        private WorkbookControl _renveFenWorkbookControl;

        public RenveFenSpreadsheetCommandFactoryServiceWrapper(ISpreadsheetCommandFactoryService service) : base(service)
        {
        }

        /// <summary>
        /// The setter only stores the reference. If it is never set, the custom commands are built
        /// with a null control.
        /// </summary>
        public SpreadsheetControl Control  //defined here in order to have control available inside the class (because base class doesn't seem to hold reference to the spreadsheetcontrol)
        {
            get
            {
                return _control;
            }
            set
            {
                _control = value;
            }
        }

        public WorkbookControl renveFenWorkbookControl
        {
            get
            {
                return _renveFenWorkbookControl;
            }
            set
            {
                _renveFenWorkbookControl = value;
            }
        }

        /// <summary>
        /// Ids are checked in order, and each custom branch returns a new command on every call.
        /// The menu and context-menu clear-contents ids both map to the same custom clear command.
        /// </summary>
        public override SpreadsheetCommand CreateCommand(SpreadsheetCommandId id)
        {
            if (id == SpreadsheetCommandId.FormatClearContents || id == SpreadsheetCommandId.FormatClearContentsContextMenuItem)
            {
                return new CustomClearContentDevxSpreadSheet(Control, renveFenWorkbookControl);
            }

            if (id == SpreadsheetCommandId.ReviewProtectSheet)
            {
                return new RenveFenProtectSheetCommand(Control);
            }

            if (id == SpreadsheetCommandId.ReviewUnprotectSheet)
            {
                return new RenveFenUnprotectSheetCommand(Control);
            }

            if (id == SpreadsheetCommandId.FileUndo)
            {
                return new RenveFenUndoCommand(Control, renveFenWorkbookControl);
            }

            //clipboard paste operations
            if (id == SpreadsheetCommandId.PasteSelection)
            {
                return new RenveFenPasteSelectionCommand(Control, _customFormat);
            }

            // Pasting a copied range gets the same command as PasteSelection, so it also goes
            // through the custom clipboard check and the text-to-number conversion.
            if (id == SpreadsheetCommandId.PasteCopiedRange)
            {
                return new RenveFenPasteSelectionCommand(Control, _customFormat);
            }

            // Any id not listed above keeps the default DevExpress behaviour.
            return base.CreateCommand(id);
        }
    }
}
