/*
 * Key for a net calorific value reference table. It combines the base grouping's fuel, calculation
 * label and stationary/mobile classification with an optional NCV tier that defaults to null and
 * can be changed after construction.
 */
#region Header


#endregion

namespace RenveFen.Data.DTO.CarbonX
{
    public class NCVReferenceTableGrouping : ReferenceTableGrouping
    {
        #region Private Fields

        private NCVTier? _tier;

        #endregion

        #region Constructors and Destructors

        public NCVReferenceTableGrouping(
            string fuel,
            CalculationLabel calculationLabel,
            StationaryOrMobile stationaryOrMobile,
            NCVTier? tier = null)
            : base(fuel, calculationLabel, stationaryOrMobile)
        {
            Tier = tier;
        }

        #endregion

        #region Public Properties

        public NCVTier? Tier
        {
            get { return _tier; }
            set { _tier = value; }
        }

        #endregion
    }
}
