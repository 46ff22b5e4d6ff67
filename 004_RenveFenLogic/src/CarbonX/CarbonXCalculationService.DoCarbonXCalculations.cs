/*
 * Computes nested carbon results for every company in the input DTO. It first loads the reference
 * rows it needs from the database context into lists. Then it walks company, company year,
 * facility, activity, device, period and calculation label in that order. At each step the IPCC
 * reference row's calculation type picks how results are built: manual inputs, combustion,
 * fugitive, or none. The results are wrapped into result objects whose nesting matches the input
 * hierarchy. The preloaded lists and the per-year values are shared read-only by all iterations,
 * and each of them must be loaded before the loops start.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using EnumsNET;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.CarbonX.Units;
using RenveFen.Tracer;
using UnitsNet;
using UnitsNet.Units;


namespace RenveFen.Logic.CarbonX
{
    public partial class CarbonXCalculationService
    {
        /// <summary>
        /// Returns one CompanyCarbonCalcResult per company in dto.Companies, in the same order. Any
        /// lookup that finds no match, or more than one, throws and aborts the whole call; no
        /// partial output is returned.
        /// </summary>
        public async Task<IEnumerable<CompanyCarbonCalcResult>> DoCarbonXCalculations(DataProviderDto dto)
        {
            // The trace scope covers the database reads and the whole loop nest, so it measures
            // the complete calculation.
            using (EnterExit.TraceLevel1())
            {
                // Facilities are flattened across all companies here only so their activities'
                // IPCC codes can be gathered for the query below.
                var facilities = dto.Companies.SelectMany(x => x.Facilities).ToList();
                
                // Device year values from every year are pooled into one list, and devices are
                // later matched against this list by key.
                var deviceYearValues =  dto.Years.SelectMany(x => x.DeviceYearValues).ToList();
                
                // Distinct keeps the IN-list of the following query small when many activities
                // share a code.
                var ipccCodesInUse = facilities.SelectMany(x => x.Activities).Select(x => x.IPCCCode).Distinct().ToList();
                // These IPCC reference rows are later matched by Key against each device year
                // value's IPCC key, not by IPCCCode. A row that is filtered out here makes the
                // First lookup in the loop throw.
                var b1Values = await _dbContext.carbonx_ReferenceTableIPCCCodes.Where(x => ipccCodesInUse.Contains(x.IPCCCode)).ToListAsync();

                var keys = deviceYearValues.Select(x => x.ReferenceTableB1Key).ToList();
                // Every B1 row is read into memory; the fugitive branch filters this list by Gas
                // or IPCC for each label.
                var results = await _dbContext.carbonx_ReferenceTableB1.Where(x => true).ToListAsync();

                var tableNCVValuesInUse = deviceYearValues.Select(x => x.ReferenceTableNCVKey).ToList();
                // The keys are strings, so the filter compares them to Id converted to text. This
                // and the next three queries run synchronously through ToList, unlike the two
                // awaited ones above.
                var tableNCVValues = _dbContext.carbonx_ReferenceTableNCV.Where(x => tableNCVValuesInUse.Contains(x.Id.ToString())).ToList();
                
                var tableEFCO2ValuesInUse = deviceYearValues.Select(x => x.ReferenceTableEFCO2Key).ToList();
                var tableEFCO2Values = _dbContext.carbonx_ReferenceTableEFCO2.Where(x => tableEFCO2ValuesInUse.Contains(x.Id.ToString())).ToList();
                
                var tableEFCH4ValuesInUse = deviceYearValues.Select(x => x.ReferenceTableEFCH4Key).ToList();
                var tableEFCH4Values = _dbContext.carbonx_ReferenceTableEFCH4.Where(x => tableEFCH4ValuesInUse.Contains(x.Id.ToString())).ToList();
                
                var tableEFN2OValuesInUse = deviceYearValues.Select(x => x.ReferenceTableEFN2OKey).ToList();
                var tableEFN2OValues = _dbContext.carbonx_ReferenceTableEFN2O.Where(x => tableEFN2OValuesInUse.Contains(x.Id.ToString())).ToList();

                // Built up company by company and returned unchanged at the end.
                var output = new List<CompanyCarbonCalcResult>();

                foreach (var company in dto.Companies)
                {
                    var financialYearResult = new List<CompanyYearCarbonCalcResult>();

                    foreach (var companyYear in company.CompanyYears)
                    {
                        // Single throws if the company year's Period matches no year entry or more
                        // than one. The tax rate is read once per company year and passed to every
                        // result built inside it.
                        var carbonTaxRate = (double)dto.Years.Single(x => x.Year == companyYear.Period).CarbonTaxRate;

                        var facilitiesInFY = new List<FacilityCarbonCalcResult>();

                        // Every facility of the company is processed again for each company year,
                        // so facility results repeat per year and differ only by that year's
                        // periods and rates.
                        foreach (var facilityDto in company.Facilities)
                        {
                            var activityResult = new List<ActivityCarbonCalcResult>();

                            foreach (var activity in facilityDto.Activities)
                            {
                                var deviceResult = new List<DeviceCarbonCalcResult>();

                                foreach (var device in activity.Devices)
                                {
                                    var periodResult = new List<PeriodCarbonCalcResult>();

                                    // Each period of the company year produces one
                                    // PeriodCarbonCalcResult for this device, even when no
                                    // calculation adds anything.
                                    foreach (var period in companyYear.Periods)
                                    {
                                        List<ItemCarbonCalcResult<PeriodDto>> calcResults = new List<ItemCarbonCalcResult<PeriodDto>>();

                                        // The input flagged IsEmpty is treated as the annual
                                        // input. SingleOrDefault throws if more than one input
                                        // carries the flag. A default PeriodInputDto stands in
                                        // when there is none.
                                        var annualInputValue = period.Inputs.SingleOrDefault(x => x.IsEmpty) ?? new PeriodInputDto();
                                        
                                        // The inputs not flagged IsEmpty are the per-gas manual
                                        // inputs; only the Manual branch reads them.
                                        var periodInputValues = period.Inputs.Where(x => x.IsEmpty == false) ?? new List<PeriodInputDto>();

                                        // Every calculation label is evaluated, so a period
                                        // collects results for each label side by side in the same
                                        // list.
                                        foreach (CalculationLabel calculationLabel in Enums.GetValues<CalculationLabel>())
                                        {
                                            // Single throws unless exactly one device year value
                                            // has a Key equal to the device's GBV key. The lookup
                                            // gives the same row for every label.
                                            var deviceYearValues2 = deviceYearValues.Single(x => x.Key == device.ReferenceTableGBVKey);
                                            
                                            // First throws if the matching IPCC row was not
                                            // loaded. Its CalculationType chooses the switch
                                            // branch below.
                                            var sc = b1Values.First(x => x.Key == deviceYearValues2.ReferenceTableIPCCKey);
                                            
                                            // This is the same year entry as the tax rate lookup,
                                            // but First tolerates duplicates. Its allowances and
                                            // StartDate.Year feed every result built for this
                                            // label.
                                            var allowanceYear = dto.Years.First(x => x.Year == companyYear.Period);
                                            // The allowance list is rebuilt for each label, so an
                                            // entry appended by the combustion branch never
                                            // carries over to the next label or device.
                                            var allowance = new List<AllowanceItem>();
                                            // Casting a null nullable decimal throws
                                            // InvalidOperationException, so each IPCC section
                                            // value and MaximumAllowance must be set for any
                                            // device that uses this row.
                                            allowance.Add(new PercentageAllowance("Section 7", (double)(decimal)sc.AllowanceSection7!));
                                            allowance.Add(new PercentageAllowance("Section 8", (double)(decimal)sc.AllowanceSection8!));
                                            allowance.Add(new PercentageAllowance("Section 9", (double)(decimal)sc.AllowanceSection9!));
                                            allowance.Add(new PercentageAllowance("Section 10", (double)allowanceYear.TradeExposureAllowance));
                                            // The performance allowance is derived from the year
                                            // entry by GetPerformanceAllowance rather than read
                                            // from a single field.
                                            allowance.Add(new PercentageAllowance("Section 11", GetPerformanceAllowance(allowanceYear)));
                                            allowance.Add(new PercentageAllowance("Section 12", (double)allowanceYear.CarbonBudgetAllowance));
                                            allowance.Add(new PercentageAllowance("Section 13", (double)allowanceYear.OffsetAllowance));
                                            // The limit entry is added after the seven percentage
                                            // sections, so it is the last fixed entry in the list.
                                            allowance.Add(new PercentageAllowanceLimit("Limit", (double)(decimal)sc.MaximumAllowance!));
                                            
                                            // SingleOrDefault gives null when no loaded row has
                                            // this key and throws on duplicates. The same holds
                                            // for the three emission factor lookups below.
                                            var ncvItem = tableNCVValues.SingleOrDefault(x => x.Key == deviceYearValues2.ReferenceTableNCVKey);
                                            
                                            var tableEFCO2Item = tableEFCO2Values.SingleOrDefault(x => x.Key == deviceYearValues2.ReferenceTableEFCO2Key);

                                            var tableEFCH4Item = tableEFCH4Values.SingleOrDefault(x => x.Key == deviceYearValues2.ReferenceTableEFCH4Key);
                                            
                                            var tableEFN2OItem = tableEFN2OValues.SingleOrDefault(x => x.Key == deviceYearValues2.ReferenceTableEFN2OKey);
                                            
                                            // The annual activity amount is parsed from its unit
                                            // string and amount. It is shared by the Manual,
                                            // Combustion and Fugitive branches.
                                            var activityAmount = UnitExtensions.ParseQuantityFromUnitString(annualInputValue.ActivityUnit, (double)annualInputValue.ActivityAmount);
                                            
                                            switch (sc.CalculationType)
                                            {
                                                case CarbonCalculationType.Manual:
                                                    // When manual inputs exist, one result per input is
                                                    // added for each label. For example, three non-empty
                                                    // inputs and two labels give six manual results for
                                                    // the period.
                                                    if (periodInputValues.Any())
                                                    {
                                                        foreach (var periodInputValue in periodInputValues)
                                                        {
                                                            var customInputValue = UnitExtensions.ParseQuantityFromUnitString(periodInputValue.ActivityUnit, (double)periodInputValue.ActivityAmount);

                                                            // GasType! is only a compiler hint, so an input
                                                            // without a gas type throws when .Value is read.
                                                            calcResults.Add(new ManualInputCalcResult(period, activityAmount,
                                                                                                          calculationLabel, periodInputValue.GasType!.Value, customInputValue,
                                                                                                          carbonTaxRate, allowance));
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Without manual inputs, a single zero-mass CH4
                                                        // result is still added, so the period always has a
                                                        // manual entry for this label.
                                                        calcResults.Add(new ManualInputCalcResult(period, Mass.Zero,
                                                                                      calculationLabel, GasType.CH4, Mass.Zero,
                                                                                      carbonTaxRate, allowance));
                                                    }
                                                    
                                                    break;

                                                case CarbonCalculationType.Combustion:
                                                case CarbonCalculationType.MobileCombustion:
                                                    // The NCV value is null when the NCV row is missing
                                                    // or its Unit is blank. Otherwise the unit string
                                                    // and NCV figure are parsed into a compound
                                                    // quantity, tagged with tier, id, start year and
                                                    // label.
                                                    NCVReferenceValue? ncvValue = ncvItem is { Unit: {} x } && string.IsNullOrWhiteSpace(x) == false
                                                                                      ? new NCVReferenceValue(UnitExtensions.ParseCompoundQuantity(ncvItem.Unit, (double)ncvItem.NCV),
                                                                                                              ncvItem.Tier,
                                                                                                              ncvItem.Id, allowanceYear.StartDate.Year, calculationLabel)
                                                                                      : null;
                                                    
                                                    // Density is parsed only when a non-blank
                                                    // DensityUnit exists. In that case a null Density
                                                    // throws at .Value.
                                                    var density = ncvItem is { DensityUnit: {} y } && string.IsNullOrWhiteSpace(y) == false
                                                                      ? UnitExtensions.ParseCompoundQuantity(ncvItem.DensityUnit, (double)ncvItem.Density!.Value)
                                                                      : null;

                                                    // The remainder allowance is appended after the
                                                    // limit entry. Because the list is rebuilt per
                                                    // label, it is added exactly once per combustion
                                                    // evaluation.
                                                    allowance.Add(new RemainderAllowance("Petrol or Diesel reduction"));

                                                    // One combustion result is added per gas type. With
                                                    // the three gases handled here and two labels, a
                                                    // period gets six combustion results.
                                                    foreach (GasType gasType in Enums.GetValues<GasType>())
                                                    {
                                                        EmissionFactorReferenceValue emissionFactorReferenceValue;
                                                        switch (gasType)
                                                        {
                                                            case GasType.CO2:
                                                                // When no EF row matched, the factor becomes -1
                                                                // kg/TJ with id -1, tier Tier1 and an empty fuel
                                                                // name, and the result is still added. The CH4 and
                                                                // N2O cases follow the same pattern with their own
                                                                // tables.
                                                                emissionFactorReferenceValue = new EmissionFactorReferenceValue(new CompoundQuantity(MassUnit.Kilogram, ExtraEnergyUnit.Terajoule, (double)(tableEFCO2Item?.CO2 ?? -1)),
                                                                                                                                tableEFCO2Item?.Tier ?? EmissionFactorTier.Tier1,
                                                                                                                                gasType, tableEFCO2Item?.Id ?? -1, tableEFCO2Item?.Fuel ?? "", allowanceYear.StartDate.Year, calculationLabel);
                                                                break;
                                                            case GasType.CH4:
                                                                emissionFactorReferenceValue = new EmissionFactorReferenceValue(new CompoundQuantity(MassUnit.Kilogram, ExtraEnergyUnit.Terajoule, (double)(tableEFCH4Item?.CH4 ?? -1)),
                                                                                                                                tableEFCH4Item?.Tier ?? EmissionFactorTier.Tier1,
                                                                                                                                gasType, tableEFCH4Item?.Id ?? -1, tableEFCH4Item?.Fuel ?? "", allowanceYear.StartDate.Year, calculationLabel);
                                                                break;
                                                            case GasType.N20:
                                                                emissionFactorReferenceValue = new EmissionFactorReferenceValue(new CompoundQuantity(MassUnit.Kilogram, ExtraEnergyUnit.Terajoule, (double)(tableEFN2OItem?.N2O ?? -1)),
                                                                                                                                tableEFN2OItem?.Tier ?? EmissionFactorTier.Tier1,
                                                                                                                                gasType, tableEFN2OItem?.Id ?? -1, tableEFN2OItem?.Fuel ?? "", allowanceYear.StartDate.Year, calculationLabel);
                                                                break;
                                                            default:
                                                                // Any gas type beyond these three makes the
                                                                // combustion branch throw, so adding a GasType value
                                                                // requires a case here.
                                                                throw new ArgumentOutOfRangeException();
                                                        }
                                                        
                                                        // The fuel name comes from the NCV row, not the
                                                        // emission factor rows, and is empty when that row
                                                        // is missing.
                                                        var fuel = ncvItem?.Fuel ?? String.Empty;

                                                        calcResults.Add(new CombustionCalcResult(period, calculationLabel, activityAmount, emissionFactorReferenceValue, ncvValue, carbonTaxRate, allowance, fuel, density));
                                                    }

                                                    break;

                                                case CarbonCalculationType.Fugitive:
                                                    
                                                    // The IPCC code is split into a code part and a
                                                    // source category activity part.
                                                    var (actualIPCCCode, sourceCategoryActivity) = SplitIPCCCodeAndSourceCategoryActivity(sc.IPCCCode);
                                                    
                                                    List<carbonx_ReferenceTableB1> carbonx_ReferenceTableB1s;

                                                    // A non-blank activity part selects B1 rows by their
                                                    // Gas column; otherwise the rows are selected by
                                                    // IPCC code.
                                                    if (String.IsNullOrWhiteSpace(sourceCategoryActivity) == false)
                                                    {
                                                        carbonx_ReferenceTableB1s = results.Where(x => x.Gas == sourceCategoryActivity).ToList();
                                                    }
                                                    else
                                                    {
                                                        carbonx_ReferenceTableB1s = results.Where(x => x.IPCC == actualIPCCCode).ToList();
                                                    }

                                                    var zero = new Mass(0, MassUnit.Kilogram);
                                                    // These fixed per-volume quantities are passed to
                                                    // the fugitive results as their last quantity
                                                    // argument.
                                                    var gwpCH4 = new CompoundQuantity(MassUnit.Kilotonne, VolumeUnit.CubicMeter, 6.7E-07d);
                                                    var gwpN2O = new CompoundQuantity(MassUnit.Kilotonne, VolumeUnit.CubicMeter, 0.0000018430);
                                                    var ghgCO2 = new CompoundQuantity(MassUnit.Kilotonne, VolumeUnit.CubicMeter, 0.0);
                                                    

                                                    // The looked-up B1 row and the GHG quantity are the
                                                    // same for each gas in this loop. Only the gas tag
                                                    // and the extra quantity differ.
                                                    foreach (GasType value in Enums.GetValues<GasType>())
                                                    {
                                                        // Get GWPIPCC value, default to zero
                                                        var gwpValue = carbonx_ReferenceTableB1s.FirstOrDefault() ??
                                                                       carbonx_ReferenceTableB1.EmptyValues();

                                                        // Get GHG from GWPIPCC table
                                                        var ghg = new CompoundQuantity(
                                                            VolumeUnit.CubicMeter, MassUnit.Tonne, (double)gwpValue.Value);
                                                        

                                                        // N20 has no case here, so fugitive calculations
                                                        // never emit an N2O result.
                                                        switch (value)
                                                        {
                                                            case GasType.CO2:

                                                                // CO2 is emitted only for the Calculated label. For
                                                                // example, with the Calculated label and one other
                                                                // label, a period gets three fugitive results: CO2
                                                                // and CH4 for Calculated, and CH4 alone for the
                                                                // other.
                                                                if (calculationLabel == CalculationLabel.Calculated)
                                                                {
                                                                    calcResults.Add(new FugitiveCalcResult(period,
                                                                    calculationLabel,
                                                                    activityAmount,
                                                                    new EmissionFactorReferenceValue(ghg, EmissionFactorTier.Tier1, GasType.CO2, -1, "",
                                                                    allowanceYear.StartDate.Year,
                                                                    calculationLabel),
                                                                    gwpN2O,
                                                                    carbonTaxRate,
                                                                    allowance));
                                                                }
                                                                break;
                                                            // CH4 is emitted for every label, with id -1, Tier1
                                                            // and an empty fuel name.
                                                            case GasType.CH4:

                                                                calcResults.Add(new FugitiveCalcResult(period,
                                                                calculationLabel,
                                                                activityAmount,
                                                                new EmissionFactorReferenceValue(ghg, EmissionFactorTier.Tier1, GasType.CH4, -1, "",
                                                                allowanceYear.StartDate.Year,
                                                                calculationLabel),
                                                                gwpCH4,
                                                                carbonTaxRate,
                                                                allowance));
                                                                break;
                                                        }
                                                    }

                                                    break;

                                                // The None type adds nothing, so the period keeps an
                                                // empty result list for this label.
                                                case CarbonCalculationType.None:
                                                    break;

                                                // An unrecognised calculation type throws and stops
                                                // processing for all companies.
                                                default:
                                                    throw new ArgumentOutOfRangeException();
                                            }
                                        }

                                        // All labels' results for this device and period are
                                        // gathered in one list before being wrapped.
                                        periodResult.Add(new PeriodCarbonCalcResult(period, calcResults));
                                    }

                                    // The device result holds one entry per company year period,
                                    // in period order.
                                    deviceResult.Add(new DeviceCarbonCalcResult(device, periodResult));
                                }

                                activityResult.Add(new ActivityCarbonCalcResult(activity, deviceResult));
                            }

                            facilitiesInFY.Add(new FacilityCarbonCalcResult(facilityDto, activityResult));
                        }

                        financialYearResult.Add(new CompanyYearCarbonCalcResult(companyYear, facilitiesInFY));
                    }

                    output.Add(new CompanyCarbonCalcResult(company, financialYearResult));
                }

                // The nesting mirrors the input: company, company year, facility, activity,
                // device, period, then the item results.
                return output;
            }
        }
    }
}
