/*
 * Represents a facility's carbon result as an aggregate of its activity results, each of which
 * aggregates device results.
 */
using System.Collections.Generic;

using RenveFen.Data.DTO.CarbonX;

using UnitsNet;

namespace RenveFen.Logic.CarbonX
{
    public class FacilityCarbonCalcResult : AggregateOfAggregatesCarbonCalcResult<FacilityDto, ActivityCarbonCalcResult, ActivityDto, DeviceCarbonCalcResult, DeviceDto>
    {
        #region Constructors

        /// <summary>
        /// All aggregation is left to the base constructor.
        /// </summary>
        public FacilityCarbonCalcResult(FacilityDto identityObject, IEnumerable<ActivityCarbonCalcResult> childCalculations)
            : base(identityObject, childCalculations)
        {
            // Nothing to do here.
        }
        #endregion
    }
}
