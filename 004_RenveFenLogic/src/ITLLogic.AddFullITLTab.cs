/*
 * Builds the cell changes for the full ITL worksheet tab, with one column per tax year plus a
 * total column. AddFullITLTab sets up a CellList, a column index over the tax years and per-year
 * running totals, then hands them to WriteITLSections. That method sends groups ITL_A, ITL_B,
 * ITL_I and ITL_K to the manual writer and every other group to the automatic writer. Both writers
 * add one cell per ITL item and add its FCValue into the shared totals dictionary, so
 * WriteITLTotals must run after all sections.
 */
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
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;

namespace RenveFen.Logic
{
    public static partial class ITLLogic
    {
        /// <summary>
        /// Add main ITL tab
        /// </summary>
        public static List<GridChange> AddFullITLTab(List<TaxYear> taxYearList, List<CalculationGroup> calculationGroupList, List<CalculationGroup> prevCalcGroupList,
            List<CalculationItem> calcItemList, List<CalculationItem> prevCalcItemList, List<ITLItem> itlItems, List<ITLItem> prevITLItems, List<ExcelMeta> itlMetaList, ObITL obITL, string path, string worksheetName, decimal? currencyIncreaseRate)
        {
            var cellList = new CellList();
            // Running per-year sums keyed by TaxYearID, all starting at zero. ToDictionary throws
            // if taxYearList holds a duplicate TaxYearID, and every ITL item summed later must
            // have its TaxYearID here or the += lookup throws.
            Dictionary<int, decimal> totals = taxYearList.ToDictionary(ty => ty.TaxYearID, ty => 0m);
            // Second set of per-year sums that only the automatic writer adds to, and only for
            // ITL_H items.
            Dictionary<int, decimal> ppTotals = taxYearList.ToDictionary(ty => ty.TaxYearID, ty => 0m);

            // Resolves column indexes from tax year descriptions; the section writers and the
            // totals step all place cells through it.
            CellListIndex cl = new CellListIndex(taxYearList);

            // The last accepted tax year, which is the only year ITL_A items are shown for. It
            // must match an entry whenever an ITL_A group has items, because the manual writer
            // reads its TaxYearID.
            TaxYear lastTaxYear = taxYearList.FirstOrDefault(x => x.TaxYearID == obITL.LastAcceptedTaxYearID);

            // The first year flagged Active; in group ITL_C it decides which calculation items
            // count as current-year items.
            TaxYear thisTaxYear = taxYearList.FirstOrDefault(x => x.Active == true);

            // Write report sections
            WriteITLSections(cellList, cl, taxYearList, calculationGroupList, prevCalcGroupList, calcItemList, prevCalcItemList, itlItems, prevITLItems, itlMetaList, obITL, thisTaxYear, lastTaxYear, totals, ppTotals);

            // Write totals
            WriteITLTotals(cellList, cl, taxYearList, totals);

            // Totals are written into the same CellList as the section cells before the whole list
            // is turned into grid changes.
            return cellList.GetGridChanges();
        }

        #region private methods

        /// <summary>
        /// Dispatches each calculation group, in list order, by GroupCode. The manual writer reads
        /// ITL items by group, while the automatic writer reaches them through the group's
        /// calculation items.
        /// </summary>
        private static void WriteITLSections(CellList cellList, CellListIndex cl, List<TaxYear> taxYearList, List<CalculationGroup> calculationGroupList, List<CalculationGroup> prevCalcGroupList,
            List<CalculationItem> calcItemList, List<CalculationItem> prevCalcItemList, List<ITLItem> itlItems, List<ITLItem> prevITLItems, List<ExcelMeta> itlMetaList, ObITL obITL, TaxYear thisTaxYear, TaxYear lastTaxYear,
            Dictionary<int, decimal> totals, Dictionary<int, decimal> ppTotals)
        {
            // Write all data rows

            foreach (CalculationGroup calcGroup in calculationGroupList)
            {
                if (calcGroup.GroupCode == "ITL_A")
                {
                    WriteITLSection_Manual(cellList, cl, taxYearList, prevCalcGroupList,
                                           itlItems, prevITLItems, itlMetaList, calcGroup, lastTaxYear, totals);
                }
                // if ITL_B OR ITL_I OR ITL_K THEN WriteITLSection_Manual
                else if (calcGroup.GroupCode == "ITL_B" || calcGroup.GroupCode == "ITL_I" || calcGroup.GroupCode == "ITL_K")
                {
                    WriteITLSection_Manual(cellList, cl, taxYearList, prevCalcGroupList,
                                           itlItems, prevITLItems, itlMetaList, calcGroup, lastTaxYear, totals);
                }
                else
                {
                    WriteITLSection_Automatic(cellList, cl, taxYearList, calcGroup, prevCalcGroupList, prevITLItems, calcItemList, itlItems, totals, ppTotals, prevCalcItemList, itlMetaList, obITL, thisTaxYear);
                }
            }
        }

