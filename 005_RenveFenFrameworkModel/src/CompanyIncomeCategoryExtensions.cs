/*
 * Finds the designated-entity income category that corresponds to a source or group income
 * category. FindMatchingIncomeCategoryForDesignatedEntity filters a sequence with
 * DesignatedEntityCICMatchesGroupCIC and allows at most one hit. A pair matches when the
 * description and identifier line up, the mining details agree and the IsRefined values are equal
 * or both missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
    public static class CompanyIncomeCategoryExtensions
    {

        /// <summary>
        /// Returns null when nothing matches and throws ArgumentException on two or more matches,
        /// so a non-null result is the single match.
        /// </summary>
        public static CompanyIncomeCategory FindMatchingIncomeCategoryForDesignatedEntity(this IEnumerable<CompanyIncomeCategory> allDesignatedEntityCICs, CompanyIncomeCategory sourceDivisionCompanyIncomeCategory)
        {

            // ToList evaluates the filter once, so Count and FirstOrDefault do not enumerate the
            // source again.
            List<CompanyIncomeCategory> incomeCategories = allDesignatedEntityCICs.Where(x => x.DesignatedEntityCICMatchesGroupCIC(sourceDivisionCompanyIncomeCategory)).ToList();

            if (incomeCategories.Count > 1)
                throw new ArgumentException("There appears to be more than one designated entity income category that matches the source income category [" + sourceDivisionCompanyIncomeCategory.IncomeCategoryIdentifier + "]");
            return incomeCategories.FirstOrDefault();
        }

        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(CompanyIncomeCategoryExtensions));

        public static bool DesignatedEntityCICMatchesGroupCIC(this CompanyIncomeCategory designatedEntityCIC, CompanyIncomeCategory groupCIC)
        {
            // The comparison crosses fields, so swapping the two arguments can change the result.
            if (designatedEntityCIC.CategoryDescription != groupCIC.IncomeCategoryIdentifier)
                return false;
            // Fails when either the mining flag or the mine number differs; both must
            // agree.
            if (designatedEntityCIC.HasMiningIncome != groupCIC.HasMiningIncome || designatedEntityCIC.MineNumber != groupCIC.MineNumber)
                return false;
            // A null on one side and a value on the other fails, for example null against false,
            // while two nulls pass.
            if (designatedEntityCIC.IsRefined.HasValue != groupCIC.IsRefined.HasValue)
                return false;
            // Reached only when both sides have a value or both are null, and two nulls fall
            // through to true.
            if (designatedEntityCIC.IsRefined.HasValue && groupCIC.IsRefined.HasValue && designatedEntityCIC.IsRefined.Value != groupCIC.IsRefined.Value)
                return false;

            return true;
        }
    }
}
