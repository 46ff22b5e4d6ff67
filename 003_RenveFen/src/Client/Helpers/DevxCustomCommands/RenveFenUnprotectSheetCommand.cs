using System;

using DevExpress.XtraSpreadsheet;
using DevExpress.XtraSpreadsheet.Commands;
using DevExpress.XtraSpreadsheet.Model;
using DevExpress.Office;
using DevExpress.XtraSpreadsheet.Model.History;

using RenveFen.Utilities;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.DevxCustomCommands
{
    /// <summary>
    /// Custom Command that clears the history when you unprotect a sheet.  Plus
    /// calls the RenveFen clear password function.
    /// </summary>
    /// <remarks>Constructor.</remarks>
    /// <param name="control">Control.</param>
    public class RenveFenUnprotectSheetCommand : UnprotectSheetCommand
    {
        #region Singleton Instance
        private static LoggerAdapter renveFenLogger = LogManagerAdapter.GetLogger(typeof(RenveFenUnprotectSheetCommand));
        #endregion

        #region Constructors

        public RenveFenUnprotectSheetCommand(ISpreadsheetControl control) : base(control) { }

        #endregion

        #region Methods

        /// <summary>
        /// CustomUnProtectSheetCommand for DevXspreadSheet Control
        /// </summary>
        /// <param name="password">Sheet password.</param>
        public override void UnprotectSheet(string password)
        {
            renveFenLogger.TraceEnter();

            try
            {
                //Call this BeginUpdateFromUI command.
                this.DocumentModel.BeginUpdateFromUI();
                try
                {
                    // A wrong password produces an error that goes to the error handler. Execution
                    // then still goes on to ClearPassword.
                    var error = this.DocumentModel.GetActiveSheetCore().UnProtect(password);

                    if (error != null)
                        this.ErrorHandler.HandleError(error);

                    //Call WorksheetProtectionUtils clear password function.
                    WorksheetProtectionUtils.ClearPassword(Control.Document.Worksheets.ActiveWorksheet, password);
                }
                finally
                {
                    // Runs in a finally block so that BeginUpdateFromUI is always paired with an
                    // end, even when unprotect or ClearPassword throws.
                    this.DocumentModel.EndUpdateFromUI();
                }

                //Clear history.
                this.DocumentModel.History.Clear();

            }
            catch (Exception exception)
            {
                renveFenLogger.TraceLeave(exception: exception);
                throw;
            }

            renveFenLogger.TraceLeave();
        }
        #endregion
    }
}
