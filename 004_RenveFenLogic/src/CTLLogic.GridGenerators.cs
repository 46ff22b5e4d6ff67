/*
 * Turns CTL records held in a CopyHelper into spreadsheet-style cells for a report grid. The Load
 * functions choose which CTLItem records apply, by calculation group, tax year and calculation
 * item, and place them in a CTLGeneratorholder or DetailsGenerator. The CellHolder extension
 * methods then walk those items. Each item gets a column from its tax year's description and a
 * style based on the group code and CTL metadata. The item is added to ch.cellList with a CTLInfo
 * copy attached, and its FCValue is added into ch.totals by tax year ID;
 * CalculateFreeImputationCredit later reads those totals by the same key.
 */
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;

namespace RenveFen.Logic
{
    public static partial class CTLLogic
    {
        #region Generators
        /// <summary>
        /// Writes one CTLItem into the column named after its tax year. "CTL_A" only writes the
        /// last tax year's item. "CTL_B", "CTL_I" and "CTL_K" use NumberStyle, and every other
        /// group gets a total style. The value goes into ch.totals only when a cell is actually
        /// written, so for "CTL_A" only the last year is totalled.
        /// </summary>
        private static void AddITLItemCells(this CellHolder chld, CTLItem itlItem, CTLLogic.CopyHelper ch)
        {
            // The item's TaxYearID has to match an entry in ch.taxYearList, because that entry's
            // Description is the column header that ColumnIndex resolves.
            string colName = ch.taxYearList.FirstOrDefault(y => y.TaxYearID == itlItem.TaxYearID).Description;
            // A CreatedByUserID of 0 is used throughout this file to mean the lookup found no
            // stored item, so the search moves on to the previous calculation group that shares
            // this group's code.
            if (ch.prevCTLItems.FilterByGroupAndTaxYear(ch.calcGroup.CalculationGroupID, itlItem.TaxYearID).CreatedByUserID == 0)
            {
                CalculationGroup prevCalcGroup = ch.prevCalcGroupList.FilterByCode(ch.calcGroup.GroupCode);
                ch.prevCTLItems.FilterByGroupAndTaxYear(prevCalcGroup.CalculationGroupID, itlItem.TaxYearID);
            }
            // The CTLInfo copy is wrapped in LocalData and attached to the cell, so the item's
            // data travels with the cell it produced.
            CTLInfo ctlInfo = new CTLInfo().CopyFrom(itlItem);
            LocalData ld = new LocalData(ctlInfo);
            if (ch.calcGroup.GroupCode == "CTL_A")
            {
                if (itlItem.TaxYearID == ch.lastTaxYear.TaxYearID)
                {
                    ch.cellList.AddCell(ch.cl.ColumnIndex(colName), itlItem.FCValue, StyleName.NumberStyle, null, null, CellType.DataInput, itlItem.CTLItemID, true, null, null, null, null,
                        IndicatorAlignment.Right, null, ld);
                    ch.totals[itlItem.TaxYearID] += itlItem.FCValue;
                }
            }
            else if (ch.calcGroup.GroupCode == "CTL_B" || 
                ch.calcGroup.GroupCode == "CTL_I" || 
                ch.calcGroup.GroupCode == "CTL_K")
            {
                ch.cellList.AddCell(ch.cl.ColumnIndex(colName), itlItem.FCValue, StyleName.NumberStyle, null, null, CellType.DataInput, itlItem.CTLItemID, true, null, null, null, null,
                    IndicatorAlignment.Right, null, ld);
                ch.totals[itlItem.TaxYearID] += itlItem.FCValue;
            }
            else
            {
                StyleName style = StyleName.TotalCellStyle;
                // An item with a "CTL" metadata entry in itlMetaList is styled as the last total
                // instead of an ordinary total.
                if (ch.itlMetaList.FilterByItemTypeSubtypeAndID("CTL", string.Empty, itlItem.CTLItemID) != null)
                {
                    style = StyleName.LastTotalCellStyle;
                }
                ch.cellList.AddCell(ch.cl.ColumnIndex(colName), itlItem.FCValue, style, null, null, CellType.DataInput, itlItem.CTLItemID, 
                    true, null, null, null, null, IndicatorAlignment.Right, null, ld);
                ch.totals[itlItem.TaxYearID] += itlItem.FCValue;
            }
        }

