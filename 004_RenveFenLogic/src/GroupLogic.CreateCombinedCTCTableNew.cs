/*
 * Builds the combined current tax calculation for a set of companies as one DataTable. The table
 * has Item, Total and Sequence columns and one decimal column for each company without income
 * categories, or for each income category of the other companies. When any category has IsRefined
 * set, the combined royalty calculation runs first to get the actual royalty per category. Each
 * template group then gets a header row and sorted sub-rows, filled with foreign-currency item
 * values scaled by the inclusion percentage; CTC_B amounts are also copied into DISBS parent rows.
 * Later passes build taxable income, apply royalty differences, pool capex, set gold-mining rates,
 * allocate losses, compute income tax, roll sub-rows into headers, convert to reporting currency
 * and sum each row into Total. Every pass reads companies[i] and companyData[i] together, so both
 * lists must have the same length and order.
 */
using DevExpress.Spreadsheet;
using Serilog;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Utilities;
using Company = RenveFen.Framework.Model.Entities.Company;
using Workbook = DevExpress.Spreadsheet.Workbook;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;
using TemplateItem = RenveFen.Framework.Model.Entities.TemplateItem;
using TemplateGroup = RenveFen.Framework.Model.Entities.TemplateGroup;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;

namespace RenveFen.Logic
{
    public static partial class GroupLogic
    {
        /// <summary>
        /// The boolean flags decide which template groups get rows, because isMiningCTC,
        /// multipleFCs and anyIsolated go, with two flags derived below, into
        /// CTCLogic.CanSkipGroupForCombined. cicRateValid also turns off CTC_K special income and
        /// controls the CTC_J label. returnCapexBreakdowns only decides whether the capex workbooks
        /// are returned. replaceDesignatedEntityTaxRatesAndRevenues turns on copying breakdown
        /// rates from designated entities onto matched mining categories.
        /// </summary>
        internal static async Task<Tuple<SortedDictionary<string, List<DataRow>>, DataRow, Dictionary<int, bool>, SortedDictionary<string, SortedDictionary<string, DataRow>>, SortedDictionary<string, DataRow>, List<Workbook>>> CreateCombinedCTCTableNew(
            IRenveFenDbContext db, int taxPeriodID, List<Company> companies, List<CompanyGroupCTCData> companyData, bool anyIsolated, bool cicRateValid, bool isMiningCTC,
            bool multipleFCs, int currentUserID, bool returnCapexBreakdowns = false, bool replaceDesignatedEntityTaxRatesAndRevenues = false)
        {
            #region variable(s) and data retrieval

            // Holds the sum of the raw royalty net expense read for every category that has an
            // income type; it is only added to in the royalty read loop.
            decimal totalActualRoyalty = 0;

            // Maps a CTC export category key to the negated royalty read from the combined RTC
            // report; the income-splitting section reads it for each IsRefined category of an
            // older calculation.
            Dictionary<string, decimal> mapToRoyaltyAccount = new Dictionary<string, decimal>();
            // Filled per category key with the difference between actual and calculated royalty in
            // the first income-splitting loop, then added to the CTC_U, CTC_F, taxable income and
            // CTC_W rows in the second.
            Dictionary<string, decimal> replacementValues = new Dictionary<string, decimal>();

            // HasValue is tested rather than the flag's value, so a category with IsRefined set to
            // false still counts and starts the royalty calculation.
            var hasIncomeSplittingCompany = companyData.Any(cd => cd.CICs.Any(cic => cic.IsRefined.HasValue));
            var taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodID);
            TaxYear taxYear = null;

            if(hasIncomeSplittingCompany)
            {
                // The RTC data is gathered from the start of the tax year to the end of this
                // period, so the royalty figures cover the whole year to date.
                taxYear = DatabaseSelector.SelectTaxYear(db, taxPeriod.TaxYearID);

                List<CompanyGroupRTCData> rtcCompanyData = new List<CompanyGroupRTCData>();

                // The RTC data list is built in company order, one awaited call at a time, so it
                // lines up with the companies list.
                for(int c = 0; c < companies.Count; c++)
                {
                    var company = companies[c];

                    CompanyGroupRTCData cd = await GetRTCGroupDataForCompanyV2(db, company, taxYear.StartDate, taxPeriod.EndDate);

                    rtcCompanyData.Add(cd);
                }

                // The royalty template's groups drive the layout of the combined RTC table that
                // the royalty figures are read from.
                var currentGroup = DatabaseSelector.SelectTemplateByName(db, "Royalty Current Tax Calculation");
                var currentGroups = DatabaseSelector.SelectTemplateGroupsByTemplate(db, currentGroup.TemplateID);

                CombinedRTC combinedRTC = await CreateCombinedRTCTable(db, taxPeriod, rtcCompanyData, currentGroups, currentUserID, true);

                // The group royalty net expense is read per category from the combined RTC report
                // and negated, so that it can be set against the calculated royalty later.
                Reporting.Item itemToExtract = combinedRTC.Report.Alternatives["CRTC"].GetSection("RTC_J").GetChild("RTC_J").GetChildByName("Royalty net expense");
                // companies.Count bounds the loop while companyData[c] is read, so both lists must
                // be in step.
                for(int c = 0; c < companies.Count; c++)
                {
                    var curr = companyData[c];

                    for(int cic = 0; cic < curr.CICs.Count; cic++)
                    {
                        var cat = curr.CICs[cic];

                        // A category whose income type comes back null gets no royalty entry, and
                        // mapToRoyaltyAccount has no key for it.
                        RTCLogic.RTCIncomeType? type = Calculations.Global.GlobalLogic.GetIncomeType(cat);
                        if(type.HasValue)
                        {
                            // The RTC report columns use a different key from the CTC export
                            // columns: company 12 and category 7 give the RTC key "12::7", and the
                            // value is then stored under the CTC export category key.
                            string cicKey = $"{cat.CompanyID}::{cat.CompanyIncomeCategoryID}";
                            Reporting.Column cicColumn = itemToExtract.ColumnGroups.GetColumn(cicKey);

                            decimal royalty = itemToExtract[cicColumn].GetValue<decimal>();
                            totalActualRoyalty += royalty;

                            cicKey = GetCTCExportCategoryKey(curr.Company, cat);
                            // The stored value has its sign flipped, so a royalty net expense of
                            // -500 in the report is kept here as 500.
                            mapToRoyaltyAccount[cicKey] = decimal.MinusOne * royalty;
                        }
                    }
                }

                // Released early; neither value is used again.
                taxYear = null;
                rtcCompanyData = null;
            }

            // The "Current Tax Calculation" template supplies the groups that become header rows
            // and the template items whose text labels the first CTC_T rows.
            var selectedGroup = DatabaseSelector.SelectTemplateByName(db, "Current Tax Calculation");
            var groups = DatabaseSelector.SelectTemplateGroupsByTemplate(db, selectedGroup.TemplateID);
            var items = FetchHelper.SelectTemplateItemsByTemplate(db, selectedGroup.TemplateID);

            var ctcTable = new DataTable();
            ctcTable.Locale = System.Globalization.CultureInfo.InvariantCulture;
            // Item stays the first column, because later code reads ItemArray[0] as the row text
            // to find the "Y" breakdown row and the "identify value" rows.
            ctcTable.Columns.Add("Item", typeof(string));
            ctcTable.Columns.Add("Total", typeof(decimal));
            ctcTable.Columns.Add("Sequence", typeof(int));

            for(int i = 0; i < companyData.Count; i++)
            {
                var curr = companyData[i];
                // A company without income categories gets a single company column; every later
                // loop branches on CICs.Count to address that column the same way.
                if(curr.CICs.Count == 0)
                {
                    string cicKey = GetCTCExportCompanyKey(curr.Company);
                    DataColumn cicColumn = new DataColumn(cicKey, typeof(decimal));
                    // Extended properties describe each column for consumers of the table; a
                    // company-only column uses 0 for category, mine number and gold-mining rate
                    // and has no royalty flags.
                    cicColumn.ExtendedProperties.Add("CompanyId", curr.Company.CompanyID);
                    cicColumn.ExtendedProperties.Add("IncomeCategoryId", 0);
                    cicColumn.ExtendedProperties.Add("MineNo", 0);
                    cicColumn.ExtendedProperties.Add("GoldMiningTaxRate", 0);

                    ctcTable.Columns.Add(cicColumn);
                }
                else
                {
                    for(int j = 0; j < curr.CICs.Count; j++)
                    {
                        decimal goldMiningTaxRate = 0;

                        var category = curr.CICs[j];

                        // Column names come from GetCTCExportCategoryKey, and every later pass
                        // rebuilds the same key to reach the cell, so the key must be stable for a
                        // company and category.
                        string cicKey = GetCTCExportCategoryKey(curr.Company, category);
                        DataColumn cicColumn = new DataColumn(cicKey, typeof(decimal));
                        cicColumn.ExtendedProperties.Add("CompanyId", curr.Company.CompanyID);
                        cicColumn.ExtendedProperties.Add("IncomeCategoryId", category.CompanyIncomeCategoryID);
                        // MineNo is the category's mine number only when it has mining income, and
                        // 0 otherwise.
                        cicColumn.ExtendedProperties.Add("MineNo", category.HasMiningIncome ? category.MineNumber : 0);
                        cicColumn.ExtendedProperties.Add("CompanyUseRoyalty", curr.Company.UseRoyalty);
                        cicColumn.ExtendedProperties.Add("UseRoyalty", category.IsRefined.HasValue);

                        // Only the newest rate entry is kept, so Count is 0 or 1 and the column is
                        // always added; with no entry the gold-mining rate defaults to 0.
                        var rates = DatabaseSelector.SelectCICRatesByIncomeCategory(db, category.CompanyIncomeCategoryID).OrderByDescending(x => x.DateModified).Take(1).ToList();
                        if(rates.Count <= 1)
                        {
                            foreach(var r in rates)
                            {
                                goldMiningTaxRate = r.GoldMiningTaxRate;
                            }

                            cicColumn.ExtendedProperties.Add("GoldMiningTaxRate", goldMiningTaxRate);

                            ctcTable.Columns.Add(cicColumn);
                        }
                    }
                }
            }

