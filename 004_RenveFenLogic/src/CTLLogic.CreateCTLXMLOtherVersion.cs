/*
 * Builds the data and grid layout for one tax period's current or income tax liability
 * calculation. It loads the calculation and CTL headers, CTL items, groups, prior and next
 * periods, currencies, exchange rate, workbook mappings, lock state and feature flags, then turns
 * them into an XML list of context objects and a grid of columns and rows. Everything runs in one
 * async method, top to bottom. Rows are built by one of two large branches: a foreign-currency
 * layout with exchange-rate columns, or the normal layout. Both branches add into a shared
 * per-tax-year totals dictionary that the final Total row sums, and both fill and then clear
 * fields on each group object while rendering it.
 */
using Microsoft.AspNet.SignalR;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Extensions;
using RenveFen.Logic.Global;
using RenveFen.Tracer;
using RenveFen.Utilities;
using RenveFen.Logic.Services;
using Exception = System.Exception;
using Workbook = RenveFen.Data.Workbook;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CalculationType = RenveFen.Framework.Model.Entities.CalculationType;
using User = RenveFen.Framework.Model.Entities.User;

namespace RenveFen.Logic
{
    public static partial class CTLLogic
    {
        
        /// <summary>
        /// Returns a GridResult that pairs the XML context list with the grid. showFC picks the
        /// layout; lockInfo identifies the caller for the lock lookup and the cached workbook;
        /// roles drive editability, review comment permission and add/delete permission. The
        /// lookups below are read without null checks, so the period is expected to already have a
        /// calculation header, CTL header, tax journal and previous and next periods.
        /// </summary>
        public static async Task<GridResult> CreateCTLXML(IRenveFenDbContext db, IServerVersionInfoService versionInfoService, int taxPeriodId, bool showFC, LockInfo lockInfo, params string[] roles)
        {
            // Decimal places for exchange rates. dp rounds the opening, average and closing rates
            // shown in the FC layout; with 4 places, a rate of 1.234567 shows as 1.2346.
            int r2 = await GlobalLogic.GetExchangeRateDecimalPlaces(db);
            int dp = r2;

            // The CTL calculation type is used only for its ID, which scopes the review comment
            // lookup below.
            CalculationType ct = DatabaseSelector.SelectCalculationTypeByCode(db, "CTL");
            // find existing calc information
            CalcHeader ch = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodId);

            // Get the OB summary data
            // find company based on calculation selections
            CTLOBHeader obCTL = DatabaseSelector.SelectCTLOBHeaderByCompany(db, ch.CompanyId);

            // find current CTL header
            var thisCTL = DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, taxPeriodId);

            // The company comes from the CTL header. Its name feeds the title and heading rows,
            // and its UseCBC, UseRoyalty and IncludeReviewStage flags feed the options.
            var thisCompany = await DatabaseSelector.SelectCompany(db, thisCTL.CompanyID);

