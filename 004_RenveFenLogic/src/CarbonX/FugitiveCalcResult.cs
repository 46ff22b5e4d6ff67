/*
 * Computes fugitive-gas emissions for a period in kilograms. The activity input is converted to
 * kilograms and then multiplied by the reference emission factor and by the conversion factor,
 * each converted so that the factor's numerator unit cancels out. The gas passed to the base class
 * comes from the emission factor. Each value is returned through CheckIssuesOrCreateResult.
 */
using System.Collections.Generic;
using UnitsNet;
using UnitsNet.Units;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic.CarbonX;

public class FugitiveCalcResult : InputBasedCarbonCalcResult<PeriodDto>
{
    /// <summary>
    /// Supplies both the gas type handed to the base constructor and the reference value used in
    /// EmissionsAsKg.
    /// </summary>
    private readonly EmissionFactorReferenceValue _fugitiveGasAndFacility;
    private readonly ICompoundQuantity _conversionFactor;
    private static readonly LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(FugitiveCalcResult));

    /// <summary>
    /// The gas is the one of the reference emission factor; the conversion factor (a global warming potential for
    /// the gas) is kept for the emissions.
    /// </summary>
    public FugitiveCalcResult(PeriodDto identityObject, CalculationLabel calculationLabel, IQuantity activityInput,
        EmissionFactorReferenceValue fugitiveGasAndFacility, ICompoundQuantity conversionFactor, double randPerTonOfCO2,
        IEnumerable<AllowanceItem> allowances)
        : base(identityObject, calculationLabel, activityInput, fugitiveGasAndFacility.GasType, randPerTonOfCO2, allowances)
    {
        _fugitiveGasAndFacility = fugitiveGasAndFacility;
        _conversionFactor = conversionFactor;
    }

    public EmissionFactorReferenceValue EmissionFactor
    {
        get
        {
            using var _ = _log.LogTraceScope(3);
            return _fugitiveGasAndFacility;
        }
    }

    public override CalculationResult<Mass?> ActivityInputAsKg
    {
        get
        {
            using var _ = _log.LogTraceScope(3);
            // The activity input must be a mass quantity for this conversion to kilograms. Its
            // value is cast to double for the Mass constructor.
            return CheckIssuesOrCreateResult<Mass?>(null, () => new Mass((double) ActivityInput.Result.ToUnit(MassUnit.Kilogram).Value, MassUnit.Kilogram));
        }
    }

    public ICompoundQuantity ConversionFactor
    {
        get
        {
            using var _ = _log.LogTraceScope(3);
            return _conversionFactor;
        }
    }

    public override CalculationResult<Mass?> EmissionsAsKg
    {
        get
        {
            using var _ = _log.LogTraceScope(3);
            // The factor is read as numerator unit per kilogram and the conversion factor as
            // kilograms per numerator unit, so the product is in kg; for example, 10 kg × 0.5 ×
            // 1430 = 7150 kg. ActivityInputAsKg must produce a mass here, because its nullable
            // Result is read with .Value.
            return CheckIssuesOrCreateResult<Mass?>(null, () =>
                new Mass(ActivityInputAsKg.Result.Value.Value * EmissionFactor.ReferenceValue.ToUnit(EmissionFactor.ReferenceValue.NumeratorUnit, MassUnit.Kilogram).Value * ConversionFactor.ToUnit(MassUnit.Kilogram, EmissionFactor.ReferenceValue.NumeratorUnit).Value, MassUnit.Kilogram));
        }
    }
}
