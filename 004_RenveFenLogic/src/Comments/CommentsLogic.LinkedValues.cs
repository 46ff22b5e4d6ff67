/*
 * Resolves the number a comment item is linked to by loading a DDT, DTC or GLR record from the
 * database context and picking one figure from it. The choice depends on the item's AddressSection
 * or GroupName first, then on its ColumnKey or MetaAddress. Each extension method returns null
 * when the record is not found or the section matches no case. Some branches return 0 instead when
 * the key is unmatched. Total figures come from DDTLogic, and DTC figures are chosen by
 * GetDtcValue.
 */
using MoreLinq;
using System;
using System.Data.Entity;
using System.Data.Entity.SqlServer;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Logic.Comments
{
    public static partial class CommentsLogic
    {
        /// <summary>
        /// Returns a DDT figure for the item; the total section "DDT_VA_T" is deliberately excluded
        /// from the first branch so it reaches its own case below.
        /// </summary>
        public static async Task<decimal?> GetDDTLinkedValueAsync(this CommentItem item, IRenveFenDbContext db)
        {
            if (item.AddressSection != "DDT_VA_T" && item.AddressSection.StartsWith("DDT_VA"))
            {
                // Looks up the row by ItemID; when no row matches, control skips to the final
                // return null.
                var ddtItem = db.DDTItem.FirstOrDefault(x => x.DDTItemID == item.ItemID);
                if (ddtItem != null)
                {
                    var totals = await DDTLogic.GetDDT_VA_Item(db, item.TaxPeriodID, ddtItem);
                    // Starts at 0, so a MetaAddress other than OB, CB or CA returns 0 rather than
                    // null.
                    decimal value = 0;
                    // The tuple order is Item1 opening (OB), Item2 CA, Item3 closing (CB); for
                    // example "CB" returns totals.Item3, not Item2.
                    switch (item.MetaAddress)
                    {
                        case "OB":
                            value = totals.Item1;
                            break;
                        case "CB":
                            value = totals.Item3;
                            break;
                        case "CA":
                            value = totals.Item2;
                            break;
                    }
                    return value;
                }
            }
            else
            {
                switch (item.AddressSection)
                {
                    case "DDT_A":
                    case "DDT_B":
                    case "DDT_C":
                        {
                            var ddtItem = db.DDTItem.FirstOrDefault(x => x.DDTItemID == item.ItemID);
                            if (ddtItem != null)
                            {
                                // "-200" gives the current-year value and "-201" the previous-year
                                // value with null mapped to 0; any other key breaks out and the
                                // method returns null.
                                switch (item.ColumnKey)
                                {
                                    case "-200":
                                        return ddtItem.CurrentYearValue;
                                    case "-201":
                                        return ddtItem.PreviousYearValue ?? 0;
                                }
                            }
                            break;
                        }
                    case "DDT_A_T":
                    case "DDT_B_T":
                    case "DDT_C_T":
                        {
                            // Unlike detail rows, an unmatched ColumnKey here returns 0. Missing
                            // calculation group or item IDs are passed as 0.
                            decimal t = 0;
                            switch (item.ColumnKey)
                            {
                                case "-200":
                                    t = DDTLogic.GetDDTGroupTotalCurrentYear(db, item.CalculationGroupID ?? 0, item.CalculationItemID ?? 0);
                                    break;
                                case "-201":
                                    t = DDTLogic.GetDDTGroupTotalPrevYear(db, item.CalculationGroupID ?? 0, item.CalculationItemID ?? 0);
                                    break;
                            }
                            return t;
                        }
                    case "DDT_VA_T":
                        {
                            // Period-wide VA totals use the same Item1/Item2/Item3 mapping as the
                            // per-item branch above.
                            var totals = await DDTLogic.GetDDT_VA_Totals(db, item.TaxPeriodID);
                            decimal value = 0;
                            switch (item.MetaAddress)
                            {
                                case "OB":
                                    value = totals.Item1;
                                    break;
                                case "CB":
                                    value = totals.Item3;
                                    break;
                                case "CA":
                                    value = totals.Item2;
                                    break;
                            }
                            return value;
                        }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a DTC figure, reading from the totals table for total rows and from the item
        /// table otherwise.
        /// </summary>
        public static async Task<decimal?> GetDTCLinkedValueAsync(this CommentItem item, IRenveFenDbContext db)
        {
            // Only these three group names are treated as total rows; any other name, including
            // null, takes the item-table path.
            if(item.GroupName == "Sub Total" || item.GroupName == "Total" || item.GroupName == "Grand Total")
            {
                // A total-group item whose section is not one of these four returns null.
                switch (item.AddressSection)
                {
                    case "DTC_A":
                    case "DTC_B":
                    case "DTC_C":
                    case "GrandTotal":
                        {
                            // For total rows, ItemID is matched against DTCItemTotalID rather than
                            // DTCItemID.
                            var totalsItem = await db.DTCItemTotals.FirstOrDefaultAsync(x => x.DTCItemTotalID == item.ItemID);
                            if (totalsItem != null)
                            {
                                // GetDtcValue receives all thirteen closing, movement and opening
                                // figures and chooses one by ColumnKey; its result is returned
                                // unchanged.
                                return GetDtcValue(item.ColumnKey,
                                    totalsItem.ClosingCA,
                                    totalsItem.ClosingTB,
                                    totalsItem.ClosingTD,
                                    totalsItem.ClosingDT,
                                    totalsItem.ClosingRate,
                                    totalsItem.MovementTD,
                                    totalsItem.MovementCTC,
                                    totalsItem.CalculatedOB,
                                    totalsItem.OpeningCA,
                                    totalsItem.OpeningTB,
                                    totalsItem.OpeningTD,
                                    totalsItem.OpeningDT,
                                    totalsItem.OpeningRate);
                            }
                            break;
                        }
                }
            }
            else
            {
                // Non-total rows match ItemID against DTCItemID, and a missing row yields null.
                var dtcItem = await db.DTCItem.FirstOrDefaultAsync(x => x.DTCItemID == item.ItemID);
                if(dtcItem != null)
                {
                    return GetDtcValue(item.ColumnKey,
                        dtcItem.ClosingCA,
                        dtcItem.ClosingTB,
                        dtcItem.ClosingTD,
                        dtcItem.ClosingDT,
                        dtcItem.ClosingRate,
                        dtcItem.MovementTD,
                        dtcItem.MovementCTC,
                        dtcItem.CalculatedOB,
                        dtcItem.OpeningCA,
                        dtcItem.OpeningTB,
                        dtcItem.OpeningTD,
                        dtcItem.OpeningDT,
                        dtcItem.OpeningRate);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a GLR figure, either a single line amount or the period's difference total,
        /// depending on MetaAddress.
        /// </summary>
        public static async Task<decimal?> GetGLRLinkedValueAsync(this CommentItem item, IRenveFenDbContext db)
        {
            // The line is fetched before branching, so it is also loaded when MetaAddress is
            // "GLRAccountTotal", although that path does not use it.
            var glrItem = await db.GLRItem.FirstOrDefaultAsync(x => x.GLRItemID == item.ItemID);

            // An empty MetaAddress means the comment points at a single GLR line.
            if(item.MetaAddress.Length == 0)
            {
                if(glrItem != null)
                {
                    // The journal, RenveFen and difference amounts are nullable and are returned
                    // as 0 when null; an unknown key returns null.
                    switch (item.ColumnKey)
                    {
                        case "-702": return glrItem.OriginalAmount;
                        case "-703": return glrItem.JournalAmount ?? 0;
                        case "-704": return glrItem.CurrentAmount;
                        case "-705": return glrItem.RenveFenAmount ?? 0;
                        case "-706": return glrItem.DifferenceAmount ?? 0;
                    }
                }
            }
            else if(item.MetaAddress == "GLRAccountTotal")
            {
                // Takes the first header for the item's tax period; the GLR line fetched above
                // plays no part here.
                var glrHeader = await db.GLRHeader.FirstOrDefaultAsync(x => x.TaxPeriodID == item.TaxPeriodID);
                if (glrHeader != null)
                {
                    return glrHeader.DifferenceTotal;
                }
            }
            // Reached for any other MetaAddress, a missing line or header, or an unmatched column
            // key.
            return null;
        }
    }
}
