/*
 * Builds the royalty tax liability (RTL) grid for one tax period, together with an XML data
 * payload describing its context. It first loads the calculation and its related headers, items,
 * workbook mappings, lock state and the previous and next periods. It then works out editability
 * from the lock and the roles, builds three fixed columns plus one per history tax year, and emits
 * rows group by group. Each group has a spacer row, a heading or value row, item rows, and for
 * RTL_H a total row placed at an index reserved before its items. Shown values add into per-year
 * totals, which feed the final grand total row.
 */
using System;
using System.Collections.Generic;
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
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CellRange = DevExpress.Spreadsheet.CellRange;
using Company = RenveFen.Framework.Model.Entities.Company;
using Group = RenveFen.Framework.Model.Entities.Group;
using StyleName = RenveFen.Data.Grid.StyleName;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;
using Worksheet = DevExpress.Spreadsheet.Worksheet;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;
using CalculationType = RenveFen.Framework.Model.Entities.CalculationType;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;
using Lock = RenveFen.Framework.Model.Entities.Lock;
using MergedReport = RenveFen.Framework.Model.Entities.MergedReport;
using User = RenveFen.Framework.Model.Entities.User;

namespace RenveFen.Logic
{
    public static partial class RTLLogic
    {
        public static async Task<GridResult> CreateRTLXML(IRenveFenDbContext db, int taxPeriodID, LockInfo lockInfo, params string[] roles)
        {
			// These three are filled only when AccessLogic returns lock details. Otherwise they
			// keep these defaults, and the calculation is treated as not locked by the caller and
			// not editable.
			bool isLocked = false;
			Lock lockInformation = null;
			User user = null;
			CalcHeader calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);
			// Groups the calculation's income categories by RTC income type. The loop below uses
			// this grouping only to check that at least one type has categories.
			Dictionary<RTCLogic.RTCIncomeType, List<CompanyIncomeCategory>> royaltyCICSplit = RTCLogic.GetRoyaltyCICSplit(FetchHelper.SelectIncomeCategoriesByCalculation(db, calcHeader.Id));
			List<RTCLogic.RTCIncomeType> incomeTypes = MiscUtils.GetEnumEnumerable<RTCLogic.RTCIncomeType>().ToList();
			// Iterates over a ToList copy so that income types can be removed from incomeTypes
			// without breaking the enumeration. A type stays in the list only if its split list
			// has at least one category.
			foreach (RTCLogic.RTCIncomeType incomeType in incomeTypes.ToList())
			{
				if (royaltyCICSplit[incomeType].Count == 0)
				{
					incomeTypes.Remove(incomeType);
				}
			}
			// Fails early when no income type has categories, before any of the heavier loading
			// below runs.
			if (incomeTypes.Count == 0)
			{
				throw new NoDataException("There are no income categories marked as refined or unrefined");
			}
			CalculationType calculationType = DatabaseSelector.SelectCalculationTypeByCode(db, "RTL");
			RTLOBHeader rtlOBHeader = DatabaseSelector.SelectRTLOBHeaderByCompany(db, calcHeader.CompanyId);
			RTLHeader rtlHeader = DatabaseSelector.SelectRTLHeaderByTaxPeriod(db, taxPeriodID);
			Company company = await DatabaseSelector.SelectCompany(db, calcHeader.CompanyId);
			TaxPeriod taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodID);
			TaxYear taxYear = DatabaseSelector.SelectTaxYear(db, taxPeriod.TaxYearID);
			DatabaseSelector.SelectCompanyJournalsByCompany(db, company.CompanyID);
			TaxJournalHeader taxJournalHeader = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, calcHeader.Id);
			DatabaseSelector.SelectTaxJournalItemsNonFC(db, taxJournalHeader.TaxJournalHeaderID);
			// The current period's groups and items drive the whole row layout. Every group
			// produces rows, and every item becomes a row under its group.
			List<CalculationGroup> calculationGroups = FetchHelper.SelectCalculationGroupsRTLByHeader(db, rtlHeader.RTLHeaderID);
			List<CalculationItem> calculationItems = FetchHelper.SelectCalculationItemsRTLByRTLHeader(db, rtlHeader.RTLHeaderID);
			DDTHeader ddtHeader = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, company.CompanyID, taxPeriodID);
			DISBSHeader disbsHeader = DatabaseSelector.SelectDISBSHeaderByCompanyTaxPeriod(db, company.CompanyID, taxPeriodID);
			GLRHeader glrHeader = DatabaseSelector.SelectGLRHeaderByCompanyTaxPeriod(db, company.CompanyID, taxPeriod.TaxPeriodID);
			List<Group> listOfGroups = await FetchHelper.SelectGroupsByCompany(db, company.CompanyID);
			List<CalculationState> allCalculationStates = DatabaseSelector.SelectAllCalculationStates(db);
			CalculationState calculationState = EnumerableFilter.FilterItem(allCalculationStates, calcHeader.CalculationStateId);
			List<RTLItem> rtlItems = DatabaseSelector.SelectRTLItems(db, rtlHeader.RTLHeaderID);
			List<CalcReviewComment> reviewComments = DatabaseSelector.SelectCalcReviewCommentsByTaxPeriodAndCalcType(db, taxPeriodID, calculationType.CalculationTypeID);
			// historyTaxYears sets the year columns, their order and the keys of both total
			// dictionaries. The last entry is treated as the latest year.
			List<TaxYear> historyTaxYears = FetchHelper.SelectTaxYearsForRTLHistoryByRTLHeader(db, rtlHeader.RTLHeaderID);
			TaxPeriod previousTaxPeriod = FetchHelper.SelectTaxPeriodPreviousByTaxPeriod(db, taxPeriod);
			RTLHeader previousRTLHeader = DatabaseSelector.SelectRTLHeaderByTaxPeriod(db, previousTaxPeriod.TaxPeriodID);
			List<RTLItem> rtlItemsLast = new List<RTLItem>();
			List<CalculationItem> previousCalculationItems = new List<CalculationItem>();
			List<CalculationGroup> previousCalculationGroups = new List<CalculationGroup>();
			// Previous-period items, calculation items and groups are loaded only when the
			// previous period resolves to a different RTL header. If it resolves to the same
			// header, the three lists stay empty, every "previous value" lookup finds nothing, and
			// highlighting then depends only on whether a value is non-zero.
			if (previousRTLHeader.RTLHeaderID != rtlHeader.RTLHeaderID)
			{
				rtlItemsLast = DatabaseSelector.SelectRTLItems(db, previousRTLHeader.RTLHeaderID);
				previousCalculationItems = FetchHelper.SelectCalculationItemsRTLByRTLHeader(db, previousRTLHeader.RTLHeaderID);
				previousCalculationGroups = FetchHelper.SelectCalculationGroupsRTLByHeader(db, previousRTLHeader.RTLHeaderID);
			}
			// The next period's state is read so that a locked next period can freeze editing here
			// through isLockedInformation.
			TaxPeriod nextTaxPeriod = FetchHelper.SelectTaxPeriodNextByTaxPeriod(db, taxPeriod);
			CalcHeader nextCalcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, nextTaxPeriod.TaxPeriodID);
			CalculationState nextCalculationState = EnumerableFilter.FilterItem(allCalculationStates, nextCalcHeader.CalculationStateId);
			// With no history years, lastTaxYear is a fresh TaxYear with default fields, so the
			// opening item lookup uses its default ID.
			TaxYear lastTaxYear = historyTaxYears.LastOrDefault() ?? new TaxYear();
			// The opening balance sent in rtlData is the RTL_A item of the latest history year.
			CalculationGroup openingGroup = EnumerableFilter.FilterByCode(calculationGroups, "RTL_A");
			RTLItem openingItem = EnumerableFilter.FilterByGroupAndTaxYear(rtlItems, openingGroup.CalculationGroupID, lastTaxYear.TaxYearID);
			// The rendered workbook is fetched for the tax period ("TP") and the requesting user.
			// Its hidden mapping sheet supplies the used rows that cell mapping decisions below
			// rely on.
			RenderedWorkbookContainer renderedWorkbookContainer = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "TP", taxPeriod.TaxPeriodID, lockInfo.UserID);
			List<CellRange> usedRows = new List<CellRange>();
			Worksheet hiddenMappingWorksheet = WorkbookUtils.GetHiddenMappingWorksheet(renderedWorkbookContainer.RenderedWorkbook);
			usedRows = WorkbookUtils.GetUsedRows(hiddenMappingWorksheet);
			List<WorksheetMapping> worksheetMappings = DatabaseSelector.SelectWorksheetMappingsByCalculationTypeAndID(db, "TP", taxPeriodID);
			bool cbcValid = await ManagerLogic.IsCBCValid(db, calcHeader.DateCreated);
			// CBC is offered only when it is valid for the calculation's creation date and the
			// company has UseCBC set.
			bool cbcAvailable = cbcValid && company.UseCBC;
			Group groupCBC = DatabaseSelector.SelectGroupForCBC(db);
			MergedReport trialBalance = await DatabaseSelector.SelectLatestTrialBalanceByCalculationTypeAndID(db, "TP", taxPeriodID);
			bool calculationDataEditableState = false;
			// True when the next period is in the "Locked" state. It is sent as RolledBack and
			// also makes headings and item texts read-only and switches off add and delete on
			// RTL_H rows.
			bool isLockedInformation = nextCalculationState.StateName == "Locked";
			CalculationEditableState calculationEditableState = await CTCLogic.GetCalculationEditableState(db, calcHeader.Id, roles);
			// The lock lookup is told whether the calculation data is still open, which is the
			// inverse of CalculationDataLocked.
			AccessLogic.LockInfoDetails lockInfoDetails = await AccessLogic.GetLockInformation(db, !calculationEditableState.CalculationDataLocked, lockInfo);
			if (lockInfoDetails != null)
			{
				isLocked = lockInfoDetails.LockedByMe;
				lockInformation = lockInfoDetails.LockInformation;
				user = lockInfoDetails.User;
				// Editing starts as allowed only when the current user holds the lock. Holding the
				// lock is necessary but not enough, because the next step can still turn editing
				// off.
				calculationDataEditableState = isLocked;
			}
			if (isLocked)
			{
				// Runs only for the lock holder, so every other user stays read-only whatever
				// their roles are.
				calculationDataEditableState = await CTLLogic.IsCalculationEditable(db, taxPeriodID, roles);
			}
			bool allowReviewComments = CalculationLogic.AreReviewCommentsAllowed(roles, calcHeader.CalculationStateId, allCalculationStates, reviewComments.Count);
			// True only when the user has exactly one role and it is the capture-only preparer
			// role. For example, roles {"Preparer (Capture Only)", "Reviewer"} give false.
			bool captureOnly = roles.Length == 1 && roles.Contains("Preparer (Capture Only)");
			// The same percentage format is reused for every mapped cell through
			// GetMappingDisplayInfo.
			string textRTLPercentageFormat = await GlobalLogic.CreatePercentageFormat(db);
			CalcType calcType = new CalcType
			{
				Value = "RTL",
				NumberFormat = await GlobalLogic.CreateNumberFormat(db),
				PercentageFormat = textRTLPercentageFormat,
				ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db)
			};
			// UserName reads user.FirstName and user.LastName, so it relies on lockInfoDetails
			// having supplied a user.
			RenveFen.Data.Lock lockData = new RenveFen.Data.Lock
			{
				UserName = $"{user.FirstName} {user.LastName}",
				LockInfo = (isLocked ? string.Empty : (await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, lockInformation))),
				LockExpiry = LockLogic.GetLockExpiry(lockInformation)
			}.CopyFrom(lockInformation);
			// The availability flags follow one rule: a loaded record whose ID or creator ID is 0
			// counts as absent. For example, glrHeader.GLRHeaderID == 0 gives GLRAvailable false.
			GeneralCalcOptions calcOptions = new GeneralCalcOptions
			{
				Editable = calculationDataEditableState,
				Title = $"RTL - [{company.CompanyName} - {taxPeriod.Description}]",
				State = calculationState.StateName,
				RolledBack = isLockedInformation,
				NewFCValid = true,
				AllowFC = false,
				AllowReviewComments = allowReviewComments,
				GLRAvailable = (glrHeader.GLRHeaderID != 0),
				CBCAvailable = cbcAvailable,
				TBAvailable = (trialBalance.CreatedByUserID != 0),
				AllowRoyalty = true,
				RoyaltyAvailable = true,
				GroupsAvailable = (listOfGroups.Count > 0),
				GroupCBCAvailable = (groupCBC.GroupID != 0),
				IncludeReviewStage = company.IncludeReviewStage
			};
			RenveFen.Data.CurrentCalculation currentCalculation = new RenveFen.Data.CurrentCalculation().CopyFrom(calcHeader);
			RenveFen.Data.CurrentCalculation nextCalculation = new RenveFen.Data.NextCalculation
			{
				StateName = nextCalculationState.StateName
			}.CopyFrom(nextCalcHeader);
			RenveFen.Data.TaxPeriod taxPeriodData = new RenveFen.Data.TaxPeriod().CopyFrom(taxPeriod);
			RenveFen.Data.TaxYear taxYearData = new RenveFen.Data.TaxYear().CopyFrom(taxYear);
			RenveFen.Data.Company companyData = new RenveFen.Data.Company().CopyFrom(company);
			RenveFen.Data.Journal journalData = new RenveFen.Data.Journal().CopyFrom(taxJournalHeader);
			// Each company group is copied into the "gl" list in the order FetchHelper returned
			// them.
			XmlList groupList = new XmlList("gl");
			foreach (Group group in listOfGroups)
			{
				RenveFen.Data.Group groupData = new RenveFen.Data.Group().CopyFrom(group);
				groupList.Add(groupData);
			}
			// The closing balance comes from all RTL items of the current header. The opening
			// balance comes only from the RTL_A item of the latest history year.
			decimal closingBalance = EnumerableFilter.FilterClosingBalance(rtlItems);
			RenveFen.Data.RTL rtlData = new RenveFen.Data.RTL
			{
				OpeningBalance = openingItem.Value,
				ClosingBalance = closingBalance
			}.CopyFrom(rtlHeader, rtlOBHeader);
			TaxYear lastAcceptedTaxYear = new TaxYear();
			// The last accepted tax year is looked up only among the history years. Without an ID
			// it stays a fresh TaxYear, and the RTL_C date comparison below then uses its default
			// dates.
			if (rtlOBHeader.LastAcceptedTaxYearID.HasValue)
			{
				lastAcceptedTaxYear = EnumerableFilter.FilterItem(historyTaxYears, rtlOBHeader.LastAcceptedTaxYearID.Value);
			}
			RenveFen.Data.TaxYear lastAcceptedTaxYearData = new RenveFen.Data.TaxYear().CopyFrom(lastAcceptedTaxYear);
			RenveFen.Data.DDT ddtData = new RenveFen.Data.DDT().CopyFrom(ddtHeader);
			RenveFen.Data.DISBS disbsData = new RenveFen.Data.DISBS().CopyFrom(disbsHeader);
			RenveFen.Data.GLR glrData = new RenveFen.Data.GLR().CopyFrom(glrHeader);
			RenveFen.Data.Workbook workbookData = new RenveFen.Data.Workbook
			{
				ID = renderedWorkbookContainer.WorkbookId
			};
			// Turns each non-empty used row of the hidden mapping sheet into a worksheet cell
			// entry, with the row index as its ID.
			XmlList worksheetCellList = new XmlList("wcl");
			foreach (CellRange usedRow in usedRows)
			{
				if (!WorkbookUtils.IsSpecialRowEmpty(usedRow))
				{
					int topRowIndex = usedRow.TopRowIndex;
					// Takes the formula text of the row's first cell and drops its first
					// character, so "=Sheet1!B4" becomes "Sheet1!B4". The cell must hold a
					// formula, because Remove(0, 1) on an empty string throws.
					string sheetLocation = Convert.ToString(usedRow[0, 0].Formula).Remove(0, 1);
					// The second cell's value gives the readable location name for the same row.
					string locationName = Convert.ToString(usedRow[0, 1].Value);
					RenveFen.Data.WorksheetCell worksheetCell = new RenveFen.Data.WorksheetCell
					{
						ID = topRowIndex,
						SheetLocation = sheetLocation,
						LocationName = locationName
					};
					worksheetCellList.Add(worksheetCell);
				}
			}
			XmlList worksheetMappingList = new XmlList("wml");
			foreach (WorksheetMapping worksheetMapping in worksheetMappings)
			{
				RenveFen.Data.WorksheetMapping worksheetMappingData = new RenveFen.Data.WorksheetMapping().CopyFrom(worksheetMapping);
				worksheetMappingList.Add(worksheetMappingData);
			}
			ColumnList columns = new ColumnList();
			bool allowAddColumn = false;
			bool allowDeleteColumn = false;
			int columnIndex = 0;
			// The calls are nested, and C# evaluates arguments left to right, so the innermost
			// call runs first. This gives Item index 0, SpacerReviewComment index 1 and Totals
			// index 2, and the first year column starts at 3.
			RenveFen.Data.Helpers.CreateHelper.AddColumn<decimal>(
				RenveFen.Data.Helpers.CreateHelper.AddColumn<string>(
					RenveFen.Data.Helpers.CreateHelper.AddColumn<string>(columns, columnIndex++, "Item", 200, default(Column.ColumnTypes), 50, 10, null, null, null, null, true, true, DataGridViewColumnSortMode.NotSortable),
					columnIndex++, "SpacerReviewComment", 25, Column.ColumnTypes.HeaderBlank, 25, 25, null, "blank", null, null, true, null, DataGridViewColumnSortMode.NotSortable),
				columnIndex++, "Totals", 70, default(Column.ColumnTypes), 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
			// Adds one decimal column per history year. The year's Description is the column's
			// header text, and cells later find the column by that text through ColumnIndex.
			for (int yearIndex = 0; yearIndex < historyTaxYears.Count; yearIndex++)
			{
				TaxYear historyTaxYear = historyTaxYears[yearIndex];
				string description = historyTaxYear.Description;
				AddDeleteColumn addDeleteColumn = new AddDeleteColumn
				{
					Add = allowAddColumn,
					Delete = false
				};
				// Only the last, most recent year column can carry a Delete flag. Because
				// allowAddColumn and allowDeleteColumn are false here, every year column gets Add
				// and Delete false.
				if (yearIndex == historyTaxYears.Count - 1)
				{
					addDeleteColumn.Delete = allowDeleteColumn;
				}
				RenveFen.Data.TaxYear historyTaxYearData = new RenveFen.Data.TaxYear().CopyFrom(historyTaxYear);
				IXmlGenerator columnLocalData = new RenveFen.Data.Grid.LocalData(addDeleteColumn, historyTaxYearData);
				RenveFen.Data.Helpers.CreateHelper.AddColumn<decimal>(columns, columnIndex++, description, 70, default(Column.ColumnTypes), 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable, columnLocalData);
			}
			// Both dictionaries hold a zero entry for every history year before any += runs,
			// because += on a missing key throws. Their keys come only from historyTaxYears.
			Dictionary<int, decimal> yearTotals = new Dictionary<int, decimal>();
			Dictionary<int, decimal> historyTotals = new Dictionary<int, decimal>();
			foreach (TaxYear historyTaxYear in historyTaxYears)
			{
				yearTotals[historyTaxYear.TaxYearID] = 0m;
				historyTotals[historyTaxYear.TaxYearID] = 0m;
			}
			bool canAddDelete = false;
			// Add and delete on RTL_H item rows need one of these three roles on top of
			// editability. Capture-only preparers and external reviewers never get them.
			if (roles.Contains("Preparer") || roles.Contains("Reviewer") || roles.Contains("Approver"))
			{
				canAddDelete = true;
			}
			RowList rows = new RowList();
			CellList cells = new CellList();
			int rowIndex = 0;
			cells = new CellList();
			string title = $"Royalty Tax Liability - [{company.CompanyName} - {taxPeriod.Description}]";
			// The title cell goes in the Item column and passes columns.Count. That is three fixed
			// columns plus one per history year, so with four years it passes 7.
			RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("Item"), title, StyleName.Empty, columns.Count, null, null, null, true, null, null, null, null, default(IndicatorAlignment));
			RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, true, true, null, null, null, null, null, cells, null);
			cells = new CellList();
			// The column-header row uses negative cell IDs. Totals uses -999, and each year uses
			// its TaxYearID times -3, so TaxYearID 12 gives -36.
			RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("Totals"), "Totals", StyleName.Column, null, null, CellType.DecimalBold, -999L, true, null, null, null, null, default(IndicatorAlignment));
			for (int yearIndex = 0; yearIndex < historyTaxYears.Count; yearIndex++)
			{
				string yearDescription = historyTaxYears[yearIndex].Description;
				// The header text puts "Dr / (Cr)" on a second line under the year description.
				RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex(yearDescription), $"{yearDescription}\nDr / (Cr)", StyleName.Column, null, null, CellType.DecimalBold, historyTaxYears[yearIndex].TaxYearID * -3, true, null, null, null, null, default(IndicatorAlignment));
			}
			RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, true, true, null, null, null, null, null, cells, null);
			// Every group gets a blank spacer row first. What follows depends on GroupCode and on
			// whether the group has calculation items.
			foreach (CalculationGroup calculationGroup in calculationGroups)
			{
				RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, null, null, null, null, null, null, null, null);
				bool empty = false;
				// RTL_H does not get its heading here. Its heading and total go into one row that
				// is built after its items.
				if (calculationGroup.GroupCode != "RTL_H")
				{
					cells = new CellList();
					// The heading text is read-only when editing is off, when the next period is
					// locked, or when the user is capture-only.
					RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Item"), calculationGroup.DisplayText, StyleName.NonBlankHeading, null, null, CellType.Description, calculationGroup.CalculationGroupID, !calculationDataEditableState || isLockedInformation || captureOnly, null, null, null, null, default(IndicatorAlignment), null);
				}
				int totalRowIndex = 0;
				bool hasReviewComment = false;
				// Items are taken in Sequence order. This order sets their row indexes and the
				// itemCount used for RTL_H delete rights.
				IOrderedEnumerable<CalculationItem> groupItems = EnumerableFilter.FilterByGroup(calculationItems, calculationGroup.CalculationGroupID).OrderBy((CalculationItem ci) => ci.Sequence);
				// The flag passed to the group row is true when the group has items or is RTL_C,
				// and false for a group that carries values on its own row.
				if (groupItems.Any())
				{
					empty = true;
					if (calculationGroup.GroupCode == "RTL_H")
					{
						// Reserves the next row index for the RTL_H total row before the item rows
						// take theirs. This puts the total above its items once the rows are
						// sorted.
						totalRowIndex = rowIndex++;
					}
				}
				else if (calculationGroup.GroupCode == "RTL_C")
				{
					// An RTL_C group with no items gets no value cells, only its heading row.
					empty = true;
				}
				else
				{
					// This branch handles groups without items: the values sit on the group row
					// itself, keyed by group and year.
					hasReviewComment = false;
					CalcReviewComment groupReviewComment = EnumerableFilter.FilterByGroup(reviewComments, calculationGroup.CalculationGroupID);
					// The filter's result counts as a real comment only when CreatedByUserID is
					// non-zero. A closed comment shows a different icon name.
					if (groupReviewComment.CreatedByUserID != 0)
					{
						hasReviewComment = true;
						string commentImage = "comments";
						if (groupReviewComment.IsClosed)
						{
							commentImage = "comments_closed";
						}
						RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("SpacerReviewComment"), commentImage, null, null, null, CellType.ReviewCommentsIcon, calculationGroup.CalculationGroupID, true, null, null, null, null, default(IndicatorAlignment), null);
					}
					// Passing null as the item gives the group-level total shown in the Totals
					// column.
					decimal groupTotal = EnumerableFilter.FilterRTLItemTotal(rtlItems, calculationGroup.CalculationGroupID, null);
					RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Totals"), groupTotal, StyleName.InputDecimalNumberTotal, null, null, CellType.Decimal, null, true, null, null, null, null, default(IndicatorAlignment), "CrossTotal");
					foreach (RTLItem rtlItem in EnumerableFilter.FilterHistoryByGroup(rtlItems, historyTaxYears, calculationGroup.CalculationGroupID))
					{
						string yearDescription = historyTaxYears.FirstOrDefault((TaxYear x) => x.TaxYearID == rtlItem.TaxYearID).Description;
						// First looks for the previous period's value under the current group ID.
						// If that finds nothing, it retries under the previous period's group with
						// the same GroupCode, which covers groups whose IDs changed between
						// periods.
						RTLItem previousItem = EnumerableFilter.FilterByGroupAndTaxYear(rtlItemsLast, calculationGroup.CalculationGroupID, rtlItem.TaxYearID);
						if (previousItem.CreatedByUserID == 0)
						{
							CalculationGroup previousGroup = EnumerableFilter.FilterByCode(previousCalculationGroups, calculationGroup.GroupCode);
							previousItem = EnumerableFilter.FilterByGroupAndTaxYear(rtlItemsLast, previousGroup.CalculationGroupID, rtlItem.TaxYearID);
						}
						RTLInfo rtlInfo = new RTLInfo().CopyFrom(rtlItem);
						RenveFen.Data.Grid.LocalData localData = new RenveFen.Data.Grid.LocalData(rtlInfo);
						// Each value cell may be tied to a workbook location through a worksheet
						// mapping keyed by "RTL" and the RTL item ID.
						WorksheetMapping worksheetMapping = EnumerableFilter.FilterDetail(worksheetMappings, "RTL", string.Empty, rtlItem.RTLItemID);
						// RTL_A shows only the latest history year's value, and only that value
						// adds into yearTotals. Its other years get no cell.
						if (calculationGroup.GroupCode == "RTL_A")
						{
							if (rtlItem.TaxYearID == lastTaxYear.TaxYearID)
							{
								RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex(yearDescription), rtlItem.Value, StyleName.InputDecimalNumber, null, null, CellType.Value, rtlItem.RTLItemID, true, null, null, null, null, default(IndicatorAlignment), null, localData);
								yearTotals[rtlItem.TaxYearID] += rtlItem.Value;
							}
						}
						else if (calculationGroup.GroupCode == "RTL_B")
						{
							RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex(yearDescription), rtlItem.Value, StyleName.InputDecimalNumber, null, null, CellType.Value, rtlItem.RTLItemID, true, null, null, null, null, default(IndicatorAlignment), null, localData);
							yearTotals[rtlItem.TaxYearID] += rtlItem.Value;
						}
						else
						{
							// In editable mode, a cell is highlighted when it differs from the
							// previous period. For example, previous 100 and current 120
							// highlights, while a missing previous item highlights only a non-zero
							// value, so 0 stays DataInput.
							StyleName cellStyle = calculationDataEditableState ? StyleName.DataInput : StyleName.DataFilledIn;
							if (calculationDataEditableState)
							{
								if (previousItem.CreatedByUserID == 0)
								{
									if (rtlItem.Value != 0m)
									{
										cellStyle = StyleName.DataHighlight;
									}
								}
								else if (rtlItem.Value != previousItem.Value)
								{
									cellStyle = StyleName.DataHighlight;
								}
							}
							(bool, bool, StyleName, string, string) mappingDisplayInfo = GlobalLogic.GetMappingDisplayInfo(calculationDataEditableState, cellStyle, null, worksheetMapping, usedRows, textRTLPercentageFormat);
							if (mappingDisplayInfo.Item1)
							{
								RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex(yearDescription), rtlItem.Value, mappingDisplayInfo.Item3, null, null, CellType.Value, rtlItem.RTLItemID, mappingDisplayInfo.Item2, mappingDisplayInfo.Item5, null, mappingDisplayInfo.Item4, null, default(IndicatorAlignment), null, localData);
							}
							else
							{
								RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex(yearDescription), rtlItem.Value, cellStyle, null, null, CellType.Value, rtlItem.RTLItemID, !calculationDataEditableState, null, null, null, null, default(IndicatorAlignment), null, localData);
							}
							yearTotals[rtlItem.TaxYearID] += rtlItem.Value;
						}
					}
				}
				// RTL_H skips this because its row is written later, at totalRowIndex, with the
				// group's totals.
				if (calculationGroup.GroupCode != "RTL_H")
				{
					bool addReviewComments = false;
					// Reviewers, approvers and external reviewers can always add review comments.
					// Preparers, including capture-only ones, can do so only where a comment
					// already exists.
					if (roles.Contains("Reviewer") || roles.Contains("Approver") || roles.Contains("Approver") || roles.Contains("External Reviewer"))
					{
						addReviewComments = true;
					}
					else if (roles.Contains("Preparer (Capture Only)") || roles.Contains("Preparer"))
					{
						if (hasReviewComment)
						{
							addReviewComments = true;
						}
					}
					Annotation annotation = new Annotation
					{
						ReviewComments = hasReviewComment,
						AddReviewComments = addReviewComments
					};
					RenveFen.Data.CalculationGroup calculationGroupData = new RenveFen.Data.CalculationGroup().CopyFrom(calculationGroup);
					bool skipValidation = false;
					// Validation is skipped for RTL_A, RTL_B and RTL_C. Other groups are validated
					// with their EnforceSign and NegativeNumbers settings.
					if (calculationGroup.GroupCode == "RTL_A" || calculationGroup.GroupCode == "RTL_B" || calculationGroup.GroupCode == "RTL_C")
					{
						skipValidation = true;
					}
					Validate validate = new Validate
					{
						Skip = skipValidation,
						EnforceSign = calculationGroup.EnforceSign,
						NegativeNumbers = calculationGroup.NegativeNumbers
					};
					RenveFen.Data.Grid.LocalData groupLocalData = new RenveFen.Data.Grid.LocalData(annotation, calculationGroupData, validate);
					// The group row takes whatever cells were built above. For a group with items
					// those are only the heading, because the review icon and value cells are
					// added only for groups without items.
					RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, empty, null, true, calculationGroup.CalculationGroupID, calculationGroup.GroupCode, null, null, null, cells, null, groupLocalData);
				}
				if (groupItems.Any())
				{
					int itemCount = 0;
					foreach (CalculationItem calcItem in groupItems)
					{
						itemCount++;
						cells = new CellList();
						// RTL_C item labels are always read-only. Labels in other groups follow
						// the same rule as group headings.
						if (calculationGroup.GroupCode == "RTL_C")
						{
							RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Item"), calcItem.DisplayText, null, null, null, CellType.Comment, calcItem.CalculationItemID, true, null, null, null, null, default(IndicatorAlignment), null);
						}
						else
						{
							RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Item"), calcItem.DisplayText, null, null, null, CellType.Comment, calcItem.CalculationItemID, !calculationDataEditableState || isLockedInformation || captureOnly, null, null, null, null, default(IndicatorAlignment), null);
						}
						// Reset for each item so that one item's comment icon does not carry over
						// to the next.
						hasReviewComment = false;
						CalcReviewComment itemReviewComment = EnumerableFilter.FilterByItem(reviewComments, calculationGroup.CalculationGroupID, calcItem.CalculationItemID);
						if (itemReviewComment.CreatedByUserID != 0)
						{
							hasReviewComment = true;
							string commentImage = "comments";
							if (itemReviewComment.IsClosed)
							{
								commentImage = "comments_closed";
							}
							RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("SpacerReviewComment"), commentImage, null, null, null, CellType.ReviewCommentsIcon, calcItem.CalculationItemID, true, null, null, null, null, default(IndicatorAlignment), null);
						}
						decimal itemTotal = EnumerableFilter.FilterRTLItemTotal(rtlItems, calculationGroup.CalculationGroupID, calcItem.CalculationItemID);
						StyleName totalStyle = StyleName.InputDecimalNumberTotal;
						RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Totals"), itemTotal, totalStyle, null, null, CellType.Decimal, null, true, null, null, null, null, default(IndicatorAlignment), "CrossTotal");
						foreach (RTLItem rtlItem in EnumerableFilter.FilterHistoryByGroupAndItem(rtlItems, historyTaxYears, calculationGroup.CalculationGroupID, calcItem.CalculationItemID))
						{
							string yearDescription = historyTaxYears.FirstOrDefault((TaxYear x) => x.TaxYearID == rtlItem.TaxYearID).Description;
							// The previous value is searched in up to four steps, and the first
							// match with a non-zero CreatedByUserID wins. The steps are: current
							// group with current item; current group with the previous item whose
							// DisplayText matches; previous group with current item; previous
							// group with that previous item.
							RTLItem previousItem = EnumerableFilter.FilterByGroupTaxYearAndCalculationItem(rtlItemsLast, calculationGroup.CalculationGroupID, rtlItem.TaxYearID, calcItem.CalculationItemID);
							if (previousItem.CreatedByUserID == 0)
							{
								// When no previous item shares the DisplayText, a fresh
								// CalculationItem stands in, so its default ID is used in the next
								// lookups.
								CalculationItem previousCalcItem = previousCalculationItems.Where((CalculationItem x) => x.CalculationGroupID == calculationGroup.CalculationGroupID && x.DisplayText == calcItem.DisplayText).FirstOrDefault() ?? new CalculationItem();
								CalculationGroup previousGroup = EnumerableFilter.FilterByCode(previousCalculationGroups, calculationGroup.GroupCode);
								previousItem = EnumerableFilter.FilterByGroupTaxYearAndCalculationItem(rtlItemsLast, calculationGroup.CalculationGroupID, rtlItem.TaxYearID, previousCalcItem.CalculationItemID);
								if (previousItem.CreatedByUserID == 0)
								{
									previousItem = EnumerableFilter.FilterByGroupTaxYearAndCalculationItem(rtlItemsLast, previousGroup.CalculationGroupID, rtlItem.TaxYearID, calcItem.CalculationItemID);
								}
								if (previousItem.CreatedByUserID == 0)
								{
									previousItem = EnumerableFilter.FilterByGroupTaxYearAndCalculationItem(rtlItemsLast, previousGroup.CalculationGroupID, rtlItem.TaxYearID, previousCalcItem.CalculationItemID);
								}
							}
							RTLInfo rtlInfo = new RTLInfo().CopyFrom(rtlItem);
							RenveFen.Data.Grid.LocalData localData = new RenveFen.Data.Grid.LocalData(rtlInfo);
							WorksheetMapping worksheetMapping = EnumerableFilter.FilterDetail(worksheetMappings, "RTL", string.Empty, rtlItem.RTLItemID);
							// For RTL_C, each item's DisplayText and each year's description are
							// parsed as integers, so both must be numeric or int.Parse throws
							// FormatException.
							if (calculationGroup.GroupCode == "RTL_C")
							{
								bool skipYear = false;
								if (calculationGroup.GroupCode == "RTL_C")
								{
									int itemYear = int.Parse(yearDescription);
									// A year is skipped when it is later than DisplayText minus
									// one. For DisplayText "2020", year "2019" is shown, since
									// 2019 < 2019 is false, while year "2020" is skipped, since
									// 2019 < 2020. A skipped year gets no cell and adds nothing to
									// the totals because of the continue.
									if (int.Parse(calcItem.DisplayText) - 1 < itemYear)
									{
										skipYear = true;
									}
								}
								if (skipYear)
								{
									continue;
								}
								TaxYear itemTaxYear = EnumerableFilter.FilterItem(historyTaxYears, rtlItem.TaxYearID);
								TaxYear acceptedTaxYear = lastAcceptedTaxYear;
								// Years that end before the last accepted year starts follow the
								// normal editable and highlight rules.
								if (itemTaxYear.EndDate < acceptedTaxYear.StartDate)
								{
									StyleName cellStyle = calculationDataEditableState ? StyleName.DataInput : StyleName.DataFilledIn;
									if (calculationDataEditableState)
									{
										if (previousItem.CreatedByUserID == 0)
										{
											if (rtlItem.Value != 0m)
											{
												cellStyle = StyleName.DataHighlight;
											}
										}
										else if (rtlItem.Value != previousItem.Value)
										{
											cellStyle = StyleName.DataHighlight;
										}
									}
									(bool, bool, StyleName, string, string) mappingDisplayInfo = GlobalLogic.GetMappingDisplayInfo(calculationDataEditableState, cellStyle, null, worksheetMapping, usedRows, textRTLPercentageFormat);
									if (mappingDisplayInfo.Item1)
									{
										RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex(yearDescription), rtlItem.Value, mappingDisplayInfo.Item3, null, null, CellType.Value, rtlItem.RTLItemID, mappingDisplayInfo.Item2, mappingDisplayInfo.Item5, null, mappingDisplayInfo.Item4, null, default(IndicatorAlignment), null, localData);
									}
									else
									{
										RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex(yearDescription), rtlItem.Value, cellStyle, null, null, CellType.Value, rtlItem.RTLItemID, !calculationDataEditableState, null, null, null, null, default(IndicatorAlignment), null, localData);
									}
								}
								else if (calcItem.TaxYearID.Value == taxYear.TaxYearID)
								{
									if (rtlItem.TaxYearID == taxYear.TaxYearID)
									{
										RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex(yearDescription), rtlItem.Value, StyleName.InputDecimalNumber, null, null, CellType.Decimal, rtlItem.RTLItemID, true, null, null, null, null, default(IndicatorAlignment), null, localData);
									}
									else
									{
										StyleName cellStyle = calculationDataEditableState ? StyleName.DataInput : StyleName.DataFilledIn;
										if (calculationDataEditableState)
										{
											if (previousItem.CreatedByUserID == 0)
											{
												if (rtlItem.Value != 0m)
												{
													cellStyle = StyleName.DataHighlight;
												}
											}
											else if (rtlItem.Value != previousItem.Value)
											{
												cellStyle = StyleName.DataHighlight;
											}
										}
										(bool, bool, StyleName, string, string) mappingDisplayInfo = GlobalLogic.GetMappingDisplayInfo(calculationDataEditableState, cellStyle, null, worksheetMapping, usedRows, textRTLPercentageFormat);
										if (mappingDisplayInfo.Item1)
										{
											RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex(yearDescription), rtlItem.Value, mappingDisplayInfo.Item3, null, null, CellType.Value, rtlItem.RTLItemID, mappingDisplayInfo.Item2, mappingDisplayInfo.Item5, null, mappingDisplayInfo.Item4, null, default(IndicatorAlignment), null, localData);
										}
										else
										{
											RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex(yearDescription), rtlItem.Value, cellStyle, null, null, CellType.Value, rtlItem.RTLItemID, !calculationDataEditableState, null, null, null, null, default(IndicatorAlignment), null, localData);
										}
									}
								}
								else
								{
									// All remaining RTL_C cells are read-only. The mapping is
									// checked with editability forced to false, so a mapping can
									// change how the cell looks but cannot unlock it.
									StyleName cellStyle = StyleName.InputDecimalNumber;
									(bool, bool, StyleName, string, string) mappingDisplayInfo = GlobalLogic.GetMappingDisplayInfo(false, cellStyle, null, worksheetMapping, usedRows, textRTLPercentageFormat);
									if (mappingDisplayInfo.Item1)
									{
										RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex(yearDescription), rtlItem.Value, mappingDisplayInfo.Item3, null, null, CellType.Value, rtlItem.RTLItemID, mappingDisplayInfo.Item2, mappingDisplayInfo.Item5, null, mappingDisplayInfo.Item4, null, default(IndicatorAlignment), null, localData);
									}
									else
									{
										RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex(yearDescription), rtlItem.Value, StyleName.InputDecimalNumber, null, null, CellType.Decimal, rtlItem.RTLItemID, true, null, null, null, null, default(IndicatorAlignment), null, localData);
									}
								}
							}
							else
							{
								StyleName cellStyle = calculationDataEditableState ? StyleName.DataInput : StyleName.DataFilledIn;
								if (calculationDataEditableState)
								{
									if (previousItem.CreatedByUserID == 0)
									{
										if (rtlItem.Value != 0m)
										{
											cellStyle = StyleName.DataHighlight;
										}
									}
									else if (rtlItem.Value != previousItem.Value)
									{
										cellStyle = StyleName.DataHighlight;
									}
								}
								(bool, bool, StyleName, string, string) mappingDisplayInfo = GlobalLogic.GetMappingDisplayInfo(calculationDataEditableState, cellStyle, null, worksheetMapping, usedRows, textRTLPercentageFormat);
								if (mappingDisplayInfo.Item1)
								{
									RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex(yearDescription), rtlItem.Value, mappingDisplayInfo.Item3, null, null, CellType.Value, rtlItem.RTLItemID, mappingDisplayInfo.Item2, mappingDisplayInfo.Item5, null, mappingDisplayInfo.Item4, null, default(IndicatorAlignment), null, localData);
								}
								else
								{
									RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex(yearDescription), rtlItem.Value, cellStyle, null, null, CellType.Value, rtlItem.RTLItemID, !calculationDataEditableState, null, null, null, null, default(IndicatorAlignment), null, localData);
								}
							}
							// Each shown cell adds into its year's grand total. RTL_H values also
							// go into historyTotals, which only the RTL_H total row uses.
							yearTotals[rtlItem.TaxYearID] += rtlItem.Value;
							if (calculationGroup.GroupCode == "RTL_H")
							{
								historyTotals[rtlItem.TaxYearID] += rtlItem.Value;
							}
						}
						bool addReviewComments = false;
						if (roles.Contains("Reviewer") || roles.Contains("Approver") || roles.Contains("Approver") || roles.Contains("External Reviewer"))
						{
							addReviewComments = true;
						}
						else if (roles.Contains("Preparer (Capture Only)") || roles.Contains("Preparer"))
						{
							if (hasReviewComment)
							{
								addReviewComments = true;
							}
						}
						Annotation annotation = new Annotation
						{
							ReviewComments = hasReviewComment,
							AddReviewComments = addReviewComments
						};
						RenveFen.Data.CalculationGroup calculationGroupData = new RenveFen.Data.CalculationGroup().CopyFrom(calculationGroup);
						RenveFen.Data.CalculationItem calculationItemData = new RenveFen.Data.CalculationItem().CopyFrom(calcItem);
						bool skipValidation = false;
						if (calculationGroup.GroupCode == "RTL_A" || calculationGroup.GroupCode == "RTL_B" || calculationGroup.GroupCode == "RTL_C")
						{
							skipValidation = true;
						}
						Validate validate = new Validate
						{
							Skip = skipValidation,
							EnforceSign = calculationGroup.EnforceSign,
							NegativeNumbers = calculationGroup.NegativeNumbers
						};
						AddDelete addDelete = new AddDelete();
						if (calculationGroup.GroupCode == "RTL_H")
						{
							// itemCount is the item's 1-based position in Sequence order. Delete
							// is offered only from the fifth RTL_H item on, so items 1 to 4 cannot
							// be deleted.
							bool allowDelete = itemCount > 4 && calculationDataEditableState && !isLockedInformation;
							addDelete = new AddDelete
							{
								Add = (calculationDataEditableState && !isLockedInformation && canAddDelete),
								Delete = (allowDelete && canAddDelete)
							};
						}
						RenveFen.Data.Grid.LocalData itemLocalData = new RenveFen.Data.Grid.LocalData(annotation, calculationGroupData, calculationItemData, validate, addDelete);
						RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, true, calculationGroup.CalculationGroupID, calculationGroup.GroupCode, calcItem.CalculationItemID, calcItem.Sequence, null, cells, null, itemLocalData);
					}
				}
				// Builds the RTL_H heading-and-total row. Its Totals cell is the sum of all
				// historyTotals, and each year cell carries a "PPTotal|" tag with that year's ID.
				if (calculationGroup.GroupCode == "RTL_H")
				{
					cells = new CellList();
					RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Item"), calculationGroup.DisplayText, StyleName.NonBlankHeading, null, null, CellType.Description, calculationGroup.CalculationGroupID, !calculationDataEditableState || isLockedInformation || captureOnly, null, null, null, null, default(IndicatorAlignment), null);
					decimal historyTotal = 0m;
					foreach (KeyValuePair<int, decimal> historyTotalItem in historyTotals)
					{
						historyTotal += historyTotalItem.Value;
					}
					RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Totals"), historyTotal, StyleName.InputDecimalNumberTotal, null, null, CellType.Decimal, null, true, null, null, null, null, default(IndicatorAlignment), "CrossTotal");
					foreach (KeyValuePair<int, decimal> historyTotalItem in historyTotals)
					{
						// The dictionary keys are looked up in historyTaxYears to get the
						// description that locates each year column.
						string yearDescription = EnumerableFilter.FilterItem(historyTaxYears, historyTotalItem.Key).Description;
						int yearColumnIndex = columns.ColumnIndex(yearDescription);
						RenveFen.Data.Helpers.CreateHelper.AddCell(cells, yearColumnIndex, historyTotalItem.Value, StyleName.InputDecimalNumberTotal, null, null, CellType.Decimal, null, true, null, null, null, null, default(IndicatorAlignment), "PPTotal|" + historyTotalItem.Key);
					}
					RenveFen.Data.CalculationGroup calculationGroupData = new RenveFen.Data.CalculationGroup().CopyFrom(calculationGroup);
					Validate validate = new Validate
					{
						Skip = true
					};
					// The total row allows adding under the same conditions as the item rows, but
					// sets no Delete.
					AddDelete addDelete = new AddDelete
					{
						Add = (calculationDataEditableState && !isLockedInformation && canAddDelete)
					};
					RenveFen.Data.Grid.LocalData totalLocalData = new RenveFen.Data.Grid.LocalData(calculationGroupData, validate, addDelete);
					// Uses the index reserved before the items were written. If RTL_H had no
					// items, totalRowIndex is still 0.
					RenveFen.Data.Helpers.CreateHelper.AddRow(rows, totalRowIndex, null, true, null, true, calculationGroup.CalculationGroupID, calculationGroup.GroupCode, null, null, null, cells, null, totalLocalData);
				}
			}
			// A blank spacer row separates the groups from the grand total row.
			RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, null, null, null, null, null, null, null, null);
			cells = new CellList();
			RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Item"), "Total", StyleName.NonBlankHeading, null, null, CellType.String, null, true, null, null, null, null, default(IndicatorAlignment), null);
			decimal grandTotal = 0m;
			if (historyTaxYears.Count > 0)
			{
				for (int yearIndex = 0; yearIndex < historyTaxYears.Count; yearIndex++)
				{
					string yearDescription = historyTaxYears[yearIndex].Description;
					// Each year cell shows that year's accumulated total with a "GrandColTotal|"
					// tag, and grandTotal sums them. For example, year totals of 100 and -40 give
					// a GrandCrossTotal of 60. With no history years the Totals cell shows 0.
					RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex(yearDescription), yearTotals[historyTaxYears[yearIndex].TaxYearID], StyleName.DataTotal, null, null, CellType.Decimal, null, true, null, null, null, null, default(IndicatorAlignment), "GrandColTotal|" + historyTaxYears[yearIndex].TaxYearID);
					grandTotal += yearTotals[historyTaxYears[yearIndex].TaxYearID];
				}
			}
			RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Totals"), grandTotal, StyleName.DataTotal, null, null, CellType.Decimal, null, true, null, null, null, null, default(IndicatorAlignment), "GrandCrossTotal");
			RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, true, null, null, null, null, null, cells, null);
			// Rows are sorted after all of them exist, because the RTL_H total row was added out
			// of index order.
			columns.Sort();
			rows.Sort();
			// Two heading rows match the title row and the column-header row. One heading column
			// matches the Item column.
			PrintData printData = new PrintData
			{
				HeadingColumns = 1,
				HeadingRows = 2,
				Landscape = true
			};
			RenveFenStyleList globalStyleList = await GlobalLogic.GetGlobalStyleList(db);
			// The payload entries are added in a fixed order, from calculation type and lock
			// details through the workbook cell and mapping lists.
			XmlList data = new XmlList("d");
			data.Add(calcType);
			data.Add(lockData);
			data.Add(calcOptions);
			data.Add(currentCalculation);
			data.Add(nextCalculation);
			data.Add(taxPeriodData);
			data.Add(taxYearData);
			data.Add(companyData);
			data.Add(journalData);
			data.Add(groupList);
			data.Add(rtlData);
			data.Add(lastAcceptedTaxYearData);
			data.Add(ddtData);
			data.Add(disbsData);
			data.Add(glrData);
			data.Add(workbookData);
			data.Add(worksheetCellList);
			data.Add(worksheetMappingList);
			RenveFen.Data.Grid.Grid grid = new RenveFen.Data.Grid.Grid
			{
				PrintData = printData,
				Styles = globalStyleList,
				Columns = columns,
				Rows = rows
			};
			// The result pairs the context payload with the grid whose columns and rows were
			// sorted above.
			return new GridResult(data, grid);
		}
    }
}
