/*
 * Defines an energy quantity for UnitsNet in a separate unit enum whose only member is Terajoule,
 * and links it to the library's Energy quantity. The static constructor builds the quantity
 * metadata, registers it with ExtraUnitRegistry, and adds Terajoule↔Joule conversion functions and
 * the "TJ" abbreviation to UnitsNet's shared default converter and abbreviation cache, which As,
 * ToUnit, TryParseUnit and ToString then rely on. Each member opens a trace scope through the
 * logger adapter. The UnitSystem overloads throw NotSupportedException, and the format-provider
 * ToString overloads echo their arguments instead of printing the value.
 */
using UnitsNet;
using UnitsNet.Units;

namespace RenveFen.Logic.CarbonX.Units
{
    public struct ExtraEnergy : IQuantity<ExtraEnergyUnit>, IQuantity, System.IFormattable
    {
        private readonly ExtraEnergyUnit _unit;
        private static readonly QuantityInfo<ExtraEnergyUnit> InfoField;
        /// <summary>
        /// Energy's SI dimensions in UnitsNet's order (length, mass, time, current, temperature,
        /// amount, luminous intensity): length², mass, time⁻².
        /// </summary>
        private static readonly BaseDimensions Dimensionality;
        /// <summary>
        /// This is an EnergyUnit, not an ExtraEnergyUnit, so it names the Joule of the regular
        /// Energy quantity. InfoField, by contrast, uses Terajoule as its base unit.
        /// </summary>
        private static readonly EnergyUnit BaseUnitField;
        private readonly double _value;
        /// <summary>
        /// Static field initializers run before the static constructor body, so the logger already
        /// exists when the constructor calls the Register methods, which trace through it.
        /// </summary>
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter __logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(ExtraEnergy));

        static ExtraEnergy()
        {
            Dimensionality = new BaseDimensions( 2, 1, -2, 0, 0, 0, 0 );
            BaseUnitField = EnergyUnit.Joule;
            // The metadata reuses the name "Energy" and lists a single unit, Terajoule, as both
            // the only and the base unit. Its zero value is default(ExtraEnergy).
            InfoField = new QuantityInfo<ExtraEnergyUnit>("Energy",
                new UnitInfo<ExtraEnergyUnit>[] {
                new UnitInfo<ExtraEnergyUnit>(ExtraEnergyUnit.Terajoule, "Terajoules", BaseUnits.Undefined)
                }, ExtraEnergyUnit.Terajoule, default(ExtraEnergy), Dimensionality);
            
            // The registry receives a delegate, so Info is only read when the registry invokes it.
            ExtraUnitRegistry.RegisterUnit<ExtraEnergyUnit>(() => Info);
            // These registrations go into process-wide defaults and must exist before any
            // conversion or parse. Without them, As, ToUnit and the "TJ" lookups have no entry for
            // this unit.
            RegisterDefaultConversions(UnitConverter.Default);
            RegisterAbbreviations(UnitAbbreviationsCache.Default);
        }

        public static bool TryParseUnit(string unit, out ExtraEnergyUnit extraEnergyUnit)
        {
            // The trace scope is disposed when the method returns, on either path. The input
            // string is logged as a parameter.
            using var traceMethod = __logger.TraceMethod("TryParseUnit(String, out ExtraEnergyUnit&)", traceLevel: 1, parameters: new object[] {unit});

            // Enum.TryParse matches member names such as "Terajoule" or numeric text. On failure,
            // UnitParser tries the registered abbreviations, such as "TJ".
            if(!System.Enum.TryParse(unit, out extraEnergyUnit))
                return UnitParser.Default.TryParse<ExtraEnergyUnit>(unit, out extraEnergyUnit);
            
            return true;
        }

        public ExtraEnergy(double value, ExtraEnergyUnit unit)
        {
            using var traceMethod = __logger.TraceMethod(".ctor(Double, ExtraEnergyUnit)", traceLevel: 3, parameters: new object[] {value, unit });
            
            this._value = value;
            this._unit = unit;
        }

        public double As(System.Enum unit)
        {
            using var traceMethod = __logger.TraceMethod("As(Enum)", traceLevel: 1, parameters: new object[] {unit});
            
            // Conversion goes through UnitExtensions.AsAnyUnit with this instance and the target
            // enum.
            return UnitExtensions.AsAnyUnit(this, unit);
        }

