using DevExpress.XtraSpreadsheet;
using DevExpress.XtraSpreadsheet.Commands;
using DevExpress.Spreadsheet;

using System;
using System.Windows.Forms;

using RenveFen.Data.DataIntegration;
using RenveFen.Utilities;

using RenveFen.Client.UserControls.Base;

using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using System.Diagnostics;


namespace RenveFen.Client.Helpers.DevxCustomCommands
{
    //Constructor.
    /// <param name="control">Control.</param>
    /// <param name="workbookControl">WorkbookControl for RenveFen.</param>
    public class CustomClearContentDevxSpreadSheet : FormatClearContentsCommand
    {
        #region Singleton Instance
        private static LoggerAdapter renveFenLogger = LogManagerAdapter.GetLogger(typeof(CustomClearContentDevxSpreadSheet));
        #endregion

        #region Private Fields and Properties

        /// <summary>
        /// Private backing WorkbookControl.
        /// </summary>
        private WorkbookControl _workbookControl;

        /// <summary>
        /// RenveFen's WorkbookControl
        /// </summary>
        private WorkbookControl renveFenWorkbookControl
        {
            get
            {
                renveFenLogger.Trace();

                return _workbookControl;
            }
            set
            {
                renveFenLogger.Trace(nameof(value), value);

                _workbookControl = value;
            }
        }

        #endregion

        #region Constructors

        public CustomClearContentDevxSpreadSheet(ISpreadsheetControl control, WorkbookControl workbookControl) : base(control)
        {
            this.renveFenWorkbookControl = workbookControl;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Custom FormatClearContentsCommand that called when you hit clear.
        /// This prevents wiping out a check box or combobox.
        /// </summary>
        /// <param name="range">Range to modify.</param>
        protected override void ModifyRange(DevExpress.XtraSpreadsheet.Model.CellRange range)
        {
            renveFenLogger.TraceEnter(nameof(range), range);

            try
            {
                var selection = Control.Selection.Intersect(Control.Selection.Worksheet.GetUsedRange());
                var canClear = selection is not null;

                //Check for locked and protected cells.
                if (canClear && selection.Worksheet.IsProtected)
                {
                    var IsSelectionLocked = false;

                    //Get integration definition to check for special cells that
                    //can't be altered.  Allow a null integration definition so 
                    //Sheet1 is accessible.
                    var integrationDefinition = this.renveFenWorkbookControl.GetIntegrationDefinitionForWorksheet(base.Control.ActiveWorksheet.Name);
                    var IsSelectedCellsIntegrationCell = false;

                    var icellDefinitions = false;
                    if (integrationDefinition is not null)
                        icellDefinitions = true;

                    foreach (Cell cell in selection)
                    {
                        if (cell is null)
                            continue;

                        //A locked cell can't be changed, so stop checking.
                        if (cell.Protection.Locked)
                        {
                            IsSelectionLocked = true;
                            break;
                        }

                        //Check for Custom Cell Controls
                        if (icellDefinitions)
                        {
                            // The column type is looked up by the cell's absolute column index in
                            // the definition's Columns.
                            if (integrationDefinition.Columns[cell.ColumnIndex].Type == IntegrationColumnType.CheckItems ||
                                integrationDefinition.Columns[cell.ColumnIndex].Type == IntegrationColumnType.MultiSelectGroup)
                            {
                                IsSelectedCellsIntegrationCell = true;
                                break;
                            }
                        }
                    }
                
                    // When a selection has both kinds of cell, the first blocking cell found sets
                    // the flag, so only one message is shown.
                    if (IsSelectionLocked)
                    {
                        MessageBox.Show($"Some cells in your selection are locked and the sheet is protected. This operation can not be completed."
                            , "Sheet is protected:");

                        canClear = false;
                    }
                    else if (IsSelectedCellsIntegrationCell)
                    {
                        MessageBox.Show($"Some cells in your selection are special Datasheet cells. This operation can not be completed."
                            , "Can not clear special Datasheet cells:");

                        canClear = false;
                    }
                }


                //Clear the contents of the selected range if it is not a Merged Cell
                if (canClear)
                {
                    foreach (Cell cell in selection)
                    {
                        // Merged cells are skipped, and every other cell in the selection is still
                        // cleared.
                        if (cell.IsMerged) //Don't clear merged cells
                            continue;

                        var newCell = cell;
                        // Cells that carry a Tag keep that Tag through the clear.
                        if (newCell.Tag is not null)
                        {
                            var tableCell = newCell.Tag;

                            //Clear the formatted value and fill color in case stale data was present
                            //Must clear first or changing tag is null value
                            newCell.Clear();
                            newCell.Tag = tableCell;

                            //Should be a Null instead but changes highlight type to value when "Empty" because it marks cell as edited
                            newCell.Value = 0;
                        }
                        else
                        {
                            newCell.Clear();
                        }
                    }
                }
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
