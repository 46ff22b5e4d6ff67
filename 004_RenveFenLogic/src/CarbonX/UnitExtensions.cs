using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Logic.CarbonX.Units;
using UnitsNet;
using UnitsNet.Units;

namespace RenveFen.Logic.CarbonX
{
	/// <summary>
	/// Extension methods for working with UnitsNet data types.
	/// </summary>
	public static class UnitExtensions
	{
		/// <summary>
		/// Caches are process-wide and never evicted, and they are shared across threads.
		/// </summary>
		private static readonly ConcurrentDictionary<Enum, QuantityInfo> QuantityInfoCache = new ConcurrentDictionary<Enum, QuantityInfo>();

		/// <summary>
		/// A stored null is never replaced, so the pair keeps reporting no factor.
		/// </summary>
		private static readonly ConcurrentDictionary<(Enum from, Enum to), double?> ConversionFactorCache =
			new ConcurrentDictionary<(Enum from, Enum to), double?>();

		private static readonly ConcurrentDictionary<(Enum from, Enum to), ConversionFunction> ConversionCache =
			new ConcurrentDictionary<(Enum from, Enum to), ConversionFunction>();

		/// <summary>
		/// One kilogram per litre, used as the fallback density.
		/// </summary>
		public static readonly CompoundQuantity DefaultDensity = new CompoundQuantity(
			MassUnit.Kilogram, VolumeUnit.Liter, 1);

		/// <summary>
		/// Parses a compound quantity from a string of the form "Unit1/Unit2" and a value.
		/// </summary>
		/// <param name="unitString">The string representation of the compound quantity.</param>
		/// <param name="value">The value of the compound quantity.</param>
		public static CompoundQuantity ParseCompoundQuantity(this string unitString, double value)
		{
			if (unitString.TryParseCompoundQuantity(value, out CompoundQuantity compoundQuantity))
				return compoundQuantity;
			else
				throw new ArgumentException(nameof(unitString));
		}

		/// <summary>
		/// Attempts to parse a compound quantity from a string of the form "Unit1/Unit2" and a value.
		/// </summary>
		/// <param name="unitString">The string representation of the compound quantity.</param>
		/// <param name="value">The value of the compound quantity.</param>
		/// <param name="compoundQuantity">When this method returns, contains the parsed compound quantity, if successful.</param>
		/// <returns>true if the parsing was successful; otherwise, false.</returns>
		public static bool TryParseCompoundQuantity(this string unitString, double value, out CompoundQuantity compoundQuantity)
		{
			// Stays null on every false return.
			compoundQuantity = null;
			// Either slash splits, and empty pieces are dropped, so "kg//l" still yields two parts
			// while "kg/l/x" is rejected.
			string[] unitParts = unitString.Split(new[] { "\\", "/" }, StringSplitOptions.RemoveEmptyEntries);
			if (unitParts.Length != 2)
				return false;

			if (!TryParseUnitToEnum(unitParts[0], out Enum numeratorUnit))
				return false;

			if (!TryParseUnitToEnum(unitParts[1], out Enum denominatorUnit))
				return false;

			compoundQuantity = new CompoundQuantity(numeratorUnit, denominatorUnit, value);
			return true;
		}

