/*
 * Writes the grid rows for one calculation group into a RowList. The rows are a leading currency
 * or carried-over row, then a group row, then one row per calculation item in Sequence order.
 * erTable, erIndex, wroteCurrencies, currentRow and cellList are passed by ref, so consecutive
 * calls share one running row counter, consume erTable rows in order and write the currency row
 * once. Totals and per-tax-year history come from the CTL item filters, and each row carries a
 * LocalData with annotation, copied group and item data, and validation settings. Group CTL_H
 * instead gets a summary row built from ppTotals, placed in a slot reserved before its items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;

using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;

namespace RenveFen.Logic
{
  public static partial class CTLLogic
  {

    /// <summary>
    /// Each row added takes the current value of currentRow and then increments it. The exception
    /// is the CTL_H summary, which reuses the index held in spacerIndex. The number of rows one
    /// call adds therefore depends on the group code and the item count.
    /// </summary>
    private static void WriteCalculationItemsWithGroup(
      List<CellList> erTable,
      ref int erIndex,
      CalculationGroup calcGroup,
      ref bool wroteCurrencies, ref int currentRow, ref CellList cellList, RowList rl,
      List<CalculationItem> calcItemList,
      List<TaxYear> taxYearList,
      List<CTLItem> thisCTLItems,
      CellWriter cl,
      FilingCurrency fc,
      List<string> roles,
      List<CalcReviewComment> reviewComments, List<CompanyJournal> companyJournals, List<TaxJournalItem> journalItems,
      Dictionary<int, decimal> ppTotals)
    {
      // After the currency row has been written, each later call starts with a read-only header
      // row holding the next erTable row, or a bare header row once erTable is used up.
      if (wroteCurrencies)
      {
        if (erIndex < erTable.Count)
        {
          cellList = new CellList();
          // AddRange copies the cells into a fresh list, so cells added to cellList later do not
          // change the list stored in erTable.
          cellList.AddRange(erTable[erIndex++]);

          // dummy row
          _ = rl.AddRow(currentRow++, cellList: cellList, isHeader: true, isReadOnly: true);
        }
        else
        {
          _ = rl.AddRow(currentRow++, isHeader: true);
        }
      }
      else
      {
        // The currency row puts fc.CurrencyCode in the Totals column and in one column per tax
        // year, found by the tax year's Description. Only this row sets canAddRows.
        CellList currencyCells = new CellList();
        currencyCells.AddCell<string>(cl.ColumnIndex("Totals"), fc.CurrencyCode, StyleName.Currency, isReadOnly: true);
        taxYearList.ForEach(taxYear => { currencyCells.AddCell<string>(cl.ColumnIndex(taxYear.Description), fc.CurrencyCode, StyleName.Currency, isReadOnly: true); });
        cellList = currencyCells;
        _ = rl.AddRow(currentRow++, isHeader: true, isReadOnly: true, canAddRows: true, cellList: cellList);
        // Setting the ref flag sends every later call for this grid down the erTable branch
        // instead.
        wroteCurrencies = true;
      }

      bool hasItems = false;
      int spacerIndex = 0;
      bool hasComments = false;

      // desc
      if (calcGroup.GroupCode != "CTL_H")
      {
        // Non-CTL_H groups start a fresh list with the group label. CTL_H gets its label in the
        // summary row built at the end.
        cellList = new CellList();
        cellList.AddCell(
          cl.ColumnIndex("Item"), calcGroup.DisplayText, StyleName.Label, null, null, CellType.group, calcGroup.CalculationGroupID,
          isReadOnly: true);
      }

      // OrderBy is deferred, so calcItems is evaluated again by each Any() call and by the foreach
      // below.
      var calcItems = calcItemList.FilterByGroup(calcGroup.CalculationGroupID).OrderBy(ci => ci.Sequence);
      if (calcItems.Any())
      {
        hasItems = true;
        // For CTL_H with items, the current row index is reserved now and skipped, so the summary
        // row written last lands above the item rows.
        if (calcGroup.GroupCode == "CTL_H")
        {
          // add empty row
          spacerIndex = currentRow++;
        }
      }
      else if (calcGroup.GroupCode == "CTL_C")
      {
        // CTL_C without items is still written as a header group, and it gets no group total,
        // journal icon or comment cells.
        hasItems = true;
      }
      else
      {
        // The group-level zoom icon is added only for CTL_K groups that have at least one journal
        // item in this group.
        if (
           calcGroup.GroupCode == "CTL_K" &&
           journalItems.FilterByCalculationGroup(calcGroup.CalculationGroupID).Count > 0)
        {
          cellList.AddCell(
            cl.ColumnIndex("SpacerJournalDetails"),
            "zoom",
            null, null, null,
            CellType.guid,
            calcGroup.CalculationGroupID,
            isReadOnly: true,
            toolTip: "Click icon to view journal entries");
        }

        hasComments = false;
        CalcReviewComment crc = reviewComments.FilterByGroup(calcGroup.CalculationGroupID);
        // A CreatedByUserID of 0 means the group has no comment. Otherwise the marker reads
        // comments or comments_closed, depending on IsClosed.
        if (crc.CreatedByUserID != 0)
        {
          hasComments = true;
          string kind = "comments";
          if (crc.IsClosed)
          {
            kind = "comments_closed";
          }
          cellList.AddCell(
            cl.ColumnIndex("SpacerReviewComment"),
            kind,
            null, null, null,
            CellType.comment,
            calcGroup.CalculationGroupID,
            isReadOnly: true);
        }

        // Aggregate

        var activityTotal = thisCTLItems.FilterFCCTLItemTotal(calcGroup.CalculationGroupID);
        // The group total is the CTL item total filtered by group only. It goes in the Totals
        // column styled as a cross total.
        cellList.AddCell(
          cl.ColumnIndex("Totals"),
          activityTotal,
          StyleName.Data,
          null, null,
          CellType.number_2,
          isReadOnly: true,//summary
          htmlClass: "CrossTotal");
        // add history

        int index = 0;
        // Lambdas cannot capture ref parameters, so the ref cellList is copied to a local before
        // ForEach. Both names refer to the same list.
        CellList totalCells = cellList;
        thisCTLItems.FilterHistoryByGroup(taxYearList, calcGroup.CalculationGroupID).ForEach(fcTotal =>
        {
          // For each history entry, the column comes from the matching tax year's Description. The
          // value is recomputed as the group total restricted to that tax year ID.
          totalCells.AddCell(
            cl.ColumnIndex(taxYearList.FilterItem(fcTotal.TaxYearID).Description),
            thisCTLItems.FilterFCCTLItemTotal(calcGroup.CalculationGroupID, null, fcTotal.TaxYearID),
            null, null, null,
            CellType.number_2,
            isReadOnly: true,//summary read only
            htmlClass: "CrossTotal");
          index++;
        }
        );
      }

      if (calcGroup.GroupCode != "CTL_H")
      {
        // Non-CTL_H groups also consume the next erTable row, appending its cells after the
        // group's own cells.
        if (erIndex < erTable.Count)
        {
          cellList.AddRange(erTable[erIndex++]);
        }

        bool hasReviewComments = false;
        // Reviewer, Approver and External Reviewer roles may always add comments, while Preparer
        // roles may do so only when a comment already exists. For example, a Preparer on a group
        // without a comment gets AddReviewComments false.
        if (roles.Contains("Reviewer")
         || roles.Contains("Approver")
         || roles.Contains("Approver")
         || roles.Contains("External Reviewer"))
        {
          // always add
          hasReviewComments = true;
        }
        else if (roles.Contains("Preparer (Capture Only)")
              || roles.Contains("Preparer"))
        {
          if (hasComments)
          {
            hasReviewComments = true;
          }
        }

        Annotation annotation = new()
        {
          ReviewComments = hasComments,
          AddReviewComments = hasReviewComments
        };

        // The entity group is copied into the data-layer CalculationGroup type that LocalData
        // takes.
        RenveFen.Data.CalculationGroup cg = InitHelper.CopyFrom(new RenveFen.Data.CalculationGroup(), calcGroup);
        RenveFen.Data.CompanyJournal? companyJournal = null;

        if (cg.Code == "CTL_K")
        {
          // CTL_K rows carry the JN_14 company journal, copied into the data-layer type.
          CompanyJournal journal = companyJournals.FilterItem("JN_14");
          companyJournal = InitHelper.CopyFrom(new RenveFen.Data.CompanyJournal(), journal);
        }

        bool skip = false;
        // Validation is skipped for groups CTL_A, CTL_B, CTL_C and CTL_I. EnforceSign and
        // NegativeNumbers are still taken from the group.
        if (calcGroup.GroupCode == "CTL_A"
         || calcGroup.GroupCode == "CTL_B"
         || calcGroup.GroupCode == "CTL_C"
         || calcGroup.GroupCode == "CTL_I")
        {
          skip = true;
        }

        RenveFen.Data.Validate validate = new()
        {
          Skip = skip,
          EnforceSign = calcGroup.EnforceSign,
          NegativeNumbers = calcGroup.NegativeNumbers,
        };

        LocalData cellData = new(annotation, cg, companyJournal, validate);

        // The group row is a header only when hasItems is set, meaning the group has items or is
        // CTL_C. Groups with no items are written as plain read-only rows.
        _ = rl.AddRow(currentRow++, cellList: cellList, isHeader: hasItems, isReadOnly: true,
          calculationGroupId: calcGroup.CalculationGroupID,
          groupCode: calcGroup.GroupCode,
          xmlGenerators: cellData);
      }

      if (calcItems.Any())
      {
        var ld = new LocalData();
        foreach (CalculationItem calcItem in calcItems)
        {
          /// add activity
          cellList = new CellList();
          // Each item row starts with the item label, tagged with the item ID so the cell
          // identifies the item rather than the group.
          cellList.AddCell(
            cl.ColumnIndex("Item"),
            calcItem.DisplayText,
            null, null, null,
            CellType.item,
            calcItem.CalculationItemID,
            isReadOnly: true);

          // add total
          var itemTotal = thisCTLItems.FilterFCCTLItemTotal(calcGroup.CalculationGroupID, calcItem.CalculationItemID);
          // The item total filters by both group ID and item ID.
          cellList.AddCell(
            cl.ColumnIndex("Totals"),
            itemTotal,
            StyleName.Data,
            null, null,
            CellType.number_2,
            isReadOnly: true,//summary
            htmlClass: "CrossTotal");

          hasComments = false;
          // The item's comment marker uses the same CreatedByUserID and IsClosed rules as the
          // group, but it is tagged with the item ID.
          CalcReviewComment crc2 = reviewComments.FilterByItem(calcGroup.CalculationGroupID, calcItem.CalculationItemID);
          if (crc2.CreatedByUserID != 0)
          {
            hasComments = true;
            string kind = "comments";
            if (crc2.IsClosed)
            {
              kind = "comments_closed";
            }
            cellList.AddCell(
              cl.ColumnIndex("SpacerReviewComment"),
              kind,
              null, null, null,
              CellType.comment,
              calcItem.CalculationItemID,
              isReadOnly: true);
          }

          int index = 0;
          CellList itemCells = cellList;
          // Unlike the group row, these per-year cells take each history entry's Value directly
          // instead of recomputing a total.
          thisCTLItems.FilterHistoryByGroupAndItem(
            taxYearList, calcGroup.CalculationGroupID, calcItem.CalculationItemID).ForEach(item =>
            {
              //  add each items
              itemCells.AddCell(cl.ColumnIndex(taxYearList.FilterItem(item.TaxYearID).Description),
                 item.Value,
                 null, null, null,
                 CellType.number_2,
                 isReadOnly: true, //SUBSID Link in overview page
                 htmlClass: "CrossTotal");
              index++;
            }
          );

          // The same role rules apply per item, with hasComments reset above for each item.
          bool hasReviewComments = false;
          if (roles.Contains("Reviewer")
           || roles.Contains("Approver")
           || roles.Contains("Approver")
           || roles.Contains("External Reviewer"))
          {
            // always add
            hasReviewComments = true;
          }
          else if (roles.Contains("Preparer (Capture Only)")
                || roles.Contains("Preparer"))
          {
            if (hasComments)
            {
              hasReviewComments = true;
            }
          }

          Annotation annotation = new()
          {
            ReviewComments = hasComments,
            AddReviewComments = hasReviewComments
          };

          RenveFen.Data.CalculationGroup cg = InitHelper.CopyFrom(new RenveFen.Data.CalculationGroup(), calcGroup);
          RenveFen.Data.CalculationItem ci = InitHelper.CopyFrom(new RenveFen.Data.CalculationItem(), calcItem);
          RenveFen.Data.CompanyJournal? companyJournal = null;

          if (cg.Code == "CTL_K")
          {
            CompanyJournal journal = companyJournals.FilterItem("JN_14");
            companyJournal = InitHelper.CopyFrom(new RenveFen.Data.CompanyJournal(), journal);
          }

          bool skip = false;
          if (calcGroup.GroupCode == "CTL_A"
           || calcGroup.GroupCode == "CTL_B"
           || calcGroup.GroupCode == "CTL_C"
           || calcGroup.GroupCode == "CTL_I")
          {
            skip = true;
          }

          RenveFen.Data.Validate validate = new()
          {
            Skip = skip,
            EnforceSign = calcGroup.EnforceSign,
            NegativeNumbers = calcGroup.NegativeNumbers,
          };

          // An item row's LocalData also carries the copied item. Every item row is marked as a
          // header.
          ld = new(annotation, cg, ci, companyJournal, validate);

          _ = rl.AddRow(currentRow++,
            isHeader: true,
            isReadOnly: true,
            calculationGroupId: calcGroup.CalculationGroupID,
            groupCode: calcGroup.GroupCode,
            calculationItemId: calcItem.CalculationItemID,
            cellList: cellList,
            xmlGenerators: ld);
        }
      }

      if (calcGroup.GroupCode == "CTL_H")
      {
        cellList = cellList = new CellList();
        cellList.AddCell(cl.ColumnIndex("Item"), calcGroup.DisplayText, StyleName.Label, null, null, CellType.group, calcGroup.CalculationGroupID, isReadOnly: true);
        // The CTL_H total sums ppTotals across tax years. For example, {3: 100, 4: 50} puts 150 in
        // Totals, and 100 and 50 in the columns of tax years 3 and 4.
        decimal total = ppTotals.Sum(kvp => kvp.Value);
        cellList.AddCell(cl.ColumnIndex("Totals"), total, StyleName.Data, null, null, CellType.number_2, isReadOnly: true, htmlClass: "CrossTotal");   // summary

        // prior year totals
        foreach (KeyValuePair<int, decimal> pp in ppTotals)
        {
          // Each ppTotals key is a tax year ID, looked up in taxYearList to find the column for
          // its Description.
          string desc = taxYearList.FilterItem(pp.Key).Description;
          int column = cl.ColumnIndex(desc);
          cellList.AddCell(column, pp.Value, StyleName.Data, null, null, CellType.number_2, isReadOnly: true);
        }

        RenveFen.Data.CalculationGroup cg = InitHelper.CopyFrom(new RenveFen.Data.CalculationGroup(), calcGroup);
        // The summary row always skips validation and carries no annotation or journal.
        RenveFen.Data.Validate validate = new()
        {
          Skip = true,
        };

        LocalData cellData = new(cg, validate);

        // Written at spacerIndex rather than currentRow, so it fills the slot reserved before the
        // items and does not advance the counter.
        _ = rl.AddRow(spacerIndex,
          isHeader: true,
          isReadOnly: true,
          calculationGroupId: calcGroup.CalculationGroupID,
          groupCode: calcGroup.GroupCode,
          cellList: cellList,
          xmlGenerators: cellData);
      }
    }
  }
}
