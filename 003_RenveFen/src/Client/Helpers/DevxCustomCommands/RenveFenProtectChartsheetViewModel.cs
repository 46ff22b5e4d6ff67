/*
 * Adds a step to the spreadsheet's chart sheet protection dialog model. After the standard
 * permissions are applied, the entered password is recorded with the current user's full name in a
 * custom password pack that is embedded in the document.
 */
using System;

using DevExpress.XtraSpreadsheet;
using DevExpress.XtraSpreadsheet.Forms;

using RenveFen.Utilities;

using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.DevxCustomCommands
{
    /// <summary>
    /// Custom ProtectChartsheetViewModel
    /// </summary>
    public class RenveFenProtectChartsheetViewModel : ProtectChartsheetViewModel
    {
        #region Singleton Instance
        private static LoggerAdapter renveFenLogger = LogManagerAdapter.GetLogger(typeof(RenveFenProtectChartsheetViewModel));
        #endregion

        #region Constructors

        public RenveFenProtectChartsheetViewModel(ISpreadsheetControl control) : base(control) { }

        #endregion

        #region Methods

        protected override void ApplyPermissions()
        {
            renveFenLogger.TraceEnter();

            try
            {
                // The base permissions are applied first, so if that call throws, no password is
                // recorded or embedded.
                base.ApplyPermissions();

                // A chart sheet is not a worksheet, so its password goes into the workbook's password
                // pack under the active sheet's name, the steps SetRenveFenCustomPassword takes.
                var passwordPack = Control.Document.RenveFenCustomPasswords();
                passwordPack.SetPassword(Control.Document.Sheets.ActiveSheet.Name, this.Password, Program.CurrentUser.FullName);
                // Embedding runs after SetPassword so that the saved pack includes the new entry.
                passwordPack.SaveAndEmbedRenveFenPasswords(Control.Document);
            }
            catch (Exception exception)
            {
                // Failures are logged on leave and rethrown unchanged, leaving handling to the
                // caller.
                renveFenLogger.TraceLeave(exception: exception);
                throw;
            }

            renveFenLogger.TraceLeave();
        }

        #endregion
    }
}
