/*
 * Lays out the grid rows for one CTL calculation group on the shared view model: a group row, then
 * one row per calculation item with a cell per tax year, plus either a currency and tax-year
 * header row or a blank row from AddTaxAmountTotals. Both methods place rows at the class-level
 * currentRow counter and advance it, so rows appear in the order the methods are called.
 * BuildCalculation fills vm.cellList for each row before passing it to vm.rl.AddRow. While doing
 * so it adds each drawn value into vm.totals per tax year, and for CTL_H also into vm.ppTotals,
 * which it then sums into that group's header row. CTL_H reserves its header row index first and
 * fills it last, while CTL_C matches item labels against tax year descriptions to decide which
 * columns to draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Utilities;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;
using StyleName = RenveFen.Data.Grid.StyleName;

namespace RenveFen.Logic
{
    public static partial class CTLLogic
    {
        /// <summary>
        /// Writes the column header row while wroteCurrencies is false, otherwise a row with no
        /// cell list at the next index; either way currentRow advances by one.
        /// </summary>
        private static void AddTaxAmountTotals(IRenveFenViewModel vm, CalculationGroup calcGroup)
        {
            // wroteCurrencies is shared class state, so after the header has been written every
            // later call only adds the empty row.
            if (wroteCurrencies)
            {
                vm.rl.AddRow(currentRow++, null, true, null, null, null, null);
            }
            else
            {
                vm.cellList = new CellList();
                // The Totals column header shows the currency code, and each tax year column is
                // located by ColumnIndex on the year's Description, so the grid's column names are
                // expected to equal those descriptions.
                vm.cellList.AddCell<string>(vm.cl.ColumnIndex("Totals"), vm.lc.CurrencyCode, StyleName.Header);
                vm.taxYearList.ForEach(hist =>
                {
                    vm.cellList.AddCell(vm.cl.ColumnIndex(hist.Description), hist.Description,
                        StyleName.Header);
                });

                // The row index is taken and advanced before the flag is set, so rows built by the
                // next BuildCalculation call land below this header.
                vm.rl.AddRow(currentRow++, null, true, true, true, null, null, null, null, null, vm.cellList);
                wroteCurrencies = true;
            }
        }

        /// <summary>
        /// Mutates and returns the same view model: vm.rl gains rows, vm.cellList is left holding
        /// the last row's cells, and vm.totals and vm.ppTotals hold the values added here.
        /// </summary>
        private static IRenveFenViewModel BuildCalculation(IRenveFenViewModel vm, CalculationGroup calcGroup)
        {
            // Becomes true when the group has items or is CTL_C; it is passed as the third AddRow
            // argument of the group row only, while item rows always pass true there.
            bool addLine = false;
            int localRow = 0;
            // Records whether a review comment exists for the row being built, and feeds that
            // row's Annotation and the Preparer permission rule. For a group that has items it
            // stays false at group level, because the group comment lookup runs only in the
            // no-items branch.
            bool detailLineAdded = false;

            // This is a deferred query, so the OrderBy runs again each time filteredItems is
            // enumerated: by both Any() calls and by the foreach below.
            var filteredItems = vm.calcItemList
                .FilterByGroup(calcGroup.CalculationGroupID)
                .OrderBy(ci => ci.Sequence);

            // CTL_H builds its group row at the end, once ppTotals is filled, so no group cell
            // is added here.
            vm.cellList = new CellList();
            // The group label starts the group row's cell list, and the no-items branch below
            // appends to this same list, so group-level values land on the group row.
            if (calcGroup.GroupCode != "CTL_H")
            {
                vm.cellList.AddCell(vm.cl.ColumnIndex("Item"), calcGroup.DisplayText, StyleName.SubTitle, null, null,
                    CellType.Comment, calcGroup.CalculationGroupID, !vm.editable || vm.nextCalcLocked || vm.captureOnly);
            }

            // Reserves the CTL_H header row index now, with or without items. Because currentRow
            // moves on past it, the item rows come after it, and the row is filled in at the end
            // of the method.
            if (calcGroup.GroupCode == "CTL_H") localRow = currentRow++;
            if (filteredItems.Any())
            {
                addLine = true;
                // CTL_C rebuilds the query from vm.calcItemList ordered by DisplayText descending,
                // replacing the Sequence ordering rather than adding to it.
                if (calcGroup.GroupCode == "CTL_C")
                {
                    filteredItems = vm.calcItemList
                                                .FilterByGroup(calcGroup.CalculationGroupID)
                                                .OrderByDescending(ci => ci.DisplayText);
                }
            }
            else if (calcGroup.GroupCode == "CTL_C")
            {
                // An empty CTL_C group still sets addLine but gets no total or tax year cells,
                // because the group-level value branch below is skipped for it.
                addLine = true;
            }
            else
            {
                // With no items, the group row itself carries the values: for CTL_K a journal zoom
                // icon when any journal entries are tied to the group, then a review comment icon,
                // the cross total and one value per tax year.
                if (calcGroup.GroupCode == "CTL_K" && vm.journalItems.FilterByCalculationGroup(calcGroup.CalculationGroupID).Count > 0)
                {
                    vm.cellList.AddCell(vm.cl.ColumnIndex("SpacerJournalDetails"), "zoom", null, null, null,
                        CellType.JournalEntryViewPop, calcGroup.CalculationGroupID, true,
                        toolTipText: "Click icon to view journal entries");
                }
                detailLineAdded = false;
                // The lookup result is tested only through CreatedByUserID, and a value of 0 is
                // treated as no comment recorded; a closed comment switches the icon name to
                // comments_closed.
                var reviewComment = vm.reviewComments.FilterByGroup(calcGroup.CalculationGroupID);
                if (reviewComment.CreatedByUserID != 0)
                {
                    detailLineAdded = true;
                    var img = "comments";
                    if (reviewComment.IsClosed)
                    {
                        img = "comments_closed";
                    }
                    vm.cellList.AddCell(vm.cl.ColumnIndex("SpacerReviewComment"),
                        img, null, null, null,
                        CellType.ReviewComment,
                        calcGroup.CalculationGroupID, true);
                }
                // Group-wide total from thisCTLItems, tagged with the identifier CrossTotal and
                // always passed true as the flag argument.
                var totalTaxReported = vm.thisCTLItems.FilterCTLItemTotal(calcGroup.CalculationGroupID);
                vm.cellList.AddCell(vm.cl.ColumnIndex("Totals"), totalTaxReported, StyleName.Bold, null, null,
                    CellType.CTLItem, null, true, identifier: "CrossTotal");
                // Columns here are picked by position: the nth history entry goes to the column
                // named TaxYearNames[n], so the order FilterHistoryByGroup returns must line up
                // with TaxYearNames. Unlike item cells, these values are not added to vm.totals.
                int index = 0;
                vm.thisCTLItems
                    .FilterHistoryByGroup(vm.taxYearList, calcGroup.CalculationGroupID)
                    .ForEach(itlItem =>
                    {
                        vm.cellList.AddCell(vm.cl.ColumnIndex(TaxYearNames[index++]), itlItem.Value, StyleName.Bold,
                            null, null, CellType.CTLItem, null, !calcGroup.Locked);
                    });
            }

            // CTL_H skips this because its group row is written at the reserved localRow after all
            // item rows are built.
            if (calcGroup.GroupCode != "CTL_H")
            {
                var reviewComments = false;
                // Reviewer, Approver and External Reviewer may always add review comments; the two
                // Preparer roles may only when a comment already exists on this row; any other
                // role gets false.
                if (vm.roles.Contains("Reviewer") || vm.roles.Contains("Approver") || vm.roles.Contains("Approver") ||
                    vm.roles.Contains("External Reviewer"))
                {
                    reviewComments = true;
                }
                else if (vm.roles.Contains("Preparer (Capture Only)") || vm.roles.Contains("Preparer"))
                {
                    if (detailLineAdded)
                    {
                        reviewComments = true;
                    }
                }

                var annotation = new Annotation
                {
                    ReviewComments = detailLineAdded,
                    AddReviewComments = reviewComments
                };
                // The row carries a new Data.CalculationGroup populated from calcGroup by
                // InitHelper.CopyFrom rather than the entity object itself.
                var group = InitHelper.CopyFrom(new Data.CalculationGroup(), calcGroup);
                Data.CompanyJournal journal = null;
                if (group.Code == "CTL_K")
                {
                    // CTL_K rows carry the company journal with code JN_14; every other group
                    // passes null for the journal.
                    CompanyJournal companyJournal = vm.companyJournals.FilterItem("JN_14");
                    journal = InitHelper.CopyFrom(new Data.CompanyJournal(), companyJournal);
                }
                var skipValidation = false;
                // Validation is skipped for CTL_A, CTL_B, CTL_C and CTL_I; every other group has
                // its EnforceSign and NegativeNumbers settings applied.
                if (calcGroup.GroupCode == "CTL_A" || calcGroup.GroupCode == "CTL_B" || calcGroup.GroupCode == "CTL_C" || calcGroup.GroupCode == "CTL_I")
                {
                    skipValidation = true;
                }
                var validate = new Validate
                {
                    Skip = skipValidation,
                    EnforceSign = calcGroup.EnforceSign,
                    NegativeNumbers = calcGroup.NegativeNumbers
                };

                var row = new LocalData(annotation, group, journal, validate);
                // The group row takes the next currentRow and carries the group ID and code, with
                // no item ID or sequence.
                vm.rl.AddRow(currentRow++, null, addLine, null, true, calcGroup.CalculationGroupID, calcGroup.GroupCode,
                    null, null, null, vm.cellList, null, row);
            }

            // Enumerates the query again, so this matches the earlier Any() result as long as
            // vm.calcItemList has not changed in between.
            var currencyItems = filteredItems.Any();

            if (currencyItems)
            {
                // This initial value is replaced per drawn cell and again by the row-level
                // LocalData before each item row is added.
                var rowData = new LocalData();
                var detailCount = 0;

                // Maps each item to the tax year column names already filled on its row, so a
                // second history entry for the same year is skipped.
                Dictionary<CalculationItem,List<string>> itemHasYear = new Dictionary<CalculationItem, List<string>>();
                foreach (var calcItem in filteredItems)
                {
                    detailCount++;
                    vm.cellList = new CellList();

                    // CTL_C item labels always pass true as the flag argument; other groups use
                    // the same edit-state expression as the group label.
                    if (calcGroup.GroupCode == "CTL_C")
                    {
                        vm.cellList.AddCell(vm.cl.ColumnIndex("Item"), calcItem.DisplayText, null, null, null,
                            CellType.Text, calcItem.CalculationItemID, true);
                    }
                    else
                    {
                        vm.cellList.AddCell(vm.cl.ColumnIndex("Item"), calcItem.DisplayText, null, null, null,
                            CellType.Text, calcItem.CalculationItemID, !vm.editable || vm.nextCalcLocked || vm.captureOnly);
                    }

                    detailLineAdded = false;
                    // detailLineAdded is reset per item so one item's comment does not carry over
                    // to the next row; CreatedByUserID 0 again means no comment.
                    var reviewComment = vm.reviewComments.FilterByItem(calcGroup.CalculationGroupID, calcItem.CalculationItemID);
                    if (reviewComment.CreatedByUserID != 0)
                    {
                        detailLineAdded = true;
                        var img = "comments";
                        if (reviewComment.IsClosed)
                        {
                            img = "comments_closed";
                        }
                        vm.cellList.AddCell(vm.cl.ColumnIndex("SpacerReviewComment"), img, null, null, null,
                            CellType.ReviewComment,
                            calcItem.CalculationItemID, true);
                    }

                    var totalTaxReported =
                        vm.thisCTLItems.FilterCTLItemTotal(calcGroup.CalculationGroupID, calcItem.CalculationItemID);
                    vm.cellList.AddCell(vm.cl.ColumnIndex("Totals"), totalTaxReported, StyleName.Bold, null, null,
                        CellType.CTLItem, null, true, identifier: "CrossTotal");

                    int index = 0;
                    // History entries for this group and item across vm.taxYearList; each becomes
                    // one cell in the column named by its tax year's Description.
                    List<CTLItem> calcGroupHistory = vm.thisCTLItems
                        .FilterHistoryByGroupAndItem(vm.taxYearList, calcGroup.CalculationGroupID, calcItem.CalculationItemID);

                    itemHasYear[calcItem] = new List<string>();
                    foreach (var itlItem in calcGroupHistory)
                    {

                        // The column name is the Description of the tax year whose TaxYearID
                        // matches the entry.
                        var tyItem = vm.taxYearList.FirstOrDefault(ty => ty.TaxYearID == itlItem.TaxYearID);
                        string colName = tyItem.Description;
                        // The continue also skips the vm.totals and vm.ppTotals updates, so a
                        // repeated year is neither shown nor totalled. Example: two entries for
                        // the same year worth 100 and 40 put only 100 on the row and in the
                        // totals.
                        if (!itemHasYear[calcItem].Contains(colName))
                        {
                            itemHasYear[calcItem].Add(colName);
                        }
                        else
                        {
                            continue;
                        }

                        // Previous-period value used to pick the Changed style. When the direct
                        // lookup by current group and item IDs finds nothing (CreatedByUserID 0),
                        // the item and group are matched by Code in the previous-period lists and
                        // three more combinations are tried in order: current group with previous
                        // item, previous group with current item, then previous group with
                        // previous item. The first hit wins.
                        var prevItem = vm.prevCTLItems.FilterByGroupTaxYearAndCalculationItem(calcGroup.CalculationGroupID, itlItem.TaxYearID,
                            calcItem.CalculationItemID);
                        if (prevItem.CreatedByUserID == 0)
                        {
                            // When no previous item shares the Code, a new CalculationItem is
                            // used, so the lookups run with its default CalculationItemID.
                            var prevCalcItem = vm.prevCalcItemList.FirstOrDefault(pci => pci.Code == calcItem.Code) ?? new CalculationItem();
                            var prevCalcGroup = vm.prevCalcGroupList.FilterByCode(calcGroup.GroupCode);

                            prevItem = vm.prevCTLItems.FilterByGroupTaxYearAndCalculationItem(calcGroup.CalculationGroupID, itlItem.TaxYearID,
                                prevCalcItem.CalculationItemID);
                            if (prevItem.CreatedByUserID == 0)
                            {
                                prevItem = vm.prevCTLItems.FilterByGroupTaxYearAndCalculationItem(prevCalcGroup.CalculationGroupID, itlItem.TaxYearID,
                                    calcItem.CalculationItemID);
                            }

                            if (prevItem.CreatedByUserID == 0)
                            {
                                prevItem = vm.prevCTLItems.FilterByGroupTaxYearAndCalculationItem(prevCalcGroup.CalculationGroupID, itlItem.TaxYearID,
                                    prevCalcItem.CalculationItemID);
                            }

                        }

                        // Each cell gets its own LocalData carrying a CTLInfo populated from the
                        // history entry.
                        var ctlInfo = InitHelper.CopyFrom(new Data.CTLInfo(), itlItem);
                        rowData = new LocalData(ctlInfo);

                        // Mapping metadata and detail for this CTL item, looked up by type CTL,
                        // empty subtype and CTLItemID, feed GetMappingDisplayInfo below.
                        var match5471 = vm.itlMetaList.FilterByItemTypeSubtypeAndID("CTL", string.Empty, itlItem.CTLItemID);
                        var detailMatch5471 = vm.wmList.FilterDetail("CTL", string.Empty, itlItem.CTLItemID);



                        if (calcGroup.GroupCode == "CTL_C")
                        {                            
                            var hideCell = false;
                            // Both Single calls need exactly one tax year with that Description or
                            // they throw. The cell is hidden when the column's index is at or
                            // before the item's own year (itemIndex + 1 > columnIndex) or when the
                            // item is not the current tax year. Example: with the item's year at
                            // index 1, column 1 gives 2 > 1 and is hidden, while column 2 gives 2
                            // > 2, false, and is shown when the item's label is thisTaxYear's
                            // Description.
                            if (calcGroup.GroupCode == "CTL_C")
                            {
                                int historyCount = vm.taxYearList.IndexOf(vm.taxYearList.Single(t => t.Description == colName));
                                if (vm.taxYearList.IndexOf(vm.taxYearList.Single(t => t.Description == calcItem.DisplayText)) + 1 > historyCount)
                                {
                                    hideCell = true;
                                }
                                if (vm.thisTaxYear.Description != calcItem.DisplayText)
                                {
                                    hideCell = true;
                                }
                            }


                            if (!hideCell)
                            {  
                                // Editable cells start at BackgroundChanged and become Changed
                                // when the value differs from its comparison. With no previous
                                // item, the comparison is the opening-balance row in
                                // vm.db.CTLOBItem for vm.obCTL's header with the same group, item
                                // and year, and with no such row any nonzero value counts as
                                // changed. Example: 150 against a previous 100 gives Changed,
                                // while 0 with no previous item and no opening row stays
                                // BackgroundChanged. Read-only views use Normal.
                                StyleName firstColumn = vm.editable ? StyleName.BackgroundChanged : StyleName.Normal;

                                if (vm.editable)
                                {
                                    if (prevItem.CreatedByUserID == 0)
                                    {
                                        var obCTL = vm.db.CTLOBItem
                                                                     .FirstOrDefault(y => y.CTLOBHeaderID == vm.obCTL.CTLOBHeaderID &&
                                                                     y.CalculationGroupID == itlItem.CalculationGroupID &&
                                                                     y.CalculationItemID == itlItem.CalculationItemID &&
                                                                     y.TaxYearID == itlItem.TaxYearID);

                                        if (obCTL != null)
                                        {
                                            if (itlItem.Value != obCTL.Value) firstColumn = StyleName.Changed;
                                        }
                                        else
                                        {
                                            if (itlItem.Value != 0.00m) firstColumn = StyleName.Changed;
                                        }
                                    }
                                    else
                                    {
                                        if (itlItem.Value != prevItem.Value) firstColumn = StyleName.Changed;
                                    }
                                }

                                // GetMappingDisplayInfo decides whether the cell is shown as a
                                // file field. When it is, the returned style, flag, tooltip and
                                // attachment text are used; otherwise firstColumn and !vm.editable
                                // are used. Read-only views pass Normal in place of the computed
                                // style.
                                var (fileField, delete, style, itemText, toolTipText) =
                                    vm.editable
                                        ? GlobalLogic.GetMappingDisplayInfo(true, firstColumn, match5471, detailMatch5471,
                                            vm.mappingRows, vm.percentageFormat)
                                        : GlobalLogic.GetMappingDisplayInfo(false, StyleName.Normal, match5471,
                                            detailMatch5471, vm.mappingRows, vm.percentageFormat);
                                if (fileField)
                                {

                                    vm.cellList.AddCell(vm.cl.ColumnIndex(colName), itlItem.Value, style, null, null,
                                        CellType.File, itlItem.CTLItemID, delete,
                                        toolTipText: toolTipText, attachFile: itemText, localData: rowData);
                                }
                                else
                                {
                                    vm.cellList.AddCell(vm.cl.ColumnIndex(colName), itlItem.Value, firstColumn, null, null,
                                        CellType.File, itlItem.CTLItemID, !vm.editable, localData: rowData);
                                }
                            }
                            else if (calcItem.TaxYearID.Value == vm.thisTaxYear.TaxYearID)
                            {
                                // Hidden cells of an item whose TaxYearID is the current year: the
                                // current year's own column becomes a Calculated CTLItem cell with
                                // the flag true, while other columns get the same changed-style
                                // and mapping treatment as visible cells.
                                if (itlItem.TaxYearID == vm.thisTaxYear.TaxYearID)
                                {
                                    vm.cellList.AddCell(vm.cl.ColumnIndex(colName), itlItem.Value, StyleName.Calculated, null, null,
                                           CellType.CTLItem, itlItem.CTLItemID, true, localData: rowData);

                                }
                                else
                                {
                                    StyleName firstColumn = vm.editable ? StyleName.BackgroundChanged : StyleName.Normal;

                                    if (vm.editable)
                                    {
                                        if (prevItem.CreatedByUserID == 0)
                                        {
                                            var obCTL = vm.db.CTLOBItem
                                                                         .FirstOrDefault(y => y.CTLOBHeaderID == vm.obCTL.CTLOBHeaderID &&
                                                                         y.CalculationGroupID == itlItem.CalculationGroupID &&
                                                                         y.CalculationItemID == itlItem.CalculationItemID &&
                                                                         y.TaxYearID == itlItem.TaxYearID);

                                            if (obCTL != null)
                                            {
                                                if (itlItem.Value != obCTL.Value) firstColumn = StyleName.Changed;
                                            }
                                            else
                                            {
                                                if (itlItem.Value != 0.00m) firstColumn = StyleName.Changed;
                                            }
                                        }
                                        else
                                        {
                                            if (itlItem.Value != prevItem.Value) firstColumn = StyleName.Changed;
                                        }
                                    }

                                    var (fileField, delete, style, itemText, toolTipText) =
                                        vm.editable
                                            ? GlobalLogic.GetMappingDisplayInfo(true, firstColumn, match5471, detailMatch5471,
                                                vm.mappingRows, vm.percentageFormat)
                                            : GlobalLogic.GetMappingDisplayInfo(false, StyleName.Normal, match5471,
                                                detailMatch5471, vm.mappingRows, vm.percentageFormat);
                                    if (fileField)
                                    {

                                        vm.cellList.AddCell(vm.cl.ColumnIndex(colName), itlItem.Value, style, null, null,
                                            CellType.File, itlItem.CTLItemID, delete,
                                            toolTipText: toolTipText, attachFile: itemText, localData: rowData);
                                    }
                                    else
                                    {
                                        vm.cellList.AddCell(vm.cl.ColumnIndex(colName), itlItem.Value, firstColumn, null, null,
                                            CellType.File, itlItem.CTLItemID, !vm.editable, localData: rowData);
                                    }
                                }
                            }
                            else
                            {
                                // For items of other years, only the column-position test is
                                // repeated. Columns after the item's own year are drawn in
                                // Calculated style, which mapping info can still turn into file
                                // fields; columns up to and including that year get no cell.
                                var hideReported = false;
                                if (calcGroup.GroupCode == "CTL_C")
                                {
                                    int historyReported = vm.taxYearList.IndexOf(vm.taxYearList.Single(t => t.Description == colName));
                                    if (vm.taxYearList.IndexOf(vm.taxYearList.Single(t => t.Description == calcItem.DisplayText)) + 1 > historyReported)
                                    {
                                        hideReported = true;
                                    }
                                }

                                if (!hideReported)
                                {
                                    var style = StyleName.Calculated;
                                    var (fileField, delete, nStyle, itemText, toolTipText) =
                                        GlobalLogic.GetMappingDisplayInfo(vm.editable, style, match5471, detailMatch5471,
                                            vm.mappingRows, vm.percentageFormat);
                                    if (fileField)
                                    {

                                        vm.cellList.AddCell(vm.cl.ColumnIndex(colName), itlItem.Value, nStyle, null, null,
                                            CellType.File, itlItem.CTLItemID, delete,
                                            toolTipText: toolTipText, attachFile: itemText, localData: rowData);
                                    }
                                    else
                                    {
                                        vm.cellList.AddCell(vm.cl.ColumnIndex(colName), itlItem.Value, style, null, null,
                                            CellType.File, itlItem.CTLItemID, true, localData: rowData);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Non-CTL_C groups draw every history entry with the same
                            // changed-style comparison and mapping rules used for visible CTL_C
                            // cells.
                            StyleName firstColumn = vm.editable ? StyleName.BackgroundChanged : StyleName.Normal;

                            if (vm.editable)
                            {
                                if (prevItem.CreatedByUserID == 0)
                                {
                                    var obCTL = vm.db.CTLOBItem
                                                                 .FirstOrDefault(y => y.CTLOBHeaderID == vm.obCTL.CTLOBHeaderID &&
                                                                 y.CalculationGroupID == itlItem.CalculationGroupID &&
                                                                 y.CalculationItemID == itlItem.CalculationItemID &&
                                                                 y.TaxYearID == itlItem.TaxYearID);

                                    if (obCTL != null)
                                    {
                                        if (itlItem.Value != obCTL.Value) firstColumn = StyleName.Changed;
                                    }
                                    else
                                    {
                                        if (itlItem.Value != 0.00m) firstColumn = StyleName.Changed;
                                    }
                                }
                                else
                                {
                                    if (itlItem.Value != prevItem.Value) firstColumn = StyleName.Changed;
                                }
                            }

                            var (fileField, delete, style, itemText, toolTipText) =
                                vm.editable
                                    ? GlobalLogic.GetMappingDisplayInfo(true, firstColumn, match5471, detailMatch5471,
                                        vm.mappingRows, vm.percentageFormat)
                                    : GlobalLogic.GetMappingDisplayInfo(false, StyleName.Normal, match5471,
                                        detailMatch5471, vm.mappingRows, vm.percentageFormat);
                            if (fileField)
                            {

                                vm.cellList.AddCell(vm.cl.ColumnIndex(colName), itlItem.Value, style, null, null,
                                    CellType.File, itlItem.CTLItemID, delete,
                                    toolTipText: toolTipText, attachFile: itemText, localData: rowData);
                            }
                            else
                            {
                                vm.cellList.AddCell(vm.cl.ColumnIndex(colName), itlItem.Value, firstColumn, null, null,
                                    CellType.File, itlItem.CTLItemID, !vm.editable, localData: rowData);
                            }
                        }
                        // Runs for every entry that passed the duplicate check, including CTL_C
                        // entries whose cell was hidden, so their values still count in vm.totals.
                        // The totals are keyed by TaxYearID and keep growing across every group
                        // built on this vm. CTL_H values also go into vm.ppTotals, which the CTL_H
                        // header row sums at the end.
                        vm.totals[itlItem.TaxYearID] = vm.totals[itlItem.TaxYearID] + itlItem.Value;
                        if (calcGroup.GroupCode == "CTL_H")
                        {
                            vm.ppTotals[itlItem.TaxYearID] = vm.ppTotals[itlItem.TaxYearID] + itlItem.Value;
                        }
                        index++;
                    }

                    // The same role rule as the group row, applied with this item's own
                    // detailLineAdded.
                    var reviewComments2 = false;
                    if (vm.roles.Contains("Reviewer") || vm.roles.Contains("Approver") || vm.roles.Contains("Approver") ||
                        vm.roles.Contains("External Reviewer"))
                    {
                        reviewComments2 = true;
                    }
                    else if (vm.roles.Contains("Preparer (Capture Only)") || vm.roles.Contains("Preparer"))
                    {
                        if (detailLineAdded)
                        {
                            reviewComments2 = true;
                        }
                    }

                    var annotation2 = new Annotation
                    {
                        ReviewComments = detailLineAdded,
                        AddReviewComments = reviewComments2
                    };
                    var group2 = InitHelper.CopyFrom(new Data.CalculationGroup(), calcGroup);
                    var item = InitHelper.CopyFrom(new Data.CalculationItem(), calcItem);
                    Data.CompanyJournal journal2 = null;
                    if (group2.Code == "CTL_K")
                    {
                        CompanyJournal companyJournal = vm.companyJournals.FilterItem("JN_14");
                        journal2 = InitHelper.CopyFrom(new Data.CompanyJournal(), companyJournal);
                    }
                    var skipValidation2 = false;
                    if (calcGroup.GroupCode == "CTL_A" || calcGroup.GroupCode == "CTL_B" || calcGroup.GroupCode == "CTL_C" || calcGroup.GroupCode == "CTL_I")
                    {
                        skipValidation2 = true;
                    }
                    var validate2 = new Validate
                    {
                        Skip = skipValidation2,
                        EnforceSign = calcGroup.EnforceSign,
                        NegativeNumbers = calcGroup.NegativeNumbers
                    };

                    // Only CTL_H item rows get add and delete settings; item rows of other groups
                    // pass null.
                    AddDelete addDelete = null;
                    if (calcGroup.GroupCode == "CTL_H")
                    {
                        // detailCount includes the current item, so Delete is offered from the
                        // fifth item of the group onward. Example: with six items, rows 5 and 6
                        // may be deleted and rows 1 to 4 never. Add is offered on every CTL_H item
                        // row that is editable, not nextCalcLocked and has addDeleteAllowed.
                        var allowDelete = detailCount > 4 && vm.editable && !vm.nextCalcLocked;
                        addDelete = new AddDelete
                        {
                            Add = (vm.editable && !vm.nextCalcLocked) && vm.addDeleteAllowed,
                            Delete = allowDelete && vm.addDeleteAllowed
                        };
                    }
                    // Replaces the per-cell rowData with row-level data; cells already added keep
                    // the LocalData instances they were given.
                    rowData = new LocalData(annotation2, group2, item, journal2, validate2, addDelete);
                    // Item rows pass true as the third argument and add the item ID and Sequence
                    // to the group ID and code.
                    vm.rl.AddRow(currentRow++, null, true, null, true, calcGroup.CalculationGroupID, calcGroup.GroupCode,
                        calcItem.CalculationItemID, calcItem.Sequence, null, vm.cellList, null, rowData);
                }
            }

            // Built after the items so that ppTotals includes them. ppTotal sums every entry in
            // vm.ppTotals, so any values it held before this call are included as well.
            if (calcGroup.GroupCode == "CTL_H")
            {
                vm.cellList = new CellList();
                vm.cellList.AddCell(vm.cl.ColumnIndex("Item"), calcGroup.DisplayText, StyleName.SubTitle, null, null,
                    CellType.Comment, calcGroup.CalculationGroupID, !vm.editable || vm.nextCalcLocked || vm.captureOnly);
                var ppTotal = vm.ppTotals.Sum(kvp => kvp.Value);
                vm.cellList.AddCell(vm.cl.ColumnIndex("Totals"), ppTotal, StyleName.Bold, null, null,
                    CellType.CTLItem, null, true, identifier: "CrossTotal");

                // One bold cell per ppTotals key, placed in the column named by that tax year's
                // Description and identified as PPTotal| plus the ID, for example PPTotal|12 for
                // tax year ID 12.
                foreach (var pp in vm.ppTotals)
                {
                    var year = vm.taxYearList.FilterItem(pp.Key).Description;
                    var colNum = vm.cl.ColumnIndex(year);
                    vm.cellList.AddCell(colNum, pp.Value, StyleName.Bold, null, null, CellType.CTLItem, null, true,
                        identifier: "PPTotal|" + pp.Key);
                }



                var group3 = InitHelper.CopyFrom(new Data.CalculationGroup(), calcGroup);
                // The header row always skips validation and offers Add under the same conditions
                // as the item rows, with Delete left at its default.
                var validate3 = new Validate
                {
                    Skip = true
                };
                var addDelete2 = new AddDelete()
                {
                    Add = (vm.editable && !vm.nextCalcLocked) && vm.addDeleteAllowed,

                };


                var row2Data = new LocalData(group3, validate3, addDelete2);
                // Uses the localRow index reserved at the start instead of currentRow, so the
                // header sits above its item rows and the counter does not advance again.
                vm.rl.AddRow(localRow, null, true, null, true, calcGroup.CalculationGroupID, calcGroup.GroupCode, null,
                    null, null, vm.cellList, null, row2Data);
            }

            return vm;
        }
    }
}
