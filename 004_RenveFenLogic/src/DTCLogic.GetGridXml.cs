using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Utilities;

namespace RenveFen.Logic
{
	public static partial class DTCLogic
	{
		public static async Task<string> GetAdjustmentXML(IRenveFenDbContext db, int calcHeaderID, long itemID, bool inFC, DTCOBAdjustType adjustmentType, decimal openingCA, decimal openingTB, LockInfo lockInfo, string[] roles)
		{
			var (dtObject, dtDetail) = await CreateAdjustmentXML(db, calcHeaderID, itemID, inFC, adjustmentType, openingCA, openingTB, lockInfo, roles);
			// Both grids are wrapped in one "u" root and written without indentation, so the
			// client receives a single compact XML string.
			return new XmlList("u") { dtObject, dtDetail }.ToXML().ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
		}
		public static async Task<string> GetDTMappingXML(IRenveFenDbContext db, int taxPeriodID, LockInfo lockInfo, string[] roles)
		{
			var (dtMapping, dtMappingDetail) = await CreateDTMappingXML(db, taxPeriodID, lockInfo, roles);
			return new XmlList("u") { dtMapping, dtMappingDetail }.ToXML().ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
		}
		public static async Task<string> GetDTOBXML(IRenveFenDbContext db, int taxPeriodID, bool showFC, LockInfo lockInfo, string[] roles)
		{
			var (DTOB, DTOBDetail) = await CreateDTOBXML(db, taxPeriodID, showFC, lockInfo, roles);
			return new XmlList("u") { DTOB, DTOBDetail }.ToXML().ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
		}
		public static async Task<string> GetDTViewOBXML(IRenveFenDbContext db, int taxPeriodID, bool showFC, LockInfo lockInfo, string[] roles)
		{
			var (DTOB, DTOBDetail) = await CreateDTViewOBXML(db, taxPeriodID, showFC, lockInfo, roles);
			return new XmlList("u") { DTOB, DTOBDetail }.ToXML().ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
		}
		public static async Task<string> GetDTXML(IRenveFenDbContext db, int taxPeriodId, bool forceRecalculate, bool showFunctionalCurrency, LockInfo lockInfo, string[] roles)
		{
			// Without forceRecalculate the grid shows whatever was last stored, which may predate
			// edits made since the last calculation.
			if (forceRecalculate)
			{
				// The calculation is keyed by calc header, so the header for the period is looked
				// up first; the journal step below is keyed by the tax period itself.
				var calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodId);
				// DTC is recalculated before the journals for this period, so the journal
				// calculation runs on the freshly calculated figures rather than on the previous
				// results.
				await CalculationLogic.CalculateDTC(db, calcHeader.Id, lockInfo);
                await CalculationLogic.CalculateJournal(db, taxPeriodId, lockInfo);
            }
			var (dtDT, dtDetail) = await CreateDTXML(db, taxPeriodId, showFunctionalCurrency, lockInfo, roles);

            return new XmlList("u") { dtDT, dtDetail }.ToXML().ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
		}

