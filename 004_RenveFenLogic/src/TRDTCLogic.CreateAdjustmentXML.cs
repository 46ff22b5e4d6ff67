/*
 * Builds the display grid and companion XML document for one deferred tax item's opening-balance
 * adjustment, which may be a revaluation, a prior year adjustment or an intercompany entry. It
 * first loads the tax return year, company, groups, income categories, DTC and CTC calculation
 * data and DTC-to-CTC mappings, and drops some mappings depending on company type and mining
 * income. It returns an empty GridResult when GetClosestApprovedAccrualCalculation finds nothing.
 * Otherwise it takes or inspects the lock to decide editability, lays out twelve fixed columns and
 * three or four header rows, and adds a group row and a detail row for the group that holds
 * itemID. The detail row is filled in foreign or local currency depending on inFC, and the
 * document and grid are returned together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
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

using X = RenveFen.Data;
using Company = RenveFen.Framework.Model.Entities.Company;
using Group = RenveFen.Framework.Model.Entities.Group;
using Lock = RenveFen.Framework.Model.Entities.Lock;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;
using Currency = RenveFen.Framework.Model.Entities.Currency;
using CompanyCurrency = RenveFen.Framework.Model.Entities.CompanyCurrency;
using User = RenveFen.Framework.Model.Entities.User;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;

namespace RenveFen.Logic
{
    public static partial class TRDTCLogic
    {
        /// <summary>
        /// Builds the grid for the item itemID only. openingCA replaces the stored opening CA in
        /// both currency modes, but openingTB is applied only in local currency, because the FC
        /// branch keeps the stored FC opening TB. roles is used only to decide editability once the
        /// lock is held.
        /// </summary>
        static public async Task<GridResult> CreateAdjustmentXML(IRenveFenDbContext db, int trYearID, long itemID, bool inFC, DTCOBAdjustType adjustmentType,
                                                           decimal openingCA, decimal openingTB, LockInfo lockInfo, params string[] roles)
        {
            // decimalPlaces rounds the amount cells and percentageDecimalPlaces rounds the rate
            // cell. The TD error check below rounds to 2 places whatever these settings are.
            int decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);
            int percentageDecimalPlaces = await GlobalLogic.GetPercentageDecimalPlaces(db);

            // Both the year and the company are dereferenced right away, so later steps assume
            // they exist.
            TRYear trYear = DatabaseSelector.SelectTRYear(db, trYearID);
            Company thisCompany = await DatabaseSelector.SelectCompany(db, trYear.CompanyID);

            List<CalculationState> states = DatabaseSelector.SelectAllCalculationStates(db);

            // The year's calculation state supplies only StateName for the CurrentCalculation
            // node.
            CalculationState state = EnumerableFilter.FilterItem(states, trYear.CalculationStateID);

            // Every group the company belongs to is copied unchanged into the "gl" list of the
            // document.
            List<Group> groups = await FetchHelper.SelectGroupsByCompany(db, thisCompany.CompanyID);

            // The income categories serve two purposes: the mining-income check that prunes
            // mappings, and the taxPayable flag passed to the mapped-total helpers.
            List<CompanyIncomeCategory> cics = FetchHelper.SelectIncomeCategoriesByTaxReturn(db, trYearID);

            List<CalculationGroup> calcGroupsDTC = FetchHelper.SelectCalculationGroupsDTCByTaxReturn(db, trYearID);
            List<CalculationItem> calcItemsDTC = FetchHelper.SelectCalculationItemsDTCByTaxReturn(db, trYearID);

            List<TRCTCItem> trCTCitems = DatabaseSelector.SelectTRCTCItems(db, trYearID);

            List<TRDTCItem> trDTCitems = await DatabaseSelector.SelectTRDTCItems(db, trYearID);
            // The mappings list is changed in place by the two RemoveAll calls below. The mapped
            // totals computed later therefore leave out the removed CTC items.
            List<TRDTCMapping> mappings = DatabaseSelector.SelectTRDTCMappings(db, trYearID);

            List<CalculationGroup> calcGroupsCTC = FetchHelper.SelectCalculationGroupsCTCByTaxReturn(db, trYearID);

            // The query is translated and run in the database, and Any() stops at the first match.
            // It is true when at least one group the company belongs to names a designated entity
            // company.
            bool hasDesignatedEnitiy = db.CompanyGroup.Join(db.Group,
                companyGroup => companyGroup.GroupID,
                group => group.GroupID,
                (companyGroup, group) => new { CompanyGroup = companyGroup, Group = group })
                .Where
                (x => x.CompanyGroup.CompanyID == thisCompany.CompanyID &&
                      x.Group.DesignatedEntityCompanyID != null).Any();

            // For a company division with no designated entity in its groups, or for a company
            // flagged for consolidation, mappings to the CTC_L item are removed. Those CTC amounts
            // then stop counting toward the DTC mapped total.
            if ((thisCompany.IsCompanyDivision(trYear) && !hasDesignatedEnitiy) || thisCompany.IsForConsolidation)
            {
                // FilterByCode returns a single group, and the one-element list is only indexed at
                // [0].
                List<CalculationGroup> ctcL = new List<CalculationGroup> { calcGroupsCTC.FilterByCode("CTC_L") };

                // FirstOrDefault is dereferenced on the next line, so a CTC_L item is expected to
                // exist for this return.
                TRCTCItem assessableLossItem = trCTCitems.Where(x => x.CalculationGroupID == ctcL[0].CalculationGroupID).FirstOrDefault();

                mappings.RemoveAll(x => x.TRCTCItemID == assessableLossItem.TRCTCItemID);
            }

            // When none of the income categories has mining income, mappings to the CTC_O item are
            // removed in the same way. An empty category list also counts as having no mining
            // income.
            if (!cics.Any(cic => cic.HasMiningIncome))
            {
                List<CalculationGroup> ctcO = new List<CalculationGroup> { calcGroupsCTC.FilterByCode("CTC_O") };

                TRCTCItem redemptionAllowance = trCTCitems.Where(x => x.CalculationGroupID == ctcO[0].CalculationGroupID).FirstOrDefault();

                mappings.RemoveAll(x => x.TRCTCItemID == redemptionAllowance.TRCTCItemID);
            }

            // Both currencies are resolved as at the year's end date. Of the FC currency, only its
            // code is used, in the optional currency header row.
            CompanyCurrency lc = FetchHelper.SelectLC(db, thisCompany.CompanyID, trYear.EndDate);
            Currency lcCurrency = DatabaseSelector.SelectCurrency(db, lc.CurrencyID);

            CompanyCurrency fc = FetchHelper.SelectFC(db, thisCompany.CompanyID, trYear.EndDate);
            Currency fcCurrency = DatabaseSelector.SelectCurrency(db, fc.CurrencyID);

            CalcHeader closestCalc = await CalculationLogic.GetClosestApprovedAccrualCalculation(db,
                thisCompany.CompanyID, trYear.EndDate);

            // The early return comes before the lock is requested, so no lock is taken when this
            // happens.
            if (closestCalc == null)
                return new GridResult(null, null);

            // editable becomes true only when this call obtains the lock and IsTaxReturnEditable
            // also agrees for the given roles.
            bool editable = false;

            // Item1 tells whether the lock was obtained. Item2 is a lock that is used in both
            // cases, for the creator's name and the expiry.
            Tuple<bool, Lock> result = await AccessLogic.TryGetLock(db, lockInfo);

            bool hasLock = result.Item1;
            Lock theLock = result.Item2;

            // The user is looked up from the lock's creator, so the name shown is the lock
            // holder's whether or not this call obtained it.
            User createdByUser = await DatabaseSelector.SelectUser(db, theLock.CreatedByUserID);

            if (hasLock)
                editable = TRCTCLogic.IsTaxReturnEditable(db, trYearID, roles);

            // The formats from GlobalLogic are attached so the grid renders numbers, percentages
            // and exchange rates consistently with the rest of the program.
            CalcType calcType = new CalcType()
            {
                Value = "TR_DTC_PYA",
                NumberFormat = await GlobalLogic.CreateNumberFormat(db),
                PercentageFormat = await GlobalLogic.CreatePercentageFormat(db),
                ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db)
            };

            X.Lock dataLock = new X.Lock();
            dataLock.UserName = createdByUser.FirstName + " " + createdByUser.LastName;

            // LockInfo stays empty when this call holds the lock. Otherwise it describes the
            // existing lock.
            dataLock.LockInfo = hasLock ? string.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, theLock);
            dataLock.LockExpiry = LockLogic.GetLockExpiry(theLock);
            // CopyFrom is applied to the already-populated dataLock, so the lock fields are
            // combined with the user name, info and expiry set above.
            X.Lock lockX = InitHelper.CopyFrom(dataLock, theLock);

            X.CurrentCalculation currentCalc = new X.CurrentCalculation() { StateName = state.StateName, Editable = editable };
            X.TRYear trYearX = InitHelper.CopyFrom(new X.TRYear(), trYear);
            X.Company thisCompanyX = InitHelper.CopyFrom(new X.Company(), thisCompany);

            XmlList glX = new XmlList("gl");

            foreach (Group group in groups)
            {
                X.Group groupX = InitHelper.CopyFrom(new X.Group(), group);

                glX.Add(groupX);
            }

            // "dtil" holds the selected DTC item and, when it has one, its linked item, in that
            // order.
            XmlList dtilX = new XmlList("dtil");

            TRDTCItem trDTCitem = trDTCitems.FilterItem(itemID);
            bool hasLinkedItem = trDTCitem.LinkedTRDTCItemID != null;

            TRDTCItem linkedTaxReturnItem = trDTCitems.FilterLinkedItem(itemID);
            // A zero CreatedByUserID on the result of FilterLinkedItem is treated as meaning there
            // is no linked item.
            bool linked = linkedTaxReturnItem.CreatedByUserID != 0;

            X.DTCInfo item = InitHelper.CopyFrom(new X.DTCInfo(), trDTCitem);
            dtilX.Add(item);

            if (linked)
            {
                X.DTCInfo linkedItem = InitHelper.CopyFrom(new X.DTCInfo(), linkedTaxReturnItem);
                dtilX.Add(linkedItem);
            }

            // c gives each column its position in order: Item 0, spacer 1, TDMovement 2,
            // CTCMovement 3, spacer 4, OBCalculated 5, spacer 6, OpeningCA 7, OpeningTB 8,
            // OpeningTD 9, OpeningRate 10, OpeningDT 11. Inserting a column shifts the indexes of
            // every later column, and with them the spans used in the header rows.
            X.Grid.ColumnList columns = new X.Grid.ColumnList();
            int c = 0;

            columns.AddColumn<string>(c++, "Item", 300, X.Grid.Column.ColumnTypes.Decimal, 50, 10, sortMode: DataGridViewColumnSortMode.NotSortable);
            columns.AddColumn<string>(c++, "SpacerTDCTC", 25, X.Grid.Column.ColumnTypes.Text, 25, 10, null, "blank",
                sortMode: DataGridViewColumnSortMode.NotSortable);
            columns.AddColumn<decimal>(c++, "TDMovement", 70, X.Grid.Column.ColumnTypes.Decimal, 50, 10, sortMode: DataGridViewColumnSortMode.NotSortable);
            columns.AddColumn<decimal>(c++, "CTCMovement", 70, X.Grid.Column.ColumnTypes.Decimal, 50, 10, sortMode: DataGridViewColumnSortMode.NotSortable);
            columns.AddColumn<string>(c++, "SpacerOBCalculated", 25, X.Grid.Column.ColumnTypes.Text, 25, 10, null, "blank",
                sortMode: DataGridViewColumnSortMode.NotSortable);
            columns.AddColumn<decimal>(c++, "OBCalculated", 70, X.Grid.Column.ColumnTypes.Decimal, 50, 10, sortMode: DataGridViewColumnSortMode.NotSortable);
            columns.AddColumn<string>(c++, "SpacerOpeningBalances", 25, X.Grid.Column.ColumnTypes.Text, 25, 10, null, "blank",
                sortMode: DataGridViewColumnSortMode.NotSortable);
            columns.AddColumn<decimal>(c++, "OpeningCA", 70, X.Grid.Column.ColumnTypes.Decimal, 50, 10, sortMode: DataGridViewColumnSortMode.NotSortable);
            columns.AddColumn<decimal>(c++, "OpeningTB", 70, X.Grid.Column.ColumnTypes.Decimal, 50, 10, sortMode: DataGridViewColumnSortMode.NotSortable);
            columns.AddColumn<decimal>(c++, "OpeningTD", 70, X.Grid.Column.ColumnTypes.Decimal, 50, 10, sortMode: DataGridViewColumnSortMode.NotSortable);
            columns.AddColumn<decimal>(c++, "OpeningRate", 55, X.Grid.Column.ColumnTypes.Decimal, 50, 10, sortMode: DataGridViewColumnSortMode.NotSortable);
            columns.AddColumn<decimal>(c++, "OpeningDT", 70, X.Grid.Column.ColumnTypes.Decimal, 50, 10, sortMode: DataGridViewColumnSortMode.NotSortable);

            // taxPayable is true when the return has any income category. It is passed on to
            // GetDTMappedTotal and GetDTFCMappedTotal.
            bool taxPayable = cics.Count > 0;

            X.Grid.RowList rows = new X.Grid.RowList();
            X.Grid.CellList cells = new X.Grid.CellList();

            int r = 0;

            string title = string.Empty;

            // Any adjustment type other than these three leaves the title row empty.
            switch (adjustmentType)
            {
                case DTCOBAdjustType.Revaluation:
                    title = "Deferred Tax Calculation - Revaluation";
                    break;

                case DTCOBAdjustType.PriorYearAdjustment:
                    title = "Deferred Tax Calculation - Prior Year Adjustment";
                    break;

                case DTCOBAdjustType.InterCompany:
                    title = "Deferred Tax Calculation - Intercompany";
                    break;
            }

            // The title spans columns.Count, which is all 12 columns starting at Item.
            cells.AddCell<string>(columns.ColumnIndex("Item"), title, X.Grid.StyleName.TitleLeftAlignStyle, spanColumns: columns.Count);
            rows.AddRow(r++, cells: cells);

            cells = new X.Grid.CellList();
            // "Movement" starts at TDMovement (index 2) and spans 2, so it covers TDMovement and
            // CTCMovement.
            cells.AddCell<string>(columns.ColumnIndex("TDMovement"), "Movement", style: X.Grid.StyleName.ColumnHeader, spanColumns: 2);
            // The opening-balance heading starts at OBCalculated (index 5) and spans 7, so it
            // covers indexes 5 through 11. That range includes the spacer at 6 and ends at
            // OpeningDT.
            cells.AddCell<string>(columns.ColumnIndex("OBCalculated"), trYear.Description + " Opening Balances", X.Grid.StyleName.ColumnHeader, spanColumns: 7);
            rows.AddRow(r++, cells: cells);

            cells = new X.Grid.CellList();
            cells.AddCell<string>(columns.ColumnIndex("TDMovement"), "TD Mvt", style: X.Grid.StyleName.ColumnHeader);
            cells.AddCell<string>(columns.ColumnIndex("CTCMovement"), "CTC Mvt", style: X.Grid.StyleName.ColumnHeader);
            cells.AddCell<string>(columns.ColumnIndex("OBCalculated"), "TD Calculated", style: X.Grid.StyleName.ColumnHeader);
            cells.AddCell<string>(columns.ColumnIndex("OpeningCA"), "CA\nDr / (Cr)", style: X.Grid.StyleName.ColumnHeader);
            cells.AddCell<string>(columns.ColumnIndex("OpeningTB"), "TB\nDr / (Cr)", style: X.Grid.StyleName.ColumnHeader);
            cells.AddCell<string>(columns.ColumnIndex("OpeningTD"), "TD", style: X.Grid.StyleName.ColumnHeader);
            cells.AddCell<string>(columns.ColumnIndex("OpeningRate"), "Rate (%)", style: X.Grid.StyleName.ColumnHeader);
            cells.AddCell<string>(columns.ColumnIndex("OpeningDT"), "DT\nDr / (Cr)", style: X.Grid.StyleName.ColumnHeader);

            rows.AddRow(r++, cells: cells);

            // The FC currency row adds a fourth header row, while PrintData.HeadingRows stays 3.
            // OpeningRate gets no currency code because it is a percentage.
            if (inFC)
            {
                cells = new X.Grid.CellList();
                cells.AddCell<string>(columns.ColumnIndex("TDMovement"), fcCurrency.CurrencyCode, X.Grid.StyleName.ColumnHeaderFC);
                cells.AddCell<string>(columns.ColumnIndex("CTCMovement"), fcCurrency.CurrencyCode, X.Grid.StyleName.ColumnHeaderFC);
                cells.AddCell<string>(columns.ColumnIndex("OBCalculated"), fcCurrency.CurrencyCode, X.Grid.StyleName.ColumnHeaderFC);
                cells.AddCell<string>(columns.ColumnIndex("OpeningCA"), fcCurrency.CurrencyCode, X.Grid.StyleName.ColumnHeaderFC);
                cells.AddCell<string>(columns.ColumnIndex("OpeningTB"), fcCurrency.CurrencyCode, X.Grid.StyleName.ColumnHeaderFC);
                cells.AddCell<string>(columns.ColumnIndex("OpeningTD"), fcCurrency.CurrencyCode, X.Grid.StyleName.ColumnHeaderFC);
                cells.AddCell<string>(columns.ColumnIndex("OpeningDT"), fcCurrency.CurrencyCode, X.Grid.StyleName.ColumnHeaderFC);
                rows.AddRow(r++, cells: cells);
            }

            // Every top-level group is visited, but only a group whose items include itemID
            // produces rows. SingleOrDefault throws if a group holds itemID more than once.
            foreach (TRDTCItem topLevelItem in trDTCitems.FilterAllGroups())
            {
                List<TRDTCItem> subLevelItems = trDTCitems.FilterAllItemsInGroup(topLevelItem.CalculationGroupID);
                TRDTCItem trDTCSubLevelItem = subLevelItems.Where(x => x.TRDTCItemID == itemID).SingleOrDefault();

                if (trDTCSubLevelItem != null)
                {
                    CalculationGroup cgX = calcGroupsDTC.FilterItem(topLevelItem.CalculationGroupID);
                    // An empty row is added ahead of the group heading row as a visual separator.
                    rows.AddRow(r++);

                    cells = new X.Grid.CellList();
                    cells.AddCell(columns.ColumnIndex("Item"), cgX.DisplayText, X.Grid.StyleName.Bold, null, null, X.CellType.Group, topLevelItem.TRDTCItemID);

                    rows.AddRow(r++, null, true, null, true, topLevelItem.CalculationGroupID, cells: cells);

                    bool hasTDErrorCalculated = false;

                    CalculationItem ciX = calcItemsDTC.FilterItem(trDTCSubLevelItem.CalculationItemID);

                    cells = new X.Grid.CellList();
                    cells.AddCell(columns.ColumnIndex("Item"), ciX.DisplayText, null, null, null, X.CellType.Description, trDTCSubLevelItem.TRDTCItemID);

                    // The FC branch overrides only FCOpeningCA. FC opening TB comes from the
                    // stored item and is shown as a read-only Column cell rather than an Input
                    // cell.
                    if (inFC)
                    {
                        DTCInfo item1 = InitHelper.CopyFrom(new DTCInfo(), trDTCSubLevelItem);
                        item1.FCOpeningCA = openingCA;

                        decimal XLCTD = DTCLogic.GetTD(item1.FCClosingCA, item1.FCClosingTB);
                        // XLOB is the TD movement, which is closing TD minus opening TD. With
                        // closing TD 500 and opening TD 420, XLOB is 80.
                        decimal XLOB = XLCTD - DTCLogic.GetTD(item1.FCOpeningCA, item1.FCOpeningTB);
                        decimal xlobC = TRDTCLogic.GetDTFCMappedTotal(trDTCSubLevelItem.TRDTCItemID, mappings, trCTCitems, taxPayable);

                        // The movement is compared with the mapped CTC total after both are
                        // rounded to 2 places. 80.004 against 80.001 both round to 80.00, so there
                        // is no error; 80.01 against 80.00 is flagged.
                        hasTDErrorCalculated = Math.Round(XLOB, 2) != Math.Round(xlobC, 2);

                        // When the rounded values differ, every movement cell in this row uses the
                        // Error style.
                        cells.AddCell(columns.ColumnIndex("TDMovement"), Math.Round(XLOB, decimalPlaces),
                            hasTDErrorCalculated ? X.Grid.StyleName.Error : X.Grid.StyleName.NumberInactive, null, null,
                            X.CellType.Column, trDTCSubLevelItem.TRDTCItemID);

                        // CTC movement and TD calculated are shown only for items in the DTC_A
                        // group. For other groups these cells are left blank.
                        if (cgX.GroupCode == "DTC_A")
                        {
                            cells.AddCell(columns.ColumnIndex("CTCMovement"), Math.Round(xlobC, decimalPlaces),
                                hasTDErrorCalculated ? X.Grid.StyleName.Error : X.Grid.StyleName.NumberInactive, null, null,
                                X.CellType.Column, trDTCSubLevelItem.TRDTCItemID);

                            // TD calculated is closing TD minus the mapped CTC total; with closing
                            // TD 500 and a mapped total of 120 it is 380. This value is added
                            // without rounding, unlike the neighbouring cells.
                            decimal xldtc = XLCTD - xlobC;

                            cells.AddCell(columns.ColumnIndex("OBCalculated"), xldtc,
                                hasTDErrorCalculated ? X.Grid.StyleName.Error : X.Grid.StyleName.NumberInactive, null, null,
                                X.CellType.Column, trDTCSubLevelItem.TRDTCItemID);
                        }

                        // Opening CA is an Input cell and is made read-only whenever editable is
                        // false.
                        cells.AddCell(columns.ColumnIndex("OpeningCA"), item1.FCOpeningCA, X.Grid.StyleName.Number, null, null,
                            X.CellType.Input, trDTCSubLevelItem.TRDTCItemID, !editable);

                        cells.AddCell(columns.ColumnIndex("OpeningTB"), item1.FCOpeningTB, X.Grid.StyleName.NumberFC, null, null,
                            X.CellType.Column, trDTCSubLevelItem.TRDTCItemID);

                        decimal _XLOB1 = DTCLogic.GetTD(item1.FCOpeningCA, item1.FCOpeningTB);

                        cells.AddCell(columns.ColumnIndex("OpeningTD"), Math.Round(_XLOB1, decimalPlaces), X.Grid.StyleName.NumberInactive, null, null,
                            X.CellType.Column, trDTCSubLevelItem.TRDTCItemID);

                        cells.AddCell(columns.ColumnIndex("OpeningRate"), Math.Round(item1.OpeningRate, percentageDecimalPlaces), X.Grid.StyleName.Center, null, null,
                            X.CellType.Column, trDTCSubLevelItem.TRDTCItemID);

                        // DT is derived from the opening CA, the opening TB and OpeningRate
                        // through DTCLogic.GetDT. The TD and DT shown therefore reflect the
                        // overridden opening values, not the stored ones.
                        decimal _DT1 = DTCLogic.GetDT(item1.FCOpeningCA, item1.FCOpeningTB, item1.OpeningRate);

                        cells.AddCell(columns.ColumnIndex("OpeningDT"), Math.Round(_DT1, decimalPlaces), X.Grid.StyleName.NumberInactive, null, null,
                            X.CellType.Column, trDTCSubLevelItem.TRDTCItemID);

                        // Validation

                        Validate vX = new Validate { EnforceSign = cgX.EnforceSign, NegativeNumbers = cgX.NegativeNumbers };

                        // The row's data node carries the item with its overridden opening values,
                        // plus the sign rules taken from the calculation group for validating
                        // input.
                        XmlList xml = new XmlList("d");
                        xml.Add(item1);
                        xml.Add(vX);

                        // CalculationItemID.Value is read directly, so the detail item is expected
                        // to have a calculation item.
                        rows.AddRow(r++, null, true, null, true, trDTCSubLevelItem.CalculationGroupID, null, trDTCSubLevelItem.CalculationItemID.Value, null, null, cells, null, xml);
                    }
                    else
                    {
                        // The local-currency branch overrides both opening CA and opening TB and
                        // offers both as input cells. The rest of the row mirrors the FC branch
                        // but uses the LC fields and GetDTMappedTotal.
                        DTCInfo item1 = InitHelper.CopyFrom(new DTCInfo(), trDTCSubLevelItem);
                        item1.OpeningCA = openingCA;
                        item1.OpeningTB = openingTB;

                        decimal XLCTD = DTCLogic.GetTD(item1.ClosingCA, item1.ClosingTB);
                        decimal XLOB = XLCTD - DTCLogic.GetTD(item1.OpeningCA, item1.OpeningTB);
                        // This total is computed from the mappings after the pruning above, so it
                        // reflects the CTC_L and CTC_O removals.
                        decimal xlobC = TRDTCLogic.GetDTMappedTotal(trDTCSubLevelItem.TRDTCItemID, mappings, trCTCitems, taxPayable);

                        hasTDErrorCalculated = Math.Round(XLOB, 2) != Math.Round(xlobC, 2);

                        cells.AddCell(columns.ColumnIndex("TDMovement"), Math.Round(XLOB, decimalPlaces),
                            hasTDErrorCalculated ? X.Grid.StyleName.Error : X.Grid.StyleName.NumberInactive, null, null,
                            X.CellType.Column, trDTCSubLevelItem.TRDTCItemID);

                        if (cgX.GroupCode == "DTC_A")
                        {
                            cells.AddCell(columns.ColumnIndex("CTCMovement"), Math.Round(xlobC, decimalPlaces),
                                hasTDErrorCalculated ? X.Grid.StyleName.Error : X.Grid.StyleName.NumberInactive, null, null,
                                X.CellType.Column, trDTCSubLevelItem.TRDTCItemID);

                            decimal xldtc = XLCTD - xlobC;

                            cells.AddCell(columns.ColumnIndex("OBCalculated"), xldtc,
                                hasTDErrorCalculated ? X.Grid.StyleName.Error : X.Grid.StyleName.NumberInactive, null, null,
                                X.CellType.Column, trDTCSubLevelItem.TRDTCItemID);
                        }

                        cells.AddCell(columns.ColumnIndex("OpeningCA"), item1.OpeningCA, X.Grid.StyleName.Number, null, null,
                            X.CellType.Input, trDTCSubLevelItem.TRDTCItemID, !editable);

                        cells.AddCell(columns.ColumnIndex("OpeningTB"), item1.OpeningTB, X.Grid.StyleName.Number, null, null,
                            X.CellType.Input, trDTCSubLevelItem.TRDTCItemID, !editable);

                        decimal _XLOB1 = DTCLogic.GetTD(item1.OpeningCA, item1.OpeningTB);

                        cells.AddCell(columns.ColumnIndex("OpeningTD"), Math.Round(_XLOB1, decimalPlaces), X.Grid.StyleName.NumberInactive, null, null,
                            X.CellType.Column, trDTCSubLevelItem.TRDTCItemID);

                        cells.AddCell(columns.ColumnIndex("OpeningRate"), Math.Round(item1.OpeningRate, percentageDecimalPlaces), X.Grid.StyleName.Center, null, null,
                            X.CellType.Column, trDTCSubLevelItem.TRDTCItemID);

                        decimal _DT1 = DTCLogic.GetDT(item1.OpeningCA, item1.OpeningTB, item1.OpeningRate);

                        cells.AddCell(columns.ColumnIndex("OpeningDT"), Math.Round(_DT1, decimalPlaces), X.Grid.StyleName.NumberInactive, null, null,
                            X.CellType.Column, trDTCSubLevelItem.TRDTCItemID);

                        // Validation

                        Validate vX = new Validate { EnforceSign = cgX.EnforceSign, NegativeNumbers = cgX.NegativeNumbers };

                        XmlList xml = new XmlList("d");
                        xml.Add(item1);
                        xml.Add(vX);

                        rows.AddRow(r++, null, true, null, true, trDTCSubLevelItem.CalculationGroupID, null, trDTCSubLevelItem.CalculationItemID.Value, null, null, cells, null, xml);
                    }
                }
            }

            // Columns and rows are sorted by the indexes assigned through c and r. The order of
            // the AddColumn and AddRow calls therefore does not have to match the display order.
            columns.Sort();
            rows.Sort();

            // PrintData

            X.Grid.PrintData printData = new X.Grid.PrintData()
            {
                Landscape = true,
                HeadingColumns = 1,
                HeadingRows = 3
            };

            // The document and grid both use the global style list, so style names such as Error
            // and NumberInactive resolve to shared definitions.
            X.Grid.RenveFenStyleList styles = await GlobalLogic.GetGlobalStyleList(db);

            // The document nodes are added in a fixed sequence: calculation type, lock, current
            // calculation, year, company, group list and item list.
            XmlList document = new XmlList("d");
            document.Add(calcType);
            document.Add(lockX);
            document.Add(currentCalc);
            document.Add(trYearX);
            document.Add(thisCompanyX);
            document.Add(glX);
            document.Add(dtilX);

            X.Grid.Grid gridX = new X.Grid.Grid()
            {
                PrintData = printData,
                Styles = styles,
                Columns = columns,
                Rows = rows
            };

            // On success both parts of the result are filled, unlike the early return, which sets
            // both to null.
            return new GridResult(document, gridX);
        }
    }
}
