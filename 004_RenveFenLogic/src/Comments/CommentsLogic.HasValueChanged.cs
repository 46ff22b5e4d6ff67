/*
 * Decides whether the value a comment was made against still matches the data behind it, and
 * returns true when the two differ. The top-level switch on CalculationType picks a source table
 * or total. Inside each branch, AddressSection, MetaAddress, ColumnKey or GroupName say which
 * field or total to recompute, and the result is compared with item.ItemValue. Every branch reads
 * through the same db context. Only the DDT value-analysis totals and the DISBS tax-expense totals
 * are awaited; the other lookups run synchronously. Any key that no branch matches returns false,
 * as does a missing row in most single-item lookups.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace RenveFen.Logic.Comments
{
    public static partial class CommentsLogic
    {
        /// <summary>
        /// The item's ItemID, TaxPeriodID, CalculationGroupID and CalculationItemID are read
        /// differently per branch: as a row key, a period filter or a group filter. The same ItemID
        /// can therefore point into different tables depending on CalculationType.
        /// </summary>
        public static async Task<bool> HasValueChanged(IRenveFenDbContext db, CommentStoreItems item)
        {
            // Starts as false so that unknown types, unmatched keys and missing rows all report no
            // change.
            var changed = false;

            // Matching is exact and case-sensitive. A CalculationType with no case here falls
            // through to the final return with changed still false.
            switch (item.CalculationType)
            {
                case "GLRecon":
                    {
                        // The row is looked up before the MetaAddress check, although it is only
                        // used in the plain-item path. MetaAddress must be non-null, because its
                        // Length is read.
                        var glitem = db.GLRItem.FirstOrDefault(x => x.GLRItemID == item.ItemID);
                        // An empty MetaAddress marks a single GL reconciliation row. A non-empty
                        // one names a header-level total instead.
                        if (item.MetaAddress.Length == 0)
                        {
                            if (glitem != null)
                            {
                                // Each ColumnKey test is a separate if, so only the matching
                                // column sets changed. An unknown key such as "-707" leaves it
                                // false. The nullable amounts use GetValueOrDefault, so a stored
                                // null compares as 0.
                                if (item.ColumnKey == "-702")
                                {
                                    changed = glitem.OriginalAmount != item.ItemValue;
                                }
                                if (item.ColumnKey == "-703")
                                {
                                    changed = glitem.JournalAmount.GetValueOrDefault() != item.ItemValue;
                                }
                                if (item.ColumnKey == "-704")
                                {
                                    changed = glitem.CurrentAmount != item.ItemValue;
                                }
                                if (item.ColumnKey == "-705")
                                {
                                    changed = glitem.RenveFenAmount.GetValueOrDefault() != item.ItemValue;
                                }
                                if (item.ColumnKey == "-706")
                                {
                                    changed = glitem.DifferenceAmount.GetValueOrDefault() != item.ItemValue;
                                }
                            }
                        }
                        else
                        {
                            if (item.MetaAddress == "GLRAccountTotal")
                            {
                                // The account total comes from the period's header row, not from
                                // any GLRItem. Any other non-empty MetaAddress leaves changed
                                // false.
                                var gltotal = db.GLRHeader.FirstOrDefault(x => x.TaxPeriodID == item.TaxPeriodID);
                                if (gltotal != null)
                                {
                                    changed = gltotal.DifferenceTotal != item.ItemValue;
                                }
                            }
                        }
                        break;
                    }
                case "DDT":
                    {
                        // Sections that start with "DDT_VA" are per-item value-analysis rows, for
                        // example "DDT_VA_A". The exact "DDT_VA_T" is excluded here, so it reaches
                        // the totals case in the else branch.
                        if (item.AddressSection != "DDT_VA_T" && item.AddressSection.StartsWith("DDT_VA"))
                        {
                            var ddtValItem = db.DDTItem.FirstOrDefault(x => x.DDTItemID == item.ItemID);
                            if (ddtValItem != null)
                            {
                                // The three-part result is mapped by MetaAddress: OB reads Item1,
                                // CA reads Item2 and CB reads Item3. Item2 comes before Item3 even
                                // though CB is listed first in the switch.
                                var totals = await DDTLogic.GetDDT_VA_Item(db, item.TaxPeriodID, ddtValItem);

                                decimal value = 0;
                                // An unrecognised MetaAddress leaves value at 0. The item then
                                // counts as changed whenever its stored value is non-zero.
                                switch (item.MetaAddress)
                                {
                                    case "OB":
                                        value = totals.Item1; break;
                                    case "CB":
                                        value = totals.Item3; break;
                                    case "CA":
                                        value = totals.Item2; break;
                                }
                                changed = value != item.ItemValue;
                            }
                        }
                        else
                        {
                            // Sections outside the listed cases, including any that start with
                            // something other than "DDT_", leave changed false.
                            switch (item.AddressSection)
                            {
                                case "DDT_A":
                                case "DDT_B":
                                case "DDT_C":
                                    {
                                        var ddtItem = db.DDTItem.FirstOrDefault(x => x.DDTItemID == item.ItemID);
                                        if (ddtItem != null)
                                        {
                                            // "-200" selects the current-year value and "-201" the
                                            // previous-year value. Any other key leaves changed
                                            // false.
                                            if (item.ColumnKey == "-200")
                                            {
                                                changed = ddtItem.CurrentYearValue != item.ItemValue;
                                            }
                                            if (item.ColumnKey == "-201")
                                            {
                                                changed = ddtItem.PreviousYearValue != item.ItemValue;
                                            }
                                        }
                                        break;
                                    }
                                case "DDT_A_T":
                                case "DDT_B_T":
                                case "DDT_C_T":
                                    {
                                        decimal total_value = 0;
                                        // The group and item IDs fall back to 0 when null. These
                                        // totals take no TaxPeriodID, so the group and item IDs
                                        // alone select what is summed.
                                        if (item.ColumnKey == "-200")
                                        {
                                            total_value = DDTLogic.GetDDTGroupTotalCurrentYear(db, item.CalculationGroupID.GetValueOrDefault(), item.CalculationItemID.GetValueOrDefault());
                                        }
                                        if (item.ColumnKey == "-201")
                                        {
                                            total_value = DDTLogic.GetDDTGroupTotalPrevYear(db, item.CalculationGroupID.GetValueOrDefault(), item.CalculationItemID.GetValueOrDefault());
                                        }
                                        // Unlike the single-row case, an unknown ColumnKey still
                                        // compares 0 with ItemValue here. For example, ColumnKey
                                        // "-202" with ItemValue 15 reports changed.
                                        changed = total_value != item.ItemValue;
                                        break;
                                    }
                                case "DDT_VA_T":
                                    {
                                        {
                                            // Totals for the whole period use the same tuple
                                            // layout as the per-item call above (OB is Item1, CA
                                            // is Item2, CB is Item3), and 0 for any other
                                            // MetaAddress.
                                            var totals = await DDTLogic.GetDDT_VA_Totals(db, item.TaxPeriodID);

                                            decimal value = 0;
                                            switch (item.MetaAddress)
                                            {
                                                case "OB":
                                                    value = totals.Item1; break;
                                                case "CB":
                                                    value = totals.Item3; break;
                                                case "CA":
                                                    value = totals.Item2; break;
                                            }
                                            changed = value != item.ItemValue;
                                        }
                                        break;
                                    }

                            }
                        }
                        break;
                    }
                case "DTC":
                    {
                        // The three total group names select rows from the totals table. Every
                        // other group name, including null, selects a plain DTC item by ItemID.
                        if (item.GroupName == "Sub Total" || item.GroupName == "Total" || item.GroupName == "Grand Total")
                        {
                            // Only these four sections are checked for total rows. A total in any
                            // other section leaves changed false.
                            switch (item.AddressSection)
                            {
                                case "DTC_A":
                                case "DTC_B":
                                case "DTC_C":
                                case "GrandTotal":
                                    {
                                        var itemTotal = db.DTCItemTotals.FirstOrDefault(x => x.DTCItemTotalID == item.ItemID);
                                        if (itemTotal != null)
                                        {
                                            // DoDtcValueCheck receives the stored value, the
                                            // column key and fifteen amounts in a fixed positional
                                            // order: closing, movement, calculated opening, then
                                            // opening. Both calls below must keep this same order.
                                            changed = DoDtcValueCheck(item.ItemValue, item.ColumnKey,
                                             itemTotal.ClosingCA, itemTotal.ClosingTB, itemTotal.ClosingTD, itemTotal.ClosingDT, itemTotal.ClosingRate, itemTotal.MovementTD, itemTotal.MovementCTC, itemTotal.CalculatedOB,
                                             itemTotal.OpeningCA, itemTotal.OpeningTB, itemTotal.OpeningTD, itemTotal.OpeningDT, itemTotal.OpeningRate);
                                        }
                                        break;
                                    }
                            }
                            
                        }
                        else
                        {
                            // The row comes from DTCItem, despite the variable name. It is passed
                            // through the same positional layout as the totals row above.
                            var ddtTotalItem = db.DTCItem.FirstOrDefault(x => x.DTCItemID == item.ItemID);
                            if (ddtTotalItem != null)
                            {
                                changed = DoDtcValueCheck(item.ItemValue, item.ColumnKey,
                                 ddtTotalItem.ClosingCA, ddtTotalItem.ClosingTB, ddtTotalItem.ClosingTD, ddtTotalItem.ClosingDT, ddtTotalItem.ClosingRate, ddtTotalItem.MovementTD, ddtTotalItem.MovementCTC, ddtTotalItem.CalculatedOB,
                                 ddtTotalItem.OpeningCA, ddtTotalItem.OpeningTB, ddtTotalItem.OpeningTD, ddtTotalItem.OpeningDT, ddtTotalItem.OpeningRate);
                            }
                        }
                        break;
                    }
                case "RTL":
                    {
                        // A cross total needs a group ID. Without one, a "CrossTotal" MetaAddress
                        // goes on through the prefix checks below and, matching none of them,
                        // leaves changed false.
                        if (item.MetaAddress == "CrossTotal" && item.CalculationGroupID.HasValue)
                        {
                            // The header is read without a null check, so the period must have an
                            // RTL header for this branch.
                            var rtlHeader = db.RTLHeader.FirstOrDefault(x => x.TaxPeriodID == item.TaxPeriodID);
                            var allItems = DatabaseSelector.SelectRTLItems(db, rtlHeader.RTLHeaderID);
                            // CalculationItemID is passed as it stands, possibly null. How a null
                            // item ID is treated is up to the filter.
                            var total = EnumerableFilter.FilterRTLItemTotal(allItems, item.CalculationGroupID.Value, item.CalculationItemID);
                            changed = total != item.ItemValue;
                        }
                        else
                        {
                            if (item.MetaAddress.StartsWith("PPTotal|"))
                            {
                                // The year ID is the text after the prefix. For example,
                                // "PPTotal|12" gives 12, and all items with TaxYearID 12 are
                                // summed. A non-numeric suffix makes Convert.ToInt32 throw
                                // FormatException.
                                var yearColumn = Convert.ToInt32(item.MetaAddress.Replace("PPTotal|", ""));

                                var rtlHeader = db.RTLHeader.FirstOrDefault(x => x.TaxPeriodID == item.TaxPeriodID);
                                var allItems = DatabaseSelector.SelectRTLItems(db, rtlHeader.RTLHeaderID);
                                var total = allItems.Where(x => x.TaxYearID == yearColumn).Sum(y => y.Value);
                                changed = total != item.ItemValue;
                            }
                            else
                            {
                                if (item.MetaAddress.StartsWith("GrandColTotal|"))
                                {
                                    // Apart from the prefix, this computes exactly the same
                                    // per-year sum as the PPTotal branch.
                                    var yearColumn = Convert.ToInt32(item.MetaAddress.Replace("GrandColTotal|", ""));

                                    var rtlHeader = db.RTLHeader.FirstOrDefault(x => x.TaxPeriodID == item.TaxPeriodID);
                                    var allItems = DatabaseSelector.SelectRTLItems(db, rtlHeader.RTLHeaderID);
                                    var total = allItems.Where(x => x.TaxYearID == yearColumn).Sum(y => y.Value);
                                    changed = total != item.ItemValue;
                                }
                                else
                                {
                                    if (item.MetaAddress == "GrandCrossTotal")
                                    {
                                        var rtlHeader = db.RTLHeader.FirstOrDefault(x => x.TaxPeriodID == item.TaxPeriodID);

                                        var allItems = db.RTLItem.Where(x => x.RTLHeaderID == rtlHeader.RTLHeaderID);
                                        // The distinct year IDs come straight from the RTLItem
                                        // table for this header. The loop then sums the selector's
                                        // items year by year.
                                        var listOfYearColumns = allItems.Select(x => x.TaxYearID).Distinct().ToList();

                                        decimal total = 0;

                                        // Items returned by the selector whose year is not among
                                        // those IDs are never added. For example, with years {1,
                                        // 2} summing to 100 and 50, the total is 150.
                                        foreach (var yearID in listOfYearColumns)
                                        {
                                            total = total + DatabaseSelector.SelectRTLItems(db, rtlHeader.RTLHeaderID).Where(y => y.TaxYearID == yearID).Sum(y => y.Value);
                                        }
                                        changed = total != item.ItemValue;
                                    }
                                    else
                                    {
                                        // Only an empty MetaAddress compares a single row. Any
                                        // other unmatched MetaAddress leaves changed false.
                                        if (item.MetaAddress.Length == 0)
                                        {
                                            var rtlItem = db.RTLItem.FirstOrDefault(x => x.RTLItemID == item.ItemID);
                                            if (rtlItem != null)
                                            {
                                                changed = rtlItem.Value != item.ItemValue;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    }
                case "CTL":
                    {
                        // The CTL branch follows the same order of MetaAddress checks as RTL,
                        // using the CTL header, items and filter. The period must have a CTL
                        // header, because it is dereferenced directly.
                        if (item.MetaAddress == "CrossTotal" && item.CalculationGroupID.HasValue)
                        {
                            var ctlHeader = db.CTLHeader.FirstOrDefault(x => x.TaxPeriodID == item.TaxPeriodID);
                            var allItems = DatabaseSelector.SelectCTLItems(db, ctlHeader.CTLHeaderID);
                            var total = EnumerableFilter.FilterCTLItemTotal(allItems, item.CalculationGroupID.Value, item.CalculationItemID);
                            changed = total != item.ItemValue;
                        }
                        else
                        {
                            if (item.MetaAddress.StartsWith("PPTotal|"))
                            {
                                // For example, "PPTotal|7" sums the CTL items with TaxYearID 7. A
                                // non-numeric suffix throws.
                                var yearColumn = Convert.ToInt32(item.MetaAddress.Replace("PPTotal|", ""));

                                var ctlHeader = db.CTLHeader.FirstOrDefault(x => x.TaxPeriodID == item.TaxPeriodID);
                                var allItems = DatabaseSelector.SelectCTLItems(db, ctlHeader.CTLHeaderID);
                                var total = allItems.Where(x => x.TaxYearID == yearColumn).Sum(y => y.Value);
                                changed = total != item.ItemValue;
                            }
                            else
                            {
                                if (item.MetaAddress.StartsWith("GrandColTotal|"))
                                {
                                    // This is the same per-year sum as PPTotal above, keyed by the
                                    // "GrandColTotal|" prefix.
                                    var yearColumn = Convert.ToInt32(item.MetaAddress.Replace("GrandColTotal|", ""));

                                    var ctlHeader = db.CTLHeader.FirstOrDefault(x => x.TaxPeriodID == item.TaxPeriodID);
                                    var allItems = DatabaseSelector.SelectCTLItems(db, ctlHeader.CTLHeaderID);
                                    var total = allItems.Where(x => x.TaxYearID == yearColumn).Sum(y => y.Value);
                                    changed = total != item.ItemValue;
                                }
                                else
                                {
                                    if (item.MetaAddress == "GrandCrossTotal")
                                    {
                                        var ctlHeader = db.CTLHeader.FirstOrDefault(x => x.TaxPeriodID == item.TaxPeriodID);

                                        // Year IDs are taken from the CTLItem rows of this header.
                                        // Each year's selector sum is then added, as in the RTL
                                        // grand cross total.
                                        var allItems = db.CTLItem.Where(x => x.CTLHeaderID == ctlHeader.CTLHeaderID);
                                        var listOfYearColumns = allItems.Select(x => x.TaxYearID).Distinct().ToList();

                                        decimal total = 0;

                                        foreach (var yearID in listOfYearColumns)
                                        {
                                            total = total + DatabaseSelector.SelectCTLItems(db, ctlHeader.CTLHeaderID).Where(y => y.TaxYearID == yearID).Sum(y => y.Value);
                                        }
                                        changed = total != item.ItemValue;
                                    }
                                    else
                                    {
                                        // A plain CTL item is matched by ItemID only when
                                        // MetaAddress is empty.
                                        if (item.MetaAddress.Length == 0)
                                        {
                                            var ctlItem = db.CTLItem.FirstOrDefault(x => x.CTLItemID == item.ItemID);
                                            if (ctlItem != null)
                                            {
                                                changed = ctlItem.Value != item.ItemValue;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    }
                case "CTC":
                    {
                        // CTC has no sub-keys: every item is compared directly with its row's
                        // CalculationValue, and a missing row reports no change.
                        var ctcItem = db.CTCItem.FirstOrDefault(x => x.CTCItemID == item.ItemID);
                        if (ctcItem != null)
                        {
                            changed = ctcItem.CalculationValue != item.ItemValue;
                        }
                        break;
                    }
                case "RTC":
                    {
                        // A "CrossTotal|" address with no group ID skips the whole RTC comparison
                        // and returns false.
                        if (item.MetaAddress.StartsWith("CrossTotal|"))
                        {
                            if (item.CalculationGroupID.HasValue)
                            {
                                var refined = false;
                                // The text after the first '|' chooses the mode.
                                // "CrossTotal|Refined" sets refined to true. Any other suffix,
                                // including an empty one, leaves it false.
                                var mode = item.MetaAddress.Split('|')[1];
                                if (mode == "Refined")
                                {
                                    refined = true;
                                }
                                // This chain of lookups walks from period to calc header, tax year
                                // and RTC header. Each step is dereferenced without a null check,
                                // so all of them must exist.
                                var thisCalcHeader = db.CalcHeader.FirstOrDefault(x => x.TaxPeriodId == item.TaxPeriodID);
                                var thisPeriod = db.TaxPeriod.FirstOrDefault(x => x.TaxPeriodID == item.TaxPeriodID);
                                var thisYear = db.TaxYear.FirstOrDefault(x => x.TaxYearID == thisPeriod.TaxYearID);

                                var rtcHeader = db.RTCHeader.FirstOrDefault(x => x.CalcHeaderID == thisCalcHeader.Id);

                                // The company's categories are loaded into memory first and then
                                // filtered there. Refined mode keeps categories with
                                // ExcludeFromSupplementary true, and other modes keep those with
                                // it false.
                                var incomeCategories = db.CompanyIncomeCategory.Where(x => x.CompanyID == thisYear.CompanyID).ToList().Where(x => x.ExcludeFromSupplementary == refined).ToList();

                                decimal sum = 0;

                                foreach (var incomeCat in incomeCategories)
                                {
                                    // A category with no matching RTCItem for this group and
                                    // item adds 0. A company with no matching
                                    // categories gives a sum of 0.
                                    sum = sum + (db.RTCItem.FirstOrDefault(x => x.RTCHeaderID == rtcHeader.RTCHeaderID &&
                                   x.CalculationGroupID == item.CalculationGroupID &&
                                   x.CalculationItemID == item.CalculationItemID &&
                                   x.CompanyIncomeCategoryID == incomeCat.CompanyIncomeCategoryID
                                )?.CalculationValue ?? 0);
                                }
                                // For example, two matching categories holding 40 and 60 give a
                                // sum of 100. A stored value of 100 then reports no change.
                                changed = item.ItemValue != sum;
                            }
                        }
                        else
                        {
                            // A '>' suffix names a single field on the RTC header instead of a
                            // category sum.
                            if (item.MetaAddress.StartsWith("CrossTotal>"))
                            {
                                var thisCalcHeader = db.CalcHeader.FirstOrDefault(x => x.TaxPeriodId == item.TaxPeriodID);
                                var rtcHeader = db.RTCHeader.FirstOrDefault(x => x.CalcHeaderID == thisCalcHeader.Id);

                                // For example, "CrossTotal>RoyaltyPctRefined" gives refType
                                // "RoyaltyPctRefined".
                                var refType = item.MetaAddress.Split('>')[1];
                                decimal val = 0;

                                // A refType not listed leaves val at 0, so any non-zero stored
                                // value reports a change.
                                switch (refType)
                                {
                                    case "RoyaltyPctExclMinRefined":
                                        val = rtcHeader.RoyaltyPctExclMinRefined;
                                        break;
                                    case "RoyaltyPctExclMinUnrefined":
                                        val = rtcHeader.RoyaltyPctExclMinUnrefined;
                                        break;
                                    case "RoyaltyPctRefined":
                                        val = rtcHeader.RoyaltyPctRefined;
                                        break;
                                    case "RoyaltyPctUnrefined":
                                        val = rtcHeader.RoyaltyPctUnrefined;
                                        break;
                                    case "TransitionalCreditRefined":
                                        val = rtcHeader.TransitionalCreditRefined;
                                        break;
                                    case "TransitionalCreditUnrefined":
                                        val = rtcHeader.TransitionalCreditUnrefined;
                                        break;
                                }
                                changed = val != item.ItemValue;
                            }
                            else
                            {
                                // A plain RTC item is compared by ItemID only when MetaAddress is
                                // empty. Other addresses leave changed false.
                                if (item.MetaAddress.Length == 0)
                                {
                                    var rtcItem = db.RTCItem.FirstOrDefault(x => x.RTCItemID == item.ItemID);
                                    if (rtcItem != null)
                                    {
                                        changed = rtcItem.CalculationValue != item.ItemValue;
                                    }
                                }
                            }
                        }

                        break;
                    }
                case "PCTC":
                    {
                        // A raw SQL query with a parameter is used here instead of a DbSet.
                        // SingleOrDefault throws if more than one row matches and returns null if
                        // none does. A missing row leaves changed false.
                        var pctcItem = db.Database.SqlQuery<ProvCTCItem>("SELECT * FROM [tbl_ProvCTCItem] WHERE [ProvCTCItemID] = @ProvCTCItemID ", new SqlParameter("@ProvCTCItemID", (object)item.ItemID ?? DBNull.Value)).SingleOrDefault();
                        changed = pctcItem != null && pctcItem.ProvCalculationValue != item.ItemValue;
                        break;
                    }
                case "PRTCGV:PRTCGV_TCR_AA":
                    {

                        break;
                    }
                case "PRTCGV:PRTCGV_TCR_BF":
                    {

                        break;
                    }
                case "PRTCGV:PRTCGV_TCR_APB":
                    {

                        break;
                    }
                case "TRCTC:":
                    {

                        break;
                    }
                case "TRDTC:CCA":
                    {

                        break;
                    }
                case "TRDTC:CTB":
                    {

                        break;
                    }
                case "DISBS":
                    {
                        // An empty MetaAddress compares one DISBS row by ColumnKey. Any other
                        // MetaAddress selects a computed total.
                        if (item.MetaAddress.Length == 0)
                        {
                            var disbsItem = db.DISBSItem.FirstOrDefault(x => x.DISBSItemID == item.ItemID);
                            if (disbsItem != null)
                            {
                                // "-900" compares the current-year value and "-901" the
                                // previous-year value, with a null previous value read as 0. Other
                                // keys leave changed false.
                                if (item.ColumnKey == "-900")
                                {
                                    changed = disbsItem.CurrentYearValue != item.ItemValue;
                                }
                                if (item.ColumnKey == "-901")
                                {
                                    changed = disbsItem.PreviousYearValue.GetValueOrDefault() != item.ItemValue;
                                }
                            }
                        }
                        else
                        {
                            decimal totalVal = 0;
                            // The ThisYear and LastYear variants call the same helper with true
                            // and false respectively. An unlisted MetaAddress leaves totalVal at
                            // 0.
                            switch (item.MetaAddress)
                            {
                                case "DISBS_TAX_EXPENSE_LastYear":
                                    totalVal = await CalculationLogic.GetDisbsTaxExpense(db, item.TaxPeriodID, false);
                                    break;
                                case "DISBS_TAX_EXPENSE_ThisYear":
                                    totalVal = await CalculationLogic.GetDisbsTaxExpense(db, item.TaxPeriodID, true);
                                    break;
                                case "DISBS_TOTAL_TAX_EXPENSE_LastYear":
                                    totalVal = await CalculationLogic.GetDisbsTotalTaxExpense(db, item.TaxPeriodID, false);
                                    break;
                                case "DISBS_TOTAL_TAX_EXPENSE_ThisYear":
                                    totalVal = await CalculationLogic.GetDisbsTotalTaxExpense(db, item.TaxPeriodID, true);
                                    break;
                                case "DISBS_A_ThisYearTotal":
                                case "DISBS_B_ThisYearTotal":
                                case "DISBS_C_ThisYearTotal":
                                case "DISBS_D_ThisYearTotal":
                                case "DISBS_E_ThisYearTotal":
                                case "DISBS_F_ThisYearTotal":
                                case "DISBS_G_ThisYearTotal":
                                    // The group total is chosen by CalculationGroupID alone, not
                                    // by the letter in the address or by the period. A null group
                                    // ID makes .Value throw InvalidOperationException.
                                    totalVal = CalculationLogic.GetDisbsGroupTotalCurrentYear(db, item.CalculationGroupID.Value);
                                    break;
                                case "DISBS_A_LastYearTotal":
                                case "DISBS_B_LastYearTotal":
                                case "DISBS_C_LastYearTotal":
                                case "DISBS_D_LastYearTotal":
                                case "DISBS_E_LastYearTotal":
                                case "DISBS_F_LastYearTotal":
                                case "DISBS_G_LastYearTotal":
                                    totalVal = CalculationLogic.GetDisbsGroupTotalPreviousYear(db, item.CalculationGroupID.Value);
                                    break;
                            }

                            // In the totals path, every MetaAddress is compared, even one not
                            // matched above.
                            changed = totalVal != item.ItemValue;
                        }
                        break;
                    }
            }
            // true means the stored comment value no longer matches the freshly read or recomputed
            // value.
            return changed;
        }
    }
}
