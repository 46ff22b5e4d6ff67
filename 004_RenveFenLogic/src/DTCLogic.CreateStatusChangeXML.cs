/*
 * Builds the read-only or editable grid, plus its context XML, that shows one deferred tax item's
 * tax status or intention change. It first loads the calculation's context records and the lock
 * state, then lays out closing-balance columns, and adds opening-balance columns when the new
 * journal method applies. Rows follow: a title, a year heading and column captions, then the
 * matching group and item. Column indices from the ColumnList are reused for every cell, so the
 * column set must be built before any row. The result pairs the context list with the grid.
 */
using MoreLinq;

using System;
using System.Linq;
using System.Threading.Tasks;

using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;

using Column    = RenveFen.Data.Grid.Column;
using Company   = RenveFen.Data.Company;
using Group     = RenveFen.Data.Group;
using Lock      = RenveFen.Data.Lock;
using Row       = RenveFen.Data.Grid.Row;
using TaxPeriod = RenveFen.Data.TaxPeriod;
using TaxYear   = RenveFen.Data.TaxYear;

namespace RenveFen.Logic
{
	public static partial class DTCLogic
	{
		/// <summary>
		/// Returns a GridResult whose grid holds the item named by itemID, with the caller's rate
		/// forced onto it and, under the new journal method, openingCA and openingTB too. Editing
		/// is allowed only when the caller gets the lock and IsCalculationEditable agrees for the
		/// given roles.
		/// </summary>
		public static async Task<GridResult> CreateStatusChangeXML(this IRenveFenDbContext db, int calcHeaderID,
			long itemID, decimal openingCA, decimal openingTB, decimal rate, LockInfo lockInfo, params string[] roles)
		{
			// Rounding precision for currency cells (TD and DT) and for rate cells respectively;
			// with 2 places, 123.456 is shown as 123.46.
			var decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);
			var percentageFormatPlaces = await GlobalLogic.GetPercentageDecimalPlaces(db);

