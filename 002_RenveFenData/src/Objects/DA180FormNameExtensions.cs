/*
 * Turns DA180 form enum values into their printed names by replacing underscores with dots, and
 * picks which forms a calculation label produces: two forms for Section4_1 and every defined form
 * for Section4_2.
 */
using System.Collections.Generic;
using Serilog;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.Objects;

public static class DA180FormNameExtensions
{
    private static readonly LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(DA180FormNameExtensions));

    public static string ToActualName(this DA180FormNames formName)
    {
        // For example, DA180_02 becomes "DA180.02", and DA180 is returned unchanged.
        return formName.ToString().Replace("_", ".");
    }

    public static List<DA180FormNames> GetDA180FormNamesForOutputChoice(this CalculationLabel calculationLabel)
    {
        // Each call builds a new list, and any label other than the two handled ones throws
        // ArgumentException.
        return calculationLabel switch
        {
            CalculationLabel.Section4_1 => new List<DA180FormNames>() { DA180FormNames.DA180, DA180FormNames.DA180_02 },
            CalculationLabel.Section4_2 => new List<DA180FormNames>(System.Enum.GetValues(typeof(DA180FormNames)) as DA180FormNames[]),
            _ => throw new System.ArgumentException("Invalid Output Choice")
        };
    }
}
