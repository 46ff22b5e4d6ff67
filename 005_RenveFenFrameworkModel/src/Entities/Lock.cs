/*
 * Defines a lock record that ties a calculation type and item ID to an instance ID, a lock time
 * and a list of screen references, with inherited audit and active fields. The constructor gives
 * each new lock its own GUID key, stamps the audit dates and marks it active. ToString summarises
 * the lock with the invariant culture inside enter and leave tracing. A formatting exception is
 * traced and then rethrown.
 */
namespace RenveFen.Framework.Model.Entities;

using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics;
using System.Globalization;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Tracer.Serilog.Adapters;

public class Lock : ModifiedFieldsWithActiveBaseObject
{
    /// <summary>
    /// Static logger shared by all Lock instances and used only by ToString.
    /// </summary>
    private static readonly LoggerAdapter LockTracer = LogManagerAdapter.GetLogger(typeof(Lock));

    /// <summary>
    /// The key is generated here rather than by the store, so a Lock has its ID before it is saved.
    /// </summary>
    public Lock()
    {
        LockID = Guid.NewGuid();
        DateCreated = DateTime.Now;
        DateModified = DateTime.Now;
        Active = true;
    }

    [Key]
    [Column(Order = 1)]
    [Required]
    [Display(Name = "Lock ID")]
    public Guid LockID { get; set; }

    [MaxLength(50)]
    [StringLength(50)]
    [Required(AllowEmptyStrings = true)]
    [Display(Name = "Calculation type")]
    public string CalculationType { get; set; }

    /// <summary>
    /// ItemID is a long, unlike the int keys elsewhere in this model.
    /// </summary>
    [Required]
    [Display(Name = "Item ID")]
    public long ItemID { get; set; }

    [Required]
    [Display(Name = "Instance ID")]
    public Guid InstanceID { get; set; }

    [Required]
    [Display(Name = "Lock time")]
    public DateTime LockTime { get; set; }

    /// <summary>
    /// Screen references are held as one string of at most 3000 characters.
    /// </summary>
    [MaxLength(3000)]
    [StringLength(3000)]
    [Required(AllowEmptyStrings = true)]
    [Display(Name = "Screen references")]
    public string ScreenReferences { get; set; }

    public override string ToString()
    {
        var traceOptions = new[] { Tuple.Create("traceLevel", "1") };
        // Stays 0 when enter tracing is skipped, and the leave trace then reports a start of 0.
        long startTimestamp = 0;
        if (LockTracer.ShouldTrace("ToString()", traceOptions, null, null))
        {
            LockTracer.TraceEnter("ToString()", traceOptions, null, null);
            startTimestamp = Stopwatch.GetTimestamp();
        }

        string result;
        try
        {
            // The GUID is upper-cased, and LockTime follows the invariant culture's general format
            // of month/day/year and 24-hour time, giving for example "0A1B...-..., Type: \"X\",
            // LockedOn: <date time>, Screens: <refs>".
            result = string.Format(CultureInfo.InvariantCulture, "{0}, Type: \"{1}\", LockedOn: {2}, Screens: {3}",
                InstanceID.ToString().ToUpperInvariant(), CalculationType, LockTime, ScreenReferences);
        }
        catch (Exception exception)
        {
            // The exception goes to the tracer under the name "$exception" before the bare throw
            // rethrows it with its stack intact.
            var exceptionNames = new[] { "$exception" };
            var exceptionValues = new object[] { exception };
            traceOptions = new[] { Tuple.Create("traceLevel", "1") };
            if (LockTracer.ShouldTrace("ToString()", traceOptions, exceptionNames, exceptionValues))
            {
                LockTracer.TraceLeave("ToString()", traceOptions, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
            }
            throw;
        }

        // A null name marks this value as the return value for the leave trace.
        var returnNames = new string[] { null };
        var returnValues = new object[] { result };
        traceOptions = new[] { Tuple.Create("traceLevel", "1") };
        if (LockTracer.ShouldTrace("ToString()", traceOptions, returnNames, returnValues))
        {
            LockTracer.TraceLeave("ToString()", traceOptions, startTimestamp, Stopwatch.GetTimestamp(), returnNames, returnValues);
        }
        return result;
    }
}
