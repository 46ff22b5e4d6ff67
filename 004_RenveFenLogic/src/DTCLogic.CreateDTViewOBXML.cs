/*
 * Builds a read-only grid of deferred tax opening balances for one tax period, plus an XML block
 * of context nodes, and returns both as a GridResult. The single method first loads the
 * calculation, company, tax year, headers, lock and currencies, then turns them into XML nodes. It
 * declares the grid columns and builds rows group by group, adding running group totals and a
 * grand total. The showFC flag chooses which amounts and currency code fill the grid: the
 * FC-prefixed amounts with the reporting currency code, or the plain amounts with the local
 * currency code. With showFC set, the grid also gets an exchange-rate side panel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

using MoreLinq;

using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;

using Company = RenveFen.Framework.Model.Entities.Company;
using Currency = RenveFen.Framework.Model.Entities.Currency;
using Group = RenveFen.Framework.Model.Entities.Group;
using Lock = RenveFen.Framework.Model.Entities.Lock;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;
using User = RenveFen.Framework.Model.Entities.User;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CompanyCurrency = RenveFen.Framework.Model.Entities.CompanyCurrency;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;
using MergedReport = RenveFen.Framework.Model.Entities.MergedReport;
using Workbook = RenveFen.Data.Workbook;
using ERItem = RenveFen.Framework.Model.Entities.ERItem;

namespace RenveFen.Logic
{
    /// <summary>
    /// The Deferred Tax Calculation (DTC) logic class.
    /// </summary>
    public static partial class DTCLogic
    {
        #region CBCDTC Methods

        /// <summary>
        /// Gets a <see cref="GridResult"/> containing the view of DTC opening balance for original Currency.
        /// </summary>
        /// <param name="db">The database context.</param>
        /// <param name="taxPeriodID">The tax period identifier.</param>
        /// <param name="showFC">Indicator to determine whether the functional currency values should be shown.</param>
        /// <param name="lockInfo">The <see cref="LockInfo"/> object.</param>
        /// <param name="filterOptions">Collection of run rime filters</param>
        /// <returns>The view of DTC opening balance for original Currency.</returns>
        public static async Task<GridResult> CreateDTViewOBXML(IRenveFenDbContext db, int taxPeriodID, bool showFC, LockInfo lockInfo, params string[] filterOptions)
        {
            // Two scales are read here. priceDP is the percentage scale used later to round each
            // row's OpeningRate. exchangeRateDP rounds the opening exchange rate in the FC panel.
            // Carrying amount, tax base, temporary difference and deferred tax values are placed
            // in the grid unrounded.
            int priceDP = await GlobalLogic.GetPercentageDecimalPlaces(db);
            int exchangeRateDP = await GlobalLogic.GetExchangeRateDecimalPlaces(db);

            // The calculation header is loaded first because its CompanyId, Id, CalculationStateId
            // and DateCreated drive most of the lookups that follow. The company, journal, state,
            // CBC flag and royalty flag all depend on it.
            CalcHeader calculation = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);
            Company company = await DatabaseSelector.SelectCompany(db, calculation.CompanyId);
            TaxPeriod taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodID);
            TaxYear taxYear = DatabaseSelector.SelectTaxYear(db, taxPeriod.TaxYearID);
            CTLHeader ctlHeader = DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, taxPeriodID);
            CTLOBHeader ctlOBHeader = DatabaseSelector.SelectCTLOBHeaderByCompany(db, calculation.CompanyId);
            var journal = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, calculation.Id);
            DDTHeader ddtHeader = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, company.CompanyID, taxPeriodID);
            DISBSHeader disbsHeader = DatabaseSelector.SelectDISBSHeaderByCompanyTaxPeriod(db, company.CompanyID, taxPeriodID);
            GLRHeader glrHeader = DatabaseSelector.SelectGLRHeaderByCompanyTaxPeriod(db, company.CompanyID, taxPeriodID);
            CalculationState state = DatabaseSelector.SelectCalculationState(db, calculation.CalculationStateId);

            List<Group> groups = await FetchHelper.SelectGroupsByCompany(db, company.CompanyID);

            // Groups, items and opening-balance records all come from the tax year, not the
            // period. The groups fix the order of the grid sections. The ob list is the single
            // source of both the item list and the amounts shown for each group.
            List<CalculationGroup> collection = FetchHelper.SelectCalculationGroupsDTCOBByTaxYear(db, taxYear.TaxYearID);
            List<CalculationItem> items = FetchHelper.SelectCalculationItemsDTCOBByTaxYear(db, taxYear.TaxYearID);
            List<DTCOpeningBalance> ob = DatabaseSelector.SelectDTCOpeningBalancesByTaxYear(db, taxYear.TaxYearID);

            // Currencies are resolved as at the end of the previous tax year when there is one,
            // otherwise at the start of this year. Opening balances are therefore labelled with
            // the currencies in force just before the year begins.
            DateTime date = taxYear.StartDate;
            TaxYear previousTaxYear = DatabaseSelector.SelectTaxYearPreviousByTaxYear(db, taxYear.TaxYearID);
            if (previousTaxYear != null)
                date = previousTaxYear.EndDate;

            // SelectLC feeds currencyFunctional and SelectFC feeds currency. The two resulting
            // Currency objects are compared by CurrencyID further down to decide whether the NMI
            // column and NMI/MI markers appear.
            CompanyCurrency currencyLocal = FetchHelper.SelectLC(db, company.CompanyID, date);
            Currency currencyFunctional = DatabaseSelector.SelectCurrency(db, currencyLocal.CurrencyID);
            CompanyCurrency currencyReporting = FetchHelper.SelectFC(db, company.CompanyID, date);
            Currency currency = DatabaseSelector.SelectCurrency(db, currencyReporting.CurrencyID);

            bool convert = false;
            // FetchExchangeRate also sets convert through its out parameter. That flag only
            // decides the order of the two codes in the pair labels built below.
            ERItem rateLC = FetchHelper.FetchExchangeRate(db, taxPeriodID, currencyLocal.CurrencyID, currencyReporting.CurrencyID, out convert);

            string description = string.Empty;
            string descriptionSwapped = string.Empty;
            // The pair labels use a "first / second" form. For example, with local code EUR and
            // reporting code USD, convert false gives description "EUR / USD" and
            // descriptionSwapped "USD / EUR". Convert true reverses both strings.
            if (!convert)
            {
                description = string.Format("{0} / {1}", currencyFunctional.CurrencyCode, currency.CurrencyCode);
                descriptionSwapped = string.Format("{0} / {1}", currency.CurrencyCode, currencyFunctional.CurrencyCode);
            }
            else
            {
                description = string.Format("{0} / {1}", currency.CurrencyCode, currencyFunctional.CurrencyCode);
                descriptionSwapped = string.Format("{0} / {1}", currencyFunctional.CurrencyCode, currency.CurrencyCode);
            }

            RenderedWorkbookContainer rwHelper = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "TP", taxPeriod.TaxPeriodID, lockInfo.UserID);

            // CBC is offered only when both conditions hold: ManagerLogic accepts the
            // calculation's creation date and the company has UseCBC set.
            bool cbcAvailable = await ManagerLogic.IsCBCValid(db, calculation.DateCreated) && company.UseCBC;

            Group groupCBC = DatabaseSelector.SelectGroupForCBC(db);
            List<CompanyIncomeCategory> incomeCategories = FetchHelper.SelectIncomeCategoriesByCalculation(db, calculation.Id);
            // Royalty needs three things: at least one income category with IsRefined set,
            // ManagerLogic accepting the creation date, and the company's UseRoyalty flag.
            // AllowRoyalty in the options reflects only the last two. RoyaltyAvailable requires
            // all three.
            bool royaltyAvailable = incomeCategories.Any(cic => cic.IsRefined.HasValue);
            bool allowRoyalty = await ManagerLogic.IsRoyaltyValid(db, calculation.DateCreated) && company.UseRoyalty;
            bool royaltyRuleActivation = allowRoyalty && royaltyAvailable;
            MergedReport tbOB = await DatabaseSelector.SelectLatestTrialBalanceByCalculationTypeAndID(db, "TP", taxPeriodID);
            Lock lockHeader = await RenveFen.Logic.Global.LockLogic.FetchLock(db, lockInfo);
            // If the lock was created by the requesting user, LockInfo below stays empty.
            // Otherwise the lock details are fetched so the view can show who holds it.
            bool lockIndicator = lockHeader.CreatedByUserID == lockInfo.UserID;
            User user = await DatabaseSelector.SelectUser(db, lockHeader.CreatedByUserID);

            Data.CalcType calcType = new Data.CalcType()
            {
                Value = "DTC_Opening_Balances",
                NumberFormat = await GlobalLogic.CreateNumberFormat(db),
                PercentageFormat = await GlobalLogic.CreatePercentageFormat(db),
                ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db),
            };

            // UserName is built from the lock creator's record, not the requesting user's, so it
            // names whoever owns the lock.
            Data.Lock returnLock = new Data.Lock()
            {
                UserName = string.Format("{0} {1}", user.FirstName, user.LastName),
                LockInfo = lockIndicator ? string.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, lockHeader),
                LockExpiry = LockLogic.GetLockExpiry(lockHeader)
            };

            returnLock = InitHelper.CopyFrom(returnLock, lockHeader);

            // The availability flags treat a zero identifier as absent. GLRAvailable needs a
            // nonzero GLRHeaderID, TBAvailable a nonzero CreatedByUserID on the latest trial
            // balance, and GroupCBCAvailable a nonzero GroupID. GroupsAvailable is true when the
            // company has at least one group.
            Data.CalcOptions.GeneralCalcOptions options = new Data.CalcOptions.GeneralCalcOptions()
            {
                Editable = false,
                Title = string.Format("DTC - Original O/B - [{0} - {1}]", company.CompanyName, taxYear.Description),
                State = state.StateName,
                GLRAvailable = glrHeader.GLRHeaderID != 0,
                CBCAvailable = cbcAvailable,
                TBAvailable = tbOB.CreatedByUserID != 0,
                AllowRoyalty = allowRoyalty,
                RoyaltyAvailable = royaltyRuleActivation,
                GroupsAvailable = groups.Count > 0,
                GroupCBCAvailable = groupCBC.GroupID != 0,
                IncludeReviewStage = company.IncludeReviewStage
            };

            Data.CurrentCalculation currentCalculation = InitHelper.CopyFrom(new Data.CurrentCalculation
            {
                Editable = false,
                StateName = state.StateName,
                CBCAvailable = cbcAvailable
            }, calculation);

            RenveFen.Data.TaxPeriod returnTaxPeriod = InitHelper.CopyFrom(new Data.TaxPeriod(), taxPeriod);
            Data.TaxYear returnTaxYear = InitHelper.CopyFrom(new Data.TaxYear(), taxYear);
            Data.Company returnCompany = InitHelper.CopyFrom(new Data.Company(), company);
            Data.Journal returnJournal = InitHelper.CopyFrom(new Data.Journal(), journal);
            // Each company group is copied into its own node under a single "gl" list. An empty
            // group list still yields the "gl" node, just with no children.
            XmlList glNodes = new XmlList("gl");

            foreach (var group in groups)
            {
                Data.Group returnGroup = InitHelper.CopyFrom(new Data.Group(), group);
                glNodes.Add(returnGroup);
            }

            // The CTL node is filled from both the period's CTL header and the company's CTL
            // opening-balance header.
            CTL ctl = InitHelper.CopyFrom(new Data.CTL(), ctlHeader, ctlOBHeader);
            DDT ddt = InitHelper.CopyFrom(new Data.DDT(), ddtHeader);
            DISBS disbs = InitHelper.CopyFrom(new Data.DISBS(), disbsHeader);
            GLR glr = InitHelper.CopyFrom(new Data.GLR(), glrHeader);
            Data.Currency lc = InitHelper.CopyFrom((Data.Currency)new Data.LocalCurrency(), currencyFunctional);
            Data.Currency fc = InitHelper.CopyFrom((Data.Currency)new Data.FunctionalCurrency(), currency);
            Workbook workbook = new Workbook
            {
                ID = rwHelper.WorkbookId
            };

            // Column indexes come from the running counter i, so they stay contiguous whether or
            // not NMI is added. With NMI present, Item is 1 and OpeningCA is 3; without it, Item
            // is 0 and OpeningCA is 2. Later code looks columns up by name with ColumnIndex, which
            // keeps it independent of these shifts.
            var columns = new ColumnList();
            int i = 0;
            // The NMI column exists only when the local and reporting currencies differ. The
            // row-building loops check the same condition before writing NMI/MI, so they never
            // reference a missing column.
            if (currencyFunctional.CurrencyID != currency.CurrencyID)
            {
                columns.AddColumn<string>(i++, "NMI", 25, Column.ColumnTypes.Normal, 25, 10, null, null, null, null, true, true);
            }

            columns.AddColumn<string>(i++, "Item", 300, Column.ColumnTypes.Normal, 50, 10, null, null, null, null, true, true);

            columns.AddColumn<string>(i++, "SpacerOpeningBalances", 25, Column.ColumnTypes.Spacer, 25, 10, null, "blank", null, null, true);

            columns.AddColumn<decimal>(i++, "OpeningCA", 70, Column.ColumnTypes.Normal, 50, 10, null, null, null, null, true);
            columns.AddColumn<decimal>(i++, "OpeningTB", 70, Column.ColumnTypes.Normal, 50, 10, null, null, null, null, true);
            columns.AddColumn<decimal>(i++, "OpeningTD", 70, Column.ColumnTypes.Normal, 50, 10, null, null, null, null, true);
            columns.AddColumn<decimal>(i++, "OpeningRate", 55, Column.ColumnTypes.Normal, 50, 10, null, null, null, null, true);
            columns.AddColumn<decimal>(i++, "OpeningDT", 70, Column.ColumnTypes.Normal, 50, 10, null, null, null, null, true);

            // The four FC columns exist only when showFC is set. They hold the exchange-rate
            // panel, and only the showFC branch below writes to them.
            if (showFC)
            {
                columns.AddColumn<string>(i++, "FCSpacerRates", 40, Column.ColumnTypes.Normal, 40, 40, null, null, null, null, true);
                columns.AddColumn<string>(i++, "FCRateLabel", 50, Column.ColumnTypes.Normal, 50, 50, null, null, null, null, true);
                columns.AddColumn<string>(i++, "FCCurLabel", 70, Column.ColumnTypes.Normal, 70, 70, null, null, null, null, true);
                columns.AddColumn<decimal>(i++, "FCRate", 80, Column.ColumnTypes.Normal, 80, 80, null, null, null, null, true);
            }

            var rows = new RowList();

            //build header rows
            if (showFC)
            {
                // Grand totals collect every shown item across all groups. Group totals are reset
                // only after a DTC_B group, so they carry over from one group into the next.
                decimal openingCATotal = 0M,
                        openingTBTotal = 0M,
                        openingTDTotal = 0M,
                        openingDTTotal = 0M;

                decimal openingCAGroupTotal = 0M,
                        openingTBGroupTotal = 0M,
                        openingTDGroupTotal = 0M,
                        openingDTGroupTotal = 0M;

                CellList cells;

                int r = 0;
                cells = new CellList();
                // The title spans columns.Count cells, so it covers every declared column,
                // including NMI and the FC panel when present. This branch names the reporting
                // currency code in the title.
                cells.AddCell<string>(0, $"Deferred Tax Calculation - Original Opening Balances in {currency.CurrencyCode} [{company.CompanyName} - {taxPeriod.Description}]", StyleName.Formheader, columns.Count);
                rows.AddRow(r++, null, true, true, null, null, null, null, null, null, cells);

                cells = new CellList();
                // The year caption starts at OpeningCA and spans five cells: carrying amount, tax
                // base, temporary difference, rate and deferred tax.
                cells.AddCell<string>(columns.ColumnIndex("OpeningCA"), string.Format("{0} Opening Balances", taxYear.Description), StyleName.FormheaderField, 5);
                rows.AddRow(r++, null, true, true, null, null, null, null, null, null, cells);

                //build percentage table headers
                cells = new CellList();
                cells.AddCell<string>(columns.ColumnIndex("OpeningCA"), "Carrying Amount\nDr / (Cr)", StyleName.FormheaderField, null, null, null, null, true, "Carrying Amount");
                cells.AddCell<string>(columns.ColumnIndex("OpeningTB"), "Tax Base\nDr / (Cr)", StyleName.FormheaderField, null, null, null, null, true, "Tax Base");
                cells.AddCell<string>(columns.ColumnIndex("OpeningTD"), "Temporary Difference", StyleName.FormheaderField, null, null, null, null, true, "Temporary Difference");
                cells.AddCell<string>(columns.ColumnIndex("OpeningRate"), "Rate (%)", StyleName.FormheaderField);
                cells.AddCell<string>(columns.ColumnIndex("OpeningDT"), "Deferred Tax\nDr / (Cr)", StyleName.FormheaderField, null, null, null, null, true, "Deferred Tax");
                rows.AddRow(r++, null, true, true, true, null, null, null, null, null, cells);

                //Build Exchange Rate Headers
                int j = 0;
                // fsCells is the list of side-panel rows, fed one per grid row through index j. It
                // holds a single OER row labelled with the local/reporting pair. The label is
                // flipped to the swapped form when rateLC.SwapOpening is set.
                var fsCells = new List<CellList>();
                cells = new CellList();
                cells.AddCell(columns.ColumnIndex("FCRateLabel"), "OER", StyleName.FormheaderField);
                cells.AddCell(columns.ColumnIndex("FCCurLabel"), rateLC.SwapOpening ? descriptionSwapped : description);
                cells.AddCell(columns.ColumnIndex("FCRate"), Math.Round(rateLC.OpeningRate, exchangeRateDP), StyleName.GridItem);
                fsCells.Add(cells);

                // sameGroup is false only for the first group. That group gets the currency-code
                // header row above it; every later group gets a leading row built from the
                // side-panel check instead.
                bool sameGroup = false;

                //build the data
                foreach (var group in collection)
                {
                    if (sameGroup)
                    {
                        if (j < fsCells.Count)
                        {
                            cells = new CellList();
                            cells.AddRange(fsCells[j++]);
                            rows.AddRow(r++, null, true, null, true, null, null, null, null, null, cells);
                        }
                        else
                        {
                            rows.AddRow(r++, null, true, null, null);
                        }
                    }
                    else
                    {
                        cells = new CellList();
                        cells.AddCell<string>(columns.ColumnIndex("OpeningCA"), currency.CurrencyCode, StyleName.FormheaderCurrency);
                        cells.AddCell<string>(columns.ColumnIndex("OpeningTB"), currency.CurrencyCode, StyleName.FormheaderCurrency);
                        cells.AddCell<string>(columns.ColumnIndex("OpeningTD"), currency.CurrencyCode, StyleName.FormheaderCurrency);
                        cells.AddCell<string>(columns.ColumnIndex("OpeningDT"), currency.CurrencyCode, StyleName.FormheaderCurrency);
                        rows.AddRow(r++, null, true, true, true, null, null, null, null, null, cells);
                        sameGroup = true;
                    }

                    cells = new CellList();
                    cells.AddCell(columns.ColumnIndex("Item"), group.DisplayText, StyleName.GridItemBold, null, null, CellType.String);
                    // The first group's title row is the first place j is checked, so the single
                    // OER row is attached there. From then on j equals fsCells.Count, and every
                    // later check leaves its row without panel cells.
                    if (j < fsCells.Count)
                    {
                        cells.AddRange(fsCells[j++]);
                    }
                    rows.AddRow(r++, null, true, null, true, group.CalculationGroupID, null, null, null, null, cells);

                    // Only items that have an opening-balance record in this group are listed,
                    // ordered by Sequence rather than by their order in ob. Each row carries the
                    // group and item IDs, and each amount cell carries its DTCOpeningBalanceID.
                    var itemIDs = EnumerableFilter.FilterCalculationIDsByGroup(ob, group.CalculationGroupID);
                    foreach (var item in EnumerableFilter.FilterByIDs(items, itemIDs).OrderBy(ci => ci.Sequence).ToList())
                    {
                        DTCOpeningBalance entity = EnumerableFilter.FilterByCalculationGroupAndItem(ob, group.CalculationGroupID, item.CalculationItemID);
                        // Records whose CreatedByUserID is zero are skipped entirely. They add no
                        // row and nothing to any total.
                        if (entity.CreatedByUserID == 0)
                            continue;

                        cells = new CellList();

                        if (currencyFunctional.CurrencyID != currency.CurrencyID)
                            cells.AddCell(columns.ColumnIndex("NMI"), entity.IsNonMonetary ? "NMI" : "MI");

                        cells.AddCell(columns.ColumnIndex("Item"), item.DisplayText, null, null, null, CellType.Text);

                        // In this branch the FC-prefixed amounts are both shown and summed. The
                        // totals therefore match the figures in the grid, in the reporting
                        // currency.
                        cells.AddCell(columns.ColumnIndex("OpeningCA"), entity.FCOpeningCA, StyleName.GridNumber, null, null, CellType.Number, entity.DTCOpeningBalanceID);
                        openingCATotal += entity.FCOpeningCA;
                        openingCAGroupTotal += entity.FCOpeningCA;

                        cells.AddCell(columns.ColumnIndex("OpeningTB"), entity.FCOpeningTB, StyleName.GridNumber, null, null, CellType.Number, entity.DTCOpeningBalanceID);
                        openingTBTotal += entity.FCOpeningTB;
                        openingTBGroupTotal += entity.FCOpeningTB;

                        cells.AddCell(columns.ColumnIndex("OpeningTD"), entity.FCOpeningTD, StyleName.GridNumber, null, null, CellType.Number, entity.DTCOpeningBalanceID);
                        openingTDTotal += entity.FCOpeningTD;
                        openingTDGroupTotal += entity.FCOpeningTD;

                        // The rate is rounded to the percentage scale only for display and is
                        // never added to a total. This is why the total rows leave OpeningRate
                        // blank.
                        cells.AddCell(columns.ColumnIndex("OpeningRate"), Math.Round(entity.OpeningRate, priceDP), StyleName.GridPercentage, null, null, CellType.Number, entity.DTCOpeningBalanceID);

                        cells.AddCell(columns.ColumnIndex("OpeningDT"), entity.FCOpeningDT, StyleName.GridNumber, null, null, CellType.Number, entity.DTCOpeningBalanceID);
                        openingDTTotal += entity.FCOpeningDT;
                        openingDTGroupTotal += entity.FCOpeningDT;

                        if (j < fsCells.Count)
                        {
                            cells.AddRange(fsCells[j++]);
                        }
                        rows.AddRow(r++, null, true, null, true, group.CalculationGroupID, null, item.CalculationItemID, null, null, cells);
                    }

                    //group total
                    cells = new CellList();
                    if (j < fsCells.Count)
                    {
                        cells.AddRange(fsCells[j++]);
                    }
                    rows.AddRow(r++, null, true, null, null);

                    cells = new CellList();
                    string name = string.Empty;
                    // The label depends on GroupCode. DTC_A and DTC_C give "Sub-Total", DTC_B and
                    // DTC_D give "Total", and any other code gives an empty label but still shows
                    // the sums.
                    if (group.GroupCode == "DTC_A" || group.GroupCode == "DTC_C")
                        name = "Sub-Total";
                    else if (group.GroupCode == "DTC_B" || group.GroupCode == "DTC_D")
                        name = "Total";

                    cells.AddCell(columns.ColumnIndex("Item"), name, StyleName.GridItemBold, null, null, CellType.String);
                    cells.AddCell(columns.ColumnIndex("OpeningCA"), openingCAGroupTotal, StyleName.CFormheaderSubTotal, null, null, CellType.Number);
                    cells.AddCell(columns.ColumnIndex("OpeningTB"), openingTBGroupTotal, StyleName.CFormheaderSubTotal, null, null, CellType.Number);
                    cells.AddCell(columns.ColumnIndex("OpeningTD"), openingTDGroupTotal, StyleName.CFormheaderSubTotal, null, null, CellType.Number);
                    cells.AddCell(columns.ColumnIndex("OpeningDT"), openingDTGroupTotal, StyleName.CFormheaderSubTotal, null, null, CellType.Number);

                    if (j < fsCells.Count)
                    {
                        cells.AddRange(fsCells[j]);
                        j++;
                    }
                    rows.AddRow(r++, null, true, null, true, null, null, null, null, null, cells);
                    // Because the reset happens only after DTC_B, a DTC_B total includes the DTC_A
                    // items before it. For example, if DTC_A items sum to 100 and DTC_B items to
                    // 50, DTC_A shows 100 and DTC_B shows 150. A following DTC_C then starts again
                    // from 0.
                    if (group.GroupCode == "DTC_B")
                    {
                        //reset for CA
                        openingCAGroupTotal = 0M;
                        openingTBGroupTotal = 0M;
                        openingTDGroupTotal = 0M;
                        openingDTGroupTotal = 0M;
                    }
                }

                //last row - grand total
                rows.AddRow(r++, null, true, null, null);
                cells = new CellList();
                cells.AddCell(columns.ColumnIndex("Item"), "Grand Total", StyleName.GridItemBold, null, null, CellType.String);
                cells.AddCell(columns.ColumnIndex("OpeningCA"), openingCATotal, StyleName.CFormheaderSubTotal, null, null, CellType.Number);
                cells.AddCell(columns.ColumnIndex("OpeningTB"), openingTBTotal, StyleName.CFormheaderSubTotal, null, null, CellType.Number);
                cells.AddCell(columns.ColumnIndex("OpeningTD"), openingTDTotal, StyleName.CFormheaderSubTotal, null, null, CellType.Number);
                // Only the deferred tax grand total gets the grand-total style. The other three
                // grand totals keep the sub-total style.
                cells.AddCell(columns.ColumnIndex("OpeningDT"), openingDTTotal, StyleName.CFormheaderGrandTotal, null, null, CellType.Number);

                rows.AddRow(r++, null, true, null, true, null, null, null, null, null, cells);
            }
            else
            {
                decimal openingCATotal = 0M,
                        openingTBTotal = 0M,
                        openingTDTotal = 0M,
                        openingDTTotal = 0M;

                decimal openingCAGroupTotal = 0M,
                        openingTBGroupTotal = 0M,
                        openingTDGroupTotal = 0M,
                        openingDTGroupTotal = 0M;

                CellList cells;

                int r = 0;
                cells = new CellList();
                // This title has no currency code. The code appears instead in the currency row
                // above the first group, and in this branch that is the local currency.
                cells.AddCell<string>(0, $"Deferred Tax Calculation - Original Opening Balances [{company.CompanyName} - {taxPeriod.Description}]", StyleName.Formheader, columns.Count);
                rows.AddRow(r++, null, true, true, null, null, null, null, null, null, cells);

                cells = new CellList();
                cells.AddCell<string>(columns.ColumnIndex("OpeningCA"), string.Format("{0} Opening Balances", taxYear.Description), StyleName.FormheaderField, 5);
                rows.AddRow(r++, null, true, true, null, null, null, null, null, null, cells);

                //build percentage table headers
                cells = new CellList();
                cells.AddCell<string>(columns.ColumnIndex("OpeningCA"), "Carrying Amount\nDr / (Cr)", StyleName.FormheaderField, null, null, null, null, true, "Carrying Amount");
                cells.AddCell<string>(columns.ColumnIndex("OpeningTB"), "Tax Base\nDr / (Cr)", StyleName.FormheaderField, null, null, null, null, true, "Tax Base");
                cells.AddCell<string>(columns.ColumnIndex("OpeningTD"), "Temporary Difference", StyleName.FormheaderField, null, null, null, null, true, "Temporary Difference");
                cells.AddCell<string>(columns.ColumnIndex("OpeningRate"), "Rate (%)", StyleName.FormheaderField);
                cells.AddCell<string>(columns.ColumnIndex("OpeningDT"), "Deferred Tax\nDr / (Cr)", StyleName.FormheaderField, null, null, null, null, true, "Deferred Tax");
                rows.AddRow(r++, null, true, true, true, null, null, null, null, null, cells);

                bool sameGroup = false;

                //build the data
                foreach (var group in collection)
                {
                    // Later groups are separated by a blank row instead of a repeated currency
                    // header. There is no side panel in this branch, so no fsCells bookkeeping is
                    // needed.
                    if (sameGroup)
                    {
                        rows.AddRow(r++, null, true, null, null);
                    }
                    else
                    {
                        cells = new CellList();
                        cells.AddCell<string>(columns.ColumnIndex("OpeningCA"), currencyFunctional.CurrencyCode, StyleName.FormheaderCurrency);
                        cells.AddCell<string>(columns.ColumnIndex("OpeningTB"), currencyFunctional.CurrencyCode, StyleName.FormheaderCurrency);
                        cells.AddCell<string>(columns.ColumnIndex("OpeningTD"), currencyFunctional.CurrencyCode, StyleName.FormheaderCurrency);
                        cells.AddCell<string>(columns.ColumnIndex("OpeningDT"), currencyFunctional.CurrencyCode, StyleName.FormheaderCurrency);
                        rows.AddRow(r++, null, true, true, true, null, null, null, null, null, cells);
                        sameGroup = true;
                    }

                    cells = new CellList();
                    cells.AddCell(columns.ColumnIndex("Item"), group.DisplayText, StyleName.GridItemBold, null, null, CellType.String);
                    rows.AddRow(r++, null, true, null, true, group.CalculationGroupID, null, null, null, null, cells);

                    var itemIDs = EnumerableFilter.FilterCalculationIDsByGroup(ob, group.CalculationGroupID);
                    foreach (var item in EnumerableFilter.FilterByIDs(items, itemIDs).OrderBy(ci => ci.Sequence).ToList())
                    {
                        DTCOpeningBalance entity = EnumerableFilter.FilterByCalculationGroupAndItem(ob, group.CalculationGroupID, item.CalculationItemID);
                        if (entity.CreatedByUserID == 0)
                            continue;

                        cells = new CellList();

                        if (currencyFunctional.CurrencyID != currency.CurrencyID)
                            cells.AddCell(columns.ColumnIndex("NMI"), entity.IsNonMonetary ? "NMI" : "MI");

                        cells.AddCell(columns.ColumnIndex("Item"), item.DisplayText, null, null, null, CellType.Text);

                        // This branch shows and sums the plain amounts rather than the FC-prefixed
                        // ones. Otherwise the totals logic mirrors the showFC branch, including
                        // the reset after DTC_B.
                        cells.AddCell(columns.ColumnIndex("OpeningCA"), entity.OpeningCA, StyleName.GridNumber, null, null, CellType.Number, entity.DTCOpeningBalanceID);
                        openingCATotal += entity.OpeningCA;
                        openingCAGroupTotal += entity.OpeningCA;

                        cells.AddCell(columns.ColumnIndex("OpeningTB"), entity.OpeningTB, StyleName.GridNumber, null, null, CellType.Number, entity.DTCOpeningBalanceID);
                        openingTBTotal += entity.OpeningTB;
                        openingTBGroupTotal += entity.OpeningTB;

                        cells.AddCell(columns.ColumnIndex("OpeningTD"), entity.OpeningTD, StyleName.GridNumber, null, null, CellType.Number, entity.DTCOpeningBalanceID);
                        openingTDTotal += entity.OpeningTD;
                        openingTDGroupTotal += entity.OpeningTD;

                        cells.AddCell(columns.ColumnIndex("OpeningRate"), Math.Round(entity.OpeningRate, priceDP), StyleName.GridPercentage, null, null, CellType.Number, entity.DTCOpeningBalanceID);

                        cells.AddCell(columns.ColumnIndex("OpeningDT"), entity.OpeningDT, StyleName.GridNumber, null, null, CellType.Number, entity.DTCOpeningBalanceID);
                        openingDTTotal += entity.OpeningDT;
                        openingDTGroupTotal += entity.OpeningDT;

                        rows.AddRow(r++, null, true, null, true, group.CalculationGroupID, null, item.CalculationItemID, null, null, cells);
                    }

                    //group total
                    rows.AddRow(r++, null, true, null, null);

                    cells = new CellList();
                    string name = string.Empty;
                    if (group.GroupCode == "DTC_A" || group.GroupCode == "DTC_C")
                        name = "Sub-Total";
                    else if (group.GroupCode == "DTC_B" || group.GroupCode == "DTC_D")
                        name = "Total";

                    cells.AddCell(columns.ColumnIndex("Item"), name, StyleName.GridItemBold, null, null, CellType.String);
                    cells.AddCell(columns.ColumnIndex("OpeningCA"), openingCAGroupTotal, StyleName.CFormheaderSubTotal, null, null, CellType.Number);
                    cells.AddCell(columns.ColumnIndex("OpeningTB"), openingTBGroupTotal, StyleName.CFormheaderSubTotal, null, null, CellType.Number);
                    cells.AddCell(columns.ColumnIndex("OpeningTD"), openingTDGroupTotal, StyleName.CFormheaderSubTotal, null, null, CellType.Number);
                    cells.AddCell(columns.ColumnIndex("OpeningDT"), openingDTGroupTotal, StyleName.CFormheaderSubTotal, null, null, CellType.Number);
                    rows.AddRow(r++, null, true, null, true, null, null, null, null, null, cells);
                    if (group.GroupCode == "DTC_B")
                    {
                        //reset for CA
                        openingCAGroupTotal = 0M;
                        openingTBGroupTotal = 0M;
                        openingTDGroupTotal = 0M;
                        openingDTGroupTotal = 0M;
                    }
                }

                //last row - grand total
                rows.AddRow(r++, null, true, null, null);
                cells = new CellList();
                cells.AddCell(columns.ColumnIndex("Item"), "Grand Total", StyleName.GridItemBold, null, null, CellType.String);
                cells.AddCell(columns.ColumnIndex("OpeningCA"), openingCATotal, StyleName.CFormheaderSubTotal, null, null, CellType.Number);
                cells.AddCell(columns.ColumnIndex("OpeningTB"), openingTBTotal, StyleName.CFormheaderSubTotal, null, null, CellType.Number);
                cells.AddCell(columns.ColumnIndex("OpeningTD"), openingTDTotal, StyleName.CFormheaderSubTotal, null, null, CellType.Number);
                cells.AddCell(columns.ColumnIndex("OpeningDT"), openingDTTotal, StyleName.CFormheaderGrandTotal, null, null, CellType.Number);
                rows.AddRow(r++, null, true, null, true, null, null, null, null, null, cells);
            }

            //sort the xml
            columns.Sort();
            rows.Sort();

            // HeadingRows is 3, matching the title, year caption and column caption rows that both
            // branches build first, as rows 0 to 2.
            PrintData printData = new PrintData
            {
                Landscape = true,
                HeadingColumns = 1,
                HeadingRows = 3,
            };

            RenveFenStyleList styleList = await GlobalLogic.GetGlobalStyleList(db);

            // The context nodes go into one "d" list in a fixed order: calculation type, lock,
            // options, current calculation, period, year, company, journal, groups, the report
            // headers, both currencies and the workbook. GridResult pairs that list with the grid.
            XmlList xml = new XmlList("d");

            xml.Add(calcType);
            xml.Add(returnLock);
            xml.Add(options);
            xml.Add(currentCalculation);
            xml.Add(returnTaxPeriod);
            xml.Add(returnTaxYear);
            xml.Add(returnCompany);
            xml.Add(returnJournal);
            xml.Add(glNodes);
            xml.Add(ctl);
            xml.Add(ddt);
            xml.Add(disbs);
            xml.Add(glr);
            xml.Add(lc);
            xml.Add(fc);
            xml.Add(workbook);

            var grid = new Data.Grid.Grid
            {
                PrintData = printData,
                Styles = styleList,
                Columns = columns,
                Rows = rows
            };

            return new GridResult(xml, grid);
        }
        #endregion
    }
}
