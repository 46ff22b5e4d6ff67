using RenveFen.Data.DTO.CarbonX;
using RenveFen.Tracer.Serilog.Adapters;
using UnitsNet;

namespace RenveFen.Logic.CarbonX
{
    /// <summary>
    /// Base class for the results of a chain of calculations in CarbonX.
    /// Offers consistency for the calculations and user-friendly exception handling.
    /// </summary>
    public abstract class CarbonCalcResult<TIdentity> : CalculationTrackingObject
        where TIdentity : DtoBase
    {
        private readonly TIdentity _identityObject;
        /// <summary>
        /// Being static in a generic class, there is one logger per closed TIdentity type.
        /// </summary>
        private static LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof (CarbonCalcResult<TIdentity>));

        /// <summary>
        /// Constructs a result for an identity object.
        /// </summary>
        protected CarbonCalcResult(TIdentity identityObject)
        {
            using (Log.EnterClass(identityObject))
            {
                _identityObject = identityObject;
            }
        }

        /// <summary>
        /// Gets the identity object used for this result.
        /// </summary>
        public TIdentity IdentityObject
        {
            get
            {
                using (Log.EnterMember())
                {
                    return _identityObject;
                }
            }
        }

        /// <summary>
        /// Gets the total emissions in CO2.
        /// </summary>
        public abstract CalculationResult<Mass?> EmissionsAsCo2Kg { get; }

        /// <summary>
        /// Gets the RAND value of allowances, before allowances are granted.
        /// </summary>
        [CalculationPredecessor(nameof(EmissionsAsCo2Kg))]
        public abstract CalculationResult<double?> RandValueBeforeAllowances { get; }

        /// <summary>
        /// Gets the RAND value of allowances.
        /// </summary>
        [CalculationPredecessor(nameof(RandValueBeforeAllowances))]
        public abstract CalculationResult<double?> RandValueOfAllowances { get; }

        /// <summary>
        /// Gets the RAND value of emissions, after allowances are granted.
        /// </summary>
        [CalculationPredecessor(nameof(RandValueOfAllowances))]
        public abstract CalculationResult<double?> RandValueAfterAllowances { get; }
    }
}
