/*
 * Caches each company's income categories in memory, loading them once per company from the
 * database context and answering later lookups from the dictionary. Find checks the cache first
 * and, only when the company has no entry, queries the company with its categories, stores a copy
 * of the list and then searches it. Both methods wrap their work in the same trace pattern: entry
 * and exit are logged only when the logger agrees, and an exception is logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using System.Diagnostics;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;

namespace RenveFen.Logic
{
    public class CompanyIncomeCategoryCache
    {
        private static readonly LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(CompanyIncomeCategoryCache));

        private readonly IRenveFenDbContext _db;

        /// <summary>
        /// Keyed by company ID; each value is a copy of that company's category collection. The
        /// shown code never removes entries, so a company's list stays as first loaded for the life
        /// of the cache.
        /// </summary>
        private readonly Dictionary<int, List<CompanyIncomeCategory>> _dataStore;

        public CompanyIncomeCategoryCache(IRenveFenDbContext db)
        {
            const string traceSignature = ".ctor(IRenveFenDbContext)";
            var traceAttributes = new[] { Tuple.Create("traceLevel", "3") };
            var traceNames = new[] { "db" };
            var traceValues = new object[] { db };
            // Stays zero when entry tracing is skipped, so a later TraceLeave then receives zero
            // as its start time.
            long startTimestamp = default;
            if (Logger.ShouldTrace(traceSignature, traceAttributes, traceNames, traceValues))
            {
                Logger.TraceEnter(traceSignature, traceAttributes, traceNames, traceValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            try
            {
                _db = db;
                _dataStore = new Dictionary<int, List<CompanyIncomeCategory>>();
            }
            catch (System.Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (Logger.ShouldTrace(traceSignature, traceAttributes, exceptionNames, exceptionValues))
                {
                    Logger.TraceLeave(traceSignature, traceAttributes, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                // A bare throw rethrows the same exception with its stack trace after it has been
                // traced.
                throw;
            }

            if (Logger.ShouldTrace(traceSignature, traceAttributes, null, null))
            {
                Logger.TraceLeave(traceSignature, traceAttributes, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        public CompanyIncomeCategory Find(int companyId, int companyIncomeCategoryId)
        {
            const string traceSignature = "Find(Int32, Int32)";
            var traceAttributes = new[] { Tuple.Create("traceLevel", "1") };
            var traceNames = new[] { "companyId", "companyIncomeCategoryId" };
            var traceValues = new object[] { companyId, companyIncomeCategoryId };
            long startTimestamp = default;
            if (Logger.ShouldTrace(traceSignature, traceAttributes, traceNames, traceValues))
            {
                Logger.TraceEnter(traceSignature, traceAttributes, traceNames, traceValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            CompanyIncomeCategory result;
            try
            {
                CompanyIncomeCategory result1 = null;
                // For a cached company, Single throws when the category ID matches no entry or
                // more than one, so the database is not consulted again for that company.
                if (_dataStore.TryGetValue(companyId, out var list))
                {
                    result1 = list.Single(x => x.CompanyIncomeCategoryID == companyIncomeCategoryId);
                }

                // Only the uncached case reaches this branch, because the cached path either finds
                // a match or throws.
                if (result1 == null)
                {
                    // Include loads the company and its categories in one query; Single throws if
                    // no company, or more than one, has this ID.
                    var company = _db.Company.Include(x => x.CompanyIncomeCategory)
                        .Single(x => x.CompanyID == companyId);
                    // Add cannot hit an existing key here, since this runs only when TryGetValue
                    // found none.
                    _dataStore.Add(companyId, new List<CompanyIncomeCategory>(company.CompanyIncomeCategory));
                    result1 = _dataStore[companyId].Single(x =>
                        x.CompanyIncomeCategoryID == companyIncomeCategoryId);
                }

                result = result1;
            }
            catch (System.Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (Logger.ShouldTrace(traceSignature, traceAttributes, exceptionNames, exceptionValues))
                {
                    Logger.TraceLeave(traceSignature, traceAttributes, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }

            // A single null name marks the traced value as the method's return value rather than a
            // parameter.
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (Logger.ShouldTrace(traceSignature, traceAttributes, resultNames, resultValues))
            {
                Logger.TraceLeave(traceSignature, traceAttributes, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }

            return result;
        }
    }
}
