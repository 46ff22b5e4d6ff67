using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
    public static partial class DatabaseSelector
    {
        /// <summary>
        /// One logger is shared by all the static selectors in this partial class.
        /// </summary>
        private static LoggerAdapter traceLog = LogManagerAdapter.GetLogger(typeof(DatabaseSelector));

#if OTHER_VERSION // other version of SelectAllCountryCodes; the copy built is the extension method in DatabaseSelector.BusinessActivitiesAndCountryCodes.cs
        /// <summary>
        /// Returns every country code sorted by Country. An empty table gives an empty list rather
        /// than null.
        /// </summary>
        public static async Task<List<CountryCode>> SelectAllCountryCodes(IRenveFenDbContext db)
        {
            // The same tag list goes to both the enter and leave calls, so both records carry
            // trace level 1.
            var lTraceMessageCollection = new[] { Tuple.Create<string, string>("traceLevel", "1") };

            traceLog.TraceEnter("SelectAllCountryCodes(IRenveFenDbContext)", lTraceMessageCollection, new[] { "db" }, new object[] { db });

            // The start is taken after TraceEnter, so the time spent logging the entry is left out
            // of the measured duration. The raw Stopwatch ticks are handed to the tracer.
            var timer = Stopwatch.GetTimestamp();

            try
            {
                // Without AsNoTracking these entities are tracked by db, so edits to the returned
                // objects can be saved through the same context.
                var lCollection = await db.CountryCode.OrderBy(x => x.Country).ToListAsync();

                // The null name marks the traced value as the method's return value, not a named
                // parameter.
                traceLog.TraceLeave("SelectAllCountryCodes(IRenveFenDbContext)", lTraceMessageCollection, timer, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { lCollection });

                return lCollection;
            }
            catch (Exception ex) 
            {
                // The failure is traced under the "$exception" name with the same start timestamp.
                // A bare throw then rethrows while keeping the original stack trace for callers.
                traceLog.TraceLeave("SelectAllCountryCodes(IRenveFenDbContext)", lTraceMessageCollection, timer, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });

                throw;
            }
        }
#endif

#if OTHER_VERSION // other version of SelectAllCurrencies; the copy built is the extension method in DatabaseSelector.RenveFenDbContext.cs
        public static async Task<List<Currency>> SelectAllCurrencies(IRenveFenDbContext db)
        {
            var lTraceMessageCollection = new[] { Tuple.Create<string, string>("traceLevel", "1") };

            traceLog.TraceEnter("SelectAllCurrencies(IRenveFenDbContext)", lTraceMessageCollection, new[] { "db" }, new object[] { db });

            var timer = Stopwatch.GetTimestamp();

            try
            {
                // The order comes only from the SQL text in CURRENCIES_SELECT_ALL, since no
                // OrderBy is applied here. Database.SqlQuery returns objects the context does not
                // track, so edits to them are never saved.
                var lCollection = await db.Database.SqlQuery<Currency>(CURRENCIES_SELECT_ALL).ToListAsync();

                traceLog.TraceLeave("SelectAllCurrencies(IRenveFenDbContext)", lTraceMessageCollection, timer, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { lCollection });

                return lCollection;
            }
            catch (Exception ex)
            {
                traceLog.TraceLeave("SelectAllCurrencies(IRenveFenDbContext)", lTraceMessageCollection, timer, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });

                throw;
            }
        }
#endif

        public static async Task<List<ERHeader>> SelectAllERHeaders(this IRenveFenDbContext db)
        {
            var lTraceMessageCollection = new[] { Tuple.Create<string, string>("traceLevel", "1") };

            traceLog.TraceEnter("SelectAllERHeaders(IRenveFenDbContext)", lTraceMessageCollection, new[] { "db" }, new object[] { db });

            var timer = Stopwatch.GetTimestamp();

            try
            {
                // No OrderBy here, so the row order is whatever the database returns and may
                // change between calls.
                var lCollection = await db.ERHeader.ToListAsync();

                traceLog.TraceLeave("SelectAllERHeaders(IRenveFenDbContext)", lTraceMessageCollection, timer, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { lCollection });

                return lCollection;
            }
            catch (Exception ex)
            {
                traceLog.TraceLeave("SelectAllERHeaders(IRenveFenDbContext)", lTraceMessageCollection, timer, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });

                throw;
            }
        }

        public static async Task<List<Group>> SelectAllGroupsExceptCBC(this IRenveFenDbContext db)
        {
            var lTraceMessageCollection = new[] { Tuple.Create<string, string>("traceLevel", "1") };

            traceLog.TraceEnter("SelectAllGroupsExceptCBC(IRenveFenDbContext)", lTraceMessageCollection, new[] { "db" }, new object[] { db });

            var timer = Stopwatch.GetTimestamp();

            try
            {
                // Only rows whose IsCBCGroup compares equal to false are kept. If that column is
                // nullable, rows holding null are excluded as well.
                var lCollection = await db.Group.Where(x => x.IsCBCGroup == false).OrderBy(x => x.GroupName).ToListAsync();

                traceLog.TraceLeave("SelectAllGroupsExceptCBC(IRenveFenDbContext)", lTraceMessageCollection, timer, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { lCollection });

                return lCollection;
            }
            catch (Exception ex)
            {
                traceLog.TraceLeave("SelectAllGroupsExceptCBC(IRenveFenDbContext)", lTraceMessageCollection, timer, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });

                throw;
            }
        }

