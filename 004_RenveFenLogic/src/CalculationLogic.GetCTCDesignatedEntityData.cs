/*
 * Gathers the data for a CTC designated-entity calculation across a tax-paying group. Both methods
 * go from a calculation header to its company, to the one tax-payer group that company belongs to,
 * and to that group's active companies. GetCTCDesignatedEntityData then finds, for each active
 * company, the tax period with the same end date and its CTC header. It fetches the combined group
 * data and builds the income category list from the column names of the first returned table.
 * ValidationService runs the same lookups and returns an empty string.
 */
using MoreLinq.Extensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        static LoggerAdapter traceLogger = LogManagerAdapter.GetLogger(typeof(CalculationLogic));

        public static async Task<string> ValidationService(IRenveFenDbContext db, int calculationId)
        {
            using (traceLogger.TraceTimedMethod(new Tuple<string, string>("traceLevel", "1")))
            {
                // SingleAsync throws unless exactly one header has this id, so a bad id ends the
                // method with an exception.
                var thisCalcHeader = await db.CalcHeader.SingleAsync(x => x.Id == calculationId);
                var taxPeriod = await db.TaxPeriod.Include(x => x.TaxYear).SingleAsync(x => x.TaxPeriodID == thisCalcHeader.TaxPeriodId);
                var company = await db.Company.Include(x => x.CompanyGroup.Select(y => y.Group)).SingleAsync(x => x.CompanyID == thisCalcHeader.CompanyId);
                // Single throws if the company belongs to no tax-payer group or to more than one.
                var companyGroupId = company.CompanyGroup.Single(x => x.Group.IsTaxPayer).GroupID;
                // Inactive companies are dropped, including the calculation's own company if it is
                // inactive.
                var companiesInGroup = (await db.Group.Include(x => x.CompanyGroup.Select(y => y.Company)).SingleAsync(x => x.GroupID == companyGroupId)).CompanyGroup.Select(x => x.Company).Where(x => x.IsActive).ToList();

                var targetIncomeCategories = FetchHelper.SelectIncomeCategoriesByCalculation(db, calculationId);

                // An empty string is returned once every lookup succeeds; a failed lookup raises
                // an exception instead.
                return string.Empty;
            }
        }

        public static async Task<CTCDesignatedEntityData> GetCTCDesignatedEntityData(IRenveFenDbContext db, int taxPeriodId, LockInfo lockInfo)
        {
            using (traceLogger.TraceTimedMethod(new Tuple<string, string>("traceLevel", "1")))
            {
                var targetCalcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodId);
                var rtcHeader = DatabaseSelector.SelectRTCHeaderByCalcHeader(db, targetCalcHeader.Id);
                var thisCompany = db.Company.Include(company => company.CompanyGroup.Select(x => x.Group)).Single(x => x.CompanyID == targetCalcHeader.CompanyId);
                var groupId = thisCompany.CompanyGroup.Single(x => x.Group.IsTaxPayer).GroupID;
                var thisGroup = db.Group.Include(x => x.CompanyGroup.Select(y => y.Company)).Single(x => x.GroupID == groupId);
                var companiesInGroup = thisGroup.CompanyGroup.Select(x => x.Company).Where(x => x.IsActive).ToList();

                var targetIncomeCategories = FetchHelper.SelectIncomeCategoriesByCalculation(db, targetCalcHeader.Id);

                // Mining counts only when a category has mining income and a mine number above
                // zero; the flag is passed to GetCombinedCtcData.
                var hasMining = targetIncomeCategories.Any(ic => ic.HasMiningIncome && ic.MineNumber > 0);

                var thisTaxPeriod = await DatabaseSelector.SelectTaxPeriod(db, targetCalcHeader.TaxPeriodId);

                var matchingTaxPeriodCtcHeaders = new List<CalcHeader>();
                var companiesWithMissingTaxPeriods = new List<string>();
                foreach (var company in companiesInGroup)
                {
                    // This yields null when the company has no period ending on the same date, and
                    // throws if it has two such periods.
                    var taxPeriod = db.TaxPeriod.SingleOrDefault(x => x.TaxYear.CompanyID == company.CompanyID && x.EndDate == thisTaxPeriod.EndDate);

                    if (taxPeriod == null)
                    {
                        companiesWithMissingTaxPeriods.Add(company.CompanyName);
                    }
                    else
                    {
                        // Single requires exactly one CTC header for the matched period, so a
                        // missing or duplicated header throws here.
                        var calcHeaderForTaxPeriod = db.CalcHeader.Single(x => x.TaxPeriodId == taxPeriod.TaxPeriodID && x.CalculationType.Code == "CTC");
                        matchingTaxPeriodCtcHeaders.Add(calcHeaderForTaxPeriod);
                    }
                }

                // Missing periods are gathered for all companies before throwing, so one message
                // names them all, e.g. "No matching tax period for company/companies A, B".
                if (companiesWithMissingTaxPeriods.Any())
                {
                    throw new InvalidOperationException($"No matching tax period for company/companies {string.Join(", ", companiesWithMissingTaxPeriods)}");
                }

                var companyIncomeCategoryCache = new CompanyIncomeCategoryCache(db);

                var designatedEntityAssessableLossDataFirstPass = await GetCombinedCtcData(db, lockInfo, thisGroup.GroupID, thisTaxPeriod.TaxPeriodID, hasMining);

                // First throws if Item1 is empty; only the first entry and the table of its first
                // row are used below.
                var designatedEntityDataFirstKeyValue = designatedEntityAssessableLossDataFirstPass.Item1.First();
                // The first three columns are skipped. A column counts only if its name starts
                // with '0' or '1' and contains " - ", and its id is that first digit: "1 - X"
                // gives 1. Each id must match exactly one of the calculation's income categories,
                // or Single throws.
                var toReturn = new CTCDesignatedEntityData(
                    designatedEntityDataFirstKeyValue.Value
                        .First().Table.Columns.Cast<DataColumn>()
                        .Skip(3)
                        .ToList()
                        .Where(x=>(x.ColumnName[0] == '0' || x.ColumnName[0] == '1') && x.ColumnName.Contains(" - "))
                        .Select(x => int.Parse(x.ColumnName[0] + ""))
                        .Select(x=>new DesignatedEntityCalcAssessableLossIncomeCategoryData
                        {
                            IncomeCategoryId = x,
                            IncomeCategoryIdName = targetIncomeCategories.Single(y => y.Id == x).IncomeCategory.Code
                        })
                        .ToList(),
                    targetCalcHeader, 
                    rtcHeader.RTCHeaderID,
                    designatedEntityAssessableLossDataFirstPass);

                return toReturn;
            }
        }
    }
}
