/*
 * Supplies the DISBS-specific parts of the base calculation-type migration helper, each through an
 * overridden member. These are a fixed template title, accessors from a group or an item to its
 * DISBSItem collection, factories for new items per tax period, and the eager-load path for tax
 * periods. The item factory walks TaxPeriod.DISBSHeader and then DISBSView, which is the same
 * navigation path that GetCalcTargetInclude adds to a tax-period query. Every member follows the
 * same trace pattern. It asks the shared logger ShouldTrace, records entry with a timestamp, and
 * records leave with either the result or the exception, which is then rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;

namespace RenveFen.Logic.Calculations.Migrations
{
    public class DisbsCalculationTypeContextHelper : CalculationTypeContextHelper<DISBSItem>
    {
        /// <summary>
        /// One static logger serves all instances. Because every trace call is gated by
        /// ShouldTrace, argument arrays are only handed to TraceEnter and TraceLeave when tracing
        /// is enabled for that method.
        /// </summary>
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(DisbsCalculationTypeContextHelper));

        /// <summary>
        /// The constructor passes migrationHelper straight to the base constructor. The rest of the
        /// constructor only records entry and leave under the ".ctor(MigrationHelper)" name.
        /// </summary>
        public DisbsCalculationTypeContextHelper(MigrationHelper migrationHelper)
            : base(migrationHelper)
        {
            const string method = ".ctor(MigrationHelper)";
            // Level "3" is used for the constructor and the three simple getters, while the
            // factory and include overrides use level "2". Each member builds its own traceConfig
            // array on every call.
            var traceConfig = new[] { Tuple.Create("traceLevel", "3") };
            var argNames = new[] { "migrationHelper" };
            var argValues = new object[] { migrationHelper };
            // startTimestamp stays 0 when entry was not traced, so a later traced leave then
            // reports 0 as its start.
            long startTimestamp = 0;

            if (logger.ShouldTrace(method, traceConfig, argNames, argValues))
            {
                logger.TraceEnter(method, traceConfig, argNames, argValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            // The try block holds no statements, so the catch below can only see exceptions raised
            // inside this block. Failures in the base constructor happen before it runs.
            try
            {
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (logger.ShouldTrace(method, traceConfig, exNames, exValues))
                {
                    logger.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), exNames, exValues);
                }
                // A bare throw rethrows the same exception with its original stack trace after the
                // leave record is written.
                throw;
            }

            if (logger.ShouldTrace(method, traceConfig, null, null))
            {
                logger.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Returns a fixed title string, so every call yields the same value.
        /// </summary>
        protected override String CalculationTemplateName
        {
            get
            {
                const string method = "get_CalculationTemplateName()";
                var traceConfig = new[] { Tuple.Create("traceLevel", "3") };
                long startTimestamp = 0;

                if (logger.ShouldTrace(method, traceConfig, null, null))
                {
                    logger.TraceEnter(method, traceConfig, null, null);
                    startTimestamp = Stopwatch.GetTimestamp();
                }

                string result;

                try
                {
                    result = "Disclosure on Income Statement and Balance Sheet";
                }
                catch (Exception ex)
                {
                    var exNames = new[] { "$exception" };
                    var exValues = new object[] { ex };
                    if (logger.ShouldTrace(method, traceConfig, exNames, exValues))
                    {
                        logger.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), exNames, exValues);
                    }
                    throw;
                }

                // A single null name marks the traced value as the return value rather than a
                // named argument.
                var resultNames = new string[] { null };
                var resultValues = new object[] { result };
                if (logger.ShouldTrace(method, traceConfig, resultNames, resultValues))
                {
                    logger.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
                }
                return result;
            }
        }

        /// <summary>
        /// Gives the base helper a way to reach a CalculationGroup's DISBSItem collection without
        /// knowing the concrete navigation property.
        /// </summary>
        protected override Func<CalculationGroup, ICollection<DISBSItem>> CalculationGroupItemsAccessor
        {
            get
            {
                const string method = "get_CalculationGroupItemsAccessor()";
                var traceConfig = new[] { Tuple.Create("traceLevel", "3") };
                long startTimestamp = 0;

                if (logger.ShouldTrace(method, traceConfig, null, null))
                {
                    logger.TraceEnter(method, traceConfig, null, null);
                    startTimestamp = Stopwatch.GetTimestamp();
                }

                Func<CalculationGroup, ICollection<DISBSItem>> result;

                try
                {
                    // The lambda reads group.DISBSItem when it is invoked, not when the getter
                    // runs, and each get creates a new delegate instance.
                    result = group => group.DISBSItem;
                }
                catch (Exception ex)
                {
                    var exNames = new[] { "$exception" };
                    var exValues = new object[] { ex };
                    if (logger.ShouldTrace(method, traceConfig, exNames, exValues))
                    {
                        logger.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), exNames, exValues);
                    }
                    throw;
                }

                var resultNames = new string[] { null };
                var resultValues = new object[] { result };
                if (logger.ShouldTrace(method, traceConfig, resultNames, resultValues))
                {
                    logger.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
                }
                return result;
            }
        }

        /// <summary>
        /// Same role as CalculationGroupItemsAccessor, but reaches the DISBSItem collection of a
        /// CalculationItem instead of a group.
        /// </summary>
        protected override Func<CalculationItem, ICollection<DISBSItem>> CalculationItemItemsAccessor
        {
            get
            {
                const string method = "get_CalculationItemItemsAccessor()";
                var traceConfig = new[] { Tuple.Create("traceLevel", "3") };
                long startTimestamp = 0;

                if (logger.ShouldTrace(method, traceConfig, null, null))
                {
                    logger.TraceEnter(method, traceConfig, null, null);
                    startTimestamp = Stopwatch.GetTimestamp();
                }

                Func<CalculationItem, ICollection<DISBSItem>> result;

                try
                {
                    result = item => item.DISBSItem;
                }
                catch (Exception ex)
                {
                    var exNames = new[] { "$exception" };
                    var exValues = new object[] { ex };
                    if (logger.ShouldTrace(method, traceConfig, exNames, exValues))
                    {
                        logger.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), exNames, exValues);
                    }
                    throw;
                }

                var resultNames = new string[] { null };
                var resultValues = new object[] { result };
                if (logger.ShouldTrace(method, traceConfig, resultNames, resultValues))
                {
                    logger.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
                }
                return result;
            }
        }

        /// <summary>
        /// Returns an empty sequence whatever taxPeriods holds, so groups receive no new DISBS
        /// items. taxPeriods is only passed to the trace.
        /// </summary>
        protected override IEnumerable<DISBSItem> CreateNewCalculationGroupItemsPerTaxPeriod(IEnumerable<TaxPeriod> taxPeriods)
        {
            const string method = "CreateNewCalculationGroupItemsPerTaxPeriod(IEnumerable`1)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
            var argNames = new[] { "taxPeriods" };
            var argValues = new object[] { taxPeriods };
            long startTimestamp = 0;

            if (logger.ShouldTrace(method, traceConfig, argNames, argValues))
            {
                logger.TraceEnter(method, traceConfig, argNames, argValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            IEnumerable<DISBSItem> result;

            try
            {
                result = Enumerable.Empty<DISBSItem>();
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (logger.ShouldTrace(method, traceConfig, exNames, exValues))
                {
                    logger.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), exNames, exValues);
                }
                throw;
            }

            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (logger.ShouldTrace(method, traceConfig, resultNames, resultValues))
            {
                logger.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        /// <summary>
        /// Produces one new DISBSItem for every DISBSView under every DISBSHeader of every given
        /// tax period.
        /// </summary>
        protected override IEnumerable<DISBSItem> CreateNewCalculationItemItemsPerTaxPeriod(IEnumerable<TaxPeriod> taxPeriods)
        {
            const string method = "CreateNewCalculationItemItemsPerTaxPeriod(IEnumerable`1)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
            var argNames = new[] { "taxPeriods" };
            var argValues = new object[] { taxPeriods };
            long startTimestamp = 0;

            if (logger.ShouldTrace(method, traceConfig, argNames, argValues))
            {
                logger.TraceEnter(method, traceConfig, argNames, argValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            IEnumerable<DISBSItem> result;

            try
            {
                // This local iterator is deferred: none of its body runs inside the surrounding
                // try. A null taxPeriods or a null header collection therefore throws only when
                // the caller enumerates, outside the catch here. Each enumeration also repeats the
                // walk and creates fresh item objects.
                IEnumerable<DISBSItem> CreateItems()
                {
                    // Example: two periods, the first with headers holding 2 and 1 views and the
                    // second with one header of 3 views, flatten to 6 views, giving 6 items.
                    // ToList gathers all views before the first item is yielded.
                    var views = taxPeriods.SelectMany(taxPeriod => taxPeriod.DISBSHeader.SelectMany(x => x.DISBSView)).ToList();
                    foreach (var view in views)
                    {
                        // The new item is linked to its source view through DISBSView, so each
                        // item corresponds to exactly one view.
                        var item = new DISBSItem { DISBSView = view };
                        // Each item goes through MigrationHelper.FixEntityBasics before it is
                        // yielded, so the caller never receives an item that has skipped it.
                        MigrationHelper.FixEntityBasics(item);
                        yield return item;
                    }
                }

                // Only the iterator object is stored here, so the traced leave below reports the
                // unevaluated sequence rather than any items.
                result = CreateItems();
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (logger.ShouldTrace(method, traceConfig, exNames, exValues))
                {
                    logger.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), exNames, exValues);
                }
                throw;
            }

            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (logger.ShouldTrace(method, traceConfig, resultNames, resultValues))
            {
                logger.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        /// <summary>
        /// Extends the tax-period query so that DISBSHeader and each header's DISBSView are loaded
        /// with it. This is the path CreateNewCalculationItemItemsPerTaxPeriod later reads.
        /// </summary>
        protected override IQueryable<TaxPeriod> GetCalcTargetInclude(IQueryable<TaxPeriod> queryable)
        {
            const string method = "GetCalcTargetInclude(IQueryable`1)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
            var argNames = new[] { "queryable" };
            var argValues = new object[] { queryable };
            long startTimestamp = 0;

            if (logger.ShouldTrace(method, traceConfig, argNames, argValues))
            {
                logger.TraceEnter(method, traceConfig, argNames, argValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            IQueryable<TaxPeriod> result;

            try
            {
                // The Entity Framework Include with a nested Select loads a collection and then a
                // collection on each of its elements. It returns a new query, and nothing is
                // executed until the result is enumerated.
                result = queryable.Include(x => x.DISBSHeader.Select(y => y.DISBSView));
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (logger.ShouldTrace(method, traceConfig, exNames, exValues))
                {
                    logger.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), exNames, exValues);
                }
                throw;
            }

            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (logger.ShouldTrace(method, traceConfig, resultNames, resultValues))
            {
                logger.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            // The returned query replaces the input, so callers must use it rather than the
            // original queryable for the includes to apply.
            return result;
        }
    }
}
