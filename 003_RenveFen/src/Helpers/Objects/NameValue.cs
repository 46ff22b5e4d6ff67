/*
 * Holds a nullable name and a nullable value as a plain pair. Every property read, property write
 * and construction is wrapped in calls on one shared static trace logger. Each getter hands its
 * field read to WhenExited as a lambda and returns what WhenExited gives back. Each setter passes
 * the incoming value to WhenEntered before storing it.
 */
using RenveFen.Tracer.Serilog.Adapters;
using System;

namespace RenveFen.Helpers.Objects;

public class NameValue {
  private string? nameField;
  public string? Name {
    get {
      // The using scope is disposed only after the return expression, including WhenExited and its
      // lambda, has been evaluated, so the exit trace falls inside the entry scope.
      using (logger.TraceMethod ().WhenEntered ())
      return logger.TraceMethod ().WhenExited ( () => {
        try {
          var result = nameField;
          return result;
        }
        catch (Exception exception) {
          using (logger.TraceMethod ().WhenThrew (exception) ) {
            // Bare throw rethrows the same exception object with its original stack trace once the
            // failure has been traced.
            throw;
          }
        }
      });
    }
    set {
      using (logger.TraceMethod ().WhenEntered (value)) {
        try {
          nameField = value;
        }
        catch (Exception exception) {
          using (logger.TraceMethod ().WhenThrew (exception) ) {
            throw;
          }
        }
      }
    }
  }
  private string? valueField;
  public string? Value {
    get {
      using (logger.TraceMethod ().WhenEntered ())
      return logger.TraceMethod ().WhenExited ( () => {
        try {
          var result = valueField;
          return result;
        }
        catch (Exception exception) {
          using (logger.TraceMethod ().WhenThrew (exception) ) {
            throw;
          }
        }
      });
    }
    set {
      using (logger.TraceMethod ().WhenEntered (value)) {
        try {
          valueField = value;
        }
        catch (Exception exception) {
          using (logger.TraceMethod ().WhenThrew (exception) ) {
            throw;
          }
        }
      }
    }
  }
  public NameValue () {
    using (logger.TraceMethod ().WhenEntered ()) {
      try {
      }
      catch (Exception exception) {
        using (logger.TraceMethod ().WhenThrew (exception) ) {
          throw;
        }
      }
    }
  }
  #region  trace 
  /// <summary>
  /// Static, so one logger serves every instance. It is initialized before any constructor or
  /// property body of this type runs.
  /// </summary>
  static LoggerAdapter logger = LogManagerAdapter.GetLogger (typeof (NameValue));

  #endregion trace
}
