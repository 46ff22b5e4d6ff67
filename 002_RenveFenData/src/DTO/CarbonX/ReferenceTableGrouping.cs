/*
 * Carries a fuel, a calculation label and a stationary-or-mobile value together as one mutable
 * grouping. The class overrides neither Equals nor GetHashCode, so two instances with identical
 * values compare by reference and do not match as dictionary keys.
 */
namespace RenveFen.Data.DTO.CarbonX
{
    using RenveFen.Tracer.Serilog.Adapters;

    public class ReferenceTableGrouping
    {
        private static readonly LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(ReferenceTableGrouping));

        private string fuel;
        private CalculationLabel calculationLabel;
        private StationaryOrMobile stationaryOrMobile;

        /// <summary>
        /// The arguments are not checked. A null fuel is stored as given, and each value can still
        /// be changed later through its setter.
        /// </summary>
        public ReferenceTableGrouping(string fuel, CalculationLabel calculationLabel, StationaryOrMobile stationaryOrMobile)
        {
            Fuel = fuel;
            CalculationLabel = calculationLabel;
            StationaryOrMobile = stationaryOrMobile;
        }

        public string Fuel
        {
            get { return fuel; }
            set { fuel = value; }
        }

        public CalculationLabel CalculationLabel
        {
            get { return calculationLabel; }
            set { calculationLabel = value; }
        }

        public StationaryOrMobile StationaryOrMobile
        {
            get { return stationaryOrMobile; }
            set { stationaryOrMobile = value; }
        }
    }
}
