/*
 * Builds the combined royalty tax calculation grid for one group and tax period, across every
 * company the current user can reach in that group. Each company's data is fetched in turn while
 * progress is reported, then merged into one report table by CreateCombinedRTCTable. Its "CRTC"
 * alternative supplies the column groups that drive the column list and three heading rows under a
 * title row. ProcessAlternative then builds the body rows from the same alternative, using a
 * shared parameters dictionary. The counters i (column index) and j (row index) carry numbering
 * from one stage to the next. Company, tax period and header data are packed as XML lists beside
 * the grid in the returned GridResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Reporting;
using RenveFen.Utilities;
using RenveFen.Utilities.WaitOperations;
using ColumnList = RenveFen.Data.Grid.ColumnList;
using Column = RenveFen.Logic.Reporting.Column;
using Group = RenveFen.Framework.Model.Entities.Group;

namespace RenveFen.Logic
{
    public static partial class GroupLogic
    {
        /// <summary>
        /// Returns a GridResult pairing an XML metadata list (calc type, options, dates, group,
        /// period, companies, headers) with a grid of styled columns and rows; nothing is written
        /// back to the database here.
        /// </summary>
        public static async Task<GridResult> CreateCombinedRTCXML(IRenveFenDbContext db, int groupID, int taxPeriodID, int currentUserID)
        {
            Template template;
            CombinedRTC crtc;
            ColumnGroupList columnGroups;
            int i;
            RTCLogic.RTCIncomeType currentIncomeType;
            ColumnList columnList;
            CellList headingCells;
            int j;
            bool noCapex;
            string[] miningGroups;
            GridResult result = null;

            int decimalPlaces = await GlobalLogic.GetPercentageDecimalPlaces(db);
            string percentageFormat = await GlobalLogic.CreatePercentageFormat(db);
            Group group = DatabaseSelector.SelectGroup(db, groupID);
            int? designatedEntityCompanyId = group.DesignatedEntityCompanyID;
            List<Company> companies = await FetchHelper.SelectCompaniesAccessibleByGroupAndUser(db, groupID, currentUserID);
            TaxPeriod taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodID);
            TaxYear taxYear = DatabaseSelector.SelectTaxYear(db, taxPeriod.TaxYearID);
            template = DatabaseSelector.SelectTemplateByName(db, "Royalty Current Tax Calculation");
            ICollection<TemplateGroup> templateGroups = DatabaseSelector.SelectTemplateGroupsByTemplate(db, template.TemplateID);

            List<CompanyGroupRTCData> allGroupData = new List<CompanyGroupRTCData>();
            Dictionary<int, bool> companyMapping = new Dictionary<int, bool>();
            List<RTCHeader> rtcData = new List<RTCHeader>();
            bool someCbcData = false;

            WaitOperationUpdateChannel channel = WaitOperationUpdateChannel.GetWaitOperationUpdateChannel();
            // The measured task's total is the company count, and each loop pass reports its
            // zero-based index i as progress, so the last company shows as Count - 1 of Count.
            var repTask = WaitOperationUpdateChannel.CreateMeasuredTask("Combined RTC Progress:", companies.Count);
            await channel.SendUpdateAsync(repTask);

            for (i = 0; i < companies.Count; i += 1)
            {
                Company company = companies[i];
                await channel.SendUpdateAsync(repTask.UpdateTask("Processing: " + company.CompanyName, i));

                // Data is read from the start of the tax year, not the tax period, up to the
                // period's end date.
                CompanyGroupRTCData data = await GetRTCGroupDataForCompanyV2(db, company, taxYear.StartDate, taxPeriod.EndDate);

                allGroupData.Add(data);

                // A CreatedByUserID of 0 is taken to mean the company has no saved RTC header; the
                // mapping records true for such companies.
                if (data.RTC.CreatedByUserID == 0)
                {
                    companyMapping[company.CompanyID] = true;
                }
                else
                {
                    companyMapping[company.CompanyID] = false;
                }

                // One company with a CBC creator other than 0 is enough to flag the whole group,
                // which later sets GroupCBCAvailable in the options.
                if (data.CBC.CreatedByUserID != 0)
                {
                    someCbcData = true;
                }

                // A null is added rather than skipping the company, so rtcData stays index-aligned
                // with companies and rtcList below gets one entry per company in the same order.
                if (companyMapping[company.CompanyID])
                {
                    rtcData.Add(null);
                }
                else
                {
                    rtcData.Add(data.RTC);
                }
            }

            ICollection<RTCLogic.RTCIncomeType> usedIncomeTypes = GetUsedIncomeTypes(allGroupData);

            // The combined table is built from all fetched data, including companies without a
            // saved header; its ShowCapex map and CRTC alternative drive the rest of the method.
            crtc = await CreateCombinedRTCTable(db, taxPeriod, allGroupData, templateGroups, currentUserID);
            Alternative alt = crtc.Report.Alternatives["CRTC"];
            Dictionary<RTCLogic.RTCIncomeType, Dictionary<int, bool>> showCapex = crtc.ShowCapex;

            // This dictionary is the only channel of settings into ProcessAlternative, so every
            // key added here or later must be set before that call.
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["ShowCapex"] = showCapex;
            parameters["DecimalPlaces"] = await GlobalLogic.GetDecimalPlaces(db);
            parameters["DesignatedEntityCompanyId"] = designatedEntityCompanyId;

            Data.CalcType calcType = new Data.CalcType { Value = "Group_Combined_RTC", NumberFormat = await GlobalLogic.CreateNumberFormat(db), PercentageFormat = await GlobalLogic.CreatePercentageFormat(db), ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db) };

            GeneralCalcOptions calcOptions = new GeneralCalcOptions
            {
                Title = string.Format("Comb. RTC - [{0} - Ending: {1}]", group.GroupName, taxPeriod.EndDate.ToString("d MMM yyyy")),
                GroupCBCAvailable = someCbcData,
            };

            XmlList dates = new XmlList("dl");
            dates.Add(new Data.StartDate() { Value = taxPeriod.StartDate });
            dates.Add(new Data.EndDate() { Value = taxPeriod.EndDate });

            Data.Group gr = InitHelper.CopyFrom(new Data.Group(), group);
            Data.TaxPeriod tp = InitHelper.CopyFrom(new Data.TaxPeriod(), taxPeriod);

            XmlList companyList = new XmlList("col");
            foreach (Company co in companies)
            {
                companyList.Add(InitHelper.CopyFrom(new Data.Company(), co));
            }

            XmlList rtcList = new XmlList("rtcl");
            foreach (RTCHeader rh in rtcData)
            {
                if (rh == null)
                {
                    // Companies without saved data still get an empty header element, keeping
                    // positions in rtcList matched to positions in companyList.
                    rtcList.Add(new Data.RTCHeader());
                }
                else
                {
                    rtcList.Add(InitHelper.CopyFrom(new Data.RTCHeader(), rh));
                }
            }

            // Build Column List and Headings
            columnGroups = alt.Sections.First().ColumnGroups;

            columnList = new ColumnList();

            // i is reused from the company loop and restarts at 0 as the running column index, so
            // the Item column always takes index 0.
            i = 0;
            int groupSpacer = 200;

            columnList.AddColumn<string>(
                i++, "Item", groupSpacer,
                type: Data.Grid.Column.ColumnTypes.None,
                allowFilter: true,
                sortMode: DataGridViewColumnSortMode.NotSortable,
                baseWidth: 50,
                minWidth: 10);

            // Seeding with the first group's income type means no spacer goes before the first
            // group; LINQ First throws if the section has no column groups.
            currentIncomeType = columnGroups.First().MetaData.Find<RTCLogic.RTCIncomeType>();

            foreach (ColumnGroup columnGroup in columnGroups)
            {
                RTCLogic.RTCIncomeType indicator = columnGroup.MetaData.Find<RTCLogic.RTCIncomeType>();

                // A blank 25-wide spacer column is inserted each time the income type changes
                // between consecutive groups; groups A, A, B give Item, A columns, "B::Spacer", B
                // columns.
                if (indicator != currentIncomeType)
                {
                    columnList.AddColumn<string>(
                        i++, indicator + "::Spacer", 25,
                        type: Data.Grid.Column.ColumnTypes.Blank,
                        sortMode: DataGridViewColumnSortMode.NotSortable,
                        baseWidth: 25,
                        minWidth: 25,
                        image: "blank");

                    currentIncomeType = indicator;
                }

                foreach (Column column in columnGroup.Columns)
                {
                    // An int of -1 in a column's metadata marks a total column; any other value
                    // marks a per-company column, which also carries copies of its group's company
                    // and tax period as child data.
                    int index = column.MetaData.Find<int>();
                    if (index == -1)
                    {
                        columnList.AddColumn<decimal>(
                            i++, column.Code, 70,
                            type: Data.Grid.Column.ColumnTypes.None,
                            sortMode: DataGridViewColumnSortMode.NotSortable,
                            baseWidth: 50,
                            minWidth: 10);
                    }
                    else
                    {
                        Company company = columnGroup.MetaData.Find<Company>();
                        TaxPeriod taxperiod = columnGroup.MetaData.Find<TaxPeriod>();

                        Data.Company comp = InitHelper.CopyFrom(new Data.Company(), company);
                        Data.TaxPeriod tper = InitHelper.CopyFrom(new Data.TaxPeriod(), taxperiod);

                        XmlList metaData = new XmlList("d");
                        metaData.Add(comp);
                        metaData.Add(tper);

                        columnList.AddColumn<decimal>(
                            i++, column.Code, 70,
                            type: Data.Grid.Column.ColumnTypes.None,
                            sortMode: DataGridViewColumnSortMode.NotSortable,
                            baseWidth: 50,
                            minWidth: 10,
                            children: metaData);
                    }
                }
            }

            parameters["ColumnList"] = columnList;

            RowList rows = new RowList();

            // Title of the Data
            headingCells = new CellList();
            // The title cell sits in the Item column and spans every column built so far,
            // including spacers.
            headingCells.AddCell<string>(
                columnList.ColumnIndex("Item"),
                string.Format("Combined Royalty Tax Calculation [{0} - Ending: {1}]", group.GroupName, taxPeriod.EndDate.ToString("d MMM yyyy")),
                StyleName.Bold14,
                spanColumns: columnList.Count);

            // j is the running row index: the title takes row 0 and the three heading rows take 1
            // to 3, leaving j at 4 for the body.
            j = 0;
            rows.AddRow(j++,
                cells: headingCells,
                merge: true,
                horizontalMerge: true,
                verticalMerge: true);

            headingCells = new CellList();

            // First Heading Row - Income Types
            foreach (RTCLogic.RTCIncomeType incomeType in usedIncomeTypes)
            {
                // The heading for each used income type is anchored at the first column of the
                // first column group tagged with that type.
                Column first = columnGroups.First(cg => cg.MetaData.Find<RTCLogic.RTCIncomeType>() == incomeType).Columns.First();
                Column last = columnGroups.Last(cg => cg.MetaData.Find<RTCLogic.RTCIncomeType>() == incomeType).Columns.Last();

                headingCells.AddCell<string>(
                    columnList.ColumnIndex(first.Code), incomeType.ToString(),
                    StyleName.Bold11_Border_Center,
                    spanColumns: columnGroups.IndexOf(last) - columnGroups.IndexOf(first) + 1);
            }

            rows.AddRow(j++,
                cells: headingCells,
                merge: true,
                horizontalMerge: true,
                verticalMerge: true);

            headingCells = new CellList();

            // Second Heading Row - Individual Company Names
            foreach (ColumnGroup columnGroup in columnGroups)
            {
                RTCLogic.RTCIncomeType indicator = columnGroup.MetaData.Find<RTCLogic.RTCIncomeType>();

                foreach (Column column in columnGroup.Columns)
                {
                    int index = column.MetaData.Find<int>();
                    if (index == -1)
                    {
                        // Total columns are labelled "Total" in the company-name row; they have no
                        // company or category of their own.
                        headingCells.AddCell<string>(
                            columnList.ColumnIndex(column.Code),
                            "Total", StyleName.Bold11_Border_Center);
                    }
                    else
                    {
                        Company company = columnGroup.MetaData.Find<Company>();
                        CompanyIncomeCategory category = column.MetaData.Find<CompanyIncomeCategory>();

                        string inclusion = string.Empty;
                        // The suffix appears only for partial inclusion; the format drops trailing
                        // zeros, so 50 shows as "50" and 12.5 as "12.5", on a line of its own.
                        if (company.InclusionPercentage != 100)
                        {
                            inclusion = "\n" + company.InclusionPercentage.ToString("0.##########");
                        }

                        string mineNumber = string.Empty;
                        // A mine line is added only for mining income with a positive mine number,
                        // for example "\nMine 3 (New)" for a new mine 3.
                        if (category.HasMiningIncome && category.MineNumber > 0)
                        {
                            if (category.IsNewMine)
                            {
                                mineNumber = string.Format("\nMine {0} (New)", category.MineNumber);
                            }
                            else
                            {
                                mineNumber = string.Format("\nMine {0}", category.MineNumber);
                            }
                        }

                        // The cell text stacks company name, category description, optional mine
                        // line, "Dr / (Cr)" and optional inclusion percentage on separate lines.
                        headingCells.AddCell<string>(
                            columnList.ColumnIndex(column.Code),
                            company.CompanyName + "\n" +
                            category.CategoryDescription + mineNumber + "\nDr / (Cr)" + inclusion,
                            StyleName.Bold11_Border_Center);
                    }
                }
            }

            rows.AddRow(j++,
                cells: headingCells,
                merge: true,
                horizontalMerge: true,
                verticalMerge: true);

            headingCells = new CellList();

            // Third Heading Row - Tax Period End Dates
            foreach (ColumnGroup columnGroup in columnGroups)
            {
                RTCLogic.RTCIncomeType indicator = columnGroup.MetaData.Find<RTCLogic.RTCIncomeType>();

                foreach (Column column in columnGroup.Columns)
                {
                    int index = column.MetaData.Find<int>();
                    if (index >= 0)
                    {
                        columnGroup.MetaData.Find<Company>();
                        column.MetaData.Find<CompanyIncomeCategory>();

                        StyleName style = StyleName.Bold11_Border_Center;

                        TaxPeriod taxperiod = columnGroup.MetaData.Find<TaxPeriod>();
                        // Only the date parts are compared, so a company whose period ends on
                        // another day than the group's period is highlighted in red, while a
                        // time-of-day difference is ignored.
                        if (taxperiod.EndDate.Date != taxPeriod.EndDate.Date)
                        {
                            style = StyleName.Bold11_Border_Center_Red;
                        }

                        headingCells.AddCell<string>(
                            columnList.ColumnIndex(column.Code),
                            taxperiod.EndDate.ToString("dd-MMM-yyyy"),
                            style);
                    }
                    else
                    {
                        // Total columns get an empty cell with the same bordered style so the
                        // heading row stays visually continuous.
                        headingCells.AddCell(
                            columnList.ColumnIndex(column.Code),
                            null,
                            StyleName.Bold11_Border_Center);
                    }
                }
            }

            rows.AddRow(j++,
                cells: headingCells,
                merge: true,
                horizontalMerge: true,
                verticalMerge: true);

            // noCapex is true only when every capex flag for every income type is false, and also
            // when ShowCapex is empty, since All is true on an empty sequence.
            noCapex = showCapex.All(capex => capex.Value.All(cv => !cv.Value));
            parameters["NoCapex"] = noCapex;

            // These codes are handed to ProcessAlternative unchanged through the parameters
            // dictionary.
            miningGroups = new string[] { "RTC_H", "RTC_K", "RTC_L", "RTC_M" };
            parameters["MiningGroups"] = miningGroups;

            // Body row keys are relative to the body; adding j moves them below the headings, so
            // key 0 becomes row 4.
            IEnumerable<KeyValuePair<int, Row>> rowContent = ProcessAlternative(alt, parameters);

            foreach (KeyValuePair<int, Row> content in rowContent)
            {
                int rowIndex = j + content.Key;
                Row r = content.Value;
                r.RowIndex = rowIndex;
                rows.Add(r);
            }

            // Both lists are sorted before being placed in the grid, since columns and rows were
            // added across several stages.
            columnList.Sort();
            rows.Sort();

            // Print Data

            PrintData printData = new PrintData();
            // One heading column and two heading rows are set for printing, and pages are printed
            // landscape.
            printData.HeadingColumns = 1;
            printData.HeadingRows = 2;
            printData.Landscape = true;

            RenveFenStyleList styles = await GlobalLogic.GetGlobalStyleList(db);

            // Metadata items are added in a fixed order: calc type, options, dates, group, tax
            // period, companies, then RTC headers.
            XmlList metadata = new XmlList("d");
            metadata.Add(calcType);
            metadata.Add(calcOptions);
            metadata.Add(dates);
            metadata.Add(gr);
            metadata.Add(tp);
            metadata.Add(companyList);
            metadata.Add(rtcList);

            Data.Grid.Grid grid = new Data.Grid.Grid { PrintData = printData, Styles = styles, Columns = columnList, Rows = rows };

            result = new GridResult(metadata, grid);

            return result;
        }
    }
}
