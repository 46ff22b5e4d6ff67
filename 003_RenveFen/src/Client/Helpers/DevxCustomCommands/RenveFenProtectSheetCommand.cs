using DevExpress.XtraSpreadsheet;
using DevExpress.XtraSpreadsheet.Commands;
using DevExpress.XtraSpreadsheet.Forms;
using DevExpress.XtraSpreadsheet.Model;

using System.Windows.Forms;

using RenveFen.Utilities;

namespace RenveFen.Client.Helpers.DevxCustomCommands
{
    /// <summary>
    /// Dispatches on sheet type: worksheets and chart sheets each get their own protect path.
    /// </summary>
    public class RenveFenProtectSheetCommand : ProtectSheetCommand, ISheetVisitor
    {
        #region Constructors

        public RenveFenProtectSheetCommand(ISpreadsheetControl control) : base(control) { }

        #endregion

        #region ISheetVisitor Members

        /// <summary>
        /// Hidden or interactive RenveFen sheets are protected directly with their fixed permissions
        /// and no password form. Every other worksheet goes through the standard form.
        /// </summary>
        void ISheetVisitor.Visit(Worksheet worksheet)
        {
            //Custom protect if it is a hidden or interactive RenveFen sheet.
            if (WorkbookUtils.IsAHiddenRenveFenSheet(Control.ActiveWorksheet) || 
                WorkbookUtils.IsAnInteractiveRenveFenSheet(Control.ActiveWorksheet))
            {
                WorkbookUtils.ProtectSheet(Control.ActiveWorksheet, WorksheetProtectionFlags.GetRenveFenSheetPermissions(Control.ActiveWorksheet));

                MessageBox.Show("The worksheet has been protected.",
                    "Protection successful:");
            }
            else
            {
                // The view model is disposed once the modal form closes, so it must not be kept
                // after this block.
                using (RenveFenProtectSheetViewModel model = new RenveFenProtectSheetViewModel(Control))
                {
                    Control.ShowProtectSheetForm(model);
                }
            }
        }

        /// <summary>
        /// Chart sheets always show the form; none of the RenveFen sheet checks apply to them.
        /// </summary>
        void ISheetVisitor.Visit(Chartsheet chartsheet)
        {
            using (RenveFenProtectChartsheetViewModel model = new RenveFenProtectChartsheetViewModel(Control))
            {
                Control.ShowProtectChartsheetForm(model);
            }
        }

        #endregion
    }
}
