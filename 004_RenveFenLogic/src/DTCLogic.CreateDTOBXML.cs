/*
 * Builds the grid and its accompanying XML metadata for the deferred tax opening balances capture
 * page of one tax period. CreateDTOBXML reads from the database context: the calculation header,
 * company, period, related headers, currencies, exchange rate, lock and roles. From these it
 * derives the page flags, the column layout and the rows. The rows are built in one of two
 * parallel branches: functional-currency amounts with exchange-rate cells when showFC is set,
 * local-currency amounts otherwise. Each branch walks the groups, then their items in sequence
 * order, keeping group and grand totals. The columns, rows, print settings and styles form a Grid,
 * which is returned with an XmlList of copied entities as a GridResult.
 */
namespace RenveFen.Logic
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Entity;
    using System.Linq;
    using System.Threading.Tasks;
    using RenveFen.Data;
    using RenveFen.Data.CalcOptions;
    using RenveFen.Data.Grid;
    using RenveFen.Data.Helpers;
    using RenveFen.Framework;
    using RenveFen.Framework.Model;
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Logic.Calculations.Global;
    using RenveFen.Logic.Global;
    using RenveFen.Tracer;
    using RenveFen.Utilities;
    using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
    using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
    using CompanyCurrency = RenveFen.Framework.Model.Entities.CompanyCurrency;
    using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;
    using MergedReport = RenveFen.Framework.Model.Entities.MergedReport;
    using ERItem = RenveFen.Framework.Model.Entities.ERItem;

    /// <summary>
    /// Class with all the business logic for the DTC calculations.
    /// </summary>
    public static partial class DTCLogic
    {
        /// <summary>Calculates the Data Transfer Object for the Deferred Tax Calculation Opening Balances page.</summary>
        /// <param name="db">The RenveFen context.</param>
        /// <param name="taxPeriodID">The tax period to fetch calculation information for.</param>
        /// <param name="showFC">Whether to show the Functional Currency columns.</param>
        /// <param name="lockInfo">Lock information to override a lock that might already exist.</param>
        /// <param name="roles">The roles the user has to be able to determine editing capabilities.</param>
        /// <returns>An object containing all the information required for the angular frontend (GridResult).</returns>
        public static async Task<GridResult> CreateDTOBXML(IRenveFenDbContext db, int taxPeriodID, bool showFC, LockInfo lockInfo, params string[] roles)
        {
            // These three precisions are used in different places. lcDP rounds the displayed
            // temporary difference and deferred tax cells, rateDP rounds tax rates, and oerDP
            // rounds the three exchange rates shown beside the grid.
            int lcDP = await GlobalLogic.GetDecimalPlaces(db);
            int rateDP = await GlobalLogic.GetPercentageDecimalPlaces(db);
            int oerDP = await GlobalLogic.GetExchangeRateDecimalPlaces(db);

            // Most later lookups key off this header. Its CompanyId finds the company and the
            // company's opening-balance header. Its Id finds the journal header, calculation
            // groups, calculation items, income categories and DTC rows.
            CalcHeader calcHeader = await db.SelectCalcHeaderByTaxPeriod(taxPeriodID);
            global::RenveFen.Framework.Model.Entities.Company company = await db.SelectCompany(calcHeader.CompanyId);
            global::RenveFen.Framework.Model.Entities.TaxPeriod taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodID);
            global::RenveFen.Framework.Model.Entities.TaxYear taxYear = db.SelectTaxYear(taxPeriod.TaxYearID);
            CTLHeader ctlHeader = db.SelectCTLHeaderByTaxPeriod(taxPeriodID);
            CTLOBHeader ctlobHeader = db.SelectCTLOBHeaderByCompany(calcHeader.CompanyId);
            TaxJournalHeader taxJournalHeader = db.SelectTaxJournalHeaderByCalculation(calcHeader.Id);
            // The DDT, DISBS and GLR headers are looked up by company and tax period. Only the GLR
            // header also sets a flag (GLRAvailable, from a non-zero GLRHeaderID); all three are
            // copied into outgoing objects later.
            DDTHeader ddtHeader = db.SelectDDTHeaderByCompanyTaxPeriod(company.CompanyID, taxPeriodID);
            DISBSHeader disbsHeader = db.SelectDISBSHeaderByCompanyTaxPeriod(company.CompanyID, taxPeriodID);
            GLRHeader glrHeader = db.SelectGLRHeaderByCompanyTaxPeriod(company.CompanyID, taxPeriodID);

            // Select the state for the calculation
            IEnumerable<CalculationState> calculationStates = db.SelectAllCalculationStates();
            // FilterItem picks the state whose ID matches the header's CalculationStateId. Its
            // StateName is echoed into both the options object and the current-calculation object.
            CalculationState calculationState = calculationStates.FilterItem(calcHeader.CalculationStateId);

            // Select the groups for the selected company only.
            List<global::RenveFen.Framework.Model.Entities.Group> groups = await db.SelectGroupsByCompany(company.CompanyID);

            // Select the rest of the lookup data.
            IEnumerable<CalculationGroup> calculationGroups = db.SelectCalculationGroupsDTCByHeader(calcHeader.Id);
            // Groups and items here are the definitions (display text, sequence, flags). The
            // DTCItem rows selected next carry the amounts for this calculation and refer back to
            // the definitions by CalculationGroupID and CalculationItemID.
            IEnumerable<CalculationItem> calculationItems = db.SelectCalculationItemsDTCByHeader(calcHeader.Id);

            // Select all the DTOBs that will be displayed in the grid.
            List<DTCItem> dtcItems = await db.SelectDTCItems(calcHeader.Id);

            db.SelectTaxPeriodNextByTaxPeriod(taxPeriod);

            // Select the local, functional and exchange rates.
            CalcHeader currentCalcHeader = await db.SelectCalcHeaderByTaxPeriod(taxPeriodID);
            // currentState is the state that decides locking: only a StateName of exactly "Locked"
            // counts as locked.
            CalculationState currentState = calculationStates.FilterItem(currentCalcHeader.CalculationStateId);
            // Both the local and the functional currency are selected for the company using the
            // tax period's end date, and each is then resolved to its Currency record for the code
            // and ID.
            CompanyCurrency lc = db.SelectLC(company.CompanyID, taxPeriod.EndDate);
            global::RenveFen.Framework.Model.Entities.Currency lcCurrency = db.SelectCurrency(lc.CurrencyID);
            CompanyCurrency fc = db.SelectFC(company.CompanyID, taxPeriod.EndDate);
            global::RenveFen.Framework.Model.Entities.Currency fcCurrency = db.SelectCurrency(fc.CurrencyID);
            bool swapRates = false;
            // FetchExchangeRate reports through swapRates whether the stored rate runs the
            // opposite way to local/functional. The two direction labels below are built from that
            // answer.
            ERItem exchangeRate = db.FetchExchangeRate(taxPeriodID, lc.CurrencyID, fc.CurrencyID, out swapRates);
            string oerOpen = string.Empty;
            string oerAve = string.Empty;

            // Example with local code AAA and functional code BBB: without a swap, oerOpen is "AAA
            // / BBB" and oerAve is "BBB / AAA"; a swap exchanges the two strings. Each of the
            // three rate rows later picks one of them by its own Swap flag.
            if (!swapRates)
            {
                oerOpen = string.Format("{0} / {1}", lcCurrency.CurrencyCode, fcCurrency.CurrencyCode);
                oerAve = string.Format("{0} / {1}", fcCurrency.CurrencyCode, lcCurrency.CurrencyCode);
            }
            else
            {
                oerOpen = string.Format("{0} / {1}", fcCurrency.CurrencyCode, lcCurrency.CurrencyCode);
                oerAve = string.Format("{0} / {1}", lcCurrency.CurrencyCode, fcCurrency.CurrencyCode);
            }

            // isNext is sent as NewFCValid and, together with the two currencies differing, is
            // needed for AllowFC.
            bool isNext = await ManagerLogic.IsFCValid(db, taxPeriod.StartDate);

            // Get the CBC Information
            bool isCBCValid = await ManagerLogic.IsCBCValid(db, calcHeader.DateCreated);
            // CBC is enabled only when both the date check on the header's creation date and the
            // company's UseCBC setting pass.
            bool enableCBC = isCBCValid && company.UseCBC;
            global::RenveFen.Framework.Model.Entities.Group groupCBC = db.SelectGroupForCBC();

            // Checks whether to enable Royalty on the taxation calculation level
            IEnumerable<CompanyIncomeCategory> incomeCategories = db.SelectIncomeCategoriesByCalculation(calcHeader.Id);
            // Royalty is shown only when three things hold: at least one income category of this
            // calculation has IsRefined set (true or false), the royalty date check passes, and
            // the company has UseRoyalty. AllowRoyalty leaves out the income-category condition.
            bool enableRoyalty = incomeCategories.Any(cic => cic.IsRefined.HasValue);
            bool isRoyaltyValid = await ManagerLogic.IsRoyaltyValid(db, calcHeader.DateCreated);
            bool royaltyAvailable = isRoyaltyValid && company.UseRoyalty;
            bool showRoyalty = royaltyAvailable && enableRoyalty;

            // Fetch the latest trial balance for the tax period.
            MergedReport mergedReport = await db.SelectLatestTrialBalanceByCalculationTypeAndID("TP", taxPeriodID);
            // editable stays false unless a lock already existed and IsCalculationEditable grants
            // editing for these roles; every item cell's read-only state later depends on it.
            bool editable = false;

            // Get the lock for the given calculation.
            bool locked = currentState.StateName == "Locked";
            // TryGetLock returns whether a lock already existed, plus the lock entity. The
            // entity's creator supplies the user name sent to the page, and the entity also feeds
            // the lock expiry and the copied lock object.
            Tuple<bool, global::RenveFen.Framework.Model.Entities.Lock> tryGetLock = await AccessLogic.TryGetLock(db, lockInfo);
            bool lockExisted = tryGetLock.Item1;
            global::RenveFen.Framework.Model.Entities.Lock lckCalc = tryGetLock.Item2;
            global::RenveFen.Framework.Model.Entities.User creator = await db.SelectUser(lckCalc.CreatedByUserID);

            // If there is lock active, determine whether the current user can edit the calculation.
            if (lockExisted)
            {
                // Editing is decided from the header ID and the caller's roles, and only in the
                // branch where the lock already existed.
                editable = DTCLogic.IsCalculationEditable(db, calcHeader.Id, roles);
            }

            // Check whether the user is a preparer that can only capture balanced.
            bool isPrepOnlyCapture = false;
            // Only a caller whose single role is "Preparer (Capture Only)" gets this flag; the
            // same role next to any other role leaves it false. The flag is OR-ed into the last
            // argument of every item label cell.
            if (roles.Length == 1 && roles.Contains("Preparer (Capture Only)"))
            {
                isPrepOnlyCapture = true;
            }

            // Value names this page variant for the frontend. The three formats come from the same
            // global settings source as the decimal places read at the start.
            RenveFen.Data.CalcType calcType = new RenveFen.Data.CalcType
            {
                Value = "DTC_Edit_Opening_Balances",
                NumberFormat = await GlobalLogic.CreateNumberFormat(db),
                PercentageFormat = await GlobalLogic.CreatePercentageFormat(db),
                ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db)
            };

            // LockInfo text is fetched only when no lock existed before this call; for an existing
            // lock it stays empty. The name and expiry always come from the lock entity.
            global::RenveFen.Data.Lock lck = new global::RenveFen.Data.Lock
            {
                UserName = string.Format("{0} {1}", creator.FirstName, creator.LastName),
                LockInfo = lockExisted ? string.Empty : await global::RenveFen.Logic.Global.LockLogic.GetLockInfo(db, lckCalc),
                LockExpiry = global::RenveFen.Logic.Global.LockLogic.GetLockExpiry(lckCalc)
            };

            // Copy the basic properties to the destination.
            global::RenveFen.Data.Lock lck2 = InitHelper.CopyFrom(lck, lckCalc);

            // Setup the calculation options to send back to the angular framework.
            BaseCalcOptions calcOptions = new GeneralCalcOptions()
            {
                Editable = editable,
                Title = string.Format("DTC - Capture O/B - [{0} - {1}]", company.CompanyName, taxPeriod.Description),
                State = calculationState.StateName,
                RolledBack = locked,
                NewFCValid = isNext,
                AllowFC = !(lcCurrency.CurrencyID == fcCurrency.CurrencyID) && isNext,
                GLRAvailable = glrHeader.GLRHeaderID != 0,
                CBCAvailable = enableCBC,
                TBAvailable = mergedReport.CreatedByUserID != 0,
                AllowRoyalty = royaltyAvailable,
                RoyaltyAvailable = showRoyalty,
                GroupsAvailable = groups.Count > 0,
                GroupCBCAvailable = groupCBC.GroupID != 0,
                IncludeReviewStage = company.IncludeReviewStage
            };

            // Setup the information regarding the calculation to send back to the frontend.
            RenveFen.Data.CurrentCalculation calculation = new RenveFen.Data.CurrentCalculation()
            {
                StateName = calculationState.StateName,
                Editable = editable,
                NewFCValid = isNext,
                RolledBack = locked,
                CBCAvailable = enableCBC
            };

            // Copy the basic properties to the destination.
            RenveFen.Data.CurrentCalculation calculation2 = InitHelper.CopyFrom(calculation, calcHeader);
            // Each outgoing Data object is created empty and filled from its entity by
            // InitHelper.CopyFrom. The current-calculation copy keeps the flags set above and adds
            // the header's properties.
            RenveFen.Data.TaxPeriod taxPeriod2 = InitHelper.CopyFrom(new RenveFen.Data.TaxPeriod(), taxPeriod);
            RenveFen.Data.TaxYear taxYear2 = InitHelper.CopyFrom(new RenveFen.Data.TaxYear(), taxYear);
            RenveFen.Data.Company company2 = InitHelper.CopyFrom(new RenveFen.Data.Company(), company);
            RenveFen.Data.Journal journal2 = InitHelper.CopyFrom(new RenveFen.Data.Journal(), taxJournalHeader);

            // Copy all the groups to the outward facing list.
            XmlList groups2 = new XmlList("gl");
            // Groups are copied one by one into an XmlList named "gl". A company with no groups
            // yields an empty list, which matches GroupsAvailable being false.
            foreach (global::RenveFen.Framework.Model.Entities.Group g in groups)
            {
                RenveFen.Data.Group g2 = InitHelper.CopyFrom(new RenveFen.Data.Group(), g);
                groups2.Add(g2);
            }

            // The CTL object is filled from two sources: the period's CTL header and the company's
            // CTL opening-balance header.
            RenveFen.Data.CTL ctl = InitHelper.CopyFrom(new RenveFen.Data.CTL(), ctlHeader, ctlobHeader);
            RenveFen.Data.DDT ddt = InitHelper.CopyFrom(new RenveFen.Data.DDT(), ddtHeader);
            RenveFen.Data.DISBS disbs = InitHelper.CopyFrom(new RenveFen.Data.DISBS(), disbsHeader);
            RenveFen.Data.GLR glr = InitHelper.CopyFrom(new RenveFen.Data.GLR(), glrHeader);
            // The two currencies go out as LocalCurrency and FunctionalCurrency instances, so the
            // same Currency data is emitted under two distinguishable types.
            RenveFen.Data.Currency lcCurrency2 = InitHelper.CopyFrom(new RenveFen.Data.LocalCurrency(), lcCurrency);
            RenveFen.Data.Currency fcCurrency2 = InitHelper.CopyFrom(new RenveFen.Data.FunctionalCurrency(), fcCurrency);

            // Fetch the total DT for the c/o balance section.
            decimal c_fc_db_CA = 0.00M;
            // The summary sums GetDT over every DTC item twice at the item's OpeningRate: once
            // from local amounts into OpeningBalance, and once from functional amounts into
            // FCOpeningBalance. With no items, both stay zero.
            decimal co_fc_db_DT = 0.00M;
            foreach (DTCItem item in dtcItems)
            {
                c_fc_db_CA += DTCLogic.GetDT(item.OpeningCA, item.OpeningTB, item.OpeningRate);
                co_fc_db_DT += DTCLogic.GetDT(item.FCOpeningCA, item.FCOpeningTB, item.OpeningRate);
            }

            // The DTOBInfo object carries these two sums with the calculation header ID; it is
            // sent regardless of which branch builds the rows.
            RenveFen.Data.DTOBInfo ob = new RenveFen.Data.DTOBInfo
            {
                ID = calcHeader.Id,
                OpeningBalance = c_fc_db_CA,
                FCOpeningBalance = co_fc_db_DT
            };

            // Create all the columns for the DTC calculation.
            ColumnList columns = new ColumnList();

            // i is the running column index. The NMI column exists only when the local and
            // functional currencies differ, so in that case every later column moves right by one.
            // Cells therefore locate columns through ColumnIndex by name, never by fixed number.
            int i = 0;
            if (lcCurrency.CurrencyID != fcCurrency.CurrencyID)
            {
                // We are in the foreign currency.
                columns.AddColumn<string>(i++, "NMI", 25, Column.ColumnTypes.Normal, 25, 10, visible: true, sortMode: System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
            }

            // Create the primary columns which are always necessary to display
            columns.AddColumn<string>(i++, "Item", 300, Column.ColumnTypes.Normal, 50, 10, visible: true, sortMode: System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);

            // The spacer separates the item label from the five amount columns. OpeningCA through
            // OpeningDT are five consecutive columns, which is the span the "Opening Balances"
            // header cell uses.
            columns.AddColumn<string>(i++, "SpacerOpeningBalances", 25, Column.ColumnTypes.Spacer, 25, 10, null, "blank", sortMode: System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
            columns.AddColumn<decimal>(i++, "OpeningCA", 70, Column.ColumnTypes.Normal, 50, 10, sortMode: System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
            columns.AddColumn<decimal>(i++, "OpeningTB", 70, Column.ColumnTypes.Normal, 50, 10, sortMode: System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
            columns.AddColumn<decimal>(i++, "OpeningTD", 70, Column.ColumnTypes.Normal, 50, 10, sortMode: System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
            columns.AddColumn<decimal>(i++, "OpeningRate", 55, Column.ColumnTypes.Normal, 50, 10, sortMode: System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
            columns.AddColumn<decimal>(i++, "OpeningDT", 70, Column.ColumnTypes.Normal, 50, 10, sortMode: System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);

            // The four rate columns exist only in the functional-currency view. The rate cells
            // built later address them by name, and they are only built inside the same showFC
            // branch.
            if (showFC)
            {
                // Set up the exchange rate columns.
                columns.AddColumn<string>(i++, "FCSpacerRates", 40, Column.ColumnTypes.Normal, 40, 40, sortMode: System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
                columns.AddColumn<string>(i++, "FCRateLabel", 50, Column.ColumnTypes.Normal, 50, 50, sortMode: System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
                columns.AddColumn<string>(i++, "FCCurLabel", 70, Column.ColumnTypes.Normal, 70, 70, sortMode: System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
                columns.AddColumn<decimal>(i++, "FCRate", 80, Column.ColumnTypes.Normal, 80, 80, sortMode: System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
            }

            // The observation totals are printed on each group's total row and reset only after
            // group DTC_B.
            decimal observationBE = 0.00M;
            decimal observationTB = 0.00M;
            decimal observationTD = 0.00M;
            decimal observationDT = 0.00M;

            // The fcObservation totals are never reset, so they run across every group and feed
            // the Grand Total row in both branches.
            decimal fcObservationBE = 0.00M;
            decimal fcObservationTB = 0.00M;
            decimal fcObservationTD = 0.00M;
            decimal fcObservationDT = 0.00M;

            // Create all the rows for the DTC calculation.
            RowList rows = new RowList();
            // cells is replaced by a new CellList for each row, because AddRow receives the list
            // built for that row.
            CellList cells = new CellList();

            // Both branches produce the same outline: a title, the opening-balance span, column
            // captions and a currency band row. Then each group has a header row, its items, a
            // blank row and a total row, and a Grand Total row ends the grid. The functional
            // branch shows FC amounts and interleaves exchange-rate cells; the local branch shows
            // local amounts and lets more cells be edited.
            if (showFC)
            {
                // Create the header that is necessary for the table.
                int row = 0;

                cells = new CellList();
                // The title spans columns.Count columns, so it depends on every column, including
                // the optional NMI and rate columns, having been added already.
                cells.AddCell<string>(0, string.Format("Deferred Tax Calculation - Opening Balances in {0} [{1} - {2}]", fcCurrency.CurrencyCode, company.CompanyName, taxPeriod.Description), StyleName.Title, columns.Count);
                rows.AddRow(row++, null, true, true, cells: cells);

                cells = new CellList();
                // The span of 5 starting at OpeningCA covers the Carrying Amount, Tax Base,
                // Temporary Difference, Rate and Deferred Tax columns.
                cells.AddCell<string>(columns.ColumnIndex("OpeningCA"), string.Format("{0} Opening Balances", taxYear.Description), StyleName.HeaderCenter, 5);
                rows.AddRow(row++, null, true, true, cells: cells);

                // Second header row.
                cells = new CellList();
                // In this branch the caption cells carry type HeaderInfo with IDs -200 to -204.
                // Every caption except the rate also gets a flag and a short name; the local
                // branch passes null for the type and ID.
                cells.AddCell<string>(columns.ColumnIndex("OpeningCA"), "Carrying Amount\nDr / (Cr)", StyleName.HeaderCenter, null, null, CellType.HeaderInfo, -200, true, "Carrying Amount");
                cells.AddCell<string>(columns.ColumnIndex("OpeningTB"), "Tax Base\nDr / (Cr)", StyleName.HeaderCenter, null, null, CellType.HeaderInfo, -201, true, "Tax Base");
                cells.AddCell<string>(columns.ColumnIndex("OpeningTD"), "Temporary Difference", StyleName.HeaderCenter, null, null, CellType.HeaderInfo, -202, true, "Temporary Difference");
                cells.AddCell<string>(columns.ColumnIndex("OpeningRate"), "Rate (%)", StyleName.HeaderCenter, null, null, CellType.HeaderInfo, -203);
                cells.AddCell<string>(columns.ColumnIndex("OpeningDT"), "Deferred Tax\nDr / (Cr)", StyleName.HeaderCenter, null, null, CellType.HeaderInfo, -204, true, "Deferred Tax");
                rows.AddRow(row++, null, true, true, true, cells: cells);

                // The exchange rate cells are placed next to the first rows of the grid.
                int rateRow = 0;
                // Three rate rows, opening (OER), average (AER) and closing (CER), are queued
                // here. rateRow hands them out one per grid row to the rows that follow, until all
                // three are used.
                List<CellList> rateCells = new List<CellList>();

                CellList rateCell = new CellList();
                rateCell.AddCell(columns.ColumnIndex("FCRateLabel"), "OER", StyleName.HeaderCenter);
                // Each rate's currency label is oerAve when that rate's own Swap flag is set, and
                // oerOpen otherwise.
                rateCell.AddCell(columns.ColumnIndex("FCCurLabel"), exchangeRate.SwapOpening ? oerAve : oerOpen);
                // The rate value is rounded to oerDP for display; for example, 0.123456 at four
                // places shows as 0.1235.
                rateCell.AddCell(columns.ColumnIndex("FCRate"), Math.Round(exchangeRate.OpeningRate, oerDP), StyleName.Currency);
                rateCells.Add(rateCell);

                rateCell = new CellList();
                rateCell.AddCell(columns.ColumnIndex("FCRateLabel"), "AER", StyleName.HeaderCenter);
                rateCell.AddCell(columns.ColumnIndex("FCCurLabel"), exchangeRate.SwapAverage ? oerAve : oerOpen);
                rateCell.AddCell(columns.ColumnIndex("FCRate"), Math.Round(exchangeRate.AverageRate, oerDP), StyleName.Currency);
                rateCells.Add(rateCell);

                rateCell = new CellList();
                rateCell.AddCell(columns.ColumnIndex("FCRateLabel"), "CER", StyleName.HeaderCenter);
                rateCell.AddCell(columns.ColumnIndex("FCCurLabel"), exchangeRate.SwapClosing ? oerAve : oerOpen);
                rateCell.AddCell(columns.ColumnIndex("FCRate"), Math.Round(exchangeRate.ClosingRate, oerDP), StyleName.Currency);
                rateCells.Add(rateCell);

                // grpHeaderRow is false only for the first group. That pass adds the currency band
                // row instead of a separator, so the band row never receives rate cells. Trace for
                // a first group with two items: band row (no rates), group header gets OER, first
                // item gets AER, second item gets CER, and later rows get none.
                bool grpHeaderRow = false;
                foreach (DTCItem item in dtcItems.FilterAllGroups())
                {
                    // Get the calculation group for this particular DTC item.
                    CalculationGroup calcGroup = calculationGroups.FilterItem(item.CalculationGroupID);

                    if (grpHeaderRow)
                    {
                        // For every group after the first, the separator row takes the next queued
                        // rate row if one is left; otherwise it is an empty row.
                        if (rateRow < rateCells.Count)
                        {
                            cells = new CellList();
                            cells.AddRange(rateCells[rateRow++]);
                            rows.AddRow(row++, null, true, null, true, cells: cells);
                        }
                        else
                        {
                            rows.AddRow(row++);
                        }
                    }
                    else
                    {
                        // Create the currency banding header row the first time through.
                        cells = new CellList();
                        cells.AddCell<string>(columns.ColumnIndex("OpeningCA"), fcCurrency.CurrencyCode, StyleName.HeaderGroup);
                        cells.AddCell<string>(columns.ColumnIndex("OpeningTB"), fcCurrency.CurrencyCode, StyleName.HeaderGroup);
                        cells.AddCell<string>(columns.ColumnIndex("OpeningTD"), fcCurrency.CurrencyCode, StyleName.HeaderGroup);
                        cells.AddCell<string>(columns.ColumnIndex("OpeningDT"), fcCurrency.CurrencyCode, StyleName.HeaderGroup);
                        rows.AddRow(row++, null, true, true, true, cells: cells);
                        grpHeaderRow = true;
                    }

                    cells = new CellList();
                    // The group's label cell carries the group row's own DTCItemID. The row itself
                    // is tagged with the CalculationGroupID when it is added.
                    cells.AddCell(columns.ColumnIndex("Item"), calcGroup.DisplayText, StyleName.Bold, null, null, CellType.DTOBGroup, item.DTCItemID);

                    if (rateRow < rateCells.Count)
                    {
                        cells.AddRange(rateCells[rateRow++]);
                    }

                    RenveFen.Data.AddDelete addDelete = null;
                    // Group-level Add and Linked flags are built only for groups that allow
                    // children; otherwise groupData holds a null entry. Only the Preparer,
                    // Reviewer or Approver roles can edit, and a locked calculation turns both
                    // flags off.
                    if (calcGroup.AllowChildren)
                    {
                        bool allowEditing = false;
                        if (roles.Contains("Preparer") || roles.Contains("Reviewer") || roles.Contains("Approver"))
                        {
                            allowEditing = true;
                        }

                        addDelete = new RenveFen.Data.AddDelete
                        {
                            // Allow add if it is allowed by role, and if the calculation is not locked.
                            Add = !locked && allowEditing,

                            // Allow add linked if it's allowed by role & page, and if it's not locked.
                            Linked = (calcGroup.LinkedItems && !locked) && allowEditing
                        };
                    }

                    // groupData is the extra data attached to the group header row, passed as the
                    // last argument of AddRow.
                    XmlList groupData = new XmlList("d") { addDelete };

                    rows.AddRow(row++, null, true, null, true, item.CalculationGroupID, null, null, null, null, cells, null, groupData);

                    // Items are keyed by their definition's Sequence, so the SortedList yields
                    // them in ascending sequence order. When a sequence is already taken, it is
                    // raised until a free key is found, and each new value is also written onto
                    // the entity from db.TrackCalculationItem. Example: sequences 1, 2, 2, 3 in
                    // that order become 1, 2, 3, 4, because the second 2 moves to 3 and the later
                    // 3 then moves to 4.
                    SortedList<int, DTCItem> fyiDTOBs = new SortedList<int, DTCItem>();
                    foreach (DTCItem item2 in dtcItems.FilterAllItemsInGroup(item.CalculationGroupID))
                    {
                        CalculationItem calcItem2 = calculationItems.FilterItem(item2.CalculationItemID);
                        if (fyiDTOBs.ContainsKey(calcItem2.Sequence))
                        {
                            while (fyiDTOBs.ContainsKey(calcItem2.Sequence))
                            {
                                calcItem2.Sequence++;
                                db.TrackCalculationItem(calcItem2.CalculationItemID).Sequence = calcItem2.Sequence;
                            }
                        }

                        fyiDTOBs.Add(calcItem2.Sequence, item2);
                    }

                    foreach (var keyValuePair in fyiDTOBs)
                    {
                        DTCItem fyiDTCItem = keyValuePair.Value;
                        CalculationItem fyiCalcItem = calculationItems.FilterItem(fyiDTCItem.CalculationItemID);

                        // In this view an item's amount is editable only when three things hold:
                        // CanEditItem allows that DTC item, the page is editable, and the item is
                        // non-monetary.
                        bool canEdit = await DTCLogic.CanEditItem(db, fyiDTCItem.DTCItemID);
                        bool is_Editable = canEdit && editable && fyiDTCItem.IsNonMonetary;

                        cells = new CellList();

                        // recalc is true for groups with linked items, for items that are not
                        // editable, or when the calculation is locked. It is OR-ed with
                        // isPrepOnlyCapture into the label cell's last argument.
                        bool recalc = calcGroup.LinkedItems || !is_Editable || locked;
                        if (lcCurrency.CurrencyID != fcCurrency.CurrencyID)
                        {
                            // The NMI or MI marker is added under the same currency test that
                            // created the NMI column.
                            cells.AddCell(columns.ColumnIndex("NMI"), fyiDTCItem.IsNonMonetary ? "NMI" : "MI");
                        }

                        cells.AddCell(columns.ColumnIndex("Item"), fyiCalcItem.DisplayText, null, null, null, CellType.Item, fyiDTCItem.DTCItemID, recalc || isPrepOnlyCapture);

                        // The style starts as Editable or Uneditable and becomes ManualValue when
                        // the item is editable and its local OpeningCA is non-zero. The value put
                        // in the cell is the functional FCOpeningCA.
                        StyleName style = is_Editable ? StyleName.Editable : StyleName.Uneditable;
                        if (is_Editable && fyiDTCItem.OpeningCA != 0.00M)
                        {
                            style = StyleName.ManualValue;
                        }

                        // Each functional amount is added to both the group total and the grand
                        // total. The cell is read-only whenever is_Editable is false.
                        cells.AddCell(columns.ColumnIndex("OpeningCA"), fyiDTCItem.FCOpeningCA, style, null, null, CellType.Value, fyiDTCItem.DTCItemID, !is_Editable);
                        observationBE += fyiDTCItem.FCOpeningCA;
                        fcObservationBE += fyiDTCItem.FCOpeningCA;

                        // In the functional view the tax base cell always uses the Uneditable
                        // style.
                        cells.AddCell(columns.ColumnIndex("OpeningTB"), fyiDTCItem.FCOpeningTB, StyleName.Uneditable, null, null, CellType.Value, fyiDTCItem.DTCItemID);
                        observationTB += fyiDTCItem.FCOpeningTB;
                        fcObservationTB += fyiDTCItem.FCOpeningTB;

                        // GetTD works on the unrounded functional amounts, and the unrounded
                        // result goes into the totals; only the displayed cell is rounded to lcDP.
                        decimal td = DTCLogic.GetTD(fyiDTCItem.FCOpeningCA, fyiDTCItem.FCOpeningTB);
                        cells.AddCell(columns.ColumnIndex("OpeningTD"), Math.Round(td, lcDP), StyleName.Computed, null, null, CellType.CalculatedCell, fyiDTCItem.DTCItemID);
                        observationTD += td;
                        fcObservationTD += td;

                        // An unlinked item shows its rate as an EditableRate value cell. An item
                        // linked to another DTC item shows it as a calculated LinkedRate cell.
                        if (fyiDTCItem.LinkedDTCItemID == null)
                        {
                            cells.AddCell(columns.ColumnIndex("OpeningRate"), Math.Round(fyiDTCItem.OpeningRate, rateDP), StyleName.EditableRate, null, null, CellType.Value, fyiDTCItem.DTCItemID);
                        }
                        else
                        {
                            cells.AddCell(columns.ColumnIndex("OpeningRate"), Math.Round(fyiDTCItem.OpeningRate, rateDP), StyleName.LinkedRate, null, null, CellType.CalculatedCell, fyiDTCItem.DTCItemID);
                        }

                        // Deferred tax comes from GetDT on the functional carrying amount and tax
                        // base at the item's own OpeningRate. As with the temporary difference,
                        // only the displayed value is rounded.
                        decimal dt = DTCLogic.GetDT(fyiDTCItem.FCOpeningCA, fyiDTCItem.FCOpeningTB, fyiDTCItem.OpeningRate);
                        cells.AddCell(columns.ColumnIndex("OpeningDT"), Math.Round(dt, lcDP), StyleName.Computed, null, null, CellType.CalculatedCell, fyiDTCItem.DTCItemID);
                        observationDT += dt;
                        fcObservationDT += dt;

                        // Item rows also take the next queued rate row while any remain.
                        if (rateRow < rateCells.Count)
                        {
                            cells.AddRange(rateCells[rateRow++]);
                        }

                        // Flag whether another item is linked to this DTC item.
                        bool linkAdd = false;
                        // FilterLinkedItem returns an item with a non-zero CreatedByUserID when
                        // another DTC item links to this one; the result becomes the VA flag.
                        linkAdd = dtcItems.FilterLinkedItem(fyiDTCItem.DTCItemID).CreatedByUserID != 0;

                        // The outgoing DTCInfo is copied from the item, then both of its rates are
                        // rounded to rateDP; for example, 28.0049 becomes 28.00 at two places.
                        global::RenveFen.Data.DTCInfo fyiDTCInfo = InitHelper.CopyFrom(new RenveFen.Data.DTCInfo(), fyiDTCItem);
                        fyiDTCInfo.OpeningRate = Math.Round(fyiDTCInfo.OpeningRate, rateDP);
                        fyiDTCInfo.ClosingRate = Math.Round(fyiDTCInfo.ClosingRate, rateDP);

                        // A null DefaultJournal is replaced with an empty string, so the outgoing
                        // info always carries a string there.
                        if (fyiDTCInfo.DefaultJournal == null)
                        {
                            fyiDTCInfo.DefaultJournal = string.Empty;
                        }

                        fyiDTCInfo.VA = linkAdd;

                        addDelete = null;
                        if (calcGroup.AllowChildren)
                        {
                            // Only allow delete if the item is not locked and if it's a child item.
                            bool allowDelete = fyiDTCItem.CalculationItemID.HasValue;
                            // Delete is blocked while locked; otherwise it requires the item to
                            // have a CalculationItemID.
                            if (locked == true)
                            {
                                allowDelete = false;
                            }

                            bool allowEditing = false;
                            if (roles.Contains("Preparer") || roles.Contains("Reviewer") || roles.Contains("Approver"))
                            {
                                allowEditing = true;
                            }

                            addDelete = new RenveFen.Data.AddDelete()
                            {
                                Add = !locked && allowEditing,
                                Delete = allowDelete && allowEditing,
                                Linked = (calcGroup.LinkedItems && !locked) && allowEditing
                            };
                        }

                        // The move flags need an editing role and a CalculationItemID. Up is
                        // allowed for any item that is not first by Sequence among its group's
                        // definitions. Down needs a Sequence above zero and below the group's
                        // definition count. For sequences 1, 2, 3, item 1 gets Down only, item 2
                        // gets both, and item 3 gets Up only.
                        bool allowMove = false;
                        bool allowDown = false;
                        if (roles.Contains("Preparer") || roles.Contains("Reviewer") || roles.Contains("Approver"))
                        {
                            if (fyiDTCItem.CalculationItemID.HasValue)
                            {
                                var calcItems = calculationItems.FilterByGroup(fyiDTCItem.CalculationGroupID);
                                var sortedCalcItems = calcItems.OrderBy(ci => ci.Sequence).ToList();
                                allowMove = sortedCalcItems.Count > 0 && fyiCalcItem.CalculationItemID != sortedCalcItems[0].CalculationItemID;
                                if (fyiCalcItem.Sequence > 0 && fyiCalcItem.Sequence < sortedCalcItems.Count)
                                {
                                    allowDown = true;
                                }
                            }
                        }

                        // Each item row carries, in order, the item info, the add/delete flags
                        // (null when the group allows no children), the move flags and the group's
                        // sign validation settings.
                        XmlList itemData = new XmlList("d")
                        {
                            fyiDTCInfo,
                            addDelete,
                            new RenveFen.Data.Move
                            {
                                Up = allowMove,
                                Down = allowDown
                            },
                            new RenveFen.Data.Validate
                            {
                                EnforceSign = calcGroup.EnforceSign,
                                NegativeNumbers = calcGroup.NegativeNumbers
                            }
                        };

                        // The item row is tagged with both its group ID and its item ID, which the
                        // frontend can use to map edits back.
                        rows.AddRow(row++, null, true, null, true, fyiDTCItem.CalculationGroupID, null, fyiDTCItem.CalculationItemID.Value, null, null, cells, null, itemData);
                    }

                    // A blank row separates a group's items from its total row.
                    rows.AddRow(row++);

                    cells = new CellList();

                    // Only group codes DTC_A and DTC_C get "Sub-Total", and only DTC_B and DTC_D
                    // get "Total"; any other group's total row has an empty label.
                    string totalStatement = string.Empty;
                    if (calcGroup.GroupCode == "DTC_A" || calcGroup.GroupCode == "DTC_C")
                    {
                        totalStatement = "Sub-Total";
                    }
                    else if (calcGroup.GroupCode == "DTC_B" || calcGroup.GroupCode == "DTC_D")
                    {
                        totalStatement = "Total";
                    }

                    cells.AddCell(columns.ColumnIndex("Item"), totalStatement, StyleName.Bold, null, null, CellType.DTOBGroup);

                    // The group totals are written unrounded, unlike the per-item temporary
                    // difference and deferred tax cells.
                    cells.AddCell(columns.ColumnIndex("OpeningCA"), observationBE, StyleName.BoldNumber, null, null, CellType.CalculatedCell);
                    cells.AddCell(columns.ColumnIndex("OpeningTB"), observationTB, StyleName.BoldNumber, null, null, CellType.CalculatedCell);
                    cells.AddCell(columns.ColumnIndex("OpeningTD"), observationTD, StyleName.BoldNumber, null, null, CellType.CalculatedCell);
                    cells.AddCell(columns.ColumnIndex("OpeningDT"), observationDT, StyleName.BoldNumber, null, null, CellType.CalculatedCell);

                    // The total row also takes a queued rate row if any remain, which matters only
                    // when the first group has very few items.
                    if (rateRow < rateCells.Count)
                    {
                        cells.AddRange(rateCells[rateRow++]);
                    }

                    rows.AddRow(row++, null, true, null, true, cells: cells);

                    // Totals are reset only after DTC_B, so a Total row includes the preceding
                    // Sub-Total. Example with groups in order A, B, C, D and deferred tax sums
                    // 100, 50, 20, 30: the total rows read 100, 150, 20 and 50, and the Grand
                    // Total reads 200.
                    if (calcGroup.GroupCode == "DTC_B")
                    {
                        observationBE = 0.00M;
                        observationTB = 0.00M;
                        observationTD = 0.00M;
                        observationDT = 0.00M;
                    }
                }

                // A blank row comes before the Grand Total, which is built from the totals that
                // are never reset.
                rows.AddRow(row++);

                cells = new CellList();
                cells.AddCell(columns.ColumnIndex("Item"), "Grand Total", StyleName.Bold, null, null, CellType.DTOBGroup);
                cells.AddCell(columns.ColumnIndex("OpeningCA"), fcObservationBE, StyleName.BoldNumber, null, null, CellType.CalculatedCell);
                cells.AddCell(columns.ColumnIndex("OpeningTB"), fcObservationTB, StyleName.BoldNumber, null, null, CellType.CalculatedCell);
                cells.AddCell(columns.ColumnIndex("OpeningTD"), fcObservationTD, StyleName.BoldNumber, null, null, CellType.CalculatedCell);
                // Only the deferred tax grand total uses the BoldNumberNegative style.
                cells.AddCell(columns.ColumnIndex("OpeningDT"), fcObservationDT, StyleName.BoldNumberNegative, null, null, CellType.CalculatedCell);
                rows.AddRow(row++, null, true, null, true, cells: cells);
            }
            else
            {
                // Create the header that is necessary for the table.
                int row = 0;

                cells = new CellList();
                // The local-currency title leaves out the currency code; the band row below shows
                // the local code instead.
                cells.AddCell<string>(0, string.Format("Deferred Tax Calculation - Opening Balances [{0} - {1}]", company.CompanyName, taxPeriod.Description), StyleName.Title, columns.Count);
                rows.AddRow(row++, null, true, true, cells: cells);

                cells = new CellList();
                cells.AddCell<string>(columns.ColumnIndex("OpeningCA"), string.Format("{0} Opening Balances", taxYear.Description), StyleName.HeaderCenter, 5);
                rows.AddRow(row++, null, true, true, cells: cells);

                // Second header row.
                cells = new CellList();
                // These captions pass null for the cell type and ID, unlike the functional branch.
                cells.AddCell<string>(columns.ColumnIndex("OpeningCA"), "Carrying Amount\nDr / (Cr)", StyleName.HeaderCenter, null, null, null, null, true, "Carrying Amount");
                cells.AddCell<string>(columns.ColumnIndex("OpeningTB"), "Tax Base\nDr / (Cr)", StyleName.HeaderCenter, null, null, null, null, true, "Tax Base");
                cells.AddCell<string>(columns.ColumnIndex("OpeningTD"), "Temporary Difference", StyleName.HeaderCenter, null, null, null, null, true, "Temporary Difference");
                cells.AddCell<string>(columns.ColumnIndex("OpeningRate"), "Rate (%)", StyleName.HeaderCenter);
                cells.AddCell<string>(columns.ColumnIndex("OpeningDT"), "Deferred Tax\nDr / (Cr)", StyleName.HeaderCenter, null, null, null, null, true, "Deferred Tax");
                rows.AddRow(row++, null, true, true, true, cells: cells);

                bool grpHeaderRow = false;
                foreach (DTCItem item in dtcItems.FilterAllGroups())
                {
                    // Get the calculation group for this particular DTC item.
                    CalculationGroup calcGroup = calculationGroups.FilterItem(item.CalculationGroupID);

                    // Without rate cells, every group after the first is preceded by a plain blank
                    // row.
                    if (grpHeaderRow)
                    {
                        rows.AddRow(row++);
                    }
                    else
                    {
                        // Create the currency banding header row the first time through.
                        cells = new CellList();
                        // The band row labels the four amount columns with the local currency
                        // code.
                        cells.AddCell<string>(columns.ColumnIndex("OpeningCA"), lcCurrency.CurrencyCode, StyleName.HeaderGroup);
                        cells.AddCell<string>(columns.ColumnIndex("OpeningTB"), lcCurrency.CurrencyCode, StyleName.HeaderGroup);
                        cells.AddCell<string>(columns.ColumnIndex("OpeningTD"), lcCurrency.CurrencyCode, StyleName.HeaderGroup);
                        cells.AddCell<string>(columns.ColumnIndex("OpeningDT"), lcCurrency.CurrencyCode, StyleName.HeaderGroup);
                        rows.AddRow(row++, null, true, true, true, cells: cells);
                        grpHeaderRow = true;
                    }

                    cells = new CellList();
                    cells.AddCell(columns.ColumnIndex("Item"), calcGroup.DisplayText, StyleName.Bold, null, null, CellType.DTOBGroup, item.DTCItemID);

                    RenveFen.Data.AddDelete addDelete = null;
                    // The group-level add flags follow the same role and lock rules as in the
                    // functional branch.
                    if (calcGroup.AllowChildren)
                    {
                        bool allowEditing = false;
                        if (roles.Contains("Preparer") || roles.Contains("Reviewer") || roles.Contains("Approver"))
                        {
                            allowEditing = true;
                        }

                        addDelete = new RenveFen.Data.AddDelete
                        {
                            // Allow add if it is allowed by role, and if the calculation is not locked.
                            Add = !locked && allowEditing,

                            // Allow add linked if it's allowed by role & page, and if it's not locked.
                            Linked = (calcGroup.LinkedItems && !locked) && allowEditing
                        };
                    }

                    XmlList groupData = new XmlList("d") { addDelete };

                    rows.AddRow(row++, null, true, null, true, item.CalculationGroupID, null, null, null, null, cells, null, groupData);

                    // The same sequence de-duplication as in the functional branch runs here,
                    // including writing bumped sequences to the tracked entity.
                    SortedList<int, DTCItem> fyiDTOBs = new SortedList<int, DTCItem>();
                    foreach (DTCItem item2 in dtcItems.FilterAllItemsInGroup(item.CalculationGroupID))
                    {
                        CalculationItem calcItem2 = calculationItems.FilterItem(item2.CalculationItemID);
                        if (fyiDTOBs.ContainsKey(calcItem2.Sequence))
                        {
                            while (fyiDTOBs.ContainsKey(calcItem2.Sequence))
                            {
                                calcItem2.Sequence++;
                                db.TrackCalculationItem(calcItem2.CalculationItemID).Sequence = calcItem2.Sequence;
                            }
                        }

                        fyiDTOBs.Add(calcItem2.Sequence, item2);
                    }

                    foreach (var keyValuePair in fyiDTOBs)
                    {
                        DTCItem fyiDTCItem = keyValuePair.Value;
                        CalculationItem fyiCalcItem = calculationItems.FilterItem(fyiDTCItem.CalculationItemID);

                        cells = new CellList();

                        // Here recalc uses the page-wide editable flag rather than a per-item
                        // check, and this branch has no non-monetary restriction.
                        bool recalc = calcGroup.LinkedItems || !editable || locked;
                        if (lcCurrency.CurrencyID != fcCurrency.CurrencyID)
                        {
                            cells.AddCell(columns.ColumnIndex("NMI"), fyiDTCItem.IsNonMonetary ? "NMI" : "MI");
                        }

                        cells.AddCell(columns.ColumnIndex("Item"), fyiCalcItem.DisplayText, null, null, null, CellType.Item, fyiDTCItem.DTCItemID, recalc || isPrepOnlyCapture);

                        // Carrying amount and tax base are each editable when the page is
                        // editable. Each gets ManualValue when its stored local amount is
                        // non-zero, even on a read-only page.
                        StyleName style = editable ? StyleName.Editable : StyleName.Uneditable;
                        if (fyiDTCItem.OpeningCA != 0.00M)
                        {
                            style = StyleName.ManualValue;
                        }

                        cells.AddCell(columns.ColumnIndex("OpeningCA"), fyiDTCItem.OpeningCA, style, null, null, CellType.Value, fyiDTCItem.DTCItemID, !editable);
                        observationBE += fyiDTCItem.OpeningCA;
                        fcObservationBE += fyiDTCItem.OpeningCA;

                        style = editable ? StyleName.Editable : StyleName.Uneditable;
                        if (fyiDTCItem.OpeningTB != 0.00M)
                        {
                            style = StyleName.ManualValue;
                        }

                        cells.AddCell(columns.ColumnIndex("OpeningTB"), fyiDTCItem.OpeningTB, style, null, null, CellType.Value, fyiDTCItem.DTCItemID, !editable);
                        observationTB += fyiDTCItem.OpeningTB;
                        fcObservationTB += fyiDTCItem.OpeningTB;

                        // The temporary difference uses the local amounts and follows the same
                        // rule: unrounded into the totals, rounded only for display.
                        decimal td = DTCLogic.GetTD(fyiDTCItem.OpeningCA, fyiDTCItem.OpeningTB);
                        cells.AddCell(columns.ColumnIndex("OpeningTD"), Math.Round(td, lcDP), StyleName.Computed, null, null, CellType.CalculatedCell, fyiDTCItem.DTCItemID);
                        observationTD += td;
                        fcObservationTD += td;

                        // For an unlinked item the rate style is chosen in steps. It starts as
                        // EditableRate when recalc is true, otherwise LinkedEditableRate. It
                        // becomes EditableRateManual when the rounded rate differs from the
                        // period's tax rate, and goes back to EditableRate when locked. Example
                        // with rateDP 2 and a tax rate of 28: an item rate of 28.001 rounds to
                        // 28.00 and keeps the first style, while 27.5 becomes EditableRateManual.
                        if (fyiDTCItem.LinkedDTCItemID == null)
                        {
                            style = recalc ? StyleName.EditableRate : StyleName.LinkedEditableRate;
                            if (Math.Round(fyiDTCItem.OpeningRate, rateDP) != Math.Round(taxPeriod.TaxRate, rateDP))
                            {
                                style = StyleName.EditableRateManual;
                            }

                            if (locked == true)
                            {
                                style = StyleName.EditableRate;
                            }

                            // The rate cell is read-only when the page is not editable or the
                            // calculation is locked.
                            cells.AddCell(columns.ColumnIndex("OpeningRate"), Math.Round(fyiDTCItem.OpeningRate, rateDP), style, null, null, CellType.Value, fyiDTCItem.DTCItemID, !editable || locked);
                        }
                        else
                        {
                            cells.AddCell(columns.ColumnIndex("OpeningRate"), Math.Round(fyiDTCItem.OpeningRate, rateDP), StyleName.LinkedRate, null, null, CellType.CalculatedCell, fyiDTCItem.DTCItemID);
                        }

                        // Deferred tax is computed from the local amounts at the item's
                        // OpeningRate and added to both totals unrounded.
                        decimal dt = DTCLogic.GetDT(fyiDTCItem.OpeningCA, fyiDTCItem.OpeningTB, fyiDTCItem.OpeningRate);
                        cells.AddCell(columns.ColumnIndex("OpeningDT"), Math.Round(dt, lcDP), StyleName.Computed, null, null, CellType.CalculatedCell, fyiDTCItem.DTCItemID);
                        observationDT += dt;
                        fcObservationDT += dt;

                        // Flag whether another item is linked to this DTC item.
                        bool linkAdd = false;
                        // As in the functional branch, a non-zero CreatedByUserID on the
                        // linked-item lookup means another item links to this one.
                        linkAdd = dtcItems.FilterLinkedItem(fyiDTCItem.DTCItemID).CreatedByUserID != 0;

                        global::RenveFen.Data.DTCInfo fyiDTCInfo = InitHelper.CopyFrom(new RenveFen.Data.DTCInfo(), fyiDTCItem);
                        fyiDTCInfo.OpeningRate = Math.Round(fyiDTCInfo.OpeningRate, rateDP);
                        fyiDTCInfo.ClosingRate = Math.Round(fyiDTCInfo.ClosingRate, rateDP);

                        if (fyiDTCInfo.DefaultJournal == null)
                        {
                            fyiDTCInfo.DefaultJournal = string.Empty;
                        }

                        fyiDTCInfo.VA = linkAdd;

                        addDelete = null;
                        if (calcGroup.AllowChildren)
                        {
                            // Only allow delete if the item is not locked and if it's a child item.
                            bool allowDelete = fyiDTCItem.CalculationItemID.HasValue;
                            if (locked == true)
                            {
                                allowDelete = false;
                            }

                            bool allowEditing = false;
                            if (roles.Contains("Preparer") || roles.Contains("Reviewer") || roles.Contains("Approver"))
                            {
                                allowEditing = true;
                            }

                            addDelete = new RenveFen.Data.AddDelete()
                            {
                                Add = !locked && allowEditing,
                                Delete = allowDelete && allowEditing,
                                Linked = (calcGroup.LinkedItems && !locked) && allowEditing
                            };
                        }

                        bool allowMove = false;
                        bool allowDown = false;
                        // The Up and Down rules match the functional branch: Up means not first by
                        // Sequence, and Down needs 0 < Sequence < the group's definition count.
                        if (roles.Contains("Preparer") || roles.Contains("Reviewer") || roles.Contains("Approver"))
                        {
                            if (fyiDTCItem.CalculationItemID.HasValue)
                            {
                                var calcItems = calculationItems.FilterByGroup(fyiDTCItem.CalculationGroupID);
                                var sortedCalcItems = calcItems.OrderBy(ci => ci.Sequence).ToList();
                                allowMove = sortedCalcItems.Count > 0 && fyiCalcItem.CalculationItemID != sortedCalcItems[0].CalculationItemID;
                                if (fyiCalcItem.Sequence > 0 && fyiCalcItem.Sequence < sortedCalcItems.Count)
                                {
                                    allowDown = true;
                                }
                            }
                        }

                        XmlList itemData = new XmlList("d")
                        {
                            fyiDTCInfo,
                            addDelete,
                            new RenveFen.Data.Move
                            {
                                Up = allowMove,
                                Down = allowDown
                            },
                            new RenveFen.Data.Validate
                            {
                                EnforceSign = calcGroup.EnforceSign,
                                NegativeNumbers = calcGroup.NegativeNumbers
                            }
                        };

                        // Each item row is tagged with its group and item IDs and carries
                        // itemData.
                        rows.AddRow(row++, null, true, null, true, fyiDTCItem.CalculationGroupID, null, fyiDTCItem.CalculationItemID.Value, null, null, cells, null, itemData);
                    }

                    rows.AddRow(row++);

                    cells = new CellList();

                    string totalStatement = string.Empty;
                    if (calcGroup.GroupCode == "DTC_A" || calcGroup.GroupCode == "DTC_C")
                    {
                        totalStatement = "Sub-Total";
                    }
                    else if (calcGroup.GroupCode == "DTC_B" || calcGroup.GroupCode == "DTC_D")
                    {
                        totalStatement = "Total";
                    }

                    cells.AddCell(columns.ColumnIndex("Item"), totalStatement, StyleName.Bold, null, null, CellType.DTOBGroup);

                    cells.AddCell(columns.ColumnIndex("OpeningCA"), observationBE, StyleName.BoldNumber, null, null, CellType.CalculatedCell);
                    cells.AddCell(columns.ColumnIndex("OpeningTB"), observationTB, StyleName.BoldNumber, null, null, CellType.CalculatedCell);
                    cells.AddCell(columns.ColumnIndex("OpeningTD"), observationTD, StyleName.BoldNumber, null, null, CellType.CalculatedCell);
                    cells.AddCell(columns.ColumnIndex("OpeningDT"), observationDT, StyleName.BoldNumber, null, null, CellType.CalculatedCell);

                    rows.AddRow(row++, null, true, null, true, cells: cells);

                    // The reset after DTC_B starts fresh totals for the groups that follow; the
                    // grand totals keep running.
                    if (calcGroup.GroupCode == "DTC_B")
                    {
                        observationBE = 0.00M;
                        observationTB = 0.00M;
                        observationTD = 0.00M;
                        observationDT = 0.00M;
                    }
                }

                rows.AddRow(row++);

                cells = new CellList();
                cells.AddCell(columns.ColumnIndex("Item"), "Grand Total", StyleName.Bold, null, null, CellType.DTOBGroup);
                cells.AddCell(columns.ColumnIndex("OpeningCA"), fcObservationBE, StyleName.BoldNumber, null, null, CellType.CalculatedCell);
                cells.AddCell(columns.ColumnIndex("OpeningTB"), fcObservationTB, StyleName.BoldNumber, null, null, CellType.CalculatedCell);
                cells.AddCell(columns.ColumnIndex("OpeningTD"), fcObservationTD, StyleName.BoldNumber, null, null, CellType.CalculatedCell);
                // The local Grand Total row mirrors the functional one, with only the deferred tax
                // cell in BoldNumberNegative.
                cells.AddCell(columns.ColumnIndex("OpeningDT"), fcObservationDT, StyleName.BoldNumberNegative, null, null, CellType.CalculatedCell);
                rows.AddRow(row++, null, true, null, true, cells: cells);
            }

            // Columns and rows are sorted only after all of them exist; each row was given its
            // index from row++ when it was added.
            columns.Sort();
            rows.Sort();

            // Printing is landscape, with the first column and the first three rows marked as
            // headings. Three matches the title, opening-balance span and caption rows that both
            // branches add first.
            var printData = new PrintData
            {
                Landscape = true,
                HeadingColumns = 1,
                HeadingRows = 3,
            };

            // The grid's styles come from the global style list rather than from this page.
            var styles = await GlobalLogic.GetGlobalStyleList(db);

            // Add all the XML pieces together into a single transmission XML object.
            XmlList XMLList = new XmlList("d");
            // The metadata pieces are added to the "d" list in a fixed order: page type, lock,
            // options, calculation, period, year, company, journal, groups, then the related
            // headers, the opening-balance summary and the two currencies.
            XMLList.Add(calcType);
            XMLList.Add(lck2);
            XMLList.Add(calcOptions);
            XMLList.Add(calculation2);
            XMLList.Add(taxPeriod2);
            XMLList.Add(taxYear2);
            XMLList.Add(company2);
            XMLList.Add(journal2);
            XMLList.Add(groups2);
            XMLList.Add(ctl);
            XMLList.Add(ddt);
            XMLList.Add(disbs);
            XMLList.Add(ob);
            XMLList.Add(glr);
            XMLList.Add(lcCurrency2);
            XMLList.Add(fcCurrency2);

            // Create the main grid used by the table.
            Grid grid = new Grid
            {
                PrintData = printData,
                Styles = styles,
                Columns = columns,
                Rows = rows
            };

            // The result pairs the metadata list with the grid, and that pair is all that is
            // returned to the frontend.
            GridResult gridResult = new GridResult(XMLList, grid);
            return gridResult;
        }
    }
}