        /// <summary>
        /// Writes one CTLItem for a specific calculation item and adds its value to ch.totals. For
        /// "CTL_H" the value also goes to ch.ppTotals.
        /// </summary>
        private static void AddITLItemCell(this CellHolder chld, CTLItem itlItem, CalculationItem calcItem, CTLLogic.CopyHelper ch)
        {
            string colName = ch.taxYearList.FirstOrDefault(y => y.TaxYearID == itlItem.TaxYearID).Description;
            // Lookup order, stopping at the first result whose CreatedByUserID is not 0: current
            // group with calcItem; then current group with calcItem2; then the previous group with
            // calcItem; then the previous group with calcItem2.
            CTLItem prevCTLItem = ch.prevCTLItems.FilterByGroupTaxYearAndCalculationItem(ch.calcGroup.CalculationGroupID, itlItem.TaxYearID, calcItem.CalculationItemID);
            if(prevCTLItem.CreatedByUserID == 0)
            {
                // calcItem2 is the calculation item in prevCalcItemList with the same group ID and
                // DisplayText. When there is none, an empty CalculationItem is used so the later
                // lookups still have an ID to pass.
                var calcItem2 = ch.prevCalcItemList
                    .Where(c => c.CalculationGroupID == ch.calcGroup.CalculationGroupID && c.DisplayText == calcItem.DisplayText)
                        .FirstOrDefault() ?? new CalculationItem();
                var prevCalcGroup = ch.prevCalcGroupList.FilterByCode(ch.calcGroup.GroupCode);
                prevCTLItem = ch.prevCTLItems.FilterByGroupTaxYearAndCalculationItem(ch.calcGroup.CalculationGroupID, itlItem.TaxYearID, calcItem2.CalculationItemID);
                if(prevCTLItem.CreatedByUserID == 0)
                {
                    prevCTLItem = ch.prevCTLItems.FilterByGroupTaxYearAndCalculationItem(prevCalcGroup.CalculationGroupID, itlItem.TaxYearID, calcItem.CalculationItemID);
                }
                if (prevCTLItem.CreatedByUserID == 0)
                {
                    prevCTLItem = ch.prevCTLItems.FilterByGroupTaxYearAndCalculationItem(prevCalcGroup.CalculationGroupID, itlItem.TaxYearID, calcItem2.CalculationItemID);
                }
            }
            CTLInfo ctlInfo = new CTLInfo().CopyFrom(itlItem);
            LocalData ld = new LocalData(ctlInfo);
            // For "CTL_C", the cell is styled as a total (forecast) or as a plain number,
            // depending on where the item's year falls relative to the calculation item's year.
            if (ch.calcGroup.GroupCode == "CTL_C")
            {
                bool isForecast = false;
                // split is the position of the item's own tax year in ch.taxYearList. Single
                // throws unless exactly one year has that description.
                var split = ch.taxYearList.IndexOf(ch.taxYearList.Single(y => y.Description == colName));
                // The calculation item's DisplayText must equal exactly one tax year description.
                // Example with years [Y0,Y1,Y2] and DisplayText "Y1": index 1 + 1 = 2, so items in
                // Y0 or Y1 (split 0 or 1) are forecast, and an item in Y2 (split 2) is not.
                if((ch.taxYearList.IndexOf(ch.taxYearList.Single(x => x.Description == calcItem.DisplayText))+1) > split)
                {
                    isForecast = true;                        
                }

                if (isForecast)
                {
                    StyleName style = StyleName.TotalCellStyle;
                    if (ch.itlMetaList.FilterByItemTypeSubtypeAndID("CTL", string.Empty, itlItem.CTLItemID) != null)
                    {
                        style = StyleName.LastTotalCellStyle;
                    }
                    ch.cellList.AddCell(ch.cl.ColumnIndex(colName), itlItem.FCValue, style, null, null, CellType.DataInput, itlItem.CTLItemID,
                        true, null, null, null, null, IndicatorAlignment.Right, null, ld);
                }
                else
                {
                    ch.cellList.AddCell(ch.cl.ColumnIndex(colName), itlItem.FCValue, StyleName.NumberStyle, null, null, CellType.DataInput, itlItem.CTLItemID,
                        true, null, null, null, null, IndicatorAlignment.Right, null, ld);
                }
            }
            else
            {
                StyleName style = StyleName.TotalCellStyle;
                if (ch.itlMetaList.FilterByItemTypeSubtypeAndID("CTL", string.Empty, itlItem.CTLItemID) != null)
                {
                    style = StyleName.LastTotalCellStyle;
                }
                ch.cellList.AddCell(ch.cl.ColumnIndex(colName), itlItem.FCValue, style, null, null, CellType.DataInput, itlItem.CTLItemID,
                    true, null, null, null, null, IndicatorAlignment.Right, null, ld);
            }
            // This runs after whichever branch wrote the cell, so every item is totalled once.
            ch.totals[itlItem.TaxYearID] += itlItem.FCValue;
            if (ch.calcGroup.GroupCode == "CTL_H")
            {
                ch.ppTotals[itlItem.TaxYearID] += itlItem.FCValue;
            }
        }


