/*
 * Builds the numeric grid cells of the CTL worksheet: one cell per CTL item in its tax-year
 * column, and one total cell per tax year. AddCTLItemCell picks the style, flag and extra display
 * data for an item from its calculation group code, appends the cell to the shared cellList and
 * adds the item's value into the totals dictionary under its TaxYearID. AddYearTotalCell later
 * reads that dictionary for one year, writes the sum as a currency cell and adds it into a running
 * grand total. totals must already hold a key for every TaxYearID involved, because both methods
 * use the indexer, which throws KeyNotFoundException on a missing key.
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
using Company = RenveFen.Framework.Model.Entities.Company;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;

namespace RenveFen.Logic
{
    public static partial class CTLLogic
    {
        /// <summary>
        /// The branch is chosen by calcGroup.GroupCode. CTL_A adds a cell only for lastTaxYear.
        /// CTL_B adds a fixed cell for every year. CTL_I depends on whether the company is foreign
        /// and on the period start date. CTL_K uses the editable styling only for the current tax
        /// year. Any other code uses the editable styling for every year. Every cell that is added
        /// is also counted in totals. CTL_A items from other years get no cell and are not
        /// totalled.
        /// </summary>
        private static void AddCTLItemCell(CalculationContext cx, CTLOB obCTL, CalculationGroup calcGroup, CTLItem itlItem, ref int index, Dictionary<int, decimal> totals, bool editable, CellList cellList, List<TaxYear> taxYearList, TaxYear lastTaxYear, List<CTLItem> prevCTLItems, List<CalculationGroup> prevCalcGroupList, DateTime fcValidDate, string percentageFormat, Company thisCompany, List<ExcelMeta> itlMetaList, List<WorksheetMapping> wmList, List<string> mappingRows)
        {
            // The factory object is used here only to turn a column name into a column index.
            var cl = CellListFactory();
            TaxYear thisTaxYear = cx.ctx.TaxYear;
            TaxPeriod thisTaxPeriod = cx.ctx.TaxPeriod;
            // The item's TaxYearID must exist in taxYearList; otherwise FirstOrDefault returns
            // null and reading Description throws. The year's Description is the column name,
            // which AddYearTotalCell also uses, so items and totals land in the same column.
            string colName = taxYearList.FirstOrDefault(y => y.TaxYearID == itlItem.TaxYearID).Description;
            CTLItem prevCTLItem = prevCTLItems.FilterByGroupAndTaxYear(calcGroup.CalculationGroupID, itlItem.TaxYearID);
            // A CreatedByUserID of 0 is treated as "no previous item found". The lookup is then
            // retried with the ID of the group in prevCalcGroupList that has the same GroupCode.
            if (prevCTLItem.CreatedByUserID == 0)
            {
                CalculationGroup prevCalcGroup = prevCalcGroupList.FilterByCode(calcGroup.GroupCode);
                prevCTLItem = prevCTLItems.FilterByGroupAndTaxYear(prevCalcGroup.CalculationGroupID, itlItem.TaxYearID);
            }
            // The item's fields are copied into a CTLInfo and wrapped as the local data attached
            // to every cell this method adds.
            CTLInfo ctlInfo = InitHelper.CopyFrom(new CTLInfo(), itlItem);
            var localData = new LocalData(new IXmlGenerator[] { ctlInfo });
            // The metadata and worksheet mapping are used only by the calls to
            // GetMappingDisplayInfo. The CTL_K branch passes the metadata but not the mapping.
            ExcelMeta itlMeta = itlMetaList.FilterByItemTypeSubtypeAndID("CTL", string.Empty, itlItem.CTLItemID);
            WorksheetMapping itemMapping = wmList.FilterDetail("CTL", string.Empty, itlItem.CTLItemID);
            if (calcGroup.GroupCode == "CTL_A")
            {
                // CTL_A shows only the last tax year, so earlier years of this group produce
                // neither a cell nor a contribution to totals.
                if (itlItem.TaxYearID == lastTaxYear.TaxYearID)
                {
                    cellList.AddCell(cl.ColumnIndex(colName), itlItem.Value, StyleName.Content8, null, null, CellType.Number, itlItem.CTLItemID, true, null, null, null, null, default(IndicatorAlignment), null, localData);
                    totals[itlItem.TaxYearID] += itlItem.Value;
                }
            }
            else
                if (calcGroup.GroupCode == "CTL_B")
            {
                cellList.AddCell(cl.ColumnIndex(colName), itlItem.Value, StyleName.Content8, null, null, CellType.Number, itlItem.CTLItemID, true, null, null, null, null, default(IndicatorAlignment), null, localData);
                totals[itlItem.TaxYearID] += itlItem.Value;
            }
            else
                if (calcGroup.GroupCode == "CTL_I")
            {
                // For a domestic company a CTL_I value is always a fixed Content8 cell. Only a
                // foreign company whose tax period starts before fcValidDate gets the editable
                // styling, and then only in the current tax year.
                if (!thisCompany.IsForeign)
                {
                    cellList.AddCell(cl.ColumnIndex(colName), itlItem.Value, StyleName.Content8, null, null, CellType.Number, itlItem.CTLItemID, true, null, null, null, null, default(IndicatorAlignment), null, localData);
                }
                else
                    if (thisTaxPeriod.StartDate < fcValidDate)
                {
                    if (itlItem.TaxYearID == thisTaxYear.TaxYearID)
                    {
                        // Italic marks an edited value that differs from its baseline. If a
                        // previous item exists, that item's value is the baseline; for example,
                        // previous 100 and current 120 gives Input8LeftItalic, while 120 against
                        // 120 stays Input8Left. If no previous item exists, the baseline is the
                        // opening-balance row matched on header, group, item and tax year. If
                        // there is no such row, any nonzero value is italic. When the cell is not
                        // editable, the style stays Content8Left.
                        StyleName sn = editable ? StyleName.Input8Left : StyleName.Content8Left;
                        if (editable)
                        {
                            if (prevCTLItem.CreatedByUserID == 0)
                            {
                                var target = cx.Db.CTLOBItem.FirstOrDefault(y => y.CTLOBHeaderID == obCTL.CTLOBHeaderID && y.CalculationGroupID == itlItem.CalculationGroupID
                                && y.CalculationItemID == itlItem.CalculationItemID && y.TaxYearID == itlItem.TaxYearID);

                                if (target != null)
                                {
                                    if (itlItem.Value != target.Value)
                                    {
                                        sn = StyleName.Input8LeftItalic;
                                    }
                                }
                                else
                                {
                                    if (itlItem.Value != 0)
                                    {
                                        sn = StyleName.Input8LeftItalic;
                                    }
                                }
                            }
                            else
                            {
                                if (itlItem.Value != prevCTLItem.Value)
                                {
                                    sn = StyleName.Input8LeftItalic;
                                }
                            }
                        }

                        // When success is true, the style, flag, tmp and percentage returned by
                        // GetMappingDisplayInfo replace the computed values. Otherwise the cell
                        // falls back to sn, with !editable as the flag.
                        var (success, isChecked, actualSN, tmp, percentage) = GlobalLogic.GetMappingDisplayInfo(editable, sn, itlMeta, itemMapping, mappingRows, percentageFormat);

                        if (success)
                        {
                            cellList.AddCell(cl.ColumnIndex(colName), itlItem.Value, actualSN, null, null, CellType.Number, itlItem.CTLItemID, isChecked, percentage, null, tmp, null, default(IndicatorAlignment), null, localData);
                        }
                        else
                        {
                            cellList.AddCell(cl.ColumnIndex(colName), itlItem.Value, sn, null, null, CellType.Number, itlItem.CTLItemID, !editable, null, null, null, null, default(IndicatorAlignment), null, localData);
                        }
                    }
                    else
                    {
                        cellList.AddCell(cl.ColumnIndex(colName), itlItem.Value, StyleName.Content8, null, null, CellType.Number, itlItem.CTLItemID, true, null, null, null, null, default(IndicatorAlignment), null, localData);
                    }
                }
                else
                {
                    cellList.AddCell(cl.ColumnIndex(colName), itlItem.Value, StyleName.Content8, null, null, CellType.Number, itlItem.CTLItemID, true, null, null, null, null, default(IndicatorAlignment), null, localData);
                }

                // Every CTL_I value is totalled, whichever of the three cell variants was added.
                totals[itlItem.TaxYearID] += itlItem.Value;
            }
            else
                    if (calcGroup.GroupCode == "CTL_K")
            {
                // CTL_K repeats the CTL_I comparison logic for the current tax year, but calls
                // GetMappingDisplayInfo without the worksheet mapping or mappingRows. Other years
                // get a fixed Content8 cell.
                if (itlItem.TaxYearID == thisTaxYear.TaxYearID)
                {
                    StyleName sn = editable ? StyleName.Input8Left : StyleName.Content8Left;
                    if (editable)
                    {
                        if (prevCTLItem.CreatedByUserID == 0)
                        {
                            var target = cx.Db.CTLOBItem.FirstOrDefault(y => y.CTLOBHeaderID == obCTL.CTLOBHeaderID && y.CalculationGroupID == itlItem.CalculationGroupID
                            && y.CalculationItemID == itlItem.CalculationItemID && y.TaxYearID == itlItem.TaxYearID);

                            if (target != null)
                            {
                                if (itlItem.Value != target.Value)
                                {
                                    sn = StyleName.Input8LeftItalic;
                                }
                            }
                            else
                            {
                                if (itlItem.Value != 0)
                                {
                                    sn = StyleName.Input8LeftItalic;
                                }
                            }
                        }
                        else
                        {
                            if (itlItem.Value != prevCTLItem.Value)
                            {
                                sn = StyleName.Input8LeftItalic;
                            }
                        }
                    }

                    // Passing null for the mapping and rows means only itlMeta can influence the
                    // display data of CTL_K cells.
                    var (success, isChecked, actualSN, tmp, percentage) = GlobalLogic.GetMappingDisplayInfo(editable, sn, itlMeta, null, null, percentageFormat);

                    if (success)
                    {
                        cellList.AddCell(cl.ColumnIndex(colName), itlItem.Value, actualSN, null, null, CellType.Number, itlItem.CTLItemID, isChecked, percentage, null, tmp, null, default(IndicatorAlignment), null, localData);
                    }
                    else
                    {
                        cellList.AddCell(cl.ColumnIndex(colName), itlItem.Value, sn, null, null, CellType.Number, itlItem.CTLItemID, !editable, null, null, null, null, default(IndicatorAlignment), null, localData);
                    }
                }
                else
                {
                    cellList.AddCell(cl.ColumnIndex(colName), itlItem.Value, StyleName.Content8, null, null, CellType.Number, itlItem.CTLItemID, true, null, null, null, null, default(IndicatorAlignment), null, localData);
                }

                totals[itlItem.TaxYearID] += itlItem.Value;
            }
            else
            {
                {
                    // Groups with any other code go through the editable styling and mapping
                    // lookup for every tax year, not only the current one.
                    StyleName sn = editable ? StyleName.Input8Left : StyleName.Content8Left;

                    if (editable)
                    {
                        if (prevCTLItem.CreatedByUserID == 0)
                        {
                            // The opening-balance row is queried only when no previous item was
                            // found. The query runs once per such item in each branch that reaches
                            // it.
                            var target = cx.Db.CTLOBItem.FirstOrDefault(y => y.CTLOBHeaderID == obCTL.CTLOBHeaderID && y.CalculationGroupID == itlItem.CalculationGroupID
                            && y.CalculationItemID == itlItem.CalculationItemID && y.TaxYearID == itlItem.TaxYearID);

                            if (target != null)
                            {
                                if (itlItem.Value != target.Value)
                                {
                                    sn = StyleName.Input8LeftItalic;
                                }
                            }
                            else
                            {
                                if (itlItem.Value != 0)
                                {
                                    sn = StyleName.Input8LeftItalic;
                                }
                            }
                        }
                        else
                        {
                            if (itlItem.Value != prevCTLItem.Value)
                            {
                                sn = StyleName.Input8LeftItalic;
                            }
                        }
                    }

                    var (success, isChecked, actualSN, tmp, percentage) = GlobalLogic.GetMappingDisplayInfo(editable, sn, itlMeta, itemMapping, mappingRows, percentageFormat);

                    if (success)
                    {
                        cellList.AddCell(cl.ColumnIndex(colName), itlItem.Value, actualSN, null, null, CellType.Number, itlItem.CTLItemID, isChecked, percentage, null, tmp, null, default(IndicatorAlignment), null, localData);
                    }
                    else
                    {
                        cellList.AddCell(cl.ColumnIndex(colName), itlItem.Value, sn, null, null, CellType.Number, itlItem.CTLItemID, !editable, null, null, null, null, default(IndicatorAlignment), null, localData);
                    }
                }

                // Every item of a group with another code is totalled, whether or not the mapping
                // lookup succeeded.
                totals[itlItem.TaxYearID] += itlItem.Value;
            }

            // index advances once per call, even when the CTL_A branch adds no cell.
            index++;
        }

        /// <summary>
        /// Writes the accumulated total for one tax year into that year's column and adds it into
        /// the caller's running grand total. It should run after all item cells for the year have
        /// been added to totals.
        /// </summary>
        private static void AddYearTotalCell(CellList cellList, Dictionary<int, decimal> totals, TaxYear taxYear, ref decimal grandTotal)
        {
            var cl = CellListFactory();
            // The total cell uses the Content812 style with CellType.Currency, has no item ID or
            // local data, and always passes true as the flag.
            cellList.AddCell(cl.ColumnIndex(taxYear.Description), totals[taxYear.TaxYearID], StyleName.Content812, null, null, CellType.Currency, null, true, null, null, null, null, default(IndicatorAlignment), null);
            // Calling this for each year sums the columns. For example, totals of 100 for one year
            // and 50 for another raise grandTotal by 150 after both calls.
            grandTotal += totals[taxYear.TaxYearID];
        }
    }
}