		/// <summary>
		/// Attempts to convert a quantity to any unit.
		/// </summary>
		/// <param name="quantity">The <see cref="IQuantity" /> to convert.
		/// This could be any type of quantity (e.g. <see cref="Length" />, <see cref="Pressure" /> etc.).</param>
		/// <param name="unit">The target unit (e.g. <see cref="LengthUnit.Foot" />, <see cref="PressureUnit.Kilopascal" /> etc.).</param>
		/// <param name="result">The converted quantity.</param>
		/// <returns>true if the conversion was successful; otherwise, false.</returns>
		public static bool TryToAnyUnit(this IQuantity quantity, Enum unit, out IQuantity result)
		{
			// Keyed on the (source unit, target unit) pair, so the quantity's value never affects
			// the cache.
			var conversionKey = (quantity.Unit, unit);
			result = null;

			if (ConversionCache.TryGetValue(conversionKey, out ConversionFunction conversionFunction))
			{
				result = conversionFunction(quantity);
				return true;
			}

			// Units in ExtraUnitRegistry skip the UnitsNet route entirely; quantities of other
			// units fall through to the factor route below only when ToUnit throws
			// ArgumentException.
			if (!ExtraUnitRegistry.Contains(quantity.Unit))
				try
				{
					result = quantity.ToUnit(unit);
					// The cached delegate ignores the source unit and re-runs UnitsNet's ToUnit,
					// so it is only valid for quantities whose unit matches the key's from-unit.
					ConversionCache.TryAdd(conversionKey, src => src.ToUnit(unit));
					return true;
				}
				catch (ArgumentException)
				{
				}

			QuantityInfo targetQuantityInfo;
			double? conversionFactor;
			try
			{
				targetQuantityInfo = FindQuantityInfo(unit);
				// Null only comes back when the cache already holds null; a route that cannot be found
				// throws from GetConversionFactor instead.
				conversionFactor = GetConversionFactor(quantity.Unit, unit);
			}
			catch (ArgumentException)
			{
				return false;
			}
			if (!conversionFactor.HasValue)
				return false;

			// A single fixed multiplier is captured, so this route only holds for proportional
			// units with no offset. Example: a factor of 1000 turns 2.5 of the source unit into
			// 2500 of the target.
			ConversionFunction conversion = src =>
				Activator.CreateInstance(targetQuantityInfo.ValueType, (double) src.Value * conversionFactor.Value, unit) as IQuantity;
			ConversionCache.TryAdd(conversionKey, conversion);
			result = conversion(quantity);
			return true;
		}

		/// <summary>
		/// Default abbreviation.
		/// </summary>
		/// <param name="quantity">The quantity.</param>
		public static string DefaultAbbreviation(this IQuantity quantity)
		{
			// The unit enum's integer value is what the abbreviation cache uses to find the unit.
			return UnitAbbreviationsCache.Default.GetDefaultAbbreviation(quantity.Unit.GetType(), Convert.ToInt32(quantity.Unit));
		}

		/// <summary>
		/// Converts a quantity to any unit, casting it to IQuantity.
		/// </summary>
		/// <param name="quantity">The <see cref="IQuantity" /> to convert.
		/// This could be any type of quantity (e.g. <see cref="Length" />, <see cref="Pressure" /> etc.).</param>
		/// <param name="unit">The target unit (e.g. <see cref="LengthUnit.Foot" />, <see cref="PressureUnit.Kilopascal" /> etc.).</param>
		/// <returns>The converted quantity.</returns>
		public static IQuantity ToAnyUnit(this IQuantity quantity, Enum unit)
		{
			if (!quantity.TryToAnyUnit(unit, out IQuantity result))
				throw new ArgumentException("Cannot establish conversion to unit.");
			return result;
		}

		/// <summary>
		/// Returns the value of the quantity as the specified unit.
		/// </summary>
		/// <param name="quantity">The <see cref="IQuantity" /> to convert.
		/// This could be any type of quantity (e.g. <see cref="Length" />, <see cref="Pressure" /> etc.).</param>
		/// <param name="unit">The target unit (e.g. <see cref="LengthUnit.Foot" />, <see cref="PressureUnit.Kilopascal" /> etc.).</param>
		/// <returns>The value of the quantity as the specified unit.</returns>
		public static double AsAnyUnit(this IQuantity quantity, Enum unit)
		{
			return (double) quantity.ToAnyUnit(unit).Value;
		}

