using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using AutoMapper;
using EnumsNET;
using MoreLinq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RenveFen.Data;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer;
using Z.EntityFramework.Extensions;
using DevExpress.Spreadsheet;
using RenveFen.Utilities;
using System.Web;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;

namespace RenveFen.Logic.CarbonX
{
    public partial class CarbonXCalculationService
    {
        #region Public methods

        /// <summary>
        /// Recalculates all CarbonXCompanySummary entities (for all years), and claculates the result for the specified period.
        /// </summary>
        /// <remarks>This method is primarily used to calculate a summary, immediately after a specific period is completed (imported).
        /// Calculating a new CompanyOutputResult takes time and should therefore not be done in that workflow. This method can be used
        /// to calculate the result "synchronously" (e.g. within the import operation).</remarks>
        public async Task<CalculationResult> CalculateSummaryAsync(int periodId)
        {
            // The result is calculated before the summaries are rebuilt, and it is returned even
            // though the summaries are rebuilt afterwards.
            var result = await CalculateResultAsync(periodId);

            // Recalculate the summary for all periods (all years). 
            await RecalculateAllSummaries();

            return result;
        }

        /// <summary>
        /// Calculates the Carbon X results for the specified input period.
        /// </summary>
        /// <param name="periodId">The ID of the period for which to calculate the result.</param>
        public async Task<CalculationResult> CalculateResultAsync(int periodId)
        {
            // Set before any data is read, so cell values parsed during this calculation use the
            // configured decimal separator.
            CellValue.DecimalSeperator = await new CarbonXDeviceDataDtoService().GetDecimalSeperator();
            CarbonXDataCompleteDtoService dtoService = new CarbonXDataCompleteDtoService();
            // Only the log message depends on the status; an Undefined status (the lookup threw)
            // logs nothing and the calculation still runs.
            switch (await GetPeriodConnectionStatus(periodId))
            {
                case ProcessStatus.FromAutomaticProcess:
                    Log.Raise(Event.DEBUG, $"Starting calucation via automatic connection for period {periodId}.");
                    break;
                case ProcessStatus.FromForm:
                    Log.Raise(Event.DEBUG, $"Starting calucation for period {periodId}.");
                    break;
            }

            // Every failure below, including a missing company year, is logged and turned into an
            // ERROR result instead of being thrown to the caller.
            try
            {
                CarbonXCompleteData completeData = await dtoService.GetCarbonXCompleteData(periodId);
                Log.Raise(Event.DEBUG, $"Found {completeData.AllPeriods.Count()} periods in the database.");

                var periodOutputData = PeriodCarbonCalcResult.Create(completeData.WorkSheetData, periodId);

                int companyId = completeData.Period.FacilityYear.Company.Id;

                // Checked only after the company id is read, so a period without a facility year
                // or company fails in the catch block rather than returning NO_DATA.
                if (periodOutputData == null)
                {
                    Log.Raise(Event.ERROR, $"Did not find output data for the period {periodId}.");
                    return CalculationResult.Error(CalculationResult.NO_DATA);
                }

                // For CBAM calculations no calculations should be done, at the moment implemented for CH4 and N20
                if (periodOutputData.ReportingType == ReportingType.CBAM)
                    return CalculationResult.Success();

                // Results are built from all periods, not just this one, because the company year
                // lookup below has to find the year that contains this period.
                var results = CompanyCarbonCalcResult.Create(completeData.AllPeriods);

                // The export runs for every report category, so facility reports still get their
                // output file even though they return with no gas totals.
                string outputPath = await ExportData(periodId, results);

                if (periodOutputData.ReportCategory == ReportCategory.FacilityReport)
                {
                    return CalculationResult.Success();
                }

                // Takes the first company year with an item whose period matches; the period is
                // assumed to belong to exactly one year.
                CompanyYearCarbonCalcResult companyYearResult =
                    (from x in results
                     from y in x.Facility.Items
                     from z in y.Items
                     where z.Items.Any(i => i.Period!.Id == periodId)
                     select z).FirstOrDefault()
                ?? throw new CalculationServiceException("CompanyYearCarbonCalcResult is Null");
                // Runs for aggregated and company reports only; facility reports have already
                // returned above.
                await RecalculateYearSummary(companyYearResult.CarbonxYear.Id, companyId);

                if (periodOutputData.ReportCategory == ReportCategory.AggregatedCompany)
                {
                    return CalculationResult.Success();
                }
                else
                {
                    // The order is fixed as CO2, CH4, N2O, HFC, PFC, SF6, NF3, and callers read
                    // the totals by position. Null entries are kept rather than dropped.
                    var gases = new List<double?>
                    {
                        companyYearResult.Nominal.CO2, 
                        companyYearResult.Nominal.CH4, 
                        companyYearResult.Nominal.N2O, 
                        companyYearResult.Nominal.HFC, 
                        companyYearResult.Nominal.PFC, 
                        companyYearResult.Nominal.SF6, 
                        companyYearResult.Nominal.NF3
                    };

                    // The result is created before the XML export, but a failing export still ends
                    // in the catch block and an ERROR result.
                    var calcResult = CalculationResult.Success(outputPath, gases);
                    await CarbonXExportController.CreateAndExportXMLOutput(periodId, outputPath, completeData.WorkSheetData);

                    return calcResult;
                }
            }
            catch (Exception e)
            {
                Log.Raise(Event.ERROR, $"Error during calculation of period {periodId}: " + e);
                return CalculationResult.Error(CalculationResult.ERROR);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Recalculates all summary related to the specified company year.
        /// </summary>
        private async Task RecalculateYearSummary(int carbonXYearId, int companyId)
        {
            CarbonXFacilityYearDataDtoService dtoService = new CarbonXFacilityYearDataDtoService();
            var completeData = await dtoService.GetCarbonXDataComplete(companyId);
            List<FacilityYearCarbonCalcResult> result = FacilityYearCarbonCalcResult.CreateReportOverView(completeData);      
            // Summaries are built for the whole company and then narrowed to the one year, so
            // other years' stored results are left untouched.
            result = result.Where(x => x.CarbonxYear.Id == carbonXYearId).ToList();

            foreach (FacilityYearCarbonCalcResult facilityYearResult in result)
                foreach (PeriodScaledResults periodResult in facilityYearResult.ScaledPeriodResults)
                    PeriodScaledResults.UpdateOrCreate(periodResult);
        }

        /// <summary>
        /// This method is usually called once after a new calculation (import of a new period).
        /// It will recalculate all CarbonXCompanySummary entities, and only those.
        /// </summary>
        /// <remarks>If the CarbonXCompanyOutput summaries are still valid and only new CarbonXCompanySummary entities need to be created, CreateMissingSummaries should be used
        /// instead of this method.</remarks>
        private async Task RecalculateAllSummaries()
        {
            RenveFenUserCredentials userCredentials = await ExecutionContext.GetCurrentUserCredentialsAsync("Calculation");
        }

        /// <summary>
        /// Used to represent calculated values with a mixed km and m3 unit. E.g. 0.1(km) and 0.1(m3) = "0.1(km);0.1(m3)"
        /// </summary>
        private class MixedKmM3CalculationResult : CalculationResult<string>
        {
            public static MixedKmM3CalculationResult Create(double? km, double? m3)
            {
                // Both parts are required because the value always has the form "km;m3", for
                // example 0.1 and 0.1 give "0.1;0.1".
                if (km == null || m3 == null)
                    throw new InvalidOperationException("Invalid arguments. You cannot create a mixed km and m2 unit calculation result where km or m2 is null.");
                return new MixedKmM3CalculationResult(km, m3);
            }

            /// <summary>
            /// The numbers go through default string interpolation, so the decimal mark follows the
            /// current culture.
            /// </summary>
            private MixedKmM3CalculationResult(double? km, double? m3) => Value = $"{km};{m3}";
        }

        private async Task<ProcessStatus> GetPeriodConnectionStatus(int periodId)
        {
            try
            {
                using RenveFenEntities context = new RenveFenEntities();
                // Exactly one output row referencing the period counts as an automatic connection;
                // zero or several rows count as a form submission.
                int countListInputs = await context.carbonx_PeriodOutput.Where(x => x.ReferencedPeriod.Id == periodId).CountAsync();
                if (countListInputs == 1)
                    return ProcessStatus.FromAutomaticProcess;
                return ProcessStatus.FromForm;
            }
            catch
            {
                return ProcessStatus.Undefined;
            }
        }

        #endregion
    }
}
