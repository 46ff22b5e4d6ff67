/*
 * Builds grid cells for ITL items and per-tax-year total cells, putting each cell into
 * inh.cellList at the column found by the tax year's description. AddITLItemCell uses the group
 * code to choose between a locked cell and a styled displayed cell, and usually adds the item's
 * value to inh.totals for its tax year. AddGrandColTotal later writes that per-year total and adds
 * it to a running grand total, so it must run after all item cells for that year. GetItemStyle
 * marks an editable value as Changed when it differs from the matching earlier value.
 */
using System.Linq;

using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Utilities;

using CellType = RenveFen.Data.CellType;
using ITLInfo = RenveFen.Data.ITLInfo;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;

namespace RenveFen.Logic
{
    public static partial class ITLLogic
    {
        /// <summary>
        /// Writes inh.totals for one tax year as a Data2 decimal cell tagged "GrandColTotal|" plus
        /// the year ID, passing true in the flag position where AddLockedCell also passes true. For
        /// example, year totals of 100 and 250 across two calls raise grandTotal by 350.
        /// </summary>
        static void AddGrandColTotal(Init inh, TaxYear taxYear, ref decimal grandTotal)
        {
            CreateHelper.AddCell(inh.cellList, inh.cl.ColumnIndex(taxYear.Description), inh.totals[taxYear.TaxYearID],
                                 StyleName.Data2, null, null, CellType.Decimal, null, true, null, null, null, null,
                                 "GrandColTotal|" + taxYear.TaxYearID);
            grandTotal += inh.totals[taxYear.TaxYearID];
        }

        static void AddITLItemCell(Init inh, CalculationGroup calcGroup, ITLItem itlItem, ref int index)
        {
            // Assumes the item's TaxYearID is present in inh.taxYearList, since Description is
            // read from the match without a check.
            var description = inh.taxYearList.FirstOrDefault(y => y.TaxYearID == itlItem.TaxYearID).Description;
            var prevItem = EnumerableFilter.FilterByGroupAndTaxYear(inh.prevITLItems, calcGroup.CalculationGroupID, itlItem.TaxYearID);
            // A previous item with CreatedByUserID 0 is treated as not found. The lookup is then
            // retried under the group in inh.prevCalcGroupList that has the same GroupCode.
            if (prevItem.CreatedByUserID == 0)
            {
                var prevCalcGroup = EnumerableFilter.FilterByCode(inh.prevCalcGroupList, calcGroup.GroupCode);
                prevItem = EnumerableFilter.FilterByGroupAndTaxYear(inh.prevITLItems, prevCalcGroup.CalculationGroupID, itlItem.TaxYearID);
            }
            var info = InitHelper.CopyFrom(new ITLInfo(), itlItem);
            var localData = new LocalData(new IXmlGenerator[] { info });
            // Meta and mapping are looked up by type "ITL", empty subtype and the item ID, and are
            // used only in the displayed-cell branches.
            var meta = EnumerableFilter.FilterByItemTypeSubtypeAndID(inh.itlMetaList, "ITL", string.Empty, itlItem.ITLItemID);
            var mapping = EnumerableFilter.FilterDetail(inh.wmList, "ITL", string.Empty, itlItem.ITLItemID);

            // For ITL_A, only the last tax year gets a cell and counts toward its total. Other
            // years add nothing, though index still advances.
            if (calcGroup.GroupCode == "ITL_A")
            {
                if (itlItem.TaxYearID == inh.lastTaxYear.TaxYearID)
                {
                    AddLockedCell(inh, description, itlItem, localData);
                    inh.totals[itlItem.TaxYearID] += itlItem.Value;
                }
            }
            else if (calcGroup.GroupCode == "ITL_B")
            {
                // ITL_B items are always locked and always counted.
                AddLockedCell(inh, description, itlItem, localData);
                inh.totals[itlItem.TaxYearID] += itlItem.Value;
            }
            else if (calcGroup.GroupCode == "ITL_I")
            {
                // An ITL_I item is shown as a styled cell only for a foreign company whose tax
                // period starts before inh.fcValidDate, and only in the current tax year.
                // Otherwise it is locked, but it is counted in both cases.
                if (inh.thisCompany.IsForeign && inh.thisTaxPeriod.StartDate < inh.fcValidDate &&
                    itlItem.TaxYearID == inh.thisTaxYear.TaxYearID)
                {
                    var style = GetItemStyle(inh, itlItem, prevItem);
                    AddDisplayedCell(inh, description, itlItem, localData, style,
                                     GlobalLogic.GetMappingDisplayInfo(inh.editable, style, meta, mapping, inh.mappingRows, inh.percentageFormat));
                }
                else
                {
                    AddLockedCell(inh, description, itlItem, localData);
                }
                inh.totals[itlItem.TaxYearID] += itlItem.Value;
            }
            else if (calcGroup.GroupCode == "ITL_K")
            {
                if (itlItem.TaxYearID == inh.thisTaxYear.TaxYearID)
                {
                    // ITL_K displays the current year like ITL_I, but passes null mapping and
                    // mapping rows to GetMappingDisplayInfo.
                    var style = GetItemStyle(inh, itlItem, prevItem);
                    AddDisplayedCell(inh, description, itlItem, localData, style,
                                     GlobalLogic.GetMappingDisplayInfo(inh.editable, style, meta, null, null, inh.percentageFormat));
                }
                else
                {
                    AddLockedCell(inh, description, itlItem, localData);
                }
                inh.totals[itlItem.TaxYearID] += itlItem.Value;
            }
            else
            {
                // Every other group code is always displayed with full mapping information.
                var style = GetItemStyle(inh, itlItem, prevItem);
                AddDisplayedCell(inh, description, itlItem, localData, style,
                                 GlobalLogic.GetMappingDisplayInfo(inh.editable, style, meta, mapping, inh.mappingRows, inh.percentageFormat));
                inh.totals[itlItem.TaxYearID] += itlItem.Value;
            }
            // Advances once per item, whether or not a cell was added.
            index++;
        }

