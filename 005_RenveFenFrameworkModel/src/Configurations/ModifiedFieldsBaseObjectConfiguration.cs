/*
 * Abstract base configuration for entities derived from ModifiedFieldsBaseObject. It maps the
 * shared audit columns: required creator and modifier user ids, each tied to a required user
 * relation with no cascade, and datetime2 creation and modification timestamps that get GETDATE()
 * as a SQL default. The constructor is wrapped in tracing. If the logger allows it, the
 * constructor traces entry and records a start timestamp. On success it traces the exit with
 * timing. On an exception it traces the exit together with the exception and rethrows it. Base
 * constructors run before derived ones, so these audit mappings are in place before a subclass
 * adds its own.
 */
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model.Configurations
{
  public abstract class ModifiedFieldsBaseObjectConfiguration<T> : EntityTypeConfiguration<T>
        where T : ModifiedFieldsBaseObject
  {
    /// <summary>
    /// A static field in a generic class exists once per closed type. Each T therefore has its own
    /// logger, created when that closed type is initialized.
    /// </summary>
    private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(ModifiedFieldsBaseObjectConfiguration<T>));

    protected ModifiedFieldsBaseObjectConfiguration()
    {
      // The same argument pair, "traceLevel" with "2", is passed to every ShouldTrace, TraceEnter
      // and TraceLeave call in this constructor.
      var traceArguments = new[] { new System.Tuple<string, string>("traceLevel", "2") };
      // The start timestamp stays 0 when entry tracing is skipped. A later leave trace that
      // ShouldTrace does allow would then receive 0 as its start.
      long traceStartTimestamp = default;
      if (log.ShouldTrace(".ctor()", traceArguments, null, null))
      {
        log.TraceEnter(".ctor()", traceArguments, null, null);
        traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
      }
      try
      {
        Property(x => x.CreatedByUserID)
            .HasColumnName("CreatedByUserID")
            .HasColumnType("int")
            .IsRequired();
        Property(x => x.DateCreated)
            .HasColumnName("DateCreated")
            .HasColumnType("datetime2")
            .IsRequired()
            .HasDefaultSqlValue("GETDATE()");
        Property(x => x.ModifiedByUserID)
            .HasColumnName("ModifiedByUserID")
            .HasColumnType("int")
            .IsRequired();
        Property(x => x.DateModified)
            .HasColumnName("DateModified")
            .HasColumnType("datetime2")
            .IsRequired()
            .HasDefaultSqlValue("GETDATE()");

        // WithMany() without a navigation gives users no collection back to these rows. With
        // cascade off, deleting a user referenced as creator or modifier fails instead of removing
        // the audited rows.
        HasRequired(a => a.CreatedByUser)
            .WithMany()
            .HasForeignKey(c => c.CreatedByUserID)
            .WillCascadeOnDelete(false);
        HasRequired(a => a.ModifiedByUser)
            .WithMany()
            .HasForeignKey(c => c.ModifiedByUserID)
            .WillCascadeOnDelete(false);
      }
      catch (System.Exception ex)
      {
        // The "$exception" name is paired with ex, so ShouldTrace and TraceLeave see the failure.
        var exceptionNames = new[] { "$exception" };
        var exceptionValues = new object[] { ex };
        if (log.ShouldTrace(".ctor()", traceArguments, exceptionNames, exceptionValues))
        {
          log.TraceLeave(".ctor()", traceArguments, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
        }
        // throw; rethrows ex with its original stack trace, so the mapping failure still reaches
        // the caller and the success-path leave trace below is skipped.
        throw;
      }
      if (log.ShouldTrace(".ctor()", traceArguments, null, null))
      {
        log.TraceLeave(".ctor()", traceArguments, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
      }
    }
  }
}
