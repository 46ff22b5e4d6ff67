/*
 * Extension methods over RTLItem, RTLHeader and RTCItem sequences that either pick one record, sum
 * the Value fields or build a tax-year history list. Each public method passes its name, parameter
 * names and values, and its LINQ query as a lambda to TraceCall. TraceCall runs that lambda inside
 * a try block and may trace entry, then the result or the exception, through
 * EnumerableFilterTracer. Lookups of one record return a new empty entity when nothing matches, so
 * callers never receive null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model {
    public static partial class EnumerableFilter {

        /// <summary>
        /// Every query lambda ends in SingleOrDefault, Sum or ToList, so the whole query runs
        /// inside body(), and any exception thrown while enumerating reaches the catch block.
        /// </summary>
        private static T TraceCall<T>(string methodName, string[] paramNames, object[] paramValues, Func<T> body) {
            var configParameters = new[] { Tuple.Create("traceLevel", "1") };
            long startTicks = 0;
            // The tracer decides separately at entry and at exit, so a leave trace can happen even
            // when no enter trace did.
            if (EnumerableFilterTracer.ShouldTrace(methodName, configParameters, paramNames, paramValues)) {
                EnumerableFilterTracer.TraceEnter(methodName, configParameters, paramNames, paramValues);
                // startTicks is set only when entry is traced; otherwise the leave trace receives
                // 0 as its start timestamp.
                startTicks = Stopwatch.GetTimestamp();
            }
            T result;
            try {
                result = body();
            } catch (Exception ex) {
                // "$exception" labels the failure, so the leave trace records the exception in
                // place of a return value.
                var exceptionNames = new string[] { "$exception" };
                var exceptionValues = new object[] { ex };
                configParameters = new[] { Tuple.Create("traceLevel", "1") };
                if (EnumerableFilterTracer.ShouldTrace(methodName, configParameters, exceptionNames, exceptionValues)) {
                    EnumerableFilterTracer.TraceLeave(methodName, configParameters, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                // A bare throw rethrows the original exception with its stack trace unchanged.
                throw;
            }
            // A null name marks the single value as the method's return value.
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            configParameters = new[] { Tuple.Create("traceLevel", "1") };
            if (EnumerableFilterTracer.ShouldTrace(methodName, configParameters, resultNames, resultValues)) {
                EnumerableFilterTracer.TraceLeave(methodName, configParameters, startTicks, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        #region RTL
        /// <summary>
        /// Filters the items list according to the given calculation group and tax year
        /// </summary>
        public static RTLItem FilterByGroupAndTaxYear(this IEnumerable<RTLItem> items, int calculationGroupID, int taxYearID) {
            // SingleOrDefault throws InvalidOperationException if two items share both the group
            // and the tax year.
            return TraceCall("FilterByGroupAndTaxYear(IEnumerable`1, Int32, Int32)",
                new[] { "items", "calculationGroupID", "taxYearID" },
                new object[] { items, calculationGroupID, taxYearID },
                () => items.Where(i => i.CalculationGroupID == calculationGroupID && i.TaxYearID == taxYearID).SingleOrDefault() ?? new RTLItem());
        }

        public static RTLItem FilterByGroupTaxYearAndCalculationItem(this IEnumerable<RTLItem> items, int calculationGroupID, int taxYearID, long? calculationItemID) {
            // The ID comparison is lifted: a null calculationItemID matches only items whose
            // CalculationItemID is also null.
            return TraceCall("FilterByGroupTaxYearAndCalculationItem(IEnumerable`1, Int32, Int32, Nullable`1)",
                new[] { "items", "calculationGroupID", "taxYearID", "calculationItemID" },
                new object[] { items, calculationGroupID, taxYearID, calculationItemID },
                () => items.Where(i => i.CalculationGroupID == calculationGroupID && i.TaxYearID == taxYearID && i.CalculationItemID == calculationItemID).SingleOrDefault() ?? new RTLItem());
        }

        /// <summary>
        /// The sum covers every tax year for the group and item. Values 10.5 and -2 give 8.5, and
        /// no matches give 0.
        /// </summary>
        public static decimal FilterRTLItemTotal(this IEnumerable<RTLItem> items, int calculationGroupID, long? calculationItemID) {
            return TraceCall("FilterRTLItemTotal(IEnumerable`1, Int32, Nullable`1)",
                new[] { "items", "calculationGroupID", "calculationItemID" },
                new object[] { items, calculationGroupID, calculationItemID },
                () => items.Where(i => i.CalculationGroupID == calculationGroupID && i.CalculationItemID == calculationItemID).Select(i => i.Value).Sum());
        }

        /// <summary>
        /// The sum covers every item, whatever its group or tax year, and an empty sequence gives
        /// 0.
        /// </summary>
        public static decimal FilterClosingBalance(this IEnumerable<RTLItem> items) {
            return TraceCall("FilterClosingBalance(IEnumerable`1)",
                new[] { "items" },
                new object[] { items },
                () => items.Select(i => i.Value).Sum());
        }

        /// <summary>
        /// Distinct keeps first-seen order, so tax year IDs 5, 5, 7 give [5, 7].
        /// </summary>
        public static List<int> FilterHistoryRange(this IEnumerable<RTLItem> items) {
            return TraceCall("FilterHistoryRange(IEnumerable`1)",
                new[] { "items" },
                new object[] { items },
                () => items.Select(i => i.TaxYearID).Distinct().ToList());
        }

        /// <summary>
        /// The inner join drops items whose TaxYearID has no TaxYear entry. Items are ordered by
        /// latest EndDate first, and the sort is stable, so ties keep join order. Distinct then
        /// removes repeats made when two TaxYear entries share an ID, keeping the first one.
        /// </summary>
        public static List<RTLItem> FilterHistoryByGroup(this IEnumerable<RTLItem> items, IEnumerable<TaxYear> itlTaxYears, int calculationGroupID) {
            return TraceCall("FilterHistoryByGroup(IEnumerable`1, IEnumerable`1, Int32)",
                new[] { "items", "itlTaxYears", "calculationGroupID" },
                new object[] { items, itlTaxYears, calculationGroupID },
                () => items.Join(itlTaxYears, i => i.TaxYearID, y => y.TaxYearID, (i,y) => new { i, y }).Where(a => a.i.CalculationGroupID == calculationGroupID).OrderByDescending(a => a.y.EndDate).Select(a => a.i).Distinct().ToList());
        }

        /// <summary>
        /// calculationItemID is a non-nullable long here, so items with a null CalculationItemID
        /// never match.
        /// </summary>
        public static List<RTLItem> FilterHistoryByGroupAndItem(this IEnumerable<RTLItem> items, IEnumerable<TaxYear> itlTaxYears, int calculationGroupID, long calculationItemID) {
            return TraceCall("FilterHistoryByGroupAndItem(IEnumerable`1, IEnumerable`1, Int32, Int64)",
                new[] { "items", "itlTaxYears", "calculationGroupID", "calculationItemID" },
                new object[] { items, itlTaxYears, calculationGroupID, calculationItemID },
                () => items.Join(itlTaxYears, i => i.TaxYearID, y => y.TaxYearID, (i,y) => new { i, y }).Where(a => a.i.CalculationGroupID == calculationGroupID && a.i.CalculationItemID == calculationItemID).OrderByDescending(a => a.y.EndDate).Select(a => a.i).Distinct().ToList());
        }

        /// <summary>
        /// This method returns the header for one tax period. It throws if two headers share that
        /// period and returns an empty RTLHeader if none does.
        /// </summary>
        public static RTLHeader FilterItem(this IEnumerable<RTLHeader> items, int taxPeriodID) {
            return TraceCall("FilterItem(IEnumerable`1, Int32)",
                new[] { "items", "taxPeriodID" },
                new object[] { items, taxPeriodID },
                () => items.Where(i => i.TaxPeriodID == taxPeriodID).SingleOrDefault() ?? new RTLHeader());
        }
        #endregion

        #region RTC
        /// <summary>
        /// Filters an RTC item by the given ID
        /// </summary>
        public static RTCItem FilterItem(this IEnumerable<RTCItem> items, long rtcItemID) {
            // This method throws if two items share the ID and returns an empty RTCItem if none
            // has it.
            return TraceCall("FilterItem(IEnumerable`1, Int64)",
                new[] { "items", "rtcItemID" },
                new object[] { items, rtcItemID },
                () => items.Where(i => i.RTCItemID == rtcItemID).SingleOrDefault() ?? new RTCItem());
        }
        #endregion
    }
}