        static StyleName GetItemStyle(Init inh, ITLItem itlItem, ITLItem prevItem)
        {
            // When not editable the style is always Data. When editable and the previous item has
            // value 50, a current value of 60 gives Changed and 50 gives DataInput.
            var style = inh.editable ? StyleName.DataInput : StyleName.Data;
            if (inh.editable)
            {
                if (prevItem.CreatedByUserID == 0)
                {
                    // With no previous item, the comparison falls back to the ITLOBItem row
                    // matching inh.obITL's header, group, item and tax year. If no such row
                    // exists, any nonzero value counts as Changed.
                    var obItem = inh.db.ITLOBItem.FirstOrDefault(
                        y =>
                            y.ITLOBHeaderID == inh.obITL.ITLOBHeaderID &&
                            y.CalculationGroupID == itlItem.CalculationGroupID &&
                            y.CalculationItemID == itlItem.CalculationItemID &&
                            y.TaxYearID == itlItem.TaxYearID);
                    if (obItem != null)
                    {
                        if (itlItem.Value != obItem.Value)
                            style = StyleName.Changed;
                    }
                    else if (itlItem.Value != 0M)
                    {
                        style = StyleName.Changed;
                    }
                }
                else if (itlItem.Value != prevItem.Value)
                {
                    style = StyleName.Changed;
                }
            }
            return style;
        }

        static void AddDisplayedCell(Init inh, string description, ITLItem itlItem, LocalData localData, StyleName style,
                                     (bool, bool, StyleName, string, string) displayInfo)
        {
            // When Item1 is set, the tuple supplies the style (Item3), the flag (Item2) and the
            // two strings (Item5, Item4). Otherwise the computed style is used, with the flag set
            // to !inh.editable.
            if (displayInfo.Item1)
            {
                CreateHelper.AddCell(inh.cellList, inh.cl.ColumnIndex(description), itlItem.Value, displayInfo.Item3, null, null,
                                     CellType.Currency, itlItem.ITLItemID, displayInfo.Item2, displayInfo.Item5, null,
                                     displayInfo.Item4, null, null, localData);
            }
            else
            {
                CreateHelper.AddCell(inh.cellList, inh.cl.ColumnIndex(description), itlItem.Value, style, null, null,
                                     CellType.Currency, itlItem.ITLItemID, !inh.editable, null, null, null, null, null, localData);
            }
        }

        static void AddLockedCell(Init inh, string description, ITLItem itlItem, LocalData localData)
        {
            CreateHelper.AddCell(inh.cellList, inh.cl.ColumnIndex(description), itlItem.Value, StyleName.DataReadOnly, null, null,
                                 CellType.Currency, itlItem.ITLItemID, true, null, null, null, null, null, localData);
        }

        static bool IsSameCalcItem(CalculationGroup calcGroup, CalculationItem calcItem, CalculationItem c)
        {
            // Matches by group ID and DisplayText, not by item ID.
            return c.CalculationGroupID == calcGroup.CalculationGroupID && c.DisplayText == calcItem.DisplayText;
        }
    }
}
