using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;
using System.Data.Entity;
using System.Linq;

namespace RenveFen.Logic.Comments
{
    using RenveFen.Utilities.Comments;
    using RenveFen.Utilities.Extensions;

    public static partial class CommentsLogic
    {
        /// <summary>
        /// Delete all the comments stored for the worksheet in the tax period
        /// </summary>
        /// <param name="db"></param>
        /// <param name="taxPeriodID"></param>
        /// <param name="worksheetName"></param>
        /// <returns></returns>
        public static async Task<bool> DeleteCommentsFromWorksheet(IRenveFenDbContext db, int taxPeriodID, string worksheetName)
        {
            // This deletes on the database side without loading the rows, so the context does not
            // track them and no SaveChanges call is needed.
            var affected = await db.CommentStoreItems.Where(x => x.TaxPeriodID == taxPeriodID && x.CalculationType == "Workbook" && x.GroupName == worksheetName).DeleteFromQueryAsync();
            // Returns false when nothing matched, such as an unknown worksheet name or a period
            // with no comments.
            var success = affected > 0;
            return success;
        }
#if OTHER_VERSION // another copy of this member is built from Comments/CommentsLogic.cs
        /// <summary>
        /// get all the comment items that are in the store
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public static async Task<List<CommentStoreItems>> FetchAllCalcComments(IRenveFenDbContext db)
        {
            var result = await db.CommentStoreItems.ToListAsync();
            return result;
        }
#endif

        /// <summary>
        /// get the list of system tempalte column lookjup
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public static async Task<List<SystemTemplateColumnLookupDto>> GetColumnLookupList(IRenveFenDbContext db)
        {
            var dtoList = new List<SystemTemplateColumnLookupDto>();
            var list = await db.TemplateSystemCommentLookup.ToListAsync();
            foreach (var item in list)
            {
                var dto = new SystemTemplateColumnLookupDto
                {
                    ID = item.ID,
                    ScreenCode = item.ScreenCode,
                    Description = item.Details,
                    ColumnCode = item.ColumnKey ?? 0
                };
                dtoList.Add(dto);
            }
            return dtoList;
        }
        /// <summary>
        /// delete the system template lookup
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        public static async Task<bool> DeleteSystemTemplateLookup(IRenveFenDbContext db, int id)
        {
            // This deletes from TemplateSystemInfoSimpleLookup, while GetColumnLookupList reads
            // TemplateSystemCommentLookup.
            var lookup = await db.TemplateSystemInfoSimpleLookup.FirstOrDefaultAsync(x => x.ID == id);
            if (lookup != null)
            {
                db.TemplateSystemInfoSimpleLookup.Remove(lookup);
                await db.SaveChangesAsync();
            }
            // Returns true even when no lookup has that id, so a repeated delete also reports
            // success.
            return true;
        }
        /// <summary>
        /// Get the value of the comment item according to its calculation type
        /// </summary>
        /// <param name="db"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        public static async Task<decimal?> GetCommentItemValue(IRenveFenDbContext db, CommentStoreItems item)
        {
            int removePrecision = 9;
            // The getter is wrapped in a delegate so the database lookup runs once, after the
            // switch has picked it.
            Func<Task<decimal?>> getValue = () => Task.FromResult((decimal?)0);

            // Every branch truncates to 9 places, PCTC and the PRTCGV and TR cases included, since
            // they keep the initial precision of 9.
            switch (item.CalculationType)
            {
                case "CTC":
                    getValue = () => GetCTCValue(db, item);
                    removePrecision = 9;
                    break;
                case "DISBS":
                    getValue = () => GetDisbursementValue(db, item);
                    removePrecision = 9;
                    break;
                case "DDT":
                    getValue = () => GetDDTValue(db, item);
                    removePrecision = 9;
                    break;
                case "DTC":
                    getValue = () => GetDTCValue(db, item);
                    removePrecision = 9;
                    break;
                case "GLRecon":
                    removePrecision = 9;
                    getValue = () => GetGlReconValue(db, item);
                    break;
                case "RTC":
                    getValue = () => GetRTCValue(db, item);
                    removePrecision = 9;
                    break;
                case "RTL":
                    getValue = () => GetRTLValue(db, item);
                    removePrecision = 9;
                    break;
                case "CTL":
                    getValue = () => GetCTLValue(db, item);
                    removePrecision = 9;
                    break;
                case "PCTC":
                    getValue = () => GetPCTCValue(db, item);
                    break;
                // These listed types keep the initial getter and so yield 0, while an unlisted
                // type falls to the default and yields null before the conversion to 0.
                case "PRTCGV:PRTCGV_TCR_AA":
                    break;
                case "PRTCGV:PRTCGV_TCR_BF":
                    break;
                case "PRTCGV:PRTCGV_TCR_APB":
                    break;
                // This label has a trailing colon, so a type of exactly "TRCTC" does not match it
                // and goes to the default.
                case "TRCTC:":
                    break;
                case "TRDTC:CCA":
                    break;
                case "TRDTC:CTB":
                    break;
                default:
                    getValue = () => Task.FromResult((decimal?)null);
                    break;
            }

            var value = await getValue();
            // A null value, including the default case's null, becomes 0 here, so callers never
            // receive null even though the return type allows it.
            var result = value.GetValueOrDefault().TruncateDecimal(removePrecision);
            return result;
        }

