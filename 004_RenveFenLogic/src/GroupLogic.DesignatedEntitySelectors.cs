/*
 * Loads per-company data for group designated-entity work: the newest calculation header, the
 * income categories used by that header's CTC items, and the gold-mining tax rates of those
 * categories. When a header has no categories, a single unsaved "Normal Income" category stands
 * in. SelectLatestCompanyIncomeCategories merges rates into a dictionary passed by ref, which is
 * the input SelectLatestCompanyWithGoldMiningDifference reads to flag differing rates.
 * CreateIncomeCategory turns a category into a data-layer record numbered from a shared counter.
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
using Group = RenveFen.Framework.Model.Entities.Group;

namespace RenveFen.Logic
{
    public static partial class GroupLogic
    {
        public static async ValueTask<CalcHeader> SelectLatestCalcHeader(IRenveFenDbContext db, CompanyGroup x)
        {
            return await DatabaseSelector.SelectCalcHeaderLastByCompany(db, x.CompanyID);
        }

        public static List<CompanyIncomeCategory> SelectLatestCompanyIncomeCategories(IRenveFenDbContext db, ref Dictionary<CompanyIncomeCategory, decimal> goldMiningTaxRates, CompanyGroup x)
        {
         // Takes the newest CTC header by DateCreated; First throws when the company has no CTC
         // header, whereas SelectCompanyIncomeCategories falls back to id 0.
         var latestCalcHeader = db.CalcHeader.Include(y => y.TaxPeriod).OrderByDescending(y => y.DateCreated).Where(y => y.CalculationTypeId == (int)CalculationTypes.CTC && y.CompanyId == x.CompanyID).First();


            // Distinct is needed because one category joins to many CTC items; results are ordered
            // by code, then sequence.
            List<CompanyIncomeCategory> companyIncomeCategories = (from a in db.CompanyIncomeCategory
                                                                   join b in db.CTCItem on a.CompanyIncomeCategoryID equals b.CompanyIncomeCategoryID
                               where b.CalcHeaderID == latestCalcHeader.Id
                               select a).Distinct().OrderBy(cic => cic.CategoryCode).ThenBy(cic => cic.Sequence).ToList();

            if (!companyIncomeCategories.Any())
            {
                // The fallback's mine type is Main, so the Mica filter below never picks it and it
                // adds no rates.
                companyIncomeCategories = new List<CompanyIncomeCategory>
                {
                    new CompanyIncomeCategory
                    {
                        CategoryCode = "CTC",
                        CategoryDescription = "Normal Income",
                        Company = x.Company,
                        CompanyID = x.Company.CompanyID,
                        MineNumber = 0,
                        MineTypeID=MineTypeEnum.Main,
                        IsRefined = null
                    }
                };
            }

            // Only Mica-type categories get rate lookups; all others are absent from the rate
            // dictionary.
            var incomeCategoryIds = companyIncomeCategories.Where(y => y.MineTypeID == MineTypeEnum.Mica).Select(z => z.CompanyIncomeCategoryID).ToList();

            // Rates come from the header's tax period, keyed by the category objects in the list;
            // ToDictionary throws if two rate rows share a category.
            var goldMiningTaxRates2 = db.CICRate
                .Where(y => y.TaxPeriodID == latestCalcHeader.TaxPeriodId && incomeCategoryIds.Contains(y.CompanyIncomeCategoryID))
                .ToDictionary(y => companyIncomeCategories.Single(z => z.CompanyIncomeCategoryID == y.CompanyIncomeCategoryID), y => y.GoldMiningTaxRate);

            // Union removes only identical key/value pairs, so a category already present with
            // another rate gives a duplicate key and ToDictionary throws. Example: {A:5} with
            // {A:5} gives {A:5}, but {A:5} with {A:7} throws. The ref argument is replaced by a
            // new dictionary, so rates build up across calls.
            goldMiningTaxRates = goldMiningTaxRates.Union(goldMiningTaxRates2).ToDictionary(y => y.Key, y => y.Value);


            return companyIncomeCategories;
        }

        public static CompanyForDesignatedEntity SelectLatestCompanyWithGoldMiningDifference(Dictionary<CompanyIncomeCategory, decimal> goldMiningTaxRates, CompanyGroup x)
        {
            // Copies the company's fields into a new designated-entity object; the group's company
            // is not changed.
            var company = InitHelper.CopyFrom(new CompanyForDesignatedEntity(), x.Company);

            // Counts distinct rate values: {A:5, B:5} gives one group and false, {A:5, B:7} gives
            // two and true; an empty dictionary gives zero groups and false.
            if (goldMiningTaxRates.GroupBy(y => y.Value).Count() > 1)
            {
                company.IsGoldMiningDifference = true;
            }
            else
            {
                company.IsGoldMiningDifference = false;
            }

            return company;
        }

        public static bool IsCalculationNotOpen(List<int> calculationOpenStatuses, CalcHeader x)
        {
            // True when the header's state is not one of the listed open states.
            return !calculationOpenStatuses.Contains(x.CalculationStateId);
        }

        public static string SelectCompanyName(Group targetGroup, CalcHeader x)
        {
            // Single throws if the header's company is not in the group or appears in it more than
            // once.
            return targetGroup.CompanyGroup.Single((CompanyGroup y) => y.CompanyID == x.CompanyId).Company.CompanyName;
        }

        public static bool IsTargetEntity(int targetEntityId, CompanyGroup x)
        {
            return x.CompanyID == targetEntityId;
        }

        public static bool IsDivisionOtherThanTarget(int targetEntityId, CompanyGroup x)
        {
            // Runs the division check against the current time and excludes the target company
            // itself.
            return RenveFenServerSettingsExtensions.IsCompanyDivisionUsingDangerousDateCheck(x.Company, DateTime.Now) && !(x.CompanyID == targetEntityId);
        }

        public static async Task<List<CompanyIncomeCategory>> SelectCompanyIncomeCategories(IRenveFenDbContext db, CompanyGroup x)
        {
            var calcHeader = await DatabaseSelector.SelectCalcHeaderLastByCompany(db, x.CompanyID);

            // With no header, id 0 is queried, which normally matches no CTC items and so leads to
            // the fallback category.
            int calcHeaderId = 0;

            if (calcHeader != null)
            {
                
                    calcHeaderId = calcHeader.Id;
                
            }

            List<CompanyIncomeCategory> list = (from a in db.CompanyIncomeCategory
                                                join b in db.CTCItem on a.CompanyIncomeCategoryID equals b.CompanyIncomeCategoryID
                                                where b.CalcHeaderID == calcHeaderId
                                                select a).Distinct().OrderBy(cic => cic.CategoryCode).ThenBy(cic => cic.Sequence).ToList();

            if (!list.Any<CompanyIncomeCategory>())
            {
                list = new List<CompanyIncomeCategory>
            {
                new CompanyIncomeCategory
                {
                    CategoryCode = "CTC",
                    CategoryDescription = "Normal Income",
                    Company = x.Company,
                    CompanyID = x.Company.CompanyID,
                    MineNumber = 0,
                    MineTypeID = MineTypeEnum.Main,
                    IsRefined = null
                }
            };
            }

            return list;
        }

        public static Data.CompanyIncomeCategory CreateIncomeCategory(int targetEntityId, ref int i, CompanyIncomeCategory income)
        {
            // Description takes IncomeCategoryIdentifier rather than CategoryDescription. Sequence
            // uses i, then increments it, so passing the same counter into calls starting at i=1
            // gives 1, 2, 3.
            var incomeCategory = new Data.CompanyIncomeCategory()
            {
                Code = income.CategoryCode,
                CompanyID = targetEntityId,
                Description = income.IncomeCategoryIdentifier,
                IsIsolated = income.IsIsolated,
                IsNewMine = income.IsNewMine,
                IsRefined = income.IsRefined,
                MineNumber = income.MineNumber,
                MineType = income.MineTypeID,
                Sequence = i++,
            };

            return incomeCategory;
        }
}
}
