/*
 * Builds the deferred tax grid for one tax return year and returns it as a GridResult that pairs
 * an XML metadata tree with the grid's columns and rows. It first loads the year, its company,
 * currencies, stored TR DTC items, review comments and the rendered TR workbook with its worksheet
 * mappings. It then tries to take the edit lock, and only when the lock is held do role checks
 * decide editability and review comments. The grid itself is three heading rows and then, per
 * calculation group in sequence, a spacer row, a group row and one row per calculation item that
 * has a stored TR DTC item. AddClosingCell serves only the closing CA and TB cells, turning a
 * worksheet mapping into a read-only mapped cell and otherwise into a plain data cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CalculationType = RenveFen.Framework.Model.Entities.CalculationType;
using Company = RenveFen.Framework.Model.Entities.Company;
using Group = RenveFen.Framework.Model.Entities.Group;
using MergedReport = RenveFen.Framework.Model.Entities.MergedReport;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;

namespace RenveFen.Logic
{
	public static partial class TRDTCLogic
	{
		/// <summary>
		/// Builds the tax return deferred tax grid: one group row per stored group row and one
		/// row per item under it, in calculation item sequence, with the closing and opening
		/// CA, TB, TD, rate and DT columns of the rate-change, split and status-change grids.
		/// With showFC the CA and TB cells show the FC balances. The closing CA and TB cells
		/// take the edits that TRDTCLogic.UpdateItem stores in TRDTCItem.ClosingCA/ClosingTB.
		/// </summary>
		internal static async Task<GridResult> CreateDTXML(IRenveFenDbContext db, int trYearID, bool showFC, LockInfo lockInfo, params string[] roles)
		{
			// These decimal settings round the TD, DT and rate cells below; the percentage format
			// also goes to the calc type and to the mapping display of closing cells.
			int closeDecimals = await GlobalLogic.GetDecimalPlaces(db);
			int closePcDecimals = await GlobalLogic.GetPercentageDecimalPlaces(db);
			string percentageFormat = await GlobalLogic.CreatePercentageFormat(db);

			// The DTC calculation type is used only to select this year's review comments.
			CalculationType dtcCalculationType = DatabaseSelector.SelectCalculationTypeByCode(db, "DTC");
			TRYear trYear = DatabaseSelector.SelectTRYear(db, trYearID);
			Company company = await DatabaseSelector.SelectCompany(db, trYear.CompanyID);
			List<CalculationState> calcStatesAll = DatabaseSelector.SelectAllCalculationStates(db);
			// The year's state, found among all states, gives the StateName shown in calcOptions
			// and currentCalculation.
			CalculationState state = calcStatesAll.FilterItem(trYear.CalculationStateID);

			List<Group> groups = await FetchHelper.SelectGroupsByCompany(db, company.CompanyID);
			List<CalculationGroup> calcGroups = FetchHelper.SelectCalculationGroupsDTCByTaxReturn(db, trYearID);
			List<CalculationItem> calcItems = FetchHelper.SelectCalculationItemsDTCByTaxReturn(db, trYearID);
			// This list holds both group rows and item rows; FilterAllGroups and the dictionary
			// built further down split it.
			List<TRDTCItem> items = await DatabaseSelector.SelectTRDTCItems(db, trYearID);
			List<TRReviewComment> reviewComments = DatabaseSelector.SelectTRReviewCommentsByTRYearAndCalcType(db, trYearID, dtcCalculationType.CalculationTypeID);

			// LC and FC are both taken as of the year's end date; their currency IDs decide
			// AllowFC and their codes name the balance headings.
			var lc = FetchHelper.SelectLC(db, company.CompanyID, trYear.EndDate);
			var lcCurrency = DatabaseSelector.SelectCurrency(db, lc.CurrencyID);
			var fc = FetchHelper.SelectFC(db, company.CompanyID, trYear.EndDate);
			var fcCurrency = DatabaseSelector.SelectCurrency(db, fc.CurrencyID);

			// FC validity is dated by the closest approved accrual calculation, as in the tax return current tax grid.
			CalcHeader accrual = await CalculationLogic.GetClosestApprovedAccrualCalculation(db, company.CompanyID, trYear.EndDate);
			// Without an approved accrual calculation the whole build stops with NoDataException,
			// so no grid is returned.
			if (accrual == null)
				throw new NoDataException("There is no approved calculation for this tax return.");
			bool newFCValid = await ManagerLogic.IsFCValid(db, accrual.DateCreated);
			bool allowRoyalty = await ManagerLogic.IsRoyaltyValid(db, trYear.DateCreated) && company.UseRoyalty;
			// TBAvailable later treats a trial balance whose CreatedByUserID is 0 as no trial
			// balance.
			MergedReport trialBalance = await DatabaseSelector.SelectLatestTrialBalanceByCalculationTypeAndID(db, "TR", trYearID);

			// The rendered workbook is fetched per user; the used rows of its hidden mapping sheet
			// feed both the wcl list and the mapping lookup in AddClosingCell.
			RenderedWorkbookContainer renderedWorkbook = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "TR", trYearID, lockInfo.UserID);
			List<DevExpress.Spreadsheet.CellRange> workbookCellMapping = WorkbookUtils.GetUsedRows(WorkbookUtils.GetHiddenMappingWorksheet(renderedWorkbook.RenderedWorkbook));
			List<WorksheetMapping> worksheetMappings = DatabaseSelector.SelectWorksheetMappingsByCalculationTypeAndID(db, "TR", trYearID);

			// Both flags stay false unless this caller acquires the lock, so a grid opened by a
			// second user is read-only.
			bool editable = false;
			bool allowReviewComments = false;
			// TryGetLock returns the lock record even when someone else holds it; its creator's
			// name fills the lock block below.
			var (lockAcquired, co) = await AccessLogic.TryGetLock(db, lockInfo);
			var user = await DatabaseSelector.SelectUser(db, co.CreatedByUserID);

			if (lockAcquired)
			{
				editable = TRCTCLogic.IsTaxReturnEditable(db, trYearID, roles);
				allowReviewComments = CalculationLogic.AreReviewCommentsAllowed(roles, trYear.CalculationStateID, calcStatesAll, reviewComments.Count);
			}

			// Adding, deleting and moving items and adding review comments follow the roles of the
			// tax return current tax grid.
			bool canChange = roles.Contains("Preparer") || roles.Contains("Reviewer") || roles.Contains("Approver");
			// External reviewers may add review comments but, unlike reviewers and approvers,
			// cannot add, delete or move items.
			bool canAddReviewComments = roles.Contains("Reviewer") || roles.Contains("Approver") || roles.Contains("External Reviewer");
			// A preparer alone may add a review comment only where one already exists, as the
			// Annotation flags below combine it with hasReviewComments.
			bool isPreparer = roles.Contains("Preparer (Capture Only)") || roles.Contains("Preparer");

			RenveFen.Data.CalcType calcType = new RenveFen.Data.CalcType()
			{
				Value = "TR_DTC",
				NumberFormat = await GlobalLogic.CreateNumberFormat(db),
				PercentageFormat = percentageFormat,
				ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db)
			};

			// LockInfo text is fetched only when the lock is held by someone else; for the lock
			// holder it is empty.
			RenveFen.Data.Lock lockOut = InitHelper.CopyFrom(new RenveFen.Data.Lock()
			{
				UserName = $@"{user.FirstName} {user.LastName}",
				LockInfo = lockAcquired ? string.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, co),
				LockExpiry = LockLogic.GetLockExpiry(co),
				LockedByMe = lockAcquired
			}, co);

			// AllowFC needs both a different FC currency and a valid new FC; with LC and FC in the
			// same currency it is false whatever newFCValid says.
			DTCCalcOptions calcOptions = new DTCCalcOptions
			{
				Editable = editable,
				Title = "TR - DTC - [" + company.CompanyName + " - " + trYear.Description + "]",
				State = state.StateName,
				TBAvailable = trialBalance.CreatedByUserID != 0,
				NewFCValid = newFCValid,
				AllowFC = !(lcCurrency.CurrencyID == fcCurrency.CurrencyID) && newFCValid,
				AllowReviewComments = allowReviewComments,
				AllowRoyalty = allowRoyalty,
				RoyaltyAvailable = false,
				IncludeReviewStage = company.IncludeReviewStage,
				// The mapping dialog opens while some current tax item is not mapped to a deferred
				// tax item, the rule the tax return approval checks.
				MappingRequired = !AllDTMapped(db, trYearID, company.IsForConsolidation || company.IsCompanyDivision(trYear))
			};

			CurrentCalculation currentCalculation = new CurrentCalculation()
			{
				StateName = state.StateName,
				Editable = editable,
				AllowReviewComments = allowReviewComments
			};

			XmlList dataGroups = new XmlList("gl");
			// Every company group is sent to the client whether or not it appears in the grid.
			foreach (var group in groups)
				dataGroups.Add(InitHelper.CopyFrom(new RenveFen.Data.Group(), group));

			XmlList wcl = new XmlList("wcl");
			foreach (var row in workbookCellMapping)
			{
				// Each non-empty used row becomes a WorksheetCell keyed by its top row index, with
				// the formula's first character (the '=') dropped to leave the referenced
				// location.
				if (!WorkbookUtils.IsSpecialRowEmpty(row))
				{
					wcl.Add(new WorksheetCell()
					{
						ID = row.TopRowIndex,
						SheetLocation = Convert.ToString(row[0, 0].Formula).Remove(0, 1),
						LocationName = Convert.ToString(row[0, 1].Value)
					});
				}
			}

			XmlList wml = new XmlList("wml");
			foreach (var mapping in worksheetMappings)
				wml.Add(InitHelper.CopyFrom(new RenveFen.Data.WorksheetMapping(), mapping));

			// The i++ sequence fixes column positions: Item at 0, closing columns 1 to 5, the
			// spacer at 6 and opening columns 7 to 11, so 12 columns in all.
			ColumnList columns = new ColumnList();
			int i = 0;
			columns.AddColumn<string>(i++, "Item", 300, default, 50, 10);
			columns.AddColumn<decimal>(i++, "ClosingCA", 70);
			columns.AddColumn<decimal>(i++, "ClosingTB", 70);
			columns.AddColumn<decimal>(i++, "ClosingTD", 70);
			columns.AddColumn<decimal>(i++, "ClosingRate", 55, default, 55);
			columns.AddColumn<decimal>(i++, "ClosingDT", 70);
			columns.AddColumn<string>(i++, "SpacerOpeningBalances", 25, Column.ColumnTypes.Spacer, 25, 10, headerText: "blank");
			columns.AddColumn<decimal>(i++, "OpeningCA", 70);
			columns.AddColumn<decimal>(i++, "OpeningTB", 70);
			columns.AddColumn<decimal>(i++, "OpeningTD", 70);
			columns.AddColumn<decimal>(i++, "OpeningRate", 55);
			columns.AddColumn<decimal>(i++, "OpeningDT", 70);

			RowList rows = new RowList();
			CellList cells;
			int j = 0;

			cells = new CellList();
			// The title cell spans columns.Count, all 12 columns.
			cells.AddCell<string>(columns.ColumnIndex("Item"), $"Tax Return - Deferred Tax Calculation - [{company.CompanyName} - {trYear.Description}]",
				StyleName.TRDTCTitle, columns.Count);
			rows.AddRow(j++, null, true, true, true, cells: cells);

			// The balance headings name the currency shown, which the FC switch changes.
			string currencyCode = showFC ? fcCurrency.CurrencyCode : lcCurrency.CurrencyCode;
			cells = new CellList();
			// A span of 5 covers CA, TB, TD, Rate and DT of each side, so both headings sit over
			// their own five columns.
			cells.AddCell<string>(columns.ColumnIndex("ClosingCA"), $"{trYear.Description} Closing Balances ({currencyCode})", StyleName.TRHeadingCenter, 5);
			cells.AddCell<string>(columns.ColumnIndex("OpeningCA"), $"{trYear.Description} Opening Balances ({currencyCode})", StyleName.TRHeadingCenter, 5);
			rows.AddRow(j++, null, true, true, cells: cells);

			cells = new CellList();
			cells.AddCell<string>(columns.ColumnIndex("ClosingCA"), "CA\nDr / (Cr)", StyleName.TRHeadingCenter);
			cells.AddCell<string>(columns.ColumnIndex("ClosingTB"), "TB\nDr / (Cr)", StyleName.TRHeadingCenter);
			cells.AddCell<string>(columns.ColumnIndex("ClosingTD"), "TD", StyleName.TRHeadingCenter);
			cells.AddCell<string>(columns.ColumnIndex("ClosingRate"), "Rate (%)", StyleName.TRHeadingCenter);
			cells.AddCell<string>(columns.ColumnIndex("ClosingDT"), "DT\nDr / (Cr)", StyleName.TRHeadingCenter);
			cells.AddCell<string>(columns.ColumnIndex("OpeningCA"), "CA\nDr / (Cr)", StyleName.TRHeadingCenter);
			cells.AddCell<string>(columns.ColumnIndex("OpeningTB"), "TB\nDr / (Cr)", StyleName.TRHeadingCenter);
			cells.AddCell<string>(columns.ColumnIndex("OpeningTD"), "TD", StyleName.TRHeadingCenter);
			cells.AddCell<string>(columns.ColumnIndex("OpeningRate"), "Rate (%)", StyleName.TRHeadingCenter);
			cells.AddCell<string>(columns.ColumnIndex("OpeningDT"), "DT\nDr / (Cr)", StyleName.TRHeadingCenter);
			rows.AddRow(j++, null, true, true, true, cells: cells);

			// Group rows carry the group's TRDTCItemID; items with no CalculationItemID never
			// enter the dictionary, and where several share one ID only the first is shown.
			List<TRDTCItem> groupRows = items.FilterAllGroups();
			// Each calculation item's first TR DTC item, found once for all rows.
			var itemsByCalculationItem = items.Where(x => x.CalculationItemID.HasValue).GroupBy(x => x.CalculationItemID.Value).ToDictionary(g => g.Key, g => g.First());

			// Groups come in calculation group sequence.
			foreach (CalculationGroup calcGroup in calcGroups.OrderBy(g => g.Sequence))
			{
				// A calculation group with no stored group row is skipped entirely, its items
				// included.
				TRDTCItem group = groupRows.FirstOrDefault(g => g.CalculationGroupID == calcGroup.CalculationGroupID);
				if (group == null)
					continue;

				RenveFen.Data.CalculationGroup dataCalcGroup = InitHelper.CopyFrom(new RenveFen.Data.CalculationGroup(), calcGroup);
				// A null item ID selects a group-level comment; an entry whose CreatedByUserID is
				// 0 counts as no comment.
				bool hasReviewComments = reviewComments.FilterByItem(calcGroup.CalculationGroupID, null).CreatedByUserID != 0;
				// Items of DTC_B and DTC_D are added by linking an item of their parent group (as
				// GetLinkXML offers); SwapItem moves items between DTC_A and DTC_C only.
				bool linked = calcGroup.GroupCode == "DTC_B" || calcGroup.GroupCode == "DTC_D";
				bool swap = calcGroup.GroupCode == "DTC_A" || calcGroup.GroupCode == "DTC_C";

				// This row carries no cells and acts as a blank spacer above each group.
				rows.AddRow(j++, null, true);

				cells = new CellList();
				cells.AddCell(columns.ColumnIndex("Item"), calcGroup.DisplayText, StyleName.TRDTCTotal, null, null,
					CellType.LabelGroupValue, group.TRDTCItemID);

				XmlList groupData = new XmlList("d")
				{
					dataCalcGroup,
					new Annotation { ReviewComments = hasReviewComments, AddReviewComments = canAddReviewComments || (isPreparer && hasReviewComments) },
					new AddDelete { Add = canChange && calcGroup.AllowChildren, Linked = linked }
				};
				rows.AddRow(j++, null, true, autoResize: true, calculationGroupID: calcGroup.CalculationGroupID,
					calculationGroupCode: calcGroup.GroupCode, cells: cells, children: groupData);

				// The items are ordered by Sequence so that groupCalcItems[0] below is the first
				// item shown, which the Up flag relies on.
				List<CalculationItem> groupCalcItems = calcItems.FilterByGroup(calcGroup.CalculationGroupID).OrderBy(ci => ci.Sequence).ToList();

				foreach (CalculationItem calcItem in groupCalcItems)
				{
					// A calculation item with no stored TR DTC item gets no row.
					if (!itemsByCalculationItem.TryGetValue(calcItem.CalculationItemID, out TRDTCItem item))
						continue;

					// Only CA and TB switch with showFC; rates stay the same in both currencies.
					decimal closingCA = showFC ? item.FCClosingCA : item.ClosingCA;
					decimal closingTB = showFC ? item.FCClosingTB : item.ClosingTB;
					decimal openingCA = showFC ? item.FCOpeningCA : item.OpeningCA;
					decimal openingTB = showFC ? item.FCOpeningTB : item.OpeningTB;

					// The item name is a label: a TR_DTC name paste has no built update route.
					cells = new CellList();
					cells.AddCell(columns.ColumnIndex("Item"), calcItem.DisplayText, null, null, null,
						CellType.LabelItemValue, item.TRDTCItemID);

					// In FC both stay read-only: the client posts an FC closing CA edit as a DTC (not TR_DTC) value
					// and TR_DTC UpdateItemPassthrough stores only the local currency closing balances.
					AddClosingCell(cells, columns.ColumnIndex("ClosingCA"), closingCA, showFC ? "FCCCA" : "CCA", editable && !showFC, item.TRDTCItemID, worksheetMappings, workbookCellMapping, percentageFormat);
					if (showFC)
						cells.AddCell(columns.ColumnIndex("ClosingTB"), closingTB, StyleName.RenveFen_LabelRight, null, null, CellType.Data, item.TRDTCItemID);
					else
						AddClosingCell(cells, columns.ColumnIndex("ClosingTB"), closingTB, "CTB", editable, item.TRDTCItemID, worksheetMappings, workbookCellMapping, percentageFormat);

					// TD and DT are recomputed from the shown balances, so in FC they follow the
					// FC CA and TB; with closeDecimals of 2 a value of 1234.5678 shows as 1234.57.
					cells.AddCell(columns.ColumnIndex("ClosingTD"), Math.Round(DTCLogic.GetTD(closingCA, closingTB), closeDecimals), StyleName.TRCCalculated, null, null,
						CellType.TRCicLabelItemValue, item.TRDTCItemID);
					cells.AddCell(columns.ColumnIndex("ClosingRate"), Math.Round(item.ClosingRate, closePcDecimals), StyleName.TRCRatePercent, null, null,
						CellType.TRCicLabelItemValue, item.TRDTCItemID);
					cells.AddCell(columns.ColumnIndex("ClosingDT"), Math.Round(DTCLogic.GetDT(closingCA, closingTB, item.ClosingRate), closeDecimals), StyleName.TRCCalculated, null, null,
						CellType.TRCicLabelItemValue, item.TRDTCItemID);

					// Opening balances are always read-only labels, whatever the lock and roles
					// allow.
					cells.AddCell(columns.ColumnIndex("OpeningCA"), openingCA, StyleName.RenveFen_LabelRight, null, null,
						CellType.TRCicLabelItemValue, item.TRDTCItemID);
					cells.AddCell(columns.ColumnIndex("OpeningTB"), openingTB, StyleName.RenveFen_LabelRight, null, null,
						CellType.TRCicLabelItemValue, item.TRDTCItemID);
					cells.AddCell(columns.ColumnIndex("OpeningTD"), Math.Round(DTCLogic.GetTD(openingCA, openingTB), closeDecimals), StyleName.TRCCalculated, null, null,
						CellType.TRCicLabelItemValue, item.TRDTCItemID);
					cells.AddCell(columns.ColumnIndex("OpeningRate"), Math.Round(item.OpeningRate, closePcDecimals), StyleName.TRCRatePercent, null, null,
						CellType.TRCicLabelItemValue, item.TRDTCItemID);
					cells.AddCell(columns.ColumnIndex("OpeningDT"), Math.Round(DTCLogic.GetDT(openingCA, openingTB, item.OpeningRate), closeDecimals), StyleName.TRCCalculated, null, null,
						CellType.TRCicLabelItemValue, item.TRDTCItemID);

					// Nothing in the repo says when an item offers journals, rate/status changes or adjustments, so those DTCInfo flags stay unset.
					RenveFen.Data.DTCInfo info = InitHelper.CopyFrom(new RenveFen.Data.DTCInfo(), item);
					// A null DefaultJournal is sent as an empty string.
					info.DefaultJournal ??= string.Empty;
					info.Editable = editable;
					// VA is set when some other item is linked to this one, which FilterLinkedItem
					// reports with a non-zero CreatedByUserID.
					info.VA = items.FilterLinkedItem(item.TRDTCItemID).CreatedByUserID != 0;
					bool itemReviewComments = reviewComments.FilterByItem(calcGroup.CalculationGroupID, calcItem.CalculationItemID).CreatedByUserID != 0;

					XmlList itemData = new XmlList("d")
					{
						info,
						dataCalcGroup,
						new Annotation { ReviewComments = itemReviewComments, AddReviewComments = canAddReviewComments || (isPreparer && itemReviewComments) },
						new AddDelete { Add = canChange && calcGroup.AllowChildren, Delete = canChange && calcGroup.AllowChildren, Linked = linked },
						new Move
						{
							Up = canChange && calcItem.CalculationItemID != groupCalcItems[0].CalculationItemID,
							Down = canChange && calcItem.Sequence > 0 && calcItem.Sequence < groupCalcItems.Count,
							Swap = canChange && swap
						},
						new Validate { EnforceSign = calcGroup.EnforceSign, NegativeNumbers = calcGroup.NegativeNumbers }
					};
					rows.AddRow(j++, null, true, autoResize: true, calculationGroupID: calcGroup.CalculationGroupID,
						calculationGroupCode: calcGroup.GroupCode, calculationItemID: calcItem.CalculationItemID,
						calculationItemSequence: calcItem.Sequence, cells: cells, children: itemData);
				}
			}

			columns.Sort();
			rows.Sort();

			// The three heading rows match the title, balance heading and column heading rows, and
			// the one heading column is Item, so these repeat on each printed page.
			PrintData pd = new PrintData
			{
				Landscape = true,
				HeadingColumns = 1,
				HeadingRows = 3
			};

			// The metadata tree holds everything the client needs besides the cells: format, lock,
			// options, company, year, both currencies, workbook ID and the two mapping lists.
			XmlList root = new XmlList("d")
			{
				calcType,
				lockOut,
				calcOptions,
				currentCalculation,
				InitHelper.CopyFrom(new RenveFen.Data.Company(), company),
				dataGroups,
				InitHelper.CopyFrom(new RenveFen.Data.TRYear(), trYear),
				InitHelper.CopyFrom((RenveFen.Data.Currency)new LocalCurrency(), lcCurrency),
				InitHelper.CopyFrom((RenveFen.Data.Currency)new FunctionalCurrency(), fcCurrency),
				new RenveFen.Data.Workbook { ID = renderedWorkbook.WorkbookId },
				wcl,
				wml
			};

			Grid grid = new Grid
			{
				PrintData = pd,
				Styles = await GlobalLogic.GetGlobalStyleList(db),
				Columns = columns,
				Rows = rows,
			};

			return new GridResult(root, grid);
		}

		/// <summary>
		/// Adds a closing CA or TB cell as a data cell the client edits, shown as mapped (read-only,
		/// with the mapping's style and indicator) when a workbook cell is mapped to it.
		/// </summary>
		private static void AddClosingCell(CellList cells, int column, decimal value, string qualifier, bool editable, long itemID,
			List<WorksheetMapping> worksheetMappings, List<DevExpress.Spreadsheet.CellRange> workbookCellMapping, string percentageFormat)
		{
			// Editable cells use the editable text box style; others use a right-aligned label
			// style, which also becomes the mapping display's base style.
			StyleName style = editable ? StyleName.TRCEditableRateTextBox : StyleName.RenveFen_LabelRight;
			// The mapping is looked up by the TRDTC section, the qualifier (CCA, CTB or FCCCA) and
			// this item's ID, so LC and FC closing CA map separately.
			WorksheetMapping mapping = worksheetMappings.FilterDetail("TRDTC", qualifier, itemID);
			var mappingInfo = GlobalLogic.GetMappingDisplayInfo(editable, style, null, mapping, workbookCellMapping, percentageFormat);

			// A mapped cell takes the style, show type, display name and indicator from the
			// mapping info; otherwise a plain data cell is added and also passed whether it is not
			// editable.
			if (mappingInfo.Found)
				cells.AddCell(column, value, mappingInfo.Style, null, null, CellType.Data, itemID, mappingInfo.ShowType, mappingInfo.DisplayName, null, mappingInfo.Indicator);
			else
				cells.AddCell(column, value, style, null, null, CellType.Data, itemID, !editable);
		}
	}
}