        /// <summary>
        /// Adds each item of the holder through AddITLItemCells in list order. LoadCopy builds a
        /// holder of this shape.
        /// </summary>
        public static void CopyColumns(this CellHolder cellHolder, CTLLogic.CTLGeneratorholder gh, CTLLogic.CopyHelper ch)
        {
            foreach (CTLItem itlItem in gh.ctlItems)
            {
                cellHolder.AddITLItemCells(itlItem, ch);
            }
        }

        /// <summary>
        /// Lays out one row per item, starting at row 0. Column 0 holds the label, and column 1
        /// holds the value spanning two columns. After the loop, row 0 is relabelled "Total" and
        /// given the sum. Example: values 10, 20 and 30 fill rows 0 to 2, and row 0 then shows
        /// "Total" and 60 in place of the first item.
        /// </summary>
        public static CellHolder GetDetails(this CellHolder cellHolder, CTLLogic.DetailsGenerator dg)
        {
            CTLLogic.CopyHelper ch = dg.ch;
            bool wroteCurrencies = false;
            int currentRow = 0;
            decimal grandTotal = 0;
            foreach (CTLItem itlItem in dg.ctlItems)
            {
                // The currency header is renamed once, and only when there is at least one item.
                if (!wroteCurrencies)
                {
                    cellHolder.RenameCurrencyHeader();
                    wroteCurrencies = true;
                }
                // Every column of the row is cleared and hidden first, so only the cells set below
                // become visible.
                for (int loop = 0; loop < ch.cl.Count; loop++)
                {
                    ch.cellList[loop, currentRow].Value = null;
                    ch.cellList[loop, currentRow].StyleName = StyleName.HiddenStyle;
                    if (ch.calcGroup.GroupCode == CalculationGroupCode.ItemisedTaxLiability_CategoryA)
                    {
                        // For category A, every cell in the row first gets a 0 to 100 percentage
                        // fill. Columns 2 and 3 are then set again below.
                        ch.cellList[loop, currentRow].ConditionalFill = new IndicatorFill { IsPercentage = true, HalfBox1MAX = 100, HalfBox1MIN = 0, };
                    }
                }
                ch.cellList[0, currentRow].Value = itlItem.DisplayText;
                ch.cellList[1, currentRow].StyleName = StyleName.TotalCellStyle;
                ch.cellList[1, currentRow].Value = itlItem.FCValue;
                ch.cellList[1, currentRow].CellType = CellType.DataInput;
                // Column 1 spans two columns, and column 3 gets a span of 0.
                ch.cellList[1, currentRow].ColumnSpan = 2;
                ch.cellList[1, currentRow].ObjectID = itlItem.CTLItemID;
                ch.cellList[1, currentRow].IsDirtyable = true;
                ch.cellList[3, currentRow].ColumnSpan = 0;
                ch.cellList[3, currentRow].ColumnSpan = 0;
                ch.cellList[1, currentRow].IndicatorAlignment = IndicatorAlignment.Right;

                CTLInfo ctlInfo = new CTLInfo().CopyFrom(itlItem);
                LocalData ld = new LocalData(ctlInfo);
                ch.cellList[1, currentRow].LocalData = ld;

                if (ch.calcGroup.GroupCode == CalculationGroupCode.ItemisedTaxLiability_CategoryA)
                {
                    // Category A rows repeat the value in column 2 as a one-column number cell
                    // that shares the same LocalData and object ID.
                    ch.cellList[2, currentRow].Value = itlItem.FCValue;
                    ch.cellList[2, currentRow].StyleName = StyleName.NumberStyle;
                    ch.cellList[2, currentRow].CellType = CellType.DataInput;
                    ch.cellList[2, currentRow].ColumnSpan = 1;
                    ch.cellList[2, currentRow].ObjectID = itlItem.CTLItemID;
                    ch.cellList[2, currentRow].IsDirtyable = true;
                    ch.cellList[2, currentRow].IndicatorAlignment = IndicatorAlignment.Right;
                    ch.cellList[2, currentRow].LocalData = ld;

                    ch.cellList[3, currentRow].Value = itlItem.DisplayText;
                    ch.cellList[3, currentRow].StyleName = StyleName.HiddenStyle;
                    ch.cellList[3, currentRow].ColumnSpan = 2;
                    // Column 3 stays hidden but holds the label and a percentage fill with three
                    // bands: 0 to 100, 80 to 100 and 100 to 20000.
                    ch.cellList[3, currentRow].ConditionalFill = new IndicatorFill
                    {
                        IsPercentage = true,
                        HalfBox2MIN = 80,
                        HalfBox2MAX = 100,
                        HalfBox3MIN = 100,
                        HalfBox3MAX = 20000,
                        HalfBox1MAX = 100,
                        HalfBox1MIN = 0,
                    };
                }

                currentRow += 1;
                grandTotal += itlItem.FCValue;
            }
            // With no items, the grid is left untouched and no total row is written.
            if (currentRow > 0)
            {
                ch.cellList[0, 0].Value = "Total";
                ch.cellList[1, 0].StyleName = StyleName.TotalCellStyle;
                ch.cellList[1, 0].Value = grandTotal;
            }
            return cellHolder;
        }

