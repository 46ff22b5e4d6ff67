/*
 * Tests nullable decimals against a fixed sentinel; a null value never matches it.
 */
namespace RenveFen.Data.DTO.CarbonX
{
    public static class DoubleExtensions
    {
        public const decimal NO_DATA_CONST = -100000000000000;

        public static bool IsNoData(this decimal? value)
        {
            return value == NO_DATA_CONST;
        }
    }
}
