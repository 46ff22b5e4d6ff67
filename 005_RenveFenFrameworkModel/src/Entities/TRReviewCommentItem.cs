/*
 * An entity for one ordered comment line under a review comment, linked to its parent by
 * TRReviewCommentID, with defaults set in the constructor. ToString formats the item as its
 * sequence followed by the quoted comment, using invariant culture. It wraps that work in enter
 * and leave traces through a static logger, and the leave trace records either the result or the
 * thrown exception before it is rethrown.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics;
using System.Globalization;
using RenveFen.Tracer.Serilog.Adapters;
namespace RenveFen.Framework.Model.Entities
{
  /// <summary>
  ///     TR Review Comment Item
  /// </summary>
  public class TRReviewCommentItem : ModifiedFieldsWithActiveBaseObject
  {
    /// <summary>
    /// A static logger shared by every instance; both ToString and TraceLeaveToString query it.
    /// </summary>
    private static LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(TRReviewCommentItem));

    /// <summary>
    ///     Constructor
    /// </summary>
    public TRReviewCommentItem()
    {
      // Primitive Constructors
      Sequence = 0;
      // Each line calls DateTime.Now separately, so DateCreated and DateModified can differ by a
      // few ticks.
      DateCreated = DateTime.Now;
      DateModified = DateTime.Now;
      Active = true;
    }

    /// <summary>
    ///     TR Review Comment Item ID
    /// </summary>
    [Key]
    [Column(Order = 1)]
    [Required]
    [Display(Name = "Trr eview comment item ID")]
    public long TRReviewCommentItemID { get; set; }

    /// <summary>
    ///     TR Review Comment ID
    /// </summary>
    [Required]
    [Display(Name = "Trr eview comment ID")]
    public int TRReviewCommentID { get; set; }

    /// <summary>
    ///     Sequence
    /// </summary>
    [Required]
    [Display(Name = "Sequence")]
    public int Sequence { get; set; }

    /// <summary>
    ///     Comment
    /// </summary>
    [Required(AllowEmptyStrings = true)]
    [Display(Name = "Comment")]
    public string Comment { get; set; }

    /// <summary>
    ///     TR Review Comment
    /// </summary>
    public TRReviewComment TRReviewComment { get; set; }

    /// <summary>
    ///     Returns a string representation of this object.
    /// </summary>
    public override string ToString()
    {
      var traceSettings = new[] { Tuple.Create("traceLevel", "1") };
      // This stays 0 when the enter trace is skipped.
      long startTimestamp = 0;
      if (Log.ShouldTrace("ToString()", traceSettings, null, null))
      {
        Log.TraceEnter("ToString()", traceSettings, null, null);
        startTimestamp = Stopwatch.GetTimestamp();
      }

      string trace;
      try
      {
        // For example, Sequence 3 with Comment "Check" gives 3:"Check", and a null Comment gives
        // 3:"".
        trace = string.Format(CultureInfo.InvariantCulture, "{0}:\"{1}\"",
          Sequence,
          Comment);
      }
      catch (Exception ex)
      {
        TraceLeaveToString(startTimestamp, "$exception", ex);
        // A bare throw rethrows the exception and keeps its original stack trace.
        throw;
      }

      TraceLeaveToString(startTimestamp, null, trace);
      return trace;
    }

    /// <summary>
    /// Sends one name/value pair: a null name with the formatted string, or "$exception" with the
    /// exception.
    /// </summary>
    private static void TraceLeaveToString(long startTimestamp, string name, object value)
    {
      var traceSettings = new[] { Tuple.Create("traceLevel", "1") };
      var names = new[] { name };
      var values = new[] { value };
      if (Log.ShouldTrace("ToString()", traceSettings, names, values))
      {
        Log.TraceLeave("ToString()", traceSettings, startTimestamp, Stopwatch.GetTimestamp(), names, values);
      }
    }
  }
}
