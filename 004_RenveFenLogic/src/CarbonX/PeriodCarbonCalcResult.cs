/*
 * Builds the aggregated carbon calculation result for one period. The period DTO and its per-item
 * child results go straight to the generic aggregate base, and this class adds nothing beyond
 * trace logging.
 */
using System.Data.Entity;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using Z.EntityFramework.Plus;

namespace RenveFen.Logic.CarbonX
{
    /// <summary>
    /// Both the identity type and the child items' identity type are PeriodDto.
    /// </summary>
    public class PeriodCarbonCalcResult : AggregateItemsCarbonCalcResult<PeriodDto, ItemCarbonCalcResult<PeriodDto>, PeriodDto>
    {
        // Logger setup
#pragma warning disable IDE1006
        private static LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(PeriodCarbonCalcResult));
#pragma warning restore IDE1006

        /// <summary>
        /// Aggregated result of the carbon calculations of a period
        /// </summary>
        /// <param name="identityObject"></param>
        /// <param name="childCalculations"></param>
        public PeriodCarbonCalcResult(PeriodDto identityObject, System.Collections.Generic.IEnumerable<ItemCarbonCalcResult<PeriodDto>> childCalculations) : base(identityObject, childCalculations)
        {
            // The empty scope only logs the arguments at Level3, and it runs after the base
            // constructor has already received them.
            using (_log.EnterMethod().EnterScope(new { identityObject, childCalculations }, LogLevel.Level3))
            {
            }
        }
    }
}
