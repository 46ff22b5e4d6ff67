/*
 * Defines the per-year company carbon result as an aggregate of facility results, which in turn
 * aggregate activity results. The generic base class does the aggregation work.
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
	public class CompanyYearCarbonCalcResult : AggregateOfAggregatesCarbonCalcResult<CompanyYearDto, FacilityCarbonCalcResult, FacilityDto, ActivityCarbonCalcResult, ActivityDto>
	{
		private static LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(CompanyYearCarbonCalcResult));
		/// <summary>
		/// The facility results go straight to the base constructor. The empty try block below adds
		/// only entry and exit tracing.
		/// </summary>
		public CompanyYearCarbonCalcResult(CompanyYearDto identityObject, IEnumerable<FacilityCarbonCalcResult> childCalculations) : base(identityObject, childCalculations)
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
