/*
 * Defines a class whose parameterless constructor opens a level-3 enter/leave trace scope around
 * an empty try block, logging and rethrowing any exception.
 */
#region

using System;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;

#endregion

namespace RenveFen.Logic.CarbonX
{
    public class CarbonXServiceProfile
    {
		private static LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof( CarbonXServiceProfile ));
		public CarbonXServiceProfile()
        {
			using (_log.LogEnterAndLeaveLevel3())
			{
				try
				{
				}
				catch (Exception ex)
				{
					_log.Error(ex.Message, "$exception", ex);
					throw;
				}
            }
        }
    }
}
