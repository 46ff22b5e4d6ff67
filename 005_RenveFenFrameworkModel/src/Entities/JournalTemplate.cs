/*
 * Defines a journal template entity with a code, a description and two display texts, plus the
 * audit and active fields it inherits from ModifiedFieldsWithActiveBaseObject. The constructor
 * stamps both audit dates with local time and marks the record active. ToString formats the
 * description and both display texts with the invariant culture and wraps that in enter and leave
 * tracing through one static logger. If formatting throws, the exception is traced and then
 * rethrown.
 */
namespace RenveFen.Framework.Model.Entities;

using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics;
using System.Globalization;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Tracer.Serilog.Adapters;

public class JournalTemplate : ModifiedFieldsWithActiveBaseObject, IModifiedFieldsObject
{
    /// <summary>
    /// One logger shared by every JournalTemplate instance; only ToString uses it.
    /// </summary>
    private static readonly LoggerAdapter JournalTemplateTracer = LogManagerAdapter.GetLogger(typeof(JournalTemplate));

    /// <summary>
    /// DateTime.Now is read twice, so DateCreated and DateModified can differ by a few ticks on a
    /// new object.
    /// </summary>
    public JournalTemplate()
    {
        DateCreated = DateTime.Now;
        DateModified = DateTime.Now;
        Active = true;
    }

    /// <summary>
    /// Primary key placed first in column order; the constructor leaves it 0.
    /// </summary>
    [Key]
    [Column(Order = 1)]
    [Required]
    [Display(Name = "Journal template ID")]
    public int JournalTemplateID { get; set; }

    [MaxLength(50)]
    [StringLength(50)]
    [Required(AllowEmptyStrings = true)]
    [Display(Name = "Code")]
    public string Code { get; set; }

    [MaxLength(300)]
    [StringLength(300)]
    [Required(AllowEmptyStrings = true)]
    [Display(Name = "Description")]
    public string Description { get; set; }

    [MaxLength(300)]
    [StringLength(300)]
    [Required(AllowEmptyStrings = true)]
    [Display(Name = "Drd isplay text")]
    public string DRDisplayText { get; set; }

    [MaxLength(300)]
    [StringLength(300)]
    [Required(AllowEmptyStrings = true)]
    [Display(Name = "Crd isplay text")]
    public string CRDisplayText { get; set; }

    public override string ToString()
    {
        // startTimestamp stays 0 unless enter tracing runs, so a leave trace without a matching
        // enter trace reports a start of 0.
        var traceOptions = new[] { Tuple.Create("traceLevel", "1") };
        long startTimestamp = 0;
        if (JournalTemplateTracer.ShouldTrace("ToString()", traceOptions, null, null))
        {
            JournalTemplateTracer.TraceEnter("ToString()", traceOptions, null, null);
            startTimestamp = Stopwatch.GetTimestamp();
        }

        string result;
        try
        {
            // Example: Description "Rent", DRDisplayText "Pay", CRDisplayText "Bank" gives "Rent",
            // DR: "Pay", CR: "Bank" with each value quoted; a null property formats as an empty
            // string between its quotes.
            result = string.Format(CultureInfo.InvariantCulture, "\"{0}\", DR: \"{1}\", CR: \"{2}\"", Description, DRDisplayText, CRDisplayText);
        }
        catch (Exception exception)
        {
            // The exception is passed as the named value "$exception" so the leave trace records
            // it; the bare throw keeps the original stack trace.
            var exceptionNames = new[] { "$exception" };
            var exceptionValues = new object[] { exception };
            traceOptions = new[] { Tuple.Create("traceLevel", "1") };
            if (JournalTemplateTracer.ShouldTrace("ToString()", traceOptions, exceptionNames, exceptionValues))
            {
                JournalTemplateTracer.TraceLeave("ToString()", traceOptions, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
            }
            throw;
        }

        // A null name marks the single value as the method's return value in the leave trace.
        var returnNames = new string[] { null };
        var returnValues = new object[] { result };
        traceOptions = new[] { Tuple.Create("traceLevel", "1") };
        if (JournalTemplateTracer.ShouldTrace("ToString()", traceOptions, returnNames, returnValues))
        {
            JournalTemplateTracer.TraceLeave("ToString()", traceOptions, startTimestamp, Stopwatch.GetTimestamp(), returnNames, returnValues);
        }
        return result;
    }

}