            // The outer map is keyed "1:" plus the DISBS calculation item text and holds sub-rows
            // keyed "1:DISBS text:CTC text". The parent rows are kept in DISBSRowDic. All of these
            // rows come from ctcTable.NewRow, so they have its columns, but they are not added to
            // ctcTable.Rows and reach callers only through the returned dictionaries.
            var DISBSGroupCalcItemToCTCItemDic = new SortedDictionary<string, SortedDictionary<string, DataRow>>();
            var DISBSRowDic = new SortedDictionary<string, DataRow>();
            for(int i = 0; i < companyData.Count; ++i)
            {
                var currCompanyData = companyData[i];

                // Only calculation items of the DISBS_F group produce DISBS parent rows.
                var DISBSCalcGroup = EnumerableFilter.FilterByCode(currCompanyData.DISBSCalcGroups, "DISBS_F");

                foreach(var disbsCalcItem in EnumerableFilter.FilterByGroup(currCompanyData.DISBSCalcItems, DISBSCalcGroup.CalculationGroupID))
                {
                    // The key holds only the display text, so companies that share an item text,
                    // such as two companies both having "Cash", share one parent row and each
                    // fills its own columns.
                    string disbKey = $"1:{disbsCalcItem.DisplayText}";

                    if(!DISBSGroupCalcItemToCTCItemDic.ContainsKey(disbKey))
                    {
                        DISBSGroupCalcItemToCTCItemDic[disbKey] = new SortedDictionary<string, DataRow>();
                        DISBSRowDic[disbKey] = ctcTable.NewRow();
                        DISBSRowDic[disbKey]["Item"] = disbsCalcItem.DisplayText;
                    }

                    var ctcSubTable = DISBSGroupCalcItemToCTCItemDic[disbKey];

                    var disbsItem = currCompanyData.DISBSItems.Find(x => x.DISBSItemID == disbsCalcItem.CalculationItemID);

                    // Mappings without a CTC item ID create no sub-row; each mapped CTC item adds
                    // at most one sub-row per DISBS and CTC text pair.
                    foreach(var mapping in currCompanyData.DISBSMappings.FilterByDISBSItem(disbsItem.DISBSItemID).Where(x => x.CTCItemID.HasValue))
                    {
                        var ctcItem = currCompanyData.CTCItems.FilterItem(mapping.CTCItemID.Value);
                        var ctcCalcItem = currCompanyData.CTCCalcItems.FilterItem(ctcItem.CalculationItemID);

                        // For a DISBS item "Cash" mapped to a CTC item "Opening balance" the
                        // sub-row key is "1:Cash:Opening balance", and the row keeps the CTC
                        // item's sequence.
                        disbKey = $"1:{disbsCalcItem.DisplayText}:{ctcCalcItem.DisplayText}";
                        if(!ctcSubTable.ContainsKey(disbKey))
                        {
                            ctcSubTable[disbKey] = ctcTable.NewRow();
                            ctcSubTable[disbKey]["Item"] = ctcCalcItem.DisplayText;
                            ctcSubTable[disbKey]["Sequence"] = ctcCalcItem.Sequence;
                        }
                    }
                }
            }

            // A rate counts here when it is non-zero and is either from a designated entity or was
            // not created by the calculation; this only decides whether CTC_N is labelled "Tax
            // expense".
            var hasCTCKCICRates = companyData.Any(cd => cd.CICRates.Any(cicr => (cd.IsDesignatedEntity || !cicr.IsCreatedFromCalc) && cicr.TaxRate != 0));

            // One mining category anywhere in the set turns on the mining paths for the whole
            // table: the CTC_S label, routing into CTC_W, gold-mining rates and the loss
            // allocation.
            var companiesWithMiningIncome = companyData.Any(cd => cd.CICs.Any(x => x.MineTypeID == MineTypeEnum.Mining));