		/// <summary>
		/// Gets the conversion factor from the current unit to the target unit.
		/// </summary>
		/// <param name="currentUnit">The current unit.</param>
		/// <param name="targetUnit">The target unit.</param>
		/// <returns>The conversion factor from the current unit to the target unit, or null if the conversion factor could not be found.</returns>
		public static double? GetConversionFactor(this Enum currentUnit, Enum targetUnit)
		{
			// Equal units return 1 without looking up quantity info or touching the cache.
			if (Equals(currentUnit, targetUnit))
				return 1;

			// Get the target unit info (same as for ToAnyUnit)
			var targetQuantityInfo = FindQuantityInfo(targetUnit);
			var currentQuantityInfo = FindQuantityInfo(currentUnit);

			// Try to get conversion factor, falling back to base unit if needed
			return ConversionFactorCache.GetOrAdd((currentUnit, targetUnit), tuple =>
			{
				if (!UnitConverter.Default.TryGetConversionFunction(
					    currentQuantityInfo.ValueType,
					    currentUnit,
					    targetQuantityInfo.ValueType,
					    targetUnit,
					    out ConversionFunction conversionFunction))
				{
					// Fallback one: go through the target quantity's base unit, for when no direct
					// function is registered.
					if (!UnitConverter.Default.TryGetConversionFunction(
						    currentQuantityInfo.ValueType,
						    currentUnit,
						    targetQuantityInfo.ValueType,
						    targetQuantityInfo.BaseUnitInfo.Value,
						    out ConversionFunction currentToTargetBase))
					{
						// Fallback two: go from the current quantity's base unit to the target,
						// reaching that base first with a same-quantity conversion. Throwing
						// inside the factory leaves the pair uncached, so the lookup is tried
						// again on the next call.
						if (!UnitConverter.Default.TryGetConversionFunction(
							    currentQuantityInfo.ValueType,
							    currentQuantityInfo.BaseUnitInfo.Value,
							    targetQuantityInfo.ValueType,
							    targetUnit,
							    out ConversionFunction currentBaseToTarget))
							throw new ArgumentException("Cannot find conversion between units.");
						if (!UnitConverter.Default.TryGetConversionFunction(
							    currentQuantityInfo.ValueType,
							    currentUnit,
							    currentQuantityInfo.ValueType,
							    currentQuantityInfo.BaseUnitInfo.Value,
							    out ConversionFunction currentToCurrentBase))
							throw new ArgumentException("Cannot find conversion between units.");

						conversionFunction = value => currentBaseToTarget(currentToCurrentBase(value));
					}
					else
					{
						if (!UnitConverter.Default.TryGetConversionFunction(
							    targetQuantityInfo.ValueType,
							    targetQuantityInfo.BaseUnitInfo.Value,
							    targetQuantityInfo.ValueType,
							    targetUnit,
							    out ConversionFunction baseToTarget))
							throw new ArgumentException("Cannot find conversion between units.");

						conversionFunction = value => baseToTarget(currentToTargetBase(value));
					}
				}

				// The quantity type must have a (double, unit) constructor; otherwise the as-cast
				// yields null.
				var currentQuantity = Activator.CreateInstance(currentQuantityInfo.ValueType, (double)1, currentUnit) as IQuantity;
				return (double) conversionFunction(currentQuantity).Value;
			});
		}

		/// <summary>
		/// Built-in UnitsNet quantities are searched before ExtraUnitRegistry, so a unit value
		/// matching both resolves to the built-in one. The result is cached per unit, and unknown
		/// units throw.
		/// </summary>
		public static QuantityInfo FindQuantityInfo(Enum unit)
		{
			// Look up the appropriate quantity, to enable us to do the conversion
			return QuantityInfoCache.GetOrAdd(
				unit,
				targetEnum =>
					Quantity.Infos.FirstOrDefault(x => x.UnitInfos.Any(y => Equals(y.Value, unit))) ??
					ExtraUnitRegistry.Infos.FirstOrDefault(x => x.UnitInfos.Any(y => Equals(y.Value, unit))) ??
					throw new ArgumentException($"Cannot retrieve unit info. {unit.GetType().Name} - {unit}"));
		}


