using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Audit.Core;
using Audit.EntityFramework;
using FASTER.core;
using LazyCache;
using Microsoft.Extensions.Caching.Memory;
using MoreLinq;
using Polly;
using Polly.CircuitBreaker;
using RenveFen.Data.DTO;
using RenveFen.Utilities;
using Serilog;
using Audit.EntityFramework.ConfigurationApi;
using System.Collections.Concurrent;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model.Infrastructure
{
    /// <summary>
    /// Implements IDisposable because it owns the log device, the log and the cancellation source
    /// that stops both background loops.
    /// </summary>
    public class AuditLogFasterStoreProvider : AuditDataProvider, IDisposable
    {

        /// <summary>
        /// Column names stripped from each entry's Changes list before it is stored; an update
        /// whose changes all fall in this list is not stored at all. Matching uses List.Contains
        /// with default string equality, so it is case-sensitive.
        /// </summary>
        private static readonly IReadOnlyList<string> _auditExcludePropertyNames = new List<string>()
        {
            "DateModified",
            "DateCreated",
            "CreatedBy",
            "ModifiedBy",
            "ModifiedByUserID",
            "FCCalculationValue"
        };

        /// <summary>
        /// Disk device under the queue directory that backs _fasterLog; created in the constructor
        /// and disposed after the log.
        /// </summary>
        private readonly IDevice _logDevice;

        /// <summary>
        /// Shared by the writer threads that enqueue, the committer that commits and the consumer
        /// that scans, completes and truncates.
        /// </summary>
        private readonly FasterLog _fasterLog;

        /// <summary>
        /// Holds descriptions and editability flags keyed by table and first primary-key value
        /// across events, so repeated changes to one row query the database once per expiry window.
        /// </summary>
        private readonly IAppCache _cacheService;

        private readonly string _connectionString;
        /// <summary>
        /// Cancelled only by Dispose; its token stops the committer's delay and commit and the
        /// consumer's enumeration.
        /// </summary>
        private readonly CancellationTokenSource _cts;

        /// <summary>
        /// Breaker around InsertEvent's work: after 50 consecutive exceptions thrown through
        /// Execute it opens for one minute. The break handler logs to Serilog, writes an error to
        /// the Windows event log and throws ApplicationException, which InsertEvent traces and
        /// rethrows to its caller; the reset handler does nothing.
        /// </summary>
        private readonly Policy _writerfailurepolicy = Policy
            .Handle<Exception>()
            .CircuitBreaker(50, TimeSpan.FromMinutes(1),
                (ex, ts) =>
                {
                    Serilog.Log.Error(ex,
                        "Continually failing to insert audit events to queue. RenveFen Service shutting down...");
                    EventLog.WriteEntry(Global.ServiceEventViewerSource,
                        "RenveFen service cannot write to audit log queue.  The service was shut down. " + ex.Message +
                        Environment.NewLine + "StackTrace:" + Environment.NewLine + ex.StackTrace, EventLogEntryType.Error, 121, 32767);
                    throw new ApplicationException(
                        "Application forced to shut down due to audit log failures.  Please see application logs.");
                }, () => { });

        /// <summary>
        /// Same breaker shape around each commit cycle; the committer's catch filter lets
        /// ApplicationException and BrokenCircuitException through, so a break ends the committer
        /// thread.
        /// </summary>
        private readonly AsyncPolicy _committerfailurepolicy = Policy
            .Handle<Exception>()
            .CircuitBreakerAsync(50, TimeSpan.FromMinutes(1),
                (ex, ts) =>
                {
                    Serilog.Log.Error(ex,
                        "Continually failing to commit audit log queue. RenveFen Service shutting down...");
                    EventLog.WriteEntry(Global.ServiceEventViewerSource,
                        "RenveFen service cannot write to audit log queue.  The service was shut down. " + ex.Message +
                        Environment.NewLine + "StackTrace:" + Environment.NewLine + ex.StackTrace, EventLogEntryType.Error, 121, 32767);
                    throw new ApplicationException(
                        "Application forced to shut down due to audit log failures.  Please see application logs.");
                }, () => { });

        /// <summary>
        /// Same breaker shape around processing one queue entry; a break ends the consumer thread
        /// the same way, and the entry being processed and those after it are then neither
        /// completed nor truncated.
        /// </summary>
        private readonly AsyncPolicy _consumerfailurepolicy = Policy
            .Handle<Exception>()
            .CircuitBreakerAsync(50, TimeSpan.FromMinutes(1),
                (ex, ts) =>
                {
                    Serilog.Log.Error(ex,
                        "Continually failing to process events from the audit log queue. RenveFen Service shutting down...");
                    EventLog.WriteEntry(Global.ServiceEventViewerSource,
                        "RenveFen service cannot process events from the audit log queue.  The service was shut down. " + ex.Message +
                        Environment.NewLine + "StackTrace:" + Environment.NewLine + ex.StackTrace, EventLogEntryType.Error, 121, 32767);
                    throw new ApplicationException(
                        "Application forced to shut down due to audit log failures.  Please see application logs.");
                }, () => { });

        /// <summary>
        /// Wait between commits; entries enqueued during it are in the log but uncommitted, and the
        /// consumer's scanUncommitted flag lets it read them before the commit.
        /// </summary>
        private const int COMMIT_PERIOD_MS = 2000;

        /// <summary>
        /// Ends with WHERE so ProcessAuditNetEvent can append a primary-key predicate, and
        /// tbl_TARGETTABLE becomes tbl_ plus the entity type name. ISNULL takes the item's
        /// AllowEdit and falls back to the group's when the item value is NULL or no item row
        /// joins.
        /// </summary>
        private const string ALLOW_EDIT_QUERY = @"SELECT ISNULL(tbl_CalculationItem.AllowEdit, tbl_CalculationGroup.AllowEdit) as AllowEdit
FROM tbl_TARGETTABLE
INNER JOIN tbl_CalculationGroup ON tbl_TARGETTABLE.CalculationGroupID = tbl_CalculationGroup.CalculationGroupID
LEFT OUTER JOIN tbl_CalculationItem ON tbl_TARGETTABLE.CalculationItemID = tbl_CalculationItem.CalculationItemID
WHERE ";

        public AuditLogFasterStoreProvider(IAppCache cacheService, string connectionString)
        {
            // Picks the first configured File sink; the directory of its Path setting is where the
            // queue lives.
            SerilogSinkConfiguration mssqlconfig = SerilogUtilities.ConfiguredSinks.FirstOrDefault(x => x.Sink == SerilogSink.File);

            // Example: a file sink path of logs\service.txt places the queue files under
            // logs\AuditLogQueue. A File sink with a Path property must be configured before
            // construction or this line fails.
            _logDevice = Devices.CreateLogDevice(Path.Combine(Path.GetDirectoryName(mssqlconfig.AdditionalProperties["Path"].ToString()), "AuditLogQueue"));
            // AutoRefreshSafeTailAddress keeps the safe tail moving as entries are enqueued, which
            // the consumer's uncommitted scan relies on to see new entries without an explicit
            // refresh.
            _fasterLog = new FasterLog(new FasterLogSettings { LogDevice = _logDevice, AutoRefreshSafeTailAddress = true });

            // Set before the threads below start, since both read _cts.Token and the lambdas run
            // against these fields.
            _cts = new CancellationTokenSource();
            _cacheService = cacheService;
            _connectionString = connectionString;

            // The committer and consumer get dedicated threads, each blocking on its loop. An
            // exception that ends either loop is rethrown on that thread.
            new Thread(() =>
            {
                CommitterAsync(_fasterLog, _cts.Token).GetAwaiter().GetResult();
            }).Start();

            new Thread(() =>
            {
                // scanUncommitted is true so entries are processed as soon as they are enqueued
                // rather than after the committer's next two-second commit.
                ConsumerAsync(_fasterLog, scanUncommitted: true, _cts.Token).GetAwaiter().GetResult();
            }).Start();

        }

        /// <summary>
        /// Static trace loggers, one per method and all for this type; every method follows the
        /// same pattern of TraceEnter on entry and TraceLeave on each exit, passing the exception
        /// when one escapes.
        /// </summary>
        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(AuditLogFasterStoreProvider));

        public override object InsertEvent(AuditEvent auditEvent)
        {
            LoggerAdapter loggerAdapter = AuditLogFasterStoreProvider._logger;
            string[] strArray = new string[1] { "auditEvent" };
            Object[] objArray = new Object[1] { auditEvent };
            Tuple<string, string>[] tupleArray = new Tuple<string, string>[1]
            {
                Tuple.Create<string, string>("traceLevel", "1")
            };
            // Stays 0 unless ShouldTrace allowed tracing on entry, in which case it holds the
            // Stopwatch tick count used to time the call.
            long startTimestamp = 0;
            if (loggerAdapter.ShouldTrace("InsertEvent(AuditEvent)", tupleArray, strArray, objArray))
            {
                loggerAdapter.TraceEnter("InsertEvent(AuditEvent)", tupleArray, strArray, objArray);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            object obj;
            try
            {
                // Execute<object> returns the lambda's value: the new event id, or null when
                // stamping the event or starting the writer thread failed.
                obj = _writerfailurepolicy.Execute<object>(() =>
                {
                    try
                    {
                        // Assign an eventID
                        var eventId = System.Guid.NewGuid();
                        // Add throws when the event already carries EventId, for example if the
                        // same AuditEvent object is inserted twice; the catch below then logs the
                        // error and null is returned.
                        auditEvent.CustomFields.Add("EventId", eventId);
                        // Convert.ToInt32 turns a missing logical call context value (null) into
                        // 0, so events raised with no UserId in context are stored with user 0.
                        auditEvent.CustomFields.Add("UserId", Convert.ToInt32(CallContext.LogicalGetData("UserId")));

                        // Capture the entity type, for easier report and searching
                        if (auditEvent is AuditEventEntityFramework ef)
                        {
                            foreach (var eventEntry in ef.EntityFrameworkEvent.Entries)
                            {
                                // Stored in CustomFields so it survives the JSON round trip;
                                // ProcessAuditNetEvent reads it for the AuditLogMap lookup, the
                                // editability query's table name and the EntityType column.
                                eventEntry.CustomFields["EntityType"] = eventEntry.GetEntry().Entity.GetType().Name;
                            }
                        }

                        // The enqueue runs on its own named thread and the id is returned without
                        // waiting for it, so an enqueue failure shows up only in the error log
                        // written by WriteLogEntryAsync, not in this method's result.
                        new Thread(async () =>
                        {
                            await WriteLogEntryAsync(auditEvent);
                        }) { Name = "FasterLogWriter" }.Start();
                        return eventId;
                    }
                    catch (Exception ex)
                    {
                        // Errors from the steps above are logged with the event and turned into a
                        // null return rather than an exception.
                        Log.Error(ex, "Failed to insert audit event to the processing queue.", auditEvent);
                    }

                    return null;
                });
            }
            catch (Exception ex)
            {
                // Reached by exceptions raised by the breaker itself, such as the break handler's
                // ApplicationException or BrokenCircuitException while the circuit is open; they
                // are traced and rethrown to the audit caller.
                string[] exceptionNames = new string[1] { "$exception" };
                Object[] exceptionValues = new Object[1] { ex };
                if (loggerAdapter.ShouldTrace("InsertEvent(AuditEvent)", tupleArray, exceptionNames, exceptionValues))
                {
                    loggerAdapter.TraceLeave("InsertEvent(AuditEvent)", tupleArray, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(),
                        exceptionNames, exceptionValues);
                }
                throw;
            }
            string[] returnNames = new string[1];
            Object[] returnValues = new Object[1] { obj };
            if (loggerAdapter.ShouldTrace("InsertEvent(AuditEvent)", tupleArray, returnNames, returnValues))
            {
                loggerAdapter.TraceLeave("InsertEvent(AuditEvent)", tupleArray, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(),
                    returnNames, returnValues);
            }
            return (object)obj;
        }

        private static LoggerAdapter _committerLogger = LogManagerAdapter.GetLogger(typeof(AuditLogFasterStoreProvider));

        private async Task CommitterAsync(FasterLog log, CancellationToken cancellationToken)
        {
            LoggerAdapter loggerAdapter = AuditLogFasterStoreProvider._committerLogger;
            string[] strArray = new string[2] { "log", "cancellationToken" };
            Object[] objArray = new Object[2] { log, cancellationToken };
            long startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            Tuple<string, string>[] tupleArray = new Tuple<string, string>[1]
            {
                Tuple.Create<string, string>("traceLevel", "2")
            };
            // Methods at traceLevel 2 call TraceEnter and TraceLeave without a ShouldTrace check,
            // unlike InsertEvent and Dispose.
            loggerAdapter.TraceEnter("CommitterAsync(FasterLog, CancellationToken)", tupleArray, strArray, objArray);
            try
            {
                try
                {
                    // Each pass waits COMMIT_PERIOD_MS and then commits everything enqueued so
                    // far; with the 2000 ms period an entry enqueued just after a commit waits
                    // about two seconds to be committed.
                    while (!cancellationToken.IsCancellationRequested)
                    {
                        try
                        {
                        await _committerfailurepolicy.ExecuteAsync(async () =>
                        {
                            // Cancellation during the delay or the commit throws
                            // OperationCanceledException, which the filter below lets pass to the
                            // outer catch so the loop ends quietly.
                            await Task.Delay(TimeSpan.FromMilliseconds(COMMIT_PERIOD_MS), cancellationToken);
                            await log.CommitAsync(cancellationToken);
                        });
                        }
                        catch (Exception ex) when (!(ex is OperationCanceledException) && !(ex is ApplicationException) && !(ex is BrokenCircuitException))
                        {
                            // Other failures are logged and the loop tries again after the next
                            // delay; each one also counts toward the breaker's 50.
                            Log.Error(ex, "Failed to commit the audit log queue.");
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                }
            }
            catch (Exception ex)
            {
                // The exceptions the loop lets through, the break handler's ApplicationException
                // or a BrokenCircuitException, are traced here and rethrown, ending the committer
                // thread through GetResult.
                loggerAdapter.TraceLeave("CommitterAsync(FasterLog, CancellationToken)", tupleArray, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(),
                    new string[1] { "$exception" }, new Object[1]
                    {
                        ex
                    });
                throw;
            }
            loggerAdapter.TraceLeave("CommitterAsync(FasterLog, CancellationToken)", tupleArray, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(),
                (string[])null, (Object[])null);
        }

        private static LoggerAdapter _consumerLogger = LogManagerAdapter.GetLogger(typeof(AuditLogFasterStoreProvider));

        private async Task ConsumerAsync(FasterLog log, bool scanUncommitted, CancellationToken cancellationToken)
        {
            LoggerAdapter loggerAdapter = AuditLogFasterStoreProvider._consumerLogger;
            string[] strArray = new string[3] { "log", "scanUncommitted", "cancellationToken" };
            Object[] objArray = new Object[3]
            {
                log,
                scanUncommitted,
                cancellationToken
            };
            long startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            Tuple<string, string>[] tupleArray = new Tuple<string, string>[1]
            {
                Tuple.Create<string, string>("traceLevel", "2")
            };
            loggerAdapter.TraceEnter("ConsumerAsync(FasterLog, Boolean, CancellationToken)", tupleArray, strArray, objArray);
            try
            {
                // BeginAddress moves forward as the loop below truncates, so a fresh scan starts
                // at entries not yet processed, including those left by an earlier run; the end
                // address of long.MaxValue keeps the scan waiting for new entries instead of
                // stopping at the current tail.
                FasterLogScanIterator logIterator = log.Scan(log.BeginAddress, long.MaxValue, "foo", true, ScanBufferingMode.DoublePageBuffering, scanUncommitted);
                try
                {
                    // await using disposes the enumerator when the loop ends, an exception escapes
                    // or cancellation stops MoveNextAsync.
                    await using var iter = logIterator.GetAsyncEnumerable(cancellationToken).GetAsyncEnumerator();

                    while (await iter.MoveNextAsync())
                    {
                        // entry is the raw byte array written by WriteLogEntryAsync, and
                        // nextAddress is the log address just past it, used below to complete and
                        // truncate.
                        var result = iter.Current.entry;
                        var nextAddress = iter.Current.nextAddress;

                        // An entry is completed and truncated below only after this call returns.
                        // A failing entry is logged and skipped, and each failure counts toward
                        // the consumer circuit breaker.
                        try
                        {
                        await _consumerfailurepolicy.ExecuteAsync(async () =>
                        {
                            var json = Encoding.UTF8.GetString(result);
                            // Every entry is first read as an Entity Framework event; when
                            // EntityFrameworkEvent comes back null it was a plain Audit.NET event,
                            // so the JSON is parsed again as AuditEvent and handed to the non-EF
                            // overload.
                            var auditEvent = AuditEvent.FromJson<AuditEventEntityFramework>(json);
                            if (auditEvent.EntityFrameworkEvent != null)
                            {
                                await ProcessAuditNetEvent(auditEvent);
                            }
                            else
                            {
                                var evt = AuditEvent.FromJson(json);
                                await ProcessAuditNetEvent(evt);
                            }
                        });
                        }
                        catch (Exception ex) when (!(ex is ApplicationException) && !(ex is BrokenCircuitException))
                        {
                            Log.Error(ex, "Failed to process audit event from the queue.");
                        }

                        // Tell the log that we're done with this part of the log
                        logIterator.CompleteUntil(nextAddress);

                        // No data loss truncate of entries (reclaim disk space under backup device constraints):
                        //   Truncate until current iterator begin address - as all entries processed can't 
                        //   be lost because they are committed.
                        //   We need to deal with restarts on our own because we can't rely on the
                        //   CommittedUntilAddress as all records between it and the iterator current
                        //   endAddress have been processed.
                        log.TruncateUntil(nextAddress);
                    }
                }
                catch (OperationCanceledException)
                {
                }
                finally
                {
                    // Runs on every exit, including cancellation and a breaker exception, after
                    // the enumerator above has been disposed.
                    if (logIterator != null)
                    {
                        logIterator.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                // A breaker exception that ended the loop is traced here and rethrown, ending the
                // consumer thread through GetResult.
                loggerAdapter.TraceLeave("ConsumerAsync(FasterLog, Boolean, CancellationToken)", tupleArray, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(),
                    new string[1]
                    {
                "$exception",
                    }, new Object[1]
                    {
                        ex
                    });
                throw;
            }
            loggerAdapter.TraceLeave("ConsumerAsync(FasterLog, Boolean, CancellationToken)", tupleArray, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(),
                (string[])null, (Object[])null);
        }

        private static LoggerAdapter _processEntityFrameworkEventLogger = LogManagerAdapter.GetLogger(typeof(AuditLogFasterStoreProvider));

        private async Task ProcessAuditNetEvent(AuditEventEntityFramework auditEvent)
        {
            LoggerAdapter loggerAdapter = AuditLogFasterStoreProvider._processEntityFrameworkEventLogger;
            string[] strArray = new string[1] { "auditEvent" };
            Object[] objArray = new Object[1] { auditEvent };
            long startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            Tuple<string, string>[] tupleArray = new Tuple<string, string>[1]
            {
                Tuple.Create<string, string>("traceLevel", "2")
            };
            loggerAdapter.TraceEnter("ProcessAuditNetEvent(AuditEventEntityFramework)", tupleArray, strArray, objArray);
            try
            {
                // One connection serves every description, editability and insert query for this
                // event and is disposed when the method returns or throws.
                using var sqlConnection = new SqlConnection(_connectionString);

                if (auditEvent == null)
                {
                    throw new ArgumentNullException(nameof(auditEvent));
                }

                var ef = auditEvent.EntityFrameworkEvent;

                await sqlConnection.OpenAsync();

                const String descriptionCacheKeyFormat = "{0}-{1}";

                // Used twice: first for entries that are not editable, then, after Clear, for
                // entries left with no changes once excluded columns are stripped.
                var deletedItemEntries = new List<EventEntry>();
                foreach (var eventEntry in ef.Entries)
                {
                    // Example: table Rates with first primary-key value 7 gives Rates-7, so the
                    // cache keys are Description-Rates-7 and Editable-Rates-7. Only the first key
                    // pair is used, even for composite keys.
                    var descriptionCacheKey = string.Format(descriptionCacheKeyFormat, eventEntry.Table, eventEntry.PrimaryKey.First().Value);

                    // The factory runs only on a cache miss; because the delete check sits inside
                    // it, a key already cached from an earlier action keeps that description for a
                    // later delete too, and vice versa.
                    string description = await _cacheService.GetOrAddAsync(
                        "Description-" + descriptionCacheKey,
                        async cacheItem =>
                        {
                            if (eventEntry.Action.ToLowerInvariant() == "delete")
                            {
                                // Deletes skip the database and use the table caption with \Item
                                // Deleted appended.
                                return CalculationItemDetailUtils.GetTableCaption(eventEntry.Table) + "\\Item Deleted";
                            }
                            // Placeholders in the query text are replaced literally; example:
                            // table Rates with key RateID = 7 turns (itemId) into 7, (table) into
                            // Rates and (itemColumn) into RateID. A table with no query of its own
                            // uses the default detail query.
                            var defaultCaptionQuery = CalculationItemDetailUtils.GetCalculationItemDescriptionQuery(eventEntry.Table);

                            //use default for table if do not have for specific item
                            var query = (string.IsNullOrWhiteSpace(defaultCaptionQuery)
                                ? CalculationItemDetail.Default.DescriptionDetailQuery
                                : defaultCaptionQuery)
                                    .Replace("(itemId)", eventEntry.PrimaryKey.First().Value.ToString())
                                    .Replace("(table)", eventEntry.Table)
                                    .Replace("(itemColumn)", eventEntry.PrimaryKey.First().Key);

                            try
                            {
                                // A successful lookup expires after 60 idle minutes. On failure
                                // the catch adds a five-day absolute limit on top, so the fallback
                                // text expires at whichever of the two comes first.
                                cacheItem.SlidingExpiration = TimeSpan.FromMinutes(60);

                                using var sqlCommand = new SqlCommand(query, sqlConnection);
                                using var reader = await sqlCommand.ExecuteReaderAsync(CommandBehavior.SingleResult);

                                // The first column of the first row is the description; a
                                // non-string value yields null, and an empty result makes
                                // reader[0] throw, which the catch turns into the fallback
                                // caption.
                                reader.Read();

                                return reader[0] as string;
                            }
                            catch (Exception)
                            {
                                cacheItem.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(5);

                                return CalculationItemDetailUtils.GetTableCaption(eventEntry.Table) + "\\Description not available";
                            }
                        });

                    eventEntry.CustomFields["Description"] = description;

                    // Cached per table and key like the description; false means the row's
                    // AllowEdit flag forbids editing, and such entries are not written at all.
                    var isEditable = await _cacheService.GetOrAddAsync(
                        "Editable-" + descriptionCacheKey,
                        async cacheItem =>
                        {
                            // Is this entity/action one that is editable?
                            var auditEntityCheck = Enumeration.GetAll<AuditLogMap>().SingleOrDefault(x => x.TypeName == eventEntry.CustomFields["EntityType"].ToString())?.EditableCheck;
                            // EditableCheck comes from the AuditLogMap whose TypeName equals the
                            // entry's EntityType; only an explicit true on a non-delete entry
                            // leads to a query, and every other case, including no matching map,
                            // is cached as editable for five days.
                            if (auditEntityCheck == true && eventEntry.Action.ToLowerInvariant() != "delete")
                            {
                                // Example: EntityType Rate with key column RateID builds FROM
                                // tbl_Rate and ends in WHERE RateID = @PrimaryKeyValue; the key
                                // value itself goes in as a parameter.
                                var editQuery = ALLOW_EDIT_QUERY.Replace("TARGETTABLE", eventEntry.CustomFields["EntityType"].ToString()) +
                                                $"{eventEntry.PrimaryKey.First().Key} = @PrimaryKeyValue";

                                try
                                {
                                    cacheItem.SlidingExpiration = TimeSpan.FromMinutes(60);

                                    using var sqlCommand = new SqlCommand(editQuery, sqlConnection);
                                    sqlCommand.Parameters.AddWithValue("@PrimaryKeyValue", eventEntry.PrimaryKey.First().Value);
                                    using var reader = await sqlCommand.ExecuteReaderAsync(CommandBehavior.SingleResult);

                                    reader.Read();

                                    // When both AllowEdit values are NULL the column is DBNull,
                                    // the cast throws, and the catch treats the entry as editable;
                                    // an empty result throws the same way.
                                    return (bool)reader[0];
                                }
                                catch (Exception)
                                {
                                    cacheItem.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(5);

                                    return true;
                                }
                            }

                            cacheItem.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(5);

                            return true;
                        });

                    if (!isEditable)
                    {
                        deletedItemEntries.Add(eventEntry);
                    }
                }

                // Do not record anything that isn't editable.
                if (deletedItemEntries.Any())
                {
                    ef.Entries = ef.Entries.Except(deletedItemEntries).ToList();
                }

                // Cleanup for reuse
                deletedItemEntries.Clear();

                // Entries whose Changes is null skip this filter and are kept as they are.
                foreach (var eventEntry in ef.Entries.Where(eventEntry => eventEntry.Changes != null))
                {
                    /* Remove the unnecessary properties inside the Changes collection */
                    eventEntry.Changes = eventEntry.Changes
                        .Except(eventEntry.Changes
                            .Where(x => _auditExcludePropertyNames.Contains(x.ColumnName)))
                        .ToList();

                    // Example: an update that touched only DateModified and ModifiedBy is left
                    // with no changes and is removed below.
                    if (eventEntry.Changes.Any() == false)
                    {
                        deletedItemEntries.Add(eventEntry);
                    }
                }

                if (deletedItemEntries.Any())
                {
                    ef.Entries = ef.Entries.Except(deletedItemEntries).ToList();
                }

                // Each remaining entry becomes one AuditLog row, inserted one at a time over the
                // shared connection.
                foreach (var eventEntry in ef.Entries.ToList())
                {
                    const String insertStatement =
                        "INSERT INTO AuditLog (TablePK, Description, AuditData, EntityType, TransactionId, AuditDate, UserData) VALUES (@TablePK, @Description, @AuditData, @EntityType, @TransactionId, @AuditDate, @UserData)";

                    var insertCommand = new SqlCommand(insertStatement, sqlConnection)
                    {
                        Parameters =
                        {
                            new SqlParameter("@TablePk", SqlDbType.NVarChar)
                            {
                                // Only identifying field (so far, limitation) for tables like Tax Rates and New Cost Factors
                                Value = eventEntry.PrimaryKey.First().Value.ToString()
                            },
                            new SqlParameter("@Description", SqlDbType.NVarChar)
                            {
                                Value = eventEntry.CustomFields["Description"].ToString()
                            }
                        }
                    };

                    // Remove <extra>, redundantly recorded in auditLog EF table
                    eventEntry.CustomFields.Remove("Description");

                    // Serialized after Description is removed, so the stored JSON keeps EntityType
                    // and the entry's other custom fields but not the description.
                    insertCommand.Parameters.Add(
                        new SqlParameter("@AuditData", SqlDbType.NVarChar)
                        {
                            Value = eventEntry.ToJson()
                        });
                    insertCommand.Parameters.Add(
                        new SqlParameter("@EntityType", SqlDbType.NVarChar)
                        {
                            Value = eventEntry.CustomFields["EntityType"].ToString()
                        });
                    // A null transaction id is stored as an empty string.
                    insertCommand.Parameters.Add(
                        new SqlParameter("@TransactionId", SqlDbType.NVarChar)
                        {
                            Value = ef.TransactionId ?? ""
                        });
                    // Local time at which the consumer processes the entry, not the time the event
                    // was raised, so queued or replayed entries carry a later date.
                    insertCommand.Parameters.Add(
                        new SqlParameter("@AuditDate", SqlDbType.DateTime)
                        {
                            Value = DateTime.Now
                        });
                    // Comes from the event-level UserId set in InsertEvent, so all rows from one
                    // event share it.
                    insertCommand.Parameters.Add(
                        new SqlParameter("@UserData", SqlDbType.NVarChar)
                        {
                            Value = auditEvent.CustomFields["UserId"].ToString()
                        });

                    await insertCommand.ExecuteNonQueryAsync();
                }

                sqlConnection.Close();
            }
            catch (Exception ex)
            {
                loggerAdapter.TraceLeave("ProcessAuditNetEvent(AuditEventEntityFramework)", tupleArray, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(),
                    new string[1] { "$exception" }, new Object[1]
                    {
                        ex
                    });
                throw;
            }
            loggerAdapter.TraceLeave("ProcessAuditNetEvent(AuditEventEntityFramework)", tupleArray, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(),
                (string[])null, (Object[])null);
        }

        private static LoggerAdapter _processAuditEventLogger = LogManagerAdapter.GetLogger(typeof(AuditLogFasterStoreProvider));

        /// <summary>
        /// Writes one AuditLog row for an event that is not an Entity Framework event, with no
        /// description or editability lookups and no filtering.
        /// </summary>
        private async Task ProcessAuditNetEvent(AuditEvent auditEvent)
        {
            LoggerAdapter loggerAdapter = AuditLogFasterStoreProvider._processAuditEventLogger;
            string[] strArray = new string[1] { "auditEvent" };
            Object[] objArray = new Object[1] { auditEvent };
            long startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            Tuple<string, string>[] tupleArray = new Tuple<string, string>[1]
            {
                Tuple.Create<string, string>("traceLevel", "2")
            };
            loggerAdapter.TraceEnter("ProcessAuditNetEvent(AuditEvent)", tupleArray, strArray, objArray);
            try
            {
                using var sqlConnection = new SqlConnection(_connectionString);

                await sqlConnection.OpenAsync();

                const String insertStatement =
                    "INSERT INTO AuditLog (TablePK, Description, AuditData, EntityType, TransactionId, AuditDate, UserData) VALUES (@TablePK, @Description, @AuditData, @EntityType, @TransactionId, @AuditDate, @UserData)";

                // Columns are mapped differently from the EF overload: the Username field goes in
                // TablePK, EventType in Description, the fixed text aspnet_membership in
                // EntityType and the EventId from InsertEvent in TransactionId.
                var insertCommand = new SqlCommand(insertStatement, sqlConnection)
                {
                    Parameters =
                            {
                                new SqlParameter("@TablePk", SqlDbType.NVarChar)
                                {
                                    // The CustomFields indexer throws when Username, EventId or
                                    // UserId is missing; the consumer then logs the entry as
                                    // failed, counts it toward its breaker and moves past it.
                                    Value = auditEvent.CustomFields["Username"].ToString()
                                },
                                new SqlParameter("@Description", SqlDbType.NVarChar)
                                {
                                    Value = auditEvent.EventType
                                },
                                new SqlParameter("@AuditData", SqlDbType.NVarChar)
                                {
                                    Value = auditEvent.ToJson()
                                },
                                new SqlParameter("@EntityType", SqlDbType.NVarChar)
                                {
                                    Value = "aspnet_membership"
                                },
                                new SqlParameter("@TransactionId", SqlDbType.NVarChar)
                                {
                                    Value = auditEvent.CustomFields["EventId"].ToString()
                                },
                                new SqlParameter("@AuditDate", SqlDbType.DateTime)
                                {
                                    Value = DateTime.Now
                                },
                                new SqlParameter("@UserData", SqlDbType.NVarChar)
                                {
                                    Value = auditEvent.CustomFields["UserId"].ToString()
                                },
                            }
                };

                await insertCommand.ExecuteNonQueryAsync();

                sqlConnection.Close();
            }
            catch (Exception ex)
            {
                loggerAdapter.TraceLeave("ProcessAuditNetEvent(AuditEvent)", tupleArray, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(),
                    new string[1] { "$exception" }, new Object[1]
                    {
                        ex
                    });
                throw;
            }
            loggerAdapter.TraceLeave("ProcessAuditNetEvent(AuditEvent)", tupleArray, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(),
                (string[])null, (Object[])null);
        }

        private static LoggerAdapter _writeLogEntryLogger = LogManagerAdapter.GetLogger(typeof(AuditLogFasterStoreProvider));

        private async Task WriteLogEntryAsync(AuditEvent auditEvent)
        {
            LoggerAdapter loggerAdapter = AuditLogFasterStoreProvider._writeLogEntryLogger;
            string[] strArray = new string[1] { "auditEvent" };
            Object[] objArray = new Object[1] { auditEvent };
            long startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            Tuple<string, string>[] tupleArray = new Tuple<string, string>[1]
            {
                Tuple.Create<string, string>("traceLevel", "2")
            };
            loggerAdapter.TraceEnter("WriteLogEntryAsync(AuditEvent)", tupleArray, strArray, objArray);
            try
            {
                try
                {
                    // The whole event is serialized once as UTF-8 JSON, which the consumer decodes
                    // the same way; it becomes durable at the committer's next commit.
                    await _fasterLog.EnqueueAsync(Encoding.UTF8.GetBytes(auditEvent.ToJson()));
                }
                catch (Exception ex)
                {
                    // Enqueue failures are logged with the event and not rethrown; InsertEvent has
                    // already returned its id by this point.
                    Log.Error(ex, "Failed to insert audit event to the processing queue.", auditEvent);
                }
            }
            catch (Exception ex)
            {
                loggerAdapter.TraceLeave("WriteLogEntryAsync(AuditEvent)", tupleArray, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(),
                    new string[1] { "$exception" }, new Object[1]
                    {
                        ex
                    });
                throw;
            }
            loggerAdapter.TraceLeave("WriteLogEntryAsync(AuditEvent)", tupleArray, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(),
                (string[])null, (Object[])null);
        }

        public void Dispose()
        {
            LoggerAdapter loggerAdapter = AuditLogFasterStoreProvider._logger;
            long startTimestamp = 0;
            Tuple<string, string>[] tupleArray = new Tuple<string, string>[1]
            {
                Tuple.Create<string, string>("traceLevel", "1")
            };
            if (loggerAdapter.ShouldTrace("Dispose()", tupleArray, (string[])null, (Object[])null))
            {
                loggerAdapter.TraceEnter("Dispose()", tupleArray, (string[])null, (Object[])null);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // Cancelling first ends the committer's delay and the consumer's enumeration; the
                // log is then disposed before the device it writes through. The null-conditional
                // calls let Dispose proceed past any field that is null.
                _cts?.Cancel();
                _fasterLog?.Dispose();
                _logDevice?.Dispose();
            }
            catch (Exception ex)
            {
                string[] strArray = new string[1] { "$exception" };
                Object[] objArray = new Object[1]
                {
                    ex
                };
                tupleArray = new Tuple<string, string>[1]
                {
                    Tuple.Create<string, string>("traceLevel", "1")
                };
                if (loggerAdapter.ShouldTrace("Dispose()", tupleArray, strArray, objArray))
                {
                    loggerAdapter.TraceLeave("Dispose()", tupleArray, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(),
                        strArray, objArray);
                }
                throw;
            }
            tupleArray = new Tuple<string, string>[1]
            {
                Tuple.Create<string, string>("traceLevel", "1"),
            };
            if (loggerAdapter.ShouldTrace("Dispose()", tupleArray, (string[])null, (Object[])null))
            {
                loggerAdapter.TraceLeave("Dispose()", tupleArray, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), (string[])null, (Object[])null);
            }
        }
    }
}
