/*
 * Defines the company-level carbon result as an aggregate of company-year results, which
 * themselves aggregate facility results. The generic base class supplies the aggregation.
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
	public class CompanyCarbonCalcResult : AggregateOfAggregatesCarbonCalcResult<CompanyDto, CompanyYearCarbonCalcResult, CompanyYearDto, FacilityCarbonCalcResult, FacilityDto>
	{
		private static LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(CompanyCarbonCalcResult));
		/// <summary>
		/// The base constructor runs before the trace scope opens, so any exception it throws is
		/// neither traced nor logged here.
		/// </summary>
		public CompanyCarbonCalcResult( CompanyDto identityObject, IEnumerable<CompanyYearCarbonCalcResult> childCalculations ) : base( identityObject, childCalculations )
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