            // Each list holds the group's header row at index 0, followed by its sub-rows in key
            // order; later passes reach rows by these fixed positions.
            SortedDictionary<string, List<DataRow>> groupToRowList = new SortedDictionary<string, List<DataRow>>();
            foreach(var gp in groups)
            {
                // The same skip test is repeated in every later group loop; they must stay
                // identical, or groupToRowList lookups will miss keys.
                if(CTCLogic.CanSkipGroupForCombined(gp, isMiningCTC, multipleFCs, anyIsolated, hasIncomeSplittingCompany, companiesWithMiningIncome, true))
                {
                    continue;
                }

                bool isMiningGroup = CTCLogic.IsMiningGroup(gp.GroupCode);

                // Without a valid category rate, CTC_K special income is switched off on the
                // shared template group object, which also changes it for later users of that
                // instance.
                if(!cicRateValid && gp.GroupCode == "CTC_K")
                {
                    gp.AllowSpecialIncome = false;
                }

                var rowList = new List<DataRow>();
                // The list is stored in the map before it is filled, so the rows added below are
                // seen through the map.
                groupToRowList[GetCTCExportGroupKey(gp)] = rowList;

                var row = ctcTable.NewRow();

                string templateItemDisplayTExt = gp.DisplayText;
                // Header text defaults to the template group text; CTC_J and CTC_N are renamed
                // only when their conditions hold, CTC_K is always renamed and the CTC_P header is
                // blank.
                switch(gp.GroupCode)
                {
                    case "CTC_J":
                        if(!(cicRateValid && anyIsolated))
                        {
                            break;
                        }

                        templateItemDisplayTExt = "Taxable income";
                        break;

                    case "CTC_K":
                        templateItemDisplayTExt = "Income tax at tax rate";
                        break;

                    case "CTC_N":
                        if(!hasCTCKCICRates)
                        {
                            break;
                        }
                        templateItemDisplayTExt = "Tax expense";
                        break;

                    case "CTC_P":
                        templateItemDisplayTExt = string.Empty;
                        break;

                    case "CTC_S":
                        if(companiesWithMiningIncome)
                        {
                            templateItemDisplayTExt = "Remaining assessable loss after allocation";
                        }
                        break;
                }

                row["Item"] = templateItemDisplayTExt;
                // Header rows start with Total 0, so the final total pass adds the column values
                // onto zero.
                row["Total"] = 0;

                // Header cells are filled per company; each company writes only its own columns,
                // so the shared row collects all companies side by side.
                for(int i = 0; i < companyData.Count; i++)
                {
                    var market = companies[i];
                    var marketData = companyData[i];

                    // The company's calculation group is matched by the template group's code, and
                    // most values are its foreign-currency amount multiplied by the company's
                    // InclusionPercentage divided by 100.
                    var calcGroup = marketData.CTCCalcGroups.FilterByCode(gp.GroupCode);
                    var calcItems = marketData.CTCCalcItems.FilterByGroup(calcGroup.CalculationGroupID).OrderBy(ci => ci.Sequence).ToList();

                    // CTC_T only has values for categories with IsRefined set; the others are left
                    // as DBNull so they stay blank and are not summed.
                    if(calcGroup.GroupCode == "CTC_T")
                    {
                        for(int j = 0; j < marketData.CICs.Count; j++)
                        {
                            var cic = marketData.CICs[j];
                            string cicKey = GetCTCExportCategoryKey(market, cic);

                            if(cic.IsRefined.HasValue)
                            {
                                decimal total = marketData.CTCItems.FilterGroupLevelIncomeCategoryItem(calcGroup.CalculationGroupID, cic.CompanyIncomeCategoryID).FCCalculationValue * (marketData.Company.InclusionPercentage / 100);
                                row[cicKey] = total;
                            }
                            else
                            {
                                row[cicKey] = DBNull.Value;
                            }
                        }
                    }
                    else if(calcGroup.GroupCode == "CTC_G")
                    {
                        // CTC_G header cells take the group total for a company without
                        // categories; categories with mining income are set to DBNull so they are
                        // neither shown nor summed.
                        if(marketData.CICs.Count == 0)
                        {
                            string cicKey = GetCTCExportCompanyKey(market);
                            decimal total = marketData.CTCItems.FilterGroupLevelTotalItem(calcGroup.CalculationGroupID).FCCalculationValue * (marketData.Company.InclusionPercentage / 100);
                            row[cicKey] = total;
                        }
                        else
                        {
                            for(int j = 0; j < marketData.CICs.Count; j++)
                            {
                                var cic = marketData.CICs[j];
                                string cicKey = GetCTCExportCategoryKey(market, cic);

                                if(!cic.HasMiningIncome)
                                {
                                    decimal total = marketData.CTCItems.FilterGroupLevelIncomeCategoryItem(calcGroup.CalculationGroupID, cic.CompanyIncomeCategoryID).FCCalculationValue * (marketData.Company.InclusionPercentage / 100);
                                    row[cicKey] = total;
                                }
                                else
                                {
                                    row[cicKey] = DBNull.Value;
                                }
                            }
                        }
                    }
                    else if(isMiningGroup)
                    {
                        for(int j = 0; j < marketData.CICs.Count; j++)
                        {
                            var cic = marketData.CICs[j];
                            string cicKey = GetCTCExportCategoryKey(market, cic);

                            // A mining group only has values for categories with mining income and
                            // a positive mine number; every other category column is set to
                            // DBNull.
                            if(cic.HasMiningIncome && cic.MineNumber > 0)
                            {
                                // The CTC_P header cell is not filled here; capex values come from
                                // the capex calculation, and non-mining columns are set to DBNull.
                                if(calcGroup.GroupCode != "CTC_P")
                                {
                                    decimal total = marketData.CTCItems.FilterGroupLevelIncomeCategoryItem(calcGroup.CalculationGroupID, cic.CompanyIncomeCategoryID).FCCalculationValue * (marketData.Company.InclusionPercentage / 100);
                                    row[cicKey] = total;
                                }
                            }
                            else
                            {
                                row[cicKey] = DBNull.Value;
                            }
                        }
                    }
                    else if(calcGroup.GroupCode == "CTC_V")
                    {
                        if(marketData.CICs.Count == 0)
                        {
                            string cicKey = GetCTCExportCompanyKey(market);
                            var valueV = marketData.CTCItems.FilterGroupLevelTotalItem(calcGroup.CalculationGroupID);
                            // The CTC_V header is a rate, so it reads CalculationValue and is not
                            // scaled by the inclusion percentage.
                            decimal total = valueV.CalculationValue;

                            // A zero creator marks a system-made item, so the period's default tax
                            // rate is used in its place.
                            if(valueV.CreatedByUserID == 0)
                            {
                                total = marketData.TaxPeriod.TaxRate;
                            }

                            row[cicKey] = total;
                        }
                        else
                        {
                            for(int j = 0; j < marketData.CICs.Count; j++)
                            {
                                var cic = marketData.CICs[j];
                                string cicKey = GetCTCExportCategoryKey(market, cic);

                                decimal total = marketData.CTCItems.FilterGroupLevelIncomeCategoryItem(calcGroup.CalculationGroupID, cic.CompanyIncomeCategoryID).CalculationValue;

                                // Non-mining categories take the period rate unless a user-created
                                // category rate exists; mining categories keep the item value
                                // until the gold-mining step replaces it.
                                if(cic.MineTypeID != MineTypeEnum.Mining)
                                {
                                    total = marketData.TaxPeriod.TaxRate;

                                    var taxRate = marketData.CICRates.FilterByCompanyIncomeCategory(cic.CompanyIncomeCategoryID);

                                    if(taxRate.CreatedByUserID != 0)
                                    {
                                        total = taxRate.TaxRate;
                                    }
                                }
                                row[cicKey] = total;
                            }
                        }
                    }
                    else if(calcGroup.GroupCode == "CTC_M")
                    {
                        // CTC_M is read from the group total item, not per category, in both
                        // branches.
                        if(marketData.CICs.Count == 0)
                        {
                            string cicKey = GetCTCExportCompanyKey(market);
                            var valueM = marketData.CTCItems.FilterGroupLevelTotalItem(calcGroup.CalculationGroupID);
                            decimal total = valueM.FCCalculationValue * (marketData.Company.InclusionPercentage / 100);
                            row[cicKey] = total;
                        }
                        else
                        {
                            // CICs.Count is above zero in this branch, so FirstOrDefault always
                            // returns a category here.
                            var firstCIC = marketData.CICs.FirstOrDefault();

                            string cicKey = GetCTCExportCategoryKey(market, firstCIC);

                            var valueM = marketData.CTCItems.FilterGroupLevelTotalItem(calcGroup.CalculationGroupID);
                            decimal total = valueM.FCCalculationValue * (marketData.Company.InclusionPercentage / 100);
                            row[cicKey] = total;
                        }
                    }
                    else
                    {
                        if(marketData.CICs.Count == 0)
                        {
                            string cicKey = GetCTCExportCompanyKey(market);
                            var valueB = marketData.CTCItems.FilterGroupLevelTotalItem(calcGroup.CalculationGroupID);
                            decimal total = valueB.FCCalculationValue * (marketData.Company.InclusionPercentage / 100);
                            row[cicKey] = total;
                        }
                        else
                        {
                            for(int j = 0; j < marketData.CICs.Count; j++)
                            {
                                var cic = marketData.CICs[j];
                                string cicKey = GetCTCExportCategoryKey(market, cic);

                                // For CTC_I the category item is found with FirstOrDefault on the
                                // group and category IDs; every other group uses the group-level
                                // category filter.
                                var value = gp.GroupCode == "CTC_I"
                                    ? marketData.CTCItems.FirstOrDefault(x => x.CalculationGroupID == calcGroup.CalculationGroupID && x.CompanyIncomeCategoryID == cic.CompanyIncomeCategoryID)
                                    : marketData.CTCItems.FilterGroupLevelIncomeCategoryItem(calcGroup.CalculationGroupID, cic.CompanyIncomeCategoryID);

                                // This branch scales CalculationValue rather than
                                // FCCalculationValue by the inclusion percentage.
                                decimal total = value.CalculationValue * (marketData.Company.InclusionPercentage / 100);
                                if(gp.GroupCode == "CTC_I")
                                {
                                    Serilog.Log.Verbose(cicKey + ":" + calcGroup.CalculationGroupID + "->" + cic.CompanyIncomeCategoryID + "::" + total);
                                }
                                row[cicKey] = total;
                            }
                        }
                    }
                }

                // The header is added before the sub-rows, which keeps it at index 0 of the list.
                rowList.Add(row);

                // One sorted map is shared by all companies for this group, so the same key from
                // different companies fills the same sub-row, in different columns.
                var subGroupDic = new SortedDictionary<string, DataRow>();

                for(int i = 0; i < companies.Count; i++)
                {
                    Company market = companies[i];
                    CompanyGroupCTCData marketData = companyData[i];

                    var calcGroup = marketData.CTCCalcGroups.FilterByCode(gp.GroupCode);
                    var calcItems = marketData.CTCCalcItems.FilterByGroup(calcGroup.CalculationGroupID).OrderBy(ci => ci.Sequence).ToList();
                    // The template items for the group give the text that the first three CTC_T
                    // rows take.
                    var itemList = items.FilterByGroup(gp.TemplateGroupID).OrderBy(ci => ci.Sequence).ToList();

                    // A company with no calculation items in this group adds no sub-rows and
                    // leaves its columns in other companies' sub-rows unset.
                    if(calcItems.Count == 0)
                    {
                        continue;
                    }

                    // The CTC_T key prefix starts at 0 again for each company.
                    int key = 0;
                    foreach(var calcItem in calcItems)
                    {
                        // Without mining income, the first CTC_S item is left out.
                        if(!companiesWithMiningIncome && calcGroup.GroupCode == "CTC_S" && calcItem.Sequence == 1)
                        {
                            continue;
                        }

                        DataRow entry = null;
                        DataRow disbsEntry = null;
                        // By default a sub-row is keyed by its display text alone, so most groups
                        // list their sub-rows alphabetically; CTC_T, CTC_P and CTC_V build keys
                        // with GetCTCExportItemKey instead.
                        string key2 = calcItem.DisplayText;
                        switch(calcGroup.GroupCode)
                        {
                            case "CTC_B":
                                {
                                    // A CTC_B item is traced through its DISBS mapping and DISBS
                                    // item to the DISBS calculation item; whether that item was
                                    // created by a user decides if the amount goes to a mapped
                                    // parent or to "Unmapped".
                                    var ctcBBalanceC = marketData.CTCItems.FilterItemLevelTotalItem(calcGroup.CalculationGroupID, calcItem.CalculationItemID);
                                    var disbsMapping = marketData.DISBSMappings.FilterByCTCItem(ctcBBalanceC.CTCItemID);
                                    var disbsItem = marketData.DISBSItems.FilterItem(disbsMapping.DISBSItemID);
                                    var disbsCalcItem = marketData.DISBSCalcItems.FilterItem(disbsItem.CalculationItemID);

                                    string disbsKey = string.Empty;
                                    if(disbsCalcItem.CreatedByUserID != 0)
                                    {
                                        disbsKey = $"1:{disbsCalcItem.DisplayText}";
                                        // Indexing throws if the DISBS parent was not set up in
                                        // the mapping pass, which enforces that every user-created
                                        // mapping has a row.
                                        _ = DISBSRowDic[disbsKey];

                                        string key3 = $"{disbsKey}:{calcItem.DisplayText}";
                                        // This reads the sub-row made in the mapping pass for this
                                        // DISBS and CTC text pair; the indexer throws if the pair
                                        // was not mapped there.
                                        disbsEntry = DISBSGroupCalcItemToCTCItemDic[disbsKey][key3];
                                        break;
                                    }
                                    else
                                    {
                                        // CTC_B items whose DISBS calculation item was not
                                        // user-created are gathered under a shared "Unmapped"
                                        // parent whose key begins with "0:", so it sorts before
                                        // the mapped "1:" keys.
                                        disbsKey = "0:Unmapped";
                                        if(!DISBSGroupCalcItemToCTCItemDic.ContainsKey(disbsKey))
                                        {
                                            DISBSGroupCalcItemToCTCItemDic[disbsKey] = new SortedDictionary<string, DataRow>();
                                            DISBSRowDic[disbsKey] = ctcTable.NewRow();
                                            DISBSRowDic[disbsKey]["Item"] = "Unmapped";
                                        }

                                        _ = DISBSRowDic[disbsKey];

                                        var c = DISBSGroupCalcItemToCTCItemDic[disbsKey];
                                        // The unmapped sub-row is keyed "0:Unmapped:" plus the CTC
                                        // item text, so several companies' items with the same
                                        // text share one row.
                                        var key3 = $"{disbsKey}:{calcItem.DisplayText}";

                                        AddCTCExportRowIfMissing(c, key3, calcItem.DisplayText, calcItem.Sequence, ctcTable);

                                        disbsEntry = DISBSGroupCalcItemToCTCItemDic[disbsKey][key3];
                                        break;
                                    }
                                }
                            case "CTC_T":
                                {
                                    // A "Group royalty adjustment" row is added once per group,
                                    // with sequence 0, before the second CTC_T item.
                                    if(calcItem.Sequence == 2)
                                    {
                                        // Special case
                                        string royaltyAdjKey = GetCTCExportRoyaltyAdjustmentKey(1);
                                        AddCTCExportRowIfMissing(subGroupDic, royaltyAdjKey, "Group royalty adjustment", 0, ctcTable);
                                    }

                                    // The key prefix switches from 0 to 2 after sequence 2 and is
                                    // never reset within this company's loop, so it fixes the sort
                                    // order of the later CTC_T rows.
                                    if(calcItem.Sequence > 2)
                                    {
                                        key = 2;
                                    }

                                    // CTC_T items above sequence 3 keep their own text; the first
                                    // three take the template item's text, so the same row merges
                                    // across companies.
                                    if(calcItem.Sequence > 3)
                                    {
                                        key2 = GetCTCExportItemKey(key, calcItem.Sequence, calcItem.DisplayText);
                                    }
                                    else
                                    {
                                        TemplateItem item = itemList.FilterBySequence(calcItem.Sequence);
                                        key2 = GetCTCExportItemKey(key, calcItem.Sequence, item.DisplayText);
                                    }
                                    break;
                                }
                            case "CTC_P":
                                {
                                    // CTC_P and CTC_V sub-rows use prefix 0 with the item
                                    // sequence, so their rows follow the key built from sequence
                                    // and text rather than the text alone.
                                    key2 = GetCTCExportItemKey(0, calcItem.Sequence, calcItem.DisplayText);
                                    break;
                                }
                            case "CTC_V":
                                {
                                    key2 = GetCTCExportItemKey(0, calcItem.Sequence, calcItem.DisplayText);
                                    break;
                                }
                        }

                        if(calcGroup.GroupCode == "CTC_T")
                        {
                            // Replace calcItem.DisplayText with the one in templateItem
                            if(calcItem.Sequence > 3)
                            {
                                AddCTCExportRowIfMissing(subGroupDic, key2, calcItem.DisplayText, calcItem.Sequence, ctcTable);
                            }
                            else
                            {
                                TemplateItem item = itemList.FilterBySequence(calcItem.Sequence);

                                AddCTCExportRowIfMissing(subGroupDic, key2, item.DisplayText, calcItem.Sequence, ctcTable);
                            }
                        }
                        else
                        {
                            AddCTCExportRowIfMissing(subGroupDic, key2, calcItem.DisplayText, calcItem.Sequence, ctcTable);
                        }

                        // The row for key2 is read back here; every branch above has passed key2
                        // to AddCTCExportRowIfMissing for subGroupDic.
                        entry = subGroupDic[key2];

                        // For a designated entity the "identify value" row takes the company-level
                        // FC value straight into Total and writes no column cells, so later
                        // per-column loops see nothing to add for it.
                        if(marketData.IsDesignatedEntity && calcGroup.GroupCode == "CTC_Assessable_Loss_Adjustment_Breakdown" && key2.Contains("identify value"))
                        {
                            // Do not add to cics aggregation
                            var compItem = marketData.CTCItems.FilterItemLevelTotalItem(calcGroup.CalculationGroupID, calcItem.CalculationItemID);
                            entry["Total"] = compItem.FCCalculationValue;
                        }
                        else if(marketData.CICs.Count == 0)
                        {
                            // For a company without categories, CTC_T, mining groups and CTC_V
                            // sub-rows get no value, so those cells stay unset for that company.
                            if(calcGroup.GroupCode != "CTC_T" && !isMiningGroup && calcGroup.GroupCode != "CTC_V") // Special case
                            {
                                string cicKey = GetCTCExportCompanyKey(market);
                                decimal total = marketData.CTCItems.FilterItemLevelTotalItem(calcGroup.CalculationGroupID, calcItem.CalculationItemID).FCCalculationValue * (market.InclusionPercentage / 100);
                                entry[cicKey] = total;
                                // The CTC_B amounts are also added to the matching DISBS row,
                                // converted at the average FC-to-RC rate so that DISBS is in
                                // reporting currency, while the CTC rows are converted at the end.
                                if(calcGroup.GroupCode == "CTC_B")
                                {
                                    var taxLiabilityK = marketData.FCRCExchangeRate.AtAverageRate(total);

                                    // Several CTC_B items mapped to the same DISBS sub-row add up
                                    // in that cell: converted amounts of 100 and 40 leave 140.
                                    decimal currentValue = MiscUtils.GetCellValueOrDefault<decimal>(disbsEntry, cicKey);
                                    disbsEntry[cicKey] = currentValue + taxLiabilityK;
                                }
                            }
                        }
                        else
                        {
                            for(int j = 0; j < marketData.CICs.Count; j++)
                            {
                                var cic = marketData.CICs[j];
                                string cicKey = GetCTCExportCategoryKey(market, cic);

                                // The per-category cases follow the header logic: CTC_T only for
                                // IsRefined categories and mining groups only for categories with
                                // a positive mine number.
                                if(calcGroup.GroupCode == "CTC_T")
                                {
                                    if(cic.IsRefined.HasValue)
                                    {
                                        decimal total = marketData.CTCItems.FilterDetailItem(calcGroup.CalculationGroupID, calcItem.CalculationItemID, cic.CompanyIncomeCategoryID).FCCalculationValue * (marketData.Company.InclusionPercentage / 100);
                                        entry[cicKey] = total;
                                    }
                                    else
                                    {
                                        entry[cicKey] = DBNull.Value;
                                    }
                                }
                                else if(isMiningGroup)
                                {
                                    if(cic.HasMiningIncome && cic.MineNumber > 0)
                                    {
                                        decimal total = marketData.CTCItems.FilterDetailItem(calcGroup.CalculationGroupID, calcItem.CalculationItemID, cic.CompanyIncomeCategoryID).FCCalculationValue * (marketData.Company.InclusionPercentage / 100);
                                        entry[cicKey] = total;
                                    }
                                    else
                                    {
                                        entry[cicKey] = DBNull.Value;
                                    }
                                }
                                else if(calcGroup.GroupCode == "CTC_V")
                                {
                                    // CTC_V sub-rows have values only for mining categories; the
                                    // others are DBNull, because their rate comes from the period
                                    // or category rate on the header.
                                    if(cic.MineTypeID == MineTypeEnum.Mining)
                                    {
                                        var carrier = marketData.CTCItems.FilterDetailItem(calcGroup.CalculationGroupID, calcItem.CalculationItemID, cic.CompanyIncomeCategoryID);

                                        // Sequence 2 of CTC_V is a rate or ratio, so it is neither
                                        // scaled by the inclusion percentage nor taken from the FC
                                        // value.
                                        if(calcItem.Sequence == 2)
                                        {
                                            var total = carrier.CalculationValue;

                                            entry[cicKey] = total;
                                        }
                                        else
                                        {
                                            decimal total = (carrier.FCCalculationValue * (marketData.Company.InclusionPercentage / 100));
                                            entry[cicKey] = total;
                                        }
                                    }
                                    else
                                    {
                                        entry[cicKey] = DBNull.Value;
                                    }
                                }
                                else if(calcGroup.GroupCode == "CTC_M")
                                {
                                    // CTC_M is a company-level figure, so it is placed only in the
                                    // first category's column; the other categories stay empty so
                                    // that it is not counted more than once.
                                    if(j == 0)
                                    {
                                        var valueM = marketData.CTCItems.FilterItemLevelTotalItem(calcGroup.CalculationGroupID, calcItem.CalculationItemID);
                                        decimal total = valueM.FCCalculationValue * (marketData.Company.InclusionPercentage / 100);
                                        entry[cicKey] = total;
                                    }
                                    else
                                    {
                                        entry[cicKey] = DBNull.Value;
                                    }
                                }
                                else
                                {
                                    // Remaining groups read the category detail item for this
                                    // calculation item and scale its FC value by the inclusion
                                    // percentage.
                                    var data = marketData.CTCItems.FilterDetailItem(calcGroup.CalculationGroupID, calcItem.CalculationItemID, cic.CompanyIncomeCategoryID);

                                    decimal total = data.FCCalculationValue * (marketData.Company.InclusionPercentage / 100);
                                    if(calcGroup.GroupCode == "CTC_I")
                                    {
                                        Serilog.Log.Verbose("ctc combined I group: " + cic.CompanyIncomeCategoryID + " :: " + data.CalculationValue);
                                        // Gross tax detail uses the raw CalculationValue without
                                        // the inclusion percentage, unlike the header row, which
                                        // does scale it.
                                        total = data.CalculationValue;
                                    }
                                    entry[cicKey] = total;

                                    // As in the company-only branch, the CTC_B amount is converted
                                    // at the average FC-to-RC rate before it is added into the
                                    // DISBS sub-row cell.
                                    if(calcGroup.GroupCode == "CTC_B")
                                    {
                                        var fcTaxLiability = marketData.FCRCExchangeRate.AtAverageRate(total);

                                        decimal currentValue = MiscUtils.GetCellValueOrDefault<decimal>(disbsEntry, cicKey);
                                        disbsEntry[cicKey] = currentValue + fcTaxLiability;
                                    }
                                }
                            }
                        }
                    }
                }
                // Sub-rows are added after the header in SortedDictionary key order, which fixes
                // the positions the later passes rely on.
                rowList.AddRange(subGroupDic.Values);
            }

