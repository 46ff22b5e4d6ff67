/*
 * Builds the read-only tax-return journal viewer, which compares the tax-return journal totals for
 * a tax year with those of the closest approved accrual calculation. It loads settings, the tax
 * year, the company, the currencies and exchange rates, and both sets of journal items. Optional
 * OCI equity items are added before the two item sets are merged by journal grouping. The column
 * layout is built first, because every cell is placed by looking up its column name. Each grouping
 * that has a non-zero total then becomes a debit row, a credit row and a label row. The result
 * pairs a list of descriptor records with the finished grid, or is a pair of nulls when there is
 * no approved accrual calculation.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using RenveFen.Logic.Services;
using Company = RenveFen.Framework.Model.Entities.Company;
using Currency = RenveFen.Framework.Model.Entities.Currency;
using Group = RenveFen.Framework.Model.Entities.Group;
using Lock = RenveFen.Framework.Model.Entities.Lock;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;
using User = RenveFen.Framework.Model.Entities.User;
using DataCompany = RenveFen.Data.Company;
using DataCurrency = RenveFen.Data.Currency;
using DataGroup = RenveFen.Data.Group;
using DataLock = RenveFen.Data.Lock;
using DataTRYear = RenveFen.Data.TRYear;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;
using CompanyCurrency = RenveFen.Framework.Model.Entities.CompanyCurrency;
using MergedReport = RenveFen.Framework.Model.Entities.MergedReport;
using Workbook = RenveFen.Data.Workbook;

namespace RenveFen.Logic
{
	public static partial class TRJournalLogic
	{
		/// <summary>
		/// showFC drives three things: which item queries run, whether the functional-currency and
		/// rate columns exist, and which row-building branch runs. lockInfo supplies the user for
		/// the cached workbook lookup and the lock fetched for display.
		/// </summary>
		public static async Task<GridResult> CreateViewerXML(IRenveFenDbContext db, IServerVersionInfoService serverVersionInfoService, int trYearID, bool showFC, LockInfo lockInfo)
		{
			// decimals is used only to round totals before the zero tests. exchangeDecimals rounds
			// the exchange rates that are displayed.
			int decimals = await GlobalLogic.GetDecimalPlaces(db);
			int exchangeDecimals = await GlobalLogic.GetExchangeRateDecimalPlaces(db);
			TRYear tryear = DatabaseSelector.SelectTRYear(db, trYearID);
			Company company = await DatabaseSelector.SelectCompany(db, tryear.CompanyID);
			List<CalculationState> states = DatabaseSelector.SelectAllCalculationStates(db);
			// The state is picked from the full list by the tax year's CalculationStateID; only
			// its StateName is used, for the options title area.
			CalculationState state = states.FilterItem(tryear.CalculationStateID);
			List<Group> groups = await FetchHelper.SelectGroupsByCompany(db, tryear.CompanyID);
			List<CompanyIncomeCategory> cics = FetchHelper.SelectIncomeCategoriesByTaxReturn(db, trYearID);
			Dictionary<JournalGrouping, List<TRJournalItem>> tritems = new Dictionary<JournalGrouping, List<TRJournalItem>>();
			// The empty dictionary created above is replaced at once. Both item dictionaries are
			// keyed by JournalGrouping, and key equality between them decides later whether a
			// grouping's tax-return and accrual items end up in the same row set.
			tritems = showFC ? FetchHelper.SelectAllTRJournalItemsGroupedByTaxReturn(db, trYearID) : FetchHelper.SelectTRJournalItemsGroupedByTaxReturn(db, trYearID);
			// The accrual calculation is the approved one closest to the tax year's end date. When
			// none is found the method returns before touching locks, columns or rows, so callers
			// must handle a GridResult whose two parts are null.
			CalcHeader calc = await CalculationLogic.GetClosestApprovedAccrualCalculation(db, tryear.CompanyID, tryear.EndDate);
			GridResult result;
			if (calc == null)
			{
				result = new GridResult(null, null);
				return result;
			}
			// The tax journal header of that calculation supplies the accrual-side items, fetched
			// with the same showFC choice as the tax-return items.
			TaxJournalHeader th = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, calc.Id);
			Dictionary<JournalGrouping, List<TaxJournalItem>> tditems = new Dictionary<JournalGrouping, List<TaxJournalItem>>();
			tditems = showFC ? FetchHelper.SelectAllTaxJournalItemsGroupedByHeader(db, th.TaxJournalHeaderID) : FetchHelper.SelectTaxJournalItemsGroupedByHeader(db, th.TaxJournalHeaderID);
			// cjs is kept as a mutable list because the OCI journals may be appended below, and
			// every item's CompanyJournalID is later looked up in it.
			List<CompanyJournal> cjs = DatabaseSelector.SelectCompanyJournalsByCompany(db, company.CompanyID);
			// Local and functional currencies are both resolved as of the tax year end date. When
			// the two CurrencyIDs are equal, AllowFC is false further down.
			CompanyCurrency lc = FetchHelper.SelectLC(db, company.CompanyID, tryear.EndDate);
			Currency local = DatabaseSelector.SelectCurrency(db, lc.CurrencyID);
			CompanyCurrency fc = FetchHelper.SelectFC(db, company.CompanyID, tryear.EndDate);
			Currency functional = DatabaseSelector.SelectCurrency(db, fc.CurrencyID);
			// isOriginal fixes the direction of the two pair labels. Example: with local EUR and
			// functional USD, isOriginal true gives fromToLabel "USD / EUR" and swapLabel "EUR /
			// USD"; false gives the reverse.
			var rate = FetchHelper.FetchExchangeRate(db, calc.TaxPeriodId, lc.CurrencyID, fc.CurrencyID, out var isOriginal);
			string fromToLabel = string.Empty;
			string swapLabel = string.Empty;
			if (!isOriginal)
			{
				fromToLabel = local.CurrencyCode + " / " + functional.CurrencyCode;
				swapLabel = functional.CurrencyCode + " / " + local.CurrencyCode;
			}
			else
			{
				fromToLabel = functional.CurrencyCode + " / " + local.CurrencyCode;
				swapLabel = local.CurrencyCode + " / " + functional.CurrencyCode;
			}
			// The rendered workbook is fetched for the "TR" type, this tax year and the requesting
			// user. Only its WorkbookId is used, to fill the Workbook record in the output.
			RenderedWorkbookContainer rw = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "TR", trYearID, lockInfo.UserID);
			// HasValue counts any category whose IsRefined is set, whether to true or to false.
			// Royalty is allowed only when it is valid at the calculation's creation date and the
			// company uses it; it is available only when, in addition, a refined category exists.
			bool hasRefinedCategories = cics.Any((CompanyIncomeCategory cic) => cic.IsRefined.HasValue);
			bool royaltyValid = await ManagerLogic.IsRoyaltyValid(db, calc.DateCreated);
			bool allowRoyalty = royaltyValid && company.UseRoyalty;
			bool royaltyAvailable = allowRoyalty & hasRefinedCategories;
			// TBAvailable further down is true when this trial balance's CreatedByUserID is
			// non-zero.
			MergedReport trialBalance = await DatabaseSelector.SelectLatestTrialBalanceByCalculationTypeAndID(db, "TR", trYearID);
			// The OCI equity journals are added only when the server reports the change applies to
			// this tax period. They go into the "Current tax expense" group, and their journals
			// are added to cjs so the lookup by CompanyJournalID below can find them. If that
			// group is absent, or the pair is null, the two items are dropped silently.
			if (serverVersionInfoService.IsOCIEquityChangeApplicableToAccrualCalculation(calc.TaxPeriod))
			{
				(TaxJournalItem ocidebitJournalItem, TaxJournalItem ocicreditJournalItem) = JournalLogic.CalculateEquityOciJournals(db, calc.Id);
				// SingleOrDefault returns null when no grouping has that journal type, and throws
				// when more than one does.
				TaxJournalItem debitItem = ocidebitJournalItem;
				TaxJournalItem creditItem = ocicreditJournalItem;
				JournalGrouping jg = tditems.Keys.SingleOrDefault((JournalGrouping x) => x.JournalType == "Current tax expense");
				if (jg != null && debitItem != null && creditItem != null)
				{
					// The two items are appended to the end of the group's existing list, so they
					// take part in that grouping's accrual totals like any other tax journal item.
					tditems[jg].Add(debitItem);
					tditems[jg].Add(creditItem);
					cjs.Add(debitItem.CompanyJournal);
					cjs.Add(creditItem.CompanyJournal);
				}
			}
			// hasLock is true when the requesting user created the lock. The creator's first and
			// last name are shown as the lock holder either way.
			Lock lk = await RenveFen.Logic.Global.LockLogic.FetchLock(db, lockInfo);
			bool hasLock = lk.CreatedByUserID == lockInfo.UserID;
			User createdByUser = await DatabaseSelector.SelectUser(db, lk.CreatedByUserID);
			CalcType desc = new CalcType
			{
				Value = "TR_Journal"
			};
			desc.NumberFormat = await GlobalLogic.CreateNumberFormat(db);
			desc.PercentageFormat = await GlobalLogic.CreatePercentageFormat(db);
			desc.ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db);
			DataLock krGridLock = new DataLock
			{
				UserName = createdByUser.FirstName + " " + createdByUser.LastName
			};
			// Lock detail text is fetched only when someone else holds the lock; for the user's
			// own lock it stays empty.
			krGridLock.LockInfo = ((!hasLock) ? (await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, lk)) : string.Empty);
			krGridLock.LockExpiry = LockLogic.GetLockExpiry(lk);
			// newLock, not krGridLock, is the lock record placed in the output list.
			DataLock newLock = InitHelper.CopyFrom(krGridLock, lk);
			// The viewer is never editable. The title joins the company name and the tax year
			// description.
			GeneralCalcOptions options = new GeneralCalcOptions
			{
				Editable = false,
				Title = "TR - Journal - [" + company.CompanyName + " - " + tryear.Description + "]",
				State = state.StateName,
				TBAvailable = (trialBalance.CreatedByUserID != 0),
				NewFCValid = true
			};
			// The functional-currency option is offered only when the local and functional
			// currencies are different records.
			options.AllowFC = local.CurrencyID != functional.CurrencyID;
			options.AllowRoyalty = allowRoyalty;
			options.RoyaltyAvailable = royaltyAvailable;
			options.IncludeReviewStage = company.IncludeReviewStage;
			GeneralCalcOptions calcOptions = options;
			CurrentCalculation curr = new CurrentCalculation();
			DataTRYear trYear = InitHelper.CopyFrom(new DataTRYear(), tryear);
			DataCompany comp = InitHelper.CopyFrom(new DataCompany(), company);
			// Each company group is copied into a data record and collected under the "gl" list,
			// which goes into the output as one entry.
			XmlList grps = new XmlList("gl");
			foreach (Group g in groups)
			{
				DataGroup grp = InitHelper.CopyFrom(new DataGroup(), g);
				grps.Add(grp);
			}
			// The local and functional currencies are copied into the LocalCurrency and
			// FunctionalCurrency types, so the two records in the output are told apart by type
			// and not by position.
			DataCurrency loc = InitHelper.CopyFrom(new LocalCurrency(), local);
			DataCurrency func = InitHelper.CopyFrom(new FunctionalCurrency(), functional);
			Workbook twb = new Workbook
			{
				ID = rw.WorkbookId
			};
			// colNo sets each column's index in insertion order, and cells find their columns by
			// name through ColumnIndex. The base layout has 9 columns: Item, then Difference,
			// tax-return and accrual Dr/Cr pairs, with a spacer before the second and third pairs.
			ColumnList colList = new ColumnList();
			int colNo = 0;
			RenveFen.Data.Helpers.CreateHelper.AddColumn<string>(colList, colNo++, "Item", 500, Column.ColumnTypes.Label, 50, 10, null, null, null, null, true, true, DataGridViewColumnSortMode.NotSortable);
			RenveFen.Data.Helpers.CreateHelper.AddColumn<decimal>(colList, colNo++, "DiffYTDDR", 100, Column.ColumnTypes.Label, 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
			RenveFen.Data.Helpers.CreateHelper.AddColumn<decimal>(colList, colNo++, "DiffYTDCR", 100, Column.ColumnTypes.Label, 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
			RenveFen.Data.Helpers.CreateHelper.AddColumn<string>(colList, colNo++, "TRSpacer", 40, Column.ColumnTypes.Label, 40, 40, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
			RenveFen.Data.Helpers.CreateHelper.AddColumn<decimal>(colList, colNo++, "TRYTDDR", 100, Column.ColumnTypes.Label, 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
			RenveFen.Data.Helpers.CreateHelper.AddColumn<decimal>(colList, colNo++, "TRYTDCR", 100, Column.ColumnTypes.Label, 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
			RenveFen.Data.Helpers.CreateHelper.AddColumn<string>(colList, colNo++, "AccSpacer", 40, Column.ColumnTypes.Label, 40, 40, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
			RenveFen.Data.Helpers.CreateHelper.AddColumn<decimal>(colList, colNo++, "AccYTDDR", 100, Column.ColumnTypes.Label, 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
			RenveFen.Data.Helpers.CreateHelper.AddColumn<decimal>(colList, colNo++, "AccYTDCR", 100, Column.ColumnTypes.Label, 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
			// With showFC, 13 more columns follow, for 22 in all. They hold the three
			// functional-currency Dr/Cr pairs, each preceded by a spacer, then a spacer and the
			// rate label, currency pair and rate columns.
			if (showFC)
			{
				RenveFen.Data.Helpers.CreateHelper.AddColumn<string>(colList, colNo++, "FCSpacer", 40, Column.ColumnTypes.Label, 40, 40, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
				RenveFen.Data.Helpers.CreateHelper.AddColumn<decimal>(colList, colNo++, "DiffFCYTDDR", 100, Column.ColumnTypes.Label, 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
				RenveFen.Data.Helpers.CreateHelper.AddColumn<decimal>(colList, colNo++, "DiffFCYTDCR", 100, Column.ColumnTypes.Label, 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
				RenveFen.Data.Helpers.CreateHelper.AddColumn<string>(colList, colNo++, "TRFCSpacer", 40, Column.ColumnTypes.Label, 40, 40, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
				RenveFen.Data.Helpers.CreateHelper.AddColumn<decimal>(colList, colNo++, "TRFCYTDDR", 100, Column.ColumnTypes.Label, 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
				RenveFen.Data.Helpers.CreateHelper.AddColumn<decimal>(colList, colNo++, "TRFCYTDCR", 100, Column.ColumnTypes.Label, 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
				RenveFen.Data.Helpers.CreateHelper.AddColumn<string>(colList, colNo++, "AccFCSpacer", 40, Column.ColumnTypes.Label, 40, 40, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
				RenveFen.Data.Helpers.CreateHelper.AddColumn<decimal>(colList, colNo++, "AccFCYTDDR", 100, Column.ColumnTypes.Label, 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
				RenveFen.Data.Helpers.CreateHelper.AddColumn<decimal>(colList, colNo++, "AccFCYTDCR", 100, Column.ColumnTypes.Label, 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
				RenveFen.Data.Helpers.CreateHelper.AddColumn<string>(colList, colNo++, "FCSpacerRates", 40, Column.ColumnTypes.Label, 40, 40, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
				RenveFen.Data.Helpers.CreateHelper.AddColumn<string>(colList, colNo++, "FCRateLabel", 50, Column.ColumnTypes.Label, 50, 50, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
				RenveFen.Data.Helpers.CreateHelper.AddColumn<string>(colList, colNo++, "FCCurLabel", 70, Column.ColumnTypes.Label, 70, 70, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
				RenveFen.Data.Helpers.CreateHelper.AddColumn<decimal>(colList, colNo++, "FCRate", 80, Column.ColumnTypes.Label, 80, 80, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
			}
			RowList rowList = new RowList();
			CellList headerRow = new CellList();
			int rowIndex = 0;
			// The title row sits on the Item column and passes colList.Count as its last argument,
			// which is 9 or 22 depending on showFC.
			headerRow = RenveFen.Data.Helpers.CreateHelper.AddCell<string>(headerRow, colList.ColumnIndex("Item"), "Tax Return - Journal - [" + company.CompanyName + " - " + tryear.Description + "]", StyleName.CLTitleText, colList.Count);
			RenveFen.Data.Helpers.CreateHelper.AddRow(rowList, rowIndex++, null, true, true, true, null, null, null, null, null, headerRow);
			headerRow = new CellList();
			// The second header row puts each group caption on the Dr column of its pair with 2 as
			// an argument. Each header cell has its own negative constant id (-1000 to -1005 here,
			// -100 to -111 in the next row), so header ids never coincide with the positive
			// journal ids used on data rows.
			RenveFen.Data.Helpers.CreateHelper.AddCell<string>(RenveFen.Data.Helpers.CreateHelper.AddCell<string>(RenveFen.Data.Helpers.CreateHelper.AddCell<string>(headerRow, colList.ColumnIndex("DiffYTDDR"), "Difference\nDr", StyleName.RGBHeader, 2, null, CellType.RGBDRStyled, -1000L), colList.ColumnIndex("TRYTDDR"), "Tax Return\nCr", StyleName.RGBHeader, 2, null, CellType.RGBDRStyled, -1001L), colList.ColumnIndex("AccYTDDR"), "Tax Accrual\nCr", StyleName.RGBHeader, 2, null, CellType.RGBDRStyled, -1002L);
			if (showFC)
			{
				RenveFen.Data.Helpers.CreateHelper.AddCell<string>(RenveFen.Data.Helpers.CreateHelper.AddCell<string>(RenveFen.Data.Helpers.CreateHelper.AddCell<string>(headerRow, colList.ColumnIndex("DiffFCYTDDR"), "Difference\nDr", StyleName.RGBHeader, 2, null, CellType.RGBDRStyled, -1003L), colList.ColumnIndex("TRFCYTDDR"), "Tax Return\nDr", StyleName.RGBHeader, 2, null, CellType.RGBDRStyled, -1004L), colList.ColumnIndex("AccFCYTDDR"), "Tax Accrual\nDr", StyleName.RGBHeader, 2, null, CellType.RGBDRStyled, -1005L);
			}
			RenveFen.Data.Helpers.CreateHelper.AddRow(rowList, rowIndex++, null, true, true, true, null, null, null, null, null, headerRow);
			headerRow = new CellList();
			// The third header row labels every Dr and Cr value column "YTD", six cells in the
			// base layout and six more with showFC.
			RenveFen.Data.Helpers.CreateHelper.AddCell<string>(RenveFen.Data.Helpers.CreateHelper.AddCell<string>(RenveFen.Data.Helpers.CreateHelper.AddCell<string>(headerRow, colList.ColumnIndex("DiffYTDDR"), "YTD\nDr", StyleName.RGBHeader, null, null, CellType.RGBStyled, -100L), colList.ColumnIndex("DiffYTDCR"), "YTD\nCr", StyleName.RGBHeader, null, null, CellType.RGBStyled, -101L), colList.ColumnIndex("TRYTDDR"), "YTD\nDr", StyleName.RGBHeader, null, null, CellType.RGBStyled, -102L);
			RenveFen.Data.Helpers.CreateHelper.AddCell<string>(RenveFen.Data.Helpers.CreateHelper.AddCell<string>(RenveFen.Data.Helpers.CreateHelper.AddCell<string>(headerRow, colList.ColumnIndex("TRYTDCR"), "YTD\nCr", StyleName.RGBHeader, null, null, CellType.RGBStyled, -103L), colList.ColumnIndex("AccYTDDR"), "YTD\nDr", StyleName.RGBHeader, null, null, CellType.RGBStyled, -104L), colList.ColumnIndex("AccYTDCR"), "YTD\nCr", StyleName.RGBHeader, null, null, CellType.RGBStyled, -105L);
			if (showFC)
			{
				RenveFen.Data.Helpers.CreateHelper.AddCell<string>(RenveFen.Data.Helpers.CreateHelper.AddCell<string>(RenveFen.Data.Helpers.CreateHelper.AddCell<string>(RenveFen.Data.Helpers.CreateHelper.AddCell<string>(RenveFen.Data.Helpers.CreateHelper.AddCell<string>(RenveFen.Data.Helpers.CreateHelper.AddCell<string>(headerRow, colList.ColumnIndex("DiffFCYTDDR"), "YTD\nDr", StyleName.RGBHeader, null, null, CellType.RGBStyled, -106L), colList.ColumnIndex("DiffFCYTDCR"), "YTD\nCr", StyleName.RGBHeader, null, null, CellType.RGBStyled, -107L), colList.ColumnIndex("TRFCYTDDR"), "YTD\nDr", StyleName.RGBHeader, null, null, CellType.RGBStyled, -108L), colList.ColumnIndex("TRFCYTDCR"), "YTD\nCr", StyleName.RGBHeader, null, null, CellType.RGBStyled, -109L), colList.ColumnIndex("AccFCYTDDR"), "YTD\nDr", StyleName.RGBHeader, null, null, CellType.RGBStyled, -110L), colList.ColumnIndex("AccFCYTDCR"), "YTD\nCr", StyleName.RGBHeader, null, null, CellType.RGBStyled, -111L);
			}
			RenveFen.Data.Helpers.CreateHelper.AddRow(rowList, rowIndex++, null, true, true, true, null, null, null, null, null, headerRow);
			// jnCounter walks fcBreakdownRows. Each row built in the FC branch (debit, credit,
			// then label) appends the next rate row while any remain. For example, the first
			// printed grouping's debit row gets OER, its credit row gets AER and its label row
			// gets CER; later groupings get none.
			int jnCounter = 0;
			List<CellList> fcBreakdownRows = new List<CellList>();
			// Each rate row holds a short label, a currency-pair label and the rounded rate. The
			// pair direction for each of the three rates follows that rate's own swap flag.
			if (showFC)
			{
				CellList rateCells = new CellList();
				RenveFen.Data.Helpers.CreateHelper.AddCell(rateCells, colList.ColumnIndex("FCRateLabel"), "OER", StyleName.CustomFontTRLabel);
				RenveFen.Data.Helpers.CreateHelper.AddCell(rateCells, colList.ColumnIndex("FCCurLabel"), rate.SwapOpening ? swapLabel : fromToLabel);
				RenveFen.Data.Helpers.CreateHelper.AddCell(rateCells, colList.ColumnIndex("FCRate"), Math.Round(rate.OpeningRate, exchangeDecimals), StyleName.CustomFontStandardLabel);
				fcBreakdownRows.Add(rateCells);
				rateCells = new CellList();
				RenveFen.Data.Helpers.CreateHelper.AddCell(rateCells, colList.ColumnIndex("FCRateLabel"), "AER", StyleName.CustomFontTRLabel);
				RenveFen.Data.Helpers.CreateHelper.AddCell(rateCells, colList.ColumnIndex("FCCurLabel"), rate.SwapAverage ? swapLabel : fromToLabel);
				RenveFen.Data.Helpers.CreateHelper.AddCell(rateCells, colList.ColumnIndex("FCRate"), Math.Round(rate.AverageRate, exchangeDecimals), StyleName.CustomFontStandardLabel);
				fcBreakdownRows.Add(rateCells);
				rateCells = new CellList();
				RenveFen.Data.Helpers.CreateHelper.AddCell(rateCells, colList.ColumnIndex("FCRateLabel"), "CER", StyleName.CustomFontTRLabel);
				RenveFen.Data.Helpers.CreateHelper.AddCell(rateCells, colList.ColumnIndex("FCCurLabel"), rate.SwapClosing ? swapLabel : fromToLabel);
				RenveFen.Data.Helpers.CreateHelper.AddCell(rateCells, colList.ColumnIndex("FCRate"), Math.Round(rate.ClosingRate, exchangeDecimals), StyleName.CustomFontStandardLabel);
				fcBreakdownRows.Add(rateCells);
			}
			// The two item sources are merged into one entry per grouping. Tax-return groupings
			// are entered first with a null accrual list. Matching accrual groupings fill in the
			// second slot, and accrual-only groupings are added with a null first slot. Every
			// entry therefore has at least one non-null list.
			Dictionary<JournalGrouping, Tuple<List<TRJournalItem>, List<TaxJournalItem>>> revisedTabs = new Dictionary<JournalGrouping, Tuple<List<TRJournalItem>, List<TaxJournalItem>>>();
			foreach (KeyValuePair<JournalGrouping, List<TRJournalItem>> kvp in tritems)
			{
				revisedTabs[kvp.Key] = Tuple.Create(kvp.Value, (List<TaxJournalItem>)null);
			}
			foreach (KeyValuePair<JournalGrouping, List<TaxJournalItem>> tditem in tditems)
			{
				if (revisedTabs.ContainsKey(tditem.Key))
				{
					revisedTabs[tditem.Key] = Tuple.Create(revisedTabs[tditem.Key].Item1, tditem.Value);
				}
				else
				{
					revisedTabs[tditem.Key] = Tuple.Create((List<TRJournalItem>)null, tditem.Value);
				}
			}
			// done marks whether a grouping has been printed yet. The first printed grouping gets
			// a currency-code header row above it, and each later one gets a blank separator row
			// instead. Skipped groupings do not change done.
			bool done = false;
			foreach (KeyValuePair<JournalGrouping, Tuple<List<TRJournalItem>, List<TaxJournalItem>>> tab in revisedTabs)
			{
				JournalGrouping key = tab.Key;
				Tuple<List<TRJournalItem>, List<TaxJournalItem>> items = tab.Value;
				// The first item of whichever list exists supplies the CompanyJournalID that
				// selects cj. This relies on every non-null list having at least one item. cj's
				// Code later chooses the net formulas, and its id keys the Item cells.
				TRJournalItem firstTRItem = null;
				if (items.Item1 != null)
				{
					firstTRItem = items.Item1.First();
				}
				TaxJournalItem firstTaxItem = null;
				if (items.Item2 != null)
				{
					firstTaxItem = items.Item2.First();
				}
				CompanyJournal cj = null;
				if (firstTRItem != null)
				{
					cj = cjs.FilterItem(firstTRItem.CompanyJournalID);
				}
				else
				{
					cj = cjs.FilterItem(firstTaxItem.CompanyJournalID);
				}
				// The functional-currency branch sums local and functional values for both sides,
				// and adds N/A handling and the rate rows. The else branch further down does the
				// same work for local values only.
				if (showFC)
				{
					decimal totalTrydr = 0m;
					decimal totalTrycr = 0m;
					decimal totalTrfcydr = 0m;
					decimal totalTrfcycr = 0m;
					decimal totalAccydr = 0m;
					decimal totalAccycr = 0m;
					decimal totalAccfcydr = 0m;
					decimal totalAccfcycr = 0m;
					if (items.Item1 != null)
					{
						foreach (TRJournalItem trItem in items.Item1)
						{
							cjs.FilterItem(trItem.CompanyJournalID);
							totalTrydr += trItem.DRValue;
							totalTrycr += trItem.CRValue;
							totalTrfcydr += trItem.FCDRValue;
							totalTrfcycr += trItem.FCCRValue;
						}
					}
					if (items.Item2 != null)
					{
						foreach (TaxJournalItem taxItem in items.Item2)
						{
							CompanyJournal itemJournal = cjs.FilterItem(taxItem.CompanyJournalID);
							// Accrual journals whose code matches REGEX_NEWJN add their plain
							// DR/CR values. All other accrual journals add their year-to-date
							// values. Tax-return items always add their plain values.
							if (CalculationLogic.REGEX_NEWJN.IsMatch(itemJournal.Code))
							{
								totalAccydr += taxItem.DRValue;
								totalAccycr += taxItem.CRValue;
								totalAccfcydr += taxItem.FCDRValue;
								totalAccfcycr += taxItem.FCCRValue;
							}
							else
							{
								totalAccydr += taxItem.YearToDateDRValue;
								totalAccycr += taxItem.YearToDateCRValue;
								totalAccfcydr += taxItem.FCYearToDateDRValue;
								totalAccfcycr += taxItem.FCYearToDateCRValue;
							}
						}
					}
					// A grouping is skipped when all four debit totals round to zero; the credit
					// totals are not tested. Example: with decimals = 2, debit totals of 0.004
					// round to 0.00, so no rows are built for that grouping and no rate row is
					// used up.
					if (Math.Round(totalTrydr, decimals) == 0.0m && Math.Round(totalAccydr, decimals) == 0.0m && Math.Round(totalTrfcydr, decimals) == 0.0m && Math.Round(totalAccfcydr, decimals) == 0.0m)
					{
						continue;
					}
					if (!done)
					{
						// rowIndex advances once before the currency header row here, so that
						// row's index is one higher than the next free index. The local-only
						// branch below has no such step.
						rowIndex++;
						headerRow = new CellList();
						RenveFen.Data.Helpers.CreateHelper.AddCell<string>(RenveFen.Data.Helpers.CreateHelper.AddCell<string>(RenveFen.Data.Helpers.CreateHelper.AddCell<string>(RenveFen.Data.Helpers.CreateHelper.AddCell<string>(RenveFen.Data.Helpers.CreateHelper.AddCell<string>(RenveFen.Data.Helpers.CreateHelper.AddCell<string>(RenveFen.Data.Helpers.CreateHelper.AddCell<string>(RenveFen.Data.Helpers.CreateHelper.AddCell<string>(RenveFen.Data.Helpers.CreateHelper.AddCell<string>(RenveFen.Data.Helpers.CreateHelper.AddCell<string>(RenveFen.Data.Helpers.CreateHelper.AddCell<string>(RenveFen.Data.Helpers.CreateHelper.AddCell<string>(headerRow, colList.ColumnIndex("DiffYTDDR"), local.CurrencyCode, StyleName.RGBPrintColumnHeaders2), colList.ColumnIndex("DiffYTDCR"), local.CurrencyCode, StyleName.RGBPrintColumnHeaders2), colList.ColumnIndex("TRYTDDR"), local.CurrencyCode, StyleName.RGBPrintColumnHeaders2), colList.ColumnIndex("TRYTDCR"), local.CurrencyCode, StyleName.RGBPrintColumnHeaders2), colList.ColumnIndex("AccYTDDR"), local.CurrencyCode, StyleName.RGBPrintColumnHeaders2), colList.ColumnIndex("AccYTDCR"), local.CurrencyCode, StyleName.RGBPrintColumnHeaders2), colList.ColumnIndex("DiffFCYTDDR"), functional.CurrencyCode, StyleName.RGBPrintColumnHeaders2), colList.ColumnIndex("DiffFCYTDCR"), functional.CurrencyCode, StyleName.RGBPrintColumnHeaders2), colList.ColumnIndex("TRFCYTDDR"), functional.CurrencyCode, StyleName.RGBPrintColumnHeaders2), colList.ColumnIndex("TRFCYTDCR"), functional.CurrencyCode, StyleName.RGBPrintColumnHeaders2), colList.ColumnIndex("AccFCYTDDR"), functional.CurrencyCode, StyleName.RGBPrintColumnHeaders2), colList.ColumnIndex("AccFCYTDCR"), functional.CurrencyCode, StyleName.RGBPrintColumnHeaders2);
						// The currency header row labels each local value column with the local
						// currency code and each functional value column with the functional code.
						// It carries the first printed grouping's journal type.
						RenveFen.Data.Helpers.CreateHelper.AddRow(rowList, rowIndex++, null, true, true, true, null, key.JournalType, null, null, null, headerRow);
						done = true;
					}
					else
					{
						RenveFen.Data.Helpers.CreateHelper.AddRow(rowList, rowIndex++, null, true);
					}
					// noDifference is true when the local debit totals are both zero after
					// rounding while a functional total is not, since the grouping would otherwise
					// have been skipped. In that case the local cells show "N/A" and the
					// functional cells still show values.
					bool noDifference = Math.Round(totalTrydr, decimals) == 0.0m && Math.Round(totalAccydr, decimals) == 0.0m;
					decimal totalNet = 0m;
					decimal totalFCNet = 0m;
					decimal totalTrNet = 0m;
					decimal totalTrFCNet = 0m;
					decimal totalAccNet = 0m;
					decimal totalAccFCNet = 0m;
					// For codes starting JN_01 or JN_02, the difference is tax return minus
					// accrual, and the tax-return column shows the tax return alone. For other
					// codes, the difference is the tax-return debit total and the tax-return
					// column shows the sum. Example: TR 500 and Acc 300 give 200/500/300 for
					// JN_01, and 500/800/300 otherwise. The accrual column is the accrual total in
					// both cases.
					if (cj.Code.StartsWith("JN_01") || cj.Code.StartsWith("JN_02"))
					{
						totalNet = totalTrydr - totalAccydr;
						totalFCNet = totalTrfcydr - totalAccfcydr;
						totalTrNet = totalTrydr;
						totalTrFCNet = totalTrfcydr;
					}
					else
					{
						totalNet = totalTrydr;
						totalFCNet = totalTrfcydr;
						totalTrNet = totalTrydr + totalAccydr;
						totalTrFCNet = totalTrfcydr + totalAccfcydr;
					}
					totalAccNet = totalAccydr;
					totalAccFCNet = totalAccfcydr;
					headerRow = new CellList();
					// On the debit row, each net value that is zero or more goes into its Dr
					// column; a value of exactly zero gets the plain indent style. A negative
					// value goes into the Cr column as its absolute value. Example: totalNet -150
					// puts 150 in DiffYTDCR with the credit style.
					RenveFen.Data.Helpers.CreateHelper.AddCell(headerRow, colList.ColumnIndex("Item"), key.DRJournal, null, null, null, CellType.SubAccount, cj.CompanyJournalID);
					if (noDifference)
					{
						RenveFen.Data.Helpers.CreateHelper.AddCell<string>(RenveFen.Data.Helpers.CreateHelper.AddCell<string>(RenveFen.Data.Helpers.CreateHelper.AddCell<string>(headerRow, colList.ColumnIndex("DiffYTDDR"), "N/A", StyleName.StandardCenter, null, null, CellType.Number), colList.ColumnIndex("TRYTDDR"), "N/A", StyleName.StandardCenter, null, null, CellType.Number), colList.ColumnIndex("AccYTDDR"), "N/A", StyleName.StandardCenter, null, null, CellType.Number);
					}
					else
					{
						if (totalNet >= 0m)
						{
							StyleName cellStyle = StyleName.StandardDebitLeftIndent;
							if (totalNet == 0m)
							{
								cellStyle = StyleName.RGBStandardIndent;
							}
							RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(headerRow, colList.ColumnIndex("DiffYTDDR"), totalNet, cellStyle, null, null, CellType.Number);
						}
						else
						{
							RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(headerRow, colList.ColumnIndex("DiffYTDCR"), Math.Abs(totalNet), StyleName.StandardCreditLeftIndent, null, null, CellType.Number);
						}
						if (totalTrNet >= 0m)
						{
							StyleName cellStyle = StyleName.StandardDebitLeftIndent;
							if (totalTrNet == 0m)
							{
								cellStyle = StyleName.RGBStandardIndent;
							}
							RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(headerRow, colList.ColumnIndex("TRYTDDR"), totalTrNet, cellStyle, null, null, CellType.Number);
						}
						else
						{
							RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(headerRow, colList.ColumnIndex("TRYTDCR"), Math.Abs(totalTrNet), StyleName.StandardCreditLeftIndent, null, null, CellType.Number);
						}
						if (totalAccNet >= 0m)
						{
							StyleName cellStyle = StyleName.StandardDebitLeftIndent;
							if (totalAccNet == 0m)
							{
								cellStyle = StyleName.RGBStandardIndent;
							}
							RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(headerRow, colList.ColumnIndex("AccYTDDR"), totalAccNet, cellStyle, null, null, CellType.Number);
						}
						else
						{
							RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(headerRow, colList.ColumnIndex("AccYTDCR"), Math.Abs(totalAccNet), StyleName.StandardCreditLeftIndent, null, null, CellType.Number);
						}
					}
					if (totalFCNet >= 0m)
					{
						StyleName cellStyle = StyleName.StandardDebitLeftIndent;
						if (totalFCNet == 0m)
						{
							cellStyle = StyleName.RGBStandardIndent;
						}
						RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(headerRow, colList.ColumnIndex("DiffFCYTDDR"), totalFCNet, cellStyle, null, null, CellType.Number);
					}
					else
					{
						RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(headerRow, colList.ColumnIndex("DiffFCYTDCR"), Math.Abs(totalFCNet), StyleName.StandardCreditLeftIndent, null, null, CellType.Number);
					}
					if (totalTrFCNet >= 0m)
					{
						StyleName cellStyle = StyleName.StandardDebitLeftIndent;
						if (totalTrFCNet == 0m)
						{
							cellStyle = StyleName.RGBStandardIndent;
						}
						RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(headerRow, colList.ColumnIndex("TRFCYTDDR"), totalTrFCNet, cellStyle, null, null, CellType.Number);
					}
					else
					{
						RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(headerRow, colList.ColumnIndex("TRFCYTDCR"), Math.Abs(totalTrFCNet), StyleName.StandardCreditLeftIndent, null, null, CellType.Number);
					}
					if (totalAccFCNet >= 0m)
					{
						StyleName cellStyle = StyleName.StandardDebitLeftIndent;
						if (totalAccFCNet == 0m)
						{
							cellStyle = StyleName.RGBStandardIndent;
						}
						RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(headerRow, colList.ColumnIndex("AccFCYTDDR"), totalAccFCNet, cellStyle, null, null, CellType.Number);
					}
					else
					{
						RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(headerRow, colList.ColumnIndex("AccFCYTDCR"), Math.Abs(totalAccFCNet), StyleName.StandardCreditLeftIndent, null, null, CellType.Number);
					}
					if (jnCounter < fcBreakdownRows.Count)
					{
						headerRow.AddRange(fcBreakdownRows[jnCounter++]);
					}
					// The debit row is tagged with the grouping's journal type and 1. The matching
					// credit row below uses 2, and the label row passes null.
					RenveFen.Data.Helpers.CreateHelper.AddRow(rowList, rowIndex++, null, true, null, true, null, key.JournalType, null, 1, null, headerRow);
					headerRow = new CellList();
					// The credit row mirrors the debit row: values of zero or more go into Cr
					// columns, and negatives go into Dr columns as absolutes, all in the plain
					// indent style. Example: totalNet 200 puts 200 in DiffYTDDR on the debit row
					// and 200 in DiffYTDCR here. Its Item cell id is the journal id plus 10000,
					// which keeps it apart from the debit row's id.
					RenveFen.Data.Helpers.CreateHelper.AddCell(headerRow, colList.ColumnIndex("Item"), key.CRJournal, null, null, null, CellType.SubAccount, cj.CompanyJournalID + 10000L);
					if (noDifference)
					{
						RenveFen.Data.Helpers.CreateHelper.AddCell<string>(RenveFen.Data.Helpers.CreateHelper.AddCell<string>(RenveFen.Data.Helpers.CreateHelper.AddCell<string>(headerRow, colList.ColumnIndex("DiffYTDCR"), "N/A", StyleName.StandardCenter, null, null, CellType.Number), colList.ColumnIndex("TRYTDCR"), "N/A", StyleName.StandardCenter, null, null, CellType.Number), colList.ColumnIndex("AccYTDCR"), "N/A", StyleName.StandardCenter, null, null, CellType.Number);
					}
					else
					{
						if (totalNet >= 0m)
						{
							RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(headerRow, colList.ColumnIndex("DiffYTDCR"), totalNet, StyleName.RGBStandardIndent, null, null, CellType.Number);
						}
						else
						{
							RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(headerRow, colList.ColumnIndex("DiffYTDDR"), Math.Abs(totalNet), StyleName.RGBStandardIndent, null, null, CellType.Number);
						}
						if (totalTrNet >= 0m)
						{
							RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(headerRow, colList.ColumnIndex("TRYTDCR"), totalTrNet, StyleName.RGBStandardIndent, null, null, CellType.Number);
						}
						else
						{
							RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(headerRow, colList.ColumnIndex("TRYTDDR"), Math.Abs(totalTrNet), StyleName.RGBStandardIndent, null, null, CellType.Number);
						}
						if (totalAccNet >= 0m)
						{
							RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(headerRow, colList.ColumnIndex("AccYTDCR"), totalAccNet, StyleName.RGBStandardIndent, null, null, CellType.Number);
						}
						else
						{
							RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(headerRow, colList.ColumnIndex("AccYTDDR"), Math.Abs(totalAccNet), StyleName.RGBStandardIndent, null, null, CellType.Number);
						}
					}
					if (totalFCNet >= 0m)
					{
						RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(headerRow, colList.ColumnIndex("DiffFCYTDCR"), totalFCNet, StyleName.RGBStandardIndent, null, null, CellType.Number);
					}
					else
					{
						RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(headerRow, colList.ColumnIndex("DiffFCYTDDR"), Math.Abs(totalFCNet), StyleName.RGBStandardIndent, null, null, CellType.Number);
					}
					if (totalTrFCNet >= 0m)
					{
						RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(headerRow, colList.ColumnIndex("TRFCYTDCR"), totalTrFCNet, StyleName.RGBStandardIndent, null, null, CellType.Number);
					}
					else
					{
						RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(headerRow, colList.ColumnIndex("TRFCYTDDR"), Math.Abs(totalTrFCNet), StyleName.RGBStandardIndent, null, null, CellType.Number);
					}
					if (totalAccFCNet >= 0m)
					{
						RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(headerRow, colList.ColumnIndex("AccFCYTDCR"), totalAccFCNet, StyleName.RGBStandardIndent, null, null, CellType.Number);
					}
					else
					{
						RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(headerRow, colList.ColumnIndex("AccFCYTDDR"), Math.Abs(totalAccFCNet), StyleName.RGBStandardIndent, null, null, CellType.Number);
					}
					if (jnCounter < fcBreakdownRows.Count)
					{
						headerRow.AddRange(fcBreakdownRows[jnCounter++]);
					}
					RenveFen.Data.Helpers.CreateHelper.AddRow(rowList, rowIndex++, null, true, null, true, null, key.JournalType, null, 2, null, headerRow);
					headerRow = new CellList();
					// The closing row names the grouping's journal type in the Item column. In
					// this branch it may also carry a rate row.
					RenveFen.Data.Helpers.CreateHelper.AddCell(headerRow, colList.ColumnIndex("Item"), key.JournalType, StyleName.CLJournalType, null, null, CellType.SubAccount);
					if (jnCounter < fcBreakdownRows.Count)
					{
						headerRow.AddRange(fcBreakdownRows[jnCounter++]);
					}
					RenveFen.Data.Helpers.CreateHelper.AddRow(rowList, rowIndex++, null, true, null, true, null, key.JournalType, null, null, null, headerRow);
				}
				else
				{
					// The local-only branch has no N/A case. Its skip test already requires a
					// non-zero local debit total, so a grouping that reaches the rows always has
					// local values to show.
					decimal totalTrydr = 0m;
					decimal totalTrycr = 0m;
					decimal totalAccydr = 0m;
					decimal totalAccycr = 0m;
					if (items.Item1 != null)
					{
						foreach (TRJournalItem trItem in items.Item1)
						{
							cjs.FilterItem(trItem.CompanyJournalID);
							totalTrydr += trItem.DRValue;
							totalTrycr += trItem.CRValue;
						}
					}
					if (items.Item2 != null)
					{
						foreach (TaxJournalItem taxItem in items.Item2)
						{
							CompanyJournal itemJournal = cjs.FilterItem(taxItem.CompanyJournalID);
							if (CalculationLogic.REGEX_NEWJN.IsMatch(itemJournal.Code))
							{
								totalAccydr += taxItem.DRValue;
								totalAccycr += taxItem.CRValue;
							}
							else
							{
								totalAccydr += taxItem.YearToDateDRValue;
								totalAccycr += taxItem.YearToDateCRValue;
							}
						}
					}
					// Example: with decimals = 2, a tax-return debit total of 0.003 and an accrual
					// debit total of 0 skip the grouping, even if the credit totals are large.
					if (Math.Round(totalTrydr, decimals) == 0.0m && Math.Round(totalAccydr, decimals) == 0.0m)
					{
						continue;
					}
					// The currency header here covers only the six local value columns. Unlike the
					// FC branch, it passes no journal type.
					if (!done)
					{
						headerRow = new CellList();
						RenveFen.Data.Helpers.CreateHelper.AddCell<string>(RenveFen.Data.Helpers.CreateHelper.AddCell<string>(RenveFen.Data.Helpers.CreateHelper.AddCell<string>(RenveFen.Data.Helpers.CreateHelper.AddCell<string>(RenveFen.Data.Helpers.CreateHelper.AddCell<string>(RenveFen.Data.Helpers.CreateHelper.AddCell<string>(headerRow, colList.ColumnIndex("DiffYTDDR"), local.CurrencyCode, StyleName.RGBPrintColumnHeaders2), colList.ColumnIndex("DiffYTDCR"), local.CurrencyCode, StyleName.RGBPrintColumnHeaders2), colList.ColumnIndex("TRYTDDR"), local.CurrencyCode, StyleName.RGBPrintColumnHeaders2), colList.ColumnIndex("TRYTDCR"), local.CurrencyCode, StyleName.RGBPrintColumnHeaders2), colList.ColumnIndex("AccYTDDR"), local.CurrencyCode, StyleName.RGBPrintColumnHeaders2), colList.ColumnIndex("AccYTDCR"), local.CurrencyCode, StyleName.RGBPrintColumnHeaders2);
						RenveFen.Data.Helpers.CreateHelper.AddRow(rowList, rowIndex++, null, true, true, true, null, null, null, null, null, headerRow);
						done = true;
					}
					else
					{
						RenveFen.Data.Helpers.CreateHelper.AddRow(rowList, rowIndex++, null, true);
					}
					decimal totalNet = 0m;
					decimal totalTrNet = 0m;
					decimal totalAccNet = 0m;
					// The same journal-code rule as the FC branch decides the difference and
					// tax-return nets. totalAccNet is the accrual debit total on both paths.
					if (cj.Code.StartsWith("JN_01") || cj.Code.StartsWith("JN_02"))
					{
						totalNet = totalTrydr - totalAccydr;
						totalTrNet = totalTrydr;
						totalAccNet = totalAccydr;
					}
					else
					{
						totalNet = totalTrydr;
						totalTrNet = totalTrydr + totalAccydr;
						totalAccNet = totalAccydr;
					}
					headerRow = new CellList();
					RenveFen.Data.Helpers.CreateHelper.AddCell(headerRow, colList.ColumnIndex("Item"), key.DRJournal, null, null, null, CellType.SubAccount, cj.CompanyJournalID);
					// The sign handling matches the FC branch: a value of zero or more goes to Dr
					// in debit style, with plain indent for exactly zero, and a negative goes to
					// Cr as its absolute value.
					if (totalNet >= 0m)
					{
						StyleName cellStyle = StyleName.StandardDebitLeftIndent;
						if (totalNet == 0m)
						{
							cellStyle = StyleName.RGBStandardIndent;
						}
						RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(headerRow, colList.ColumnIndex("DiffYTDDR"), totalNet, cellStyle, null, null, CellType.Number);
					}
					else
					{
						RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(headerRow, colList.ColumnIndex("DiffYTDCR"), Math.Abs(totalNet), StyleName.StandardCreditLeftIndent, null, null, CellType.Number);
					}
					if (totalTrNet >= 0m)
					{
						StyleName cellStyle = StyleName.StandardDebitLeftIndent;
						if (totalTrNet == 0m)
						{
							cellStyle = StyleName.RGBStandardIndent;
						}
						RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(headerRow, colList.ColumnIndex("TRYTDDR"), totalTrNet, cellStyle, null, null, CellType.Number);
					}
					else
					{
						RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(headerRow, colList.ColumnIndex("TRYTDCR"), Math.Abs(totalTrNet), StyleName.StandardCreditLeftIndent, null, null, CellType.Number);
					}
					if (totalAccNet >= 0m)
					{
						StyleName cellStyle = StyleName.StandardDebitLeftIndent;
						if (totalAccNet == 0m)
						{
							cellStyle = StyleName.RGBStandardIndent;
						}
						RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(headerRow, colList.ColumnIndex("AccYTDDR"), totalAccNet, cellStyle, null, null, CellType.Number);
					}
					else
					{
						RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(headerRow, colList.ColumnIndex("AccYTDCR"), Math.Abs(totalAccNet), StyleName.StandardCreditLeftIndent, null, null, CellType.Number);
					}
					RenveFen.Data.Helpers.CreateHelper.AddRow(rowList, rowIndex++, null, true, null, true, null, key.JournalType, null, 1, null, headerRow);
					headerRow = new CellList();
					// The credit row puts the same magnitudes on the opposite side, in the plain
					// indent style, with the journal id offset by 10000 as in the FC branch.
					RenveFen.Data.Helpers.CreateHelper.AddCell(headerRow, colList.ColumnIndex("Item"), key.CRJournal, null, null, null, CellType.SubAccount, cj.CompanyJournalID + 10000L);
					if (totalNet >= 0m)
					{
						RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(headerRow, colList.ColumnIndex("DiffYTDCR"), totalNet, StyleName.RGBStandardIndent, null, null, CellType.Number);
					}
					else
					{
						RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(headerRow, colList.ColumnIndex("DiffYTDDR"), Math.Abs(totalNet), StyleName.RGBStandardIndent, null, null, CellType.Number);
					}
					if (totalTrNet >= 0m)
					{
						RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(headerRow, colList.ColumnIndex("TRYTDCR"), totalTrNet, StyleName.RGBStandardIndent, null, null, CellType.Number);
					}
					else
					{
						RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(headerRow, colList.ColumnIndex("TRYTDDR"), Math.Abs(totalTrNet), StyleName.RGBStandardIndent, null, null, CellType.Number);
					}
					if (totalAccNet >= 0m)
					{
						RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(headerRow, colList.ColumnIndex("AccYTDCR"), totalAccNet, StyleName.RGBStandardIndent, null, null, CellType.Number);
					}
					else
					{
						RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(headerRow, colList.ColumnIndex("AccYTDDR"), Math.Abs(totalAccNet), StyleName.RGBStandardIndent, null, null, CellType.Number);
					}
					RenveFen.Data.Helpers.CreateHelper.AddRow(rowList, rowIndex++, null, true, null, true, null, key.JournalType, null, 2, null, headerRow);
					headerRow = new CellList();
					// The label row here uses CellType.Normal, where the FC branch uses
					// SubAccount, and it never carries a rate row.
					RenveFen.Data.Helpers.CreateHelper.AddCell(headerRow, colList.ColumnIndex("Item"), key.JournalType, StyleName.CLJournalType, null, null, CellType.Normal);
					RenveFen.Data.Helpers.CreateHelper.AddRow(rowList, rowIndex++, null, true, null, true, null, key.JournalType, null, null, null, headerRow);
				}
			}
			// Print settings fix one heading column and two heading rows.
			PrintData pd = new PrintData
			{
				HeadingColumns = 1,
				HeadingRows = 2
			};
			// The grid combines the global style list with the column and row lists built above.
			RenveFen.Data.Grid.Grid rg = new RenveFen.Data.Grid.Grid
			{
				PrintData = pd,
				Styles = (await GlobalLogic.GetGlobalStyleList(db)),
				Columns = colList,
				Rows = rowList
			};
			// The descriptor list "d" receives ten records in this order. curr is a fresh
			// CurrentCalculation with nothing set here. The grid is returned beside the list as
			// the second part of the result.
			XmlList xl = new XmlList("d");
			xl.Add(desc);
			xl.Add(newLock);
			xl.Add(calcOptions);
			xl.Add(curr);
			xl.Add(trYear);
			xl.Add(comp);
			xl.Add(grps);
			xl.Add(loc);
			xl.Add(func);
			xl.Add(twb);
			return new GridResult(xl, rg);
		}
	}
}
