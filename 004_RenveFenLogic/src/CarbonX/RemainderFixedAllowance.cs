using System;
using Serilog;
using RenveFen.Utilities;

using RenveFen.Tracer;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic.CarbonX
{
    /// <summary>
    /// Version of FixedAllowance that represents what is left of a fixed allowance after other allowances have been
    /// subtracted off of it
    /// </summary>
    public class RemainderFixedAllowance : FixedAllowance
    {
        #region Logger initialization

        /// <summary>
        /// The class declares no members beyond this logger, so it behaves exactly like
        /// FixedAllowance and differs from it only by type.
        /// </summary>
        static LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof (RemainderFixedAllowance));

        #endregion Logger

        public RemainderFixedAllowance(string name, double amount) : base(name, amount)
        {
        }
    }
}
