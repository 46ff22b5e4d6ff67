/*
 * Decides whether the deferred-tax figures of one tax return year disagree with the current-tax
 * figures mapped to them. It loads the configured decimal places, the year and its company, the
 * mappings, the deferred and current items and their calculation groups. It then drops mappings
 * for certain groups, depending on company status and mining income. Finally it compares the
 * summed DTC_A movements with their mapped current-tax totals, within a 0.02 tolerance.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Utilities;
namespace RenveFen.Logic
{
    public static partial class TRDTCLogic
    {
        /// <summary>
        /// Returns true when the rounded sums differ by more than the tolerance, false otherwise.
        /// </summary>
        public static async Task<bool> DTIsMismatch(IRenveFenDbContext db, int trYearID)
        {
            int noOfDecimals = await GlobalLogic.GetDecimalPlaces(db);
            TRYear trYear = DatabaseSelector.SelectTRYear(db, trYearID);
            Company thisCompany = await DatabaseSelector.SelectCompany(db, trYear.CompanyID);
            decimal sumDTA = 0;
            decimal sumCTD = 0;

            List<TRDTCMapping> mappings = DatabaseSelector.SelectTRDTCMappings(db, trYearID);
            List<TRDTCItem> dtcItems = await DatabaseSelector.SelectTRDTCItems(db, trYearID);
            List<TRCTCItem> ctcItems = DatabaseSelector.SelectTRCTCItems(db, trYearID);
            List<CalculationGroup> ctcCalculationGroups = FetchHelper.SelectCalculationGroupsCTCByTaxReturn(db, trYearID);
            // True when the company belongs to any group whose DesignatedEntityCompanyID is set.
            bool isMemberOfMultinational = db.CompanyGroup.Join(db.Group, companyGroup => companyGroup.GroupID, group => group.GroupID, (companyGroup, group) => new { CompanyGroup = companyGroup, Group = group }).
                Any(x => x.CompanyGroup.CompanyID == thisCompany.CompanyID && x.Group.DesignatedEntityCompanyID != null);

            // For divisions outside such a group, or companies marked for consolidation, CTC_L
            // mappings leave the in-memory list, so they add nothing to sumCTD.
            if ((thisCompany.IsCompanyDivision(trYear) && !isMemberOfMultinational) || thisCompany.IsForConsolidation)
            {
                // There should be no adjusted loss (loss imported from income tax computation). 
                // Otherwise it will be a mismatch (except the settings is changed from company division to others).

                CalculationGroup ctcL = EnumerableFilter.FilterByCode(ctcCalculationGroups, "CTC_L");
                TRCTCItem assessableLossItem = ctcItems.Find(item => item.CalculationGroupID == ctcL.CalculationGroupID);
                mappings.RemoveAll(o => o.CalculationGroupID == ctcL.CalculationGroupID);
            }

            List<CompanyIncomeCategory> cics = FetchHelper.SelectIncomeCategoriesByTaxReturn(db, trYearID);
            // Remove redemption allowance of from comparison when not mining company
            if (!cics.Any(cic => cic.HasMiningIncome))
            {
                // With no mining income category, CTC_O mappings are likewise dropped before the
                // totals are taken.
                CalculationGroup ctcO = EnumerableFilter.FilterByCode(ctcCalculationGroups, "CTC_O");
                TRCTCItem redemptionAllowance = ctcItems.Find(item => item.CalculationGroupID == ctcO.CalculationGroupID);
                mappings.RemoveAll(o => o.CalculationGroupID == ctcO.CalculationGroupID);
            }

            List<CalculationGroup> dtcCalculationGroups = FetchHelper.SelectCalculationGroupsDTCByTaxReturn(db, trYearID);

            foreach (TRDTCItem dtcItem in dtcItems)
            {
                CalculationGroup cGroup = EnumerableFilter.FilterItem(dtcCalculationGroups, dtcItem.CalculationGroupID);
                // Only DTC_A items count; items of other groups add to neither sum.
                if (cGroup.GroupCode == "DTC_A")
                {
                    // Adds the movement in temporary difference, the closing value minus the
                    // opening value.
                    sumDTA = sumDTA + (DTCLogic.GetTD(dtcItem.ClosingCA, dtcItem.ClosingTB) - DTCLogic.GetTD(dtcItem.OpeningCA, dtcItem.OpeningTB));
                    sumCTD = sumCTD + TRCTCLogic.GetCTMappedTotal(mappings, ctcItems, cics.Count, dtcItem.TRDTCItemID);
                }
            }

            // Each sum is rounded on its own to the configured decimals before subtracting.
            decimal diff = Math.Round(sumDTA, noOfDecimals) - Math.Round(sumCTD, noOfDecimals);
            // The test is strictly greater: 100.00 against 99.98 gives 0.02, no mismatch, while
            // 99.97 gives 0.03, a mismatch.
            bool result = Math.Abs(diff) > 0.02m;
            return result;
        }
    }
}