            // The groups below that are read with the plain indexer must not be skipped by
            // CanSkipGroupForCombined for these flags, or the lookup throws KeyNotFoundException.
            var royalityGroup = groups.FilterByCode("CTC_W");
            var chargeableIncomeGroup = groups.FilterByCode("CTC_J");

            // Row 0 of each list is the group header row; the sub-rows follow in key order.
            var taxableIncomeRow = groupToRowList[GetCTCExportGroupKey(chargeableIncomeGroup)][0];

            var assessLossAdjustGroup = groups.FilterByCode("CTC_S");
            DataRow assessLossAdjustRow = null;
            if(anyIsolated || companiesWithMiningIncome)
            {
                // With neither isolated categories nor mining income this row stays null, and the
                // CTC_K pass only reads it when anyIsolated is true.
                assessLossAdjustRow = groupToRowList[GetCTCExportGroupKey(assessLossAdjustGroup)][0];
            }

            var taxPayableGroup = groups.FilterByCode("CTC_V");
            var taxPayableRow = groupToRowList[GetCTCExportGroupKey(taxPayableGroup)][0];

            var resGroup = groups.FilterByCode("CTC_Q");
            DataRow resRow = null;

            if(isMiningCTC)
            {
                // The capex result rows for section 367E and 367F exist only for a mining CTC, so
                // both stay null otherwise and are only written inside the isMiningCTC block.
                resRow = groupToRowList[GetCTCExportGroupKey(resGroup)][0];
            }

            var unifiedTaxGroup = groups.FilterByCode("CTC_R");
            DataRow unifiedTaxRow = null;

            if(isMiningCTC)
            {
                unifiedTaxRow = groupToRowList[GetCTCExportGroupKey(unifiedTaxGroup)][0];
            }

            var balCfGroup = groups.FilterByCode("CTC_F");
            var balCfRow = groupToRowList[GetCTCExportGroupKey(balCfGroup)][0];

            var balBfGroup = groups.FilterByCode("CTC_G");
            var balBfRow = groupToRowList[GetCTCExportGroupKey(balBfGroup)][0];

            var totalCreditGroup = groups.FilterByCode("CTC_H");
            var totalCreditRow = groupToRowList[GetCTCExportGroupKey(totalCreditGroup)][0];

            var grossTaxGroup = groups.FilterByCode("CTC_I");
            var grossTaxRow = groupToRowList[GetCTCExportGroupKey(grossTaxGroup)][0];

            var additionalGroup = groups.FilterByCode("CTC_O");
            // CTC_O and CTC_W may be skipped, so they are looked up with TryGetValue, and their
            // rows can be null.
            var additionalRow = groupToRowList.TryGetValue(GetCTCExportGroupKey(additionalGroup), out var vg2) ? vg2[0] : null;

            var balanceBoughtForwardGroup = groups.FilterByCode("CTC_AssessableLossReallocated");
            var balanceBoughtForwardRow = groupToRowList[GetCTCExportGroupKey(balanceBoughtForwardGroup)][0];

            var groupCapexAdjustmentGroup = groups.FilterByCode("CTC_GroupCapexAdjustment");
            var groupCapexAdjustmentRow = groupToRowList[GetCTCExportGroupKey(groupCapexAdjustmentGroup)][0];

            var capexGroup = groups.FilterByCode("CTC_AssessableLossRecognised");
            var capexRow = groupToRowList[GetCTCExportGroupKey(capexGroup)][0];

            var addionalRowSum = groupToRowList.TryGetValue(GetCTCExportGroupKey(royalityGroup), out var vg3) ? vg3[0] : null;

            #endregion variable(s) and data retrieval

            #region handle royality conv

            // Each column's taxable income, or its CTC_W profit, is built from the header rows
            // filled above, before any royalty, capex or loss allocation changes.
            for(int i = 0; i < companies.Count; i++)
            {
                Company market = companies[i];
                CompanyGroupCTCData marketData = companyData[i];

                if(marketData.CICs.Count == 0)
                {
                    string cicKey = GetCTCExportCompanyKey(market);
                    decimal valueL = MiscUtils.GetCellValueOrDefault<decimal>(balCfRow, cicKey);
                    decimal valueM = MiscUtils.GetCellValueOrDefault<decimal>(balBfRow, cicKey);
                    decimal valueN = MiscUtils.GetCellValueOrDefault<decimal>(totalCreditRow, cicKey);
                    decimal valueO = MiscUtils.GetCellValueOrDefault<decimal>(grossTaxRow, cicKey);
                    // CTC_O may have been skipped for this combination, so its row can be absent.
                    decimal valueP = additionalRow == null ? decimal.Zero : MiscUtils.GetCellValueOrDefault<decimal>(additionalRow, cicKey);
                    decimal valueQ = MiscUtils.GetCellValueOrDefault<decimal>(capexRow, cicKey);
                    decimal valueR = MiscUtils.GetCellValueOrDefault<decimal>(groupCapexAdjustmentRow, cicKey);
                    decimal valueS = MiscUtils.GetCellValueOrDefault<decimal>(balanceBoughtForwardRow, cicKey);

                    // Older calculations in a group with mining income put the L–P sum into CTC_W
                    // (profit before capex) instead of taxable income, so that the gold-mining
                    // formula and the loss allocation can work on it later.
                    if(!marketData.CalcCreatedAfter142 && companiesWithMiningIncome)
                    {
                        // Only CTC_F, CTC_G, CTC_H, CTC_I and CTC_O go into CTC_W; the recognised
                        // loss, capex adjustment and reallocated loss are left out of this profit.
                        addionalRowSum[cicKey] = valueL + valueM + valueN + valueO + valueP;
                    }
                    else
                    {
                        // Taxable income is the sum of rows F, G, H, I, O, recognised loss, group
                        // capex adjustment and reallocated loss for this column; missing cells
                        // count as 0.
                        taxableIncomeRow[cicKey] = valueL + valueM + valueN + valueO + valueP + valueQ + valueR + valueS;
                    }
                }
                else
                {
                    for(int j = 0; j < marketData.CICs.Count; j++)
                    {
                        var cic = marketData.CICs[j];
                        string cicKey = GetCTCExportCategoryKey(market, cic);

                        decimal valueL = MiscUtils.GetCellValueOrDefault<decimal>(balCfRow, cicKey);
                        decimal valueM = MiscUtils.GetCellValueOrDefault<decimal>(balBfRow, cicKey);
                        decimal valueN = MiscUtils.GetCellValueOrDefault<decimal>(totalCreditRow, cicKey);
                        decimal valueO = MiscUtils.GetCellValueOrDefault<decimal>(grossTaxRow, cicKey);
                        decimal valueP = additionalRow == null ? decimal.Zero : MiscUtils.GetCellValueOrDefault<decimal>(additionalRow, cicKey);
                        decimal valueQ = MiscUtils.GetCellValueOrDefault<decimal>(capexRow, cicKey);
                        decimal valueR = MiscUtils.GetCellValueOrDefault<decimal>(groupCapexAdjustmentRow, cicKey);
                        decimal valueS = MiscUtils.GetCellValueOrDefault<decimal>(balanceBoughtForwardRow, cicKey);

                        // Company divisions that have an isolated category are also routed into
                        // CTC_W, whatever their creation date.
                        if((!marketData.CalcCreatedAfter142 && companiesWithMiningIncome) || (marketData.Company.IsCompanyDivision(taxPeriod) && marketData.CICs.Any(x => x.IsIsolated)))
                        {
                            addionalRowSum[cicKey] = valueL + valueM + valueN + valueO + valueP;
                        }
                        else
                        {
                            // For example, CTC_F 1,000, CTC_G -200, CTC_H 50 and a recognised loss
                            // of -100, with the other rows empty, give a taxable income of 750.
                            taxableIncomeRow[cicKey] = valueL + valueM + valueN + valueO + valueP + valueQ + valueR + valueS;
                        }
                    }
                }
            }

            #endregion handle royality conv

            #region aggregate DISBS

