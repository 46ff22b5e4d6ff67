using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.Spreadsheet;
using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Custom;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Tracer.Serilog.Adapters;
using Company = RenveFen.Framework.Model.Entities.Company;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using Workbook = RenveFen.Framework.Model.Entities.Workbook;

namespace RenveFen.Logic;

public static partial class CalculationLogic
{
    /// <summary>
    /// Takes combined CTC data dictionary, and returns a nullable decimal.
    /// 
    /// The first matched row will return column specified in sourceIncomeCategoryId.
    /// 
    /// Optionally, use displayTextOrSequence to target a specific row.
    /// When displayTextOrSequence is a number, this will retrieve based on index (starting from 0)
    /// When displayTextOrSequence is not a number, it ignores the column name in the data row, and matches against column display text.
    /// </summary>
    private static decimal? GetValueFromCombinedCtcDataCore(SortedDictionary<string, List<DataRow>> ctcData, 
        string groupCode, string displayTextOrSequence, int sourceIncomeCategoryId)
    {
        // Skip(3) passes over the three leading columns, so only value columns are searched. The
        // name must contain "_{id}_" in exactly one column; Single throws on none or several.
        // ctcData must hold at least one group with at least one row, or First throws.
        var col = ctcData.First().Value.First().Table.Columns.Cast<DataColumn>().Skip(3)
            .Single(c => c.ColumnName.IndexOf($"_{sourceIncomeCategoryId}_") >= 0);

        // Prefix match, not equality: exactly one key may start with groupCode, otherwise Single
        // throws, so a code that is a prefix of another group's key cannot be used.
        var groupEntry = ctcData.Single(kv => kv.Key.StartsWith(groupCode));

        var dt = groupEntry.Value;

        DataRow dataRow;

        if (string.IsNullOrWhiteSpace(displayTextOrSequence))
        {
            // An empty or blank selector means the first row of the group; the group must hold at
            // least one row.
            dataRow = dt[0];
        }
        else if (int.TryParse(displayTextOrSequence, out var index))
        {
            // A numeric selector is a zero-based position in the group's row list, not a row key;
            // "2" picks the third row, and an index past the end throws.
            dataRow = dt[index];
        }
        else
        {
            // Matches on the third field (index 2), which holds the display text, and requires
            // exactly one row with that text.
            dataRow = dt.Single(dr => dr.Field<string>(2) == displayTextOrSequence);
        }

        var val = dataRow[col];

        // Only DBNull and decimal are accepted; a double or int column value throws here rather
        // than being converted.
        decimal? ret = val switch
        {
            DBNull => null,
            decimal d => d,
            _ => throw new Exception("Don't know?")
        };

        return ret;
    }
#if NOT_YET_COMPILING // written for another program version: IMineFieldCalcItem, CalcGroupSR, TRRow, CalculationReportPeriod, ColumnHeading, DisposeCollector declared nowhere; the copies built of DoDesignatedEntityRtcCalc, AddGeneralComment/AddDocumentToItem, UpdateGeneralComment and DeleteGeneralComment are CalculationLogic.DoDesignatedEntityRtcCalc.cs, CalculationLogic.AddDocumentsAndComments.cs, CalculationLogic.UpdateComments.cs and CalculationLogic.CreateRtlCalculationAndDeletes.cs
    