        /// <summary>
        /// Writes one cell per ITL item of the group, placed in the column of the item's tax year,
        /// and adds each written value to that year's total.
        /// </summary>
        private static void WriteITLSection_Manual(CellList cellList, CellListIndex cl, List<TaxYear> taxYearList, List<CalculationGroup> prevCalcGroupList,
                                                   List<ITLItem> itlItems, List<ITLItem> prevITLItems, List<ExcelMeta> itlMetaList, CalculationGroup calcGroup, TaxYear lastTaxYear, Dictionary<int, decimal> totals)
        {
            List<ITLItem> items = EnumerableFilter.FilterITLItemsByGroup(itlItems, calcGroup.CalculationGroupID).ToList();

            foreach (ITLItem itlItem in items)
            {
                // Assumes the item's TaxYearID is in taxYearList; otherwise FirstOrDefault returns
                // null and reading Description throws.
                string taxYearDescription = taxYearList.FirstOrDefault(y => y.TaxYearID == itlItem.TaxYearID).Description;

                // Get ITL item from prev FS or current FS
                ITLItem prevItem = EnumerableFilter.FilterByGroupAndTaxYear(prevITLItems, calcGroup.CalculationGroupID, itlItem.TaxYearID);

                // A CreatedByUserID of zero is the test for no match in the previous set. The
                // lookup is then retried with the previous set's group matched by GroupCode rather
                // than by ID.
                if (prevItem.CreatedByUserID == 0)
                {
                    CalculationGroup prevCalcGroup = EnumerableFilter.FilterByCode(prevCalcGroupList, calcGroup.GroupCode);
                    prevItem = EnumerableFilter.FilterByGroupAndTaxYear(prevITLItems, prevCalcGroup.CalculationGroupID, itlItem.TaxYearID);
                }

                // Each cell gets a fresh ITLInfo copied from the item, wrapped in LocalData and
                // passed along as the cell's local data.
                ITLInfo itlInfo = InitHelper.CopyFrom(new ITLInfo(), itlItem);
                LocalData ld = new LocalData(itlInfo);

                if (calcGroup.GroupCode == "ITL_A")
                {
                    // ITL_A shows only the last accepted year. Items for other years get no cell
                    // and add nothing to the totals, so with three tax years only one ITL_A cell
                    // is written.
                    if (itlItem.TaxYearID == lastTaxYear.TaxYearID)
                    {
                        AddDataCell(cellList, cl.ColumnIndex(taxYearDescription), itlItem.FCValue, StyleName.Percent, itlItem.ITLItemID, ld);

                        totals[itlItem.TaxYearID] += itlItem.FCValue;
                    }
                }
                else if (calcGroup.GroupCode == "ITL_B" || calcGroup.GroupCode == "ITL_I" || calcGroup.GroupCode == "ITL_K")
                {
                    // ITL_B, ITL_I and ITL_K write every year's item in percent style and still
                    // add the value to the totals.
                    AddDataCell(cellList, cl.ColumnIndex(taxYearDescription), itlItem.FCValue, StyleName.Percent, itlItem.ITLItemID, ld);

                    totals[itlItem.TaxYearID] += itlItem.FCValue;
                }
                else
                {
                    StyleName styleName = StyleName.DataEntryDP0;

                    // Items listed in itlMetaList as type ITL with an empty subtype get the yellow
                    // data-entry style instead of the plain one.
                    if (EnumerableFilter.FilterByItemTypeSubtypeAndID(itlMetaList, "ITL", string.Empty, itlItem.ITLItemID) != null)
                    {
                        styleName = StyleName.DataEntryDP0YellowBackground;
                    }

                    AddDataCell(cellList, cl.ColumnIndex(taxYearDescription), itlItem.FCValue, styleName, itlItem.ITLItemID, ld);

                    totals[itlItem.TaxYearID] += itlItem.FCValue;
                }
            }
        }

