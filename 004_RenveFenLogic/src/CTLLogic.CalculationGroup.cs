/*
 * Appends one calculation group's rows to a grid being built in a LocalGrid, working in place on
 * its column list, row list, cell list and per-year totals dictionaries. It first adds one
 * currency column per tax year, zeroes that year's totals and ppTotals entries and adds the year's
 * header and currency cells. The columns must exist first, because row cells look them up by year
 * description. Then, for each item of the group in Sequence order, it builds a row of label,
 * Totals and per-year CTL/OB value cells. Each row goes in at localGrid.currentRow, which
 * advances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DevExpress.Spreadsheet;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using System.Windows.Forms;
using RenveFen.Data.Helpers;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using Group = RenveFen.Framework.Model.Entities.Group;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;

namespace RenveFen.Logic
{
    public static partial class CTLLogic
    {
   
        /// <summary>
        /// Several lookups below use Single, which throws unless exactly one row matches: the USD
        /// currency, the working paper's currency and the "Total" items of groups 10 and 16.
        /// </summary>
        public static void CalculationGroup(LocalGrid localGrid, CalculationGroup calcGroup)
        { 
            XmlList gl = new XmlList();
            XmlList wcl = new XmlList();
            XmlList wml = new XmlList();
            List<TaxYear> taxYearList = localGrid.taxYearList;
            bool addColumn = false;
            bool deleteColumn = false;

            // grid col and row
            ColumnList cl = localGrid.cl;
            int colIndex = localGrid.colIndex;
            Dictionary<int, decimal> totals = localGrid.totals;
            Dictionary<int, decimal> ppTotals = localGrid.ppTotals;
            CellList cellList = localGrid.cellList;
            RowList rl = localGrid.rl;


            Currency fc = (from x in localGrid.parentDbContext.Set<Currency>() where x.CurrencyCodeAlpha == "USD" select x).Single();
            // The group's items, deduplicated and ordered by Sequence; this order is the row order
            // of the item loop below.
            List<CalculationItem> calcItemList = (from x in localGrid.parentDbContext.Set<CalculationItem>() where x.GroupID == calcGroup.CalculationGroupID select x).Distinct().OrderBy(x => x.Sequence).ToList<CalculationItem>();
            List<TaxJournalItem> journalItems = (from x in localGrid.parentDbContext.Set<TaxJournalItem>() where x.CompanyID == localGrid.company.CompanyID && x.TaxYearID == localGrid.taxYear.TaxYearID && x.CalculationGroupID == calcGroup.CalculationGroupID select x).ToList<TaxJournalItem>();
            List<CalcReviewComment> reviewComments = localGrid.reviewComments;
            List<CTLItem> thisCTLItems = localGrid.ctlItems;
            List<CTLItem> prevCTLItems = localGrid.prevCtlItems;
            List<CalculationGroup> prevCalcGroupList = (from x in localGrid.parentDbContext.Set<CalculationGroup>() where x.GroupCode == calcGroup.GroupCode orderby x.CalculationGroupID select x).ToList<CalculationGroup>();
            TaxYear lastTaxYear = taxYearList.Last();
            List<ExcelMeta> itlMetaList = (from x in localGrid.obCTL.ExcelMetas where x.CalculationGroupID == calcGroup.CalculationGroupID && x.Context == "CTLOB_Relationship" && x.MetaType == "Item" orderby x.ID select x).ToList<ExcelMeta>();
            string[] roles = (from x in localGrid.parentDbContext.Set<TaxRole>() where x.GroupID == localGrid.company.GroupID && x.TaxServiceType.Description == "CTL" select x.TaxRoleCode).ToArray<string>();
            List<CompanyJournal> companyJournals = (from x in localGrid.parentDbContext.Set<CompanyJournal>() where x.CompanyID == localGrid.company.CompanyID && x.TaxYearID == localGrid.taxYear.TaxYearID && x.CalculationGroupID == calcGroup.CalculationGroupID select x).ToList<CompanyJournal>();
            List<CalculationItem> prevCalcItemList = (from x in localGrid.parentDbContext.Set<CalculationItem>() where x.GroupID == calcGroup.CalculationGroupID select x).Distinct().OrderBy(x => x.Sequence).ToList<CalculationItem>();
            Currency lc = (from x in localGrid.parentDbContext.Set<Currency>() where x.CurrencyCodeAlpha == localGrid.company.CurrencyCodeAlpha select x).First<Currency>();
            // These locals decide the style and read-only flag of the value cells; the item label
            // instead reads the same-named flags stored on the LocalGrid.
            bool editable = AccessPermission.IsTaxItemAndCurrentTaxYear(localGrid.parentDbContext, roles);
            bool nextCalcLocked = AccessPermission.IsTaxItemAndNextTaxYearIsLocked(localGrid.parentDbContext, calcGroup.CalculationGroupID, roles);
            bool captureOnly = AccessPermission.IsCaptureOnlyRole(localGrid.parentDbContext, calcGroup.CalculationGroupID);

            Currency currency = (from x in localGrid.parentDbContext.Set<Currency>() where x.CurrencyID == localGrid.workingPaper.CurrencyID select x).Single();
            List<WorksheetMapping> wmList = localGrid.workingPaper.WorksheetMappings.ToList();
            Company thisCompany = localGrid.parentDbContext.Set<Company>().Find(localGrid.company.CompanyID);
            TaxPeriod thisTaxPeriod = localGrid.parentDbContext.Set<TaxPeriod>().Find(localGrid.taxPeriod.TaxPeriodID);
            DateTime fcValidDate = Convert.ToDateTime(localGrid.workingPaper.CTLFCValidDate);

            TaxYear thisTaxYear = localGrid.parentDbContext.Set<TaxYear>().Find(localGrid.taxYear.TaxYearID);
            IRenveFenDbContext db = localGrid.parentDbContext;
            CTLOBHeader obCTL = localGrid.obCTL;
            List<CellRange> mappingRows = localGrid.mappingRows;

            string percentageFormat = "0.000%";
            // The non-short-circuit & evaluates both permission checks every time; the result
            // gates both Add and Delete of CTL_H rows.
            bool addDeleteAllowed = AccessPermission.IsAnyTaxYearEditable(db) & !AccessPermission.IsCaptureOnlyRole(db, calcGroup.CalculationGroupID);
            Action<TaxYear> setTotalsForEachDynamicColumn = delegate(TaxYear taxYear)
            {
                // Indexer assignment creates or overwrites the year's entry, so each year starts
                // at zero before value cells add to it with +=, which would throw for a year with
                // no entry.
                totals[taxYear.TaxYearID] = decimal.Zero;
                ppTotals[taxYear.TaxYearID] = decimal.Zero;
            };
            Action<TaxYear> addTaxYearHeaderCell = delegate(TaxYear taxYear)
            {
                // The header cell's ID is the negated TaxYearID, so tax year 7 gives a header cell
                // with ID -7.
                CreateHelper.AddCell<string>(cellList, cl.ColumnIndex(taxYear.Description), taxYear.Description + "\nDr / (Cr)", StyleName.ColumnHeader, null, null, CellType.XmlColumnHeader, taxYear.TaxYearID * -1, true, null, null, null, null, IndicatorAlignment.None);
            };
            Action<TaxYear> addCurrencyCodeCell = delegate(TaxYear taxYear)
            {
                CreateHelper.AddCell<string>(cellList, cl.ColumnIndex(taxYear.Description), lc.CurrencyCode, StyleName.CurrencyHeader, null, null, null, null, true, null, null, null, null, IndicatorAlignment.None);
            };
            // gl collects the "Client" groups in ID order; the worksheet cell and mapping lists
            // are nested into it after the rows are built.
            foreach (var item in (from x in localGrid.parentDbContext.Set<Group>() where x.GroupCode == "Client" orderby x.ID select x).ToList())
            {
                var group = InitHelper.CopyFrom(new RenveFen.Data.Group(), item);
                gl.Add(group);
            }
            foreach (var item in mappingRows.Where(x => WorkbookUtils.IsSpecialRowEmpty(x) == false))
            {
                // Each non-empty mapping row becomes a worksheet cell keyed by its top row index.
                // Remove(0, 1) drops the first character of the formula in the row's first cell,
                // and the second cell's value gives the location name.
                var worksheetCell = new WorksheetCell()
                {
                    ID = item.TopRowIndex,
                    SheetLocation = Convert.ToString(((CellRange)item[0, 0]).Formula).Remove(0, 1),
                    LocationName = Convert.ToString(((CellRange)item[0, 1]).Value)
                };

                wcl.Add(worksheetCell);
            }
            foreach (var item in wmList)
            {
                var mapping = InitHelper.CopyFrom(new RenveFen.Data.WorksheetMapping(), item);
                wml.Add(mapping);
            }
            // Adds the year's column at colIndex. colIndex is a local int copy, so advancing it
            // here leaves localGrid.colIndex unchanged. Only the last year's column takes the
            // Delete flag from deleteColumn.
            Action<int> wireUpDynamicColumns = delegate(int index)
            {
                TaxYear taxYear = taxYearList[index];

                string columnName = taxYear.Description;

                var addDeleteColumn = new AddDeleteColumn()
                {
                    Add = addColumn,
                    Delete = false
                };

                if (index == taxYearList.Count - 1)
                {
                    addDeleteColumn.Delete = deleteColumn;
                }

                var taxYearSimple = InitHelper.CopyFrom(new RenveFen.Data.TaxYear(), taxYear);

                CreateHelper.AddColumn<decimal>(cl, colIndex++, columnName, 70, Column.ColumnTypes.Currency, 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable, new LocalData(addDeleteColumn, taxYearSimple));
            };

            // For each year the column is added before the header and currency cells, since those
            // find their column by the year's description.
            foreach (TaxYear taxYear in taxYearList)
            {
                int index = taxYearList.IndexOf(taxYear);

                wireUpDynamicColumns(index);

                setTotalsForEachDynamicColumn(taxYear);

                addTaxYearHeaderCell(taxYear);

                addCurrencyCodeCell(taxYear);
            }

            #region CalculationGroup_CTLA_totalCalcItemIDs
           
            int cTLA_totalCalcItemItemID = (from x in localGrid.parentDbContext.Set<CalculationItem>() where x.GroupID == 10 && x.DisplayText == "Total" select x.CalculationItemID).Single();
            #endregion

            #region CalculationGroup_CTLG_totalCalcItemIDs



            int cTLG_totalCalcItemID = (from x in localGrid.parentDbContext.Set<CalculationItem>() where x.GroupID == 16 && x.DisplayText == "Total" select x.CalculationItemID).Single();
            #endregion

            #region Source of CalculationGroup
            CalculationGroup sourceCalculationGroup = calcGroup;
            List<CalculationItem> sourceCalculationItemList = calcItemList;
            #endregion




            List<CTLOBItem> obCTLItems = localGrid.obCTLItems;
            // Found by name, so a "Totals" column must already be in cl when this method runs.
            int totalsColumnIndex = cl.ColumnIndex("Totals");

            int m = 0;
            LocalData ld = null;
            bool wroteCurrencies = false;
            int erIndex = 0;
            List<CellList> erTable = new List<CellList>();
            decimal grandTotal = decimal.Zero;

            foreach (var calcItem in calcItemList)
            {
                // m is the item's 1-based position in the group; CTL_H rows from the fifth on can
                // be deleted.
                m++;

                // Each row gets its own cell list; the header cells added above stay in the list
                // the LocalGrid held on entry.
                cellList = new CellList();

                // For CTL_C the label is always read-only; otherwise it is read-only when the grid
                // is not editable, the next calculation is locked or the role is capture-only.
                CreateHelper.AddCell(cellList, localGrid.cl.ColumnIndex("Item"), calcItem.DisplayText, null, null, null, CellType.XmlText, calcItem.CalculationItemID, (calcGroup.GroupCode == "CTL_C") ? true : (!localGrid.editable | localGrid.nextCalcLocked | localGrid.captureOnly));

                CreateHelper.AddCell(cellList, totalsColumnIndex, obCTLItems.FilterCTLOBItemTotal(calcGroup.CalculationGroupID, calcItem.CalculationItemID), StyleName.CurrencyTotal, null, null, CellType.Decimal, null, true);

                // One value cell per CTL/OB history item of this group and item, placed in the
                // column named by the item's tax year.
                obCTLItems.FilterHistoryByGroupAndItem(taxYearList, calcGroup.CalculationGroupID, calcItem.CalculationItemID).ForEach(
                 itlItem => {

                     var colName = taxYearList.FirstOrDefault(y => y.TaxYearID == itlItem.TaxYearID).Description;
                     var itlItemSimple = InitHelper.CopyFrom(new RenveFen.Data.CTLInfo(), itlItem);
                     ld = new LocalData(itlItemSimple);

                     // Editable cells are enterable, and a non-zero editable value is marked as
                     // manually modified: 0 stays EnterableCurrency while 250 becomes
                     // EnterableCurrencyManuallyModified.
                     StyleName cellStyle = (editable ? StyleName.EnterableCurrency : StyleName.Currency);

                     if (editable && itlItem.Value != decimal.Zero)
                     {
                         cellStyle = StyleName.EnterableCurrencyManuallyModified;
                     }

                     bool bypass = false;

                     if (calcGroup.GroupCode == "CTL_C")
                     {
                         // Position of this cell's year in taxYearList, compared below with the
                         // position of the year named by the item label.
                         int yearIndexLimit = taxYearList.IndexOf(taxYearList.Single(x => x.Description == colName));

                         // For CTL_C the row label is itself a tax year description; the cell is
                         // skipped from the row's own year column on (the + 1), as in CTLLogic.BuildCalculation.cs,
                         // so the row's own year never shows a value.
                         if (taxYearList.IndexOf(taxYearList.Single(x => x.Description == calcItem.DisplayText)) + 1 > yearIndexLimit)
                         {
                             bypass = true;
                         }
                     }
                     if (!bypass)
                     {
                         CreateHelper.AddCell(cellList, cl.ColumnIndex(colName), itlItem.Value, cellStyle, null, null, CellType.XmlDecimal, itlItem.CTLOBItemID, !editable, null, null, null, null, IndicatorAlignment.None, null, ld);
                     }

                     // The total is added even when the cell is bypassed, so a CTL_C year total
                     // includes values that its column does not show.
                     totals[itlItem.TaxYearID] += itlItem.Value;
                     if (calcGroup.GroupCode == "CTL_H")
                     {
                         ppTotals[itlItem.TaxYearID] += itlItem.Value;
                     }
                 });

                // Create a calc group source context (copy it into new object with only desired properties) and local data from it

                RenveFen.Data.CalculationGroup calculationGroupSimple = InitHelper.CopyFrom(new RenveFen.Data.CalculationGroup(), sourceCalculationGroup);

                RenveFen.Data.CalculationItem calcItemSimple = InitHelper.CopyFrom(new RenveFen.Data.CalculationItem(), calcItem);

                bool skipIndicatorBar = false;

                // CTL_A, CTL_B, CTL_C and CTL_I skip the indicator bar; every group passes on its
                // own sign rules.
                if (calcGroup.GroupCode == "CTL_A" || calcGroup.GroupCode == "CTL_B" || calcGroup.GroupCode == "CTL_C" || calcGroup.GroupCode == "CTL_I")
                {
                    skipIndicatorBar = true;
                }
                Validate validate = new Validate()
                {
                    Skip = skipIndicatorBar,
                    EnforceSign = calcGroup.EnforceSign,
                    NegativeNumbers = calcGroup.NegativeNumbers
                };
                AddDelete addDelete = new AddDelete();
                if (calcGroup.GroupCode == "CTL_H")
                {
                    // Delete needs m above 4. With editable set and the next calculation unlocked,
                    // the fifth item (m = 5) can be deleted but the fourth cannot. Other groups
                    // keep an empty AddDelete.
                    var delete = m > 4 & editable && !nextCalcLocked;
                    addDelete = new AddDelete()
                    {
                        Add = (editable && !nextCalcLocked) & addDeleteAllowed,
                        Delete = delete & addDeleteAllowed
                    };
                }

                // ld is reused: the value cells already took their own local data, and now ld
                // carries the row's group, item, validation and add/delete data.
                ld = new LocalData(calculationGroupSimple, calcItemSimple, validate, addDelete);

                // wire up row to its worksheet calcGroup (rows below)

                CreateHelper.AddRow(rl, localGrid.currentRow++, null, true, null, true, calcGroup.CalculationGroupID, calcGroup.GroupCode, calcItem.CalculationItemID, calcItem.Sequence, null, cellList, null, ld);
            }

            // The worksheet cell and mapping lists go into gl as nested lists.
            gl.Add(wcl);
            gl.Add(wml);

            // The workbook is flagged as not updated once the group's rows are built.
            localGrid.wb.IsWorkbookUpdated = false;
           
        }
    }
}
