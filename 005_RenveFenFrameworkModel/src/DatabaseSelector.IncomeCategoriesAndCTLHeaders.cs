/*
 * Reads GL mapping rows, income categories and CTL headers through an IRenveFenDbContext, with
 * every query wrapped in the same tracing steps. Each method builds its signature string and
 * parallel arrays of argument names and values, then asks DatabaseSelectorTracer.ShouldTrace
 * whether to log; if so it calls TraceEnter and takes a start timestamp. The query runs next, and
 * its result, or a caught exception tagged "$exception" and then rethrown, is handed to TraceLeave
 * with start and end timestamps. Every Track method queries without AsNoTracking, so its entities
 * stay attached to the context, while every Select method uses AsNoTracking and returns detached
 * copies. Single-row lookups never return null, because a missing row yields a newly constructed
 * entity.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;

namespace RenveFen.Framework.Model
{
    /// <summary>
    /// This class holds all methods which invoked database queries to RenveFen database
    /// </summary>
    public static partial class DatabaseSelector
    {
        #region GLRMapping
        /// <summary>
        /// Loads one GLRMapping by GLRMappingID without AsNoTracking, so the returned entity stays
        /// attached to the context. If no row matches, a new GLRMapping comes back instead of null.
        /// If more than one row matches, SingleOrDefault throws, and the exception is traced and
        /// rethrown.
        /// </summary>
        public static GLRMapping TrackGLRMapping(this IRenveFenDbContext db, long glrMappingID)
        {
            // The tracer identifies this method by this signature text, so keep it in step with
            // the real parameter list if the signature changes.
            const string methodName = "TrackGLRMapping(IRenveFenDbContext, Int64)";
            // Each trace call gets its own array of key/value settings. Here traceLevel "1" is
            // used for entry, and the same setting is rebuilt separately for the error and return
            // calls.
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            // argNames and argValues are parallel: index i of one names the value at index i of
            // the other, so both must keep the same length and order.
            var argNames = new[] { "db", "glrMappingID" };
            var argValues = new object[] { db, glrMappingID };
            // startTicks stays 0 unless entry tracing ran. It is the start point TraceLeave
            // receives for timing.
            long startTicks = 0;
            if (DatabaseSelectorTracer.ShouldTrace(methodName, traceConfig, argNames, argValues))
            {
                DatabaseSelectorTracer.TraceEnter(methodName, traceConfig, argNames, argValues);
                // The timestamp is taken after TraceEnter returns, so the time spent writing the
                // entry trace is not counted in the measured duration.
                startTicks = Stopwatch.GetTimestamp();
            }
            GLRMapping result;
            try
            {
                // Because of the ?? fallback, callers cannot test for null to detect a missing
                // mapping; they receive an empty entity instead.
                result = db.GLRMapping.SingleOrDefault(x => x.GLRMappingID == glrMappingID) ?? new GLRMapping();
            }
            catch (Exception exception)
            {
                // The name "$exception" marks the single value slot as the caught exception rather
                // than an argument or a return value.
                var errorNames = new[] { "$exception" };
                var errorValues = new object[] { exception };
                var errorConfig = new[] { Tuple.Create("traceLevel", "1") };
                if (DatabaseSelectorTracer.ShouldTrace(methodName, errorConfig, errorNames, errorValues))
                {
                    DatabaseSelectorTracer.TraceLeave(methodName, errorConfig, startTicks, Stopwatch.GetTimestamp(), errorNames, errorValues);
                }
                // A bare throw rethrows the original exception with its stack trace intact, so
                // tracing never swallows or replaces a query failure.
                throw;
            }

            // A null name marks the single slot as the method's return value rather than a named
            // argument.
            var returnNames = new string[] { null };
            var returnValues = new object[] { result };
            var returnConfig = new[] { Tuple.Create("traceLevel", "1") };
            if (DatabaseSelectorTracer.ShouldTrace(methodName, returnConfig, returnNames, returnValues))
            {
                // The end timestamp is read at this call, so the traced duration runs from
                // startTicks through the query and the building of these arrays.
                DatabaseSelectorTracer.TraceLeave(methodName, returnConfig, startTicks, Stopwatch.GetTimestamp(), returnNames, returnValues);
            }

            return result;
        }
        /// <summary>
        /// Returns every GLRMapping whose GLRHeaderID equals glrHeaderID, still attached to the
        /// context. When nothing matches, the result is an empty list, not null.
        /// </summary>
        public static List<GLRMapping> TrackGLRMappings(this IRenveFenDbContext db, int glrHeaderID)
        {
            const string methodName = "TrackGLRMappings(IRenveFenDbContext, Int32)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var argNames = new[] { "db", "glrHeaderID" };
            var argValues = new object[] { db, glrHeaderID };
            long startTicks = 0;
            if (DatabaseSelectorTracer.ShouldTrace(methodName, traceConfig, argNames, argValues))
            {
                DatabaseSelectorTracer.TraceEnter(methodName, traceConfig, argNames, argValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            List<GLRMapping> result;
            try
            {
                // ToList runs the query inside the try. If the query stayed deferred, database
                // errors would surface later in the caller, outside this trace wrapper.
                result = db.GLRMapping
                    .Where(x => x.GLRHeaderID == glrHeaderID)
                    .ToList();
            }
            catch (Exception exception)
            {
                var errorNames = new[] { "$exception" };
                var errorValues = new object[] { exception };
                var errorConfig = new[] { Tuple.Create("traceLevel", "1") };
                if (DatabaseSelectorTracer.ShouldTrace(methodName, errorConfig, errorNames, errorValues))
                {
                    DatabaseSelectorTracer.TraceLeave(methodName, errorConfig, startTicks, Stopwatch.GetTimestamp(), errorNames, errorValues);
                }
                throw;
            }

            var returnNames = new string[] { null };
            var returnValues = new object[] { result };
            var returnConfig = new[] { Tuple.Create("traceLevel", "1") };
            if (DatabaseSelectorTracer.ShouldTrace(methodName, returnConfig, returnNames, returnValues))
            {
                DatabaseSelectorTracer.TraceLeave(methodName, returnConfig, startTicks, Stopwatch.GetTimestamp(), returnNames, returnValues);
            }

            return result;
        }
        /// <summary>
        /// Works like TrackGLRMappings but filters on the long GLRItemID. It returns all tracked
        /// mappings for that item, or an empty list when there are none.
        /// </summary>
        public static List<GLRMapping> TrackGLRMappingsByGLRItem(this IRenveFenDbContext db, long glrItemID)
        {
            const string methodName = "TrackGLRMappingsByGLRItem(IRenveFenDbContext, Int64)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var argNames = new[] { "db", "glrItemID" };
            var argValues = new object[] { db, glrItemID };
            long startTicks = 0;
            if (DatabaseSelectorTracer.ShouldTrace(methodName, traceConfig, argNames, argValues))
            {
                DatabaseSelectorTracer.TraceEnter(methodName, traceConfig, argNames, argValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            List<GLRMapping> result;
            try
            {
                // The query is materialised here so that any database failure is caught and traced
                // by the handler below.
                result = db.GLRMapping
                    .Where(x => x.GLRItemID == glrItemID)
                    .ToList();
            }
            catch (Exception exception)
            {
                var errorNames = new[] { "$exception" };
                var errorValues = new object[] { exception };
                var errorConfig = new[] { Tuple.Create("traceLevel", "1") };
                if (DatabaseSelectorTracer.ShouldTrace(methodName, errorConfig, errorNames, errorValues))
                {
                    DatabaseSelectorTracer.TraceLeave(methodName, errorConfig, startTicks, Stopwatch.GetTimestamp(), errorNames, errorValues);
                }
                throw;
            }

            var returnNames = new string[] { null };
            var returnValues = new object[] { result };
            var returnConfig = new[] { Tuple.Create("traceLevel", "1") };
            if (DatabaseSelectorTracer.ShouldTrace(methodName, returnConfig, returnNames, returnValues))
            {
                DatabaseSelectorTracer.TraceLeave(methodName, returnConfig, startTicks, Stopwatch.GetTimestamp(), returnNames, returnValues);
            }

            return result;
        }
        #endregion
        #region IncomeCategory 
        /// <summary>
        /// This is the only async method here. It awaits Entity Framework's ToListAsync over the
        /// whole IncomeCategory set, with no filter or ordering, and the rows are detached through
        /// AsNoTracking.
        /// </summary>
        public static async Task<List<IncomeCategory>> SelectAllIncomeCategories(this IRenveFenDbContext db)
        {
            const string methodName = "SelectAllIncomeCategories(IRenveFenDbContext)";
            var argNames = new[] { "db" };
            var argValues = new object[] { db };
            // Unlike the other methods, the start timestamp is taken before the ShouldTrace check
            // and whether or not entry is traced, so the return trace always has a real start
            // time.
            long startTicks = Stopwatch.GetTimestamp();
            // Entry tracing gets an empty settings array rather than traceLevel "1", so
            // ShouldTrace may reach a different decision for entry than for the return trace
            // below.
            var enterConfig = new Tuple<string, string>[0];
            if (DatabaseSelectorTracer.ShouldTrace(methodName, enterConfig, argNames, argValues))
            {
                DatabaseSelectorTracer.TraceEnter(methodName, enterConfig, argNames, argValues);
            }
            // There is no try/catch around this await, so a failing query surfaces through the
            // returned Task with no exception trace written.
            var result = await db.IncomeCategory.AsNoTracking().ToListAsync();

            var returnNames = new string[] { null };
            var returnValues = new object[] { result };
            var returnConfig = new[] { Tuple.Create("traceLevel", "1") };
            if (DatabaseSelectorTracer.ShouldTrace(methodName, returnConfig, returnNames, returnValues))
            {
                DatabaseSelectorTracer.TraceLeave(methodName, returnConfig, startTicks, Stopwatch.GetTimestamp(), returnNames, returnValues);
            }

            return result;
        }
        /// <summary>
        /// Returns detached income categories whose CategoryCode equals code, sorted ascending by
        /// Sequence. When no category matches, the result is an empty list.
        /// </summary>
        public static List<IncomeCategory> SelectIncomeCategoriesByCode(this IRenveFenDbContext db, string code)
        {
            const string methodName = "SelectIncomeCategoriesByCode(IRenveFenDbContext, String)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var argNames = new[] { "db", "code" };
            var argValues = new object[] { db, code };
            long startTicks = 0;
            if (DatabaseSelectorTracer.ShouldTrace(methodName, traceConfig, argNames, argValues))
            {
                DatabaseSelectorTracer.TraceEnter(methodName, traceConfig, argNames, argValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            List<IncomeCategory> result;
            try
            {
                // The database does the Sequence ordering, so rows with sequences 5, 1 and 2 come
                // back as 1, 2, 5 whatever order they were inserted in.
                result = db.IncomeCategory.AsNoTracking()
                    .Where(x => x.CategoryCode == code)
                    .OrderBy(x => x.Sequence)
                    .ToList();
            }
            catch (Exception exception)
            {
                var errorNames = new[] { "$exception" };
                var errorValues = new object[] { exception };
                var errorConfig = new[] { Tuple.Create("traceLevel", "1") };
                if (DatabaseSelectorTracer.ShouldTrace(methodName, errorConfig, errorNames, errorValues))
                {
                    DatabaseSelectorTracer.TraceLeave(methodName, errorConfig, startTicks, Stopwatch.GetTimestamp(), errorNames, errorValues);
                }
                throw;
            }

            var returnNames = new string[] { null };
            var returnValues = new object[] { result };
            var returnConfig = new[] { Tuple.Create("traceLevel", "1") };
            if (DatabaseSelectorTracer.ShouldTrace(methodName, returnConfig, returnNames, returnValues))
            {
                DatabaseSelectorTracer.TraceLeave(methodName, returnConfig, startTicks, Stopwatch.GetTimestamp(), returnNames, returnValues);
            }

            return result;
        }
        /// <summary>
        /// Tracked lookup of one IncomeCategory by IncomeCategoryID. It follows the same rules as
        /// TrackGLRMapping: an empty entity when the row is missing, and a traced exception when
        /// the ID matches more than one row.
        /// </summary>
        public static IncomeCategory TrackIncomeCategory(this IRenveFenDbContext db, int incomeCategoryID)
        {
            const string methodName = "TrackIncomeCategory(IRenveFenDbContext, Int32)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var argNames = new[] { "db", "incomeCategoryID" };
            var argValues = new object[] { db, incomeCategoryID };
            long startTicks = 0;
            if (DatabaseSelectorTracer.ShouldTrace(methodName, traceConfig, argNames, argValues))
            {
                DatabaseSelectorTracer.TraceEnter(methodName, traceConfig, argNames, argValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            IncomeCategory result;
            try
            {
                // The fallback entity is not added to the context; only a category actually found
                // in the database is attached.
                result = db.IncomeCategory.SingleOrDefault(x => x.IncomeCategoryID == incomeCategoryID) ?? new IncomeCategory();
            }
            catch (Exception exception)
            {
                var errorNames = new[] { "$exception" };
                var errorValues = new object[] { exception };
                var errorConfig = new[] { Tuple.Create("traceLevel", "1") };
                if (DatabaseSelectorTracer.ShouldTrace(methodName, errorConfig, errorNames, errorValues))
                {
                    DatabaseSelectorTracer.TraceLeave(methodName, errorConfig, startTicks, Stopwatch.GetTimestamp(), errorNames, errorValues);
                }
                throw;
            }

            var returnNames = new string[] { null };
            var returnValues = new object[] { result };
            var returnConfig = new[] { Tuple.Create("traceLevel", "1") };
            if (DatabaseSelectorTracer.ShouldTrace(methodName, returnConfig, returnNames, returnValues))
            {
                DatabaseSelectorTracer.TraceLeave(methodName, returnConfig, startTicks, Stopwatch.GetTimestamp(), returnNames, returnValues);
            }

            return result;
        }
        /// <summary>
        /// Tracked twin of SelectIncomeCategoriesByCode. It uses the same CategoryCode filter and
        /// Sequence ordering, but the returned entities stay attached to the context.
        /// </summary>
        public static List<IncomeCategory> TrackIncomeCategoriesByCode(this IRenveFenDbContext db, string code)
        {
            const string methodName = "TrackIncomeCategoriesByCode(IRenveFenDbContext, String)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var argNames = new[] { "db", "code" };
            var argValues = new object[] { db, code };
            long startTicks = 0;
            if (DatabaseSelectorTracer.ShouldTrace(methodName, traceConfig, argNames, argValues))
            {
                DatabaseSelectorTracer.TraceEnter(methodName, traceConfig, argNames, argValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            List<IncomeCategory> result;
            try
            {
                // Without AsNoTracking, each loaded category is attached to the context, so
                // several calls on one context share entity instances for the same rows.
                result = db.IncomeCategory
                    .Where(x => x.CategoryCode == code)
                    .OrderBy(x => x.Sequence)
                    .ToList();
            }
            catch (Exception exception)
            {
                var errorNames = new[] { "$exception" };
                var errorValues = new object[] { exception };
                var errorConfig = new[] { Tuple.Create("traceLevel", "1") };
                if (DatabaseSelectorTracer.ShouldTrace(methodName, errorConfig, errorNames, errorValues))
                {
                    DatabaseSelectorTracer.TraceLeave(methodName, errorConfig, startTicks, Stopwatch.GetTimestamp(), errorNames, errorValues);
                }
                throw;
            }

            var returnNames = new string[] { null };
            var returnValues = new object[] { result };
            var returnConfig = new[] { Tuple.Create("traceLevel", "1") };
            if (DatabaseSelectorTracer.ShouldTrace(methodName, returnConfig, returnNames, returnValues))
            {
                DatabaseSelectorTracer.TraceLeave(methodName, returnConfig, startTicks, Stopwatch.GetTimestamp(), returnNames, returnValues);
            }

            return result;
        }
        #endregion
        #region CTLHeader
        /// <summary>
        /// Loads the whole CTLHeader table as detached entities. There is no filter or paging, so
        /// the list grows with the table.
        /// </summary>
        public static List<CTLHeader> SelectAllCTLHeaders(this IRenveFenDbContext db)
        {
            const string methodName = "SelectAllCTLHeaders(IRenveFenDbContext)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var argNames = new[] { "db" };
            var argValues = new object[] { db };
            long startTicks = 0;
            if (DatabaseSelectorTracer.ShouldTrace(methodName, traceConfig, argNames, argValues))
            {
                DatabaseSelectorTracer.TraceEnter(methodName, traceConfig, argNames, argValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            List<CTLHeader> result;
            try
            {
                // AsNoTracking keeps these rows out of the context, so editing them changes
                // nothing in the database unless the caller attaches them.
                result = db.CTLHeader.AsNoTracking()
                    .ToList();
            }
            catch (Exception exception)
            {
                var errorNames = new[] { "$exception" };
                var errorValues = new object[] { exception };
                var errorConfig = new[] { Tuple.Create("traceLevel", "1") };
                if (DatabaseSelectorTracer.ShouldTrace(methodName, errorConfig, errorNames, errorValues))
                {
                    DatabaseSelectorTracer.TraceLeave(methodName, errorConfig, startTicks, Stopwatch.GetTimestamp(), errorNames, errorValues);
                }
                throw;
            }

            var returnNames = new string[] { null };
            var returnValues = new object[] { result };
            var returnConfig = new[] { Tuple.Create("traceLevel", "1") };
            if (DatabaseSelectorTracer.ShouldTrace(methodName, returnConfig, returnNames, returnValues))
            {
                DatabaseSelectorTracer.TraceLeave(methodName, returnConfig, startTicks, Stopwatch.GetTimestamp(), returnNames, returnValues);
            }

            return result;
        }
        /// <summary>
        /// Looks up one detached CTLHeader whose CTLHeaderID equals the itlHeaderID argument. If
        /// there is no match, a new CTLHeader is returned instead of null.
        /// </summary>
        public static CTLHeader SelectCTLHeader(this IRenveFenDbContext db, int itlHeaderID)
        {
            const string methodName = "SelectCTLHeader(IRenveFenDbContext, Int32)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var argNames = new[] { "db", "itlHeaderID" };
            var argValues = new object[] { db, itlHeaderID };
            long startTicks = 0;
            if (DatabaseSelectorTracer.ShouldTrace(methodName, traceConfig, argNames, argValues))
            {
                DatabaseSelectorTracer.TraceEnter(methodName, traceConfig, argNames, argValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            CTLHeader result;
            try
            {
                // SingleOrDefault throws when more than one header has the given ID. The exception
                // is traced as "$exception" below and then rethrown to the caller.
                result = db.CTLHeader.AsNoTracking().SingleOrDefault(x => x.CTLHeaderID == itlHeaderID)
                        ?? new CTLHeader();
            }
            catch (Exception exception)
            {
                var errorNames = new[] { "$exception" };
                var errorValues = new object[] { exception };
                var errorConfig = new[] { Tuple.Create("traceLevel", "1") };
                if (DatabaseSelectorTracer.ShouldTrace(methodName, errorConfig, errorNames, errorValues))
                {
                    DatabaseSelectorTracer.TraceLeave(methodName, errorConfig, startTicks, Stopwatch.GetTimestamp(), errorNames, errorValues);
                }
                throw;
            }

            var returnNames = new string[] { null };
            var returnValues = new object[] { result };
            var returnConfig = new[] { Tuple.Create("traceLevel", "1") };
            if (DatabaseSelectorTracer.ShouldTrace(methodName, returnConfig, returnNames, returnValues))
            {
                DatabaseSelectorTracer.TraceLeave(methodName, returnConfig, startTicks, Stopwatch.GetTimestamp(), returnNames, returnValues);
            }

            return result;
        }
        /// <summary>
        /// Finds the CTLHeader for one tax period. Because SingleOrDefault is used, the data must
        /// hold at most one header per TaxPeriodID, or the call throws.
        /// </summary>
        public static CTLHeader SelectCTLHeaderByTaxPeriod(this IRenveFenDbContext db, int taxPeriodID)
        {
            const string methodName = "SelectCTLHeaderByTaxPeriod(IRenveFenDbContext, Int32)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var argNames = new[] { "db", "taxPeriodID" };
            var argValues = new object[] { db, taxPeriodID };
            long startTicks = 0;
            if (DatabaseSelectorTracer.ShouldTrace(methodName, traceConfig, argNames, argValues))
            {
                DatabaseSelectorTracer.TraceEnter(methodName, traceConfig, argNames, argValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            CTLHeader result;
            try
            {
                // A period with no header returns an empty CTLHeader. For example, taxPeriodID 7
                // with no matching row gives a new instance rather than null, and that instance is
                // detached.
                result = db.CTLHeader.AsNoTracking().SingleOrDefault(x => x.TaxPeriodID == taxPeriodID)
                       ?? new CTLHeader();
            }
            catch (Exception exception)
            {
                var errorNames = new[] { "$exception" };
                var errorValues = new object[] { exception };
                var errorConfig = new[] { Tuple.Create("traceLevel", "1") };
                if (DatabaseSelectorTracer.ShouldTrace(methodName, errorConfig, errorNames, errorValues))
                {
                    DatabaseSelectorTracer.TraceLeave(methodName, errorConfig, startTicks, Stopwatch.GetTimestamp(), errorNames, errorValues);
                }
                // The rethrow keeps the original exception, so a duplicate header per period
                // reaches the caller unchanged after it has been traced.
                throw;
            }

            var returnNames = new string[] { null };
            var returnValues = new object[] { result };
            var returnConfig = new[] { Tuple.Create("traceLevel", "1") };
            if (DatabaseSelectorTracer.ShouldTrace(methodName, returnConfig, returnNames, returnValues))
            {
                DatabaseSelectorTracer.TraceLeave(methodName, returnConfig, startTicks, Stopwatch.GetTimestamp(), returnNames, returnValues);
            }

            return result;
        }
        #endregion
    }
}
