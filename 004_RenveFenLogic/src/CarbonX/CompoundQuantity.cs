/*
 * Holds a value in a ratio of two unit enums and converts it to other unit pairs. Both As
 * overloads reach the Enum one, which scales the value by the numerator factor and divides by the
 * denominator factor. Each ToUnit wraps the converted number in a new instance, leaving this one
 * unchanged, and UnitAbbreviations renders the pair via the UnitsNet cache.
 */
#region usings
using System;
using UnitsNet;
#endregion

namespace RenveFen.Logic.CarbonX
{
    public class CompoundQuantity<TNumerator, TDenominator> : ICompoundQuantity<TNumerator, TDenominator>
        where TNumerator : Enum
        where TDenominator : Enum
    {
        private readonly double _value;
        private readonly TNumerator _numerator;
        private readonly TDenominator _denominator;

        public CompoundQuantity(TNumerator numerator, TDenominator denominator, double value)
        {
            _numerator = numerator;
            _denominator = denominator;
            _value = value;
        }

        /// <summary>
        /// Explicit interface members expose the typed units as plain Enum for non-generic callers.
        /// </summary>
        Enum ICompoundQuantity.DenominatorUnit => DenominatorUnit;

        public double Value
        {
            get {
                return _value;
            } }

        public ICompoundQuantity ToUnit(Enum numeratorUnit, Enum denominatorUnit)
        {
            // Returns the non-generic quantity, since the target enums need not be TNumerator and
            // TDenominator.
            return new CompoundQuantity(numeratorUnit, denominatorUnit, As(numeratorUnit, denominatorUnit));
        }

        public double As(TNumerator numeratorUnit, TDenominator denominatorUnit)
        {
            return As((Enum)numeratorUnit, (Enum)denominatorUnit);
        }

        public double As(Enum numeratorUnit, Enum denominatorUnit)
        {
            // Example: value 5, numerator factor 1000, denominator factor 60 gives 5 * 1000 / 60 ≈
            // 83.33.
            var num1 = NumeratorUnit.GetConversionFactor(numeratorUnit);
            var denom1 = DenominatorUnit.GetConversionFactor(denominatorUnit);

            // If either factor is missing, this throws ArgumentException instead of returning a
            // partly converted value.
            if (!num1.HasValue || !denom1.HasValue)
            {
                throw new ArgumentException("Cannot establish conversion between units.");
            }

            return (Value * num1.Value) / denom1.Value;
        }

        Enum ICompoundQuantity.NumeratorUnit => NumeratorUnit;

        public TNumerator NumeratorUnit
        {
            get {
                return _numerator;
            } }

        public TDenominator DenominatorUnit
        {
            get {
                return _denominator;
            } }

        public ICompoundQuantity<TNumerator, TDenominator> ToUnit(TNumerator numeratorUnit, TDenominator denominatorUnit)
        {
            return new CompoundQuantity<TNumerator, TDenominator>(numeratorUnit, denominatorUnit, this.As(numeratorUnit, denominatorUnit));
        }

        public string UnitAbbreviations(string separator = "/")
        {
            // Convert.ToInt32 gives each enum's integer value, which the lookup takes with the
            // enum type.
            return
                UnitsNet.UnitAbbreviationsCache.Default.GetDefaultAbbreviation(NumeratorUnit.GetType(), Convert.ToInt32(NumeratorUnit)) +
                separator +
                UnitsNet.UnitAbbreviationsCache.Default.GetDefaultAbbreviation(DenominatorUnit.GetType(), Convert.ToInt32(DenominatorUnit));
        }
    }
}
