namespace RenveFen.Logic.CarbonX.Units
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using RenveFen.Tracer.Serilog.Adapters;
    using UnitsNet;
    using UnitsNet.Units;

    /// <summary>
    ///     How much.
    /// </summary>
    public struct Currency : IQuantity<CurrencyUnit>
    {
        /// <summary>
        ///     The unit this quantity was constructed with -or- if default constructor was used -
        ///     the base unit.
        /// </summary>
        private readonly CurrencyUnit unit;

        /// <summary>
        ///     The base dimensions of <see cref="Currency" />.
        /// </summary>
        private static readonly BaseDimensions baseDimensions = BaseDimensions.Dimensionless;

        private static readonly CurrencyUnit baseUnit = CurrencyUnit.Rand;

        /// <summary>
        ///     The numeric value this quantity was constructed with.
        /// </summary>
        private readonly double value;
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(Currency));

        /// <summary>
        /// Information about the <see cref="Currency" /> quantity and its units.
        /// </summary>
        private static readonly QuantityInfo<CurrencyUnit> quantityInfo = new QuantityInfo<CurrencyUnit>(
            "Currency",
            new UnitInfo<CurrencyUnit>[]
            {
                new UnitInfo<CurrencyUnit>(
                    CurrencyUnit.Rand,
                    "Rands",
                    BaseUnits.Undefined),
            },
            CurrencyUnit.Rand,
            default(Currency),
            BaseDimensions);

        /// <summary>
        /// Registers the quantity, its conversions and its abbreviations.
        /// </summary>
        static Currency()
        {
            // The lambda defers reading Info until the registry calls it, so registration does not
            // depend on the order of the static field initializers. Abbreviations are registered
            // last; GetAbbreviation and ToString look up "R" and need this mapping in the shared
            // cache.
            ExtraUnitRegistry.RegisterUnit(() => Info);
            RegisterDefaultConversions(UnitConverter.Default);
            RegisterAbbreviations(UnitAbbreviationsCache.Default);
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="Currency" /> struct.
        /// </summary>
        /// <param name="value">The value of the quantity in the <paramref name="unit" /> specified.</param>
        /// <param name="unit">The unit of the <paramref name="value" />.</param>
        [Trace]
        public Currency(double value, CurrencyUnit unit)
            : this()
        {
            // The this() call zeroes every field first, so quantityType keeps its default value
            // because this constructor never sets it.
            this.unit = unit;
            this.value = value;
        }

        /// <summary>
        ///     The unit this quantity was constructed with.
        /// </summary>
        [Trace]
        public readonly CurrencyUnit Unit => unit;

        /// <summary>
        ///     Information about the <see cref="Currency" /> quantity.
        /// </summary>
        [Trace]
        public static QuantityInfo<CurrencyUnit> Info => quantityInfo;

        /// <summary>
        ///     Information about this quantity.
        /// </summary>
        [Trace]
        public QuantityInfo<CurrencyUnit> QuantityInfo => Info;

        /// <summary>
        ///     The base dimensions of this quantity.
        /// </summary>
        [Trace]
        public BaseDimensions Dimensions => BaseDimensions;

        /// <summary>
        ///     The base dimensions of <see cref="Currency" />.
        /// </summary>
        [Trace]
        public static BaseDimensions BaseDimensions => baseDimensions;

        /// <summary>
        ///     The base unit of <see cref="Currency" />.
        /// </summary>
        [Trace]
        public static CurrencyUnit BaseUnit => baseUnit;

        /// <summary>
        /// The non-generic interface members return the same info and unit as the typed properties.
        /// Callers that hold only an IQuantity see identical data.
        /// </summary>
        QuantityInfo IQuantity.QuantityInfo => QuantityInfo;

        /// <summary>
        /// The unit is boxed to Enum here; the typed Unit property is the one to use when a
        /// CurrencyUnit is needed.
        /// </summary>
        Enum IQuantity.Unit => Unit;

        QuantityValue IQuantity.Value => Value;

        /// <summary>
        /// Equal when the other quantity is a <see cref="Currency"/> whose value, read in this unit, lies within the
        /// tolerance (also read in this unit) of this value.
        /// </summary>
        bool IQuantity.Equals(IQuantity other, IQuantity tolerance) =>
            other is Currency otherCurrency && tolerance is Currency toleranceCurrency
            && Math.Abs(Value - otherCurrency.As(Unit)) <= toleranceCurrency.As(Unit);

        /// <summary>
        ///     The numeric value this quantity was constructed with.
        /// </summary>
        [Trace]
        public readonly double Value => value;

        /// <summary>
        ///     Get default abbreviation for specified unit in current culture.
        /// </summary>
        /// <param name="unit">Unit to get abbreviation for.</param>
        /// <returns>Unit abbreviation string.</returns>
        [Trace]
        public static string GetAbbreviation(CurrencyUnit unit)
        {
            // A null provider makes the cache use the current culture.
            return GetAbbreviation(unit, null);
        }

        /// <summary>
        ///     Get default abbreviation for specified unit in current culture.
        /// </summary>
        /// <param name="unit">Unit to get abbreviation for.</param>
        /// <param name="provider">Format to use for localization. Defaults to <see cref="CultureInfo.CurrentCulture" /> if null.</param>
        /// <returns>Unit abbreviation string.</returns>
        [Trace]
        public static string GetAbbreviation(CurrencyUnit unit, IFormatProvider provider = null)
        {
            // This reads the process-wide default cache. The static constructor of this type must
            // have run so that the Rand mapping is present.
            return UnitAbbreviationsCache.Default.GetDefaultAbbreviation(unit, provider);
        }

        /// <summary>
        ///     Convert to the unit representation <paramref name="unit" />.
        /// </summary>
        /// <param name="unit">Unit to convert value to.</param>
        /// <returns>Value converted to specified unit.</returns>
        [Trace]
        public double As(Enum unit)
        {
            return UnitExtensions.AsAnyUnit(this, unit);
        }

        /// <summary>
        ///     Convert to the unit representation <paramref name="unitSystem" />.
        /// </summary>
        /// <param name="unitSystem">Unit system to convert value to.</param>
        /// <returns>Value converted to specified unit.</returns>
        [Trace]
        public double As(UnitSystem unitSystem) => throw new NotImplementedException();

        /// <summary>
        ///     Converts this Currency to unit representation <paramref name="unit" />.
        /// </summary>
        /// <param name="unit">Unit to convert to.</param>
        /// <returns>Currency unit value.</returns>
        [Trace]
        public IQuantity ToUnit(Enum unit)
        {
            // Only energy unit types are accepted here. Any other enum type throws an
            // ArgumentException.
            switch (unit)
            {
                case ExtraEnergyUnit unit1:
                    var extra = (ExtraEnergyUnit)unit;
                    // The current value is passed through As(Unit) unchanged as an ExtraEnergy
                    // amount. For example, 12.5 Rand becomes ExtraEnergy 12.5 in the requested
                    // unit.
                    return new ExtraEnergy(As(Unit), extra);
                case EnergyUnit unit1:
                    var baseUnit = (EnergyUnit)unit;
                    // As above, the current value is passed through unchanged, here as an Energy
                    // amount in the requested unit.
                    return new Energy(As(Unit), baseUnit);
                default:
                    throw new ArgumentException("Must be EnergyUnit or ExtraEnergyUnit", nameof(unit));
            }
        }

        /// <summary>
        ///     Converts this Currency to a new Currency with unit represention <paramref name="unit" />.
        /// </summary>
        /// <param name="unit">Unit to convert to.</param>
        /// <returns>Currency unit value.</returns>
        [Trace]
        public IQuantity<CurrencyUnit> ToUnit(CurrencyUnit unit)
        {
            // The value is converted first, so the new Currency carries the converted number with
            // its matching unit. For example, 50 Rand to Rand gives 50 Rand.
            var convertedValue = As(unit);
            return new Currency(convertedValue, unit);
        }

        /// <summary>
        ///     Converts this Currency to the unit representation <paramref name="unitSystem" />.
        /// </summary>
        /// <param name="unitSystem">Unit system to convert to.</param>
        /// <returns>Currency unit value.</returns>
        [Trace]
        public IQuantity<CurrencyUnit> ToUnit(UnitSystem unitSystem) => throw new NotImplementedException();

        /// <summary>
        /// The explicit interface member forwards to the public overload, so it throws the same
        /// NotImplementedException.
        /// </summary>
        IQuantity IQuantity.ToUnit(UnitSystem unitSystem)
        {
            return ToUnit(unitSystem);
        }

        /// <summary>
        ///     Explicit implicit interface implementation following guidelines of
        ///     http://msdn.microsoft.com/en-us/library/8bwh3h4f(v=vs.110).aspx.
        /// </summary>
        /// <param name="unit">Unit to convert to.</param>
        /// <returns></returns>
        [Trace]
        double IQuantity<CurrencyUnit>.As(CurrencyUnit unit)
        {
            // This forwards to As(Enum). The CurrencyUnit is boxed to Enum, and UnitExtensions
            // performs the conversion.
            return As(unit);
        }

        /// <summary>
        ///     Get unit abbreviation string.
        /// </summary>
        /// <returns>Unit abbreviation string.</returns>
        [Trace]
        public override string ToString()
        {
            // Interpolation formats Value with the current culture, so the decimal separator
            // varies by machine. For example, 12.5 Rand prints "12.5 R" or "12,5 R".
            return $"{Value} {UnitAbbreviationsCache.Default.GetDefaultAbbreviation(Unit)}";
        }

        /// <summary>
        ///     Get string representation of value and unit. Using the current culture.
        /// </summary>
        /// <param name="format">String format.</param>
        /// <param name="formatProvider">Format provider. Defaults to <see cref="CultureInfo.CurrentCulture" /> if null.</param>
        /// <returns>String representation.</returns>
        [Trace]
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // This overload returns a fixed text with the arguments embedded, not the value. Value
            // and unit appear only in the parameterless ToString.
            return $"HowMuch ({format}, {formatProvider})";
        }

        [Trace]
        public string ToString(IFormatProvider provider)
        {
            return $"HowMuch ({provider})";
        }

        [Trace]
        public string ToString(IFormatProvider provider, int significantDigitsAfterRadix)
        {
            return $"HowMuch ({provider}, {significantDigitsAfterRadix})";
        }

        [Trace]
        public string ToString(IFormatProvider provider, string format, params object[] args)
        {
            // The format argument is left out of the output. Only the provider and the joined args
            // are written, so args of 1 and 2 give "1, 2".
            return $"HowMuch ({provider}, {string.Join(", ", args)})";
        }

        /// <summary>
        ///     Register conversion functions for <see cref="Currency" />.
        /// </summary>
        /// <param name="unitConverter">The unit converter to register the conversions on.</param>
        [Trace]
        internal static void RegisterDefaultConversions(UnitConverter unitConverter)
        {
        }

        /// <summary>
        ///     Register <see cref="Currency" /> unit abbreviations.
        /// </summary>
        /// <param name="unitAbbreviationsCache">The unit abbreviations cache to map abbreviations to unit enums on.</param>
        [Trace]
        internal static void RegisterAbbreviations(UnitAbbreviationsCache unitAbbreviationsCache)
        {
            // This is the only abbreviation mapped for Currency. Every Currency ToString and
            // GetAbbreviation lookup for Rand resolves to "R".
            unitAbbreviationsCache.MapUnitToDefaultAbbreviation(CurrencyUnit.Rand, "R");
        }
    }
}
