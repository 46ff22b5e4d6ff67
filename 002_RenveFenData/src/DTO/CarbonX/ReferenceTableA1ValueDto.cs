/*
 * Holds one row of decimal reference values (CO2, CH4, N2O and a default calorific value),
 * labelled and ordered for display, and copies itself through Clone.
 */
using System.ComponentModel.DataAnnotations;

namespace RenveFen.Data.DTO.CarbonX
{
    public class ReferenceTableA1ValueDto : ReferenceTableDtoBase
    {
        private decimal _co2;
        private decimal _ch4;
        private decimal _n2O;
        private decimal _defaultCalorificValue;
        /// <summary>
        /// Display Order puts the four values in positions 2 to 5, and only CO2 gets an explicit
        /// label with its unit.
        /// </summary>
        [Display(Order = 2, Name = "CO2 (KGCO2/TJ)")]
        public decimal CO2
        {
            get { return _co2; }
            set { _co2 = value; }
        }
        [Display(Order = 3)]
        public decimal CH4
        {
            get { return _ch4; }
            set { _ch4 = value; }
        }
        [Display(Order = 4)]
        public decimal N2O
        {
            get { return _n2O; }
            set { _n2O = value; }
        }
        [Display(Order = 5)]
        public decimal DefaultCalorificValue
        {
            get { return _defaultCalorificValue; }
            set { _defaultCalorificValue = value; }
        }
        public override object Clone()
        {
            // The four decimal fields are value types, so the copy's values change independently
            // of the source.
            return MemberwiseClone();
        }
        public ReferenceTableA1ValueDto()
        {
        }
    }
}
