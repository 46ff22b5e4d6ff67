/*
 * Builds a grid that sets the tax return against the tax accrual for every company in a group that
 * the user can access, with the difference alongside, and returns it with a metadata list. Each
 * company's calculation data is loaded first, with progress updates. That data is then reduced to
 * group-wide flags: mining, refining, isolation, designated entities and more than one functional
 * currency. These flags decide which template groups and cells appear. The row values come from
 * CreateCombinedTRCTCTableNew, and this code lays them out as columns, heading rows, a summary row
 * per template group and detail rows, with red or linked styles where cross-checks between groups
 * disagree. The companies list and companyGroupTRCTCData are index-aligned, so every per-company
 * loop reads both at the same position.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Utilities;
using RenveFen.Utilities.WaitOperations;
using CalcType = RenveFen.Data.CalcType;
using CellType = RenveFen.Data.CellType;
using DataGridViewColumnSortMode = System.Windows.Forms.DataGridViewColumnSortMode;
using EndDate = RenveFen.Data.EndDate;
using Entities = RenveFen.Framework.Model.Entities;
using MineTypeEnum = RenveFen.Data.MineTypeEnum;
using StartDate = RenveFen.Data.StartDate;

namespace RenveFen.Logic
{
    public static partial class GroupLogic
    {
        #region CreateCombinedTRCTCXMLNew Method
        /// <summary>
        /// Returns a GridResult. Its grid has an Item column and then, for each of TR, TA and D, a
        /// spacer, a total column and either one column per company or one per company income
        /// category. Its metadata list carries the calculation type and number formats, the title,
        /// the date range, and simple copies of the group, the reporting currency, the TR year and
        /// the companies.
        /// </summary>
        public static async Task<GridResult> CreateCombinedTRCTCXMLNew(IRenveFenDbContext db, int groupID, int trYearID, int currentUserID)
        {
            // Marker value that CTC_V cells are compared against. A detail row is dropped when all
            // of its value cells are empty or divisible by it, and a company cell that equals it
            // is left blank.
            const int defaultFxRate = -987654321;

            await GlobalLogic.GetPercentageDecimalPlaces(db);

            await GlobalLogic.CreatePercentageFormat(db);

            Group group = DatabaseSelector.SelectGroup(db, groupID);
            // The group's reporting currency is passed into each company's data load and shown as
            // RC in every currency heading.
            Currency reportingCurrency = DatabaseSelector.SelectCurrency(db, group.ReportingCurrencyID);
            // Only companies the current user may access are included. Their order fixes the
            // column order and the index that companyGroupTRCTCData shares.
            List<Company> companies = await FetchHelper.SelectCompaniesAccessibleByGroupAndUser(db, groupID, currentUserID);
            TRYear trYear = DatabaseSelector.SelectTRYear(db, trYearID);
            // Template groups are later looked up by code from this template, and its TemplateID
            // is also used in the allApplicable query.
            Template template = DatabaseSelector.SelectTemplateByName(db, "Current Tax Calculation");
            List<TemplateGroup> templateGroups = DatabaseSelector.SelectTemplateGroupsByTemplate(db, template.TemplateID);
            List<CompanyGroupTRCTCData> companyGroupTRCTCData = new List<CompanyGroupTRCTCData>();
            // Keyed by company ID. The value is true when the company's loaded TR year has
            // CreatedByUserID 0, and the layout then shows "N/A" for that company instead of
            // figures.
            Dictionary<int, bool> notApplicable = new Dictionary<int, bool>();

            // Kept parallel to companies, with null in the slot of each company marked not
            // applicable.
            List<TRYear> notApplicableTrYears = new List<TRYear>();

            List<int> functionalCurrencies = new List<int>();

            // One measured progress task is sized to the company count. Each pass reports its
            // index before loading, so the value shown is the number of companies already
            // finished.
            WaitOperationUpdateChannel channel = WaitOperationUpdateChannel.GetWaitOperationUpdateChannel();
            MeasuredWaitOperationTask task = WaitOperationUpdateChannel.CreateMeasuredTask("Combined TR-CTC Progress:", companies.Count);
            await channel.SendUpdateAsync(task);

            for (int i = 0; i < companies.Count; i++)
            {
                Company company = companies[i];
                await channel.SendUpdateAsync(task.UpdateTask($"Processing: {company.CompanyName}", i));

                // Loads one company's TR-CTC data (its TR year, functional currency, income
                // categories and flags), using the group's reporting currency.
                CompanyGroupTRCTCData cd = await GetTRCTCGroupDataForCompany(db, company, trYearID, reportingCurrency.CurrencyID);

                companyGroupTRCTCData.Add(cd);

                functionalCurrencies.Add(cd.FunctionalCurrency.CurrencyID);

                // The dictionary indexer overwrites, so a company ID that appears twice keeps the
                // flag of its last entry.
                notApplicable[company.CompanyID] = cd.TRYear.CreatedByUserID == 0;

                if (notApplicable[company.CompanyID])
                {
                    notApplicableTrYears.Add(null);
                }
                else
                {
                    notApplicableTrYears.Add(cd.TRYear);
                }
            }

            // A category counts toward refining when IsRefined has any value, true or false. Only
            // a null IsRefined leaves it out.
            bool isRefineryGroup = companyGroupTRCTCData.Any(cd => cd.CICs.Any(cic => cic.IsRefined.HasValue));

            functionalCurrencies = functionalCurrencies.Distinct().ToList();
            // True when the companies use more than one distinct functional currency. For example,
            // currency IDs 5, 5 and 9 reduce to two distinct IDs, which gives true.
            bool sharesFunctionalCurrency = functionalCurrencies.Count > 1;

            // Mining needs both mining income and a positive mine number. A mining category with
            // mine number 0 does not count.
            bool hasMiningCompany = companyGroupTRCTCData.Any(cd => cd.CICs.Any(cic => cic.HasMiningIncome && cic.MineNumber > 0));

            // Runs one database query per company, one after another. Each query checks that a
            // TemplateGroupBrokenDown row exists for that company and this template with a
            // non-zero CreatedByUserID. An empty company list yields true.
            bool allApplicable = await companyGroupTRCTCData.ToAsyncEnumerable().AllAwaitAsync(async cd => await db.TemplateGroupBrokenDown.AnyAsync(c => c.CompanyID == cd.Company.CompanyID && c.TemplateID == template.TemplateID && c.CreatedByUserID != 0));

            // Isolated categories count only when allApplicable holds. A single company without a
            // broken-down template therefore forces this to false.
            bool anyIsolated = allApplicable && companyGroupTRCTCData.Any(cd => cd.CICs.Any(cic => cic.IsIsolated));

            // True when any company is not a division for its TR year and still has an isolated
            // category, or when any calculation has CalcCreatedAfter142 false. When it is false,
            // the CTC_S and CTC_W groups are skipped.
            bool hasNonSelectedCompany = companyGroupTRCTCData.Any(x => (!x.Company.IsCompanyDivision(x.TRYear) && x.CICs.Any(cic => cic.IsIsolated)) || !x.CalcCreatedAfter142);

            // Collects designated entity company IDs from every group in the database, not only
            // the current group. A company designated in another group still counts here.
            List<int> designatedEntityIds = db.Group.Where(x => x.DesignatedEntityCompanyID != null).Select(x => x.DesignatedEntityCompanyID.Value).Distinct().ToList();

            bool hasDesignatedEntity = companyGroupTRCTCData.Any(cd => designatedEntityIds.Contains(cd.Company.CompanyID));

            // True when any category has mine type HardRock. It gates the W/S/J highlight checks
            // and the detail rows of CTC_V and CTC_S.
            bool anyNonDesignatedEntity = companyGroupTRCTCData.Any(cd => cd.CICs.Any(cic => cic.MineTypeID == MineTypeEnum.HardRock));

            // Item1 maps group keys to that group's data rows, whose first row feeds the summary
            // row and whose later rows feed the detail rows. Item2 is a totals row used only for
            // cross-checks and may be null. Item3 maps each company ID to whether it has refined
            // data.
            Tuple<SortedDictionary<string, List<DataRow>>, DataRow, Dictionary<int, bool>> tableData = await CreateCombinedTRCTCTableNew(db, trYear, companies, companyGroupTRCTCData, sharesFunctionalCurrency, hasMiningCompany, allApplicable, anyIsolated, currentUserID, calculateTotalsAsRows: true);
            SortedDictionary<string, List<DataRow>> rowListsByGroup = tableData.Item1;
            DataRow totalsRow = tableData.Item2;
            Dictionary<int, bool> hasRefinedDataForCompany = tableData.Item3;

            CalcType calcType = new CalcType();
            calcType.Value = "Group_Combined_TR_CTC";
            calcType.NumberFormat = await GlobalLogic.CreateNumberFormat(db);
            calcType.PercentageFormat = await GlobalLogic.CreatePercentageFormat(db);
            calcType.ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db);

            GeneralCalcOptions generalCalcOptions = new GeneralCalcOptions();
            // The title combines the group name with the group TR year end, formatted as day,
            // abbreviated month and four-digit year.
            generalCalcOptions.Title = string.Format("TR - Comb. CTC - [{0} - Ending: {1}]", group.GroupName, trYear.EndDate.ToString("d MMM yyyy"));

            XmlList p1DateRange = new XmlList("dl");
            p1DateRange.Add(new StartDate() { Value = trYear.StartDate });
            p1DateRange.Add(new EndDate() { Value = trYear.EndDate });

            // Simple data copies of the entities are made so they can be added to the XML metadata
            // list returned with the grid.
            RenveFen.Data.Group groupSimpleCopy = new RenveFen.Data.Group().CopyFrom(group);
            RenveFen.Data.Currency reportingCurrencySimpleCopy = new RenveFen.Data.ReportingCurrency().CopyFrom(reportingCurrency);
            RenveFen.Data.TRYear trYearSimpleCopy = new RenveFen.Data.TRYear().CopyFrom(trYear);
            XmlList companySimpleCopies = new XmlList("col");
            foreach (Company company in companies)
            {
                companySimpleCopies.Add(new RenveFen.Data.Company().CopyFrom(company));
            }

            XmlList trYearSimpleCopies = new XmlList("tryl");
            foreach (TRYear ty in notApplicableTrYears)
            {
                // A blank TRYear stands in for each not-applicable company, so trYearSimpleCopies
                // stays parallel to companySimpleCopies.
                if (ty == null)
                {
                    trYearSimpleCopies.Add(new RenveFen.Data.TRYear());
                }
                else
                {
                    trYearSimpleCopies.Add(new RenveFen.Data.TRYear().CopyFrom(ty));
                }
            }

            // Worked count: with two companies, one with no categories and one with three, each
            // identifier adds a spacer, a total and 1 + 3 company columns, which is 6. Adding the
            // Item column gives 19 in all. The header, date and currency rows use the same column
            // names.
            ColumnList columns = new ColumnList();
            {
                int columnSeq = 0;
                columns.AddColumn<string>(columnSeq++, "Item", 200, Column.ColumnTypes.Normal, 50, 10, null, null, null, null, true, true, DataGridViewColumnSortMode.NotSortable);

                foreach (string identifier in new[] { "TR", "TA", "D" })
                {
                    // Spacer columns carry the "blank" style and are never written to by the row
                    // loops.
                    columns.AddColumn<string>(columnSeq++, $"{identifier}Spacer", 25, Column.ColumnTypes.Blank, 25, 25, null, "blank", null, null, true, null, DataGridViewColumnSortMode.NotSortable);
                    columns.AddColumn<decimal>(columnSeq++, GetCTCTotalKey(identifier), 70, Column.ColumnTypes.Normal, 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);

                    for (int stuffSeq = 0; stuffSeq < companies.Count; stuffSeq++)
                    {
                        Company company = companies[stuffSeq];

                        CompanyGroupTRCTCData calcData = companyGroupTRCTCData[stuffSeq];

                        RenveFen.Data.Company companySimpleCopy = new RenveFen.Data.Company().CopyFrom(company);
                        RenveFen.Data.TRYear trYearSimpleCopy2 = new RenveFen.Data.TRYear().CopyFrom(calcData.TRYear);

                        // Each company column carries a "d" element holding copies of the company
                        // and its own TR year, which can differ from the group's TR year.
                        XmlList columnIDElement = new XmlList("d");
                        columnIDElement.Add(companySimpleCopy);
                        columnIDElement.Add(trYearSimpleCopy2);

                        // A company without income categories gets a single company-total column,
                        // otherwise it gets one column per category. Every later loop repeats this
                        // branch so that it looks up names that exist.
                        if (calcData.CICs.Count == 0)
                        {
                            string columnName = GetCTCCompanyTotalKey(identifier, calcData.Company);

                            columns.AddColumn<decimal>(columnSeq++, columnName, 70, Column.ColumnTypes.Normal, 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable, columnIDElement);
                        }
                        else
                        {
                            for (int cicseq = 0; cicseq < calcData.CICs.Count; cicseq++)
                            {
                                Entities.CompanyIncomeCategory currentCIC = calcData.CICs[cicseq];
                                string columnName = GetCTCCategoryTotalKey(identifier, calcData.Company, currentCIC);

                                columns.AddColumn<decimal>(columnSeq++, columnName, 70, Column.ColumnTypes.Normal, 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable, columnIDElement);
                            }
                        }
                    }
                }
            }

            RowList rows = new RowList();
            CellList cells = new CellList();
            int rowSeq = 0;

            // Items in this list get the unbordered SmallCenteredNumber style in category detail
            // cells instead of the bordered one.
            List<string> break10BPositives = new List<string>()
            {
                "Divisional taxable income post company adjustments",
                "Divisional taxable income after non-mining allocations",
                "Total after trade loss allocation",
                "Assessable loss reallocated",
                "Assessable loss recognised",
                "Divisional taxable income after inter-mine mining allocations",
                "Divisional taxable income after ring-fenced mining allocations",
            };

            // In CTC_Assessable_Loss_Adjustment_Breakdown, these items are left out for categories
            // that have mining income.
            List<string> break10BNegatives = new List<string>()
            {
                "Non-mining profitable",
                "Non-mining loss making",
                "Allocation of non-mining losses to non-mining profits",
                "Allocation of non-mining profit to non-mining losses",
            };

            // The title cell spans columns.Count columns, so it covers the whole grid width.
            cells.AddCell<string>(columns.ColumnIndex("Item"), $"Tax Return - Combined Current Tax Calculation [{group.GroupName} - Ending: {trYear.EndDate.ToString("d MMM yyyy")}]", StyleName.Title, columns.Count);
            rows.AddRow(rowSeq++, null, true, true, true, null, null, null, null, null, cells);

            cells = new CellList();

            // Heading row. Total columns show the side and the TR year description. Company
            // columns show the company name, category and mine, the Dr / (Cr) sign convention and
            // any inclusion percentage.
            foreach (string identifier in new[] { "TR", "TA", "D" })
            {
                string headingName = GetCTCTotalKey(identifier);

                string skinnyHeading = string.Empty;

                switch (identifier)
                {
                    case "TR":
                        skinnyHeading = $"Tax Return\nTotal {trYear.Description}";
                        break;
                    case "TA":
                        skinnyHeading = $"Tax Accrual\nTotal {trYear.Description}";
                        break;
                    case "D":
                        skinnyHeading = $"Difference\nTotal {trYear.Description}";
                        break;
                }

                cells.AddCell<string>(columns.ColumnIndex(headingName), skinnyHeading, StyleName.ColumnHeading);

                for (int stuffSeq = 0; stuffSeq < companies.Count; stuffSeq++)
                {
                    Company company = companies[stuffSeq];

                    CompanyGroupTRCTCData calcData = companyGroupTRCTCData[stuffSeq];

                    string percentageInfo = string.Empty;

                    // Only a partial inclusion is shown. For example, 62.5 becomes "\n62.5" and
                    // 80.00 becomes "\n80", because the format drops trailing zeros.
                    if (company.InclusionPercentage != 100)
                    {
                        percentageInfo = $"\n{company.InclusionPercentage:0.##########}";
                    }

                    if (calcData.CICs.Count == 0)
                    {
                        headingName = GetCTCCompanyTotalKey(identifier, calcData.Company);
                        cells.AddCell<string>(columns.ColumnIndex(headingName), $"{calcData.Company.CompanyName}\nTotal\nDr / (Cr){percentageInfo}", StyleName.ColumnHeading);
                    }
                    else
                    {
                        for (int cicSeq = 0; cicSeq < calcData.CICs.Count; cicSeq++)
                        {
                            Entities.CompanyIncomeCategory currentCIC = calcData.CICs[cicSeq];
                            headingName = GetCTCCategoryTotalKey(identifier, calcData.Company, currentCIC);

                            string goldMiningInformation = string.Empty;

                            // For example, new mine 3 appends "\nMine 3 (New)" and an existing
                            // mine appends "\nMine 3". Categories that are not mines add nothing.
                            if (hasMiningCompany && currentCIC.HasMiningIncome && currentCIC.MineNumber > 0)
                            {
                                if (currentCIC.IsNewMine)
                                {
                                    goldMiningInformation = $"\nMine {currentCIC.MineNumber} (New)";
                                }
                                else
                                {
                                    goldMiningInformation = $"\nMine {currentCIC.MineNumber}";
                                }
                            }

                            cells.AddCell<string>(columns.ColumnIndex(headingName), $"{calcData.Company.CompanyName}\n{currentCIC.CategoryDescription}{goldMiningInformation}\nDr / (Cr){percentageInfo}", StyleName.ColumnHeading);
                        }
                    }
                }
            }

            rows.AddRow(rowSeq++, null, true, true, true, null, null, null, null, null, cells);

            // Year-end row. Each company shows its own TR year end, in SmallDateHeadingRed when
            // that date differs from the group's year end. Comparing only .Date ignores any time
            // of day.
            cells = new CellList();
            foreach (string identifier in new[] { "TR", "TA", "D" })
            {
                for (int stuffSeq = 0; stuffSeq < companies.Count; stuffSeq++)
                {
                    Company company = companies[stuffSeq];

                    // A not-applicable company gets one "N/A", placed in the column named by the
                    // company-total key, whether or not it has categories.
                    if (notApplicable[company.CompanyID])
                    {
                        string columnName = GetCTCCompanyTotalKey(identifier, company);
                        cells.AddCell<string>(columns.ColumnIndex(columnName), "N/A", StyleName.SmallNotApplicableCenteredNumberText);
                    }
                    else
                    {
                        CompanyGroupTRCTCData calcData = companyGroupTRCTCData[stuffSeq];

                        if (calcData.CICs.Count == 0)
                        {
                            string columnName = GetCTCCompanyTotalKey(identifier, company);
                            StyleName yearEndFormat = StyleName.ColumnHeading;

                            if (calcData.TRYear.EndDate.Date != trYear.EndDate.Date)
                            {
                                yearEndFormat = StyleName.SmallDateHeadingRed;
                            }

                            cells.AddCell<string>(columns.ColumnIndex(columnName), calcData.TRYear.EndDate.ToString("dd-MMM-yyyy"), yearEndFormat);
                        }
                        else
                        {
                            for (int cicSeq = 0; cicSeq < calcData.CICs.Count; cicSeq++)
                            {
                                Entities.CompanyIncomeCategory currentCIC = calcData.CICs[cicSeq];
                                string columnName = GetCTCCategoryTotalKey(identifier, company, currentCIC);
                                StyleName yearEndFormat = StyleName.ColumnHeading;

                                if (calcData.TRYear.EndDate.Date != trYear.EndDate.Date)
                                {
                                    yearEndFormat = StyleName.SmallDateHeadingRed;
                                }

                                cells.AddCell<string>(columns.ColumnIndex(columnName), calcData.TRYear.EndDate.ToString("dd-MMM-yyyy"), yearEndFormat);
                            }
                        }
                    }
                }
            }

            rows.AddRow(rowSeq++, null, true, true, true, null, null, null, null, null, cells);

            // Currency row. Every applicable company column shows its functional currency code
            // next to the reporting currency code.
            cells = new CellList();

            foreach (string identifier in new[] { "TR", "TA", "D" })
            {
                for (int stuffSeq = 0; stuffSeq < companies.Count; stuffSeq++)
                {
                    Company company = companies[stuffSeq];

                    if (notApplicable[company.CompanyID])
                    {
                        string columnName = GetCTCCompanyTotalKey(identifier, company);
                        cells.AddCell<string>(columns.ColumnIndex(columnName), "N/A", StyleName.SmallNotApplicableCenteredNumberText);
                    }
                    else
                    {
                        CompanyGroupTRCTCData calcData = companyGroupTRCTCData[stuffSeq];

                        string headingName = string.Empty;

                        if (calcData.CICs.Count == 0)
                        {
                            headingName = GetCTCCompanyTotalKey(identifier, company);
                            cells.AddCell<string>(columns.ColumnIndex(headingName), $"FC: {calcData.FunctionalCurrency.CurrencyCode} // RC: {reportingCurrency.CurrencyCode}", StyleName.CurrencyHeading);
                        }
                        else
                        {
                            for (int cicSeq = 0; cicSeq < calcData.CICs.Count; cicSeq++)
                            {
                                Entities.CompanyIncomeCategory currentCIC = calcData.CICs[cicSeq];
                                headingName = GetCTCCategoryTotalKey(identifier, company, currentCIC);
                                cells.AddCell<string>(columns.ColumnIndex(headingName), $"FC: {calcData.FunctionalCurrency.CurrencyCode} // RC: {reportingCurrency.CurrencyCode}", StyleName.CurrencyHeading);
                            }
                        }
                    }
                }
            }

            rows.AddRow(rowSeq++, null, true, true, true, null, null, null, null, null, cells);

            // True when no company has refined data, which includes an empty dictionary. In that
            // case the capex allocation groups are skipped entirely.
            bool hasRefinedIncomeData = hasRefinedDataForCompany.All(c => !c.Value);

            // Groups are visited in the SortedDictionary's key order, which decides the order in
            // which they appear in the grid.
            foreach (KeyValuePair<string, List<DataRow>> pair in rowListsByGroup)
            {
                // Each key has a three-character prefix before the template group code. Substring
                // throws for a key shorter than three characters.
                string templateGroupCode = pair.Key.Substring(3);

                bool isCapexAllocationGroup = CTCLogic.IsCapexAllocationGroup(templateGroupCode);

                if (hasRefinedIncomeData && isCapexAllocationGroup)
                {
                    continue;
                }

                // Lets CTCLogic drop the group based on the mining, functional currency,
                // isolation, refinery and HardRock flags computed above.
                if (CTCLogic.CanSkipGroupForCombined(templateGroups.FilterByCode(templateGroupCode), hasMiningCompany, sharesFunctionalCurrency, anyIsolated, isRefineryGroup, anyNonDesignatedEntity, showCapexForMultipleFCs: true))
                {
                    continue;
                }

                // Groups limited to designated entities appear only when at least one company here
                // is a designated entity.
                if (CTCLogic.CanSkipGroupForNonDesignatedEntity(templateGroupCode) && !hasDesignatedEntity)
                {
                    continue;
                }

                // A group for designated entities without gold mining is dropped when a designated
                // entity is present but no category is a HardRock mine.
                if (hasDesignatedEntity && CTCLogic.CanSkipGroupForNonGoldMiningDesignatedEntity(templateGroupCode) && !anyNonDesignatedEntity)
                {
                    continue;
                }

                if (!hasNonSelectedCompany && (templateGroupCode == "CTC_S" || templateGroupCode == "CTC_W"))
                {
                    continue;
                }

                // The income tax pre-adjustment and adjustment groups are never rendered by this
                // layout.
                if (templateGroupCode == "CTC_IncomeTaxPreAdjustment" || templateGroupCode == "CTC_IncomeTaxAdjustment")
                {
                    continue;
                }

                // In mining and mining-adjustment groups, values appear only in categories with
                // mining income and a positive mine number.
                bool IsMiningGroupOrLossesGroup = CTCLogic.IsMiningGroup(templateGroupCode) || CTCLogic.IsMiningAdjustmentsGroup(templateGroupCode);

                // An empty row is added before each rendered group as a spacer.
                rows.AddRow(rowSeq++, null, true);

                List<DataRow> rows4column2 = pair.Value;
                DataRow firstRow = rows4column2.FirstOrDefault();

                // For these breakdown groups, the first row becomes a full-width heading instead
                // of a row of numbers. Their remaining rows are rendered by the detail section
                // further down.
                if ((new string[] { "CTC_Group_Capex_Adjustment_Breakdown", "CTC_Assessable_Loss_Adjustment_Breakdown",
                    "CTC_Income_Tax_Adjustment_Per_Gold_Mine_Breakdown", "CTC_Gold_Mining_Tax_Rates_Breakdown", "CTC_Company_Assessable_Loss_Breakdown" }).Contains(templateGroupCode))
                {
                    cells = new CellList();
                    cells.AddCell<string>(0, firstRow["Item"].ToString(), StyleName.BottomBorderedTextWithBorderColor2, columns.Count, null, CellType.Text);
                    rows.AddRow(rowSeq++, null, true, null, true, null, null, null, null, null, cells);

                    // The tax rates breakdown gets one more row, which writes "Mine N" into the
                    // TR, TA and D columns of each designated entity's mining categories. The
                    // column name is built directly in the "identifier::companyID::categoryID"
                    // form.
                    if (templateGroupCode == "CTC_Gold_Mining_Tax_Rates_Breakdown")
                    {
                        cells = new CellList();

                        foreach (Company company in companies)
                        {
                            // Single throws unless the company appears exactly once in the
                            // calculation data.
                            CompanyGroupTRCTCData currentCaData = companyGroupTRCTCData.Single(cd => cd.Company.CompanyID == company.CompanyID);

                            if (currentCaData.IsDesignatedEntity)
                            {
                                foreach (Entities.CompanyIncomeCategory currentCIC in currentCaData.CICs.Where(x => x.HasMiningIncome))
                                {
                                    foreach (string identifier in new[] { "TR", "TA", "D" })
                                    {
                                        string goldMiningHeading = $"{identifier}::{currentCIC.CompanyID}::{currentCIC.CompanyIncomeCategoryID}";
                                        cells.AddCell<string>(columns.ColumnIndex(goldMiningHeading), $"Mine {currentCIC.MineNumber}", StyleName.SmallCenteredNumber, null, null, CellType.Text);
                                    }
                                }
                            }
                        }

                        rows.AddRow(rowSeq++, null, true, null, null, null, null, null, null, null, cells);
                    }
                }
                else if (templateGroupCode != "CTC_P")
                {
                    // firstRow is null only when the list is empty, and the Count check below then
                    // skips the summary row as well.
                    if (firstRow != null)
                    {
                        cells = new CellList();
                        cells.AddCell(columns.ColumnIndex("Item"), firstRow["Item"].ToString(), StyleName.SilverWithBorder, null, null, CellType.Text);
                    }

                    if (rows4column2.Count > 0)
                    {
                        foreach (string identifier in new[] { "TR", "TA", "D" })
                        {
                            // Total cells default to yellow. The checks below can only switch them
                            // to red.
                            StyleName styleName = StyleName.YellowColumnHeadingCenteredNumberPositiveNegative;

                            // For the Net Profit After Tax in both TR and TA if it is negative it means that the company is owing money so it gets a red background
                            if (templateGroupCode == "CTC_K" && identifier != "D")
                            {
                                // Rounded to two decimals before testing. For example, -0.004
                                // rounds to 0.00 and stays yellow, while -0.01 turns red. A null
                                // total leaves it yellow.
                                decimal? netProfitAfterTax = firstRow.GetCellValue<decimal>(GetCTCTotalKey(identifier));
                                if (netProfitAfterTax != null)
                                {
                                    if (Math.Round(netProfitAfterTax.Value, 2) < 0)
                                    {
                                        styleName = StyleName.RedColumnHeadingCenteredNumberPositiveNegative;
                                    }
                                }
                            }

                            // Cross-check for CTC_O and CTC_GroupCapexAdjustment. The totals row's
                            // TRTotal must equal the sum of the two groups' summary TRTotal
                            // values: 100 + 20 against 120 stays yellow, and against 125 turns
                            // red. TRTotal is read whatever the identifier, so the TR, TA and D
                            // cells all get the same result. Both groups must exist in
                            // rowListsByGroup, or the lookup throws.
                            if (templateGroupCode == "CTC_O" || templateGroupCode == "CTC_GroupCapexAdjustment")
                            {
                                if (totalsRow != null)
                                {
                                    TemplateGroup templateGroupO = templateGroups.FilterByCode("CTC_O");
                                    DataRow rowO = rowListsByGroup[GetCTCGroupKey(templateGroupO)][0];

                                    TemplateGroup templateGroupGcpa = templateGroups.FilterByCode("CTC_GroupCapexAdjustment");
                                    DataRow rowGcpa = rowListsByGroup[GetCTCGroupKey(templateGroupGcpa)][0];

                                    decimal currentOTrTotal = rowO.GetCellValueOrDefault<decimal>("TRTotal");
                                    decimal currentGcpaTrTotal = rowGcpa.GetCellValueOrDefault<decimal>("TRTotal");
                                    decimal gcpaTrTotal = (decimal)totalsRow["TRTotal"];
                                    decimal summed = currentOTrTotal + currentGcpaTrTotal;

                                    if (gcpaTrTotal != summed)
                                    {
                                        styleName = StyleName.RedColumnHeadingCenteredNumberPositiveNegative;
                                    }
                                }
                            }

                            // Reads W, S and J for the current identifier. When W is negative, W
                            // and J turn red if J is positive. When W is positive, W and S turn
                            // red if S is negative. When W is exactly 0, all three turn red if S
                            // and J are both non-zero at two decimals. For example, W = -50 and J
                            // = 30 makes W and J red while S stays yellow.
                            if (anyNonDesignatedEntity)
                            {
                                if (templateGroupCode == "CTC_W" || templateGroupCode == "CTC_S" || templateGroupCode == "CTC_J")
                                {
                                    TemplateGroup templateGroupW = templateGroups.FilterByCode("CTC_W");
                                    DataRow rowW = rowListsByGroup[GetCTCGroupKey(templateGroupW)][0];

                                    TemplateGroup templateGroupS = templateGroups.FilterByCode("CTC_S");
                                    DataRow rowS = rowListsByGroup[GetCTCGroupKey(templateGroupS)][0];

                                    TemplateGroup templateGroupJ = templateGroups.FilterByCode("CTC_J");
                                    DataRow rowJ = rowListsByGroup[GetCTCGroupKey(templateGroupJ)][0];

                                    decimal wValue = rowW.GetCellValueOrDefault<decimal>(GetCTCTotalKey(identifier));
                                    decimal sValue = rowS.GetCellValueOrDefault<decimal>(GetCTCTotalKey(identifier));
                                    decimal jValue = rowJ.GetCellValueOrDefault<decimal>(GetCTCTotalKey(identifier));

                                    if (wValue < 0)
                                    {
                                        if (jValue > 0 && (templateGroupCode == "CTC_W" || templateGroupCode == "CTC_J"))
                                        {
                                            styleName = StyleName.RedColumnHeadingCenteredNumberPositiveNegative;
                                        }
                                    }
                                    else if (wValue > 0)
                                    {
                                        if (sValue < 0 && (templateGroupCode == "CTC_W" || templateGroupCode == "CTC_S"))
                                        {
                                            styleName = StyleName.RedColumnHeadingCenteredNumberPositiveNegative;
                                        }
                                    }
                                    else if (Math.Round(sValue, 2) != 0 && Math.Round(jValue, 2) != 0)
                                    {
                                        styleName = StyleName.RedColumnHeadingCenteredNumberPositiveNegative;
                                    }
                                }
                            }

                            // CTC_V has no total cell in its summary row. Its company cells are
                            // still written below.
                            if (templateGroupCode != "CTC_V")
                            {
                                cells.AddCell(columns.ColumnIndex(GetCTCTotalKey(identifier)), firstRow[GetCTCTotalKey(identifier)], styleName, null, null, CellType.Number);
                            }

                            // These groups use bordered styles for their company cells in the
                            // summary row.
                            bool isBottomBorderGroup = templateGroupCode == "CTC_G" || templateGroupCode == "CTC_H" || templateGroupCode == "CTC_M" || templateGroupCode == "CTC_O";

                            // The CTC_N summary row shows only the three totals and no company
                            // cells.
                            if (templateGroupCode != "CTC_N")
                            {
                                for (int stuffSeq = 0; stuffSeq < companies.Count; stuffSeq++)
                                {
                                    Company company = companies[stuffSeq];

                                    // In capex allocation groups, a company without refined data
                                    // gets no cell at all.
                                    if (isCapexAllocationGroup && !hasRefinedDataForCompany[company.CompanyID])
                                    {
                                        continue;
                                    }

                                    CompanyGroupTRCTCData calcData = companyGroupTRCTCData[stuffSeq];

                                    if (calcData.CICs.Count == 0)
                                    {
                                        string columnName = GetCTCCompanyTotalKey(identifier, company);
                                        // GetCellValueOrDefault supplies a value even when the
                                        // cell is empty, so applicable companies always get a
                                        // numeric cell here.
                                        decimal assessableLoss = firstRow.GetCellValueOrDefault<decimal>(columnName);
                                        styleName = StyleName.SmallCenteredNumber;

                                        if (isBottomBorderGroup)
                                        {
                                            styleName = StyleName.SmallBorderedCenteredNumber;
                                        }

                                        if (notApplicable[company.CompanyID])
                                        {
                                            cells.AddCell<string>(columns.ColumnIndex(columnName), "N/A", styleName, null, null, CellType.Number);
                                        }
                                        else if (!IsMiningGroupOrLossesGroup && templateGroupCode != "CTC_T")
                                        {
                                            cells.AddCell(columns.ColumnIndex(columnName), assessableLoss, styleName, null, null, CellType.Number);
                                        }
                                    }
                                    else
                                    {
                                        for (int currentCICSeq = 0; currentCICSeq < calcData.CICs.Count; currentCICSeq++)
                                        {
                                            // CTC_M shows only each company's first category, and
                                            // the rest of its category columns stay blank.
                                            if (templateGroupCode == "CTC_M" && currentCICSeq > 0)
                                            {
                                                break;
                                            }

                                            Entities.CompanyIncomeCategory currentCIC = calcData.CICs[currentCICSeq];
                                            string columnName = GetCTCCategoryTotalKey(identifier, company, currentCIC);
                                            object data = firstRow[columnName];
                                            styleName = StyleName.SmallCenteredNumber;

                                            if (isBottomBorderGroup)
                                            {
                                                styleName = StyleName.SmallBorderedCenteredNumber;
                                            }

                                            if (templateGroupCode == "CTC_V")
                                            {
                                                styleName = StyleName.SmallNegativeCenteredNumberOrangeBackground;
                                            }

                                            // Not-applicable company with categories: bordered
                                            // groups show "N/A", other non-mining groups show 0,
                                            // and mining groups stay empty.
                                            if (notApplicable[company.CompanyID])
                                            {
                                                if (!IsMiningGroupOrLossesGroup)
                                                {
                                                    if (isBottomBorderGroup)
                                                    {
                                                        cells.AddCell<string>(columns.ColumnIndex(columnName), "N/A", StyleName.SmallBorderedNotApplicableCenteredNumber, null, null, CellType.Number);
                                                    }
                                                    else
                                                    {
                                                        cells.AddCell(columns.ColumnIndex(columnName), 0, styleName, null, null, CellType.Number);
                                                    }
                                                }
                                            }
                                            else if (calcData.IsDesignatedEntity || !CTCLogic.CanSkipGroupForNonDesignatedEntity(templateGroupCode))
                                            {
                                                if (IsMiningGroupOrLossesGroup)
                                                {
                                                    if (currentCIC.HasMiningIncome && currentCIC.MineNumber > 0)
                                                    {
                                                        // CTC_O mining cross-check. The cell value is added
                                                        // to the GroupCapexAdjustment summary column whose
                                                        // name starts with the category's
                                                        // IncomeCategoryIdentifier (non-designated entities
                                                        // only) and compared with the totals row at two
                                                        // decimals. For example, 50 + 10 against 60 keeps
                                                        // the style, and against 61 switches to
                                                        // LinkedColumnHeadingCenteredNumber.
                                                        if (templateGroupCode == "CTC_O" && totalsRow != null)
                                                        {
                                                            DataColumn dataColumn = null;

                                                            TemplateGroup templateGroup = templateGroups.FilterByCode("CTC_GroupCapexAdjustment");
                                                            DataRow castRow = rowListsByGroup[GetCTCGroupKey(templateGroup)][0];

                                                            if (!calcData.IsDesignatedEntity)
                                                            {
                                                                string targetColumnName = currentCIC.IncomeCategoryIdentifier;
                                                                // SingleOrDefault throws if more than one column
                                                                // name starts with the identifier, and returns null
                                                                // when none does, in which case nothing is added.
                                                                dataColumn = castRow.Table.Columns.Cast<DataColumn>().SingleOrDefault(dc => dc.ColumnName.StartsWith(targetColumnName));
                                                            }

                                                            // The cast needs a decimal. A DBNull in this cell
                                                            // throws InvalidCastException.
                                                            decimal currentValue = (decimal)data;

                                                            if (dataColumn != null)
                                                            {
                                                                var currentRowValue = (decimal)castRow[dataColumn];
                                                                currentValue += currentRowValue;
                                                            }

                                                            if (Math.Round((decimal)totalsRow[columnName], 2) != Math.Round(currentValue, 2))
                                                            {
                                                                styleName = StyleName.LinkedColumnHeadingCenteredNumber;
                                                            }
                                                        }

                                                        cells.AddCell(columns.ColumnIndex(columnName), data, styleName, null, null, CellType.Number);
                                                    }
                                                }
                                                else if (calcData.CalcCreatedAfter142 == false || calcData.Company.IsCompanyDivision(calcData.TRYear) == false || calcData.IsDesignatedEntity == false || (templateGroupCode != "CTC_S" && templateGroupCode != "CTC_W"))
                                                {
                                                    if (templateGroupCode == "CTC_Gold_Mining_Tax_Rates_Breakdown" && calcData.IsDesignatedEntity && currentCIC.MineTypeID == MineTypeEnum.HardRock)
                                                    {
                                                        string goldMiningHeading = $"Mine {currentCIC.MineNumber}";
                                                        cells.AddCell<string>(columns.ColumnIndex(columnName), goldMiningHeading, StyleName.SmallCenteredNumber, null, null, CellType.Text);
                                                    }
                                                    else if (templateGroupCode == "CTC_T")
                                                    {
                                                        // CTC_T shows only categories whose IsRefined has a
                                                        // value.
                                                        if (currentCIC.IsRefined.HasValue)
                                                        {
                                                            cells.AddCell(columns.ColumnIndex(columnName), data, styleName, null, null, CellType.Number);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        cells.AddCell(columns.ColumnIndex(columnName), data, styleName, null, null, CellType.Number);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // One summary row is added per group, holding the cells of all three
                        // identifiers.
                        rows.AddRow(rowSeq++, null, true, null, true, null, null, null, null, null, cells);
                    }
                }

                // Detail rows are every row after the first. CTC_V and CTC_S show them only when
                // some category is a HardRock mine.
                if (rows4column2.Count > 1)
                {
                    if (templateGroupCode != "CTC_V" || anyNonDesignatedEntity)
                    {
                        if (templateGroupCode != "CTC_S" || anyNonDesignatedEntity)
                        {
                            IEnumerable<DataRow> rows4column2Filtered;

                            // CTC_B, CTC_D and CTC_E keep the table's row order. All other groups
                            // sort by the Sequence column, which must hold an int or the cast
                            // throws.
                            if (templateGroupCode == "CTC_B" || templateGroupCode == "CTC_D" || templateGroupCode == "CTC_E")
                            {
                                rows4column2Filtered = rows4column2.Skip(1);
                            }
                            else
                            {
                                rows4column2Filtered = rows4column2.Skip(1).OrderBy(x => (int)x["Sequence"]);
                            }

                            foreach (DataRow currentRow in rows4column2Filtered)
                            {
                                int sequenceDBValue = (int)currentRow["Sequence"];

                                if (templateGroupCode == "CTC_V")
                                {
                                    // The first three cells of each row are not checked. A cell
                                    // counts as empty when it is DBNull or a decimal divisible by
                                    // defaultFxRate, and since 0 is divisible, a row of zeros and
                                    // blanks is dropped. One value of 1.5 keeps the row, and so
                                    // does any non-decimal value.
                                    if (currentRow.ItemArray.Skip(3).All(x =>
                                                       {
                                                           switch (x)
                                                           {
                                                               case DBNull _: return true;
                                                               case decimal value:
                                                                   {
                                                                       return
                                                                           value == defaultFxRate
                                                                           || value % defaultFxRate == 0;
                                                                   }
                                                               default: return false;
                                                           }
                                                       }))
                                    {
                                        continue;
                                    }
                                }

                                cells = new CellList();
                                // The Item text is written as a label cell with no explicit style.
                                cells.AddCell(columns.ColumnIndex("Item"), currentRow["Item"], null, null, null, CellType.Label);

                                foreach (string identifier in new[] { "TR", "TA", "D" })
                                {
                                    // CTC_P rows with Sequence 5 or 7 get yellow totals. Their
                                    // company cells are unbordered through isBottomGoldLine below.
                                    if (templateGroupCode == "CTC_P" && (sequenceDBValue == 5 || sequenceDBValue == 7))
                                    {
                                        cells.AddCell(columns.ColumnIndex(GetCTCTotalKey(identifier)), currentRow[GetCTCTotalKey(identifier)], StyleName.YellowColumnHeadingCenteredNumberPositiveNegative, null, null, CellType.Number);
                                    }
                                    else if (templateGroupCode == "CTC_V" && sequenceDBValue == 1)
                                    {
                                        cells.AddCell(columns.ColumnIndex(GetCTCTotalKey(identifier)), currentRow[GetCTCTotalKey(identifier)], StyleName.SmallCenteredNumber, null, null, CellType.Number);
                                    }
                                    else if (templateGroupCode != "CTC_Gold_Mining_Tax_Rates_Breakdown"
                                        && !(templateGroupCode == "CTC_Income_Tax_Adjustment_Per_Gold_Mine_Breakdown" && currentRow["Item"].ToString() == "Tax rate Y"))
                                    {
                                        cells.AddCell(columns.ColumnIndex(GetCTCTotalKey(identifier)), currentRow[GetCTCTotalKey(identifier)], StyleName.SmallCenteredNumber, null, null, CellType.Number);
                                    }

                                    for (int stuffSeq = 0; stuffSeq < companies.Count; stuffSeq++)
                                    {
                                        Company company = companies[stuffSeq];

                                        if (isCapexAllocationGroup && !hasRefinedDataForCompany[company.CompanyID])
                                        {
                                            continue;
                                        }

                                        CompanyGroupTRCTCData calcData = companyGroupTRCTCData[stuffSeq];

                                        // CTC_V leaves out companies that have no categories.
                                        if (templateGroupCode != "CTC_V" || calcData.CICs.Count != 0)
                                        {
                                            StyleName styleName;

                                            if (calcData.CICs.Count == 0)
                                            {
                                                string columnName = GetCTCCompanyTotalKey(identifier, company);
                                                decimal? assessableLoss = currentRow.GetCellValue<decimal>(columnName);
                                                styleName = StyleName.SmallBorderedCenteredNumber;

                                                // A null value switches to the not-applicable text
                                                // style. The cell is still written as 0 through ??
                                                // 0.
                                                if (assessableLoss == null)
                                                {
                                                    styleName = StyleName.SmallBorderedNotApplicableCenteredNumberText;
                                                }

                                                if (notApplicable[company.CompanyID])
                                                {
                                                    // Not-applicable companies show "N/A" except in
                                                    // mining and loss groups, which leave the cell
                                                    // empty.
                                                    if (!IsMiningGroupOrLossesGroup)
                                                    {
                                                        cells.AddCell<string>(columns.ColumnIndex(columnName), "N/A", StyleName.SmallBorderedNotApplicableCenteredNumber, null, null, CellType.Number);
                                                    }
                                                }
                                                else if (!IsMiningGroupOrLossesGroup && templateGroupCode != "CTC_T" && (calcData.IsDesignatedEntity || !CTCLogic.CanSkipGroupForNonDesignatedEntity(templateGroupCode)))
                                                {
                                                    if (templateGroupCode == "CTC_V")
                                                    {
                                                        if (assessableLoss == defaultFxRate)
                                                        {
                                                            continue;
                                                        }
                                                    }

                                                    cells.AddCell(columns.ColumnIndex(columnName), assessableLoss ?? 0, styleName, null, null, CellType.Number);
                                                }
                                            }
                                            else
                                            {
                                                for (int currentCICSeq = 0; currentCICSeq < calcData.CICs.Count; currentCICSeq++)
                                                {
                                                    // As in the summary row, CTC_M fills only the first
                                                    // category of each company.
                                                    if (templateGroupCode == "CTC_M" && currentCICSeq > 0)
                                                    {
                                                        break;
                                                    }

                                                    Entities.CompanyIncomeCategory currentCIC = calcData.CICs[currentCICSeq];

                                                    string columnName = GetCTCCategoryTotalKey(identifier, company, currentCIC);

                                                    decimal? assessableLoss = currentRow.GetCellValue<decimal>(columnName);
                                                    styleName = StyleName.SmallBorderedCenteredNumber;

                                                    if (assessableLoss == null)
                                                    {
                                                        styleName = StyleName.SmallBorderedNotApplicableCenteredNumberText;
                                                    }

                                                    bool isBottomGoldLine = templateGroupCode == "CTC_P" && (sequenceDBValue == 5 || sequenceDBValue == 7);
                                                    if (isBottomGoldLine)
                                                    {
                                                        styleName = StyleName.SmallCenteredNumber;
                                                    }

                                                    // For a not-applicable company every cell reads
                                                    // "N/A". The exception is a bottom gold line in a
                                                    // mining group, which shows 0 in the unbordered
                                                    // style.
                                                    if (notApplicable[company.CompanyID])
                                                    {
                                                        if (!IsMiningGroupOrLossesGroup)
                                                        {
                                                            cells.AddCell<string>(columns.ColumnIndex(columnName), "N/A", StyleName.SmallBorderedNotApplicableCenteredNumber, null, null, CellType.Number);
                                                        }
                                                        else if (isBottomGoldLine)
                                                        {
                                                            cells.AddCell(columns.ColumnIndex(columnName), 0, styleName, null, null, CellType.Number);
                                                        }
                                                        else
                                                        {
                                                            cells.AddCell<string>(columns.ColumnIndex(columnName), "N/A", StyleName.SmallBorderedNotApplicableCenteredNumber, null, null, CellType.Number);
                                                        }
                                                    }
                                                    else if (IsMiningGroupOrLossesGroup)
                                                    {
                                                        if (currentCIC.HasMiningIncome && currentCIC.MineNumber > 0)
                                                        {
                                                            cells.AddCell(columns.ColumnIndex(columnName), assessableLoss ?? 0, styleName, null, null, CellType.Number);
                                                        }
                                                    }
                                                    else if (templateGroupCode == "CTC_T")
                                                    {
                                                        if (currentCIC.IsRefined.HasValue)
                                                        {
                                                            cells.AddCell(columns.ColumnIndex(columnName), assessableLoss ?? 0, styleName, null, null, CellType.Number);
                                                        }
                                                    }
                                                    else if (templateGroupCode == "CTC_V")
                                                    {
                                                        // CTC_V fills only HardRock categories whose value
                                                        // is not the marker. Rows with Sequence 2 get an
                                                        // orange background.
                                                        if (assessableLoss != defaultFxRate && currentCIC.MineTypeID == MineTypeEnum.HardRock)
                                                        {
                                                            styleName = StyleName.SmallBorderedCenteredNumber;

                                                            if (sequenceDBValue == 2)
                                                            {
                                                                styleName = StyleName.SmallBorderedCenteredNumberOrangeBackground;
                                                            }

                                                            cells.AddCell(columns.ColumnIndex(columnName), assessableLoss ?? 0, styleName, null, null, CellType.Number);
                                                        }
                                                    }
                                                    else if (calcData.IsDesignatedEntity || !CTCLogic.CanSkipGroupForNonDesignatedEntity(templateGroupCode))
                                                    {
                                                        // In the assessable loss breakdown, continue moves
                                                        // on to the next category and leaves this cell
                                                        // empty. Items ending in "identify value" are always
                                                        // left empty, mining categories skip the
                                                        // break10BNegatives items, and non-mining categories
                                                        // skip mining adjustment items.
                                                        if (templateGroupCode == "CTC_Assessable_Loss_Adjustment_Breakdown")
                                                        {
                                                            if (currentRow["Item"].ToString().EndsWith("identify value"))
                                                            {
                                                                continue;
                                                            }
                                                            else if (currentCIC.HasMiningIncome)
                                                            {
                                                                if (break10BNegatives.Contains(currentRow["Item"].ToString()))
                                                                {
                                                                    continue;
                                                                }
                                                            }
                                                            else if (CTCLogic.IsMiningAdjustmentsItem(currentRow["Item"].ToString()))
                                                            {
                                                                continue;
                                                            }
                                                        }

                                                        // Listed items replace the bordered style with the
                                                        // plain one, including the not-applicable text style
                                                        // chosen for a null value.
                                                        if (break10BPositives.Contains(currentRow["Item"].ToString()))
                                                        {
                                                            styleName = StyleName.SmallCenteredNumber;
                                                        }

                                                        cells.AddCell(columns.ColumnIndex(columnName), assessableLoss ?? 0, styleName, null, null, CellType.Number);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // One detail row is added per source row, holding the cells of all
                                // three identifiers.
                                rows.AddRow(rowSeq++, null, true, null, true, null, null, null, null, null, cells);
                            }
                        }
                    }
                }
            }

            columns.Sort();
            rows.Sort();

            PrintData printData = new PrintData();
            // Print settings: one heading column and two heading rows, in landscape orientation.
            printData.HeadingColumns = 1;
            printData.HeadingRows = 2;
            printData.Landscape = true;

            RenveFenStyleList styleList = await GlobalLogic.GetGlobalStyleList(db);

            // The metadata order is: calculation type, general options, date range, group,
            // reporting currency, group TR year, company copies, and then per-company TR year
            // copies, which stay parallel to the company copies.
            XmlList d1 = new XmlList("d");
            d1.Add(calcType);
            d1.Add(generalCalcOptions);
            d1.Add(p1DateRange);
            d1.Add(groupSimpleCopy);
            d1.Add(reportingCurrencySimpleCopy);
            d1.Add(trYearSimpleCopy);
            d1.Add(companySimpleCopies);
            d1.Add(trYearSimpleCopies);

            Grid grid = new Grid()
            {
                PrintData = printData,
                Styles = styleList,
                Columns = columns,
                Rows = rows,
            };

            // The metadata list and the grid are returned together. The style list is the global
            // one loaded from the database.
            GridResult gridResult = new GridResult(d1, grid);
            return gridResult;
        }
        #endregion
    }
}