    /// <summary>
    /// Manages the processing of CalcItem for DE (Designated Entity) CTC Calculations
    /// </summary>
    public static async Task CalculateCtcDesignatedEntity(IRenveFenDbContext db, int taxPeriodId, LockInfo lockInfo) 
    {
        // The tuple positions follow the return type of GetCombinedCtcData: rows by group, a
        // header row, group flags, taxable income, assessable loss, expenditure rows.
        var retRtc = await GetCombinedCtcData(db, lockInfo, taxPeriodId, 
            CalcGroupSR.DE_CTC, false);

        var ctcData = retRtc.Item1;
        var bamHeaders = retRtc.Item2;
        var groupDictionary = retRtc.Item3;
        var drTaxableIncomeDict = retRtc.Item4;
        var drAssessableLossDict = retRtc.Item5;
        var expenditureRowDataDictBefore = retRtc.Item6;

        // One cache is shared by every callback below, so all of them read from the same DE_CTC
        // item set.
        var calculationCache = new CalcItemCache<IMineFieldCalcItem>( CalcGroupSR.DE_CTC);

        // Post - IC
        await DoDesignatedEntityCtcCalc(db, (int) bamHeaders["DECTCAftertIC"],
            drAssessableLossDict.Values.OfType<DesignatedEntityCalcAssessableLossIncomeCategoryData>().ToList(),
            () => Task.CompletedTask, 
            (_2) =>
            {
                var (groupCode, dictColumnIndex, cache, getValue) = _2;
                return getValue(calculationCache);
            },
            (_3) =>
            {
                var (sourceGroupCode, sdc, getValue) = _3;
                return getValue(calculationCache);
            },
            (_4) =>
            {
                var (sourceGroupCode, sdc, getValue) = _4;
                return getValue(calculationCache);
            },
            (_5) =>
            {
                var (sourceGroupCode, targetGroupCode, calcCache) = _5;
                // The total is filtered to calc item 277 in the exploration section only, summed
                // from the source group into the target group.
                return calcCache.GetGroupTotalValue(s => s == sourceGroupCode, CalcGroupSR.Exploration.Code, // only exploration is valid
                    t => t == targetGroupCode, a => a == 277);
            }, calculationCache);
    }

    /// <summary>
    /// Manages the processing of CalcItem for TR (Tax Refund) DE CTC Calculations
    /// </summary>
    public static async Task CalculateTRCtcDesignatedEntity(IRenveFenDbContext db, int trYearId, LockInfo lockInfo)
    {
        // The tax refund year is resolved from the id before loading data; the TR path works by
        // year, not by tax period.
        var trYear = CalculationReportPeriod.GetDETaxYear(trYearId);

        var retRtc = await GetCombinedTRCtcData(db, lockInfo, trYear, CalcGroupSR.DE_CTC, 
            false);

        var ctcData = retRtc.Item1;
        var trRow = retRtc.Item2;
        var groupDictionary = retRtc.Item3;

        var calculationCache = new CalcItemCache<IYearCalcItem>(CalcGroupSR.DE_CTC);

        // Post - IC
        await DoDesignatedEntityCtcCalc(db, trRow.IDField<TRRow>().TRYearID, new List<DesignatedEntityCalcAssessableLossIncomeCategoryData>(),
            () => Task.CompletedTask, 
            (_2) =>
            {
                var (groupCode, dictKeyOrSequence, cache, getValue) = _2;
                return getValue(calculationCache);
            },
            (_3) =>
            {
                var (sourceGroupCode, sdc, getValue) = _3;
                return getValue(calculationCache);
            },
            (_4) =>
            {
                var (sourceGroupCode, sdc, getValue) = _4;
                return getValue(calculationCache);
            },
            (_5) =>
            {
                var (sourceGroupCode, targetGroupCode, calcCache) = _5;
                return calcCache.GetGroupTotalValue(s => s == sourceGroupCode, CalcGroupSR.Exploration.Code, // only exploration is valid
                t => t == targetGroupCode, a => a == 277);
            }, calculationCache);
    }

    /// <summary>
    /// Part of the processing of CalcItem for DE (Designated Entity) CTC Calculations
    /// </summary>
    private static async Task<Tuple<SortedDictionary<string, List<DataRow>>, DataRow, Dictionary<int, bool>,
            SortedDictionary<string, SortedDictionary<string, DataRow>>, 
            SortedDictionary<string, DataRow>, List<Workbook>>>
        GetCombinedCtcData(IRenveFenDbContext db, LockInfo lockInfo, int taxPeriodId, 
            int targetGroupId, bool miningCtc)
    {
        // Disposables made while loading are collected here and released when this method returns.
        using var needForCleanUp = DisposeCollector.StartNew();

        var columnHeadings = new[]
        {
            ColumnHeading.CompanyName,
            ColumnHeading.CompanyCode,
            ColumnHeading.Mining,

            ColumnHeading.SourceDescription,
            ColumnHeading.SourceName,
            ColumnHeading.SourceIncomeCategory
        };

        // The three trailing false flags and the null group filter select the plain CT load with
        // no mining groups.
        var retRtc = await GetReportPeriodCombinedCalculations(db, lockInfo, taxPeriodId, TaxRule.CT, targetGroupId, null,
            columnHeadings, miningCtc, false, false,
            false);

        return retRtc;
    }