			var calcHeader = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);
			var company = await DatabaseSelector.SelectCompany(db, calcHeader.CompanyId);
			var taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, calcHeader.TaxPeriodId);
			var taxYear = DatabaseSelector.SelectTaxYear(db, taxPeriod.TaxYearID);
			var ctlHeader = DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, taxPeriod.TaxPeriodID);
			var ctlobHeader = DatabaseSelector.SelectCTLOBHeaderByCompany(db, calcHeader.CompanyId);
			var journalHeader = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, calcHeaderID);
			var ddtHeader = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, company.CompanyID, taxPeriod.TaxPeriodID);
			var disbsHeader = DatabaseSelector.SelectDISBSHeaderByCompanyTaxPeriod(db, company.CompanyID, taxPeriod.TaxPeriodID);
			var glrHeader = DatabaseSelector.SelectGLRHeaderByCompanyTaxPeriod(db, company.CompanyID, taxPeriod.TaxPeriodID);
			var calcState = DatabaseSelector.SelectCalculationState(db, calcHeader.CalculationStateId);
			var groups = await FetchHelper.SelectGroupsByCompany(db, company.CompanyID);
			var calcGroups = FetchHelper.SelectCalculationGroupsDTCByHeader(db, calcHeaderID);
			var calcItems = FetchHelper.SelectCalculationItemsDTCByHeader(db, calcHeaderID);
			var dtcItems = await DatabaseSelector.SelectDTCItems(db, calcHeaderID);

			// The new journal method is judged from the calculation's creation date, and this flag
			// decides whether the opening-balance column block and its cells exist at all.
			var isNewJnMethodValid = await ManagerLogic.IsNewJnlMethodValid(db, calcHeader.DateCreated);

			var isEditable = false;
			// Item1 says whether the caller now holds the lock; Item2 is the lock record in force,
			// whose creator is shown as the updating user.
			var g = await AccessLogic.TryGetLock(db, lockInfo);
			var hasLock = g.Item1;
			var actualLock = g.Item2;

			var updateUser = await DatabaseSelector.SelectUser(db, actualLock.CreatedByUserID);

			if (hasLock)
			{
				isEditable = IsCalculationEditable(db, calcHeaderID, roles);
			}

			var columnStyleSettings = new CalcType
			{
				Value             = "DTC_Status",
				NumberFormat      = await GlobalLogic.CreateNumberFormat(db),
				PercentageFormat  = await GlobalLogic.CreatePercentageFormat(db),
				ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db)
			};

			// The lock description is left empty when the caller holds the lock and is filled from
			// the existing lock otherwise.
			var updatedBy = new Lock { UserName = $"{updateUser.FirstName} {updateUser.LastName}" };

			updatedBy.LockInfo = hasLock ? string.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, actualLock);

			updatedBy.LockExpiry = LockLogic.GetLockExpiry(actualLock);

			var updateLock = updatedBy.CopyFrom(actualLock);

			updatedBy = null;

			var currentCalc = new CurrentCalculation
				{ StateName = calcState.StateName, Editable = isEditable, NewJNMethodValid = isNewJnMethodValid }.CopyFrom(calcHeader);
			var currentTaxPeriod = new TaxPeriod().CopyFrom(taxPeriod);
			var specialTaxYear = new TaxYear().CopyFrom(taxYear);
			var currentCompany = new Company().CopyFrom(company);
			var currentJournal = new Journal().CopyFrom(journalHeader);
			var currentGroups = new XmlList("gl");

			foreach (var grp in groups)
			{
				var newGroup = new Group().CopyFrom(grp);
				currentGroups.Add(newGroup);
			}

			var currentCTL= new CTL().CopyFrom(ctlHeader, ctlobHeader);
			var currentDDT = new DDT().CopyFrom(ddtHeader);
			var currentDISBS = new DISBS().CopyFrom(disbsHeader);
			var currentGLR = new GLR().CopyFrom(glrHeader);

			var details = new XmlList("dtil");

			// A linked item is shown in the details list only when its CreatedByUserID is
			// non-zero.
			var item       = dtcItems.FilterItem(itemID);
			var relatedDTC = dtcItems.FilterLinkedItem(itemID);
			var add        = relatedDTC.CreatedByUserID != 0;

			var dtcInfo = new DTCInfo().CopyFrom(item);
			details.Add(dtcInfo);

			if (add)
			{
				var linkedInfo = new DTCInfo().CopyFrom(relatedDTC);
				details.Add(linkedInfo);
			}

			var columns = new ColumnList();

			// i hands out column indices in order. The closing block takes 0 to 5 (Item, CA, TB,
			// TD, Rate, DT). With the new method, the spacer is 6 and Opening CA to DT are 7 to
			// 11, so columns.Count is 6 or 12.
			var i = 0;
			columns.AddColumn<string>(i++, "Item", 300, Column.ColumnTypes.String, 50, 10, null, null, null, null, true, true)
				.AddColumn<decimal>(i++, "ClosingCA", 70, Column.ColumnTypes.String, 50, 10, sortMode: System.Windows.Forms.DataGridViewColumnSortMode.NotSortable)
				.AddColumn<decimal>(i++, "ClosingTB", 70, Column.ColumnTypes.String, 50, 10, sortMode: System.Windows.Forms.DataGridViewColumnSortMode.NotSortable)
				.AddColumn<decimal>(i++, "ClosingTD", 70, Column.ColumnTypes.String, 50, 10, sortMode: System.Windows.Forms.DataGridViewColumnSortMode.NotSortable)
				.AddColumn<decimal>(i++, "ClosingRate", 55, Column.ColumnTypes.String, 55, 10, sortMode: System.Windows.Forms.DataGridViewColumnSortMode.NotSortable)
				.AddColumn<decimal>(i++, "ClosingDT", 70, Column.ColumnTypes.String, 50, 10, sortMode: System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);

			if (isNewJnMethodValid)
			{
				columns.AddColumn<string>(i++, "SpacerOpeningBalances", 25, Column.ColumnTypes.Blank, 25, 10, null, "blank", sortMode: System.Windows.Forms.DataGridViewColumnSortMode.NotSortable)
					.AddColumn<decimal>(i++, "OpeningCA",              70, Column.ColumnTypes.String, 50, 10, sortMode: System.Windows.Forms.DataGridViewColumnSortMode.NotSortable)
					.AddColumn<decimal>(i++, "OpeningTB",              70, Column.ColumnTypes.String, 50, 10, sortMode: System.Windows.Forms.DataGridViewColumnSortMode.NotSortable)
					.AddColumn<decimal>(i++, "OpeningTD",              70, Column.ColumnTypes.String, 50, 10, sortMode: System.Windows.Forms.DataGridViewColumnSortMode.NotSortable)
					.AddColumn<decimal>(i++, "OpeningRate",            55, Column.ColumnTypes.String, 50, 10, sortMode: System.Windows.Forms.DataGridViewColumnSortMode.NotSortable)
					.AddColumn<decimal>(i++, "OpeningDT",              70, Column.ColumnTypes.String, 50, 10, sortMode: System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
			}

			var rows = new RowList();
			var j = 0;

			var cells = new CellList();
			// The title spans every column, which is 6 or 12 depending on the journal method.
			cells.AddCell<string>(columns.ColumnIndex("Item"), "Deferred Tax Calculation - Tax Status/Intention Change",
				style: StyleName.LargeBoldLeft, spanColumns: columns.Count);

			rows.AddRow(j++, readOnly: true, frozen: true, cells: cells);

			cells                      = new CellList();
			var fiscalYearText = $"{taxYear.Description} Closing Balances";
			// Spans 5 columns starting at ClosingCA, covering indices 1 to 5; the opening heading
			// below likewise covers 7 to 11.
			cells.AddCell<string>(columns.ColumnIndex("ClosingCA"), fiscalYearText, StyleName.BoldCenter, spanColumns: 5);

			if (isNewJnMethodValid)
			{
				var seconderyFiscalYearText = $"{taxYear.Description} Opening Balances";
				cells.AddCell<string>(columns.ColumnIndex("OpeningCA"), seconderyFiscalYearText, StyleName.BoldCenter, spanColumns: 5);
			}

			rows.AddRow(j++, readOnly: true, cells: cells);

			cells = new CellList();
			cells.AddCell<string>(columns.ColumnIndex("ClosingCA"),       "CA\nDr / (Cr)",         style: StyleName.BoldCenter, toolTip: "Carrying Amount")
				.AddCell<string>(columns.ColumnIndex("ClosingTB"),        "TB\nDr / (Cr)",         style: StyleName.BoldCenter, toolTip: "Tax Base")
				.AddCell<string>(columns.ColumnIndex("ClosingTD"),        "TD",                    style: StyleName.BoldCenter, toolTip: "Temporary Difference")
				.AddCell<string>(columns.ColumnIndex("ClosingRate"),      "Rate (%)",              style: StyleName.BoldCenter)
				.AddCell<string>(columns.ColumnIndex("ClosingDT"),        "DT\nDr / (Cr)",         style: StyleName.BoldCenter, toolTip: "Deferred Tax");

			if (isNewJnMethodValid)
			{
				cells.AddCell<string>(columns.ColumnIndex("OpeningCA"),   "CA\nDr / (Cr)", style: StyleName.BoldCenter, toolTip: "Carrying Amount")
					.AddCell<string>(columns.ColumnIndex("OpeningTB"),    "TB\nDr / (Cr)", style: StyleName.BoldCenter, toolTip: "Tax Base")
					.AddCell<string>(columns.ColumnIndex("OpeningTD"),    "TD",            style: StyleName.BoldCenter, toolTip: "Temporary Difference")
					.AddCell<string>(columns.ColumnIndex("OpeningRate"),  "Rate (%)",      style: StyleName.BoldCenter)
					.AddCell<string>(columns.ColumnIndex("OpeningDT"),    "DT\nDr / (Cr)", style: StyleName.BoldCenter, toolTip: "Deferred Tax");
			}

			rows.AddRow(j++, readOnly: true, frozen: true, cells: cells);

			// Each group is scanned for the requested item; groups without it are skipped, so in
			// the usual case only one group contributes rows.
			foreach (var dtcItem in dtcItems.FilterAllGroups())
			{
				var items     = dtcItems.FilterAllItemsInGroup(dtcItem.CalculationGroupID);
				var groupHasItem = false;

				foreach (var calcItem in items)
				{
					if (calcItem.DTCItemID != itemID)
					{
						continue;
					}

					groupHasItem = true;
					// The group's item list is narrowed to the one matching item. The break that
					// follows ends the loop before the enumerator advances over the changed list.
					items.Clear();
					items.Add(calcItem);

					break;
				}

				if (!groupHasItem) continue;

				var group = calcGroups.FilterItem(dtcItem.CalculationGroupID);

				// An empty row separates the header block from the group. With one matching group,
				// rows are 0 to 2 for headers, 3 blank, 4 group and 5 item.
				rows.AddRow(j++);

				cells = new CellList();
				cells.AddCell(columns.ColumnIndex("Item"), group.DisplayText, style: StyleName.BlueLeftBold,
					tagType: CellType.ParentNode, tagValue: dtcItem.DTCItemID);
				rows.AddRow(j++, frozen: true, calculationGroupID: dtcItem.CalculationGroupID, cells: cells);

				foreach (var calcItem in items)
				{
					var item2 = calcItems.FilterItem(calcItem.CalculationItemID);

					cells = new CellList();
					cells.AddCell(columns.ColumnIndex("Item"), item2.DisplayText, tagType: CellType.ChildNode, tagValue: calcItem.DTCItemID);

					var dtc = new DTCInfo().CopyFrom(calcItem);
					// The rate passed in replaces the stored closing rate, so TD and DT below are
					// computed from the caller's rate and not the saved one.
					dtc.ClosingRate = rate;

					// Under the new method, closing figures are display-only and the opening CA,
					// TB and rate become the editable inputs. Opening values come from the
					// parameters, and the opening rate reuses the same rate.
					if (isNewJnMethodValid)
					{
						dtc.OpeningCA  = openingCA;
						dtc.OpeningTB  = openingTB;
						dtc.OpeningRate = rate;
						cells.AddCell(columns.ColumnIndex("ClosingCA"),  dtc.ClosingCA, style: StyleName.SmallBoldCenter, tagType: CellType.Display, tagValue: calcItem.DTCItemID)
							.AddCell(columns.ColumnIndex("ClosingTB"), dtc.ClosingTB, style: StyleName.SmallBoldCenter, tagType: CellType.Display, tagValue: calcItem.DTCItemID)
							.AddCell(columns.ColumnIndex("ClosingTD"), Decimal.Round(GetTD(dtc.ClosingCA, dtc.ClosingTB), decimalPlaces),
								StyleName.Currency, tagType: CellType.Display, tagValue: calcItem.DTCItemID)
							.AddCell(columns.ColumnIndex("ClosingRate"), Decimal.Round(dtc.ClosingRate, percentageFormatPlaces),
					StyleName.Percentage, tagType: CellType.Display, tagValue: calcItem.DTCItemID)
							.AddCell(columns.ColumnIndex("ClosingDT"), Decimal.Round(GetDT(dtc.ClosingCA, dtc.ClosingTB, dtc.ClosingRate), decimalPlaces),
					StyleName.Currency, tagType: CellType.Display, tagValue: calcItem.DTCItemID)
							.AddCell(columns.ColumnIndex("OpeningCA"),  dtc.OpeningCA, tagType: CellType.Edit, readOnly: !isEditable,
					 style: isEditable ? StyleName.WhiteEdit : StyleName.SmallBoldCenter, tagValue: calcItem.DTCItemID)
							.AddCell(columns.ColumnIndex("OpeningTB"), dtc.OpeningTB, tagType: CellType.Edit, readOnly: !isEditable,
					 style: isEditable ? StyleName.WhiteEdit : StyleName.SmallBoldCenter, tagValue: calcItem.DTCItemID)
							.AddCell(columns.ColumnIndex("OpeningTD"), Decimal.Round(GetTD(dtc.OpeningCA,  dtc.OpeningTB), decimalPlaces),
								StyleName.Currency, tagType: CellType.Display, tagValue: calcItem.DTCItemID)
							.AddCell(columns.ColumnIndex("OpeningRate"), Decimal.Round(dtc.OpeningRate, percentageFormatPlaces), tagType: CellType.Edit, readOnly: !isEditable,
                               style: isEditable ? StyleName.EditableGridNumbers : StyleName.ReadOnlyPercentage, tagValue: calcItem.DTCItemID)
							.AddCell(columns.ColumnIndex("OpeningDT"),  Decimal.Round(GetDT(dtc.OpeningCA, dtc.OpeningTB, dtc.OpeningRate), decimalPlaces),
							   StyleName.Currency, tagType: CellType.Display, tagValue: calcItem.DTCItemID);
					}
					else
					{
						// Without the new method, the closing rate is the only cell that can be
						// edited, and only when isEditable is true.
						cells.AddCell(columns.ColumnIndex("ClosingCA"),  dtc.ClosingCA, StyleName.Currency, tagType: CellType.Display, tagValue: calcItem.DTCItemID)
							.AddCell(columns.ColumnIndex("ClosingTB"), dtc.ClosingTB, StyleName.Currency, tagType: CellType.Display, tagValue: calcItem.DTCItemID)
							.AddCell(columns.ColumnIndex("ClosingTD"), Decimal.Round(GetTD(dtc.ClosingCA, dtc.ClosingTB), decimalPlaces),
								StyleName.Currency, tagType: CellType.Display, tagValue: calcItem.DTCItemID)
							.AddCell(columns.ColumnIndex("ClosingRate"), Decimal.Round(dtc.ClosingRate, percentageFormatPlaces), tagType: CellType.Edit, readOnly: !isEditable,
								style: isEditable ? StyleName.EditableGridNumbers : StyleName.ReadOnlyPercentage, tagValue: calcItem.DTCItemID)
							.AddCell(columns.ColumnIndex("ClosingDT"), Decimal.Round(GetDT(dtc.ClosingCA, dtc.ClosingTB, dtc.ClosingRate), decimalPlaces),
								StyleName.Currency, tagType: CellType.Display, tagValue: calcItem.DTCItemID);
					}

					// DefaultJournal is normalised to an empty string before the DTCInfo is
					// attached to the row's data.
					if (dtc.DefaultJournal == null)
					{
						dtc.DefaultJournal = string.Empty;
					}

					dtc.ID = calcItem.DTCItemID;

					// The group's sign rules travel with each item row, next to its DTCInfo, in
					// the row's data list.
					var signConfigure = new Validate { EnforceSign = group.EnforceSign, NegativeNumbers = group.NegativeNumbers };

					var data = new XmlList("d")
					{
						dtc, signConfigure
					};

					// The row carries the item's group and calculation item IDs, its cells and the
					// data list; CalculationItemID.Value assumes the item has an ID.
					rows.AddRow(j++, null, true, null, true, calcItem.CalculationGroupID, null, calcItem.CalculationItemID.Value, null, null, cells, null, data);
				}
			}

			// Columns and rows are sorted once everything has been added, before they are placed
			// in the grid.
			columns.Sort();

			rows.Sort();

			// Three heading rows match the title, year heading and caption rows, and one heading
			// column is the Item column, so these repeat on printed pages.
			var printData = new PrintData { Landscape = true, HeadingColumns = 1, HeadingRows  = 3 };

			var styles = await GlobalLogic.GetGlobalStyleList(db);

			// The context list bundles format settings, lock, calculation state, period, year,
			// company, journal, groups, related headers and the item details for the grid's
			// consumer.
			var xml = new XmlList("d")
			{
				columnStyleSettings, updateLock, currentCalc, currentTaxPeriod, specialTaxYear, currentCompany,
				currentJournal, currentGroups, currentCTL, currentDDT, currentDISBS, currentGLR, details
			};

			var grid = new Grid
			{
				PrintData = printData,
				Styles   = styles,
				Columns  = columns,
				Rows     = rows
			};

			return new GridResult(xml, grid);
		}
	}
}
