/*
 * Builds a flat list of carbon-tax calculation rows for one year of a data provider. It finds a
 * period whose company year matches the requested year, loads that provider's full hierarchy, and
 * prunes it in memory to in-scope company years and the one closed-off year being reported. The
 * pruned hierarchy goes to DoCarbonXCalculations, whose nested results are walked company, company
 * year, facility, activity, device, period and record. Each combustion or fugitive record becomes
 * one CarbonCalculation, enriched with IPCC reference data, NCV fuel names, year allowances and
 * provider details, with several values falling back to -1 when their computation reports an
 * error.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Framework;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Logic.CarbonX
{
    public partial class CarbonXCalculationService
    {
        /// <summary>
        /// A dataProviderId of -1 (the default) means no provider filter: the provider is then
        /// taken from the first period found for the year.
        /// </summary>
        [LogAspect]
        public async Task<List<CarbonCalculation>> GetCarbonCalculationsYearToDateAsync(int year, int dataProviderId = -1)
        {
            carbonx_Period carbonxPeriod;

            if (dataProviderId > -1)
            {
                // The year is matched against the year's Description text, so year 2023 matches
                // only a Description of exactly "2023".
                carbonxPeriod = _dbContext.carbonx_Period.Include(x => x.carbonx_CompanyYear.Company.carbonx_DataProvider)
                    .FirstOrDefault(x => x.carbonx_CompanyYear.carbonx_Year.Description == year.ToString() &&
                        x.carbonx_CompanyYear.Company.DataProviderId == dataProviderId);
            }
            else
            {
                carbonxPeriod = _dbContext.carbonx_Period.Include(x => x.carbonx_CompanyYear.Company.carbonx_DataProvider)
                    .FirstOrDefault(x => x.carbonx_CompanyYear.carbonx_Year.Description == year.ToString());

                // Without a provider filter, the provider of the first matching period becomes the
                // target; -1 here only happens when no period exists, and the next check then
                // returns.
                dataProviderId = carbonxPeriod?.carbonx_CompanyYear.Company.DataProviderId ?? -1;
            }

            // An unknown year, or a provider with no period in that year, yields an empty list
            // rather than an error.
            if (carbonxPeriod == null) return new List<CarbonCalculation>();

            // First throws if the hierarchy call returns nothing, so the provider id must resolve
            // to at least one hierarchy.
            var dataProvider = (await _dataProviderService.GetFullDataProviderHierarchyAsync(dataProviderId)).First();

            // Remove CompanyYears based on not being InScope or not of the requested year
            foreach (var company in dataProvider.Companies)
            {
                // ToList copies the matches first, because removing from CompanyYears while
                // enumerating it directly would throw.
                foreach (var companyYear in company.CompanyYears.Where(x => x.InScope == false || x.YearId != carbonxPeriod.carbonx_CompanyYear.YearId).ToList())
                {
                    company.CompanyYears.Remove(companyYear);
                }
            }

            // Remove not closed off Years and the other years
            foreach (var year2 in dataProvider.Years.Where(x => x.IsClosedOff == false || x.Id != carbonxPeriod.carbonx_CompanyYear.YearId).ToList())
            {
                // After this loop Years holds at most the one closed-off year of the period; every
                // later Years.Single() call needs exactly one to remain, so an open year makes
                // those calls throw.
                dataProvider.Years.Remove(year2);
            }

            var carbonCalculations = new List<CarbonCalculation>();

            // The calculation runs on the pruned hierarchy, so out-of-scope company years and
            // other years never appear in the results.
            var result = await DoCarbonXCalculations(dataProvider);

            var companyCarbonCalcResults = result.ToList();

            var allFacilities = dataProvider.Companies.SelectMany(x => x.Facilities).ToList();
            var allYearValues = dataProvider.Years.SelectMany(x => x.DeviceYearValues).ToList();

            // Only IPCC codes used by some activity are fetched, so the reference lookup stays
            // limited to codes this provider needs.
            var ipccCodesInUse = allFacilities.SelectMany(x => x.Activities).Select(x => x.IPCCCode).Distinct().ToList();

            var allIpccCodes = await _dbContext.carbonx_ReferenceTableIPCCCodes
                .Where(x => ipccCodesInUse.Contains(x.IPCCCode)).ToListAsync();

            // NCV keys are stored as strings, which is why the query below compares them with
            // Id.ToString().
            var tableNCVValuesInUse = allYearValues.Select(x => x.ReferenceTableNCVKey).ToList();

            var allNCVValues = _dbContext.carbonx_ReferenceTableNCV
                .Where(x => tableNCVValuesInUse.Contains(x.Id.ToString())).ToList();

            foreach (var companyCarbonCalcResult in companyCarbonCalcResults)
            {
                var companyDto = companyCarbonCalcResult.IdentityObject;

                foreach (var carbonCalcResult in companyCarbonCalcResult)
                {
                    var companyYearDto = carbonCalcResult.IdentityObject;

                    // Single throws unless exactly one year row has this id; it queries the
                    // database once per company year.
                    var carbonxYear = _dbContext.carbonx_Year.Single(x => x.Id == companyYearDto.YearId);

                    foreach (var facilityCarbonCalcResult in carbonCalcResult)
                    {
                        var facilityDto = facilityCarbonCalcResult.IdentityObject;

                        foreach (var activityCarbonCalcResult in facilityCarbonCalcResult)
                        {
                            var activityDto = activityCarbonCalcResult.IdentityObject;

                            // First throws if an activity's IPCC code has no row in the reference
                            // table loaded above.
                            var ipccCode = allIpccCodes.First(x => x.IPCCCode == activityDto.IPCCCode);

                            foreach (var deviceCarbonCalcResult in activityCarbonCalcResult)
                            {
                                var deviceDto = deviceCarbonCalcResult.IdentityObject;

                                foreach (var periodCarbonCalcResult in deviceCarbonCalcResult)
                                {
                                    var periodDto = periodCarbonCalcResult.IdentityObject;

                                    // Each device must have year values in the remaining year,
                                    // otherwise First throws.
                                    var deviceYearValues = dataProvider.Years.Single().DeviceYearValues
                                        .First(x => x.CarbonXDeviceId == deviceDto.Id);

                                    // Manual input records produce no output rows; every other
                                    // record yields at most one CarbonCalculation.
                                    foreach (var record in periodCarbonCalcResult.Where(x => x is not ManualInputCalcResult))
                                    {
                                        var carbonCalculation = new CarbonCalculation();

                                        // Allowance errors are recorded as issue messages, but the
                                        // row is still produced.
                                        if (record.RandValueAfterAllowances.HasError)
                                        {
                                            carbonCalculation.Issues.AddRange(
                                                record.RandValueAfterAllowances.Issues.Select(x => x.Message));
                                        }

                                        if (record is CombustionCalcResult combustionCalcResult)
                                        {
                                            carbonCalculation.IsPetrolOrDiesel = combustionCalcResult.IsPetrolOrDiesel;
                                            // The two flags are always opposite: stationary
                                            // combustion sets the first, any other calculation
                                            // type sets the second.
                                            carbonCalculation.IsDA180_01A_1 = ipccCode.CalculationType == CarbonCalculationType.CombustionStationary;
                                            carbonCalculation.IsDA180_01A_2 = !carbonCalculation.IsDA180_01A_1;

                                            // Each record covers one gas, so only one of the three
                                            // emission factors is set per row; a gas outside these
                                            // three leaves all of them unset.
                                            switch (combustionCalcResult.Gas)
                                            {
                                                case GasType.CO2:
                                                    carbonCalculation.CO2EmissionFactor = combustionCalcResult.EmissionFactor.ReferenceValue.Value;
                                                    break;
                                                case GasType.CH4:
                                                    carbonCalculation.CH4EmissionFactor = combustionCalcResult.EmissionFactor.ReferenceValue.Value;
                                                    break;
                                                case GasType.N2O:
                                                    carbonCalculation.N2OEmissionFactor = combustionCalcResult.EmissionFactor.ReferenceValue.Value;
                                                    break;
                                            }

                                            // FuelType is empty when the device's NCV key matches
                                            // no reference row.
                                            carbonCalculation.FuelType = allNCVValues.SingleOrDefault(x => x.Id.ToString() == deviceYearValues.ReferenceTableNCVKey)?.Fuel ?? "";
                                            // NCV is expressed in terajoules per tonne.
                                            carbonCalculation.NCV = combustionCalcResult.NCVAsKjPerKg.Result.As(Units.ExtraEnergyUnit.Terajoule, UnitsNet.Units.MassUnit.Tonne);
                                            // Activity is converted from kilograms to tonnes, so
                                            // 2500 kg gives 2.5; -1 marks a failed activity
                                            // conversion.
                                            carbonCalculation.ActivityInTonnes = !combustionCalcResult.ActivityInputAsKg.HasError ? combustionCalcResult.ActivityInputAsKg.Result.Value.ToUnit(UnitsNet.Units.MassUnit.Tonne).Value : -1;
                                        }
                                        else if (record is FugitiveCalcResult fugitiveCalcResult)
                                        {
                                            // Fugitive records with a zero conversion factor are
                                            // dropped before anything is added to the list.
                                            if (fugitiveCalcResult.ConversionFactor.Value == 0) continue;

                                            // The fugitive flags are fixed: the first is always
                                            // false and the second always true.
                                            carbonCalculation.IsDA180_01B_1 = false;
                                            carbonCalculation.IsDA180_01B_2 = !carbonCalculation.IsDA180_01B_1;
                                            carbonCalculation.FuelType = "Fugitive";
                                            carbonCalculation.FugitiveEmissionFactor = fugitiveCalcResult.EmissionFactor.ReferenceValue.Value;
                                            carbonCalculation.FugitiveConversionFactor = fugitiveCalcResult.ConversionFactor.Value;
                                            carbonCalculation.ActivityInTonnes = !fugitiveCalcResult.ActivityInputAsKg.HasError ? fugitiveCalcResult.ActivityInputAsKg.Result.Value.ToUnit(UnitsNet.Units.MassUnit.Tonne).Value : -1;
                                        }
                                        else if (record is ManualInputCalcResult)
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            // Any other record type aborts the whole call, so new
                                            // result types need a mapping branch here.
                                            throw new NotImplementedException(
                                                "Calculation type does not have mapping logic");
                                        }

                                        carbonCalculation.Gas = record.Gas;

                                        carbonCalculation.IPCCCode = activityDto.IPCCCode;
                                        // -1 marks an emissions value whose computation reported
                                        // an error.
                                        carbonCalculation.EmissionsAsKg = !record.EmissionsAsCo2Kg.HasError ? record.EmissionsAsCo2Kg.Result.Value.Value : -1;

                                        // Nullable .Value throws if a reference allowance or the
                                        // maximum allowance is missing for this IPCC code.
                                        carbonCalculation.Allowance7 = (double)ipccCode.AllowanceSection7.Value;
                                        carbonCalculation.Allowance8 = (double)ipccCode.AllowanceSection8.Value;
                                        carbonCalculation.Allowance9 = (double)ipccCode.AllowanceSection9.Value;
                                        carbonCalculation.Allowance10 = (double)carbonxYear.TradeExposureAllowance;
                                        carbonCalculation.Allowance11 = GetPerformanceAllowance(carbonxYear);
                                        carbonCalculation.Allowance12 = (double)carbonxYear.CarbonBudgetAllowance;
                                        carbonCalculation.Allowance13 = (double)carbonxYear.OffsetAllowance;
                                        carbonCalculation.MaxAllowance = (double)ipccCode.MaximumAllowance.Value;

                                        carbonCalculation.Activity = ipccCode.Activity;
                                        carbonCalculation.IndustryActivity = ipccCode.IndustryActivity;
                                        // The levy rate comes from the single remaining year and
                                        // is the divisor for the net emission equivalent.
                                        carbonCalculation.EnvironmentalLevyRate = (double)dataProvider.Years.Single().CarbonTaxRate;
                                        // Net emission equivalent is the rand value of allowances
                                        // divided by the levy rate, e.g. 1000 / 200 = 5.
                                        var netEmissionEquivalent = new CalculationResult<double?>(record.RandValueOfAllowances.Result / carbonCalculation.EnvironmentalLevyRate, null);
                                        // A null rand value gives a null quotient, which is stored
                                        // as -1.
                                        carbonCalculation.NetEmissionEquivalent = !netEmissionEquivalent.HasError && netEmissionEquivalent.Result.HasValue ? netEmissionEquivalent.Result.Value : -1;

                                        carbonCalculation.Licensee = dataProvider.Licensee;
                                        carbonCalculation.WarehouseNumber = dataProvider.WarehouseNumber;
                                        carbonCalculation.TradingAs = dataProvider.TradingAs;
                                        carbonCalculation.ExciseClientCode = dataProvider.ExciseCode;
                                        // The period start is the earliest StartDate among the
                                        // first company's first remaining company year; with no
                                        // company, company year or period it falls back to the
                                        // year's start date.
                                        carbonCalculation.AccountingPeriodFrom = (dataProvider.Companies.FirstOrDefault()?.CompanyYears.FirstOrDefault()
                                            ?.Periods.OrderBy(x => x.StartDate)
                                            .FirstOrDefault()?.StartDate.Date ?? dataProvider.Years.Single().StartDate.Date).ToString();
                                        // The period end is the latest EndDate from the same
                                        // company year, with the same fallback to the year's end
                                        // date.
                                        carbonCalculation.AccountingPeriodTo = (dataProvider.Companies.FirstOrDefault()?.CompanyYears.FirstOrDefault()
                                            ?.Periods.OrderBy(x => x.EndDate)
                                            .LastOrDefault()?.EndDate.Date ?? dataProvider.Years.Single().EndDate.Date).ToString();
                                        carbonCalculation.Benchmark = (double)carbonxYear.Benchmark;
                                        carbonCalculation.EmissionIntensity = (double)carbonxYear.EmissionIntensity;
                                        carbonCalculation.CompanyName = companyDto.Name;

                                        // Each gas and device yields its own row; only company
                                        // name and the calculation values differ between rows,
                                        // while the provider details are shared.
                                        carbonCalculations.Add(carbonCalculation);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return carbonCalculations;
        }
    }
}
