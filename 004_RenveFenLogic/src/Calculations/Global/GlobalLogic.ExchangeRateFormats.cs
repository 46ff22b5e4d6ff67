using System;
using System.Text;
using System.Threading.Tasks;
using EnumsNET;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;

namespace RenveFen.Logic.Calculations.Global;

public static partial class GlobalLogic
{
    public static async Task<string> CreateExchangeRateFormat(IRenveFenDbContext db)
    {
        using var logger = Logger.TraceEnter(new { traceLevel = "1" });
        using var returnLogger = logger.TraceLeave(traceLevel: "1");

        var decimalPlaces = await GetExchangeRateDecimalPlaces(db);
        return CreateGeneralNumberFormat(decimalPlaces);
    }

    public static async Task<string> CreateExchangeRateFormatForRoyalities(IRenveFenDbContext db)
    {
        using var logger = Logger.TraceEnter(new { traceLevel = "1" });
        using var returnLogger = logger.TraceLeave(traceLevel: "1");

        var decimalPlaces = await GetPercentageDecimalPlacesForRoyalities(db);
        return CreateGeneralNumberFormat(decimalPlaces);
    }

    /// <summary>
    /// Returns the tax return percentage format exactly as it is built.
    /// </summary>
    public static async Task<string> CreateFormattedPercentageFormat(IRenveFenDbContext db)
    {
        using var logger = Logger.TraceEnter(new { traceLevel = "1" });
        using var returnLogger = logger.TraceLeave(traceLevel: "1");

        var percentageFormat = await CreateTaxReturnPercentageFormat(db);
        return percentageFormat;
    }

#if NOT_YET_COMPILING // CannotExport/CheckExportAllowed: the approval getters CBCRLogic.GetCBCRApproval, DLLogic.GetDLApproval, GLLogic.GetGLApproval, OBRLogic.GetOBRApproval, EVLogic.GetEVApproval exist nowhere
    /// <summary>
    /// Ors together the issue flags from every CannotExport check whose key overlaps the selected
    /// calculation types, then throws one ValidationException that lists all of them. A type is
    /// checked when any of its flags is selected, not only on an exact match. When nothing is
    /// outstanding, the method returns normally.
    /// </summary>
    public static async Task CheckExportAllowed(IRenveFenDbContext db, int taxPeriodId, CalculationSelection selectedCalculations)
    {
        using var logger = Logger.TraceEnter(new { traceLevel = "2" });

        var approval = default(CalculationApproval);
        foreach (var pair in CannotExport)
        {
            if (selectedCalculations.HasAnyFlags(pair.Key))
            {
                // Or-ing keeps the flags already found, so an issue reported by several checks is
                // listed only once.
                approval |= await pair.Value(db, taxPeriodId);
            }
        }

        if (approval != default)
        {
            var messages = approval.GetAll();
            throw new ValidationException(new StringBuilder()
                .AppendLine("The following items need to be addressed before the calculation can be exported:")
                .AppendSequence(messages, (sb2, message) => sb2.AppendFormattedLine("\n- {0}", message))
                .ToString());
        }

        // The leave trace is declared after the throw, so a rejected export logs no leave entry.
        using var returnLogger = logger.TraceLeave(traceLevel: "2");
    }
#endif
}
