/*
 * Holds an immutable value expressed in a ratio of two units, with each unit kept as an Enum. As
 * converts the value by multiplying by the numerator's conversion factor and dividing by the
 * denominator's. ToUnit wraps that converted number in a new instance. ToString and
 * UnitAbbreviations format the units using the UnitsNet abbreviation cache.
 */
using System;
using UnitsNet;

namespace RenveFen.Logic.CarbonX
{
    public class CompoundQuantity : ICompoundQuantity
    {
        private readonly Enum numeratorUnit;
        private readonly Enum denominatorUnit;
        private readonly double value;
        
        public CompoundQuantity(Enum numerator, Enum denominator, double value)
        {
            numeratorUnit = numerator;
            denominatorUnit = denominator;
            this.value = value;
        }

        public Enum NumeratorUnit
        {
            get
            {
                return numeratorUnit;
            }
        }
        public Enum DenominatorUnit
        {
            get
            {
                return denominatorUnit;
            }
        }
        public double Value
        {
            get
            {
                return value;
            }
        }

        public double As(Enum numeratorUnit, Enum denominatorUnit)
        {
            // Each factor maps a current unit to the requested one and is nullable; if either one
            // is missing, the check below stops the conversion.
            var numeratorConversionFactor = NumeratorUnit.GetConversionFactor(numeratorUnit);
            var denominatorConversionFactor = DenominatorUnit.GetConversionFactor(denominatorUnit);

            if (!numeratorConversionFactor.HasValue || !denominatorConversionFactor.HasValue)
            {
                throw new ArgumentException("Cannot establish conversion between units.");
            }

            // For a value of 2 with factors 1000 and 60, the result is 2 * 1000 / 60 ≈ 33.33.
            var convertedValue = Value * numeratorConversionFactor.Value / denominatorConversionFactor.Value;
            return convertedValue;
        }

        public CompoundQuantityConversionHelper As(Enum numeratorUnit)
        {
            var result = new CompoundQuantityConversionHelper(this, numeratorUnit);

            return result;
        }

        public ICompoundQuantity ToUnit(Enum numeratorUnit, Enum denominatorUnit)
        {
            // Because every field is readonly, this returns a new instance and leaves the current
            // one unchanged. An impossible conversion throws inside As before any object is built.
            return new CompoundQuantity(numeratorUnit, denominatorUnit, As(numeratorUnit, denominatorUnit));
        }

        public override string ToString()
        {
            var abbreviation = $"{Value} {UnitAbbreviations()}";
            return abbreviation;
        }

        public string UnitAbbreviations(string separator = "/")
        {
            // Each unit is looked up by its enum type and integer value, and the two abbreviations
            // are joined with the separator.
            var abbreviation =
                $"{UnitAbbreviationsCache.Default.GetDefaultAbbreviation(NumeratorUnit.GetType(), Convert.ToInt32(NumeratorUnit))}{separator}{UnitAbbreviationsCache.Default.GetDefaultAbbreviation(DenominatorUnit.GetType(), Convert.ToInt32(DenominatorUnit))}";
            return abbreviation;
        }
    }
}
