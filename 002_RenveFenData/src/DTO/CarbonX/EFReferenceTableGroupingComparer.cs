/*
 * Decides when two emission factor groupings count as the same lookup key, so dictionary or set
 * lookups can fall back to a table of another tier. Fuel (case-insensitive), calculation label and
 * stationary/mobile classification must always match. Tier must then match or is ignored,
 * depending on the label, the year flag and whether Tier3 is involved. The hash leaves tier out so
 * that keys treated as equal land in the same bucket.
 */
#region Usings

using System;
using System.Collections.Generic;

#endregion

namespace RenveFen.Data.DTO.CarbonX
{
    /// <summary>
    ///     Provides an equality comparer for EFReferenceTableGrouping objects.
    ///     This allows fallback between emission factor reference tables of different tiers when lookups
    ///     are ambiguous.
    /// </summary>
    public class EFReferenceTableGroupingComparer : IEqualityComparer<EFReferenceTableGrouping>
    {
        #region Private Fields

        private readonly bool _yearGreaterOrEqualTo2024;

        #endregion

        #region Constructors and Destructors

        public EFReferenceTableGroupingComparer(bool yearGreaterOrEqualTo2024)
        {
            _yearGreaterOrEqualTo2024 = yearGreaterOrEqualTo2024;
        }

        #endregion

        #region Public Methods

        public bool Equals(EFReferenceTableGrouping left, EFReferenceTableGrouping right)
        {
            if (left == null || right == null)
            {
                return false;
            }

            if (!string.Equals(left.Fuel?.ToUpperInvariant(), right.Fuel?.ToUpperInvariant())
                || left.CalculationLabel != right.CalculationLabel
                || !object.Equals(left.StationaryOrMobile, right.StationaryOrMobile))
            {
                return false;
            }

            // With the 2006 label or the flag off, tiers must match exactly, and two null tiers
            // count as equal.
            if (left.CalculationLabel == CalculationLabel.CalculationLabel2006 || !_yearGreaterOrEqualTo2024)
            {
                return left.Tier == right.Tier;
            }

            // Example with the flag on and another label: Tier3 against Tier1 gives false, while
            // Tier1 against Tier2 or against null gives true.
            if (_yearGreaterOrEqualTo2024
                && (left.Tier == EmissionFactorTier.Tier3 || right.Tier == EmissionFactorTier.Tier3))
            {
                return left.Tier == right.Tier;
            }

            return true;
        }

        public int GetHashCode(EFReferenceTableGrouping obj)
        {
            return HashCode.Combine(
                obj.Fuel
                    ?.ToUpperInvariant(),
                obj.CalculationLabel,
                obj.StationaryOrMobile);
        }

        #endregion
    }
}
