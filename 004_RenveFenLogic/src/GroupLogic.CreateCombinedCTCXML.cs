/*
 * Builds the combined current tax calculation grid for one group and tax period. It has Item and
 * Total columns, then one column per accessible company, or one per income category for a company
 * that has any. CreateCombinedCTCXML first gathers each company's data while reporting progress,
 * derives group-wide flags from that data, and asks CreateCombinedCTCTableNew for the data rows
 * keyed by template group. It then writes heading rows, walks those groups through a chain of skip
 * rules and styling checks, and sorts columns and rows. The result pairs an XML list of
 * calculation metadata, with merged capex workbooks when asked for, with the grid.
 */
using Serilog;
using Serilog.Context;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Helpers;
using RenveFen.Utilities;
using RenveFen.Utilities.WaitOperations;

namespace RenveFen.Logic
{
    public static partial class GroupLogic
    {
        /// <summary>
        /// Companies come from those in the group that are accessible to currentUserID.
        /// returnCapexBreakdowns is passed to the table builder, and when set the merged capex
        /// workbook is added to the result. showDetail adds a suffix to the title row and mapping
        /// detail under group CTC_B.
        /// </summary>
        static async public Task<GridResult> CreateCombinedCTCXML(IRenveFenDbContext db, int groupID, int taxPeriodID, bool returnCapexBreakdowns = false, int currentUserID = 0, bool showDetail = false)
        {
            // In group CTC_V a cell equal to this value counts as having no value. A sub row made
            // only of such cells is dropped, and single cells holding it are left out.
            const int missingValue = -987654321;

            await GlobalLogic.GetPercentageDecimalPlaces(db);
            await GlobalLogic.CreatePercentageFormat(db);

            // The reporting currency's ID is passed to each company's data load, and its code
            // appears in every currency heading cell.
            var group = DatabaseSelector.SelectGroup(db, groupID);
            var reportingCurrency = DatabaseSelector.SelectCurrency(db, group.ReportingCurrencyID);

            // The order of this list fixes the order of all per-company work below.
            // companiesCTCData, ctcCalcHeaders, the heading entries and the columns are all built
            // in this order, so companies[i] and companiesCTCData[i] always refer to the same
            // company.
            var companies = await FetchHelper.SelectCompaniesAccessibleByGroupAndUser(db, groupID, currentUserID);
            var taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodID);

            DatabaseSelector.SelectTaxYear(db, taxPeriod.TaxYearID);
            DatabaseSelector.SelectCICRatesByTaxPeriod(db, taxPeriod.TaxPeriodID);

            // The groups of the single current tax calculation template are used later only for
            // lookups by code: once in the skip test and once to build keys into dataTableData.
            var ctcTemplate = DatabaseSelector.SelectTemplateByName(db, "Current Tax Calculation");
            var ctcTemplateGroups = DatabaseSelector.SelectTemplateGroupsByTemplate(db, ctcTemplate.TemplateID)
                ;
            // Holds the group's gold mining rate checks. Any entry flagged IsGoldMiningDifference
            // replaces the label of "170/X" items with a fixed mismatch message.
            var designatedEntityGoldMiningTaxRateList
                = GetDesignatedEntityGoldMiningTaxRateCheck(db, group.GroupID);

            // companiesCTCData and ctcCalcHeaders get one entry per company, in company order.
            // notApplicable is keyed by CompanyID instead of by position.
            List<CompanyGroupCTCData> companiesCTCData = new List<CompanyGroupCTCData>();
            var notApplicable = new Dictionary<int, bool>();
            List<RenveFen.Framework.Model.Entities.CalcHeader> ctcCalcHeaders = new List<RenveFen.Framework.Model.Entities.CalcHeader>();
            List<int> functionalCurrencyIDs = new List<int>();

            bool hasGroupCBCAvailable = false;

            // Progress is sent once before the loop and once per company with its zero-based
            // index. For n companies the task therefore moves through steps 0 to n - 1 out of n.
            WaitOperationUpdateChannel waitOperationUpdate = WaitOperationUpdateChannel.GetWaitOperationUpdateChannel();
            MeasuredWaitOperationTask measuredTask = WaitOperationUpdateChannel.CreateMeasuredTask("Combined CTC Progress:", companies.Count);

            await waitOperationUpdate.SendUpdateAsync(measuredTask);

            for (int companyIndex = 0; companyIndex < companies.Count; companyIndex++)
            {
                var company = companies[companyIndex];

                await waitOperationUpdate.SendUpdateAsync(measuredTask.UpdateTask($"Processing: {company.CompanyName}", companyIndex));

                // Loads one company's CTC data for this group and period, given the reporting
                // currency. Every per-company read below goes through this object.
                CompanyGroupCTCData companyGroupCtcData
                    = await GetCTCGroupDataForCompany(db, company, group.GroupID, taxPeriodID, reportingCurrency.CurrencyID);

                companiesCTCData.Add(companyGroupCtcData);

                // Sorting ascending by DateModified and taking one keeps the earliest-modified CIC
                // rate of the current company. When the company has no rates the loop below writes
                // nothing and the label stays as it is.
                var cicRates = (from x in companyGroupCtcData.CICRates
                                orderby x.DateModified
                                select x).Take(1);

                // Walks every company collected so far, not only the one just added. An item
                // already relabelled no longer reads "170/X" and is left alone. An item still
                // showing "170/X" because its own company had no rate picks up the rate of a later
                // company.
                foreach (var ctcData in companiesCTCData)
                {
                    foreach (var item in ctcData.CTCCalcItems)
                    {
                        if (item.DisplayText == "170/X")
                        {
                            foreach (var rate in cicRates)
                            {
                                // The label is the rate times five, with up to two decimals. For
                                // example, a rate of 28 gives "140/X" and a rate of 27.5 gives
                                // "137.5/X".
                                item.DisplayText = $"{rate.GoldMiningTaxRate * 5:0.##}/X";
                            }

                            // A flagged check overrides the rate label with a fixed message,
                            // whatever rate was written just above.
                            if (designatedEntityGoldMiningTaxRateList.Count >= 1)
                            {
                                foreach (var designatedEntityGoldMiningTaxRateCheck in designatedEntityGoldMiningTaxRateList)
                                {
                                    if (designatedEntityGoldMiningTaxRateCheck.IsGoldMiningDifference)
                                    {
                                        item.DisplayText = "The Gold mining rate of this company do not match\n with the one for the other companies";
                                    }
                                }
                            }
                        }
                    }
                }

                // Duplicates are removed after the loop, so for now this list may hold the same ID
                // many times.
                functionalCurrencyIDs.Add(companyGroupCtcData.FunctionalCurrency.CurrencyID);

                // A company whose calc header has CreatedByUserID 0 is marked not applicable. From
                // then on its cells show "N/A", or are left blank in mining groups.
                notApplicable[company.CompanyID] = (companyGroupCtcData.CalcHeader.CreatedByUserID == 0);

                // A single company with a user-created CBC is enough to set the group flag that
                // goes out in GeneralCalcOptions.
                if (companyGroupCtcData.CBC.CreatedByUserID != 0)
                {
                    hasGroupCBCAvailable = true; 
                }

                // A null placeholder keeps ctcCalcHeaders aligned with companies by index. When
                // the ccl list is built, the null becomes an empty CurrentCalculation.
                if (notApplicable[company.CompanyID])
                {
                    ctcCalcHeaders.Add(null);
                }
                else
                {
                    ctcCalcHeaders.Add(companyGroupCtcData.CalcHeader);
                }
            }

            // True when any income category has IsRefined set, whether it is true or false. The
            // flag feeds the skip test for template groups.
            bool thereAreCompaniesWithRefining = companiesCTCData.Any(cd =>
                    cd.CICs.Any(cic =>
                        cic.IsRefined.HasValue
                    )
                );

            // For example, three companies with functional currency IDs 1, 1 and 2 leave {1, 2},
            // so hasForeignCurrencies is true. IDs 1, 1 and 1 leave one entry, so it is false.
            functionalCurrencyIDs = functionalCurrencyIDs.Distinct().ToList(); 
            
            bool hasForeignCurrencies = (functionalCurrencyIDs.Count > 1);

