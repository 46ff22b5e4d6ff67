/*
 * Runs carbon emission calculations for a data provider's periods. It turns the stored results
 * into an XML submission document, serves the control data a user edits, and applies those edits
 * to per-device month inputs. DoCarbonXCalculations drives a per-month calculation service and
 * rolls each period up through DataProviderService. BuildCarbonXCalculationXmlAsync merges results
 * by month, device and emission source, then fills the XML from CalculateTotals and the clamped
 * performance allowance. The Update methods load the single month item for a period and device,
 * rewrite its emission source, save through the context when it is a DbContext, and return fresh
 * data from GetPeriodControlDataAsync.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using AutoMapper;
using RenveFen.Data.DTO;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.CarbonX.Units;
using RenveFen.Tracer.Serilog.Adapters;
using UnitsNet;
using UnitsNet.Units;

namespace RenveFen.Logic.CarbonX;

public partial class CarbonXCalculationService
{
    /// <summary>
    /// Shared by all instances. Methods pair TraceEnter with TraceLeave on success or on the
    /// exception path, and the catch blocks rethrow with a bare throw, which keeps the original
    /// stack trace.
    /// </summary>
    private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(CarbonXCalculationService));

    private readonly IRenveFenDbContext _dbContext;
    private readonly DataProviderService _dataProviderService;

    /// <summary>
    /// Fixed lower bound parsed in the constructor. GetCarbonCalculationsYearToDateAsync uses it to
    /// keep periods that start on or after it.
    /// </summary>
    private readonly DateTime _startDate2024;

    /// <summary>
    /// Default activity units keyed by runtime type, with typeof(object) as the fallback key.
    /// UpdateInput takes only the first unit of the chosen list when an item has no previous
    /// calculation, and that unit is MassUnit.Kilogram in both entries.
    /// </summary>
    private readonly IReadOnlyDictionary<Type, IReadOnlyCollection<Enum>> _inputUnits
        = new Dictionary<Type, IReadOnlyCollection<Enum>>
        {
            { typeof(FugitiveCalcResult), new Enum[] { MassUnit.Kilogram, MassUnit.Tonne }.ToList().AsReadOnly() },
            {
                typeof(object), new Enum[]
                {
                    MassUnit.Kilogram, MassUnit.Tonne, VolumeUnit.Kiloliter, VolumeUnit.Liter,
                    ExtraVolumeUnit.NormalMetreCubed, EnergyUnit.Gigajoule
                }.ToList().AsReadOnly()
            }
        };


    /// <summary>
    /// Stores the injected context and data provider service. DoCarbonXCalculations also hands both
    /// to each PerMonthCarbonCalcService it creates.
    /// </summary>
    public CarbonXCalculationService(IRenveFenDbContext dbContext, DataProviderService dataProviderService)
    {
        logger.TraceEnter();

        try
        {
            _dbContext = dbContext;
            _dataProviderService = dataProviderService;
            // A date-only ISO string parses to midnight with DateTimeKind.Unspecified.
            _startDate2024 = DateTime.Parse("2024-01-01");
        }
        catch (Exception exception)
        {
            logger.TraceLeave(exception);
            throw;
        }

        logger.TraceLeave();
    }

    /// <summary>
    /// Executes carbon calculations on the device emission sources.
    /// </summary>
    /// <param name="dto">The data provider to work with.</param>
    /// <returns>The results of the carbon calculation on the data provider.</returns>
    public async Task<IEnumerable<CompanyCarbonCalcResult>> DoCarbonXCalculations(DataProviderDto dto)
    {
        // Reloads the data provider by id, so the periods come from DataProviderService and not
        // from the passed dto. The result holds one CompanyCarbonCalcResult per period, in the
        // order of dto1.Periods.
        logger.TraceEnter(new object[1] { dto });

        List<CompanyCarbonCalcResult> results;
        try
        {
            DataProviderDto dto1 = this._dataProviderService.GetDataProvider(dto.Id);
            results = new List<CompanyCarbonCalcResult>();
            foreach (PeriodDto period in dto1.Periods)
            {
                FixedSizeCollection<MonthDto> months = period.Months;
                // A new per-month service is created for each period and shared by all months of
                // that period.
                PerMonthCarbonCalcService calcService = new PerMonthCarbonCalcService(this._dbContext, this._dataProviderService);
                // Runs the per-month calculation for every month of the period and flattens the
                // device results into one list. The caller's dto, not the reloaded dto1, is passed
                // as the input data, and ToList forces every month to run before the roll-up.
                List<DeviceCarbonCalcResult> monthCarbonCalcs = months.SelectMany<MonthDto, DeviceCarbonCalcResult>((Func<MonthDto, IEnumerable<DeviceCarbonCalcResult>>) (monthDto => calcService.DoCarbonCalc(monthDto.Id, (InputDataBase) dto))).ToList();
                // GetCompanyCarbonResults rolls the month results up for the period. Only its
                // first result is kept, and First throws InvalidOperationException if it returns
                // none.
                results.Add((await this._dataProviderService.GetCompanyCarbonResults(monthCarbonCalcs, period)).First<CompanyCarbonCalcResult>());
            }
        }
        catch (Exception exception)
        {
            logger.TraceLeave(exception);
            throw;
        }

        logger.TraceLeave(results);
        return (IEnumerable<CompanyCarbonCalcResult>) results;
    }

    private static double GetPerformanceAllowance(YearDto yearDto)
    {
      // Reads the year DTO's benchmark and emission intensity and delegates to the decimal
      // overload.
      logger.TraceEnter();
      double result;
      try
      {
        result = GetPerformanceAllowance(yearDto.Benchmark, yearDto.EmissionIntensity);
      }
      catch (Exception exception)
      {
        logger.TraceLeave(exception);
        throw;
      }
      logger.TraceLeave(result);
      return result;
    }

    private static double GetPerformanceAllowance(carbonx_Year carbonxYear)
    {
      // Same delegation as the DTO overload, but reading from the year entity.
      logger.TraceEnter();
      double result;
      try
      {
        result = GetPerformanceAllowance(carbonxYear.Benchmark, carbonxYear.EmissionIntensity);
      }
      catch (Exception exception)
      {
        logger.TraceLeave(exception);
        throw;
      }
      logger.TraceLeave(result);
      return result;
    }

    private static double GetPerformanceAllowance(decimal benchmark, decimal emissionIntensity)
    {
        double val;
        // The division runs in decimal before the cast to double.
        logger.TraceEnter(new object[2] { benchmark, emissionIntensity });
        try
        {
            // Percentage by which the benchmark exceeds the emission intensity: benchmark 102 and
            // intensity 100 give (1.02 - 1) * 100 = 2.0. A zero intensity yields 0 instead of
            // dividing by zero.
            val = (emissionIntensity != 0m) ? ((double)(benchmark / emissionIntensity - 1m) * 100.0) : 0.0;
            // Negative results are clamped to 0; for example, benchmark 90 and intensity 100 give
            // -10, which becomes 0.
            val = ((val >= 0.0) ? val : 0.0);
            // Caps the allowance at 5, so benchmark 110 and intensity 100 give 5 rather than 10.
            // Any returned value lies between 0 and 5.
            val = Math.Min(val, 5.0);
        }
        catch (Exception exception)
        {
            logger.TraceLeave(exception);
            throw;
        }
        logger.TraceLeave(val);
        return val;
    }
    
    [SuppressMessage("Major Code Smell", "S3776:Refactor this method to reduce its Cognitive Complexity from 37 to the 15 allowed.", Justification = "<Pending>")]
    public async Task<string> BuildCarbonXCalculationXmlAsync(int periodId, IEnumerable<CompanyCarbonCalcResult> results)
    {
        // Builds the XML for the given period and all earlier periods of its financial year. Only
        // results whose Start and End match one of those periods are used.
        logger.TraceEnter();

        string returnVal;
        try
        {
            // Single throws unless exactly one period has this id. Year and DataProvider are
            // included because the client details read from them.
            var period = _dbContext.Set<carbonx_Period>()
                .Include(p => p.Year)
                .Include(p => p.Year.DataProvider)
                .Single(x => x.Id == periodId);

            // Periods of the same year whose Order is at most the requested period's Order, so the
            // requested one is included.
            var periodsInYear = _dbContext.Set<carbonx_Period>()
                .Where(x => x.Year.Id == period.Year.Id && x.Order <= period.Order)
                .ToList();

            // Deferred query, evaluated again by each FirstOrDefault in the loop below.
            var filteredResults = results.Where(x => periodsInYear.Any(k => k.Start == x.Start && k.End == x.End));

            var calcs = new List<CompanyCarbonCalcResult>();
            var calcPeriods = new List<carbonx_Period>();
            // periodsInYear has no explicit ordering. The XML loop below pairs calcs[index] with
            // calcPeriods[index] by position.
            foreach (var destPeriod in periodsInYear)
            {
                // Periods without a matching result are skipped. calcs and calcPeriods may then
                // hold fewer entries than periodsInYear, but they always grow together.
                var srcResult = filteredResults.FirstOrDefault(x => x.Start == destPeriod.Start && x.End == destPeriod.End);
                if (srcResult == null)
                    continue;

                // A fresh result collects the per-month results of this one source result, merged
                // by month period.
                var thisYearResult = new CompanyCarbonCalcResult
                {
                    DeviceCalcResults = new PeriodCarbonCalcResult()
                };

                // Only per-month entries are merged; other result types in DeviceCalcResults do
                // not reach the XML.
                foreach (PerMonthCarbonCalcResult src in srcResult.DeviceCalcResults.Where(x => x is PerMonthCarbonCalcResult))
                {
                    var destEntry = thisYearResult.DeviceCalcResults.PerMonthCarbonCalcResults.FirstOrDefault(x => x.MonthPeriod == src.MonthPeriod);

                    // The first entry for a month period is added as is. Later entries with the
                    // same MonthPeriod are merged into it device by device.
                    if (destEntry == null)
                    {
                        thisYearResult.DeviceCalcResults.PerMonthCarbonCalcResults.Add(src);
                        continue;
                    }

                    foreach (var srcItem in src)
                    {
                        // Devices are matched by Id, and a device not yet present for the month is
                        // added whole.
                        var destItem = destEntry.FirstOrDefault(x => x.Device.Id == srcItem.Device.Id);

                        if (destItem == null)
                        {
                            destEntry.Add(srcItem);
                            continue;
                        }

                        foreach (var srcSubItem in srcItem)
                        {
                            // Two emission sources count as the same only when AreEqual holds and
                            // calculation method, activity unit and description all match. Any
                            // other source is added as a separate sub-item.
                            var destSubItem = destItem.FirstOrDefault(x =>
                                AreEqual(x.EmissionSource, srcSubItem.EmissionSource) &&
                                x.EmissionSource.CalculationMethod == srcSubItem.EmissionSource.CalculationMethod &&
                                x.EmissionSource.ActivityUnit == srcSubItem.EmissionSource.ActivityUnit &&
                                x.EmissionSource.Description == srcSubItem.EmissionSource.Description);

                            if (destSubItem == null)
                            {
                                destItem.Add(srcSubItem);
                                continue;
                            }

                            // Matching sources are combined value by value through
                            // MergeWithSystemData: before-allowance, allowance and challenged
                            // values.
                            MergeWithSystemData(destSubItem.RandValueBeforeAllowances, srcSubItem.RandValueBeforeAllowances);
                            MergeWithSystemData(destSubItem.RandValueOfAllowances, srcSubItem.RandValueOfAllowances);
                            MergeWithSystemData(destSubItem.ChallengedValue, srcSubItem.ChallengedValue);
                        }
                    }
                }

                calcs.Add(thisYearResult);
                calcPeriods.Add(destPeriod);
            }

            // Computed once from the requested period's year and written, with two decimals, into
            // every Year_Data element.
            var performanceAllowance = GetPerformanceAllowance(period.Year);

            // Client details come from the requested period's year and data provider. The year end
            // is written as a two-digit month, a slash and a four-digit year.
            var customerData = new XElement("CIS_Data",
                new XElement("Customer_Details", new XElement("Customer_Details_PeriodID", periodId)),
                new XElement("Client_Details",
                    new XElement("Client_Name", period.Year.DataProvider.Name),
                    new XElement("Client_Tax_Number", period.Year.DataProvider.CompanyTaxNumber),
                    new XElement("Client_Financial_Year_End_Date", period.Year.End.ToString("MM/yyyy")),
                    new XElement("Client_Contact_Details",
                        new XElement("Client_Contact_Name", period.Year.DataProvider.ContactPersonName),
                        new XElement("Client_Contact_Email_Address", period.Year.DataProvider.ContactPersonEmail),
                        new XElement("Client_Contact_Cell_Number", period.Year.DataProvider.ContactPersonPhone)
                    )
                ));

            // Tool_Data starts with the year name and then receives one Year_Data element per
            // entry in calcs.
            var toolData = new XElement("Tool_Data", new XElement("Year", new XElement("Name", period.Year.Year)));

            for (int index = 0; index < calcs.Count; index++)
            {
                // Month Number is the period's Order, and dates use yyyy-MM-dd. F2 formats an
                // allowance of 2 as 2.00.
                var yearData = new XElement("Year_Data",
                    new XElement("Month", new XElement("Number", calcPeriods[index].Order.ToString())),
                    new XElement("IC_Order_Number", calcPeriods[index].Year.CICOrderNumber),
                    new XElement("Date_Range", new XElement("Start_Date", calcPeriods[index].Start.ToString("yyyy-MM-dd")), new XElement("End_Date", calcPeriods[index].End.ToString("yyyy-MM-dd"))),
                    new XElement("Financial_Year_Benchmark", calcPeriods[index].Year.Benchmark),
                    new XElement("Performance_Allowance", performanceAllowance.ToString("F2")));

                var deviceCalc = calcs[index].DeviceCalcResults;
                // Looks up the per-month result whose MonthPeriod equals a CalculationPeriod built
                // from this period's start and end.
                var perMonthResult = deviceCalc.PerMonthCarbonCalcResults.FirstOrDefault(x => x.MonthPeriod == new CalculationPeriod(calcPeriods[index].Start, calcPeriods[index].End));

                // True only for the last period in periodsInYear's list order. That period is
                // reported with ThisMonth totals and every other period with MonthPeriod totals.
                var useCurrent = calcPeriods[index] == periodsInYear[periodsInYear.Count - 1];
                // These stay 0 when no matching per-month result exists. In that case Year_Data
                // keeps only its header elements, without the before-PA values or device
                // summaries.
                var availableCO2e = (double?)0;
                var emissionIntensity = (double?)0;
                CarbonXCalculationService.CalculationTotals totalsThisYear;
                // Assigned only on the non-current branch, and the ternaries below read it only
                // when useCurrent is false.
                CarbonXCalculationService.CalculationTotals totalsAllMonths = null;

                if (deviceCalc != null && perMonthResult != null)
                {
                    // ThisMonth totals are computed whenever data exists, though the device
                    // summaries use them only for the current period.
                    totalsThisYear = CalculateTotals(deviceCalc, CalculationLabel.ThisMonth);

                    if (useCurrent)
                    {
                        // Avail_CO2e_Before_PA receives the after-allowances total, and
                        // Your_Emission_Intensity_Before_PA the before-allowances total.
                        availableCO2e = totalsThisYear.RandValueAfterAllowances;
                        emissionIntensity = totalsThisYear.RandValueBeforeAllowances;
                    }
                    else
                    {
                        totalsAllMonths = CalculateTotals(deviceCalc, CalculationLabel.MonthPeriod);
                        availableCO2e = totalsAllMonths.RandValueAfterAllowances;
                        emissionIntensity = totalsAllMonths.RandValueBeforeAllowances;
                    }

                    yearData.Add(new XElement("Avail_CO2e_Before_PA", availableCO2e));
                    yearData.Add(new XElement("Your_Emission_Intensity_Before_PA", emissionIntensity));

                    // One Device_Summary per sub-item across all devices of the month. The tonne
                    // figures come from the period totals, so every summary in this Year_Data
                    // carries the same numbers; only Device_Name differs, and a blank name becomes
                    // Unnamed.
                    foreach (var item in perMonthResult.SelectMany(x => x))
                    {
                        var deviceData = new XElement("Device_Summary",
                            new XElement("Device_Name", string.IsNullOrWhiteSpace(item.Device.Name) ? "Unnamed" : item.Device.Name),
                            new XElement("CO2_Emissions_Tonnes",
                                new XElement("CO2e_Before_Allowances", useCurrent ? totalsThisYear.RandValueBeforeAllowances : totalsAllMonths.RandValueBeforeAllowances),
                                new XElement("CO2e_Allowances_Applied", useCurrent ? totalsThisYear.RandValueOfAllowances : totalsAllMonths.RandValueOfAllowances),
                                new XElement("CO2e_Tonnes_After_Allowances", useCurrent ? totalsThisYear.RandValueAfterAllowances : totalsAllMonths.RandValueAfterAllowances),
                                new XElement("Three_Percent_Of_Liquid_Fuel_Reduction", useCurrent ? totalsThisYear.PetrolDieselReduction : totalsAllMonths.PetrolDieselReduction)
                            ));
                        yearData.Add(deviceData);
                    }
                }

                toolData.Add(yearData);
            }

            // Root Tool element with metadata version 2, followed by the customer and tool data.
            var outerNode = new XElement("Tool",
                new XElement("Metadata", new XElement("Heading", new XElement("Version", "2"))),
                customerData,
                toolData);

            // XDocument.ToString omits the XML declaration.
            returnVal = new XDocument(outerNode).ToString();
        }
        catch (Exception exception)
        {
            logger.TraceLeave(exception);
            throw;
        }

        logger.TraceLeave(returnVal);
        return returnVal;
    }

    /// <summary>
    /// Gets the control data for a the validated <paramref name="periodId"/>.
    /// </summary>
    /// <param name="periodId">The period to retrieve the data for.</param>
    /// <returns>A list of controls, each containing a user data entry group.</returns>
    public async Task<CarbonXControlDto> GetPeriodControlDataAsync(int periodId)
    {
        // Eagerly loads the period with its months, year, data provider, devices, company, vendor,
        // and fugitive systems with their components, then builds the control DTO from them.
        logger.TraceEnter();

        CarbonXControlDto returnVal;
        try
        {
            var period = _dbContext.Set<carbonx_Period>()
                .Include(x => x.Months)
                .Include(x => x.Year)
                .Include(x => x.Year.DataProvider)
                .Include(x => x.Year.DataProvider.Devices)
                .Include(x => x.Year.DataProvider.Company)
                .Include(x => x.Year.DataProvider.Company.Vendor)
                .Include(x => x.Year.DataProvider.FugitiveEmissionSystems.Select(y => y.EmissionSystemComponents))
                .SingleOrDefault(x => x.Id == periodId);

            // A missing period raises ResourceNotFoundException rather than failing later on a
            // null period.
            if (period == null)
            {
                throw new ResourceNotFoundException($@"Period with id: {periodId} was not found.");
            }

            var devices = period.Year.DataProvider.Devices;

            // CalculatePetrolDieselPerDevice gets default user data with no device id, in litres
            // and gigajoules. DefaultEmissionIntensity receives the performance allowance, a value
            // from 0 to 5.
            var dataList = new CarbonXControlDto
            {
                CalculatePetrolDieselPerDevice = Mapper.Map<List<carbonx_UserData>, List<CarbonXUserDataDto>>(
                    this._dataProviderService.CreateDefaultUserData(period, null, VolumeUnit.Liter, EnergyUnit.Gigajoule)),
                FugitiveEmissionConfigurations = Mapper.Map<List<carbonx_FugitiveEmissionSystem>, List<CarbonXFugitiveEmissionSystemDto>>(period.Year.DataProvider.FugitiveEmissionSystems),
                DefaultEmissionIntensity = GetPerformanceAllowance(period.Year),
                EmissionFactorDataUnits = 
                    from y in EmissionFactorsData.EmissionFactorsList
                    from z in EmissionFactorsData.EmissionFactorsCh4
                        .Where(m => m.DeviceType == y.DeviceType
                                    && m.IpccCode == y.IpccCode
                                    && m.ActivityCode == y.ActivityCode)
                        .DefaultIfEmpty()
                    from x in EmissionFactorsData.EmissionFactorsN2o
                        .Where(m => m.DeviceType == y.DeviceType
                                    && m.IpccCode == y.IpccCode
                                    && m.ActivityCode == y.ActivityCode)
                        .DefaultIfEmpty()
                    select new CarbonXEmissionFactorDataDto
                    {
                        // Each row comes from a left join of a CO2 factor with CH4 and N2O factors
                        // sharing device type, IPCC code and activity code. DefaultIfEmpty gives
                        // null where none match, shown as N/A, and several matches give one row
                        // per combination. The code and activity are joined with the same " - "
                        // that SplitIPCCCodeAndSourceCategoryActivity splits on.
                        DeviceType = y.DeviceType,
                        IpccCode = y.IpccCode + " - " + y.ActivityCode,
                        SourceCategory = y.SourceCategory,
                        Co2DefaultUnit = y.Unit.ToString(),
                        Ch4DefaultUnit = z != null ? z.Unit.ToString() : "N/A",
                        N2oDefaultUnit = x != null ? x.Unit.ToString() : "N/A"
                    }
            };

            // One user-data list per device, in the order of the provider's Devices collection,
            // appended to EmissionIntensityPerDevice.
            foreach (var device in devices)
            {
                // The device parameters supply the default volume and energy units for that
                // device's user data.
                var deviceParameters = _dataProviderService.GetDeviceParameters(device);
                var emissionIntensityPerDevice = Mapper.Map<List<carbonx_UserData>, List<CarbonXUserDataDto>>(
                    this._dataProviderService.CreateDefaultUserData(period, device.Id,
                        deviceParameters.DefaultUnit, deviceParameters.DefaultEnergyUnit));
                foreach (var item in emissionIntensityPerDevice)
                {
                    // Both the N2O and the CH4 default unit labels are set to the device's default
                    // unit name.
                    item.DefaultN2oUnit = deviceParameters.DefaultUnit.ToString();
                    item.DefaultCh4Unit = deviceParameters.DefaultUnit.ToString();
                }

                dataList.EmissionIntensityPerDevice.Add(emissionIntensityPerDevice);
            }

            returnVal = dataList;
        }
        catch (Exception exception)
        {
            logger.TraceLeave(exception);
            throw;
        }

        logger.TraceLeave(returnVal);
        return returnVal;
    }
    
    private static CalculationTotals CalculateTotals(DeviceCarbonCalcResult carbonCalcResult, CalculationLabel calculationLabel)
    {
        // Every item must be an InputBasedCarbonCalcResult<PeriodDto>, or Cast throws
        // InvalidCastException while the sum runs. Only items carrying the given label are summed.
        logger.TraceEnter(new object[2] { carbonCalcResult, calculationLabel });
        CalculationTotals result;
        try
        {
            CalculationResult<double?> randValueBeforeAllowances = carbonCalcResult.SelectMany((PeriodCarbonCalcResult x) => x)
                .Cast<InputBasedCarbonCalcResult<PeriodDto>>()
                .Where((InputBasedCarbonCalcResult<PeriodDto> x) => x.CalculationLabel == calculationLabel)
                .Sum((InputBasedCarbonCalcResult<PeriodDto> x) => x.RandValueBeforeAllowances);
            CalculationResult<double?> randValueOfAllowances = carbonCalcResult.SelectMany((PeriodCarbonCalcResult x) => x)
                .Cast<InputBasedCarbonCalcResult<PeriodDto>>()
                .Where((InputBasedCarbonCalcResult<PeriodDto> x) => x.CalculationLabel == calculationLabel)
                .Sum((InputBasedCarbonCalcResult<PeriodDto> x) => x.RandValueOfAllowances);
            // Counts petrol or diesel combustion items regardless of label. A single such item
            // turns the reduction on for the whole total.
            int count = carbonCalcResult.SelectMany((PeriodCarbonCalcResult x) => x).Count((ItemCarbonCalcResult<PeriodDto> x) => x is CombustionCalcResult combustionCalcResult && combustionCalcResult.IsPetrolOrDiesel);
            // The reduction is 3% of the net value: before-allowances 200 and allowances 50 give
            // 0.03 * 150 = 4.5. With no petrol or diesel item it is 0.
            CalculationResult<double?> petrolDieselReduction = ((count > 0) ? new CalculationResult<double?>(0.03 * (randValueBeforeAllowances - randValueOfAllowances).Value) : new CalculationResult<double?>(0.0, null));
            // In the same example the after-allowances value is 200 - 50 - 4.5 = 145.5.
            CalculationResult<double?> randValueAfterAllowances = randValueBeforeAllowances - randValueOfAllowances - petrolDieselReduction;
            result = new CalculationTotals(randValueBeforeAllowances, randValueOfAllowances, petrolDieselReduction, randValueAfterAllowances);
        }
        catch (Exception exception)
        {
            logger.TraceLeave(exception);
            throw;
        }
        logger.TraceLeave(result);
        return result;
    }

    /// <summary>
    /// Gets all the carbon calculation records for the given data provider between 1 January and the a given year.
    /// </summary>
    /// <param name="dataProviderId">The id to get carbon calculation data from the database for.</param>
    /// <param name="year">The year to fetch calculations up to.</param>
    public async Task<List<CarbonCalculation>> GetCarbonCalculationsYearToDateAsync(int dataProviderId, int year)
    {
        // Returns the period id, validation file and XML of each stored calculation for the
        // provider whose period falls in the window below.
        logger.TraceEnter();

        List<CarbonCalculation> returnVal;
        try
        {
            // Midnight at the start of 31 December, so a period ending later that day fails End <=
            // endDate.
            var endDate = new DateTime(year, 12, 31);
            // A period is kept if it starts on or after the fixed start date and ends by endDate,
            // or if it ends in the requested year and starts before endDate. It is then dropped if
            // it starts in that year but ends before the fixed start date, or if it ends in a
            // later year; a period ending in a later year is therefore always excluded.
            returnVal = await _dbContext.Set<carbonx_CarbonCalculation>().Where(x =>
                    x.Period.Year.DataProvider.Id == dataProviderId
                    && ((x.Period.Start >= _startDate2024 && x.Period.End <= endDate)
                        || (x.Period.End.Year == year && x.Period.Start < endDate))
                    && !((x.Period.Start.Year == year && x.Period.End < _startDate2024)
                         || (x.Period.End.Year > year)))
                .Select(x => new CarbonCalculation
                {
                    PeriodId = x.Period.Id,
                    ValidationFile = x.ValidationFileData,
                    XmlData = x.XmlData
                }).ToListAsync();
        }
        catch (Exception exception)
        {
            logger.TraceLeave(exception);
            throw;
        }

        logger.TraceLeave();
        return returnVal;
    }
    
    /// <summary>
    /// Updates an input value for a specific period and device.
    /// </summary>
    /// <param name="periodId">The period id to update the input value for.</param>
    /// <param name="deviceId">The device id to update the input value for.</param>
    /// <param name="value">The value entered.</param>
    /// <param name="activityUnit">The source units that <paramref name="value"/> was entered in.</param>
    public async Task<CarbonXControlDto> UpdateInput(int periodId, int deviceId, double value, string activityUnit)
    {
        // Single throws unless exactly one period has this id and exactly one month item of that
        // period and device has an emission source.
        logger.TraceEnter(new object[4] { periodId, deviceId, value, activityUnit });

        CarbonXControlDto returnVal;
        try
        {
            var period = _dbContext.Set<carbonx_Period>()
                .Single(x => x.Id == periodId);

            var item = _dbContext.Set<carbonx_MonthItem>()
                .Include(x => x.Calculation)
                .Single(x =>
                    x.Month.Period.Id == periodId
                    && x.Device.Id == deviceId
                    && x.EmissionSource != null);

            // A null Calculation collection or an empty one both lead to the branch for new source
            // data.
            var lastCalc = item.Calculation?.LastOrDefault();

            // The last calculation entry contains the valid result of the source data
            // We can use it to get the right enum to do the calcs
            if (lastCalc != null)
            {
                // Turn the value into a unit, then force the result type to Number, then turn it into base unit
                var activityData = UnitConverter.ConvertTo(value, (Enum)UnitParser.Default.Parse(activityUnit)!,
                    ((BaseCarbonCalcResult)lastCalc.Content.CarbonCalcResult).ActivityUnit);

                // The entered value is read in the unit named by activityUnit and converted to the
                // last calculation's activity unit. The converted figure is stored, while
                // ActivityUnit keeps the string the caller sent.
                item.EmissionSource.ActivityData = activityData.Value;
                // Enum type only for submission
                item.ActivityData =
                    new CalculationResult<double?>(Convert.ToDouble(value), activityData,
                        item.EmissionSource.CalculationMethod.ConstructActivityDataDescription);
                item.EmissionSource.ActivityUnit = activityUnit;
            }
            else
            {
                // If no entry exists, assume new source data is entered
                // In this case, we need to make a new unit based on the type of the item
                item.EmissionSource.ActivityUnit = _inputUnits[
                        _inputUnits.ContainsKey(item.GetType()) ? item.GetType() : typeof(object)]
                    .First().ToString();

                item.EmissionSource.ActivityData = item.EmissionSource.CalculationMethod.MonitoringMethod == MonitoringMethod.Method1
                    ? value
                    : Convert.ToDouble(value);

                // Emissions are rebuilt from the new activity data before the item's ActivityData
                // result is recorded.
                item.EmissionSource.ConstructEmissionsData();

                item.ActivityData =
                    new CalculationResult<double?>(
                        item.EmissionSource.CalculationMethod.MonitoringMethod == MonitoringMethod.Method1
                            ? value
                            : Convert.ToDouble(value),
                        Convert.ToDouble(value),
                        item.EmissionSource.CalculationMethod.ConstructActivityDataDescription);

                // Unit options are copied from the calculation method's UnitOptionsJson.
                item.EmissionSource.ActivityUnitOptions = item.EmissionSource.CalculationMethod.UnitOptionsJson;
            }

            // Changes are saved only when the context is an Entity Framework DbContext; with any
            // other IRenveFenDbContext this method does not save them.
            if (this._dbContext is DbContext context)
            {
                await context.SaveChangesAsync();
            }

            // The returned control data is rebuilt from the context after the save.
            returnVal = await GetPeriodControlDataAsync(periodId);
        }
        catch (Exception exception)
        {
            logger.TraceLeave(exception);
            throw;
        }

        logger.TraceLeave(returnVal);
        return returnVal;
    }

    /// <summary>
    /// Updates an input units for a specific period and device.
    /// </summary>
    /// <param name="periodId">The period id to update the input units for.</param>
    /// <param name="deviceId">The device id to update the input units for.</param>
    /// <param name="unit">The unit to switch the input to.</param>
    public async Task<CarbonXControlDto> UpdateInputUnit(int periodId, int deviceId, string unit)
    {
        // Same lookup rules as UpdateInput, with the item's Device also loaded.
        logger.TraceEnter(new object[3] { periodId, deviceId, unit });

        CarbonXControlDto returnVal;
        try
        {
            var period = _dbContext.Set<carbonx_Period>()
                .Single(x => x.Id == periodId);

            var item = _dbContext.Set<carbonx_MonthItem>()
                .Include(x => x.Calculation)
                .Include(x => x.Device)
                .Single(x =>
                    x.Month.Period.Id == periodId
                    && x.Device.Id == deviceId
                    && x.EmissionSource != null);

            // For fugitive items, the GWP default unit is switched only when a provider fugitive
            // system has a TypeSubstance matching case-insensitively. unit must then name a
            // MassUnit, or Enum.Parse throws ArgumentException.
            if (item is Data.Entity.CarbonX.FugitiveItem fugitiveItem)
            {
                var defaultFugitiveConfig = Mapper.Map<List<carbonx_FugitiveEmissionSystem>, List<CarbonXFugitiveEmissionSystemDto>>(period.Year.DataProvider.FugitiveEmissionSystems).FirstOrDefault(x =>
                    string.Equals(x.TypeSubstance, fugitiveItem.EmissionSource.FugitiveSource.EmissionSystem.TypeSubstance,
                        StringComparison.InvariantCultureIgnoreCase));
                    
                if (defaultFugitiveConfig != null)
                    fugitiveItem.EmissionSource.FugitiveSource.EmissionSystem.GwpDefaultUnit = (MassUnit)Enum.Parse(typeof(MassUnit), unit);
            }

            var lastCalc = item.Calculation?.LastOrDefault();

            if (lastCalc != null)
            {
                // Turn the value into a unit, then force the result type to Number, then turn it into base unit
                var activityData = lastCalc.Content.CarbonCalcResult.ActivityData;

                // With a stored activity value, the value is converted from the stored activity
                // unit to the ExtraVolumeUnit named by unit. The before-allowance value is then
                // converted to the MassUnit named by unit, so unit must parse as both enum types
                // or Enum.Parse throws.
                if(activityData.Value != null)
                {
                    var activityDataUnitConvert = UnitConverter.Convert(activityData.Value.Value,
                        UnitParser.Default.Parse((string)lastCalc.Content.CarbonCalcResult.ActivityUnit), Enum.Parse(typeof(ExtraVolumeUnit), unit));
                    // ResultNotes record the original value and notes together with the target
                    // unit name.
                    lastCalc.Content.CarbonCalcResult.ActivityData = new CalculationResult<double?>(activityDataUnitConvert.Value)
                    {
                        ResultNotes = $"{activityData.Value} {activityData.ResultNotes} converted to {new VolumeUnitFormatter().Unit2String(activityDataUnitConvert.Unit)}"
                    };
                    var emissionDataUnitConvert = UnitConverter.Convert(lastCalc.Content.CarbonCalcResult.ActivityData.Value!.Value, lastCalc.Content.CarbonCalcResult.ActivityUnit,
                        Enum.Parse(typeof(MassUnit), unit));

                    lastCalc.Content.CarbonCalcResult.RandValueBeforeAllowances = new CalculationResult<double?>(emissionDataUnitConvert.Value)
                    {
                        ResultNotes = $"{emissionDataUnitConvert.Value} {lastCalc.Content.CarbonCalcResult.ActivityUnit} " +
                             $"converted to {new MassUnitFormatter().Unit2String(emissionDataUnitConvert.Unit)}",
                    };
                    // ActivityUnit takes the name of the unit the activity value was converted to.
                    item.EmissionSource.ActivityUnit = activityDataUnitConvert.Unit.ToString();
                }
                else
                {
                    // Without an activity value, only the unit string changes, through
                    // DataProviderService.ToEnum.
                    item.EmissionSource.ActivityUnit = _dataProviderService.ToEnum((ExtraVolumeUnit)Enum.Parse(typeof(ExtraVolumeUnit), unit), true);
                }
            }

            // When there is no last calculation, only the fugitive default unit change, if any, is
            // saved.
            if (this._dbContext is DbContext context)
            {
                await context.SaveChangesAsync();
            }


            returnVal = await GetPeriodControlDataAsync(periodId);
        }
        catch (Exception exception)
        {
            logger.TraceLeave(exception);
            throw;
        }

        logger.TraceLeave(returnVal);
        return returnVal;
    }

    private static (string, string) SplitIPCCCodeAndSourceCategoryActivity(string ipccCodeAndSourceCategory)
    {
        // Splits at the first " - ": "A - B" gives ("A", "B") and "A - B - C" gives ("A", "B -
        // C"). Without the separator, the whole string and an empty category are returned, and a
        // null input throws.
        logger.TraceEnter(new object[1] { ipccCodeAndSourceCategory });

        ValueTuple<string, string> result;
        try
        {
            int separatorIndex = ipccCodeAndSourceCategory.IndexOf(" - ");
            if (separatorIndex < 0)
            {
                result = new ValueTuple<string, string>(ipccCodeAndSourceCategory, "");
            }
            else
            {
                string ipccCode = ipccCodeAndSourceCategory.Substring(0, separatorIndex);
                // Skips the three characters of the separator.
                string sourceCategory = ipccCodeAndSourceCategory.Substring(separatorIndex + 3);
                result = new ValueTuple<string, string>(ipccCode, sourceCategory);
            }
        }
        catch (Exception exception)
        {
            logger.TraceLeave(exception);
            throw;
        }
        logger.TraceLeave(result);
        return result;
    }

    private static int GetDecimalCount(decimal value)
    {
        // Returns the decimal's stored scale. Element 3 of GetBits holds the flags, with the scale
        // in bits 16 to 23, and on a little-endian platform those bits are byte 2 of
        // BitConverter's output. 1.250m gives 3 and 1.25m gives 2, because trailing zeros stay in
        // the scale.
        logger.TraceEnter(new object[1] { value });

        int result;
        try
        {
            result = BitConverter.GetBytes(decimal.GetBits(value)[3])[2];
        }
        catch (Exception exception)
        {
            logger.TraceLeave(exception);
            throw;
        }
        logger.TraceLeave(result);
        return result;
    }

    /// <summary>
    /// Updates an emissions input value for a method 1 device.
    /// </summary>
    /// <param name="periodId">The period id to update the input value for.</param>
    /// <param name="deviceId">The device id to update the input value for.</param>
    /// <param name="value">The value entered.</param>
    /// <param name="gas">The gas that <paramref name="value"/> is for.</param>
    public async Task<CarbonXControlDto> UpdateEmissionsInput(int periodId, int deviceId, double value, string gas)
    {
        // Only sources whose calculation method uses MonitoringMethod.Method1 accept emissions
        // input; others throw NotSupportedException before anything changes.
        logger.TraceEnter(new object[4] { periodId, deviceId, value, gas });

        CarbonXControlDto returnVal;
        try
        {
            var period = _dbContext.Set<carbonx_Period>()
                .Single(x => x.Id == periodId);

            var item = _dbContext.Set<carbonx_MonthItem>()
                .Include(x => x.Calculation)
                .Single(x =>
                    x.Month.Period.Id == periodId
                    && x.Device.Id == deviceId
                    && x.EmissionSource != null);

            if (item.EmissionSource.CalculationMethod.MonitoringMethod != MonitoringMethod.Method1)
            {
                throw new NotSupportedException();
            }

            // Gas names are compared case-insensitively. N2O stores the value as entered, CH4
            // stores 1.75 times it (10 becomes 17.5), and any other name throws before anything is
            // saved.
            switch (gas.ToLowerInvariant())
            {
                case "n2o":
                    item.EmissionSource.ActivityData = value;
                    break;
                case "ch4":
                    item.EmissionSource.ActivityData = 1.75 * value;
                    break;
                default:
                    throw new NotSupportedException($"Unknown gas type: {gas}");
            }
            
            // Emissions data is rebuilt from the stored activity data, then the activity unit and
            // options are reset to the calculation method's defaults.
            item.EmissionSource.ConstructEmissionsData();

            // This result records the value as entered, before any CH4 scaling applied to
            // EmissionSource.ActivityData.
            item.ActivityData =
                new CalculationResult<double?>(Convert.ToDouble(value),
                    item.EmissionSource.CalculationMethod.ConstructActivityDataDescription);
            item.EmissionSource.ActivityUnit = item.EmissionSource.CalculationMethod.ActivityUnit.ToString();
            item.EmissionSource.ActivityUnitOptions = item.EmissionSource.CalculationMethod.UnitOptionsJson;

            if (this._dbContext is DbContext context)
            {
                await context.SaveChangesAsync();
            }

            returnVal = await GetPeriodControlDataAsync(periodId);
        }
        catch (Exception exception)
        {
            logger.TraceLeave(exception);
            throw;
        }

        logger.TraceLeave(returnVal);
        return returnVal;
    }

    /// <summary>
    /// Read-only set of the four totals that CalculateTotals builds for one label, in which
    /// after-allowances is before-allowances minus allowances minus the petrol-diesel reduction.
    /// </summary>
    private class CalculationTotals
    {
        public CalculationTotals(CalculationResult<double?> randValueBeforeAllowances, CalculationResult<double?> randValueOfAllowances, CalculationResult<double?> petrolDieselReduction, CalculationResult<double?> randValueAfterAllowances)
        {
            RandValueBeforeAllowances = randValueBeforeAllowances;
            RandValueOfAllowances = randValueOfAllowances;
            PetrolDieselReduction = petrolDieselReduction;
            RandValueAfterAllowances = randValueAfterAllowances;
        }

        public CalculationResult<double?> RandValueBeforeAllowances { get; }
        public CalculationResult<double?> RandValueOfAllowances { get; }
        public CalculationResult<double?> PetrolDieselReduction { get; }
        public CalculationResult<double?> RandValueAfterAllowances { get; }
    }
}