            // The DISBS parents are totalled in three passes: first the sub-row cells are added
            // into the parent cells, then each sub-row's Total is summed, then the parent's Total.
            // The first pass must finish before the third reads the parent cells.
            foreach(var dic in DISBSRowDic)
            {
                DataRow currRow = dic.Value;

                // The sub-rows of a parent are the entries added under its key, both from the
                // mapping pass and from CTC_B items.
                var mappedSubGroups = DISBSGroupCalcItemToCTCItemDic[dic.Key];

                foreach(var kvp2 in mappedSubGroups)
                {
                    DataRow subRow = kvp2.Value;
                    for(int i = 0; i < companies.Count; ++i)
                    {
                        var currCompany = companies[i];
                        var marketData = companyData[i];

                        if(marketData.CICs.Count == 0)
                        {
                            string cicKey = GetCTCExportCompanyKey(marketData.Company);
                            decimal valueL = MiscUtils.GetCellValueOrDefault<decimal>(subRow, cicKey);
                            decimal valueM = MiscUtils.GetCellValueOrDefault<decimal>(currRow, cicKey);
                            // For example, two sub-rows holding 100 and 40 in a column leave 140
                            // in the parent's cell for that column.
                            currRow[cicKey] = valueM + valueL;
                        }
                        else
                        {
                            foreach(var cic in marketData.CICs)
                            {
                                string cicKey = GetCTCExportCategoryKey(marketData.Company, cic);

                                decimal valueL = MiscUtils.GetCellValueOrDefault<decimal>(subRow, cicKey);
                                decimal valueM = MiscUtils.GetCellValueOrDefault<decimal>(currRow, cicKey);

                                currRow[cicKey] = valueM + valueL;
                            }
                        }
                    }
                }

                // Each sub-row's Total becomes the sum of its company and category cells, walked
                // in company order.
                foreach(var kvp2 in mappedSubGroups)
                {
                    DataRow subRow = kvp2.Value;
                    for(int i = 0; i < companies.Count; ++i)
                    {
                        var currCompany = companies[i];
                        var marketData = companyData[i];

                        if(marketData.CICs.Count == 0)
                        {
                            string cicKey = GetCTCExportCompanyKey(marketData.Company);
                            decimal valueL = MiscUtils.GetCellValueOrDefault<decimal>(subRow, cicKey);
                            decimal valueM = MiscUtils.GetCellValueOrDefault<decimal>(subRow, "Total");
                            subRow["Total"] = valueM + valueL;
                        }
                        else
                        {
                            foreach(var cic in marketData.CICs)
                            {
                                string cicKey = GetCTCExportCategoryKey(marketData.Company, cic);

                                decimal valueL = MiscUtils.GetCellValueOrDefault<decimal>(subRow, cicKey);
                                decimal valueM = MiscUtils.GetCellValueOrDefault<decimal>(subRow, "Total");
                                subRow["Total"] = valueM + valueL;
                            }
                        }
                    }
                }

                // Total the sub rows for its parent group
                for(int i = 0; i < companies.Count; ++i)
                {
                    var currCompany = companies[i];
                    var marketData = companyData[i];

                    if(marketData.CICs.Count == 0)
                    {
                        string cicKey = GetCTCExportCompanyKey(marketData.Company);
                        decimal valueL = MiscUtils.GetCellValueOrDefault<decimal>(currRow, cicKey);
                        decimal valueM = MiscUtils.GetCellValueOrDefault<decimal>(currRow, "Total");
                        currRow["Total"] = valueM + valueL;
                    }
                    else
                    {
                        foreach(var cic in marketData.CICs)
                        {
                            string cicKey = GetCTCExportCategoryKey(marketData.Company, cic);
                            decimal valueL = MiscUtils.GetCellValueOrDefault<decimal>(currRow, cicKey);
                            decimal valueM = MiscUtils.GetCellValueOrDefault<decimal>(currRow, "Total");
                            currRow["Total"] = valueM + valueL;
                        }
                    }
                }
            }

            #endregion aggregate DISBS

            #region Handle changes by the income splitting divisions

            if(hasIncomeSplittingCompany)
            {
                var royaltyAdjustmentGroup = groups.FilterByCode("CTC_T");
                // Only CTC_T rows are read here; the replacement only touches IsRefined categories
                // of calculations not created after 142.
                var royaltyAdjustmentRows = groupToRowList[GetCTCExportGroupKey(royaltyAdjustmentGroup)];
                // Rows 2 and 3 of CTC_T are expected to be calculated royalty and royalty
                // adjustment; the special "Group royalty adjustment" row sorts into the sub-rows,
                // which shifts these positions.
                var calculatedRoyaltyRow = royaltyAdjustmentRows[2];
                var royaltyAdjustmentRow = royaltyAdjustmentRows[3];

                for(int i = 0; i < companies.Count; i++)
                {
                    var company = companies[i];
                    var data = companyData[i];

                    // Newer calculations and companies without an IsRefined category keep the
                    // calculated royalty unchanged.
                    if(data.CICs.Any(cic => cic.IsRefined.HasValue) && !data.CalcCreatedAfter142)
                    {
                        for(int j = 0; j < data.CICs.Count; j++)
                        {
                            var cic = data.CICs[j];
                            // Categories without IsRefined set have DBNull in CTC_T, so they are
                            // passed over.
                            if(!cic.IsRefined.HasValue)
                            {
                                continue;
                            }

                            string cicKey = GetCTCExportCategoryKey(company, cic);

                            // mapToRoyaltyAccount holds the negated RTC royalty in local currency;
                            // it is scaled by inclusion and converted to foreign currency before
                            // the difference from the calculated royalty is taken.
                            decimal actualRoyalty = mapToRoyaltyAccount[cicKey] * (data.Company.InclusionPercentage / 100);
                            decimal fcActualRoyalty = data.LCFCExchangeRate.AtAverageRate(actualRoyalty);
                            decimal calculatedRoyalty = MiscUtils.GetCellValueOrDefault<decimal>(calculatedRoyaltyRow, cicKey);
                            // For example, if the converted actual royalty is 250 and the
                            // calculated royalty cell holds 300, the difference stored for the
                            // column is -50.
                            decimal difference = fcActualRoyalty - calculatedRoyalty;
                            replacementValues[cicKey] = difference;

                            decimal currentAdjustment = MiscUtils.GetCellValueOrDefault<decimal>(royaltyAdjustmentRow, cicKey);
                            // An adjustment that rounds to 0.00 is blanked, not stored as zero, so
                            // the cell shows empty.
                            if(Math.Round(currentAdjustment + difference, 2) == 0.00m)
                            {
                                royaltyAdjustmentRow[cicKey] = DBNull.Value;
                            }
                            else
                            {
                                royaltyAdjustmentRow[cicKey] = currentAdjustment + difference;
                            }
                        }
                    }
                }

                var ctcUGroup = groups.FilterByCode("CTC_U");
                // CTC_U is read with the indexer, so it has to be present whenever an
                // income-splitting company exists.
                var ctcURow = groupToRowList[GetCTCExportGroupKey(ctcUGroup)][0];

                if(companiesWithMiningIncome)
                {
                    // This re-fetches the CTC_W row from the group map; the null from TryGetValue
                    // cannot reach the loop below while companiesWithMiningIncome holds.
                    addionalRowSum = groupToRowList[GetCTCExportGroupKey(royalityGroup)][0];
                }

                for(int i = 0; i < companies.Count; i++)
                {
                    var company = companies[i];
                    var data = companyData[i];

                    // The same filter as the difference loop above, so every key read from
                    // replacementValues was written there.
                    if(data.CalcCreatedAfter142 || !data.CICs.Any(cic => cic.IsRefined.HasValue))
                    {
                        continue;
                    }

                    for(int j = 0; j < data.CICs.Count; j++)
                    {
                        var cic = data.CICs[j];
                        if(!cic.IsRefined.HasValue)
                        {
                            continue;
                        }

                        string cicKey = GetCTCExportCategoryKey(company, cic);

                        // If the difference is -50 and the CTC_U cell held 400, it becomes 350;
                        // the same -50 goes into each of the rows below.
                        decimal current = MiscUtils.GetCellValueOrDefault<decimal>(ctcURow, cicKey);
                        // Apply the same royalty difference to CTC_U, CTC_F, taxable income and,
                        // for mining groups, CTC_W, so all of them stay consistent with the
                        // replaced royalty.
                        ctcURow[cicKey] = current + replacementValues[cicKey];

                        current = MiscUtils.GetCellValueOrDefault<decimal>(balCfRow, cicKey);
                        balCfRow[cicKey] = current + replacementValues[cicKey];

                        current = MiscUtils.GetCellValueOrDefault<decimal>(taxableIncomeRow, cicKey);
                        taxableIncomeRow[cicKey] = current + replacementValues[cicKey];

                        if(companiesWithMiningIncome)
                        {
                            current = MiscUtils.GetCellValueOrDefault<decimal>(addionalRowSum, cicKey);
                            addionalRowSum[cicKey] = current + replacementValues[cicKey];
                        }
                    }
                }
            }

            #endregion Handle changes by the income splitting divisions

            #region result

            // Each capex run adds its breakdown workbook here, in the order the runs are made.
            var capexBreakdownWorkbooks = new List<Workbook>();
            // In a mining CTC every company ends up with an entry set to true, from its division
            // group run or its own run; otherwise the dictionary stays empty.
            Dictionary<int, bool> companySkipDic = new Dictionary<int, bool>();
            // Stays null unless isMiningCTC, and is returned as the second tuple item.
            DataRow capexUtilisedRow = null;