        /// <summary>
        /// Builds the common report header first, then sets globalData to a single entry: currency
        /// info copied from hg.info.currency. Any globalData already on the holder is replaced.
        /// </summary>
        public static void AddHeader(this CellHolder cellHolder, CTLLogic.HeaderGenerator hg)
        {
            ReportLogic.AddHeader(cellHolder, hg);

            XmlSimpleEntity[] xmlClassesToSendToClient = new XmlSimpleEntity[]
            {
                hg.currencyInfo.CopyFrom(hg.info.currency),
            };
            cellHolder.globalData = new GlobalData(xmlClassesToSendToClient);
        }
        #endregion


        #region Load Functions
        /// <summary>
        /// Collects the current group's items that have no calculation item and refreshes their tax
        /// year data from ch.taxYearList before they are turned into cells.
        /// </summary>
        public static CTLLogic.CTLGeneratorholder LoadCopy(CTLLogic.CopyHelper ch)
        {
            CTLLogic.CTLGeneratorholder gh = new CTLLogic.CTLGeneratorholder();
            gh.ctlItems = ch.prevCTLItems.FilterByGroupAndWithoutCalcItem(ch.calcGroup.CalculationGroupID);
            gh.ctlItems.UpdateTaxYears(ch.taxYearList);
            return gh;
        }

        /// <summary>
        /// Chooses the detail rows from the previous CTL items. The first two branches test
        /// dataGroup's code, while the third tests ch.calcGroup's code. Only the last branch calls
        /// UpdateTaxYears.
        /// </summary>
        public static CTLLogic.DetailsGenerator LoadDetailsData(CTLLogic.CopyHelper ch, CalculationGroup dataGroup)
        {
            CTLLogic.DetailsGenerator gh = new CTLLogic.DetailsGenerator();
            gh.ch = ch;

            if (dataGroup.GroupCode == CTLItemCode.L)
            {
                gh.ctlItems = ch.prevCTLItems.FilterByGroupAndWithCalcItem(ch.calcGroup.CalculationGroupID);
            }
            else if (dataGroup.GroupCode == CalculationGroupCode.ItemisedTaxLiability_CategoryA)
            {
                // need to add the Dividend Earned and the dividend Payments into the CTLItem List to fix the recons
                CalculationGroup prevCalcGroupA = ch.prevCalcGroupList.FilterByCode(CalculationGroupCode.ItemisedTaxLiability_CategoryA);
                // For category A, the current group's items with a calculation item are merged
                // with the previous category A group's items without one. The list returned by the
                // filter is extended in place.
                List<CTLItem> withCalcItem = ch.prevCTLItems.FilterByGroupAndWithCalcItem(ch.calcGroup.CalculationGroupID);
                withCalcItem.AddRange(ch.prevCTLItems.FilterByGroupAndWithoutCalcItem(prevCalcGroupA.CalculationGroupID));
                gh.ctlItems = withCalcItem;
            }
            else if (ch.calcGroup.GroupCode == CalculationGroupCode.ItemisedTaxLiability_CategoryN)
            {
                gh.ctlItems = ch.prevCTLItems.FilterByGroupAndWithCalcItem(ch.calcGroup.CalculationGroupID);
            }
            else
            {
                // In the remaining case, the rows come from the previous category C and EL groups,
                // C items first and then EL items.
                CalculationGroup dataGroupC = ch.prevCalcGroupList.FilterByCode(CalculationGroupCode.ItemisedTaxLiability_CategoryC);
                CalculationGroup dataGroupEL = ch.prevCalcGroupList.FilterByCode(CalculationGroupCode.ItemisedTaxLiability_CategoryEL);
                gh.ctlItems = new List<CTLItem>();
                gh.ctlItems.AddRange(ch.prevCTLItems.FilterByGroupAndWithCalcItem(dataGroupC.CalculationGroupID));
                gh.ctlItems.AddRange(ch.prevCTLItems.FilterByGroupAndWithCalcItem(dataGroupEL.CalculationGroupID));
                gh.ctlItems.UpdateTaxYears(ch.taxYearList);
            }
            return gh;
        }

