/*
 * Builds the grid rows for a tax period's controllable items. The rows are a currency heading row,
 * then the rows each calculation group adds through the ForEachGroupAddRows callback, then a
 * closing row of per-year and grand totals. Every lookup goes through one IClientData for the
 * period's product. Editability, capture-only mode and acceptance of the statement decide which
 * value cells are locked and how they are styled. Value cells of groups without calculation items
 * add their amounts into a per-tax-year totals dictionary that the final row reads. Row numbers
 * come from one running counter, except that a CTL_H group reserves its number first and fills
 * that row after its item cells are gathered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using Company = RenveFen.Framework.Model.Entities.Company;
using Currency = RenveFen.Framework.Model.Entities.Currency;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;

namespace RenveFen.Logic
{
    public static partial class CTLLogic
    {
        /// <summary>
        /// Run Controllable Items
        /// </summary>
        public static List<Row> RunCTLItems(TaxPeriod thisTaxPeriod)
        {
            // Every later data lookup in this method goes through this one client data object,
            // built from the period's product.
            IClientData clientData = new ClientData(thisTaxPeriod.ProductID);

            #region Get TaxYear List    

            /* Get all tax years for TaxPeriod */
            List<TaxYear> taxYearList = clientData.RowHeading.GetTaxYearListByTaxPeriod(thisTaxPeriod.TaxPeriodID);

            /* Get the last tax year for TaxPeriod */
            TaxYear lastTaxYear = taxYearList.LastOrDefault();

            #endregion

            #region Trigger and Other Info

            /* Get the Controllable Items Trigger */
            Trigger triggerCTl = clientData.Trigger.GetTriggerByCode("CTL");

            /* Get CTL Foreign Valide Date */
            Trigger forignTriggerCTl = clientData.Trigger.GetTriggerByCode("FOR_COM_V_F");
            // The trigger's default value is read as a cut-off date: for a foreign company, CTL_I
            // cells stay editable only when the tax period starts before it.
            DateTime fcValidDate = forignTriggerCTl.DefaultValue.ToDateTime();

            /* Get the company for this tax period */
            var thisCompany = new Company().GetCompany(thisTaxPeriod.CompanyID);

            /* Get Group Order */
            CalculationGroup latestHistoryGroup = clientData.Other.GetTaxStatementLatestHistoryGroup(thisTaxPeriod);

            #endregion

            /* Get Calculation Item list for Controllable Items */
            List<CalculationItem> calcItemList = clientData.CTL.GetCTLCalculationItems(thisTaxPeriod);

            /* Get TaxYear Item list for Controllable Items Entries */
            List<CTLOBItem> obCTLItems = clientData.CTL.GetTaxStatementItems(thisTaxPeriod);

            #region OthTaxStmt for CTL

            /* Get Oth Tax Statement data */
            OthTaxStmt obCTL = clientData.CTL.GetOthTaxStmt(thisTaxPeriod);

            /* Get the local currency for this company */
            Currency lc = new Company().GetLocalCurrency(thisTaxPeriod.CompanyID);

            #endregion

            #region Prepare CellList - Headings

            /* Create new rowList */
            RowList rl = new RowList();
            Row row;
            // Reassigned before each row is built, so each row gets a fresh list; the group
            // callback captures and writes this same variable.
            CellList cellList;

            /* Initialize currentRow row number to 0 */
            int currentRow = 0;

            /* Define ColumnList for this specified product id */
            ColumnList cl = clientData.RowHeading.GetColumnList(thisTaxPeriod.ProductID);

            /* Select the display group to use */
            IOB_FormState currentForm = FormState.GetFormState(Config.Key, thisTaxPeriod);
            // When the form is capture-only, group text cells are read-only and item cells take
            // the Validated style.
            bool captureOnly = currentForm.CaptureOnly;

            /* Get an Editability object */
            Editibility e = new Editibility(Config.Key, thisTaxPeriod);
            // These flags are read once and used by every cell below: editable picks value-cell
            // style and read-only state, nextCalcLocked also locks text cells, and
            // addDeleteAllowed gates the CTL_H add option.
            bool editable = e.IsEditable;
            bool nextCalcLocked = e.IsNextCalcLocked;
            bool addDeleteAllowed = e.IsAddDeleteAllowed;

            #endregion

            #region Prepare CellList - HEADING

            /* Prepare new CellList */
            cellList = new CellList();

            // Heading cells show the local currency code, one in the Totals column and one per tax
            // year, with each year's column looked up by its Description.
            cellList.AddCell<string>(cl.ColumnIndex("Totals"), lc.CurrencyCode, StyleName.SubHeading, null, null, null, null, true);
            taxYearList.ForEach(taxYear => cellList.AddCell<string>(cl.ColumnIndex(taxYear.Description), lc.CurrencyCode, StyleName.SubHeading, null, null, null, null, true));

            /* Add Heading Row */
            rl.AddRow(currentRow++, null, true, true, true, null, null, null, null, null, cellList, null);

            #endregion

            // Starts every tax year at zero so value cells can add with +=; the final totals row
            // reads one entry per year from here.
            Dictionary<int, decimal> totals = taxYearList.ToDictionary(taxYear => taxYear.TaxYearID, taxYear => 0m);
            Dictionary<int, decimal> ppTotals = new Dictionary<int, decimal>();
            // False until the first group runs, so only the first group writes a second currency
            // row and each later group is preceded by an empty spacer row instead.
            bool wroteCurrencies = false;
            decimal grandTotal = 0;

            /* Add group rows */
            clientData.CTL.ForEachGroupAddRows(calcGroup => {
                // Passed as the third AddRow argument for the group row; it becomes true when the
                // group has calculation items or is CTL_C, and stays false for groups that get
                // per-year value cells.
                bool pp = false;

                if (wroteCurrencies)
                {
                    /* Add additional spacer row */
                    rl.AddRow(currentRow++);
                }
                else
                {
                    /* Prepare cell list with the currency for each tax year */
                    cellList = new CellList();

                    /* Populate the currency cells for each tax year */
                    cellList.AddCell<string>(cl.ColumnIndex("Totals"), lc.CurrencyCode, StyleName.SubHeading, null, null, null, null, true);
                    taxYearList.ForEach(taxYear => cellList.AddCell<string>(cl.ColumnIndex(taxYear.Description), lc.CurrencyCode, StyleName.SubHeading, null, null, null, null, true));

                    /* Add Heading Row */
                    rl.AddRow(currentRow++, null, true, true, true, null, null, null, null, null, cellList, null);
                    wroteCurrencies = true;
                }

                /* Prepare new CellList */
                cellList = new CellList();

                // A CTL_H group adds its text cell after its item cells are added, so only
                // other groups start their text cell here.
                if (calcGroup.GroupCode != "CTL_H")
                {
                    /* Add Item Text for this line */
                    cellList.AddCell(cl.ColumnIndex("Item"), calcGroup.DisplayText, StyleName.ItemText, null, null, CellType.Alpha, calcGroup.CalculationGroupID, !editable | nextCalcLocked | captureOnly);
                }

                /* Get all the CalculationItems for this group */
                int rowNum = 0;
                // Items are taken for this group only and ordered by CalculationItemID, which
                // fixes the Item1, Item2 column order below.
                List<CalculationItem> cig = EnumerableFilter.FilterByGroup(calcItemList, calcGroup.CalculationGroupID).OrderBy(calcItem => calcItem.CalculationItemID).ToList();
                // A CTL_H row number is reserved now, with or without items, before any item rows
                // take the next numbers, so the heading row added later sits above them.
                if (calcGroup.GroupCode == "CTL_H") rowNum = currentRow++;
                // Only groups with no items and a code other than CTL_C get value cells here; a
                // CTL_C group without items ends up with just its text cell.
                if (cig.Any())
                {
                    pp = true;
                }
                else
                {
                    if (calcGroup.GroupCode == "CTL_C")
                    {
                        pp = true;
                    }
                    else
                    {
                        /* Add the total for this group */
                        decimal total = EnumerableFilter.FilterCTLOBItemTotal(obCTLItems, calcGroup.CalculationGroupID);
                        // The Totals cell shows the group total from FilterCTLOBItemTotal and is
                        // always read-only; it is not added into the per-year totals.
                        cellList.AddCell(cl.ColumnIndex("Totals"), total, StyleName.Total, null, null, CellType.Numeric, null, true);

                        /* Add previous tax statement items */
                        EnumerableFilter.FilterHistoryByGroup(obCTLItems, taxYearList, calcGroup.CalculationGroupID).ForEach(itlItem => { 

                            #region Lookup Column Name

                            // The item's TaxYearID picks its column through the matching year's
                            // Description.
                            string colName = taxYearList.FirstOrDefault(y => y.TaxYearID == itlItem.TaxYearID).Description;

                            #endregion

                            // Each value cell carries a CTLInfo copied from its item as local
                            // data.
                            LocalData itlData = new LocalData(InitHelper.CopyFrom(new CTLInfo(), itlItem));

                            // Each branch below adds its cell and amount and then returns,
                            // skipping the generic cell at the end; a CTL_A item from any year
                            // other than the last falls through to that generic cell.
                            if (calcGroup.GroupCode == "CTL_A")
                            {
                                // lastTaxYear is the final entry of taxYearList, so only that
                                // year's CTL_A value is locked once the statement is accepted.
                                if (itlItem.TaxYearID == lastTaxYear.TaxYearID)
                                {
                                    if (obCTL.IsAccepted)
                                        cellList.AddCell(cl.ColumnIndex(colName), itlItem.Value, StyleName.LockAreas, null, null, CellType.Monetary, itlItem.CTLOBItemID, true, data: itlData);
                                    else
                                    {
                                        // Example: editable with value 150 gives EditableChanged,
                                        // editable with 0 gives Editable, and not editable gives
                                        // NotEditable with a read-only cell.
                                        StyleName sName = editable ? StyleName.Editable : StyleName.NotEditable;
                                        if (editable && itlItem.Value != 0) sName = StyleName.EditableChanged;
                                        cellList.AddCell(cl.ColumnIndex(colName), itlItem.Value, sName, null, null, CellType.Monetary, itlItem.CTLOBItemID, !editable, data: itlData);
                                    }

                                    totals[itlItem.TaxYearID] += itlItem.Value;
                                    return;
                                }
                            }
                            else if (calcGroup.GroupCode == "CTL_B")
                            {
                                // For CTL_B every year follows the CTL_A last-year rule: locked
                                // once the statement is accepted, otherwise styled by editability.
                                if (obCTL.IsAccepted)
                                    cellList.AddCell(cl.ColumnIndex(colName), itlItem.Value, StyleName.LockAreas, null, null, CellType.Monetary, itlItem.CTLOBItemID, true, data: itlData);
                                else
                                {
                                    StyleName sName = editable ? StyleName.Editable : StyleName.NotEditable;
                                    if (editable && itlItem.Value != 0) sName = StyleName.EditableChanged;
                                    cellList.AddCell(cl.ColumnIndex(colName), itlItem.Value, sName, null, null, CellType.Monetary, itlItem.CTLOBItemID, !editable, data: itlData);
                                }

                                totals[itlItem.TaxYearID] += itlItem.Value;
                                return;

                            }
                            else if (calcGroup.GroupCode == "CTL_I")
                            {
                                // Domestic companies get locked CTL_I cells; only a foreign
                                // company whose period starts before the cut-off date gets cells
                                // styled by editability.
                                if (!thisCompany.IsForeign)
                                {
                                    cellList.AddCell(cl.ColumnIndex(colName), itlItem.Value, StyleName.LockAreas, null, null, CellType.Monetary, itlItem.CTLOBItemID, true, data: itlData);
                                }
                                else
                                {
                                    if (thisTaxPeriod.StartDate < fcValidDate)
                                    {
                                        StyleName sName = editable ? StyleName.Editable : StyleName.NotEditable;
                                        if (editable && itlItem.Value != 0) sName = StyleName.EditableChanged;
                                        cellList.AddCell(cl.ColumnIndex(colName), itlItem.Value, sName, null, null, CellType.Monetary, itlItem.CTLOBItemID, !editable, data: itlData);
                                    }
                                    else
                                    {
                                        cellList.AddCell(cl.ColumnIndex(colName), itlItem.Value, StyleName.LockAreas, null, null, CellType.Monetary, itlItem.CTLOBItemID, true, data: itlData);
                                    }
                                }

                                totals[itlItem.TaxYearID] += itlItem.Value;
                                return;
                            }

                            #region Populate each value cell

                            // Cells of other groups, and CTL_A cells for earlier years, follow
                            // editability alone, whether or not the statement is accepted.
                            StyleName sStyle = editable ? StyleName.Editable : StyleName.NotEditable;
                            if (editable && itlItem.Value != 0) sStyle = StyleName.EditableChanged;
                            cellList.AddCell(cl.ColumnIndex(colName), itlItem.Value, sStyle, null, null, CellType.Monetary, itlItem.CTLOBItemID, !editable, data: itlData);

                            // Every value cell adds into its year's total, whatever its style, so
                            // locked amounts still count in the totals row.
                            totals[itlItem.TaxYearID] += itlItem.Value;

                            #endregion
                        });
                    }
                }

                #region Set Group Row Type to GROUP and Add To List

                // CTL_H groups skip this step because their row is added later at the reserved
                // rowNum.
                if (calcGroup.GroupCode != "CTL_H")
                {
                    RenveFen.Data.CalculationGroup cg = InitHelper.CopyFrom(new RenveFen.Data.CalculationGroup(), calcGroup);
                    Validate v = new Validate() { Skip = false };
                    // Validation is skipped for CTL_A, CTL_B, CTL_C and CTL_I rows; other group
                    // rows are validated using the group's sign and negative-number settings.
                    if (calcGroup.GroupCode == "CTL_A" || calcGroup.GroupCode == "CTL_B" || calcGroup.GroupCode == "CTL_C" || calcGroup.GroupCode == "CTL_I") v.Skip = true;
                    v.EnforceSign = calcGroup.EnforceSign;
                    v.NegativeNumbers = calcGroup.NegativeNumbers;
                    LocalData ld = new LocalData(cg, v);
                    // Example numbering: the heading is row 0, so the first group gets currency
                    // row 1 and its own row 2, and the next group gets spacer row 3 and row 4.
                    rl.AddRow(currentRow++, null, pp, null, true, calcGroup.CalculationGroupID, calcGroup.GroupCode, null, null, null, cellList, null, ld);
                }

                #endregion

                #region Add Calculation Item Rows

                if (cig.Any())
                {
                    int count = 0;
                    LocalData ld;
                    cig.ForEach(calcItem =>
                    {
                        #region Set CTL Group Row Type to ITEM and Add Cell

                        count++;
                        string colName = $"Item{count}";
                        // Column names count from one within each group; for CTL_C the first item
                        // goes to Totals, so three items land in Totals, Item2 and Item3.
                        if (calcGroup.GroupCode == "CTL_C" && count == 1) colName = "Totals";

                        ld = new LocalData(InitHelper.CopyFrom(new RenveFen.Data.CalculationGroup(), calcItem));

                        // Item cells are editable blank text cells whose local data is the item
                        // copied into a CalculationGroup.
                        StyleName sStyle = captureOnly ? StyleName.Validated : StyleName.TableColumnEvenRow;
                        // Item cells are appended to cellList after the group row has been added
                        // with it; for CTL_H they go into the list the heading row is built from.
                        cellList.AddCell(cl.ColumnIndex(colName), "", sStyle, null, null, CellType.Alpha, null, false, data: ld);

                        #endregion
                    });
                }

                #endregion

                #region Populate HEADING Row

                if (calcGroup.GroupCode == "CTL_H")
                {
                    /* Add Item Text for this line */
                    cellList.AddCell(cl.ColumnIndex("Item"), calcGroup.DisplayText, StyleName.ItemText, null, null, CellType.Alpha, calcGroup.CalculationGroupID, !editable | nextCalcLocked | captureOnly);

                    /* Add the total for this group */
                    decimal total = ppTotals.Sum(ppTotal => ppTotal.Value);
                    // The heading's Totals cell is the sum of all ppTotals entries, and each entry
                    // also gets its own read-only cell in its tax year's column.
                    cellList.AddCell(cl.ColumnIndex("Totals"), total, StyleName.Total, null, null, CellType.Numeric, null, true);

                    /* Add previous TaxYear tax statement items */
                    foreach (var ppTotal in ppTotals)
                    {
                        #region Lookup Column Name

                        // FilterItem finds the tax year for the entry's key, and its Description
                        // names the column.
                        string colName = EnumerableFilter.FilterItem(taxYearList, ppTotal.Key).Description;

                        #endregion

                        cellList.AddCell(cl.ColumnIndex(colName), ppTotal.Value, StyleName.Total, null, null, CellType.Numeric, null, true);
                    }

                    #region Set CTL Group Row Type to HEADING and Add To List

                    RenveFen.Data.CalculationGroup cg = InitHelper.CopyFrom(new RenveFen.Data.CalculationGroup(), calcGroup);
                    Validate v = new Validate() { Skip = true };
                    // The heading row offers Add only when the period is editable, the next
                    // calculation is not locked and add/delete is allowed.
                    AddDelete ad = new AddDelete() { Add = (editable & !nextCalcLocked) & addDeleteAllowed };
                    LocalData ld = new LocalData(cg, v, ad);
                    // Uses the reserved rowNum, taken whether or not the group has items.
                    rl.AddRow(rowNum, null, true, null, true, calcGroup.CalculationGroupID, calcGroup.GroupCode, null, null, null, cellList, null, ld);

                    #endregion
                }

                #endregion
            });

            #region Add Totals Row

            /* Prepare new CellList */
            cellList = new CellList();

            /* Add the total for each tax year */
            taxYearList.ForEach(taxYear =>
            {
                // Each year's cell shows its accumulated total and grandTotal sums them; for year
                // totals of 100 and 250 the Totals cell below shows 350.
                cellList.AddCell(cl.ColumnIndex(taxYear.Description), totals[taxYear.TaxYearID], StyleName.GrandTotal, null, null, CellType.Numeric, null, true);
                grandTotal += totals[taxYear.TaxYearID];
            });

            cellList.AddCell(cl.ColumnIndex("Totals"), grandTotal, StyleName.GrandTotal, null, null, CellType.Numeric, null, true);

            /* Add Totals Row */
            rl.AddRow(currentRow++, null, true, true, true, null, null, null, null, null, cellList, null);

            #endregion

            return rl;
        }
    }
}
