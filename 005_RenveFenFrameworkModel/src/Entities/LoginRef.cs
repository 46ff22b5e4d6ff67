/*
 * Defines a login reference that records which user, instance, session and machine a login belongs
 * to and when it was last active, with inherited audit and active fields. The constructor creates
 * a new GUID key, sets the session and machine strings to empty, stamps the audit dates and marks
 * the record active. ToString reports the instance and last active time inside enter and leave
 * tracing. A formatting exception is traced and rethrown.
 */
namespace RenveFen.Framework.Model.Entities;

using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics;
using System.Globalization;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Tracer.Serilog.Adapters;

public class LoginRef : ModifiedFieldsWithActiveBaseObject
{
    /// <summary>
    /// Static logger shared by all LoginRef instances and used only by ToString.
    /// </summary>
    private static readonly LoggerAdapter LoginRefTracer = LogManagerAdapter.GetLogger(typeof(LoginRef));

    /// <summary>
    /// SessionID and MachineName start empty rather than null, so they pass
    /// Required(AllowEmptyStrings = true) before being set. LastActiveTime is not set and stays at
    /// DateTime's default value.
    /// </summary>
    public LoginRef()
    {
        LoginRefID = Guid.NewGuid();
        SessionID = "";
        MachineName = "";
        DateCreated = DateTime.Now;
        DateModified = DateTime.Now;
        Active = true;
    }

    [Key]
    [Column(Order = 1)]
    [Required]
    [Display(Name = "Login ref ID")]
    public Guid LoginRefID { get; set; }

    [Required]
    [Display(Name = "User ID")]
    public int UserID { get; set; }

    [Required]
    [Display(Name = "Instance ID")]
    public Guid InstanceID { get; set; }

    [MaxLength(200)]
    [StringLength(200)]
    [Required(AllowEmptyStrings = true)]
    [Display(Name = "Session ID")]
    public string SessionID { get; set; }

    [MaxLength(200)]
    [StringLength(200)]
    [Required(AllowEmptyStrings = true)]
    [Display(Name = "Machine name")]
    public string MachineName { get; set; }

    /// <summary>
    /// Required on a non-nullable DateTime never fails, because the default value is not null.
    /// </summary>
    [Required]
    [Display(Name = "Last active time")]
    public DateTime LastActiveTime { get; set; }

    /// <summary>
    /// Navigation reference of type User, carried alongside the UserID value.
    /// </summary>
    public User User_UserID { get; set; }

    public override string ToString()
    {
        var traceOptions = new[] { Tuple.Create("traceLevel", "1") };
        // Left at 0 when enter tracing does not run.
        long startTimestamp = 0;
        if (LoginRefTracer.ShouldTrace("ToString()", traceOptions, null, null))
        {
            LoginRefTracer.TraceEnter("ToString()", traceOptions, null, null);
            startTimestamp = Stopwatch.GetTimestamp();
        }

        string result;
        try
        {
            // The instance GUID is upper-cased and LastActiveTime uses the invariant general
            // format. A new object still reports DateTime.MinValue, shown as 01/01/0001 00:00:00.
            result = string.Format(CultureInfo.InvariantCulture, "{0}, LastActive: {1}", InstanceID.ToString().ToUpperInvariant(), LastActiveTime);
        }
        catch (Exception exception)
        {
            // The exception is recorded as "$exception" and then rethrown unchanged.
            var exceptionNames = new[] { "$exception" };
            var exceptionValues = new object[] { exception };
            traceOptions = new[] { Tuple.Create("traceLevel", "1") };
            if (LoginRefTracer.ShouldTrace("ToString()", traceOptions, exceptionNames, exceptionValues))
            {
                LoginRefTracer.TraceLeave("ToString()", traceOptions, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
            }
            throw;
        }

        // A null name tags the value as the method's return value.
        var returnNames = new string[] { null };
        var returnValues = new object[] { result };
        traceOptions = new[] { Tuple.Create("traceLevel", "1") };
        if (LoginRefTracer.ShouldTrace("ToString()", traceOptions, returnNames, returnValues))
        {
            LoginRefTracer.TraceLeave("ToString()", traceOptions, startTimestamp, Stopwatch.GetTimestamp(), returnNames, returnValues);
        }
        return result;
    }

}
