using System.Collections.Generic;
using System.Data.Entity;
using System.Threading.Tasks;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class
    DatabaseSelector
    {
        // TC_auto: SelectAllProvHeaders 
        #region SelectAllProvHeaders


        public static List<ProvHeader> SelectAllProvHeaders(this IRenveFenDbContext db)
        {
            // The name and value arrays are built before tracing so ShouldTrace and TraceEnter see
            // the call's arguments. Each trace call gets its own traceLevel tuple, here "1".
            var methodParameterNames = new string[] { "db" }; var methodParameters = new object[] { db }; var traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") };
            // The start timestamp is taken only when the entry trace runs. If entry tracing is
            // skipped, it stays at its default of 0 and is still passed to TraceLeave.
            long traceStartTimestamp = default; if( DatabaseSelectorTracer.ShouldTrace( "SelectAllProvHeaders(IRenveFenDbContext)" , traceLevel , methodParameterNames , methodParameters) ) {   DatabaseSelectorTracer.TraceEnter( "SelectAllProvHeaders(IRenveFenDbContext)" , traceLevel , methodParameterNames , methodParameters);  traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp(); }
            List<ProvHeader> returnValue;
            // Any failure is traced by the catch block and then rethrown with a bare throw, so the
            // caller gets the original exception and stack trace.
            try
            {
                // Returns a list of zero or more <see cref="ProvHeader"/>.
                returnValue = db.ProvHeader.AsNoTracking().ToList();
            }
            catch(System.Exception caughtException) { methodParameterNames = new string[] { "$exception" }; methodParameters = new object[] { caughtException }; traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") }; if( DatabaseSelectorTracer.ShouldTrace( "SelectAllProvHeaders(IRenveFenDbContext)" , traceLevel , methodParameterNames , methodParameters) ) {   DatabaseSelectorTracer.TraceLeave( "SelectAllProvHeaders(IRenveFenDbContext)" , traceLevel , traceStartTimestamp , System.Diagnostics.Stopwatch.GetTimestamp() , methodParameterNames , methodParameters);  } throw; }
            // A null parameter name marks the traced value as the return value rather than an
            // argument. The same start timestamp is reused so TraceLeave can measure the elapsed
            // time.
            methodParameterNames = new string[] { null }; methodParameters = new object[] { returnValue }; traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") }; if( DatabaseSelectorTracer.ShouldTrace( "SelectAllProvHeaders(IRenveFenDbContext)" , traceLevel , methodParameterNames , methodParameters) ) {   DatabaseSelectorTracer.TraceLeave( "SelectAllProvHeaders(IRenveFenDbContext)" , traceLevel , traceStartTimestamp , System.Diagnostics.Stopwatch.GetTimestamp() , methodParameterNames , methodParameters);  }
            return returnValue;
        }

        #endregion // SelectAllProvHeaders
        

        // TC_auto: SelectProvHeader 
        #region SelectProvHeader
            

#if OTHER_VERSION // other version of SelectProvHeader (its placeholder sets ProvHeader.EffectiveFromDate/MAXSCADATE, which exist nowhere in the built entity set); the copy built is the one in DatabaseSelector.AsyncTaxPeriodAndProvHeaderSelects.cs
        public static async Task<ProvHeader>
        SelectProvHeader(this IRenveFenDbContext db,int provHeaderID)
        {
            var methodParameterNames = new string[] { "db" , "provHeaderID" }; var methodParameters = new object[] { db , provHeaderID }; var traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") };
            // Unlike the other methods, this one takes the start timestamp whether or not the
            // entry trace runs. Tracing is the same sync pattern, and it runs around the awaited
            // query.
            long traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp(); if( DatabaseSelectorTracer.ShouldTrace( "SelectProvHeader(IRenveFenDbContext, Int32)" , traceLevel , methodParameterNames , methodParameters) ) {   DatabaseSelectorTracer.TraceEnter( "SelectProvHeader(IRenveFenDbContext, Int32)" , traceLevel , methodParameterNames , methodParameters);  }
            ProvHeader returnValue;
            try
            {
                // SingleOrDefaultAsync throws if more than one header has this id. When none is
                // found, a new header with EffectiveFromDate set to ProvHeader.MAXSCADATE is
                // returned instead of null, so callers never get null. That placeholder is not
                // attached to the context.
                returnValue = await db.ProvHeader
                    .AsNoTracking()
                    .SingleOrDefaultAsync(x => x.ProvHeaderID == provHeaderID) 
                        ?? new ProvHeader
                        {
                            EffectiveFromDate = ProvHeader.MAXSCADATE
                        };
            }
            catch(System.Exception caughtException) { methodParameterNames = new string[] { "$exception" }; methodParameters = new object[] { caughtException }; traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") }; if( DatabaseSelectorTracer.ShouldTrace( "SelectProvHeader(IRenveFenDbContext, Int32)" , traceLevel , methodParameterNames , methodParameters) ) {   DatabaseSelectorTracer.TraceLeave( "SelectProvHeader(IRenveFenDbContext, Int32)" , traceLevel , traceStartTimestamp , System.Diagnostics.Stopwatch.GetTimestamp() , methodParameterNames , methodParameters);  } throw; }
            // The traced return value is either the stored header or the unsaved placeholder. The
            // trace alone cannot tell the two apart.
            methodParameterNames = new string[] { null }; methodParameters = new object[] { returnValue }; traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") }; if( DatabaseSelectorTracer.ShouldTrace( "SelectProvHeader(IRenveFenDbContext, Int32)" , traceLevel , methodParameterNames , methodParameters) ) {   DatabaseSelectorTracer.TraceLeave( "SelectProvHeader(IRenveFenDbContext, Int32)" , traceLevel , traceStartTimestamp , System.Diagnostics.Stopwatch.GetTimestamp() , methodParameterNames , methodParameters);  }
            return returnValue;
        } // SelectProvHeader
#endif

        #endregion // SelectProvHeader

        // TC_auto: SelectProvHeaderLatestForProvTaxPeriod 
        #region SelectProvHeaderLatestForProvTaxPeriod

        public static ProvHeader
        SelectProvHeaderLatestForProvTaxPeriod(this IRenveFenDbContext db,int provTaxPeriodID)
        {
            var methodParameterNames = new string[] { "db" , "provTaxPeriodID" }; var methodParameters = new object[] { db , provTaxPeriodID }; var traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") };
            long traceStartTimestamp = default; if( DatabaseSelectorTracer.ShouldTrace( "SelectProvHeaderLatestForProvTaxPeriod(IRenveFenDbContext, Int32)" , traceLevel , methodParameterNames , methodParameters) ) {   DatabaseSelectorTracer.TraceEnter( "SelectProvHeaderLatestForProvTaxPeriod(IRenveFenDbContext, Int32)" , traceLevel , methodParameterNames , methodParameters);  traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp(); }
            ProvHeader returnValue;
            // A period with no headers yields a new ProvHeader with default field values. This
            // differs from SelectProvHeader, whose placeholder sets EffectiveFromDate.
            try
            {
                // Returns the top 1 <see cref="ProvHeader"/> for the <see cref="provTaxPeriodID"/>.
                returnValue = (
                    db.ProvHeader
                        .AsNoTracking()
                        .Where(x => x.ProvTaxPeriodID == provTaxPeriodID)
                        .OrderByDescending(x => x.Sequence)
                        .FirstOrDefault())
                    ?? new ProvHeader();
            }
            catch(System.Exception caughtException) { methodParameterNames = new string[] { "$exception" }; methodParameters = new object[] { caughtException }; traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") }; if( DatabaseSelectorTracer.ShouldTrace( "SelectProvHeaderLatestForProvTaxPeriod(IRenveFenDbContext, Int32)" , traceLevel , methodParameterNames , methodParameters) ) {   DatabaseSelectorTracer.TraceLeave( "SelectProvHeaderLatestForProvTaxPeriod(IRenveFenDbContext, Int32)" , traceLevel , traceStartTimestamp , System.Diagnostics.Stopwatch.GetTimestamp() , methodParameterNames , methodParameters);  } throw; }
            methodParameterNames = new string[] { null }; methodParameters = new object[] { returnValue }; traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") }; if( DatabaseSelectorTracer.ShouldTrace( "SelectProvHeaderLatestForProvTaxPeriod(IRenveFenDbContext, Int32)" , traceLevel , methodParameterNames , methodParameters) ) {   DatabaseSelectorTracer.TraceLeave( "SelectProvHeaderLatestForProvTaxPeriod(IRenveFenDbContext, Int32)" , traceLevel , traceStartTimestamp , System.Diagnostics.Stopwatch.GetTimestamp() , methodParameterNames , methodParameters);  }
            return returnValue;
        }

        #endregion // SelectProvHeaderLatestForProvTaxPeriod
        
        // TC_auto: SelectProvHeadersForProvTaxPeriod 
        #region SelectProvHeadersForProvTaxPeriod

        /// <summary>
        /// Answers a list of <paramref name="provTaxPeriodID"/> provision records.
        /// </summary>
        /// <param name="db">Thus database context.</param>
        /// <param name="provTaxPeriodID">To fetch the provision records for.</param>
        /// <returns>List of <see cref="ProvHeader"/>.</returns>
        public static List<ProvHeader>
        SelectProvHeadersForProvTaxPeriod(this IRenveFenDbContext db,int provTaxPeriodID)
        {
            var methodParameterNames = new string[] { "db" , "provTaxPeriodID" }; var methodParameters = new object[] { db , provTaxPeriodID }; var traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") };
            long traceStartTimestamp = default; if( DatabaseSelectorTracer.ShouldTrace( "SelectProvHeadersForProvTaxPeriod(IRenveFenDbContext, Int32)" , traceLevel , methodParameterNames , methodParameters) ) {   DatabaseSelectorTracer.TraceEnter( "SelectProvHeadersForProvTaxPeriod(IRenveFenDbContext, Int32)" , traceLevel , methodParameterNames , methodParameters);  traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp(); }
            List<ProvHeader> returnValue;
            try
            {
                // Returns a list of zero or more <see cref="ProvHeader"/> for the <see cref="provTaxPeriodID"/>, sequenced
                // for highest first.
                returnValue = db.ProvHeader
                   .AsNoTracking()
                   .Where(x => x.ProvTaxPeriodID == provTaxPeriodID)
                   .OrderByDescending(x => x.Sequence)
                   .ToList();
            }
            catch(System.Exception caughtException) { methodParameterNames = new string[] { "$exception" }; methodParameters = new object[] { caughtException }; traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") }; if( DatabaseSelectorTracer.ShouldTrace( "SelectProvHeadersForProvTaxPeriod(IRenveFenDbContext, Int32)" , traceLevel , methodParameterNames , methodParameters) ) {   DatabaseSelectorTracer.TraceLeave( "SelectProvHeadersForProvTaxPeriod(IRenveFenDbContext, Int32)" , traceLevel , traceStartTimestamp , System.Diagnostics.Stopwatch.GetTimestamp() , methodParameterNames , methodParameters);  } throw; }
            methodParameterNames = new string[] { null }; methodParameters = new object[] { returnValue }; traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") }; if( DatabaseSelectorTracer.ShouldTrace( "SelectProvHeadersForProvTaxPeriod(IRenveFenDbContext, Int32)" , traceLevel , methodParameterNames , methodParameters) ) {   DatabaseSelectorTracer.TraceLeave( "SelectProvHeadersForProvTaxPeriod(IRenveFenDbContext, Int32)" , traceLevel , traceStartTimestamp , System.Diagnostics.Stopwatch.GetTimestamp() , methodParameterNames , methodParameters);  }
            return returnValue;
        }

        #endregion // SelectProvHeadersForProvTaxPeriod
        
        // TC_auto: TrackProvHeader 
        #region TrackProvHeader

        /// <summary>
        /// Answers an existing <see cref="ProvHeader"/> provision. Answers an empty one if there is not one.
        /// </summary>
        /// <param name="db">Thus database context.</param>
        /// <param name="taxPeriodID">To get the <see cref="ProvHeader"/> identified.</param>
        /// <returns>An existing <see cref="ProvHeader"/> provision.</returns>
        public static ProvHeader
        TrackProvHeader(this IRenveFenDbContext db,int taxPeriodID)
        {
            var methodParameterNames = new string[] { "db" , "taxPeriodID" }; var methodParameters = new object[] { db , taxPeriodID }; var traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") };
            long traceStartTimestamp = default; if( DatabaseSelectorTracer.ShouldTrace( "TrackProvHeader(IRenveFenDbContext, Int32)" , traceLevel , methodParameterNames , methodParameters) ) {   DatabaseSelectorTracer.TraceEnter( "TrackProvHeader(IRenveFenDbContext, Int32)" , traceLevel , methodParameterNames , methodParameters);  traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp(); }
            ProvHeader returnValue;
            // There is no AsNoTracking here, so a found header is attached to the context, and
            // changes to it are written by the next SaveChanges. The empty placeholder is not
            // attached, so changing it saves nothing unless it is added.
            try
            {
                // Returns an existing <see cref="ProvHeader"/>.
                returnValue =
                    db.ProvHeader
                        .SingleOrDefault(x => x.ProvHeaderID == taxPeriodID) 
                            ?? new ProvHeader
                            {
                            };
            }
            catch(System.Exception caughtException) { methodParameterNames = new string[] { "$exception" }; methodParameters = new object[] { caughtException }; traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") }; if( DatabaseSelectorTracer.ShouldTrace( "TrackProvHeader(IRenveFenDbContext, Int32)" , traceLevel , methodParameterNames , methodParameters) ) {   DatabaseSelectorTracer.TraceLeave( "TrackProvHeader(IRenveFenDbContext, Int32)" , traceLevel , traceStartTimestamp , System.Diagnostics.Stopwatch.GetTimestamp() , methodParameterNames , methodParameters);  } throw; }
            methodParameterNames = new string[] { null }; methodParameters = new object[] { returnValue }; traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") }; if( DatabaseSelectorTracer.ShouldTrace( "TrackProvHeader(IRenveFenDbContext, Int32)" , traceLevel , methodParameterNames , methodParameters) ) {   DatabaseSelectorTracer.TraceLeave( "TrackProvHeader(IRenveFenDbContext, Int32)" , traceLevel , traceStartTimestamp , System.Diagnostics.Stopwatch.GetTimestamp() , methodParameterNames , methodParameters);  }
            return returnValue;
        }

        #endregion // TrackProvHeader

        // TC_auto: SelectProvTaxYear 
        #region SelectProvTaxYear
          

        public static ProvTaxYear
        SelectProvTaxYear(this IRenveFenDbContext db,int provTaxYearID)
        {
            var methodParameterNames = new string[] { "db" , "provTaxYearID" }; var methodParameters = new object[] { db , provTaxYearID }; var traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") };
            long traceStartTimestamp = default; if( DatabaseSelectorTracer.ShouldTrace( "SelectProvTaxYear(IRenveFenDbContext, Int32)" , traceLevel , methodParameterNames , methodParameters) ) {   DatabaseSelectorTracer.TraceEnter( "SelectProvTaxYear(IRenveFenDbContext, Int32)" , traceLevel , methodParameterNames , methodParameters);  traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp(); }
            ProvTaxYear returnValue;
            // Database.SqlQuery maps the rows onto ProvTaxYear without the context tracking them.
            // The id goes in as a query parameter, not as text in the SQL.
            try
            {
                // SingleOrDefault throws if PROVTAXYEAR_SELECT returns more than one row. No row
                // gives a new ProvTaxYear with default values, so the result is never null.
                returnValue =
                    db.Database
                        .SqlQuery<ProvTaxYear>(PROVTAXYEAR_SELECT,
                            provTaxYearID)
                        .SingleOrDefault() ?? new ProvTaxYear();
            }
            catch(System.Exception caughtException) { methodParameterNames = new string[] { "$exception" }; methodParameters = new object[] { caughtException }; traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") }; if( DatabaseSelectorTracer.ShouldTrace( "SelectProvTaxYear(IRenveFenDbContext, Int32)" , traceLevel , methodParameterNames , methodParameters) ) {   DatabaseSelectorTracer.TraceLeave( "SelectProvTaxYear(IRenveFenDbContext, Int32)" , traceLevel , traceStartTimestamp , System.Diagnostics.Stopwatch.GetTimestamp() , methodParameterNames , methodParameters);  } throw; }
            methodParameterNames = new string[] { null }; methodParameters = new object[] { returnValue }; traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") }; if( DatabaseSelectorTracer.ShouldTrace( "SelectProvTaxYear(IRenveFenDbContext, Int32)" , traceLevel , methodParameterNames , methodParameters) ) {   DatabaseSelectorTracer.TraceLeave( "SelectProvTaxYear(IRenveFenDbContext, Int32)" , traceLevel , traceStartTimestamp , System.Diagnostics.Stopwatch.GetTimestamp() , methodParameterNames , methodParameters);  }
            return returnValue;
        }

        #endregion // SelectProvTaxYear
        

        // TC_auto: SelectAllProvTaxYears 
        #region SelectAllProvTaxYears


        public static List<ProvTaxYear> SelectAllProvTaxYears(this IRenveFenDbContext db)
        {
            var methodParameterNames = new string[] { "db" }; var methodParameters = new object[] { db }; var traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") };
            long traceStartTimestamp = default; if( DatabaseSelectorTracer.ShouldTrace( "SelectAllProvTaxYears(IRenveFenDbContext)" , traceLevel , methodParameterNames , methodParameters) ) {   DatabaseSelectorTracer.TraceEnter( "SelectAllProvTaxYears(IRenveFenDbContext)" , traceLevel , methodParameterNames , methodParameters);  traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp(); }
            List<ProvTaxYear> returnValue;
            try
            {
                // The raw query runs when ToList is called, and the rows are not tracked. An empty
                // table gives an empty list.
                returnValue = db.Database.SqlQuery<ProvTaxYear>(PROVTAXYEARS_SELECT_ALL).
                    ToList();
            }
            catch(System.Exception caughtException) { methodParameterNames = new string[] { "$exception" }; methodParameters = new object[] { caughtException }; traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") }; if( DatabaseSelectorTracer.ShouldTrace( "SelectAllProvTaxYears(IRenveFenDbContext)" , traceLevel , methodParameterNames , methodParameters) ) {   DatabaseSelectorTracer.TraceLeave( "SelectAllProvTaxYears(IRenveFenDbContext)" , traceLevel , traceStartTimestamp , System.Diagnostics.Stopwatch.GetTimestamp() , methodParameterNames , methodParameters);  } throw; }
            methodParameterNames = new string[] { null }; methodParameters = new object[] { returnValue }; traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") }; if( DatabaseSelectorTracer.ShouldTrace( "SelectAllProvTaxYears(IRenveFenDbContext)" , traceLevel , methodParameterNames , methodParameters) ) {   DatabaseSelectorTracer.TraceLeave( "SelectAllProvTaxYears(IRenveFenDbContext)" , traceLevel , traceStartTimestamp , System.Diagnostics.Stopwatch.GetTimestamp() , methodParameterNames , methodParameters);  }
            return returnValue;
        }

        #endregion // SelectAllProvTaxYears
            

        // TC_auto: SelectProvTaxYearsByCompany 
        #region SelectProvTaxYearsByCompany
          

        public static List<ProvTaxYear>
        SelectProvTaxYearsByCompany(this IRenveFenDbContext db,int companyID)
        {
            var methodParameterNames = new string[] { "db" , "companyID" }; var methodParameters = new object[] { db , companyID }; var traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") };
            long traceStartTimestamp = default; if( DatabaseSelectorTracer.ShouldTrace( "SelectProvTaxYearsByCompany(IRenveFenDbContext, Int32)" , traceLevel , methodParameterNames , methodParameters) ) {   DatabaseSelectorTracer.TraceEnter( "SelectProvTaxYearsByCompany(IRenveFenDbContext, Int32)" , traceLevel , methodParameterNames , methodParameters);  traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp(); }
            List<ProvTaxYear> returnValue;
            try
            {
                // companyID is passed as the single query parameter of
                // PROVTAXYEARS_SELECT_BY_COMPANY. No match gives an empty list.
                returnValue = db.Database.SqlQuery<ProvTaxYear>(PROVTAXYEARS_SELECT_BY_COMPANY,
                    companyID)
                    .ToList();
            }
            catch(System.Exception caughtException) { methodParameterNames = new string[] { "$exception" }; methodParameters = new object[] { caughtException }; traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") }; if( DatabaseSelectorTracer.ShouldTrace( "SelectProvTaxYearsByCompany(IRenveFenDbContext, Int32)" , traceLevel , methodParameterNames , methodParameters) ) {   DatabaseSelectorTracer.TraceLeave( "SelectProvTaxYearsByCompany(IRenveFenDbContext, Int32)" , traceLevel , traceStartTimestamp , System.Diagnostics.Stopwatch.GetTimestamp() , methodParameterNames , methodParameters);  } throw; }
            methodParameterNames = new string[] { null }; methodParameters = new object[] { returnValue }; traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") }; if( DatabaseSelectorTracer.ShouldTrace( "SelectProvTaxYearsByCompany(IRenveFenDbContext, Int32)" , traceLevel , methodParameterNames , methodParameters) ) {   DatabaseSelectorTracer.TraceLeave( "SelectProvTaxYearsByCompany(IRenveFenDbContext, Int32)" , traceLevel , traceStartTimestamp , System.Diagnostics.Stopwatch.GetTimestamp() , methodParameterNames , methodParameters);  }
            return returnValue;
        }

        #endregion // SelectProvTaxYearsByCompany
        
        // TC_auto: TrackProvTaxYear 
        #region TrackProvTaxYear
          

        public static ProvTaxYear
        TrackProvTaxYear(this IRenveFenDbContext db,int provTaxYearID)
        {
            var methodParameterNames = new string[] { "db" , "provTaxYearID" }; var methodParameters = new object[] { db , provTaxYearID }; var traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") };
            long traceStartTimestamp = default; if( DatabaseSelectorTracer.ShouldTrace( "TrackProvTaxYear(IRenveFenDbContext, Int32)" , traceLevel , methodParameterNames , methodParameters) ) {   DatabaseSelectorTracer.TraceEnter( "TrackProvTaxYear(IRenveFenDbContext, Int32)" , traceLevel , methodParameterNames , methodParameters);  traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp(); }
            ProvTaxYear returnValue;
            try
            {
                // This uses the DbSet's SqlQuery instead of Database.SqlQuery, so a found year is
                // tracked by the context and saved by SaveChanges. It runs the same
                // PROVTAXYEAR_SELECT as SelectProvTaxYear. A new ProvTaxYear returned when nothing
                // matches is not attached.
                returnValue = db.ProvTaxYear.SqlQuery( PROVTAXYEAR_SELECT,
                    provTaxYearID)
                        .SingleOrDefault() ?? new ProvTaxYear();
            }
            catch(System.Exception caughtException) { methodParameterNames = new string[] { "$exception" }; methodParameters = new object[] { caughtException }; traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") }; if( DatabaseSelectorTracer.ShouldTrace( "TrackProvTaxYear(IRenveFenDbContext, Int32)" , traceLevel , methodParameterNames , methodParameters) ) {   DatabaseSelectorTracer.TraceLeave( "TrackProvTaxYear(IRenveFenDbContext, Int32)" , traceLevel , traceStartTimestamp , System.Diagnostics.Stopwatch.GetTimestamp() , methodParameterNames , methodParameters);  } throw; }
            methodParameterNames = new string[] { null }; methodParameters = new object[] { returnValue }; traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") }; if( DatabaseSelectorTracer.ShouldTrace( "TrackProvTaxYear(IRenveFenDbContext, Int32)" , traceLevel , methodParameterNames , methodParameters) ) {   DatabaseSelectorTracer.TraceLeave( "TrackProvTaxYear(IRenveFenDbContext, Int32)" , traceLevel , traceStartTimestamp , System.Diagnostics.Stopwatch.GetTimestamp() , methodParameterNames , methodParameters);  }
            return returnValue;
        }

        #endregion // TrackProvTaxYear
        

        // TC_auto: SelectAllProvTaxPeriods 
        #region SelectAllProvTaxPeriods


        public static List<ProvTaxPeriod> SelectAllProvTaxPeriods(this IRenveFenDbContext db)
        {
            var methodParameterNames = new string[] { "db" }; var methodParameters = new object[] { db }; var traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") };
            long traceStartTimestamp = default; if( DatabaseSelectorTracer.ShouldTrace( "SelectAllProvTaxPeriods(IRenveFenDbContext)" , traceLevel , methodParameterNames , methodParameters) ) {   DatabaseSelectorTracer.TraceEnter( "SelectAllProvTaxPeriods(IRenveFenDbContext)" , traceLevel , methodParameterNames , methodParameters);  traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp(); }
            List<ProvTaxPeriod> returnValue;
            try
            {
                // The empty parameter array means the query takes no parameters, the same as
                // passing none. The rows are not tracked.
                returnValue = db.Database.SqlQuery<ProvTaxPeriod>(PROVTAXPERIODS_SELECT_ALL,
                                new object[] {
                                })
                            .ToList();
            }
            catch(System.Exception caughtException) { methodParameterNames = new string[] { "$exception" }; methodParameters = new object[] { caughtException }; traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") }; if( DatabaseSelectorTracer.ShouldTrace( "SelectAllProvTaxPeriods(IRenveFenDbContext)" , traceLevel , methodParameterNames , methodParameters) ) {   DatabaseSelectorTracer.TraceLeave( "SelectAllProvTaxPeriods(IRenveFenDbContext)" , traceLevel , traceStartTimestamp , System.Diagnostics.Stopwatch.GetTimestamp() , methodParameterNames , methodParameters);  } throw; }
            methodParameterNames = new string[] { null }; methodParameters = new object[] { returnValue }; traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") }; if( DatabaseSelectorTracer.ShouldTrace( "SelectAllProvTaxPeriods(IRenveFenDbContext)" , traceLevel , methodParameterNames , methodParameters) ) {   DatabaseSelectorTracer.TraceLeave( "SelectAllProvTaxPeriods(IRenveFenDbContext)" , traceLevel , traceStartTimestamp , System.Diagnostics.Stopwatch.GetTimestamp() , methodParameterNames , methodParameters);  }
            return returnValue;
        }

        #endregion // SelectAllProvTaxPeriods
        

        // TC_auto: SelectProvTaxPeriod 
        #region SelectProvTaxPeriod
          

        public static ProvTaxPeriod
        SelectProvTaxPeriod(this IRenveFenDbContext db,int taxPeriodID)
        {
            var methodParameterNames = new string[] { "db" , "taxPeriodID" }; var methodParameters = new object[] { db , taxPeriodID }; var traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") };
            long traceStartTimestamp = default; if( DatabaseSelectorTracer.ShouldTrace( "SelectProvTaxPeriod(IRenveFenDbContext, Int32)" , traceLevel , methodParameterNames , methodParameters) ) {   DatabaseSelectorTracer.TraceEnter( "SelectProvTaxPeriod(IRenveFenDbContext, Int32)" , traceLevel , methodParameterNames , methodParameters);  traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp(); }
            ProvTaxPeriod returnValue;
            try
            {
                // SingleOrDefault throws if PROVTAXPERIOD_SELECT returns more than one row for
                // taxPeriodID. No row gives a new ProvTaxPeriod with default values, never null.
                returnValue =
                    db.Database.SqlQuery<ProvTaxPeriod>(PROVTAXPERIOD_SELECT,
                        taxPeriodID)
                        .SingleOrDefault() ?? new ProvTaxPeriod();
            }
            catch(System.Exception caughtException) { methodParameterNames = new string[] { "$exception" }; methodParameters = new object[] { caughtException }; traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") }; if( DatabaseSelectorTracer.ShouldTrace( "SelectProvTaxPeriod(IRenveFenDbContext, Int32)" , traceLevel , methodParameterNames , methodParameters) ) {   DatabaseSelectorTracer.TraceLeave( "SelectProvTaxPeriod(IRenveFenDbContext, Int32)" , traceLevel , traceStartTimestamp , System.Diagnostics.Stopwatch.GetTimestamp() , methodParameterNames , methodParameters);  } throw; }
            methodParameterNames = new string[] { null }; methodParameters = new object[] { returnValue }; traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") }; if( DatabaseSelectorTracer.ShouldTrace( "SelectProvTaxPeriod(IRenveFenDbContext, Int32)" , traceLevel , methodParameterNames , methodParameters) ) {   DatabaseSelectorTracer.TraceLeave( "SelectProvTaxPeriod(IRenveFenDbContext, Int32)" , traceLevel , traceStartTimestamp , System.Diagnostics.Stopwatch.GetTimestamp() , methodParameterNames , methodParameters);  }
            return returnValue;
        }

        #endregion // SelectProvTaxPeriod
        

        // TC_auto: SelectProvTaxPeriodsForTaxYear
        #region SelectProvTaxPeriodsForTaxYear

        /// <summary>
        /// Answers a list of tax periods for a tax year.
        /// </summary>
        /// <param name="db">Thus database context.</param>
        /// <param name="taxYearID">To fetch the tax periods for.</param>
        /// <returns>List of <see cref="ProvTaxPeriod"/>.</returns>
        public static List<ProvTaxPeriod>
        SelectProvTaxPeriodsForTaxYear(this IRenveFenDbContext db,int taxYearID)
        {
            var methodParameterNames = new string[] { "db" , "taxYearID" }; var methodParameters = new object[] { db , taxYearID }; var traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") };
            long traceStartTimestamp = default; if( DatabaseSelectorTracer.ShouldTrace( "SelectProvTaxPeriodsForTaxYear(IRenveFenDbContext, Int32)" , traceLevel , methodParameterNames , methodParameters) ) {   DatabaseSelectorTracer.TraceEnter( "SelectProvTaxPeriodsForTaxYear(IRenveFenDbContext, Int32)" , traceLevel , methodParameterNames , methodParameters);  traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp(); }
            List<ProvTaxPeriod> returnValue;
            try
            {
                // Returns List of <see cref="ProvTaxPeriod"/>.
                returnValue = db.Database
                    .SqlQuery<ProvTaxPeriod>(PROVTAXPERIODS_SELECT_BY_PROVTAXYEAR,
                        taxYearID)
                    .ToList();
            }
            catch(System.Exception caughtException) { methodParameterNames = new string[] { "$exception" }; methodParameters = new object[] { caughtException }; traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") }; if( DatabaseSelectorTracer.ShouldTrace( "SelectProvTaxPeriodsForTaxYear(IRenveFenDbContext, Int32)" , traceLevel , methodParameterNames , methodParameters) ) {   DatabaseSelectorTracer.TraceLeave( "SelectProvTaxPeriodsForTaxYear(IRenveFenDbContext, Int32)" , traceLevel , traceStartTimestamp , System.Diagnostics.Stopwatch.GetTimestamp() , methodParameterNames , methodParameters);  } throw; }
            methodParameterNames = new string[] { null }; methodParameters = new object[] { returnValue }; traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") }; if( DatabaseSelectorTracer.ShouldTrace( "SelectProvTaxPeriodsForTaxYear(IRenveFenDbContext, Int32)" , traceLevel , methodParameterNames , methodParameters) ) {   DatabaseSelectorTracer.TraceLeave( "SelectProvTaxPeriodsForTaxYear(IRenveFenDbContext, Int32)" , traceLevel , traceStartTimestamp , System.Diagnostics.Stopwatch.GetTimestamp() , methodParameterNames , methodParameters);  }
            return returnValue;
        }
        
        #endregion // SelectProvTaxPeriodsForTaxYear
    }
}
