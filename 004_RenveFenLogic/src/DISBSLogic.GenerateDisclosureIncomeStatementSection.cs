using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DevExpress.XtraEditors;
using static RenveFen.Framework.Model.EnumerableFilter;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;

namespace RenveFen.Logic
{
    public static partial class DISBSLogic
    {
#if NOT_YET_COMPILING // private and uncalled; it calls Row.Create(headerRow:...) / AddCell(keyBind:...) forms whose meaning nothing in the repo holds
        /// <summary>
        /// Builds one section's rows: a blank spacer row, a group header row whose cells are filled
        /// only after the loop, then one row per calculation item in Sequence order, with optional
        /// split rows under the first item.
        /// </summary>
        private static IReadOnlyList<Row> GenerateDisclosureIncomeStatementSection(
            string groupCode, 
            DisbsViewTotals totals,
            IReadOnlyList<CalculationGroup> calcGroupList,
            IReadOnlyList<CalculationItem> calcItemList,
            IEnumerable<DISBSItem> disbsItemList,
            bool editable,
            bool nextCalcLocked, 
            bool captureOnly, 
            bool hasPreviousYearLastDISBSView,
            IEnumerable<string> roles,
            ColumnList columnList,
            bool split, 
            DataTable splitItems,
            Func<CalculationItem, bool> skipItemPredicate = null)
        {
            // These totals cover only this section's non-skipped items, and they become the header
            // row's amounts.
            var totalLastYear = 0m;
            var totalThisYear = 0m;

            var calcGroup = calcGroupList.FilterByCode(groupCode);

            var calcItems = calcItemList.FilterByGroup(calcGroup.Id).OrderBy(ci => ci.Sequence);

            // The first row is an empty spacer that sets this section apart from the one before
            // it.
            var rows = new List<Row>() { new Row() };
            var row = new Row()
            {
                AutoResize = true,
                CalculationGroup = calcGroup.Id,
                CalculationGroupCode = calcGroup.GroupCode,
            };
            rows.Add(row);

            foreach (var calcItem in calcItems)
            {
                // Skip items matching the predicate
                if (skipItemPredicate != null && skipItemPredicate(calcItem))
                    continue;

                var disbsItem = disbsItemList.FilterByCalculationGroupAndItem(calcGroup.Id, calcItem.Id);

                // Prior-year cells are editable only when the section is editable and no
                // prior-year view exists to supply them; otherwise the prior-year value is shown
                // as read-only.
                var readOnly = !(editable & !hasPreviousYearLastDISBSView);

                totalThisYear += disbsItem.CurrentYearValue;
                // A missing prior-year value counts as zero in both the section total and the
                // shared totals, so null and zero add up the same way.
                totalLastYear += disbsItem.PreviousYearValue ?? 0m;
                // Totals is optional; when it is given, every non-skipped item in this section is
                // also added to the running tax-expense totals across sections.
                if(totals != null)
                {
                    totals.totalTaxExpenseISThisYear += disbsItem.CurrentYearValue;
                    totals.totalTaxExpenseISLastYear += disbsItem.PreviousYearValue ?? 0m;
                }

                var column = new CellList();

                column.AddCell(
                    columnList.ColumnIndex("Item"),
                    calcItem.DisplayText,
                    null,
                    null,
                    null,
                    CellType.Text,
                    disbsItem.DISBSItemID,
                    !editable | nextCalcLocked | captureOnly);

                column.AddCell(
                    columnList.ColumnIndex("ThisYear"),
                    disbsItem.CurrentYearValue,
                    StyleName.Css223,
                    null,
                    null,
                    CellType.Decimal,
                    disbsItem.DISBSItemID);

                var styleLastYear = readOnly ? StyleName.ReadOnly : StyleName.PriorYear;

                column.AddCell(
                    columnList.ColumnIndex("LastYear"),
                    disbsItem.PreviousYearValue ?? 0m,
                    styleLastYear,
                    null,
                    null,
                    readOnly ? CellType.Decimal : CellType.DecimalEdit,
                    disbsItem.DISBSItemID,
                    readOnly);

                // Only apply the split functionality to the first calcItem (Income Tax Expense)
                if (calcItem.Sequence == 1 & split)
                {
                    // Any of the three roles allows add and delete; a user with none of them sees
                    // neither control.
                    var isPreparer = roles.Contains("Preparer") || roles.Contains("Reviewer") || roles.Contains("Approver");
                    var xmlList = new XmlList("d")
                    {
                        new AddDelete()
                        {
                            Add = !nextCalcLocked & isPreparer,
                        },
                        InitHelper.CopyFrom(new RenveFen.Data.CalculationGroup(), calcGroup),
                        InitHelper.CopyFrom(new RenveFen.Data.CalculationItem(), calcItem),
                    };

                    rows.Add(Row.Create(
                        headerRow:true,
                        calculationGroup:calcGroup.Id,
                        calculationGroupCode:calcGroup.GroupCode,
                        calculationItem:(int?)calcItem.Id,
                        sequence:calcItem.Sequence,
                        cells:column,
                        children:xmlList));
                }
                else
                {
                    rows.Add(Row.Create(
                        headerRow:true,
                        calculationGroup:calcGroup.Id,
                        calculationGroupCode:calcGroup.GroupCode,
                        sequence:calcItem.Sequence,
                        calculationItem:(int?)calcItem.Id,
                        cells:column));
                }

                // Create add/delete for items added to this sub group
                if (calcItem.Sequence == 1 & split)
                {
                    // Split rows are emitted straight after their parent row, in DataTable order,
                    // and carry the parent's item id and sequence, so they stay grouped under it.
                    for (var i = 0; i < splitItems.Rows.Count; i++)
                    {
                        var rw = splitItems.Rows[i];
                        var displayText 
                            = $"- {rw["Item"]}";
                        
                        column = new CellList();

                        // Split item text cells are keyed by SplitItemID rather than by the DISBS
                        // item, and are editable until the next calculation is locked.
                        column.AddCell(
                            columnList.ColumnIndex("Item"),
                            displayText,
                            null, 
                            null,
                            null, 
                            CellType.TextEdit,
                            (int)rw["SplitItemID"],
                            nextCalcLocked);

                        // An empty or DBNull value in the split table becomes 0 here, but the
                        // prior-year split cell below keeps it as null, so a blank prior year
                        // stays blank rather than showing 0.
                        var thisYear = string.IsNullOrEmpty(rw["ThisYear"].ToString())
                            ? 0 : (decimal)rw["ThisYear"];

                        // Split amounts are always read-only here and carry no item id, so they
                        // cannot be edited in the grid.
                        column.AddCell(
                            columnList.ColumnIndex("ThisYear"),
                            thisYear,
                            StyleName.ReadOnly,
                            null,
                            null,
                            CellType.Decimal,
                            null,
                            true);

                        decimal? lastYear = null;
                        if (!string.IsNullOrEmpty(rw["LastYear"].ToString()))
                        {
                            lastYear = (decimal)rw["LastYear"];
                        }
                        column.AddCell(
                            columnList.ColumnIndex("LastYear"),
                            lastYear,
                            StyleName.ReadOnly,
                            null,
                            null,
                            CellType.Decimal,
                            null,
                            true);

                        // A split row whose Sequence is -1 never gets a delete control; a locked
                        // next calculation removes delete from every split row.
                        var showAdd = (int)rw["Sequence"] != -1;

                        if (nextCalcLocked)
                        {
                            showAdd = false;
                        }

                        var isPreparer = roles.Contains("Preparer") || roles.Contains("Reviewer") || roles.Contains("Approver");
                        var xmlList = new XmlList("d")
                        {
                            new AddDelete()
                            {
                                // Add depends only on lock state and role, so every split row
                                // offers add while unlocked, even one that cannot be deleted.
                                Add = !nextCalcLocked & isPreparer,
                                Delete = showAdd & isPreparer
                            },
                        };

                        rows.Add(Row.Create(
                            headerRow:true,
                            calculationGroup:calcGroup.Id,
                            calculationGroupCode:calcGroup.GroupCode,
                            calculationItem:(int?)calcItem.Id,
                            sequence:calcItem.Sequence,
                            cells:column,
                            children:xmlList));
                    }
                }
            }

            var headerColumn = new CellList();
            headerColumn.AddCell(columnList.ColumnIndex("Item"), calcGroup.DisplayText, StyleName.HeaderCenterBold14px, null, null, CellType.Label, calcGroup.Id);
            // KeyBind names such as "<GroupCode>_ThisYearTotal" give the total cells a stable key
            // tied to the group code.
            headerColumn.AddCell(columnList.ColumnIndex("ThisYear"), totalThisYear, StyleName.ThisYearMine, null, null, CellType.Decimal, keyBind:$"{calcGroup.GroupCode}_ThisYearTotal");
            headerColumn.AddCell(columnList.ColumnIndex("LastYear"), totalLastYear, StyleName.ThisYearMine, null, null, CellType.Decimal, keyBind:$"{calcGroup.GroupCode}_LastYearTotal");

            // The header row was added to the list before the loop so it sits above the items, but
            // its totals are only known now, so its cells are assigned last.
            row.Cells = headerColumn;

            return rows;
        }
#endif
    }
}