            // This flag is true as soon as any company has any category with mining income and a
            // mine number above zero. It turns on mine labels in the heading row and feeds the
            // group skip test.
            bool thereAreOnlyMultipleCompaniesWithMining = companiesCTCData.Any(cd =>
                cd.CICs.Any(cic => cic.HasMiningIncome && cic.MineNumber > 0)
            );

            // Each company is queried in turn. The flag is true only when every company returns a
            // non-null result, and it is also true for an empty company list, as All is for no
            // elements.
            bool hasUnrefinedCategories = await companiesCTCData.ToAsyncEnumerable()
                .AllAwaitAsync(async cic => await db.SelectUnrefinedCategoriesForCompany(cic.Company) != null);

            // The flag needs both the unrefined-categories flag and at least one isolated income
            // category somewhere in the group.
            bool isGroupAlreadyConsolidated = hasUnrefinedCategories && companiesCTCData.Any(cd =>
                cd.CICs.Any(cic =>
                    cic.IsIsolated
                )
            );

            // Because && binds tighter than ||, a company matches when it is not a division and
            // has an isolated category, or when its calculation is not CalcCreatedAfter142. The
            // flag decides whether CTC_S and CTC_W are shown and turns on the per gold mine
            // warnings.
            bool oneOfCompaniesAssessableLossDoNotAllow 
                    = companiesCTCData.Any(x => !x.Company.IsCompanyDivision(x.TaxPeriod) 
                        && x.CICs.Any(cic => cic.IsIsolated) || !x.CalcCreatedAfter142);

            List<int> designatedEntityIds = db.Group
                    .Where(x => x.DesignatedEntityCompanyID != null)
                    .Select(x => x.DesignatedEntityCompanyID.Value).Distinct()
                    .ToList();

            // Both flags are per-company predicates over companiesCTCData. The first lets groups
            // reserved for designated entities through. The second, together with
            // hasMineCBCLimitationRow, decides on the company assessable loss breakdown and on the
            // styling of CTC_I.
            bool thereAreDesignatedEntititeAreadyConsolidated = companiesCTCData.Any(IsDesignatedEntityAlreadyConsolidated);

            bool thereAnyIncomeCategoyWithMineTypeEnumForPerGoldMine 
                = companiesCTCData.Any(cd => cd.CICs.Any(cic => cic.MineTypeID == MineTypeEnum.PerGoldMine));

            bool anyDesignatedEntityCICWithGoldMiningRate 
                = companiesCTCData.Any(IsDesignatedEntityCICWithGoldMiningRate);

            // Returns a tuple with these items: data rows per template group key, capex breakdown
            // values keyed by "Total" and by column name, a per-company flag dictionary, mapping
            // breakdown rows, mapping total rows, and, as Item6, capex workbooks that are read
            // only when returnCapexBreakdowns is set.
            var dataTableDataTuple = await CreateCombinedCTCTableNew(
                    db, taxPeriodID, companies, companiesCTCData, 
                    hasForeignCurrencies, 
                    thereAreOnlyMultipleCompaniesWithMining,
                    hasUnrefinedCategories,
                    isGroupAlreadyConsolidated,
                    currentUserID, returnCapexBreakdowns, 
                    true);

            var dataTableData = dataTableDataTuple.Item1; 
            var capexBreakdowns = dataTableDataTuple.Item2; 
            // Unlike notApplicable, a true value here keeps the company in capex allocation
            // groups. Companies with false get no cells in those groups.
            var newNotApplicable = dataTableDataTuple.Item3; 
            var ctcBreakdowns = dataTableDataTuple.Item4; 
            var itemsForTotalRows = dataTableDataTuple.Item5; 

            // CalcType carries the calculation name together with the number, percentage and
            // exchange rate formats read from the database.
            CalcType calcType = new CalcType() { Value = "Group_Combined_CTC" };

            string numberFormat = await GlobalLogic.CreateNumberFormat(db);
            calcType.NumberFormat = numberFormat; 
            string percentageFormat = await GlobalLogic.CreatePercentageFormat(db);
            calcType.PercentageFormat = percentageFormat;
            string exchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db);
            calcType.ExchangeRateFormat = exchangeRateFormat;

            var currentCalculation = calcType;

            // The end date is written as the day without a leading zero, the short month name and
            // the four-digit year.
            GeneralCalcOptions generalCalcOptions = new GeneralCalcOptions
            {
                Title = "Comb. CTC - [" + group.GroupName + " - Ending: " + taxPeriod.EndDate.ToString("d MMM yyyy") + "]",
                GroupCBCAvailable = hasGroupCBCAvailable
            };

            // Start and end dates of the group's tax period for the XML result.
            XmlList returnXmlListDocument = new XmlList("dl")
            {
                new StartDate { Value = taxPeriod.StartDate },
                new EndDate { Value = taxPeriod.EndDate },
            };

            // Copies into the data-layer types that go into the XML list. The reporting currency
            // is copied into a ReportingCurrency held in the variable named functionalCurrency.
            var newGroup = InitHelper.CopyFrom(new RenveFen.Data.Group(), group);
            RenveFen.Data.Currency functionalCurrency = InitHelper.CopyFrom(new RenveFen.Data.ReportingCurrency(), reportingCurrency);
            var period = InitHelper.CopyFrom(new RenveFen.Data.TaxPeriod(), taxPeriod);
            XmlList resultColumnsForHeadings = new XmlList("col");
            foreach (var company in companies) resultColumnsForHeadings.Add(InitHelper.CopyFrom(new RenveFen.Data.Company(), company));
            XmlList currentCalculationList = new XmlList("ccl");
            // One ccl entry per company, in company order. A not applicable company gets an empty
            // CurrentCalculation, so positions still line up with the col list.
            foreach (var currentCalc in ctcCalcHeaders)
            {
                if (currentCalc == null)
                {
                    currentCalculationList.Add(new CurrentCalculation());
                }
                else
                {
                    currentCalculationList.Add(InitHelper.CopyFrom(new CurrentCalculation(), currentCalc));
                }
            }

            // Only the first designated entity found is checked for a limitation row. Without one
            // the flag stays false and the company assessable loss breakdown group is dropped.
            var designatedEntity = companiesCTCData.FirstOrDefault(x => x.IsDesignatedEntity);

            bool hasMineCBCLimitationRow = false;
            if (designatedEntity != null)
            {
                hasMineCBCLimitationRow = AssessableLossGeneralUtils.ContainsLimitationRow(designatedEntity.CTCCalcGroups, designatedEntity.CTCCalcItems);
            }

            // Item and Total take indexes 0 and 1, and company columns follow from 2. Each column
            // name is also its lookup key: "{name}::{CompanyID}" for a company without categories,
            // and "{name}{CategoryDescription}::{CompanyID}::{CompanyIncomeCategoryID}" for each
            // category. Company Alpha with ID 7 and category Gold with ID 12 gives
            // "AlphaGold::7::12". Every ColumnIndex call and DataRow read below rebuilds this same
            // string.
            ColumnList grid1Columns = new ColumnList();
            int counter = 0;
            grid1Columns.AddColumn<string>(counter++, "Item", 200, Column.ColumnTypes.TextBox, 50, 10, null, null, null, null, true, true, DataGridViewColumnSortMode.NotSortable);
            grid1Columns.AddColumn<decimal>(counter++, "Total", 70, Column.ColumnTypes.TextBox, 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);

