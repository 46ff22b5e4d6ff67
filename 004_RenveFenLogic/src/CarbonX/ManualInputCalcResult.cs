namespace RenveFen.Logic.CarbonX;
using System.Collections.Generic;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Tracer.Serilog.Adapters;
using UnitsNet;
using UnitsNet.Units;

/// <summary>
/// Provides a calculation result for manual input based carbon calculation.
/// </summary>
public class ManualInputCalcResult : InputBasedCarbonCalcResult<PeriodDto>
{
    private static readonly LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(ManualInputCalcResult));

    /// <summary>
    /// This may be any quantity type. Only a mass can be turned into kilograms, for example 2.5
    /// tonnes becomes 2500 kg.
    /// </summary>
    private readonly IQuantity inputEmissions;

    /// <summary>
    /// Initializes a new instance of the <see cref="ManualInputCalcResult"/> class.
    /// </summary>
    /// <param name="identityObject">The identity object.</param>
    /// <param name="activityInput">The activity input.</param>
    /// <param name="calculationLabel">The calculation label.</param>
    /// <param name="gas">The gas.</param>
    /// <param name="inputEmissions">The input emissions.</param>
    /// <param name="randPerTonOfCO2">The emission unit price.</param>
    /// <param name="allowances">The allowances.</param>
    public ManualInputCalcResult(PeriodDto identityObject, IQuantity activityInput,
        CalculationLabel calculationLabel, GasType gas, IQuantity inputEmissions,
        double randPerTonOfCO2, IEnumerable<AllowanceItem> allowances) :
        base(identityObject, calculationLabel, activityInput, gas,
            randPerTonOfCO2, allowances)
    {
        // The value is stored before the unit check, so even a rejected input stays readable
        // through InputEmissions.
        this.inputEmissions = inputEmissions;
        // A non-mass unit is recorded as an error issue rather than thrown, so the object is still
        // built and EmissionsAsKg can check its issues before converting.
        if (!UnitExtensions.IsMassUnit(inputEmissions))
        {
            // The issue is keyed with nameof(InputEmissions), the same name EmissionsAsKg declares
            // as its predecessor.
            AddIssue(CalculationIssueSeverity.Error, "Input emissions must be mass based.", nameof(InputEmissions));
        }
    }

    /// <summary>
    /// Gets the emissions.
    /// </summary>
    /// <value>
    ///   <inheritdoc cref="CarbonCalcResult{T}.EmissionsAsKg" />
    /// </value>
    [CalculationPredecessor(nameof(InputEmissions))]
    public override CalculationResult<Mass?> EmissionsAsKg => CheckIssuesOrCreateResult<Mass?>(null,
        () => new Mass((double)InputEmissions.ToUnit(MassUnit.Kilogram).Value, MassUnit.Kilogram));

    /// <summary>
    /// Gets the input emission.
    /// </summary>
    /// <value>
    /// The emissions.
    /// </value>
    public IQuantity InputEmissions => inputEmissions;

    /// <inheritdoc cref="EmissionsAsKg" />
    /// <remarks>
    /// Simple statistics with no differentating units are not supported for manual input; need to use EmissionsAsKg instead.
    /// </remarks>
    public override CalculationResult<Mass?> ActivityInputAsKg => new(Mass.Zero);
} // ManualInputCalcResult class
