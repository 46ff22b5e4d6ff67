/*
 * Each of the two methods runs one unit of work (a sheet import or an aggregate tax computation)
 * inside LogManagerAdapter.LogActivity and times it with a Stopwatch. Each then unwraps the
 * returned list with JustReturnValue and turns it into a statistics object. ImportFromSheet
 * summarises per-row result flags into ImportStatistics. Compute pairs the tax summaries with
 * ComputationStatistics in a StatisticsPair. The only state the two methods share is the static
 * logger.
 */
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic.Calculations.Accrual.CFC
{
    public static partial class CfcOperations
    {
        /// <summary>
        /// Logger handed to every LogActivity call in this class, so both operations log under the
        /// CfcOperations type.
        /// </summary>
        private static LoggerAdapter LoggerAdapter = LogManagerAdapter.GetLogger(typeof(CfcOperations));

        /// <summary>
        ///     Import data from a "CFC Computation Data" sheet.
        ///     This will replace any data existing for the specified Source+Period.
        /// </summary>
        /// <param name="dataSet">A DataSet containing the sheet's contents.</param>
        /// <param name="sourceLedgerID">ID of the Source Ledger.</param>
        /// <param name="periodID">ID of the period.</param>
        public static async Task<ImportStatistics> ImportFromSheet(
            DataSet dataSet,
            int sourceLedgerID,
            int periodID)
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            // Only the first table of the DataSet is logged, so it must hold at least one table;
            // the import itself receives the whole DataSet.
            List<ImportResult> importResult = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter
                .LogActivity(
                    logger => logger.ActOnData(dataSet.Tables[0])
                              .ForFilter($"Source: { sourceLedgerID }; period ID: { periodID }")
                              .Accomplish(import => new CfcDataImport(dataSet)
                                                    .IntegrateData(sourceLedgerID, periodID)),
                    LoggerAdapter)
                .JustReturnValue();

            // For example, flags OK, OK, REMOVED, ERROR give RecordsAdded 2, RecordsAffected 1 and
            // one message; rows with any other flag are counted nowhere.
            int importedCount = importResult.Count(x => x.Flag == ImportResult.Flags.OK);
            int removedCount = importResult.Count(x => x.Flag == ImportResult.Flags.REMOVED);

            stopwatch.Stop();

            // Status is set to AllPass regardless of how many ERROR results came back. Messages is
            // a deferred Where/Select over importResult, so it is evaluated when read.
            return new ImportStatistics
                   {
                       Status = RequirementOutcomes.AllPass,
                       RecordsAdded = importedCount,
                       RecordsAffected = removedCount,
                       Elapsed = stopwatch.Elapsed,
                       Messages =
                               importResult.Where(x => x.Flag == ImportResult.Flags.ERROR)
                                           .Select(m => m.Image.ToString()),
                   };
        }

        public static async Task<StatisticsPair<IEnumerable<CfcAggregateTaxSummary>>> Compute(
            ApplicationDbContext dbContext,
            CfcTaxComputationRequest request)
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            // The filter text dereferences SourceLedger, TaxPayer and Period on the request, so
            // each must be non-null before the computation starts.
            List<CfcAggregateTaxSummary> result = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter
                .LogActivity(
                    logger => logger.ActOnData($"{ request.GetType() }")
                              .ForFilter($"Source: { request.SourceLedger.Description }; parent: { request.TaxPayer.Description }; period: { request.Period.Description }")
                              .Accomplish(consolidator
                                              => new CfcTaxComputations(dbContext)
                                                  .ComputeAggregateTaxes(request)),
                    LoggerAdapter)
                .JustReturnValue();

            stopwatch.Stop();

            // The first argument is a lambda returning the list already computed above; it does
            // not rerun the computation.
            StatisticsPair<IEnumerable<CfcAggregateTaxSummary>> computationResult =
                new StatisticsPair<IEnumerable<CfcAggregateTaxSummary>>(
                    () => result,
                    new ComputationStatistics
                    {
                        Status = RequirementOutcomes.AllPass,
                        Elapsed = stopwatch.Elapsed,
                        Count1Derivation = "Aggregate Tax Summaries",
                        Count2Derivation = "Tax Rate Summaries",
                    });

            computationResult.Statistics.CountsTitle = "Details";
            //If import was successful, but nothing processed, then notify.
            if(computationResult.Statistics.RecordsAdded != 0 && result.Count == 0)
            {
                computationResult.Statistics.Messages = new[]
                                                        {
                                                            "Please ensure that 1) There are Entities mapped to this Parent; and these Entities 2) Relate (as Holding or Group Parent) either to themselves, or other Entities mapped to the same Parent."
                                                        };
            }

            return computationResult;
        }
    }
}