    /// <summary>
    /// Part of the processing of CalcItem for TR (Tax Refund) Calculations
    /// </summary>
    private static async Task<Tuple<SortedDictionary<string, List<DataRow>>, DataRow, Dictionary<int, bool>>> 
        GetCombinedTRCtcData(IRenveFenDbContext db, LockInfo lockInfo, TRYear trYear, 
            int targetGroupId, bool miningCtc)
    {
        using var needForCleanUp = DisposeCollector.StartNew();

        var columnHeadings = new[]
        {
            ColumnHeading.CompanyName,
            ColumnHeading.CompanyCode,
            ColumnHeading.Mining,

            ColumnHeading.SourceDescription,
            ColumnHeading.SourceName,
            ColumnHeading.SourceIncomeCategory
        };

        var retRtc = await GetTRCombinedCalculations(db, lockInfo, trYear, TaxRule.CT, targetGroupId, null,
            columnHeadings, miningCtc, false, false);

        return retRtc;
    }

    /// <summary>
    /// Manages the processing of CalcItem for DE (Designated Entity) RTC (Royalty Tax Credit) Calculations
    /// </summary>
    public static async Task CalculateRtcDesignatedEntity(IRenveFenDbContext db, int taxPeriodId, LockInfo lockInfo)
    {
        var taxPeriod = CalculationReportPeriod.GetDEReportPeriod(taxPeriodId);

        var divisions = CalculationReportPeriod.GetDEDivisions().ToArray();

        var retRtc = await GetCombinedRtc(db, lockInfo, taxPeriod, divisions);

        var rtcData = retRtc.ReportPeriodCombinedRtcData;
        var bamHeaders = retRtc.MinerTranspose;
        var groupDictionary = retRtc.MinerCombinedGroupDataTranspose;
        var drTaxableIncomeDict = retRtc.DivisionalTranspose;

        var royaltyAdjustmentCalcData = retRtc.RoyaltyAdjustmentCalcData;

        var calculationCache = new CalcItemCache<IMineFieldCalcItem>(CalcGroupSR.DE_RTC);

        // The recalculate callback after the capex adjustment does no further work here.
        await DoDesignatedEntityRtcCalc(db, bamHeaders.DERTCIICalcHeaderId, royaltyAdjustmentCalcData, 
            (_1) =>
            {
                return _1.getValue(calculationCache);
            },
            (_2) =>
            {
                return _2.getValue(calculationCache);
            },
            () => Task.CompletedTask, 
            () => Task.CompletedTask, calculationCache, taxPeriodId);
    }

    /// <summary>
    /// Manages the processing of CalcItem for TR (Tax Refund) DE RTC (Royalty Tax Credit) Calculations
    /// </summary>
    public static async Task CalculateTRRtcDesignatedEntity(IRenveFenDbContext db, int taxYearId, LockInfo lockInfo)
    {
        var trYear = CalculationReportPeriod.GetDETaxYear(taxYearId);

        var divisions = CalculationReportPeriod.GetDEDivisions().ToArray();

        var retRtc = await GetCombinedTRRtc(db, lockInfo, trYear, divisions);

        var rtcData = retRtc.TRCombinedData;
        var trRow = retRtc.TRTranspose;
        var groupDictionary = retRtc.TRCombinedGroupDataTranspose;
        var drTaxableIncomeDict = retRtc.DivisionalTranspose;

        var royaltyAdjustmentCalcData = retRtc.RoyaltyAdjustmentCalcData;
        
        var calculationCache = new CalcItemCache<IYearCalcItem>(CalcGroupSR.DE_RTC);

        await DoDesignatedEntityRtcCalc(db, trRow.TRDERTCIICalcHeaderId, royaltyAdjustmentCalcData, 
            (_1) =>
            {
                return _1.getValue(calculationCache);
            },
            (_2) =>
            {
                return _2.getValue(calculationCache);
            }, () => Task.CompletedTask, 
            () => Task.CompletedTask, calculationCache);
    }

