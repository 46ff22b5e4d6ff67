/*
 * Orders syntax highlight tokens by their Start position, for any code that needs an
 * IComparer<SyntaxHighlightToken>, such as sorting a token list. Both the comparison and the
 * constructor are wrapped in tracing through the static logger.
 */
namespace RenveFen.Helpers.Integration;

using System;
using System.Collections.Generic;

using DevExpress.XtraRichEdit.API.Native;

using Tracer.Serilog;
using Tracer.Serilog.Adapters;

public class SyntaxHighlightTokenComparer : IComparer<SyntaxHighlightToken> {
  public int Compare(SyntaxHighlightToken x, SyntaxHighlightToken y) {
    const string method = "Compare(SyntaxHighlightToken, SyntaxHighlightToken)";
    var paramNames = new[] { "x", "y" };
    var @params = new object[] { x, y };
    var config = new[] { Tuple.Create("traceLevel", "4") };
    long watch = 0;
    if (log.ShouldTrace(method, config, paramNames, @params)) {
      log.TraceEnter(method, config, paramNames, @params);
      watch = System.Diagnostics.Stopwatch.GetTimestamp();
    }
    int retval;
    try {
      // The sign of the difference gives the order. With x.Start 10 and y.Start 4 the result is 6,
      // so x sorts after y. Equal starts give 0, and how those ties are placed is left to the
      // caller's sort.
      retval = x.Start - y.Start;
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

  /// <summary>
  /// The comparer keeps no state, so this body does nothing but trace.
  /// </summary>
  public SyntaxHighlightTokenComparer() {
    const string method = ".ctor()";
    var config = new[] { Tuple.Create("traceLevel", "4") };
    long watch = 0;
    if (log.ShouldTrace(method, config, null, null)) {
      log.TraceEnter(method, config, null, null);
      watch = System.Diagnostics.Stopwatch.GetTimestamp();
    }
    if (log.ShouldTrace(method, config, null, null))
      log.TraceLeave(method, config, watch, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
  }

  private static readonly LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(SyntaxHighlightTokenComparer));
}