        public static CTLLogic.CTLGeneratorholder LoadData(CTLLogic.CopyHelper ch)
        {
            CTLLogic.CTLGeneratorholder gh = new CTLLogic.CTLGeneratorholder();
            // Returns a one-item list holding the group's item for the last tax year.
            gh.ctlItems = new List<CTLItem> { ch.prevCTLItems.FilterByGroupAndTaxYear(ch.calcGroup.CalculationGroupID, ch.lastTaxYear.TaxYearID) };
            return gh;
        }

        public static CTLLogic.CTLGeneratorholder LoadData(CTLLogic.CopyHelper ch, CalculationItem calcItem)
        {
            CTLLogic.CTLGeneratorholder gh = new CTLLogic.CTLGeneratorholder();
            // Returns a one-item list holding the item for the given calculation item in the last
            // tax year.
            gh.ctlItems = new List<CTLItem> { ch.prevCTLItems.FilterByGroupTaxYearAndCalculationItem(ch.calcGroup.CalculationGroupID, ch.lastTaxYear.TaxYearID, calcItem.CalculationItemID) };
            return gh;
        }

        /// <summary>
        /// For the C code, the list holds two items: the current group's last-year item, and the C
        /// group's item for the year after the calculation item's year. Every other code gets only
        /// the first of these.
        /// </summary>
        public static CTLLogic.CTLGeneratorholder LoadData(CTLLogic.CopyHelper ch, CalculationItem calcItem, string grpCode)
        {
            CTLLogic.CTLGeneratorholder gh = new CTLLogic.CTLGeneratorholder();
            if(grpCode == CTLItemCode.C) // Add the estimates to the C items
            {
                // FirstOrDefault with a default argument returns an empty CalculationGroup when no
                // category C group exists.
                var cGroup = ch.prevCalcGroupList.Where(h => h.GroupCode == CalculationGroupCode.ItemisedTaxLiability_CategoryC).FirstOrDefault(new CalculationGroup());
                List<CTLItem> all = new List<CTLItem>();
                all.Add(ch.prevCTLItems.FilterByGroupTaxYearAndCalculationItem(ch.calcGroup.CalculationGroupID, ch.lastTaxYear.TaxYearID, calcItem.CalculationItemID));
                var cGroupTaxYear = ch.taxYearList.FirstOrDefault(y => y.Description == calcItem.DisplayText);
                // Because the start date must be both at most and at least twelve months later,
                // this picks the year that starts exactly twelve months after the year named by
                // calcItem.DisplayText.
                var cGroupTaxYear1 = ch.taxYearList.FirstOrDefault(y => y.EasyPdoStartDate <= cGroupTaxYear.EasyPdoStartDate.AddMonths(12)
                                                    && y.EasyPdoStartDate >= cGroupTaxYear.EasyPdoStartDate.AddMonths(12));
                all.Add(ch.prevCTLItems.FilterByGroupTaxYearAndCalculationItem(cGroup.CalculationGroupID, cGroupTaxYear1.TaxYearID, calcItem.CalculationItemID));
                gh.ctlItems = all;
            }
            else
            {
                gh.ctlItems = new List<CTLItem> { ch.prevCTLItems.FilterByGroupTaxYearAndCalculationItem(ch.calcGroup.CalculationGroupID, ch.lastTaxYear.TaxYearID, calcItem.CalculationItemID) };
            }
            return gh;
        }