    private static async Task<GroupLogic.CombinedRTC> GetCombinedRtc(IRenveFenDbContext db, LockInfo lockInfo, TaxPeriod taxPeriod, IEnumerable<Company> divisions)
    {
        using var needForCleanUp = DisposeCollector.StartNew();

        var columnHeadings = new[]
        {
            ColumnHeading.CompanyName,
            ColumnHeading.CompanyCode,
            ColumnHeading.Mining,
            ColumnHeading.SourceIncomeCategory,
            
            ColumnHeading.SourceDescription,
            ColumnHeading.SourceName,
            ColumnHeading.SourceNumber
        };

        // Only development, production and processing groups are loaded; exploration is left out
        // for RTC.
        var mining = new[]
        {
            // RTC is not calculated for exploration groups
            CalcGroupSR.Development,
            CalcGroupSR.Production,
            CalcGroupSR.Processing
        };
        
        // RT is the rule calculated and CT the rule read alongside it.
        var retRtc = await GetReportPeriodCombinedCalculations(db, lockInfo, taxPeriod, TaxRule.RT, TaxRule.CT, mining, 
            columnHeadings, true, 
            true, false, true);

        return retRtc;
    }

    private static async Task<GroupLogic.CombinedTRRTC> GetCombinedTRRtc(IRenveFenDbContext db, LockInfo lockInfo, TRYear trYear, IEnumerable<Company> divisions)
    {
        using var needForCleanUp = DisposeCollector.StartNew();

        var columnHeadings = new[]
        {
            ColumnHeading.CompanyName,
            ColumnHeading.CompanyCode,
            ColumnHeading.Mining,
            ColumnHeading.SourceIncomeCategory,

            ColumnHeading.SourceDescription,
            ColumnHeading.SourceName,
            ColumnHeading.SourceNumber
        };

        var mining = new[]
        {
            // RTC is not calculated for exploration groups
            CalcGroupSR.Development,
            CalcGroupSR.Production,
            CalcGroupSR.Processing
        };
        
        var retRtc = await GetTRCombinedCalculations(db, lockInfo, trYear, TaxRule.RT, TaxRule.CT, mining, 
            columnHeadings, null, false, true);

        return retRtc;
    }
    
    /// <summary>
    /// Manages the processing of CalcItem for provisional DE (Designated Entity) RTC Calculations
    /// </summary>
    public static async Task CalculateProvRtcDesignatedEntity(IRenveFenDbContext db, int provHeaderId, LockInfo lockInfo)
    {
        var retRtc = await GetProvCombinedRtcData(db, lockInfo, provHeaderId);

        var rtcData = retRtc.ProvRtcData;
        var bamHeaders = retRtc.ProvDataTranspose;
        var groupDictionary = retRtc.ProvByMineIdAdjustCompanyId;
        var drTaxableIncomeDict = retRtc.DivisionalTranspose;

        // The provisional path passes null for the adjustment list and the getter callbacks, so it
        // relies on DoDesignatedEntityRtcCalc not reaching them.
        await DoDesignatedEntityRtcCalc(db, bamHeaders.DERTCCalcHeaderId, null, 
            null,
            null,
            () => CalculateProvRtcDesignatedEntity(db, provHeaderId, lockInfo), 
            null,
            null);
    }

    public static async Task CalculateProvCtcDesignatedEntity(IRenveFenDbContext db, int provHeaderId, LockInfo lockInfo)
    {
        var retRtc = await GetProvCombinedCtcData(db, lockInfo, provHeaderId);

        var ctcData = retRtc.ProvCtcData;
        var bamHeaders = retRtc.ProvDataTranspose;
        var groupDictionary = retRtc.ProvByMineIdAdjustCompanyId;
        var drTaxableIncomeDict = retRtc.DivisionalTranspose;

        // Post - IC
        await DoDesignatedEntityCtcCalc(db, bamHeaders.DECTCAftertIC, new List<DesignatedEntityCalcAssessableLossIncomeCategoryData>(),
            () => Task.CompletedTask,
            null,
            null,
            null,
            null,
            null);
    }

