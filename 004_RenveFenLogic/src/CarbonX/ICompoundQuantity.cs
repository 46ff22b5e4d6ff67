using System;

namespace RenveFen.Logic.CarbonX
{
    /// <summary>
    /// A value measured in a ratio of two units (numerator unit per denominator unit), e.g. an
    /// emission factor in kilograms per terajoule. Implemented by <see cref="CompoundQuantity"/> and
    /// <see cref="CompoundQuantity{TNumerator, TDenominator}"/>.
    /// </summary>
    public interface ICompoundQuantity
    {
        Enum NumeratorUnit { get; }

        Enum DenominatorUnit { get; }

        double Value { get; }

        /// <summary>The value converted to the given numerator and denominator units.</summary>
        double As(Enum numeratorUnit, Enum denominatorUnit);

        /// <summary>A new quantity holding the value converted to the given units.</summary>
        ICompoundQuantity ToUnit(Enum numeratorUnit, Enum denominatorUnit);

        /// <summary>The unit abbreviations joined by <paramref name="separator"/>, e.g. "kg/TJ".</summary>
        string UnitAbbreviations(string separator = "/");
    }

    /// <summary>A compound quantity whose units are of the enum types <typeparamref name="TNumerator"/> and <typeparamref name="TDenominator"/>.</summary>
    public interface ICompoundQuantity<TNumerator, TDenominator> : ICompoundQuantity
        where TNumerator : Enum
        where TDenominator : Enum
    {
        new TNumerator NumeratorUnit { get; }

        new TDenominator DenominatorUnit { get; }

        double As(TNumerator numeratorUnit, TDenominator denominatorUnit);

        ICompoundQuantity<TNumerator, TDenominator> ToUnit(TNumerator numeratorUnit, TDenominator denominatorUnit);
    }
}