        public double As(UnitSystem unitSystem)
        {
            using var traceMethod = __logger.TraceMethod("As(UnitSystem)", traceLevel: 1, parameters: new object[] {unitSystem});
            
            // Converting by unit system is not implemented, so every call throws.
            throw new System.NotSupportedException();
        }

        public IQuantity ToUnit(System.Enum unit)
        {
            using var traceMethod = __logger.TraceMethod("ToUnit(Enum)", traceLevel: 1, parameters: new object[] {unit});

            return unit is ExtraEnergyUnit energyUnit ? new ExtraEnergy((this.As((System.Enum) this.Unit)), energyUnit) : unit is EnergyUnit unit1 ? UnitExtensions.ToAnyUnit(this, (System.Enum) unit1) : throw new System.ArgumentException("Must be EnergyUnit or ExtraEnergyUnit", "unit");
        }

        public IQuantity<ExtraEnergyUnit> ToUnit(UnitSystem unitSystem)
        {
            using var traceMethod = __logger.TraceMethod("ToUnit(UnitSystem)", traceLevel: 1, parameters: new object[] { unitSystem });
            
            throw new System.NotSupportedException();
        }
        
        public ExtraEnergyUnit Unit
        {
            get
            {
                using var traceMethod = __logger.TraceMethod("get_Unit()", traceLevel: 3);
                
                return this._unit;
            }
        }

        public static QuantityInfo<ExtraEnergyUnit> Info
        {
            get
            {
                using var traceMethod = __logger.TraceMethod("get_Info()", traceLevel: 3);
                
                return InfoField;
            }
        }

        public QuantityInfo<ExtraEnergyUnit> QuantityInfo
        {
            get
            {
                using var traceMethod = __logger.TraceMethod("get_QuantityInfo()", traceLevel: 3);

                return ExtraEnergy.Info;
            }
        }

        /// <summary>
        /// The typed interface member forwards to As(Enum) after boxing the unit.
        /// </summary>
        double IQuantity<ExtraEnergyUnit>.As(ExtraEnergyUnit unit) => As((System.Enum) unit);
        public IQuantity<ExtraEnergyUnit> ToUnit(ExtraEnergyUnit unit)
        {
            using var traceMethod = __logger.TraceMethod("ToUnit(ExtraEnergyUnit)", traceLevel: 1, parameters: new object[] {unit});

            // The value is converted into the target unit and wrapped in a new instance, leaving
            // this one unchanged.
            return new ExtraEnergy((As(unit)), unit);
        }
        
        /// <summary>
        /// The non-generic interface member forwards to ToUnit(UnitSystem), so it throws too.
        /// </summary>
        IQuantity IQuantity.ToUnit(UnitSystem unitSystem) => ToUnit(unitSystem);

        public BaseDimensions Dimensions
        {
            get
            {
                using var traceMethod = __logger.TraceMethod("get_Dimensions()", traceLevel: 3);

                // Every instance shares the one static dimension set.
                return ExtraEnergy.BaseDimensions;
            }
        }

        public static BaseDimensions BaseDimensions
        {
            get
            {
                using var traceMethod = __logger.TraceMethod("get_BaseDimensions()", traceLevel: 3);

                return ExtraEnergy.Dimensionality;
            }
        }
        
        public static EnergyUnit BaseUnit
        {
            get
            {
                using var traceMethod = __logger.TraceMethod("get_BaseUnit()", traceLevel: 3);

                return ExtraEnergy.BaseUnitField;
            }
        }
        
        UnitsNet.QuantityInfo IQuantity.QuantityInfo => this.QuantityInfo;
        System.Enum IQuantity.Unit => (System.Enum) this.Unit;
        /// <summary>
        /// The double is converted implicitly to QuantityValue for the non-generic interface.
        /// </summary>
        QuantityValue IQuantity.Value => this.Value;
        /// <summary>
        /// Equal when the other quantity is an <see cref="ExtraEnergy"/> whose value, read in this unit, lies within the
        /// tolerance (also read in this unit) of this value.
        /// </summary>
        bool IQuantity.Equals(IQuantity other, IQuantity tolerance) =>
            other is ExtraEnergy otherEnergy && tolerance is ExtraEnergy toleranceEnergy
            && System.Math.Abs(this.Value - otherEnergy.As((System.Enum) this.Unit)) <= toleranceEnergy.As((System.Enum) this.Unit);
        public double Value
        {
            get
            {
                using var traceMethod = __logger.TraceMethod("get_Value()", traceLevel: 3);

                return this._value;
            }
        }