    /// <summary>
    /// Manages the processing of Designated Entity Rtc Calculations
    /// </summary>
    private static async Task DoDesignatedEntityRtcCalc(IRenveFenDbContext db, int targetCalcHeaderId,
        List<RoyaltyAdjustmentCalcData> royaltyAdjustmentCalcData,
        Func<ValueTuple<int, ICalcItemCache<ICalcItemWithIncomeCategory>>, ICalcItemWithIncomeCategory> getCapexUtilisedItemFromSourceIncomeCategoryId,
        Func<ValueTuple<int, ICalcItemCache<ICalcItemWithIncomeCategory>>, ICalcItemWithIncomeCategory> getGrossSalesItemFromSourceIncomeCategoryId,
        Func<Task> recalculateRtcAfterCapexAdjustment,
        Func<Task> recalculateTarget, ICalcItemCache<ICalcItemWithIncomeCategory> calcItemCache, int taxPeriodId = 0)
    {
        var calcHeaderId = targetCalcHeaderId;

        // Details are loaded once before the capex pass and loaded again after the recalculation,
        // because that recalculation can change them.
        var royaltyAdjustmentCalcDetails = await gm.Fetch<RoyaltyAdjustmentCalcDataCalcDetail>(db,
            where: "active=1", parameters: new {CalcHeaderId = calcHeaderId});

        foreach (var rtc in royaltyAdjustmentCalcData)
        {
            // Every adjustment row must already have a saved detail; one missing detail stops the
            // whole run before anything is written.
            if (!royaltyAdjustmentCalcDetails.Any(o => o.DesignatedEntityRtcCalcItemId == rtc.DesignatedEntityRtcCalcItemId))
            {
                Log.Error(new { rtc.ID }, "Calculation differences found");
                throw new Exception("All items are not yet completed. Calculation cannot proceed.");
            }

            var companyId = ((RoyaltyAdjustmentCalcData) rtc).Column<TREComparisonData>().CompanyID;
            // Get Capex amalgamated value for this company across all mines
            var drItemWithIc = getCapexUtilisedItemFromSourceIncomeCategoryId((companyId, calcItemCache));

            // The capex getter must return calc item 346; any other item means the wrong row was
            // picked, so the run stops.
            if (drItemWithIc.Id != 346)
            {
                throw new Exception($"expected calcitem 346 but got {drItemWithIc.Id}");
            }
            // Product section 15 uses capex including acquisition amounts; every other section
            // uses expenditure only.
            var cTotal = drItemWithIc.CalcSectionProductID == 15 ? 
                drItemWithIc.SourceIncomeCategoryColumnValue.AllUtilisedCapexWithAcquisitionAmount : 
                drItemWithIc.SourceIncomeCategoryColumnValue.AllUtilisedCapexExpenditureAmount;
            
            var designatedEntityRtcCalcItem = royaltyAdjustmentCalcDetails.FirstOrDefault(o =>
                o.DesignatedEntityRtcCalcItemId ==
                rtc.Column<RoyaltyAdjustmentCalcData>().DesignatedEntityRtcCalcItemId);

            var limit = cTotal;

            // A saved adjusted expenditure overrides the capex limit; when none is saved, the
            // utilised capex total is used.
            rtc.Column<RoyaltyAdjustmentCalcData>().AdjustedExpenditure =
                designatedEntityRtcCalcItem?.AdjustedExpenditure ?? limit;
        }

        // This recalculation must come after the adjusted expenditure values are set and before
        // the second detail fetch, or stale values are read.
        await recalculateRtcAfterCapexAdjustment();

        var rCalcItems = calcItemCache._ter.Item1;
        royaltyAdjustmentCalcDetails = await gm.Fetch<RoyaltyAdjustmentCalcDataCalcDetail>(db,
            where: "active=1", parameters: new {CalcHeaderId = calcHeaderId});

        // Royalty credit is capped at 51 percent.
        const decimal maxRoyaltyPercentage = 0.51m;
        
        foreach (var rtc in royaltyAdjustmentCalcData)
        {
            // Three slots are reset to null each pass, so values from an earlier run never carry
            // over.
            rtc.Column<RoyaltyAdjustmentCalcData>().CompanyRoyaltyAdjustmentArr = new decimal?[]
            {
                null, null, null
            };

            var mineId = rtc.Column<RoyaltyAdjustmentCalcData>().MineID;
            var companyId = ((RoyaltyAdjustmentCalcData) rtc).Column<TREComparisonData>().CompanyID;

            // Get amalgamated value for this company across all mines
            var drItemWithIc = getGrossSalesItemFromSourceIncomeCategoryId((companyId, calcItemCache));

            // Average market value takes precedence over sales revenue; when both are null, gross
            // sales is 0.
            var grossSales = drItemWithIc.SourceIncomeCategoryColumnValue.AverageMarketValueAmount ??
                             drItemWithIc.SourceIncomeCategoryColumnValue.SalesRevenueAmount ?? 0m;

            var designatedEntityRtcCalcItem = royaltyAdjustmentCalcDetails.FirstOrDefault(o =>
                o.DesignatedEntityRtcCalcItemId ==
                rtc.Column<RoyaltyAdjustmentCalcData>().DesignatedEntityRtcCalcItemId);

            var cTotal = designatedEntityRtcCalcItem?.AdjustedExpenditure ?? 0m;
            
            // With no adjusted expenditure, every saved row for this mine and company is zeroed so
            // later steps read zeros instead of old figures.
            if(cTotal == 0)
            {
                // set all values to 0 for this mine by company combination so that further calculations are correct
                var grid = await gm.Fetch<RoyaltyAdjustmentCalcData>(db,
                    where: "active = 1 and CalcHeaderID = @CalcHeaderId and MineID = @MineId and AdjustToCompanyID = @CompanyId",
                    parameters: new {CalcHeaderId = calcHeaderId, MineId = mineId, CompanyId = companyId});

                foreach (var v in grid)
                {
                    v.CompanyRoyaltyAdjustmentArr1 = 0m;
                    v.CompanyRoyaltyAdjustmentArr2 = 0m;
                    v.CompanyRoyaltyAdjustmentArr3 = 0m;
                    await gm.Update(db, v);
                }
                
                continue;
            }

            // Past this point a non-zero expenditure needs a linked calc item to look up the tax
            // value.
            if (!designatedEntityRtcCalcItem.CalcItemID.HasValue)
            {
                throw new Exception("Expected non null value");
            }

            // The cache dictionary must hold this calc item id, or the indexer throws.
            var targetRtcCalcItem = rCalcItems[designatedEntityRtcCalcItem.CalcItemID.Value];

            // Example: with cTotal 100, tax value 50 and gross sales 40, res1 = 100*40*0.51 = 2040
            // and res2 = 100*50*0.51 = 2550. res1 can never exceed res2, so short1 is never
            // positive.
            var res1 = cTotal * Math.Min(targetRtcCalcItem.CalcItem.TaxValue, grossSales) * maxRoyaltyPercentage;
            var res2 = cTotal * targetRtcCalcItem.CalcItem.TaxValue * maxRoyaltyPercentage;
            var short1 = res1 - res2;
            // A zero or negative shortfall sets both storm slots to 0 and moves on to the next
            // row.
            if (short1 <= 0)
            {
                rtc.Column<RoyaltyAdjustmentCalcData>().CompanyRoyaltyAdjustmentArr
                [(int) RTCRuleCalc.TohokuDEStorms] = 0m;
                rtc.Column<RoyaltyAdjustmentCalcData>().CompanyRoyaltyAdjustmentArr
                [(int) RTCRuleCalc.TohokuDEStormsLimit] = 0m;
                continue; //othwerise we divide by zero
            }

            var totalAdjustment = 0m;
            if (totalAdjustment <= 0)
            {
                throw new Exception("Please provide high level data from front end calculator");
            }
        }

        // This runs only when every row has left the loop through a continue.
        await recalculateTarget();
    }
    
