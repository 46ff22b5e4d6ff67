/*
 * Builds the grid and accompanying data list for the opening-balance screen of a company's current
 * or income tax liability, for one tax period. It first loads the calculation, company, period,
 * opening-balance header and items, currencies, related headers, trial balance and lock state.
 * Roles and the lock then set editability and column flags. It then lays out an Item column, a
 * Totals column and one column per tax year from the opening-balance history. The rows are a
 * heading, column headings, one row per calculation group and a total row. The result pairs the
 * XmlList "d" of metadata objects with the Grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using RenveFen.Logic.Services;
using Company = RenveFen.Framework.Model.Entities.Company;
using Currency = RenveFen.Framework.Model.Entities.Currency;
using Group = RenveFen.Framework.Model.Entities.Group;
using Journal = RenveFen.Framework.Model.Entities.TaxJournalHeader;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;
using User = RenveFen.Framework.Model.Entities.User;
using Workbook = RenveFen.Data.Workbook;

namespace RenveFen.Logic
{
	public static partial class CTLLogic
	{
		public static async Task<GridResult> CreateCTLOBXML(IRenveFenDbContext db, IServerVersionInfoService serverVersionInfoService, int taxPeriodId, LockInfo lockInfo, string[] roles)
		{
			CalcHeader thisCalculation = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodId);
			Company thisCompany = await DatabaseSelector.SelectCompany(db, thisCalculation.CompanyId);
			TaxPeriod thisTaxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodId);
			TaxYear firstTaxYear = DatabaseSelector.SelectTaxYear(db, thisTaxPeriod.TaxYearID);
			CalcHeader firstCalculation = await DatabaseSelector.SelectCalcHeaderFirstByCompany(db, thisCompany.CompanyID);
			CTL_Header obCTLHeader = DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, taxPeriodId);
			// addColumn is true only when this period holds the company's first calculation and
			// the CTL header's CreatedByUserID is zero; it later drives the last year column's
			// flags.
			bool addColumn = taxPeriodId == firstCalculation.TaxPeriodId && obCTLHeader.CreatedByUserID == 0;
			CTL_OB obCTL = DatabaseSelector.SelectCTLOBHeaderByCompany(db, thisCompany.CompanyID);
			List<CTLOBItem> obCTLItems = DatabaseSelector.SelectCTLOBItems(db, obCTL.CTLOBHeaderID);
			CalculationTemplate calculationTemplate = DatabaseSelector.SelectCalculationTemplateByCompanyAndName(db, thisCompany.CompanyID, "Current Tax Liability");
			List<CalculationGroup> calculationGroups = DatabaseSelector.SelectCalculationGroupsByTemplate(db, calculationTemplate.CalculationTemplateID);
			List<CalcItemCTLOB> calcItemList = FetchHelper.SelectCalculationItemsCTLOBByCTLOBHeader(db, obCTL.CTLOBHeaderID);
			Journal thisJournal = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, thisCalculation.Id);
			DDTHeader ddtHeader = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, thisCompany.CompanyID, taxPeriodId);
			DISBSHeader disHeader = DatabaseSelector.SelectDISBSHeaderByCompanyTaxPeriod(db, thisCompany.CompanyID, taxPeriodId);
			GLRHeader glrHeader = DatabaseSelector.SelectGLRHeaderByCompanyTaxPeriod(db, thisCompany.CompanyID, thisTaxPeriod.TaxPeriodID);
			List<Group> groups = await FetchHelper.SelectGroupsByCompany(db, thisCompany.CompanyID);
			IEnumerable<CalculationState> calculationStates = DatabaseSelector.SelectAllCalculationStates(db);
			CalculationState currentState = calculationStates.FilterItem(thisCalculation.CalculationStateId);
			List<TaxYear> taxYearList = FetchHelper.SelectTaxYearsForCTLOBHistoryByCTLOBHeader(db, obCTL.CTLOBHeaderID);
			TaxPeriod taxPeriodNext = FetchHelper.SelectTaxPeriodNextByTaxPeriod(db, thisTaxPeriod);
			CalcHeader calculationNext = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodNext.TaxPeriodID);
			CalculationState calculationNextState = calculationStates.FilterItem(calculationNext.CalculationStateId);
			bool isOCIEquityChangeApplicableToAccrualCalculation = serverVersionInfoService.IsOCIEquityChangeApplicableToAccrualCalculation(thisTaxPeriod);
			// The opening balance shown comes from group CTL_A's item for the last tax year in the
			// history list, so this list is expected to hold at least one year.
			TaxYear lastTaxYear = taxYearList.LastOrDefault();
			CalculationGroup obCalcGroup = calculationGroups.FilterByCode("CTL_A");
			CTLOBItem obItem = obCTLItems.FilterByGroupAndTaxYear(obCalcGroup.CalculationGroupID, lastTaxYear.TaxYearID);
			CompanyCurrency lcObject = FetchHelper.SelectLC(db, thisCompany.CompanyID, thisTaxPeriod.EndDate);
			Currency lc = DatabaseSelector.SelectCurrency(db, lcObject.CurrencyID);
			CompanyCurrency fcObject = FetchHelper.SelectFC(db, thisCompany.CompanyID, thisTaxPeriod.EndDate);
			Currency fc = DatabaseSelector.SelectCurrency(db, fcObject.CurrencyID);
			// The returned value is not kept; the call is awaited before any currency-dependent
			// data is built.
			await GlobalLogic.FetchExchangeRate(db, thisTaxPeriod.TaxPeriodID, lcObject.CurrencyID, fcObject.CurrencyID);
			DateTime fcValidDate = await ManagerLogic.GetFCValidDate(db);
			// For example, a period starting on or after the FC valid date sets NewFCValid true; a
			// period starting one day earlier leaves it false.
			bool newFCValid = thisTaxPeriod.StartDate >= fcValidDate;

			// Rendered Workbook
			RenderedWorkbookContainer rwCont = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(
				db, "TP", thisTaxPeriod.TaxPeriodID, lockInfo.UserID);

			// CBC needs both the date check against the calculation's creation date and the
			// company's UseCBC flag.
			bool allowCBC = await ManagerLogic.IsCBCValid(db, thisCalculation.DateCreated) && thisCompany.UseCBC;
			Group groupCBC = DatabaseSelector.SelectGroupForCBC(db);
			IEnumerable<CompanyIncomeCategory> incomeCategories = FetchHelper.SelectIncomeCategoriesByCalculation(db, thisCalculation.Id);
			// A category counts when IsRefined holds any value, true or false; only a null leaves
			// it out.
			bool containsEitherRefined = incomeCategories.Any(cic => cic.IsRefined.HasValue);
			bool allowRoyalty = await ManagerLogic.IsRoyaltyValid(db, thisCalculation.DateCreated) && thisCompany.UseRoyalty;
			// Royalty data is reported available only when royalty is allowed and at least one
			// income category has IsRefined set.
			bool royaltyAvailable = allowRoyalty && containsEitherRefined;

			MergedReport trialBalance = await DatabaseSelector.SelectLatestTrialBalanceByCalculationTypeAndID(db, "TP", taxPeriodId);
			bool editable = false;
			// The next period's locked state is passed on as the RolledBack option.
			bool nextCalcLocked = calculationNextState.StateName == "Locked";
			(var hasLock, var lockTuple) = await AccessLogic.TryGetLock(db, lockInfo);
			// The lock holder is looked up whether or not this user got the lock, so the display
			// name is always filled.
			User lockUser = await DatabaseSelector.SelectUser(db, lockTuple.CreatedByUserID);
			// editable stays false unless the lock is held; only then are the roles checked
			// through IsCalculationEditable.
			if (hasLock)
			{
				editable = await IsCalculationEditable(db, taxPeriodId, roles);
			}

			bool captureOnly = roles.Length == 1 && roles.Contains("Preparer (Capture Only)");

			string percentageFormat = await GlobalLogic.CreatePercentageFormat(db);
			var calcInfo = new CalcType { PercentageFormat = percentageFormat, Value = "CTL" };
			calcInfo.NumberFormat = await GlobalLogic.CreateNumberFormat(db);
			calcInfo.ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db);
			var lockRenveFenLock = new RenveFen.Data.Lock
			{
				UserName = $"{lockUser.FirstName} {lockUser.LastName}",
			};
			// LockInfo is empty for the lock holder; other users get a description of the existing
			// lock.
			lockRenveFenLock.LockInfo = hasLock ? string.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, lockTuple);
			lockRenveFenLock.LockExpiry = LockLogic.GetLockExpiry(lockTuple);
			var lockInitData = InitHelper.CopyFrom(lockRenveFenLock, lockTuple);

			string title = isOCIEquityChangeApplicableToAccrualCalculation
				? "CTL O/B"
				: "ITL O/B";
			// An opening balance that is not yet accepted switches the title to its capture form.
			if (!obCTL.IsAccepted)
			{
				title = isOCIEquityChangeApplicableToAccrualCalculation
					? "CTL - Capture O/B"
					: "ITL - Capture O/B";
			}

			// Availability flags are derived from nonzero IDs or creator IDs of the loaded records
			// and from group counts.
			var calcOptions = new GeneralCalcOptions
			{
				Editable = editable,
				Title = $"{title} - [{thisCompany.CompanyName} - {thisTaxPeriod.Description}]",
				State = currentState.StateName,
				RolledBack = nextCalcLocked,
				NewFCValid = newFCValid,
				AllowFC = false,
				AllowReviewComments = false,
				GLRAvailable = glrHeader.GLRHeaderID != 0,
				CBCAvailable = allowCBC,
				TBAvailable = trialBalance.CreatedByUserID != 0,
				AllowRoyalty = allowRoyalty,
				RoyaltyAvailable = royaltyAvailable,
				GroupsAvailable = groups.Count > 0,
				GroupCBCAvailable = groupCBC.GroupID != 0,
				IncludeReviewStage = thisCompany.IncludeReviewStage
			};
				// One Item per group goes into the "gl" list; Convert.ToInt32 throws
				// FormatException if a group's Xmlkey is not numeric.
				XmlList calcNotes = new XmlList("gl");
				groups.ForEach(g =>
					calcNotes.Add(
						new Item
						{
							CalcID = Convert.ToInt32(g.Xmlkey),
							GroupDescription = g.Description
						})
				);
			decimal newClosingBalance = obCTLItems.FilterClosingBalance();
			decimal fcClosingBalance = obCTLItems.FilterFCClosingBalance();
			var ctlObInfo = new CTL
			{
				OpeningBalance = obItem.Value,
				ClosingBalance = newClosingBalance,
				FCOpeningBalance = obItem.FCValue,
				FCClosingBalance = fcClosingBalance
			};
				// Without a last accepted tax year, a blank TaxYear is copied into the data list
				// instead.
				var lastTaxYearByOB = new TaxYear();
				if (obCTL.LastAcceptedTaxYearID.HasValue)
					lastTaxYearByOB = taxYearList.FilterItem(obCTL.LastAcceptedTaxYearID.Value);

			var cl = new ColumnList();
			bool deleteColumn = true;
			// deleteColumn ends true only with two or more tax years, addColumn true and an
			// Approver or Reviewer role; for example three years, addColumn true and Reviewer
			// gives true, while one year gives false.
			if (taxYearList.Count <= 1)
			{
				deleteColumn = false;
			}
			else if (!(addColumn && (roles.Contains("Approver") || roles.Contains("Reviewer"))))
			{
				deleteColumn = false;
			}
			var colIndex = 0;
			// Item takes index 0 and Totals index 1, so tax year columns start at index 2, each
			// named by its TaxYearID.
			cl.AddColumn<string>(colIndex++, "Item", 200, default(Column.ColumnTypes), 50, 10, null, null, null, null, true, true, DataGridViewColumnSortMode.NotSortable)
				.AddColumn<decimal>(colIndex++, "Totals", 70, default(Column.ColumnTypes), 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
			F.DoTimes(0, taxYearList.Count, taxYear =>
			{
				// Only the column for the last list entry can receive the addColumn and
				// deleteColumn flags, and the addColumn one also needs the next calculation to be
				// unlocked.
				var isLastYear = taxYear == taxYearList.Count - 1;
				cl.AddColumn<decimal>(colIndex++, taxYearList[taxYear].TaxYearID.ToString(), 70, default(Column.ColumnTypes), 50, 10, null, null, null,
					isLastYear && !nextCalcLocked && addColumn, true, isLastYear && deleteColumn, DataGridViewColumnSortMode.NotSortable);
			});
			if (!roles.Contains("Preparer") && !roles.Contains("Preparer (Capture Only)") && !roles.Contains("Reviewer") && !roles.Contains("Approver"))
			{
				editable = false;
			}
			// Totals are keyed by TaxYearID and seeded with zero so the group loop can add to
			// them.
			var totals = new Dictionary<int, decimal>();
			var ppTotals = new Dictionary<int, decimal>();
			taxYearList.ForEach(tyl =>
			{
				totals[tyl.TaxYearID] = 0;
				ppTotals[tyl.TaxYearID] = 0;
			});
			bool addDeleteAllowed = false;
			if (roles.Contains("Preparer") || roles.Contains("Reviewer") || roles.Contains("Approver"))
			{
				addDeleteAllowed = true;
			}
			if (!addColumn)
			{
				addDeleteAllowed = false;
			}

			var rl = new RowList();
			var cellList = new CellList();
			var currentRow = 0;

			// The accrual setting picks between the current and income tax liability heading.
			string name = isOCIEquityChangeApplicableToAccrualCalculation 
				? "Current Tax Liability - Opening Balance" 
				: "Income Tax Liability - Opening Balance";
			// Row 0 is the heading with company and period.
			cellList.AddCell<string>(cl.ColumnIndex("Item"), $"{name} - [{thisCompany.CompanyName} - {thisTaxPeriod.Description}]", StyleName.Heading, cl.Count, null, null, null, true, null, null, null, null, default(IndicatorAlignment));
			rl.AddRow(currentRow++, null, true, true, true, null, null, null, null, null, cellList, null);
			cellList = new CellList();
			// Row 1 holds the column headings.
			cellList.AddCell<string>(cl.ColumnIndex("Totals"), "Totals", StyleName.ColumnHeading, null, null, CellType.Heading, -102, true, null, null, null, null, default(IndicatorAlignment));
			taxYearList.ForEach(tyl =>
			{
				var currYearFormat = new StringBuilder();
				// Every year column shows the same heading text, built from the current period's
				// description rather than the column's own year.
				currYearFormat.Append($"Tax Period: {thisTaxPeriod.Description}\n");
				currYearFormat.Append($"Closing CY LC\n");
				currYearFormat.Append($"Closing CY FC\n");
				currYearFormat.Append($"YOY Movement");
				cellList.AddCell<string>(cl.ColumnIndex(tyl.TaxYearID.ToString()), currYearFormat.ToString(), StyleName.ColumnHeading, null, null, CellType.Text, -101, true, null, null, null, null, default(IndicatorAlignment));
			});
			rl.AddRow(currentRow++, null, true, true, true, null, null, null, null, null, cellList, null);
			var wroteCurrencies = false;
			// Each calculation group gets one row with a cell per tax year.
			calculationGroups.ForEach(cg =>
			{
				cellList = new CellList();
				cellList.AddCell<string>(cl.ColumnIndex("Item"), $"{cg.Code} {cg.Description}", StyleName.Label, null, null, CellType.Text, cg.CalculationGroupID, true, null, null, null, null, default(IndicatorAlignment));
				taxYearList.ForEach(
					tyl =>
					{
						var item = obCTLItems.FilterByGroupAndTaxYear(cg.CalculationGroupID, tyl.TaxYearID);
						totals[tyl.TaxYearID] += item.Value;
						// The cell shows OCIValue for equity-movement years, but the total always
						// adds Value; with Value 100 and OCIValue 40, the cell shows 40 while the
						// year total grows by 100.
						cellList.AddCell<decimal>(cl.ColumnIndex(tyl.TaxYearID.ToString()), tyl.IsEquityMovement ? item.OCIValue : item.Value, StyleName.Amount, null, null, CellType.Number, cg.CalculationGroupID, true, null, null, null, null, default(IndicatorAlignment));
					});
				rl.AddRow(currentRow++, null, true, true, true, null, null, null, null, null, cellList, null);
				wroteCurrencies = true;
			});
			// A spacer row with no cells separates the group rows from the total row.
			rl.AddRow(currentRow++, null, true, null, null, null, null, null, null, null, null, null);
			cellList = new CellList();
			cellList.AddCell(cl.ColumnIndex("Item"), "Total", StyleName.TotalLabel, null, null, CellType.Text, null, true, null, null, null, null, default(IndicatorAlignment), null);
			// grandTotal is the sum of the per-year totals; for example 150 and 250 give 400 in
			// the Totals column of the last row, while group rows leave that column empty.
			decimal grandTotal = 0;
			if (taxYearList.Count > 0)
			{
				taxYearList.ForEach(tyl =>
				{
					grandTotal += totals[tyl.TaxYearID];
					cellList.AddCell<decimal>(cl.ColumnIndex(tyl.TaxYearID.ToString()), totals[tyl.TaxYearID], StyleName.Total, null, null, CellType.Number, null, true, null, null, null, null, default(IndicatorAlignment));
				});
			}

			cellList.AddCell(cl.ColumnIndex("Totals"), grandTotal, StyleName.Total, null, null, CellType.Number, null, true, null, null, null, null, default(IndicatorAlignment), null);
			// currentRow is not advanced because the total row is the last one.
			rl.AddRow(currentRow, null, true, null, true, null, null, null, null, null, cellList, null);

			// Columns and rows are sorted by index before they go into the grid.
			cl.Sort();
			rl.Sort();

			// Two heading rows and one heading column match rows 0–1 and the Item column.
			var printData = new PrintData { HeadingColumns = 1, HeadingRows = 2, Landscape = true};
			RenveFenStyleList styleList = await GlobalLogic.GetGlobalStyleList(db);
			// The order here sets the order of the serialized data items; the workbook ID comes
			// from the rendered workbook cache, and the "wcl" and "wml" lists are sent empty.
			var dataItems = new XmlList("d")
			{
				calcInfo,
				lockInitData,
				calcOptions,
				InitHelper.CopyFrom(new CurrentCalculation(), thisCalculation),
				InitHelper.CopyFrom(new NextCalculation { StateName = calculationNextState.StateName }, calculationNext),
				InitHelper.CopyFrom(new RenveFen.Data.TaxPeriod(), thisTaxPeriod),
				InitHelper.CopyFrom(new RenveFen.Data.TaxYear(), firstTaxYear),
				InitHelper.CopyFrom(new RenveFen.Data.Company(), thisCompany),
				InitHelper.CopyFrom(new RenveFen.Data.Journal(), thisJournal),
				calcNotes,
				InitHelper.CopyFrom(ctlObInfo, obCTLHeader, obCTL),
				InitHelper.CopyFrom(new RenveFen.Data.TaxYear(), lastTaxYearByOB),
				InitHelper.CopyFrom(new DDT(), ddtHeader),
				InitHelper.CopyFrom(new DISBS(), disHeader),
				InitHelper.CopyFrom(new GLR(), glrHeader),
				InitHelper.CopyFrom(new LocalCurrency(), lc),
				InitHelper.CopyFrom(new FunctionalCurrency(), fc),
				new Workbook { ID = rwCont.WorkbookId },
				new XmlList("wcl"),
				new XmlList("wml")
			};
			// The grid carries the columns, rows, print settings and global styles built above.
			var grid = new Grid { PrintData = printData, Styles = styleList, Columns = cl, Rows = rl };
			return new GridResult(dataItems, grid);
		}
	}
}
