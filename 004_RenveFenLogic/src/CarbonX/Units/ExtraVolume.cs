/*
 * Defines a volume quantity measured in normal metres cubed that plugs into UnitsNet alongside the
 * library's own Volume type. The static constructor builds the shared quantity metadata and
 * registers it with ExtraUnitRegistry. It then adds Nm³/m³ and Nm³/kL conversion functions to
 * UnitConverter.Default and the "Nm³"/"Nm3" abbreviations to UnitAbbreviationsCache.Default, so
 * parsing, conversion and ToString depend on that static setup. Each instance holds a value and an
 * ExtraVolumeUnit, and conversions go through UnitsNet's AsAnyUnit and ToAnyUnit helpers, which
 * look up the registered functions. Almost every member wraps its body in the same trace pattern:
 * trace entry, take a timestamp, trace the result or the exception on the way out, then rethrow
 * unchanged.
 */
using System.Diagnostics.CodeAnalysis;
using System;
using System.Linq;
using UnitsNet;
using UnitsNet.Units;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic.CarbonX.Units
{
    /// <inheritdoc />
    public struct ExtraVolume : IQuantity<ExtraVolumeUnit>
    {
        /// <summary>
        /// Unit the value was given in; As and ToString use it to pick the conversion and the
        /// abbreviation.
        /// </summary>
        private readonly ExtraVolumeUnit _unit;
        /// <summary>
        /// Metadata shared by every instance; it is built once in the static constructor and
        /// returned by both Info and the instance QuantityInfo property.
        /// </summary>
        private static readonly QuantityInfo<ExtraVolumeUnit> _info;
        /// <summary>
        /// Exponents of the seven SI base dimensions, with length at 3 and the rest 0, which marks
        /// the quantity as a volume.
        /// </summary>
        private static readonly BaseDimensions _baseDimensions;
        /// <summary>
        /// Cubic metre, exposed through BaseUnit, while _info is built with NormalMetreCubed in its
        /// base-unit position.
        /// </summary>
        private static readonly VolumeUnit _baseUnit;
        /// <summary>
        /// Raw number as passed to the constructor, in the units of _unit; there is no range check,
        /// so negative, zero, NaN or infinite values are stored as given.
        /// </summary>
        private readonly double _value;
        /// <summary>
        /// A static field initializer runs before the static constructor body, which matters
        /// because RegisterDefaultConversions and RegisterAbbreviations, called from that body,
        /// already trace through this logger.
        /// </summary>
        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(ExtraVolume));

        /// <summary>
        /// Runs once, before any static member is used or an instance is built with the
        /// two-argument constructor; a bare default(ExtraVolume) does not trigger it.
        /// </summary>
        static ExtraVolume()
        {
            // Must be set before the QuantityInfo is built, because that call reads the
            // BaseDimensions property, which returns this field; reversing the two steps would
            // hand null to the metadata.
            _baseDimensions = new BaseDimensions(3, 0, 0, 0, 0, 0, 0);
            _baseUnit = VolumeUnit.CubicMeter;
            // The unit list holds one entry, NormalMetreCubed, with undefined base units, and
            // default(ExtraVolume) serves as the zero quantity reported by the metadata.
            _info = new QuantityInfo<ExtraVolumeUnit>("Volume",
                new UnitInfo<ExtraVolumeUnit>[]
                {
                    new UnitInfo<ExtraVolumeUnit>(ExtraVolumeUnit.NormalMetreCubed, "Normal Metres Cubed",
                        BaseUnits.Undefined)
                },
                ExtraVolumeUnit.NormalMetreCubed, default(ExtraVolume), BaseDimensions);
            // The registry receives a factory rather than the value, so Info is read whenever the
            // registry invokes it, not at this point.
            ExtraUnitRegistry.RegisterUnit<ExtraVolumeUnit>(() => Info);
            // Conversion functions and abbreviations go into the process-wide default converter
            // and cache, which As, ToUnit, TryParseUnit, GetAbbreviation and ToString all read
            // from later.
            RegisterDefaultConversions(UnitConverter.Default);
            RegisterAbbreviations(UnitAbbreviationsCache.Default);
        }

        /// <summary>
        /// Try to parse a unit name or abbreviation into an <see cref="ExtraVolumeUnit"/>.
        /// <example>TryParseUnit("Nm³", out result)</example>
        /// </summary>
        /// <returns>True if successful, otherwise false.</returns>
        public static bool TryParseUnit(string unit, out ExtraVolumeUnit extraVolumeUnit)
        {
            // The timestamp is taken only when very-verbose tracing is on; otherwise 0 is handed
            // to TraceLeave, and the same pattern recurs in the other members.
            var entryTicks = _logger.ShouldTrace(TCL.VERYVERBOSE) ? System.Diagnostics.Stopwatch.GetTimestamp() : 0;
            // Parameter names and values travel as parallel arrays, so each name lines up with the
            // value at the same index.
            if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceEnter(new string[] { "unit" }, new object[] { (object)unit });

            try
            {
                // Collects the outcome of whichever parse path succeeds so it can be traced before
                // returning.
                bool results;
                // Handle enum values
                if (Enum.TryParse(unit, out extraVolumeUnit))
                {
                    // A matched member name or number is accepted as is, without consulting the
                    // abbreviations.
                    results = true;
                }
                else
                {
                    // Reached when the text is not an enum name or number, e.g. "Nm3", which the
                    // default unit parser finds among the abbreviations registered above.
                    // Enum.TryParse matches names case-sensitively, so "normalmetrecubed" also
                    // lands here. It also accepts numeric text such as "7", returning true with
                    // that number even if no member has it.
                    results = UnitParser.Default.TryParse(unit, out extraVolumeUnit);
                }
                // A null name marks the return value, and the out parameter is traced under its
                // own name beside it.
                if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceLeave(new string[] { null, "extraVolumeUnit" }, new object[] { (object)results, (object)extraVolumeUnit }, entryTicks);
                return results;
            }
            catch (Exception ex)
            {
                // "$exception" tags the caught exception in the trace; the bare throw then
                // rethrows it with its original stack trace.
                if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceLeave(new string[] { "$exception" }, new object[] { (object)ex }, entryTicks);
                throw;
            }
        }

        /// <summary>
        /// Registers the abbreviations of the units in the given <see cref="UnitAbbreviationsCache"/> instance.
        /// </summary>
        /// <param name="unitAbbreviationsCache">The <see cref="UnitAbbreviationsCache"/> to register the abbreviations in.</param>
        private static void RegisterAbbreviations(UnitAbbreviationsCache unitAbbreviationsCache)
        {
            // Called from the static constructor, so it traces at the verbose level rather than
            // the very-verbose level used by most members.
            if (_logger.ShouldTrace(TCL.VERBOSE)) _logger.TraceEnter(new string[] { "unitAbbreviationsCache" }, new object[] { (object)unitAbbreviationsCache });
            var entryTicks = _logger.ShouldTrace(TCL.VERBOSE) ? System.Diagnostics.Stopwatch.GetTimestamp() : 0;

            try
            {
                // Both spellings map to the same unit, so text with either the superscript or a
                // plain 3 parses; the next call makes "Nm³" the one GetAbbreviation and ToString
                // return.
                unitAbbreviationsCache.MapUnitToAbbreviation(ExtraVolumeUnit.NormalMetreCubed, new[] { "Nm³", "Nm3" });

                // Set the default abbreviation for each unit.
                unitAbbreviationsCache.MapUnitToDefaultAbbreviation(ExtraVolumeUnit.NormalMetreCubed, "Nm³");
                if (_logger.ShouldTrace(TCL.VERBOSE)) _logger.TraceLeave(entryTicks);
            }
            catch (Exception ex)
            {
                if (_logger.ShouldTrace(TCL.VERBOSE)) _logger.TraceLeave(new string[] { "$exception" }, new object[] { (object)ex }, entryTicks);
                // A failure here escapes the static constructor, and the runtime then reports
                // TypeInitializationException on this and every later use of the type.
                throw;
            }
        }
        #region Constructors

        /// <summary>
        /// Creates the quantity with a value and the corresponding unit.
        /// </summary>
        /// <param name="value">The numeric value to construct this quantity with.</param>
        /// <param name="unit">The unit representation to construct this quantity with.</param>
        public ExtraVolume(double value, ExtraVolumeUnit unit) : this()
        {
            // Calling this() first zero-fills the struct, so both fields hold defined values
            // before they are assigned below.
            if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceEnter(new string[] { "value", "unit" }, new object[] { (object)value, (object)unit });
            var entryTicks = _logger.ShouldTrace(TCL.VERBOSE) ? System.Diagnostics.Stopwatch.GetTimestamp() : 0;

            try
            {
                // Stores the pair exactly as given; conversion happens only later, when As or
                // ToUnit asks for another unit.
                _unit = unit;
                _value = value;
                if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceLeave(entryTicks);
            }
            catch (Exception ex)
            {
                if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceLeave(new string[] { "$exception" }, new object[] { (object)ex }, entryTicks);
                throw;
            }
        }

        #endregion

        /// <inheritdoc/>
        public double As(Enum unit)
        {
            if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceEnter(new string[] { "unit" }, new object[] { (object)unit });
            var entryTicks = _logger.ShouldTrace(TCL.VERBOSE) ? System.Diagnostics.Stopwatch.GetTimestamp() : 0;

            try
            {
                // Casting to IQuantity reaches the AsAnyUnit helper, which converts through the
                // functions registered in UnitConverter.Default, e.g. As(VolumeUnit.Kiloliter) on
                // 4 Nm³ uses the kilolitre function and returns 4.
                double results = ((IQuantity)this).AsAnyUnit(unit);
                if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceLeave(new string[] { null }, new object[] { (object)results }, entryTicks);
                return results;
            }
            catch (Exception ex)
            {
                if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceLeave(new string[] { "$exception" }, new object[] { (object)ex }, entryTicks);
                throw;
            }
        }

        /// <inheritdoc  cref="As(Enum)"/>
        public double As(UnitSystem unitSystem)
        {
            if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceEnter(new string[] { "unitSystem" }, new object[] { (object)unitSystem });
            var entryTicks = _logger.ShouldTrace(TCL.VERBOSE) ? System.Diagnostics.Stopwatch.GetTimestamp() : 0;

            try
            {
                throw new NotImplementedException();
            }
            catch (Exception ex)
            {
                if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceLeave(new string[] { "$exception" }, new object[] { (object)ex }, entryTicks);
                throw;
            }
        }

        /// <inheritdoc />
        public IQuantity ToUnit(Enum unit)
        {
            if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceEnter(new string[] { "unit" }, new object[] { (object)unit });
            var entryTicks = _logger.ShouldTrace(TCL.VERBOSE) ? System.Diagnostics.Stopwatch.GetTimestamp() : 0;

            try
            {
                IQuantity results;
                // Unit types are told apart by pattern matching; a null argument matches neither
                // test and ends in the ArgumentException below.
                if (unit is ExtraVolumeUnit volumeUnit)
                {
                    // Builds a new ExtraVolume tagged with the requested unit from this value read
                    // in its current unit; the metadata lists a single unit, so for
                    // NormalMetreCubed the number stays the same.
                    results = new ExtraVolume(As(Unit), volumeUnit);
                }
                else if (unit is VolumeUnit )
                {
                    // The cast repeats the type test above, and ToAnyUnit picks the registered
                    // conversion, e.g. 3 Nm³ to VolumeUnit.CubicMeter gives a Volume of 3 m³.
                    var quantityUnit = (VolumeUnit)unit;
                    results = this.ToAnyUnit(quantityUnit);
                }
                else
                {
                    // Any other enum, such as a length or mass unit, is rejected here instead of
                    // being converted.
                    throw new ArgumentException("Must be VolumeUnit or ExtraVolumeUnit", nameof(unit));
                }
                if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceLeave(new string[] { null }, new object[] { (object)results }, entryTicks);
                return results;
            }
            catch (Exception ex)
            {
                if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceLeave(new string[] { "$exception" }, new object[] { (object)ex }, entryTicks);
                throw;
            }
        }

        /// <inheritdoc  cref="ToUnit(Enum)"/>
        public IQuantity<ExtraVolumeUnit> ToUnit(UnitSystem unitSystem)
        {
            if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceEnter(new string[] { "unitSystem" }, new object[] { (object)unitSystem });
            var entryTicks = _logger.ShouldTrace(TCL.VERBOSE) ? System.Diagnostics.Stopwatch.GetTimestamp() : 0;

            try
            {
                throw new NotImplementedException();
            }
            catch (Exception ex)
            {
                if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceLeave(new string[] { "$exception" }, new object[] { (object)ex }, entryTicks);
                throw;
            }
        }

        #region Properties

        /// <summary>
        ///     The <see cref="UnitsNet.QuantityInfo{TUnit}"/> for this quantity.
        /// </summary>
        public QuantityInfo<ExtraVolumeUnit> QuantityInfo
        {
            get
            {
                // Each read traces on its own, and the nested read of Info traces a second time.
                if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceEnter();
                var entryTicks = _logger.ShouldTrace(TCL.VERBOSE) ? System.Diagnostics.Stopwatch.GetTimestamp() : 0;

                try
                {
                    // Every instance returns the same static metadata, so the result never differs
                    // between values.
                    var results = Info;
                    if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceLeave(new string[] { null }, new object[] { (object)results }, entryTicks);
                    return results;
                }
                catch (Exception ex)
                {
                    if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceLeave(new string[] { "$exception" }, new object[] { (object)ex }, entryTicks);
                    throw;
                }
            }
        }

        /// <summary>
        ///     The <see cref="UnitsNet.QuantityInfo"/> for this quantity.
        /// </summary>
        public static QuantityInfo<ExtraVolumeUnit> Info { get { if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceEnter();
            var entryTicks = _logger.ShouldTrace(TCL.VERBOSE) ? System.Diagnostics.Stopwatch.GetTimestamp() : 0;

            try
            {
            // Returns the object built in the static constructor; it is not rebuilt on each read.
            var results = _info;
                    if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceLeave(new string[] { null }, new object[] { (object)results }, entryTicks);
                    return results;
            }
            catch (Exception ex)
            {
                if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceLeave(new string[] { "$exception" }, new object[] { (object)ex }, entryTicks);
                throw;
            }
}
        }

        /// <summary>
        ///     The <see cref="BaseDimensions"/> for this quantity.
        /// </summary>
        public BaseDimensions Dimensions
        {
            get
            {
                if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceEnter();
                var entryTicks = _logger.ShouldTrace(TCL.VERBOSE) ? System.Diagnostics.Stopwatch.GetTimestamp() : 0;

                try
                {
                    // Instance access to the static dimensions, so very-verbose tracing logs once
                    // here and again in the static getter.
                    var results = BaseDimensions;
                    if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceLeave(new string[] { null }, new object[] { (object)results }, entryTicks);
                    return results;
                }
                catch (Exception ex)
                {
                    if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceLeave(new string[] { "$exception" }, new object[] { (object)ex }, entryTicks);
                    throw;
                }
            }
        }

        /// <summary>
        ///     The <see cref="UnitsNet.BaseDimensions"/> for this quantity.
        /// </summary>
        public static BaseDimensions BaseDimensions { get { if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceEnter();
            var entryTicks = _logger.ShouldTrace(TCL.VERBOSE) ? System.Diagnostics.Stopwatch.GetTimestamp() : 0;

            try
            {
            var results = _baseDimensions;
                    if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceLeave(new string[] { null }, new object[] { (object)results }, entryTicks);
                    return results;
            }
            catch (Exception ex)
            {
                if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceLeave(new string[] { "$exception" }, new object[] { (object)ex }, entryTicks);
                throw;
            }
}
        }

        /// <summary>
        ///     The <see cref="VolumeUnit"/> representing base units of this quantity.
        /// </summary>
        public static VolumeUnit BaseUnit { get { if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceEnter();
            var entryTicks = _logger.ShouldTrace(TCL.VERBOSE) ? System.Diagnostics.Stopwatch.GetTimestamp() : 0;

            try
            {
            // Cubic metre is also the Volume unit targeted by the first pair of registered
            // conversions.
            var results = _baseUnit;
                    if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceLeave(new string[] { null }, new object[] { (object)results }, entryTicks);
                    return results;
            }
            catch (Exception ex)
            {
                if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceLeave(new string[] { "$exception" }, new object[] { (object)ex }, entryTicks);
                throw;
            }
}
        }

        /// <summary>
        ///     The <see cref="QuantityInfo"/> for this quantity.
        /// </summary>
        QuantityInfo IQuantity.QuantityInfo
        {
            get
            {
                // The typed metadata is returned as the non-generic QuantityInfo it derives from,
                // for code that only knows IQuantity.
                return QuantityInfo;
            }
        }

        /// <summary>
        ///     The unit this quantity was specified in.
        /// </summary>
        Enum IQuantity.Unit
        {
            get
            {
                // The ExtraVolumeUnit value is boxed to Enum, which is how generic UnitsNet code
                // sees the unit.
                return Unit;
            }
        }

        /// <summary>
        /// The double converts implicitly to QuantityValue for callers that use the non-generic
        /// interface.
        /// </summary>
        QuantityValue IQuantity.Value => Value;

        /// <summary>
        /// Equal when the other quantity is an <see cref="ExtraVolume"/> whose value, read in this unit, lies within the
        /// tolerance (also read in this unit) of this value.
        /// </summary>
        bool IQuantity.Equals(IQuantity other, IQuantity tolerance) =>
            other is ExtraVolume otherVolume && tolerance is ExtraVolume toleranceVolume
            && Math.Abs(Value - otherVolume.As(Unit)) <= toleranceVolume.As(Unit);

        /// <summary>
        ///     The <see cref="Unit"/> enum which this quantity was specified in. To get the unit abbreviation, call
        ///     <see cref="ToString()"/> instead.
        /// </summary>
        public ExtraVolumeUnit Unit
        {
            get
            {
                if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceEnter();
                var entryTicks = _logger.ShouldTrace(TCL.VERBOSE) ? System.Diagnostics.Stopwatch.GetTimestamp() : 0;

                try
                {
                    // Reads go through the trace wrapper, so ToString and Equals, which read Unit,
                    // produce nested trace entries when very-verbose tracing is on.
                    var results = _unit;
                    if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceLeave(new string[] { null }, new object[] { (object)results }, entryTicks);
                    return results;
                }
                catch (Exception ex)
                {
                    if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceLeave(new string[] { "$exception" }, new object[] { (object)ex }, entryTicks);
                    throw;
                }
            }
        }

        /// <summary>
        ///     The numeric value this quantity was constructed with.
        /// </summary>
        public double Value
        {
            get
            {
                if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceEnter();
                var entryTicks = _logger.ShouldTrace(TCL.VERBOSE) ? System.Diagnostics.Stopwatch.GetTimestamp() : 0;

                try
                {
                    // This is the number in the constructor's unit, not converted to the base
                    // unit; As gives the value in another unit.
                    var results = _value;
                    if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceLeave(new string[] { null }, new object[] { (object)results }, entryTicks);
                    return results;
                }
                catch (Exception ex)
                {
                    if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceLeave(new string[] { "$exception" }, new object[] { (object)ex }, entryTicks);
                    throw;
                }
            }
        }

        #endregion

        #region Static

        /// <summary>
        /// Get unit abbreviation string.
        /// </summary>
        /// <param name="unit">Unit to get abbreviation for.</param>
        /// <param name="provider">Format to use for localization.</param>
        /// <returns>Unit abbreviation string.</returns>
        public static string GetAbbreviation(ExtraVolumeUnit unit, IFormatProvider provider = null)
        {
            if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceEnter(new string[] { "unit", "provider" }, new object[] { (object)unit, (object)provider });
            var entryTicks = _logger.ShouldTrace(TCL.VERBOSE) ? System.Diagnostics.Stopwatch.GetTimestamp() : 0;

            try
            {
                // Looks up the default set by RegisterAbbreviations, so NormalMetreCubed yields
                // "Nm³"; the provider, null included, is passed straight to the cache.
                var results = UnitAbbreviationsCache.Default.GetDefaultAbbreviation(unit, provider);
                if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceLeave(new string[] { null }, new object[] { (object)results }, entryTicks);
                return results;
            }
            catch (Exception ex)
            {
                if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceLeave(new string[] { "$exception" }, new object[] { (object)ex }, entryTicks);
                throw;
            }
        }

        #endregion

        #region Conversion

        /// <inheritdoc />
        public IQuantity<ExtraVolumeUnit> ToUnit(ExtraVolumeUnit unit)
        {
            if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceEnter(new string[] { "unit" }, new object[] { (object)unit });
            var entryTicks = _logger.ShouldTrace(TCL.VERBOSE) ? System.Diagnostics.Stopwatch.GetTimestamp() : 0;

            try
            {
                // As converts this value into the target unit, then a new struct pairs that number
                // with the unit, and the original is left as it was since its fields are
                // read-only.
                var results = new ExtraVolume(As(unit), unit);
                if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceLeave(new string[] { null }, new object[] { (object)results }, entryTicks);
                return results;
            }
            catch (Exception ex)
            {
                if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceLeave(new string[] { "$exception" }, new object[] { (object)ex }, entryTicks);
                throw;
            }
        }

        /// <summary>
        /// Routes the typed interface call through As(Enum), boxing the unit so both paths share
        /// one conversion route.
        /// </summary>
        double IQuantity<ExtraVolumeUnit>.As(ExtraVolumeUnit unit) => As((Enum)unit);
        /// <inheritdoc/>
        IQuantity IQuantity.ToUnit(UnitSystem unitSystem) => ToUnit(unitSystem);

        #endregion

        #region ToString

        /// <summary>
        ///     Get default string representation of value and unit abbreviation.
        /// </summary>
        /// <returns>String representation.</returns>
        public override string ToString()
        {
            if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceEnter();
            var entryTicks = _logger.ShouldTrace(TCL.VERBOSE) ? System.Diagnostics.Stopwatch.GetTimestamp() : 0;

            try
            {
                // For 12.5 in NormalMetreCubed this gives "12.5 Nm³"; string.Format uses the
                // current culture, so under a culture with a comma decimal separator the number
                // prints as 12,5.
                var results = string.Format("{0} {1}", Value, UnitAbbreviationsCache.Default.GetDefaultAbbreviation(Unit, null));
                if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceLeave(new string[] { null }, new object[] { (object)results }, entryTicks);
                return results;
            }
            catch (Exception ex)
            {
                if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceLeave(new string[] { "$exception" }, new object[] { (object)ex }, entryTicks);
                throw;
            }
        }

        /// <summary>
        ///     Get a string describing the given format and format provider.
        /// </summary>
        /// <param name="format">String format.</param>
        /// <param name="formatProvider">Format provider.</param>
        /// <returns>String representation.</returns>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceEnter(new string[] { "format", "formatProvider" }, new object[] { (object)format, (object)formatProvider });
            var entryTicks = _logger.ShouldTrace(TCL.VERBOSE) ? System.Diagnostics.Stopwatch.GetTimestamp() : 0;

            try
            {
                // Builds the text from the format string and the provider, e.g. format "G" with
                // culture en-GB gives "HowMuch (G, en-GB)".
                var results = string.Format("HowMuch ({0}, {1})", format, formatProvider);
                if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceLeave(new string[] { null }, new object[] { (object)results }, entryTicks);
                return results;
            }
            catch (Exception ex)
            {
                if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceLeave(new string[] { "$exception" }, new object[] { (object)ex }, entryTicks);
                throw;
            }
        }

        /// <summary>
        ///     Get a string describing the given format provider.
        /// </summary>
        /// <param name="provider">Format provider.</param>
        /// <returns>String representation.</returns>
        public string ToString(IFormatProvider provider)
        {
            if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceEnter(new string[] { "provider" }, new object[] { (object)provider });
            var entryTicks = _logger.ShouldTrace(TCL.VERBOSE) ? System.Diagnostics.Stopwatch.GetTimestamp() : 0;

            try
            {
                // Places the provider in parentheses, e.g. culture en-GB gives "HowMuch (en-GB)".
                var results = string.Format("HowMuch ({0})", provider);
                if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceLeave(new string[] { null }, new object[] { (object)results }, entryTicks);
                return results;
            }
            catch (Exception ex)
            {
                if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceLeave(new string[] { "$exception" }, new object[] { (object)ex }, entryTicks);
                throw;
            }
        }

        /// <summary>
        ///     Get a string describing the given format provider and number of significant digits after the radix.
        /// </summary>
        /// <param name="provider">Format provider.</param>
        /// <param name="significantDigitsAfterRadix">The number of significant digits after the radix (decimal point).</param>
        /// <returns>String representation.</returns>
        public string ToString(IFormatProvider provider, int significantDigitsAfterRadix)
        {
            if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceEnter(new string[] { "provider", "significantDigitsAfterRadix" }, new object[] { (object)provider, (object)significantDigitsAfterRadix });
            var entryTicks = _logger.ShouldTrace(TCL.VERBOSE) ? System.Diagnostics.Stopwatch.GetTimestamp() : 0;

            try
            {
                // The digit count is written into the text as a plain number, e.g. en-GB and 2
                // give "HowMuch (en-GB, 2)".
                var results = string.Format("HowMuch ({0}, {1})", provider, significantDigitsAfterRadix);
                if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceLeave(new string[] { null }, new object[] { (object)results }, entryTicks);
                return results;
            }
            catch (Exception ex)
            {
                if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceLeave(new string[] { "$exception" }, new object[] { (object)ex }, entryTicks);
                throw;
            }
        }

        /// <summary>
        ///     Get a string describing the given format provider and arguments.
        /// </summary>
        /// <param name="provider">Format provider.</param>
        /// <param name="format">String format.</param>
        /// <param name="args">Arguments to list.</param>
        /// <returns>String representation.</returns>
        public string ToString(IFormatProvider provider, string format, params object[] args)
        {
            if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceEnter(new string[] { "provider", "format", "args" }, new object[] { (object)provider, (object)format, (object)args });
            var entryTicks = _logger.ShouldTrace(TCL.VERBOSE) ? System.Diagnostics.Stopwatch.GetTimestamp() : 0;

            try
            {
                // The arguments are joined with ", ", so 1 and "a" with en-GB give "HowMuch
                // (en-GB, 1, a)". An explicitly null args array makes string.Join throw
                // ArgumentNullException, which the catch traces and rethrows.
                var results = string.Format("HowMuch ({0}, {1})", provider, string.Join(", ", args));
                if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceLeave(new string[] { null }, new object[] { (object)results }, entryTicks);
                return results;
            }
            catch (Exception ex)
            {
                if (_logger.ShouldTrace(TCL.VERYVERBOSE)) _logger.TraceLeave(new string[] { "$exception" }, new object[] { (object)ex }, entryTicks);
                throw;
            }
        }

        #endregion

        /// <summary>
        /// Registers the conversions between <see cref="ExtraVolumeUnit"/> and <see cref="VolumeUnit"/> in the given <see cref="UnitConverter"/> instance.
        /// </summary>
        /// <param name="unitConverter">The <see cref="UnitConverter"/> to register the conversion functions in.</param>
        private static void RegisterDefaultConversions(UnitConverter unitConverter)
        {
            // Registers four one-way functions, one per direction for each unit pairing; the
            // lambdas run later, whenever a conversion between those units is requested.
            if (_logger.ShouldTrace(TCL.VERBOSE)) _logger.TraceEnter(new string[] { "unitConverter" }, new object[] { (object)unitConverter });
            var entryTicks = _logger.ShouldTrace(TCL.VERBOSE) ? System.Diagnostics.Stopwatch.GetTimestamp() : 0;

            // Both pairings are 1:1 in number. Dividing by 1000 and then multiplying by 1000
            // returns the input, so 2.5 Nm³ becomes 2.5 m³ up to floating-point rounding.
            // Multiplying or dividing by 1 maps 2.5 Nm³ to 2.5 kL and back.
            try
            {
                // Register in unit converter: ExtraVolumeUnit -> VolumeUnit
                unitConverter.SetConversionFunction<ExtraVolume, Volume>(ExtraVolumeUnit.NormalMetreCubed, VolumeUnit.CubicMeter, quantity => new Volume((double) quantity.Value / 1000d * 1000d, VolumeUnit.CubicMeter));

                // Register in unit converter: VolumeUnit -> ExtraVolumeUnit
                unitConverter.SetConversionFunction<Volume, ExtraVolume>(VolumeUnit.CubicMeter, ExtraVolumeUnit.NormalMetreCubed, quantity => new ExtraVolume((double) quantity.Value * 1000d / 1000d, ExtraVolumeUnit.NormalMetreCubed));

                // Register in unit converter: ExtraVolumeUnit -> VolumeUnit
                unitConverter.SetConversionFunction<ExtraVolume, Volume>(ExtraVolumeUnit.NormalMetreCubed, VolumeUnit.Kiloliter, quantity => new Volume((double) quantity.Value * 1d, VolumeUnit.Kiloliter));

                // Register in unit converter: VolumeUnit -> ExtraVolumeUnit
                unitConverter.SetConversionFunction<Volume, ExtraVolume>(VolumeUnit.Kiloliter, ExtraVolumeUnit.NormalMetreCubed, quantity => new ExtraVolume((double) quantity.Value / 1d, ExtraVolumeUnit.NormalMetreCubed));
                // The leave trace carries no result, because the method returns nothing.
                if (_logger.ShouldTrace(TCL.VERBOSE)) _logger.TraceLeave(entryTicks);
            }
            catch (Exception ex)
            {
                // Tracing here uses the verbose level like the rest of this method, so
                // registration failures are logged before the static constructor fails.
                if (_logger.ShouldTrace(TCL.VERBOSE)) _logger.TraceLeave(new string[] { "$exception" }, new object[] { (object)ex }, entryTicks);
                throw;
            }
        }
    }
}