    /// <summary>
    /// Manages the processing of Designated Entity Ctc Calculations
    /// </summary>
    private static async Task DoDesignatedEntityCtcCalc(IRenveFenDbContext db, int targetHeaderId,
        List<DesignatedEntityCalcAssessableLossIncomeCategoryData> assessableLossIncomeCategoryData,
        Func<Task> recalculateTarget,
        Func<ValueTuple<int, int,
                ICalcItemCache<ICalcItemWithIncomeCategory>,
                Func<ICalcItemWithIncomeCategory, decimal>>, decimal>
            getDivisionalTaxableIncome,
        Func<ValueTuple<int, ICalcItemCache<ICalcItemWithIncomeCategory>, 
                Func<ICalcItemWithIncomeCategory, decimal>>, decimal> getCapexUtilisedPerMineFromSourceIncomeCategory,
        Func<ValueTuple<int, ICalcItemCache<ICalcItemWithIncomeCategory>, 
                Func<ICalcItemWithIncomeCategory, decimal>>, decimal> getCompanyRoyaltyAdjustmentFromSourceIncomeCategory,
        Func<ValueTuple<string, string, ICalcItemCache<ICalcItemWithIncomeCategory>>, decimal> doGroupTotalOperation,
        ICalcItemCache<ICalcItemWithIncomeCategory> calcItemCache,
        Func<DesignatedEntityCalcAssessableLossIncomeCategoryData, AssessableLossLimitationIncomeCategoryCalculatedData>
            getAssessableLossLimitationIncomeCategoryData = null)
    {
        var calcHeaderId = targetHeaderId;

        var royaltyAdjustmentCalcDetails = await gm.Fetch<DesignatedEntityCalcAssessableLossIncomeCategoryDataDetail>(db,
            where: "active=1", parameters: new {CalcHeaderId = calcHeaderId});

        foreach (var alic in assessableLossIncomeCategoryData)
        {
            // Each assessable loss row must have a matching saved detail before any flag is
            // written.
            if (royaltyAdjustmentCalcDetails.All(o => o.Id !=
                                                      alic.DesignatedEntityAssessableLossIncomeCategoryDataDetailId))
            {
                Log.Error(new { alic.ID }, "Calculation differences found");
                throw new Exception("All items are not yet completed. Calculation cannot proceed.");
            }

            var designatedEntityRtcCalcItem = royaltyAdjustmentCalcDetails.FirstOrDefault(o =>
                o.DesignatedEntityRtcCalcItemId ==
                alic.Column<DesignatedEntityCalcAssessableLossIncomeCategoryData>()
                    .DesignatedEntityRtcCalcItemId);

            // Passing the limitation callback marks the limit as per company (false); leaving it
            // out marks it as across all companies (true).
            if (getAssessableLossLimitationIncomeCategoryData is not null)
            {
                designatedEntityRtcCalcItem.is_assessable_loss_limitation_amount_all_company = (bool?)false;
            }
            else
            {
                designatedEntityRtcCalcItem.is_assessable_loss_limitation_amount_all_company = (bool?)true;
            }

            // The detail found by FirstOrDefault must exist, or the flag assignment above throws.
            await gm.Update(db, designatedEntityRtcCalcItem);
        }

        // The target is recalculated only after every flag has been saved.
        await recalculateTarget();
    }
    
