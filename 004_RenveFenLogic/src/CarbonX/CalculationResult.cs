/*
 * Declares an empty result type with no state and only a parameterless constructor.
 */
namespace RenveFen.Logic.CarbonX
{
    public class CalculationResult
    {
        public CalculationResult()
        {
        }
    }
}