        // The value readers GetCommentItemValue picks by calculation type: each returns the figure the commented cell
        // holds now, read the way HasValueChanged (CommentsLogic.HasValueChanged.cs) reads it (AddressSection, MetaAddress,
        // ColumnKey), or null when the row is missing or the address is not one it knows.
        private static Task<decimal?> GetGlReconValue(IRenveFenDbContext db, CommentStoreItems item)
        {
            decimal? value = null;
            if (item.MetaAddress.Length == 0)
            {
                var glitem = db.GLRItem.FirstOrDefault(x => x.GLRItemID == item.ItemID);
                if (glitem != null)
                {
                    if (item.ColumnKey == "-702") value = glitem.OriginalAmount;
                    if (item.ColumnKey == "-703") value = glitem.JournalAmount.GetValueOrDefault();
                    if (item.ColumnKey == "-704") value = glitem.CurrentAmount;
                    if (item.ColumnKey == "-705") value = glitem.RenveFenAmount.GetValueOrDefault();
                    if (item.ColumnKey == "-706") value = glitem.DifferenceAmount.GetValueOrDefault();
                }
            }
            else if (item.MetaAddress == "GLRAccountTotal")
            {
                value = db.GLRHeader.FirstOrDefault(x => x.TaxPeriodID == item.TaxPeriodID)?.DifferenceTotal;
            }
            return Task.FromResult(value);
        }

        private static async Task<decimal?> GetDDTValue(IRenveFenDbContext db, CommentStoreItems item)
        {
            if (item.AddressSection != "DDT_VA_T" && item.AddressSection.StartsWith("DDT_VA"))
            {
                var ddtValItem = db.DDTItem.FirstOrDefault(x => x.DDTItemID == item.ItemID);
                if (ddtValItem == null) return null;
                var totals = await DDTLogic.GetDDT_VA_Item(db, item.TaxPeriodID, ddtValItem);
                return PickVaTotal(item.MetaAddress, totals.Item1, totals.Item2, totals.Item3);
            }
            switch (item.AddressSection)
            {
                case "DDT_A":
                case "DDT_B":
                case "DDT_C":
                    {
                        var ddtItem = db.DDTItem.FirstOrDefault(x => x.DDTItemID == item.ItemID);
                        if (ddtItem == null) return null;
                        if (item.ColumnKey == "-200") return ddtItem.CurrentYearValue;
                        if (item.ColumnKey == "-201") return ddtItem.PreviousYearValue;
                        return null;
                    }
                case "DDT_A_T":
                case "DDT_B_T":
                case "DDT_C_T":
                    {
                        decimal totalValue = 0;
                        if (item.ColumnKey == "-200")
                            totalValue = DDTLogic.GetDDTGroupTotalCurrentYear(db, item.CalculationGroupID.GetValueOrDefault(), item.CalculationItemID.GetValueOrDefault());
                        if (item.ColumnKey == "-201")
                            totalValue = DDTLogic.GetDDTGroupTotalPrevYear(db, item.CalculationGroupID.GetValueOrDefault(), item.CalculationItemID.GetValueOrDefault());
                        return totalValue;
                    }
                case "DDT_VA_T":
                    {
                        var totals = await DDTLogic.GetDDT_VA_Totals(db, item.TaxPeriodID);
                        return PickVaTotal(item.MetaAddress, totals.Item1, totals.Item2, totals.Item3);
                    }
            }
            return null;
        }