        /// <summary>
        /// Inserts or updates a general comment (My Notes) against an item in a calculation, ie. auto-reject date against a line item
        /// </summary>
        /// <param name="taxPeriodID">Current <see cref="TaxPeriod.ID" /> associated with <paramref name="calculationItemID" /></param>
        /// <param name="calculationType">Type of comment against calculation, "CT" for calculation | "RT" for royalty | "TR" for tax refund</param>
        /// <param name="calculationGroupID">Represents group the associated item belongs to, ie. SR.DE_CTC</param>
        /// <param name="calculationItemID">ID of calculation that comment is to be recorded against</param>
        /// <param name="CalcHeaderId">Reference CalcHeaderId that comment is to be recorded against</param>
        /// <param name="comment">Text value of note</param>
        /// <param name="lockInfo">Information about the current environment, such as the logged in user and which version is being referenced.</param>
        public static async Task AddGeneralComment(IRenveFenDbContext db, int taxPeriodID, string calculationType,
            int calculationGroupID, long? calculationItemID, int? CalcHeaderId, string comment, LockInfo lockInfo)
        {
            // The comment is only staged here; it is not stored until the save below.
            db.GeneralComment.Add(new GeneralComment()
            {
                TaxPeriodID = taxPeriodID,
                CalculationType = calculationType,
                CalculationGroupID = calculationGroupID,
                CalculationItemID = calculationItemID,
                CalcHeaderId = CalcHeaderId,
                Comment = comment
            });

            // The save runs with the caller's user and role so the change is audited.
            await db.SaveChangesAsync(new AuditingInformation
            {
                AuthorisedByAccessPrivilegeRoleID = lockInfo.AuthorisedByAccessPrivilegeRoleID,
                UserId = lockInfo.UserID
            });
        }
        
