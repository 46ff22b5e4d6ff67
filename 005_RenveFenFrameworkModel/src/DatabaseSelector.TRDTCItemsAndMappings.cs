/*
 * Reads tax calculation items, their mappings and their history rows from the Entity Framework
 * context, through extension methods on IRenveFenDbContext that each filter one entity set by a
 * year ID or an item ID. Every method has the same shape: it asks DatabaseSelectorTracer whether
 * to trace, records an entry trace and a start timestamp, and runs one query. It then traces
 * either the result or the caught exception before returning or rethrowing. Track methods query
 * without AsNoTracking, so their results stay attached to the context and a later SaveChanges
 * persists edits, while Select methods return detached results. Lookups of a single row never
 * return null and fall back to a new, unsaved instance.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using MoreLinq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class DatabaseSelector
    {
        /// <summary>
        /// Track Tax Reconciliation's Taxes | Cost | Projects
        /// </summary>
        /// <param name="db">current database context</param>
        /// <param name="trYearID">current Setup TRYear ID</param>
        /// <returns><see cref="List{TRCTCItem}"/></returns>
        public static List<TRCTCItem> TrackTRCTCItems(this IRenveFenDbContext db, int trYearID)
        {
            // Parameter names and values are kept in two parallel arrays, so the tracer pairs each
            // name with the value at the same index. Both arrays are reassigned later to describe
            // the result or the exception instead.
            var traceNames = new[] {"db", "trYearID"};
            var traceValues = new object[] {db, trYearID};
            // The same single setting, traceLevel with the text "1", is handed to every tracer
            // call in the method.
            var traceConfig = new[] {Tuple.Create("traceLevel", "1")};
            // Stays 0 unless the entry trace runs, so the clock is only read when an entry trace
            // is recorded; TraceLeave receives whatever value this holds.
            long traceStartTimestamp = 0;
            // ShouldTrace is asked before each trace call with the names and values current at
            // that point, so the entry decision and the leave decision are made separately.
            if (DatabaseSelectorTracer.ShouldTrace("TrackTRCTCItems(IRenveFenDbContext, Int32)", traceConfig, traceNames, traceValues))
            {
                // The inputs are traced before the query starts, so they show in the trace even
                // when the query later throws.
                DatabaseSelectorTracer.TraceEnter("TrackTRCTCItems(IRenveFenDbContext, Int32)", traceConfig, traceNames, traceValues);
                traceStartTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                // There is no AsNoTracking here, so every TRCTCItem row for the year comes back
                // attached to the context's change tracker, and a caller's edits are written by a
                // later SaveChanges on the same context. A year with no rows yields an empty list,
                // not null.
                var returnValue = db.TRCTCItem.Where(x => x.TRYearID == trYearID).ToList();

                // The result is traced under a null name, which sets it apart from the named
                // parameters at entry and from the $exception entry on failure.
                traceNames = new string[] {null};
                traceValues = new object[] {returnValue};
                if (DatabaseSelectorTracer.ShouldTrace("TrackTRCTCItems(IRenveFenDbContext, Int32)", traceConfig, traceNames, traceValues))
                {
                    // Elapsed time reaches the tracer as two raw Stopwatch timestamps, which are
                    // in Stopwatch.Frequency units rather than milliseconds.
                    DatabaseSelectorTracer.TraceLeave("TrackTRCTCItems(IRenveFenDbContext, Int32)", traceConfig, traceStartTimestamp, Stopwatch.GetTimestamp(), traceNames, traceValues);
                }

                return returnValue;
            }
            catch (Exception caughtException)
            {
                // Any failure inside the try, including database or connection errors raised while
                // the query runs, is traced under the $exception name.
                traceNames = new[] {"$exception"};
                traceValues = new object[] {caughtException};
                if (DatabaseSelectorTracer.ShouldTrace("TrackTRCTCItems(IRenveFenDbContext, Int32)", traceConfig, traceNames, traceValues))
                {
                    DatabaseSelectorTracer.TraceLeave("TrackTRCTCItems(IRenveFenDbContext, Int32)", traceConfig, traceStartTimestamp, Stopwatch.GetTimestamp(), traceNames, traceValues);
                }

                // A bare throw rethrows the same exception with its original stack trace, so the
                // tracing neither swallows nor replaces the error the caller sees.
                throw;
            }
        }

        /// <summary>
        /// Reads one item by its key without tracking it, so the returned object is detached and
        /// changes to it are not saved by SaveChanges unless it is attached again.
        /// </summary>
        public static TRDTCItem SelectTRDTCItem(this IRenveFenDbContext db, long trDTCItemID)
        {
            var traceNames = new[] {"db", "trDTCItemID"};
            var traceValues = new object[] {db, trDTCItemID};
            var traceConfig = new[] {Tuple.Create("traceLevel", "1")};
            long traceStartTimestamp = 0;
            // The same signature text is repeated in every tracer call of this method, so changing
            // the method's name or parameters means updating each copy.
            if (DatabaseSelectorTracer.ShouldTrace("SelectTRDTCItem(IRenveFenDbContext, Int64)", traceConfig, traceNames, traceValues))
            {
                DatabaseSelectorTracer.TraceEnter("SelectTRDTCItem(IRenveFenDbContext, Int64)", traceConfig, traceNames, traceValues);
                traceStartTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                // SingleOrDefault throws InvalidOperationException if more than one row has this
                // key. When no row matches, a newly constructed TRDTCItem is returned instead of
                // null, so callers cannot test for null and must look at the object's properties
                // to tell a missing item from a found one. For example, an ID that is not in the
                // table yields a fresh instance that exists only in memory.
                var returnValue = db.TRDTCItem.AsNoTracking().SingleOrDefault(x => x.TRDTCItemID == trDTCItemID) ?? new TRDTCItem();

                traceNames = new string[] {null};
                traceValues = new object[] {returnValue};
                if (DatabaseSelectorTracer.ShouldTrace("SelectTRDTCItem(IRenveFenDbContext, Int64)", traceConfig, traceNames, traceValues))
                {
                    DatabaseSelectorTracer.TraceLeave("SelectTRDTCItem(IRenveFenDbContext, Int64)", traceConfig, traceStartTimestamp, Stopwatch.GetTimestamp(), traceNames, traceValues);
                }

                return returnValue;
            }
            catch (Exception caughtException)
            {
                traceNames = new[] {"$exception"};
                traceValues = new object[] {caughtException};
                if (DatabaseSelectorTracer.ShouldTrace("SelectTRDTCItem(IRenveFenDbContext, Int64)", traceConfig, traceNames, traceValues))
                {
                    DatabaseSelectorTracer.TraceLeave("SelectTRDTCItem(IRenveFenDbContext, Int64)", traceConfig, traceStartTimestamp, Stopwatch.GetTimestamp(), traceNames, traceValues);
                }

                throw;
            }
        }

        /// <summary>
        /// Finds the single item whose LinkedTRDTCItemID column equals the argument, which is the
        /// reverse of reading the link stored on an item. The result is detached, like the one from
        /// SelectTRDTCItem.
        /// </summary>
        public static TRDTCItem SelectTRDTCItemByLinked(this IRenveFenDbContext db, long linkedTRDTCItemID)
        {
            var traceNames = new[] {"db", "linkedTRDTCItemID"};
            var traceValues = new object[] {db, linkedTRDTCItemID};
            var traceConfig = new[] {Tuple.Create("traceLevel", "1")};
            long traceStartTimestamp = 0;
            if (DatabaseSelectorTracer.ShouldTrace("SelectTRDTCItemByLinked(IRenveFenDbContext, Int64)", traceConfig, traceNames, traceValues))
            {
                DatabaseSelectorTracer.TraceEnter("SelectTRDTCItemByLinked(IRenveFenDbContext, Int64)", traceConfig, traceNames, traceValues);
                traceStartTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                // At most one item may carry a given LinkedTRDTCItemID. If two rows share it,
                // SingleOrDefault throws InvalidOperationException, and the catch block traces and
                // rethrows it. When nothing matches, the caller gets a new TRDTCItem rather than
                // null.
                var returnValue = db.TRDTCItem.AsNoTracking().SingleOrDefault(x => x.LinkedTRDTCItemID == linkedTRDTCItemID) ?? new TRDTCItem();

                traceNames = new string[] {null};
                traceValues = new object[] {returnValue};
                if (DatabaseSelectorTracer.ShouldTrace("SelectTRDTCItemByLinked(IRenveFenDbContext, Int64)", traceConfig, traceNames, traceValues))
                {
                    DatabaseSelectorTracer.TraceLeave("SelectTRDTCItemByLinked(IRenveFenDbContext, Int64)", traceConfig, traceStartTimestamp, Stopwatch.GetTimestamp(), traceNames, traceValues);
                }

                return returnValue;
            }
            catch (Exception caughtException)
            {
                traceNames = new[] {"$exception"};
                traceValues = new object[] {caughtException};
                if (DatabaseSelectorTracer.ShouldTrace("SelectTRDTCItemByLinked(IRenveFenDbContext, Int64)", traceConfig, traceNames, traceValues))
                {
                    DatabaseSelectorTracer.TraceLeave("SelectTRDTCItemByLinked(IRenveFenDbContext, Int64)", traceConfig, traceStartTimestamp, Stopwatch.GetTimestamp(), traceNames, traceValues);
                }

                throw;
            }
        }


        /// <summary>
        /// Fetch all tax calculation items for a tax year
        /// </summary>
        /// <param name="db"><see cref="IRenveFenDbContext"/></param>
        /// <returns><see cref="List{TRDTCItem}"/></returns>
        public static async Task<List<TRDTCItem>> SelectTRDTCItems(this IRenveFenDbContext db, int trYearID)
        {
            var traceNames = new[] {"db", "trYearID"};
            var traceValues = new object[] {db, trYearID};
            // Unlike the other methods, this one takes the start timestamp before ShouldTrace is
            // asked, so the timestamp is set even when the entry trace is skipped.
            long traceStartTimestamp = Stopwatch.GetTimestamp();
            var traceConfig = new[] {Tuple.Create("traceLevel", "1")};
            if (DatabaseSelectorTracer.ShouldTrace("SelectTRDTCItems(IRenveFenDbContext, Int32)", traceConfig, traceNames, traceValues))
            {
                DatabaseSelectorTracer.TraceEnter("SelectTRDTCItems(IRenveFenDbContext, Int32)", traceConfig, traceNames, traceValues);
            }
            try
            {
                // ToListAsync from System.Data.Entity runs the query without blocking the calling
                // thread. Because the await sits inside the try, a query failure surfaces here and
                // is traced by the catch block. The rows are detached, and a year with no items
                // gives an empty list.
                var returnValue = await (from i in db.TRDTCItem.AsNoTracking() where i.TRYearID == trYearID select i).ToListAsync();

                traceNames = new string[] {null};
                traceValues = new object[] {returnValue};
                if (DatabaseSelectorTracer.ShouldTrace("SelectTRDTCItems(IRenveFenDbContext, Int32)", traceConfig, traceNames, traceValues))
                {
                    DatabaseSelectorTracer.TraceLeave("SelectTRDTCItems(IRenveFenDbContext, Int32)", traceConfig, traceStartTimestamp, Stopwatch.GetTimestamp(), traceNames, traceValues);
                }

                return returnValue;
            }
            catch (Exception caughtException)
            {
                traceNames = new[] {"$exception"};
                traceValues = new object[] {caughtException};
                if (DatabaseSelectorTracer.ShouldTrace("SelectTRDTCItems(IRenveFenDbContext, Int32)", traceConfig, traceNames, traceValues))
                {
                    DatabaseSelectorTracer.TraceLeave("SelectTRDTCItems(IRenveFenDbContext, Int32)", traceConfig, traceStartTimestamp, Stopwatch.GetTimestamp(), traceNames, traceValues);
                }

                // Rethrowing inside the async method faults the returned Task with the original
                // exception, so awaiting callers receive that same error.
                throw;
            }
        }

        /// <summary>
        /// Gets the TRDTCItem with the given ID
        /// </summary>
        /// <param name="db"><see cref="IRenveFenDbContext"/></param>
        /// <param name="dtCalculationItemID">The TRDTCItemID of the item to fetch</param>
        /// <returns>Tracked instance of TRDTCItem</returns>
        public static TRDTCItem TrackTRDTCItem(this IRenveFenDbContext db, long dtCalculationItemID)
        {
            var traceNames = new[] {"db", "dtCalculationItemID"};
            var traceValues = new object[] {db, dtCalculationItemID};
            var traceConfig = new[] {Tuple.Create("traceLevel", "1")};
            long traceStartTimestamp = 0;
            if (DatabaseSelectorTracer.ShouldTrace("TrackTRDTCItem(IRenveFenDbContext, Int64)", traceConfig, traceNames, traceValues))
            {
                DatabaseSelectorTracer.TraceEnter("TrackTRDTCItem(IRenveFenDbContext, Int64)", traceConfig, traceNames, traceValues);
                traceStartTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                // This is the tracked counterpart of SelectTRDTCItem: a found item is attached to
                // the context, so edits to it are saved by SaveChanges. The fallback new TRDTCItem
                // is never added to the context, so changing it and calling SaveChanges writes
                // nothing unless the caller adds it.
                var returnValue = db.TRDTCItem.SingleOrDefault(x => x.TRDTCItemID == dtCalculationItemID) ?? new TRDTCItem();

                traceNames = new string[] {null};
                traceValues = new object[] {returnValue};
                if (DatabaseSelectorTracer.ShouldTrace("TrackTRDTCItem(IRenveFenDbContext, Int64)", traceConfig, traceNames, traceValues))
                {
                    DatabaseSelectorTracer.TraceLeave("TrackTRDTCItem(IRenveFenDbContext, Int64)", traceConfig, traceStartTimestamp, Stopwatch.GetTimestamp(), traceNames, traceValues);
                }

                return returnValue;
            }
            catch (Exception caughtException)
            {
                traceNames = new[] {"$exception"};
                traceValues = new object[] {caughtException};
                if (DatabaseSelectorTracer.ShouldTrace("TrackTRDTCItem(IRenveFenDbContext, Int64)", traceConfig, traceNames, traceValues))
                {
                    DatabaseSelectorTracer.TraceLeave("TrackTRDTCItem(IRenveFenDbContext, Int64)", traceConfig, traceStartTimestamp, Stopwatch.GetTimestamp(), traceNames, traceValues);
                }

                throw;
            }
        }

        /// <summary>
        /// This is the synchronous, tracked counterpart of SelectTRDTCItems. It returns every item
        /// for the year attached to the context.
        /// </summary>
        public static List<TRDTCItem> TrackTRDTCItems(this IRenveFenDbContext db, int trYearID)
        {
            var traceNames = new[] {"db", "trYearID"};
            var traceValues = new object[] {db, trYearID};
            var traceConfig = new[] {Tuple.Create("traceLevel", "1")};
            long traceStartTimestamp = 0;
            if (DatabaseSelectorTracer.ShouldTrace("TrackTRDTCItems(IRenveFenDbContext, Int32)", traceConfig, traceNames, traceValues))
            {
                DatabaseSelectorTracer.TraceEnter("TrackTRDTCItems(IRenveFenDbContext, Int32)", traceConfig, traceNames, traceValues);
                traceStartTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                // All returned items are tracked, so the change tracker holds every one of them
                // for as long as the context lives. A year with no items gives an empty list.
                var returnValue = db.TRDTCItem.Where(x => x.TRYearID == trYearID).ToList();

                traceNames = new string[] {null};
                traceValues = new object[] {returnValue};
                if (DatabaseSelectorTracer.ShouldTrace("TrackTRDTCItems(IRenveFenDbContext, Int32)", traceConfig, traceNames, traceValues))
                {
                    DatabaseSelectorTracer.TraceLeave("TrackTRDTCItems(IRenveFenDbContext, Int32)", traceConfig, traceStartTimestamp, Stopwatch.GetTimestamp(), traceNames, traceValues);
                }

                return returnValue;
            }
            catch (Exception caughtException)
            {
                traceNames = new[] {"$exception"};
                traceValues = new object[] {caughtException};
                if (DatabaseSelectorTracer.ShouldTrace("TrackTRDTCItems(IRenveFenDbContext, Int32)", traceConfig, traceNames, traceValues))
                {
                    DatabaseSelectorTracer.TraceLeave("TrackTRDTCItems(IRenveFenDbContext, Int32)", traceConfig, traceStartTimestamp, Stopwatch.GetTimestamp(), traceNames, traceValues);
                }

                throw;
            }
        }

        /// <summary>
        /// Returns a detached list of every mapping for the year. The list is empty when the year
        /// has none.
        /// </summary>
        public static List<TRDTCMapping> SelectTRDTCMappings(this IRenveFenDbContext db, int trYearID)
        {
            var traceNames = new[] {"db", "trYearID"};
            var traceValues = new object[] {db, trYearID};
            var traceConfig = new[] {Tuple.Create("traceLevel", "1")};
            long traceStartTimestamp = 0;
            if (DatabaseSelectorTracer.ShouldTrace("SelectTRDTCMappings(IRenveFenDbContext, Int32)", traceConfig, traceNames, traceValues))
            {
                DatabaseSelectorTracer.TraceEnter("SelectTRDTCMappings(IRenveFenDbContext, Int32)", traceConfig, traceNames, traceValues);
                traceStartTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                // AsNoTracking keeps these mappings out of the change tracker, so they suit
                // reading, and edits made to them are not saved through this context.
                var returnValue = db.TRDTCMapping.AsNoTracking().Where(x => x.TRYearID == trYearID).ToList();

                traceNames = new string[] {null};
                traceValues = new object[] {returnValue};
                if (DatabaseSelectorTracer.ShouldTrace("SelectTRDTCMappings(IRenveFenDbContext, Int32)", traceConfig, traceNames, traceValues))
                {
                    DatabaseSelectorTracer.TraceLeave("SelectTRDTCMappings(IRenveFenDbContext, Int32)", traceConfig, traceStartTimestamp, Stopwatch.GetTimestamp(), traceNames, traceValues);
                }

                return returnValue;
            }
            catch (Exception caughtException)
            {
                traceNames = new[] {"$exception"};
                traceValues = new object[] {caughtException};
                if (DatabaseSelectorTracer.ShouldTrace("SelectTRDTCMappings(IRenveFenDbContext, Int32)", traceConfig, traceNames, traceValues))
                {
                    DatabaseSelectorTracer.TraceLeave("SelectTRDTCMappings(IRenveFenDbContext, Int32)", traceConfig, traceStartTimestamp, Stopwatch.GetTimestamp(), traceNames, traceValues);
                }

                throw;
            }
        }

        /// <summary>
        /// Reads one mapping by its key and leaves it attached to the context for editing.
        /// </summary>
        public static TRDTCMapping TrackTRDTCMapping(this IRenveFenDbContext db, long trDTCMappingID)
        {
            var traceNames = new[] {"db", "trDTCMappingID"};
            var traceValues = new object[] {db, trDTCMappingID};
            var traceConfig = new[] {Tuple.Create("traceLevel", "1")};
            long traceStartTimestamp = 0;
            if (DatabaseSelectorTracer.ShouldTrace("TrackTRDTCMapping(IRenveFenDbContext, Int64)", traceConfig, traceNames, traceValues))
            {
                DatabaseSelectorTracer.TraceEnter("TrackTRDTCMapping(IRenveFenDbContext, Int64)", traceConfig, traceNames, traceValues);
                traceStartTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                // A found mapping is tracked. A missing ID gives a new TRDTCMapping that is not
                // attached, and a key matching more than one row makes SingleOrDefault throw
                // InvalidOperationException, which is traced and rethrown.
                var returnValue = db.TRDTCMapping.SingleOrDefault(x => x.TRDTCMappingID == trDTCMappingID) ?? new TRDTCMapping();

                traceNames = new string[] {null};
                traceValues = new object[] {returnValue};
                if (DatabaseSelectorTracer.ShouldTrace("TrackTRDTCMapping(IRenveFenDbContext, Int64)", traceConfig, traceNames, traceValues))
                {
                    DatabaseSelectorTracer.TraceLeave("TrackTRDTCMapping(IRenveFenDbContext, Int64)", traceConfig, traceStartTimestamp, Stopwatch.GetTimestamp(), traceNames, traceValues);
                }

                return returnValue;
            }
            catch (Exception caughtException)
            {
                traceNames = new[] {"$exception"};
                traceValues = new object[] {caughtException};
                if (DatabaseSelectorTracer.ShouldTrace("TrackTRDTCMapping(IRenveFenDbContext, Int64)", traceConfig, traceNames, traceValues))
                {
                    DatabaseSelectorTracer.TraceLeave("TrackTRDTCMapping(IRenveFenDbContext, Int64)", traceConfig, traceStartTimestamp, Stopwatch.GetTimestamp(), traceNames, traceValues);
                }

                throw;
            }
        }

        /// <summary>
        /// This is the tracked counterpart of SelectTRDTCMappings and uses the same year filter.
        /// </summary>
        public static List<TRDTCMapping> TrackTRDTCMappings(this IRenveFenDbContext db, int trYearID)
        {
            var traceNames = new[] {"db", "trYearID"};
            var traceValues = new object[] {db, trYearID};
            var traceConfig = new[] {Tuple.Create("traceLevel", "1")};
            long traceStartTimestamp = 0;
            if (DatabaseSelectorTracer.ShouldTrace("TrackTRDTCMappings(IRenveFenDbContext, Int32)", traceConfig, traceNames, traceValues))
            {
                DatabaseSelectorTracer.TraceEnter("TrackTRDTCMappings(IRenveFenDbContext, Int32)", traceConfig, traceNames, traceValues);
                traceStartTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                // Every mapping for the year is attached, so the caller can change or remove them
                // and commit with one SaveChanges on this context.
                var returnValue = db.TRDTCMapping.Where(x => x.TRYearID == trYearID).ToList();

                traceNames = new string[] {null};
                traceValues = new object[] {returnValue};
                if (DatabaseSelectorTracer.ShouldTrace("TrackTRDTCMappings(IRenveFenDbContext, Int32)", traceConfig, traceNames, traceValues))
                {
                    DatabaseSelectorTracer.TraceLeave("TrackTRDTCMappings(IRenveFenDbContext, Int32)", traceConfig, traceStartTimestamp, Stopwatch.GetTimestamp(), traceNames, traceValues);
                }

                return returnValue;
            }
            catch (Exception caughtException)
            {
                traceNames = new[] {"$exception"};
                traceValues = new object[] {caughtException};
                if (DatabaseSelectorTracer.ShouldTrace("TrackTRDTCMappings(IRenveFenDbContext, Int32)", traceConfig, traceNames, traceValues))
                {
                    DatabaseSelectorTracer.TraceLeave("TrackTRDTCMappings(IRenveFenDbContext, Int32)", traceConfig, traceStartTimestamp, Stopwatch.GetTimestamp(), traceNames, traceValues);
                }

                throw;
            }
        }

        /// <summary>
        /// Filters on the TRDTCItemID column rather than the year, so it returns only the mappings
        /// that point at one item.
        /// </summary>
        public static List<TRDTCMapping> TrackTRDTCMappingsByDTCItem(this IRenveFenDbContext db, long trDTCItemID)
        {
            var traceNames = new[] {"db", "trDTCItemID"};
            var traceValues = new object[] {db, trDTCItemID};
            var traceConfig = new[] {Tuple.Create("traceLevel", "1")};
            long traceStartTimestamp = 0;
            if (DatabaseSelectorTracer.ShouldTrace("TrackTRDTCMappingsByDTCItem(IRenveFenDbContext, Int64)", traceConfig, traceNames, traceValues))
            {
                DatabaseSelectorTracer.TraceEnter("TrackTRDTCMappingsByDTCItem(IRenveFenDbContext, Int64)", traceConfig, traceNames, traceValues);
                traceStartTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                // The mappings come back tracked, so a caller can modify them, or pass them to the
                // context's Remove, and commit through the same context. An item with no mappings
                // gives an empty list.
                var returnValue = db.TRDTCMapping.Where(x => x.TRDTCItemID == trDTCItemID).ToList();

                traceNames = new string[] {null};
                traceValues = new object[] {returnValue};
                if (DatabaseSelectorTracer.ShouldTrace("TrackTRDTCMappingsByDTCItem(IRenveFenDbContext, Int64)", traceConfig, traceNames, traceValues))
                {
                    DatabaseSelectorTracer.TraceLeave("TrackTRDTCMappingsByDTCItem(IRenveFenDbContext, Int64)", traceConfig, traceStartTimestamp, Stopwatch.GetTimestamp(), traceNames, traceValues);
                }

                return returnValue;
            }
            catch (Exception caughtException)
            {
                traceNames = new[] {"$exception"};
                traceValues = new object[] {caughtException};
                if (DatabaseSelectorTracer.ShouldTrace("TrackTRDTCMappingsByDTCItem(IRenveFenDbContext, Int64)", traceConfig, traceNames, traceValues))
                {
                    DatabaseSelectorTracer.TraceLeave("TrackTRDTCMappingsByDTCItem(IRenveFenDbContext, Int64)", traceConfig, traceStartTimestamp, Stopwatch.GetTimestamp(), traceNames, traceValues);
                }

                throw;
            }
        }

        /// <summary>
        /// Reads the history rows recorded against one item, detached from the context.
        /// </summary>
        public static List<TRDTCHistory> SelectTRDTCHistoryByDTCItem(this IRenveFenDbContext db, long trDTCItemID)
        {
            var traceNames = new[] {"db", "trDTCItemID"};
            var traceValues = new object[] {db, trDTCItemID};
            var traceConfig = new[] {Tuple.Create("traceLevel", "1")};
            long traceStartTimestamp = 0;
            if (DatabaseSelectorTracer.ShouldTrace("SelectTRDTCHistoryByDTCItem(IRenveFenDbContext, Int64)", traceConfig, traceNames, traceValues))
            {
                DatabaseSelectorTracer.TraceEnter("SelectTRDTCHistoryByDTCItem(IRenveFenDbContext, Int64)", traceConfig, traceNames, traceValues);
                traceStartTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                // The sort by Sequence runs in the database query, in ascending order. For
                // example, rows stored with Sequence 3, 1 and 2 come back as 1, 2, 3. Rows that
                // share a Sequence value have no defined order among themselves, and an item with
                // no history gives an empty list.
                var returnValue = db.TRDTCHistory.AsNoTracking().Where(x => x.TRDTCItemID == trDTCItemID).OrderBy(x => x.Sequence).ToList();

                traceNames = new string[] {null};
                traceValues = new object[] {returnValue};
                if (DatabaseSelectorTracer.ShouldTrace("SelectTRDTCHistoryByDTCItem(IRenveFenDbContext, Int64)", traceConfig, traceNames, traceValues))
                {
                    DatabaseSelectorTracer.TraceLeave("SelectTRDTCHistoryByDTCItem(IRenveFenDbContext, Int64)", traceConfig, traceStartTimestamp, Stopwatch.GetTimestamp(), traceNames, traceValues);
                }

                return returnValue;
            }
            catch (Exception caughtException)
            {
                traceNames = new[] {"$exception"};
                traceValues = new object[] {caughtException};
                if (DatabaseSelectorTracer.ShouldTrace("SelectTRDTCHistoryByDTCItem(IRenveFenDbContext, Int64)", traceConfig, traceNames, traceValues))
                {
                    DatabaseSelectorTracer.TraceLeave("SelectTRDTCHistoryByDTCItem(IRenveFenDbContext, Int64)", traceConfig, traceStartTimestamp, Stopwatch.GetTimestamp(), traceNames, traceValues);
                }

                // As in every method here, the exception leaves unchanged once it has been traced.
                throw;
            }
        }
    }
}