		/// <summary>
		/// Builds the DTC (deferred tax continuity) grid for a tax period: one group row per DTC
		/// calculation group (its group-level DTC item) followed by the group's DTC items in
		/// calculation item sequence, each with its stored closing and opening CA/TB (TD and DT
		/// from them) and movements, the group totals and grand total as CreateDTOBXML sums them;
		/// the DTC_E group shows its DTFCA row, whose value cell carries the DTFCAInfo that
		/// DTC/DoFCA is posted with. The metadata list holds what DTCControl reads: lock,
		/// DTCCalcOptions, calculation, currencies and the worksheet mappings of the period.
		/// </summary>
		public static async Task<GridResult> CreateDTXML(IRenveFenDbContext db, int taxPeriodId, bool showFunctionalCurrency, LockInfo lockInfo, string[] roles)
		{
			int lcDP = await GlobalLogic.GetDecimalPlaces(db);
			int rateDP = await GlobalLogic.GetPercentageDecimalPlaces(db);

			var calcHeader = await db.SelectCalcHeaderByTaxPeriod(taxPeriodId);
			var company = await db.SelectCompany(calcHeader.CompanyId);
			var taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodId);
			var taxYear = db.SelectTaxYear(taxPeriod.TaxYearID);
			var ctlHeader = db.SelectCTLHeaderByTaxPeriod(taxPeriodId);
			var ctlobHeader = db.SelectCTLOBHeaderByCompany(calcHeader.CompanyId);
			var taxJournalHeader = db.SelectTaxJournalHeaderByCalculation(calcHeader.Id);
			var ddtHeader = db.SelectDDTHeaderByCompanyTaxPeriod(company.CompanyID, taxPeriodId);
			var disbsHeader = db.SelectDISBSHeaderByCompanyTaxPeriod(company.CompanyID, taxPeriodId);
			var glrHeader = db.SelectGLRHeaderByCompanyTaxPeriod(company.CompanyID, taxPeriodId);
			var allCalculationStates = db.SelectAllCalculationStates();
			var calculationState = allCalculationStates.FilterItem(calcHeader.CalculationStateId);
			var reviewComments = db.SelectCalcReviewCommentsByTaxPeriodAndCalcType(taxPeriodId, db.SelectCalculationTypeByCode("DTC").CalculationTypeID);
			var groups = await db.SelectGroupsByCompany(company.CompanyID);
			var calculationGroups = db.SelectCalculationGroupsDTCByHeader(calcHeader.Id);
			var calculationItems = db.SelectCalculationItemsDTCByHeader(calcHeader.Id);
			var dtcItems = await db.SelectDTCItems(calcHeader.Id);
			var dtfca = db.SelectDTFCAByCalculation(calcHeader.Id);
			var worksheetMappings = DatabaseSelector.SelectWorksheetMappingsByCalculationTypeAndID(db, "TP", taxPeriodId);

			var lc = db.SelectLC(company.CompanyID, taxPeriod.EndDate);
			var lcCurrency = db.SelectCurrency(lc.CurrencyID);
			var fc = db.SelectFC(company.CompanyID, taxPeriod.EndDate);
			var fcCurrency = db.SelectCurrency(fc.CurrencyID);

			bool isNext = await ManagerLogic.IsFCValid(db, taxPeriod.StartDate);
			bool newJNMethodValid = await ManagerLogic.IsNewJnlMethodValid(db, calcHeader.DateCreated);
			bool firstCalculation = await FetchHelper.IsFirstCalculation(db, calcHeader);
			bool enableCBC = await ManagerLogic.IsCBCValid(db, calcHeader.DateCreated) && company.UseCBC;
			var groupCBC = db.SelectGroupForCBC();
			bool royaltyAvailable = await ManagerLogic.IsRoyaltyValid(db, calcHeader.DateCreated) && company.UseRoyalty;
			bool showRoyalty = royaltyAvailable && db.SelectIncomeCategoriesByCalculation(calcHeader.Id).Any(cic => cic.IsRefined.HasValue);
			var mergedReport = await db.SelectLatestTrialBalanceByCalculationTypeAndID("TP", taxPeriodId);

			// Editing rules as in the DTC opening-balance grid (CreateDTOBXML): only with the lock,
			// never on a locked calculation, labels not for a capture-only preparer.
			bool locked = calculationState.StateName == "Locked";
			var tryGetLock = await AccessLogic.TryGetLock(db, lockInfo);
			bool lockExisted = tryGetLock.Item1;
			var lckCalc = tryGetLock.Item2;
			var creator = await db.SelectUser(lckCalc.CreatedByUserID);
			bool editable = lockExisted && DTCLogic.IsCalculationEditable(db, calcHeader.Id, roles);
			bool isPrepOnlyCapture = roles.Length == 1 && roles.Contains("Preparer (Capture Only)");
			bool allowEditing = roles.Contains("Preparer") || roles.Contains("Reviewer") || roles.Contains("Approver");

