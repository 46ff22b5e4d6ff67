/*
 * Builds new CTC items for calc headers during migration of the "Current Tax Calculation"
 * template. For each calc header reached from the given tax periods, it yields one item per
 * company income category that existing CTC items of that header already reference, and then one
 * item with no category. The income categories come from DbContext and are cached per calc header
 * id, so later calls only query headers not seen before. The group and item creation paths share
 * this logic and its cache.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Serilog.Context;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;

namespace RenveFen.Logic.Calculations.Migrations
{
    public class CtcCalculationTypeContextHelper : CalculationTypeContextHelper<CTCItem>
    {
        /// <summary>
        /// Cache of income categories keyed by calc header id; it only grows. A header with no
        /// categorised CTC items gets no group, so it is queried again on later calls.
        /// </summary>
        private readonly List<IGrouping<int, CompanyIncomeCategory>> _incomeCategoriesByCalcHeaderId;
        public CtcCalculationTypeContextHelper(MigrationHelper migrationHelper) : base(migrationHelper)
        {
            _incomeCategoriesByCalcHeaderId = new List<IGrouping<int, CompanyIncomeCategory>>();
        }

        protected override string CalculationTemplateName => "Current Tax Calculation";

        protected override Func<CalculationGroup, ICollection<CTCItem>> CalculationGroupItemsAccessor =>
            group => group.CTCItem;

        protected override Func<CalculationItem, ICollection<CTCItem>> CalculationItemItemsAccessor =>
            item => item.CTCItem;

        protected override IQueryable<TaxPeriod> GetCalcTargetInclude(IQueryable<TaxPeriod> queryable)
        {
            // CalcHeader is loaded eagerly because item creation walks each period's CalcHeader
            // collection.
            return queryable.Include(x => x.CalcHeader).Include(x => x.TaxYear);
        }

        protected override IEnumerable<CTCItem> CreateNewCalculationGroupItemsPerTaxPeriod(
            IEnumerable<TaxPeriod> taxPeriods)
        {
            return CreateNewItemsPerTaxPeriod(taxPeriods);
        }

        protected override IEnumerable<CTCItem> CreateNewCalculationItemItemsPerTaxPeriod(
            IEnumerable<TaxPeriod> taxPeriods)
        {
            return CreateNewItemsPerTaxPeriod(taxPeriods);
        }

        /// <summary>
        /// Runs as an iterator, so the cache lookup and any database query happen only once the
        /// caller starts enumerating.
        /// </summary>
        private IEnumerable<CTCItem> CreateNewItemsPerTaxPeriod(IEnumerable<TaxPeriod> taxPeriods)
        {
            var relevantCalcHeaderIds = taxPeriods.SelectMany(x => x.CalcHeader).Select(x => x.Id).ToList();
            EnsureIncomeCategoriesAvailable(relevantCalcHeaderIds);

            foreach (var calcHeader in taxPeriods.SelectMany(x => x.CalcHeader))
            {
                // Each key occurs at most once, because GroupBy yields one group per id and
                // already cached ids are filtered out before loading.
                var incomeCategories = _incomeCategoriesByCalcHeaderId
                    .SingleOrDefault(x => x.Key == calcHeader.Id);

                if (incomeCategories != null)
                {
                    foreach (var incomeCategory in incomeCategories)
                    {
                        var ctcItem = new CTCItem()
                        {
                            CalcHeader = calcHeader,
                            CompanyIncomeCategoryID = incomeCategory.CompanyIncomeCategoryID,
                        };
                        MigrationHelper.FixEntityBasics(ctcItem);
                        yield return ctcItem;
                    }
                }

                // Added for every header, even one without categories; a header with two
                // categories yields three items.
                var defaultCtcItem = new CTCItem()
                {
                    CalcHeader = calcHeader
                };
                MigrationHelper.FixEntityBasics(defaultCtcItem);
                yield return defaultCtcItem;
            }
        }

        private void EnsureIncomeCategoriesAvailable(List<int> relevantCalcHeaderIds)
        {
            // Drops ids already in the cache, so only uncached headers reach the database.
            relevantCalcHeaderIds = relevantCalcHeaderIds.Except(_incomeCategoriesByCalcHeaderId.Select(x => x.Key))
                .ToList();
            if (relevantCalcHeaderIds.Any())
            {
                var incomeCategoriesStatementsPerItem = from ctcItem in DbContext.CTCItem
                    join incomeCategory in DbContext.CompanyIncomeCategory on ctcItem.CompanyIncomeCategoryID equals
                        incomeCategory.CompanyIncomeCategoryID
                    where relevantCalcHeaderIds.Contains(ctcItem.CalcHeaderID)
                    select new
                    {
                        ctcItem.CalcHeaderID,
                        incomeCategory
                    };
                // Several existing CTC items of one header may reference the same category;
                // Distinct keeps one pair per header and category, so that category gets only one
                // new item.
                var incomeCategoriesPerItem = incomeCategoriesStatementsPerItem.Distinct();
                var incomeCategoriesGroupedByItem = incomeCategoriesPerItem
                    .GroupBy(x => x.CalcHeaderID, x => x.incomeCategory).ToList();
                _incomeCategoriesByCalcHeaderId.AddRange(incomeCategoriesGroupedByItem);
            }
        }
    }
}
