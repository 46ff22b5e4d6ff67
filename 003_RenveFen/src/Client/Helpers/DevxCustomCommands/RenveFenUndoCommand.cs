using DevExpress.XtraSpreadsheet;
using DevExpress.XtraSpreadsheet.Commands;

using RenveFen.Client.UserControls.Base;

using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;

using System;
using System.Diagnostics;


namespace RenveFen.Client.Helpers.DevxCustomCommands
{

    /// <summary>
    /// Undo Command that calls RenveFen RebuildRenveFenCellHighlights to make sure
    /// history changes are highlighted properly.
    /// </summary>
    /// <remarks>
    /// Constructor.
    /// </remarks>
    /// <param name="control">Control.</param>
    /// <param name="workbookControl">WorkbookControl for RenveFen.</param>
    public class RenveFenUndoCommand : UndoCommand
    {
        #region Singleton Instance
        private static LoggerAdapter renveFenLogger = LogManagerAdapter.GetLogger(typeof(RenveFenUndoCommand));
        #endregion

        #region Private Fields and Properties

        /// <summary>
        /// Private backing WorkbookControl object.
        /// </summary>
        private WorkbookControl _workbookControl;

        /// <summary>
        /// Backing WorkbookControl object.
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

        /// <summary>
        /// A null workbookControl is allowed; the undo then runs without rebuilding highlights.
        /// </summary>
        public RenveFenUndoCommand(ISpreadsheetControl control, WorkbookControl workbookControl) : base(control)
        {
            this.renveFenWorkbookControl = workbookControl;

        }
        #endregion

        #region Methods

        /// <summary>
        /// Execute override that rebuilds the RenveFen cell highlights after the undo.
        /// </summary>
        public override void Execute()
        {
            // Highlights are rebuilt only after the base undo has finished, so they match the
            // restored layout. If the undo throws, no rebuild happens and the exception is
            // rethrown after logging.
            renveFenLogger.TraceEnter();

            try
            {
                //Call base UndoCommand.Execute method.
                base.Execute();

                //Rebuild renveFen cell highlights in case of an undo/redo that 
                //may have changed the number of rows and columns.
                if (this.renveFenWorkbookControl is not null)
                    this.renveFenWorkbookControl.AddNewHighlights();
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
