/*
 * Adds one numeric grid cell for an ITL item to a cell list, then adds the item's value to the
 * per-tax-year totals. It first looks for an earlier ITL item to compare against, trying several
 * group and item matches. It then picks a style: Fault when the value disagrees with that earlier
 * item, or with an opening-balance row when there is no earlier item. Mapping display info can
 * replace that style. Group "ITL_C" has extra branches by tax year. The caller's LocalData is
 * replaced and its index advanced once per call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Extensions;
using RenveFen.Utilities;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;

namespace RenveFen.Logic
{

    public static partial class ITLLogic
    {
        /// <summary>
        /// Each taxYearList lookup needs the item's TaxYearID to be present, because the
        /// Description read and the tax-year comparisons below use the result directly. totals must
        /// already hold a key for that year.
        /// </summary>
        private static void AddITLItemCells(CalculationControlHost ch, CalculationGroup calcGroup, CalculationItem calcItem, List<TaxYear> taxYearList, TaxYear thisTaxYear, CellList cellList, ColumnList cl, Dictionary<int, Decimal> totals, ITLItem itlItem, ref LocalData ld, ref int index)
        {
            // The tax year's description is the key that cl.ColumnIndex uses to choose the column
            // of every cell added here.
            string description = taxYearList.FirstOrDefault(y => y.TaxYearID == itlItem.TaxYearID).Description;

            var lastItl = EnumerableFilter.FilterByGroupTaxYearAndCalculationItem(ch.prevITLItems, calcGroup.CalculationGroupID, itlItem.TaxYearID, calcItem.CalculationItemID);
            // A CreatedByUserID of 0 is treated as no earlier item found. The fallbacks then try,
            // in order: this group with the earlier item of the same DisplayText; the earlier
            // group with the same GroupCode and this item's ID; and that earlier group with the
            // DisplayText-matched item.
            if (lastItl.CreatedByUserID == 0)
            {
                // When nothing matches on group ID and DisplayText, an empty CalculationItem is
                // used, so the lookups below run with its default ID.
                var lastCalcItem = ch.prevCalcItemList.Where(x => x.CalculationGroupID == calcItem.CalculationGroupID && x.DisplayText == calcItem.DisplayText).FirstOrDefault() ?? new CalculationItem();

                var calcGroupPP = EnumerableFilter.FilterByCode(ch.prevCalcGroupList, calcGroup.GroupCode);

                lastItl = EnumerableFilter.FilterByGroupTaxYearAndCalculationItem(ch.prevITLItems, calcGroup.CalculationGroupID, itlItem.TaxYearID, lastCalcItem.CalculationItemID);
                if (lastItl.CreatedByUserID == 0)
                {
                    lastItl = EnumerableFilter.FilterByGroupTaxYearAndCalculationItem(ch.prevITLItems, calcGroupPP.CalculationGroupID, itlItem.TaxYearID, calcItem.CalculationItemID);
                }
                if (lastItl.CreatedByUserID == 0)
                {
                    lastItl = EnumerableFilter.FilterByGroupTaxYearAndCalculationItem(ch.prevITLItems, calcGroupPP.CalculationGroupID, itlItem.TaxYearID, lastCalcItem.CalculationItemID);
                }
            }

            // The copied ITLInfo is wrapped in a new LocalData that is handed back through ld and
            // attached to the cell added below.
            var ii = InitHelper.CopyFrom(new ITLInfo(), itlItem);

            ld = new LocalData(ii);
            // Both the metadata and the worksheet mapping are keyed by type "ITL", an empty
            // subtype and this item's ID.
            ExcelMeta meta = EnumerableFilter.FilterByItemTypeSubtypeAndID(ch.itlMetaList, "ITL", string.Empty, itlItem.ITLItemID);
            WorksheetMapping mapping = EnumerableFilter.FilterDetail(ch.wmList, "ITL", string.Empty, itlItem.ITLItemID);

            if (calcGroup.GroupCode == "ITL_C")
            {
                TaxYear cur = EnumerableFilter.FilterItem(taxYearList, itlItem.TaxYearID);
                // LastAcceptedTaxYearID.Value throws if the header has no last accepted year, so
                // ITL_C items need one.
                TaxYear ays = EnumerableFilter.FilterItem(taxYearList, ch.obITL.LastAcceptedTaxYearID.Value);
                // Years that end before the last accepted year starts get the same editable
                // comparison as ordinary groups. Later years follow the branches below.
                if (cur.EndDate < ays.StartDate)
                {
                    var sn = (ch.editable ? StyleName.Numeric : StyleName.NumericReadOnly);
                    if (ch.editable)
                    {
                        // When there is no earlier item, the value is checked against the
                        // opening-balance row with the same header, group, item and tax year. If
                        // there is no such row, any non-zero value is a Fault. Example: no earlier
                        // item, no row, value 0 keeps Numeric; value 5 becomes Fault.
                        if (lastItl.CreatedByUserID == 0)
                        {
                            var itlOB = ch.db.ITLOBItem.FirstOrDefault(y => y.ITLOBHeaderID == ch.obITL.ITLOBHeaderID && y.CalculationGroupID == itlItem.CalculationGroupID && y.CalculationItemID == itlItem.CalculationItemID && y.TaxYearID == itlItem.TaxYearID);
                            if (itlOB != null)
                            {
                                if (itlItem.Value != itlOB.Value)
                                {
                                    sn = StyleName.Fault;
                                }
                            }
                            else
                            {
                                if (itlItem.Value != 0)
                                {
                                    sn = StyleName.Fault;
                                }
                            }
                        }
                        else
                        {
                            // Example: earlier value 100 and current 120 gives Fault; equal values
                            // keep Numeric.
                            if (itlItem.Value != lastItl.Value)
                            {
                                sn = StyleName.Fault;
                            }
                        }
                    }
                    var mapInfo = GlobalLogic.GetMappingDisplayInfo(ch.editable, sn, meta, mapping, ch.mappingRows, ch.percentageFormat);
                    // A bold mapping supplies its own style and mapping flags. Otherwise the
                    // chosen style is used, and the flag argument is !ch.editable.
                    if (mapInfo.Bold)
                    {
                        cellList.AddCell(cl.ColumnIndex(description), itlItem.Value, mapInfo.TheStyle, null, null, CellType.Numeric, itlItem.ITLItemID, mapInfo.Mapped, mapInfo.MappingModifier, null, mapInfo.MappingClass, null, null, ld);
                    }
                    else
                    {
                        cellList.AddCell(cl.ColumnIndex(description), itlItem.Value, sn, null, null, CellType.Numeric, itlItem.ITLItemID, !ch.editable, null, null, null, null, null, ld);
                    }
                }
                else
                {
                    // For a calculation item tied to the current tax year, that year's own column
                    // is locked and added as CellType.Decimal. The other years' columns stay
                    // comparable and editable.
                    if (calcItem.TaxYearID.Value == thisTaxYear.TaxYearID)
                    {
                        if (itlItem.TaxYearID == thisTaxYear.TaxYearID)
                        {
                            cellList.AddCell(cl.ColumnIndex(description), itlItem.Value, StyleName.NumericLocked, null, null, CellType.Decimal, itlItem.ITLItemID, true, null, null, null, null, null, ld);
                        }
                        else
                        {
                            StyleName sn = (ch.editable ? StyleName.Numeric : StyleName.NumericReadOnly);

                            if (ch.editable)
                            {
                                if (lastItl.CreatedByUserID == 0)
                                {
                                    var itlOB = ch.db.ITLOBItem.FirstOrDefault(y => y.ITLOBHeaderID == ch.obITL.ITLOBHeaderID && y.CalculationGroupID == itlItem.CalculationGroupID && y.CalculationItemID == itlItem.CalculationItemID && y.TaxYearID == itlItem.TaxYearID);
                                    if (itlOB != null)
                                    {
                                        if (itlItem.Value != itlOB.Value)
                                        {
                                            sn = StyleName.Fault;
                                        }
                                    }
                                    else
                                    {
                                        if (itlItem.Value != 0)
                                        {
                                            sn = StyleName.Fault;
                                        }
                                    }
                                }
                                else
                                {
                                    if (itlItem.Value != lastItl.Value)
                                    {
                                        sn = StyleName.Fault;
                                    }
                                }
                            }
                            var mapInfo = GlobalLogic.GetMappingDisplayInfo(ch.editable, sn, meta, mapping, ch.mappingRows, ch.percentageFormat);
                            if (mapInfo.Bold)
                            {
                                cellList.AddCell(cl.ColumnIndex(description), itlItem.Value, mapInfo.TheStyle, null, null, CellType.Numeric, itlItem.ITLItemID, mapInfo.Mapped, mapInfo.MappingModifier, null, mapInfo.MappingClass, null, null, ld);
                            }
                            else
                            {
                                cellList.AddCell(cl.ColumnIndex(description), itlItem.Value, sn, null, null, CellType.Numeric, itlItem.ITLItemID, !ch.editable, null, null, null, null, null, ld);
                            }
                        }
                    }
                    else
                    {
                        // Items tied to any other tax year start from NumericLocked. A bold
                        // mapping can still replace that style.
                        var mapInfo = GlobalLogic.GetMappingDisplayInfo(ch.editable, StyleName.NumericLocked, meta, mapping, ch.mappingRows, ch.percentageFormat);
                        if (mapInfo.Bold)
                        {
                            cellList.AddCell(cl.ColumnIndex(description), itlItem.Value, mapInfo.TheStyle, null, null, CellType.Numeric, itlItem.ITLItemID, mapInfo.Mapped, mapInfo.MappingModifier, null, mapInfo.MappingClass, null, null, ld);
                        }
                        else
                        {
                            // The unmapped case passes true for the flag where the editable
                            // branches pass !ch.editable.
                            cellList.AddCell(cl.ColumnIndex(description), itlItem.Value, StyleName.NumericLocked, null, null, CellType.Numeric, itlItem.ITLItemID, true, null, null, null, null, null, ld);
                        }
                    }
                }
            }
            else
            {
                // Groups other than ITL_C always use the earlier-item or opening-balance check
                // when the sheet is editable.
                var sn = (ch.editable ? StyleName.Numeric : StyleName.NumericReadOnly);

                if (ch.editable)
                {
                    if (lastItl.CreatedByUserID == 0)
                    {
                        var itlOB = ch.db.ITLOBItem.FirstOrDefault(y => y.ITLOBHeaderID == ch.obITL.ITLOBHeaderID && y.CalculationGroupID == itlItem.CalculationGroupID && y.CalculationItemID == itlItem.CalculationItemID && y.TaxYearID == itlItem.TaxYearID);
                        if (itlOB != null)
                        {
                            if (itlItem.Value != itlOB.Value)
                            {
                                sn = StyleName.Fault;
                            }
                        }
                        else
                        {
                            if (itlItem.Value != 0)
                            {
                                sn = StyleName.Fault;
                            }
                        }
                    }
                    else
                    {
                        if (itlItem.Value != lastItl.Value)
                        {
                            sn = StyleName.Fault;
                        }
                    }
                }
                var mapInfo = GlobalLogic.GetMappingDisplayInfo(ch.editable, sn, meta, mapping, ch.mappingRows, ch.percentageFormat);
                if (mapInfo.Bold)
                {
                    cellList.AddCell(cl.ColumnIndex(description), itlItem.Value, mapInfo.TheStyle, null, null, CellType.Numeric, itlItem.ITLItemID, mapInfo.Mapped, mapInfo.MappingModifier, null, mapInfo.MappingClass, null, null, ld);
                }
                else
                {
                    cellList.AddCell(cl.ColumnIndex(description), itlItem.Value, sn, null, null, CellType.Numeric, itlItem.ITLItemID, !ch.editable, null, null, null, null, null, ld);
                }
            }

            // The indexer add needs the tax-year key to exist already, or it throws
            // KeyNotFoundException.
            totals[itlItem.TaxYearID] += itlItem.Value;
            // Only "ITL_H" items also add to ch.ppTotals, which likewise needs the key to exist.
            if (calcGroup.GroupCode == "ITL_H")
            {
                ch.ppTotals[itlItem.TaxYearID] += itlItem.Value;
            }

            // index advances once for each call, whichever branch added the cell.
            index++;
        }

    }
}