            // find the tax year for the CTL based on the tax period
            var thisTaxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodId);
            // The current tax year's number anchors the lambdas passed to FillFromChanges: TaxYear
            // gives the current year and TaxYear - 1 the prior one.
            var thisTaxYear = DatabaseSelector.SelectTaxYear(db, thisTaxPeriod.TaxYearID);

            var journals = DatabaseSelector.SelectCompanyJournalsByCompany(db, thisCompany.CompanyID);

            // find existing tax journal
            var taxJournal = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, ch.Id);

            // get all active accounts and amounts (non-fc)
            var journalItems = DatabaseSelector.SelectTaxJournalItemsNonFC(db, taxJournal.TaxJournalHeaderID);

            // select the calc groups
            var calcGroupList = FetchHelper.SelectCalculationGroupsCTLByHeader(db, thisCTL.CTLHeaderID);

            // select the item list for the whole tax return
            var calcItemList = FetchHelper.SelectCalculationItemsCTLByCTLHeader(db, thisCTL.CTLHeaderID);

            // The DDT, DISBS and GLR headers are copied into the XML list unchanged.
            var ddt = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, ch.CompanyId, taxPeriodId);

            var disbs = DatabaseSelector.SelectDISBSHeaderByCompanyTaxPeriod(db, ch.CompanyId, taxPeriodId);

            // The GLR header ID also decides GLRAvailable: an ID of 0 counts as no GLR for the
            // period.
            var glr = DatabaseSelector.SelectGLRHeaderByCompanyTaxPeriod(db, thisCompany.CompanyID, thisTaxPeriod.TaxPeriodID);

            // get the grp list
            var grpList = await FetchHelper.SelectGroupsByCompany(db, thisCompany.CompanyID);

            // get this state
            var thisState = DatabaseSelector.SelectAllCalculationStates(db);
            // Picks the state record that matches the calculation's state ID. The full state list
            // is reused for the next calculation's state and for the review comment check.
            var thisStateItem = EnumerableFilter.FilterItem(thisState, ch.CalculationStateId);

            // find the existing CTL items
            var thisCTLItems = DatabaseSelector.SelectCTLItems(db, thisCTL.CTLHeaderID);
            var itlMetaList = DatabaseSelector.SelectExcelMetasByCalculationTypeAndID(db, "TP", taxPeriodId).FilterByItemType("CTL");

            //Review comments
            var reviewComments = DatabaseSelector.SelectCalcReviewCommentsByTaxPeriodAndCalcType(db, taxPeriodId, ct.CalculationTypeID);

            // find all tax years for which this CTL has been reported
            var taxYearList = FetchHelper.SelectTaxYearsForCTLHistoryByCTLHeader(db, thisCTL.CTLHeaderID);

            // find all prior year data
            var prevTP = FetchHelper.SelectTaxPeriodPreviousByTaxPeriod(db, thisTaxPeriod);
            // Previous period's CTL header. The guard below compares its ID with the current one.
            var prevCTL = DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, prevTP.TaxPeriodID);
            // The prior lists start empty. If the guard fails, FillFromChanges and
            // FillFromChangesEx then get empty prior data rather than the current year's data.
            var prevCTLItems = new List<CTLItem>();
            var prevCalcItemList = new List<CalculationItem>();
            var prevCalcGroupList = new List<CalculationGroup>();

            // we need another guard here, to make sure we don't load the current year as its own prior
            // if the calculation has never been saved so far
            if (prevCTL.CTLHeaderID != thisCTL.CTLHeaderID)
            {
                // Loads prior items, calculation items and groups only for a different header. The
                // prior-year entries built later therefore come from the previous period.
                prevCTLItems = DatabaseSelector.SelectCTLItems(db, prevCTL.CTLHeaderID);
                prevCalcItemList = FetchHelper.SelectCalculationItemsCTLByCTLHeader(db, prevCTL.CTLHeaderID);
                prevCalcGroupList = FetchHelper.SelectCalculationGroupsCTLByHeader(db, prevCTL.CTLHeaderID);
            }

            // Next year
            var nextTP = FetchHelper.SelectTaxPeriodNextByTaxPeriod(db, thisTaxPeriod);
            // Next period's calculation header. Its state name sets nextCalcLocked, and the header
            // is copied into NextCalculation.
            var nextCalc = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, nextTP.TaxPeriodID);
            // Reuses the state list loaded above to name the next calculation's state.
            var nextStateItem = EnumerableFilter.FilterItem(thisState, nextCalc.CalculationStateId);

            // last tax year is used to determine opening balance
            var lastTaxYear = taxYearList.LastOrDefault();

            // find operating LC and know if they changed.
            var LCYearEng = EnumerableFilter.FilterByCode(calcGroupList, "CTL_A");
            // Opening balance source: the current CTL item in group CTL_A for the last year in the
            // history list. Its Value and FCValue become the CTL's LC and FC opening balances.
            // lastTaxYear comes from LastOrDefault, so the history list must not be empty.
            var LCYear = EnumerableFilter.FilterByGroupAndTaxYear(thisCTLItems, LCYearEng.CalculationGroupID, lastTaxYear.TaxYearID);

            // fetch local and functional currency by tax period end date
            var LCup = FetchHelper.SelectLC(db, ch.CompanyId, thisTaxPeriod.EndDate);
            // Local and functional currency records are looked up by the company and the period
            // end date. The rate below is fetched for the pair of their IDs.
            var lc = DatabaseSelector.SelectCurrency(db, LCup.CurrencyID);
            var fcup = FetchHelper.SelectFC(db, ch.CompanyId, thisTaxPeriod.EndDate);
            var fc = DatabaseSelector.SelectCurrency(db, fcup.CurrencyID);

            // fetch exchange rate based on tax period ID
            var rate = await GlobalLogic.FetchExchangeRate(db, thisTaxPeriod.TaxPeriodID, LCup.CurrencyID, fcup.CurrencyID);
            // Default pair labels: opening reads LC / FC and average reads FC / LC. With LC EUR
            // and FC USD that gives "EUR / USD" and "USD / EUR". When SwapRate is set, both labels
            // are reversed.
            var OpeningSwapText = lc.CurrencyCode + " / " + fc.CurrencyCode;
            var AverageSwapText = fc.CurrencyCode + " / " + lc.CurrencyCode;
            if (rate.SwapRate)
            {
                OpeningSwapText = fc.CurrencyCode + " / " + lc.CurrencyCode;
                AverageSwapText = lc.CurrencyCode + " / " + fc.CurrencyCode;
            }

            // see if we are within the FC valid date
            var fcValidDate = await ManagerLogic.GetFCValidDate(db);

            // FC features apply only to periods starting on or after the manager's FC valid date.
            // AllowFC below also requires LC and FC to differ.
            var newFCValid = thisTaxPeriod.StartDate >= fcValidDate;

            // init ah
            var ah = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "TP", thisTaxPeriod.TaxPeriodID, lockInfo.UserID);

            var mappingRows = new List<DevExpress.Spreadsheet.CellRange>();
            DevExpress.Spreadsheet.Worksheet mappingSheet = null;
            // The hidden mapping sheet comes from the cached rendered workbook for this period and
            // user. Its used row ranges become the WCL entries.
            mappingSheet = ah.RenderedWorkbook.GetHiddenMappingWorksheet();
            mappingRows = mappingSheet.GetUsedRows();
            // Worksheet mappings for the period, later turned into WML entries.
            var wmList = DatabaseSelector.SelectWorksheetMappingsByCalculationTypeAndID(db, "TP", taxPeriodId);

            // CBC v1 needs both the manager's check against the calculation's creation date and
            // the company's UseCBC flag. When on, group totals use closing balances and the
            // IND_NOTE item absorbs the opening balance.
            var CBCv1Enabled = (await ManagerLogic.IsCBCValid(db, ch.DateCreated)) && thisCompany.UseCBC;

            // A group ID of 0 here sets GroupCBCAvailable to false.
            var groupCBC = DatabaseSelector.SelectGroupForCBC(db);

            // see if we have any incoem categories
            var ici = FetchHelper.SelectIncomeCategoriesByCalculation(db, ch.Id);
            // True when any income category has a non-null IsRefined. An empty category list gives
            // false.
            var hasRefinedCategories = ici.Any(cic => cic.IsRefined != null);

            var useRoyaltyV2 = (await ManagerLogic.IsRoyaltyValid(db, ch.DateCreated)) && thisCompany.UseRoyalty;
            // Royalty counts as available only when royalty v2 is on and refined categories exist.
            // Both operands are plain booleans, so & gives the same result as &&.
            var royaltyAvailable = useRoyaltyV2 & hasRefinedCategories;

            // Determine trial balance existence.
            var latestTrialBalance = await DatabaseSelector.SelectLatestTrialBalanceByCalculationTypeAndID(db, "TP", taxPeriodId);

            // This flag chooses between the CTL and ITL wording in the title option and in both
            // heading rows.
            bool oci_equity_change_applicable_to_accrual_calculation = versionInfoService.IsOCIEquityChangeApplicableToAccrualCalculation(thisTaxPeriod);

            // init locking, according to the caller
            bool editable = false; // currently locked by caller? (either "normal" opening or re-opening a locked document)
            // The check is an exact match on the state name "Locked". A locked next calculation is
            // reported as RolledBack.
            bool nextCalcLocked = nextStateItem.StateName == "Locked"; // next calc locked? the next also impacts this one...
            bool iListedYou = false;
            // li and user stay null unless the lock lookup returns a result.
            LockInfo li = null;
            User user = null;

            // The editable state's CalculationDataLocked flag is negated and passed to the lock
            // lookup as its first argument.
            var calculationEditableState = await CTCLogic.GetCalculationEditableState(db, ch.Id, roles);

            // figure out if we, or the system, has the lock
            var lockInfoResult = await AccessLogic.GetLockInformation(db, !calculationEditableState.CalculationDataLocked, lockInfo);
            // With no lock result, editable stays false and iListedYou stays false.
            if (lockInfoResult != null)
            {
                iListedYou = lockInfoResult.LockedByMe;
                li = lockInfoResult.LockInformation;
                user = lockInfoResult.User;

                // Holding the lock is the starting point for editing; the process-state check
                // below can still turn editing off.
                editable = iListedYou;
            }

            // if we have the lock, we need to see what the process state is.  If the package has been submitted
            // we need to set this back to false (we can unlock, but we cant edit at this point)
            if (iListedYou)
            {
                var procEditable = await CTLLogic.IsCalculationEditable(db, taxPeriodId, roles);
                // Replaces editable with the answer from IsCalculationEditable for this period and
                // these roles.
                editable = procEditable;
            }

            // reviewer and approver can always read review comments
            // the preparer can always write (or delete) a review comment
            // unless its a addition from a downstream
            // that was locked
            bool allowComments = CalculationLogic.AreReviewCommentsAllowed(roles, ch.CalculationStateId, thisState, reviewComments.Count);

            // True only when Preparer (Capture Only) is the single role. A caller holding it
            // alongside any other role gets false.
            var captureOnly = ((roles.Length == 1) && (roles.Contains("Preparer (Capture Only)")));

            var percentageFormat = await GlobalLogic.CreatePercentageFormat(db);

            // The number format set here is also copied into every GL entry, together with the
            // shared percentage format.
            var calcType = new CalcType
            {
                Value = "CTL",
                NumberFormat = await GlobalLogic.CreateNumberFormat(db),
                PercentageFormat = percentageFormat,
                ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db)
            };

            // Lock data shows the lock holder's first and last name. The lock info text is empty
            // when the caller holds the lock, and is fetched from li otherwise. The object then
            // takes further fields from li through CopyFrom.
            var lockData = new Data.Lock
            {
                UserName = user.FirstName + " " + user.LastName,
                LockInfo = iListedYou ? String.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, li),
                LockExpiry = LockLogic.GetLockExpiry(li)
            }.CopyFrom(li);

            // Availability flags come from lookup results. A GLR header ID of 0, a group CBC ID of
            // 0 or a trial balance CreatedByUserID of 0 means not available, and an empty group
            // list turns GroupsAvailable off. With LC and FC both EUR, AllowFC is false whatever
            // the date.
            var generalCalcOptions = new GeneralCalcOptions
            {
                Editable = editable,
                Title = (oci_equity_change_applicable_to_accrual_calculation ? "CTL" : "ITL") + " - [" + thisCompany.CompanyName + " - " + thisTaxPeriod.Description + "]",
                RolledBack = nextCalcLocked,
                NewFCValid = newFCValid,
                AllowFC = ((lc.CurrencyID == fc.CurrencyID) || (!(newFCValid))) ? false : true,

                AllowReviewComments = allowComments,
                GLRAvailable = (glr.GLRHeaderID == 0) ? false : true,
                CBCAvailable = CBCv1Enabled,
                TBAvailable = (latestTrialBalance.CreatedByUserID == 0) ? false : true,
                AllowRoyalty = useRoyaltyV2,
                RoyaltyAvailable = royaltyAvailable,
                GroupsAvailable = (grpList.Count > 0) ? true : false,
                GroupCBCAvailable = (groupCBC.GroupID == 0) ? false : true,
                IncludeReviewStage = thisCompany.IncludeReviewStage
            };

            // The entities are copied into their data objects. Each object is added to the XML
            // list at the end, in the order listed there.
            var currentCalculation = new Data.CurrentCalculation().CopyFrom(ch);
            var nextCalculation = new Data.NextCalculation { StateName = nextStateItem.StateName }.CopyFrom(nextCalc);
            var taxPeriod = new Data.TaxPeriod().CopyFrom(thisTaxPeriod);
            var taxYearData = new Data.TaxYear().CopyFrom(thisTaxYear);
            var company = new Data.Company().CopyFrom(thisCompany);
            var journal = new Data.Journal().CopyFrom(taxJournal);
            // One GL entry per group, with DefaultRate 0, built before any rows. Its remaining
            // fields come from the group through CopyFrom.
            var gl = new XmlList("gl");

            grpList.ForEach(group =>
            {
                gl.Add
                (
                    (IXmlGenerator)new GL
                    {
                        Id = group.GroupID,
                        Code = group.Code,
                        NumberFormat = calcType.NumberFormat,
                        PercentageFormat = percentageFormat,
                        DefaultRate = 0
                    }
                   .CopyFrom(@group)
                );
            });

            // The current items' LC and FC closing balances, plus the opening balances from the
            // CTL_A row, form the CTL data together with fields from the CTL and OB headers.
            var closingBalance = EnumerableFilter.FilterClosingBalance(thisCTLItems);
            var fcClosingBalance = EnumerableFilter.FilterFCClosingBalance(thisCTLItems);

            // CTL
            var ctl = new Data.CTL
            {
                OpeningBalance = LCYear.Value,
                ClosingBalance = closingBalance,
                FCOpeningBalance = LCYear.FCValue,
                FCClosingBalance = fcClosingBalance
            }.CopyFrom(thisCTL, obCTL);

            // Carry Forwards
            var cf = new RenveFen.Framework.Model.Entities.TaxYear();
            // The carry-forward year stays a new empty TaxYear when the OB header has no last
            // accepted year. Otherwise it is looked up in the CTL's history list. Its TaxYearID
            // drives FillItems and the note-row check for every group.
            if (obCTL.LastAcceptedTaxYearID != null)
            {
                cf = EnumerableFilter.FilterItem(taxYearList, (int)obCTL.LastAcceptedTaxYearID);
            }
            var carryForwardYear = new Data.TaxYear().CopyFrom(cf);

            // DDT
            var ddtivalue = new Data.DDT().CopyFrom(ddt);

            // DISBS
            var disbsivalue = new Data.DISBS().CopyFrom(disbs);

            // GLR
            var glrivalue = new Data.GLR().CopyFrom(glr);

            // lc, fc
            var lcint = new Data.LocalCurrency().CopyFrom(lc);
            // The local and functional currency records go into the XML list as LC and FC entries.
            var fcint = new Data.FunctionalCurrency().CopyFrom(fc);

            // wbi, no file data to keep this size down
            var wbiint = new Workbook { ID = ah.WorkbookId };

            // wcl
            var wcl = new XmlList("wcl");
            // Each used row range on the mapping sheet becomes a WCL entry holding its top-left
            // and bottom-right row and column.
            mappingRows.ForEach(worksheetCoordinate =>
            {
                wcl.Add
                (
                    (IXmlGenerator)new WCL
                    {
                        StartRow = worksheetCoordinate.TopLeft.Row,
                        EndRow = worksheetCoordinate.BottomRight.Row,
                        StartColumn = worksheetCoordinate.TopLeft.Column,
                        EndColumn = worksheetCoordinate.BottomRight.Column
                    }
                   .CopyFrom(worksheetCoordinate)
                );
            });

            // wml
            var wml = new XmlList("wml");
            // Each worksheet mapping becomes a WML entry carrying its item type, item code, value
            // and decimal setting.
            wmList.ForEach(wm =>
            {
                wml.Add
                (
                    (IXmlGenerator)new WML
                    {
                        ItemType = wm.ItemType,
                        ItemCode = wm.ItemCode,
                        Value = wm.Value,
                        Decimal = wm.Decimal
                    }
                   .CopyFrom(wm)
                );
            });

            // setup the grid
            var cl = new Data.Grid.ColumnList();
            var addColumn = false;
            var deleteColumn = false;
            // colIndex goes up by one for each added column, so indices follow insertion order
            // until cl.Sort at the end.
            int colIndex = 0;
            // Four fixed columns come first: Item (200 wide), two 25-wide blank spacers for review
            // comments and journal details, and Totals.
            cl.AddColumn<string>(colIndex++, "Item", 200, Column.ColumnTypes.Text, 50, 10, null, null, null, null, true, true, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable)
              .AddColumn<string>(colIndex++, "SpacerReviewComment", 25, Column.ColumnTypes.BlankHeading, 25, 25, null, "blank", null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable)
              .AddColumn<string>(colIndex++, "SpacerJournalDetails", 25, Column.ColumnTypes.BlankHeading, 25, 25, null, "blank", null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable)
              .AddColumn<decimal>(colIndex++, "Totals", 70, Column.ColumnTypes.Text, 50, 10, null, null, null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);

            // loop for the tax years
            F.DoTimes(0, taxYearList.Count, i =>
                {
                    var taxYear = taxYearList[i];
                    // Adds one decimal column per history year, named "Column" plus the year
                    // number, so later cells find it through cl.ColumnIndex. With years 2021 and
                    // 2022, Column2021 gets index 4 and Column2022 gets index 5.
                    cl.AddColumn("Column" + taxYear.TaxYear, colIndex++, "Tax Year " + taxYear.TaxYear, 80, Column.ColumnTypes.Decimal, 80, 10, taxYear.RollForward);
                });

            // show fc?
            if (showFC)
            {
                // The FC layout adds four columns after the year columns: a spacer, the rate
                // label, the currency pair and the rate. With two history years these take indices
                // 6 to 9.
                cl.AddColumn<string>(colIndex++, "FCSpacerRates", 40, Column.ColumnTypes.Text, 40, 40, null, null, null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable)
                  .AddColumn<string>(colIndex++, "FCRateLabel", 50, Column.ColumnTypes.Text, 50, 50, null, null, null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable)
                  .AddColumn<string>(colIndex++, "FCCurLabel", 70, Column.ColumnTypes.Text, 70, 70, null, null, null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable)
                  .AddColumn<decimal>(colIndex++, "FCRate", 80, Column.ColumnTypes.Text, 80, 80, null, null, null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
            }
            // totals is keyed by tax year ID and starts at 0 for every history year. Add throws if
            // the history list holds the same year ID twice.
            Dictionary<int, decimal> totals = new Dictionary<int, decimal>();
            var ppTotals = new Dictionary<int, decimal>();

            taxYearList.ForEach(taxYear =>
            {
                totals.Add(taxYear.TaxYearID, 0);
                ppTotals.Add(taxYear.TaxYearID, 0);
            });

            // allowed to add and delete
            var addDeleteAllowed = false;
            // Add and delete are allowed when roles contains Preparer, Reviewer or Approver.
            if (roles.Contains("Preparer") || roles.Contains("Reviewer") || roles.Contains("Approver"))
            {
                addDeleteAllowed = true;
            }

            // rl collects every row. cellList is replaced before each row, and the lambdas below
            // assign it too, so a row's cells must be complete before its AddRow.
            var rl = new RowList();
            var cellList = new CellList();

            // foreign currency display
            if (showFC)
            {
                var currentRow = 0;
                cellList = new CellList();
                // Row 0 is the title cell, spanning cl.Count columns. The next row holds the
                // Totals label and one heading per year.
                cellList.AddCell<string>(cl.ColumnIndex("Item"), (oci_equity_change_applicable_to_accrual_calculation ? "Current Tax Liability" : "Income Tax Liability") + " - [" + thisCompany.CompanyName + " - " + thisTaxPeriod.Description + "]", StyleName.reportByHeading, cl.Count, null, null, null, true, null, null, null, null, IndicatorAlignment.Left);
                rl.AddRow(currentRow++, null, true, true, true, null, null, null, null, null, cellList, null);

                cellList = new CellList();
                cellList.AddCell<string>(cl.ColumnIndex("Totals"), "Totals", StyleName.columnHeaderService, null, null, null, null, true, null, null, null, null, IndicatorAlignment.Left);
                taxYearList.ForEach(taxYear =>
                {
                    cellList.AddCell(cl.ColumnIndex("Column" + taxYear.TaxYear), StyleName.columnHeaderService, CellType.Text, taxYear.TaxYear);
                });
                rl.AddRow
                (
                    currentRow++,
                    null,
                    true,
                    true,
                    true,
                    null,
                    null,
                    null,
                    null,
                    null,
                    cellList,
                    null
                );

                // erTable holds three prebuilt rate cell lists, for opening (OER), average (AER)
                // and closing (CER). Each has a label, pair text and rounded rate, and all three
                // are added to every group, item and note row in this layout.
                var erIndex = 0;
                List<CellList> erTable = new List<CellList>();
                var erCells = new CellList();
                erCells.AddCell(cl.ColumnIndex("FCRateLabel"), "OER", StyleName.columnHeaderService, null, null, null, null, true, null, null, null, null, IndicatorAlignment.Left, null)
                       .AddCell(cl.ColumnIndex("FCCurLabel"), rate.ERItem.SwapOpening ? AverageSwapText : OpeningSwapText, null, null, null, null, null, true, null, null, null, null, IndicatorAlignment.Left, null)
                       .AddCell(cl.ColumnIndex("FCRate"), Math.Round(rate.ERItem.OpeningRate, dp), StyleName.columnHeaderServiceCurrency, null, null, null, null, true, null, null, null, null, IndicatorAlignment.Left, null);
                erTable.Add(erCells);

                erCells = new CellList();
                erCells.AddCell(cl.ColumnIndex("FCRateLabel"), "AER", StyleName.columnHeaderService, null, null, null, null, true, null, null, null, null, IndicatorAlignment.Left, null)
                       .AddCell(cl.ColumnIndex("FCCurLabel"), rate.ERItem.SwapAverage ? AverageSwapText : OpeningSwapText, null, null, null, null, null, true, null, null, null, null, IndicatorAlignment.Left, null)
                       .AddCell(cl.ColumnIndex("FCRate"), Math.Round(rate.ERItem.AverageRate, dp), StyleName.columnHeaderServiceCurrency, null, null, null, null, true, null, null, null, null, IndicatorAlignment.Left, null);
                erTable.Add(erCells);

                erCells = new CellList();
                erCells.AddCell(cl.ColumnIndex("FCRateLabel"), "CER", StyleName.columnHeaderService, null, null, null, null, true, null, null, null, null, IndicatorAlignment.Left, null)
                       .AddCell(cl.ColumnIndex("FCCurLabel"), rate.ERItem.SwapClosing ? AverageSwapText : OpeningSwapText, null, null, null, null, null, true, null, null, null, null, IndicatorAlignment.Left, null)
                       .AddCell(cl.ColumnIndex("FCRate"), Math.Round(rate.ERItem.ClosingRate, dp), StyleName.columnHeaderServiceCurrency, null, null, null, null, true, null, null, null, null, IndicatorAlignment.Left, null);
                erTable.Add(erCells);

                // Ensures the currency heading row is written once, before the first sub-item
                // group that has items.
                var wroteCurrencies = false;
                calcGroupList.ForEach(group =>
                {
                    // we have removed taxableActivity cg from calcGroupList
                    group.Items = new CalculationItem().FillItems(calcItemList, "SELECT", group.CalculationGroupID, carryForwardYear.TaxYearID);

                    // Budget groups build year entries from the prior data for year - 1 followed
                    // by the current data for the current year. Other groups use FillFromChangesEx
                    // with both data sets, taking lastTaxYear - 1 as the prior year. The two prior
                    // years match when the history's last year is the current year, e.g. 2023
                    // gives 2022 in both cases.
                    if (group.Budget == true)
                    {
                        group.TXYRitems = new Data.TaxYear().FillFromChanges
                        (
                            prevCalcGroupList,
                            prevCalcItemList,
                            l => thisTaxYear.TaxYear - 1,
                            ici,
                            grpList
                        );

                        var thisTXYR = new Data.TaxYear().FillFromChanges
                        (
                            calcGroupList,
                            calcItemList,
                            l => thisTaxYear.TaxYear,
                            ici,
                            grpList
                        );

                        // Concat keeps the prior-year entries ahead of the current-year ones.
                        group.TXYRitems = group.TXYRitems.Concat(thisTXYR).ToList();
                    }
                    else
                    {
                        // ie, it has year columns in calculation item
                        group.TXYRitems = new Data.TaxYear().FillFromChangesEx
                        (
                            prevCalcGroupList,
                            prevCalcItemList,
                            calcGroupList,
                            calcItemList,
                            l =>
                            {
                                return lastTaxYear.TaxYear - 1;
                            },
                            l =>
                            {
                                return thisTaxYear.TaxYear;
                            },
                            ici,
                            grpList
                        );
                    }

                    // tax year loop
                    group.TXYRitems.ForEach(taxYear =>
                    {
                        // The CTL item is found by the group code only, so every year entry of the
                        // group reads the same item.
                        var CTEither = EnumerableFilter.FilterByCode(thisCTLItems, group.Code);

                        // if internal group, or not the last tax year when scalar, render OB = CB
                        if ((group.Internal == true) || (group.Scalable != true && totals.Keys.Count > 0 && taxYear.TaxYearID < totals.Keys.Last()))
                        {
                            // Only entries that passed the test above reach here: every entry of
                            // an internal group, or the entry of a non-scalable group whose year
                            // ID is below the last key in totals. With keys 10, 11 and 12, a
                            // non-scalable group's entry for ID 11 is processed and its entry for
                            // 12 is skipped.
                            if (CTEither != null)
                            {
                                // hack for cbc v1 to carry ob forward into ind note
                                var firstIndNote = thisCTLItems.Where(ctLitem => ctLitem.CalculationItem.Line.Code == "IND_NOTE")
                                    .Where(ctlItem => ctlItem.TaxYearID == taxYear.TaxYearID).FirstOrDefault();

                                // Applies only when the group's item is the first IND_NOTE item
                                // for this year. Its Value is raised by the opening balance before
                                // the total and the entry read it.
                                if (firstIndNote != null && CTEither.CTLItemID == firstIndNote.CTLItemID)
                                {
                                    CTEither.Value += EnumerableFilter.FilterOpeningBalance(thisCTLItems, CBCv1Enabled);
                                }

                                // sum for investment allowance calcs
                                if (totals.ContainsKey(taxYear.TaxYearID))
                                {
                                    // With CBC v1 the year total takes the item's closing balance,
                                    // otherwise its Value. Years outside the history keys are not
                                    // added.
                                    if (CBCv1Enabled)
                                    {
                                        totals[taxYear.TaxYearID] += CTEither.FilterClosingBalance();
                                    }
                                    else
                                    {
                                        totals[taxYear.TaxYearID] += CTEither.Value;
                                    }
                                }

                                taxYear.Value = CTEither.Value;
                            }
                            else
                            {
                                // With no matching item, the entry takes the closing balance under
                                // CBC v1 and the opening balance otherwise, both computed from the
                                // group-code lookup.
                                if (CBCv1Enabled)
                                {
                                    taxYear.Value = EnumerableFilter.FilterClosingBalance(EnumerableFilter.FilterByCode(thisCTLItems, group.Code));
                                }
                                else
                                {
                                    taxYear.Value = EnumerableFilter.FilterOpeningBalance(EnumerableFilter.FilterByCode(thisCTLItems, group.Code));
                                }
                            }
                        }

                        if (group.Internal == true)
                        {
                            taxYear.Value += CTEither.Value;
                        }
                    });

                    // Internal year entries are appended to the group's items so they render as
                    // item rows. items.Sort later sets their final position.
                    var internalItemsSort = group.TXYRitems.Where(i => i.Internal == true).OrderBy(txyr => txyr.Ordinal);
                    group.Items = group.Items.Concat(internalItemsSort).ToList();

                    // A group without items produces no rows at all, not even its heading.
                    if (group.Items.Count > 0)
                    {
                        if (wroteCurrencies == false && group.SubItem == true)
                        {
                            // The currency heading puts the LC code and the FC code in the pair
                            // column, each with its own style.
                            wroteCurrencies = true;

                            cellList = new CellList();
                            cellList.AddCell(cl.ColumnIndex("FCRateLabel"), StyleName.columnHeaderLC);
                            cellList.AddCell(cl.ColumnIndex("FCCurLabel"), StyleName.columnHeaderLC, lc.CurrencyCode);
                            cellList.AddCell(null);
                            cellList.AddCell(cl.ColumnIndex("FCRateLabel"), StyleName.columnHeaderFC);
                            cellList.AddCell(cl.ColumnIndex("FCCurLabel"), StyleName.columnHeaderFC, fc.CurrencyCode);
                            cellList.AddCell(cl.ColumnIndex("FCRate"), StyleName.columnHeaderFC);

                            rl.AddRow
                            (
                                currentRow++,
                                null,
                                true,
                                null,
                                null,
                                null,
                                cellList
                            );
                        }

                        cellList = new CellList();
                        // Group heading cells: the group code, the three rate cells, an empty
                        // Totals cell and one empty cell per year.
                        cellList.AddCell(cl.ColumnIndex("Item"), group.Code, StyleName.groupContentCC);

                        foreach (var cell in erTable)
                        {
                            cellList.AddCell(cell);
                        }

                        cellList.AddCell(cl.ColumnIndex("Totals"));

                        taxYearList.ForEach(taxYear =>
                        {
                            // look for CF/BF/CC columns, no need to roll forward in this instance.
                            cellList.AddCell(cl.ColumnIndex("Column" + taxYear.TaxYear));
                        });
                        // Recorded before the heading row is added, so rowIndex points at the
                        // group's heading row.
                        group.rowIndex = currentRow;

                        rl.AddRow
                        (
                            currentRow++,
                            null,
                            true,
                            null,
                            null,
                            generalCalcOptions.GroupsAvailable,
                            ((group.SubItem == true) && (group.Scalable == true)) ? StyleName.groupContentCC : StyleName.groupContentCC,
                            null
                        );

                        var items = group.Items;
                        // Sorts group.Items in place, since items refers to the same list.
                        items.Sort();
                        items.ForEach(item =>
                        {
                            cellList = new CellList();

                            // fc, then ar lc/fc stuff
                            cellList.AddCell(cl.ColumnIndex("Item"), item.Line.Code, item.Scalable ? StyleName.lineContentScalar : StyleName.lineContent, null, item.IndentLevel, (item.Line.RU == true) ? "RU" : null);
                            foreach (var cell in erTable)
                            {
                                cellList.AddCell(cell);
                            }

                            // Item total across its values. Internal items use Sum instead of
                            // SumBy over GetValue.
                            object value = item.Value.SumBy(tv => tv.GetValue());
                            if (item.Internal == true)
                            {
                                value = item.Value.Sum(l => l.GetValue());
                            }

                            cellList.AddCell(cl.ColumnIndex("Totals"), item.Line.Code, value);
                            // tax year columns
                            taxYearList.ForEach(taxYear =>
                            {
                                // The FC layout matches group, indent level, line code, usage and
                                // tax year. The normal layout matches only group, line code and
                                // year.
                                var CT = EnumerableFilter.FilterByGroupIndentLineAndTaxYear(thisCTLItems, group.Code, item.IndentLevel, item.Line.Code, item.Usage, taxYear.TaxYearID);
                                var cellValue = (CT == null) ? 0 : CT.Value;

                                // double refine income is indent = 0, but value cascades up, zero out
                                if (item.IndentLevel == 0)
                                {
                                    // For a top-level item the cell is the sum of all the item's
                                    // values, which replaces the stored CTL value.
                                    cellValue = item.Value.SumBy(l => l.Value);
                                }
                                if (CT != null && CT.IndentType == "INTERNAL")
                                {
                                    // Items whose CTL indent type is INTERNAL show their closing
                                    // balance instead.
                                    cellValue = CT.FilterClosingBalance();
                                }

                                // taxable activity item override, select ct item
                                if ((item.Internal == true) && (item.IndentLevel == 0) && taxYear.Value == taxYear.GetValue())
                                {
                                    // Internal top-level items whose entry Value equals GetValue()
                                    // show the item's value minus the prior year's FillFromChanges
                                    // total. For example, 500 minus a prior total of 300 gives
                                    // 200.
                                    cellValue = CT.Value - new Data.TaxYear().FillFromChanges
                                                (
                                                    prevCalcGroupList,
                                                    prevCalcItemList,
                                                    l => thisTaxYear.TaxYear - 1,
                                                    ici,
                                                    grpList
                                                 ).SumBy(internalItem => internalItem.Value);

                                }
                                // The lookup is repeated. When nothing matches, the cell falls
                                // back to the history entry's Value, or 0 when both its Value and
                                // GetValue() are 0.
                                CT = EnumerableFilter.FilterByGroupIndentLineAndTaxYear(thisCTLItems, group.Code, item.IndentLevel, item.Line.Code, item.Usage, taxYear.TaxYearID);
                                if (CT == null)
                                {
                                    cellValue = taxYear.Value;
                                    if (taxYear.Value == 0 && taxYear.GetValue() == 0)
                                    {
                                        cellValue = 0;
                                    }
                                }
                                // Only items with usage scalar add their cell to the year total.
                                // This adds to the amounts already put there by the group loop.
                                if (totals.ContainsKey(taxYear.TaxYearID) && item.Usage == "scalar")
                                {
                                    totals[taxYear.TaxYearID] += Convert.ToDecimal(cellValue);
                                }

                                // The cell lands in the column named for the history year, found
                                // through cl.ColumnIndex.
                                cellList.AddCell(cl.ColumnIndex("Column" + taxYear.TaxYear), cellValue);
                            });

                            rl.AddRow
                            (
                                currentRow++,
                                null,
                                true,
                                false,
                                false,
                                false,
                                0,
                                null,
                                5,
                                false,
                                cellList
                            );
                        });

                        // add the note row
                        if (selectItems(calcItemList, group, carryForwardYear.TaxYearID).Count > 0)
                        {
                            // The note row appears only when selectItems returns items for the
                            // carry-forward year. NoteOption sets its indent, and its year values
                            // match on NoteOption.Get() and NoteUsage, with 0 when nothing is
                            // found.
                            cellList = new CellList();

                            // fc, then ar lc/fc stuff

                            cellList.AddCell(cl.ColumnIndex("Item"), group.NoteLine.Code, StyleName.lineNoteWide, null, group.NoteOption, (group.NoteLine.RU == true) ? "RU" : null);
                            foreach (var cell in erTable)
                            {
                                cellList.AddCell(cell);
                            }

                            cellList.AddCell(cl.ColumnIndex("Totals"), group.NoteLine.Code);

                            // tax year columns
                            taxYearList.ForEach(taxYear =>
                            {
                                var CT = EnumerableFilter.FilterByGroupIndentLineAndTaxYear(thisCTLItems, group.Code, group.NoteOption.Get(), group.NoteLine.Code, group.NoteUsage, taxYear.TaxYearID);

                                cellList.AddCell(cl.ColumnIndex("Column" + taxYear.TaxYear), (CT == null) ? 0 : CT.Value);
                            });

                            rl.AddRow
                            (
                                currentRow++,
                                null,
                                true,
                                false,
                                false,
                                false,
                                0,
                                null,
                                group.NoteOption,
                                false,
                                cellList
                            );
                        }

                        // Clearing the year entries leaves nothing from this pass on the group
                        // object once its rows are built.
                        group.TXYRitems = null; // re-concat.....
                    }
                });

                // Empty separator row between the last group and the Total row.
                rl.AddRow(currentRow++, null, true, null, null, null, null, null, null, null, null, null);

                // the total row
                cellList = new CellList();
                cellList.AddCell(cl.ColumnIndex("Item"), "Total", StyleName.groupContentCCJournalCalculation, null, null, CellType.Text, null, true, null, null, null, null, IndicatorAlignment.Left, null);

                // Sums the year totals over every history year. Totals of 100 and 250 give 350,
                // which goes into the Totals column as a formula cell tagged CrossTotal.
                decimal grandTotal = 0;
                taxYearList.ForEach(taxYear =>
                {
                    grandTotal += totals[taxYear.TaxYearID];
                    // The year cells of the Total row are added empty; only the Totals column
                    // carries a value.
                    cellList.AddCell(cl.ColumnIndex("Column" + taxYear.TaxYear));
                });

                cellList.AddCell(cl.ColumnIndex("Totals"), grandTotal, StyleName.groupContentCCCrossTotal, null, null, CellType.Formula, null, true, null, null, null, null, IndicatorAlignment.Left, "CrossTotal");

                // The Total row is tagged CTL_TOTAL, the same tag the normal layout uses.
                rl.AddRow
                (
                    currentRow++,
                    null,
                    true,
                    null,
                    true,
                    null,
                    "CTL_TOTAL",
                    null,
                    null,
                    null,
                    cellList,
                    null
                );
            }
            else
            {
                // Normal
                var currentRow = 0;
                cellList = new CellList();
                // Same title row as the FC layout, spanning every column.
                cellList.AddCell<string>(cl.ColumnIndex("Item"), (oci_equity_change_applicable_to_accrual_calculation ? "Current Tax Liability" : "Income Tax Liability") + " - [" + thisCompany.CompanyName + " - " + thisTaxPeriod.Description + "]", StyleName.reportByHeading, cl.Count, null, null, null, true, null, null, null, null, IndicatorAlignment.Left);

                rl.AddRow(currentRow++, null, true, true, true, null, null, null, null, null, cellList, null);

                cellList = new CellList();
                // In this layout the Totals heading is a Header cell, with -102 passed in its
                // position.
                cellList.AddCell<string>(cl.ColumnIndex("Totals"), "Totals", StyleName.columnHeaderService, null, null, CellType.Header, -102, true, null, null, null, null, IndicatorAlignment.Left);
                taxYearList.ForEach(taxYear =>
                {
                    cellList.AddCell(cl.ColumnIndex("Column" + taxYear.TaxYear), StyleName.columnHeaderService, CellType.Text, taxYear.TaxYear);
                });
                rl.AddRow
                (
                    currentRow++,
                    null,
                    true,
                    true,
                    true,
                    null,
                    null,
                    null,
                    null,
                    null,
                    cellList,
                    null
                );

                bool wroteCurrencies = false;
                calcGroupList.ForEach(group =>
                {
                    // From here, each group's items and year entries are filled exactly as in the
                    // FC layout, including the budget and non-budget split and the prior-year
                    // bases.
                    group.Items = new CalculationItem().FillItems(calcItemList, "SELECT", group.CalculationGroupID, carryForwardYear.TaxYearID);

                    if (group.Budget == true)
                    {
                        group.TXYRitems = new Data.TaxYear().FillFromChanges
                        (
                            prevCalcGroupList,
                            prevCalcItemList,
                            l => thisTaxYear.TaxYear - 1,
                            ici,
                            grpList
                        );

                        var thisTXYR = new Data.TaxYear().FillFromChanges
                        (
                            calcGroupList,
                            calcItemList,
                            l => thisTaxYear.TaxYear,
                            ici,
                            grpList
                        );

                        group.TXYRitems = group.TXYRitems.Concat(thisTXYR).ToList();
                    }
                    else
                    {
                        // ie, it has year columns in calculation item
                        group.TXYRitems = new Data.TaxYear().FillFromChangesEx
                        (
                            prevCalcGroupList,
                            prevCalcItemList,
                            calcGroupList,
                            calcItemList,
                            l =>
                            {
                                return lastTaxYear.TaxYear - 1;
                            },
                            l =>
                            {
                                return thisTaxYear.TaxYear;
                            },
                            ici,
                            grpList
                        );
                    }

                    // tax year loop
                    group.TXYRitems.ForEach(taxYear =>
                    {
                        var CTEither = EnumerableFilter.FilterByCode(thisCTLItems, group.Code);

                        // Same test and balance handling as in the FC layout. This loop is the
                        // only place the normal layout adds to totals.
                        if ((group.Internal == true) || (group.Scalable != true && totals.Keys.Count > 0 && taxYear.TaxYearID < totals.Keys.Last()))
                        {
                            if (CTEither != null)
                            {
                                // hack for cbc v1 to carry ob forward into ind note
                                var firstIndNote = thisCTLItems.Where(ctLitem => ctLitem.CalculationItem.Line.Code == "IND_NOTE")
                                    .Where(ctlItem => ctlItem.TaxYearID == taxYear.TaxYearID).FirstOrDefault();

                                if (firstIndNote != null && CTEither.CTLItemID == firstIndNote.CTLItemID)
                                {
                                    CTEither.Value += EnumerableFilter.FilterOpeningBalance(thisCTLItems, CBCv1Enabled);
                                }

                                // sum for investment allowance calcs
                                if (totals.ContainsKey(taxYear.TaxYearID))
                                {
                                    if (CBCv1Enabled)
                                    {
                                        totals[taxYear.TaxYearID] += CTEither.FilterClosingBalance();
                                    }
                                    else
                                    {
                                        totals[taxYear.TaxYearID] += CTEither.Value;
                                    }
                                }

                                taxYear.Value = CTEither.Value;
                            }
                            else
                            {
                                if (CBCv1Enabled)
                                {
                                    taxYear.Value = EnumerableFilter.FilterClosingBalance(EnumerableFilter.FilterByCode(thisCTLItems, group.Code));
                                }
                                else
                                {
                                    taxYear.Value = EnumerableFilter.FilterOpeningBalance(EnumerableFilter.FilterByCode(thisCTLItems, group.Code));
                                }
                            }
                        }

                        if (group.Internal == true)
                        {
                            taxYear.Value += CTEither.Value;
                        }
                    });

                    // Internal entries are appended to the items, as in the FC layout.
                    var internalItemsSort = group.TXYRitems.Where(i => i.Internal == true).OrderBy(txyr => txyr.Ordinal);
                    group.Items = group.Items.Concat(internalItemsSort).ToList();

                    if (group.Items.Count > 0)
                    {
                        if (wroteCurrencies == false && group.SubItem == true)
                        {
                            // The normal currency heading puts the LC code under Totals and
                            // repeats the year numbers, and the row is flagged CurrencyMessage.LC.
                            wroteCurrencies = true;

                            cellList = new CellList();
                            cellList.AddCell(cl.ColumnIndex("Item"), StyleName.columnHeaderLC);
                            cellList.AddCell(cl.ColumnIndex("Totals"), StyleName.columnHeaderLC, lc.CurrencyCode);

                            taxYearList.ForEach(taxYear =>
                            {
                                cellList.AddCell(cl.ColumnIndex("Column" + taxYear.TaxYear), StyleName.columnHeaderLC, CellType.Text, taxYear.TaxYear);
                            });
                            rl.AddRow
                            (
                                currentRow++,
                                null,
                                true,
                                true,
                                true,
                                null,
                                cellList,
                                CurrencyMessage.LC
                            );
                        }

                        cellList = new CellList();
                        // Group heading with a centred indicator and -101 passed in its position,
                        // followed by empty Totals and year cells.
                        cellList.AddCell(cl.ColumnIndex("Item"), group.Code, StyleName.groupContentCC,null,null,null,CellType.Text,-101,true,null,null,null,null,IndicatorAlignment.Center);
                        cellList.AddCell(cl.ColumnIndex("Totals"));

                        // tax year columns
                        taxYearList.ForEach(taxYear =>
                        {
                            cellList.AddCell(cl.ColumnIndex("Column" + taxYear.TaxYear));
                        });

                        group.rowIndex = currentRow;

                        // Sub-item groups pass CurrencyMessage.LC. Internal groups carry a fixed
                        // note saying the row summarises the income entered in the Income Tax
                        // Workbook.
                        rl.AddRow
                        (
                            currentRow++,
                            null,
                            true,
                            null,
                            null,
                            generalCalcOptions.GroupsAvailable,
                            ((group.SubItem == true) && (group.Scalable == true)) ? StyleName.groupContentCC : StyleName.groupContentCC,
                            null,
                            group.SubItem == true ? (int)CurrencyMessage.LC : (int?)null,
                            group.Internal ? "**This is a summary of all income in this group entered in the Income Tax Workbook." : null,
                            cellList
                        );


                        var items = group.Items;
                        items.Sort();
                        items.ForEach(item =>
                        {
                            cellList = new CellList();

                            // Scalar lines use the lineContentScalarCC style here, not
                            // lineContentScalar.
                            cellList.AddCell(cl.ColumnIndex("Item"), item.Line.Code, item.Scalable ? StyleName.lineContentScalarCC : StyleName.lineContent, null, item.IndentLevel, (item.Line.RU == true) ? "RU" : null);

                            cellList.AddCell(cl.ColumnIndex("Totals"));

                            taxYearList.ForEach(taxYear =>
                            {
                                // Matches only group code, line code and year, so items differing
                                // just in indent or usage resolve to the same CTL item.
                                var CT = EnumerableFilter.FilterByGroupCodeAndTaxYear(thisCTLItems, group.Code, item.Line.Code, taxYear.TaxYearID);
                                var cellValue = (CT == null) ? 0 : CT.Value;

                                // double refine income is indent = 0, but value cascades up, zero out
                                if (item.IndentLevel == 0)
                                {
                                    cellValue = item.Value.SumBy(l => l.Value);
                                }
                                if (CT != null && CT.IndentType == "INTERNAL")
                                {
                                    cellValue = CT.FilterClosingBalance();
                                }

                                if (item.Internal == true && item.IndentLevel == 0)
                                {
                                    cellValue = CT.Value - new Data.TaxYear().FillFromChanges
                                                (
                                                    prevCalcGroupList,
                                                    prevCalcItemList,
                                                    l => thisTaxYear.TaxYear - 1,
                                                    ici,
                                                    grpList
                                                ).SumBy(internalItem => internalItem.Value);
                                }

                                // taxable activity item override, select ct item
                                if ((item.Internal == true) && (item.IndentLevel == 0))
                                {
                                    // For internal top-level items the cell ends as CT.Value minus
                                    // the prior year's FillFromChanges total, e.g. 500 minus 300
                                    // gives 200.
                                    cellValue = CT.Value - new Data.TaxYear().FillFromChanges
                                                (
                                                    prevCalcGroupList,
                                                    prevCalcItemList,
                                                    l => thisTaxYear.TaxYear - 1,
                                                    ici,
                                                    grpList
                                                ).SumBy(internalItem => internalItem.Value);
                                    if ((taxYear.Value != item.Value.SumBy(tv => tv.GetValue()) && selectItems(calcItemList, group, taxYear.TaxYearID).Count() != 0))
                                    {
                                            // in the internal tax journal it doesnt end up adding
                                        internalItemsSort.ToList().Where
                                            (
                                                sortedItem => sortedItem.Line.Code != "INTERNAL"
                                            )
                                        .SumBy
                                            (
                                                colExtra => colExtra.IncomeItem().Value.Where
                                                (
                                                    tv => tv.TaxYearID == taxYear.TaxYearID
                                                )
                                                .SumBy(itemValue => itemValue.FilterClosingBalance())
                                            );
                                    }
                                    else
                                    {
                                        cellValue = CT.Value - new Data.TaxYear().FillFromChanges
                                        (
                                            prevCalcGroupList,
                                            prevCalcItemList,
                                            l => thisTaxYear.TaxYear - 1,
                                            ici,
                                            grpList
                                        ).SumBy(internalItem => internalItem.Value);
                                    }
                                }

                                // No cell value is added to totals here, unlike the FC layout, so
                                // the normal Total row reflects only the group-level sums.
                                cellList.AddCell(cl.ColumnIndex("Column" + taxYear.TaxYear), cellValue);
                            });

                            // Item rows for line AL carry an information message when the CTL
                            // header's EquityLoss flag is false.
                            rl.AddRow
                            (
                                currentRow++,
                                null,
                                true,
                                true,
                                true,
                                false,
                                0,
                                null,
                                5,
                                item.Line.Code == "AL" && thisCTL.EquityLoss == false ? ("For information only - equity loss not selected in prior years") : null,
                                false,
                                cellList
                            );
                        });

                        // add the note row
                        if (selectItems(calcItemList, group, carryForwardYear.TaxYearID).Count > 0)
                        {
                            cellList = new CellList();

                            // Note row built the same way as in the FC layout, without the rate
                            // cells.
                            cellList.AddCell(cl.ColumnIndex("Item"), group.NoteLine.Code, StyleName.lineNoteWide, null, group.NoteOption, (group.NoteLine.RU == true) ? "RU" : null);

                            cellList.AddCell(cl.ColumnIndex("Totals"), group.NoteLine.Code);

                            // tax year columns
                            taxYearList.ForEach(taxYear =>
                            {
                                var CT = EnumerableFilter.FilterByGroupIndentLineAndTaxYear(thisCTLItems, group.Code, group.NoteOption.Get(), group.NoteLine.Code, group.NoteUsage, taxYear.TaxYearID);

                                cellList.AddCell(cl.ColumnIndex("Column" + taxYear.TaxYear), (CT == null) ? 0 : CT.Value);
                            });

                            rl.AddRow
                            (
                                currentRow++,
                                null,
                                true,
                                false,
                                false,
                                false,
                                0,
                                null,
                                group.NoteOption,
                                false,
                                cellList
                            );
                        }

                        // Year entries are cleared after the group is rendered, as in the FC
                        // layout.
                        group.TXYRitems = null; // re-concat.....
                    }
                });

                rl.AddRow(currentRow++, null, true, null, null, null, null, null, null, null, null, null);

                // the total row
                cellList = new CellList();
                cellList.AddCell(cl.ColumnIndex("Item"), "Total", StyleName.groupContentCCJournalCalculation, null, null, CellType.Text, null, true, null, null, null, null, IndicatorAlignment.Left, null);

                decimal grandTotal = 0;
                taxYearList.ForEach(taxYear =>
                {
                    grandTotal += totals[taxYear.TaxYearID];
                    cellList.AddCell(cl.ColumnIndex("Column" + taxYear.TaxYear));
                });

                // The grand total is written the same way as in the FC layout, but with the tag
                // GrandCrossTotal.
                cellList.AddCell(cl.ColumnIndex("Totals"), grandTotal, StyleName.groupContentCCCrossTotal, null, null, CellType.Formula, null, true, null, null, null, null, IndicatorAlignment.Left, "GrandCrossTotal");

                rl.AddRow
                (
                    currentRow++,
                    null,
                    true,
                    null,
                    true,
                    null,
                    "CTL_TOTAL",
                    null,
                    null,
                    null,
                    cellList,
                    null
                );
            }

            // we need to sort the columns, now that we are done adding them
            cl.Sort();
            // Rows are numbered from currentRow in insertion order and are sorted once all have
            // been added, as the columns are.
            rl.Sort();

            // Freezes the Item column and the two rows above the data (title and year headings),
            // and prints in landscape.
            var printData = new PrintData
            {
                HeadingColumns = 1, // sticky col
                HeadingRows = 2, // sticky row
                Landscape = true
            };

            // styles
            var styles = await GlobalLogic.GetGlobalStyleList(db);
            // pull it all together
            var xml = new XmlList("d")
            {
                calcType,
                lockData,
                generalCalcOptions,
                currentCalculation,
                nextCalculation,
                taxPeriod,
                taxYearData,
                company,
                journal,
                gl,
                ctl,
                carryForwardYear,
                ddtivalue,
                disbsivalue,
                glrivalue,
                lcint,
                fcint,
                wbiint,
                wcl,
                wml
            };

            // The grid combines the print settings, the global styles and the sorted columns and
            // rows.
            var g = new RenveFen.Data.Grid.Grid
            {
                PrintData = printData,
                Styles = styles,
                Columns = cl,
                Rows = rl
            };

            // The XML list carries the context objects and the grid carries the layout; callers
            // get both in one result.
            return new GridResult(xml, g);
        }

    }  // public CTL Logic partial class   
}   // namespace 
