/*
 * Builds DDT grid and DDT mapping payloads as XML strings, and computes valuation-allowance
 * figures for one DDT item. Each XML method awaits a creator that returns a DDT part and an ICTDD
 * part, then wraps both under a single "u" list and serializes it. The async GetDDT_VA_Item loads
 * the calculation's DTC items, the journal view's mappings and the tax year's opening balances. It
 * then hands these lists to the synchronous overload, which sums old and new deferred tax over
 * linked DTC items.
 */
namespace RenveFen.Logic
{
    #region Dependency


    using RenveFen.Framework.Model;
    using RenveFen.Utilities;

    using EnumsNET;
    using DevExpress.Spreadsheet;
    using Z.EntityFramework.Plus;

    using System;
    using System.Collections.Generic;
    using System.Collections.Concurrent;
    using System.Data;
    using System.Data.Common;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Net.Mail;
    using System.Net.Security;
    using System.Security;
    using System.Security.Cryptography;
    using System.Threading.Tasks;
    using System.Web;
    using System.Xml.Linq;

    #endregion

    public static partial class DDTLogic
    {
        public static async Task<string> GetDDTMappingXML(IRenveFenDbContext db, int viewId, bool mapFromPreviousDTC, RenveFen.Data.LockInfo lockInfo, params string[] roles)
        {
            var (DDT, ICTDD) = await CreateDDTMappingXML(db, viewId, mapFromPreviousDTC, lockInfo, roles);

            // DDT is added before ICTDD, so readers of the string find the parts in that order
            // under the "u" root.
            XmlList xmlList = new XmlList("u");
            xmlList.Add(DDT);
            xmlList.Add(ICTDD);

            // DisableFormatting returns the XML on one line, with no indentation or line breaks.
            return xmlList.ToXML().ToString(SaveOptions.DisableFormatting);
        }
        
        public static async Task<string> GetDDTXML(IRenveFenDbContext db, int taxPeriodID, int viewId, bool showValuationAllowance, RenveFen.Data.CurrencyType curType, int? reportingCurrencyID, RenveFen.Data.LockInfo lockInfo, params string[] roles)
        {
            var (DDT, ICTDD) = await CreateDDTXML(db, taxPeriodID, viewId, showValuationAllowance, curType, reportingCurrencyID, lockInfo, roles);

            XmlList xmlList = new XmlList("u");
            xmlList.Add(DDT);
            xmlList.Add(ICTDD);

            return xmlList.ToXML().ToString(SaveOptions.DisableFormatting);
        }

        public static async Task<Tuple<decimal, decimal, decimal>> GetDDT_VA_Item(IRenveFenDbContext db, int taxPeriodId, RenveFen.Framework.Model.Entities.DDTItem item)
        {
            var calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodId);

            var dtcItems = await DatabaseSelector.SelectDTCItems(db, calcHeader.Id);

            var thisDDT = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, calcHeader.CompanyId, taxPeriodId);
            var thisDDTViews = db.DDTView.Where(x => x.DDTHeaderID == thisDDT.DDTHeaderID).ToList();
            // Single throws unless exactly one view of this DDT header has UseForJournals set, so
            // only the journal view's mappings feed the allowance.
            var thisDDTView = thisDDTViews.Single(x => x.UseForJournals);
            var thisDDTItems = db.DDTItem.Where(x => x.DDTViewID == thisDDTView.DDTViewID).ToList();
            var thisDDTMappings = db.DDTMapping.Where(x => x.DDTViewID == thisDDTView.DDTViewID).ToList();

            var taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodId);
            var taxYear = DatabaseSelector.SelectTaxYear(db, taxPeriod.TaxYearID);
            var thisDTCOpeningBalances = DatabaseSelector.SelectDTCOpeningBalancesByTaxYear(db, taxYear.TaxYearID);

            return GetDDT_VA_Item(dtcItems, thisDDTMappings, thisDTCOpeningBalances, item);
        }

        /// <summary>
        /// GetDDT_VA_Item on lists already loaded: the calculation's DTC items, the journal view's
        /// DDT mappings and the tax year's DTC opening balances (the DDT grid loads them once for
        /// all its valuation-allowance lines).
        /// </summary>
        internal static Tuple<decimal, decimal, decimal> GetDDT_VA_Item(List<RenveFen.Framework.Model.Entities.DTCItem> dtcItems,
            List<RenveFen.Framework.Model.Entities.DDTMapping> thisDDTMappings, List<RenveFen.Framework.Model.Entities.DTCOpeningBalance> thisDTCOpeningBalances,
            RenveFen.Framework.Model.Entities.DDTItem item)
        {
            decimal va = 0.00m, va_Old = 0.00m, va_New = 0.00m;
            // Mappings for this item with no DTC item id add nothing to any total.
            foreach (var y in thisDDTMappings.FilterByDDTItem(item.DDTItemID).Where(x => x.DTCItemID.HasValue))
            {
                var thisDTCItem = dtcItems.FilterItem(y.DTCItemID.Value);

                // For each mapped DTC item, this scans for the DTC item linked to it; the break
                // below means only the first match counts.
                foreach (var x in dtcItems)
                {
                    if (x.LinkedDTCItemID == thisDTCItem.DTCItemID)
                    {
                        var openingDtc = thisDTCOpeningBalances.FilterByCalculationGroupAndItem(x.CalculationGroupID, x.CalculationItemID);

                        // An opening balance whose CreatedByUserID is 0 leaves the old amount
                        // unchanged, while the closing deferred tax is still added to the new
                        // amount.
                        if (openingDtc.CreatedByUserID != 0)
                        {
                            va_Old += openingDtc.OpeningDT;
                        }
                        va_New += DTCLogic.GetDT(x.ClosingCA, x.ClosingTB, x.ClosingRate);
                        break;
                    }
                }
            }

            // The middle value is the movement; for example, an old amount of 100 and a new amount
            // of 150 give (100, 50, 150).
            va = va_New - va_Old;

            var returnValue = new Tuple<decimal, decimal, decimal>(va_Old, va, va_New);
            return returnValue;
        }
    }
}
