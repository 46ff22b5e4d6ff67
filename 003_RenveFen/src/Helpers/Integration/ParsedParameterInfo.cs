/*
 * Holds the result of parsing one parameter: its raw name, whether it was identified, its raw
 * format string with that string's validation errors, and two type-check outcomes, all fixed once
 * in the constructor. The derived properties combine these stored values, and HasErrors folds them
 * into a single verdict by reading the other getters. Every member runs the same tracing pattern
 * around its body, using the shared static logger. It asks whether to trace, logs entry, takes a
 * start timestamp, and logs a leave event that carries either the return value or the thrown
 * exception.
 */
namespace RenveFen.Helpers.Integration;

using System;
using System.Collections.Generic;
using System.Linq;

using Tracer.Serilog.Adapters;

public class ParsedParameterInfo {
  /// <summary>
  /// After construction this is never null, empty or whitespace, because the constructor rejects
  /// those values.
  /// </summary>
  private readonly string rawParameterName;
  private readonly bool parameterIdentified;
  private readonly string rawFormatString;
  /// <summary>
  /// Never null once constructed; an empty sequence is what makes IsValidFormatString true.
  /// </summary>
  private readonly IEnumerable<string> formatStringValidationErrors;
  private readonly bool inputTypeValidated;
  /// <summary>
  /// Three states: null means no result for this check, and only an explicit false counts as an
  /// error in HasErrors.
  /// </summary>
  private readonly bool?  formatStringTypeValidated;

