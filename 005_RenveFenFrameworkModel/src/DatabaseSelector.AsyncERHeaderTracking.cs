namespace RenveFen.Framework.Model
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading.Tasks;
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Tracer.Serilog.Adapters;

    public static partial class DatabaseSelector
    {
#if OTHER_VERSION // other version of logger; the copy built is the logger field in DatabaseSelector.AsyncCompanyAndCalcHeaderSelects.cs
        private static readonly LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(DatabaseSelector));
#endif

#if OTHER_VERSION // other version of SelectWorksheetAttachmentsByCalculationID; the copy built is the extension method in DatabaseSelector.CalcHeadersAndWorksheetAttachments.cs
        public static async Task<List<WorksheetAttachment>> SelectWorksheetAttachmentsByCalculationID(IRenveFenDbContext db, int calculationID)
        {
            const string method = "SelectWorksheetAttachmentsByCalculationID(IRenveFenDbContext, Int32)";
            logger.TraceEnter(method, new[] { Tuple.Create("traceLevel", "1") }, new[] { "db", "calculationID" }, new object[] { db, calculationID });
            // Raw Stopwatch timestamp taken after the enter trace; TraceLeave receives it with the
            // end timestamp, so the span covers only the query.
            var stopwatch = Stopwatch.GetTimestamp();

            try
            {
                var result = await db.WorksheetAttachment
                    .AsNoTracking()
                    .Where(x => x.CalculationID == calculationID)
                    .OrderBy(x => x.Sequence)
                    .ToListAsync();
                // A null name marks the return value in the leave trace.
                logger.TraceLeave(method, new[] { Tuple.Create("traceLevel", "1") }, stopwatch, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result });
                return result;
            }
            catch (Exception exc)
            {
                // The failure is traced with the same start timestamp, then rethrown with its
                // original stack; nothing is swallowed.
                logger.TraceLeave(method, new[] { Tuple.Create("traceLevel", "1") }, stopwatch, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exc });
                throw;
            }
        }
#endif

#if OTHER_VERSION // other version of SelectWorksheetReportByCalculationTypeIDAndRow; the copy built is the extension method in DatabaseSelector.WorksheetReportsAndTrialBalances.cs
        public static async Task<MergedReport> SelectWorksheetReportByCalculationTypeIDAndRow(IRenveFenDbContext db, string calculationType, int calculationID, int worksheetRow)
        {
            const string method = "SelectWorksheetReportByCalculationTypeIDAndRow(IRenveFenDbContext, String, Int32, Int32)";
            logger.TraceEnter(method, new[] { Tuple.Create("traceLevel", "1") }, new[] { "db", "calculationType", "calculationID", "worksheetRow" }, new object[] { db, calculationType, calculationID, worksheetRow });
            var stopwatch = Stopwatch.GetTimestamp();
            
            try
            {
                var result = await db.MergedReport
                    .AsNoTracking()
                    .SingleOrDefaultAsync(x => x.CalculationType == calculationType 
                        && x.CalculationID == calculationID
                        && x.WorksheetRow == worksheetRow
                        && x.Version == null);

                // No match yields an empty MergedReport rather than null, so callers cannot use
                // null to detect absence. More than one row matching all four keys throws instead.
                var output = result ?? new MergedReport();
                logger.TraceLeave(method, new[] { Tuple.Create("traceLevel", "1") }, stopwatch, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { output });
                return output;
            }
            catch (Exception exc)
            {
                logger.TraceLeave(method, new[] { Tuple.Create("traceLevel", "1") }, stopwatch, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exc });
                throw;
            }
        }
#endif

#if OTHER_VERSION // other version of SelectWorksheetReportsByCalculationTypeAndID; the copy built is the extension method in DatabaseSelector.WorksheetReportsAndTrialBalances.cs
        public static async Task<List<MergedReport>> SelectWorksheetReportsByCalculationTypeAndID(IRenveFenDbContext db, string calculationType, int calculationID)
        {
            const string method = "SelectWorksheetReportsByCalculationTypeAndID(IRenveFenDbContext, String, Int32)";
            logger.TraceEnter(method, new[] { Tuple.Create("traceLevel", "1") }, new[] { "db", "calculationType", "calculationID" }, new object[] { db, calculationType, calculationID });
            var stopwatch = Stopwatch.GetTimestamp();

            try
            {
                var result = await db.MergedReport
                    .AsNoTracking()
                    .Where(x => x.CalculationType == calculationType
                        && x.CalculationID == calculationID
                        && x.WorksheetRow != null
                        && x.Version == null)
                    .OrderBy(x => x.WorksheetRow)
                    .ToListAsync();

                logger.TraceLeave(method, new[] { Tuple.Create("traceLevel", "1") }, stopwatch, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result });
                return result;
            }
            catch (Exception exc)
            {
                logger.TraceLeave(method, new[] { Tuple.Create("traceLevel", "1") }, stopwatch, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exc });
                throw;
            }
        }
#endif

        /// <summary>
        /// Loads one exchange-rate header by ID for editing.
        /// </summary>
        public static async Task<ERHeader> TrackERHeader(this IRenveFenDbContext db, int erHeaderID)
        {
            const string method = "TrackERHeader(IRenveFenDbContext, Int32)";
            logger.TraceEnter(method, new[] { Tuple.Create("traceLevel", "1") }, new[] { "db", "erHeaderID" }, new object[] { db, erHeaderID });
            var stopwatch = Stopwatch.GetTimestamp();

            try
            {
                // Tracked query, unlike the selects above: the returned header is attached to the
                // context, so edits to it are saved by a later SaveChanges on the same db. A
                // placeholder returned for a missing ID is never attached.
                var result = await db.ERHeader
                    .Where(x => x.ERHeaderID == erHeaderID)
                    .SingleOrDefaultAsync();

                // A missing header yields a new ERHeader rather than null, so callers must check
                // its key instead of testing for null.
                var output = result ?? new ERHeader();
                logger.TraceLeave(method, new[] { Tuple.Create("traceLevel", "1") }, stopwatch, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { output });
                return output;
            }
            catch (Exception exc)
            {
                logger.TraceLeave(method, new[] { Tuple.Create("traceLevel", "1") }, stopwatch, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exc });
                throw;
            }
        }

        /// <summary>
        /// Loads the exchange-rate headers whose origin or destination is the given currency, for
        /// editing.
        /// </summary>
        public static async Task<List<ERHeader>> TrackERHeadersByCurrency(this IRenveFenDbContext db, int currencyID)
        {
            const string method = "TrackERHeadersByCurrency(IRenveFenDbContext, Int32)";
            logger.TraceEnter(method, new[] { Tuple.Create("traceLevel", "1") }, new[] { "db", "currencyID" }, new object[] { db, currencyID });
            var stopwatch = Stopwatch.GetTimestamp();

            try
            {
                // Tracked as well: every header that names the currency on either side is attached
                // to the context. A header with the same origin and destination currency appears
                // once.
                var result = await db.ERHeader
                .Where(x => x.OriginCurrencyID == currencyID || x.DestinationCurrencyID == currencyID)
                .ToListAsync();

                logger.TraceLeave(method, new[] { Tuple.Create("traceLevel", "1") }, stopwatch, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result });
                return result;
            }
            catch (Exception exc)
            {
                logger.TraceLeave(method, new[] { Tuple.Create("traceLevel", "1") }, stopwatch, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exc });
                throw;
            }
        }
    }
}
