/*
 * Lays out one calculation group's block of rows in a grid. A currency row comes first, once per
 * grid, followed by a heading row that carries opening-balance values per tax year, then the
 * group's item rows, which are delegated to CalcItemContext. For the ITL_H group, the heading row
 * goes into a row index reserved before its items are written. The methods share the grid's
 * cellList, currentRow counter, wroteCurrencies flag and per-year totals. AddYearTotal later reads
 * those totals and adds them into grandTotal.
 */
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Utilities;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;

namespace RenveFen.Logic
{
  public static partial class ITLLogic
  {
    private sealed partial class ITLGridContext
    {
      internal void AddCalcGroup(CalculationGroup calcGroup)
      {
        // Only the first group written emits the currency row. Every later group gets a blank
        // visible row instead, which separates it from the previous block.
        if (wroteCurrencies)
          rl.AddRow(currentRow++, visible: true);
        else
        {
          // cellList is a shared field that AddCurrencyCell appends to, so it must be replaced
          // before the ForEach runs.
          cellList = new CellList();
          cellList.AddCell<string>(cl.ColumnIndex("Totals"), lc.CurrencyCode, StyleName.currency_code);

          taxYearList.ForEach(AddCurrencyCell);

          rl.AddRow(currentRow++, null, true, true, true, cells: cellList);
          wroteCurrencies = true;
        }

        // Holds the row index reserved for the ITL_H heading. It stays 0 unless ITL_H has items.
        int calcGroupHRow = 0;
        bool anyCalc;

        // The ITL_H heading is not built here. It is built after its items have been added, using
        // ppTotals.
        if (calcGroup.GroupCode != "ITL_H")
        {
          cellList = new CellList();
          cellList.AddCell(cl.ColumnIndex("Item"), calcGroup.DisplayText, StyleName.heading2_side_bold, type: CellType.Text, linkID: calcGroup.CalculationGroupID, locked: !editable || nextCalcLocked || captureOnly);
        }

        List<CalculationItem> calcItems = calcItemList.FilterByGroup(calcGroup.CalculationGroupID).OrderBy(i => i.SortOrder).ToList();

        // anyCalc decides whether the heading row is visible. Groups with items, and ITL_C, are
        // shown. Any other group with no items gets its values from opening-balance items, and its
        // heading row is added hidden.
        if (calcItems.Any())
        {
          anyCalc = true;
          // Reserving currentRow here puts the ITL_H heading above its item rows, even though that
          // heading is filled in last.
          if (calcGroup.GroupCode == "ITL_H")
            calcGroupHRow = currentRow++;
        }
        else if (calcGroup.GroupCode == "ITL_C")
          anyCalc = true;
        else
        {
          anyCalc = false;
          // The Totals column shows the group's opening-balance total, not a sum of the year cells
          // written below.
          cellList.AddCell(cl.ColumnIndex("Totals"), obITLItems.FilterITLOBItemTotal(calcGroup.CalculationGroupID), StyleName.calc_thousands_italic_sunken_top, type: CellType.Decimal);
          obITLItems.FilterHistoryByGroup(taxYearList, calcGroup.CalculationGroupID).ForEach(itlItem =>
          {
            string yearDescription = taxYearList.FirstOrDefault(y => y.TaxYearID == itlItem.TaxYearID).Description;

            ITLInfo itlInfo = new ITLInfo().CopyFrom(itlItem);
            LocalData ld = new LocalData(itlInfo);

            // For ITL_A, only the item for the last tax year gets a cell and is added to the
            // totals. Items for earlier years are skipped entirely.
            if (calcGroup.GroupCode == "ITL_A")
            {
              if (itlItem.TaxYearID == lastTaxYear.TaxYearID)
              {
                // Once the opening balance is accepted, the cell is locked and uses a non-editable
                // style.
                if (obITL.IsAccepted)
                  cellList.AddCell(cl.ColumnIndex(yearDescription), itlItem.Value, type: CellType.EditableMoney, linkID: itlItem.ITLOBItemID, styleName: StyleName.edit_nc_thousands_italic_sunken_top, locked: true, xmlGenerators: ld);
                else
                {
                  // The style rule is: if not editable, use edit_nc; if editable with a value of
                  // 0, use edit_nr; if editable with a value such as 500, use edit_allow_validate.
                  StyleName styleName = editable ? StyleName.edit_nr : StyleName.edit_nc;
                  if (editable && itlItem.Value != 0)
                  {
                    styleName = StyleName.edit_allow_validate;
                  }
                  cellList.AddCell(cl.ColumnIndex(yearDescription), itlItem.Value, type: CellType.EditableMoney, linkID: itlItem.ITLOBItemID, styleName: styleName, locked: !editable, xmlGenerators: ld);
                }

                // This running total per tax year is what AddYearTotal later writes and adds to
                // grandTotal.
                totals[itlItem.TaxYearID] += itlItem.Value;
              }
            }
            else if (calcGroup.GroupCode == "ITL_B")
            {
              // ITL_B writes every year's item, and those cells are locked once the opening
              // balance is accepted.
              if (obITL.IsAccepted)
                cellList.AddCell(cl.ColumnIndex(yearDescription), itlItem.Value, type: CellType.EditableMoney, linkID: itlItem.ITLOBItemID, styleName: StyleName.edit_nc_thousands_italic_sunken_top, locked: true, xmlGenerators: ld);
              else
              {
                StyleName styleName = editable ? StyleName.edit_nr : StyleName.edit_nc;
                if (editable && itlItem.Value != 0)
                {
                  styleName = StyleName.edit_allow_validate;
                }
                cellList.AddCell(cl.ColumnIndex(yearDescription), itlItem.Value, type: CellType.EditableMoney, linkID: itlItem.ITLOBItemID, styleName: styleName, locked: !editable, xmlGenerators: ld);
              }

              totals[itlItem.TaxYearID] += itlItem.Value;
            }
            else if (calcGroup.GroupCode == "ITL_I")
            {
              // ITL_I cells are locked for non-foreign companies. A foreign company can edit them
              // only when the tax period starts before fcValidDate.
              if (!thisCompany.IsForeign)
                cellList.AddCell(cl.ColumnIndex(yearDescription), itlItem.Value, type: CellType.EditableMoney, linkID: itlItem.ITLOBItemID, styleName: StyleName.edit_nc_thousands_italic_sunken_top, locked: true, xmlGenerators: ld);
              else if (thisTaxPeriod.StartDate < fcValidDate)
              {
                StyleName styleName = editable ? StyleName.edit_nr : StyleName.edit_nc;
                if (editable && itlItem.Value != 0)
                {
                  styleName = StyleName.edit_allow_validate;
                }
                cellList.AddCell(cl.ColumnIndex(yearDescription), itlItem.Value, type: CellType.EditableMoney, linkID: itlItem.ITLOBItemID, styleName: styleName, locked: !editable, xmlGenerators: ld);
              }
              else
                cellList.AddCell(cl.ColumnIndex(yearDescription), itlItem.Value, type: CellType.EditableMoney, linkID: itlItem.ITLOBItemID, styleName: StyleName.edit_nc_thousands_italic_sunken_top, locked: true, xmlGenerators: ld);

              totals[itlItem.TaxYearID] += itlItem.Value;
            }
            else
            {
              // Every other group gets an editable cell for each year, using the same style rule
              // and adding into the totals.
              StyleName styleName = editable ? StyleName.edit_nr : StyleName.edit_nc;
              if (editable && itlItem.Value != 0)
              {
                styleName = StyleName.edit_allow_validate;
              }
              cellList.AddCell(cl.ColumnIndex(yearDescription), itlItem.Value, type: CellType.EditableMoney, linkID: itlItem.ITLOBItemID, styleName: styleName, locked: !editable, xmlGenerators: ld);
              totals[itlItem.TaxYearID] += itlItem.Value;
            }
          });
        }

        if (calcGroup.GroupCode != "ITL_H")
        {
          RenveFen.Data.CalculationGroup newCalcGroup = new RenveFen.Data.CalculationGroup().CopyFrom(calcGroup);
          bool skip = false;
          // Validation is skipped for rows of groups ITL_A, ITL_B, ITL_C and ITL_I. Other groups
          // are validated using their EnforceSign and NegativeNumbers settings.
          if (calcGroup.GroupCode == "ITL_A" || calcGroup.GroupCode == "ITL_B" || calcGroup.GroupCode == "ITL_C" || calcGroup.GroupCode == "ITL_I")
          {
            skip = true;
          }
          Validate validate = new Validate
          {
            Skip = skip,
            EnforceSign = calcGroup.EnforceSign,
            NegativeNumbers = calcGroup.NegativeNumbers
          };
          LocalData ld = new LocalData(newCalcGroup, validate);

          // The row is keyed by GroupCode and grouped by CalculationGroupID, and it always starts
          // expanded.
          rl.AddRow(currentRow++, visible: anyCalc, expanded: true, groupID: calcGroup.CalculationGroupID, key: calcGroup.GroupCode, cells: cellList, xmlGenerators: ld);
        }

        if (calcItems.Any())
        {
          // Each group gets a fresh item context whose count starts at 0. AddCalcItem is then
          // called once per item, in SortOrder order.
          CalcItemContext calcItemContext = new CalcItemContext
          {
            group = new CalcGroupContext { calcGroup = calcGroup, grid = this },
            ld = new LocalData(),
            count = 0
          };
          calcItems.ForEach(calcItemContext.AddCalcItem);
        }

        if (calcGroup.GroupCode == "ITL_H")
        {
          cellList = new CellList();
          cellList.AddCell(cl.ColumnIndex("Item"), calcGroup.DisplayText, StyleName.heading2_side_bold, type: CellType.Text, linkID: calcGroup.CalculationGroupID, locked: !editable || nextCalcLocked || captureOnly);
          // The Totals cell is the sum of all ppTotals values. For example, 100 and 250 give 350.
          // Each year column then receives its own entry.
          decimal totalITLH = ppTotals.Sum(i => i.Value);
          cellList.AddCell(cl.ColumnIndex("Totals"), totalITLH, StyleName.calc_thousands_italic_sunken_top, type: CellType.Decimal);
          foreach (KeyValuePair<int, decimal> ppTotal in ppTotals)
          {
            string yearDescription = taxYearList.FilterItem(ppTotal.Key).Description;
            int column = cl.ColumnIndex(yearDescription);
            cellList.AddCell(column, ppTotal.Value, StyleName.calc_thousands_italic_sunken_top, type: CellType.Decimal);
          }

          RenveFen.Data.CalculationGroup newCalcGroup = new RenveFen.Data.CalculationGroup().CopyFrom(calcGroup);
          Validate validate = new Validate
          {
            Skip = true
          };
          // Adding rows is offered only when the grid is editable, the next calculation is not
          // locked, and addDeleteAllowed is set.
          AddDelete addDelete = new AddDelete
          {
            Add = editable && !nextCalcLocked && addDeleteAllowed
          };
          LocalData ld = new LocalData(newCalcGroup, validate, addDelete);

          // This writes to the row reserved earlier rather than to currentRow, so the heading sits
          // above the item rows already added.
          rl.AddRow(calcGroupHRow, visible: true, expanded: true, groupID: calcGroup.CalculationGroupID, key: calcGroup.GroupCode, cells: cellList, xmlGenerators: ld);
        }
      }

      internal void AddCurrencyCell(TaxYear taxYear)
      {
        // Writes the currency code into the given tax year's column of the shared cellList.
        cellList.AddCell<string>(cl.ColumnIndex(taxYear.Description), lc.CurrencyCode, StyleName.currency_code);
      }

      internal void AddYearTotal(TaxYear taxYear)
      {
        // Writes the year's accumulated total and adds it to grandTotal. Calling this twice for
        // the same year would count it twice in grandTotal.
        cellList.AddCell(cl.ColumnIndex(taxYear.Description), totals[taxYear.TaxYearID], type: CellType.Decimal, styleName: StyleName.formula_right);
        grandTotal += totals[taxYear.TaxYearID];
      }
    }

    /// <summary>
    /// Pairs a group with its grid, so item contexts can reach the grid's shared state.
    /// </summary>
    private sealed class CalcGroupContext
    {
      public CalculationGroup calcGroup;
      public ITLGridContext grid;
    }

    private sealed partial class CalcItemContext
    {
      /// <summary>
      /// Starts at 0 for each group, as set in AddCalcGroup.
      /// </summary>
      public int count;
      public LocalData ld;
      public CalcGroupContext group;
    }
  }
}
