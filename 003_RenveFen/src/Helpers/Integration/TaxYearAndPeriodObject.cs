/*
 * Pairs a TaxYear with a TaxPeriod in one object. Both are set once in the constructor and read
 * back unchanged through two getters. Each member follows the same tracing pattern. It asks the
 * static logger whether to trace, logs entry with any arguments, records a start timestamp, and
 * logs a leave event carrying either the return value or the exception.
 */
namespace RenveFen.Helpers.Integration;

using System;

using Data;

using Tracer.Serilog;
using Tracer.Serilog.Adapters;

public class TaxYearAndPeriodObject {
  /// <summary>
  /// Neither field is checked for null: the constructor stores what it is given, and the getters
  /// return it as is.
  /// </summary>
  private readonly TaxYear taxYear;
  private readonly TaxPeriod taxPeriod;

  public TaxYearAndPeriodObject(TaxYear taxYear, TaxPeriod taxPeriod) {
    const string method = ".ctor(TaxYear, TaxPeriod)";
    var paramNames = new[] { "taxYear", "taxPeriod" };
    var @params = new object[] { taxYear, taxPeriod };
    var config = new[] { Tuple.Create("traceLevel", "4") };
    long watch = 0;
    // Entry tracing receives the parameter names and values as parallel arrays in the same order,
    // and watch is set only when this check passes.
    if (log.ShouldTrace(method, config, paramNames, @params)) {
      log.TraceEnter(method, config, paramNames, @params);
      watch = System.Diagnostics.Stopwatch.GetTimestamp();
    }
    try {
      this.taxYear = taxYear;
      this.taxPeriod = taxPeriod;
    }
    catch (Exception exception) {
      // Any exception is traced as a leave event under the name "$exception", then the bare throw
      // rethrows it with its original stack trace.
      if (log.ShouldTrace(method, config, new[] { "$exception" }, new object[] { exception }))
        log.TraceLeave(method, config, watch, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
      throw;
    }
    if (log.ShouldTrace(method, config, null, null))
      log.TraceLeave(method, config, watch, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
  }


  public TaxYear TaxYear {
    get {
      const string method = "get_TaxYear()";
      var config = new[] { Tuple.Create("traceLevel", "4") };
      long watch = 0;
      if (log.ShouldTrace(method, config, null, null)) {
        log.TraceEnter(method, config, null, null);
        watch = System.Diagnostics.Stopwatch.GetTimestamp();
      }
      TaxYear retval;
      try {
        retval = taxYear;
      }
      catch (Exception exception) {
        if (log.ShouldTrace(method, config, new[] { "$exception" }, new object[] { exception }))
          log.TraceLeave(method, config, watch, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
        throw;
      }
      // The returned value is traced under a null name, since it has no parameter name.
      if (log.ShouldTrace(method, config, new string[] { null }, new object[] { retval }))
        log.TraceLeave(method, config, watch, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { null }, new object[] { retval });
      return retval;
    }
  }

  public TaxPeriod TaxPeriod {
    get {
      const string method = "get_TaxPeriod()";
      var config = new[] { Tuple.Create("traceLevel", "4") };
      long watch = 0;
      if (log.ShouldTrace(method, config, null, null)) {
        log.TraceEnter(method, config, null, null);
        watch = System.Diagnostics.Stopwatch.GetTimestamp();
      }
      TaxPeriod retval;
      try {
        retval = taxPeriod;
      }
      catch (Exception exception) {
        if (log.ShouldTrace(method, config, new[] { "$exception" }, new object[] { exception }))
          log.TraceLeave(method, config, watch, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
        throw;
      }
      if (log.ShouldTrace(method, config, new string[] { null }, new object[] { retval }))
        log.TraceLeave(method, config, watch, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { null }, new object[] { retval });
      return retval;
    }
  }

  /// <summary>
  /// One logger serves all instances and is created when the type is initialised; every member's
  /// tracing depends on it.
  /// </summary>
  private static readonly LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(TaxYearAndPeriodObject));
}