            if(isMiningCTC)
            {
                // Collects the results of every capex run so they can be read by company name and
                // category description.
                var capexData = new CalculationLogic.CapexData();

                // Collect the tax-payer group IDs that any company belongs to; Aggregate throws
                // when companyData is empty.
                var divisionGroupIDs = companyData
                    .Select(cd => cd.Groups)
                    .Aggregate((curr, next) => next.Union(curr).ToList())
                    .Where(dg => dg.IsTaxPayer)
                    .Select(dg => dg.GroupID)
                    .Distinct()
                    .ToList();

                var regularGroupIDs = new List<int>();
                foreach(var groupID in divisionGroupIDs)
                {
                    // Each group is checked in turn with an awaited call; not-division and matched
                    // groups go to the regular list.
                    var mismatchType = await CalculationLogic.CheckDivisionMismatch(db, groupID, taxPeriodID, currentUserID);
                    if(mismatchType == DivisionMismatchType.NotDivision || mismatchType == DivisionMismatchType.DivisionMatched)
                    {
                        regularGroupIDs.Add(groupID);
                    }
                }

                // Only groups that are divisions and fail the mismatch check stay in the list;
                // matched or non-division groups are handled per company below.
                divisionGroupIDs.RemoveAll(id => regularGroupIDs.Contains(id));

                // Used to check that the user's reachable companies in a division group all belong
                // to this combined set.
                var allCompanyIDs = companies.Select(co => co.CompanyID).ToList();
                var groupIDsToRemove = new List<int>();
                foreach(var groupID in divisionGroupIDs)
                {
                    var accessibleCompanies = await FetchHelper.SelectCompaniesAccessibleByGroupAndUser(db, groupID, currentUserID);
                    // A division group is dropped when the user can reach a member company that is
                    // not in this combined set, because its capex could not be fully pooled.
                    if(!accessibleCompanies.Select(dgc => dgc.CompanyID).Distinct().All(id => allCompanyIDs.Contains(id)))
                    {
                        groupIDsToRemove.Add(groupID);
                    }
                }

                divisionGroupIDs.RemoveAll(id => groupIDsToRemove.Contains(id));

                // Companies already used in a pooled division run, so a later run or the
                // per-company loop does not count them twice.
                var processedCompanies = new List<Company>();

                var ctcUGroup = groups.FilterByCode("CTC_U");
                DataRow ctcURow = null;
                // The CTC_U header is only taken when an income-splitting company exists, so that
                // the row is read from the group map only in that case.
                if(hasIncomeSplittingCompany)
                {
                    ctcURow = groupToRowList[GetCTCExportGroupKey(ctcUGroup)][0];
                }

                // Reads an unscaled FC group total for one category; callers apply the inclusion
                // percentage.
                decimal FCGroupValue(CompanyGroupCTCData sourceData, string sourceCode, CompanyIncomeCategory sourceCIC)
                {
                    var sourceGroup = sourceData.CTCCalcGroups.FilterByCode(sourceCode);
                    return sourceData.CTCItems.FilterGroupLevelIncomeCategoryItem(sourceGroup.CalculationGroupID, sourceCIC.CompanyIncomeCategoryID).FCCalculationValue;
                }

                // Fills one category's slots in the capex input, keyed by the category ID: mining
                // income and available capex in foreign currency, with zero in the local currency
                // slots.
                void FillCapexCalcData(CompanyGroupCTCData sourceData, CalculationLogic.CapexCalcData targetData, CompanyIncomeCategory sourceCIC, bool useRoyaltyAdjustment)
                {
                    decimal miningIncome;
                    // With the royalty adjustment, mining income is taken as CTC_U plus groups B,
                    // C, H and I; without it, as groups A, B, D, E, H and I. Both are scaled
                    // afterwards by the inclusion percentage.
                    if(useRoyaltyAdjustment)
                    {
                        // ctcURow is filled only when there is an income-splitting company;
                        // without one, this reads from a null row and depends on
                        // GetCellValueOrDefault handling that.
                        decimal royaltyAdjustment = MiscUtils.GetCellValueOrDefault<decimal>(ctcURow, GetCTCExportCategoryKey(sourceData.Company, sourceCIC));
                        miningIncome = royaltyAdjustment
                            + FCGroupValue(sourceData, "CTC_B", sourceCIC)
                            + FCGroupValue(sourceData, "CTC_C", sourceCIC)
                            + FCGroupValue(sourceData, "CTC_H", sourceCIC)
                            + FCGroupValue(sourceData, "CTC_I", sourceCIC);
                    }
                    else
                    {
                        miningIncome = FCGroupValue(sourceData, "CTC_A", sourceCIC)
                            + FCGroupValue(sourceData, "CTC_B", sourceCIC)
                            + FCGroupValue(sourceData, "CTC_D", sourceCIC)
                            + FCGroupValue(sourceData, "CTC_E", sourceCIC)
                            + FCGroupValue(sourceData, "CTC_H", sourceCIC)
                            + FCGroupValue(sourceData, "CTC_I", sourceCIC);
                    }

                    decimal inclusion = sourceData.Company.InclusionPercentage / 100;

                    // Capex is worked only in foreign currency here; the local currency slots are
                    // zeroed so they add nothing.
                    targetData.MiningIncome[sourceCIC.CompanyIncomeCategoryID] = decimal.Zero;
                    targetData.FCMiningIncome[sourceCIC.CompanyIncomeCategoryID] = miningIncome * inclusion;

                    targetData.AvailableCapex[sourceCIC.CompanyIncomeCategoryID] = decimal.Zero;
                    // Available capex is the category's CTC_P group total scaled by the inclusion
                    // percentage.
                    targetData.FCAvailableCapex[sourceCIC.CompanyIncomeCategoryID] = FCGroupValue(sourceData, "CTC_P", sourceCIC) * inclusion;
                }

                // Each remaining division group pools its member companies into one capex
                // calculation.
                foreach(var divisionGroupID in divisionGroupIDs)
                {
                    bool allCreatedAfter180 = true;
                    var capexCalcDataList = new List<CalculationLogic.CapexCalcData>();

                    foreach(var cd in companyData)
                    {
                        // A company belongs to at most one pooled capex run; the first division
                        // group that claims it wins, and later groups skip it.
                        if(cd.Groups.Any(g => g.GroupID == divisionGroupID) && !processedCompanies.Contains(cd.Company))
                        {
                            processedCompanies.Add(cd.Company);
                            companySkipDic[cd.Company.CompanyID] = true;
                            // The 180 rule is applied to a pooled run only when every member
                            // calculation was created after 180.
                            allCreatedAfter180 &= cd.CalcCreatedAfter180;

                            var calcData = new CalculationLogic.CapexCalcData
                            {
                                Company = cd.Company,
                                CalculationID = cd.CalcHeader.Id,
                                IncomeCategories = cd.CICs
                            };

                            foreach(var ic in calcData.IncomeCategories)
                            {
                                // The royalty adjustment path is chosen from the company's
                                // RoyaltyAvailable flag alone inside a pooled run.
                                FillCapexCalcData(cd, calcData, ic, cd.RoyaltyAvailable);
                            }

                            capexCalcDataList.Add(calcData);
                        }
                    }

                    // 180 is passed only when every pooled calculation was created after 180;
                    // otherwise null is passed.
                    var capexResult = CalculationLogic.CalculateCapex(capexCalcDataList, allCreatedAfter180 ? 180 : (int?)null);
                    capexBreakdownWorkbooks.Add(capexResult.CalculationBreakdown);
                    capexData.AddData(capexResult);
                }

                // Every company not used in a division run gets its own single-company capex run.
                foreach(var cd in companyData)
                {
                    if(processedCompanies.Contains(cd.Company))
                    {
                        continue;
                    }

                    companySkipDic[cd.Company.CompanyID] = true;

                    var calcData = new CalculationLogic.CapexCalcData
                    {
                        Company = cd.Company,
                        CalculationID = cd.CalcHeader.Id,
                        IncomeCategories = cd.CICs
                    };

                    foreach(var ic in calcData.IncomeCategories)
                    {
                        // A company outside a division pools only with itself and uses the royalty
                        // adjustment only if it also has a category with IsRefined set.
                        FillCapexCalcData(cd, calcData, ic, cd.RoyaltyAvailable && calcData.IncomeCategories.Any(x => x.IsRefined.HasValue));
                    }

                    var capexResult = CalculationLogic.CalculateCapex(new List<CalculationLogic.CapexCalcData> { calcData }, cd.CalcCreatedAfter180 ? 180 : (int?)null);
                    capexBreakdownWorkbooks.Add(capexResult.CalculationBreakdown);
                    capexData.AddData(capexResult);
                }

                TemplateGroup RESCGGroup = groups.FilterByCode("CTC_P");

                // The CTC_P list is replaced with the merged list and written back into the map,
                // so later passes see the capex rows.
                List<DataRow> currentCapexRows = groupToRowList[GetCTCExportGroupKey(RESCGGroup)];

                // The seven capex rows are ensured in sequence order, so the last two are always
                // capex utilised and closing capex, which the index arithmetic below relies on.
                currentCapexRows = MergeCTCExportSequenceRows(currentCapexRows, "Opening capex", 1);
                currentCapexRows = MergeCTCExportSequenceRows(currentCapexRows, "Additions", 2);
                currentCapexRows = MergeCTCExportSequenceRows(currentCapexRows, "Other adjustments", 3);
                currentCapexRows = MergeCTCExportSequenceRows(currentCapexRows, "Proceeds on capex disposals", 4);
                currentCapexRows = MergeCTCExportSequenceRows(currentCapexRows, "Available capex", 5);
                currentCapexRows = MergeCTCExportSequenceRows(currentCapexRows, "Capex utilised", 6);
                currentCapexRows = MergeCTCExportSequenceRows(currentCapexRows, "Closing capex", 7);

                groupToRowList[GetCTCExportGroupKey(RESCGGroup)] = currentCapexRows;

                int numRows = currentCapexRows.Count;
                // With the header and seven capex rows the list has 8 entries, so capex utilised
                // sits at index 6 and closing capex at index 7.
                int closingCapextUtilisedIndex = numRows - 2;
                int closingCapexIndex = numRows - 1;

                capexUtilisedRow = groupToRowList[GetCTCExportGroupKey(RESCGGroup)][closingCapextUtilisedIndex];
                DataRow closingCapexRow = groupToRowList[GetCTCExportGroupKey(RESCGGroup)][closingCapexIndex];

                // Row 1 of CTC_Q and CTC_R carry the item-level section 367E and 367F values; row
                // 0 carries the group value.
                DataRow section367ERow = groupToRowList[GetCTCExportGroupKey(resGroup)][1];
                DataRow section367FRow = groupToRowList[GetCTCExportGroupKey(unifiedTaxGroup)][1];

                for(int i = 0; i < companies.Count; ++i)
                {
                    var market = companies[i];

                    var marketData = companyData[i];
                    // Companies whose categories are all of type Other receive no capex columns,
                    // and their cells keep the values read from the items.
                    if(marketData.CICs.All(cic => cic.MineTypeID == MineTypeEnum.Other))
                    {
                        continue;
                    }

                    for(int j = 0; j < marketData.CICs.Count; j++)
                    {
                        var cic = marketData.CICs[j];
                        // Within a company that has mining categories, categories of type Other
                        // are still left out, so their capex cells are not written.
                        if(cic.MineTypeID == MineTypeEnum.Other)
                        {
                            continue;
                        }

                        string cicKey = GetCTCExportCategoryKey(market, cic);

                        // Capex results are keyed by company name and category description joined
                        // by a newline, so two categories with the same name and description would
                        // collide.
                        string key = $"{market.CompanyName}\n{cic.CategoryDescription}";

                        // Capex values are written in foreign currency and converted with the rest
                        // of the table in the currency pass below.
                        capexUtilisedRow[cicKey] = capexData.FCCapexUtilised[key];
                        closingCapexRow[cicKey] = capexData.FCClosingCapex[key];

                        // The CTC_Q and CTC_R header rows take the group-level section 367E and
                        // 367F values, and row 1 of each takes the item-level values.
                        resRow[cicKey] = capexData.FCSection367EGroupValue[key];
                        section367ERow[cicKey] = capexData.FCSection367EItemValue[key];
                        unifiedTaxRow[cicKey] = capexData.FCSection367FGroupValue[key];
                        section367FRow[cicKey] = capexData.FCSection367FItemValue[key];
                    }
                }
            }