        /// <summary>
        /// Same as the single-item LoadData, but for ch.previousTaxYear instead of the last tax
        /// year.
        /// </summary>
        public static CTLLogic.CTLGeneratorholder LoadPreviousData(CTLLogic.CopyHelper ch, CalculationItem calcItem)
        {
            CTLLogic.CTLGeneratorholder gh = new CTLLogic.CTLGeneratorholder();
            gh.ctlItems = new List<CTLItem> { ch.prevCTLItems.FilterByGroupTaxYearAndCalculationItem(ch.calcGroup.CalculationGroupID, ch.previousTaxYear.TaxYearID, calcItem.CalculationItemID) };
            return gh;
        }

        /// <summary>
        /// A null generator adds nothing. Otherwise, cells are written for dg.dataCalcItem, or for
        /// the first entry of hrh.dataCALCITMS when none is set. First throws if that list is
        /// empty.
        /// </summary>
        public static void AddCalculationItemsWithCTLItems(this CellHolder cellHolder, CTLLogic.DataGenerator dg)
        {
            if (dg != null)
            {
                CalculationItem calcItem;
                if (dg.dataCalcItem == null)
                {
                    calcItem = dg.hrh.dataCALCITMS.First();
                    CTLLogic.CTLGeneratorholder gh = LoadData(dg.ch, calcItem, dg.ch.calcGroup.GroupCode);
                    cellHolder.AddCalculationItemCells(calcItem, dg.hrh, gh, dg.ch);
                }
                else
                {
                    calcItem = dg.dataCalcItem;
                    CTLLogic.CTLGeneratorholder gh = LoadData(dg.ch, calcItem, dg.ch.calcGroup.GroupCode);
                    cellHolder.AddCalculationItemCells(calcItem, dg.hrh, gh, dg.ch);
                }

                // Adds one row fewer than the number of calculation items. For example, three
                // items add two rows.
                cellHolder.AddRows(dg.hrh.dataCALCITMS.Count - 1);
            }
        }

        #endregion

        #region Calculations

        /// <summary>
        /// Example: a total of 1000, cfdAmount 2 and imputationRatio 4000000 give 1000 * 2 *
        /// 4000000 / 10000000 = 800. The tax year ID must already be a key in totals, or the
        /// indexer throws.
        /// </summary>
        public static decimal CalculateFreeImputationCredit(this Dictionary<int, decimal> totals, int taxYearID, decimal cfdAmount, decimal imputationRatio)
        {
            return (totals[taxYearID] * cfdAmount * imputationRatio) / (imputationRatio + 6000000);
        }

        #endregion

