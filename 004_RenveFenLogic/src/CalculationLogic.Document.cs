/*
 * Declares the logger shared by the methods of the CalculationLogic partial class.
 */
using System.Data.Entity;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Security;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        #region Fields
        /// <summary>
        /// Created once for the type and reused by every call; it is not replaced anywhere here.
        /// </summary>
        private static LoggerAdapter _tracer = LogManagerAdapter.GetLogger(typeof(CalculationLogic));
        #endregion

    }
}
