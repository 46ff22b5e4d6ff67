/*
 * Base class for carbon results driven by one activity quantity. It stores the quantity given at
 * construction and exposes it through ActivityInput, wrapped by CheckIssuesOrCreateResult. Each
 * subclass defines how that quantity becomes kilograms in ActivityInputAsKg.
 */
using System.Collections.Generic;
using UnitsNet;
using UnitsNet.Units;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic.CarbonX;

public abstract class InputBasedCarbonCalcResult<TIdentity> : ItemCarbonCalcResult<TIdentity> where TIdentity : DtoBase
{
    private readonly IQuantity _activityInput;
    private static readonly LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(InputBasedCarbonCalcResult<TIdentity>));

    protected InputBasedCarbonCalcResult(TIdentity identityObject, CalculationLabel calculationLabel, IQuantity activityInput,
        GasType gas, double randPerTonOfCO2, IEnumerable<AllowanceItem> allowances)
        : base(identityObject, calculationLabel, gas, randPerTonOfCO2, allowances)
    {
        // Every constructor argument is recorded in the trace scope before the input is stored.
        using var _ = _log.LogTraceScope(3, nameof(identityObject), identityObject, nameof(calculationLabel), calculationLabel, nameof(activityInput), activityInput, nameof(gas), gas, nameof(randPerTonOfCO2), randPerTonOfCO2, nameof(allowances), allowances);
        _activityInput = activityInput;
    }

    /// <summary>
    /// Marks ActivityInput as the result that this kilogram value is derived from.
    /// </summary>
    [CalculationPredecessor(nameof(ActivityInput))]
    public abstract CalculationResult<Mass?> ActivityInputAsKg { get; }

    public CalculationResult<IQuantity> ActivityInput
    {
        get
        {
            using var _ = _log.LogTraceScope(3);
            // The stored quantity is returned unchanged; no unit conversion happens at this level.
            return CheckIssuesOrCreateResult<IQuantity>(null, () => _activityInput);
        }
    }
}