#if OTHER_VERSION // other version of SelectAllIncomeCategories; the copy built is the extension method in DatabaseSelector.IncomeCategoriesAndCTLHeaders.cs
        public static async Task<List<IncomeCategory>> SelectAllIncomeCategories(IRenveFenDbContext db)
        {
            var lTraceMessageCollection = new[] { Tuple.Create<string, string>("traceLevel", "1") };

            traceLog.TraceEnter("SelectAllIncomeCategories(IRenveFenDbContext)", lTraceMessageCollection, new[] { "db" }, new object[] { db });

            var timer = Stopwatch.GetTimestamp();

            try
            {
                // AsNoTracking returns detached entities, so changes made to them are not picked
                // up by SaveChanges on this context.
                var lCollection = await db.IncomeCategory.AsNoTracking().OrderBy(x => x.Sequence).ToListAsync();

                traceLog.TraceLeave("SelectAllIncomeCategories(IRenveFenDbContext)", lTraceMessageCollection, timer, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { lCollection });

                return lCollection;
            }
            catch (Exception ex)
            {
                traceLog.TraceLeave("SelectAllIncomeCategories(IRenveFenDbContext)", lTraceMessageCollection, timer, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });

                throw;
            }
        }
#endif

#if OTHER_VERSION // other version of SelectAllReferenceCodes; the copy built is the extension method in DatabaseSelector.RenveFenDbContext.cs
        public static async Task<List<ReferenceCode>> SelectAllReferenceCodes(IRenveFenDbContext db)
        {
            var lTraceMessageCollection = new[] { Tuple.Create<string, string>("traceLevel", "1") };

            traceLog.TraceEnter("SelectAllReferenceCodes(IRenveFenDbContext)", lTraceMessageCollection, new[] { "db" }, new object[] { db });

            var timer = Stopwatch.GetTimestamp();

            try
            {
                // This gives a stable display order: rows are grouped by ReferenceTypeID, sorted
                // by Code within a type, and Description breaks ties between equal codes.
                var lCollection = await db.ReferenceCode.AsNoTracking().OrderBy(rc => rc.ReferenceTypeID).ThenBy(rc => rc.Code).ThenBy(rc => rc.Description).ToListAsync();

                traceLog.TraceLeave("SelectAllReferenceCodes(IRenveFenDbContext)", lTraceMessageCollection, timer, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { lCollection });

                return lCollection;
            }
            catch (Exception ex)
            {
                traceLog.TraceLeave("SelectAllReferenceCodes(IRenveFenDbContext)", lTraceMessageCollection, timer, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });

                throw;
            }
        }
#endif

#if OTHER_VERSION // other version of SelectAllReferenceTypes; the copy built is the extension method in DatabaseSelector.ReferenceTypesAndCalculationGroups.cs
        public static async Task<List<ReferenceType>> SelectAllReferenceTypes(IRenveFenDbContext db)
        {
            var lTraceMessageCollection = new[] { Tuple.Create<string, string>("traceLevel", "1") };

            traceLog.TraceEnter("SelectAllReferenceTypes(IRenveFenDbContext)", lTraceMessageCollection, new[] { "db" }, new object[] { db });

            var timer = Stopwatch.GetTimestamp();

            try
            {
                // AsNoTracking returns detached entities, so changes made to them are not picked
                // up by SaveChanges on this context.
                var lCollection = await db.ReferenceType.AsNoTracking().OrderBy(x => x.Sequence).ToListAsync();

                traceLog.TraceLeave("SelectAllReferenceTypes(IRenveFenDbContext)", lTraceMessageCollection, timer, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { lCollection });

                return lCollection;
            }
            catch (Exception ex)
            {
                traceLog.TraceLeave("SelectAllReferenceTypes(IRenveFenDbContext)", lTraceMessageCollection, timer, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });

                throw;
            }
        }
#endif
    }
}
