/*
 * Works out whether one company in a group can be chosen as the group's Designated Entity.
 * GetDivisionIncomeCategories takes a company's income categories from its latest CTC calculation
 * and adds the gold mining tax rates of its underground categories to a rate dictionary that the
 * caller passes by ref. GetCompanyForDesignatedEntityValidation takes a group-wide category list
 * and a rate dictionary of that kind. It records an issue for each failed check and marks the
 * company eligible only when no issue was found.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;

namespace RenveFen.Logic
{
    public static partial class GroupLogic
    {
        #region Group
        private static IEnumerable<CompanyIncomeCategory> GetDivisionIncomeCategories(IRenveFenDbContext db, CompanyGroup x, ref Dictionary<CompanyIncomeCategory, decimal> goldMiningTaxRates)
        {
            // First throws if the company has no CTC calculation header; the newest one by
            // DateCreated is used.
            var latestCalcHeader = db.CalcHeader.Include(y => y.TaxPeriod).OrderByDescending(y => y.DateCreated).First(y => y.CalculationTypeId == (int)CalculationTypes.CTC && y.CompanyId == x.CompanyID);
            var companyIncomeCategories = FetchHelper.SelectIncomeCategoriesByCalculation(db, latestCalcHeader.Id);

            if (!companyIncomeCategories.Any())
            {
                // The fallback is an unsaved surface category with ID 0, so it gets no gold mining
                // rate and marks the result for the branch in the return below.
                companyIncomeCategories = new List<CompanyIncomeCategory> { new CompanyIncomeCategory { CategoryCode = "CTC", CategoryDescription = "Normal Income", Company = x.Company, CompanyID = x.Company.CompanyID, MineNumber = 0, IsRefined = null, MineTypeID = MineTypeEnum.Surface } };
            }

            // Only underground categories carry a gold mining rate.
            var goldMiningIncomeCategoryIds = companyIncomeCategories.Where(y => y.MineTypeID == MineTypeEnum.Underground).Select(z => z.CompanyIncomeCategoryID).ToList();
            // Single throws if two fetched categories share an ID. Two CICRate rows for one
            // category in the period would give a duplicate key and throw.
            var divisionGoldMiningTaxRates = db.CICRate.Where(y => y.TaxPeriodID == latestCalcHeader.TaxPeriodId && goldMiningIncomeCategoryIds.Contains(y.CompanyIncomeCategoryID))
                .ToDictionary(y => companyIncomeCategories.Single(z => z.CompanyIncomeCategoryID == y.CompanyIncomeCategoryID), y => y.GoldMiningTaxRate);

            // Union drops only pairs equal in both key and value, so the same category arriving
            // again with a different rate makes ToDictionary throw. Assigning to the ref parameter
            // replaces the caller's dictionary with the merged one.
            goldMiningTaxRates = goldMiningTaxRates.Union(divisionGoldMiningTaxRates).ToDictionary(y => y.Key, y => y.Value);

            var allIncomeCategoryIds = companyIncomeCategories.Select(z => z.CompanyIncomeCategoryID).ToList();

            // Returns the company's own tracked category instances rather than the fetched ones,
            // so callers compare against entities attached to the company; the unsaved default
            // category is returned as built.
            return allIncomeCategoryIds.Contains(0) ? companyIncomeCategories.ToList() : x.Company.CompanyIncomeCategory.Where(y => allIncomeCategoryIds.Contains(y.CompanyIncomeCategoryID)).ToList();
        }

        private async static ValueTask<CompanyForDesignatedEntity> GetCompanyForDesignatedEntityValidation(IRenveFenDbContext db, CompanyGroup x, List<int> calculationOpenStatuses, List<CompanyIncomeCategory> allIncomeCategoriesInGroup, Dictionary<CompanyIncomeCategory, decimal> goldMiningTaxRates, decimal majorityGoldMiningTaxRate, RenveFen.Framework.Model.Entities.Group targetGroup)
        {
            var detailsCompany = new CompanyForDesignatedEntity().CopyFrom(x.Company);
            var issues = new List<string>();

            var latestCalcHeader = await DatabaseSelector.SelectCalcHeaderLastByCompany(db, x.CompanyID);

            if (!latestCalcHeader.OpeningBalancesEntered)
            {
                issues.Add("DTC opening balances haven't been accepted.");
            }

            // Available only when a real header exists (Id above zero) and its state is one of the
            // open states.
            detailsCompany.CalcHeaderAvailable = latestCalcHeader.Id > 0 && calculationOpenStatuses.Contains(latestCalcHeader.CalculationStateId);

            var ctlObHeader = DatabaseSelector.SelectCTLOBHeaderByCompany(db, x.Company.CompanyID);

            if (!ctlObHeader.IsAccepted)
            {
                issues.Add("CTL opening balances haven't been accepted.");
            }

            // Each category owned by another company in the group needs exactly one matching
            // category here; SingleOrDefault throws if more than one matches.
            foreach (var groupIncomeCategory in allIncomeCategoriesInGroup.Where(y => y.CompanyID != x.CompanyID))
            {
                var target = x.Company.CompanyIncomeCategory.SingleOrDefault(y => y.DesignatedEntityCICMatchesGroupCIC(groupIncomeCategory));

                if (target is null)
                {
                    issues.Add("Division target income category missing: " + groupIncomeCategory.IncomeCategoryFullName);
                }

            }

            // This flags only when at least two distinct rates exist, and it does not depend on
            // the company being checked. For example, with rates 0.3, 0.3 and 0.25 and a majority
            // of 0.3, the company owning the 0.25 category is listed. A company is listed once for
            // each mismatching category it owns.
            if (goldMiningTaxRates.Any() && goldMiningTaxRates.GroupBy(y => y.Value).Count() > 1)
            {
                issues.Add("The following companies have gold mining tax rates that do not match the majority rate:" + Environment.NewLine +
                    string.Join(Environment.NewLine,
                    goldMiningTaxRates
                    .Where(y => y.Value != majorityGoldMiningTaxRate)
                    .Select(y => targetGroup.CompanyGroup.Single(z => z.CompanyID == y.Key.CompanyID).Company.CompanyName)
                    .ToList()));
            }

            // Any single issue makes the company ineligible.
            detailsCompany.Eligable = !issues.Any();

            if (!detailsCompany.Eligable)
            {
                // Detail is set only when the company is ineligible, with one " - " line per
                // issue.
                detailsCompany.Detail = "You are unable to select the current division as the Designated Entity due to the following issues..." + Environment.NewLine + Environment.NewLine + string.Join(Environment.NewLine, issues.Select(y => " - " + y));
            }

            return detailsCompany;

        }
        #endregion
    }
}