		private static bool TryParseUnitToEnum(string unitString, out Enum unitEnum)
		{
			// The order decides ties: an abbreviation known to several quantities resolves to the
			// first match, with mass first. Unlike TryParseQuantityFromUnitString, the built-in
			// quantities here take abbreviations only, not enum member names.
			if (Mass.TryParseUnit(unitString, out MassUnit massUnit))
			{
				unitEnum = massUnit;
				return true;
			}

			if (Energy.TryParseUnit(unitString, out EnergyUnit energyUnit))
			{
				unitEnum = energyUnit;
				return true;
			}

			if (Volume.TryParseUnit(unitString, out VolumeUnit volumeUnit))
			{
				unitEnum = volumeUnit;
				return true;
			}

			// Extra units also accept their enum member names.
			if (ExtraVolume.TryParseUnit(unitString, out ExtraVolumeUnit extraUnit) ||
			    Enum.TryParse(unitString, out extraUnit))
			{
				unitEnum = extraUnit;
				return true;
			}

			if (ExtraEnergy.TryParseUnit(unitString, out ExtraEnergyUnit extraEnergyUnit) ||
			    Enum.TryParse(unitString, out extraEnergyUnit))
			{
				unitEnum = extraEnergyUnit;
				return true;
			}

			unitEnum = null;
			return false;
		}

		/// <summary>
		/// Parses the quantity from string example "KgCo2e".
		/// </summary>
		/// <param name="unit">The unit.</param>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public static IQuantity ParseQuantityFromUnitString(string unit, double value)
		{
			if (TryParseQuantityFromUnitString(unit, value, out IQuantity quantity))
				return quantity;
			else
				throw new ArgumentException(nameof(unit));
		}

		/// <summary>
		/// Converts PeriodInputDto to any unit.
		/// </summary>
		/// <param name="periodInputDto">The perodInputDto.</param>
		public static IQuantity ToUnit(this PeriodInputDto periodInputDto)
		{
			// The cast fails here if ActivityAmount is null.
			return ParseQuantityFromUnitString(periodInputDto.ActivityUnit, (double)periodInputDto.ActivityAmount);
		}

		/// <summary>
		/// Parses the quantity from string example "KgCo2e".
		/// </summary>
		/// <param name="unit">The string.</param>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public static bool TryParseQuantityFromUnitString(string unit, double value, out IQuantity quantity)
		{
			// Each quantity accepts an abbreviation or an enum member name, checked in the order
			// mass, volume, extra volume, energy, extra energy, and the first match wins.
			// Enum.TryParse also accepts numeric strings, so "1" parses as a mass unit.
			if (Mass.TryParseUnit(unit, out MassUnit massUnit) || Enum.TryParse(unit, out massUnit))
			{
				quantity = new Mass(value, massUnit);
				return true;
			}

			if (Volume.TryParseUnit(unit, out VolumeUnit volumeUnit) || Enum.TryParse(unit, out volumeUnit))
			{
				quantity = new Volume(value, volumeUnit);
				return true;
			}

			if (ExtraVolume.TryParseUnit(unit, out ExtraVolumeUnit customVolumeUnit) ||
			    Enum.TryParse(unit, out customVolumeUnit))
			{
				quantity = new ExtraVolume(value, customVolumeUnit);
				return true;
			}

			if (Energy.TryParseUnit(unit, out EnergyUnit energyUnit) || Enum.TryParse(unit, out energyUnit))
			{
				quantity = new Energy(value, energyUnit);
				return true;
			}

			if (ExtraEnergy.TryParseUnit(unit, out ExtraEnergyUnit customEnergyUnit) ||
			    Enum.TryParse(unit, out customEnergyUnit))
			{
				quantity = new ExtraEnergy(value, customEnergyUnit);
				return true;
			}

			quantity = null;
			return false;
		}

		/// <summary>
		/// Checks if the IQuantity is a volume unit.
		/// </summary>
		/// <param name="quantity">The unit extension.</param>
		public static bool IsVolumeUnit(this IQuantity quantity)
		{
			return IsVolumeUnit(quantity.Unit);
		}

		/// <summary>
		/// Checks if the Enum is a volume unit.
		/// </summary>
		/// <param name="unit">The unit.</param>
		public static bool IsVolumeUnit(Enum unit)
		{
			return unit is VolumeUnit || unit is ExtraVolumeUnit;
		}

		/// <summary>
		/// Checks if the numerator unit in the compound quantity is a volume unit.
		/// </summary>
		/// <param name="compoundQuantity">The compound quantity.</param>
		public static bool IsNumeratorVolumeUnit(this ICompoundQuantity compoundQuantity)
		{
			return compoundQuantity.NumeratorUnit is VolumeUnit || compoundQuantity.NumeratorUnit is ExtraVolumeUnit;
		}

