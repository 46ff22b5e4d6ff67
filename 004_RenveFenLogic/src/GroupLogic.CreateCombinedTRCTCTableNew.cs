/*
 * Builds the combined current tax calculation for a set of companies as one DataTable. The table
 * has an Item column, a Sequence column, three fc total columns and, for each fc code, one column
 * per company without categories or per company income category, with rows grouped by template
 * group. When any category is refined, it first runs the combined royalty calculation to collect
 * designated-entity royalty amounts. It then fills a group row and sorted item rows for every
 * template group that is not skipped, taking values from each company's stored items. Next it
 * derives taxable income, royalty adjustments, mining capex, gold mining tax rates, loss
 * allocation and tax at tax rate in place on those rows. Finally it sums item rows into group
 * rows, converts company cells with each company's FCRC rate and adds them into the total columns,
 * in that order; companies and companyData are read as parallel lists indexed together.
 */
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
using TRYear = RenveFen.Framework.Model.Entities.TRYear;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;

namespace RenveFen.Logic
{
    public static partial class GroupLogic
    {
        /// <summary>
        /// Returns three things: the rows of every group that was not skipped, keyed by group key
        /// with the group row first; the group Q or R row picked at the end, which is null unless
        /// both exist; and the companies marked during the capex step.
        /// replaceDesignatedEntityTaxRatesAndRevenues only gates copying designated-entity gold
        /// mining rates onto matching categories.
        /// </summary>
        internal static async Task<Tuple<SortedDictionary<string, List<DataRow>>, DataRow, Dictionary<int, bool>>> CreateCombinedTRCTCTableNew(
            IRenveFenDbContext db,
            TRYear trYear,
            List<Company> companies,
            List<CompanyGroupTRCTCData> companyData,
            bool cicRateValid,
            bool multipleFCs,
            bool isMiningCTC,
            bool anyIsolated,
            int currentUserID,
            bool replaceDesignatedEntityTaxRatesAndRevenues = true
            )
        {
            // The three column families that every value loop iterates. Each company or category
            // gets one column per code. "TA" and "TR" are also read by name below as the two
            // bases, calc and new, that the section-value helpers get. "D" is never read by name
            // here.
            string[] fcIds = new string[] { "TR", "TA", "D" };
            // Keyed by category column key, which combines fc code, company and category, and
            // filled from the royalty table. It is read with the indexer in the group T
            // adjustment, so every refined category reaching that step needs an entry for each fc
            // code or the lookup throws.
            Dictionary<string, decimal> desigCompanyRoyaltyInfo = new Dictionary<string, decimal>();
            // Per category column, holds the royalty adjustment computed in the first
            // refined-royalty loop. The second loop adds that same adjustment to several rows.
            Dictionary<string, decimal> desigCompanyRoyaltyCalculation = new Dictionary<string, decimal>();

            // True when any category has IsRefined set, to either value. This one flag turns on
            // the royalty pre-calculation, the group T adjustment and the fetch of the group U
            // row. It is also passed to every group skip check.
            bool anyHasRefined = companyData.Any(cd => cd.CICs.Any(cic => cic.IsRefined.HasValue));
            // TRRTC for moz TRC calc. we must calculate TRRTC and taxable income first before calculating TRC
            if (anyHasRefined)
            {
                // One royalty data set per company, in companies order, each fetched for the tax
                // year's start and end dates; the awaits run one after another.
                List<CompanyGroupTRRTCData> royaltyCompanyData = new List<CompanyGroupTRRTCData>();
                for (int i = 0; i < companies.Count; i++)
                {
                    var co = companies[i];
                    CompanyGroupTRRTCData cd = await GetTRRTCGroupDataForCompany(db, co, trYear.StartDate, trYear.EndDate);
                    royaltyCompanyData.Add(cd);
                }

                // Template looked up by name; its ID selects the groups handed to the combined
                // royalty calculation.
                var tmpTemplate = DatabaseSelector.SelectTemplateByName(db, "Royalty Current Tax Calculation");
                var tmpTemplateGroups = DatabaseSelector.SelectTemplateGroupsByTemplate(db, tmpTemplate.TemplateID);
                var combinedTRRTC = await CreateCombinedTRRTCTable(db, trYear, royaltyCompanyData, tmpTemplateGroups, currentUserID);
                // Follows a fixed path in the combined royalty report: alternative CTRRTC, section
                // RTC_J, its child of the same code, then the child named "Royalty net expense".
                // Each step has to exist for the value reads below to work.
                var dataTableRoyalty = combinedTRRTC.Report.Alternatives["CTRRTC"].GetSection("RTC_J").GetChild("RTC_J").GetChildByName("Royalty net expense");
                // Every TRPart value. Each is mapped to an fc code, so one royalty value is stored
                // per category per code.
                var directionValues = MiscUtils.GetEnumEnumerable<TRPart>().ToList();

                // Indexes companyData with the companies counter, so the two lists must have the
                // same length and order.
                for (int i = 0; i < companies.Count; i++)
                {
                    var cd = companyData[i];
                    foreach (var dir in directionValues)
                    {
                        var fcId = GetTRPartCode(dir);
                        for (int j = 0; j < cd.CICs.Count; j++)
                        {
                            var cic = cd.CICs[j];
                            // Only categories with an income type get a royalty entry; all others
                            // are left out of desigCompanyRoyaltyInfo.
                            var incomeType = GlobalLogic.GetIncomeType(cic);
                            if (incomeType.HasValue)
                            {
                                // Column id in the royalty table, built from the enum value, the
                                // company ID and the category ID. It has to match how that table
                                // names its columns.
                                var biString = $"{dir}::{cd.Company.CompanyID}::{cic.CompanyIncomeCategoryID}";
                                var tmpColumn = dataTableRoyalty.ColumnGroups.GetColumn(biString);
                                var value = dataTableRoyalty[tmpColumn].GetValue<decimal>();
                                var key = GetCTCCategoryTotalKey(fcId, cd.Company, cic);
                                // The net expense is sign-flipped and then converted with the
                                // company's LCFC average rate. For example, a cell of 500 is
                                // stored as the converted amount of -500.
                                value = -1 * value;
                                value = cd.LCFCExchangeRate.AtAverageRate(value);
                                desigCompanyRoyaltyInfo[key] = value;
                            }
                        }
                    }
                }
            }

            // Template for this table. Its groups drive the rows, and its items supply display
            // texts for group T items with sequence up to 3.
            var groupRoyaltyTheTemplate = DatabaseSelector.SelectTemplateByName(db, "Current Tax Calculation");
            var templateGroups = DatabaseSelector.SelectTemplateGroupsByTemplate(db, groupRoyaltyTheTemplate.TemplateID);
            var groupRoyaultyTemplateItems = FetchHelper.SelectTemplateItemsByTemplate(db, groupRoyaltyTheTemplate.TemplateID);
            var groupRoyaltyCtcTable = new DataTable() { Locale = CultureInfo.InvariantCulture };

            // Prepare column for item description.
            groupRoyaltyCtcTable.Columns.Add("Item", typeof(string));
            foreach (var fcId in fcIds)
            {
                var totalColumn = GetCTCTotalKey(fcId);
                groupRoyaltyCtcTable.Columns.Add(totalColumn, typeof(decimal));
            }
            groupRoyaltyCtcTable.Columns.Add("Sequence", typeof(int));
            for (int i = 0; i < companyData.Count; i++)
            {
                CompanyGroupTRCTCData co = companyData[i];
                foreach (var fcId in fcIds)
                {
                    string coColumn = GetCTCCompanyTotalKey(fcId, co.Company);
                    groupRoyaltyCtcTable.Columns.Add(coColumn, typeof(decimal));
                }
            }

            // The table every returned row belongs to. Column order is Item, Sequence, then for
            // each fc code its total column followed by that code's company or category columns.
            // Each company or category column carries ExtendedProperties for company, category,
            // mine number and gold mining rate.
            var ctcTable = new DataTable() { Locale = CultureInfo.InvariantCulture };

            #region Prepare report schema.
            // Prepare column for item description.
            ctcTable.Columns.Add("Item", typeof(string));
            ctcTable.Columns.Add("Sequence", typeof(int));
            foreach (var fcId in fcIds)
            {
                var totalColumn = GetCTCTotalKey(fcId);
                ctcTable.Columns.Add(totalColumn, typeof(decimal));
                for (int i = 0; i < companyData.Count; i++)
                {
                    var co = companyData[i];
                    // A company without categories gets one company total column per fc code. Its
                    // category, mine number and rate properties are zero, and it has no UseRoyalty
                    // property.
                    if (co.CICs.Count == 0) // If no CICs
                    {
                        var coColumn = new DataColumn(GetCTCCompanyTotalKey(fcId, co.Company), typeof(decimal));
                        coColumn.ExtendedProperties.Add("CompanyId", co.Company.CompanyID);
                        coColumn.ExtendedProperties.Add("IncomeCategoryId", 0);
                        coColumn.ExtendedProperties.Add("MineNo", 0);
                        coColumn.ExtendedProperties.Add("GoldMiningTaxRate", 0);
                        ctcTable.Columns.Add(coColumn);
                    }
                    else
                    {
                        for (int j = 0; j < co.CICs.Count; j++)
                        {
                            var cic = co.CICs[j];
                            var basicCoColumn = new DataColumn(GetCTCCategoryTotalKey(fcId, co.Company, cic), typeof(decimal));
                            basicCoColumn.ExtendedProperties.Add("CompanyId", co.Company.CompanyID);
                            basicCoColumn.ExtendedProperties.Add("IncomeCategoryId", cic.CompanyIncomeCategoryID);
                            // MineNo is the category's mine number only when it has mining income,
                            // otherwise 0.
                            basicCoColumn.ExtendedProperties.Add("MineNo", cic.HasMiningIncome ? cic.MineNumber : 0);
                            basicCoColumn.ExtendedProperties.Add("UseRoyalty", co.Company.UseRoyalty);
                            // Takes the latest-modified rate of the category; this query runs once
                            // per fc code. With no rate, GoldMiningTaxRate is stored as zero.
                            var cicRates = DatabaseSelector.SelectCICRatesByIncomeCategory(db, cic.CompanyIncomeCategoryID).OrderByDescending(x => x.DateModified).Take(1).ToList();
                            if (cicRates.Count <= 1)
                            {
                                basicCoColumn.ExtendedProperties.Add("GoldMiningTaxRate", cicRates.FirstOrDefault()?.GoldMiningTaxRate ?? decimal.Zero);
                                ctcTable.Columns.Add(basicCoColumn);
                            }
                        }
                    }
                }
            }
            #endregion

            // True when any company has a rate with no EffectiveToDate; it only changes the title
            // of group N.
            var multipleCICsExist = companyData.Any(cd => cd.CICRates.Any(rate => rate.EffectiveToDate == null));
            // True when any category is RsaGold. It enables the group S first item, routing of
            // some profits to row W, the gold tax rate and loss allocation steps, and the S and W
            // row lookups.
            var anyMiningIncomeExists = companyData.Any(cd => cd.CICs.Any(cic => cic.MineTypeID == MineTypeEnum.RsaGold));

            // Maps each group key to its rows: index 0 is the group row and later entries are item
            // rows. It is the first result, and later steps address rows by their position in
            // these lists. Skipped groups get no key, so a direct indexer read of one throws.
            SortedDictionary<string, List<DataRow>> templateToDataRow = new SortedDictionary<string, List<DataRow>>();
            foreach (var x in templateGroups)
            {
                // Groups skipped here get no rows at all; the summation, conversion and totalling
                // passes call the same check with true as the last argument.
                if (CTCLogic.CanSkipGroupForCombined(x, isMiningCTC, multipleFCs, anyIsolated, anyHasRefined, anyMiningIncomeExists, false))
                {
                    // If the group is redundant for the combined tax report/worksheet being generated, skip it.
                    continue;
                }

                bool isMiningGroup = CTCLogic.IsMiningGroup(x.GroupCode);

                // This changes the template group object itself, so the flag stays false for any
                // later use of that same object.
                if (!cicRateValid && x.GroupCode == "CTC_K")
                {
                    // Tax rate can be different or not defined, hide any group that would include a tax type.
                    x.AllowSpecialIncome = false;
                }

                var dataRows = new List<DataRow>();
                templateToDataRow[GetCTCGroupKey(x)] = dataRows;
                // The single group row for this group; each company writes its group-level values
                // into its own columns of this row.
                var row = ctcTable.NewRow();

                var itemText = x.DisplayText;
                var groupCode = x.GroupCode;
                // Replaces the template display text for some groups, depending on the flags. For
                // example, group J reads "Taxable income" only when rates are valid and some
                // category is isolated, and group P gets an empty text.
                switch (groupCode)
                {
                    case "CTC_J":
                        if (cicRateValid && anyIsolated)
                        {
                            itemText = "Taxable income";
                        }
                        break;
                    case "CTC_K":
                        itemText = "Income tax at tax rate";
                        break;
                    case "CTC_N":
                        if (multipleCICsExist)
                        {
                            itemText = "Tax expense";
                        }
                        break;
                    case "CTC_P": // Prevent "Group Capex adjustment"
                        itemText = string.Empty;
                        break;
                    case "CTC_S":
                        if (anyMiningIncomeExists)
                        {
                            itemText = "Remaining assessable loss after allocation";
                        }
                        break;
                }

                row["Item"] = itemText;
                foreach (var fcId in fcIds)
                {
                    // Group row totals start at zero; the final totalling pass adds company cells
                    // onto them.
                    row[GetCTCTotalKey(fcId)] = 0;
                }

                // First pass over companies, filling the group row; companies[j] and
                // companyData[j] must describe the same company.
                for (int j = 0; j < companyData.Count; j++)
                {
                    var co = companies[j];
                    var cd = companyData[j];

                    // Get calculation items for group
                    CalculationGroup calculationGroup = EnumerableFilter.FilterByCode(cd.CTCCalcGroups, x.GroupCode);

                    var calculationItems = EnumerableFilter.FilterByGroup(cd.CTCCalcItems, calculationGroup.CalculationGroupID)
                            .OrderBy(ci => ci.Sequence).ToList();

                    foreach (var fcId in fcIds)
                    {
                        // Branch order matters: groups T and G are matched before the mining-group
                        // test, and V, M and the default branch only apply when the group is not a
                        // mining group.
                        if (calculationGroup.GroupCode == "CTC_T") // If Group T
                        {
                            for (int k = 0; k < cd.CICs.Count; k++)
                            {
                                var cic = cd.CICs[k];
                                string coItemColumn = GetCTCCategoryTotalKey(fcId, co, cic);
                                // Group T has values only for categories with IsRefined set. Other
                                // categories get DBNull so they show as empty rather than zero.
                                if (cic.IsRefined != null)
                                {
                                    var bvItem = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(cd.TRCTCItems, calculationGroup.CalculationGroupID, cic.CompanyIncomeCategoryID);

                                    // A null section value is written as 0 in the group row,
                                    // unlike the item rows below, which leave the cell untouched
                                    // on null.
                                    object value = GetCTCInclusionSectionValue(fcId, bvItem.NewFCCalculationValue, bvItem.FCCalculationValue, co);
                                    row[coItemColumn] = value ?? 0;
                                }
                                else
                                {
                                    row[coItemColumn] = DBNull.Value;
                                }
                            }
                        }
                        else if (calculationGroup.GroupCode == "CTC_G")
                        {
                            if (cd.CICs.Count == 0) // If no CICs
                            {
                                var totalColumn = GetCTCCompanyTotalKey(fcId, co);
                                var gi = EnumerableFilter.FilterGroupLevelTotalItem(cd.TRCTCItems, calculationGroup.CalculationGroupID);
                                object value = GetCTCInclusionSectionValue(fcId, gi.NewFCCalculationValue, gi.FCCalculationValue, co);
                                row[totalColumn] = value ?? 0;
                            }
                            else
                            {
                                for (int k = 0; k < cd.CICs.Count; k++)
                                {
                                    var cic = cd.CICs[k];
                                    string coItemColumn = GetCTCCategoryTotalKey(fcId, co, cic);
                                    // In group G, categories with mining income are left as
                                    // DBNull.
                                    if (!cic.HasMiningIncome) // Except Group "G" when mining income is present.
                                    {
                                        var gi = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(cd.TRCTCItems, calculationGroup.CalculationGroupID, cic.CompanyIncomeCategoryID);
                                        object value = GetCTCInclusionSectionValue(fcId, gi.NewFCCalculationValue, gi.FCCalculationValue, co);
                                        row[coItemColumn] = value ?? 0;
                                    }
                                    else
                                    {
                                        row[coItemColumn] = DBNull.Value;
                                    }
                                }
                            }
                        }
                        else if (isMiningGroup)
                        {
                            for (int k = 0; k < cd.CICs.Count; k++)
                            {
                                var cic = cd.CICs[k];
                                string coItemColumn = GetCTCCategoryTotalKey(fcId, co, cic);
                                // Mining groups fill only categories that have mining income and a
                                // positive mine number. For group P those cells are not written at
                                // all here, and every other category is set to DBNull.
                                if (cic.HasMiningIncome && cic.MineNumber > 0)
                                {
                                    if (calculationGroup.GroupCode != "CTC_P") // Except group "P" when gold  mining income is present
                                    {
                                        var gi = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(cd.TRCTCItems, calculationGroup.CalculationGroupID, cic.CompanyIncomeCategoryID);
                                        object value = GetCTCInclusionSectionValue(fcId, gi.NewFCCalculationValue, gi.FCCalculationValue, co);
                                        row[coItemColumn] = value ?? 0;
                                    }
                                }
                                else
                                {
                                    row[coItemColumn] = DBNull.Value;
                                }
                            }
                        }
                        else if (calculationGroup.GroupCode == "CTC_V") // If group V
                        {
                            if (cd.CICs.Count == 0) // If no CICs
                            {
                                var totalColumn = GetCTCCompanyTotalKey(fcId, co);
                                var gi = EnumerableFilter.FilterGroupLevelTotalItem(cd.TRCTCItems, calculationGroup.CalculationGroupID);
                                object value = GetCTCSectionValue(fcId, gi.NewFCCalculationValue, gi.FCCalculationValue);

                                // A zero CreatedByUserID is read as the default rate, so the
                                // company's tax period rate replaces the stored value.
                                if (gi.CreatedByUserID == 0) // If using the default rate.
                                {
                                    value = cd.CalculationTaxPeriod.TaxRate;
                                }
                                row[totalColumn] = value ?? 0;
                            }
                            else
                            {
                                for (int k = 0; k < cd.CICs.Count; k++)
                                {
                                    var cic = cd.CICs[k];
                                    string coItemColumn = GetCTCCategoryTotalKey(fcId, co, cic);
                                    var gi = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(cd.TRCTCItems, calculationGroup.CalculationGroupID, cic.CompanyIncomeCategoryID);
                                    object value = GetCTCSectionValue(fcId, gi.NewFCCalculationValue, gi.FCCalculationValue);

                                    // For non-gold categories the stored value is replaced by a
                                    // rate: the tax period rate, or the category's own rate when
                                    // its rate row has a non-zero CreatedByUserID. Gold categories
                                    // keep the section value, which the gold mining step later
                                    // overwrites.
                                    if (cic.MineTypeID != MineTypeEnum.RsaGold) // If not gold mining income
                                    {
                                        var enteredTaxRate = cd.CalculationTaxPeriod.TaxRate; // Tax rate from group.
                                        var newTaxRate = EnumerableFilter.FilterByCompanyIncomeCategory(cd.CICRates, cic.CompanyIncomeCategoryID);
                                        if (newTaxRate.CreatedByUserID != 0)
                                        {
                                            enteredTaxRate = newTaxRate.TaxRate; // Use new tax rate from form.
                                        }
                                        value = enteredTaxRate;
                                    }

                                    row[coItemColumn] = value ?? 0;
                                }
                            }
                        }
                        else if (calculationGroup.GroupCode == "CTC_M") // If Tax Payable
                        {
                            if (cd.CICs.Count == 0) // If no CICs
                            {
                                var totalColumn = GetCTCCompanyTotalKey(fcId, co);
                                var gi = EnumerableFilter.FilterGroupLevelTotalItem(cd.TRCTCItems, calculationGroup.CalculationGroupID);
                                var value = GetCTCInclusionSectionValue(fcId, gi.NewFCCalculationValue, gi.FCCalculationValue, co);
                                row[totalColumn] = value ?? 0;
                            }
                            else
                            {
                                // With categories, the company-level total item of group M is
                                // written only into the first category's column. The item pass
                                // below follows the same first-category rule.
                                var cic = cd.CICs.FirstOrDefault();
                                var totalColumn = GetCTCCategoryTotalKey(fcId, co, cic);
                                var gi = EnumerableFilter.FilterGroupLevelTotalItem(cd.TRCTCItems, calculationGroup.CalculationGroupID);
                                var value = GetCTCInclusionSectionValue(fcId, gi.NewFCCalculationValue, gi.FCCalculationValue, co);
                                row[totalColumn] = value ?? 0;
                            }
                        }
                        else // Not Mining item.
                        {
                            if (cd.CICs.Count == 0) // If no CICs
                            {
                                var totalColumn = GetCTCCompanyTotalKey(fcId, co);

                                // This item is not an income category specific item. It is safe to apply total value parameters
                                var gi = EnumerableFilter.FilterGroupLevelTotalItem(cd.TRCTCItems, calculationGroup.CalculationGroupID);
                                var value = GetCTCInclusionSectionValue(fcId, gi.NewFCCalculationValue, gi.FCCalculationValue, co);
                                row[totalColumn] = value ?? 0;
                            }
                            else
                            {
                                for (int k = 0; k < cd.CICs.Count; k++)
                                {
                                    var cic = cd.CICs[k];
                                    string coItemColumn = GetCTCCategoryTotalKey(fcId, co, cic);
                                    var gi = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(cd.TRCTCItems, calculationGroup.CalculationGroupID, cic.CompanyIncomeCategoryID);

                                    // By default use new values. If DB value is null (Exempt income or user chose not to override calc), use calculation values (system generated).
                                    var calcValue = gi.FCCalculationValue;
                                    var newValue = gi.NewFCCalculationValue;

                                    // Special case for group I, use old B column.
                                    if (calculationGroup.GroupCode == "CTC_I")
                                    {
                                        calcValue = gi.CalculationValue;
                                        newValue = gi.NewCalculationValue;
                                    }

                                    var value = GetCTCInclusionSectionValue(fcId, newValue, calcValue, co);
                                    row[coItemColumn] = value ?? 0;
                                }
                            }
                        }
                    }
                }
                // Added before any item row, so the group row is always at index 0 of its group's
                // list.
                dataRows.Add(row);

                // Group row by sequence and processing group by group.
                var groupForSequence = new SortedDictionary<string, DataRow>();
                // Second pass over companies, adding item rows. Rows are looked up by itemKey in
                // groupForSequence, so companies that produce the same key write into one shared
                // row, each in its own columns.
                for (int j = 0; j < companies.Count; j++)
                {
                    var co = companies[j];
                    var cd = companyData[j];

                    // Get calculation items for group
                    CalculationGroup calculationGroup = EnumerableFilter.FilterByCode(cd.CTCCalcGroups, x.GroupCode);

                    var calculationItems = EnumerableFilter.FilterByGroup(cd.CTCCalcItems, calculationGroup.CalculationGroupID)
                            .OrderBy(ci => ci.Sequence).ToList();

                    // Template items of this group, ordered by sequence; they give the group T
                    // texts for sequences 1 to 3.
                    var templateItems = EnumerableFilter.FilterByGroup(groupRoyaultyTemplateItems, x.TemplateGroupID)
                        .OrderBy(ci => ci.Sequence).ToList();

                    // A company with no calculation items in this group adds no item rows for it.
                    if (calculationItems.Count != 0)
                    {
                        // This index becomes part of the group T keys. Sequence 2 also adds a
                        // "Group royalty adjustment" row with key GetCTCRoyaltyAdjustmentKey(1), and items after
                        // 2 switch to index 2. Together these fix the row positions read later as
                        // groupTRows[2] and [3].
                        var groupCodeIndex = 0;
                        foreach (var i in calculationItems)
                        {
                            // Without gold mining income the first item of group S is not reported.
                            if (!anyMiningIncomeExists && calculationGroup.GroupCode == "CTC_S" && i.Sequence == 1)
                            {
                                continue;
                            }

                            // By default the key is the item's display text, so equal texts from
                            // different companies share a row. Groups T, P and V build keys with
                            // GetCTCItemKey and the sequence instead.
                            var itemKey = i.DisplayText;
                            groupCode = calculationGroup.GroupCode;
                            switch (groupCode)
                            {
                                case "CTC_T":
                                    if (i.Sequence == 2)
                                    {
                                        itemKey = GetCTCRoyaltyAdjustmentKey(1);
                                        AddCTCRowIfMissing(groupForSequence, itemKey, "Group royalty adjustment", 0, ctcTable);
                                    }
                                    // Worked through: sequences 1 and 2 use index 0, and sequence
                                    // 3 and later use index 2. Only sequences above 3 take their
                                    // text from the calculation item; lower ones take it from the
                                    // template item with the same sequence.
                                    if (i.Sequence > 2)
                                    {
                                        groupCodeIndex = 2;
                                    }
                                    if (i.Sequence > 3)
                                    {
                                        itemKey = GetCTCItemKey(groupCodeIndex, i.Sequence, i.DisplayText);
                                        break;
                                    }
                                    var ti = EnumerableFilter.FilterBySequence(templateItems, i.Sequence);
                                    itemKey = GetCTCItemKey(groupCodeIndex, i.Sequence, ti.DisplayText);
                                    break;
                                case "CTC_P":
                                case "CTC_V":
                                    itemKey = GetCTCItemKey(0, i.Sequence, i.DisplayText);
                                    break;
                            }
                            if (calculationGroup.GroupCode == "CTC_T")
                            {
                                if (i.Sequence > 3)
                                {
                                    AddCTCRowIfMissing(groupForSequence, itemKey, i.DisplayText, i.Sequence, ctcTable);
                                }
                                else
                                {
                                    var ti = EnumerableFilter.FilterBySequence(templateItems, i.Sequence);
                                    AddCTCRowIfMissing(groupForSequence, itemKey, ti.DisplayText, i.Sequence, ctcTable);
                                }
                            }
                            else
                            {
                                AddCTCRowIfMissing(groupForSequence, itemKey, i.DisplayText, i.Sequence, ctcTable);
                            }
                            // AddCTCRowIfMissing is expected to have added a row under itemKey.
                            // Otherwise this indexer throws.
                            var srow = groupForSequence[itemKey];
                            // For a designated entity, "identify value" items of the assessable
                            // loss breakdown group bypass the company columns: only the TRTotal
                            // cell is written. The totalling pass later skips these rows, so this
                            // value is not added to.
                            if (cd.IsDesignatedEntity && calculationGroup.GroupCode == "CTC_Assessable_Loss_Adjustment_Breakdown" && itemKey.Contains("identify value"))
                            {
                                var gi = EnumerableFilter.FilterItemLevelTotalItem(cd.TRCTCItems, calculationGroup.CalculationGroupID, i.CalculationItemID);
                                srow["TRTotal"] = gi.NewFCCalculationValue;
                                continue;
                            }
                            foreach (var fcId in fcIds)
                            {
                                // Companies without categories only get item values outside groups
                                // T and V and the mining groups. The continue moves to the next fc
                                // code, because there are no categories to loop over.
                                if (cd.CICs.Count == 0) // Skip processing for CIC null.
                                {
                                    if (calculationGroup.GroupCode != "CTC_T" && isMiningGroup == false && calculationGroup.GroupCode != "CTC_V")
                                    {
                                        var coItemColumn = GetCTCCompanyTotalKey(fcId, co);
                                        var gi = EnumerableFilter.FilterItemLevelTotalItem(cd.TRCTCItems, calculationGroup.CalculationGroupID, i.CalculationItemID);
                                        object value = GetCTCInclusionSectionValue(fcId, gi.NewFCCalculationValue, gi.FCCalculationValue, co);

                                        // A null section value leaves the item cell as it was
                                        // instead of writing zero.
                                        if (value != null)
                                        {
                                            srow[coItemColumn] = value;
                                        }
                                    }
                                    continue;
                                }
                                for (int k = 0; k < cd.CICs.Count; k++)
                                {
                                    var cic = cd.CICs[k];

                                    string coItemColumn = GetCTCCategoryTotalKey(fcId, co, cic);
                                    if (calculationGroup.GroupCode == "CTC_T") // If Group T
                                    {
                                        if (cic.IsRefined != null)
                                        {
                                            var gi = EnumerableFilter.FilterDetailItem(cd.TRCTCItems, calculationGroup.CalculationGroupID, i.CalculationItemID, cic.CompanyIncomeCategoryID);
                                            object value = GetCTCInclusionSectionValue(fcId, gi.NewFCCalculationValue, gi.FCCalculationValue, co);

                                            if (value != null)
                                            {
                                                srow[coItemColumn] = value;
                                            }
                                        }
                                        else
                                        {
                                            srow[coItemColumn] = DBNull.Value;
                                        }
                                    }
                                    else if (isMiningGroup)
                                    {
                                        if (cic.HasMiningIncome && cic.MineNumber > 0)
                                        {
                                            var gi = EnumerableFilter.FilterDetailItem(cd.TRCTCItems, calculationGroup.CalculationGroupID, i.CalculationItemID, cic.CompanyIncomeCategoryID);
                                            object value = GetCTCInclusionSectionValue(fcId, gi.NewFCCalculationValue, gi.FCCalculationValue, co);

                                            if (value != null)
                                            {
                                                srow[coItemColumn] = value;
                                            }
                                        }
                                        else
                                        {
                                            srow[coItemColumn] = DBNull.Value;
                                        }
                                    }
                                    else if (calculationGroup.GroupCode == "CTC_V")
                                    {
                                        if (cic.MineTypeID == MineTypeEnum.RsaGold)
                                        {
                                            var gi = EnumerableFilter.FilterDetailItem(cd.TRCTCItems, calculationGroup.CalculationGroupID, i.CalculationItemID, cic.CompanyIncomeCategoryID);
                                            // For gold categories in group V, sequence 2 uses
                                            // GetCTCSectionValue without the company, and other
                                            // sequences use the inclusion variant. Non-gold
                                            // categories are set to DBNull.
                                            if (i.Sequence == 2) // If sequence 2, this is the entered rate info.
                                            {
                                                object value = GetCTCSectionValue(fcId, gi.NewFCCalculationValue, gi.FCCalculationValue);
                                                if (value != null)
                                                {
                                                    srow[coItemColumn] = value;
                                                }
                                            }
                                            else
                                            {
                                                object value = GetCTCInclusionSectionValue(fcId, gi.NewFCCalculationValue, gi.FCCalculationValue, co);
                                                if (value != null)
                                                {
                                                    srow[coItemColumn] = value;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            srow[coItemColumn] = DBNull.Value;
                                        }
                                    }
                                    else if (calculationGroup.GroupCode == "CTC_M")
                                    {
                                        // Same first-category rule as the group row: group M item
                                        // values go only into the first category's column, and the
                                        // rest become DBNull.
                                        if (k == 0) // Only process as total value
                                        {
                                            var gi = EnumerableFilter.FilterItemLevelTotalItem(cd.TRCTCItems, calculationGroup.CalculationGroupID, i.CalculationItemID);
                                            object value = GetCTCInclusionSectionValue(fcId, gi.NewFCCalculationValue, gi.FCCalculationValue, co);

                                            if (value != null)
                                            {
                                                srow[coItemColumn] = value;
                                            }
                                        }
                                        else
                                        {
                                            srow[coItemColumn] = DBNull.Value;
                                        }
                                    }
                                    else
                                    {
                                        var gi = EnumerableFilter.FilterDetailItem(cd.TRCTCItems, calculationGroup.CalculationGroupID, i.CalculationItemID, cic.CompanyIncomeCategoryID);

                                        // By default use new values. If DB value is null, prior to calc use calculation values (system generated).
                                        var calcValue = gi.FCCalculationValue;
                                        var newValue = gi.NewFCCalculationValue;

                                        // Special case for group I, use old B column.
                                        if (calculationGroup.GroupCode == "CTC_I")
                                        {
                                            calcValue = gi.CalculationValue;
                                            newValue = gi.NewCalculationValue;
                                        }

                                        object value = GetCTCInclusionSectionValue(fcId, newValue, calcValue, co);

                                        if (value != null)
                                        {
                                            srow[coItemColumn] = value;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Item rows follow the group row in the sorted order of their keys, not in
                // insertion order. The positional reads later (group T [2] and [3], group V [1]
                // and [2], group S [1], Q and R [1]) therefore depend on how these keys sort.
                dataRows.AddRange(groupForSequence.Values);
            }

            // Process calculations
            var groupW = EnumerableFilter.FilterByCode(templateGroups, "CTC_W");
            // Group rows are read at position 0. Groups J, V, F, G, H and I, plus the reallocated
            // loss, group capex adjustment and recognised loss groups, are read with the indexer
            // and so must not have been skipped above. O and W are read with TryGetValue and may
            // be null.
            var groupJ = EnumerableFilter.FilterByCode(templateGroups, "CTC_J");
            DataRow taxableIncomeRow = templateToDataRow[GetCTCGroupKey(groupJ)][0];
            var sGroup = EnumerableFilter.FilterByCode(templateGroups, "CTC_S");
            DataRow sRow = null;
            // sRow stays null unless some category is isolated or gold income exists. Each later
            // read of sRow is guarded by anyIsolated or anyMiningIncomeExists.
            if (anyIsolated || anyMiningIncomeExists)
            {
                sRow = templateToDataRow[GetCTCGroupKey(sGroup)][0];
            }
            var groupV = EnumerableFilter.FilterByCode(templateGroups, "CTC_V");
            DataRow groupVRow = templateToDataRow[GetCTCGroupKey(groupV)][0];
            var groupQ = EnumerableFilter.FilterByCode(templateGroups, "CTC_Q");
            DataRow groupQRow = null;
            if (isMiningCTC)
            {
                groupQRow = templateToDataRow[GetCTCGroupKey(groupQ)][0];
            }
            var groupR = EnumerableFilter.FilterByCode(templateGroups, "CTC_R");
            DataRow groupRRow = null;
            if (isMiningCTC)
            {
                groupRRow = templateToDataRow[GetCTCGroupKey(groupR)][0];
            }
            var capexAdjGroup = EnumerableFilter.FilterByCode(templateGroups, "CTC_F");
            DataRow capexAdjRow = templateToDataRow[GetCTCGroupKey(capexAdjGroup)][0];
            var gGroup = EnumerableFilter.FilterByCode(templateGroups, "CTC_G");
            DataRow totalBeforeTaxLossRow = templateToDataRow[GetCTCGroupKey(gGroup)][0];
            var hGroup = EnumerableFilter.FilterByCode(templateGroups, "CTC_H");
            DataRow totalTaxLossRow = templateToDataRow[GetCTCGroupKey(hGroup)][0];
            var iGroup = EnumerableFilter.FilterByCode(templateGroups, "CTC_I");
            DataRow taxableIncomeAfterTaxLossRow = templateToDataRow[GetCTCGroupKey(iGroup)][0];
            var oGroup = EnumerableFilter.FilterByCode(templateGroups, "CTC_O");
            DataRow etaRow = templateToDataRow.TryGetValue(GetCTCGroupKey(oGroup), out var etaRows) ? etaRows[0] : null;
            var assessableLossReallocatedGroup = EnumerableFilter.FilterByCode(templateGroups, "CTC_AssessableLossReallocated");
            DataRow assessableLossReallocatedRow = templateToDataRow[GetCTCGroupKey(assessableLossReallocatedGroup)][0];
            var gcaGroup = EnumerableFilter.FilterByCode(templateGroups, "CTC_GroupCapexAdjustment");
            DataRow groupCapexAdjustmentRow = templateToDataRow[GetCTCGroupKey(gcaGroup)][0];
            var arrGroup = EnumerableFilter.FilterByCode(templateGroups, "CTC_AssessableLossRecognised");
            DataRow assessableLossRecognisedRow = templateToDataRow[GetCTCGroupKey(arrGroup)][0];

            // Capital loss group
            DataRow clRow = templateToDataRow.TryGetValue(GetCTCGroupKey(groupW), out List<DataRow> clRows) ? clRows[0] : null;

            // Derives taxable income per company column as F + G + H + I + O. For example, F 100,
            // G 5000, H -1200, I 0 and no O give 3900; when the result goes to row J, the
            // reallocated loss, group capex adjustment and recognised loss are added too. These
            // reads use first-pass group row values, since item-row summation runs later.
            foreach (var fcId in fcIds)
            {
                for (int i = 0; i < companies.Count; i++)
                {
                    var co = companies[i];
                    CompanyGroupTRCTCData tb = companyData[i];
                    if (tb.CICs.Count == 0)
                    {
                        var totalColumn = GetCTCCompanyTotalKey(fcId, co);

                        decimal fValue = capexAdjRow.GetCellValueOrDefault<decimal>(totalColumn);
                        decimal bValue = totalBeforeTaxLossRow.GetCellValueOrDefault<decimal>(totalColumn);
                        decimal hValue = totalTaxLossRow.GetCellValueOrDefault<decimal>(totalColumn);
                        decimal iValue = taxableIncomeAfterTaxLossRow.GetCellValueOrDefault<decimal>(totalColumn);
                        decimal eta = etaRow == null ? 0 : etaRow.GetCellValueOrDefault<decimal>(totalColumn);
                        var assessableLossReallocatedValue = assessableLossReallocatedRow.GetCellValueOrDefault<decimal>(totalColumn);
                        var groupCapexAdjustmentValue = groupCapexAdjustmentRow.GetCellValueOrDefault<decimal>(totalColumn);
                        var assessableLossRecognisedValue = assessableLossRecognisedRow.GetCellValueOrDefault<decimal>(totalColumn);

                        // When CalcCreatedAfter142 is false and any gold income exists, the sum
                        // goes to the capital loss row W instead of J. clRow must then be
                        // non-null.
                        var calcAfter142 = tb.CalcCreatedAfter142;
                        if (!calcAfter142 && anyMiningIncomeExists)
                        {
                            clRow[totalColumn] = fValue + bValue + hValue + iValue + eta;
                        }
                        else
                        {
                            taxableIncomeRow[totalColumn] = fValue + bValue + hValue + iValue + eta
                            + assessableLossReallocatedValue + groupCapexAdjustmentValue + assessableLossRecognisedValue;
                        }

                    }
                    else
                    {
                        for (int j = 0; j < tb.CICs.Count; j++)
                        {
                            var cic = tb.CICs[j];
                            string companyColumn = GetCTCCategoryTotalKey(fcId, co, cic);

                            decimal fValue = capexAdjRow.GetCellValueOrDefault<decimal>(companyColumn);
                            decimal bValue = totalBeforeTaxLossRow.GetCellValueOrDefault<decimal>(companyColumn);
                            decimal hValue = totalTaxLossRow.GetCellValueOrDefault<decimal>(companyColumn);
                            decimal iValue = taxableIncomeAfterTaxLossRow.GetCellValueOrDefault<decimal>(companyColumn);
                            decimal eta = etaRow == null ? 0 : etaRow.GetCellValueOrDefault<decimal>(companyColumn);
                            var assessableLossReallocatedValue = assessableLossReallocatedRow.GetCellValueOrDefault<decimal>(companyColumn);
                            var groupCapexAdjustmentValue = groupCapexAdjustmentRow.GetCellValueOrDefault<decimal>(companyColumn);
                            var assessableLossRecognisedValue = assessableLossRecognisedRow.GetCellValueOrDefault<decimal>(companyColumn);

                            // With categories, a division company with an isolated category is
                            // also routed to row W.
                            if ((!tb.CalcCreatedAfter142 && anyMiningIncomeExists) || (tb.Company.IsCompanyDivision(trYear) && tb.CICs.Any(x => x.IsIsolated)))
                            {
                                clRow[companyColumn] = fValue + bValue + hValue + iValue + eta;
                            }
                            else
                            {
                                taxableIncomeRow[companyColumn] = fValue + bValue + hValue + iValue + eta
                            + assessableLossReallocatedValue + groupCapexAdjustmentValue + assessableLossRecognisedValue;
                            }
                        }
                    }
                }
            }

            // Royalty adjustment for designated entities, applied only to companies with a refined
            // category and CalcCreatedAfter142 false.
            if (anyHasRefined)
            {
                // Group T rows holding the designated entity royalty reduction and the included royalty.
                var groupT = EnumerableFilter.FilterByCode(templateGroups, "CTC_T");
                var groupTRows = templateToDataRow[GetCTCGroupKey(groupT)];
                var groupTRowAfterReducation = groupTRows[2];
                var groupTRowIncludedEntityRoyalty = groupTRows[3];
                foreach (var fcId in fcIds)
                {
                    for (int i = 0; i < companies.Count; i++)
                    {
                        var co = companies[i];
                        CompanyGroupTRCTCData cd = companyData[i];
                        if (cd.CICs.Any(ic => ic.IsRefined.HasValue) && !cd.CalcCreatedAfter142)
                        {
                            for (int j = 0; j < cd.CICs.Count; j++)
                            {
                                var incomeCategory = cd.CICs[j];
                                if (incomeCategory.IsRefined != null)
                                {
                                    string coColumn = GetCTCCategoryTotalKey(fcId, co, incomeCategory);
                                    // Example: a stored royalty of 1000 with InclusionPercentage
                                    // 60 gives 600; a reduction cell of 450 makes the adjustment
                                    // 150; an included cell of 200 becomes 350. Had the included
                                    // cell been -150, the sum would round to 0 and the cell would
                                    // be cleared to DBNull.
                                    decimal includedDesignatedEntityRoyalty = desigCompanyRoyaltyInfo[coColumn] * (cd.Company.InclusionPercentage / 100m);
                                    decimal reductionValue = groupTRowAfterReducation.GetCellValueOrDefault<decimal>(coColumn);
                                    decimal royaltyAdjustment = includedDesignatedEntityRoyalty - reductionValue;
                                    desigCompanyRoyaltyCalculation[coColumn] = royaltyAdjustment;

                                    decimal includedValue = groupTRowIncludedEntityRoyalty.GetCellValueOrDefault<decimal>(coColumn);
                                    if (Math.Round(includedValue + royaltyAdjustment, 2) == 0m)
                                    {
                                        groupTRowIncludedEntityRoyalty[coColumn] = DBNull.Value;
                                    }
                                    else
                                    {
                                        groupTRowIncludedEntityRoyalty[coColumn] = includedValue + royaltyAdjustment;
                                    }
                                }
                            }
                        }
                    }
                }

                var groupU = EnumerableFilter.FilterByCode(templateGroups, "CTC_U");
                var groupURow = templateToDataRow[GetCTCGroupKey(groupU)][0];
                // Re-reads W with the indexer, so when gold income exists group W must have rows
                // or this throws.
                if (anyMiningIncomeExists)
                {
                    clRow = templateToDataRow[GetCTCGroupKey(groupW)][0];
                }

                // Add the royalty adjustment to the affected rows.
                foreach (var fcId in fcIds)
                {
                    for (int i = 0; i < companies.Count; i++)
                    {
                        var co = companies[i];
                        CompanyGroupTRCTCData cd = companyData[i];
                        if (cd.CICs.Any(ic => ic.IsRefined.HasValue) && !cd.CalcCreatedAfter142)
                        {
                            for (int j = 0; j < cd.CICs.Count; j++)
                            {
                                var incomeCategory = cd.CICs[j];
                                if (incomeCategory.IsRefined != null)
                                {
                                    string coColumn = GetCTCCategoryTotalKey(fcId, co, incomeCategory);
                                    var currValue = groupURow.GetCellValueOrDefault<decimal>(coColumn);
                                    // The adjustment is added onto the current cell of rows U, F,
                                    // J and, with gold income, W. It is applied once per category
                                    // and fc code here, and nothing later recomputes these rows
                                    // from the royalty data.
                                    groupURow[coColumn] = currValue + desigCompanyRoyaltyCalculation[coColumn];
                                    currValue = capexAdjRow.GetCellValueOrDefault<decimal>(coColumn);
                                    capexAdjRow[coColumn] = currValue + desigCompanyRoyaltyCalculation[coColumn];
                                    currValue = taxableIncomeRow.GetCellValueOrDefault<decimal>(coColumn);
                                    taxableIncomeRow[coColumn] = currValue + desigCompanyRoyaltyCalculation[coColumn];
                                    if (anyMiningIncomeExists)
                                    {
                                        currValue = clRow.GetCellValueOrDefault<decimal>(coColumn);
                                        clRow[coColumn] = currValue + desigCompanyRoyaltyCalculation[coColumn];
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Only filled in the mining branch, where each company in companyData is marked true
            // by one of the two capex loops. The result is therefore empty when isMiningCTC is
            // false and covers all companies otherwise.
            var changedCompanies = new Dictionary<int, bool>();
            if (isMiningCTC)
            {
                // Each call builds a fresh object; two are made per company so the calc values and
                // the new values are computed separately.
                CalculationLogic.CapexCalcData CreateCapexCalcData(CompanyGroupTRCTCData data)
                {
                    return new CalculationLogic.CapexCalcData() { Company = data.Company, CalculationID = data.TRYear.TRYearID, IncomeCategories = data.CICs };
                }

                TRCTCItem GetIncomeCategoryItem(CompanyGroupTRCTCData data, string itemGroupCode, CompanyIncomeCategory incomeCategory)
                {
                    var calculationGroup = EnumerableFilter.FilterByCode(data.CTCCalcGroups, itemGroupCode);
                    return EnumerableFilter.FilterGroupLevelIncomeCategoryItem(data.TRCTCItems, calculationGroup.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID);
                }

                // Fills one company's FC mining income and FC available capex per category, both
                // scaled by the inclusion percentage; the non-FC fields are set to zero. Example:
                // InclusionPercentage 75 and summed income 1000 give FCMiningIncome 750. With
                // RoyaltyAvailable, the sums start from the royalty row's TA (calc) and TR (new)
                // cells over four income groups; otherwise six groups start from zero.
                void FillCapexCalcData(CompanyGroupTRCTCData data, CalculationLogic.CapexCalcData calcData, CalculationLogic.CapexCalcData calcDataNew, DataRow royaltyRow)
                {
                    var inclusion = data.Company.InclusionPercentage / 100m;
                    foreach (var incomeCategory in calcData.IncomeCategories)
                    {
                        var incomeCategoryID = incomeCategory.CompanyIncomeCategoryID;
                        decimal miningIncome = decimal.Zero;
                        decimal miningIncomeNew = decimal.Zero;
                        string[] incomeGroupCodes;
                        if (data.RoyaltyAvailable)
                        {
                            miningIncome = royaltyRow.GetCellValueOrDefault<decimal>(GetCTCCategoryTotalKey("TA", data.Company, incomeCategory));
                            miningIncomeNew = royaltyRow.GetCellValueOrDefault<decimal>(GetCTCCategoryTotalKey("TR", data.Company, incomeCategory));
                            incomeGroupCodes = new[] { "CTC_B", "CTC_C", "CTC_H", "CTC_I" };
                        }
                        else
                        {
                            incomeGroupCodes = new[] { "CTC_A", "CTC_B", "CTC_D", "CTC_E", "CTC_H", "CTC_I" };
                        }

                        foreach (var incomeGroupCode in incomeGroupCodes)
                        {
                            var item = GetIncomeCategoryItem(data, incomeGroupCode, incomeCategory);
                            miningIncome += item.FCCalculationValue.GetValueOrDefault();
                            miningIncomeNew += item.NewFCCalculationValue;
                        }

                        calcData.MiningIncome[incomeCategoryID] = decimal.Zero;
                        calcData.FCMiningIncome[incomeCategoryID] = miningIncome * inclusion;
                        calcDataNew.MiningIncome[incomeCategoryID] = decimal.Zero;
                        calcDataNew.FCMiningIncome[incomeCategoryID] = miningIncomeNew * inclusion;

                        var capexItem = GetIncomeCategoryItem(data, "CTC_P", incomeCategory);
                        calcData.AvailableCapex[incomeCategoryID] = decimal.Zero;
                        calcData.FCAvailableCapex[incomeCategoryID] = capexItem.FCCalculationValue.GetValueOrDefault() * inclusion;
                        calcDataNew.AvailableCapex[incomeCategoryID] = decimal.Zero;
                        calcDataNew.FCAvailableCapex[incomeCategoryID] = capexItem.NewFCCalculationValue * inclusion;
                    }
                }

                var capexData = new CalculationLogic.CapexData();
                var capexDataNew = new CalculationLogic.CapexData();
                // Union of every company's groups. Aggregate without a seed throws when
                // companyData is empty.
                var allGroups = companyData.Select(cd => cd.Groups).Aggregate((curr, next) => next.Union(curr).ToList());
                // Tax-payer groups are the candidates. Those whose division check reports no
                // mismatch or not a division are removed, leaving groups with any other check
                // result.
                var divisionGroupIDs = allGroups.Where(dg => dg.IsTaxPayer).Select(dg => dg.GroupID).Distinct().ToList();

                var regularGroupIDs = new List<int>();
                foreach (var groupID in divisionGroupIDs)
                {
                    var mismatchType = await CalculationLogic.CheckDivisionMismatch(db, groupID, trYear, currentUserID);
                    if (mismatchType == DivisionMismatchType.NoMismatch || mismatchType == DivisionMismatchType.NotDivision)
                    {
                        regularGroupIDs.Add(groupID);
                    }
                }
                divisionGroupIDs.RemoveAll(id => regularGroupIDs.Contains(id));

                // Only keep groups whose companies are all part of this calculation.
                var allCompanyIDs = companies.Select(company => company.CompanyID).ToList();
                var groupIDsToRemove = new List<int>();
                // A group is dropped when any company the user can access through it is not part
                // of this calculation.
                foreach (var groupID in divisionGroupIDs)
                {
                    var accessibleCompanies = await FetchHelper.SelectCompaniesAccessibleByGroupAndUser(db, groupID, currentUserID);
                    if (!accessibleCompanies.Select(dgc => dgc.CompanyID).Distinct().All(id => allCompanyIDs.Contains(id)))
                    {
                        groupIDsToRemove.Add(groupID);
                    }
                }
                divisionGroupIDs.RemoveAll(id => groupIDsToRemove.Contains(id));

                var processedCompanies = new List<Company>();
                var groupU = EnumerableFilter.FilterByCode(templateGroups, "CTC_U");
                DataRow groupURow = null;
                // groupURow is only fetched when some category is refined; otherwise null is
                // passed on to FillCapexCalcData.
                if (anyHasRefined)
                {
                    groupURow = templateToDataRow[GetCTCGroupKey(groupU)][0];
                }

                // Capex is calculated together for the companies of a division group.
                foreach (var divisionGroupID in divisionGroupIDs)
                {
                    // 180 is passed to CalculateCapex only when every company added to this group
                    // has CalcCreatedAfter180; otherwise null is passed.
                    bool allCreatedAfter180 = true;
                    var groupCapexCalcData = new List<CalculationLogic.CapexCalcData>();
                    var groupCapexCalcDataNew = new List<CalculationLogic.CapexCalcData>();
                    foreach (var groupData in companyData)
                    {
                        // processedCompanies makes each company join only the first division group
                        // it is found in. If every member was already taken, CalculateCapex still
                        // runs on empty lists.
                        if (groupData.Groups.Any(dg => dg.GroupID == divisionGroupID) && !processedCompanies.Contains(groupData.Company))
                        {
                            processedCompanies.Add(groupData.Company);
                            changedCompanies[groupData.Company.CompanyID] = true;
                            allCreatedAfter180 &= groupData.CalcCreatedAfter180;
                            var calcData = CreateCapexCalcData(groupData);
                            var calcDataNew = CreateCapexCalcData(groupData);
                            FillCapexCalcData(groupData, calcData, calcDataNew, groupURow);
                            groupCapexCalcData.Add(calcData);
                            groupCapexCalcDataNew.Add(calcDataNew);
                        }
                    }

                    // Both results are accumulated into capexData and capexDataNew, which are read
                    // later by company name and category key.
                    var capex = CalculationLogic.CalculateCapex(groupCapexCalcData, allCreatedAfter180 ? 180 : (int?)null);
                    capexData.AddData(capex);
                    var capexNew = CalculationLogic.CalculateCapex(groupCapexCalcDataNew, allCreatedAfter180 ? 180 : (int?)null);
                    capexDataNew.AddData(capexNew);
                }

                // Remaining companies are calculated on their own.
                foreach (var groupData in companyData)
                {
                    if (!processedCompanies.Contains(groupData.Company))
                    {
                        changedCompanies[groupData.Company.CompanyID] = true;
                        var calcData = CreateCapexCalcData(groupData);
                        var calcDataNew = CreateCapexCalcData(groupData);
                        FillCapexCalcData(groupData, calcData, calcDataNew, groupURow);

                        // Single-company lists; the 180 argument follows the company's own flag.
                        var capex = CalculationLogic.CalculateCapex(new List<CalculationLogic.CapexCalcData> { calcData }, groupData.CalcCreatedAfter180 ? 180 : (int?)null);
                        capexData.AddData(capex);
                        var capexNew = CalculationLogic.CalculateCapex(new List<CalculationLogic.CapexCalcData> { calcDataNew }, groupData.CalcCreatedAfter180 ? 180 : (int?)null);
                        capexDataNew.AddData(capexNew);
                    }
                }

                // Group P rows are replaced by the merged list. Its last two entries are then
                // taken as capex utilised and closing capex, so the merge has to leave those rows
                // last.
                var groupP = EnumerableFilter.FilterByCode(templateGroups, "CTC_P");
                var capexRows = templateToDataRow[GetCTCGroupKey(groupP)];
                capexRows = MergeCTCSequenceRows(capexRows, "Opening capex", 1);
                capexRows = MergeCTCSequenceRows(capexRows, "Additions", 2);
                capexRows = MergeCTCSequenceRows(capexRows, "Other adjustments", 3);
                capexRows = MergeCTCSequenceRows(capexRows, "Proceeds on capex disposals", 4);
                capexRows = MergeCTCSequenceRows(capexRows, "Available capex", 5);
                capexRows = MergeCTCSequenceRows(capexRows, "Capex utilised", 6);
                capexRows = MergeCTCSequenceRows(capexRows, "Closing capex", 7);
                templateToDataRow[GetCTCGroupKey(groupP)] = capexRows;
                int capexRowCount = capexRows.Count;
                var capexUtilisedRow = templateToDataRow[GetCTCGroupKey(groupP)][capexRowCount - 2];
                var closingCapexRow = templateToDataRow[GetCTCGroupKey(groupP)][capexRowCount - 1];
                // Index 1 of groups Q and R is the first item row after the group row; both groups
                // were fetched above because isMiningCTC is true here.
                var groupQItemRow = templateToDataRow[GetCTCGroupKey(groupQ)][1];
                var groupRItemRow = templateToDataRow[GetCTCGroupKey(groupR)][1];

                foreach (var fcId in fcIds)
                {
                    for (int i = 0; i < companies.Count; i++)
                    {
                        var co = companies[i];
                        CompanyGroupTRCTCData cd = companyData[i];
                        // Only categories that are not NonMining are written. A company with only
                        // NonMining categories, or with none, is skipped, because All is true on
                        // an empty list.
                        if (!cd.CICs.All(ic => ic.MineTypeID == MineTypeEnum.NonMining))
                        {
                            for (int j = 0; j < cd.CICs.Count; j++)
                            {
                                var cic = cd.CICs[j];
                                if (cic.MineTypeID != MineTypeEnum.NonMining)
                                {
                                    var coColumn = GetCTCCategoryTotalKey(fcId, co, cic);
                                    // Capex results are keyed by company name and category
                                    // description joined with a newline. Two companies sharing a
                                    // name and description share one key, and a missing key
                                    // throws.
                                    var capexKey = co.CompanyName + "\n" + cic.CategoryDescription;
                                    capexUtilisedRow[coColumn] = GetCTCInclusionSectionValue(fcId, capexDataNew.FCCapexUtilised[capexKey], capexData.FCCapexUtilised[capexKey], co);
                                    closingCapexRow[coColumn] = GetCTCInclusionSectionValue(fcId, capexDataNew.FCClosingCapex[capexKey], capexData.FCClosingCapex[capexKey], co);
                                    groupQRow[coColumn] = GetCTCInclusionSectionValue(fcId, capexDataNew.FCSection367EGroupValue[capexKey], capexData.FCSection367EGroupValue[capexKey], co);
                                    groupQItemRow[coColumn] = GetCTCInclusionSectionValue(fcId, capexDataNew.FCSection367EItemValue[capexKey], capexData.FCSection367EItemValue[capexKey], co);
                                    groupRRow[coColumn] = GetCTCInclusionSectionValue(fcId, capexDataNew.FCSection367FGroupValue[capexKey], capexData.FCSection367FGroupValue[capexKey], co);
                                    groupRItemRow[coColumn] = GetCTCInclusionSectionValue(fcId, capexDataNew.FCSection367FItemValue[capexKey], capexData.FCSection367FItemValue[capexKey], co);
                                }
                            }
                        }
                    }
                }
            }

            if (anyMiningIncomeExists)
            {
                // Gold mining tax rates.
                var revenueRow = templateToDataRow[GetCTCGroupKey(groupV)][1];
                var ratioRow = templateToDataRow[GetCTCGroupKey(groupV)][2];
                var goldMiningData = new CalculationLogic.GoldMiningCalcData();
                // Distinct over the category objects; both data sets get the same category list.
                goldMiningData.SetIncomeCategories(companyData.Where(cd => cd.CICs.Count > 0).SelectMany(cd => cd.CICs).Distinct());
                var goldMiningDataNew = new CalculationLogic.GoldMiningCalcData();
                goldMiningDataNew.SetIncomeCategories(companyData.Where(cd => cd.CICs.Count > 0).SelectMany(cd => cd.CICs).Distinct());

                foreach (var groupData in companyData)
                {
                    foreach (var incomeCategory in groupData.CICs)
                    {
                        if (incomeCategory.MineTypeID == MineTypeEnum.RsaGold)
                        {
                            var incomeCategoryID = incomeCategory.CompanyIncomeCategoryID;
                            var taColumn = GetCTCCategoryTotalKey("TA", groupData.Company, incomeCategory);
                            goldMiningData.Profit[incomeCategoryID] = clRow.GetCellValueOrDefault<decimal>(taColumn);
                            goldMiningData.Revenue[incomeCategoryID] = revenueRow.GetCellValueOrDefault<decimal>(taColumn);
                            // The category's gold rate comes from its single matching rate row.
                            // SingleOrDefault throws if two rate rows match the category, and no
                            // match gives zero.
                            goldMiningData.GoldMiningTaxrate[incomeCategoryID] = groupData.CICRates.SingleOrDefault(rate => rate.CompanyIncomeCategoryID == incomeCategory.CompanyIncomeCategoryID)?.GoldMiningTaxRate ?? decimal.Zero;

                            var trColumn = GetCTCCategoryTotalKey("TR", groupData.Company, incomeCategory);
                            goldMiningDataNew.Profit[incomeCategoryID] = clRow.GetCellValueOrDefault<decimal>(trColumn);
                            goldMiningDataNew.Revenue[incomeCategoryID] = revenueRow.GetCellValueOrDefault<decimal>(trColumn);
                            goldMiningDataNew.GoldMiningTaxrate[incomeCategoryID] = groupData.CICRates.SingleOrDefault(rate => rate.CompanyIncomeCategoryID == incomeCategory.CompanyIncomeCategoryID)?.GoldMiningTaxRate ?? decimal.Zero;
                        }
                    }
                }

                var goldMiningInfo = CalculationLogic.CalculateGoldMiningInfo(goldMiningData, true);
                var goldMiningInfoNew = CalculationLogic.CalculateGoldMiningInfo(goldMiningDataNew, true);
                foreach (var fcId in fcIds)
                {
                    for (int i = 0; i < companies.Count; i++)
                    {
                        var co = companies[i];
                        CompanyGroupTRCTCData cd = companyData[i];
                        if (cd.CICs.Any(ic => ic.MineTypeID == MineTypeEnum.RsaGold))
                        {
                            for (int j = 0; j < cd.CICs.Count; j++)
                            {
                                var cic = cd.CICs[j];
                                if (cic.MineTypeID == MineTypeEnum.RsaGold)
                                {
                                    var coColumn = GetCTCCategoryTotalKey(fcId, co, cic);
                                    // The per-category tax rate overwrites the group V row cell,
                                    // and the ratio goes to group V's second item row.
                                    groupVRow[coColumn] = GetCTCInclusionSectionValue(fcId, goldMiningInfoNew.TaxRatePerIncomeCategory[cic.CompanyIncomeCategoryID], goldMiningInfo.TaxRatePerIncomeCategory[cic.CompanyIncomeCategoryID], co);
                                    ratioRow[coColumn] = GetCTCInclusionSectionValue(fcId, goldMiningInfoNew.RatioPerIncomeCategory[cic.CompanyIncomeCategoryID], goldMiningInfo.RatioPerIncomeCategory[cic.CompanyIncomeCategoryID], co);
                                }
                            }
                        }
                    }
                }

                // Designated entities take over the entered tax rate of the matching gold mining income category.
                var breakdownGroup = EnumerableFilter.FilterByCode(templateGroups, "CTC_Gold_Mining_Tax_Rates_Breakdown");
                // Sets Company on each non-designated gold category object itself, so the change
                // shows wherever those same objects are used.
                var goldMiningIncomeCategories = companyData.Where(x => !x.IsDesignatedEntity)
                    .SelectMany(x => x.CICs.Where(y => y.MineTypeID == MineTypeEnum.RsaGold).Select(y =>
                    {
                        y.Company = x.Company;
                        return y;
                    }))
                    .ToList();
                if (templateToDataRow.TryGetValue(GetCTCGroupKey(breakdownGroup), out var breakdownRows))
                {
                    // The designated rate row is the breakdown row whose Item text is "Y";
                    // SingleOrDefault throws if several rows match.
                    var designatedRateRow = breakdownRows.SingleOrDefault(x => x.ItemArray[0].ToString() == "Y");
                    if (designatedRateRow != null && replaceDesignatedEntityTaxRatesAndRevenues)
                    {
                        foreach (var designatedData in companyData.Where(x => x.IsDesignatedEntity))
                        {
                            foreach (var cic in designatedData.CICs.Where(x => x.MineTypeID == MineTypeEnum.RsaGold))
                            {
                                // The target is matched by mine number among non-designated gold
                                // categories. More than one match throws, and no match skips this
                                // category.
                                var targetIncomeCategory = goldMiningIncomeCategories.SingleOrDefault(t => t.MineNumber == cic.MineNumber);
                                if (targetIncomeCategory != null)
                                {
                                    var targetCompany = companies.Single(c => c.CompanyID == targetIncomeCategory.Company.CompanyID);
                                    foreach (var fcId in fcIds)
                                    {
                                        var targetColumn = GetCTCCategoryTotalKey(fcId, targetCompany, targetIncomeCategory);
                                        var designatedColumn = GetCTCCategoryTotalKey(fcId, designatedData.Company, cic);
                                        // The designated cell has to hold a decimal; an unboxing
                                        // cast of DBNull throws.
                                        var taxRate = (decimal)designatedRateRow[designatedColumn];
                                        groupVRow[targetColumn] = taxRate;
                                        // Revenue and ratio cells of both columns get -987654321.
                                        // The currency pass leaves group V category cells that
                                        // hold exactly this value unconverted.
                                        revenueRow[targetColumn] = -987654321;
                                        ratioRow[targetColumn] = -987654321;
                                        groupVRow[designatedColumn] = taxRate;
                                        revenueRow[designatedColumn] = -987654321;
                                        ratioRow[designatedColumn] = -987654321;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Loss allocation only involves companies with CalcCreatedAfter142 false. TA columns
            // feed the calc data and TR columns feed the new data.
            if (anyMiningIncomeExists)
            {
                // Gold mining assessable loss allocation.
                var lossAllocationRow = templateToDataRow[GetCTCGroupKey(sGroup)][1];
                var lossAllocationData = new CalculationLogic.GoldMiningLossAllocationData<string>();
                var lossAllocationDataNew = new CalculationLogic.GoldMiningLossAllocationData<string>();
                var lossColumns = new List<string>();
                var lossColumnsNew = new List<string>();
                foreach (var groupData in companyData)
                {
                    if (!groupData.CalcCreatedAfter142)
                    {
                        if (groupData.CICs.Count == 0)
                        {
                            lossColumns.Add(GetCTCCompanyTotalKey("TA", groupData.Company));
                            lossColumnsNew.Add(GetCTCCompanyTotalKey("TR", groupData.Company));
                        }
                        else
                        {
                            foreach (var incomeCategory in groupData.CICs)
                            {
                                lossColumns.Add(GetCTCCategoryTotalKey("TA", groupData.Company, incomeCategory));
                                lossColumnsNew.Add(GetCTCCategoryTotalKey("TR", groupData.Company, incomeCategory));
                            }
                        }
                    }
                }
                lossAllocationData.SetColumns(lossColumns);
                lossAllocationDataNew.SetColumns(lossColumnsNew);

                // Splits the row W value into loss or income. Example: -300 gives AssessableLoss
                // -300 and Income 0, while 500 gives AssessableLoss 0 and Income 500. The current
                // group S item cell becomes LossAllocation.
                void SetLossAllocationValues(CalculationLogic.GoldMiningLossAllocationData<string> data, string column)
                {
                    decimal profit = clRow.GetCellValueOrDefault<decimal>(column);
                    decimal lossAllocation = lossAllocationRow.GetCellValueOrDefault<decimal>(column);
                    data.AssessableLoss[column] = profit < decimal.Zero ? profit : decimal.Zero;
                    data.LossAllocation[column] = lossAllocation;
                    data.Income[column] = profit >= decimal.Zero ? profit : decimal.Zero;
                }

                foreach (var groupData in companyData)
                {
                    if (!groupData.CalcCreatedAfter142)
                    {
                        if (groupData.CICs.Count == 0)
                        {
                            SetLossAllocationValues(lossAllocationData, GetCTCCompanyTotalKey("TA", groupData.Company));
                            SetLossAllocationValues(lossAllocationDataNew, GetCTCCompanyTotalKey("TR", groupData.Company));
                        }
                        else
                        {
                            foreach (var incomeCategory in groupData.CICs)
                            {
                                SetLossAllocationValues(lossAllocationData, GetCTCCategoryTotalKey("TA", groupData.Company, incomeCategory));
                                SetLossAllocationValues(lossAllocationDataNew, GetCTCCategoryTotalKey("TR", groupData.Company, incomeCategory));
                            }
                        }
                    }
                }

                var lossAllocationResult = CalculationLogic.CalculateGoldMiningLossAllocation(lossAllocationData);
                var lossAllocationResultNew = CalculationLogic.CalculateGoldMiningLossAllocation(lossAllocationDataNew);
                foreach (var fcId in fcIds)
                {
                    for (int i = 0; i < companies.Count; i++)
                    {
                        CompanyGroupTRCTCData cd = companyData[i];
                        if (cd.CalcCreatedAfter142)
                        {
                            continue;
                        }

                        // For every fc code the results are written into the S row, the S item row
                        // and row J, replacing the taxable income computed earlier for these
                        // columns.
                        var lossResultColumns = cd.CICs.Count == 0
                            ? new List<string> { GetCTCCompanyTotalKey(fcId, cd.Company) }
                            : cd.CICs.Select(ic => GetCTCCategoryTotalKey(fcId, cd.Company, ic)).ToList();
                        foreach (var column in lossResultColumns)
                        {
                            sRow[column] = GetCTCSectionValue(fcId, lossAllocationResultNew.AssessableLoss[column], lossAllocationResult.AssessableLoss[column]);
                            lossAllocationRow[column] = GetCTCSectionValue(fcId, lossAllocationResultNew.LossAllocation[column], lossAllocationResult.LossAllocation[column]);
                            taxableIncomeRow[column] = GetCTCSectionValue(fcId, lossAllocationResultNew.Income[column], lossAllocationResult.Income[column]);
                        }
                    }
                }
            }

            var groupKRow = EnumerableFilter.FilterByCode(templateGroups, "CTC_K");
            // Tax at tax rate goes into the group K row. Loss, income and rate are always read
            // from the TA column for the calc value and from the TR column for the new value,
            // whatever fc code is being written.
            var taxAtTaxRateRow = templateToDataRow[GetCTCGroupKey(groupKRow)][0];

            foreach (var fc in fcIds)
            {
                for (int i = 0; i < companies.Count; i++)
                {
                    var co = companies[i];
                    CompanyGroupTRCTCData cd = companyData[i];

                    if (cd.CICs.Count == 0)
                    {
                        var incomeColumn = GetCTCCompanyTotalKey(fc, cd.Company);
                        var companyLossColumn = GetCTCCompanyTotalKey("TA", cd.Company);
                        decimal lossValue = decimal.Zero;
                        if (anyIsolated)
                        {
                            lossValue = sRow.GetCellValueOrDefault<decimal>(companyLossColumn);
                        }
                        decimal incomeValue = taxableIncomeRow.GetCellValueOrDefault<decimal>(companyLossColumn);

                        var rateValue = groupVRow.GetCellValueOrDefault<decimal>(companyLossColumn);

                        // Example: loss -200, income 1000 and rate 28 give (800 × 28) / 100 = 224
                        // when CalcCreatedAfter142 is false; when it is true the loss is ignored
                        // and the tax is 280. A negative result becomes zero unless the company is
                        // for consolidation or is a division.
                        decimal taxValue = ((cd.CalcCreatedAfter142 ? incomeValue : lossValue + incomeValue) * rateValue / 100m);
                        if (!co.IsForConsolidation && !co.IsCompanyDivision(trYear) && taxValue < decimal.Zero)
                        {
                            taxValue = decimal.Zero;
                        }

                        var companyRoyaltyCaclulationColumn = GetCTCCompanyTotalKey("TR", cd.Company);
                        lossValue = decimal.Zero;
                        if (anyIsolated)
                        {
                            lossValue = sRow.GetCellValueOrDefault<decimal>(companyRoyaltyCaclulationColumn);
                        }
                        incomeValue = taxableIncomeRow.GetCellValueOrDefault<decimal>(companyRoyaltyCaclulationColumn);

                        var rateValue2 = groupVRow.GetCellValueOrDefault<decimal>(companyRoyaltyCaclulationColumn);
                        decimal taxValue2 = ((cd.CalcCreatedAfter142 ? incomeValue : lossValue + incomeValue) * rateValue2 / 100m);
                        if (!co.IsForConsolidation && !co.IsCompanyDivision(trYear) && taxValue2 < decimal.Zero)
                        {
                            taxValue2 = decimal.Zero;
                        }

                        // The fc column receives GetCTCSectionValue of the TR-based value and the
                        // TA-based value.
                        taxAtTaxRateRow[incomeColumn] = GetCTCSectionValue(fc, taxValue2, taxValue);
                    }
                    else
                    {
                        // Sums TA and TR income over all categories, plus losses when
                        // CalcCreatedAfter142 is false, so the zero rule below can judge the
                        // company as a whole.
                        var aggreatedIncomeValue = decimal.Zero;
                        var aggreatedIncomeValue2 = decimal.Zero;
                        // First run to determine if aggregated income is negative.
                        for (int j = 0; j < cd.CICs.Count; j++)
                        {
                            var cic = cd.CICs[j];
                            var companyLossColumn = GetCTCCategoryTotalKey("TA", cd.Company, cic);
                            decimal lossValue = 0;
                            if (anyIsolated)
                            {
                                lossValue = sRow.GetCellValueOrDefault<decimal>(companyLossColumn);
                            }
                            aggreatedIncomeValue += cd.CalcCreatedAfter142 ? 0 : lossValue;
                            var incomeValue = taxableIncomeRow.GetCellValueOrDefault<decimal>(companyLossColumn);
                            aggreatedIncomeValue += incomeValue;


                            var companyColumn2 = GetCTCCategoryTotalKey("TR", cd.Company, cic);
                            lossValue = decimal.Zero;
                            if (anyIsolated)
                            {
                                lossValue = sRow.GetCellValueOrDefault<decimal>(companyColumn2);
                            }
                            aggreatedIncomeValue2 += cd.CalcCreatedAfter142 ? 0 : lossValue;
                            var incomeValue2 = taxableIncomeRow.GetCellValueOrDefault<decimal>(companyColumn2);
                            aggreatedIncomeValue2 += incomeValue2;
                        }
                        // Second run to apply the tax rate per income category.
                        for (int j = 0; j < cd.CICs.Count; j++)
                        {
                            var cic = cd.CICs[j];
                            var incomeColumn = GetCTCCategoryTotalKey(fc, cd.Company, cic);

                            var companyLossColumn = GetCTCCategoryTotalKey("TA", cd.Company, cic);
                            decimal lossValue = decimal.Zero;
                            if (anyIsolated)
                            {
                                lossValue = sRow.GetCellValueOrDefault<decimal>(companyLossColumn);
                            }
                            decimal incomeValue = taxableIncomeRow.GetCellValueOrDefault<decimal>(companyLossColumn);

                            var rateValue = groupVRow.GetCellValueOrDefault<decimal>(companyLossColumn);
                            decimal taxValue = ((cd.CalcCreatedAfter142 ? incomeValue : lossValue + incomeValue) * rateValue / 100m);
                            // For companies neither for consolidation nor a division, an isolated
                            // category's negative tax is zeroed on its own, and any other
                            // category's tax is zeroed when the TA aggregate is negative. Example:
                            // categories at 1000 and -1500 aggregate to -500, so both taxes become
                            // zero, the positive one included.
                            if (!co.IsForConsolidation && !co.IsCompanyDivision(trYear))
                            {
                                if (cic.IsIsolated)
                                {
                                    if (taxValue < decimal.Zero)
                                    {
                                        taxValue = decimal.Zero;
                                    }
                                }
                                else
                                {
                                    if (aggreatedIncomeValue < 0)
                                    {
                                        taxValue = decimal.Zero;
                                    }
                                }
                            }

                            var companyRoyaltyAdjsutmentColumn = GetCTCCategoryTotalKey("TR", cd.Company, cic);
                            lossValue = decimal.Zero;
                            if (anyIsolated)
                            {
                                lossValue = sRow.GetCellValueOrDefault<decimal>(companyRoyaltyAdjsutmentColumn);
                            }
                            incomeValue = taxableIncomeRow.GetCellValueOrDefault<decimal>(companyRoyaltyAdjsutmentColumn);

                            var rateValue2 = groupVRow.GetCellValueOrDefault<decimal>(companyRoyaltyAdjsutmentColumn);
                            decimal taxValue2 = ((cd.CalcCreatedAfter142 ? incomeValue : lossValue + incomeValue) * rateValue2 / 100m);
                            // The TR-based value always uses the aggregate rule; it has no
                            // separate isolated case.
                            if (!co.IsForConsolidation && !co.IsCompanyDivision(trYear))
                            {
                                if (aggreatedIncomeValue2 < 0)
                                {
                                    taxValue2 = decimal.Zero;
                                }
                            }

                            taxAtTaxRateRow[incomeColumn] = GetCTCSectionValue(fc, taxValue2, taxValue);
                        }
                    }
                }
            }

            // Sum the item rows of each group into the group row.
            foreach (var x in templateGroups)
            {
                // If the group is redundant for the combined tax report/worksheet being generated, skip it.
                if (CTCLogic.CanSkipGroupForCombined(x, isMiningCTC, multipleFCs, anyIsolated, anyHasRefined, anyMiningIncomeExists, true))
                {
                    continue;
                }

                // Groups calculated separately.
                if (x.GroupCode == "CTC_V" || x.GroupCode == "CTC_S" || x.GroupCode == "CTC_I" || CTCLogic.IsCapexGroup(x.GroupCode))
                {
                    continue;
                }

                var groupRow = templateToDataRow[GetCTCGroupKey(x)][0];

                var childRows = templateToDataRow[GetCTCGroupKey(x)].Skip(1).ToList();
                // Groups with only a group row are left unchanged.
                if (childRows.Count == 0)
                {
                    continue;
                }

                foreach (var fcId in fcIds)
                {
                    for (int i = 0; i < companies.Count; i++)
                    {
                        CompanyGroupTRCTCData cd = companyData[i];

                        // Company columns get the plain sum, read with GetCellValueOrDefault, and
                        // are always overwritten. Category columns are written only when at least
                        // one child has a value. Example: children 100, DBNull and -40 give 60,
                        // while three DBNull children leave the earlier group value in place.
                        if (cd.CICs.Count == 0)
                        {
                            var companyColumn = GetCTCCompanyTotalKey(fcId, cd.Company);
                            decimal totalAdditionValue = default(decimal);
                            foreach (var childRow in childRows)
                            {
                                totalAdditionValue += childRow.GetCellValueOrDefault<decimal>(companyColumn);
                            }

                            groupRow[companyColumn] = totalAdditionValue;
                        }
                        else
                        {
                            foreach (var cic in cd.CICs)
                            {
                                var companyColumn = GetCTCCategoryTotalKey(fcId, cd.Company, cic);

                                decimal? totalAdditionValue = null;
                                foreach (var childRow in childRows)
                                {
                                    var childValue = childRow.GetCellValue<decimal>(companyColumn);
                                    if (childValue.HasValue)
                                    {
                                        totalAdditionValue = totalAdditionValue.GetValueOrDefault() + childValue;
                                    }
                                }

                                if (totalAdditionValue.HasValue)
                                {
                                    groupRow[companyColumn] = totalAdditionValue.Value;
                                }
                            }
                        }
                    }
                }
            }

            var groupM = EnumerableFilter.FilterByCode(templateGroups, "CTC_M");
            // Group M is summed above, so the payable value here already reflects its item rows.
            var taxPayableRow = templateToDataRow[GetCTCGroupKey(groupM)][0];

            var groupN = EnumerableFilter.FilterByCode(templateGroups, "CTC_N");
            var mozTaxAndCreditsRow = templateToDataRow[GetCTCGroupKey(groupN)][0];

            // The group N row is the group K row plus the group M row for each company or category
            // column; for example, 224 tax at tax rate and -50 payable give 174.
            foreach (var fcId in fcIds)
            {
                for (int j = 0; j < companies.Count; j++)
                {
                    CompanyGroupTRCTCData cd = companyData[j];

                    if (cd.CICs.Count == 0)
                    {
                        var companyColumn = GetCTCCompanyTotalKey(fcId, cd.Company);
                        decimal taxAtTaxRate = taxAtTaxRateRow.GetCellValueOrDefault<decimal>(companyColumn);
                        decimal taxPayable = taxPayableRow.GetCellValueOrDefault<decimal>(companyColumn);
                        var sumOfTax = taxAtTaxRate + taxPayable;
                        mozTaxAndCreditsRow[companyColumn] = sumOfTax;
                    }
                    else
                    {
                        foreach (var cic in cd.CICs)
                        {
                            var companyColumn = GetCTCCategoryTotalKey(fcId, cd.Company, cic);
                            decimal taxAtTaxRate = taxAtTaxRateRow.GetCellValueOrDefault<decimal>(companyColumn);
                            decimal taxPayable = taxPayableRow.GetCellValueOrDefault<decimal>(companyColumn);
                            var sumOfTax = taxAtTaxRate + taxPayable;
                            mozTaxAndCreditsRow[companyColumn] = sumOfTax;
                        }
                    }
                }
            }


            foreach (var x in templateGroups)
            {
                // If the group is redundant for the combined tax report/worksheet being generated, skip it.
                if (CTCLogic.CanSkipGroupForCombined(x, isMiningCTC, multipleFCs, anyIsolated, anyHasRefined, anyMiningIncomeExists, true))
                {
                    continue;
                }

                // Convert company values to the reporting currency.
                var childRows = templateToDataRow[GetCTCGroupKey(x)];
                for (int k = 0; k < childRows.Count; k++)
                {
                    // Group V's group row holds rates and is neither converted nor totalled; its
                    // item rows are processed like any other.
                    if (x.GroupCode == "CTC_V" && k == 0)
                    {
                        continue;
                    }

                    var row = childRows[k];
                    foreach (var fcId in fcIds)
                    {
                        for (int j = 0; j < companies.Count; j++)
                        {
                            CompanyGroupTRCTCData cd = companyData[j];

                            if (cd.CICs.Count == 0)
                            {
                                var coColumn = GetCTCCompanyTotalKey(fcId, cd.Company);
                                var currValue = row.GetCellValue<decimal>(coColumn);
                                // DBNull cells stay as they are. Only company and category columns
                                // are converted here; the total columns are built afterwards, so
                                // totals come out in the converted currency.
                                if (currValue != null)
                                {
                                    var currValueCombined = cd.FCRCExchangeRate.AtAverageRate(currValue.Value);
                                    row[coColumn] = currValueCombined;
                                }
                            }
                            else
                            {
                                foreach (var incomeCategory in cd.CICs)
                                {
                                    var coColumn = GetCTCCategoryTotalKey(fcId, cd.Company, incomeCategory);
                                    var currValue = row.GetCellValue<decimal>(coColumn);
                                    if (currValue != null && !(x.GroupCode == "CTC_V" && currValue.Value == new decimal(-987654321)))
                                    {
                                        var currValueCombined = cd.FCRCExchangeRate.AtAverageRate(currValue.Value);
                                        row[coColumn] = currValueCombined;
                                    }
                                }
                            }
                        }
                    }
                }
            }



            foreach (var x in templateGroups)
            {
                // If the group is redundant for the combined tax report/worksheet being generated, skip it.
                if (CTCLogic.CanSkipGroupForCombined(x, isMiningCTC, multipleFCs, anyIsolated, anyHasRefined, anyMiningIncomeExists, true))
                {
                    continue;
                }

                // Add the company values of each row to its total columns.
                var childRows = templateToDataRow[GetCTCGroupKey(x)];
                for (int k = 0; k < childRows.Count; k++)
                {
                    if (x.GroupCode == "CTC_V" && k == 0)
                    {
                        continue;
                    }

                    var row = childRows[k];

                    if (x.GroupCode == "CTC_Assessable_Loss_Adjustment_Breakdown")
                    {
                        // These rows keep every total column as set before, including the TRTotal
                        // written for designated entities.
                        if (row.ItemArray[0].ToString().Contains("identify value"))
                        {
                            continue;
                        }
                    }

                    foreach (var fcId in fcIds)
                    {
                        for (int j = 0; j < companies.Count; j++)
                        {
                            CompanyGroupTRCTCData cd = companyData[j];
                            if (cd.CICs.Count == 0)
                            {
                                var coColumn = GetCTCCompanyTotalKey(fcId, cd.Company);
                                var currValue = row.GetCellValueOrDefault<decimal>(coColumn);
                                // Each company cell is added onto the row's current total for the
                                // same fc code. For example, cells of 300 and -100 on a total
                                // starting at 0 give 200.
                                var prevValue = row.GetCellValueOrDefault<decimal>(GetCTCTotalKey(fcId));
                                row[GetCTCTotalKey(fcId)] = (prevValue + currValue);
                            }
                            else
                            {
                                foreach (var incomeCategory in cd.CICs)
                                {
                                    var coColumn = GetCTCCategoryTotalKey(fcId, cd.Company, incomeCategory);
                                    var currValue = row.GetCellValueOrDefault<decimal>(coColumn);
                                    var prevValue = row.GetCellValueOrDefault<decimal>(GetCTCTotalKey(fcId));
                                    row[GetCTCTotalKey(fcId)] = (prevValue + currValue);
                                }
                            }
                        }
                    }
                }
            }

            DataRow combinedCaTotal = null;
            // Chooses between the Q and R group rows by their TR totals, taking the one with the
            // smaller absolute value and Q on a tie. Example: Q -300 and R 500 keep Q, while Q 800
            // and R -200 pick R. It stays null outside mining mode.
            if (groupQRow != null && groupRRow != null)
            {
                combinedCaTotal = groupQRow;
                var qVal = groupQRow.GetCellValueOrDefault<decimal>(GetCTCTotalKey("TR"));
                var rVal = groupRRow.GetCellValueOrDefault<decimal>(GetCTCTotalKey("TR"));
                if (Math.Abs(rVal) < Math.Abs(qVal))
                {
                    combinedCaTotal = groupRRow;
                }
            }

            return Tuple.Create(templateToDataRow, combinedCaTotal, changedCompanies);
        }


    }
}