            if(companiesWithMiningIncome)
            {
                // Rows 1 and 2 of CTC_V are expected to be revenue and ratio, in that order, as
                // produced by the template sequence.
                var revenueRow = groupToRowList[GetCTCExportGroupKey(taxPayableGroup)][1];
                var ratioRow = groupToRowList[GetCTCExportGroupKey(taxPayableGroup)][2];

                CalculationLogic.GoldMiningCalcData goldMiningData = new CalculationLogic.GoldMiningCalcData();

                // Categories from every company are registered with the gold-mining input, not
                // just the mining ones; only mining categories get profit, revenue and rate below.
                IEnumerable<CompanyIncomeCategory> allCICs = companyData.Where(cd => cd.CICs.Count > 0).SelectMany(cd => cd.CICs);
                goldMiningData.SetIncomeCategories(allCICs.Distinct());

                foreach(var cd in companyData)
                {
                    foreach(var ic in cd.CICs)
                    {
                        if(ic.MineTypeID != MineTypeEnum.Mining)
                        {
                            continue;
                        }

                        string cicKey = GetCTCExportCategoryKey(cd.Company, ic);

                        // Profit comes from the CTC_W row filled in the royalty step, so this has
                        // to run after the income-splitting adjustments have been added to it.
                        decimal profit = MiscUtils.GetCellValueOrDefault<decimal>(addionalRowSum, cicKey);
                        // Revenue comes from row 1 of CTC_V, which was filled from the CTC_V
                        // detail items in the sub-row pass.
                        decimal revenue = MiscUtils.GetCellValueOrDefault<decimal>(revenueRow, cicKey);

                        goldMiningData.Profit[ic.CompanyIncomeCategoryID] = profit;

                        goldMiningData.Revenue[ic.CompanyIncomeCategoryID] = revenue;

                        // SingleOrDefault throws if a category has more than one rate entry; a
                        // missing entry gives a gold-mining rate of 0.
                        goldMiningData.GoldMiningTaxrate[ic.CompanyIncomeCategoryID] = cd.CICRates.SingleOrDefault(x => x.CompanyIncomeCategoryID == ic.CompanyIncomeCategoryID)?.GoldMiningTaxRate ?? 0;
                    }
                }

                // The result gives a tax rate and a ratio for each mining category, keyed by
                // category ID.
                CalculationLogic.GoldMiningResultInfo goldMiningResultInfo = CalculationLogic.CalculateGoldMiningInfo(goldMiningData, true);
                for(int i = 0; i < companies.Count; ++i)
                {
                    var company = companies[i];
                    var currData = companyData[i];

                    if(currData.CICs.Any(cic => cic.MineTypeID == MineTypeEnum.Mining))
                    {
                        for(int j = 0; j < currData.CICs.Count; j++)
                        {
                            var cic = currData.CICs[j];
                            if(cic.MineTypeID != MineTypeEnum.Mining)
                            {
                                continue;
                            }

                            string cicKey = GetCTCExportCategoryKey(company, cic);

                            // Mining columns receive the computed gold-mining rate and ratio,
                            // replacing the rate that the tax payable pass read from the items.
                            taxPayableRow[cicKey] = goldMiningResultInfo.TaxRatePerIncomeCategory[cic.CompanyIncomeCategoryID];
                            ratioRow[cicKey] = goldMiningResultInfo.RatioPerIncomeCategory[cic.CompanyIncomeCategoryID];
                        }
                    }
                }

                var goldMiningTaxRatesBreakdownGroup = groups.FilterByCode("CTC_Gold_Mining_Tax_Rates_Breakdown");

                // Only categories of entities that are not designated can receive a designated
                // entity's breakdown rate.
                var goldMiningTaxRatesBreakdownCICs = companyData.Where(x => !x.IsDesignatedEntity).SelectMany(x => x.CICs.Where(y => y.MineTypeID == MineTypeEnum.Mining).Select(y => y)).ToList();

                if(groupToRowList.TryGetValue(GetCTCExportGroupKey(goldMiningTaxRatesBreakdownGroup), out var gmtrbRows))
                {
                    // The breakdown row is found by its Item text being "Y"; more than one such
                    // row makes SingleOrDefault throw.
                    var gmtrbDataRow = gmtrbRows.SingleOrDefault(x => x.ItemArray[0].ToString() == "Y");

                    if(gmtrbDataRow != null && replaceDesignatedEntityTaxRatesAndRevenues)
                    {
                        foreach(var data in companyData.Where(x => x.IsDesignatedEntity))
                        {
                            foreach(var cic in data.CICs.Where(x => x.MineTypeID == MineTypeEnum.Mining))
                            {
                                // The designated entity's mine is matched to the one
                                // non-designated category with the same mine number; when none
                                // matches, nothing is replaced, and more than one match throws.
                                var targetIncomeCategory = goldMiningTaxRatesBreakdownCICs.SingleOrDefault(y => y.MineNumber == cic.MineNumber);

                                if(targetIncomeCategory != null)
                                {
                                    // companies.Single finds the company that owns the matched
                                    // category; it throws if that company is not in the combined
                                    // set.
                                    string cicKey2 = GetCTCExportCategoryKey(companies.Single(co => co.CompanyID == targetIncomeCategory.CompanyID), targetIncomeCategory);
                                    string cicKey3 = GetCTCExportCategoryKey(data.Company, cic);

                                    // Convert.ToDecimal throws if the source cell is DBNull, so
                                    // the designated entity's breakdown cell has to be filled.
                                    decimal value = Convert.ToDecimal(gmtrbDataRow[cicKey3]);

                                    // The same breakdown rate is written to both the matched
                                    // category column and the designated entity's own column.
                                    taxPayableRow[cicKey2] = value;

                                    // The -987654321 stamp marks revenue and ratio cells that the
                                    // CTC_V totalling step skips; it must match the constant
                                    // checked there exactly.
                                    revenueRow[cicKey2] = -987654321; // ignore value
                                    ratioRow[cicKey2] = -987654321; // ignore value

                                    taxPayableRow[cicKey3] = value;

                                    revenueRow[cicKey3] = -987654321; // ignore value
                                    ratioRow[cicKey3] = -987654321; // ignore value
                                }
                            }
                        }
                    }
                }
            }

            if(companiesWithMiningIncome)
            {
                // Row 1 of CTC_S holds the per-column loss allocation, and row 0 holds the
                // assessable loss itself.
                var assessLossAdjustDataRow = groupToRowList[GetCTCExportGroupKey(assessLossAdjustGroup)][1];

                // Collects one set of loss, allocation and income values per column so the
                // allocation can work across all older calculations together.
                var assessableLosses = new CalculationLogic.GoldMiningLossAllocationData<string>();

                // Column names are built in the same way as the table's column keys, so the
                // allocation result can be written back with them.
                List<string> colNames = new List<string>();

                // Columns for calculations created after 142 are neither registered nor filled, so
                // the allocation result never overwrites their taxable income.
                foreach(var cd in companyData)
                {
                    if(cd.CalcCreatedAfter142)
                    {
                        continue;
                    }

                    if(cd.CICs.Count == 0)
                    {
                        colNames.Add(GetCTCExportCompanyKey(cd.Company));
                    }
                    else
                    {
                        foreach(var ic in cd.CICs)
                        {
                            colNames.Add(GetCTCExportCategoryKey(cd.Company, ic));
                        }
                    }
                }

                assessableLosses.SetColumns(colNames);

                foreach(var cd in companyData)
                {
                    if(cd.CalcCreatedAfter142)
                    {
                        continue;
                    }

                    if(cd.CICs.Count == 0)
                    {
                        string cicKey = GetCTCExportCompanyKey(cd.Company);

                        // The profit read here is the CTC_W value after the royalty and
                        // income-splitting steps; d3 is the allocation already in row 1 of CTC_S.
                        decimal d1 = MiscUtils.GetCellValueOrDefault<decimal>(addionalRowSum, cicKey);
                        decimal d2 = MiscUtils.GetCellValueOrDefault<decimal>(assessLossAdjustRow, cicKey);
                        decimal d3 = MiscUtils.GetCellValueOrDefault<decimal>(assessLossAdjustDataRow, cicKey);

                        // Split the profit column into a loss part and an income part; a value of
                        // exactly zero counts as income 0 and loss 0.
                        assessableLosses.AssessableLoss[cicKey] = d1 < 0 ? d1 : 0;
                        assessableLosses.LossAllocation[cicKey] = d3;
                        assessableLosses.Income[cicKey] = d1 >= 0 ? d1 : 0;
                    }
                    else
                    {
                        foreach(var ic in cd.CICs)
                        {
                            string cicKey = GetCTCExportCategoryKey(cd.Company, ic);

                            decimal d1 = MiscUtils.GetCellValueOrDefault<decimal>(addionalRowSum, cicKey);
                            decimal d2 = MiscUtils.GetCellValueOrDefault<decimal>(assessLossAdjustRow, cicKey);
                            decimal d3 = MiscUtils.GetCellValueOrDefault<decimal>(assessLossAdjustDataRow, cicKey);

                            // For example, a profit of -300 gives an assessable loss of -300 and
                            // income 0, while a profit of 400 gives a loss of 0 and income 400.
                            assessableLosses.AssessableLoss[cicKey] = d1 < 0 ? d1 : 0;
                            assessableLosses.LossAllocation[cicKey] = d3;
                            assessableLosses.Income[cicKey] = d1 >= 0 ? d1 : 0;
                        }
                    }
                }

                // set the rest
                var result = CalculationLogic.CalculateGoldMiningLossAllocation(assessableLosses);

                for(int i = 0; i < companies.Count; i++)
                {
                    var company = companies[i];
                    var data = companyData[i];

                    if(data.CalcCreatedAfter142)
                    {
                        continue;
                    }

                    if(data.CICs.Count == 0)
                    {
                        string cicKey = GetCTCExportCompanyKey(data.Company);
                        // The allocation result replaces the assessable loss, the allocation and
                        // the taxable income for every older-calculation column, undoing the
                        // per-company values set earlier.
                        assessLossAdjustRow[cicKey] = result.AssessableLoss[cicKey];
                        assessLossAdjustDataRow[cicKey] = result.LossAllocation[cicKey];
                        taxableIncomeRow[cicKey] = result.Income[cicKey];
                    }
                    else
                    {
                        foreach(var ic in data.CICs)
                        {
                            string cicKey = GetCTCExportCategoryKey(data.Company, ic);

                            assessLossAdjustRow[cicKey] = result.AssessableLoss[cicKey];

                            assessLossAdjustDataRow[cicKey] = result.LossAllocation[cicKey];

                            taxableIncomeRow[cicKey] = result.Income[cicKey];
                        }
                    }
                }
            }

            // CTC_K holds income tax per column, worked from taxable income, the assessable loss
            // when isolated and the CTC_V rate, before any conversion to reporting currency.
            var ctckGroup = groups.FilterByCode("CTC_K");
            var ctckRow = groupToRowList[GetCTCExportGroupKey(ctckGroup)][0];

            for(int i = 0; i < companies.Count; i++)
            {
                var company = companies[i];
                var data = companyData[i];

                if(data.CICs.Count == 0)
                {
                    string cicKey = GetCTCExportCompanyKey(data.Company);
                    decimal valueL = 0;

                    // The assessable-loss row is read only when anyIsolated is set; otherwise
                    // valueL stays 0 and adds nothing.
                    if(anyIsolated)
                    {
                        valueL = MiscUtils.GetCellValueOrDefault<decimal>(assessLossAdjustRow, cicKey);
                    }
                    decimal valueT = MiscUtils.GetCellValueOrDefault<decimal>(taxableIncomeRow, cicKey);
                    decimal valueU = MiscUtils.GetCellValueOrDefault<decimal>(taxPayableRow, cicKey);
                    // Rates in the tax payable row are percentages, so a taxable income of 1,000
                    // at a rate of 28 gives 1,000 * 28 / 100 = 280. Calculations created after 142
                    // leave out the assessable-loss adjustment.
                    decimal num1 = (data.CalcCreatedAfter142 ? valueT : valueL + valueT) * valueU / 100;

                    // Negative tax is clipped to zero only for companies that are neither for
                    // consolidation nor company divisions; those two kinds keep negative amounts
                    // so they can offset within the group.
                    if(!company.IsForConsolidation && !company.IsCompanyDivision(taxPeriod))
                    {
                        if(num1 < 0)
                        {
                            num1 = 0;
                        }
                    }

                    ctckRow[cicKey] = num1;
                }
                else
                {
                    // For example, categories A with taxable income 1,000 and B with -1,500 give
                    // temp1 -500, so both non-isolated categories get tax 0; with B at -400, temp1
                    // is 600 and B keeps its negative tax.
                    decimal temp1 = 0;
                    foreach(var ic in data.CICs)
                    {
                        string cicKey = GetCTCExportCategoryKey(data.Company, ic);
                        decimal valueL = 0;
                        if(anyIsolated)
                        {
                            valueL = MiscUtils.GetCellValueOrDefault<decimal>(assessLossAdjustRow, cicKey);
                        }
                        // temp1 is the company-wide taxable base across all categories;
                        // non-isolated categories are floored at zero only when that combined base
                        // is negative, so a loss in one category can offset income in another.
                        temp1 += data.CalcCreatedAfter142 ? 0 : valueL;

                        decimal valueV = MiscUtils.GetCellValueOrDefault<decimal>(taxableIncomeRow, cicKey);
                        temp1 += valueV;

                        decimal valueT = MiscUtils.GetCellValueOrDefault<decimal>(grossTaxRow, cicKey);
                        temp1 += valueT;
                    }

                    // The second pass computes each category's tax, and uses temp1 from the first
                    // pass only to decide the floor for non-isolated categories.
                    foreach(var ic in data.CICs)
                    {
                        string cicKey = GetCTCExportCategoryKey(data.Company, ic);
                        decimal valueL = 0;
                        if(anyIsolated)
                        {
                            valueL = MiscUtils.GetCellValueOrDefault<decimal>(assessLossAdjustRow, cicKey);
                        }
                        decimal valueW = MiscUtils.GetCellValueOrDefault<decimal>(taxableIncomeRow, cicKey);
                        decimal valueU = MiscUtils.GetCellValueOrDefault<decimal>(taxPayableRow, cicKey);
                        decimal valueV = MiscUtils.GetCellValueOrDefault<decimal>(grossTaxRow, cicKey);
                        // Unlike the company-only branch, older calculations here also add gross
                        // tax (CTC_I) into the taxed base.
                        decimal num1 = (data.CalcCreatedAfter142 ? valueW : valueL + valueW + valueV) * valueU / 100;

                        if(!company.IsForConsolidation && !company.IsCompanyDivision(taxPeriod))
                        {
                            // An isolated category is floored on its own amount, whatever the
                            // other categories hold.
                            if(ic.IsIsolated)
                            {
                                if(num1 < 0)
                                {
                                    num1 = 0;
                                }
                            }
                            else if(temp1 < 0)
                            {
                                num1 = 0;
                            }
                        }

                        ctckRow[cicKey] = num1;
                    }
                }
            }