        /// <summary>
        /// Updates an existing general comment (My Notes) against an item in a calculation
        /// </summary>
        /// <param name="commentID">Current <see cref="GeneralComment.ID" /> to be updated</param>
        /// <param name="comment">Text value of note</param>
        /// <param name="lockInfo">Information about the current environment, such as the logged in user and which version is being referenced.</param>
        public static async Task UpdateGeneralComment(IRenveFenDbContext db, long commentID, string comment, LockInfo lockInfo)
        {
            var generalComment = await gm.FetchFirst<GeneralComment>(db,
                where: "active=1 AND ID=@commentId",
                parameters: new {commentId = commentID}); 

            // A missing or inactive comment is reported as a message, not an error, and nothing is
            // saved.
            if (generalComment == null)
            {
                Global.Message.AddInfo("The comment can not be found");
            }
            else
            {
                // The entity is already tracked from the fetch, so setting the text is enough for
                // the save to write it.
                generalComment.Comment = comment;
                
                await db.SaveChangesAsync(new AuditingInformation
                {
                    AuthorisedByAccessPrivilegeRoleID = lockInfo.AuthorisedByAccessPrivilegeRoleID,
                    UserId = lockInfo.UserID
                });
            }
        }
        
        /// <summary>
        /// Deletes an existing general comment (My Notes) against an item in a calculation
        /// </summary>
        /// <param name="commentID">Current <see cref="GeneralComment.ID" /> to be deleted</param>
        /// <param name="lockInfo">Information about the current environment, such as the logged in user and which version is being referenced.</param>
        public static async Task DeleteGeneralComment(IRenveFenDbContext db, long commentID, LockInfo lockInfo)
        {
            var generalComment = await gm.FetchFirst<GeneralComment>(db,
                where: "active=1 AND ID=@commentId",
                parameters: new {commentId = commentID}); 

            if (generalComment == null)
            {
                Global.Message.AddInfo("The comment cannot be found so no comment has been deleted");
            }
            else
            {
                // This removes the row itself; no active flag is set.
                db.GeneralComment.Remove(generalComment);

                await db.SaveChangesAsync(new AuditingInformation
                {
                    AuthorisedByAccessPrivilegeRoleID = lockInfo.AuthorisedByAccessPrivilegeRoleID,
                    UserId = lockInfo.UserID
                });
            }
        }
        
        /// <summary>
        /// Inserts a new item into the `CalcDocumentItem` table recording that a document has been added to a calculation item.
        /// </summary>
        /// <param name="taxPeriodID">Current <see cref="TaxPeriod.ID" /> associated with <paramref name="calculationItemID" /></param>
        /// <param name="calculationType">Type of comment against calculation, "CT" for calculation | "RT" for royalty | "TR" for tax refund</param>
        /// <param name="calculationGroupID">Represents group the associated item belongs to, ie. SR.DE_CTC</param>
        /// <param name="calculationItemID">ID of calculation that document item is to be attached to</param>
        /// <param name="calcDocumentID">ID of calcultion document that is to be attached to the <paramref name="calculationItemID" /> of calculation</param>
        /// <param name="lockInfo">Information about the current environment, such as the logged in user and which version is being referenced.</param>
        public static async Task AddDocumentToItem(IRenveFenDbContext db, int taxPeriodID, string calculationType,
            int calculationGroupID, long? calculationItemID, long calcDocumentID, LockInfo lockInfo)
        {
            // No duplicate check is done, so the same document can be linked to one item more than
            // once.
            db.CalcDocumentItem.Add(new CalcDocumentItem()
            {
                TaxPeriodID = taxPeriodID,
                CalculationType = calculationType,
                CalculationGroupID = calculationGroupID,
                CalculationItemID = calculationItemID,
                CalcDocumentID = calcDocumentID
            });

            await db.SaveChangesAsync(new AuditingInformation
            {
                AuthorisedByAccessPrivilegeRoleID = lockInfo.AuthorisedByAccessPrivilegeRoleID,
                UserId = lockInfo.UserID
            });
        }
#endif
}
