/*
 * Builds the grid shown for one deferred tax item when its opening balances are adjusted, for a
 * revaluation, a prior year adjustment or an intercompany adjustment. The method loads the
 * calculation header and everything tied to it: the company, tax period and year, sibling headers,
 * groups, income categories, and the DTC and CTC items and mappings. It then takes the edit lock
 * to decide whether cells can be edited. Next it lays out twelve columns, three or four heading
 * rows, and a group row plus an item row for the requested item only, using the caller's opening
 * carrying amount and tax base. The result pairs a serializable data set of context objects with
 * the grid's styles, columns, rows and print settings.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;

namespace RenveFen.Logic
{
    /// <summary>
    ///     Contains static methods for returning xml data from the Deferred Tax Calculation.
    /// </summary>
    public static partial class DTCLogic
    {
        /// <summary>
        ///     Creates the prior year adjustment xml;
        /// </summary>
        public static async Task<GridResult> CreateAdjustmentXML(IRenveFenDbContext db, int calcHeaderID, long itemID, bool inFC, DTCOBAdjustType adjustmentType, decimal openingCA, decimal openingTB, LockInfo lockInfo, params string[] roles)
        {
            // Populate fields.
            var roundingDecimals = await GlobalLogic.GetDecimalPlaces(db);
            // Percentage places are kept apart from money places because only the opening rate
            // column is rounded with them; every other numeric cell uses roundingDecimals.
            var roundingDecimalPC = await GlobalLogic.GetPercentageDecimalPlaces(db);
            // Most later lookups hang off this header's company, tax period and calculation state,
            // so it must be loaded first.
            var calcHeader = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);
            var thisCompany = await DatabaseSelector.SelectCompany(db, calcHeader.CompanyId);
            var taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, calcHeader.TaxPeriodId);
            var taxYear = DatabaseSelector.SelectTaxYear(db, taxPeriod.TaxYearID);
            var ctlHeader = DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, taxPeriod.TaxPeriodID);
            var ctlobHeader = DatabaseSelector.SelectCTLOBHeaderByCompany(db, calcHeader.CompanyId);
            var journalHeader = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, calcHeaderID);
            // The DDT, DISBS and GLR headers are keyed by company and tax period rather than by
            // calculation, so they come from the period this calculation belongs to.
            var ddtHeader = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, thisCompany.CompanyID, taxPeriod.TaxPeriodID);
            var disbsHeader = DatabaseSelector.SelectDISBSHeaderByCompanyTaxPeriod(db, thisCompany.CompanyID, taxPeriod.TaxPeriodID);
            var glrHeader = DatabaseSelector.SelectGLRHeaderByCompanyTaxPeriod(db, thisCompany.CompanyID, taxPeriod.TaxPeriodID);
            var calcState = DatabaseSelector.SelectCalculationState(db, calcHeader.CalculationStateId);

            // Company Settings
            var groups = await FetchHelper.SelectGroupsByCompany(db, thisCompany.CompanyID);

            // Income categories decide two things below: whether the redemption allowance mapping
            // is dropped (no mining income) and the loss status passed to the mapping totals (any
            // category at all).
            var incomeCategories = FetchHelper.SelectIncomeCategoriesByCalculation(db, calcHeaderID);

            var calcGroups = FetchHelper.SelectCalculationGroupsDTCByHeader(db, calcHeaderID);
            var calcItems = FetchHelper.SelectCalculationItemsDTCByHeader(db, calcHeaderID);

            // The CTC items and DTC mappings feed the mapped movement totals; the mappings list is
            // pruned below before any total is computed.
            var ctcItems = DatabaseSelector.SelectCTCItems(db, calcHeaderID);
            var dtcItems = await DatabaseSelector.SelectDTCItems(db, calcHeaderID);
            var dtcMappings = DatabaseSelector.SelectDTCMappings(db, calcHeaderID);

            var ctcGroups = FetchHelper.SelectCalculationGroupsCTCByHeader(db, calcHeaderID);

            // True when the company belongs to at least one group whose DesignatedEntityCompanyID
            // is set, found by joining company-group links to groups.
            var isGroupNotDependent = db.CompanyGroup.Join(db.Group,
                                                           companyGroup => companyGroup.GroupID,
                                                           group => group.GroupID,
                                                           (cg, g) => new { CompanyGroup = cg, Group = g })
                                                     .Any(x => x.CompanyGroup.CompanyID == thisCompany.CompanyID && x.Group.DesignatedEntityCompanyID != null);

            // For a division outside any group with a designated entity, or for a company marked
            // for consolidation, mappings to the assessable loss item are removed. That keeps its
            // movement out of the CTC totals used in the comparison below.
            if ((thisCompany.IsCompanyDivision(taxPeriod) && !isGroupNotDependent) || thisCompany.IsForConsolidation)
            {
                var ctcL = ctcGroups.FilterByCode("CTC_L");
                // The assessable loss item is the first CTC item in group CTC_L that has a
                // calculation item attached.
                var assessableLossItem = ctcItems.Where(x => x.CalculationGroupID == ctcL.CalculationGroupID && x.CalculationItemID != null).FirstOrDefault();
                // When no such item exists, the ?? 0 makes this remove only mappings whose
                // CTCItemID is 0.
                dtcMappings.RemoveAll(
                    x => x.CTCItemID == (assessableLossItem?.CTCItemID ?? 0));
            }
            // Without mining income in any category, the first CTC item of group CTC_O is treated
            // as the redemption allowance and its mappings are dropped.
            if (!incomeCategories.Any(cic => cic.HasMiningIncome))
            {
                var ctcO = ctcGroups.FilterByCode("CTC_O");
                var redemptionAllowance = ctcItems
                    .FirstOrDefault(x => x.CalculationGroupID == ctcO.CalculationGroupID);
                dtcMappings.RemoveAll(
                    x => x.CTCItemID == (redemptionAllowance?.CTCItemID ?? 0));
            }

            // The functional currency in force at the period end date; its currency record
            // supplies the code printed on the foreign currency heading row.
            var fc = FetchHelper.SelectFC(db, thisCompany.CompanyID, taxPeriod.EndDate);
            var fcRates = DatabaseSelector.SelectCurrency(db, fc.CurrencyID);

            // Judged from the date the calculation header was created, and passed to the client
            // through CurrentCalculation.
            var newJNMethodValid = await ManagerLogic.IsNewJnlMethodValid(db, calcHeader.DateCreated);

            // Calculation State
            var calcEditable = false;

            // TryGetLock returns a pair: Item1 says whether the caller now holds the lock, and
            // Item2 is the lock record in force, which may belong to another user.
            var lockResult = await AccessLogic.TryGetLock(db, lockInfo);
            var hasLock = lockResult.Item1;
            var currentLock = lockResult.Item2;
            // The user who created the current lock, whose name is shown in the lock model even
            // when that user is not the caller.
            var user = await DatabaseSelector.SelectUser(db, currentLock.CreatedByUserID);
            // Editing is allowed only when the lock is held and IsCalculationEditable agrees for
            // the given roles; otherwise calcEditable stays false and the opening cells are built
            // read-only.
            if (hasLock)
            {
                calcEditable = IsCalculationEditable(db, calcHeaderID, roles);
            }

            // The calculation type value is DTC_PYA for all three adjustment types; only the title
            // row tells them apart.
            CalcType calcType = new CalcType
            {
                Value = "DTC_PYA",
                NumberFormat = await GlobalLogic.CreateNumberFormat(db),
                PercentageFormat = await GlobalLogic.CreatePercentageFormat(db),
                ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db)
            };

            // LockInfo stays empty when the caller holds the lock, so lock details are filled only
            // for someone else's lock.
            var lockModel = InitHelper.CopyFrom(new RenveFen.Data.Lock
            {
                UserName = string.Format("{0} {1}", user.FirstName, user.LastName),
                LockInfo = hasLock ? string.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, currentLock),
                LockExpiry = LockLogic.GetLockExpiry(currentLock)
            }, currentLock);

            // Populate Data Transfer Objects
            var currentCalc = InitHelper.CopyFrom(new CurrentCalculation
            {
                StateName = calcState.StateName,
                Editable = calcEditable,
                NewJNMethodValid = newJNMethodValid
            }, calcHeader);
            // Entity copies of period, year, company and journal are made into data objects so
            // they can be added to the serializable data set at the end.
            var taxPeriodGridRMS = InitHelper.CopyFrom(new RenveFen.Data.TaxPeriod(), taxPeriod);
            var taxYearGridRMS = InitHelper.CopyFrom(new RenveFen.Data.TaxYear(), taxYear);
            var companyGridRMS = InitHelper.CopyFrom(new RenveFen.Data.Company(), thisCompany);
            var journalGridRMS = InitHelper.CopyFrom(new Journal(), journalHeader);
            // All groups the company belongs to are collected under the list name gl.
            var glGridRMSSerializable = new XmlList("gl");
            foreach (var g in groups)
            {
                var group = InitHelper.CopyFrom(new RenveFen.Data.Group(), g);
                glGridRMSSerializable.Add(group);
            }
            // The CTL object is filled from both the tax period's CTL header and the company's
            // opening balance CTL header.
            var ctlGridRMS = InitHelper.CopyFrom(new CTL(), ctlHeader, ctlobHeader);
            var ddtGridRMS = InitHelper.CopyFrom(new DDT(), ddtHeader);
            var disbsGridRMS = InitHelper.CopyFrom(new DISBS(), disbsHeader);
            var glrGridRMS = InitHelper.CopyFrom(new GLR(), glrHeader);

            // Select item that is passed in.  If condition
            // is true then select child of item and add
            // to datagrid result.
            var dtcInfoList = new XmlList("dtil");
            // The requested item and its linked item both go into the dtil list so the client has
            // their stored values.
            var selectedItem = dtcItems.FilterItem(itemID);
            var selectedLinkedItem = dtcItems.FilterLinkedItem(itemID);
            // The linked item counts only when its CreatedByUserID is nonzero; a record with zero
            // there is not added to the list.
            bool selectedLinkedItemValid = selectedLinkedItem.CreatedByUserID != 0;
            dtcInfoList.Add(InitHelper.CopyFrom(new DTCInfo(), selectedItem));
            if (selectedLinkedItemValid)
            {
                dtcInfoList.Add(InitHelper.CopyFrom(new DTCInfo(), selectedLinkedItem));
            }

            // Adjustment Xml

            // Column list.
            var calcColumnList = new ColumnList();
            // count++ gives each column its index in order, so the twelve columns below take
            // indices 0 to 11 in the order they are added.
            var count = 0;
            // Only the Item column is a string column; the three spacer columns carry the blank
            // value and separate the movement block and the opening balance block.
            calcColumnList.AddColumn<string>(count++, "Item", 300, Column.ColumnTypes.String, 50, 10, null, null, null, null, true, true, DataGridViewColumnSortMode.NotSortable);
            calcColumnList.AddColumn<string>(count++, "SpacerTDCTC", 25, Column.ColumnTypes.Spacer, 25, 10, null, "blank", null, null, true, null, DataGridViewColumnSortMode.NotSortable);
            calcColumnList.AddColumn<decimal>(count++, "TDMovement", 70, Column.ColumnTypes.String, 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
            calcColumnList.AddColumn<decimal>(count++, "CTCMovement", 70, Column.ColumnTypes.String, 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
            calcColumnList.AddColumn<string>(count++, "SpacerOBCalculated", 25, Column.ColumnTypes.Spacer, 25, 10, null, "blank", null, null, true, null, DataGridViewColumnSortMode.NotSortable);
            calcColumnList.AddColumn<decimal>(count++, "OBCalculated", 70, Column.ColumnTypes.String, 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
            calcColumnList.AddColumn<string>(count++, "SpacerOpeningBalances", 25, Column.ColumnTypes.Spacer, 25, 10, null, "blank", null, null, true, null, DataGridViewColumnSortMode.NotSortable);
            calcColumnList.AddColumn<decimal>(count++, "OpeningCA", 70, Column.ColumnTypes.String, 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
            calcColumnList.AddColumn<decimal>(count++, "OpeningTB", 70, Column.ColumnTypes.String, 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
            calcColumnList.AddColumn<decimal>(count++, "OpeningTD", 70, Column.ColumnTypes.String, 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
            calcColumnList.AddColumn<decimal>(count++, "OpeningRate", 55, Column.ColumnTypes.String, 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
            // OpeningDT is the last column, which the seven-column heading span starting at
            // OBCalculated reaches exactly.
            calcColumnList.AddColumn<decimal>(count++, "OpeningDT", 70, Column.ColumnTypes.String, 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);

            // The assessable income and the income category will be used to determine if the load in loss status 2 is
            // displayed instead of the redemption allowance 
            bool inLossStatus = incomeCategories.Count > 0;

            // Row list
            var calcRowList = new RowList();

            // Heading Row. 

            // Cell list.
            var cellList = new CellList();
            // row is the running row index; each AddRow below uses row++ so header, buffer, group
            // and item rows get consecutive indices.
            var row = 0;

            // Title Row #
            cellList = new CellList();
            // For any adjustment type other than the three handled, the title stays an empty
            // string and the row is still added.
            string title = string.Empty;
            if (adjustmentType == DTCOBAdjustType.ValuationAdjustment)
            {
                title = "Deferred Tax Calculation - Revaluation";
            }
            else if (adjustmentType == DTCOBAdjustType.PriorYearAdjustment)
            {
                title = "Deferred Tax Calculation - Prior Year Adjustment";
            }
            else if (adjustmentType == DTCOBAdjustType.Intercompany)
            {
                title = "Deferred Tax Calculation - Intercompany";
            }
            // The title cell starts at Item and spans every column, using calcColumnList.Count so
            // it stays full width if columns change.
            cellList.AddCell<string>(
                index: calcColumnList.ColumnIndex("Item"),
                value: title,
                spanColumns: calcColumnList.Count,
                style: StyleName.DataGridView_PTB_Header);
            calcRowList.AddRow(row++, null, true, true, true, null, null, null, null, null, cellList, null);

            // Movement and Calculated Amounts Header Row.
            cellList = new CellList();
            // Movement spans two columns, TDMovement and CTCMovement.
            cellList.AddCell<string>(
                index: calcColumnList.ColumnIndex("TDMovement"),
                value: "Movement",
                spanColumns: 2,
                style: StyleName.DataGridView_Header_Text_Right);
            // The opening balance heading spans seven columns: OBCalculated, its spacer, and
            // OpeningCA through OpeningDT.
            cellList.AddCell<string>(
                index: calcColumnList.ColumnIndex("OBCalculated"),
                value: taxYear.Description + " Opening Balances",
                spanColumns: 7,
                style: StyleName.DataGridView_Header_Text_Right);
            // Unlike the title and column header rows, this row passes null for the fifth AddRow
            // argument.
            calcRowList.AddRow(row++, null, true, true, null, null, null, null, null, null, cellList, null);

            // Column Header Row.
            cellList = new CellList();
            // The column header row labels each numeric column; the tooltips spell out the short
            // forms.
            cellList.AddCell<string>(
                index: calcColumnList.ColumnIndex("TDMovement"),
                value: "TD Mvt",
                style: StyleName.DataGridView_Header_Text_Right,
                toolTip: "Temporary Difference");
            cellList.AddCell<string>(
                index: calcColumnList.ColumnIndex("CTCMovement"),
                value: "CTC Mvt",
                style: StyleName.DataGridView_Header_Text_Right,
                toolTip: "CTC");
            cellList.AddCell<string>(
                index: calcColumnList.ColumnIndex("OBCalculated"),
                value: "TD Calculated",
                style: StyleName.DataGridView_Header_Text_Right,
                toolTip: "Calculated Temporary Difference");
            cellList.AddCell<string>(
                index: calcColumnList.ColumnIndex("OpeningCA"),
                value: "CA\nDr / (Cr)",
                style: StyleName.DataGridView_Header_Text_Right,
                toolTip: "Carrying Amount");
            cellList.AddCell<string>(
                index: calcColumnList.ColumnIndex("OpeningTB"),
                value: "TB\nDr / (Cr)",
                style: StyleName.DataGridView_Header_Text_Right,
                toolTip: "Tax Base");
            cellList.AddCell<string>(
                index: calcColumnList.ColumnIndex("OpeningTD"),
                value: "TD",
                style: StyleName.DataGridView_Header_Text_Right,
                toolTip: "Temporary Difference");
            cellList.AddCell<string>(
                index: calcColumnList.ColumnIndex("OpeningRate"),
                value: "Rate (%)",
                style: StyleName.DataGridView_Header_Text_Right);
            cellList.AddCell<string>(
                index: calcColumnList.ColumnIndex("OpeningDT"),
                value: "DT\nDr / (Cr)",
                style: StyleName.DataGridView_Header_Text_Right,
                toolTip: "Deferred Tax");
            calcRowList.AddRow(row++, null, true, true, true, null, null, null, null, null, cellList, null);
            // The foreign currency row adds the currency code above each amount column and leaves
            // OpeningRate out, since that column holds a percentage.
            if (inFC)
            {
                // FC Currency Row.
                cellList = new CellList();
                cellList.AddCell<string>(
                    index: calcColumnList.ColumnIndex("TDMovement"),
                    value: fcRates.CurrencyCode,
                    style: StyleName.DataGridView_PTB_Header_Text_Right);
                cellList.AddCell<string>(
                    index: calcColumnList.ColumnIndex("CTCMovement"),
                    value: fcRates.CurrencyCode,
                    style: StyleName.DataGridView_PTB_Header_Text_Right);
                cellList.AddCell<string>(
                    index: calcColumnList.ColumnIndex("OBCalculated"),
                    value: fcRates.CurrencyCode,
                    style: StyleName.DataGridView_PTB_Header_Text_Right);
                cellList.AddCell<string>(
                    index: calcColumnList.ColumnIndex("OpeningCA"),
                    value: fcRates.CurrencyCode,
                    style: StyleName.DataGridView_PTB_Header_Text_Right);
                cellList.AddCell<string>(
                    index: calcColumnList.ColumnIndex("OpeningTB"),
                    value: fcRates.CurrencyCode,
                    style: StyleName.DataGridView_PTB_Header_Text_Right);
                cellList.AddCell<string>(
                    index: calcColumnList.ColumnIndex("OpeningTD"),
                    value: fcRates.CurrencyCode,
                    style: StyleName.DataGridView_PTB_Header_Text_Right);
                cellList.AddCell<string>(
                    index: calcColumnList.ColumnIndex("OpeningDT"),
                    value: fcRates.CurrencyCode,
                    style: StyleName.DataGridView_PTB_Header_Text_Right);
                // With inFC this is a fourth heading row, after the title, movement and column
                // header rows.
                calcRowList.AddRow(row++, null, true, true, true, null, null, null, null, null, cellList, null);
            }

            // Items.
            foreach (DTCItem currentItem in dtcItems.FilterAllGroups())
            {
                // Each group yielded by FilterAllGroups is expanded to all of its items, which are
                // then checked for the requested item.
                var allItemsInGroup = dtcItems.FilterAllItemsInGroup(currentItem.CalculationGroupID);

                var selectedItemInGroup = false;

                // Groups that do not hold the requested item produce no rows at all. A group that
                // does hold it has its list cut to that one item, so it gives one group row and
                // one item row.
                foreach (var item in allItemsInGroup)
                {
                    /*
                     *  This allows us to only shown the item that is passed into this method.
                     */
                    if (item.DTCItemID == itemID)
                    {
                        selectedItemInGroup = true;
                        // Clearing and refilling the list while looping over it is allowed only
                        // because break comes straight after; carrying on with the foreach would
                        // throw InvalidOperationException.
                        allItemsInGroup.Clear();
                        allItemsInGroup.Add(item);
                        break;
                    }

                }

                if (selectedItemInGroup)
                {
                    // The calculation group supplies the display text, the group code that gates
                    // the CTC columns, and the sign rules for validation.
                    var calcGroup = calcGroups.FilterItem(currentItem.CalculationGroupID);

                    // Empty buffer row
                    calcRowList.AddRow(row++, null, true, null, null, null, null, null, null, null, null, null);

                    // group row.
                    cellList = new CellList();
                    cellList.AddCell(
                        index: calcColumnList.ColumnIndex("Item"),
                        tagType: CellType.String,
                        value: calcGroup.DisplayText,
                        style: StyleName.DataGridView_Group_Header_Text_Left,
                        tagValue: currentItem.DTCItemID);
                    // The group row's tag is the DTC item FilterAllGroups returned for the group,
                    // which need not be the requested item.
                    calcRowList.AddRow(row++, null, true, null, true, currentItem.CalculationGroupID, null, null, null, null, cellList, null);

                    // Item cells.
                    foreach (DTCItem item in allItemsInGroup)
                    {
                        // The item's label comes from its calculation item; the row added below
                        // also reads CalculationItemID.Value, so an item reaching here must have a
                        // calculation item.
                        CalculationItem calcItem = calcItems.FilterItem(item.CalculationItemID);

                        cellList = new CellList();

                        cellList.AddCell(
                            index: calcColumnList.ColumnIndex("Item"),
                            tagType: CellType.Text,
                            value: calcItem.DisplayText,
                            tagValue: item.DTCItemID);

                        // Foreign currency mode uses the FC fields and overrides only the opening
                        // carrying amount. openingTB is ignored, and the stored FC opening tax
                        // base is shown read-only.
                        if (inFC == true)
                        {
                            // Populate data transfer object
                            DTCInfo infoGridRMS = InitHelper.CopyFrom(new DTCInfo(), item);
                            // The caller's openingCA replaces the stored value before any figure
                            // is worked out, so the movement, opening TD and DT all reflect the
                            // proposed balance.
                            infoGridRMS.FCOpeningCA = openingCA;

                            decimal closingTD = DTCLogic.GetTD(infoGridRMS.FCClosingCA, infoGridRMS.FCClosingTB);
                            // Movement is closing temporary difference minus opening temporary
                            // difference, both from GetTD.
                            decimal dtc = closingTD - DTCLogic.GetTD(infoGridRMS.FCOpeningCA, infoGridRMS.FCOpeningTB);
                            // The FC total of CTC movements mapped to this item, taken from the
                            // mappings pruned above, with the loss status flag.
                            decimal dtcMapped = GetFCMappedTotal(item.DTCItemID, dtcMappings, ctcItems, inLossStatus);
                            // The two movements are compared at two decimals whatever the display
                            // precision is. For example, 100.004 against 100.001 both round to
                            // 100.00 and are not flagged, while 100.006 against 100.001 give
                            // 100.01 and 100.00 and turn the cells to the validation highlight
                            // style.
                            var unmappedItemExists = Math.Round(dtc, 2) != Math.Round(dtcMapped, 2);

                            cellList.AddCell(
                                index: calcColumnList.ColumnIndex("TDMovement"),
                                tagType: CellType.Numeric,
                                value: Math.Round(dtc, roundingDecimals),
                                style: unmappedItemExists ? StyleName.DataGridView_Validation_Highlighted : StyleName.DataGridView_Normal_Number,
                                tagValue: item.DTCItemID);
                            // The CTC movement and the calculated opening difference are filled
                            // only for groups with code DTC_A; other groups leave those cells
                            // empty.
                            if (calcGroup.GroupCode == "DTC_A")
                            {
                                cellList.AddCell(
                                    index: calcColumnList.ColumnIndex("CTCMovement"),
                                    tagType: CellType.Numeric,
                                    value: Math.Round(dtcMapped, roundingDecimals),
                                    style: unmappedItemExists ? StyleName.DataGridView_Validation_Highlighted : StyleName.DataGridView_Normal_Number,
                                    tagValue: item.DTCItemID);

                                // The calculated opening difference is the closing TD less the
                                // mapped CTC movement. For example, a closing TD of 500 with a
                                // mapped movement of 120 gives 380, which can be set beside
                                // OpeningTD.
                                decimal ob = closingTD - dtcMapped;
                                cellList.AddCell(
                                    index: calcColumnList.ColumnIndex("OBCalculated"),
                                    tagType: CellType.Numeric,
                                    value: ob,
                                    style: unmappedItemExists ? StyleName.DataGridView_Validation_Highlighted : StyleName.DataGridView_Normal_Number,
                                    tagValue: item.DTCItemID);
                            }

                            // The opening carrying amount is the only editable cell in FC mode,
                            // and it is read-only whenever the lock or the edit check failed.
                            cellList.AddCell(
                                index: calcColumnList.ColumnIndex("OpeningCA"),
                                tagType: CellType.NumericEditor,
                                readOnly: !calcEditable,
                                value: infoGridRMS.FCOpeningCA,
                                style: StyleName.DataGridView_Normal_Number_Edited,
                                tagValue: item.DTCItemID);

                            cellList.AddCell(
                                index: calcColumnList.ColumnIndex("OpeningTB"),
                                tagType: CellType.Numeric,
                                value: infoGridRMS.FCOpeningTB,
                                style: StyleName.DataGridView_Normal_Number_ReadOnly,
                                tagValue: item.DTCItemID);

                            // Opening TD and DT are computed from the overridden opening values,
                            // not the stored ones, so they preview the adjustment.
                            decimal td = DTCLogic.GetTD(infoGridRMS.FCOpeningCA, infoGridRMS.FCOpeningTB);
                            cellList.AddCell(
                                index: calcColumnList.ColumnIndex("OpeningTD"),
                                tagType: CellType.Numeric,
                                value: Math.Round(td, roundingDecimals),
                                style: StyleName.DataGridView_Normal_Number,
                                tagValue: item.DTCItemID);

                            cellList.AddCell(
                                index: calcColumnList.ColumnIndex("OpeningRate"),
                                tagType: CellType.Numeric,
                                value: Math.Round(infoGridRMS.OpeningRate, roundingDecimalPC),
                                style: StyleName.DataGridView_Normal_Number_Editable,
                                tagValue: item.DTCItemID);

                            // Deferred tax uses the stored opening rate unrounded, while the rate
                            // cell shows it rounded to percentage places.
                            decimal deferredTax = DTCLogic.GetDT(infoGridRMS.FCOpeningCA, infoGridRMS.FCOpeningTB, infoGridRMS.OpeningRate);
                            cellList.AddCell(
                                index: calcColumnList.ColumnIndex("OpeningDT"),
                                tagType: CellType.Numeric,
                                value: Math.Round(deferredTax, roundingDecimals),
                                style: StyleName.DataGridView_Normal_Number,
                                tagValue: item.DTCItemID);

                            // Add the data for validation and saving.
                            Validate infoValidateRMS = new Validate
                            {
                                EnforceSign = calcGroup.EnforceSign,
                                NegativeNumbers = calcGroup.NegativeNumbers
                            };
                            // The row carries the item data with its overridden openings plus the
                            // group's sign rules, which is what the client validates and saves for
                            // this row.
                            XmlList dataSerializable = new XmlList("d");
                            dataSerializable.Add(infoGridRMS);
                            dataSerializable.Add(infoValidateRMS);

                            // Add the row.
                            calcRowList.AddRow(row++, null, true, null, true, item.CalculationGroupID, null, item.CalculationItemID.Value, null, null, cellList, null, dataSerializable);
                        }
                        else
                        {
                            // Populate data transfer object
                            DTCInfo infoGridRMS = InitHelper.CopyFrom(new DTCInfo(), item);
                            // Local currency mode overrides both opening carrying amount and tax
                            // base with the caller's values, and both cells below are editors.
                            infoGridRMS.OpeningCA = openingCA;
                            infoGridRMS.OpeningTB = openingTB;

                            decimal closingTD = DTCLogic.GetTD(infoGridRMS.ClosingCA, infoGridRMS.ClosingTB);
                            decimal dtc = closingTD - DTCLogic.GetTD(infoGridRMS.OpeningCA, infoGridRMS.OpeningTB);
                            // Same check as the FC branch but against the local currency mapped
                            // total, again after the mapping pruning.
                            decimal dtcMapped = GetMappedTotal(item.DTCItemID, dtcMappings, ctcItems, inLossStatus);
                            // Two-decimal comparison; any difference at that precision highlights
                            // the movement and, for DTC_A groups, the CTC and calculated cells.
                            var unmappedItemExists = Math.Round(dtc, 2) != Math.Round(dtcMapped, 2);

                            cellList.AddCell(
                                index: calcColumnList.ColumnIndex("TDMovement"),
                                tagType: CellType.Numeric,
                                value: Math.Round(dtc, roundingDecimals),
                                style: unmappedItemExists ? StyleName.DataGridView_Validation_Highlighted : StyleName.DataGridView_Normal_Number,
                                tagValue: item.DTCItemID);
                            // As in the FC branch, only DTC_A groups show the mapped CTC movement
                            // and the opening difference it implies.
                            if (calcGroup.GroupCode == "DTC_A")
                            {
                                cellList.AddCell(
                                    index: calcColumnList.ColumnIndex("CTCMovement"),
                                    tagType: CellType.Numeric,
                                    value: Math.Round(dtcMapped, roundingDecimals),
                                    style: unmappedItemExists ? StyleName.DataGridView_Validation_Highlighted : StyleName.DataGridView_Normal_Number,
                                    tagValue: item.DTCItemID);

                                // For example, a closing TD of 200 with a mapped movement of 50
                                // gives 150.
                                decimal ob = closingTD - dtcMapped;
                                cellList.AddCell(
                                   index: calcColumnList.ColumnIndex("OBCalculated"),
                                   tagType: CellType.Numeric,
                                   value: ob,
                                   style: unmappedItemExists ? StyleName.DataGridView_Validation_Highlighted : StyleName.DataGridView_Normal_Number,
                                   tagValue: item.DTCItemID);
                            }

                            // Both opening amount cells follow calcEditable, so without the lock
                            // or edit rights the user sees the proposed values but cannot change
                            // them.
                            cellList.AddCell(
                                index: calcColumnList.ColumnIndex("OpeningCA"),
                                tagType: CellType.NumericEditor,
                                readOnly: !calcEditable,
                                value: infoGridRMS.OpeningCA,
                                style: StyleName.DataGridView_Normal_Number_Edited,
                                tagValue: item.DTCItemID);

                            cellList.AddCell(
                                index: calcColumnList.ColumnIndex("OpeningTB"),
                                tagType: CellType.NumericEditor,
                                readOnly: !calcEditable,
                                value: infoGridRMS.OpeningTB,
                                style: StyleName.DataGridView_Normal_Number_Edited,
                                tagValue: item.DTCItemID);

                            // TD and DT are worked out from the caller's opening values here as
                            // well.
                            decimal td = DTCLogic.GetTD(infoGridRMS.OpeningCA, infoGridRMS.OpeningTB);
                            cellList.AddCell(
                                index: calcColumnList.ColumnIndex("OpeningTD"),
                                tagType: CellType.Numeric,
                                value: Math.Round(td, roundingDecimals),
                                style: StyleName.DataGridView_Normal_Number,
                                tagValue: item.DTCItemID);

                            cellList.AddCell(
                                index: calcColumnList.ColumnIndex("OpeningRate"),
                                tagType: CellType.Numeric,
                                value: Math.Round(infoGridRMS.OpeningRate, roundingDecimalPC),
                                style: StyleName.DataGridView_Normal_Number_Editable,
                                tagValue: item.DTCItemID);

                            // Deferred tax is computed with GetDT from the overridden opening
                            // amounts and the stored opening rate.
                            decimal deferredTax = DTCLogic.GetDT(infoGridRMS.OpeningCA, infoGridRMS.OpeningTB, infoGridRMS.OpeningRate);
                            cellList.AddCell(
                                index: calcColumnList.ColumnIndex("OpeningDT"),
                                tagType: CellType.Numeric,
                                value: Math.Round(deferredTax, roundingDecimals),
                                style: StyleName.DataGridView_Normal_Number,
                                tagValue: item.DTCItemID);

                            // Add the data for validation and save.
                            Validate infoValidateRMS = new Validate
                            {
                                EnforceSign = calcGroup.EnforceSign,
                                NegativeNumbers = calcGroup.NegativeNumbers
                            };
                            // The item data added here holds openingCA and openingTB in place of
                            // the stored opening values.
                            XmlList dataSerializable = new XmlList("d");
                            dataSerializable.Add(infoGridRMS);
                            dataSerializable.Add(infoValidateRMS);

                            // Add the Row.
                            calcRowList.AddRow(row++, null, true, null, true, item.CalculationGroupID, null, item.CalculationItemID.Value, null, null, cellList, null, dataSerializable);
                        }
                    }
                }
            }

            // Both lists are sorted only after every header, group and item row has been added.
            calcColumnList.Sort();
            calcRowList.Sort();

            // Create the print data.
            PrintData printData = new PrintData
            {
                Landscape = true,
                HeadingColumns = 1,
                HeadingRows = 3
            };

            // Create list of Type Name data (maps the enums to their text representations).
            var styleList = await GlobalLogic.GetGlobalStyleList(db);

            // Create a serializable list to contain the grid data.
            var dataSet = new XmlList("d");
            // The context objects go into one list named d: type, lock, calculation state, period,
            // year, company, journal, groups, CTL, DDT, DISBS, the selected item info and GLR.
            dataSet.Add(calcType);
            dataSet.Add(lockModel);
            dataSet.Add(currentCalc);
            dataSet.Add(taxPeriodGridRMS);
            dataSet.Add(taxYearGridRMS);
            dataSet.Add(companyGridRMS);
            dataSet.Add(journalGridRMS);
            dataSet.Add(glGridRMSSerializable);
            dataSet.Add(ctlGridRMS);
            dataSet.Add(ddtGridRMS);
            dataSet.Add(disbsGridRMS);
            dataSet.Add(dtcInfoList);
            dataSet.Add(glrGridRMS);

            // Conbine all the relevant parts together into the one object.
            Grid dataGridView1GridRMSSerializable = new
                Grid
            {
                PrintData = printData,
                Styles = styleList,
                Columns = calcColumnList,
                Rows = calcRowList
            };

            // Create a new grid result.
            var results = new GridResult(dataSet, dataGridView1GridRMSSerializable);

            // The result pairs the context data set with the grid layout for the caller to
            // serialize.
            return results;
        }
    }
}
