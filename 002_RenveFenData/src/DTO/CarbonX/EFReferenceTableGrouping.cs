#region Usings


#endregion

namespace RenveFen.Data.DTO.CarbonX
{
    /// <summary>
    ///     Represents the grouping key for an Emission Factor (EF) reference table,
    ///     uniquely identifying the reference data set by fuel, calculation label,
    ///     stationary/mobile classification, and EF tier.
    /// </summary>
    public class EFReferenceTableGrouping : ReferenceTableGrouping
    {
        #region Private Fields

        /// <summary>
        /// Null means no tier was given; comparers treat null as a distinct tier value when tiers
        /// are compared.
        /// </summary>
        private EmissionFactorTier? _tier;

        #endregion

        #region Constructors and Destructors

        public EFReferenceTableGrouping(
            string fuel,
            CalculationLabel calculationLabel,
            StationaryOrMobile stationaryOrMobile,
            EmissionFactorTier? tier = null)
            : base(fuel, calculationLabel, stationaryOrMobile)
        {
            // Defaults to null, so callers that omit the tier get a key that only matches
            // null-tier keys wherever the comparer compares tiers.
            Tier = tier;
        }

        #endregion

        #region Public Properties

        public EmissionFactorTier? Tier
        {
            get { return _tier; }
            set { _tier = value; }
        }

        #endregion
    }
}
