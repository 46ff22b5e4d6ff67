/*
 * Turns text into a CalculationLabel by matching the enum's description format first, then its
 * member name.
 */
using EnumsNET;

namespace RenveFen.Data.DTO.CarbonX
{
    public static class CalculationLabelExtensions
    {
        public static CalculationLabel ToCalculationLabelFromDescription(this string calculationLabelDescription)
        {
            // The false argument makes matching case-sensitive, and text matching neither format
            // makes the EnumsNET parse throw.
            return Enums.Parse<CalculationLabel>(calculationLabelDescription, false, EnumFormat.Description, EnumFormat.Name);
        }
    }
}
