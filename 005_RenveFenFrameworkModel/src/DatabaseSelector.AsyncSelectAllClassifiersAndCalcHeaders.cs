using System.Collections.Generic;
using System.Threading.Tasks;
using System.Data.Entity;
using System.Linq;
using System.Data.Entity.SqlServer;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Framework.Model.Entities;
using System;

namespace RenveFen.Framework.Model
{
    public static partial class DatabaseSelector
    {
        /// <summary>
        /// This one logger is shared by every query method in this partial class. The method names
        /// are passed as literal strings, so each string must be edited by hand if a signature
        /// changes.
        /// </summary>
        private static readonly LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(DatabaseSelector));
#if OTHER_VERSION // other version of SelectAllCompanies; the copy built is the extension method in DatabaseSelector.WorksheetMappingsAndCompanies.cs
        /// <summary>
        /// Loads every company, sorted by CompanyName, in one awaited query. The caller owns the
        /// context, and it must not run another operation until this task has completed.
        /// </summary>
        public async static Task<List<Entities.Company>> SelectAllCompanies(IRenveFenDbContext db)
        {
            // Every method traces with a traceLevel value of "1" on entry, on a normal leave and
            // on the exception path.
            _log.TraceEnter("SelectAllCompanies(IRenveFenDbContext)", Tuple.Create("traceLevel", "1"));
            try
            {
                List<Entities.Company> _result;
                // The orderby is translated to SQL, so the sort follows the database collation and
                // not .NET string comparison. An empty table yields an empty list, never null.
                _result = await (from x 
                                 in db.Company
                                 orderby x.CompanyName
                                 select x).ToListAsync();
                _log.TraceLeave("SelectAllCompanies(IRenveFenDbContext)", Tuple.Create("traceLevel", "1"), _result);
                return _result;
            }
            catch (Exception _exception)
            {
                // On failure the exception is traced through the same TraceLeave call as a normal
                // result, and then rethrown with "throw;" to keep its original stack trace.
                // Callers still see the database or provider exception unchanged.
                _log.TraceLeave("SelectAllCompanies(IRenveFenDbContext)", Tuple.Create("traceLevel", "1"), _exception);
                throw;
            }
        }
#endif
#if OTHER_VERSION // other version of SelectAllCompanyGroups; the copy built is the extension method in DatabaseSelector.CompanyCurrenciesAndGroups.cs
        public async static Task<List<Entities.CompanyGroup>> SelectAllCompanyGroups(IRenveFenDbContext db)
        {
            _log.TraceEnter("SelectAllCompanyGroups(IRenveFenDbContext)", Tuple.Create("traceLevel", "1"));
            try
            {
                List<Entities.CompanyGroup> _result;
                // There is no orderby here, so the order of the returned groups is not defined and
                // may change between runs.
                _result = await (from x 
                                 in db.CompanyGroup
                                 select x).ToListAsync();
                _log.TraceLeave("SelectAllCompanyGroups(IRenveFenDbContext)", Tuple.Create("traceLevel", "1"), _result);
                return _result;
            }
            catch (Exception _exception)
            {
                _log.TraceLeave("SelectAllCompanyGroups(IRenveFenDbContext)", Tuple.Create("traceLevel", "1"), _exception);
                throw;
            }
        }
#endif
#if OTHER_VERSION // other version of SelectAllBusinessActivities; the copy built is the extension method in DatabaseSelector.BusinessActivitiesAndCountryCodes.cs
        public async static Task<List<Entities.BusinessActivity>> SelectAllBusinessActivities(IRenveFenDbContext db)
        {
            _log.TraceEnter("SelectAllBusinessActivities(IRenveFenDbContext)", Tuple.Create("traceLevel", "1"));
            try
            {
                List<Entities.BusinessActivity> _result;
                _result = await (from ba in db.BusinessActivity
                                 orderby ba.ActivityName
                                 select ba).ToListAsync();
                _log.TraceLeave("SelectAllBusinessActivities(IRenveFenDbContext)", Tuple.Create("traceLevel", "1"), _result);
                return _result;
            }
            catch (Exception _exception)
            {
                _log.TraceLeave("SelectAllBusinessActivities(IRenveFenDbContext)", Tuple.Create("traceLevel", "1"), _exception);
                throw;
            }
        }
#endif
        public async static Task<List<Entities.Classifier>> SelectAllClassifiers(this IRenveFenDbContext db)
        {
            _log.TraceEnter("SelectAllClassifiers(IRenveFenDbContext)", Tuple.Create("traceLevel", "1"));
            try
            {
                List<Entities.Classifier> _result;
                // There is no ordering for classifiers, unlike companies and business activities,
                // which are sorted by name.
                _result = await (from ba in db.Classifier
                                 select ba).ToListAsync();
                _log.TraceLeave("SelectAllClassifiers(IRenveFenDbContext)", Tuple.Create("traceLevel", "1"), _result);
                return _result;
            }
            catch (Exception _exception)
            {
                _log.TraceLeave("SelectAllClassifiers(IRenveFenDbContext)", Tuple.Create("traceLevel", "1"), _exception);
                throw;
            }
        }
#if OTHER_VERSION // other version of SelectAllClassifierTemplates; the copy built is the extension method in DatabaseSelector.BusinessActivitiesAndCountryCodes.cs
        public async static Task<List<Entities.ClassifierTemplate>> SelectAllClassifierTemplates(IRenveFenDbContext db)                   
        {
            _log.TraceEnter("SelectAllClassifierTemplates(IRenveFenDbContext)", Tuple.Create("traceLevel", "1"));
            try
            {
                List<Entities.ClassifierTemplate> _result;
                _result = await (from ba in db.ClassifierTemplate
                                 select ba).ToListAsync();
                _log.TraceLeave("SelectAllClassifierTemplates(IRenveFenDbContext)", Tuple.Create("traceLevel", "1"), _result);
                return _result;
            }
            catch (Exception _exception)
            {
                _log.TraceLeave("SelectAllClassifierTemplates(IRenveFenDbContext)", Tuple.Create("traceLevel", "1"), _exception);
                throw;
            }
        }
#endif

#if OTHER_VERSION // other version of SelectAllCalcHeaders; the copy built is the extension method in DatabaseSelector.CalcHeadersAndWorksheetAttachments.cs
        /// <summary>
        /// This returns the headers of all calculation types without a filter. The method below
        /// restricts the same query to one type.
        /// </summary>
        public async static Task<List<CalcHeader>> SelectAllCalcHeaders(IRenveFenDbContext db)
        {
            _log.TraceEnter("SelectAllCalcHeaders(IRenveFenDbContext)", Tuple.Create("traceLevel", "1"));
            try
            {
                List<CalcHeader> _result;
                _result = await (from x in db.CalcHeader
                                 select x).ToListAsync();
                _log.TraceLeave("SelectAllCalcHeaders(IRenveFenDbContext)", Tuple.Create("traceLevel", "1"), _result);
                return _result;
            }
            catch (Exception _exception)
            {
                _log.TraceLeave("SelectAllCalcHeaders(IRenveFenDbContext)", Tuple.Create("traceLevel", "1"), _exception);
                throw;
            }
        }
#endif

        public async static Task<List<CalcHeader>> SelectAllCTCCalcHeaders(this IRenveFenDbContext db)
        {
            _log.TraceEnter("SelectAllCTCCalcHeaders(IRenveFenDbContext)", Tuple.Create("traceLevel", "1"));
            try
            {
                List<CalcHeader> _result;
                // Only headers whose CalculationTypeId equals 1 are returned, and the filter runs
                // in SQL. The unordered selects elsewhere in this class leave row order to the
                // database, so callers must not rely on it.
                _result = await (from x in db.CalcHeader where x.CalculationTypeId == (int)CalculationTypes.CTC
                                 select x).ToListAsync();
                // TraceLeave gets the whole materialized list as its result value, so a large
                // table is passed to the tracer in full each time this query succeeds.
                _log.TraceLeave("SelectAllCTCCalcHeaders(IRenveFenDbContext)", Tuple.Create("traceLevel", "1"), _result);
                return _result;
            }
            catch (Exception _exception)
            {
                _log.TraceLeave("SelectAllCTCCalcHeaders(IRenveFenDbContext)", Tuple.Create("traceLevel", "1"), _exception);
                throw;
            }
        }
    }
}