		/// <summary>
		/// Checks if the denominator unit in the compound quantity is a volume unit.
		/// </summary>
		/// <param name="compoundQuantity">The compound quantity.</param>
		public static bool IsDenominatorVolumeUnit(this ICompoundQuantity compoundQuantity)
		{
			return compoundQuantity.DenominatorUnit is VolumeUnit ||
			       compoundQuantity.DenominatorUnit is ExtraVolumeUnit;
		}

		/// <summary>
		/// Checks if the numerator unit in the compound quantity is a mass unit.
		/// </summary>
		/// <param name="compoundQuantity">The compound quantity.</param>
		public static bool IsNumeratorMassUnit(this ICompoundQuantity compoundQuantity)
		{
			return compoundQuantity.NumeratorUnit is MassUnit;
		}

		/// <summary>
		/// Checks if the denominator unit in the compound quantity is a mass unit.
		/// </summary>
		/// <param name="compoundQuantity">The compound quantity.</param>
		public static bool IsDenominatorMassUnit(this ICompoundQuantity compoundQuantity)
		{
			return compoundQuantity.DenominatorUnit is MassUnit;
		}

		/// <summary>
		/// Checks if the numerator unit in the compound quantity is an energy unit.
		/// </summary>
		/// <param name="compoundQuantity">The compound quantity.</param>
		public static bool IsNumeratorEnergyUnit(this ICompoundQuantity compoundQuantity)
		{
			return compoundQuantity.NumeratorUnit is EnergyUnit || compoundQuantity.NumeratorUnit is ExtraEnergyUnit;
		}

		/// <summary>
		/// Checks if the denominator unit in the compound quantity is an energy unit.
		/// </summary>
		/// <param name="compoundQuantity">The compound quantity.</param>
		public static bool IsDenominatorEnergyUnit(this ICompoundQuantity compoundQuantity)
		{
			return compoundQuantity.DenominatorUnit is EnergyUnit ||
			       compoundQuantity.DenominatorUnit is ExtraEnergyUnit;
		}

		/// <summary>
		/// Checks if the IQuantity is a mass unit.
		/// </summary>
		/// <param name="quantity">The quantity.</param>
		public static bool IsMassUnit(this IQuantity quantity)
		{
			return IsMassUnit(quantity.Unit);
		}

		/// <summary>
		/// Checks if the Enum is a mass unit.
		/// </summary>
		/// <param name="unit">The unit.</param>
		public static bool IsMassUnit(Enum unit)
		{
			return unit is MassUnit;
		}

		/// <summary>
		/// Checks if the IQuantity is an energy unit.
		/// </summary>
		public static bool IsEnergyUnit(this IQuantity quantity)
		{
			return IsEnergyUnit(quantity.Unit);
		}

		/// <summary>
		/// Checks if the Enum is an energy unit.
		/// </summary>
		/// <param name="unit">The unit.</param>
		public static bool IsEnergyUnit(Enum unit)
		{
			return unit is EnergyUnit || unit is ExtraEnergyUnit;
		}

		/// <summary>
		/// Returns the sum of the supplied <see cref="IQuantity"/> list as the specified unit.
		/// </summary>
		/// <param name="source">The quantities to sum.</param>
		/// <param name="unitType">The unit to convert the sum to.</param>
		public static TQuantity Sum<TQuantity>(this IEnumerable<TQuantity> source, Enum unitType) where TQuantity : IQuantity
		{
			// Each item is converted to unitType before summing, and an empty source gives 0 in
			// that unit.
			var sum = source.Sum(x => x.As(unitType));

			switch (unitType)
			{
				// Extra units are not known to Quantity.From, so they are built directly. The
				// ToAnyUnit call then converts to the same unit.
				case ExtraVolumeUnit unit:
					return (TQuantity)new ExtraVolume(sum, unit).ToAnyUnit(unitType);
				case ExtraEnergyUnit unit:
					return (TQuantity)new ExtraEnergy(sum, unit).ToAnyUnit(unitType);
			}

			return (TQuantity)Quantity.From(sum, unitType);
		}
	}
}
