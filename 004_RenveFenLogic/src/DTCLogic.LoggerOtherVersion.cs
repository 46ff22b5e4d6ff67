/*
 * Gives the static partial DTCLogic class one logger, which all of its static methods share.
 */
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using System.Data.Entity;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Utilities;
using Z.EntityFramework.Plus;

namespace RenveFen.Logic
{
    public static partial class DTCLogic
    {
        #region members
        /// <summary>
        /// Created once when the type initializes, with DTCLogic as the logger's source type.
        /// </summary>
        private static readonly LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(DTCLogic));
        #endregion
    }
}