        // Value-added rows: OB is the first figure, CA the second and CB the third; any other address reads 0.
        private static decimal PickVaTotal(string metaAddress, decimal openingBalance, decimal currentAmount, decimal closingBalance)
        {
            switch (metaAddress)
            {
                case "OB": return openingBalance;
                case "CB": return closingBalance;
                case "CA": return currentAmount;
            }
            return 0;
        }

        private static Task<decimal?> GetDTCValue(IRenveFenDbContext db, CommentStoreItems item)
        {
            decimal? value = null;
            if (item.GroupName == "Sub Total" || item.GroupName == "Total" || item.GroupName == "Grand Total")
            {
                switch (item.AddressSection)
                {
                    case "DTC_A":
                    case "DTC_B":
                    case "DTC_C":
                    case "GrandTotal":
                        var itemTotal = db.DTCItemTotals.FirstOrDefault(x => x.DTCItemTotalID == item.ItemID);
                        if (itemTotal != null)
                            value = GetDtcColumnValue(item.ColumnKey,
                                itemTotal.ClosingCA, itemTotal.ClosingTB, itemTotal.ClosingTD, itemTotal.ClosingDT, itemTotal.ClosingRate, itemTotal.MovementTD, itemTotal.MovementCTC, itemTotal.CalculatedOB,
                                itemTotal.OpeningCA, itemTotal.OpeningTB, itemTotal.OpeningTD, itemTotal.OpeningDT, itemTotal.OpeningRate);
                        break;
                }
            }
            else
            {
                var dtcItem = db.DTCItem.FirstOrDefault(x => x.DTCItemID == item.ItemID);
                if (dtcItem != null)
                    value = GetDtcColumnValue(item.ColumnKey,
                        dtcItem.ClosingCA, dtcItem.ClosingTB, dtcItem.ClosingTD, dtcItem.ClosingDT, dtcItem.ClosingRate, dtcItem.MovementTD, dtcItem.MovementCTC, dtcItem.CalculatedOB,
                        dtcItem.OpeningCA, dtcItem.OpeningTB, dtcItem.OpeningTD, dtcItem.OpeningDT, dtcItem.OpeningRate);
            }
            return Task.FromResult(value);
        }

        // The DTC column keys "-800" to "-812" in the order DoDtcValueCheck (CommentsLogic.RenameItemAndDtcValueCheck.cs) compares them.
        private static decimal? GetDtcColumnValue(string columnKey, decimal closingCa, decimal closingTb, decimal closingTd, decimal closingDt, decimal closingRate, decimal movementTd, decimal movementCtc, decimal calculatedOb, decimal openingCa, decimal openingTb, decimal openingTd, decimal openingDt, decimal openingRate)
        {
            switch (columnKey)
            {
                case "-800": return closingCa;
                case "-801": return closingTb;
                case "-802": return closingTd;
                case "-803": return closingRate;
                case "-804": return closingDt;
                case "-805": return movementTd;
                case "-806": return movementCtc;
                case "-807": return calculatedOb;
                case "-808": return openingCa;
                case "-809": return openingTb;
                case "-810": return openingTd;
                case "-811": return openingRate;
                case "-812": return openingDt;
            }
            return null;
        }

        private static Task<decimal?> GetRTLValue(IRenveFenDbContext db, CommentStoreItems item)
        {
            decimal? value = null;
            if (item.MetaAddress == "CrossTotal" && item.CalculationGroupID.HasValue)
            {
                var rtlHeader = db.RTLHeader.FirstOrDefault(x => x.TaxPeriodID == item.TaxPeriodID);
                var allItems = DatabaseSelector.SelectRTLItems(db, rtlHeader.RTLHeaderID);
                value = EnumerableFilter.FilterRTLItemTotal(allItems, item.CalculationGroupID.Value, item.CalculationItemID);
            }
            else if (item.MetaAddress.StartsWith("PPTotal|") || item.MetaAddress.StartsWith("GrandColTotal|"))
            {
                var yearColumn = Convert.ToInt32(item.MetaAddress.Replace("PPTotal|", "").Replace("GrandColTotal|", ""));
                var rtlHeader = db.RTLHeader.FirstOrDefault(x => x.TaxPeriodID == item.TaxPeriodID);
                value = DatabaseSelector.SelectRTLItems(db, rtlHeader.RTLHeaderID).Where(x => x.TaxYearID == yearColumn).Sum(y => y.Value);
            }
            else if (item.MetaAddress == "GrandCrossTotal")
            {
                var rtlHeader = db.RTLHeader.FirstOrDefault(x => x.TaxPeriodID == item.TaxPeriodID);
                var listOfYearColumns = db.RTLItem.Where(x => x.RTLHeaderID == rtlHeader.RTLHeaderID).Select(x => x.TaxYearID).Distinct().ToList();
                var items = DatabaseSelector.SelectRTLItems(db, rtlHeader.RTLHeaderID);
                value = items.Where(y => listOfYearColumns.Contains(y.TaxYearID)).Sum(y => y.Value);
            }
            else if (item.MetaAddress.Length == 0)
            {
                value = db.RTLItem.FirstOrDefault(x => x.RTLItemID == item.ItemID)?.Value;
            }
            return Task.FromResult(value);
        }

