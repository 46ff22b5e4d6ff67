/*
 * Works like the emission factor comparer, but for NCV groupings: fuel (case-insensitive),
 * calculation label and stationary/mobile classification must match. Tier is compared only for the
 * 2006 label, when the year flag is off, or when either side is SupplierProvided.
 */
#region Header

using System;
using System.Collections.Generic;

#endregion

namespace RenveFen.Data.DTO.CarbonX
{
    public class NCVReferenceTableGroupingComparer : IEqualityComparer<NCVReferenceTableGrouping>
    {
        #region Private Fields

        private readonly bool _yearGreaterOrEqualTo2024;

        #endregion

        #region Constructors and Destructors

        public NCVReferenceTableGroupingComparer(bool yearGreaterOrEqualTo2024)
        {
            _yearGreaterOrEqualTo2024 = yearGreaterOrEqualTo2024;
        }

        #endregion

        #region Public Methods

        public bool Equals(NCVReferenceTableGrouping left, NCVReferenceTableGrouping right)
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

            if (left.CalculationLabel == CalculationLabel.CalculationLabel2006 || !_yearGreaterOrEqualTo2024)
            {
                return left.Tier == right.Tier;
            }

            // Example with the flag on and a non-2006 label: SupplierProvided against any other
            // tier, null included, gives false, while two different non-supplier tiers give true.
            if (_yearGreaterOrEqualTo2024
                && (left.Tier == NCVTier.SupplierProvided || right.Tier == NCVTier.SupplierProvided))
            {
                return left.Tier == right.Tier;
            }

            return true;
        }

        /// <summary>
        /// Tier is left out so that groupings Equals treats as equal despite different tiers still
        /// share a hash code.
        /// </summary>
        public int GetHashCode(NCVReferenceTableGrouping obj)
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
