/*
 * Reads tax years, company journals and journal templates from the database context as extension
 * methods. It uses LINQ over entity sets or raw SQL text held in constants of the same partial
 * class. Every method wraps its one query in the same tracing envelope: it asks
 * DatabaseSelectorTracer whether to trace, records entry with parameter names and values, runs the
 * query in a try block, traces and rethrows any exception, and traces the result before returning
 * it. The Track methods load rows through the entity sets, while most company journal and template
 * selects use Database.SqlQuery, whose results the context does not track. Most single-row lookups
 * fall back to a new empty entity when nothing matches; SelectCompanyJournalFirstByCompany is the
 * exception and can return null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using RenveFen.Tracer;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using MoreLinq;

namespace RenveFen.Framework.Model
{
    public static partial class DatabaseSelector
    {
        #region Selects

        #region TaxYear

        /// <summary>
        /// Returns the TaxYear set as an unexecuted query, so filters that callers add still run in
        /// the database. Because nothing is enumerated here, errors raised when the query later
        /// runs happen outside this try block and are not traced by it.
        /// </summary>
        public static IQueryable<TaxYear> SelectAllTaxYears(this IRenveFenDbContext db)
        {
            // This signature text names the call in every ShouldTrace, TraceEnter and TraceLeave
            // call below, so keep it in step with the real signature when parameters change; each
            // method in the class carries its own text in the same format.
            const string method = "SelectAllTaxYears(IRenveFenDbContext)";
            // A single name-value pair with traceLevel set to "1" goes with every tracer call in
            // this method; all methods in this class build the same pair.
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            // Names and values are parallel arrays: entry i of one labels entry i of the other, so
            // both must follow the method's parameter order.
            var parameterNames = new[] { "db" };
            var parameterValues = new object[] { db };
            // The timestamp stays 0 unless entry tracing runs, and TraceLeave receives whatever
            // value it holds, so a start time is only captured when the entry was traced.
            long startTimestamp = 0;
            if (DatabaseSelectorTracer.ShouldTrace(method, traceConfig, parameterNames, parameterValues))
            {
                DatabaseSelectorTracer.TraceEnter(method, traceConfig, parameterNames, parameterValues);
                // The timestamp is taken after TraceEnter returns, so the tracer's own entry work
                // is not counted in the span handed to TraceLeave.
                startTimestamp = Stopwatch.GetTimestamp();
            }

            // The result is declared outside the try so it can be traced and returned after it;
            // the catch always rethrows, so the compiler treats the variable as assigned below.
            IQueryable<TaxYear> result;
            try
            {
                result = db.TaxYear;
            }
            catch (Exception e)
            {
                // A failure is reported under the name "$exception", which sets it apart from the
                // null name used for a normal result.
                var errorNames = new[] { "$exception" };
                var errorValues = new object[] { e };
                if (DatabaseSelectorTracer.ShouldTrace(method, traceConfig, errorNames, errorValues))
                {
                    DatabaseSelectorTracer.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), errorNames, errorValues);
                }
                // A bare throw rethrows the original exception with its stack trace intact, so
                // callers see the query error itself; tracing only observes it.
                throw;
            }

            // The return value is traced under a single null name, the convention every method in
            // this class follows for results.
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (DatabaseSelectorTracer.ShouldTrace(method, traceConfig, resultNames, resultValues))
            {
                DatabaseSelectorTracer.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }


        /// <summary>
        /// Returns every tax year of one company, oldest start date first. ToList runs the query
        /// inside the try, so database errors are traced here, and a company with no tax years
        /// yields an empty list rather than null.
        /// </summary>
        public static List<TaxYear> SelectTaxYearsByCompany(this IRenveFenDbContext db, int companyID)
        {
            const string method = "SelectTaxYearsByCompany(IRenveFenDbContext, Int32)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var parameterNames = new[] { "db", "companyID" };
            var parameterValues = new object[] { db, companyID };
            long startTimestamp = 0;
            if (DatabaseSelectorTracer.ShouldTrace(method, traceConfig, parameterNames, parameterValues))
            {
                DatabaseSelectorTracer.TraceEnter(method, traceConfig, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            List<TaxYear> result;
            try
            {
                // Filtering and ordering are composed before ToList, so both run in the database.
                // For example, years stored with start dates S3, S1, S2 come back as S1, S2, S3.
                result = db.TaxYear.Where(x => x.CompanyID == companyID).OrderBy(x => x.StartDate).ToList();
            }
            catch (Exception e)
            {
                var errorNames = new[] { "$exception" };
                var errorValues = new object[] { e };
                if (DatabaseSelectorTracer.ShouldTrace(method, traceConfig, errorNames, errorValues))
                {
                    DatabaseSelectorTracer.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), errorNames, errorValues);
                }
                throw;
            }

            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (DatabaseSelectorTracer.ShouldTrace(method, traceConfig, resultNames, resultValues))
            {
                DatabaseSelectorTracer.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        /// <summary>
        /// Works like SelectTaxYearsByCompany, except that the list holds only the company's tax
        /// years whose DisplayOnly is false, still ordered by StartDate.
        /// </summary>
        public static List<TaxYear> SelectTaxYearsActualByCompany(this IRenveFenDbContext db, int companyID)
        {
            const string method = "SelectTaxYearsActualByCompany(IRenveFenDbContext, Int32)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var parameterNames = new[] { "db", "companyID" };
            var parameterValues = new object[] { db, companyID };
            long startTimestamp = 0;
            if (DatabaseSelectorTracer.ShouldTrace(method, traceConfig, parameterNames, parameterValues))
            {
                DatabaseSelectorTracer.TraceEnter(method, traceConfig, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            List<TaxYear> result;
            try
            {
                // Both conditions must hold: a row of this company with DisplayOnly true is
                // dropped, as is every row of another company.
                result = db.TaxYear.Where(x => x.CompanyID == companyID && x.DisplayOnly == false).OrderBy(x => x.StartDate).ToList();
            }
            catch (Exception e)
            {
                var errorNames = new[] { "$exception" };
                var errorValues = new object[] { e };
                if (DatabaseSelectorTracer.ShouldTrace(method, traceConfig, errorNames, errorValues))
                {
                    DatabaseSelectorTracer.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), errorNames, errorValues);
                }
                throw;
            }

            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (DatabaseSelectorTracer.ShouldTrace(method, traceConfig, resultNames, resultValues))
            {
                DatabaseSelectorTracer.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }


        /// <summary>
        /// Finds the tax year of the same company that ends most recently before the given one. It
        /// first loads the given year through SelectTaxYear to learn its company and end date. When
        /// no earlier year exists, it returns a new TaxYear rather than null.
        /// </summary>
        public static TaxYear SelectTaxYearPreviousByTaxYear(this IRenveFenDbContext db, int taxYearID)
        {
            const string method = "SelectTaxYearPreviousByTaxYear(IRenveFenDbContext, Int32)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var parameterNames = new[] { "db", "taxYearID" };
            var parameterValues = new object[] { db, taxYearID };
            long startTimestamp = 0;
            if (DatabaseSelectorTracer.ShouldTrace(method, traceConfig, parameterNames, parameterValues))
            {
                DatabaseSelectorTracer.TraceEnter(method, traceConfig, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            TaxYear result;
            try
            {
                // The given year is read first because its CompanyID and EndDate drive the second
                // query; both queries run inside the same try, so a failure in either is traced
                // under this method.
                var thisYear = SelectTaxYear(db, taxYearID);

                // Example: with years ending E1 < E2 < E3 and taxYearID pointing at the year
                // ending E3, the filter keeps E1 and E2, descending order puts E2 first, and that
                // year is returned. For the year ending E1 nothing qualifies, so the empty TaxYear
                // comes back. A year with an equal EndDate is never picked because the test is
                // strictly less than.
                result = db.TaxYear.Where(x => x.CompanyID == thisYear.CompanyID && x.EndDate < thisYear.EndDate).OrderByDescending(x => x.EndDate).FirstOrDefault() ?? new TaxYear();
            }
            catch (Exception e)
            {
                var errorNames = new[] { "$exception" };
                var errorValues = new object[] { e };
                if (DatabaseSelectorTracer.ShouldTrace(method, traceConfig, errorNames, errorValues))
                {
                    DatabaseSelectorTracer.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), errorNames, errorValues);
                }
                throw;
            }

            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (DatabaseSelectorTracer.ShouldTrace(method, traceConfig, resultNames, resultValues))
            {
                DatabaseSelectorTracer.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        #endregion

        #region Tracked Rows

        /// <summary>
        /// Loads one tax year by ID through the TaxYear set. Entity Framework set queries track
        /// their results by default, so changes to the returned entity can be saved through the
        /// same context.
        /// </summary>
        public static TaxYear TrackTaxYear(this IRenveFenDbContext db, int taxYearID)
        {
            const string method = "TrackTaxYear(IRenveFenDbContext, Int32)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var parameterNames = new[] { "db", "taxYearID" };
            var parameterValues = new object[] { db, taxYearID };
            long startTimestamp = 0;
            if (DatabaseSelectorTracer.ShouldTrace(method, traceConfig, parameterNames, parameterValues))
            {
                DatabaseSelectorTracer.TraceEnter(method, traceConfig, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            TaxYear result;
            try
            {
                // SingleOrDefault gives null when no row matches, and the fallback turns that into
                // a new TaxYear the context does not track. If more than one row has this ID,
                // SingleOrDefault throws InvalidOperationException, which is traced and rethrown.
                result = db.TaxYear.SingleOrDefault(x => x.TaxYearID == taxYearID) ?? new TaxYear();
            }
            catch (Exception e)
            {
                var errorNames = new[] { "$exception" };
                var errorValues = new object[] { e };
                if (DatabaseSelectorTracer.ShouldTrace(method, traceConfig, errorNames, errorValues))
                {
                    DatabaseSelectorTracer.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), errorNames, errorValues);
                }
                throw;
            }

            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (DatabaseSelectorTracer.ShouldTrace(method, traceConfig, resultNames, resultValues))
            {
                DatabaseSelectorTracer.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }
        #endregion

        #endregion


        /// <summary>
        /// Returns the company's journals by running the SQL in COMPANYJOURNALS_SELECT_BY_COMPANY
        /// with companyID as its positional parameter. Database.SqlQuery maps result columns to
        /// CompanyJournal properties by name, and the context does not track the objects it
        /// returns.
        /// </summary>
        public static List<CompanyJournal> SelectCompanyJournalsByCompany(this IRenveFenDbContext db, int companyID)
        {
            const string method = "SelectCompanyJournalsByCompany(IRenveFenDbContext, Int32)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var parameterNames = new[] { "db", "companyID" };
            var parameterValues = new object[] { db, companyID };
            long startTimestamp = 0;
            if (DatabaseSelectorTracer.ShouldTrace(method, traceConfig, parameterNames, parameterValues))
            {
                DatabaseSelectorTracer.TraceEnter(method, traceConfig, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            List<CompanyJournal> result;
            try
            {
                // ToList makes the SQL run inside the try, so database errors are traced here. No
                // ordering is added in code, so row order is whatever the SQL text defines.
                result = db.Database.SqlQuery<CompanyJournal>(COMPANYJOURNALS_SELECT_BY_COMPANY, companyID)
                    .ToList();
            }
            catch (Exception e)
            {
                var errorNames = new[] { "$exception" };
                var errorValues = new object[] { e };
                if (DatabaseSelectorTracer.ShouldTrace(method, traceConfig, errorNames, errorValues))
                {
                    DatabaseSelectorTracer.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), errorNames, errorValues);
                }
                throw;
            }

            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (DatabaseSelectorTracer.ShouldTrace(method, traceConfig, resultNames, resultValues))
            {
                DatabaseSelectorTracer.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }


        /// <summary>
        /// Returns the one row produced by COMPANYJOURNAL_SELECT_FIRST_BY_COMPANY, or null when the
        /// query returns nothing. Unlike the other single-row lookups here it has no empty-entity
        /// fallback, so callers must check for null.
        /// </summary>
        public static CompanyJournal SelectCompanyJournalFirstByCompany(this IRenveFenDbContext db, int companyID)
        {
            const string method = "SelectCompanyJournalFirstByCompany(IRenveFenDbContext, Int32)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var parameterNames = new[] { "db", "companyID" };
            var parameterValues = new object[] { db, companyID };
            long startTimestamp = 0;
            if (DatabaseSelectorTracer.ShouldTrace(method, traceConfig, parameterNames, parameterValues))
            {
                DatabaseSelectorTracer.TraceEnter(method, traceConfig, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            CompanyJournal result;
            try
            {
                // SingleOrDefault throws if the SQL yields two or more rows, so the query text
                // itself must narrow the result to at most one row for the company.
                result = db.Database.SqlQuery<CompanyJournal>(COMPANYJOURNAL_SELECT_FIRST_BY_COMPANY, companyID)
                    .SingleOrDefault();
            }
            catch (Exception e)
            {
                var errorNames = new[] { "$exception" };
                var errorValues = new object[] { e };
                if (DatabaseSelectorTracer.ShouldTrace(method, traceConfig, errorNames, errorValues))
                {
                    DatabaseSelectorTracer.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), errorNames, errorValues);
                }
                throw;
            }

            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (DatabaseSelectorTracer.ShouldTrace(method, traceConfig, resultNames, resultValues))
            {
                DatabaseSelectorTracer.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        /// <summary>
        /// Looks up one company journal by company and code through raw SQL. The arguments are
        /// passed positionally as companyID then code, and that order must match the parameter
        /// order in COMPANYJOURNAL_SELECT_BY_COMPANY_CODE.
        /// </summary>
        public static CompanyJournal SelectCompanyJournalByCompanyAndCode(this IRenveFenDbContext db, int companyID, string code)
        {
            const string method = "SelectCompanyJournalByCompanyAndCode(IRenveFenDbContext, Int32, String)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var parameterNames = new[] { "db", "companyID", "code" };
            var parameterValues = new object[] { db, companyID, code };
            long startTimestamp = 0;
            if (DatabaseSelectorTracer.ShouldTrace(method, traceConfig, parameterNames, parameterValues))
            {
                DatabaseSelectorTracer.TraceEnter(method, traceConfig, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            CompanyJournal result;
            try
            {
                // No match yields a new, untracked CompanyJournal instead of null; more than one
                // match makes SingleOrDefault throw, which is traced and rethrown.
                result = db.Database.SqlQuery<CompanyJournal>(COMPANYJOURNAL_SELECT_BY_COMPANY_CODE, companyID, code)
                             .SingleOrDefault() ?? new CompanyJournal();
            }
            catch (Exception e)
            {
                var errorNames = new[] { "$exception" };
                var errorValues = new object[] { e };
                if (DatabaseSelectorTracer.ShouldTrace(method, traceConfig, errorNames, errorValues))
                {
                    DatabaseSelectorTracer.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), errorNames, errorValues);
                }
                throw;
            }

            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (DatabaseSelectorTracer.ShouldTrace(method, traceConfig, resultNames, resultValues))
            {
                DatabaseSelectorTracer.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        #region Tracked Rows

        /// <summary>
        /// Loads one company journal by its 64-bit ID through the CompanyJournal set's SqlQuery.
        /// Unlike Database.SqlQuery in the select methods, that call returns entities the context
        /// tracks. A missing ID yields a new CompanyJournal.
        /// </summary>
        public static CompanyJournal TrackCompanyJournal(this IRenveFenDbContext db, long companyJournalID)
        {
            const string method = "TrackCompanyJournal(IRenveFenDbContext, Int64)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var parameterNames = new[] { "db", "companyJournalID" };
            var parameterValues = new object[] { db, companyJournalID };
            long startTimestamp = 0;
            if (DatabaseSelectorTracer.ShouldTrace(method, traceConfig, parameterNames, parameterValues))
            {
                DatabaseSelectorTracer.TraceEnter(method, traceConfig, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            CompanyJournal result;
            try
            {
                // DbSet.SqlQuery materializes entities of the set's type, so the SQL in
                // COMPANYJOURNAL_SELECT must return full CompanyJournal rows for the mapping to
                // succeed.
                result = db.CompanyJournal.SqlQuery(COMPANYJOURNAL_SELECT, companyJournalID)
                             .SingleOrDefault() ?? new CompanyJournal();
            }
            catch (Exception e)
            {
                var errorNames = new[] { "$exception" };
                var errorValues = new object[] { e };
                if (DatabaseSelectorTracer.ShouldTrace(method, traceConfig, errorNames, errorValues))
                {
                    DatabaseSelectorTracer.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), errorNames, errorValues);
                }
                throw;
            }

            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (DatabaseSelectorTracer.ShouldTrace(method, traceConfig, resultNames, resultValues))
            {
                DatabaseSelectorTracer.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        /// <summary>
        /// Runs the same SQL as SelectCompanyJournalsByCompany but through the CompanyJournal set,
        /// so the listed journals are tracked and edits to them can be saved through this context.
        /// An empty list comes back when the company has none.
        /// </summary>
        public static List<CompanyJournal> TrackCompanyJournalsByCompany(this IRenveFenDbContext db, int companyID)
        {
            const string method = "TrackCompanyJournalsByCompany(IRenveFenDbContext, Int32)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var parameterNames = new[] { "db", "companyID" };
            var parameterValues = new object[] { db, companyID };
            long startTimestamp = 0;
            if (DatabaseSelectorTracer.ShouldTrace(method, traceConfig, parameterNames, parameterValues))
            {
                DatabaseSelectorTracer.TraceEnter(method, traceConfig, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            List<CompanyJournal> result;
            try
            {
                // The SQL constant is shared with the untracked select, so the two methods return
                // the same rows and any change to that query affects both.
                result = db.CompanyJournal.SqlQuery(COMPANYJOURNALS_SELECT_BY_COMPANY, companyID).ToList();
            }
            catch (Exception e)
            {
                var errorNames = new[] { "$exception" };
                var errorValues = new object[] { e };
                if (DatabaseSelectorTracer.ShouldTrace(method, traceConfig, errorNames, errorValues))
                {
                    DatabaseSelectorTracer.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), errorNames, errorValues);
                }
                throw;
            }

            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (DatabaseSelectorTracer.ShouldTrace(method, traceConfig, resultNames, resultValues))
            {
                DatabaseSelectorTracer.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }
        #endregion

        #region JournalTemplates


        /// <summary>
        /// Returns every journal template from JOURNALTEMPLATES_SELECT_ALL as objects the context
        /// does not track. The query takes no parameters, so only db is traced on entry.
        /// </summary>
        public static List<JournalTemplate> SelectAllJournalTemplates(this IRenveFenDbContext db)
        {
            const string method = "SelectAllJournalTemplates(IRenveFenDbContext)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var parameterNames = new[] { "db" };
            var parameterValues = new object[] { db };
            long startTimestamp = 0;
            if (DatabaseSelectorTracer.ShouldTrace(method, traceConfig, parameterNames, parameterValues))
            {
                DatabaseSelectorTracer.TraceEnter(method, traceConfig, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            List<JournalTemplate> result;
            try
            {
                // ToList runs the query within the try, so failures are traced; an empty table
                // gives an empty list rather than null.
                result = db.Database.SqlQuery<JournalTemplate>(JOURNALTEMPLATES_SELECT_ALL).ToList();
            }
            catch (Exception e)
            {
                var errorNames = new[] { "$exception" };
                var errorValues = new object[] { e };
                if (DatabaseSelectorTracer.ShouldTrace(method, traceConfig, errorNames, errorValues))
                {
                    DatabaseSelectorTracer.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), errorNames, errorValues);
                }
                throw;
            }

            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (DatabaseSelectorTracer.ShouldTrace(method, traceConfig, resultNames, resultValues))
            {
                DatabaseSelectorTracer.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        #region Tracked Rows

        /// <summary>
        /// Loads one journal template by ID through the JournalTemplate set, so the context tracks
        /// it. No match gives a new, untracked JournalTemplate.
        /// </summary>
        public static JournalTemplate TrackJournalTemplate(this IRenveFenDbContext db, int journalTemplateID)
        {
            const string method = "TrackJournalTemplate(IRenveFenDbContext, Int32)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var parameterNames = new[] { "db", "journalTemplateID" };
            var parameterValues = new object[] { db, journalTemplateID };
            long startTimestamp = 0;
            if (DatabaseSelectorTracer.ShouldTrace(method, traceConfig, parameterNames, parameterValues))
            {
                DatabaseSelectorTracer.TraceEnter(method, traceConfig, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            JournalTemplate result;
            try
            {
                // A duplicate ID makes SingleOrDefault throw InvalidOperationException, which
                // reaches the catch below and is traced before being rethrown.
                result = db.JournalTemplate.SqlQuery(JOURNALTEMPLATE_SELECT, journalTemplateID)
                             .SingleOrDefault() ?? new JournalTemplate();
            }
            catch (Exception e)
            {
                var errorNames = new[] { "$exception" };
                var errorValues = new object[] { e };
                if (DatabaseSelectorTracer.ShouldTrace(method, traceConfig, errorNames, errorValues))
                {
                    DatabaseSelectorTracer.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), errorNames, errorValues);
                }
                throw;
            }

            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (DatabaseSelectorTracer.ShouldTrace(method, traceConfig, resultNames, resultValues))
            {
                DatabaseSelectorTracer.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }
        #endregion

        #endregion



    }
}
