/*
 * Collects string values under string keys that stay sorted by key. An instance is seeded either
 * with a sender entry or with a copy of an existing dictionary, and it is rendered as a single
 * line. Add(key) stamps a key with the current local time. ToString walks the entries in key
 * order, so output order never follows insertion order. Calls are traced through one shared static
 * logger.
 */
using System.Collections.Generic;
using System.Text;
using System;
using RenveFen.Tracer.Serilog.Adapters;


namespace RenveFen.Helpers.Objects;

public class RefreshData : SortedDictionary<string, string> {
  public RefreshData (string sender) {
    using (logger.TraceMethod ().WhenEntered (sender)) {
      try {
        // The inherited Add throws if the key is already present, so a later Add("SENDER") on this
        // instance fails.
        Add ("SENDER", sender);
      }
      catch (Exception exception) {
        using (logger.TraceMethod ().WhenThrew (exception) ) {
          throw;
        }
      }
    }
  }
  /// <summary>
  /// The base constructor copies the entries before this body runs. A null argument therefore fails
  /// before the entry trace is written.
  /// </summary>
  public RefreshData (Dictionary<string, string> data) : base (data) {
    using (logger.TraceMethod ().WhenEntered (data)) {
      try {
      }
      catch (Exception exception) {
        using (logger.TraceMethod ().WhenThrew (exception) ) {
          throw;
        }
      }
    }
  }

  public void Add (string key) {
    using (logger.TraceMethod ().WhenEntered (key)) {
      try {
        // The value is local time formatted per the current culture: year, abbreviated month name,
        // day, 24-hour time, and the first letter of the AM/PM designator. A key already present
        // throws.
        Add (key, DateTime.Now.ToString ("yyyy MMM d H:mm:ss t"));
      }
      catch (Exception exception) {
        using (logger.TraceMethod ().WhenThrew (exception) ) {
          throw;
        }
      }
    }
  }

  public
  override string ToString () {
    using (logger.TraceMethod ().WhenEntered ())
    return logger.TraceMethod ().WhenExited ( () => {
      try {
        var result = new StringBuilder ();
        // Used to put the separator before every entry except the first.
        bool first = true;
        foreach (var kvp in this) {
          if (!first) {
            result.AppendFormat (" | ");
          }
          else {
            first = false;
          }
          // For entries A:1 and SENDER:x this produces "A:1 | SENDER:x". An empty collection
          // produces an empty string.
          result.AppendFormat ("{0}:{1}", kvp.Key, kvp.Value);
        }
        string resultString = result.ToString ();
        return resultString;
      }
      catch (Exception exception) {
        using (logger.TraceMethod ().WhenThrew (exception) )
        throw;
      }
    });
  }

  #region  trace 
  static LoggerAdapter logger = LogManagerAdapter.GetLogger (typeof (RefreshData));

  #endregion trace
}
