/*
 * Defines a device's carbon result as an aggregate of period results, whose children are
 * period-keyed item results. PeriodDto is therefore the identity type at both lower levels.
 */
#region

using System;
using System.Collections.Generic;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;

#endregion

namespace RenveFen.Logic.CarbonX
{
	public class DeviceCarbonCalcResult : AggregateOfAggregatesCarbonCalcResult<DeviceDto, PeriodCarbonCalcResult, PeriodDto, ItemCarbonCalcResult<PeriodDto>, PeriodDto>
	{
		private static LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(DeviceCarbonCalcResult));
		/// <summary>
		/// The arguments go straight to the base constructor. This body adds only entry and exit
		/// tracing.
		/// </summary>
		public DeviceCarbonCalcResult( DeviceDto identityObject, IEnumerable<PeriodCarbonCalcResult> childCalculations ) : base( identityObject, childCalculations )
		{
			using (_log.LogEnterAndLeaveLevel3("identityObject", identityObject, "childCalculations", childCalculations))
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
