/*
 * Extension methods that pick single records, row lists or decimal totals out of in-memory
 * collections of ProvCTCItem, ProvEstimationType and ProvTaxPeriod. Each public method puts its
 * parameter names and values into parallel arrays and passes its LINQ query as a lambda to
 * InvokeTraced. InvokeTraced runs the query between trace-enter and trace-leave calls to
 * EnumerableFilterTracer. Every query ends in ToList, Sum or SingleOrDefault, so the sequence is
 * enumerated inside the traced region and the measured time covers the real filtering work.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class EnumerableFilter
    {
        /// <summary>
        /// Runs body and reports the call to EnumerableFilterTracer. Entry, return and failure are
        /// each traced only if ShouldTrace approves. paramNames and paramValues must line up index
        /// by index. Because ShouldTrace is asked again at exit, a leave can be traced whose entry
        /// was not traced.
        /// </summary>
        private static T InvokeTraced<T>(string methodName, string[] paramNames, object[] paramValues, Func<T> body)
        {
            Tuple<string, string>[] configParameters = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "1") };
            // Stays 0 when the entry was not traced, so a later TraceLeave receives a start of 0
            // rather than a real timestamp.
            long startTimestamp = 0;
            if (EnumerableFilter.EnumerableFilterTracer.ShouldTrace(methodName, configParameters, paramNames, paramValues))
            {
                EnumerableFilter.EnumerableFilterTracer.TraceEnter(methodName, configParameters, paramNames, paramValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            T result;
            try
            {
                result = body();
            }
            catch (Exception ex)
            {
                // The exception is reported as a single value under the name "$exception", in the
                // same parallel-array shape used for parameters.
                string[] exceptionNames = new string[1] { "$exception" };
                object[] exceptionValues = new object[1] { ex };
                configParameters = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "1") };
                if (EnumerableFilter.EnumerableFilterTracer.ShouldTrace(methodName, configParameters, exceptionNames, exceptionValues))
                    EnumerableFilter.EnumerableFilterTracer.TraceLeave(methodName, configParameters, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                // A bare throw rethrows the original exception with its stack trace intact.
                // Tracing never swallows a failure.
                throw;
            }

            // The return value is reported under a null name, which sets it apart from named
            // parameters and "$exception".
            string[] returnNames = new string[1] { null };
            object[] returnValues = new object[1] { result };
            configParameters = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "1") };
            if (EnumerableFilter.EnumerableFilterTracer.ShouldTrace(methodName, configParameters, returnNames, returnValues))
                EnumerableFilter.EnumerableFilterTracer.TraceLeave(methodName, configParameters, startTimestamp, Stopwatch.GetTimestamp(), returnNames, returnValues);
            return result;
        }

        public static ProvCTCItem FilterDetailItem(this IEnumerable<ProvCTCItem> items, int companyID, int calculationGroupID, long? calculationItemID, int? companyIncomeCategoryID)
        {
            // Finds the one row matching all four keys. The two nullable keys use lifted equality,
            // so a null argument never matches an item that has a value. Distinct collapses rows
            // that compare equal under ProvCTCItem's equality before SingleOrDefault runs. Two
            // distinct matches still make SingleOrDefault throw InvalidOperationException. When
            // nothing matches, a new empty ProvCTCItem is returned instead of null.
            return EnumerableFilter.InvokeTraced("FilterDetailItem(IEnumerable`1, Int32, Int32, Nullable`1, Nullable`1)", new string[5]
            {
          "items",
          "companyID",
          "calculationGroupID",
          "calculationItemID",
          "companyIncomeCategoryID"
            }, new object[5]
            {
           items,
           companyID,
           calculationGroupID,
           calculationItemID,
           companyIncomeCategoryID
            }, () => items.Where<ProvCTCItem>(item => item.CompanyID == companyID
                    && item.CalculationGroupID == calculationGroupID
                    && item.CalculationItemID == calculationItemID
                    && item.CompanyIncomeCategoryID == companyIncomeCategoryID)
                .Distinct<ProvCTCItem>().SingleOrDefault<ProvCTCItem>() ?? new ProvCTCItem());
        }

        public static List<ProvCTCItem> FilterGroupLevelRow(this IEnumerable<ProvCTCItem> items, int calculationGroupID)
        {
            // Returns a new list, empty when no item has the group ID. Distinct keeps the first
            // occurrence of each equal row, in source order.
            return EnumerableFilter.InvokeTraced("FilterGroupLevelRow(IEnumerable`1, Int32)", new string[2]
            {
         "items",
         "calculationGroupID"
            }, new object[2]{ items, 
          calculationGroupID },
                () => items.Where<ProvCTCItem>(item => item.CalculationGroupID == calculationGroupID).Distinct<ProvCTCItem>().ToList<ProvCTCItem>());
        }

        public static List<ProvCTCItem> FilterItemLevelRow(this IEnumerable<ProvCTCItem> items, int calculationGroupID, long? calculationItemID)
        {
            // Like FilterGroupLevelRow, but the item ID must match as well. With a null
            // calculationItemID, items that carry a value are excluded.
            return EnumerableFilter.InvokeTraced("FilterItemLevelRow(IEnumerable`1, Int32, Nullable`1)", new string[3]
            {
         "items",
         "calculationGroupID",
         "calculationItemID"
            }, new object[3]{ items, 
          calculationGroupID, 
          calculationItemID },
                () => items.Where<ProvCTCItem>(item => item.CalculationGroupID == calculationGroupID && item.CalculationItemID == calculationItemID).Distinct<ProvCTCItem>().ToList<ProvCTCItem>());
        }

        public static Decimal FilterGroupLevelTotal(this IEnumerable<ProvCTCItem> items, int calculationGroupID)
        {
            // Sums CalculationValue over the group. An empty match gives 0, and a decimal overflow
            // throws OverflowException. There is no Distinct here, so duplicate rows are counted
            // each time. For example, rows 10 and 10 in group 3 give 20.
            return EnumerableFilter.InvokeTraced("FilterGroupLevelTotal(IEnumerable`1, Int32)", new string[2]
            {
         "items",
         "calculationGroupID"
            }, new object[2]{ items, 
          calculationGroupID },
                () => items.Where<ProvCTCItem>(item => item.CalculationGroupID == calculationGroupID).Sum<ProvCTCItem>(c => c.CalculationValue));
        }

        public static Decimal FilterGroupLevelProvTotal(this IEnumerable<ProvCTCItem> items, int calculationGroupID)
        {
            // Same filter as FilterGroupLevelTotal, but it sums ProvCalculationValue instead of
            // CalculationValue.
            return EnumerableFilter.InvokeTraced("FilterGroupLevelProvTotal(IEnumerable`1, Int32)", new string[2]
            {
         "items",
         "calculationGroupID"
            }, new object[2]{ items, 
          calculationGroupID },
                () => items.Where<ProvCTCItem>(item => item.CalculationGroupID == calculationGroupID).Sum<ProvCTCItem>(c => c.ProvCalculationValue));
        }

        public static Decimal FilterItemLevelTotal(this IEnumerable<ProvCTCItem> items, int calculationGroupID, long? calculationItemID)
        {
            // Sums CalculationValue over rows matching both group and item ID, giving 0 if none
            // match. Duplicates are summed, not collapsed.
            return EnumerableFilter.InvokeTraced("FilterItemLevelTotal(IEnumerable`1, Int32, Nullable`1)", new string[3]
            {
         "items",
         "calculationGroupID",
         "calculationItemID"
            }, new object[3]{ items, 
          calculationGroupID, 
          calculationItemID },
                () => items.Where<ProvCTCItem>(item => item.CalculationGroupID == calculationGroupID && item.CalculationItemID == calculationItemID).Sum<ProvCTCItem>(c => c.CalculationValue));
        }

        public static Decimal FilterItemLevelProvTotal(
      this IEnumerable<ProvCTCItem> items,
      int calculationGroupID,
      long? calculationItemID)
        {
            // The item-level counterpart of FilterGroupLevelProvTotal. It sums
            // ProvCalculationValue over the rows that match both keys.
            return EnumerableFilter.InvokeTraced("FilterItemLevelProvTotal(IEnumerable`1, Int32, Nullable`1)", new string[3]
            {
         "items",
         "calculationGroupID",
         "calculationItemID"
            }, new object[3]{ items, 
          calculationGroupID, 
          calculationItemID },
                () => items.Where<ProvCTCItem>(item => item.CalculationGroupID == calculationGroupID && item.CalculationItemID == calculationItemID).Sum<ProvCTCItem>(c => c.ProvCalculationValue));
        }

        public static ProvEstimationType FilterItem(this IEnumerable<ProvEstimationType> items, int provEstimationTypeID)
        {
            // Looks up a type by its ID. If the ID occurs twice, SingleOrDefault throws. If it is
            // absent, a new empty ProvEstimationType is returned, so callers never receive null.
            return EnumerableFilter.InvokeTraced("FilterItem(IEnumerable`1, Int32)", new string[2]
            {
         "items",
         "provEstimationTypeID"
            }, new object[2]{ items, 
          provEstimationTypeID },
                () => items.Where<ProvEstimationType>(item => item.ProvEstimationTypeID == provEstimationTypeID).SingleOrDefault<ProvEstimationType>() ?? new ProvEstimationType());
        }

        public static ProvEstimationType FilterByCode(this IEnumerable<ProvEstimationType> items, string code)
        {
            // String == compares ordinally and is case-sensitive, and a null code matches only
            // items whose Code is null. Zero matches give a new empty object, and more than one
            // match throws.
            return EnumerableFilter.InvokeTraced("FilterByCode(IEnumerable`1, String)", new string[2]
            {
         "items",
         "code"
            }, new object[2]{ items, 
          code },
                () => items.Where<ProvEstimationType>(item => item.Code == code).SingleOrDefault<ProvEstimationType>() ?? new ProvEstimationType());
        }

        public static ProvTaxPeriod FilterItem(this IEnumerable<ProvTaxPeriod> items, int provTaxPeriodID)
        {
            // This overload is selected by the element type. It behaves like the
            // ProvEstimationType FilterItem: a fresh ProvTaxPeriod comes back on no match, and the
            // call throws on several matches.
            return EnumerableFilter.InvokeTraced("FilterItem(IEnumerable`1, Int32)", new string[2]
            {
         "items",
         "provTaxPeriodID"
            }, new object[2]{ items, 
          provTaxPeriodID },
                () => items.Where<ProvTaxPeriod>(item => item.ProvTaxPeriodID == provTaxPeriodID).SingleOrDefault<ProvTaxPeriod>() ?? new ProvTaxPeriod());
        }

        public static List<ProvTaxPeriod> FilterByProvTaxYear(this IEnumerable<ProvTaxPeriod> items, int provTaxYearID)
        {
            // Returns every period of the year in source order, with no Distinct applied. The
            // result is an empty list, not null, when nothing matches.
            return EnumerableFilter.InvokeTraced("FilterByProvTaxYear(IEnumerable`1, Int32)", new string[2]
            {
         "items",
         "provTaxYearID"
            }, new object[2]{ items, 
          provTaxYearID },
                () => items.Where<ProvTaxPeriod>(item => item.ProvTaxYearID == provTaxYearID).ToList<ProvTaxPeriod>());
        }
    }
}
