/*
 * Computes the carbon tax figures for one taxed item, starting from a gas mass that a subclass
 * supplies through EmissionsAsKg. Each figure is built from the one before it. The gas mass is
 * scaled by the gas's equivalence factor to give kilograms of CO2, which is converted to tonnes
 * and priced at the rand rate. The allowances are then valued against that price, and the final
 * figure is the price less the allowances. Every computed figure goes through the base class's
 * CheckIssuesOrCreateResult, and every member wraps its work in the same enter/leave tracing that
 * logs arguments, result or exception with timestamps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Tracer.Serilog.Adapters;
using UnitsNet;
using UnitsNet.Units;

namespace RenveFen.Logic.CarbonX
{
  /// <summary>
  ///   A result of carbon tax calculation for an item to be taxed.
  /// </summary>
  public abstract class ItemCarbonCalcResult<TIdentity> : CarbonCalcResult<TIdentity>
    where TIdentity : DtoBase
  {
    /// <summary>
    /// One logger is shared by all instances of each closed generic type, and every member asks it
    /// whether to trace before logging anything.
    /// </summary>
    private static readonly LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(ItemCarbonCalcResult<TIdentity>));
    /// <summary>
    /// This is the object's own copy of the allowances and is never null after construction;
    /// Allowances exposes it read-only and AddAllowance appends to it.
    /// </summary>
    private readonly List<AllowanceItem> _allowances;
    /// <summary>
    /// Fixed at construction and read only through Gas, which drives EquivalentFactor.
    /// </summary>
    private readonly GasType _gas;
    /// <summary>
    /// Price in rand for one tonne of CO2, applied in RandValueBeforeAllowances.
    /// </summary>
    private readonly double _randPerTonOfCO2;
    /// <summary>
    /// Stored and returned by CalculationLabel; no calculation in this class reads it.
    /// </summary>
    private readonly CalculationLabel _calculationLabel;
    /// <summary>
    /// Mass of the item's own gas, not yet converted to CO2; CalculateEmissionsAsCo2Kg reads its
    /// Result and scales it by EquivalentFactor.
    /// </summary>
    public abstract CalculationResult<Mass?> EmissionsAsKg { get; }

    /// <summary>
    /// A list with two or more RemainderAllowance entries is rejected with ArgumentException; a
    /// null list is treated as empty.
    /// </summary>
    protected ItemCarbonCalcResult(
      TIdentity identityObject, CalculationLabel calculationLabel, GasType gas, double randPerTonOfCO2, IEnumerable<AllowanceItem> allowances)
      : base(identityObject)
    {
      const string methodName = ".ctor(TIdentity, CalculationLabel, GasType, Double, IEnumerable`1)";
      string[] argumentNames = { "identityObject", "calculationLabel", "gas", "randPerTonOfCO2", "allowances" };
      object[] argumentValues = { identityObject, calculationLabel, gas, randPerTonOfCO2, allowances };
      // The same pattern recurs in every member: the trace options carry the level, the start
      // timestamp stays 0 unless entry was traced, and leave is logged with either the exception
      // or the result.
      Tuple<string, string>[] traceOptions = { Tuple.Create("traceLevel", "3") };
      long startTimestamp = 0;
      if (Logger.ShouldTrace(methodName, traceOptions, argumentNames, argumentValues))
      {
        Logger.TraceEnter(methodName, traceOptions, argumentNames, argumentValues);
        startTimestamp = Stopwatch.GetTimestamp();
      }
      try
      {
        // Only the RemainderAllowance count is limited; allowances of other types may appear any
        // number of times.
        if (allowances != null && allowances.Count(x => x is RemainderAllowance) > 1)
          throw new ArgumentException("There cannot be more than one RemainderAllowance item in the allowances");
        this._gas = gas;
        this._randPerTonOfCO2 = randPerTonOfCO2;
        this._calculationLabel = calculationLabel;
        // ToList builds a new list, so later changes to the caller's collection do not reach this
        // object, and AddAllowance never touches the caller's collection.
        this._allowances = (allowances ?? new List<AllowanceItem>()).ToList<AllowanceItem>();
      }
      catch (Exception ex)
      {
        // The exception is traced and then rethrown with a bare throw, which keeps its original
        // stack trace.
        string[] exceptionNames = { "$exception" };
        object[] exceptionValues = { ex };
        traceOptions = new[] { Tuple.Create("traceLevel", "3") };
        if (Logger.ShouldTrace(methodName, traceOptions, exceptionNames, exceptionValues))
          Logger.TraceLeave(methodName, traceOptions, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
        throw;
      }
      traceOptions = new[] { Tuple.Create("traceLevel", "3") };
      // Null names and values mark a leave that has no result to log.
      if (Logger.ShouldTrace(methodName, traceOptions, (string[])null, (object[])null))
        Logger.TraceLeave(methodName, traceOptions, startTimestamp, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
    }

    /// <summary>
    /// Gas chosen at construction; EquivalentFactor switches on it.
    /// </summary>
    public GasType Gas
    {
      get
      {
        const string methodName = "get_Gas()";
        Tuple<string, string>[] traceOptions = { Tuple.Create("traceLevel", "3") };
        long startTimestamp = 0;
        if (Logger.ShouldTrace(methodName, traceOptions, (string[])null, (object[])null))
        {
          Logger.TraceEnter(methodName, traceOptions, (string[])null, (object[])null);
          startTimestamp = Stopwatch.GetTimestamp();
        }
        GasType gas;
        try
        {
          gas = this._gas;
        }
        catch (Exception ex)
        {
          string[] exceptionNames = { "$exception" };
          object[] exceptionValues = { ex };
          traceOptions = new[] { Tuple.Create("traceLevel", "3") };
          if (Logger.ShouldTrace(methodName, traceOptions, exceptionNames, exceptionValues))
            Logger.TraceLeave(methodName, traceOptions, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
          throw;
        }
        string[] resultNames = { null };
        object[] resultValues = { gas };
        traceOptions = new[] { Tuple.Create("traceLevel", "3") };
        if (Logger.ShouldTrace(methodName, traceOptions, resultNames, resultValues))
          Logger.TraceLeave(methodName, traceOptions, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
        return gas;
      }
    }

    /// <summary>
    /// The attribute names EmissionsAsKg, the value that this property's delegate reads.
    /// </summary>
    [CalculationPredecessor("EmissionsAsKg")]
    public override CalculationResult<Mass?> EmissionsAsCo2Kg
    {
      get
      {
        const string methodName = "get_EmissionsAsCo2Kg()";
        Tuple<string, string>[] traceOptions = { Tuple.Create("traceLevel", "3") };
        long startTimestamp = 0;
        if (Logger.ShouldTrace(methodName, traceOptions, (string[])null, (object[])null))
        {
          Logger.TraceEnter(methodName, traceOptions, (string[])null, (object[])null);
          startTimestamp = Stopwatch.GetTimestamp();
        }
        CalculationResult<Mass?> calculationResult;
        try
        {
          // The empty Mass? is passed along with the delegate and the property name; the
          // conversion itself is done in CalculateEmissionsAsCo2Kg.
          calculationResult = this.CheckIssuesOrCreateResult<Mass?>(new Mass?(), new Func<Mass?>(this.CalculateEmissionsAsCo2Kg), nameof (EmissionsAsCo2Kg));
        }
        catch (Exception ex)
        {
          string[] exceptionNames = { "$exception" };
          object[] exceptionValues = { ex };
          traceOptions = new[] { Tuple.Create("traceLevel", "3") };
          if (Logger.ShouldTrace(methodName, traceOptions, exceptionNames, exceptionValues))
            Logger.TraceLeave(methodName, traceOptions, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
          throw;
        }
        string[] resultNames = { null };
        object[] resultValues = { calculationResult };
        traceOptions = new[] { Tuple.Create("traceLevel", "3") };
        if (Logger.ShouldTrace(methodName, traceOptions, resultNames, resultValues))
          Logger.TraceLeave(methodName, traceOptions, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
        return calculationResult;
      }
    }

    /// <summary>
    /// The attribute names EmissionsAsCo2Kg, the value that the delegate below prices.
    /// </summary>
    [CalculationPredecessor("EmissionsAsCo2Kg")]
    public override CalculationResult<double?> RandValueBeforeAllowances
    {
      get
      {
        const string methodName = "get_RandValueBeforeAllowances()";
        Tuple<string, string>[] traceOptions = { Tuple.Create("traceLevel", "3") };
        long startTimestamp = 0;
        if (Logger.ShouldTrace(methodName, traceOptions, (string[])null, (object[])null))
        {
          Logger.TraceEnter(methodName, traceOptions, (string[])null, (object[])null);
          startTimestamp = Stopwatch.GetTimestamp();
        }
        CalculationResult<double?> calculationResult;
        try
        {
          // The price before allowances is the CO2 mass in tonnes times RandPerTonOfCO2. For
          // example, 2,500 kg of CO2 is 2.5 t, which at R120 per tonne gives R300.
          calculationResult = this.CheckIssuesOrCreateResult<double?>(new double?(), (Func<double?>) (() =>
          {
            // Reads the computed EmissionsAsCo2Kg, so the gas-to-CO2 scaling is applied before
            // pricing. Value needs that result to be present; otherwise Nullable throws
            // InvalidOperationException.
            Mass? result = this.EmissionsAsCo2Kg.Result;
            // Converting to tonnes matches the per-tonne rate: 2,500 kg becomes 2.5.
            Mass mass = result.Value.ToUnit(MassUnit.Tonne);
            // No rounding is applied, so 2.5 t at R120 gives exactly 300.0.
            return new double?(mass.Value * this.RandPerTonOfCO2);
          }), nameof (RandValueBeforeAllowances));
        }
        catch (Exception ex)
        {
          string[] exceptionNames = { "$exception" };
          object[] exceptionValues = { ex };
          traceOptions = new[] { Tuple.Create("traceLevel", "3") };
          if (Logger.ShouldTrace(methodName, traceOptions, exceptionNames, exceptionValues))
            Logger.TraceLeave(methodName, traceOptions, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
          throw;
        }
        string[] resultNames = { null };
        object[] resultValues = { calculationResult };
        traceOptions = new[] { Tuple.Create("traceLevel", "3") };
        if (Logger.ShouldTrace(methodName, traceOptions, resultNames, resultValues))
          Logger.TraceLeave(methodName, traceOptions, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
        return calculationResult;
      }
    }

    /// <summary>
    /// Total rand value of the allowances, computed from a snapshot of Allowances and from
    /// RandValueBeforeAllowances.
    /// </summary>
    public override CalculationResult<double?> RandValueOfAllowances
    {
      get
      {
        const string methodName = "get_RandValueOfAllowances()";
        Tuple<string, string>[] traceOptions = { Tuple.Create("traceLevel", "3") };
        long startTimestamp = 0;
        if (Logger.ShouldTrace(methodName, traceOptions, (string[])null, (object[])null))
        {
          Logger.TraceEnter(methodName, traceOptions, (string[])null, (object[])null);
          startTimestamp = Stopwatch.GetTimestamp();
        }
        CalculationResult<double?> calculationResult;
        try
        {
          calculationResult = this.CheckIssuesOrCreateResult<double?>(new double?(), (Func<double?>) (() =>
          {
            // Copying into a new list fixes the set of allowances used for this one calculation.
            List<AllowanceItem> list1 = new List<AllowanceItem>(this.Allowances);
            // Limit items serve only as caps and are kept apart from the allowances they cap.
            List<AllowanceItem> list2 = list1.Where<AllowanceItem>((Func<AllowanceItem, bool>) (x => x is AllowanceLimitItem)).ToList<AllowanceItem>();
            // Except also drops repeats among the remaining items, so an allowance that appears
            // twice under the items' equality is counted once.
            List<AllowanceItem> list3 = list1.Except<AllowanceItem>((IEnumerable<AllowanceItem>) list2).ToList<AllowanceItem>();
            // Sums the rand amounts of every FixedAllowance. An entry that is neither a
            // FixedAllowance nor a PercentageAllowance adds nothing to either sum.
            double amount = list3.Where<AllowanceItem>((Func<AllowanceItem, bool>) (x => x is FixedAllowance)).Cast<FixedAllowance>().Sum<FixedAllowance>((Func<FixedAllowance, double>) (x => x.Amount));
            // Percentages are whole numbers and are divided by 100 when applied; allowances of 15%
            // and 25% together request 40%.
            double percentage1 = list3.Where<AllowanceItem>((Func<AllowanceItem, bool>) (x => x is PercentageAllowance)).Cast<PercentageAllowance>().Sum<PercentageAllowance>((Func<PercentageAllowance, double>) (x => x.Percentage));
            // Caps from several PercentageAllowanceLimit items add up, so limits of 20% and 10%
            // give a cap of 30%.
            double percentage2 = list2.Where<AllowanceItem>((Func<AllowanceItem, bool>) (x => x is PercentageAllowanceLimit)).Cast<PercentageAllowanceLimit>().Sum<PercentageAllowanceLimit>((Func<PercentageAllowanceLimit, double>) (x => x.Percentage));
            // The applied percentage is the smaller of the requested total and the cap total. With
            // no PercentageAllowanceLimit item the cap is 0, so percentage allowances contribute
            // nothing: R1000 before allowances, 40% requested and R50 fixed gives R50.
            if (percentage1 > percentage2)
              percentage1 = percentage2;
            // Uncapped percentage allowances are applied to the rand value before allowances, and
            // fixed allowances are then added to that figure. The result is floored at zero.
            // Example: R1000 before allowances, 40% requested, a 30% cap and R50 fixed gives 1000
            // × 0.30 + 50 = R350. With R400 fixed instead, the result is 300 + 400 = R700.
            return new double?(Math.Max((double) this.RandValueBeforeAllowances.Result.Value * (percentage1 / 100.0) + amount, 0.0));
          }), nameof (RandValueOfAllowances));
        }
        catch (Exception ex)
        {
          string[] exceptionNames = { "$exception" };
          object[] exceptionValues = { ex };
          traceOptions = new[] { Tuple.Create("traceLevel", "3") };
          if (Logger.ShouldTrace(methodName, traceOptions, exceptionNames, exceptionValues))
            Logger.TraceLeave(methodName, traceOptions, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
          throw;
        }
        string[] resultNames = { null };
        object[] resultValues = { calculationResult };
        traceOptions = new[] { Tuple.Create("traceLevel", "3") };
        if (Logger.ShouldTrace(methodName, traceOptions, resultNames, resultValues))
          Logger.TraceLeave(methodName, traceOptions, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
        return calculationResult;
      }
    }

    /// <summary>
    /// Rand value left to tax once allowances are taken off.
    /// </summary>
    public override CalculationResult<double?> RandValueAfterAllowances
    {
      get
      {
        const string methodName = "get_RandValueAfterAllowances()";
        Tuple<string, string>[] traceOptions = { Tuple.Create("traceLevel", "3") };
        long startTimestamp = 0;
        if (Logger.ShouldTrace(methodName, traceOptions, (string[])null, (object[])null))
        {
          Logger.TraceEnter(methodName, traceOptions, (string[])null, (object[])null);
          startTimestamp = Stopwatch.GetTimestamp();
        }
        CalculationResult<double?> calculationResult;
        try
        {
          // The subtraction operator is defined on CalculationResult; the allowance value passed
          // to it has already been floored at zero.
          calculationResult = this.RandValueBeforeAllowances - this.RandValueOfAllowances;
        }
        catch (Exception ex)
        {
          string[] exceptionNames = { "$exception" };
          object[] exceptionValues = { ex };
          traceOptions = new[] { Tuple.Create("traceLevel", "3") };
          if (Logger.ShouldTrace(methodName, traceOptions, exceptionNames, exceptionValues))
            Logger.TraceLeave(methodName, traceOptions, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
          throw;
        }
        string[] resultNames = { null };
        object[] resultValues = { calculationResult };
        traceOptions = new[] { Tuple.Create("traceLevel", "3") };
        if (Logger.ShouldTrace(methodName, traceOptions, resultNames, resultValues))
          Logger.TraceLeave(methodName, traceOptions, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
        return calculationResult;
      }
    }

    /// <summary>
    /// Rate given at construction; RandValueBeforeAllowances reads it through this property.
    /// </summary>
    public double RandPerTonOfCO2
    {
      get
      {
        const string methodName = "get_RandPerTonOfCO2()";
        Tuple<string, string>[] traceOptions = { Tuple.Create("traceLevel", "3") };
        long startTimestamp = 0;
        if (Logger.ShouldTrace(methodName, traceOptions, (string[])null, (object[])null))
        {
          Logger.TraceEnter(methodName, traceOptions, (string[])null, (object[])null);
          startTimestamp = Stopwatch.GetTimestamp();
        }
        double randPerTonOfCO2;
        try
        {
          randPerTonOfCO2 = this._randPerTonOfCO2;
        }
        catch (Exception ex)
        {
          string[] exceptionNames = { "$exception" };
          object[] exceptionValues = { ex };
          traceOptions = new[] { Tuple.Create("traceLevel", "3") };
          if (Logger.ShouldTrace(methodName, traceOptions, exceptionNames, exceptionValues))
            Logger.TraceLeave(methodName, traceOptions, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
          throw;
        }
        string[] resultNames = { null };
        object[] resultValues = { randPerTonOfCO2 };
        traceOptions = new[] { Tuple.Create("traceLevel", "3") };
        if (Logger.ShouldTrace(methodName, traceOptions, resultNames, resultValues))
          Logger.TraceLeave(methodName, traceOptions, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
        return randPerTonOfCO2;
      }
    }

    /// <summary>
    /// Multiplier that turns a mass of the item's gas into an equal-effect mass of CO2: 1 for CO2,
    /// 23 for CH4 and 296 for N2O. For example, 10 kg of N2O counts as 2,960 kg of CO2.
    /// </summary>
    public double EquivalentFactor
    {
      get
      {
        const string methodName = "get_EquivalentFactor()";
        Tuple<string, string>[] traceOptions = { Tuple.Create("traceLevel", "3") };
        long startTimestamp = 0;
        if (Logger.ShouldTrace(methodName, traceOptions, (string[])null, (object[])null))
        {
          Logger.TraceEnter(methodName, traceOptions, (string[])null, (object[])null);
          startTimestamp = Stopwatch.GetTimestamp();
        }
        double num;
        try
        {
          switch (this.Gas)
          {
            case GasType.CO2:
              num = 1.0;
              break;
            case GasType.CH4:
              num = 23.0;
              break;
            case GasType.N2O:
              num = 296.0;
              break;
            default:
              // A GasType outside these three cases makes this getter throw
              // ArgumentOutOfRangeException after the exception has been traced.
              throw new ArgumentOutOfRangeException();
          }
        }
        catch (Exception ex)
        {
          string[] exceptionNames = { "$exception" };
          object[] exceptionValues = { ex };
          traceOptions = new[] { Tuple.Create("traceLevel", "3") };
          if (Logger.ShouldTrace(methodName, traceOptions, exceptionNames, exceptionValues))
            Logger.TraceLeave(methodName, traceOptions, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
          throw;
        }
        string[] resultNames = { null };
        object[] resultValues = { num };
        traceOptions = new[] { Tuple.Create("traceLevel", "3") };
        if (Logger.ShouldTrace(methodName, traceOptions, resultNames, resultValues))
          Logger.TraceLeave(methodName, traceOptions, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
        return num;
      }
    }

    /// <summary>
    /// Label given at construction and returned unchanged.
    /// </summary>
    public CalculationLabel CalculationLabel
    {
      get
      {
        const string methodName = "get_CalculationLabel()";
        Tuple<string, string>[] traceOptions = { Tuple.Create("traceLevel", "3") };
        long startTimestamp = 0;
        if (Logger.ShouldTrace(methodName, traceOptions, (string[])null, (object[])null))
        {
          Logger.TraceEnter(methodName, traceOptions, (string[])null, (object[])null);
          startTimestamp = Stopwatch.GetTimestamp();
        }
        CalculationLabel calculationLabel;
        try
        {
          calculationLabel = this._calculationLabel;
        }
        catch (Exception ex)
        {
          string[] exceptionNames = { "$exception" };
          object[] exceptionValues = { ex };
          traceOptions = new[] { Tuple.Create("traceLevel", "3") };
          if (Logger.ShouldTrace(methodName, traceOptions, exceptionNames, exceptionValues))
            Logger.TraceLeave(methodName, traceOptions, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
          throw;
        }
        string[] resultNames = { null };
        object[] resultValues = { calculationLabel };
        traceOptions = new[] { Tuple.Create("traceLevel", "3") };
        if (Logger.ShouldTrace(methodName, traceOptions, resultNames, resultValues))
          Logger.TraceLeave(methodName, traceOptions, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
        return calculationLabel;
      }
    }

    /// <summary>
    /// Read-only view of the allowances that RandValueOfAllowances snapshots on each call.
    /// </summary>
    public IEnumerable<AllowanceItem> Allowances
    {
      get
      {
        const string methodName = "get_Allowances()";
        Tuple<string, string>[] traceOptions = { Tuple.Create("traceLevel", "3") };
        long startTimestamp = 0;
        if (Logger.ShouldTrace(methodName, traceOptions, (string[])null, (object[])null))
        {
          Logger.TraceEnter(methodName, traceOptions, (string[])null, (object[])null);
          startTimestamp = Stopwatch.GetTimestamp();
        }
        IEnumerable<AllowanceItem> allowanceItems;
        try
        {
          // AsReadOnly wraps the live list without copying it. Items added later by AddAllowance
          // therefore show through a view returned earlier, and callers cannot change the list
          // through this view.
          allowanceItems = (IEnumerable<AllowanceItem>) this._allowances.AsReadOnly();
        }
        catch (Exception ex)
        {
          string[] exceptionNames = { "$exception" };
          object[] exceptionValues = { ex };
          traceOptions = new[] { Tuple.Create("traceLevel", "3") };
          if (Logger.ShouldTrace(methodName, traceOptions, exceptionNames, exceptionValues))
            Logger.TraceLeave(methodName, traceOptions, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
          throw;
        }
        string[] resultNames = { null };
        object[] resultValues = { allowanceItems };
        traceOptions = new[] { Tuple.Create("traceLevel", "3") };
        if (Logger.ShouldTrace(methodName, traceOptions, resultNames, resultValues))
          Logger.TraceLeave(methodName, traceOptions, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
        return allowanceItems;
      }
    }

    /// <summary>
    /// Lets subclasses append an allowance after construction; this member traces at level 2 rather
    /// than 3.
    /// </summary>
    protected void AddAllowance(AllowanceItem allowanceItem)
    {
      const string methodName = "AddAllowance(AllowanceItem)";
      string[] argumentNames = { "allowanceItem" };
      object[] argumentValues = { allowanceItem };
      Tuple<string, string>[] traceOptions = { Tuple.Create("traceLevel", "2") };
      long startTimestamp = 0;
      if (Logger.ShouldTrace(methodName, traceOptions, argumentNames, argumentValues))
      {
        Logger.TraceEnter(methodName, traceOptions, argumentNames, argumentValues);
        startTimestamp = Stopwatch.GetTimestamp();
      }
      try
      {
        // The item goes onto the same list that Allowances wraps, so later reads of
        // RandValueOfAllowances include it.
        this._allowances.Add(allowanceItem);
      }
      catch (Exception ex)
      {
        string[] exceptionNames = { "$exception" };
        object[] exceptionValues = { ex };
        traceOptions = new[] { Tuple.Create("traceLevel", "2") };
        if (Logger.ShouldTrace(methodName, traceOptions, exceptionNames, exceptionValues))
          Logger.TraceLeave(methodName, traceOptions, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
        throw;
      }
      traceOptions = new[] { Tuple.Create("traceLevel", "2") };
      if (Logger.ShouldTrace(methodName, traceOptions, (string[])null, (object[])null))
        Logger.TraceLeave(methodName, traceOptions, startTimestamp, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
    }

    /// <summary>
    /// Reads EmissionsAsKg.Result, converts it to kilograms whatever unit it was given in, and
    /// multiplies by EquivalentFactor. For example, 2 t of CH4 is 2,000 kg, and 2,000 times 23
    /// gives 46,000 kg of CO2.
    /// </summary>
    private Mass? CalculateEmissionsAsCo2Kg() => new Mass?(new Mass((double)UnitExtensions.ToAnyUnit((IQuantity) this.EmissionsAsKg.Result, (Enum) MassUnit.Kilogram).Value * this.EquivalentFactor, MassUnit.Kilogram));
  }
}
