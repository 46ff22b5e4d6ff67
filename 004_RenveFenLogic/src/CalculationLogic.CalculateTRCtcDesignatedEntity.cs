/*
 * Runs the designated-entity CTC calculation for one tax return year. It loads the year and its
 * RTC header, finds the company's tax-payer group, and requires every group company still
 * registered at the period end to have a tax year ending on the same date. It then fetches the
 * group's combined CTC data and builds assessable loss data for each income category from its TR
 * columns. It may also build a limitation calculator, then passes all of this to
 * DoDesignatedEntityCtcCalc, with callbacks for the matching-period calculations and value
 * lookups.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Custom;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Logic.Helpers;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using static RenveFen.Framework.Model.DatabaseSelector;
using static RenveFen.Framework.Model.FetchHelper;
using static RenveFen.Logic.GroupLogic;

#endregion

namespace RenveFen.Logic;

public static partial class CalculationLogic
{
    public static async Task CalculateTRCtcDesignatedEntity(IRenveFenDbContext db, int trYearId, LockInfo lockInfo)
    {
        var targetCalcHeader = db.TrackTRYear(trYearId);
        var targetRtcHeader = db.SelectTRRTCHeaderByTRYear(targetCalcHeader.TRYearID);

        var thisCompany = db.Company
            .Include(x => x.CompanyGroup.Select(y => y.Group))
            .Single(x => x.CompanyID == targetCalcHeader.CompanyID);

        // Single throws unless the company belongs to exactly one group flagged as tax payer.
        var groupId = thisCompany.CompanyGroup.Single(x => x.Group.IsTaxPayer).GroupID;
        var thisGroup = db.Group.Include(x => x.CompanyGroup.Select(y => y.Company)).Single(x => x.GroupID == groupId);

        // A null deregistration date counts as still registered; a company deregistered on or
        // before the period end date is left out of the group set.
        var companies = thisGroup
            .CompanyGroup
            .Select(x => x.Company)
            .Where(x => x.DeregistrationDate == null || x.DeregistrationDate > targetCalcHeader.EndDate)
            .ToList();

        var targetIncomeCategories = db.SelectIncomeCategoriesByTaxReturn(targetCalcHeader.TRYearID);
        // Mining income counts only when a category is flagged for it and has a mine number above
        // zero; the flag is passed on to the combined data fetch.
        var hasMiningIncome = targetIncomeCategories.Any(ic => ic.HasMiningIncome && ic.MineNumber > 0);

        var matchingTaxPeriodCtcHeaders = new List<TRYear>();
        var noMatchingCompanyTaxYears   = new List<string>();

        foreach (var company in companies)
        {
            // Matching is by exact end date, so a company whose year ends on another date has no
            // match; SingleOrDefault throws if one company has two years ending on that date.
            var taxPeriodCtcHeader =
                db.TRYear.SingleOrDefault(x => x.CompanyID == company.CompanyID && x.EndDate == targetCalcHeader.EndDate);
            if (taxPeriodCtcHeader == null)
                noMatchingCompanyTaxYears.Add(company.CompanyName);
            else
                matchingTaxPeriodCtcHeaders.Add(taxPeriodCtcHeader);
        }

        // Missing companies are gathered before throwing so one message names them all, e.g. "No
        // matching tax period for company/companies A, B".
        if (noMatchingCompanyTaxYears.Any())
            throw new InvalidOperationException("No matching tax period for company/companies " +
                                                string.Join(", ", noMatchingCompanyTaxYears));

        var rtcItemCache            = db.GetCacheForItem<TRRTCItem>(null);
        var ctcCalcItemCache        = db.GetCacheForItem<TRCTCItem>(null);
        var companyIncomeCategoryCache = new CompanyIncomeCategoryCache(db);

        var combinedCtcData = await CalculationLogic.GetCombinedTRCtcData(db, lockInfo, targetCalcHeader, thisGroup.GroupID, hasMiningIncome);

        // Column layout is read from the table of the first row in the first combined entry; First
        // throws if either collection is empty.
        var firstCombinedEntry = combinedCtcData.Item1.First();
        // The first three columns are skipped, and only the remaining names starting with "TR" are
        // kept as income category columns.
        var trColumns = firstCombinedEntry.Value.First().Table.Columns
            .Cast<DataColumn>()
            .Skip(3)
            .Where(x => x.ColumnName.StartsWith("TR"))
            .ToList();

        var assessableLossIncomeCategoryData = trColumns
            .Where(x => IsDesignatedEntityIncomeCategoryColumn(x, targetIncomeCategories))
            .Select(x => CreateDesignatedEntityAssessableLossIncomeCategoryData(x, combinedCtcData, targetIncomeCategories, companyIncomeCategoryCache))
            .ToList();

        // Stays null unless the company is in the South African jurisdiction and the CTC has a
        // limitation row, and is passed on as null in that case.
        Func<DesignatedEntityCalcAssessableLossIncomeCategoryData, AssessableLossLimitationIncomeCategoryCalculatedData> limitationCalculator = null;

        var isSouthAfricanCompany = AssessableLossGeneralUtils.IsSouthAfricanJurisdictionCompany(db, thisCompany);
        var containsLimitationRow = AssessableLossGeneralUtils.ContainsLimitationRowTrCtc(db, targetCalcHeader.TRYearID);
        if (isSouthAfricanCompany && containsLimitationRow)
        {
            var assessableLossLimitationCompanyData = CalculationLogic.GetCTCDesignatedEntityAssessableLossLimitationData(
                targetCalcHeader.TRYearID,
                targetRtcHeader.TRRTCHeaderID,
                assessableLossIncomeCategoryData,
                ctcCalcItemCache,
                rtcItemCache);
            // Limitation company data is built once above and captured, so each category's call
            // reuses it.
            limitationCalculator = x => CalculateDesignatedEntityAssessableLossLimitation(x, assessableLossLimitationCompanyData);
        }

        // The CTC_J callback finds the item under the tuple's first and second values in the
        // tuple's cache and returns its new calculation value.
        await CalculationLogic.DoDesignatedEntityCtcCalc(
            db,
            targetCalcHeader.TRYearID,
            assessableLossIncomeCategoryData,
            () => CalculateMatchingTaxPeriodCtcs(db, lockInfo, matchingTaxPeriodCtcHeaders),
            x => (x.Item3.Find(x.Item1, "CTC_J", null, x.Item2) as TRCTCItem).NewCalculationValue,
            x => GetDesignatedEntityCombinedValue(x, combinedCtcData, matchingTaxPeriodCtcHeaders),
            x => GetDesignatedEntityCombinedPriorValue(x, combinedCtcData, matchingTaxPeriodCtcHeaders),
            x => GetDesignatedEntityCombinedItemValue(x, combinedCtcData, rtcItemCache),
            ctcCalcItemCache,
            limitationCalculator);
    }
}
