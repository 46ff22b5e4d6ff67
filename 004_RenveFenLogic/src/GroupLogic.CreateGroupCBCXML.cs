/*
 * Builds the group country-by-country report for a date range as a grid plus an XML list of its
 * inputs. It loads the group, its reporting currency and the companies the user can access,
 * gathers each company's CBC data for the range, and records one calculation and one CBC entry per
 * company, with empty placeholders where a company has no tax years. For the Default and
 * ExportFull types it sums each company's figures over its tax years into per-jurisdiction rows,
 * scaling them by inclusion percentage and converting them to the reporting currency at average
 * rates; ExportFull also adds a numbered row per company. For ExportByActivity it instead builds a
 * matrix that marks each company's business activities, followed by the companies' notes. The
 * grid, its print settings and the global styles are returned with the XML list in a GridResult.
 */
using RenveFen.Data;
using RenveFen.Framework.Model;
namespace RenveFen.Logic
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;

    using RenveFen.Utilities;
    using RenveFen.Data.Grid;

    using Company = Framework.Model.Entities.Company;

    /// <summary>
    /// Provides logic for the group.
    /// </summary>
    public static partial class GroupLogic
    {
        /// <summary>
        /// Creates a GridResult for the given group and date range for Group CBC Excel files.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="groupID">The ID of the group.</param>
        /// <param name="startDate">The start date of the date range to include data from.</param>
        /// <param name="endDate">The end date of the date range to include data from.</param>
        /// <param name="cbcType">The <see cref="CBCType"/>.</param>
        /// <param name="currentUserID">The ID of the currently logged in user.</param>
        /// <param name="traceEventArguments">Event arguments for tracing.</param>
        /// <returns>A <see cref="GridResult"/> object containing the created XML and the Grid object associated with it.</returns>
        public static async System.Threading.Tasks.Task<GridResult> CreateGroupCBCXML(IRenveFenDbContext db, int groupID, DateTime startDate, DateTime endDate, CBCType cbcType, int currentUserID, params string[] traceEventArguments)
        {
            // The decimal-place setting read here is used with Math.Round on every money figure of
            // a company in the figures layouts. Rounding happens once per company, after all its
            // tax years are summed, so jurisdiction totals add values that are already rounded.
            int decimalPlaces = await Calculations.Global.GlobalLogic.GetDecimalPlaces(db);
            var group = DatabaseSelector.SelectGroup(db, groupID);
            // The group's ReportingCurrencyID selects the currency whose CurrencyID is the target
            // of every exchange-rate lookup below and whose code is printed in the title row of
            // the figures layouts.
            CurrencyBase reportingCurrency = DatabaseSelector.SelectCurrency(db, group.ReportingCurrencyID);
            // Only companies the current user can reach within the group are read. This list sets
            // the order of the col, ccl and cbcl XML lists and of the notes, and its companies'
            // tax jurisdictions decide which jurisdiction rows exist.
            List<Company> accessibleCompanies = await FetchHelper.SelectCompaniesAccessibleByGroupAndUser(db, groupID, currentUserID);
            // All country codes are loaded once, so the activity layout can resolve each company's
            // country of incorporation from this list.
            List<CountryCode> allCountryCodes = await DatabaseSelector.SelectAllCountryCodes(db);
            List<CompanyGroupCBCData> groupData = new List<CompanyGroupCBCData>();
            List<Boolean> startMatch = new List<Boolean>();
            List<Boolean> endMatch = new List<Boolean>();
            List<DateTime?> acquisitions = new List<DateTime?>();
            List<DateTime?> disposals = new List<DateTime?>();
            bool startsInRange = false;
            bool endsInRange = false;
            // Keyed by CompanyID; true means the company's CBC data held no tax year. The loop
            // below reads it to choose null placeholders, and the full figures layout reads it to
            // show N/A cells for that company.
            Dictionary<int, bool> companyHadNoPreviousCalcs = new Dictionary<int, bool>();
            // currCalcs and currCBCs are filled in step with accessibleCompanies, one entry per
            // company, so index i in each list refers to the same company; null marks a company
            // without tax years.
            List<CalcHeader> currCalcs = new List<CalcHeader>();
            List<Framework.Model.Entities.CBC> currCBCs = new List<Framework.Model.Entities.CBC>();
            // A SortedSet keeps one entry per comparer-equal CountryCode and yields them in
            // comparer order, which fixes the order of the jurisdiction rows in both layouts.
            SortedSet<CountryCode> uniqueCountryCodes = new SortedSet<CountryCode>();
            foreach (Company company in accessibleCompanies)
            {
                // Each company's tax jurisdiction country is added to the set, so a jurisdiction
                // row is only produced for a country where at least one accessible company is
                // resident.
                CountryCode countryCode = DatabaseSelector.SelectCountryCode(db, (int)company.TaxJurisdictionID);
                uniqueCountryCodes.Add(countryCode);
                // The returned data supplies everything the grid reads later: the tax years with
                // their last tax periods and CBCs, the most recent calculation, CBC and note, the
                // StartMatchesTaxYear flag, and the previous tax period with its CBC.
                CompanyGroupCBCData data = await GetCBCGroupDataForCompany(db, company, startDate, endDate);
                groupData.Add(data);
                // A company counts as having calculations when its CBC data lists at least one tax
                // year; companies without any get null placeholders below and N/A cells in the
                // full layout.
                if (data.TaxYears.Count > 0)
                {
                    companyHadNoPreviousCalcs[company.CompanyID] = false;
                    acquisitions.Add(company.AcquisitionDate);
                    disposals.Add(company.DisposalDate);
                    if (company.AcquisitionDate is DateTime && (company.AcquisitionDate.Value).Date >= startDate && (company.AcquisitionDate.Value).Date < endDate)
                    {
                        if (!startsInRange)
                        {
                            startsInRange = true;
                        }

                        startMatch.Add(true);
                    }
                    else
                    {
                        startMatch.Add(false);
                    }

                    if (company.DisposalDate is DateTime && (company.DisposalDate.Value).Date <= endDate && (company.DisposalDate.Value).Date > startDate)
                    {
                        if (!endsInRange)
                        {
                            endsInRange = true;
                        }

                        endMatch.Add(true);
                    }
                    else
                    {
                        endMatch.Add(false);
                    }
                }
                else
                {
                    companyHadNoPreviousCalcs[company.CompanyID] = true;

                    startMatch.Add(false);
                    endMatch.Add(false);
                }

                // Null entries become empty CurrentCalculation and Data.CBC elements below, which
                // keeps the ccl and cbcl XML lists the same length as the company list and aligned
                // with it.
                if (companyHadNoPreviousCalcs[company.CompanyID])
                {
                    currCalcs.Add(null);
                    currCBCs.Add(null);
                }
                else
                {
                    currCalcs.Add(data.MostRecentCalculation);
                    currCBCs.Add(data.MostRecentCBC);
                }
            }

            // Default, and any type not matched below, is labelled collapsed; the string becomes
            // the Value of the CalcType element that heads the returned XML list.
            string calcType = "Group_CbCR_Collapsed";
            if (cbcType == CBCType.ExportFull)
            {
                calcType = "Group_CbCR_Full";
            }
            else if (cbcType == CBCType.ExportByActivity)
            {
                calcType = "Group_CbCR_Activities";
            }

            // Besides the layout name, the calc type element carries the number, percentage and
            // exchange-rate formats read from the global settings.
            CalcType c = new CalcType
            {
                Value = calcType,
                NumberFormat = await Calculations.Global.GlobalLogic.CreateNumberFormat(db),
                PercentageFormat = await Calculations.Global.GlobalLogic.CreatePercentageFormat(db),
                ExchangeRateFormat = await Calculations.Global.GlobalLogic.CreateExchangeRateFormat(db),
            };

            // The dl list records the requested date range exactly as given, before any
            // per-company adjustment.
            XmlList info = new XmlList("dl");
            info.Add(new StartDate { Value = startDate });
            info.Add(new EndDate { Value = endDate });

            // The group and the reporting currency are copied into Data-layer objects by
            // InitHelper.CopyFrom; the currency copy is a ReportingCurrency held as a
            // Data.Currency.
            Data.Group g = InitHelper.CopyFrom(new Data.Group(), group);
            Data.Currency rc = InitHelper.CopyFrom((Data.Currency)new ReportingCurrency(), reportingCurrency);

            // col holds one Data.Company per accessible company, in list order.
            XmlList companyList = new XmlList("col");
            for (int i = 0; i < accessibleCompanies.Count; i++)
            {
                Company co = accessibleCompanies[i];
                companyList.Add(InitHelper.CopyFrom(new Data.Company(), co));
            }

            // ccl mirrors col: element i is company i's most recent calculation, or an empty
            // CurrentCalculation for a company with no tax years.
            XmlList calcList = new XmlList("ccl");
            for (int i = 0; i < currCalcs.Count; i++)
            {
                CalcHeader ch = currCalcs[i];
                if (ch is null)
                {
                    calcList.Add(new CurrentCalculation());
                    continue;
                }

                CurrentCalculation cc = InitHelper.CopyFrom(new CurrentCalculation(), ch);
                calcList.Add(cc);
            }

            // cbcl follows the same index alignment, holding each company's most recent CBC or an
            // empty Data.CBC.
            XmlList cbcList = new XmlList("cbcl");
            for (int i = 0; i < currCBCs.Count; i++)
            {
                Framework.Model.Entities.CBC cbc = currCBCs[i];
                if (cbc is null)
                {
                    cbcList.Add(new Data.CBC());
                    continue;
                }

                Data.CBC cbcData = InitHelper.CopyFrom(new Data.CBC(), cbc);
                cbcList.Add(cbcData);
            }

            // Columns are numbered from colIndex in the order they are added, and the keys given
            // to them are what ColumnIndex looks up whenever a cell is placed.
            ColumnList columns = new ColumnList();
            RowList rows = new RowList();
            CellList cells = new CellList();
            int colIndex = 0;

            // The two figures layouts share this branch. Default gives one row per jurisdiction
            // with its totals only, while ExportFull adds a numbered row per company above each
            // jurisdiction's total row.
            if (cbcType == CBCType.ExportFull || cbcType == CBCType.Default)
            {
                // One totals dictionary per jurisdiction ID. Each is filled with zero for every
                // figure key when its jurisdiction is visited below, and then accumulates that
                // jurisdiction's company figures.
                Dictionary<int, Dictionary<string, decimal>> totalsBase = new Dictionary<int, Dictionary<string, decimal>>();

                foreach (CountryCode tjc in uniqueCountryCodes)
                {
                    totalsBase[tjc.CountryCodeID] = new Dictionary<string, decimal>();
                }

                // ExportFull puts Number, TaxJurisdiction and Company first, while Default has
                // only TaxJurisdiction. The ten figure columns that follow are the same in both,
                // so the header and figure cells can address them by key in either layout.
                if (cbcType == CBCType.ExportFull)
                {
                    columns.AddColumn<int>(colIndex++, "Number", 20, Column.ColumnTypes.Text, 20, 20, sortMode: DataGridViewColumnSortMode.NotSortable, sortable: true);
                    columns.AddColumn<string>(colIndex++, "TaxJurisdiction", 130, minimumWidth: 50, sortMode: DataGridViewColumnSortMode.NotSortable, textWrap: true);
                    columns.AddColumn<string>(colIndex++, "Company", 130, minimumWidth: 50, sortMode: DataGridViewColumnSortMode.NotSortable, textWrap: true);
                }
                else if (cbcType == CBCType.Default)
                {
                    columns.AddColumn<string>(colIndex++, "TaxJurisdiction", 130, minimumWidth: 50, sortMode: DataGridViewColumnSortMode.NotSortable, textWrap: true);
                }

                columns.AddColumn<decimal>(colIndex++, "UnrelatedParty", 50, minimumWidth: 50, sortMode: DataGridViewColumnSortMode.NotSortable, textWrap: true);
                columns.AddColumn<decimal>(colIndex++, "RelatedParty", 50, minimumWidth: 50, sortMode: DataGridViewColumnSortMode.NotSortable, textWrap: true);
                columns.AddColumn<decimal>(colIndex++, "Total", 50, minimumWidth: 50, sortMode: DataGridViewColumnSortMode.NotSortable, textWrap: true);

                columns.AddColumn<decimal>(colIndex++, "ProfitBeforeTax", 50, minimumWidth: 50, sortMode: DataGridViewColumnSortMode.NotSortable, textWrap: true);
                columns.AddColumn<decimal>(colIndex++, "IncomeTaxPaid", 50, minimumWidth: 50, sortMode: DataGridViewColumnSortMode.NotSortable, textWrap: true);
                columns.AddColumn<decimal>(colIndex++, "IncomeTaxAccrued", 50, minimumWidth: 50, sortMode: DataGridViewColumnSortMode.NotSortable, textWrap: true);
                columns.AddColumn<decimal>(colIndex++, "StatedCapital", 50, minimumWidth: 50, sortMode: DataGridViewColumnSortMode.NotSortable, textWrap: true);
                columns.AddColumn<decimal>(colIndex++, "AccumulatedEarnings", 50, minimumWidth: 50, sortMode: DataGridViewColumnSortMode.NotSortable, textWrap: true);
                // Employee count is the one integer figure column; it stays an integer in company
                // rows and is cast back to int in the total row.
                columns.AddColumn<int>(colIndex++, "NumberOfEmployees", 50, minimumWidth: 50, sortMode: DataGridViewColumnSortMode.NotSortable, textWrap: true);
                columns.AddColumn<decimal>(colIndex++, "TangibleAssets", 50, minimumWidth: 50, sortMode: DataGridViewColumnSortMode.NotSortable, textWrap: true);

                int rowIndex = 0;
                cells = new CellList();

                // The title cell starts at the first column of the layout, Number for ExportFull
                // and TaxJurisdiction for Default, and spans every column.
                string freezeStart = string.Empty;
                if (cbcType == CBCType.ExportFull)
                {
                    freezeStart = "Number";
                }
                else if (cbcType == CBCType.Default)
                {
                    freezeStart = "TaxJurisdiction";
                }

                // Only the four-digit year of endDate is printed as the fiscal year, and the
                // reporting currency's code is printed as the currency used.
                CreateHelper.AddCell<string>(cells, columns.ColumnIndex(freezeStart), string.Format("Name of MNE Group: {0}\nFiscal Year Concerned: {1}\nCurrency Used: {2}", group.GroupName, endDate.ToString("yyyy"), reportingCurrency.CurrencyCode), StyleName.Title, columnSpan: columns.Count);
                // The three header rows are frozen and pinned; the print settings below declare
                // three heading rows to match.
                CreateHelper.AddRow(rows, rowIndex++, frozen: true, pinned: true, cells: cells);
                cells = new CellList();

                // Revenues spans three columns starting at UnrelatedParty, covering
                // UnrelatedParty, RelatedParty and Total, so these three must stay adjacent for
                // the span to fit.
                CreateHelper.AddCell<string>(cells, columns.ColumnIndex("UnrelatedParty"), "Revenues", StyleName.ColumnHeader, 3);
                CreateHelper.AddRow(rows, rowIndex++, frozen: true, pinned: true, cells: cells);

                cells = new CellList();
                // The Number and Company header cells are added only in ExportFull, because
                // Default has no such columns.
                if (cbcType == CBCType.ExportFull)
                {
                    CreateHelper.AddCell<string>(cells, columns.ColumnIndex("Number"), "Number", StyleName.ColumnHeader)
                        .AddCell<string>(columns.ColumnIndex("Company"), "Company\nName", StyleName.ColumnHeader);
                }

                CreateHelper.AddCell<string>(cells, columns.ColumnIndex("TaxJurisdiction"), "Tax\nJurisdiction", StyleName.ColumnHeader)
                .AddCell<string>(columns.ColumnIndex("UnrelatedParty"), "Unrelated\nParty", StyleName.ColumnHeader)
                .AddCell<string>(columns.ColumnIndex("RelatedParty"), "Related\nParty", StyleName.ColumnHeader)
                .AddCell<string>(columns.ColumnIndex("Total"), "Total", StyleName.ColumnHeader)
                .AddCell<string>(columns.ColumnIndex("ProfitBeforeTax"), "Profit (Loss)\nBefore\nIncome Tax", StyleName.ColumnHeader)
                .AddCell<string>(columns.ColumnIndex("IncomeTaxPaid"), "Income Tax\nPaid (on\ncash basis)", StyleName.ColumnHeader)
                .AddCell<string>(columns.ColumnIndex("IncomeTaxAccrued"), "Income Tax\nAccrued\nCurrent Year", StyleName.ColumnHeader)
                .AddCell<string>(columns.ColumnIndex("StatedCapital"), "Stated\nCapital", StyleName.ColumnHeader)
                .AddCell<string>(columns.ColumnIndex("AccumulatedEarnings"), "Accumulated\nEarnings", StyleName.ColumnHeader)
                .AddCell<string>(columns.ColumnIndex("NumberOfEmployees"), "Number of\nEmployees", StyleName.ColumnHeader)
                .AddCell<string>(columns.ColumnIndex("TangibleAssets"), "Tangible Assets\nother than Cash and\nCash Equivalents", StyleName.ColumnHeader);
                CreateHelper.AddRow(rows, rowIndex++, frozen: true, pinned: true, cells: cells);

                // n numbers the company rows and is declared outside the jurisdiction loop, so
                // numbering runs on across jurisdictions: two companies in the first jurisdiction
                // and three in the second are numbered 1 to 5.
                int n = 0;
                foreach (CountryCode tjc in uniqueCountryCodes)
                {
                    // Every figure key is seeded with zero so the += steps below find it;
                    // Dictionary's indexer throws KeyNotFoundException when reading a missing key.
                    Dictionary<string, decimal> totals = totalsBase[tjc.CountryCodeID];
                    if (!totals.ContainsKey("UnrelatedParty"))
                    {
                        totals["UnrelatedParty"] = 0M;
                    }

                    if (!totals.ContainsKey("RelatedParty"))
                    {
                        totals["RelatedParty"] = 0M;
                    }

                    if (!totals.ContainsKey("Total"))
                    {
                        totals["Total"] = 0M;
                    }

                    if (!totals.ContainsKey("ProfitBeforeTax"))
                    {
                        totals["ProfitBeforeTax"] = 0M;
                    }

                    if (!totals.ContainsKey("IncomeTaxPaid"))
                    {
                        totals["IncomeTaxPaid"] = 0M;
                    }

                    if (!totals.ContainsKey("IncomeTaxAccrued"))
                    {
                        totals["IncomeTaxAccrued"] = 0M;
                    }

                    if (!totals.ContainsKey("StatedCapital"))
                    {
                        totals["StatedCapital"] = 0M;
                    }

                    if (!totals.ContainsKey("AccumulatedEarnings"))
                    {
                        totals["AccumulatedEarnings"] = 0M;
                    }

                    if (!totals.ContainsKey("NumberOfEmployees"))
                    {
                        totals["NumberOfEmployees"] = 0M;
                    }

                    if (!totals.ContainsKey("TangibleAssets"))
                    {
                        totals["TangibleAssets"] = 0M;
                    }

                    // Companies are matched to the jurisdiction where TaxJurisdictionID equals
                    // CountryCodeID, keeping accessibleCompanies order.
                    List<Company> companies = accessibleCompanies.Where(accessibleCompany => accessibleCompany.TaxJurisdictionID == tjc.CountryCodeID).ToList();

                    cells = new CellList();

                    // The jurisdiction label goes into this cell list. In Default it becomes part
                    // of the single jurisdiction row; in ExportFull it is reused for the first
                    // company row, and firstFound starts a new list for each later company.
                    CreateHelper.AddCell(cells, columns.ColumnIndex("TaxJurisdiction"), tjc.Country, StyleName.IndentedLabel);

                    bool firstFound = true;
                    foreach (Company co in companies)
                    {
                        // The company's data is found by CompanyID together with its jurisdiction
                        // ID equalling CountryCodeOfJurisdiction.
                        CompanyGroupCBCData coData = groupData.Where(gData => gData.Company.CompanyID == co.CompanyID
                                                                              && gData.CountryCodeOfJurisdiction == co.TaxJurisdictionID).FirstOrDefault();

                        // cbcTotal starts at the Data.CBC defaults and collects the company's
                        // figures for the range in the reporting currency.
                        Data.CBC cbcTotal = new Data.CBC();
                        // When the range start does not match a tax year, the previous tax
                        // period's CBC is subtracted first, scaled and converted with that
                        // period's rate. The sum that follows is therefore the tax-year figures
                        // minus the previous period's figures.
                        if (!coData.StartMatchesTaxYear)
                        {
                            // The source currency is the CompanyCurrency that SelectFC returns for
                            // the company at the period's start date. FetchExchangeRate returns
                            // the rate item from that currency to the reporting currency for the
                            // period, and its reversed flag is passed on to AtAverageRate.
                            CompanyCurrency cc = FetchHelper.SelectFC(db, co.CompanyID, coData.PreviousTaxPeriod.StartDate);
                            ERItem er = FetchHelper.FetchExchangeRate(db, coData.PreviousTaxPeriod.TaxPeriodID, cc.CurrencyID, reportingCurrency.CurrencyID, out bool reversed);
                            bool inverse = false;
                            Framework.Model.Entities.CBC previousCBC = coData.PreviousCBC;
                            decimal val;
                            // Each figure is scaled by the inclusion percentage before conversion:
                            // 1,000 at 60 percent gives 1,000 × 60 / 100 = 600, which
                            // AtAverageRate then converts.
                            val = previousCBC.UnrelatedParty;
                            val *= co.InclusionPercentage;
                            val /= 100M;
                            cbcTotal.UnrelatedParty -= er.AtAverageRate(val, reversed, inverse);
                            val = previousCBC.RelatedParty;
                            val *= co.InclusionPercentage;
                            val /= 100M;
                            cbcTotal.RelatedParty -= er.AtAverageRate(val, reversed, inverse);
                            val = previousCBC.ProfitBeforeTax;
                            val *= co.InclusionPercentage;
                            val /= 100M;
                            cbcTotal.ProfitBeforeTax -= er.AtAverageRate(val, reversed, inverse);
                            val = previousCBC.IncomeTaxPaid;
                            val *= co.InclusionPercentage;
                            val /= 100M;
                            cbcTotal.IncomeTaxPaid -= er.AtAverageRate(val, reversed, inverse);
                            val = previousCBC.IncomeTaxAccrued;
                            val *= co.InclusionPercentage;
                            val /= 100M;
                            cbcTotal.IncomeTaxAccrued -= er.AtAverageRate(val, reversed, inverse);
                            val = previousCBC.StatedCapital;
                            val *= co.InclusionPercentage;
                            val /= 100M;
                            cbcTotal.StatedCapital -= er.AtAverageRate(val, reversed, inverse);
                            val = previousCBC.AccumulatedEarnings;
                            val *= co.InclusionPercentage;
                            val /= 100M;
                            cbcTotal.AccumulatedEarnings -= er.AtAverageRate(val, reversed, inverse);
                            // Employee counts are scaled as integers with truncation at both
                            // steps. For example, 7 employees at 50 percent gives 7 × 50 = 350,
                            // then 350 / 100 = 3 rather than 3.5 or 4. A fractional product such
                            // as 7 × 33.5 = 234.5 is first cut to 234, giving 2.
                            int valInt;
                            valInt = previousCBC.NumberOfEmployees;
                            valInt = (int)((decimal)valInt * co.InclusionPercentage);
                            valInt /= 100;
                            cbcTotal.NumberOfEmployees -= valInt;
                            val = previousCBC.TangibleAssets;
                            val *= co.InclusionPercentage;
                            val /= 100M;
                            cbcTotal.TangibleAssets -= er.AtAverageRate(val, reversed, inverse);
                        }

                        // Each tax year's last tax period and CBC are looked up by TaxYearID, so
                        // LastTaxPeriods and CBCs must hold every listed year, or the indexer
                        // throws KeyNotFoundException. The loop runs from the last entry to the
                        // first, and because the results are only added, the order does not change
                        // the sum.
                        for (int i = coData.TaxYears.Count - 1; i >= 0; i--)
                        {
                            TaxYear ty = coData.TaxYears[i];
                            TaxPeriod tp = coData.LastTaxPeriods[ty.TaxYearID];
                            Framework.Model.Entities.CBC yearCBC = coData.CBCs[ty.TaxYearID];
                            // Each tax year is converted at its own period's rate, using the
                            // currency the company had at that period's start. Years held in
                            // different currencies or at different rates are therefore converted
                            // separately before they are summed.
                            CompanyCurrency cc = FetchHelper.SelectFC(db, coData.Company.CompanyID, tp.StartDate);
                            ERItem er = FetchHelper.FetchExchangeRate(db, tp.TaxPeriodID, cc.CurrencyID, reportingCurrency.CurrencyID, out bool reversed);
                            bool inverse = false;

                            decimal val;
                            val = yearCBC.UnrelatedParty;
                            val *= co.InclusionPercentage;
                            val /= 100M;
                            cbcTotal.UnrelatedParty += er.AtAverageRate(val, reversed, inverse);
                            val = yearCBC.RelatedParty;
                            val *= co.InclusionPercentage;
                            val /= 100M;
                            cbcTotal.RelatedParty += er.AtAverageRate(val, reversed, inverse);
                            val = yearCBC.ProfitBeforeTax;
                            val *= co.InclusionPercentage;
                            val /= 100M;
                            cbcTotal.ProfitBeforeTax += er.AtAverageRate(val, reversed, inverse);
                            val = yearCBC.IncomeTaxPaid;
                            val *= co.InclusionPercentage;
                            val /= 100M;
                            cbcTotal.IncomeTaxPaid += er.AtAverageRate(val, reversed, inverse);
                            val = yearCBC.IncomeTaxAccrued;
                            val *= co.InclusionPercentage;
                            val /= 100M;
                            cbcTotal.IncomeTaxAccrued += er.AtAverageRate(val, reversed, inverse);
                            val = yearCBC.StatedCapital;
                            val *= co.InclusionPercentage;
                            val /= 100M;
                            cbcTotal.StatedCapital += er.AtAverageRate(val, reversed, inverse);
                            val = yearCBC.AccumulatedEarnings;
                            val *= co.InclusionPercentage;
                            val /= 100M;
                            cbcTotal.AccumulatedEarnings += er.AtAverageRate(val, reversed, inverse);
                            int valInt;
                            valInt = yearCBC.NumberOfEmployees;
                            valInt = (int)((decimal)valInt * co.InclusionPercentage);
                            valInt /= 100;
                            cbcTotal.NumberOfEmployees += valInt;
                            val = yearCBC.TangibleAssets;
                            val *= co.InclusionPercentage;
                            val /= 100M;
                            cbcTotal.TangibleAssets += er.AtAverageRate(val, reversed, inverse);
                        }

                        // Rounding is applied once per company after all years and any
                        // previous-period subtraction. With 2 decimal places, 10.004 + 5.003 is
                        // summed to 15.007 and then stored as 15.01. NumberOfEmployees is already
                        // an integer and is not rounded.
                        cbcTotal.UnrelatedParty = Math.Round(cbcTotal.UnrelatedParty, decimalPlaces);
                        cbcTotal.RelatedParty = Math.Round(cbcTotal.RelatedParty, decimalPlaces);
                        cbcTotal.ProfitBeforeTax = Math.Round(cbcTotal.ProfitBeforeTax, decimalPlaces);
                        cbcTotal.IncomeTaxPaid = Math.Round(cbcTotal.IncomeTaxPaid, decimalPlaces);
                        cbcTotal.IncomeTaxAccrued = Math.Round(cbcTotal.IncomeTaxAccrued, decimalPlaces);
                        cbcTotal.StatedCapital = Math.Round(cbcTotal.StatedCapital, decimalPlaces);
                        cbcTotal.AccumulatedEarnings = Math.Round(cbcTotal.AccumulatedEarnings, decimalPlaces);
                        cbcTotal.TangibleAssets = Math.Round(cbcTotal.TangibleAssets, decimalPlaces);

                        // Jurisdiction totals add the rounded company figures, and Total adds
                        // UnrelatedParty plus RelatedParty. These sums are made for every company
                        // of the jurisdiction, including companies whose row shows N/A.
                        totals["UnrelatedParty"] += cbcTotal.UnrelatedParty;
                        totals["RelatedParty"] += cbcTotal.RelatedParty;
                        totals["Total"] += cbcTotal.UnrelatedParty + cbcTotal.RelatedParty;
                        totals["ProfitBeforeTax"] += cbcTotal.ProfitBeforeTax;
                        totals["IncomeTaxPaid"] += cbcTotal.IncomeTaxPaid;
                        totals["IncomeTaxAccrued"] += cbcTotal.IncomeTaxAccrued;
                        totals["StatedCapital"] += cbcTotal.StatedCapital;
                        totals["AccumulatedEarnings"] += cbcTotal.AccumulatedEarnings;
                        totals["NumberOfEmployees"] += cbcTotal.NumberOfEmployees;
                        totals["TangibleAssets"] += cbcTotal.TangibleAssets;
                        // Company rows are built only in ExportFull; in Default the company's
                        // figures reach the grid only through the jurisdiction totals.
                        if (cbcType == CBCType.ExportFull)
                        {
                            if (!firstFound)
                            {
                                cells = new CellList();
                            }

                            // Each company row gets the next number and the company name; in its
                            // first row per jurisdiction the list already holds the jurisdiction
                            // label.
                            n++;
                            CreateHelper.AddCell(cells, columns.ColumnIndex("Number"), n, StyleName.CurrentIndexLabel)
                                .AddCell(columns.ColumnIndex("Company"), co.CompanyName);

                            // Companies whose data had no tax years show N/A in each figure column
                            // and 0 in Total, in place of their computed values.
                            if (companyHadNoPreviousCalcs[co.CompanyID])
                            {
                                CreateHelper.AddCell<string>(cells, columns.ColumnIndex("UnrelatedParty"), "N/A", StyleName.DisabledCurrent)
                                        .AddCell<string>(columns.ColumnIndex("RelatedParty"), "N/A", StyleName.DisabledCurrent)
                                        .AddCell(columns.ColumnIndex("Total"), 0, StyleName.DisabledTotal)
                                        .AddCell<string>(columns.ColumnIndex("ProfitBeforeTax"), "N/A", StyleName.DisabledCurrent)
                                        .AddCell<string>(columns.ColumnIndex("IncomeTaxPaid"), "N/A", StyleName.DisabledCurrent)
                                        .AddCell<string>(columns.ColumnIndex("IncomeTaxAccrued"), "N/A", StyleName.DisabledCurrent)
                                        .AddCell<string>(columns.ColumnIndex("StatedCapital"), "N/A", StyleName.DisabledCurrent)
                                        .AddCell<string>(columns.ColumnIndex("AccumulatedEarnings"), "N/A", StyleName.DisabledCurrent)
                                        .AddCell<string>(columns.ColumnIndex("NumberOfEmployees"), "N/A", StyleName.DisabledCurrent)
                                        .AddCell<string>(columns.ColumnIndex("TangibleAssets"), "N/A", StyleName.DisabledCurrent);
                            }
                            else
                            {
                                CreateHelper.AddCell(cells, columns.ColumnIndex("UnrelatedParty"), cbcTotal.UnrelatedParty, StyleName.Current)
                                    .AddCell(columns.ColumnIndex("RelatedParty"), cbcTotal.RelatedParty, StyleName.Current);
                                // Total is recomputed from the rounded UnrelatedParty and
                                // RelatedParty, the same way as the value added to the
                                // jurisdiction's Total.
                                decimal total = cbcTotal.UnrelatedParty + cbcTotal.RelatedParty;
                                CreateHelper.AddCell(cells, columns.ColumnIndex("Total"), total, StyleName.DisabledTotal)
                                    .AddCell(columns.ColumnIndex("ProfitBeforeTax"), cbcTotal.ProfitBeforeTax, StyleName.Current)
                                    .AddCell(columns.ColumnIndex("IncomeTaxPaid"), cbcTotal.IncomeTaxPaid, StyleName.Current)
                                    .AddCell(columns.ColumnIndex("IncomeTaxAccrued"), cbcTotal.IncomeTaxAccrued, StyleName.Current)
                                    .AddCell(columns.ColumnIndex("StatedCapital"), cbcTotal.StatedCapital, StyleName.Current)
                                    .AddCell(columns.ColumnIndex("AccumulatedEarnings"), cbcTotal.AccumulatedEarnings, StyleName.Current)
                                    .AddCell(columns.ColumnIndex("NumberOfEmployees"), cbcTotal.NumberOfEmployees, StyleName.CurrentNumber)
                                    .AddCell(columns.ColumnIndex("TangibleAssets"), cbcTotal.TangibleAssets, StyleName.Current);
                            }

                            // Each company row carries a generator list holding the company and
                            // its most recent CBC, both copied into Data-layer objects.
                            Data.Company cdo = InitHelper.CopyFrom(new Data.Company(), co);
                            Data.CBC cbc = InitHelper.CopyFrom(new Data.CBC(), coData.MostRecentCBC);

                            XmlList xl = new XmlList("d");
                            xl.Add(cdo);
                            xl.Add(cbc);

                            rows.AddRow(rowIndex++, cells: cells, generatorList: xl);
                            firstFound = false;
                        }
                    }

                    // ExportFull gives the total row its own cell list because the label list was
                    // used by the first company row; in Default, the totals join the label's list
                    // to form the single jurisdiction row.
                    if (cbcType == CBCType.ExportFull)
                    {
                        cells = new CellList();
                    }

                    // The "Total" label is written in the Company column only when there is more
                    // than one jurisdiction.
                    if (cbcType == CBCType.ExportFull && uniqueCountryCodes.Count > 1)
                    {
                        CreateHelper.AddCell<string>(cells, columns.ColumnIndex("Company"), string.Format("{0} Total", tjc.Country), StyleName.IndentedLabel);
                    }

                    // The employee total is held as a decimal in the dictionary and cast back to
                    // int for its integer-styled cell.
                    CreateHelper.AddCell(cells, columns.ColumnIndex("UnrelatedParty"), totals["UnrelatedParty"], StyleName.Total)
                        .AddCell(columns.ColumnIndex("RelatedParty"), totals["RelatedParty"], StyleName.Total)
                        .AddCell(columns.ColumnIndex("Total"), totals["Total"], StyleName.Total)
                        .AddCell(columns.ColumnIndex("ProfitBeforeTax"), totals["ProfitBeforeTax"], StyleName.Total)
                        .AddCell(columns.ColumnIndex("IncomeTaxPaid"), totals["IncomeTaxPaid"], StyleName.Total)
                        .AddCell(columns.ColumnIndex("IncomeTaxAccrued"), totals["IncomeTaxAccrued"], StyleName.Total)
                        .AddCell(columns.ColumnIndex("StatedCapital"), totals["StatedCapital"], StyleName.Total)
                        .AddCell(columns.ColumnIndex("AccumulatedEarnings"), totals["AccumulatedEarnings"], StyleName.Total)
                        .AddCell(columns.ColumnIndex("NumberOfEmployees"), (int)totals["NumberOfEmployees"], StyleName.TotalNumber)
                        .AddCell(columns.ColumnIndex("TangibleAssets"), totals["TangibleAssets"], StyleName.Total);
                    // Total rows are neither frozen nor pinned, unlike the header rows.
                    CreateHelper.AddRow(rows, rowIndex++, cells: cells);
                }
            }
            else if (cbcType == CBCType.ExportByActivity)
            {
                // The same mark string is written, in a bold centred style, into every activity
                // column where a company carries that activity.
                string xMark = "ü";

                // Activity columns come from every company business activity record returned here,
                // not only those of the accessible companies, so an activity column can have no
                // mark in this grid.
                List<CompanyBusinessActivity> companyBusinessActivities = DatabaseSelector.SelectAllCompanyBusinessActivities(db);
                List<BusinessActivity> baList = await DatabaseSelector.SelectAllBusinessActivities(db);

                List<int> usedBAIDs = companyBusinessActivities.Select(cba => cba.BusinessActivityID).Distinct().ToList();

                // The used activities are sorted by name, and "Other", if present, is then moved
                // to the end so that it becomes the last activity column.
                baList = baList.Where(ba => usedBAIDs.Contains(ba.BusinessActivityId)).Distinct().OrderBy(ba => ba.ActivityName).ToList();

                BusinessActivity ba_other = baList.Where(ba => ba.ActivityName == "Other").FirstOrDefault();
                if (ba_other is not null)
                {
                    baList.RemoveAll(ba => ba.ActivityName == "Other");
                    baList.Add(ba_other);
                }

                // Four fixed columns come before the activity columns. Each activity column is
                // keyed by its ActivityName, which is how the header and mark cells below find it.
                columns.AddColumn<string>(colIndex++, "TaxJurisdiction", 100, Column.ColumnTypes.Text, 50, 20, sortMode: DataGridViewColumnSortMode.NotSortable, textWrap: true, sortable: true);
                columns.AddColumn<int>(colIndex++, "ConstituentNumber", 10, minimumWidth: 10, sortMode: DataGridViewColumnSortMode.NotSortable);
                columns.AddColumn<string>(colIndex++, "Constituents", 100, Column.ColumnTypes.Text, 50, 20, sortMode: DataGridViewColumnSortMode.NotSortable, textWrap: true);
                columns.AddColumn<string>(colIndex++, "DiffCOI", 100, Column.ColumnTypes.Text, 50, 20, sortMode: DataGridViewColumnSortMode.NotSortable, textWrap: true);

                for (int i = 0; i < baList.Count; i++)
                {
                    BusinessActivity ba = baList[i];
                    columns.AddColumn<string>(colIndex++, ba.ActivityName, 100, Column.ColumnTypes.Text, 50, 20, sortMode: DataGridViewColumnSortMode.NotSortable, textWrap: true);
                }

                int rowIndex = 0;
                cells = new CellList();

                CreateHelper.AddCell<string>(cells, columns.ColumnIndex("TaxJurisdiction"), string.Format("Name of MNE Group: {0}\nFiscal Year Concerned: {1}", group.GroupName, endDate.ToString("yyyy")), StyleName.Title, columnSpan: columns.Count);
                CreateHelper.AddRow(rows, rowIndex++, frozen: true, pinned: true, cells: cells);
                cells = new CellList();

                // The second header row covers the four fixed columns with one empty spanned cell.
                // It places the activity caption at the first activity column, DiffCOI + 1,
                // spanning all activity columns.
                CreateHelper.AddCell<string>(cells, columns.ColumnIndex("TaxJurisdiction"), columnSpan: 4);

                CreateHelper.AddCell<string>(cells, columns.ColumnIndex("DiffCOI") + 1, "Main business activity(ies)", StyleName.ColumnHeader, columnSpan: baList.Count);
                CreateHelper.AddRow(rows, rowIndex++, frozen: true, pinned: true, cells: cells);

                cells = new CellList();
                // The constituent caption spans two columns, covering ConstituentNumber and
                // Constituents.
                CreateHelper.AddCell<string>(cells, columns.ColumnIndex("TaxJurisdiction"), "Tax\njurisdiction", StyleName.ColumnHeader)
                .AddCell<string>(columns.ColumnIndex("ConstituentNumber"), "Constituent entities\nresident in the\ntax jurisdiction", StyleName.ColumnHeader, columnSpan: 2)
                .AddCell<string>(columns.ColumnIndex("DiffCOI"), "Tax jurisdiction of\norganisation or\nincorporation if\ndifferent from the\ntax jurisdiction of\nresidence", StyleName.ColumnHeader);
                for (int i = 0; i < baList.Count; i++)
                {
                    BusinessActivity ba = baList[i];
                    CreateHelper.AddCell<string>(cells, columns.ColumnIndex(ba.ActivityName), ba.ActivityName, StyleName.ColumnHeader);
                }

                CreateHelper.AddRow(rows, rowIndex++, frozen: true, pinned: true, cells: cells);

                foreach (CountryCode tjc in uniqueCountryCodes)
                {
                    // Companies are grouped by jurisdiction with the same TaxJurisdictionID match
                    // as the figures layout.
                    List<Company> companies = accessibleCompanies.Where(accessibleCompany => accessibleCompany.TaxJurisdictionID == tjc.CountryCodeID).ToList();

                    cells = new CellList();

                    CreateHelper.AddCell<string>(cells, columns.ColumnIndex("TaxJurisdiction"), tjc.Country, StyleName.IndentedLabel);

                    bool firstFound = true;
                    // Here n is declared inside the jurisdiction loop, so numbering restarts at 1
                    // for each jurisdiction, unlike in the figures layout.
                    int n = 0;
                    foreach (Company co in companies)
                    {
                        // The first company shares the list that holds the jurisdiction label, so
                        // the label appears only on the jurisdiction's first company row.
                        if (!firstFound)
                        {
                            cells = new CellList();
                        }

                        n++;
                        CreateHelper.AddCell(cells, columns.ColumnIndex("ConstituentNumber"), n, StyleName.CurrentNumber)
                            .AddCell(columns.ColumnIndex("Constituents"), co.CompanyName);
                        // The country of incorporation is filled in only when it is set and
                        // differs from the tax jurisdiction.
                        if (co.IncorporatedInID.HasValue && co.IncorporatedInID != tjc.CountryCodeID)
                        {
                            // FilterItem looks up the incorporation country in the country list
                            // loaded at the start.
                            CountryCode incCountry = allCountryCodes.FilterItem((int)co.IncorporatedInID);
                            CreateHelper.AddCell(cells, columns.ColumnIndex("DiffCOI"), incCountry.Country);
                        }

                        // The company's activity records are joined to the filtered, ordered
                        // activity list by ID. The join yields the list's own objects, so Distinct
                        // leaves one mark per activity even when a company is linked to it more
                        // than once.
                        List<BusinessActivity> coBaList = companyBusinessActivities.FilterByCompany(co.CompanyID).Join(baList, cba => cba.BusinessActivityID, ba => ba.BusinessActivityId, (cba, ba) => ba).Distinct().OrderBy(ba => ba.ActivityName).ToList();

                        foreach (BusinessActivity ba in coBaList)
                        {
                            CreateHelper.AddCell(cells, columns.ColumnIndex(ba.ActivityName), xMark, StyleName.CenteredBoldText);
                        }

                        // Company rows in this layout are pinned but not frozen.
                        rows.AddRow(rowIndex++, pinned: true, cells: cells);

                        firstFound = false;
                    }
                }

                // After the jurisdictions come a blank row spanning all columns, a repeat of the
                // title, and one row holding all company notes.
                cells = new CellList();
                CreateHelper.AddCell<string>(cells, columns.ColumnIndex("TaxJurisdiction"), columnSpan: columns.Count);
                rows.AddRow(rowIndex++, pinned: true, cells: cells);

                cells = new CellList();
                CreateHelper.AddCell<string>(cells, columns.ColumnIndex("TaxJurisdiction"), string.Format("Name of MNE Group: {0}\nFiscal Year Concerned: {1}", group.GroupName, endDate.ToString("yyyy")), StyleName.Title, columnSpan: columns.Count);
                CreateHelper.AddRow(rows, rowIndex++, pinned: true, cells: cells);

                StringBuilder notes = new StringBuilder();
                bool firstNoteFound = false;
                // Notes are gathered in accessibleCompanies order. Each non-empty note is written
                // as the company name, a line break and the note, and the two AppendLine calls
                // leave a blank line between consecutive notes.
                foreach (Company co in accessibleCompanies)
                {
                    CompanyGroupCBCData coData = groupData.Where(gData => gData.Company.CompanyID == co.CompanyID).FirstOrDefault();
                    CBCNote cbcNote = coData.MostRecentCBCNote;
                    if (!string.IsNullOrEmpty(cbcNote.Note))
                    {
                        if (firstNoteFound)
                        {
                            notes.AppendLine().AppendLine();
                        }
                        else
                        {
                            firstNoteFound = true;
                        }

                        notes.AppendFormat("{0}:\n{1}", co.CompanyName, cbcNote.Note);
                    }
                }

                cells = new CellList();
                CreateHelper.AddCell<string>(cells, columns.ColumnIndex("TaxJurisdiction"), notes.ToString(), StyleName.SmallText, columnSpan: columns.Count);
                CreateHelper.AddRow(rows, rowIndex++, pinned: true, cells: cells);
            }

            columns.Sort();
            rows.Sort();

            // The print settings follow the frozen layout. Three heading rows match the three
            // header rows, and the heading columns match the leading label columns: Number,
            // TaxJurisdiction and Company in ExportFull, TaxJurisdiction in Default, and none in
            // the activity layout.
            PrintData pd = new PrintData();
            if (cbcType == CBCType.Default)
            {
                pd.Landscape = true;
                pd.HeadingColumns = 1;
                pd.HeadingRows = 3;
            }
            else if (cbcType == CBCType.ExportFull)
            {
                pd.Landscape = true;
                pd.HeadingColumns = 3;
                pd.HeadingRows = 3;
            }
            else if (cbcType == CBCType.ExportByActivity)
            {
                pd.Landscape = true;
                pd.HeadingColumns = 0;
                pd.HeadingRows = 3;
            }

            RenveFenStyleList ss = await Calculations.Global.GlobalLogic.GetGlobalStyleList(db);

            // The returned XML list holds, in order, the calc type, the date range, the group, the
            // reporting currency and the three company-aligned lists.
            XmlList l = new XmlList("d") { c, info, g, rc, companyList, calcList, cbcList };

            Data.Grid.Grid grid = new Data.Grid.Grid { PrintData = pd, Styles = ss, Columns = columns, Rows = rows };
            return new GridResult(l, grid);
        }
    }
}