            for (int i = 0; i < companies.Count; i++)
            {
                var company = companies[i];

                var currentCompanyGroupCTCData = companiesCTCData[i];

                var companyDTO = InitHelper.CopyFrom(new RenveFen.Data.Company(), company);

                var currentCalcHeaderDTO = InitHelper.CopyFrom(new CurrentCalculation(), currentCompanyGroupCTCData.CalcHeader);

                // Every column of one company carries the same XML pair of company and calc
                // header. Unlike the ccl list, the header is copied here even for a not applicable
                // company.
                XmlList currentColumnXmlDataSet = new XmlList("d") { companyDTO, currentCalcHeaderDTO };

                // A company without income categories gets a single column. Otherwise it gets one
                // column per category, in the order of its CICs.
                if (currentCompanyGroupCTCData.CICs.Count == 0)
                {
                    string colName = string.Format("{0}::{1}", currentCompanyGroupCTCData.Company.CompanyName, currentCompanyGroupCTCData.Company.CompanyID);

                    grid1Columns.AddColumn<decimal>(counter++, colName, 70, Column.ColumnTypes.TextBox, 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable, currentColumnXmlDataSet);
                }
                else
                {
                    for (int j = 0; j < currentCompanyGroupCTCData.CICs.Count; j++)
                    {
                        var incomeCategory = currentCompanyGroupCTCData.CICs[j];

                        string colName = string.Format("{0}{1}::{2}::{3}", company.CompanyName, incomeCategory.CategoryDescription, incomeCategory.CompanyID, incomeCategory.CompanyIncomeCategoryID);

                        grid1Columns.AddColumn<decimal>(counter++, colName, 70, Column.ColumnTypes.TextBox, 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable, currentColumnXmlDataSet);
                    }
                }
            }

            RowList grid1Rows = new RowList();
            CellList grid1CellList = new CellList();

            int rowCounter = 0;

            // Item texts in the assessable loss adjustment breakdown whose cells get the highlight
            // style instead of the row style.
            List<string> groupCodesForAfterTotalHasBeenCalculated = new List<string> {
                "Divisional taxable income post company adjustments",
                "Divisional taxable income after non-mining allocations",
                "Total after trade loss allocation",
                "Assessable loss reallocated",
                "Assessable loss recognised",
                "Divisional taxable income after inter-mine mining allocations",
                "Divisional taxable income after ring-fenced mining allocations"
            };

            // Item texts in the same breakdown that are left blank for income categories with
            // mining income.
            List<string> groupCodesForAssessableLossAdjustments = new List<string> {
                "Non-mining profitable",
                "Non-mining loss making",
                "Allocation of non-mining losses to non-mining profits",
                "Allocation of non-mining profit to non-mining losses"
            };

            string title = string.Empty;
            if (showDetail)
            {
                title = " (with Mapping Detail)";
            }

            // The title cell spans every column, because its last argument is grid1Columns.Count.
            grid1CellList = new CellList();
            grid1CellList.AddCell<string>(grid1Columns.ColumnIndex("Item"), "Combined Current Tax Calculation" + title + " [" + group.GroupName + " - Ending: " + taxPeriod.EndDate.ToString("d MMM yyyy") + "]", StyleName.HeadingTitle, grid1Columns.Count);
            // Row indexes come from rowCounter, which grows by one for every row added, including
            // rows without cells.
            grid1Rows.AddRow(rowCounter++, null, true, true, true, null, null, null, null, null, grid1CellList);


            // In the heading row the Item column stays empty, and each company column gets a
            // header of several lines.
            grid1CellList = new CellList();
            grid1CellList.AddCell<string>(grid1Columns.ColumnIndex("Total"), "Total", StyleName.Total);
            for (int i = 0; i < companies.Count; i++)
            {
                var company = companies[i];

                var currentCompanyGroupCTCData = companiesCTCData[i];
                string factionalPercentageString = string.Empty;

                // A partial inclusion adds the percentage on its own line, with up to ten decimals
                // and no trailing zeros. For example, 62.5 shows as "62.5". An inclusion of 100
                // adds nothing.
                if (company.InclusionPercentage != 100)
                {
                    factionalPercentageString = "\n" + company.InclusionPercentage.ToString("0.##########");
                }

                if (currentCompanyGroupCTCData.CICs.Count == 0)
                {
                    string colName = string.Format("{0}::{1}", currentCompanyGroupCTCData.Company.CompanyName, currentCompanyGroupCTCData.Company.CompanyID);

                    grid1CellList.AddCell<string>(grid1Columns.ColumnIndex(colName), currentCompanyGroupCTCData.Company.CompanyName + "\nTotal\nDr / (Cr)" + factionalPercentageString, StyleName.Total);
                }
                else
                {
                    foreach (var incomeCategory in currentCompanyGroupCTCData.CICs)
                    {
                        string colName = string.Format("{0}{1}::{2}::{3}", currentCompanyGroupCTCData.Company.CompanyName, incomeCategory.CategoryDescription, incomeCategory.CompanyID, incomeCategory.CompanyIncomeCategoryID);
                        
                        string refiningMineDescription = string.Empty;
                        
                        // Mine labels appear only when some company has a mining category with a
                        // mine number, and then only on such categories. A new mine shows as, for
                        // example, "Mine 3 (New)".
                        if (thereAreOnlyMultipleCompaniesWithMining && incomeCategory.HasMiningIncome && incomeCategory.MineNumber > 0)
                        {
                            refiningMineDescription = incomeCategory.IsNewMine ? $"\nMine {incomeCategory.MineNumber} (New)" : $"\nMine {incomeCategory.MineNumber}";
                        }
                        
                        var header = $"{currentCompanyGroupCTCData.Company.CompanyName}\n{incomeCategory.CategoryDescription}{refiningMineDescription}\nDr / (Cr){factionalPercentageString}";
                        
                        grid1CellList.AddCell<string>(grid1Columns.ColumnIndex(colName), header, StyleName.Total); 
                    }
                }
            }
            grid1Rows.AddRow(rowCounter++, null, true, true, true, null, null, null, null, null, grid1CellList);

            // True when no company has a true flag, including when the dictionary is empty. Every
            // capex allocation group is then dropped from the grid.
            bool newNotApplicableForAll = newNotApplicable.All(c => !c.Value); 

            // End-date row: each company shows its own period end date. The cell gets the mismatch
            // style when its date part differs from the group's period end date, and not
            // applicable companies show "N/A".
            grid1CellList = new CellList();
            for (int i = 0; i < companies.Count; i++)
            {
                var company = companies[i];

                if (notApplicable[company.CompanyID])
                {
                    AddNotApplicableCells(grid1CellList, grid1Columns, company.CompanyName, company.CompanyID, companiesCTCData[i]);
                    continue;
                }

                var currentCompanyGroupCTCData = companiesCTCData[i];

                if (currentCompanyGroupCTCData.CICs.Count == 0)
                {
                    string colNameText = string.Format("{0}::{1}", currentCompanyGroupCTCData.Company.CompanyName, currentCompanyGroupCTCData.Company.CompanyID);

                    StyleName columnStyle = StyleName.Total; 
                    if (currentCompanyGroupCTCData.TaxPeriod.EndDate.Date != taxPeriod.EndDate.Date)
                    {
                        columnStyle = StyleName.DataGridCellDateMismatch;
                    }

                    grid1CellList.AddCell<string>(grid1Columns.ColumnIndex(colNameText), currentCompanyGroupCTCData.TaxPeriod.EndDate.ToString("dd-MMM-yyyy"), columnStyle);
                }
                else
                {
                    foreach (var incomeCategory in currentCompanyGroupCTCData.CICs)
                    {
                        string colNameText = string.Format("{0}{1}::{2}::{3}", company.CompanyName, incomeCategory.CategoryDescription, incomeCategory.CompanyID, incomeCategory.CompanyIncomeCategoryID);

                        StyleName columnStyle = StyleName.Total; 
                        if (currentCompanyGroupCTCData.TaxPeriod.EndDate.Date != taxPeriod.EndDate.Date)
                        {
                            columnStyle = StyleName.DataGridCellDateMismatch;
                        }

                        grid1CellList.AddCell<string>(grid1Columns.ColumnIndex(colNameText), currentCompanyGroupCTCData.TaxPeriod.EndDate.ToString("dd-MMM-yyyy"), columnStyle);
                    }
                }
            }
            grid1Rows.AddRow(rowCounter++, null, true, true, true, null, null, null, null, null, grid1CellList);


