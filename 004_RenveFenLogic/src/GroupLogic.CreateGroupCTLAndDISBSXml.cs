/*
 * Builds two group-level report grids for a date range: a reconciliation of current tax liability
 * and a DISBS view. Both load the group, its reporting currency and the companies the user can
 * access, gather per-company data, and lay out an Item column, a Total column and one column per
 * company. Each company's amounts are scaled by its InclusionPercentage and converted to the
 * reporting currency with tax-period exchange rates from FetchHelper. Lists and flags are built in
 * the order of the companies list, and later loops read them by that same index j, so that order
 * must not change between steps. Each method returns a GridResult that pairs an XmlList of
 * criteria, group, currency and per-company headers with the grid of columns, rows, styles and
 * print settings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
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
using RenveFen.Utilities;

namespace RenveFen.Logic
{
    public static partial class GroupLogic
    {
        /// <summary>
        /// Builds the current tax liability reconciliation. Per company it shows an opening
        /// balance, rows of movements read from tax journals, changes on acquisition and disposal,
        /// other paid and other payable, then a closing balance and a foreign currency adjustment
        /// that bridges the two. Amounts go from local currency to functional currency to reporting
        /// currency, are scaled by inclusion, and are summed per row into the Total column. When
        /// currentUserID is null, 0 is passed to the company query.
        /// </summary>
        [UseInTaxHP]
        public static async Task<GridResult> CreateGroupCTLXML(IRenveFenDbContext db, int groupID, DateTime startDate, DateTime endDate, int? currentUserID, params String[] args)
        {
            // new data
            var group = DatabaseSelector.SelectGroup(db, groupID);
            // Every FC-to-RC rate fetched below converts into this currency, and its code appears
            // in the title and in the currency row.
            var reportingCurrency = DatabaseSelector.SelectCurrency(db, group.ReportingCurrencyID);

            // list of companies
            var companies = await FetchHelper.SelectCompaniesAccessibleByGroupAndUser(db, groupID, currentUserID.GetValueOrDefault());

            // iterate all companies, collecting additional data
            var companyCTLData = new List<CompanyGroupCTLData>();
            // acquired and disposed get exactly one entry per company in company order, including
            // companies without data, so later loops can read them with the same index j they use
            // for companies and companyCTLData.
            var acquired = new List<Boolean>();
            var disposed = new List<Boolean>();
            // These two date lists only grow for companies that have tax years, so their indexes
            // do not line up with companies the way acquired and disposed do.
            var companyAcqDates = new List<DateTime?>();
            var companyDispDates = new List<DateTime?>();
            // These two flags decide whether the Change on acquisition and Change on disposal
            // sections, each with its spacer row, are added to the grid at all.
            var acqPeriodExist = false;
            var dispPeriodExist = false;
            // Keyed by CompanyID rather than by position. The value is true when the company has
            // no tax years in the range, and every later section then shows N/A for that column.
            // If two companies shared an ID, the later assignment would overwrite the earlier
            // flag.
            var noCompanyCalcData = new Dictionary<Int32, Boolean>();
            // These three header lists also get one entry per company, with null for companies
            // without data. They become the ccl and itll XML lists, so they must stay in company
            // order.
            var calculationList = new List<CalcHeader>();
            var ctlHeaderList = new List<CTLHeader>();
            var ctlObHeaderList = new List<CTLOBHeader>();
            // Becomes true as soon as any company has CbC data, and only feeds
            // criteria.GroupCBCAvailable.
            var shouldDisplayCbC = false;

            // Companies are fetched one after another, each awaited. The order of this loop fixes
            // the index that every parallel list below relies on.
            foreach (var company in companies)
            {
                // get group data
                var data = await GetCTLGroupDataForCompany(db, company, startDate, endDate);

                // add group data to list
                companyCTLData.Add(data);

                // check if company is acquired or disposed during period
                // and add data appropriately to lists, and mark if start or
                // end dates exist
                if (data.TaxYears.Count > 0)
                {
                    noCompanyCalcData[company.CompanyID] = false;
                    companyAcqDates.Add(company.AcquisitionDate);
                    companyDispDates.Add(company.DisposalDate);
                    // An acquisition counts when its date part lies in the half-open range
                    // [startDate, endDate): an acquisition on startDate is included, one on
                    // endDate is not. startDate and endDate are compared as passed in, so they are
                    // not truncated to dates.
                    if (company.AcquisitionDate.HasValue && company.AcquisitionDate.Value.Date >= startDate && company.AcquisitionDate.Value.Date < endDate)
                    {
                        // This line only raises the section flag. The company's own result goes
                        // into acquired at the same index.
                        if (!acqPeriodExist) { acqPeriodExist = true; }
                        acquired.Add(true);
                    }
                    else
                    {
                        acquired.Add(false);
                    }

                    // Disposal uses the mirrored bounds (startDate, endDate]: a disposal on
                    // endDate counts, one on startDate does not. A company can be both acquired
                    // and disposed in the same range, and then it appears in both sections.
                    if (company.DisposalDate.HasValue && company.DisposalDate.Value.Date <= endDate && company.DisposalDate.Value.Date > startDate)
                    {
                        if (!dispPeriodExist) { dispPeriodExist = true; }
                        disposed.Add(true);
                    }
                    else
                    {
                        disposed.Add(false);
                    }
                }
                else
                {
                    // Companies without tax years still get false in both lists so that acquired
                    // and disposed stay aligned with companies.
                    noCompanyCalcData[company.CompanyID] = true;
                    acquired.Add(false);
                    disposed.Add(false);
                }

                // add calcheader / ctlheader / CTLOB for reference
                if (data.CBCs.Count > 0)
                {
                    shouldDisplayCbC = true;
                }

                // For companies without data, null goes into all three header lists at the same
                // index. The XML loops below turn null into empty objects.
                if (noCompanyCalcData[company.CompanyID])
                {
                    calculationList.Add(null);
                    ctlHeaderList.Add(null);
                    ctlObHeaderList.Add(null);
                }
                else
                {
                    // Otherwise the most recent calculation, the most recent CTL header and the
                    // CTL opening-balance header are kept for the XML output. ctlHeaderList and
                    // ctlObHeaderList are filled together so they can be read pairwise later.
                    calculationList.Add(data.MostRecentCalculation);
                    ctlHeaderList.Add(data.MostRecentCTL);
                    ctlObHeaderList.Add(data.CTLOB);
                }
            }

            // new criteria
            var calcType = new CalcType();
            // This value identifies the report kind in the calc type element of the XML. The DISBS
            // builder further down uses its own value.
            calcType.Value = "Group_Disclosure_CTL";

            // get the number format, and add to criteria
            calcType.NumberFormat = await GlobalLogic.CreateNumberFormat(db);

            // get the percentage format, and add to criteria
            calcType.PercentageFormat = await GlobalLogic.CreatePercentageFormat(db);

            // get the exchange rate format, and add to criteria
            calcType.ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db);

            // new criteria
            var criteria = new GeneralCalcOptions();
            // The title shows the group name and both dates as day, abbreviated month and
            // four-digit year. The grid title row builds a longer form of the same text.
            criteria.Title = $"Group Discl. CTL [{group.GroupName} - {startDate:d MMM yyyy} to {endDate:d MMM yyyy}]";
            criteria.GroupCBCAvailable = shouldDisplayCbC;

            // new xml list for date range
            var dateRange = new XmlList("dl");
            dateRange.Add(new StartDate() { Value = startDate });
            dateRange.Add(new EndDate() { Value = endDate });

            // create criteria data
            var gh = InitHelper.CopyFrom(new RenveFen.Data.Group(), group);
            // The cast makes CopyFrom treat the new ReportingCurrency as a Currency while copying
            // the selected reporting currency into it.
            var rh = InitHelper.CopyFrom((RenveFen.Data.Currency)new ReportingCurrency(), reportingCurrency);

            // new xml list of companies
            var clist = new XmlList("col");
            // Every company goes into col, whether or not it has data, so the XML company list
            // matches the grid's company columns one to one.
            for (Int32 i = 0; i < companies.Count; i++)
            {
                var company = companies[i];
                clist.Add(InitHelper.CopyFrom(new RenveFen.Data.Company(), company));
            }

            // new xml list of calculation headers
            var calist = new XmlList("ccl");
            for (Int32 i = 0; i < calculationList.Count; i++)
            {
                var cl = calculationList[i];
                // A null calculation header becomes an empty CurrentCalculation, which keeps ccl
                // in company order.
                if (cl == null)
                {
                    calist.Add(new CurrentCalculation());
                }
                else
                {
                    calist.Add(InitHelper.CopyFrom(new CurrentCalculation(), cl));
                }
            }

            // new xml list of CTL headers
            var itll = new XmlList("itll");
            for (Int32 i = 0; i < ctlHeaderList.Count; i++)
            {
                var cl = ctlHeaderList[i];
                var ob = ctlObHeaderList[i];
                // Each CTL starts empty and is filled from the header together with its
                // opening-balance header only when the company has data. Both lists are read at
                // index i because they were filled in the same step.
                var ctl = new CTL();
                if (cl != null)
                {
                    ctl = InitHelper.CopyFrom(new CTL(), cl, ob);
                }
                itll.Add(ctl);
            }

            // total variables
            var grandTotal = 0.0M;
            // This is the running sum, per company, of the reporting-currency amounts that each
            // section adds. The foreign currency adjustment is the closing balance less this sum.
            var LCClosingByCompany = new List<Decimal>(companies.Count);
            // For disposed companies this holds the disposal amount. For accepted companies that
            // are not disposed, it is later overwritten with the closing balance.
            var FCClosingByCompany = new List<Decimal>(companies.Count);

            #region construct the Grid

            // create the columns for display, that is
            // 'periodic total, followed by each company'
            var cols = new ColumnList();
            Int32 cCount = 0;
            // Columns get running indexes: Item is 0, Total is 1, and companies follow from 2 in
            // list order. Cells are placed later by looking up the column by CompanyName.
            cols.AddColumn<String>(cCount++, "Item", 300, frozen: true);
            cols.AddColumn<Decimal>(cCount++, "Total", 130);
            foreach (var item in companies)
            {
                cols.AddColumn<Decimal>(cCount++, item.CompanyName, 130);
                // Both running lists start at 0 for every company, including those without data,
                // so each list has exactly companies.Count entries.
                LCClosingByCompany.Add(0);
                FCClosingByCompany.Add(0);
            }

            var rows = new RowList();
            var cl1 = new CellList();
            Int32 rCount = 0;
            // A fixed negative tag for the Total header cell. Company header cells instead get
            // CompanyID * -11, so a company with ID 3 is tagged -33.
            const long MARGIN_CELLID = -100;
            cl1 = new CellList();
            // The title cell spans cols.Count columns, starting at the Item column.
            cl1.AddCell(cols.ColumnIndex("Item"), "Group Disclosure on Current Tax Liability in " + reportingCurrency.CurrencyCode + " - [" + group.GroupName + " - " + startDate.ToString("d MMM yyyy") + " to " + endDate.ToString("d MMM yyyy") + "]", StyleName.GridTitle, cols.Count);
            // The title row and the four header rows after it are frozen, read-only and
            // auto-resized. Rows added later with no cells are blank spacers.
            rows.AddRow(rCount++, readOnly: true, frozen: true, autoResize: true, cells: cl1);
            cl1 = new CellList();
            cl1.AddCell(cols.ColumnIndex("Total"), "Total", StyleName.GridColumnHeader, tagType: CellType.Indicator, tagValue: MARGIN_CELLID);
            foreach (var company in companies)
            {
                var text = String.Empty;
                // The percentage line is left out only when InclusionPercentage is exactly 100.
                // Otherwise a value of 62.5 shows as 62.5%, and the format keeps up to ten
                // decimals without trailing zeros.
                if (Math.Abs(company.InclusionPercentage - 100) == 0)
                {
                    text = $"{company.CompanyName}\nDr / (Cr)";
                }
                else
                {
                    String pval = company.InclusionPercentage.ToString("0.##########");
                    text = $"{company.CompanyName}\nDr / (Cr)\n{pval}%";
                }
                cl1.AddCell(cols.ColumnIndex(company.CompanyName), text, StyleName.GridColumnHeader, tagType: CellType.Indicator, tagValue: (long)(company.CompanyID * -11));
            }
            rows.AddRow(rCount++, readOnly: true, frozen: true, autoResize: true, cells: cl1);


            // The start row shows each company's first tax period start. Companies without data
            // show N/A here and in the two header rows that follow.
            cl1 = new CellList();
            for (Int32 i = 0; i < companies.Count; i++)
            {
                var company = companies[i];
                if (noCompanyCalcData[company.CompanyID] == true)
                {
                    cl1.AddCell(cols.ColumnIndex(company.CompanyName), "N/A", StyleName.GridNoData);
                    continue;
                }
                var dt = companyCTLData[i].FirstTaxPeriod;
                var dts = dt.StartDate;
                var dtStyle = StyleName.GridText; // black
                // The cell is blue when the first period starts exactly on the acquisition date.
                // Otherwise it is red when that start differs from the requested startDate, and
                // black when it matches. Both checks compare full DateTime values, including any
                // time part.
                if (company.AcquisitionDate != null && company.AcquisitionDate.Value == dts)
                {
                    dts = company.AcquisitionDate.Value;
                    dtStyle = StyleName.GridGood; // blue
                }
                else if (dt.StartDate != startDate) { dtStyle = StyleName.GridBad; } // red
                cl1.AddCell(cols.ColumnIndex(company.CompanyName), dts.ToString("d-MMM-yyyy"), dtStyle);
            }
            rows.AddRow(rCount++, readOnly: true, frozen: true, autoResize: true, cells: cl1);

            // The end row mirrors the start row, using the last tax period's end date.
            cl1 = new CellList();
            for (Int32 i = 0; i < companies.Count; i++)
            {
                var company = companies[i];
                if (noCompanyCalcData[company.CompanyID] == true)
                {
                    cl1.AddCell(cols.ColumnIndex(company.CompanyName), "N/A", StyleName.GridNoData);
                    continue;
                }
                var dt = companyCTLData[i].LastTaxPeriod;
                var dts = dt.EndDate;
                var dtStyle = StyleName.GridText; // black
                // The cell is blue when the last period ends exactly on the disposal date.
                // Otherwise it is red when that end differs from endDate, and black when it
                // matches.
                if (company.DisposalDate != null && company.DisposalDate.Value == dts)
                {
                    dts = company.DisposalDate.Value;
                    dtStyle = StyleName.GridGood; // blue
                }
                else if (dt.EndDate != endDate) { dtStyle = StyleName.GridBad; } // red
                cl1.AddCell(cols.ColumnIndex(company.CompanyName), dts.ToString("d-MMM-yyyy"), dtStyle);
            }
            rows.AddRow(rCount++, readOnly: true, frozen: true, autoResize: true, cells: cl1);

            // The currency row pairs each company's functional currency code with the group's
            // reporting currency code.
            cl1 = new CellList();
            for (Int32 i = 0; i < companies.Count; i++)
            {
                var company = companies[i];
                if (noCompanyCalcData[company.CompanyID] == true)
                {
                    cl1.AddCell(cols.ColumnIndex(company.CompanyName), "N/A", StyleName.GridNoData);
                    continue;
                }
                var t = companyCTLData[i];
                var info = $"FC: {t.FunctionalCurrency.CurrencyCode} // RC: {reportingCurrency.CurrencyCode}";
                cl1.AddCell(cols.ColumnIndex(company.CompanyName), info, StyleName.GridText);
            }
            rows.AddRow(rCount++, readOnly: true, frozen: true, autoResize: true, cells: cl1);

            // A blank spacer row. Every amount section below starts with one, so a new section
            // must add its own spacer to keep the layout.
            rows.AddRow(rCount++, readOnly: true, frozen: null, autoResize: null, cells: null);
            cl1 = new CellList();
            cl1.AddCell(cols.ColumnIndex("Item"), "Opening balance", StyleName.GridParameters, tagType: CellType.Standard);

            // lineTotal is reset for each section. It becomes that row's Total cell and is then
            // added once to grandTotal.
            Decimal lineTotal = 0.0M;

            for (Int32 j = 0; j < companies.Count; j++)
            {
                var c = companies[j];
                if (noCompanyCalcData[c.CompanyID] == true)
                {
                    cl1.AddCell(cols.ColumnIndex(c.CompanyName), "N/A", StyleName.GridCannotCalculate, tagType: CellType.Decimal);
                    continue;
                }

                Decimal d = 0.0M;
                var item = companyCTLData[j];
                // Local and functional currency are looked up as of the first tax year's start.
                // The LC-to-FC rate belongs to the first tax period, and bestFC receives the
                // reversed flag that this rate lookup returns.
                var lcis = FetchHelper.SelectLC(db, item.Company.CompanyID, item.TaxYears.First().StartDate);
                var fcis = FetchHelper.SelectFC(db, item.Company.CompanyID, item.TaxYears.First().StartDate);
                var ersrc = FetchHelper.FetchExchangeRate(db, item.FirstTaxPeriod.TaxPeriodID, lcis.CurrencyID, fcis.CurrencyID, reversed: out var bestFC);
                // A missing opening balance for the first tax period counts as 0.
                var ctlOpeningFC = await FetchHelper.SelectCTLOpeningBalanceByTaxPeriod(db, item.FirstTaxPeriod.TaxPeriodID) ?? 0;
                // The opening balance goes from LC to FC at the first period's opening rate, then
                // from FC to RC at that period's opening rate, and is then scaled by inclusion.
                // For example, if the two conversions give 400 and inclusion is 50, the cell shows
                // 200.
                var openingValueFC = ersrc.AtOpeningRate(ctlOpeningFC, bestFC);
                var esi = FetchHelper.FetchExchangeRate(db, item.FirstTaxPeriod.TaxPeriodID, fcis.CurrencyID, reportingCurrency.CurrencyID, reversed: out var bestRC);
                // A figure is shown only when the company's opening-balance header is accepted.
                // Otherwise the cell shows N/A and d stays 0, so the company adds nothing to the
                // total.
                if (item.CTLOB.IsAccepted == true)
                {
                    // An acquired company shows 0 here, because its opening balance enters through
                    // the Change on acquisition row instead.
                    if (acquired[j])
                    {
                        cl1.AddCell(cols.ColumnIndex(c.CompanyName), 0, StyleName.GridOpeningClosingBalance, tagType: CellType.Decimal);
                    }
                    else
                    {
                        d = esi.AtOpeningRate(openingValueFC, bestRC);
                        d = d * c.InclusionPercentage / 100M;
                        cl1.AddCell(cols.ColumnIndex(c.CompanyName), d, StyleName.GridOpeningClosingBalance, tagType: CellType.Decimal);
                    }
                }
                else
                {
                    cl1.AddCell(cols.ColumnIndex(c.CompanyName), "N/A", StyleName.GridOpeningClosingBalance, tagType: CellType.Decimal);
                }
                // Acquired companies are left out of both the Total and the running sum. Their
                // opening amount is added only in the acquisition section, so it is not counted
                // twice.
                if (!acquired[j])
                {
                    lineTotal += d;
                    LCClosingByCompany[j] += d;
                }
            }
            cl1.AddCell(cols.ColumnIndex("Total"), lineTotal, StyleName.GridColumnTotal1, tagType: CellType.Decimal);
            grandTotal += lineTotal;
            rows.AddRow(rCount++, readOnly: true, frozen: null, autoResize: null, cells: cl1);

            rows.AddRow(rCount++, readOnly: true, frozen: null, autoResize: null, cells: null);
            cl1 = new CellList();
            cl1.AddCell(cols.ColumnIndex("Item"), "Current year movement", StyleName.GridParameters, tagType: CellType.Standard);

            lineTotal = 0;
            for (Int32 j = 0; j < companies.Count; j++)
            {
                var c = companies[j];
                if (noCompanyCalcData[c.CompanyID] == true)
                {
                    cl1.AddCell(cols.ColumnIndex(c.CompanyName), "N/A", StyleName.GridCannotCalculate, tagType: CellType.Decimal);
                    continue;
                }

                var item = companyCTLData[j];
                // cyv collects the CTC_N calculation values, negated, scaled by inclusion and
                // converted to RC at each period's average rate.
                Decimal cyv = 0.0M;
                // get the difference between the opening closing in local currency ctl and reversing journal
                // convert the outcome into reporting currency using average rate
                if (item.StartMatchesTaxYear == false)
                {
                    // When the range starts inside a tax year, the previous tax period's CTC_N is
                    // negated, scaled and deducted at that period's average rate, before the
                    // periods in the range are added.
                    var pcyv = item.PreviousCTC_N.FCCalculationValue * -1M;
                    pcyv = pcyv * c.InclusionPercentage / 100M;
                    var fci_pre = FetchHelper.SelectFC(db, item.Company.CompanyID, item.PreviousTaxPeriod.StartDate);
                    cyv -= FetchHelper.FetchExchangeRate(db, item.PreviousTaxPeriod.TaxPeriodID, fci_pre.CurrencyID, reportingCurrency.CurrencyID, reversed: out var bestPre).AtAverageRate(pcyv, bestPre, false);
                }

                // With one tax year, its local-currency change groups are walked in order. Each
                // group after the first adds its converted value and subtracts the value held
                // after the previous group, so cyv ends equal to that group's value alone. Worked
                // through: with a deduction of -20 and groups converting to 100 and then 130, cyv
                // is -20+100=80, then 80+130-80=130.
                if (item.TaxYears.Count == 1)
                {
                    var year = item.TaxYears[0];
                    Decimal? runningCTC_N2 = null;
                    foreach (var ih in item.LocalCurrencyChangeTaxPeriodGroups[year.TaxYearID])
                    {
                        // Each group is represented by a tax period ih. CTC_N, the functional
                        // currency and the rate are all taken for that period.
                        var d = item.CTC_N[ih.TaxPeriodID].FCCalculationValue * -1M;
                        d = d * c.InclusionPercentage / 100M;
                        // The functional currency is looked up at each group's start date, so
                        // every group is converted from the currency valid for it.
                        var fci2 = FetchHelper.SelectFC(db, item.Company.CompanyID, ih.StartDate);
                        cyv += FetchHelper.FetchExchangeRate(db, ih.TaxPeriodID, fci2.CurrencyID, reportingCurrency.CurrencyID, reversed: out var best).AtAverageRate(d, best, false);
                        if (runningCTC_N2 != null)
                        {
                            cyv -= (Decimal)runningCTC_N2;
                        }
                        runningCTC_N2 = cyv;
                    }
                }
                else
                {
                    // need to start on latter TY as movements on earlier TY are movements on prior year - avoid duplication
                    for (Int32 ctc_n_counter = item.TaxYears.Count - 1; ctc_n_counter >= 0; ctc_n_counter += -1)
                    {
                        // With several tax years, the loop runs from the last year to the first,
                        // and running restarts at null for each year. Only the first group of each
                        // year adds onto what the later years left in cyv; later groups in the
                        // same year replace it as shown above.
                        var year = item.TaxYears[ctc_n_counter];
                        Decimal? runningCTC_N2 = null;
                        foreach (var ih in item.LocalCurrencyChangeTaxPeriodGroups[year.TaxYearID])
                        {
                            var d = item.CTC_N[ih.TaxPeriodID].FCCalculationValue * -1M;
                            d = d * c.InclusionPercentage / 100M;
                            var fci2 = FetchHelper.SelectFC(db, item.Company.CompanyID, ih.StartDate);
                            cyv += FetchHelper.FetchExchangeRate(db, ih.TaxPeriodID, fci2.CurrencyID, reportingCurrency.CurrencyID, reversed: out var best).AtAverageRate(d, best, false);
                            if (runningCTC_N2 != null)
                            {
                                cyv -= (Decimal)runningCTC_N2;
                            }
                            runningCTC_N2 = cyv;
                        }
                    }
                }

                // The cell shows cyv only when the header is accepted, but lineTotal and the
                // running sum take cyv either way.
                if (item.CTLOB.IsAccepted == true)
                {
                    cl1.AddCell(cols.ColumnIndex(c.CompanyName), cyv, StyleName.GridOpeningClosingBalance, tagType: CellType.Decimal);
                }
                else
                {
                    cl1.AddCell(cols.ColumnIndex(c.CompanyName), "N/A", StyleName.GridOpeningClosingBalance, tagType: CellType.Decimal);
                }
                lineTotal += cyv;
                LCClosingByCompany[j] += cyv;
            }
            cl1.AddCell(cols.ColumnIndex("Total"), lineTotal, StyleName.GridColumnTotal1, tagType: CellType.Decimal);
            grandTotal += lineTotal;
            rows.AddRow(rCount++, readOnly: true, frozen: null, autoResize: null, cells: cl1);

            rows.AddRow(rCount++, readOnly: true, frozen: null, autoResize: null, cells: null);
            cl1 = new CellList();
            cl1.AddCell(cols.ColumnIndex("Item"), "Prior year over/under provision", StyleName.GridParameters, tagType: CellType.Standard);

            lineTotal = 0.0M;
            for (Int32 j = 0; j < companies.Count; j++)
            {
                var c = companies[j];
                if (noCompanyCalcData[c.CompanyID] == true)
                {
                    cl1.AddCell(cols.ColumnIndex(c.CompanyName), "N/A", StyleName.GridCannotCalculate, tagType: CellType.Decimal);
                    continue;
                }
                var item = companyCTLData[j];

                // This row uses the same scheme as the current year movement. It reads the latest
                // JN_05 journal item by DateCreated and takes its FC year-to-date DR value,
                // without negation.
                Decimal pyotup = 0.0M;
                if (!item.StartMatchesTaxYear)
                {
                    // When no JN_05 item matches, the value from a new TaxJournalItem is used
                    // instead.
                    var d = item.PreviousJournalItems.FilterByCompanyJournals(item.CompanyJournals.FilterByType("JN_05")).OrderByDescending(jl => jl.DateCreated).FirstOrDefault()?.FCYearToDateDRValue ?? new TaxJournalItem().FCYearToDateDRValue;
                    d = d * c.InclusionPercentage / 100M;
                    var fci4 = FetchHelper.SelectFC(db, item.Company.CompanyID, item.PreviousTaxPeriod.StartDate);
                    pyotup -= FetchHelper.FetchExchangeRate(db, item.PreviousTaxPeriod.TaxPeriodID, fci4.CurrencyID, reportingCurrency.CurrencyID, reversed: out var bestPre).AtAverageRate(d, bestPre, false);
                }

                // The single-year and multi-year branches repeat the running subtraction of the
                // movement row, so each year's result rests on its last local-currency change
                // group.
                if (item.TaxYears.Count == 1)
                {
                    var year = item.TaxYears[0];
                    Decimal? pyOverUptotal2 = null;
                    foreach (var key in item.LocalCurrencyChangeTaxPeriodGroups[year.TaxYearID])
                    {
                        var cd = item.JournalItems[key.TaxPeriodID].FilterByCompanyJournals(item.CompanyJournals.FilterByType("JN_05")).OrderByDescending(jl => jl.DateCreated).FirstOrDefault()?.FCYearToDateDRValue ?? new TaxJournalItem().FCYearToDateDRValue;
                        cd = cd * c.InclusionPercentage / 100M;
                        var fci = FetchHelper.SelectFC(db, item.Company.CompanyID, key.StartDate);
                        pyotup += FetchHelper.FetchExchangeRate(db, key.TaxPeriodID, fci.CurrencyID, reportingCurrency.CurrencyID, reversed: out var best).AtAverageRate(cd, best, false);
                        if (pyOverUptotal2 != null)
                        {
                            pyotup -= (Decimal)pyOverUptotal2;
                        }
                        pyOverUptotal2 = pyotup;
                    }
                }
                else
                {
                    // The latest tax year is processed first, as in the movement row.
                    // pyOverUptotal2 is reset for each year.
                    for (var prov_counter = item.TaxYears.Count - 1; prov_counter >= 0; prov_counter += -1)
                    {
                        var year = item.TaxYears[prov_counter];
                        Decimal? pyOverUptotal2 = null;
                        foreach (var key in item.LocalCurrencyChangeTaxPeriodGroups[year.TaxYearID])
                        {
                            var cd = item.JournalItems[key.TaxPeriodID].FilterByCompanyJournals(item.CompanyJournals.FilterByType("JN_05")).OrderByDescending(jl => jl.DateCreated).FirstOrDefault()?.FCYearToDateDRValue ?? new TaxJournalItem().FCYearToDateDRValue;
                            cd = cd * c.InclusionPercentage / 100M;
                            var fci = FetchHelper.SelectFC(db, item.Company.CompanyID, key.StartDate);
                            pyotup += FetchHelper.FetchExchangeRate(db, key.TaxPeriodID, fci.CurrencyID, reportingCurrency.CurrencyID, reversed: out var best).AtAverageRate(cd, best, false);
                            if (pyOverUptotal2 != null)
                            {
                                pyotup -= (Decimal)pyOverUptotal2;
                            }
                            pyOverUptotal2 = pyotup;
                        }
                    }
                }

                // N/A hides the figure when the header is not accepted, yet pyotup still goes into
                // the Total and the running sum.
                if (item.CTLOB.IsAccepted == true)
                {
                    cl1.AddCell(cols.ColumnIndex(c.CompanyName), pyotup, StyleName.GridOpeningClosingBalance, tagType: CellType.Decimal);
                }
                else
                {
                    cl1.AddCell(cols.ColumnIndex(c.CompanyName), "N/A", StyleName.GridOpeningClosingBalance, tagType: CellType.Decimal);
                }
                lineTotal += pyotup;
                LCClosingByCompany[j] += pyotup;
            }
            cl1.AddCell(cols.ColumnIndex("Total"), lineTotal, StyleName.GridColumnTotal1, tagType: CellType.Decimal);
            grandTotal += lineTotal;
            rows.AddRow(rCount++, readOnly: true, frozen: null, autoResize: null, cells: cl1);

            rows.AddRow(rCount++, readOnly: true, frozen: null, autoResize: null, cells: null);
            cl1 = new CellList();
            cl1.AddCell(cols.ColumnIndex("Item"), "Provisional payments", StyleName.GridParameters, tagType: CellType.Standard);

            lineTotal = 0.0M;
            for (Int32 j = 0; j < companies.Count; j++)
            {
                var c = companies[j];
                if (noCompanyCalcData[c.CompanyID] == true)
                {
                    cl1.AddCell(cols.ColumnIndex(c.CompanyName), "N/A", StyleName.GridCannotCalculate, tagType: CellType.Decimal);
                    continue;
                }

                // Provisional payments follow the same steps as the prior-year row, but on the
                // latest JN_10 journal item of each period.
                Decimal d = 0.0M;
                var item = companyCTLData[j];

                if (!item.StartMatchesTaxYear)
                {
                    // The previous period's latest JN_10 item, or a new TaxJournalItem when there
                    // is none, is deducted at that period's average rate when the range starts
                    // inside a tax year.
                    var previousPayments = item.PreviousJournalItems.FilterByCompanyJournals(item.CompanyJournals.FilterByType("JN_10")).OrderByDescending(tji => tji.DateCreated).FirstOrDefault()?.FCYearToDateDRValue ?? new TaxJournalItem().FCYearToDateDRValue;
                    previousPayments = previousPayments * c.InclusionPercentage / 100M;
                    var fcis3 = FetchHelper.SelectFC(db, item.Company.CompanyID, item.PreviousTaxPeriod.StartDate);
                    d -= FetchHelper.FetchExchangeRate(db, item.PreviousTaxPeriod.TaxPeriodID, fcis3.CurrencyID, reportingCurrency.CurrencyID, reversed: out var bestPre).AtAverageRate(previousPayments, bestPre, false);
                }

                if (item.TaxYears.Count == 1)
                {
                    var year = item.TaxYears[0];
                    Decimal? runningCTC_N2 = null;
                    foreach (var key in item.LocalCurrencyChangeTaxPeriodGroups[year.TaxYearID])
                    {
                        // Each local-currency change group reads JN_10 from the journal items of
                        // its own tax period, then applies inclusion and that period's average
                        // rate.
                        var mypayments = item.JournalItems[key.TaxPeriodID].FilterByCompanyJournals(item.CompanyJournals.FilterByType("JN_10")).OrderByDescending(tji => tji.DateCreated).FirstOrDefault()?.FCYearToDateDRValue ?? new TaxJournalItem().FCYearToDateDRValue;
                        mypayments = mypayments * c.InclusionPercentage / 100M;
                        var fci = FetchHelper.SelectFC(db, item.Company.CompanyID, key.StartDate);
                        d += FetchHelper.FetchExchangeRate(db, key.TaxPeriodID, fci.CurrencyID, reportingCurrency.CurrencyID, reversed: out var best).AtAverageRate(mypayments, best, false);
                        if (runningCTC_N2 != null)
                        {
                            d -= (Decimal)runningCTC_N2;
                        }
                        runningCTC_N2 = d;
                    }
                }
                else
                {
                    // need to start on latter TY as movements on earlier TY are movements on prior year - avoid duplication
                    for (Int32 provPayments_counter = item.TaxYears.Count - 1; provPayments_counter >= 0; provPayments_counter += -1)
                    {
                        // Tax years run from the latest to the first, with the running value reset
                        // for each year.
                        var year = item.TaxYears[provPayments_counter];
                        Decimal? runningCTC_N2 = null;
                        foreach (var key in item.LocalCurrencyChangeTaxPeriodGroups[year.TaxYearID])
                        {
                            var mypayments = item.JournalItems[key.TaxPeriodID].FilterByCompanyJournals(item.CompanyJournals.FilterByType("JN_10")).OrderByDescending(tji => tji.DateCreated).FirstOrDefault()?.FCYearToDateDRValue ?? new TaxJournalItem().FCYearToDateDRValue;
                            mypayments = mypayments * c.InclusionPercentage / 100M;
                            var fci = FetchHelper.SelectFC(db, item.Company.CompanyID, key.StartDate);
                            d += FetchHelper.FetchExchangeRate(db, key.TaxPeriodID, fci.CurrencyID, reportingCurrency.CurrencyID, reversed: out var best).AtAverageRate(mypayments, best, false);
                            if (runningCTC_N2 != null)
                            {
                                d -= (Decimal)runningCTC_N2;
                            }
                            runningCTC_N2 = d;
                        }
                    }
                }

                // The displayed figure depends on acceptance, but d is added to lineTotal and the
                // running sum in both cases.
                if (item.CTLOB.IsAccepted == true)
                {
                    cl1.AddCell(cols.ColumnIndex(c.CompanyName), d, StyleName.GridOpeningClosingBalance, tagType: CellType.Decimal);
                }
                else
                {
                    cl1.AddCell(cols.ColumnIndex(c.CompanyName), "N/A", StyleName.GridOpeningClosingBalance, tagType: CellType.Decimal);
                }
                lineTotal += d;
                LCClosingByCompany[j] += d;
            }
            cl1.AddCell(cols.ColumnIndex("Total"), lineTotal, StyleName.GridColumnTotal1, tagType: CellType.Decimal);
            grandTotal += lineTotal;
            rows.AddRow(rCount++, readOnly: true, frozen: null, autoResize: null, cells: cl1);

            rows.AddRow(rCount++, readOnly: true, frozen: null, autoResize: null, cells: null);

            cl1 = new CellList();
            cl1.AddCell(cols.ColumnIndex("Item"), "Refunds", StyleName.GridParameters, tagType: CellType.Standard);

            lineTotal = 0.0M;
            for (Int32 j = 0; j < companies.Count; j++)
            {
                var c = companies[j];
                if (noCompanyCalcData[c.CompanyID] == true)
                {
                    cl1.AddCell(cols.ColumnIndex(c.CompanyName), "N/A", StyleName.GridCannotCalculate, tagType: CellType.Decimal);
                    continue;
                }

                // The Refunds row uses the same pattern, keyed on the latest JN_09 journal item of
                // each period.
                Decimal d = 0.0M;

                var item = companyCTLData[j];
                if (!item.StartMatchesTaxYear)
                {
                    // The previous period's latest JN_09 value is scaled, converted at that
                    // period's average rate and deducted when StartMatchesTaxYear is false.
                    var previousRefunds = item.PreviousJournalItems.FilterByCompanyJournals(item.CompanyJournals.FilterByType("JN_09")).OrderByDescending(tji => tji.DateCreated).FirstOrDefault()?.FCYearToDateDRValue ?? new TaxJournalItem().FCYearToDateDRValue;
                    previousRefunds = previousRefunds * c.InclusionPercentage / 100M;
                    var fc2 = FetchHelper.SelectFC(db, item.Company.CompanyID, item.PreviousTaxPeriod.StartDate);
                    d -= FetchHelper.FetchExchangeRate(db, item.PreviousTaxPeriod.TaxPeriodID, fc2.CurrencyID, reportingCurrency.CurrencyID, reversed: out var bestPre).AtAverageRate(previousRefunds, bestPre, false);
                }

                if (item.TaxYears.Count == 1)
                {
                    var year = item.TaxYears[0];
                    Decimal? runningCTC_N2 = null;
                    foreach (var key in item.LocalCurrencyChangeTaxPeriodGroups[year.TaxYearID])
                    {
                        // Each change group takes its latest JN_09 year-to-date value, scales it
                        // by inclusion and converts it at its own period's average rate.
                        var myrefunds = item.JournalItems[key.TaxPeriodID].FilterByCompanyJournals(item.CompanyJournals.FilterByType("JN_09")).OrderByDescending(tji => tji.DateCreated).FirstOrDefault()?.FCYearToDateDRValue ?? new TaxJournalItem().FCYearToDateDRValue;
                        myrefunds = myrefunds * c.InclusionPercentage / 100M;
                        var fci = FetchHelper.SelectFC(db, item.Company.CompanyID, key.StartDate);
                        d += FetchHelper.FetchExchangeRate(db, key.TaxPeriodID, fci.CurrencyID, reportingCurrency.CurrencyID, reversed: out var best).AtAverageRate(myrefunds, best, false);
                        if (runningCTC_N2 != null)
                        {
                            d -= (Decimal)runningCTC_N2;
                        }
                        runningCTC_N2 = d;
                    }
                }
                else
                {
                    // need to start on latter TY as movements on earlier TY are movements on prior year - avoid duplication
                    for (Int32 refunds_counter = item.TaxYears.Count - 1; refunds_counter >= 0; refunds_counter += -1)
                    {
                        // The latest tax year comes first, and runningCTC_N2 restarts as null for
                        // each year.
                        var year = item.TaxYears[refunds_counter];
                        Decimal? runningCTC_N2 = null;
                        foreach (var key in item.LocalCurrencyChangeTaxPeriodGroups[year.TaxYearID])
                        {
                            var myrefunds = item.JournalItems[key.TaxPeriodID].FilterByCompanyJournals(item.CompanyJournals.FilterByType("JN_09")).OrderByDescending(tji => tji.DateCreated).FirstOrDefault()?.FCYearToDateDRValue ?? new TaxJournalItem().FCYearToDateDRValue;
                            myrefunds = myrefunds * c.InclusionPercentage / 100M;
                            var fci = FetchHelper.SelectFC(db, item.Company.CompanyID, key.StartDate);
                            d += FetchHelper.FetchExchangeRate(db, key.TaxPeriodID, fci.CurrencyID, reportingCurrency.CurrencyID, reversed: out var best).AtAverageRate(myrefunds, best, false);
                            if (runningCTC_N2 != null)
                            {
                                d -= (Decimal)runningCTC_N2;
                            }
                            runningCTC_N2 = d;
                        }
                    }
                }

                // Acceptance only switches the cell between d and N/A. The total and the running
                // sum always take d.
                if (item.CTLOB.IsAccepted == true)
                {
                    cl1.AddCell(cols.ColumnIndex(c.CompanyName), d, StyleName.GridOpeningClosingBalance, tagType: CellType.Decimal);
                }
                else
                {
                    cl1.AddCell(cols.ColumnIndex(c.CompanyName), "N/A", StyleName.GridOpeningClosingBalance, tagType: CellType.Decimal);
                }
                lineTotal += d;
                LCClosingByCompany[j] += d;
            }
            cl1.AddCell(cols.ColumnIndex("Total"), lineTotal, StyleName.GridColumnTotal1, tagType: CellType.Decimal);
            grandTotal += lineTotal;
            rows.AddRow(rCount++, readOnly: true, frozen: null, autoResize: null, cells: cl1);

            rows.AddRow(rCount++, readOnly: true, frozen: null, autoResize: null, cells: null);
            cl1 = new CellList();
            cl1.AddCell(cols.ColumnIndex("Item"), "Interest and penalties", StyleName.GridParameters, tagType: CellType.Standard);

            lineTotal = 0.0M;
            for (Int32 j = 0; j < companies.Count; j++)
            {
                var c = companies[j];
                if (noCompanyCalcData[c.CompanyID] == true)
                {
                    cl1.AddCell(cols.ColumnIndex(c.CompanyName), "N/A", StyleName.GridCannotCalculate, tagType: CellType.Decimal);
                    continue;
                }
                var item = companyCTLData[j];

                // Interest and penalties combine three journal types per period before scaling and
                // conversion.
                Decimal d = 0.0M;

                if (!item.StartMatchesTaxYear)
                {
                    // JN_06, JN_07 and JN_08 each take their latest item by DateCreated, falling
                    // back to a new TaxJournalItem, and their FC year-to-date DR values are added.
                    // For example, 10 + 5 + 2 gives 17 before inclusion and conversion.
                    var previousJournals = item.PreviousJournalItems;
                    var myintp = previousJournals.FilterByCompanyJournals(item.CompanyJournals.FilterByType("JN_06")).OrderByDescending(jl => jl.DateCreated).FirstOrDefault() ?? new TaxJournalItem();
                    var myintn = previousJournals.FilterByCompanyJournals(item.CompanyJournals.FilterByType("JN_07")).OrderByDescending(jl => jl.DateCreated).FirstOrDefault() ?? new TaxJournalItem();
                    var mypena = previousJournals.FilterByCompanyJournals(item.CompanyJournals.FilterByType("JN_08")).OrderByDescending(jl => jl.DateCreated).FirstOrDefault() ?? new TaxJournalItem();

                    var intpn = myintp.FCYearToDateDRValue + myintn.FCYearToDateDRValue + mypena.FCYearToDateDRValue;

                    intpn = intpn * c.InclusionPercentage / 100M;
                    var fci4 = FetchHelper.SelectFC(db, item.Company.CompanyID, item.PreviousTaxPeriod.StartDate);
                    d -= FetchHelper.FetchExchangeRate(db, item.PreviousTaxPeriod.TaxPeriodID, fci4.CurrencyID, reportingCurrency.CurrencyID, reversed: out var bestPre).AtAverageRate(intpn, bestPre, false);
                }

                if (item.TaxYears.Count == 1)
                {
                    var year = item.TaxYears[0];
                    Decimal? runningCTC_N2 = null;

                    foreach (var key in item.LocalCurrencyChangeTaxPeriodGroups[year.TaxYearID])
                    {
                        // The same three-type sum is taken from this change group's own tax period
                        // journals.
                        var jrnls = item.JournalItems[key.TaxPeriodID];
                        var myintp = jrnls.FilterByCompanyJournals(item.CompanyJournals.FilterByType("JN_06")).OrderByDescending(jl => jl.DateCreated).FirstOrDefault() ?? new TaxJournalItem();
                        var myintn = jrnls.FilterByCompanyJournals(item.CompanyJournals.FilterByType("JN_07")).OrderByDescending(jl => jl.DateCreated).FirstOrDefault() ?? new TaxJournalItem();
                        var mypena = jrnls.FilterByCompanyJournals(item.CompanyJournals.FilterByType("JN_08")).OrderByDescending(jl => jl.DateCreated).FirstOrDefault() ?? new TaxJournalItem();
                        var intp = myintp.FCYearToDateDRValue;
                        intp += myintn.FCYearToDateDRValue;
                        intp += mypena.FCYearToDateDRValue;

                        intp = intp * c.InclusionPercentage / 100M;
                        var fci3 = FetchHelper.SelectFC(db, item.Company.CompanyID, key.StartDate);
                        d += FetchHelper.FetchExchangeRate(db, key.TaxPeriodID, fci3.CurrencyID, reportingCurrency.CurrencyID, reversed: out var best).AtAverageRate(intp, best, false);
                        if (runningCTC_N2 != null)
                        {
                            d -= (Decimal)runningCTC_N2;
                        }
                        runningCTC_N2 = d;
                    }
                }
                else
                {
                    // need to start on latter TY as movements on earlier TY are movements on prior year - avoid duplication
                    for (Int32 intAndPen_counter = item.TaxYears.Count - 1; intAndPen_counter >= 0; intAndPen_counter += -1)
                    {
                        // Years are processed latest first, and the running subtraction is
                        // restarted for each year.
                        var year = item.TaxYears[intAndPen_counter];
                        Decimal? runningCTC_N2 = null;

                        foreach (var key in item.LocalCurrencyChangeTaxPeriodGroups[year.TaxYearID])
                        {
                            var jrnls = item.JournalItems[key.TaxPeriodID];
                            var myintp = jrnls.FilterByCompanyJournals(item.CompanyJournals.FilterByType("JN_06")).OrderByDescending(jl => jl.DateCreated).FirstOrDefault() ?? new TaxJournalItem();
                            var myintn = jrnls.FilterByCompanyJournals(item.CompanyJournals.FilterByType("JN_07")).OrderByDescending(jl => jl.DateCreated).FirstOrDefault() ?? new TaxJournalItem();
                            var mypena = jrnls.FilterByCompanyJournals(item.CompanyJournals.FilterByType("JN_08")).OrderByDescending(jl => jl.DateCreated).FirstOrDefault() ?? new TaxJournalItem();
                            var intp = myintp.FCYearToDateDRValue;
                            intp += myintn.FCYearToDateDRValue;
                            intp += mypena.FCYearToDateDRValue;

                            intp = intp * c.InclusionPercentage / 100M;
                            var fci3 = FetchHelper.SelectFC(db, item.Company.CompanyID, key.StartDate);
                            d += FetchHelper.FetchExchangeRate(db, key.TaxPeriodID, fci3.CurrencyID, reportingCurrency.CurrencyID, reversed: out var best).AtAverageRate(intp, best, false);
                            if (runningCTC_N2 != null)
                            {
                                d -= (Decimal)runningCTC_N2;
                            }
                            runningCTC_N2 = d;
                        }
                    }
                }

                // As in the other movement rows, d counts toward the Total and the running sum
                // whether or not the header is accepted.
                if (item.CTLOB.IsAccepted == true)
                {
                    cl1.AddCell(cols.ColumnIndex(c.CompanyName), d, StyleName.GridOpeningClosingBalance, tagType: CellType.Decimal);
                }
                else
                {
                    cl1.AddCell(cols.ColumnIndex(c.CompanyName), "N/A", StyleName.GridOpeningClosingBalance, tagType: CellType.Decimal);
                }
                lineTotal += d;
                LCClosingByCompany[j] += d;
            }
            cl1.AddCell(cols.ColumnIndex("Total"), lineTotal, StyleName.GridColumnTotal1, tagType: CellType.Decimal);
            grandTotal += lineTotal;
            rows.AddRow(rCount++, readOnly: true, frozen: null, autoResize: null, cells: cl1);

            rows.AddRow(rCount++, readOnly: true, frozen: null, autoResize: null, cells: null);

            cl1 = new CellList();
            cl1.AddCell(cols.ColumnIndex("Item"), "Foreign currency gain / loss", StyleName.GridParameters, tagType: CellType.Standard);

            lineTotal = 0.0M;
            for (Int32 j = 0; j < companies.Count; j++)
            {
                var c = companies[j];
                if (noCompanyCalcData[c.CompanyID] == true)
                {
                    cl1.AddCell(cols.ColumnIndex(c.CompanyName), "N/A", StyleName.GridCannotCalculate, tagType: CellType.Decimal);
                    continue;
                }
                var item = companyCTLData[j];

                // Foreign currency gain or loss uses the latest JN_17 journal item per period,
                // with the same deduction for a range that starts mid-year.
                Decimal fxgl = 0.0M;
                if (!item.StartMatchesTaxYear)
                {
                    var d = item.PreviousJournalItems.FilterByCompanyJournals(item.CompanyJournals.FilterByType("JN_17")).OrderByDescending(jl => jl.DateCreated).FirstOrDefault()?.FCYearToDateDRValue ?? new TaxJournalItem().FCYearToDateDRValue;
                    d = d * c.InclusionPercentage / 100M;
                    var fcPrev = FetchHelper.SelectFC(db, item.Company.CompanyID, item.PreviousTaxPeriod.StartDate);
                    fxgl -= FetchHelper.FetchExchangeRate(db, item.PreviousTaxPeriod.TaxPeriodID, fcPrev.CurrencyID, reportingCurrency.CurrencyID, reversed: out var bestPre).AtAverageRate(d, bestPre, false);
                }

                if (item.TaxYears.Count == 1)
                {
                    var year = item.TaxYears[0];
                    Decimal? runningFxgl = null;
                    foreach (var key in item.LocalCurrencyChangeTaxPeriodGroups[year.TaxYearID])
                    {
                        // The JN_17 year-to-date value of the change group's tax period is scaled
                        // and converted at that period's average rate.
                        var cd = item.JournalItems[key.TaxPeriodID].FilterByCompanyJournals(item.CompanyJournals.FilterByType("JN_17")).OrderByDescending(jl => jl.DateCreated).FirstOrDefault()?.FCYearToDateDRValue ?? new TaxJournalItem().FCYearToDateDRValue;
                        cd = cd * c.InclusionPercentage / 100M;
                        var fci = FetchHelper.SelectFC(db, item.Company.CompanyID, key.StartDate);
                        fxgl += FetchHelper.FetchExchangeRate(db, key.TaxPeriodID, fci.CurrencyID, reportingCurrency.CurrencyID, reversed: out var best).AtAverageRate(cd, best, false);
                        if (runningFxgl != null)
                        {
                            fxgl -= (Decimal)runningFxgl;
                        }
                        runningFxgl = fxgl;
                    }
                }
                else
                {
                    // need to start on latter TY as movements on earlier TY are movements on prior year - avoid duplication
                    for (Int32 fxgl_counter = item.TaxYears.Count - 1; fxgl_counter >= 0; fxgl_counter += -1)
                    {
                        // Latest tax year first, with runningFxgl reset for each year.
                        var year = item.TaxYears[fxgl_counter];
                        Decimal? runningFxgl = null;
                        foreach (var key in item.LocalCurrencyChangeTaxPeriodGroups[year.TaxYearID])
                        {
                            var cd = item.JournalItems[key.TaxPeriodID].FilterByCompanyJournals(item.CompanyJournals.FilterByType("JN_17")).OrderByDescending(jl => jl.DateCreated).FirstOrDefault()?.FCYearToDateDRValue ?? new TaxJournalItem().FCYearToDateDRValue;
                            cd = cd * c.InclusionPercentage / 100M;
                            var fci = FetchHelper.SelectFC(db, item.Company.CompanyID, key.StartDate);
                            fxgl += FetchHelper.FetchExchangeRate(db, key.TaxPeriodID, fci.CurrencyID, reportingCurrency.CurrencyID, reversed: out var best).AtAverageRate(cd, best, false);
                            if (runningFxgl != null)
                            {
                                fxgl -= (Decimal)runningFxgl;
                            }
                            runningFxgl = fxgl;
                        }
                    }
                }

                // Unlike the other movement rows, this row adds fxgl to lineTotal and to the
                // running sum only when the header is accepted.
                if (item.CTLOB.IsAccepted == true)
                {
                    cl1.AddCell(cols.ColumnIndex(c.CompanyName), fxgl, StyleName.GridOpeningClosingBalance, tagType: CellType.Decimal);
                    lineTotal += fxgl;
                    LCClosingByCompany[j] += fxgl;
                }
                else
                {
                    cl1.AddCell(cols.ColumnIndex(c.CompanyName), "N/A", StyleName.GridOpeningClosingBalance, tagType: CellType.Decimal);
                }
            }
            cl1.AddCell(cols.ColumnIndex("Total"), lineTotal, StyleName.GridColumnTotal1, tagType: CellType.Decimal);
            grandTotal += lineTotal;
            rows.AddRow(rCount++, readOnly: true, frozen: null, autoResize: null, cells: cl1);

            rows.AddRow(rCount++, readOnly: true, frozen: null, autoResize: null, cells: null);

            // the foreign currency adjustment row is filled in once the closing balances are known
            var fxAdjustmentRow = rCount++;

            // The acquisition section and its spacer exist only if at least one company with data
            // was acquired inside the range.
            if (acqPeriodExist)
            {
                rows.AddRow(rCount++, readOnly: true, frozen: null, autoResize: null, cells: null);

                cl1 = new CellList();
                cl1.AddCell(cols.ColumnIndex("Item"), "Change on acquisition", StyleName.GridParameters, tagType: CellType.Standard);
                lineTotal = 0.0M;

                for (Int32 j = 0; j < companies.Count; j++)
                {
                    var c = companies[j];
                    if (noCompanyCalcData[c.CompanyID] == true)
                    {
                        cl1.AddCell(cols.ColumnIndex(c.CompanyName), "N/A", StyleName.GridCannotCalculate, tagType: CellType.Decimal);
                        continue;
                    }

                    Decimal d;
                    var item = companyCTLData[j];
                    // CTLs is indexed by TaxYearID, so this is the CTL of the first tax period's
                    // tax year.
                    var ctl = item.CTLs[item.FirstTaxPeriod.TaxYearID];

                    // Here the opening balance is read by CTL header, with a missing value taken
                    // as 0. The Opening balance row instead reads it by tax period.
                    var openingValueFC = await FetchHelper.SelectCTLOpeningBalance(db, ctl.CTLHeaderID) ?? 0;
                    var lcis = FetchHelper.SelectLC(db, item.Company.CompanyID, item.FirstTaxPeriod.StartDate);
                    var fcis = FetchHelper.SelectFC(db, item.Company.CompanyID, item.FirstTaxPeriod.StartDate);
                    var erslc = FetchHelper.FetchExchangeRate(db, item.FirstTaxPeriod.TaxPeriodID, lcis.CurrencyID, fcis.CurrencyID, reversed: out var bestFC);
                    Decimal rateFC = 0;
                    // For a range that starts on a tax-year boundary, LC goes to FC at the first
                    // period's opening rate. For a mid-year start, it uses the previous period's
                    // closing rate.
                    if (item.StartMatchesTaxYear)
                    {
                        rateFC = erslc.AtOpeningRate(openingValueFC, bestFC);
                    }
                    else
                    {
                        rateFC = FetchHelper.FetchExchangeRate(db, item.PreviousTaxPeriod.TaxPeriodID, lcis.CurrencyID, fcis.CurrencyID, reversed: out var bestPrevFC).AtClosingRate(openingValueFC, bestPrevFC);
                    }
                    var esclc = FetchHelper.FetchExchangeRate(db, item.FirstTaxPeriod.TaxPeriodID, fcis.CurrencyID, reportingCurrency.CurrencyID, reversed: out var bestRC);
                    Decimal rateRC = 0;
                    // FC to RC follows the same choice but always with the first period's rate:
                    // the opening rate for a full-year start, the closing rate otherwise.
                    if (item.StartMatchesTaxYear)
                    {
                        rateRC = esclc.AtOpeningRate(rateFC, bestRC);
                    }
                    else
                    {
                        rateRC = esclc.AtClosingRate(rateFC, bestRC);
                    }

                    d = 0;
                    if (item.CTLOB.IsAccepted == true)
                    {
                        // Only acquired companies with an accepted header get the converted,
                        // scaled opening balance. Accepted companies that were not acquired show
                        // 0.
                        if (acquired[j])
                        {
                            d = rateRC;
                            d = d * c.InclusionPercentage / 100M;
                            cl1.AddCell(cols.ColumnIndex(c.CompanyName), d, StyleName.GridOpeningClosingBalance, tagType: CellType.Decimal);
                        }
                        else
                        {
                            cl1.AddCell(cols.ColumnIndex(c.CompanyName), 0, StyleName.GridOpeningClosingBalance, tagType: CellType.Decimal);
                        }
                    }
                    else
                    {
                        cl1.AddCell(cols.ColumnIndex(c.CompanyName), "N/A", StyleName.GridOpeningClosingBalance, tagType: CellType.Decimal);
                    }
                    // Only acquired companies add to the Total and the running sum. d is 0 when
                    // the header is not accepted, which mirrors the Opening balance row leaving
                    // these companies out.
                    if (acquired[j])
                    {
                        lineTotal += d;
                        LCClosingByCompany[j] += d;
                    }
                }
                cl1.AddCell(cols.ColumnIndex("Total"), lineTotal, StyleName.GridColumnTotal1, tagType: CellType.Decimal);
                grandTotal += lineTotal;
                rows.AddRow(rCount++, readOnly: true, frozen: null, autoResize: null, cells: cl1);
            }

            // The disposal section and its spacer exist only if at least one company with data was
            // disposed inside the range.
            if (dispPeriodExist)
            {
                rows.AddRow(rCount++, readOnly: true, frozen: null, autoResize: null, cells: null);
                cl1 = new CellList();
                cl1.AddCell(cols.ColumnIndex("Item"), "Change on disposal", StyleName.GridParameters, tagType: CellType.Standard);

                lineTotal = 0.0M;
                for (Int32 j = 0; j < companies.Count; j++)
                {
                    var c = companies[j];
                    if (noCompanyCalcData[c.CompanyID] == true)
                    {
                        cl1.AddCell(cols.ColumnIndex(c.CompanyName), "N/A", StyleName.GridCannotCalculate, tagType: CellType.Decimal);
                        continue;
                    }

                    Decimal d = 0.0M;
                    var item = companyCTLData[j];
                    // The last tax period supplies the currencies and the rates. The CTL closing
                    // balance, read through the CTL of that period's tax year, goes from LC to FC
                    // and then from FC to RC, both at closing rates.
                    var dts = item.LastTaxPeriod;
                    var indfc = FetchHelper.SelectLC(db, item.Company.CompanyID, dts.StartDate);
                    var frfcis = FetchHelper.SelectFC(db, item.Company.CompanyID, dts.StartDate);
                    var erslc = FetchHelper.FetchExchangeRate(db, item.LastTaxPeriod.TaxPeriodID, indfc.CurrencyID, frfcis.CurrencyID, reversed: out var bestFC);
                    var closingValueLC = DatabaseSelector.SelectCTLClosingBalance(db, item.CTLs[dts.TaxYearID].CTLHeaderID);
                    var closingValueFC = erslc.AtClosingRate(closingValueLC, bestFC);
                    var erscr = FetchHelper.FetchExchangeRate(db, dts.TaxPeriodID, frfcis.CurrencyID, reportingCurrency.CurrencyID, reversed: out var bestRC);
                    if (item.CTLOB.IsAccepted == true)
                    {
                        if (disposed[j])
                        {
                            d = erscr.AtClosingRate(closingValueFC, bestRC);
                            d = d * c.InclusionPercentage / 100M;
                            // The cell shows the amount negated, while FCClosingByCompany keeps it
                            // positive for the adjustment step. For example, a disposal amount of
                            // 300 at 100% inclusion shows as (300).
                            cl1.AddCell(cols.ColumnIndex(c.CompanyName), d * -1, StyleName.GridOpeningClosingBalance, tagType: CellType.Decimal);
                            FCClosingByCompany[j] = d;
                        }
                        else
                        {
                            cl1.AddCell(cols.ColumnIndex(c.CompanyName), 0, StyleName.GridOpeningClosingBalance, tagType: CellType.Decimal);
                        }
                    }
                    else
                    {
                        cl1.AddCell(cols.ColumnIndex(c.CompanyName), "N/A", StyleName.GridOpeningClosingBalance, tagType: CellType.Decimal);
                    }
                    // The Total subtracts d to match the negated cells. The running sum is not
                    // changed here, because the adjustment step uses FCClosingByCompany for
                    // disposed companies.
                    if (disposed[j])
                    {
                        lineTotal -= d;
                    }
                }
                cl1.AddCell(cols.ColumnIndex("Total"), lineTotal, StyleName.GridColumnTotal1, tagType: CellType.Decimal);
                grandTotal += lineTotal;
                rows.AddRow(rCount++, readOnly: true, frozen: null, autoResize: null, cells: cl1);
            }

            rows.AddRow(rCount++, readOnly: true, frozen: null, autoResize: null, cells: null);
            cl1 = new CellList();
            cl1.AddCell(cols.ColumnIndex("Item"), "Other paid", StyleName.GridParameters, tagType: CellType.Standard);

            lineTotal = 0.0M;
            for (Int32 j = 0; j < companies.Count; j++)
            {
                var c = companies[j];
                if (noCompanyCalcData[c.CompanyID] == true)
                {
                    cl1.AddCell(cols.ColumnIndex(c.CompanyName), "N/A", StyleName.GridCannotCalculate, tagType: CellType.Decimal);
                    continue;
                }
                var item = companyCTLData[j];

                // Other paid follows the journal scheme using the latest JN_13 item of each
                // period.
                Decimal otherPaid = 0.0M;
                if (!item.StartMatchesTaxYear)
                {
                    var d = item.PreviousJournalItems.FilterByCompanyJournals(item.CompanyJournals.FilterByType("JN_13")).OrderByDescending(jl => jl.DateCreated).FirstOrDefault()?.FCYearToDateDRValue ?? new TaxJournalItem().FCYearToDateDRValue;
                    d = d * c.InclusionPercentage / 100M;
                    var fcPrev = FetchHelper.SelectFC(db, item.Company.CompanyID, item.PreviousTaxPeriod.StartDate);
                    otherPaid -= FetchHelper.FetchExchangeRate(db, item.PreviousTaxPeriod.TaxPeriodID, fcPrev.CurrencyID, reportingCurrency.CurrencyID, reversed: out var bestPre).AtAverageRate(d, bestPre, false);
                }

                if (item.TaxYears.Count == 1)
                {
                    var year = item.TaxYears[0];
                    Decimal? runningOtherPaid = null;
                    foreach (var key in item.LocalCurrencyChangeTaxPeriodGroups[year.TaxYearID])
                    {
                        // Each change group's latest JN_13 value is scaled by inclusion and
                        // converted at its own period's average rate.
                        var cd = item.JournalItems[key.TaxPeriodID].FilterByCompanyJournals(item.CompanyJournals.FilterByType("JN_13")).OrderByDescending(jl => jl.DateCreated).FirstOrDefault()?.FCYearToDateDRValue ?? new TaxJournalItem().FCYearToDateDRValue;
                        cd = cd * c.InclusionPercentage / 100M;
                        var fci = FetchHelper.SelectFC(db, item.Company.CompanyID, key.StartDate);
                        otherPaid += FetchHelper.FetchExchangeRate(db, key.TaxPeriodID, fci.CurrencyID, reportingCurrency.CurrencyID, reversed: out var best).AtAverageRate(cd, best, false);
                        if (runningOtherPaid != null)
                        {
                            otherPaid -= (Decimal)runningOtherPaid;
                        }
                        runningOtherPaid = otherPaid;
                    }
                }
                else
                {
                    // need to start on latter TY as movements on earlier TY are movements on prior year - avoid duplication
                    for (Int32 otherPaid_counter = item.TaxYears.Count - 1; otherPaid_counter >= 0; otherPaid_counter += -1)
                    {
                        // Latest tax year first, and runningOtherPaid starts over for each year.
                        var year = item.TaxYears[otherPaid_counter];
                        Decimal? runningOtherPaid = null;
                        foreach (var key in item.LocalCurrencyChangeTaxPeriodGroups[year.TaxYearID])
                        {
                            var cd = item.JournalItems[key.TaxPeriodID].FilterByCompanyJournals(item.CompanyJournals.FilterByType("JN_13")).OrderByDescending(jl => jl.DateCreated).FirstOrDefault()?.FCYearToDateDRValue ?? new TaxJournalItem().FCYearToDateDRValue;
                            cd = cd * c.InclusionPercentage / 100M;
                            var fci = FetchHelper.SelectFC(db, item.Company.CompanyID, key.StartDate);
                            otherPaid += FetchHelper.FetchExchangeRate(db, key.TaxPeriodID, fci.CurrencyID, reportingCurrency.CurrencyID, reversed: out var best).AtAverageRate(cd, best, false);
                            if (runningOtherPaid != null)
                            {
                                otherPaid -= (Decimal)runningOtherPaid;
                            }
                            runningOtherPaid = otherPaid;
                        }
                    }
                }

                // otherPaid enters the Total and the running sum whatever the acceptance state.
                if (item.CTLOB.IsAccepted == true)
                {
                    cl1.AddCell(cols.ColumnIndex(c.CompanyName), otherPaid, StyleName.GridOpeningClosingBalance, tagType: CellType.Decimal);
                }
                else
                {
                    cl1.AddCell(cols.ColumnIndex(c.CompanyName), "N/A", StyleName.GridOpeningClosingBalance, tagType: CellType.Decimal);
                }
                lineTotal += otherPaid;
                LCClosingByCompany[j] += otherPaid;
            }
            cl1.AddCell(cols.ColumnIndex("Total"), lineTotal, StyleName.GridColumnTotal1, tagType: CellType.Decimal);
            grandTotal += lineTotal;
            rows.AddRow(rCount++, readOnly: true, frozen: null, autoResize: null, cells: cl1);

            rows.AddRow(rCount++, readOnly: true, frozen: null, autoResize: null, cells: null);
            cl1 = new CellList();
            cl1.AddCell(cols.ColumnIndex("Item"), "Other payable", StyleName.GridParameters, tagType: CellType.Standard);

            lineTotal = 0.0M;
            for (Int32 j = 0; j < companies.Count; j++)
            {
                var c = companies[j];
                if (noCompanyCalcData[c.CompanyID] == true)
                {
                    cl1.AddCell(cols.ColumnIndex(c.CompanyName), "N/A", StyleName.GridCannotCalculate, tagType: CellType.Decimal);
                    continue;
                }
                var item = companyCTLData[j];

                Decimal otherPayable = 0.0M;
                if (!item.StartMatchesTaxYear)
                {
                    // Other payable sums every JN_14 item in the journal list instead of taking
                    // only the latest one. For example, items of 40 and 60 give 100.
                    var d = item.PreviousJournalItems.FilterByCompanyJournals(item.CompanyJournals.FilterByType("JN_14")).Sum(ji => ji.FCYearToDateDRValue);
                    d = d * c.InclusionPercentage / 100M;
                    var fcPrev = FetchHelper.SelectFC(db, item.Company.CompanyID, item.PreviousTaxPeriod.StartDate);
                    otherPayable -= FetchHelper.FetchExchangeRate(db, item.PreviousTaxPeriod.TaxPeriodID, fcPrev.CurrencyID, reportingCurrency.CurrencyID, reversed: out var bestPre).AtAverageRate(d, bestPre, false);
                }

                if (item.TaxYears.Count == 1)
                {
                    var year = item.TaxYears[0];
                    Decimal? runningOtherPayable = null;
                    foreach (var key in item.LocalCurrencyChangeTaxPeriodGroups[year.TaxYearID])
                    {
                        // Each change group sums all JN_14 items of its tax period, scales the sum
                        // and converts it at that period's average rate.
                        var cd = item.JournalItems[key.TaxPeriodID].FilterByCompanyJournals(item.CompanyJournals.FilterByType("JN_14")).Sum(ji => ji.FCYearToDateDRValue);
                        cd = cd * c.InclusionPercentage / 100M;
                        var fci = FetchHelper.SelectFC(db, item.Company.CompanyID, key.StartDate);
                        otherPayable += FetchHelper.FetchExchangeRate(db, key.TaxPeriodID, fci.CurrencyID, reportingCurrency.CurrencyID, reversed: out var best).AtAverageRate(cd, best, false);
                        if (runningOtherPayable != null)
                        {
                            otherPayable -= (Decimal)runningOtherPayable;
                        }
                        runningOtherPayable = otherPayable;
                    }
                }
                else
                {
                    // need to start on latter TY as movements on earlier TY are movements on prior year - avoid duplication
                    for (Int32 otherPayable_counter = item.TaxYears.Count - 1; otherPayable_counter >= 0; otherPayable_counter += -1)
                    {
                        // Latest year first, with the same running subtraction as the other
                        // journal rows.
                        var year = item.TaxYears[otherPayable_counter];
                        Decimal? runningOtherPayable = null;
                        foreach (var key in item.LocalCurrencyChangeTaxPeriodGroups[year.TaxYearID])
                        {
                            var cd = item.JournalItems[key.TaxPeriodID].FilterByCompanyJournals(item.CompanyJournals.FilterByType("JN_14")).Sum(ji => ji.FCYearToDateDRValue);
                            cd = cd * c.InclusionPercentage / 100M;
                            var fci = FetchHelper.SelectFC(db, item.Company.CompanyID, key.StartDate);
                            otherPayable += FetchHelper.FetchExchangeRate(db, key.TaxPeriodID, fci.CurrencyID, reportingCurrency.CurrencyID, reversed: out var best).AtAverageRate(cd, best, false);
                            if (runningOtherPayable != null)
                            {
                                otherPayable -= (Decimal)runningOtherPayable;
                            }
                            runningOtherPayable = otherPayable;
                        }
                    }
                }

                if (item.CTLOB.IsAccepted == true)
                {
                    cl1.AddCell(cols.ColumnIndex(c.CompanyName), otherPayable, StyleName.GridOpeningClosingBalance, tagType: CellType.Decimal);
                }
                else
                {
                    cl1.AddCell(cols.ColumnIndex(c.CompanyName), "N/A", StyleName.GridOpeningClosingBalance, tagType: CellType.Decimal);
                }
                lineTotal += otherPayable;
                LCClosingByCompany[j] += otherPayable;
            }
            cl1.AddCell(cols.ColumnIndex("Total"), lineTotal, StyleName.GridColumnTotal1, tagType: CellType.Decimal);
            grandTotal += lineTotal;
            rows.AddRow(rCount++, readOnly: true, frozen: null, autoResize: null, cells: cl1);

            // Closing balance per company in RC: the CTL closing of the last tax period (missing
            // taken as 0), converted LC to FC and then FC to RC at closing rates, and scaled by
            // inclusion. Companies that are disposed, not accepted or without data get 0, so the
            // list holds one entry per company.
            var ctlClosingBalance = new List<Decimal>();
            for (Int32 i = 0; i < companies.Count; i++)
            {
                var company = companies[i];
                if (noCompanyCalcData[company.CompanyID])
                {
                    ctlClosingBalance.Add(0.0M);
                }
                else
                {
                    var item = companyCTLData[i];
                    var q = item.LastTaxPeriod;
                    var lcis3 = FetchHelper.SelectLC(db, item.Company.CompanyID, q.StartDate);
                    var fcis4 = FetchHelper.SelectFC(db, item.Company.CompanyID, q.StartDate);

                    var erslc = FetchHelper.FetchExchangeRate(db, item.LastTaxPeriod.TaxPeriodID, lcis3.CurrencyID, fcis4.CurrencyID, reversed: out var bestFC);
                    var ctlCl = (await FetchHelper.SelectCTLClosingBalanceByTaxPeriod(db, q.TaxPeriodID)) ?? 0;
                    var d_fcl = erslc.AtClosingRate(ctlCl, bestFC);

                    var esrr = FetchHelper.FetchExchangeRate(db, q.TaxPeriodID, fcis4.CurrencyID, reportingCurrency.CurrencyID, reversed: out var bestRC);
                    var d = 0.0M;
                    if (item.CTLOB.IsAccepted == true)
                    {
                        if (disposed[i])
                        {
                            ctlClosingBalance.Add(0);
                        }
                        else
                        {
                            d = esrr.AtClosingRate(d_fcl, bestRC);
                            d = d * company.InclusionPercentage / 100M;
                            ctlClosingBalance.Add(d);
                        }
                    }
                    else
                    {
                        ctlClosingBalance.Add(0.0M);
                    }
                }
            }

            // The adjustment for each company is its target closing amount less its running sum.
            // gtdiffLC adds these up for grandTotal.
            var gtdiffLC = 0.0M;
            var diffLC = new List<Decimal>();
            for (Int32 i = 0; i < companies.Count; i++)
            {
                var company = companies[i];

                // calculated derived amounts for closing
                if (noCompanyCalcData[company.CompanyID])
                {
                    diffLC.Add(0.0M);
                }
                else
                {
                    var t = companyCTLData[i];
                    Decimal diff = 0;

                    if (t.CTLOB.IsAccepted == true)
                    {
                        if (disposed[i])
                        {
                            // For a disposed company the target is the disposal amount. With a
                            // running sum of 900 and a disposal of 300, diff is -600. The column
                            // then nets to 900 - 300 - 600 = 0, which matches the 0 shown as its
                            // closing balance.
                            diff = FCClosingByCompany[i] - LCClosingByCompany[i];
                        }
                        else
                        {
                            // Otherwise the target is the computed closing balance. With a closing
                            // balance of 950 and a running sum of 900, diff is 50. For an accepted
                            // company, this brings its share of grandTotal to 950.
                            diff = ctlClosingBalance[i] - LCClosingByCompany[i];
                        }
                    }
                    // Companies whose header is not accepted still get an entry, with diff left at
                    // 0.
                    diffLC.Add(diff);
                    gtdiffLC += diff;
                }
            }
            // The adjustments are added to grandTotal before any closing cells are built, so the
            // closing Total includes them.
            grandTotal += gtdiffLC;
            rows.AddRow(rCount++, readOnly: true, frozen: null, autoResize: null, cells: null);

            cl1 = new CellList();
            cl1.AddCell(cols.ColumnIndex("Item"), "Closing balance", StyleName.GridParameters, tagType: CellType.Standard);
            // The closing Total is grandTotal, the sum of every row total plus the adjustments,
            // rather than a sum of the closing cells.
            cl1.AddCell(cols.ColumnIndex("Total"), grandTotal, StyleName.GridSummary, tagType: CellType.Decimal);

            // add closing the bottom of each column
            for (Int32 i = 0; i < companies.Count; i++)
            {
                var company = companies[i];
                if (noCompanyCalcData[company.CompanyID] == true)
                {
                    cl1.AddCell(cols.ColumnIndex(company.CompanyName), "N/A", StyleName.GridSummary, tagType: CellType.Decimal);
                }
                else
                {
                    var item = companyCTLData[i];
                    if (item.CTLOB.IsAccepted == true)
                    {
                        if (disposed[i])
                        {
                            // Disposed accepted companies show a closing balance of 0.
                            cl1.AddCell(cols.ColumnIndex(company.CompanyName), 0, StyleName.GridSummary, tagType: CellType.Decimal);
                        }
                        else
                        {
                            var value = ctlClosingBalance[i];
                            cl1.AddCell(cols.ColumnIndex(company.CompanyName), value, StyleName.GridSummary, tagType: CellType.Decimal);

                            // This overwrites FCClosingByCompany with the shown closing value
                            // after the adjustments have already been computed.
                            FCClosingByCompany[i] = value;
                        }
                    }
                    else
                    {
                        cl1.AddCell(cols.ColumnIndex(company.CompanyName), "N/A", StyleName.GridSummary, tagType: CellType.Decimal);
                    }
                }
            }
            rows.AddRow(rCount++, readOnly: true, frozen: null, autoResize: true, cells: cl1);

            cl1 = new CellList();
            // The adjustment row shows diffLC per company. Its lineTotal equals gtdiffLC and is
            // not added to grandTotal again.
            cl1.AddCell(cols.ColumnIndex("Item"), "Foreign currency adjustment", StyleName.GridParameters, tagType: CellType.Standard);

            lineTotal = 0.0M;
            for (Int32 i = 0; i < companies.Count; i++)
            {
                var company = companies[i];
                if (noCompanyCalcData[company.CompanyID] == true)
                {
                    cl1.AddCell(cols.ColumnIndex(company.CompanyName), "N/A", StyleName.GridCannotCalculate, tagType: CellType.Decimal);
                }
                else
                {
                    var item = companyCTLData[i];
                    if (item.CTLOB.IsAccepted == true)
                    {
                        cl1.AddCell(cols.ColumnIndex(company.CompanyName), diffLC[i], StyleName.GridOpeningClosingBalance, tagType: CellType.Decimal);
                    }
                    else
                    {
                        cl1.AddCell(cols.ColumnIndex(company.CompanyName), "N/A", StyleName.GridOpeningClosingBalance, tagType: CellType.Decimal);
                    }
                    // Companies whose header is not accepted show N/A here and add their diff of
                    // 0.
                    lineTotal += diffLC[i];
                }
            }
            cl1.AddCell(cols.ColumnIndex("Total"), lineTotal, StyleName.GridColumnTotal1, tagType: CellType.Decimal);

            // The row is added with the index reserved after the FX gain or loss spacer, rather
            // than with rCount, so it takes that earlier slot even though it is built last.
            rows.AddRow(fxAdjustmentRow, readOnly: true, frozen: null, autoResize: null, cells: cl1);

            #endregion

            // sort columns
            cols.Sort();

            // sort rows
            rows.Sort();

            // create grid properties and set print options
            var p = new PrintData();
            p.Landscape = true; // wide table
            p.HeadingColumns = 1; // item names in col 1
            p.HeadingRows = 2;

            // the css "styles"
            var styles = await GlobalLogic.GetGlobalStyleList(db);

            // create the XML
            var document = new XmlList("d");
            // The document children come in a fixed order: calc type, criteria, date range, group,
            // reporting currency, then the three per-company lists in column order.
            document.Add(calcType);
            document.Add(criteria);
            document.Add(dateRange);
            document.Add(gh);
            document.Add(rh);
            document.Add(clist); // col list
            document.Add(calist); // cc list
            document.Add(itll);

            var grid = new Grid()
            {
                PrintData = p,
                Styles = styles,
                Columns = cols,
                Rows = rows
            };

            // create the "grid" class from the xml and all this input data query
            var gr = new GridResult(document, grid);

            return gr;
        }

        /// <summary>
        /// Builds the group DISBS grid: one column per company the user can access in the group,
        /// after the Item and Total columns, in the order of the company, calculation and DISBS
        /// lists the client indexes by column. Each company's DISBS items come from the view mapped
        /// to the group (GetDISBSGroupDataForCompany); the rows are one section per calculation
        /// group in group sequence, a group row with the plain sums of its items, then one row per
        /// item, items of the companies merged by their display text (as the other group builders
        /// merge rows). Each value is the item's functional-currency year-to-date value, scaled by
        /// the inclusion percentage and taken to the reporting currency the way CreateGroupCTLXML
        /// takes its current year movement (average rates over the local-currency change groups,
        /// less the previous period's year-to-date when the range starts inside a tax year).
        /// </summary>
        public static async Task<GridResult> CreateGroupDISBSXML(IRenveFenDbContext db, int groupID, DateTime startDate, DateTime endDate,
            bool showSplit, bool showDetail, DISBSType disbsType, int currentUserID)
        {
            // The repo holds no group form of the split, mapped-detail, percentage or starting-rate
            // views: the stored values are shown for each of them, as CreateDISBSXML does.
            var group = DatabaseSelector.SelectGroup(db, groupID);
            var reportingCurrency = DatabaseSelector.SelectCurrency(db, group.ReportingCurrencyID);
            // currentUserID is a plain int here, so no null default applies.
            var companies = await FetchHelper.SelectCompaniesAccessibleByGroupAndUser(db, groupID, currentUserID);

            // companyDISBSData is indexed like companies, and the loops below read it by that same
            // index.
            var companyDISBSData = new List<CompanyGroupDISBSData>();
            var noCompanyCalcData = new Dictionary<Int32, Boolean>();
            var shouldDisplayCbC = false;
            foreach (var company in companies)
            {
                // This data fetch also receives groupID, and each call is awaited in turn in
                // company order.
                var data = await GetDISBSGroupDataForCompany(db, company, groupID, startDate, endDate);
                companyDISBSData.Add(data);
                // No tax years means no data, and that company's columns show N/A. No acquisition
                // or disposal lists are kept in this builder.
                noCompanyCalcData[company.CompanyID] = data.TaxYears.Count == 0;
                if (data.CBCs.Count > 0)
                {
                    shouldDisplayCbC = true;
                }
            }

            // Rows: calculation groups by code in group sequence, items by display text in the
            // order they first appear (companies in column order, items in item sequence).
            var sections = new List<Tuple<RenveFen.Framework.Model.Entities.CalculationGroup, List<String>>>();
            // Companies without data add no rows, so a section appears only if some company with
            // data has an item in it.
            for (Int32 i = 0; i < companies.Count; i++)
            {
                if (noCompanyCalcData[companies[i].CompanyID])
                {
                    continue;
                }
                var data = companyDISBSData[i];
                // Rows are defined only by the items of the last tax period, ordered by group
                // sequence and then item sequence. An item found only in earlier periods gets no
                // row, and its values are not shown.
                foreach (var item in data.DISBSItems[data.LastTaxPeriod.TaxPeriodID].OrderBy(x => x.CalculationGroup.Sequence).ThenBy(x => x.CalculationItem.Sequence))
                {
                    // Sections are matched by GroupCode. The CalculationGroup of the first company
                    // that has the group is kept, so its DisplayText and Sequence label and order
                    // the section.
                    var section = sections.FirstOrDefault(x => x.Item1.GroupCode == item.CalculationGroup.GroupCode);
                    if (section == null)
                    {
                        section = Tuple.Create(item.CalculationGroup, new List<String>());
                        sections.Add(section);
                    }
                    // Item texts are de-duplicated per section with ordinal string equality, so
                    // two items with the same DisplayText in one group share a row and their
                    // values add up.
                    if (!section.Item2.Contains(item.CalculationItem.DisplayText))
                    {
                        section.Item2.Add(item.CalculationItem.DisplayText);
                    }
                }
            }
            // OrderBy is stable, so groups with equal Sequence keep the order in which they were
            // first seen.
            sections = sections.OrderBy(x => x.Item1.Sequence).ToList();

            // A company period's average rate to reporting currency, looked up once for all rows.
            var periodRates = new Dictionary<(Int32, Int32), (RenveFen.Framework.Model.Entities.ERItem Rate, Boolean Reversed)>();
            (RenveFen.Framework.Model.Entities.ERItem Rate, Boolean Reversed) PeriodRate(CompanyGroupDISBSData item, RenveFen.Framework.Model.Entities.TaxPeriod period)
            {
                // The key is the pair of company and tax period, so the functional currency lookup
                // and the FC-to-RC rate fetch run at most once for each pair across all rows.
                var key = (item.Company.CompanyID, period.TaxPeriodID);
                if (!periodRates.TryGetValue(key, out var rate))
                {
                    var fci = FetchHelper.SelectFC(db, item.Company.CompanyID, period.StartDate);
                    var erItem = FetchHelper.FetchExchangeRate(db, period.TaxPeriodID, fci.CurrencyID, reportingCurrency.CurrencyID, reversed: out var reversed);
                    periodRates[key] = rate = (erItem, reversed);
                }
                return rate;
            }

            // A period's items by row (group code, item text), built once per item list for all rows.
            var rowItems = new Dictionary<IEnumerable<DISBSItem>, ILookup<(String, String), DISBSItem>>();

            // The year-to-date value of one row of one company in reporting currency.
            Decimal RowValue(Int32 j, String groupCode, String text)
            {
                // RowValue is called once per row, company and section, and reads companies and
                // companyDISBSData at the same index j.
                var c = companies[j];
                var item = companyDISBSData[j];
                Decimal FCValue(IEnumerable<DISBSItem> items)
                {
                    // The cache is keyed by the item collection object itself, so each distinct
                    // list is grouped into a lookup only once for all rows.
                    if (!rowItems.TryGetValue(items, out var byRow))
                        rowItems[items] = byRow = items.ToLookup(x => (x.CalculationGroup.GroupCode, x.CalculationItem.DisplayText));
                    // A lookup returns an empty sequence for a missing key, so a company without
                    // the row gives 0. For example, items of 40 and 60 at 75% inclusion give 75.
                    return byRow[(groupCode, text)].Sum(x => x.FCCurrentYearValue) * c.InclusionPercentage / 100M;
                }

                Decimal value = 0.0M;
                // For a mid-year start, the previous period's row value is deducted at that
                // period's average rate.
                if (item.StartMatchesTaxYear == false)
                {
                    var pre = PeriodRate(item, item.PreviousTaxPeriod);
                    value -= pre.Rate.AtAverageRate(FCValue(item.PreviousDISBSItems), pre.Reversed, false);
                }
                // Latter tax years first, each local-currency change group at its own period's
                // average rate, as CreateGroupCTLXML's current year movement.
                for (Int32 k = item.TaxYears.Count - 1; k >= 0; k--)
                {
                    var year = item.TaxYears[k];
                    // running restarts at null for each year. From the second change group on,
                    // value ends equal to that group's converted amount: groups converting to 100
                    // and then 130 leave 130.
                    Decimal? running = null;
                    foreach (var ih in item.LocalCurrencyChangeTaxPeriodGroups[year.TaxYearID])
                    {
                        var rate = PeriodRate(item, ih);
                        // DISBSItems is indexed by each change group's tax period ID, and the rate
                        // comes from the same period.
                        value += rate.Rate.AtAverageRate(FCValue(item.DISBSItems[ih.TaxPeriodID]), rate.Reversed, false);
                        if (running != null)
                        {
                            value -= (Decimal)running;
                        }
                        running = value;
                    }
                }
                return value;
            }

            var calcType = new CalcType();
            // This value identifies the DISBS report kind in the XML calc type element.
            calcType.Value = "Group_DISBS";
            calcType.NumberFormat = await GlobalLogic.CreateNumberFormat(db);
            calcType.PercentageFormat = await GlobalLogic.CreatePercentageFormat(db);
            calcType.ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db);

            var criteria = new GeneralCalcOptions();
            criteria.Title = $"Group DISBS [{group.GroupName} - {startDate:d MMM yyyy} to {endDate:d MMM yyyy}]";
            criteria.GroupCBCAvailable = shouldDisplayCbC;

            var dateRange = new XmlList("dl");
            dateRange.Add(new StartDate() { Value = startDate });
            dateRange.Add(new EndDate() { Value = endDate });

            var gh = InitHelper.CopyFrom(new RenveFen.Data.Group(), group);
            var rh = InitHelper.CopyFrom((RenveFen.Data.Currency)new ReportingCurrency(), reportingCurrency);

            // Companies without data get empty entries so every list stays in column order.
            var clist = new XmlList("col");
            var calist = new XmlList("ccl");
            var disbsl = new XmlList("disbsl");
            // Each of the three lists gets exactly one entry per company. Companies without data
            // get an empty CurrentCalculation and an empty DISBS so that positions match the
            // columns.
            for (Int32 i = 0; i < companies.Count; i++)
            {
                clist.Add(InitHelper.CopyFrom(new RenveFen.Data.Company(), companies[i]));
                if (noCompanyCalcData[companies[i].CompanyID])
                {
                    calist.Add(new CurrentCalculation());
                    disbsl.Add(new RenveFen.Data.DISBS());
                }
                else
                {
                    // Companies with data copy their most recent calculation and most recent DISBS
                    // header.
                    calist.Add(InitHelper.CopyFrom(new CurrentCalculation(), companyDISBSData[i].MostRecentCalculation));
                    disbsl.Add(InitHelper.CopyFrom(new RenveFen.Data.DISBS(), companyDISBSData[i].MostRecentDISBS));
                }
            }

            #region construct the Grid

            var cols = new ColumnList();
            Int32 cCount = 0;
            // The column layout matches the CTL builder: Item, then Total, then one column per
            // company in list order.
            cols.AddColumn<String>(cCount++, "Item", 300, frozen: true);
            cols.AddColumn<Decimal>(cCount++, "Total", 130);
            foreach (var company in companies)
            {
                cols.AddColumn<Decimal>(cCount++, company.CompanyName, 130);
            }

            var rows = new RowList();
            Int32 rCount = 0;
            // The same fixed negative tag as in the CTL builder marks the Total header cell.
            const long MARGIN_CELLID = -100;
            var cl1 = new CellList();
            cl1.AddCell(cols.ColumnIndex("Item"), "Group DISBS in " + reportingCurrency.CurrencyCode + " - [" + group.GroupName + " - " + startDate.ToString("d MMM yyyy") + " to " + endDate.ToString("d MMM yyyy") + "]", StyleName.GridTitle, cols.Count);
            rows.AddRow(rCount++, readOnly: true, frozen: true, autoResize: true, cells: cl1);
            cl1 = new CellList();
            cl1.AddCell(cols.ColumnIndex("Total"), "Total", StyleName.GridColumnHeader, tagType: CellType.Indicator, tagValue: MARGIN_CELLID);
            foreach (var company in companies)
            {
                // The percentage is omitted only at exactly 100 inclusion. Up to ten decimals are
                // kept without trailing zeros.
                var text = Math.Abs(company.InclusionPercentage - 100) == 0
                    ? $"{company.CompanyName}\nDr / (Cr)"
                    : $"{company.CompanyName}\nDr / (Cr)\n{company.InclusionPercentage.ToString("0.##########")}%";
                cl1.AddCell(cols.ColumnIndex(company.CompanyName), text, StyleName.GridColumnHeader, tagType: CellType.Indicator, tagValue: (long)(company.CompanyID * -11));
            }
            rows.AddRow(rCount++, readOnly: true, frozen: true, autoResize: true, cells: cl1);

            // First period start, last period end and currencies per company, as CreateGroupCTLXML.
            var startRow = new CellList();
            var endRow = new CellList();
            var currencyRow = new CellList();
            // One pass fills all three frozen rows. The displayed start and end are always the
            // period dates; acquisition and disposal only change the style, blue on a match and
            // red when the date differs from the requested bound.
            for (Int32 i = 0; i < companies.Count; i++)
            {
                var company = companies[i];
                if (noCompanyCalcData[company.CompanyID])
                {
                    startRow.AddCell(cols.ColumnIndex(company.CompanyName), "N/A", StyleName.GridNoData);
                    endRow.AddCell(cols.ColumnIndex(company.CompanyName), "N/A", StyleName.GridNoData);
                    currencyRow.AddCell(cols.ColumnIndex(company.CompanyName), "N/A", StyleName.GridNoData);
                    continue;
                }
                var data = companyDISBSData[i];
                var dts = data.FirstTaxPeriod.StartDate;
                var dtStyle = StyleName.GridText;
                if (company.AcquisitionDate != null && company.AcquisitionDate.Value == dts) { dtStyle = StyleName.GridGood; }
                else if (dts != startDate) { dtStyle = StyleName.GridBad; }
                startRow.AddCell(cols.ColumnIndex(company.CompanyName), dts.ToString("d-MMM-yyyy"), dtStyle);
                var dte = data.LastTaxPeriod.EndDate;
                dtStyle = StyleName.GridText;
                if (company.DisposalDate != null && company.DisposalDate.Value == dte) { dtStyle = StyleName.GridGood; }
                else if (dte != endDate) { dtStyle = StyleName.GridBad; }
                endRow.AddCell(cols.ColumnIndex(company.CompanyName), dte.ToString("d-MMM-yyyy"), dtStyle);
                currencyRow.AddCell(cols.ColumnIndex(company.CompanyName), $"FC: {data.FunctionalCurrency.CurrencyCode} // RC: {reportingCurrency.CurrencyCode}", StyleName.GridText);
            }
            // These rows are added after the title and header rows, in the order start, end,
            // currency.
            rows.AddRow(rCount++, readOnly: true, frozen: true, autoResize: true, cells: startRow);
            rows.AddRow(rCount++, readOnly: true, frozen: true, autoResize: true, cells: endRow);
            rows.AddRow(rCount++, readOnly: true, frozen: true, autoResize: true, cells: currencyRow);

            foreach (var section in sections)
            {
                // values[r][j] holds row r's amount for company j, with 0 for companies without
                // data. It is computed once per section and reused by the group row and by every
                // item row.
                var calcGroup = section.Item1;
                // Item values per company, in the section's row order.
                var values = section.Item2.Select(text => Enumerable.Range(0, companies.Count)
                    .Select(j => noCompanyCalcData[companies[j].CompanyID] ? 0.0M : RowValue(j, calcGroup.GroupCode, text)).ToList()).ToList();

                // Each section opens with a blank spacer row.
                rows.AddRow(rCount++, readOnly: true, frozen: null, autoResize: null, cells: null);

                cl1 = new CellList();
                // The group row is tagged as a Label. Each company cell sums that company's item
                // values in the section, and companies without data show N/A.
                cl1.AddCell(cols.ColumnIndex("Item"), calcGroup.DisplayText, StyleName.GridParameters, tagType: CellType.Label);
                for (Int32 j = 0; j < companies.Count; j++)
                {
                    if (noCompanyCalcData[companies[j].CompanyID])
                    {
                        cl1.AddCell(cols.ColumnIndex(companies[j].CompanyName), "N/A", StyleName.GridCannotCalculate, tagType: CellType.Decimal);
                        continue;
                    }
                    cl1.AddCell(cols.ColumnIndex(companies[j].CompanyName), values.Sum(v => v[j]), StyleName.GridColumnTotal1, tagType: CellType.Decimal);
                }
                // The group Total adds every item value of every company, which equals the sum of
                // the item rows' Totals.
                cl1.AddCell(cols.ColumnIndex("Total"), values.Sum(v => v.Sum()), StyleName.GridColumnTotal1, tagType: CellType.Decimal);
                rows.AddRow(rCount++, readOnly: true, frozen: null, autoResize: null, cells: cl1);

                for (Int32 r = 0; r < section.Item2.Count; r++)
                {
                    cl1 = new CellList();
                    // Item rows show the display text in the Item column and each company's value
                    // for that text.
                    cl1.AddCell(cols.ColumnIndex("Item"), section.Item2[r], StyleName.GridText, tagType: CellType.Standard);
                    for (Int32 j = 0; j < companies.Count; j++)
                    {
                        if (noCompanyCalcData[companies[j].CompanyID])
                        {
                            cl1.AddCell(cols.ColumnIndex(companies[j].CompanyName), "N/A", StyleName.GridCannotCalculate, tagType: CellType.Decimal);
                            continue;
                        }
                        cl1.AddCell(cols.ColumnIndex(companies[j].CompanyName), values[r][j], StyleName.GridOpeningClosingBalance, tagType: CellType.Decimal);
                    }
                    // An item row's Total adds the item across all companies, with companies
                    // without data counting as 0.
                    cl1.AddCell(cols.ColumnIndex("Total"), values[r].Sum(), StyleName.GridColumnTotal1, tagType: CellType.Decimal);
                    rows.AddRow(rCount++, readOnly: true, frozen: null, autoResize: null, cells: cl1);
                }
            }

            #endregion

            // Columns and rows are sorted before the grid is assembled, as in the CTL builder.
            cols.Sort();
            rows.Sort();

            var p = new PrintData();
            p.Landscape = true;
            p.HeadingColumns = 1;
            // The print settings match the CTL builder: landscape, one heading column and two
            // heading rows.
            p.HeadingRows = 2;

            var document = new XmlList("d");
            document.Add(calcType);
            document.Add(criteria);
            document.Add(dateRange);
            document.Add(gh);
            document.Add(rh);
            document.Add(clist);
            document.Add(calist);
            // disbsl fills the place that the CTL list takes in the CTL builder's document.
            document.Add(disbsl);

            var grid = new Grid()
            {
                PrintData = p,
                Styles = await GlobalLogic.GetGlobalStyleList(db),
                Columns = cols,
                Rows = rows
            };

            return new GridResult(document, grid);
        }
    }
}
