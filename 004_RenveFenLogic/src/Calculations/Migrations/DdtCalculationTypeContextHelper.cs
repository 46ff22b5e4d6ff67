/*
 * Supplies the DDTItem-specific parts used by the generic calculation-type helper: a template
 * name, accessors to the DDTItem collections of calculation groups and items, factories for new
 * DDTItems per tax period, and an eager-load query. Groups get no new items, while items get one
 * DDTItem per DDTView found under the tax periods' DDTHeaders, which GetCalcTargetInclude loads.
 */
using System.Data.Entity;
using System.Linq;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Attributes;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;

namespace RenveFen.Logic.Calculations.Migrations
{
    public class DdtCalculationTypeContextHelper : CalculationTypeContextHelper<DDTItem>
    {
        [TraceLevel(3)]
        public DdtCalculationTypeContextHelper(MigrationHelper migrationHelper) : base(migrationHelper)
        {
        }

        protected override string CalculationTemplateName
        {
            [TraceLevel(3)] get => "Disclosure on Income Statement and Balance Sheet";
        }

        [TraceLevel(3)]
        protected override System.Func<CalculationGroup, System.Collections.Generic.ICollection<DDTItem>> CalculationGroupItemsAccessor
        {
            get => group => group.DDTItem;
        }

        [TraceLevel(3)]
        protected override System.Func<CalculationItem, System.Collections.Generic.ICollection<DDTItem>> CalculationItemItemsAccessor
        {
            get => item => item.DDTItem;
        }

        [TraceLevel(2)]
        protected override System.Collections.Generic.IEnumerable<DDTItem> CreateNewCalculationGroupItemsPerTaxPeriod(System.Collections.Generic.IEnumerable<TaxPeriod> taxPeriods)
        {
            // Groups get no DDTItems for any tax period; the result is empty rather than null, so
            // it can still be enumerated.
            return System.Linq.Enumerable.Empty<DDTItem>();
        }

        [TraceLevel(2)]
        protected override System.Collections.Generic.IEnumerable<DDTItem> CreateNewCalculationItemItemsPerTaxPeriod(System.Collections.Generic.IEnumerable<TaxPeriod> taxPeriods)
        {
            // Because of yield, nothing runs until the result is enumerated. ToList then builds
            // the whole flattened view list before the first item, so two periods whose headers
            // hold 2 and 3 views give five items, in period-then-header order.
            foreach (var ddtView in taxPeriods
                                             .SelectMany(taxPeriod => taxPeriod.DDTHeader
                                                                               .SelectMany(x =>
                                                                               {
                                                                                   return x.DDTView;
                                                                               }))
                                             .ToList())
            {
                var item = new DDTItem { DDTView = ddtView };
                // Each item is passed through FixEntityBasics before it is yielded.
                MigrationHelper.FixEntityBasics(item);
                yield return item;
            }
        }

        [TraceLevel(2)]
        protected override System.Linq.IQueryable<TaxPeriod> GetCalcTargetInclude(System.Linq.IQueryable<TaxPeriod> queryable)
        {
            // The Select path loads each period's DDTHeader collection and each header's DDTView
            // collection.
            return queryable.Include(x => x.DDTHeader.Select(y => y.DDTView));
        }
    }
}