            // Currency row: each column shows the company's functional currency code beside the
            // group's reporting currency code.
            grid1CellList = new CellList();
            for (int i = 0; i < companies.Count; i++)
            {
                var company = companies[i];

                if (notApplicable[company.CompanyID])
                {
                    AddNotApplicableCells(grid1CellList, grid1Columns, company.CompanyName, company.CompanyID, companiesCTCData[i]);
                    continue;
                }

                var currentCompanyGroupCTCData = companiesCTCData[i];

                string colNameText = string.Empty;

                if (currentCompanyGroupCTCData.CICs.Count == 0)
                {
                    colNameText = string.Format("{0}::{1}", currentCompanyGroupCTCData.Company.CompanyName, currentCompanyGroupCTCData.Company.CompanyID);

                    grid1CellList.AddCell<string>(grid1Columns.ColumnIndex(colNameText), "FC: " + currentCompanyGroupCTCData.FunctionalCurrency.CurrencyCode + " // RC: " + reportingCurrency.CurrencyCode, StyleName.HeadingCellHighlight);
                }
                else
                {
                    foreach (var incomeCategory in currentCompanyGroupCTCData.CICs)
                    {
                        colNameText = string.Format("{0}{1}::{2}::{3}", company.CompanyName, incomeCategory.CategoryDescription, incomeCategory.CompanyID, incomeCategory.CompanyIncomeCategoryID);

                        grid1CellList.AddCell<string>(grid1Columns.ColumnIndex(colNameText), "FC: " + currentCompanyGroupCTCData.FunctionalCurrency.CurrencyCode
                            + " // RC: " + reportingCurrency.CurrencyCode, StyleName.HeadingCellHighlight);
                    }
                }
            }
            grid1Rows.AddRow(rowCounter++, null, true, true, true, null, null, null, null, null, grid1CellList);