  public ParsedParameterInfo(string rawParameterName,
      bool parameterIdentified,
      string rawFormatString,
      IEnumerable<string> formatStringValidationErrors,
      bool inputTypeValidated,
      bool?  formatStringTypeValidated) {
    // The method string names this member in trace output, and paramNames and @params are parallel
    // arrays that must stay in the same order; config carries traceLevel "4" on every trace call.
    const string method = ".ctor(String, Boolean, String, IEnumerable`1, Boolean, Nullable`1)";
    var paramNames = new[] { "rawParameterName", "parameterIdentified", "rawFormatString", "formatStringValidationErrors", "inputTypeValidated", "formatStringTypeValidated" };
    var @params = new object[] { rawParameterName, parameterIdentified, rawFormatString, formatStringValidationErrors, inputTypeValidated, formatStringTypeValidated };
    var config = new[] { Tuple.Create("traceLevel", "4") };
    // Stays 0 unless entry tracing is enabled; it then holds the start timestamp that TraceLeave
    // pairs with the end timestamp.
    long watch = 0;
    if (log.ShouldTrace(method, config, paramNames, @params)) {
      log.TraceEnter(method, config, paramNames, @params);
      watch = System.Diagnostics.Stopwatch.GetTimestamp();
    }
    try {
      // A name such as "  " is also rejected, and it is reported as ArgumentNullException rather
      // than ArgumentException.
      if (string.IsNullOrWhiteSpace(rawParameterName)) {
        throw new ArgumentNullException(nameof(rawParameterName));
      }

      this.rawParameterName = rawParameterName;
      this.parameterIdentified = parameterIdentified;
      // The format string is not checked, so null or "" is accepted and HasFormatString then
      // reports false.
      this.rawFormatString = rawFormatString;
      // A null sequence throws here, after the earlier fields were assigned, so no object is
      // returned.
      this.formatStringValidationErrors = formatStringValidationErrors ?? throw new ArgumentNullException(nameof(formatStringValidationErrors));
      this.inputTypeValidated = inputTypeValidated;
      this.formatStringTypeValidated = formatStringTypeValidated;
    }
    catch (Exception exception) {
      // Failures are traced as a leave event with one value named "$exception", then the bare
      // throw rethrows the exception with its original stack trace.
      if (log.ShouldTrace(method, config, new[] { "$exception" }, new object[] { exception }))
        log.TraceLeave(method, config, watch, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
      throw;
    }
    // The normal leave event carries no values, because a constructor returns nothing.
    if (log.ShouldTrace(method, config, null, null))
      log.TraceLeave(method, config, watch, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
  }


  public string RawParameterName {
    get {
      const string method = "get_RawParameterName()";
      var config = new[] { Tuple.Create("traceLevel", "4") };
      long watch = 0;
      if (log.ShouldTrace(method, config, null, null)) {
        log.TraceEnter(method, config, null, null);
        watch = System.Diagnostics.Stopwatch.GetTimestamp();
      }
      string retval;
      try {
        retval = rawParameterName;
      }
      catch (Exception exception) {
        if (log.ShouldTrace(method, config, new[] { "$exception" }, new object[] { exception }))
          log.TraceLeave(method, config, watch, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
        throw;
      }
      // The return value is traced under a null name, which keeps it apart from named parameters.
      if (log.ShouldTrace(method, config, new string[] { null }, new object[] { retval }))
        log.TraceLeave(method, config, watch, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { null }, new object[] { retval });
      return retval;
    }
  }

  public bool ParameterIdentified {
    get {
      const string method = "get_ParameterIdentified()";
      var config = new[] { Tuple.Create("traceLevel", "4") };
      long watch = 0;
      if (log.ShouldTrace(method, config, null, null)) {
        log.TraceEnter(method, config, null, null);
        watch = System.Diagnostics.Stopwatch.GetTimestamp();
      }
      bool retval;
      try {
        retval = parameterIdentified;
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

  public string RawFormatString {
    get {
      const string method = "get_RawFormatString()";
      var config = new[] { Tuple.Create("traceLevel", "4") };
      long watch = 0;
      if (log.ShouldTrace(method, config, null, null)) {
        log.TraceEnter(method, config, null, null);
        watch = System.Diagnostics.Stopwatch.GetTimestamp();
      }
      string retval;
      try {
        retval = rawFormatString;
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

  public bool IsValidFormatString {
    get {
      const string method = "get_IsValidFormatString()";
      var config = new[] { Tuple.Create("traceLevel", "4") };
      long watch = 0;
      if (log.ShouldTrace(method, config, null, null)) {
        log.TraceEnter(method, config, null, null);
        watch = System.Diagnostics.Stopwatch.GetTimestamp();
      }
      bool retval;
      try {
        // Any stops at the first element, so a non-empty sequence gives false; the stored sequence
        // is queried again on every read.
        retval = !FormatStringValidationErrors.Any();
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

  public bool HasFormatString {
    get {
      const string method = "get_HasFormatString()";
      var config = new[] { Tuple.Create("traceLevel", "4") };
      long watch = 0;
      if (log.ShouldTrace(method, config, null, null)) {
        log.TraceEnter(method, config, null, null);
        watch = System.Diagnostics.Stopwatch.GetTimestamp();
      }
      bool retval;
      try {
        // Worked cases: null or "" gives false, but " " gives true, because IsNullOrEmpty does not
        // treat whitespace as empty.
        retval = !string.IsNullOrEmpty(RawFormatString);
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
  /// Returns the sequence reference stored by the constructor, which IsValidFormatString reads on
  /// every call.
  /// </summary>
  public IEnumerable<string> FormatStringValidationErrors {
    get {
      const string method = "get_FormatStringValidationErrors()";
      var config = new[] { Tuple.Create("traceLevel", "4") };
      long watch = 0;
      if (log.ShouldTrace(method, config, null, null)) {
        log.TraceEnter(method, config, null, null);
        watch = System.Diagnostics.Stopwatch.GetTimestamp();
      }
      IEnumerable<string> retval;
      try {
        retval = formatStringValidationErrors;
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

  public bool InputTypeValidated {
    get {
      const string method = "get_InputTypeValidated()";
      var config = new[] { Tuple.Create("traceLevel", "4") };
      long watch = 0;
      if (log.ShouldTrace(method, config, null, null)) {
        log.TraceEnter(method, config, null, null);
        watch = System.Diagnostics.Stopwatch.GetTimestamp();
      }
      bool retval;
      try {
        retval = inputTypeValidated;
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
  /// A null here means no verdict and does not by itself make HasErrors true.
  /// </summary>
  public bool?  FormatStringTypeValidated {
    get {
      const string method = "get_FormatStringTypeValidated()";
      var config = new[] { Tuple.Create("traceLevel", "4") };
      long watch = 0;
      if (log.ShouldTrace(method, config, null, null)) {
        log.TraceEnter(method, config, null, null);
        watch = System.Diagnostics.Stopwatch.GetTimestamp();
      }
      bool? retval;
      try {
        retval = formatStringTypeValidated;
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


  public bool HasErrors {
    get {
      const string method = "get_HasErrors()";
      var config = new[] { Tuple.Create("traceLevel", "4") };
      long watch = 0;
      if (log.ShouldTrace(method, config, null, null)) {
        log.TraceEnter(method, config, null, null);
        watch = System.Diagnostics.Stopwatch.GetTimestamp();
      }
      bool retval;
      try {
        // The || operators short-circuit from left to right, so once a check is true the later
        // getters, and their traces, do not run. Example: identified, no errors, input validated
        // and FormatStringTypeValidated null gives false; the same with false gives true.
        retval = !ParameterIdentified || !IsValidFormatString || !InputTypeValidated || FormatStringTypeValidated == false;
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
  /// There is one logger for all instances, created when the type is initialised, and every
  /// member's tracing goes through it.
  /// </summary>
  private static readonly LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(ParsedParameterInfo));
}