        public override string ToString()
        {
            using var traceMethod = __logger.TraceMethod("ToString()", traceLevel: 1);
            
            return $"{Value} {UnitAbbreviationsCache.Default.GetDefaultAbbreviation<ExtraEnergyUnit>(Unit, (System.IFormatProvider) null)}";
        }
        
        public string ToString(string format, System.IFormatProvider formatProvider)
        {
            using var traceMethod = __logger.TraceMethod("ToString(String, IFormatProvider)", traceLevel: 1, parameters: new object[] {format, formatProvider});

            // The result contains only the format and provider text, not the quantity's value or
            // unit.
            return $"HowMuch ({format}, {formatProvider})";
        }
        
        public string ToString(System.IFormatProvider provider)
        {
            using var traceMethod = __logger.TraceMethod("ToString(IFormatProvider)", traceLevel: 1, parameters: new object[] { provider });

            return $"HowMuch ({provider})";
        }
        
        public string ToString(System.IFormatProvider provider, int significantDigitsAfterRadix)
        {
            using var traceMethod = __logger.TraceMethod("ToString(IFormatProvider, Int32)", traceLevel: 1, parameters: new object[] { provider, significantDigitsAfterRadix });

            return $"HowMuch ({provider}, {significantDigitsAfterRadix})";
        }
        
        public string ToString(System.IFormatProvider provider, string format, params object[] args)
        {
            using var traceMethod = __logger.TraceMethod("ToString(IFormatProvider, String, Object[])", traceLevel: 1, parameters: new object[] { provider, format, args });

            // Only the provider and the joined args appear in the result; the format string is not
            // included.
            return $"HowMuch ({provider}, {string.Join(", ", (object[])args)})";
        }

        private static void RegisterDefaultConversions(UnitConverter unitConverter)
        {
            using var traceMethod = __logger.TraceMethod("RegisterDefaultConversions(UnitConverter)", traceLevel: 2, parameters: new object[] { unitConverter });
            
            // 1 TJ is 10¹² J, so 3 TJ becomes 3,000,000,000,000 J.
            unitConverter.SetConversionFunction<ExtraEnergy, Energy>(ExtraEnergyUnit.Terajoule, EnergyUnit.Joule, (quantity) => new Energy((double) quantity.Value * 1000000000000.0, EnergyUnit.Joule));
            // This is the inverse direction: 5×10¹¹ J divided by 10¹² gives 0.5 TJ.
            unitConverter.SetConversionFunction<Energy, ExtraEnergy>(EnergyUnit.Joule, ExtraEnergyUnit.Terajoule, (quantity) => new ExtraEnergy((double) quantity.Value / 1000000000000.0, ExtraEnergyUnit.Terajoule));
        }
        
        private static void RegisterAbbreviations(UnitAbbreviationsCache unitAbbreviationsCache)
        {
            using var traceMethod = __logger.TraceMethod("RegisterAbbreviations(UnitAbbreviationsCache)", traceLevel: 2, parameters: new object[] { unitAbbreviationsCache });

            // This default abbreviation is what lets TryParseUnit accept "TJ" and lets ToString
            // and GetAbbreviation print it.
            unitAbbreviationsCache.MapUnitToDefaultAbbreviation(ExtraEnergyUnit.Terajoule, "TJ");
        }
        
        public static string GetAbbreviation(ExtraEnergyUnit unit, System.IFormatProvider provider = null)
        {
            using var traceMethod = __logger.TraceMethod("GetAbbreviation(ExtraEnergyUnit, IFormatProvider)", traceLevel: 1, parameters: new object[] { unit, provider });

            // The lookup reads the shared default cache. A null provider leaves the choice of
            // culture to the cache.
            return UnitAbbreviationsCache.Default.GetDefaultAbbreviation<ExtraEnergyUnit>(unit, provider);
        }
    }
}