            // Each entry holds the rows of one template group. The first row is its summary line
            // and any further rows are its sub rows. Rows are numbered in the order the entries
            // are enumerated.
            foreach (var data in dataTableData)
            {
                // The group code is the key without its first three characters, so a key shorter
                // than three characters throws here.
                string groupCode = data.Key.Substring(3);

                // Capex allocation groups are dropped when no company is flagged in
                // newNotApplicable. Otherwise only the flagged companies get cells in them.
                bool isCapexAllocationGroup = CTCLogic.IsCapexAllocationGroup(groupCode);

                if (newNotApplicableForAll && isCapexAllocationGroup) { continue; }

                // No guarantee that the groups are on the set of TemplateGroup 
                // passed in, in this case the list of template groups for the 
                // single current tax calculation template.  There is a comparison
                // of the code values here to try and a get match against something 
                // that could be skipped.  It will work with the capex allocation groups
                // that were provided at the time of writing. 
                if (CTCLogic.CanSkipGroupForCombined(ctcTemplateGroups.FilterByCode(groupCode), thereAreOnlyMultipleCompaniesWithMining,
                    hasForeignCurrencies, isGroupAlreadyConsolidated,
                    thereAreCompaniesWithRefining, thereAnyIncomeCategoyWithMineTypeEnumForPerGoldMine, 
                    true)) continue;

                // Groups reserved for designated entities are shown only when some company is a
                // designated entity that is already consolidated.
                if (CTCLogic.CanSkipGroupForNonDesignatedEntity(groupCode) && !thereAreDesignatedEntititeAreadyConsolidated)
                {
                    continue;
                }

                // Gold mining groups for designated entities need at least one income category of
                // the PerGoldMine mine type.
                if (CTCLogic.CanSkipGroupForNonGoldMiningDesignatedEntity(groupCode)
                    && thereAnyIncomeCategoyWithMineTypeEnumForPerGoldMine == false)
                {
                    continue;
                }

                // CTC_S and CTC_W appear only when oneOfCompaniesAssessableLossDoNotAllow is true.
                if (oneOfCompaniesAssessableLossDoNotAllow == false && (groupCode == "CTC_S" || groupCode == "CTC_W"))
                {
                    continue;
                }

                // These three groups never appear in this grid.
                if (groupCode == "CTC_IncomeTaxPreAdjustment" 
                    || groupCode == "CTC_IncomeTaxAdjustment"
                    || groupCode == "CTC_Income_Recognised")
                {
                    continue;
                }

                // Mining groups show values only in mining categories with a mine number, and
                // never in companies without categories.
                bool isMiningGroup = CTCLogic.IsMiningGroup(groupCode) || CTCLogic.IsMiningAdjustmentsGroup(groupCode);

                // Every group that reaches this point is preceded by a row without cells.
                grid1Rows.AddRow(rowCounter++, null, true, null, null, null, null, null, null, null, null);

                var arrA = data.Value;
                // row is null when the group has no rows. Breakdown groups read row["Item"] below,
                // so they need at least one row.
                DataRow row = arrA.FirstOrDefault();

                // Groups in this list get a heading row that spans the grid instead of a summary
                // line. Their values come only from the sub rows further down.
                List<string> breakdownGroupCodes = new List<string> {
                    "CTC_Group_Capex_Adjustment_Breakdown",
                    "CTC_Assessable_Loss_Adjustment_Breakdown",
                    "CTC_Income_Tax_Adjustment_Per_Gold_Mine_Breakdown",
                    "CTC_Gold_Mining_Tax_Rates_Breakdown"
                };

                // The company assessable loss breakdown is shown only when there is both a
                // limitation row for the designated entity and a designated entity category with a
                // gold mining rate. Otherwise the group is dropped.
                if (hasMineCBCLimitationRow && anyDesignatedEntityCICWithGoldMiningRate)
                {
                    breakdownGroupCodes.Add("CTC_Company_Assessable_Loss_Breakdown");
                }
                else if (groupCode == "CTC_Company_Assessable_Loss_Breakdown")
                {
                    continue;
                }

                if (breakdownGroupCodes.Contains(groupCode))
                {
                    grid1CellList = new CellList();
                    grid1CellList.AddCell<string>(0, row["Item"].ToString(), StyleName.BreakdownHeading, grid1Columns.Count, null, CellType.DirectInput);
                    grid1Rows.AddRow(rowCounter++, null, true, null, true, null, null, null, null, null, grid1CellList);

                    // An extra row labels each mining category column of designated entities with
                    // its mine number, for example "Mine 2". All other columns in this row stay
                    // empty.
                    if (groupCode == "CTC_Gold_Mining_Tax_Rates_Breakdown")
                    {
                        grid1CellList = new CellList();

                        foreach (var company in companies)
                        {
                            // Single matches by CompanyID and throws if the ID appears more than
                            // once, or not at all, in companiesCTCData.
                            var companyGroupCtcData = companiesCTCData.Single(x => x.Company.CompanyID == company.CompanyID);

                            if (companyGroupCtcData.IsDesignatedEntity)
                            {
                                foreach (var incomeCategory in companyGroupCtcData.CICs.Where(x => x.HasMiningIncome))
                                {
                                    string colName = string.Format("{0}{1}::{2}::{3}", company.CompanyName, incomeCategory.CategoryDescription, incomeCategory.CompanyID, incomeCategory.CompanyIncomeCategoryID);

                                    grid1CellList.AddCell<string>(grid1Columns.ColumnIndex(colName), $"Mine {incomeCategory.MineNumber}", StyleName.ValueCalculationHighlight, null, null, CellType.DirectInput);
                                }
                            }
                        }

                        grid1Rows.AddRow(rowCounter++, null, true, null, null, null, null, null, null, null, grid1CellList);
                    }
                }
                else if (groupCode != "CTC_P")
                {
                    // row is null for an empty group; the checks below then skip it.
                    string colDescr = row?["Item"].ToString();
                    if (groupCode == "CTC_I") colDescr = "Assessable loss allowed";

                    if (row != null)
                    {
                        grid1CellList = new CellList();
                        grid1CellList.AddCell(grid1Columns.ColumnIndex("Item"), colDescr
                            , StyleName.DataGridCellOdd, null, null, CellType.DirectInput);
                    }

                    // arrA.Count > 0 exactly when row is non-null, so the cells below go into the
                    // list created just above.
                    if (arrA.Count > 0)
                    {
                        // The total cell starts in the light style and turns to a warning when one
                        // of the checks below fails.
                        StyleName styleName = StyleName.ValueCalculationLight;

                        // Hacky part that will need to be in a dependency.

                        if (groupCode == "CTC_K")
                        {
                            // Rounding to two decimals means a total of -0.004 counts as zero and
                            // gives no warning, while -0.006 rounds to -0.01 and does.
                            decimal? totalCorpLimitation = row.GetCellValue<decimal>("Total");
                            if (totalCorpLimitation.HasValue && decimal.Round(totalCorpLimitation.Value, 2) < 0)
                            {
                                styleName = StyleName.ValueCalculationLightWarning;
                            }
                        }

                        if (groupCode == "CTC_O" || groupCode == "CTC_GroupCapexAdjustment")
                        {
                            // The capex breakdown total must equal CTC_O's total plus
                            // CTC_GroupCapexAdjustment's total at two decimals. For example,
                            // 1000.00 plus 250.00 matches a breakdown total of 1250.004, but
                            // against 1250.01 the total gets the warning style. Both groups must
                            // be in dataTableData with a row, or the lookup throws.
                            if (capexBreakdowns != null)
                            {
                                var groupCode_O = ctcTemplateGroups.FilterByCode("CTC_O");
                                DataRow capexAdjustmentRow = dataTableData[GetCTCExportTemplateGroupKey(groupCode_O)][0];

                                var groupCode_GroupCapexAdjustment = ctcTemplateGroups.FilterByCode("CTC_GroupCapexAdjustment");
                                DataRow companyCapexAllowableRow = dataTableData[GetCTCExportTemplateGroupKey(groupCode_GroupCapexAdjustment)][0];

                                var capexAdjustmentValue = capexAdjustmentRow.GetCellValueOrDefault<decimal>("Total"); 
                                var companyAllowableValue = companyCapexAllowableRow.GetCellValueOrDefault<decimal>("Total"); 
                                
                                var ctcTotalBreakdownValue = (decimal)capexBreakdowns["Total"];

                                var combinedValues = capexAdjustmentValue + companyAllowableValue; 

                                if (decimal.Round(ctcTotalBreakdownValue, 2)
                                    != decimal.Round(combinedValues, 2)
                                )
                                {
                                    styleName = StyleName.ValueCalculationLightWarning;
                                }
                            }
                        }
                        
                        // Hacky part that will need to be in a dependency.
                        if (thereAnyIncomeCategoyWithMineTypeEnumForPerGoldMine && oneOfCompaniesAssessableLossDoNotAllow)
                        {
                            // Compares the totals of CTC_W, CTC_S and CTC_J; each of the three
                            // groups must be in dataTableData with a row.
                            if (groupCode == "CTC_W" || groupCode == "CTC_S" || groupCode == "CTC_J")
                            {
                                var groupTaxIncomeAdjustmentCalcGroup = ctcTemplateGroups.FilterByCode("CTC_W");
                                DataRow groupTaxIncomeAdjustmentRow = dataTableData[GetCTCExportTemplateGroupKey(groupTaxIncomeAdjustmentCalcGroup)][0];
                                
                                var companySectionDCalcGroup = ctcTemplateGroups.FilterByCode("CTC_S");
                                DataRow companySectionDRow = dataTableData[GetCTCExportTemplateGroupKey(companySectionDCalcGroup)][0];

                                var companyAllowableLoss = ctcTemplateGroups.FilterByCode("CTC_J");
                                DataRow companyAllowableLossRow = dataTableData[GetCTCExportTemplateGroupKey(companyAllowableLoss)][0];
                                            
                                // With W at -500 and J at 200, the W and J totals warn. With W at
                                // 300 and S at -100, the W and S totals warn. With W exactly 0,
                                // all three warn when S and J both round to a non-zero value.
                                var groupTaxIncomeAdjustment = groupTaxIncomeAdjustmentRow.GetCellValueOrDefault<decimal>("Total"); 
                                var companySectionD = companySectionDRow.GetCellValueOrDefault<decimal>("Total"); 
                                var companyAllowableLossValue = companyAllowableLossRow.GetCellValueOrDefault<decimal>("Total"); 
                                
                                // If loss in the isolated group, then the isolated group can not recognise what ever the designate list says
                                // This is code to highlight breakagaes of that 
                                if (groupTaxIncomeAdjustment < 0)
                                {
                                    if (companyAllowableLossValue > 0 && (groupCode == "CTC_W" || groupCode == "CTC_J"))
                                    {
                                        styleName = StyleName.ValueCalculationLightWarning;
                                    }
                                }
                                else if (groupTaxIncomeAdjustment > 0)
                                {
                                    if (companySectionD < 0 && (groupCode == "CTC_W" || groupCode == "CTC_S"))
                                    {
                                        styleName = StyleName.ValueCalculationLightWarning;
                                    }
                                }
                                else if (decimal.Round(companySectionD, 2) != 0 && decimal.Round(companyAllowableLossValue, 2) != 0)
                                {
                                    styleName = StyleName.ValueCalculationLightWarning;
                                }
                            }
                        }
                        
                        // CTC_V rows carry no total in their summary line.
                        if (groupCode != "CTC_V")
                        {
                            grid1CellList.AddCell(grid1Columns.ColumnIndex("Total"), row["Total"],
                                  styleName, null, null, CellType.Calculated);
                        }

                        // Mining adjustment items use the lighter row style in company cells. In
                        // not applicable companies outside mining groups they show "N/A" instead
                        // of 0.
                        bool isMiningAdjItem = groupCode == "CTC_G" ||
                                               groupCode == "CTC_H" ||
                                               groupCode == "CTC_I" ||
                                               groupCode == "CTC_M" ||
                                               groupCode == "CTC_O";

                        // With a limitation row and a designated entity gold mining rate, CTC_I
                        // loses that treatment and is styled like the other groups.
                        if (hasMineCBCLimitationRow && anyDesignatedEntityCICWithGoldMiningRate &&
                            groupCode == "CTC_I")
                        {
                            isMiningAdjItem = false;
                        }

                        // Skip taxable income in this screen.
                        if (groupCode != "CTC_N")
                        {
                            // Cells follow the column order, so index i pairs companies[i] with
                            // companiesCTCData[i].
                            for (int i = 0; i < companies.Count; i++)
                            {
                                var company = companies[i];
                                if (isCapexAllocationGroup)
                                {
                                    if (!newNotApplicable[company.CompanyID]) continue; 
                                }

                                var currentCompanyGroupCTCData = companiesCTCData[i];
                                // A company without categories gets one cell. It shows "N/A" if
                                // the company is not applicable, nothing for mining groups or
                                // CTC_T, and its value otherwise.
                                if (currentCompanyGroupCTCData.CICs.Count == 0)
                                {
                                    string colName = string.Format("{0}::{1}", currentCompanyGroupCTCData.Company.CompanyName, currentCompanyGroupCTCData.Company.CompanyID);
                                    var val = row.GetCellValueOrDefault<decimal>(colName);

                                    StyleName cellStyle = StyleName.ValueCalculationHighlight;
                                    if (isMiningAdjItem == true)
                                    {
                                        cellStyle = StyleName.RowCalculationLight;
                                    }

                                    if (notApplicable[company.CompanyID])
                                    {
                                        grid1CellList.AddCell<string>(grid1Columns.ColumnIndex(colName), "N/A", cellStyle, null, null, CellType.Calculated);
                                    }
                                    else if (isMiningGroup == true)
                                    {
                                        // Don't bother putting zero values 
                                        // in a column that we do not wish 
                                        // to see on it's own as it is the 
                                        // wrong style.
                                    }
                                    // Hacky check to skip particular rows,
                                    // this should be done through the data
                                    // layer somehow 
                                    else if (groupCode != "CTC_T")
                                    {
                                        grid1CellList.AddCell(grid1Columns.ColumnIndex(colName), val, cellStyle, null, null, CellType.Calculated);
                                    }
                                }
                                else
                                {
                                    for (int j = 0; j < currentCompanyGroupCTCData.CICs.Count; j++)
                                    {
                                        // CTC_M fills only the first category column of each
                                        // company.
                                        if (groupCode == "CTC_M" && j > 0) continue;

                                        var incomeCategory = currentCompanyGroupCTCData.CICs[j];

                                        string colName = string.Format("{0}{1}::{2}::{3}", company.CompanyName, incomeCategory.CategoryDescription, incomeCategory.CompanyID, incomeCategory.CompanyIncomeCategoryID);

                                        // The raw object is added as it is. Reading a column name
                                        // that the table lacks throws.
                                        var val = row[colName];

                                        StyleName cellStyle = StyleName.ValueCalculationHighlight;
                                        if (isMiningAdjItem == true)
                                        {
                                            cellStyle = StyleName.RowCalculationLight;
                                        }

                                        //Gold Mining Taxes Rates Breakdown row requires specific styling
                                        if (groupCode == "CTC_V")
                                        {
                                            cellStyle = StyleName.DataGridCellHeader;
                                        }

                                        // For a not applicable company, mining groups stay blank,
                                        // mining adjustment items show "N/A" and all other groups
                                        // show 0.
                                        if (notApplicable[company.CompanyID])
                                        {
                                            if (isMiningGroup == true)
                                            {
                                                // Don't bother putting zero values 
                                                // in a column that we do not wish 
                                                // to see on it's own as it is the 
                                                // wrong style.
                                            }
                                            else if (isMiningAdjItem == true)
                                            {
                                                grid1CellList.AddCell<string>(grid1Columns.ColumnIndex(colName), "N/A", StyleName.DataGridCellNonCalculable, null, null, CellType.Calculated);

                                            }
                                            else
                                            {
                                                grid1CellList.AddCell(grid1Columns.ColumnIndex(colName), 0, cellStyle, null, null, CellType.Calculated);
                                            }
                                        }
                                        else if (currentCompanyGroupCTCData.IsDesignatedEntity || !CTCLogic.CanSkipGroupForNonDesignatedEntity(groupCode))
                                        {
                                            if (isMiningGroup == true)
                                            {
                                                if (incomeCategory.HasMiningIncome && incomeCategory.MineNumber > 0)
                                                {
                                                    // The CTC_O cell is checked against capexBreakdowns
                                                    // for its column. A non-designated company adds the
                                                    // value from CTC_GroupCapexAdjustment in the column
                                                    // named by its IncomeCategoryIdentifier. For
                                                    // example, 400 in the cell plus 100 there must equal
                                                    // a breakdown value of 500 at two decimals, or the
                                                    // cell gets the missing mapping warning. The casts
                                                    // expect decimal values.
                                                    if (groupCode == "CTC_O" && capexBreakdowns != null)
                                                    {
                                                        DataColumn companyCapexColumn = null;

                                                        var groupCapexAdjustmentGroup = ctcTemplateGroups.FilterByCode("CTC_GroupCapexAdjustment");
                                                        DataRow groupCapexAdjustmentRow = dataTableData[GetCTCExportTemplateGroupKey(groupCapexAdjustmentGroup)][0];

                                                        if (!currentCompanyGroupCTCData.IsDesignatedEntity)
                                                        {
                                                            string targetColumnName = incomeCategory.IncomeCategoryIdentifier;
                                                            companyCapexColumn = groupCapexAdjustmentRow.Table.Columns.Cast<DataColumn>()
                                                                .SingleOrDefault(c => c.ColumnName == targetColumnName);
                                                        }

                                                        decimal capexValue = (decimal)val;
                                                        if (companyCapexColumn != null)
                                                        {
                                                            decimal companyCapexValue = (decimal)groupCapexAdjustmentRow[companyCapexColumn];
                                                            capexValue += companyCapexValue;
                                                        }

                                                        if (decimal.Round((decimal)capexBreakdowns[colName], 2) != decimal.Round(capexValue, 2))
                                                        {
                                                            cellStyle = StyleName.ValueCalculationLightWarningMissingMapping;
                                                        }
                                                    }

                                                    grid1CellList.AddCell(grid1Columns.ColumnIndex(colName), val, cellStyle, null, null, CellType.Calculated);
                                                }
                                            }
                                            else if (!currentCompanyGroupCTCData.CalcCreatedAfter142
                                                || !currentCompanyGroupCTCData.Company.IsCompanyDivision(currentCompanyGroupCTCData.TaxPeriod)
                                                || !currentCompanyGroupCTCData.IsDesignatedEntity
                                                || (groupCode != "CTC_S" && groupCode != "CTC_W"))
                                            {
                                                // CTC_T values show only in categories that have
                                                // IsRefined set.
                                                if (groupCode == "CTC_T")
                                                {
                                                    var isRefined = incomeCategory.IsRefined;

                                                    if (isRefined != null)
                                                    {
                                                        grid1CellList.AddCell(grid1Columns.ColumnIndex(colName), val, cellStyle, null, null, CellType.Calculated);
                                                    }
                                                }
                                                else
                                                {
                                                    grid1CellList.AddCell(grid1Columns.ColumnIndex(colName), val, cellStyle, null, null, CellType.Calculated);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // The summary row is added even when few or no company cells were filled.
                        grid1Rows.AddRow(rowCounter++, null, true, null, true, null, null, null, null, null, grid1CellList);
                    }
                }

                // With showDetail, CTC_B is followed by one mapping header row for each entry of
                // itemsForTotalRows, each with its breakdown rows from ctcBreakdowns below it;
                // each key must exist in ctcBreakdowns. The continue at the end means CTC_B's own
                // sub rows are not shown in this mode.
                if (showDetail && groupCode == "CTC_B")
                {
                    foreach (var mappingItem in itemsForTotalRows)
                    {
                        string rowCode = mappingItem.Key;

                        var totalRow = mappingItem.Value;

                        grid1CellList = new CellList();
                        grid1CellList.AddCell(grid1Columns.ColumnIndex("Item"), totalRow["Item"].ToString(), StyleName.DataGridCellMappingHeader, null, null, CellType.DirectInput);
                        grid1CellList.AddCell(grid1Columns.ColumnIndex("Total"), totalRow["Total"], StyleName.ValueCalculationHighlight, null, null, CellType.Calculated);

                        for (int i = 0; i < companies.Count; i++)
                        {
                            var company = companies[i];
                            var companyGroupCtcData = companiesCTCData[i];
                            if (companyGroupCtcData.CICs.Count == 0)
                            {
                                string colName = string.Format("{0}::{1}", companyGroupCtcData.Company.CompanyName, companyGroupCtcData.Company.CompanyID);

                                var val = totalRow.GetCellValueOrDefault<decimal>(colName);

                                if (notApplicable[company.CompanyID])
                                {
                                    grid1CellList.AddCell<string>(grid1Columns.ColumnIndex(colName)
                                        , "N/A", StyleName.ValueCalculationHighlight, null, null, CellType.Calculated);
                                }
                                else
                                {
                                    grid1CellList.AddCell(grid1Columns.ColumnIndex(colName), val, StyleName.ValueCalculationHighlight, null, null, CellType.Calculated);
                                }
                            }
                            else
                            {
                                foreach (var incomeCategory in companyGroupCtcData.CICs)
                                {
                                    string colName = string.Format("{0}{1}::{2}::{3}", company.CompanyName, incomeCategory.CategoryDescription, incomeCategory.CompanyID, incomeCategory.CompanyIncomeCategoryID);

                                    var val = totalRow[colName];

                                    if (notApplicable[company.CompanyID])
                                    {
                                        grid1CellList.AddCell<string>(grid1Columns.ColumnIndex(colName)
                                            , "N/A", StyleName.ValueCalculationHighlight, null, null, CellType.Calculated);
                                    }
                                    else
                                    {
                                        grid1CellList.AddCell(grid1Columns.ColumnIndex(colName), val, StyleName.ValueCalculationHighlight, null, null, CellType.Calculated);
                                    }
                                }
                            }
                        }

                        grid1Rows.AddRow(rowCounter++, null, true, null, true, null, null, null, null, null, grid1CellList);

                        foreach (var breakdownItem in ctcBreakdowns[rowCode])
                        {
                            DataRow breakdownRow = breakdownItem.Value;
                            object breakdownDescription = breakdownRow["Item"];

                            grid1CellList = new CellList();
                            grid1CellList.AddCell(grid1Columns.ColumnIndex("Item"), breakdownDescription, StyleName.DataGridCellDetail, null, null, CellType.Label);
                            grid1CellList.AddCell(grid1Columns.ColumnIndex("Total"), breakdownRow["Total"], StyleName.RowCalculationLightWarning, null, null, CellType.Calculated);

                            for (int i = 0; i < companies.Count; i++)
                            {
                                var company = companies[i];
                                var companyGroupCtcData = companiesCTCData[i];
                                if (companyGroupCtcData.CICs.Count == 0)
                                {
                                    string colName = string.Format("{0}::{1}", companyGroupCtcData.Company.CompanyName, companyGroupCtcData.Company.CompanyID);

                                    // A missing value shows as 0 in the empty style, so a blank
                                    // cell and a real zero differ by style.
                                    decimal? val = breakdownRow.GetCellValue<decimal>(colName);

                                    StyleName cellStyle = StyleName.RowCalculationLight;
                                    if (!val.HasValue)
                                    {
                                        cellStyle = StyleName.RowCalculationLightEmpty;
                                    }

                                    if (notApplicable[company.CompanyID])
                                    {
                                        grid1CellList.AddCell<string>(grid1Columns.ColumnIndex(colName), "N/A", StyleName.DataGridCellNonCalculable, null, null, CellType.Calculated);
                                    }
                                    else
                                    {
                                        grid1CellList.AddCell(grid1Columns.ColumnIndex(colName), val.GetValueOrDefault(), cellStyle, null, null, CellType.Calculated);
                                    }
                                }
                                else
                                {
                                    foreach (var incomeCategory in companyGroupCtcData.CICs)
                                    {
                                        string colName = string.Format("{0}{1}::{2}::{3}", company.CompanyName, incomeCategory.CategoryDescription, incomeCategory.CompanyID, incomeCategory.CompanyIncomeCategoryID);

                                        decimal? val = breakdownRow.GetCellValue<decimal>(colName);

                                        StyleName cellStyle = StyleName.RowCalculationLight;
                                        if (!val.HasValue)
                                        {
                                            cellStyle = StyleName.RowCalculationLightEmpty;
                                        }

                                        if (notApplicable[company.CompanyID])
                                        {
                                            grid1CellList.AddCell<string>(grid1Columns.ColumnIndex(colName), "N/A", StyleName.DataGridCellNonCalculable, null, null, CellType.Calculated);
                                        }
                                        else
                                        {
                                            grid1CellList.AddCell(grid1Columns.ColumnIndex(colName), val.GetValueOrDefault(), cellStyle, null, null, CellType.Calculated);
                                        }
                                    }
                                }
                            }

                            grid1Rows.AddRow(rowCounter++, null, true, null, true, null, null, null, null, null, grid1CellList);
                        }
                    }
                    // Return directly to the outer loop for the template groups
                    continue;
                }

                // Sub rows exist only when the group has more than its summary row.
                if (arrA.Count > 1)
                {
                    // CTC_V and CTC_S sub rows need at least one PerGoldMine category; other
                    // groups always pass this test.
                    if ((groupCode != "CTC_V" || thereAnyIncomeCategoyWithMineTypeEnumForPerGoldMine)
                        && (groupCode != "CTC_S" || thereAnyIncomeCategoyWithMineTypeEnumForPerGoldMine))
                    {
                        IEnumerable<DataRow> subRows = arrA.Skip(1);

                        // CTC_B, CTC_D and CTC_E keep the order their rows arrive in. The others
                        // are sorted by their integer Sequence column.
                        if (groupCode != "CTC_B" && groupCode != "CTC_D" && groupCode != "CTC_E")
                        {
                            subRows = subRows.OrderBy(x => (int)x["Sequence"]);
                        }

                        foreach (var subRow in subRows)
                        {
                            int sequence = (int)subRow["Sequence"];

                            if (groupCode == "CTC_V")
                            {
                                // A CTC_V sub row is dropped when every column after the first
                                // three is DBNull or equals missingValue.
                                bool allValuesMissing = subRow.ItemArray.Skip(3)
                                    .All(x => x is DBNull || (x is decimal value && value == missingValue));

                                if (allValuesMissing) continue;
                            }

                            grid1CellList = new CellList();
                            grid1CellList.AddCell(grid1Columns.ColumnIndex("Item"), subRow["Item"], null, null, null, CellType.Label);

                            // Sequences 5 and 7 of CTC_P get a total in the light style. The gold
                            // mining rates breakdown gets no total, and neither does the "Tax rate
                            // Y" line of the per gold mine breakdown. Every other sub row gets a
                            // highlighted total.
                            if (groupCode == "CTC_P" && (sequence == 5 || sequence == 7))
                            {
                                grid1CellList.AddCell(grid1Columns.ColumnIndex("Total"), subRow["Total"], StyleName.ValueCalculationLight, null, null, CellType.Calculated);
                            }
                            else if (groupCode == "CTC_V" && sequence == 1)
                            {
                                grid1CellList.AddCell(grid1Columns.ColumnIndex("Total"), subRow["Total"], StyleName.ValueCalculationHighlight, null, null, CellType.Calculated);
                            }
                            else if (groupCode != "CTC_Gold_Mining_Tax_Rates_Breakdown"
                                && !(groupCode == "CTC_Income_Tax_Adjustment_Per_Gold_Mine_Breakdown" && subRow["Item"].ToString() == "Tax rate Y"))
                            {
                                grid1CellList.AddCell(grid1Columns.ColumnIndex("Total"), subRow["Total"], StyleName.ValueCalculationHighlight, null, null, CellType.Calculated);
                            }

                            for (int i = 0; i < companies.Count; i++)
                            {
                                var company = companies[i];
                                if (isCapexAllocationGroup)
                                {
                                    if (!newNotApplicable[company.CompanyID]) continue;
                                }

                                var currentCompanyGroupCTCData = companiesCTCData[i];

                                // CTC_V fills only companies that have income categories.
                                if (groupCode == "CTC_V" && currentCompanyGroupCTCData.CICs.Count == 0) continue;

                                if (currentCompanyGroupCTCData.CICs.Count == 0)
                                {
                                    string colName = string.Format("{0}::{1}", currentCompanyGroupCTCData.Company.CompanyName, currentCompanyGroupCTCData.Company.CompanyID);
                                    decimal? val = subRow.GetCellValue<decimal>(colName);

                                    StyleName cellStyle = StyleName.RowCalculationLight;
                                    if (!val.HasValue)
                                    {
                                        cellStyle = StyleName.RowCalculationLightEmpty;
                                    }

                                    // For a company without categories, not applicable shows "N/A"
                                    // except in mining groups. Otherwise a value appears only
                                    // outside mining groups and CTC_T, and only for designated
                                    // entities or for groups not reserved for them.
                                    if (notApplicable[company.CompanyID])
                                    {
                                        if (!isMiningGroup)
                                        {
                                            grid1CellList.AddCell<string>(grid1Columns.ColumnIndex(colName), "N/A", StyleName.DataGridCellNonCalculable, null, null, CellType.Calculated);
                                        }
                                    }
                                    else if (!isMiningGroup && groupCode != "CTC_T"
                                        && (currentCompanyGroupCTCData.IsDesignatedEntity || !CTCLogic.CanSkipGroupForNonDesignatedEntity(groupCode)))
                                    {
                                        if (groupCode == "CTC_V" && val == missingValue) continue;

                                        grid1CellList.AddCell(grid1Columns.ColumnIndex(colName), val.GetValueOrDefault(), cellStyle, null, null, CellType.Calculated);
                                    }
                                }
                                else
                                {
                                    for (int j = 0; j < currentCompanyGroupCTCData.CICs.Count; j++)
                                    {
                                        if (groupCode == "CTC_M" && j > 0) continue;

                                        var incomeCategory = currentCompanyGroupCTCData.CICs[j];

                                        string colName = string.Format("{0}{1}::{2}::{3}", company.CompanyName, incomeCategory.CategoryDescription, incomeCategory.CompanyID, incomeCategory.CompanyIncomeCategoryID);

                                        decimal? val = subRow.GetCellValue<decimal>(colName);

                                        StyleName cellStyle = StyleName.RowCalculationLight;
                                        if (!val.HasValue)
                                        {
                                            cellStyle = StyleName.RowCalculationLightEmpty;
                                        }

                                        // Sequences 5 and 7 of CTC_P use the highlight style. When
                                        // the group counts as a mining group, a not applicable
                                        // company shows 0 on these rows instead of "N/A".
                                        bool isHighlightedCapexRow = groupCode == "CTC_P" && (sequence == 5 || sequence == 7);
                                        if (isHighlightedCapexRow)
                                        {
                                            cellStyle = StyleName.ValueCalculationHighlight;
                                        }

                                        if (notApplicable[company.CompanyID])
                                        {
                                            if (!isMiningGroup)
                                            {
                                                grid1CellList.AddCell<string>(grid1Columns.ColumnIndex(colName), "N/A", StyleName.DataGridCellNonCalculable, null, null, CellType.Calculated);
                                            }
                                            else if (isHighlightedCapexRow)
                                            {
                                                grid1CellList.AddCell(grid1Columns.ColumnIndex(colName), 0, cellStyle, null, null, CellType.Calculated);
                                            }
                                            else
                                            {
                                                grid1CellList.AddCell<string>(grid1Columns.ColumnIndex(colName), "N/A", StyleName.DataGridCellNonCalculable, null, null, CellType.Calculated);
                                            }
                                        }
                                        else if (isMiningGroup)
                                        {
                                            // Mining group cells appear only for mining categories
                                            // with a mine number.
                                            if (incomeCategory.HasMiningIncome && incomeCategory.MineNumber > 0)
                                            {
                                                grid1CellList.AddCell(grid1Columns.ColumnIndex(colName), val.GetValueOrDefault(), cellStyle, null, null, CellType.Calculated);
                                            }
                                        }
                                        else if (groupCode == "CTC_T")
                                        {
                                            if (incomeCategory.IsRefined.HasValue)
                                            {
                                                grid1CellList.AddCell(grid1Columns.ColumnIndex(colName), val.GetValueOrDefault(), cellStyle, null, null, CellType.Calculated);
                                            }
                                        }
                                        else if (groupCode == "CTC_V")
                                        {
                                            // CTC_V cells show only for PerGoldMine categories
                                            // whose value is not missingValue, and sequence 2 uses
                                            // the warning style. A null value passes this test and
                                            // shows as 0 in the plain light style, because the
                                            // style is reset here.
                                            if (val != missingValue && incomeCategory.MineTypeID == MineTypeEnum.PerGoldMine)
                                            {
                                                cellStyle = StyleName.RowCalculationLight;
                                                if (sequence == 2)
                                                {
                                                    cellStyle = StyleName.RowCalculationLightWarning;
                                                }

                                                grid1CellList.AddCell(grid1Columns.ColumnIndex(colName), val.GetValueOrDefault(), cellStyle, null, null, CellType.Calculated);
                                            }
                                        }
                                        else if (currentCompanyGroupCTCData.IsDesignatedEntity || !CTCLogic.CanSkipGroupForNonDesignatedEntity(groupCode))
                                        {
                                            // In the assessable loss adjustment breakdown, lines
                                            // ending in "identify value" are always blank. Mining
                                            // categories leave out lines listed in
                                            // groupCodesForAssessableLossAdjustments, and other
                                            // categories leave out mining adjustment items.
                                            if (groupCode == "CTC_Assessable_Loss_Adjustment_Breakdown")
                                            {
                                                string itemText = subRow["Item"].ToString();

                                                if (itemText.EndsWith("identify value"))
                                                {
                                                    // Skip the value not being replaced. 
                                                    continue;
                                                }
                                                else if (incomeCategory.HasMiningIncome)
                                                {
                                                    if (groupCodesForAssessableLossAdjustments.Contains(itemText))
                                                    {
                                                        // Skip any value that was already in the top part. 
                                                        continue;
                                                    }
                                                }
                                                else if (CTCLogic.IsMiningAdjustmentsItem(itemText))
                                                {
                                                    // Skip this group, it is only for mining data. 
                                                    continue;
                                                }

                                                if (groupCodesForAfterTotalHasBeenCalculated.Contains(itemText))
                                                {
                                                    cellStyle = StyleName.ValueCalculationHighlight;
                                                }
                                            }

                                            // A value without a number shows as 0 in the empty
                                            // style.
                                            grid1CellList.AddCell(grid1Columns.ColumnIndex(colName), val.GetValueOrDefault(), cellStyle, null, null, CellType.Calculated);
                                        }
                                    }
                                }
                            }

                            grid1Rows.AddRow(rowCounter++, null, true, null, true, null, null, null, null, null, grid1CellList);
                        }
                    }
                }
            }

            // Columns and rows are sorted only after every row has been added.
            grid1Columns.Sort();
            grid1Rows.Sort();

            // Print settings give one heading column, two heading rows and landscape orientation.
            PrintData printData = new PrintData
            {
                HeadingColumns = 1,
                HeadingRows = 2,
                Landscape = true
            };

            RenveFenStyleList gridStyles = await GlobalLogic.GetGlobalStyleList(db);

            // Can only return a single Workbook, this will do until it is changed
            // to being a list.  
            RenveFen.Data.Workbook importWorkbook = null; 

            if (returnCapexBreakdowns)
            {
                // Each capex workbook is saved to OpenXml bytes and loaded into a new Workbook.
                // All of them are then merged into one and saved as Xlsx, and the bytes are stored
                // in OriginalFile as Base64.
                var capexWorkbookList = dataTableDataTuple.Item6;

                List<DevExpress.Spreadsheet.Workbook> workbookList = new List<DevExpress.Spreadsheet.Workbook>();

                foreach (var capexWorkbook in capexWorkbookList)
                {
                    Byte[] workbookData = await capexWorkbook.SaveDocumentAsync(DevExpress.Spreadsheet.DocumentFormat.OpenXml);
                       
                    DevExpress.Spreadsheet.Workbook wb = new DevExpress.Spreadsheet.Workbook();
                    await wb.LoadDocumentAsync(workbookData);
                    workbookList.Add(wb);
                }

                var thw = workbookList.ToArray();

                Byte[] mergedData = await DevExpress.Spreadsheet.Workbook
                    .Merge(thw)
                    .SaveDocumentAsync(DevExpress.Spreadsheet.DocumentFormat.Xlsx);

                importWorkbook = new RenveFen.Data.Workbook() { OriginalFile = Convert.ToBase64String(mergedData) };

            }

            // The result list holds, in order, the calc type, options, date list, group, currency,
            // period, column headings and ccl list. The capex workbook is appended last, and only
            // when it was built.
            XmlList xmlList = new XmlList("d")
            {
                currentCalculation,
                generalCalcOptions,
                returnXmlListDocument,
                newGroup,
                functionalCurrency,
                period,
                resultColumnsForHeadings,
                currentCalculationList
            };

            if (importWorkbook != null)
            {
                xmlList.Add(importWorkbook);
            }
            
            GridResult returnGridResult = new GridResult
            (xmlList, new RenveFen.Data.Grid.Grid { PrintData = printData, Styles = gridStyles, Columns = grid1Columns, Rows = grid1Rows });
            return returnGridResult;
        }

        // A company whose calculation is not applicable shows "N/A" in each of its columns: one
        // per income category, or its single column when it has none.
        private static void AddNotApplicableCells(CellList cellList, ColumnList columns, string companyName, int companyID, CompanyGroupCTCData companyCTCData)
        {
            // Column names follow the same two patterns as in CreateCombinedCTCXML, so ColumnIndex
            // finds the columns added there.
            if (companyCTCData.CICs.Count == 0)
            {
                string colName = string.Format("{0}::{1}", companyName, companyID);
                cellList.AddCell<string>(columns.ColumnIndex(colName), "N/A", StyleName.HeadingCellNotApplicable);
            }
            else
            {
                foreach (var incomeCategory in companyCTCData.CICs)
                {
                    string colName = string.Format("{0}{1}::{2}::{3}", companyName, incomeCategory.CategoryDescription, incomeCategory.CompanyID, incomeCategory.CompanyIncomeCategoryID);
                    cellList.AddCell<string>(columns.ColumnIndex(colName), "N/A", StyleName.HeadingCellNotApplicable);
                }
            }
        }

    }
}