        private static Task<decimal?> GetCTLValue(IRenveFenDbContext db, CommentStoreItems item)
        {
            decimal? value = null;
            if (item.MetaAddress == "CrossTotal" && item.CalculationGroupID.HasValue)
            {
                var ctlHeader = db.CTLHeader.FirstOrDefault(x => x.TaxPeriodID == item.TaxPeriodID);
                var allItems = DatabaseSelector.SelectCTLItems(db, ctlHeader.CTLHeaderID);
                value = EnumerableFilter.FilterCTLItemTotal(allItems, item.CalculationGroupID.Value, item.CalculationItemID);
            }
            else if (item.MetaAddress.StartsWith("PPTotal|") || item.MetaAddress.StartsWith("GrandColTotal|"))
            {
                var yearColumn = Convert.ToInt32(item.MetaAddress.Replace("PPTotal|", "").Replace("GrandColTotal|", ""));
                var ctlHeader = db.CTLHeader.FirstOrDefault(x => x.TaxPeriodID == item.TaxPeriodID);
                value = DatabaseSelector.SelectCTLItems(db, ctlHeader.CTLHeaderID).Where(x => x.TaxYearID == yearColumn).Sum(y => y.Value);
            }
            else if (item.MetaAddress == "GrandCrossTotal")
            {
                var ctlHeader = db.CTLHeader.FirstOrDefault(x => x.TaxPeriodID == item.TaxPeriodID);
                var listOfYearColumns = db.CTLItem.Where(x => x.CTLHeaderID == ctlHeader.CTLHeaderID).Select(x => x.TaxYearID).Distinct().ToList();
                var items = DatabaseSelector.SelectCTLItems(db, ctlHeader.CTLHeaderID);
                value = items.Where(y => listOfYearColumns.Contains(y.TaxYearID)).Sum(y => y.Value);
            }
            else if (item.MetaAddress.Length == 0)
            {
                value = db.CTLItem.FirstOrDefault(x => x.CTLItemID == item.ItemID)?.Value;
            }
            return Task.FromResult(value);
        }

        private static Task<decimal?> GetCTCValue(IRenveFenDbContext db, CommentStoreItems item)
        {
            return Task.FromResult(db.CTCItem.FirstOrDefault(x => x.CTCItemID == item.ItemID)?.CalculationValue);
        }

