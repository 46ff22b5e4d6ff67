/*
 * Holds the carbon calculation result for one activity, built from that activity and its device
 * results; the class adds only a logger and a constructor passing both straight to the generic
 * base.
 */
using System.Collections.Generic;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic.CarbonX
{
    public class ActivityCarbonCalcResult : AggregateOfAggregatesCarbonCalcResult<ActivityDto, DeviceCarbonCalcResult, DeviceDto, PeriodCarbonCalcResult, PeriodDto>
    {
		private static LoggerAdapter _L = LogManagerAdapter.GetLogger(typeof(ActivityCarbonCalcResult));

		public ActivityCarbonCalcResult(ActivityDto identityObject, IEnumerable<DeviceCarbonCalcResult> childCalculations) : base(identityObject, childCalculations)
		{
		}
    }
}