        /// <summary>
        /// Writes groups whose ITL items hang off calculation items. Items are walked in
        /// DisplayOrder, and every ITL item linked to one becomes a cell in its tax year's column
        /// and is added to the totals.
        /// </summary>
        private static void WriteITLSection_Automatic(CellList cellList, CellListIndex cl, List<TaxYear> taxYearList, CalculationGroup calcGroup, List<CalculationGroup> prevCalcGroupList,
            List<ITLItem> prevITLItems, List<CalculationItem> calcItemList, List<ITLItem> itlItems, Dictionary<int, decimal> totals, Dictionary<int, decimal> ppTotals,
            List<CalculationItem> prevCalcItemList, List<ExcelMeta> itlMetaList, ObITL obITL, TaxYear thisTaxYear)
        {
            List<CalculationItem> calcItemsByGroup = calcItemList.Where(c => c.CalculationGroupID == calcGroup.CalculationGroupID)
                                                                 .OrderBy(c => c.DisplayOrder)
                                                                 .ToList();

            foreach (CalculationItem calcItem in calcItemsByGroup)
            {
                // Matches a calculation item of the previous set by the current group ID and the
                // same DisplayText, for when item IDs differ between sets.
                Func<CalculationItem, bool> condition = c => c.CalculationGroupID == calcGroup.CalculationGroupID && c.DisplayText == calcItem.DisplayText;

                foreach (ITLItem itlItem in itlItems.Where(itl => itl.CalculationItemID == calcItem.CalculationItemID))
                {
                    TaxYear taxYear = taxYearList.FirstOrDefault(y => y.TaxYearID == itlItem.TaxYearID);

                    // Get ITL item from prev FS or current FS
                    ITLItem prevItlItem = EnumerableFilter.FilterByGroupTaxYearAndCalculationItem(prevITLItems, calcGroup.CalculationGroupID, itlItem.TaxYearID, calcItem.CalculationItemID);

                    // Fallback order when no previous item is found: current group with the
                    // matched previous calculation item, then previous group (found by GroupCode)
                    // with the current item, then previous group with previous item. Each step
                    // runs only while CreatedByUserID is still zero.
                    if (prevItlItem.CreatedByUserID == 0)
                    {
                        // If no previous calculation item matches, an empty CalculationItem
                        // supplies a default CalculationItemID for the lookups below.
                        CalculationItem prevCalcItem = prevCalcItemList.Where(condition)
                                                                       .FirstOrDefault() ?? new CalculationItem();

                        CalculationGroup prevCalcGroup = EnumerableFilter.FilterByCode(prevCalcGroupList, calcGroup.GroupCode);

                        prevItlItem = EnumerableFilter.FilterByGroupTaxYearAndCalculationItem(prevITLItems, calcGroup.CalculationGroupID, itlItem.TaxYearID, prevCalcItem.CalculationItemID);

                        if (prevItlItem.CreatedByUserID == 0)
                        {
                            prevItlItem = EnumerableFilter.FilterByGroupTaxYearAndCalculationItem(prevITLItems, prevCalcGroup.CalculationGroupID, itlItem.TaxYearID, calcItem.CalculationItemID);
                        }

                        if (prevItlItem.CreatedByUserID == 0)
                        {
                            prevItlItem = EnumerableFilter.FilterByGroupTaxYearAndCalculationItem(prevITLItems, prevCalcGroup.CalculationGroupID, itlItem.TaxYearID, prevCalcItem.CalculationItemID);
                        }
                    }

                    ITLInfo itlInfo = InitHelper.CopyFrom(new ITLInfo(), itlItem);

                    LocalData ld = new LocalData(itlInfo);

                    if (calcGroup.GroupCode == "ITL_C")
                    {
                        TaxYear estTaxYear = EnumerableFilter.FilterItem(taxYearList, itlItem.TaxYearID);
                        // LastAcceptedTaxYearID is nullable and read with .Value, so an ITL_C
                        // group needs it set.
                        TaxYear lastTy = EnumerableFilter.FilterItem(taxYearList, obITL.LastAcceptedTaxYearID.Value);

                        // A year counts as data entry when it ends before the last accepted year
                        // starts, or when the calculation item belongs to the active year. With
                        // years Y1, Y2, Y3 and Y3 last accepted, Y1 and Y2 items get data-entry
                        // style; a Y3 item whose calculation item is not for the active year gets
                        // percent style.
                        if (estTaxYear.EndDate < lastTy.StartDate
                            || calcItem.TaxYearID == thisTaxYear.TaxYearID)
                        {
                            StyleName styleNameActual = StyleName.DataEntryDP0;

                            if (EnumerableFilter.FilterByItemTypeSubtypeAndID(itlMetaList, "ITL", string.Empty, itlItem.ITLItemID) != null)
                            {
                                styleNameActual = StyleName.DataEntryDP0YellowBackground;
                            }

                            AddDataCell(cellList, cl.ColumnIndex(taxYear.Description), itlItem.FCValue, styleNameActual, itlItem.ITLItemID, ld);
                        }
                        else
                        {
                            AddDataCell(cellList, cl.ColumnIndex(taxYear.Description), itlItem.FCValue, StyleName.Percent, itlItem.ITLItemID, ld);
                        }
                    }
                    else
                    {
                        StyleName styleName = StyleName.DataEntryDP0;

                        if (EnumerableFilter.FilterByItemTypeSubtypeAndID(itlMetaList, "ITL", string.Empty, itlItem.ITLItemID) != null)
                        {
                            styleName = StyleName.DataEntryDP0YellowBackground;
                        }

                        // Write ITL data
                        AddDataCell(cellList, cl.ColumnIndex(taxYear.Description), itlItem.FCValue, styleName, itlItem.ITLItemID, ld);
                    }

                    // Update totals as well
                    totals[itlItem.TaxYearID] += itlItem.FCValue;

                    // ITL_H values go into ppTotals in addition to the main totals.
                    if (calcGroup.GroupCode == "ITL_H")
                    {
                        ppTotals[itlItem.TaxYearID] += itlItem.FCValue;
                    }
                }
            }
        }

