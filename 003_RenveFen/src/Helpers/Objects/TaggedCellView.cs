/*
 * A SourceGrid cell view that adds an untyped Tag slot, so that any object can be attached to a
 * view. Its getter, setter and both constructors are traced through one shared static logger.
 */
using SourceGrid.Cells.Views;
using RenveFen.Tracer.Serilog.Adapters;
using System;

namespace RenveFen.Helpers.Objects;

public class TaggedCellView : Cell {
  /// <summary>
  /// Holds whatever the caller stores. Nothing shown here reads it, and it stays null until it is
  /// set.
  /// </summary>
  private object? tag;
  public object? Tag {
    get {
      using (logger.TraceMethod ().WhenEntered ())
      return logger.TraceMethod ().WhenExited ( () => {
        try {
          var result = tag;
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
      // The incoming value is passed to the entry trace before it is stored.
      using (logger.TraceMethod ().WhenEntered (value)) {
        try {
          tag = value;
        }
        catch (Exception exception) {
          using (logger.TraceMethod ().WhenThrew (exception) ) {
            throw;
          }
        }
      }
    }
  }
  public TaggedCellView () {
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
  /// <summary>
  /// Passes the source to the base Cell constructor. The tag field is not set here, so the new
  /// view's Tag starts null whatever the source holds.
  /// </summary>
  public TaggedCellView (Cell p_Source) : base(p_Source) {
    using (logger.TraceMethod ().WhenEntered (p_Source)) {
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
  /// One static logger serves every TaggedCellView instance.
  /// </summary>
  static LoggerAdapter logger = LogManagerAdapter.GetLogger (typeof (TaggedCellView));

  #endregion trace
}