			var calcType = new RenveFen.Data.CalcType
			{
				Value = "DTC",
				NumberFormat = await GlobalLogic.CreateNumberFormat(db),
				PercentageFormat = await GlobalLogic.CreatePercentageFormat(db),
				ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db)
			};

			var lck = InitHelper.CopyFrom(new RenveFen.Data.Lock
			{
				UserName = string.Format("{0} {1}", creator.FirstName, creator.LastName),
				LockInfo = lockExisted ? string.Empty : await global::RenveFen.Logic.Global.LockLogic.GetLockInfo(db, lckCalc),
				LockExpiry = global::RenveFen.Logic.Global.LockLogic.GetLockExpiry(lckCalc)
			}, lckCalc);

			var calcOptions = new DTCCalcOptions
			{
				Editable = editable,
				Title = string.Format("DTC - [{0} - {1}]", company.CompanyName, taxPeriod.Description),
				State = calculationState.StateName,
				RolledBack = locked,
				NewFCValid = isNext,
				AllowFC = lcCurrency.CurrencyID != fcCurrency.CurrencyID && isNext,
				AllowReviewComments = CalculationLogic.AreReviewCommentsAllowed(roles, calcHeader.CalculationStateId, allCalculationStates, reviewComments.Count),
				MappingRequired = !DTCLogic.AllMapped(db, calcHeader.Id, company.IsForConsolidation || company.IsDivision),
				GLRAvailable = glrHeader.GLRHeaderID != 0,
				CBCAvailable = enableCBC,
				TBAvailable = mergedReport.CreatedByUserID != 0,
				AllowRoyalty = royaltyAvailable,
				RoyaltyAvailable = showRoyalty,
				GroupsAvailable = groups.Count > 0,
				GroupCBCAvailable = groupCBC.GroupID != 0,
				IncludeReviewStage = company.IncludeReviewStage,
				FirstCalculation = firstCalculation,
				NewJNMethodValid = newJNMethodValid
			};

			var calculation = InitHelper.CopyFrom(new RenveFen.Data.CurrentCalculation
			{
				StateName = calculationState.StateName,
				Editable = editable,
				NewFCValid = isNext,
				NewJNMethodValid = newJNMethodValid,
				RolledBack = locked,
				CBCAvailable = enableCBC
			}, calcHeader);

			var groupList = new XmlList("gl");
			foreach (var g in groups)
			{
				groupList.Add(InitHelper.CopyFrom(new RenveFen.Data.Group(), g));
			}

			var mappingList = new XmlList("wml");
			foreach (var m in worksheetMappings)
			{
				mappingList.Add(InitHelper.CopyFrom(new RenveFen.Data.WorksheetMapping(), m));
			}

			var columns = new ColumnList();
			int i = 0;
			if (lcCurrency.CurrencyID != fcCurrency.CurrencyID)
			{
				columns.AddColumn<string>(i++, "NMI", 25, Column.ColumnTypes.Normal, 25, 10, visible: true, sortMode: System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
			}
			columns.AddColumn<string>(i++, "Item", 300, Column.ColumnTypes.Normal, 50, 10, visible: true, sortMode: System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
			columns.AddColumn<string>(i++, "SpacerClosingBalances", 25, Column.ColumnTypes.Spacer, 25, 10, null, "blank", sortMode: System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
			foreach (var name in new[] { "ClosingCA", "ClosingTB", "ClosingTD", "ClosingRate", "ClosingDT" })
			{
				columns.AddColumn<decimal>(i++, name, name == "ClosingRate" ? 55 : 70, Column.ColumnTypes.Normal, 50, 10, sortMode: System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
			}
			columns.AddColumn<string>(i++, "SpacerTDCTC", 25, Column.ColumnTypes.Spacer, 25, 10, null, "blank", sortMode: System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
			columns.AddColumn<decimal>(i++, "TDMovement", 70, Column.ColumnTypes.Normal, 50, 10, sortMode: System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
			columns.AddColumn<decimal>(i++, "CTCMovement", 70, Column.ColumnTypes.Normal, 50, 10, sortMode: System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
			columns.AddColumn<string>(i++, "SpacerOBCalculated", 25, Column.ColumnTypes.Spacer, 25, 10, null, "blank", sortMode: System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
			columns.AddColumn<decimal>(i++, "OBCalculated", 70, Column.ColumnTypes.Normal, 50, 10, sortMode: System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
			columns.AddColumn<string>(i++, "SpacerOpeningBalances", 25, Column.ColumnTypes.Spacer, 25, 10, null, "blank", sortMode: System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
			foreach (var name in new[] { "OpeningCA", "OpeningTB", "OpeningTD", "OpeningRate", "OpeningDT" })
			{
				columns.AddColumn<decimal>(i++, name, name == "OpeningRate" ? 55 : 70, Column.ColumnTypes.Normal, 50, 10, sortMode: System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
			}
			columns.AddColumn<string>(i++, "Journal", 200, Column.ColumnTypes.Normal, 50, 10, sortMode: System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);

			// The summed columns of the total rows, in column order.
			string[] sumColumns = { "ClosingCA", "ClosingTB", "ClosingTD", "ClosingDT", "TDMovement", "CTCMovement", "OBCalculated", "OpeningCA", "OpeningTB", "OpeningTD", "OpeningDT" };

			var rows = new RowList();
			int row = 0;
			var cells = new CellList();
			string currencyCode = showFunctionalCurrency ? fcCurrency.CurrencyCode : lcCurrency.CurrencyCode;
			cells.AddCell<string>(0, string.Format("Deferred Tax Calculation in {0} - [{1} - {2}]", currencyCode, company.CompanyName, taxPeriod.Description), StyleName.Title, columns.Count);
			rows.AddRow(row++, null, true, true, cells: cells);

			cells = new CellList();
			cells.AddCell<string>(columns.ColumnIndex("ClosingCA"), string.Format("{0} Closing Balances", taxYear.Description), StyleName.HeaderCenter, 5);
			cells.AddCell<string>(columns.ColumnIndex("TDMovement"), "Movement", StyleName.HeaderCenter, 2);
			// Where the client's "opening balance" cell (it opens the DTC O/B screen) sits is given
			// nowhere; it is put on the opening balances caption.
			cells.AddCell<string>(columns.ColumnIndex("OpeningCA"), string.Format("{0} Opening Balances", taxYear.Description), StyleName.HeaderCenter, 5, null, CellType.OpeningBalance, calcHeader.Id);
			rows.AddRow(row++, null, true, true, cells: cells);

			cells = new CellList();
			foreach (var prefix in new[] { "Closing", "Opening" })
			{
				cells.AddCell<string>(columns.ColumnIndex(prefix + "CA"), "CA\nDr / (Cr)", StyleName.HeaderCenter, toolTip: "Carrying Amount");
				cells.AddCell<string>(columns.ColumnIndex(prefix + "TB"), "TB\nDr / (Cr)", StyleName.HeaderCenter, toolTip: "Tax Base");
				cells.AddCell<string>(columns.ColumnIndex(prefix + "TD"), "TD", StyleName.HeaderCenter, toolTip: "Temporary Difference");
				cells.AddCell<string>(columns.ColumnIndex(prefix + "Rate"), "Rate (%)", StyleName.HeaderCenter);
				cells.AddCell<string>(columns.ColumnIndex(prefix + "DT"), "DT\nDr / (Cr)", StyleName.HeaderCenter, toolTip: "Deferred Tax");
			}
			cells.AddCell<string>(columns.ColumnIndex("TDMovement"), "TD Mvt", StyleName.HeaderCenter, toolTip: "Temporary Difference");
			cells.AddCell<string>(columns.ColumnIndex("CTCMovement"), "CTC Mvt", StyleName.HeaderCenter, toolTip: "CTC");
			cells.AddCell<string>(columns.ColumnIndex("OBCalculated"), "TD Calculated", StyleName.HeaderCenter, toolTip: "Calculated Temporary Difference");
			cells.AddCell<string>(columns.ColumnIndex("Journal"), "Journal", StyleName.HeaderCenter);
			rows.AddRow(row++, null, true, true, true, cells: cells);

			var grandTotals = new decimal[sumColumns.Length];
			// As in CreateDTOBXML: the group totals run on and are cleared only after DTC_B, so
			// the DTC_B and DTC_D totals take in DTC_A and DTC_C as the stored DTC totals do.
			var groupTotals = new decimal[sumColumns.Length];

			foreach (var groupItem in dtcItems.FilterAllGroups())
			{
				var calcGroup = calculationGroups.FilterItem(groupItem.CalculationGroupID);
				var groupData = InitHelper.CopyFrom(new RenveFen.Data.CalculationGroup(), calcGroup);

				rows.AddRow(row++);
				cells = new CellList();
				cells.AddCell(columns.ColumnIndex("Item"), calcGroup.DisplayText, StyleName.Bold, null, null, CellType.ParentNode, groupItem.DTCItemID);
				var addDelete = calcGroup.AllowChildren ? new RenveFen.Data.AddDelete { Add = !locked && allowEditing, Linked = calcGroup.LinkedItems && !locked && allowEditing } : null;
				rows.AddRow(row++, null, true, null, true, calcGroup.CalculationGroupID, calcGroup.GroupCode, null, null, null, cells, null, new XmlList("d") { groupData, addDelete });

				// Items in calculation item sequence, as the DTC opening-balance grid orders them.
				var items = dtcItems.FilterAllItemsInGroup(calcGroup.CalculationGroupID)
					.Where(x => x.CalculationItemID.HasValue)
					.Select(x => (dtcItem: x, calcItem: calculationItems.FilterItem(x.CalculationItemID)))
					.OrderBy(x => x.calcItem.Sequence)
					.ToList();
				var sortedCalcItems = calculationItems.FilterByGroup(calcGroup.CalculationGroupID).OrderBy(ci => ci.Sequence).ToList();
				bool recalc = calcGroup.LinkedItems || !editable || locked;
				// The closing CA and TB are what the client posts (CellType.Formula, stored by
				// DTC/UpdateItem in DTCItem.ClosingCA/ClosingTB); read-only in the FC view, as
				// UpdateItem stores only the local currency balances.
				bool closingReadOnly = !editable || locked || showFunctionalCurrency;

				foreach (var (dtcItem, calcItem) in items)
				{
					// The FC view shows the stored FC balances; TD and DT come from the shown CA/TB
					// as in CreateDTOBXML, and the movements are stored in local currency only.
					decimal closingCA = showFunctionalCurrency ? dtcItem.FCClosingCA : dtcItem.ClosingCA;
					decimal closingTB = showFunctionalCurrency ? dtcItem.FCClosingTB : dtcItem.ClosingTB;
					decimal openingCA = showFunctionalCurrency ? dtcItem.FCOpeningCA : dtcItem.OpeningCA;
					decimal openingTB = showFunctionalCurrency ? dtcItem.FCOpeningTB : dtcItem.OpeningTB;
					var values = new Dictionary<string, decimal>
					{
						["ClosingCA"] = closingCA,
						["ClosingTB"] = closingTB,
						["ClosingTD"] = DTCLogic.GetTD(closingCA, closingTB),
						["ClosingDT"] = DTCLogic.GetDT(closingCA, closingTB, dtcItem.ClosingRate),
						["TDMovement"] = showFunctionalCurrency ? 0.00M : dtcItem.MovementTD,
						["CTCMovement"] = showFunctionalCurrency ? 0.00M : dtcItem.MovementCTC,
						["OBCalculated"] = showFunctionalCurrency ? 0.00M : dtcItem.CalculatedOB,
						["OpeningCA"] = openingCA,
						["OpeningTB"] = openingTB,
						["OpeningTD"] = DTCLogic.GetTD(openingCA, openingTB),
						["OpeningDT"] = DTCLogic.GetDT(openingCA, openingTB, dtcItem.OpeningRate)
					};

					cells = new CellList();
					if (lcCurrency.CurrencyID != fcCurrency.CurrencyID)
					{
						cells.AddCell(columns.ColumnIndex("NMI"), dtcItem.IsNonMonetary ? "NMI" : "MI");
					}
					cells.AddCell(columns.ColumnIndex("Item"), calcItem.DisplayText, null, null, null, CellType.Input, dtcItem.DTCItemID, recalc || isPrepOnlyCapture);

					cells.AddCell(columns.ColumnIndex("ClosingCA"), closingCA, closingReadOnly ? StyleName.Uneditable : StyleName.Editable, null, null, CellType.Formula, dtcItem.DTCItemID, closingReadOnly);
					cells.AddCell(columns.ColumnIndex("ClosingTB"), closingTB, closingReadOnly ? StyleName.Uneditable : StyleName.Editable, null, null, CellType.Formula, dtcItem.DTCItemID, closingReadOnly);
					cells.AddCell(columns.ColumnIndex("ClosingTD"), Math.Round(values["ClosingTD"], lcDP), StyleName.Computed, null, null, CellType.CalculatedCell, dtcItem.DTCItemID);
					cells.AddCell(columns.ColumnIndex("ClosingRate"), Math.Round(dtcItem.ClosingRate, rateDP), StyleName.Computed, null, null, CellType.CalculatedCell, dtcItem.DTCItemID);
					cells.AddCell(columns.ColumnIndex("ClosingDT"), Math.Round(values["ClosingDT"], lcDP), StyleName.Computed, null, null, CellType.CalculatedCell, dtcItem.DTCItemID);
					foreach (var name in new[] { "TDMovement", "CTCMovement", "OBCalculated", "OpeningCA", "OpeningTB", "OpeningTD", "OpeningDT" })
					{
						cells.AddCell(columns.ColumnIndex(name), Math.Round(values[name], lcDP), StyleName.Computed, null, null, CellType.CalculatedCell, dtcItem.DTCItemID);
					}
					cells.AddCell(columns.ColumnIndex("OpeningRate"), Math.Round(dtcItem.OpeningRate, rateDP), StyleName.Computed, null, null, CellType.CalculatedCell, dtcItem.DTCItemID);
					cells.AddCell(columns.ColumnIndex("Journal"), dtcItem.DefaultJournal ?? string.Empty, null, null, null, CellType.Journal, dtcItem.DTCItemID);

					for (int s = 0; s < sumColumns.Length; s++)
					{
						groupTotals[s] += values[sumColumns[s]];
						grandTotals[s] += values[sumColumns[s]];
					}

					var dtcInfo = InitHelper.CopyFrom(new RenveFen.Data.DTCInfo(), dtcItem);
					dtcInfo.OpeningRate = Math.Round(dtcInfo.OpeningRate, rateDP);
					dtcInfo.ClosingRate = Math.Round(dtcInfo.ClosingRate, rateDP);
					dtcInfo.DefaultJournal = dtcInfo.DefaultJournal ?? string.Empty;
					dtcInfo.VA = dtcItems.FilterLinkedItem(dtcItem.DTCItemID).CreatedByUserID != 0;

					var itemData = new XmlList("d")
					{
						dtcInfo,
						groupData,
						calcGroup.AllowChildren ? new RenveFen.Data.AddDelete { Add = !locked && allowEditing, Delete = !locked && allowEditing, Linked = calcGroup.LinkedItems && !locked && allowEditing } : null,
						new RenveFen.Data.Move
						{
							Up = allowEditing && sortedCalcItems.Count > 0 && calcItem.CalculationItemID != sortedCalcItems[0].CalculationItemID,
							Down = allowEditing && calcItem.Sequence > 0 && calcItem.Sequence < sortedCalcItems.Count
						},
						new RenveFen.Data.Validate { EnforceSign = calcGroup.EnforceSign, NegativeNumbers = calcGroup.NegativeNumbers }
					};
					rows.AddRow(row++, null, true, null, true, dtcItem.CalculationGroupID, calcGroup.GroupCode, dtcItem.CalculationItemID.Value, null, null, cells, null, itemData);
				}

				rows.AddRow(row++);
				cells = new CellList();
				cells.AddCell(columns.ColumnIndex("Item"), calcGroup.GroupCode == "DTC_A" || calcGroup.GroupCode == "DTC_C" ? "Sub-Total" : calcGroup.GroupCode == "DTC_B" || calcGroup.GroupCode == "DTC_D" ? "Total" : string.Empty, StyleName.Bold, null, null, CellType.DTOBGroup);
				for (int s = 0; s < sumColumns.Length; s++)
				{
					cells.AddCell(columns.ColumnIndex(sumColumns[s]), Math.Round(groupTotals[s], lcDP), StyleName.BoldNumber, null, null, CellType.CalculatedCell);
				}
				rows.AddRow(row++, null, true, null, true, cells: cells);
				if (calcGroup.GroupCode == "DTC_B")
				{
					groupTotals = new decimal[sumColumns.Length];
				}
			}

			// DTC_E holds no DTC items but the calculation's one DTFCA row (DTC/DoFCA); where its
			// value stands is given nowhere, so it is put in the closing DT column.
			if (dtfca.CreatedByUserID != 0)
			{
				var fcaGroup = db.SelectCalculationGroup(dtfca.CalculationGroupID);
				rows.AddRow(row++);
				cells = new CellList();
				cells.AddCell(columns.ColumnIndex("Item"), fcaGroup.DisplayText, StyleName.Bold, null, null, CellType.ParentNode);
				rows.AddRow(row++, null, true, null, true, fcaGroup.CalculationGroupID, fcaGroup.GroupCode, cells: cells);

				bool fcaReadOnly = !editable || locked;
				cells = new CellList();
				cells.AddCell(columns.ColumnIndex("Item"), dtfca.Description ?? fcaGroup.DisplayText);
				cells.AddCell(columns.ColumnIndex("ClosingDT"), dtfca.Value, fcaReadOnly ? StyleName.Uneditable : StyleName.Editable, null, null, CellType.Formula, dtfca.DTFCAID, fcaReadOnly, children: new XmlList("d") { InitHelper.CopyFrom(new RenveFen.Data.DTFCAInfo(), dtfca) });
				rows.AddRow(row++, null, true, null, true, fcaGroup.CalculationGroupID, fcaGroup.GroupCode, cells: cells, children: new XmlList("d") { InitHelper.CopyFrom(new RenveFen.Data.CalculationGroup(), fcaGroup) });
			}

			rows.AddRow(row++);
			cells = new CellList();
			cells.AddCell(columns.ColumnIndex("Item"), "Grand Total", StyleName.Bold, null, null, CellType.DTOBGroup);
			for (int s = 0; s < sumColumns.Length; s++)
			{
				cells.AddCell(columns.ColumnIndex(sumColumns[s]), Math.Round(grandTotals[s], lcDP), StyleName.BoldNumber, null, null, CellType.CalculatedCell);
			}
			rows.AddRow(row++, null, true, null, true, cells: cells);

			columns.Sort();
			rows.Sort();

			var localData = new XmlList("d")
			{
				calcType,
				lck,
				calcOptions,
				calculation,
				InitHelper.CopyFrom(new RenveFen.Data.TaxPeriod(), taxPeriod),
				InitHelper.CopyFrom(new RenveFen.Data.TaxYear(), taxYear),
				InitHelper.CopyFrom(new RenveFen.Data.Company(), company),
				InitHelper.CopyFrom(new RenveFen.Data.Journal(), taxJournalHeader),
				groupList,
				InitHelper.CopyFrom(new RenveFen.Data.CTL(), ctlHeader, ctlobHeader),
				InitHelper.CopyFrom(new RenveFen.Data.DDT(), ddtHeader),
				InitHelper.CopyFrom(new RenveFen.Data.DISBS(), disbsHeader),
				InitHelper.CopyFrom(new RenveFen.Data.GLR(), glrHeader),
				InitHelper.CopyFrom(new RenveFen.Data.LocalCurrency(), lcCurrency),
				InitHelper.CopyFrom(new RenveFen.Data.FunctionalCurrency(), fcCurrency),
				mappingList
			};

			var grid = new Grid
			{
				PrintData = new PrintData { Landscape = true, HeadingColumns = 1, HeadingRows = 3 },
				Styles = await GlobalLogic.GetGlobalStyleList(db),
				Columns = columns,
				Rows = rows
			};

			return new GridResult(localData, grid);
		}


		/// <summary>
		/// Unlike the other grid methods, this one returns the built list as is, with no "u"
		/// wrapper, and takes no lock or role information.
		/// </summary>
		public static async Task<string> GetLinkXML(IRenveFenDbContext db, int calcHeaderId, int calculationGroupId)
		{
			var xmlList = await CreateLinkXML(db, calcHeaderId, calculationGroupId);
			return xmlList.ToXML().ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
		}
#if NOT_YET_COMPILING // CreateAdjustmentHistoryXML exists nowhere
		public static async Task<string> GetAdjustmentHistoryXML(IRenveFenDbContext db, int calcHeaderID, long itemID, bool currentYear, decimal rate, LockInfo lockInfo, string[] roles)
		{
			var (dtHistory, dtDetail) = await CreateAdjustmentHistoryXML(db, calcHeaderID, itemID, currentYear, rate, lockInfo, roles);
					return new XmlList("u") { dtHistory, dtDetail }.ToXML().ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
		}
#endif
	}
}
