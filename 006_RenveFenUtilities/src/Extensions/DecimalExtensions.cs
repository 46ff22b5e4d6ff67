/*
 * Cuts a decimal to a fixed number of places by rounding toward zero.
 */
using System;

namespace RenveFen.Utilities.Extensions
{
    public static class DecimalExtensions
    {
        public static decimal TruncateDecimal(this decimal d, int decimals)
        {
            if (decimals < 0 || decimals > 28)
                throw new ArgumentOutOfRangeException(nameof(decimals), "Value must be in range 0-28.");

            if (decimals == 0)
                return Math.Truncate(d);

            var intPart = Math.Truncate(d);
            var frac = d - intPart;

            var multiplier = (decimal)Math.Pow(10, decimals);
            // E.g. 3.14159 with 2: frac 0.14159 × 100 = 14.159, truncated to 14, /100 = 0.14,
            // giving 3.14; negative values also truncate toward zero.
            frac = Math.Truncate(frac * multiplier) / multiplier;

            return intPart + frac;
        }
    }
}
