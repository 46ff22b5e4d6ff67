/*
 * Adds a step to the spreadsheet's worksheet protection dialog model. Once the standard
 * permissions are applied, the entered password and the current user's full name are passed to
 * SetRenveFenCustomPassword for the active worksheet.
 */
using DevExpress.XtraSpreadsheet;
using DevExpress.XtraSpreadsheet.Forms;

using System;

using RenveFen.Utilities;

using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.DevxCustomCommands
{
    /// <summary>
    /// Custom ProtectSheetViewModel
    /// </summary>
    public class RenveFenProtectSheetViewModel : ProtectSheetViewModel
    {
        #region Singleton Instance
        private static LoggerAdapter renveFenLogger = LogManagerAdapter.GetLogger(typeof(RenveFenProtectSheetViewModel));
        #endregion

        #region Constructors

        public RenveFenProtectSheetViewModel(ISpreadsheetControl control) : base(control) { }

        #endregion

        #region Methods

        protected override void ApplyPermissions()
        {
            renveFenLogger.TraceEnter();

            try
            {
                // This runs before the custom password is set, so if the base step throws, no
                // password is stored.
                base.ApplyPermissions();

                WorksheetProtectionUtils.SetRenveFenCustomPassword(Control.Document.Worksheets.ActiveWorksheet, this.Password, Program.CurrentUser.FullName);
            }
            catch (Exception exception)
            {
                // The exception is logged at exit, and the bare throw rethrows it with its stack
                // trace kept.
                renveFenLogger.TraceLeave(exception: exception);
                throw;
            }

            renveFenLogger.TraceLeave();
        }

        #endregion
    }
}