            foreach(var gp in groups)
            {
                if(CTCLogic.CanSkipGroupForCombined(gp, isMiningCTC, multipleFCs, anyIsolated, hasIncomeSplittingCompany, companiesWithMiningIncome, true))
                {
                    continue;
                }

                // Tax payable, assessable-loss and capex groups hold header values that are not
                // the sum of their sub-rows, so they are excluded from the header roll-up.
                if(gp.GroupCode == "CTC_V" ||
                    gp.GroupCode == "CTC_S" ||
                    CTCLogic.IsCapexGroup(gp.GroupCode))
                {
                    continue;
                }

                var row = groupToRowList[GetCTCExportGroupKey(gp)][0];
                // Sub-rows are every entry after the header, in the order they were added.
                var rowList = groupToRowList[GetCTCExportGroupKey(gp)].Skip(1).ToList();

                // A group with only a header row keeps the header values set by the earlier
                // passes.
                if(rowList.Count == 0)
                {
                    continue;
                }

                for(int i = 0; i < companies.Count; i++)
                {
                    Company market = companies[i];
                    CompanyGroupCTCData marketData = companyData[i];

                    if(marketData.CICs.Count == 0)
                    {
                        string cicKey = GetCTCExportCompanyKey(marketData.Company);
                        // A company column keeps its existing header value only when every sub-row
                        // is empty there; once any sub-row has a value, the header becomes the sum
                        // of the sub-rows alone. For example, header 50 with sub-rows 10 and empty
                        // becomes 10.
                        decimal total = rowList.All(x => !MiscUtils.GetCellValue<decimal>(x, cicKey).HasValue) ? MiscUtils.GetCellValueOrDefault<decimal>(row, cicKey) : 0;
                        foreach(var r in rowList)
                        {
                            decimal? value = MiscUtils.GetCellValue<decimal>(r, cicKey);
                            if(value != null)
                            {
                                total += value.Value;
                            }
                        }

                        row[cicKey] = total;
                    }
                    else
                    {
                        foreach(var ic in marketData.CICs)
                        {
                            string cicKey = GetCTCExportCategoryKey(marketData.Company, ic);
                            // Starting from null leaves the header cell untouched when no sub-row
                            // has a value for this category, so a DBNull written earlier is kept.
                            decimal? total = null;

                            foreach(var r in rowList)
                            {
                                decimal? value = MiscUtils.GetCellValue<decimal>(r, cicKey);
                                if(value != null)
                                {
                                    // For example, sub-row values 10, empty and 5 give a header of
                                    // 15; the header's own value is not included.
                                    total = total.GetValueOrDefault() + value;
                                }
                            }

                            if(total != null)
                            {
                                row[cicKey] = total.Value;
                            }
                        }
                    }
                }
            }

            var RESTTaxableIncomeGroup = groups.FilterByCode("CTC_M");
            // CTC_M and CTC_N are read with the indexer, so both groups must be present for these
            // flags.
            DataRow RESTaxableIncomeRow = groupToRowList[GetCTCExportGroupKey(RESTTaxableIncomeGroup)][0];
            var RESChargeableIncomeGroup = groups.FilterByCode("CTC_N");
            DataRow RESChargeableIncomeRow = groupToRowList[GetCTCExportGroupKey(RESChargeableIncomeGroup)][0];

            // This runs after the header roll-up, so the CTC_N header becomes the CTC_K tax plus
            // the CTC_M amount and replaces any rolled-up value; for example 280 and 20 give 300.
            for(int i = 0; i < companies.Count; i++)
            {
                var company = companies[i];
                var data = companyData[i];

                if(data.CICs.Count == 0)
                {
                    string cicKey = GetCTCExportCompanyKey(data.Company);
                    decimal valueL = MiscUtils.GetCellValueOrDefault<decimal>(ctckRow, cicKey);
                    decimal valueM = MiscUtils.GetCellValueOrDefault<decimal>(RESTaxableIncomeRow, cicKey);
                    decimal num1 = valueL + valueM;
                    RESChargeableIncomeRow[cicKey] = num1;
                }
                else
                {
                    foreach(var ic in data.CICs)
                    {
                        string cicKey = GetCTCExportCategoryKey(data.Company, ic);
                        decimal valueL = MiscUtils.GetCellValueOrDefault<decimal>(ctckRow, cicKey);
                        decimal valueM = MiscUtils.GetCellValueOrDefault<decimal>(RESTaxableIncomeRow, cicKey);
                        decimal num1 = valueL + valueM;
                        RESChargeableIncomeRow[cicKey] = num1;
                    }
                }
            }

            // Convert to royalty currency
            foreach(var gp in groups)
            {
                if(CTCLogic.CanSkipGroupForCombined(gp, isMiningCTC, multipleFCs, anyIsolated, hasIncomeSplittingCompany, companiesWithMiningIncome, true))
                {
                    continue;
                }

                // Every row of every kept group is converted in place, headers and sub-rows alike,
                // except the CTC_V rate header.
                var rowsToConvert = groupToRowList[GetCTCExportGroupKey(gp)];
                for(int i = 0; i < rowsToConvert.Count; i++)
                {
                    // Row 0 of CTC_V holds tax rates as percentages, not amounts, so it is neither
                    // converted to the reporting currency nor summed into Total.
                    if(gp.GroupCode == "CTC_V" && i == 0)
                    {
                        continue;
                    }

                    var row = rowsToConvert[i];
                    for(int j = 0; j < companies.Count; j++)
                    {
                        var market = companies[j];
                        CompanyGroupCTCData marketData = companyData[j];

                        if(marketData.CICs.Count == 0)
                        {
                            string cicKey = GetCTCExportCompanyKey(marketData.Company);
                            // Only cells holding a value are converted; DBNull cells are left as
                            // they are.
                            decimal? value = MiscUtils.GetCellValue<decimal>(row, cicKey);
                            if(value != null)
                            {
                                decimal rcValue = marketData.FCRCExchangeRate.AtAverageRate(value.Value);
                                row[cicKey] = rcValue;
                            }
                        }
                        else
                        {
                            foreach(var ic in marketData.CICs)
                            {
                                string cicKey = GetCTCExportCategoryKey(marketData.Company, ic);
                                decimal? value = MiscUtils.GetCellValue<decimal>(row, cicKey);
                                // The -987654321 stamp is only written in category columns, so
                                // only this branch checks for it; stamped CTC_V cells keep the
                                // exact stamp value.
                                if(value != null && !(gp.GroupCode == "CTC_V" && value.Value == new decimal(-987654321)))
                                {
                                    decimal rcValue = marketData.FCRCExchangeRate.AtAverageRate(value.Value);
                                    row[cicKey] = rcValue;
                                }
                            }
                        }
                    }
                }
            }

            #endregion result

            #region Do group total for every groups

            foreach(var gp in groups)
            {
                if(CTCLogic.CanSkipGroupForCombined(gp, isMiningCTC, multipleFCs, anyIsolated, hasIncomeSplittingCompany, companiesWithMiningIncome, true))
                {
                    continue;
                }

                // Totals are summed after the currency pass, so Total is in reporting currency.
                var rows = groupToRowList[GetCTCExportGroupKey(gp)];
                for(int i = 0; i < rows.Count; i++)
                {
                    // Row 0 of CTC_V is a rate row, so adding its cells would give a sum of
                    // percentages rather than a group figure.
                    if(gp.GroupCode == "CTC_V" && i == 0)
                    {
                        continue;
                    }
                    var row = rows[i];
                    // Rows identifying the value have their total set already
                    if(gp.GroupCode == "CTC_Assessable_Loss_Adjustment_Breakdown" && row.ItemArray[0].ToString().Contains("identify value"))
                    {
                        continue;
                    }
                    for(int j = 0; j < companies.Count; j++)
                    {
                        var market = companies[j];
                        CompanyGroupCTCData marketData = companyData[j];

                        if(marketData.CICs.Count == 0)
                        {
                            string cicKey = GetCTCExportCompanyKey(marketData.Company);

                            // Company columns are added onto Total one at a time; with a header
                            // Total of 0 and cells 300 and 200, Total becomes 500.
                            decimal valueL = MiscUtils.GetCellValueOrDefault<decimal>(row, cicKey);
                            decimal valueM2 = MiscUtils.GetCellValueOrDefault<decimal>(row, "Total");
                            // Cells stamped with -987654321 for designated-entity replacements are
                            // left out of the tax payable total, so a replaced rate or revenue
                            // never adds into the group figure.
                            if(gp.GroupCode == "CTC_V" && valueL == new decimal(-987654321))
                            {
                                continue;
                            }
                            row["Total"] = valueM2 + valueL;
                        }
                        else
                        {
                            foreach(var ic in marketData.CICs)
                            {
                                string cicKey = GetCTCExportCategoryKey(marketData.Company, ic);

                                decimal valueL = MiscUtils.GetCellValueOrDefault<decimal>(row, cicKey);
                                decimal valueM2 = MiscUtils.GetCellValueOrDefault<decimal>(row, "Total");

                                // Cells holding the stamp are left out, but other CTC_V columns in
                                // the same row are still added.
                                if(gp.GroupCode == "CTC_V" && valueL == new decimal(-987654321))
                                {
                                    continue;
                                }
                                row["Total"] = valueM2 + valueL;
                            }
                        }
                    }
                }
            }

            #endregion Do group total for every groups

            // The tuple carries, in order: group rows keyed by GroupKey, the capex-utilised row
            // (null unless isMiningCTC), the companies consumed by capex calculation, the DISBS
            // sub-row map, the DISBS parent rows, and the capex breakdown workbooks only when
            // returnCapexBreakdowns is true.
            return Tuple.Create(groupToRowList, capexUtilisedRow, companySkipDic, DISBSGroupCalcItemToCTCItemDic, DISBSRowDic, returnCapexBreakdowns ? capexBreakdownWorkbooks : null);
        }
    }
}
