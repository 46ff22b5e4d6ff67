/*
 * Builds the income tax liability opening-balance view for one tax period and returns it as an XML
 * data list plus a spreadsheet grid. It loads the calc header, company, period, opening-balance
 * header and items, currencies and related headers, then sets static fields of this partial class
 * that the helpers passed to ForEach and DoTimes work with, such as the column and row lists, the
 * current cell list, currentRow, totals and grandTotal. Those fields are reset here before each
 * helper runs. Rows are built in a fixed order: title, column headings, calculation group rows, a
 * blank row, then the grand total.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Utilities;
using RenveFen.Tracer;

using static RenveFen.Data.Grid.Column;
using static RenveFen.Data.Helpers.CreateHelper;

using static RenveFen.Utilities.F;

namespace RenveFen.Logic
{
    public static partial class ITLLogic
    {
        /// <summary>
        /// The selector results are dereferenced here without null checks, so each lookup must
        /// return an object even when no matching record exists.
        /// </summary>
        internal static GridResult CreateITLOBXML(IRenveFenDbContext db, int taxPeriodID, LockInfo lockInfo, string[] roles)
        { using (var ife = new InternalFunctionEntrance("CreateITLOBXML(IRenveFenDbContext, Int32, LockInfo, String[])", Tracer.Calculation.Tracer, new Tuple<string, string>("traceLevel", "2"), db, taxPeriodID, lockInfo, roles)) {
			
			DatabaseSelector.SelectCalculationTypeByCode(db, "ITL");
			var calcHeader = DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);
			thisCompany = DatabaseSelector.SelectCompany(db, calcHeader.CompanyID);
			thisTaxPeriod = DatabaseSelector.SelectTaxPeriod(db, taxPeriodID);
			var thisTaxYear = DatabaseSelector.SelectTaxYear(db, thisTaxPeriod.TaxYearID);

			var firstCalcHeader = DatabaseSelector.SelectCalcHeaderFirstByCompany(db, calcHeader.CompanyID);

			var itlHeader = DatabaseSelector.SelectITLHeaderByTaxPeriod(db, taxPeriodID);

			// New tax-year columns may be added only in the company's first calculated period and
			// only while the ITL header has no creating user. For example, the first period with
			// CreatedByUserID 0 gives true, and any later period gives false.
			bool addColumnAllowed = taxPeriodID == firstCalcHeader.TaxPeriodID && itlHeader.CreatedByUserID == 0;

			obITL = DatabaseSelector.SelectITLOBHeaderByCompany(db, calcHeader.CompanyID);
			obITLItems = DatabaseSelector.SelectITLOBItems(db, obITL.ITLOBHeaderID);

			var calculationTemplate = DatabaseSelector.SelectCalculationTemplateByCompanyAndName(db, calcHeader.CompanyID, "Income Tax Liability");
			var calculationGroups = DatabaseSelector.SelectCalculationGroupsByTemplate(db, calculationTemplate.CalculationTemplateID);
			calcItemList = FetchHelper.SelectCalculationItemsITLOBByITLOBHeader(db, obITL.ITLOBHeaderID);

			var journalHeader = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, calcHeader.CalcHeaderID);

			var ddtHeader = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, calcHeader.CompanyID, taxPeriodID);
			var disbsHeader = DatabaseSelector.SelectDISBSHeaderByCompanyTaxPeriod(db, calcHeader.CompanyID, taxPeriodID);

			var glrHeader = DatabaseSelector.SelectGLRHeaderByCompanyTaxPeriod(db, thisCompany.CompanyID, thisTaxPeriod.TaxPeriodID);

			var groups = FetchHelper.SelectGroupsByCompany(db, thisCompany.CompanyID);

			var calculationStates = DatabaseSelector.SelectAllCalculationStates(db);

			var calculationState = calculationStates.FilterItem(calcHeader.CalculationStateID);


			taxYearList = FetchHelper.SelectTaxYearsForITLOBHistoryByITLOBHeader(db, obITL.ITLOBHeaderID);

			var nextTaxPeriod = FetchHelper.SelectTaxPeriodNextByTaxPeriod(db, thisTaxPeriod);
			// The next period's calc header and state feed the NextCalculation element and the
			// rolled-back flag.
			var nextCalcHeader = DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, nextTaxPeriod.TaxPeriodID);
			var nextCalculationState = calculationStates.FilterItem(nextCalcHeader.CalculationStateID);

			// The opening balance shown is the group ITL_A amount for the last tax year in the
			// history. lastTaxYear is taken with LastOrDefault, so an empty history leaves it null
			// and the lookup uses tax year 0.
			lastTaxYear = taxYearList.LastOrDefault();
			var groupA = calculationGroups.FilterByCode("ITL_A");
			// The Value and FCValue of this item become the local and foreign opening balances of
			// the ITL element.
			var lastA = obITLItems.FilterByGroupAndTaxYear(groupA.CalculationGroupID, lastTaxYear?.TaxYearID ?? 0);

			var orginalLC = FetchHelper.SelectLC(db, calcHeader.CompanyID, thisTaxPeriod.EndDate);
			lc = DatabaseSelector.SelectCurrency(db, orginalLC.CurrencyID);
			var orginalFC = FetchHelper.SelectFC(db, calcHeader.CompanyID, thisTaxPeriod.EndDate);
			var fc = DatabaseSelector.SelectCurrency(db, orginalFC.CurrencyID);

			var exchangeRate = GlobalLogic.FetchExchangeRate(db, thisTaxPeriod.TaxPeriodID, orginalLC.CurrencyID, orginalFC.CurrencyID);

			// With local currency ZAR and functional currency USD, erRender is "ZAR / USD" and
			// erCurrentRender is "USD / ZAR". SwapRate reverses both strings.
			var erRender = string.Format("{0} / {1}", lc.CurrencyCode, fc.CurrencyCode);
			var erCurrentRender = string.Format("{0} / {1}", fc.CurrencyCode, lc.CurrencyCode);
			if (exchangeRate.SwapRate) {
				erRender = string.Format("{0} / {1}", fc.CurrencyCode, lc.CurrencyCode);
				erCurrentRender = string.Format("{0} / {1}", lc.CurrencyCode, fc.CurrencyCode);
			}

			fcValidDate = ManagerLogic.GetFCValidDate(db);

			// A period that starts exactly on the valid date already counts as using the new
			// functional currency rules.
			var isNewFCValid = thisTaxPeriod.StartDate >= fcValidDate;

			var wbTPGroup = WorkbookHelper.GetOrAddWorkbookByCompanyCalculationTypeAndID(db, thisCompany.CompanyID, "TP", thisTaxPeriod.TaxPeriodID);

			var cbcAvailable = ManagerLogic.IsCBCValid(db, calcHeader.DateCreated) && thisCompany.UseCBC;
			var groupCBC = DatabaseSelector.SelectGroupForCBC(db);

			var useRoyalty = FetchHelper.SelectIncomeCategoriesByCalculation(db, calcHeader.CalcHeaderID).Any(cic => cic.IsRefined != null);
			var royaltyAvailable = ManagerLogic.IsRoyaltyValid(db, calcHeader.DateCreated) && thisCompany.UseRoyalty;

			// Royalty data is flagged available only when the feature is enabled for the company
			// and at least one income category of this calculation has IsRefined set.
			var royaltyOk = royaltyAvailable && useRoyalty;

			var trialBalance = DatabaseSelector.SelectLatestTrialBalanceByCalculationTypeAndID(db, "TP", taxPeriodID);

			editable = false;
			// A locked next period marks this calculation as rolled back in the options.
			nextCalcLocked = nextCalculationState.StateName == "Locked";

			// The lock user is read from li whether or not the lock was obtained, so the grid can
			// name who holds it.
			var (isLocked, li) = AccessLogic.TryGetLock(db, lockInfo);
			var lockUser = DatabaseSelector.SelectUser(db, li.CreatedByUserID);
			if (isLocked) {
				// Editing needs both the lock and a positive IsCalculationEditable check. Without
				// the lock, editable stays false.
				editable = IsCalculationEditable(db, taxPeriodID, roles);
			}

			captureOnly = false;
			// Capture-only applies only when this is the caller's sole role. Holding it alongside
			// any other role leaves captureOnly false.
			if ((roles.Length == 1) && roles.Contains("Preparer (Capture Only)")) captureOnly = true;

			var numberFormatString = GlobalLogic.CreatePercentageFormat(db);
			var calcType = new CalcType { Value = "ITL", NumberFormat = GlobalLogic.CreateNumberFormat(db), PercentageFormat = numberFormatString, ExchangeRateFormat = GlobalLogic.CreateExchangeRateFormat(db) };
			// LockInfo is empty when this caller holds the lock. Otherwise it carries the
			// description of the other holder's lock.
			var lck = new RenveFen.Data.Lock { UserName = string.Format("{0} {1}", lockUser.FirstName, lockUser.LastName), LockInfo = isLocked ? string.Empty : LockLogic.GetLockInfo(db, li), LockExpiry = LockLogic.GetLockExpiry(li) }.CopyFrom(li);

			string titleName = "ITL O/B";

			// Until the opening balance is accepted, the title shows it is still being captured.
			if (!obITL.IsAccepted) titleName = "ITL - Capture O/B";

			var calcOptions = new GeneralCalcOptions { Editable = editable, Title = string.Format("{0} - [{1} - {2}]", titleName, thisCompany.CompanyName, thisTaxPeriod.Description), State = calculationState.StateName, RolledBack = nextCalcLocked, NewFCValid = isNewFCValid, AllowFC = false, AllowReviewComments = false, GLRAvailable = glrHeader.GLRHeaderID != 0, CBCAvailable = cbcAvailable, TBAvailable = trialBalance.CreatedByUserID != 0, AllowRoyalty = royaltyAvailable, RoyaltyAvailable = royaltyOk, GroupsAvailable = groups.Count > 0, GroupCBCAvailable = groupCBC.GroupID != 0, IncludeReviewStage = thisCompany.IncludeReviewStage };

			var current = new CurrentCalculation().CopyFrom(calcHeader);
			var next = new NextCalculation { StateName = nextCalculationState.StateName }.CopyFrom(nextCalcHeader);
			var tp = new RenveFen.Data.TaxPeriod().CopyFrom(thisTaxPeriod);
			var ty = new RenveFen.Data.TaxYear().CopyFrom(thisTaxYear);
			var c = new RenveFen.Data.Company().CopyFrom(thisCompany);
			var j = new Journal().CopyFrom(journalHeader);

			gl = new XmlList("gl");
			groups.ForEach(x => AddGroup(x));

			var closingBalance = obITLItems.FilterClosingBalance();
			var fcClosingBalance = obITLItems.FilterFCClosingBalance();

			var it = new ITL { OpeningBalance = lastA.Value, ClosingBalance = closingBalance, FCOpeningBalance = lastA.FCValue, FCClosingBalance = fcClosingBalance }.CopyFrom(itlHeader, obITL);
			// opening balance tax year
			var taxYear = new RenveFen.Framework.Model.Entities.TaxYear();
			// With no accepted tax year, oty is copied from an empty TaxYear entity.
			if(obITL.LastAcceptedTaxYearID != null)
				taxYear = taxYearList.FilterItem(obITL.LastAcceptedTaxYearID.Value);
			var oty = new RenveFen.Data.TaxYear().CopyFrom(taxYear);
			var dd = new DDT().CopyFrom(ddtHeader);
			var dis = new DISBS().CopyFrom(disbsHeader);
			var glr = new GLR().CopyFrom(glrHeader);
			var ilc = new LocalCurrency().CopyFrom(lc);
			var fnc = new FunctionalCurrency().CopyFrom(fc);

			var wb = new RenveFen.Data.Workbook { ID = wbTPGroup.WorkbookID };

			var wrkList = new XmlList("wcl");
			var totalsList = new XmlList("wml");

			cl = new ColumnList();
			addColumn = addColumnAllowed;
			deleteColumn = true; 

			// Deleting a column needs more than one tax year, addColumnAllowed, and the Approver
			// or Reviewer role. For example, three years in the first period with Reviewer gives
			// true, and the same case with only Preparer gives false.
			if (taxYearList.Count <= 1)		// we have now one year
				deleteColumn = false;
			else {
				if ((!addColumnAllowed) || (!(roles.Contains("Approver") || roles.Contains("Reviewer"))))
					deleteColumn = false;
			}

			colIndex = 0;
			// Item takes index 0 and Totals index 1, which leaves colIndex at 2 for the tax-year
			// columns added next.
			cl.AddColumn<string>(colIndex++, "Item", 200, default(ColumnTypes), 50, 10, null, null, null, null, true, true)
				.AddColumn<decimal>(colIndex++, "Totals", 70);

			DoTimes(0, taxYearList.Count, AddTaxYearColumn);

			// Without any of these four roles, editable is cleared even if the lock was obtained.
			if (!(roles.Contains("Preparer") ||
				  roles.Contains("Preparer (Capture Only)") ||
				  roles.Contains("Reviewer") ||
				  roles.Contains("Approver"))) editable = false;

			// The dictionaries are recreated so that figures from an earlier call on this static
			// class do not reach AddTaxYearTotals.
			totals = new System.Collections.Generic.Dictionary<int, decimal>();
			ppTotals = new System.Collections.Generic.Dictionary<int, decimal>();

			taxYearList.ForEach(x => AddTaxYearTotals(x));

			addDeleteAllowed = false;
			if (roles.Contains("Preparer") ||
				roles.Contains("Reviewer") ||
				roles.Contains("Approver")) {
					addDeleteAllowed = true;
			}
			// Adding or deleting rows needs one of these roles and the first-period condition. A
			// capture-only preparer never qualifies.
			if (!addColumnAllowed) addDeleteAllowed = false;

			rl = new RowList();

			cellList = new CellList();
			currentRow = 0;

			var itlOBHeading = "Income Tax Liability - Opening Balance";

			// The title spans cl.Count columns, so it must come after the tax-year columns are
			// added.
			cellList.AddCell<string>(cl.ColumnIndex("Item"), string.Format("{0} - [{1} - {2}]", itlOBHeading, thisCompany.CompanyName, thisTaxPeriod.Description), styleId: StyleName.HDR_TITLE_UNPROT, colSpan: cl.Count);
			rl.AddRow(currentRow++, displayHeading: true, visible: true, cellList: cellList);

			cellList = new CellList();
			// The tax-year heading cells go into this same cell list, so the Totals label and year
			// headings form one row.
			cellList.AddCell<string>(cl.ColumnIndex("Totals"), "Totals", styleId: StyleName.HDR_DATA_CAP_END, cellType: CellType.VeriType, cellTypeStyleFormula: -102L);

			taxYearList.ForEach(x => AddTaxYearHeadingCell(x));

			rl.AddRow(currentRow++, displayHeading: true, visible: true, cellList: cellList);

			// wroteCurrencies starts false for each call before the group rows are built.
			wroteCurrencies = false;

			calculationGroups.ForEach(x => AddCalculationGroupRows(x));

			// An empty row separates the group rows from the overall total.
			rl.AddRow(currentRow++);

			// overall total
			cellList = new CellList();
			cellList.AddCell(cl.ColumnIndex("Item"), "Total", cellType: CellType.String, styleId: StyleName.HDR_HEADING_BOTTOM);

			// grandTotal starts at zero, so an empty tax-year list leaves 0 in the Totals cell.
			grandTotal = 0;

			if (taxYearList.Count > 0) {
				taxYearList.ForEach(x => AddTaxYearGrandTotal(x));
			}

			cellList.AddCell(cl.ColumnIndex("Totals"), grandTotal, styleId: StyleName.TOT__MONEY_CAPPED_WHITE, cellType: CellType.Double);

			rl.AddRow(currentRow++, visible: true, cellList: cellList);

			// Columns and rows are sorted by their indices before they are handed to the grid.
			cl.Sort();
			rl.Sort();

			// One heading column and two heading rows match the Item column and the title and
			// heading rows built above.
			var printData = new PrintData { HeadingColumns = 1, HeadingRows = 2, Landscape = true };
			var styleList = GlobalLogic.GlobalStyleList;

			// The workbook lists wcl and wml are added empty.
			var result = new XmlList("d") { calcType, lck, calcOptions, current, next, tp, ty, c, j, gl, it, oty, dd, dis, glr, ilc, fnc, wb, wrkList, totalsList };
			var grid = new RenveFen.Data.Grid.Grid { PrintData = printData, Styles = styleList, Columns = cl, Rows = rl };

			return new GridResult(result, grid);
		} }
    }
}