        /// <summary>
        /// Writes one money-styled total per tax year in that year's column, then their sum in the
        /// column headed by the COLTOTAL message. For totals of 100 and 50 it writes 100, 50 and
        /// 150. Total cells carry no item ID and no local data.
        /// </summary>
        private static void WriteITLTotals(CellList cellList, CellListIndex cl, List<TaxYear> taxYearList, Dictionary<int, decimal> totals)
        {
            // Write current tax year ITL totals
            decimal grandTotal = 0;

            foreach (TaxYear ty in taxYearList)
            {
                AddDataCell(cellList, cl.ColumnIndex(ty.Description), totals[ty.TaxYearID], StyleName.TotalsMoney, null);
                grandTotal += totals[ty.TaxYearID];
            }

            AddDataCell(cellList, cl.ColumnIndex(MessagingHelper.ReadMessage("COLTOTAL")), grandTotal, StyleName.TotalsMoney, null);
        }

        /// <summary>
        /// Every data and total cell goes through this wrapper, so all cells here are added as
        /// DataExchange cells with the same fixed flag and unset optional arguments. localData may
        /// be empty, as it is for the totals.
        /// </summary>
        private static void AddDataCell(CellList cellList, int columnIndex, decimal value, StyleName styleName, long? itemID, params IXmlGenerator[] localData)
        {
            CreateHelper.AddCell(cellList, columnIndex, value, styleName, null, null, CellType.DataExchange, itemID, true, null, null, null, null, null, localData);
        }
        #endregion private methods
    }
}
