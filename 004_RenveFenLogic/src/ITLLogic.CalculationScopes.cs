/*
 * Builds grid rows, columns and header cells for an ITL calculation sheet from framework entities.
 * AddCalculationItemRow writes one row per calculation item, reading and updating shared state
 * through imd.ilz. That row holds an item cell, a totals cell and one amount cell per tax-year
 * history entry, plus row data carrying copies of the group and item, validation settings and
 * add/delete flags. While writing the amount cells it adds each one to per-year running totals.
 * CalculationDataScope holds the lists, flags and running totals that its methods fill: groups,
 * worksheet cells, mappings, tax-year columns and header cells. Amount cells find their column by
 * the tax year's Description, which AddTaxYearColumn uses as the column name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SpreadsheetGear;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Utilities;
using Column = RenveFen.Data.Grid.Column;
using TaxYear = RenveFen.Data.TaxYear;
using FrameworkModel = RenveFen.Framework.Model;

namespace RenveFen.Logic
{
    public static partial class ITLLogic
    {
        private sealed partial class CalculationItemRowScope
        {
            internal void AddCalculationItemRow(FrameworkModel.Entities.CalculationItem calcItem)
            {
                // The counter is raised before anything else, so the delete check further down
                // sees this row already counted: the first row sees 1.
                count++;
                // Each row gets a new CellList; the cells of earlier rows stay with the list
                // already passed to AddRow.
                imd.ilz.cellList = new CellList();
                if (imd.calcGroup.GroupCode == "ITL_C")
                {
                    // Item cells in the ITL_C group are always read-only, whatever the edit flags.
                    CreateHelper.AddCell(imd.ilz.cellList, imd.ilz.cl.ColumnIndex("Item"), calcItem.DisplayText, null, null, null, CellType.Text, calcItem.CalculationItemID, true);
                }
                else
                {
                    // The non-short-circuit | evaluates all three flags, but the result matches
                    // ||: the cell is read-only if the sheet is not editable, the next calculation
                    // is locked, or the sheet is capture-only.
                    bool readOnly = !imd.ilz.editable | imd.ilz.nextCalcLocked | imd.ilz.captureOnly;
                    CreateHelper.AddCell(imd.ilz.cellList, imd.ilz.cl.ColumnIndex("Item"), calcItem.DisplayText, null, null, null, CellType.Text, calcItem.CalculationItemID, readOnly);
                }

                // The totals cell is always read-only and shows the sum that FilterITLOBItemTotal
                // computes for this group and item.
                decimal total = FrameworkModel.EnumerableFilter.FilterITLOBItemTotal(imd.ilz.obITLItems, imd.calcGroup.CalculationGroupID, calcItem.CalculationItemID);
                CreateHelper.AddCell(imd.ilz.cellList, imd.ilz.cl.ColumnIndex("Totals"), total, StyleName.Total, null, null, CellType.Total, null, true);

                int index = 0;
                FrameworkModel.EnumerableFilter.FilterHistoryByGroupAndItem(imd.ilz.obITLItems, imd.ilz.taxYearList, imd.calcGroup.CalculationGroupID, calcItem.CalculationItemID).ForEach(itlItem =>
                {
                    // The year's Description picks the column, so it must match a column name
                    // created by AddTaxYearColumn.
                    string description = imd.ilz.taxYearList.FirstOrDefault(y => y.TaxYearID == itlItem.TaxYearID).Description;
                    ITLInfo itlInfo = InitHelper.CopyFrom(new ITLInfo(), itlItem);
                    ld = new LocalData(new IXmlGenerator[] { itlInfo });
                    // Editable non-zero amounts are highlighted, editable zeros are plain
                    // editable, and every amount on a non-editable sheet is read-only. For
                    // example, an editable 250 gets EditableAmountHighlighted, and an editable 0
                    // gets EditableAmount.
                    StyleName style = imd.ilz.editable ? StyleName.EditableAmount : StyleName.ReadOnlyAmount;
                    if (imd.ilz.editable && itlItem.Value != decimal.Zero)
                    {
                        style = StyleName.EditableAmountHighlighted;
                    }
                    // The cell carries its own LocalData holding a copy of the history item, and
                    // is keyed by ITLOBItemID.
                    CreateHelper.AddCell(imd.ilz.cellList, imd.ilz.cl.ColumnIndex(description), itlItem.Value, style, null, null, CellType.Amount, itlItem.ITLOBItemID, !imd.ilz.editable, null, null, null, null, null, ld);
                    // Every amount adds into its year's running total, and ITL_H amounts also add
                    // into ppTotals. Both dictionaries need the year's key already present before
                    // += runs.
                    imd.ilz.totals[itlItem.TaxYearID] += itlItem.Value;
                    if (imd.calcGroup.GroupCode == "ITL_H")
                    {
                        imd.ilz.ppTotals[itlItem.TaxYearID] += itlItem.Value;
                    }
                    index++;
                });

                CalculationGroup calculationGroup = InitHelper.CopyFrom(new CalculationGroup(), imd.calcGroup);
                CalculationItem calculationItem = InitHelper.CopyFrom(new CalculationItem(), calcItem);
                bool skipValidation = false;
                // Rows in groups ITL_A, ITL_B, ITL_C and ITL_I carry Skip = true in their
                // validation data.
                if (imd.calcGroup.GroupCode == "ITL_A" || imd.calcGroup.GroupCode == "ITL_B" || imd.calcGroup.GroupCode == "ITL_C" || imd.calcGroup.GroupCode == "ITL_I")
                {
                    skipValidation = true;
                }
                Validate validate = new Validate
                {
                    Skip = skipValidation,
                    EnforceSign = imd.calcGroup.EnforceSign,
                    NegativeNumbers = imd.calcGroup.NegativeNumbers
                };
                // Rows outside ITL_H keep a default AddDelete.
                AddDelete addDelete = new AddDelete();
                if (imd.calcGroup.GroupCode == "ITL_H")
                {
                    // & binds tighter than &&, so this reads (count > 4 & editable) &&
                    // !nextCalcLocked. On an editable, unlocked sheet the fourth row gets false
                    // and the fifth gets true.
                    bool canDelete = count > 4 & imd.ilz.editable && !imd.ilz.nextCalcLocked;
                    addDelete = new AddDelete
                    {
                        Add = (imd.ilz.editable && !imd.ilz.nextCalcLocked) & imd.ilz.addDeleteAllowed,
                        Delete = canDelete & imd.ilz.addDeleteAllowed
                    };
                }
                ld = new LocalData(new IXmlGenerator[] { calculationGroup, calculationItem, validate, addDelete });
                // The row takes the current row index, then currentRow moves on by one for the
                // next row.
                CreateHelper.AddRow(imd.ilz.rl, imd.ilz.currentRow++, null, true, null, true, imd.calcGroup.CalculationGroupID, imd.calcGroup.GroupCode, calcItem.CalculationItemID, calcItem.Sequence, null, imd.ilz.cellList, null, ld);
            }
        }

        /// <summary>
        /// Holds the shared state for building one calculation grid: output lists, tax years, edit
        /// flags, running totals and source entity lists.
        /// </summary>
        private sealed class CalculationDataScope
        {
            public XmlList gl;
            public XmlList wcl;
            public XmlList wml;
            public List<FrameworkModel.Entities.TaxYear> taxYearList;
            public bool addColumn;
            public bool deleteColumn;
            public ColumnList cl;
            public int colIndex;
            /// <summary>
            /// The running totals are keyed by TaxYearID. ResetTotals puts a zero entry into both
            /// totals and ppTotals for a year.
            /// </summary>
            public Dictionary<int, decimal> totals;
            public Dictionary<int, decimal> ppTotals;
            public CellList cellList;
            public RowList rl;
            public FrameworkModel.Entities.Currency fc;
            public List<FrameworkModel.Entities.CalculationItem> calcItemList;
            public List<FrameworkModel.Entities.TaxJournalItem> journalItems;
            public List<FrameworkModel.Entities.CalcReviewComment> reviewComments;
            public List<FrameworkModel.ITLItem> thisITLItems;
            public List<FrameworkModel.ITLItem> prevITLItems;
            public List<FrameworkModel.Entities.CalculationGroup> prevCalcGroupList;
            public FrameworkModel.Entities.TaxYear lastTaxYear;
            public List<FrameworkModel.Entities.ExcelMeta> itlMetaList;
            public string[] roles;
            public List<FrameworkModel.Entities.CompanyJournal> companyJournals;
            public List<FrameworkModel.Entities.CalculationItem> prevCalcItemList;
            public FrameworkModel.ITLOBHeader obITL;
            public FrameworkModel.Entities.TaxYear thisTaxYear;
            public FrameworkModel.Entities.Currency lc;
            public bool editable;
            public bool nextCalcLocked;
            public bool captureOnly;
            public List<FrameworkModel.Entities.WorksheetMapping> wmList;
            public FrameworkModel.Entities.Company thisCompany;
            public FrameworkModel.Entities.TaxPeriod thisTaxPeriod;
            public DateTime fcValidDate;
            public FrameworkModel.IRenveFenDbContext db;
            public List<IRange> mappingRows;
            public string percentageFormat;
            public bool addDeleteAllowed;

            internal void AddGroup(FrameworkModel.Entities.Group item)
            {
                Group group = InitHelper.CopyFrom(new Group(), item);
                gl.Add(group);
            }

            internal void AddWorksheetCell(IRange item)
            {
                // Special rows that WorkbookUtils reports as empty add nothing.
                if (!WorkbookUtils.IsSpecialRowEmpty(item))
                {
                    int row = item.Row;
                    // The first character of the first cell's formula is dropped, so "=Sheet1!B4"
                    // becomes "Sheet1!B4".
                    string sheetLocation = Convert.ToString(item.Cells[0, 0].Formula).Remove(0, 1);
                    string locationName = Convert.ToString(item.Cells[0, 1].Value);
                    WorksheetCell worksheetCell = new WorksheetCell
                    {
                        ID = row,
                        SheetLocation = sheetLocation,
                        LocationName = locationName
                    };
                    wcl.Add(worksheetCell);
                }
            }

            internal void AddWorksheetMapping(FrameworkModel.Entities.WorksheetMapping item)
            {
                WorksheetMapping mapping = InitHelper.CopyFrom(new WorksheetMapping(), item);
                wml.Add(mapping);
            }

            internal void AddTaxYearColumn(int index)
            {
                FrameworkModel.TaxYear taxYear = taxYearList[index];
                string description = taxYear.Description;
                AddDeleteColumn addDeleteColumn = new AddDeleteColumn
                {
                    Add = addColumn,
                    Delete = false
                };
                // Every column takes Add from addColumn, but only the last tax year's column can
                // be deleted. With three years, columns 0 and 1 get Delete = false, and column 2
                // gets deleteColumn.
                if (index == taxYearList.Count - 1)
                {
                    addDeleteColumn.Delete = deleteColumn;
                }
                TaxYear yearData = InitHelper.CopyFrom(new TaxYear(), taxYear);
                LocalData columnData = new LocalData(new IXmlGenerator[] { addDeleteColumn, yearData });
                // The year's Description becomes the column name that later cell lookups use.
                // colIndex moves past this column after it is added.
                CreateHelper.AddColumn<decimal>(cl, colIndex++, description, 70, Column.ColumnTypes.Data, 50, 10, null, null, null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable, columnData);
            }

            internal void ResetTotals(FrameworkModel.Entities.TaxYear taxYear)
            {
                totals[taxYear.TaxYearID] = decimal.Zero;
                ppTotals[taxYear.TaxYearID] = decimal.Zero;
            }

            internal void AddTaxYearHeaderCell(FrameworkModel.Entities.TaxYear taxYear)
            {
                string headerText = string.Format("{0}\nDR / (CR)", taxYear.Description);
                // The header cell's ID is the negated TaxYearID, so year 12 gives -12. The "\n"
                // puts "DR / (CR)" on a second line under the year.
                CreateHelper.AddCell<string>(cellList, cl.ColumnIndex(taxYear.Description), headerText, StyleName.ColumnHeader, null, null, CellType.ColumnHeader, taxYear.TaxYearID * -1, true);
            }

            internal void AddTaxYearSecondHeaderCell(FrameworkModel.Entities.TaxYear taxYear)
            {
                string headerText = string.Format("{0}\nDR / (CR)", taxYear.Description);
                // This builds the same header text, style and negated ID as AddTaxYearHeaderCell.
                CreateHelper.AddCell<string>(cellList, cl.ColumnIndex(taxYear.Description), headerText, StyleName.ColumnHeader, null, null, CellType.ColumnHeader, taxYear.TaxYearID * -1, true);
            }

            internal void AddCurrencyCell(FrameworkModel.Entities.TaxYear taxYear)
            {
                // The local currency code goes into this year's column as a read-only currency
                // header cell.
                CreateHelper.AddCell<string>(cellList, cl.ColumnIndex(taxYear.Description), lc.CurrencyCode, StyleName.CurrencyHeader, null, null, null, null, true);
            }
        }

        private sealed partial class CalculationSectionScope
        {
            public bool wroteCurrencies;
            public int erIndex;
            public List<CellList> erTable;
            public int currentRow;
            public decimal grandTotal;
            /// <summary>
            /// This links the section to the CalculationDataScope whose lists and totals it works
            /// with.
            /// </summary>
            public CalculationDataScope dataScope;
        }
    }
}