        #region Private Calcs
        /// <summary>
        /// Writes one cell per item in gh, using the same fallback lookup and style rules as
        /// AddITLItemCell. The "CTL_C" forecast test here is based on the year after the
        /// calculation item's year.
        /// </summary>
        private static void AddCalculationItemCells(this CellHolder chld, CalculationItem calcItem, HeaderRowHolder hrh, 
            CTLLogic.CTLGeneratorholder gh, CTLLogic.CopyHelper ch)
        {
            CalculationItem dataCalcItem = hrh.dataCALCITMS.FirstOrDefault(c => c.DisplayText == calcItem.DisplayText);
            if (dataCalcItem == null)
            {
                dataCalcItem = new CalculationItem();
            }

            foreach (CTLItem itlItem in gh.ctlItems)
            {
                string colName = ch.taxYearList.FirstOrDefault(y => y.TaxYearID == itlItem.TaxYearID).Description;
                CTLItem prevCTLItem = ch.prevCTLItems.FilterByGroupTaxYearAndCalculationItem(ch.calcGroup.CalculationGroupID, itlItem.TaxYearID, calcItem.CalculationItemID);
                // When the first lookup finds nothing, the search is retried with a calculation
                // item from prevCalcItemList whose DisplayText matches within the current group.
                if (prevCTLItem.CreatedByUserID == 0)
                {
                    var calcItem2 = ch.prevCalcItemList
                        .Where(c => c.CalculationGroupID == ch.calcGroup.CalculationGroupID && c.DisplayText == calcItem.DisplayText)
                            .FirstOrDefault() ?? new CalculationItem();
                    var prevCalcGroup = ch.prevCalcGroupList.FilterByCode(ch.calcGroup.GroupCode);
                    prevCTLItem = ch.prevCTLItems.FilterByGroupTaxYearAndCalculationItem(ch.calcGroup.CalculationGroupID, itlItem.TaxYearID, calcItem2.CalculationItemID);
                    if (prevCTLItem.CreatedByUserID == 0)
                    {
                        prevCTLItem = ch.prevCTLItems.FilterByGroupTaxYearAndCalculationItem(ch.calcGroup.CalculationGroupID, itlItem.TaxYearID, calcItem.CalculationItemID);
                    }
                    if (prevCTLItem.CreatedByUserID == 0)
                    {
                        prevCTLItem = ch.prevCTLItems.FilterByGroupTaxYearAndCalculationItem(ch.calcGroup.CalculationGroupID, itlItem.TaxYearID, calcItem2.CalculationItemID);
                    }
                }
            
                CTLInfo ctlInfo = new CTLInfo().CopyFrom(itlItem);
                LocalData ld = new LocalData(ctlInfo);
                // Each LocalData is also kept in chld.ldl as well as being attached to its cell.
                chld.ldl.Add(ld);
                if (ch.calcGroup.GroupCode == "CTL_C")
                {
                    bool isForecast = false;
                    // Example with years [Y0,Y1,Y2] and DisplayText "Y0": the year twelve months
                    // later is Y1, index 1, and 1 + 1 = 2, so items in Y0 or Y1 are forecast and
                    // items in Y2 are not. When no such year exists, IndexOf gives -1, the test
                    // becomes 0 > split, and the cell is never forecast.
                    var split = ch.taxYearList.IndexOf(ch.taxYearList.Single(y => y.TaxYearID == itlItem.TaxYearID));
                    var cGroupTaxYear = ch.taxYearList.FirstOrDefault(y => y.Description == calcItem.DisplayText);
                    var cGroupTaxYear1 = ch.taxYearList.FirstOrDefault(y => y.EasyPdoStartDate <= cGroupTaxYear.EasyPdoStartDate.AddMonths(12) 
                                                                                         && y.EasyPdoStartDate >= cGroupTaxYear.EasyPdoStartDate.AddMonths(12));
                    // Check the next tax year  
                    if ((ch.taxYearList.IndexOf(cGroupTaxYear1)+1) > split)
                    {
                        isForecast = true;                        
                    }

                    if (isForecast)
                    {
                        StyleName style = StyleName.TotalCellStyle;
                        if (ch.itlMetaList.FilterByItemTypeSubtypeAndID("CTL", string.Empty, itlItem.CTLItemID) != null)
                        {
                            style = StyleName.LastTotalCellStyle;
                        }
                        ch.cellList.AddCell(ch.cl.ColumnIndex(colName), itlItem.FCValue, style, null, null, CellType.DataInput, itlItem.CTLItemID,
                            true, null, null, null, null, IndicatorAlignment.Right, null, ld);
                    }
                    else
                    {
                        ch.cellList.AddCell(ch.cl.ColumnIndex(colName), itlItem.FCValue, StyleName.NumberStyle, null, null, CellType.DataInput, itlItem.CTLItemID,
                            true, null, null, null, null, IndicatorAlignment.Right, null, ld);
                    }
                }
                else
                {
                    StyleName style = StyleName.TotalCellStyle;
                    if (ch.itlMetaList.FilterByItemTypeSubtypeAndID("CTL", string.Empty, itlItem.CTLItemID) != null)
                    {
                        style = StyleName.LastTotalCellStyle;
                    }
                    ch.cellList.AddCell(ch.cl.ColumnIndex(colName), itlItem.FCValue, style, null, null, CellType.DataInput, itlItem.CTLItemID,
                        true, null, null, null, null, IndicatorAlignment.Right, null, ld);
                }
                // The value is totalled per tax year for every item. "CTL_H" items are also added
                // to ch.ppTotals below.
                ch.totals[itlItem.TaxYearID] += itlItem.FCValue;

                if (ch.calcGroup.GroupCode == "CTL_H")
                {
                    ch.ppTotals[itlItem.TaxYearID] += itlItem.FCValue;
                }
            }
        }

        #endregion
    }

}
