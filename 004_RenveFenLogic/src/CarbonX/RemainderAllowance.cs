using System;
using System.Linq;
using Serilog;
using RenveFen.Utilities;

using RenveFen.Tracer;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic.CarbonX
{
    /// <summary>
    /// Version of AllowanceItem that represent an allowance that becomes available as a result of subtracting the
    /// fixed allowance from another allowance, or reducing the fixed allowance
    /// </summary>
    public class RemainderAllowance : AllowanceItem
    {
        #region Logger initialization

        /// <summary>
        /// Static per-type logger, so traces name RemainderAllowance, not the AllowanceItem base.
        /// </summary>
        static LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof (RemainderAllowance));

        #endregion Logger

        #region Constructors

        /// <summary>
        /// Adds no state of its own; the name passes unchanged to the AllowanceItem constructor.
        /// </summary>
        public RemainderAllowance(String name) : base(name)
        {
            Logger?.Enter(3);
            Logger?.VarTrace("name", name);

            Logger?.Leave(3);
        }

        #endregion Constructors
    }
}