        private static Task<decimal?> GetRTCValue(IRenveFenDbContext db, CommentStoreItems item)
        {
            decimal? value = null;
            if (item.MetaAddress.StartsWith("CrossTotal|"))
            {
                if (item.CalculationGroupID.HasValue)
                {
                    var refined = item.MetaAddress.Split('|')[1] == "Refined";
                    var thisCalcHeader = db.CalcHeader.FirstOrDefault(x => x.TaxPeriodId == item.TaxPeriodID);
                    var thisPeriod = db.TaxPeriod.FirstOrDefault(x => x.TaxPeriodID == item.TaxPeriodID);
                    var thisYear = db.TaxYear.FirstOrDefault(x => x.TaxYearID == thisPeriod.TaxYearID);
                    var rtcHeader = db.RTCHeader.FirstOrDefault(x => x.CalcHeaderID == thisCalcHeader.Id);
                    var incomeCategories = db.CompanyIncomeCategory.Where(x => x.CompanyID == thisYear.CompanyID).ToList().Where(x => x.ExcludeFromSupplementary == refined).ToList();
                    decimal sum = 0;
                    foreach (var incomeCat in incomeCategories)
                    {
                        sum = sum + db.RTCItem.FirstOrDefault(x => x.RTCHeaderID == rtcHeader.RTCHeaderID &&
                            x.CalculationGroupID == item.CalculationGroupID &&
                            x.CalculationItemID == item.CalculationItemID &&
                            x.CompanyIncomeCategoryID == incomeCat.CompanyIncomeCategoryID).CalculationValue;
                    }
                    value = sum;
                }
            }
            else if (item.MetaAddress.StartsWith("CrossTotal>"))
            {
                var thisCalcHeader = db.CalcHeader.FirstOrDefault(x => x.TaxPeriodId == item.TaxPeriodID);
                var rtcHeader = db.RTCHeader.FirstOrDefault(x => x.CalcHeaderID == thisCalcHeader.Id);
                decimal val = 0;
                switch (item.MetaAddress.Split('>')[1])
                {
                    case "RoyaltyPctExclMinRefined": val = rtcHeader.RoyaltyPctExclMinRefined; break;
                    case "RoyaltyPctExclMinUnrefined": val = rtcHeader.RoyaltyPctExclMinUnrefined; break;
                    case "RoyaltyPctRefined": val = rtcHeader.RoyaltyPctRefined; break;
                    case "RoyaltyPctUnrefined": val = rtcHeader.RoyaltyPctUnrefined; break;
                    case "TransitionalCreditRefined": val = rtcHeader.TransitionalCreditRefined; break;
                    case "TransitionalCreditUnrefined": val = rtcHeader.TransitionalCreditUnrefined; break;
                }
                value = val;
            }
            else if (item.MetaAddress.Length == 0)
            {
                value = db.RTCItem.FirstOrDefault(x => x.RTCItemID == item.ItemID)?.CalculationValue;
            }
            return Task.FromResult(value);
        }

        private static Task<decimal?> GetPCTCValue(IRenveFenDbContext db, CommentStoreItems item)
        {
            var pctcItem = db.Database.SqlQuery<ProvCTCItem>("SELECT * FROM [tbl_ProvCTCItem] WHERE [ProvCTCItemID] = @ProvCTCItemID ", new System.Data.SqlClient.SqlParameter("@ProvCTCItemID", (object)item.ItemID ?? DBNull.Value)).SingleOrDefault();
            return Task.FromResult(pctcItem?.ProvCalculationValue);
        }

        private static async Task<decimal?> GetDisbursementValue(IRenveFenDbContext db, CommentStoreItems item)
        {
            if (item.MetaAddress.Length == 0)
            {
                var disbsItem = db.DISBSItem.FirstOrDefault(x => x.DISBSItemID == item.ItemID);
                if (disbsItem == null) return null;
                if (item.ColumnKey == "-900") return disbsItem.CurrentYearValue;
                if (item.ColumnKey == "-901") return disbsItem.PreviousYearValue.GetValueOrDefault();
                return null;
            }
            switch (item.MetaAddress)
            {
                case "DISBS_TAX_EXPENSE_LastYear": return await CalculationLogic.GetDisbsTaxExpense(db, item.TaxPeriodID, false);
                case "DISBS_TAX_EXPENSE_ThisYear": return await CalculationLogic.GetDisbsTaxExpense(db, item.TaxPeriodID, true);
                case "DISBS_TOTAL_TAX_EXPENSE_LastYear": return await CalculationLogic.GetDisbsTotalTaxExpense(db, item.TaxPeriodID, false);
                case "DISBS_TOTAL_TAX_EXPENSE_ThisYear": return await CalculationLogic.GetDisbsTotalTaxExpense(db, item.TaxPeriodID, true);
                case "DISBS_A_ThisYearTotal":
                case "DISBS_B_ThisYearTotal":
                case "DISBS_C_ThisYearTotal":
                case "DISBS_D_ThisYearTotal":
                case "DISBS_E_ThisYearTotal":
                case "DISBS_F_ThisYearTotal":
                case "DISBS_G_ThisYearTotal":
                    return CalculationLogic.GetDisbsGroupTotalCurrentYear(db, item.CalculationGroupID.Value);
                case "DISBS_A_LastYearTotal":
                case "DISBS_B_LastYearTotal":
                case "DISBS_C_LastYearTotal":
                case "DISBS_D_LastYearTotal":
                case "DISBS_E_LastYearTotal":
                case "DISBS_F_LastYearTotal":
                case "DISBS_G_LastYearTotal":
                    return CalculationLogic.GetDisbsGroupTotalPreviousYear(db, item.CalculationGroupID.Value);
            }
            return 0;
        }
    }
}
