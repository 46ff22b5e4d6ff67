/*
 * Builds the grid and its data payload for the screen where a deferred tax item's status or
 * intention changes. It loads number formats, the tax year, the company, the calculation state,
 * groups and DTC items, then tries to take the tax return lock; the grid is editable only when
 * that lock is held. The payload holds formats, lock details, state, year, company, groups and the
 * item with its linked item, if one is present. The grid has twelve columns and three heading
 * rows. For the group that holds the requested item, it adds a group label row and one item row
 * that shows the stored closing balances beside the opening balances supplied by the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using Group = RenveFen.Framework.Model.Entities.Group;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;
using Company = RenveFen.Framework.Model.Entities.Company;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using static RenveFen.Framework.Model.FetchHelper;
using static RenveFen.Data.Grid.Column.ColumnTypes;
using static RenveFen.Data.Grid.IndicatorAlignment;
using static RenveFen.Data.Grid.StyleName;
using static RenveFen.Data.Helpers.CreateHelper;
using static RenveFen.Framework.Model.DatabaseSelector;
using static RenveFen.Framework.Model.EnumerableFilter;
namespace RenveFen.Logic
{
	/// <summary>
	/// Logic methods for Tax Return DTC items.
	/// </summary>
	public static partial class TRDTCLogic
	{
		/// <summary>
		/// Creates the grid XML for the dynamic grid representing the status/intention change, based
		/// on the provided parameters.
		/// </summary>
		/// <param name="db">
		/// The database context to use.
		/// </param>
		/// <param name="trYearID">
		/// The ID of the tax year to use with this grid.
		/// </param>
		/// <param name="itemID">
		/// The ID of the item for which the status/intention changed.
		/// </param>
		/// <param name="openingCA">
		/// The opening CA balance for this item.
		/// </param>
		/// <param name="openingTB">
		/// The opening TB balance for this item.
		/// </param>
		/// <param name="rate">
		/// The rate from the previous year as a whole number percentage that will be also used for the
		/// opening rate.
		/// </param>
		/// <param name="lockInfo">
		/// The lock information for the tax return.
		/// </param>
		/// <param name="roles">
		/// The roles that the user has. 
		/// </param>
		/// <returns>
		/// The dynamic grid as described above in GridResult.
		/// </returns>
		public static async Task<GridResult> CreateStatusChangeXML(IRenveFenDbContext db,
			int trYearID, long itemID, decimal openingCA, decimal openingTB, decimal rate,
			LockInfo lockInfo, params string[] roles)
		{
			// Process
			int closeDecimals = await GlobalLogic.GetDecimalPlaces(db);
			// closeDecimals rounds the TD and DT cells, while closePcDecimals rounds only the
			// closing and opening rate cells.
			int closePcDecimals = await GlobalLogic.GetPercentageDecimalPlaces(db);
			
			TRYear trYear = DatabaseSelector.SelectTRYear(db, trYearID);
			Company Company = await DatabaseSelector.SelectCompany(db, trYear.CompanyID);

			List<CalculationState> calcStatesAll = DatabaseSelector.SelectAllCalculationStates(db);
			CalculationState state = calcStatesAll.FilterItem(trYear.CalculationStateID);

			var groups = await FetchHelper.SelectGroupsByCompany(db, Company.CompanyID);
			var calcGroups = FetchHelper.SelectCalculationGroupsDTCByTaxReturn(db, trYearID);
			var calcItems = FetchHelper.SelectCalculationItemsDTCByTaxReturn(db, trYearID);
			var items = await DatabaseSelector.SelectTRDTCItems(db, trYearID);

			bool editable = false;
			// TryGetLock returns a success flag and co, and co is used below whether or not the
			// lock was taken: for the user name, the lock text and the lock expiry.
			var (lockAcquired, co) = await AccessLogic.TryGetLock(db, lockInfo);

			var user = await DatabaseSelector.SelectUser(db, co.CreatedByUserID);

			if (lockAcquired)
			{
				// Editing needs both the lock and IsTaxReturnEditable to pass for the given roles;
				// otherwise editable stays false.
				editable = TRCTCLogic.IsTaxReturnEditable(db, trYearID, roles);
			}

			RenveFen.Data.CalcType formatCT = new RenveFen.Data.CalcType()
			{
				Value = "TR_DTC_Status",
				NumberFormat = await GlobalLogic.CreateNumberFormat(db),
				PercentageFormat = await GlobalLogic.CreatePercentageFormat(db),
				ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db)
			};

			RenveFen.Data.Lock lockIN = new RenveFen.Data.Lock()
			{
				UserName = $@"{user.FirstName} {user.LastName}",
				LockInfo = lockAcquired ? string.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, co),
				LockExpiry = LockLogic.GetLockExpiry(co)
			};

			// The payload gets lockOut, which is lockIN with values copied from co, not lockIN
			// itself.
			RenveFen.Data.Lock lockOut = InitHelper.CopyFrom(lockIN, co);

			RenveFen.Data.CurrentCalculation currentCalculation = new RenveFen.Data.CurrentCalculation()
			{
				StateName = state.StateName,
				Editable = editable
			};

			RenveFen.Data.TRYear dataTRYear = InitHelper.CopyFrom(new RenveFen.Data.TRYear(), trYear);

			RenveFen.Data.Company dataCompany = InitHelper.CopyFrom(new RenveFen.Data.Company(), Company);

			XmlList dataGroups = new XmlList("gl");

			foreach (var group in groups)
			{
				RenveFen.Data.Group dataGroup = InitHelper.CopyFrom(new RenveFen.Data.Group(), group);
				dataGroups.Add(dataGroup);
			}

			XmlList details = new XmlList("dtil");

			TRDTCItem selfItem = items.FilterItem(itemID);

			bool withLinked = selfItem.LinkedTRDTCItemID.HasValue;

			TRDTCItem linkedItem = items.FilterLinkedItem(itemID);

			// A linked item counts as present only when its CreatedByUserID is non-zero, so
			// details ends up holding either one DTCInfo or two.
			bool linkedFound = linkedItem.CreatedByUserID != 0;

			RenveFen.Data.DTCInfo detail = InitHelper.CopyFrom(new RenveFen.Data.DTCInfo(), selfItem);

			details.Add(detail);

			if (linkedFound)
			{
				RenveFen.Data.DTCInfo detail2 = InitHelper.CopyFrom(new RenveFen.Data.DTCInfo(), linkedItem);
				details.Add(detail2);
			}

			ColumnList columns = new ColumnList();
			// i runs from 0 to 11 in the order the columns are added, and later cells find their
			// column through ColumnIndex by name.
			int i = 0;
			columns.AddColumn<string>(i++, "Item", 300, default, 50, 10);
			columns.AddColumn<decimal>(i++, "ClosingCA", 70);
			columns.AddColumn<decimal>(i++, "ClosingTB", 70);
			columns.AddColumn<decimal>(i++, "ClosingTD", 70);
			columns.AddColumn<decimal>(i++, "ClosingRate", 55, default, 55);
			columns.AddColumn<decimal>(i++, "ClosingDT", 70);
			// This spacer column, at index 6, sits between the closing block and the opening
			// block.
			columns.AddColumn<string>(i++, "SpacerOpeningBalances", 25, Spacer, 25, 10, headerText: "blank");
			columns.AddColumn<decimal>(i++, "OpeningCA", 70);
			columns.AddColumn<decimal>(i++, "OpeningTB", 70);
			columns.AddColumn<decimal>(i++, "OpeningTD", 70);
			columns.AddColumn<decimal>(i++, "OpeningRate", 55);
			columns.AddColumn<decimal>(i++, "OpeningDT", 70);
			
			RowList rows = new RowList();
			CellList cells = new CellList();
			int j = 0;

			// The title cell spans columns.Count, so with twelve columns it covers the full width.
			cells = new CellList();
			cells.AddCell<string>(columns.ColumnIndex("Item"), "Deferred Tax Calculation - Tax Status/Intention Change",
				StyleName.TRDTCTitle, columns.Count);
			rows.AddRow(j++, null, true, true, true, cells: cells);

			cells = new CellList();

			// Each span of 5 covers one block: ClosingCA at index 1 through ClosingDT at 5, and
			// OpeningCA at 7 through OpeningDT at 11.
			cells.AddCell<string>(columns.ColumnIndex("ClosingCA"), $"{trYear.Description} Closing Balances",
				RenveFen.Data.Grid.StyleName.TRHeadingCenter, 5);

			cells.AddCell<string>(columns.ColumnIndex("OpeningCA"), $"{trYear.Description} Opening Balances",
				RenveFen.Data.Grid.StyleName.TRHeadingCenter, 5);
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

			
			// Every group is visited, but rows are added only for a group whose items include
			// itemID. SingleOrDefault throws if that ID occurs more than once within one group.
			foreach (TRDTCItem group in items.FilterAllGroups())
			{
				// Populate detail rows
				List<TRDTCItem> allGroupItems = items.FilterAllItemsInGroup(group.CalculationGroupID);
				
				TRDTCItem item = allGroupItems.Where(x => x.TRDTCItemID == itemID).SingleOrDefault();

				if (item != null)
				{
					CalculationGroup calcGroup = calcGroups.FilterItem(group.CalculationGroupID);
					// A row with no cells goes before the group label to space it from the
					// headings.
					rows.AddRow(j++, null, true);
					
					cells = new CellList();
					cells.AddCell(columns.ColumnIndex("Item"), calcGroup.DisplayText, TRDTCTotal, null, null,
						CellType.LabelGroupValue, group.TRDTCItemID);
					rows.AddRow(j++, null, true, autoResize: true, calculationGroupID: group.CalculationGroupID, cells: cells);

					CalculationItem calcItem = calcItems.FilterItem(item.CalculationItemID);

					cells = new CellList();
					cells.AddCell(columns.ColumnIndex("Item"), calcItem.DisplayText, null, null, null,
						CellType.LabelItemValue, item.TRDTCItemID);

					RenveFen.Data.DTCInfo info = InitHelper.CopyFrom(new RenveFen.Data.DTCInfo(), item);
					// The rate parameter replaces the closing rate copied from the item and also
					// serves as the opening rate, while opening CA and TB come from the caller. As
					// a result, only the closing CA and TB shown are stored values.
					info.ClosingRate = rate;
					info.OpeningCA = openingCA;
					info.OpeningTB = openingTB;
					info.OpeningRate = rate;

					cells.AddCell(columns.ColumnIndex("ClosingCA"), info.ClosingCA, StyleName.RenveFen_LabelRight, null, null,
						CellType.TRCicLabelItemValue, item.TRDTCItemID);

					cells.AddCell(columns.ColumnIndex("ClosingTB"), info.ClosingTB, StyleName.RenveFen_LabelRight, null, null,
						CellType.TRCicLabelItemValue, item.TRDTCItemID);

					// TD and DT are worked out from unrounded values. Rounding applies only to the
					// displayed cell, so a rounded TD never feeds into DT.
					decimal td = DTCLogic.GetTD(info.ClosingCA, info.ClosingTB);
					cells.AddCell(columns.ColumnIndex("ClosingTD"), Math.Round(td, closeDecimals), StyleName.TRCCalculated, null, null,
						CellType.TRCicLabelItemValue, item.TRDTCItemID);

					cells.AddCell(columns.ColumnIndex("ClosingRate"), Math.Round(info.ClosingRate, closePcDecimals), StyleName.TRCRatePercent, null, null,
						CellType.TRCicLabelItemValue, item.TRDTCItemID);
					
					decimal dt = DTCLogic.GetDT(info.ClosingCA, info.ClosingTB, info.ClosingRate);
					cells.AddCell(columns.ColumnIndex("ClosingDT"), Math.Round(dt, closeDecimals), StyleName.TRCCalculated, null, null,
						CellType.TRCicLabelItemValue, item.TRDTCItemID);

					// The opening CA, TB and rate are text entry cells that are read-only unless
					// editable, while every closing value is a label.
					cells.AddCell(columns.ColumnIndex("OpeningCA"), info.OpeningCA,
						editable ? StyleName.TRCEditableRateTextBox : StyleName.RenveFen_LabelRight, null, null,
						CellType.TRCicTextEntryItemValue, item.TRDTCItemID,
						readOnly: !editable);

					cells.AddCell(columns.ColumnIndex("OpeningTB"), info.OpeningTB,
						editable ? StyleName.TRCEditableRateTextBox : StyleName.RenveFen_LabelRight, null, null,
						CellType.TRCicTextEntryItemValue, item.TRDTCItemID,
						readOnly: !editable);
					
					// td is reused here for the opening side, so the closing TD cell above keeps
					// the value it was already given.
					td = DTCLogic.GetTD(info.OpeningCA, info.OpeningTB);
					cells.AddCell(columns.ColumnIndex("OpeningTD"), Math.Round(td, closeDecimals), StyleName.TRCCalculated, null, null,
						CellType.TRCicLabelItemValue, item.TRDTCItemID);

					cells.AddCell(columns.ColumnIndex("OpeningRate"), Math.Round(info.OpeningRate, closePcDecimals),
						editable ? StyleName.TRCEditableRatePercent : StyleName.RenveFen_LabelCenter, null, null,
						CellType.TRCicTextEntryItemValue, item.TRDTCItemID,
						readOnly: !editable);

					dt = DTCLogic.GetDT(info.OpeningCA, info.OpeningTB, info.OpeningRate);
					cells.AddCell(columns.ColumnIndex("OpeningDT"), Math.Round(dt, closeDecimals), StyleName.TRCCalculated, null, null,
						CellType.TRCicLabelItemValue, item.TRDTCItemID);

					// This is a fresh copy of the stored item and not info. The row's child data
					// therefore carries the item's own values, without the opening balances and
					// rate set above.
					RenveFen.Data.DTCInfo trDTCItem = InitHelper.CopyFrom(new RenveFen.Data.DTCInfo(), item);

					// A null DefaultJournal becomes an empty string before the item is added to
					// the row's XML.
					if (trDTCItem.DefaultJournal == null)
					{
						trDTCItem.DefaultJournal = string.Empty;
					}

					trDTCItem.ID = item.TRDTCItemID;
					
					// Validate passes the group's EnforceSign and NegativeNumbers settings along
					// with the item, for checking the entered values.
					RenveFen.Data.Validate validate = new RenveFen.Data.Validate()
					{
						EnforceSign = calcGroup.EnforceSign,
						NegativeNumbers = calcGroup.NegativeNumbers
					};

					XmlList xml = new XmlList("d");
					xml.Add(trDTCItem);
					xml.Add(validate);
					long? calcItemID = item.CalculationItemID;
					// The item row carries both the group and calculation item IDs, plus child XML
					// holding the item copy and its validation rules.
					rows.AddRow(j++, null, true, autoResize: true, calculationGroupID: item.CalculationGroupID,
						calculationItemID: calcItemID.Value, cells: cells, children: xml);
				}
			}

			// Columns and rows are sorted only after every row is in place, using the indexes
			// handed out by i and j.
			columns.Sort();
			rows.Sort();

			// Define print data
			PrintData pd = new PrintData();
			pd.Landscape = true;
			// One heading column (Item) and three heading rows (title, balance block headings,
			// column headings) are repeated in landscape print.
			pd.HeadingColumns = 1;
			pd.HeadingRows = 3;

			// Setup base grid
			XmlList allData = new XmlList("d");
			// The payload is put together in this order: formats, lock, current calculation state,
			// tax year, company, groups, and then the item details.
			allData.Add(formatCT);
			allData.Add(lockOut);
			allData.Add(currentCalculation);
			allData.Add(dataTRYear);
			allData.Add(dataCompany);
			allData.Add(dataGroups);
			allData.Add(details);

			// The styles referenced by the cells above, such as TRDTCTitle and TRCCalculated, come
			// from this global style list.
			RenveFenStyleList gridStyles = await GlobalLogic.GetGlobalStyleList(db);

			RenveFen.Data.Grid.Grid grid = new RenveFen.Data.Grid.Grid()
			{
				PrintData = pd,
				Styles = gridStyles,
				Columns = columns,
				Rows = rows,
			};

			// GridResult pairs the data payload with the grid, and the caller receives both
			// together.
			GridResult result = new GridResult(allData, grid);

			return result;
		}
	}
}
