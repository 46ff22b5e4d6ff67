using System.Runtime.CompilerServices;

using DevExpress.XtraBars.Ribbon;
using DevExpress.Spreadsheet.Commands;
using DevExpress.Spreadsheet;

using RenveFen.Tracer.Serilog.Adapters;


namespace RenveFen.Client.Forms.WorkbookPathFinder
{
    public partial class WorkbookCalculationPathFinder : RibbonForm
    {
        #region Fields

        /// <summary>
        /// One logger shared by every instance of this window, created once for the type.
        /// </summary>
        static LoggerAdapter WorkbookCalculationPathFinderTracer = LogManagerAdapter.GetLogger(typeof(WorkbookCalculationPathFinder));

        /// <summary>
        /// Role each mapped cell plays in the traced calculation path.
        /// </summary>
#if RENVEFEN_OTHER_VERSION // the same enum stands in WorkbookCalculationPathFinder.cs, which is built
        enum MapCellTypes
        {
            root,
            parent,
            child,
        }
#endif
        #endregion
    }

}
