/*
 * Extension methods over sequences of TaxPeriod, ProvTaxYear, ProvHeader, TRYear and TaxYear
 * entities that pick one item by ID, the previous or latest item, or all items matching a year,
 * period or company. Each method runs one LINQ query inside the same tracing wrapper: it asks
 * EnumerableFilterTracer.ShouldTrace, traces entry with its arguments and takes a start timestamp,
 * runs the query, then traces leave with either the result or the exception before returning or
 * rethrowing. Single-item lookups return a newly constructed blank entity rather than null when
 * nothing matches, and list lookups return a new list. FilterLatestByProvTaxPeriod is the one
 * method that builds on another method here, taking the first item of FilterByProvTaxPeriod's
 * sorted list.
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
        /// Returns the one period whose TaxPeriodID equals taxPeriodID, or a freshly constructed
        /// TaxPeriod when none matches, so callers always get an object but must tell a real match
        /// from a blank one by its contents. Two or more matches make SingleOrDefault throw
        /// InvalidOperationException, which is traced and rethrown.
        /// </summary>
        public static TaxPeriod FilterItem(this IEnumerable<TaxPeriod> items, int taxPeriodID)
        {
            // Every FilterItem overload in this file passes this same method text to the tracer,
            // so only the parameter name in names, such as "taxPeriodID", tells them apart in a
            // trace.
            const string method = "FilterItem(IEnumerable`1, Int32)";
            // names and values are parallel arrays: index 0 pairs "items" with the sequence and
            // index 1 pairs the key name with its value.
            string[] names = { "items", "taxPeriodID" };
            object[] values = { items, taxPeriodID };
            // Every tracer call in this file passes a single traceLevel setting of "1".
            Tuple<string, string>[] config = { Tuple.Create("traceLevel", "1") };
            // start stays 0 when ShouldTrace declines on entry, and that 0 is still what reaches
            // TraceLeave if a later ShouldTrace check passes.
            long start = 0;
            if (EnumerableFilterTracer.ShouldTrace(method, config, names, values))
            {
                EnumerableFilterTracer.TraceEnter(method, config, names, values);
                // The timestamp is taken after TraceEnter, so the time spent writing the entry
                // trace falls outside the interval handed to TraceLeave.
                start = Stopwatch.GetTimestamp();
            }
            TaxPeriod result;
            try
            {
                // SingleOrDefault enumerates at once, so a null items, a throwing property getter
                // or a duplicate ID all fail inside this try. Example: IDs 4, 7 and 9 with
                // taxPeriodID 7 give the ID 7 period; taxPeriodID 8 gives new TaxPeriod().
                result = items.Where(i => taxPeriodID == i.TaxPeriodID).SingleOrDefault() ?? new TaxPeriod();
            }
            catch (Exception ex)
            {
                // On failure the arrays are replaced so the tracer sees the exception under the
                // name "$exception" in place of the arguments.
                names = new[] { "$exception" };
                values = new object[] { ex };
                config = new[] { Tuple.Create("traceLevel", "1") };
                if (EnumerableFilterTracer.ShouldTrace(method, config, names, values))
                {
                    EnumerableFilterTracer.TraceLeave(method, config, start, Stopwatch.GetTimestamp(), names, values);
                }
                // A bare throw rethrows the original exception with its stack trace intact, so
                // callers see the LINQ failure itself.
                throw;
            }
            // The exit trace pairs a null name with the result, marking it as the return value
            // rather than a parameter.
            names = new string[] { null };
            values = new object[] { result };
            config = new[] { Tuple.Create("traceLevel", "1") };
            // ShouldTrace is asked again on exit with the new arrays, so whether leave is traced
            // is decided apart from the entry check.
            if (EnumerableFilterTracer.ShouldTrace(method, config, names, values))
            {
                EnumerableFilterTracer.TraceLeave(method, config, start, Stopwatch.GetTimestamp(), names, values);
            }
            return result;
        }


        /// <summary>
        /// Finds the period that ends most recently before taxPeriod ends, comparing only EndDate.
        /// The strict less-than excludes any period whose EndDate equals taxPeriod.EndDate, so the
        /// argument itself is not returned even when it is in items.
        /// </summary>
        public static TaxPeriod FilterPrevious(this IEnumerable<TaxPeriod> items, TaxPeriod taxPeriod)
        {
            const string method = "FilterPrevious(IEnumerable`1, TaxPeriod)";
            string[] names = { "items", "taxPeriod" };
            object[] values = { items, taxPeriod };
            Tuple<string, string>[] config = { Tuple.Create("traceLevel", "1") };
            long start = 0;
            if (EnumerableFilterTracer.ShouldTrace(method, config, names, values))
            {
                EnumerableFilterTracer.TraceEnter(method, config, names, values);
                start = Stopwatch.GetTimestamp();
            }
            TaxPeriod result;
            try
            {
                // Example: periods ending E1 < E2 < E3 with taxPeriod ending at E3 leave E1 and E2
                // after Where; descending order puts E2 first, so E2 is returned. If taxPeriod
                // ends at or before E1, nothing survives and a new TaxPeriod comes back.
                // OrderByDescending is stable, so among equal EndDates the earliest in source
                // order wins. taxPeriod is read only inside the lambda, so a null argument fails
                // only when items is non-empty.
                result = items.Where(p => p.EndDate < taxPeriod.EndDate).OrderByDescending(p => p.EndDate).FirstOrDefault() ?? new TaxPeriod();
            }
            catch (Exception ex)
            {
                names = new[] { "$exception" };
                values = new object[] { ex };
                config = new[] { Tuple.Create("traceLevel", "1") };
                if (EnumerableFilterTracer.ShouldTrace(method, config, names, values))
                {
                    EnumerableFilterTracer.TraceLeave(method, config, start, Stopwatch.GetTimestamp(), names, values);
                }
                throw;
            }
            names = new string[] { null };
            values = new object[] { result };
            config = new[] { Tuple.Create("traceLevel", "1") };
            if (EnumerableFilterTracer.ShouldTrace(method, config, names, values))
            {
                EnumerableFilterTracer.TraceLeave(method, config, start, Stopwatch.GetTimestamp(), names, values);
            }
            return result;
        }

        /// <summary>
        /// Collects every period whose TaxYearID equals taxYearID, in source order. No match gives
        /// an empty list rather than null; adding or removing entries in it leaves items unchanged,
        /// though the elements are the same objects.
        /// </summary>
        public static List<TaxPeriod> FilterByTaxYear(this IEnumerable<TaxPeriod> items, int taxYearID)
        {
            const string method = "FilterByTaxYear(IEnumerable`1, Int32)";
            string[] names = { "items", "taxYearID" };
            object[] values = { items, taxYearID };
            Tuple<string, string>[] config = { Tuple.Create("traceLevel", "1") };
            long start = 0;
            if (EnumerableFilterTracer.ShouldTrace(method, config, names, values))
            {
                EnumerableFilterTracer.TraceEnter(method, config, names, values);
                start = Stopwatch.GetTimestamp();
            }
            List<TaxPeriod> result;
            try
            {
                // ToList forces the deferred Where to run here, inside the try, so failures during
                // enumeration are traced by this method rather than surfacing later in the caller.
                result = items.Where(ty => taxYearID == ty.TaxYearID).ToList();
            }
            catch (Exception ex)
            {
                names = new[] { "$exception" };
                values = new object[] { ex };
                config = new[] { Tuple.Create("traceLevel", "1") };
                if (EnumerableFilterTracer.ShouldTrace(method, config, names, values))
                {
                    EnumerableFilterTracer.TraceLeave(method, config, start, Stopwatch.GetTimestamp(), names, values);
                }
                throw;
            }
            names = new string[] { null };
            // The whole list is handed to the tracer as the return value.
            values = new object[] { result };
            config = new[] { Tuple.Create("traceLevel", "1") };
            if (EnumerableFilterTracer.ShouldTrace(method, config, names, values))
            {
                EnumerableFilterTracer.TraceLeave(method, config, start, Stopwatch.GetTimestamp(), names, values);
            }
            return result;
        }

        /// <summary>
        /// Looks up one ProvTaxYear by ProvTaxYearID under the same rules as the TaxPeriod
        /// overload: no match yields new ProvTaxYear(), and more than one match throws from
        /// SingleOrDefault after being traced.
        /// </summary>
        public static ProvTaxYear FilterItem(this IEnumerable<ProvTaxYear> items, int provTaxYearID)
        {
            const string method = "FilterItem(IEnumerable`1, Int32)";
            string[] names = { "items", "provTaxYearID" };
            object[] values = { items, provTaxYearID };
            Tuple<string, string>[] config = { Tuple.Create("traceLevel", "1") };
            long start = 0;
            if (EnumerableFilterTracer.ShouldTrace(method, config, names, values))
            {
                EnumerableFilterTracer.TraceEnter(method, config, names, values);
                start = Stopwatch.GetTimestamp();
            }
            ProvTaxYear result;
            try
            {
                // Example: ProvTaxYearIDs 2, 5 and 5 with provTaxYearID 5 throw, while
                // provTaxYearID 2 returns that single item.
                result = items.Where(ty => ty.ProvTaxYearID == provTaxYearID).SingleOrDefault() ?? new ProvTaxYear();
            }
            catch (Exception ex)
            {
                names = new[] { "$exception" };
                values = new object[] { ex };
                config = new[] { Tuple.Create("traceLevel", "1") };
                if (EnumerableFilterTracer.ShouldTrace(method, config, names, values))
                {
                    EnumerableFilterTracer.TraceLeave(method, config, start, Stopwatch.GetTimestamp(), names, values);
                }
                throw;
            }
            names = new string[] { null };
            values = new object[] { result };
            config = new[] { Tuple.Create("traceLevel", "1") };
            if (EnumerableFilterTracer.ShouldTrace(method, config, names, values))
            {
                EnumerableFilterTracer.TraceLeave(method, config, start, Stopwatch.GetTimestamp(), names, values);
            }
            return result;
        }

        /// <summary>
        /// Returns a new list of every ProvTaxYear whose CompanyID equals companyID, in source
        /// order, and an empty list when none match.
        /// </summary>
        public static List<ProvTaxYear> FilterByCompany(this IEnumerable<ProvTaxYear> items, int companyID)
        {
            // The same method text is used by the TRYear and TaxYear FilterByCompany overloads, so
            // the element type does not appear in the trace.
            const string method = "FilterByCompany(IEnumerable`1, Int32)";
            string[] names = { "items", "companyID" };
            object[] values = { items, companyID };
            Tuple<string, string>[] config = { Tuple.Create("traceLevel", "1") };
            long start = 0;
            if (EnumerableFilterTracer.ShouldTrace(method, config, names, values))
            {
                EnumerableFilterTracer.TraceEnter(method, config, names, values);
                start = Stopwatch.GetTimestamp();
            }
            List<ProvTaxYear> result;
            try
            {
                result = items.Where(ty => companyID == ty.CompanyID).ToList();
            }
            catch (Exception ex)
            {
                names = new[] { "$exception" };
                values = new object[] { ex };
                config = new[] { Tuple.Create("traceLevel", "1") };
                if (EnumerableFilterTracer.ShouldTrace(method, config, names, values))
                {
                    EnumerableFilterTracer.TraceLeave(method, config, start, Stopwatch.GetTimestamp(), names, values);
                }
                throw;
            }
            names = new string[] { null };
            values = new object[] { result };
            config = new[] { Tuple.Create("traceLevel", "1") };
            if (EnumerableFilterTracer.ShouldTrace(method, config, names, values))
            {
                EnumerableFilterTracer.TraceLeave(method, config, start, Stopwatch.GetTimestamp(), names, values);
            }
            return result;
        }

        /// <summary>
        /// Looks up one ProvHeader by ProvHeaderID: duplicate IDs throw from SingleOrDefault after
        /// tracing, and an absent ID gives new ProvHeader().
        /// </summary>
        public static ProvHeader FilterItem(this IEnumerable<ProvHeader> items, int provHeaderID)
        {
            const string method = "FilterItem(IEnumerable`1, Int32)";
            string[] names = { "items", "provHeaderID" };
            object[] values = { items, provHeaderID };
            Tuple<string, string>[] config = { Tuple.Create("traceLevel", "1") };
            long start = 0;
            if (EnumerableFilterTracer.ShouldTrace(method, config, names, values))
            {
                EnumerableFilterTracer.TraceEnter(method, config, names, values);
                start = Stopwatch.GetTimestamp();
            }
            ProvHeader result;
            try
            {
                result = items.Where(ty => ty.ProvHeaderID == provHeaderID).SingleOrDefault() ?? new ProvHeader();
            }
            catch (Exception ex)
            {
                names = new[] { "$exception" };
                values = new object[] { ex };
                config = new[] { Tuple.Create("traceLevel", "1") };
                if (EnumerableFilterTracer.ShouldTrace(method, config, names, values))
                {
                    EnumerableFilterTracer.TraceLeave(method, config, start, Stopwatch.GetTimestamp(), names, values);
                }
                throw;
            }
            names = new string[] { null };
            values = new object[] { result };
            config = new[] { Tuple.Create("traceLevel", "1") };
            if (EnumerableFilterTracer.ShouldTrace(method, config, names, values))
            {
                EnumerableFilterTracer.TraceLeave(method, config, start, Stopwatch.GetTimestamp(), names, values);
            }
            return result;
        }

        /// <summary>
        /// Returns the header with the highest Sequence among those for provTaxPeriodID, relying on
        /// FilterByProvTaxPeriod to sort, and a new ProvHeader when the period has no headers.
        /// </summary>
        public static ProvHeader FilterLatestByProvTaxPeriod(this IEnumerable<ProvHeader> items, int provTaxPeriodID)
        {
            const string method = "FilterLatestByProvTaxPeriod(IEnumerable`1, Int32)";
            string[] names = { "items", "provTaxPeriodID" };
            object[] values = { items, provTaxPeriodID };
            Tuple<string, string>[] config = { Tuple.Create("traceLevel", "1") };
            long start = 0;
            if (EnumerableFilterTracer.ShouldTrace(method, config, names, values))
            {
                EnumerableFilterTracer.TraceEnter(method, config, names, values);
                start = Stopwatch.GetTimestamp();
            }
            ProvHeader result;
            try
            {
                // Example: headers for the period with Sequence 1, 3 and 2 come back as 3, 2, 1,
                // so the Sequence 3 header is returned. The inner call does its own tracing, so
                // its enter and leave records can appear nested inside this method's, and an
                // exception from it can be traced by both methods before reaching the caller.
                result = items.FilterByProvTaxPeriod(provTaxPeriodID).FirstOrDefault() ?? new ProvHeader();
            }
            catch (Exception ex)
            {
                names = new[] { "$exception" };
                values = new object[] { ex };
                config = new[] { Tuple.Create("traceLevel", "1") };
                if (EnumerableFilterTracer.ShouldTrace(method, config, names, values))
                {
                    EnumerableFilterTracer.TraceLeave(method, config, start, Stopwatch.GetTimestamp(), names, values);
                }
                throw;
            }
            names = new string[] { null };
            values = new object[] { result };
            config = new[] { Tuple.Create("traceLevel", "1") };
            if (EnumerableFilterTracer.ShouldTrace(method, config, names, values))
            {
                EnumerableFilterTracer.TraceLeave(method, config, start, Stopwatch.GetTimestamp(), names, values);
            }
            return result;
        }

        /// <summary>
        /// Selects headers whose ProvTaxPeriodID equals provTaxPeriodID and orders them from
        /// highest Sequence to lowest; FilterLatestByProvTaxPeriod takes the first item and depends
        /// on this order.
        /// </summary>
        public static List<ProvHeader> FilterByProvTaxPeriod(this IEnumerable<ProvHeader> items, int provTaxPeriodID)
        {
            const string method = "FilterByProvTaxPeriod(IEnumerable`1, Int32)";
            string[] names = { "items", "provTaxPeriodID" };
            object[] values = { items, provTaxPeriodID };
            Tuple<string, string>[] config = { Tuple.Create("traceLevel", "1") };
            long start = 0;
            if (EnumerableFilterTracer.ShouldTrace(method, config, names, values))
            {
                EnumerableFilterTracer.TraceEnter(method, config, names, values);
                start = Stopwatch.GetTimestamp();
            }
            List<ProvHeader> result;
            try
            {
                // OrderByDescending is stable, so headers sharing a Sequence keep their source
                // order; ToList runs the filter and sort inside the try, and no match gives an
                // empty list.
                result = items.Where(ty => provTaxPeriodID == ty.ProvTaxPeriodID).OrderByDescending(ph => ph.Sequence).ToList();
            }
            catch (Exception ex)
            {
                names = new[] { "$exception" };
                values = new object[] { ex };
                config = new[] { Tuple.Create("traceLevel", "1") };
                if (EnumerableFilterTracer.ShouldTrace(method, config, names, values))
                {
                    EnumerableFilterTracer.TraceLeave(method, config, start, Stopwatch.GetTimestamp(), names, values);
                }
                throw;
            }
            names = new string[] { null };
            values = new object[] { result };
            config = new[] { Tuple.Create("traceLevel", "1") };
            if (EnumerableFilterTracer.ShouldTrace(method, config, names, values))
            {
                EnumerableFilterTracer.TraceLeave(method, config, start, Stopwatch.GetTimestamp(), names, values);
            }
            return result;
        }

        /// <summary>
        /// Looks up one TRYear by TRYearID: no match returns new TRYear(), and duplicates throw
        /// from SingleOrDefault after tracing.
        /// </summary>
        public static TRYear FilterItem(this IEnumerable<TRYear> items, int trYearID)
        {
            const string method = "FilterItem(IEnumerable`1, Int32)";
            string[] names = { "items", "trYearID" };
            object[] values = { items, trYearID };
            Tuple<string, string>[] config = { Tuple.Create("traceLevel", "1") };
            long start = 0;
            if (EnumerableFilterTracer.ShouldTrace(method, config, names, values))
            {
                EnumerableFilterTracer.TraceEnter(method, config, names, values);
                start = Stopwatch.GetTimestamp();
            }
            TRYear result;
            try
            {
                // Example: TRYearIDs 10 and 11 with trYearID 11 return the second item; trYearID
                // 12 returns a blank TRYear.
                result = items.Where(ty => ty.TRYearID == trYearID).SingleOrDefault() ?? new TRYear();
            }
            catch (Exception ex)
            {
                names = new[] { "$exception" };
                values = new object[] { ex };
                config = new[] { Tuple.Create("traceLevel", "1") };
                if (EnumerableFilterTracer.ShouldTrace(method, config, names, values))
                {
                    EnumerableFilterTracer.TraceLeave(method, config, start, Stopwatch.GetTimestamp(), names, values);
                }
                throw;
            }
            names = new string[] { null };
            values = new object[] { result };
            config = new[] { Tuple.Create("traceLevel", "1") };
            if (EnumerableFilterTracer.ShouldTrace(method, config, names, values))
            {
                EnumerableFilterTracer.TraceLeave(method, config, start, Stopwatch.GetTimestamp(), names, values);
            }
            return result;
        }
        /// <summary>
        /// Returns a new list of every TRYear whose CompanyID equals companyID, in source order,
        /// empty when none match.
        /// </summary>
        public static List<TRYear> FilterByCompany(this IEnumerable<TRYear> items, int companyID)
        {
            const string method = "FilterByCompany(IEnumerable`1, Int32)";
            string[] names = { "items", "companyID" };
            object[] values = { items, companyID };
            Tuple<string, string>[] config = { Tuple.Create("traceLevel", "1") };
            long start = 0;
            if (EnumerableFilterTracer.ShouldTrace(method, config, names, values))
            {
                EnumerableFilterTracer.TraceEnter(method, config, names, values);
                start = Stopwatch.GetTimestamp();
            }
            List<TRYear> result;
            try
            {
                // Example: CompanyIDs 1, 2 and 1 with companyID 1 give a two-item list holding the
                // first and third items in that order.
                result = items.Where(ty => companyID == ty.CompanyID).ToList();
            }
            catch (Exception ex)
            {
                names = new[] { "$exception" };
                values = new object[] { ex };
                config = new[] { Tuple.Create("traceLevel", "1") };
                if (EnumerableFilterTracer.ShouldTrace(method, config, names, values))
                {
                    EnumerableFilterTracer.TraceLeave(method, config, start, Stopwatch.GetTimestamp(), names, values);
                }
                throw;
            }
            names = new string[] { null };
            values = new object[] { result };
            config = new[] { Tuple.Create("traceLevel", "1") };
            if (EnumerableFilterTracer.ShouldTrace(method, config, names, values))
            {
                EnumerableFilterTracer.TraceLeave(method, config, start, Stopwatch.GetTimestamp(), names, values);
            }
            return result;
        }
        /// <summary>
        /// Looks up one TaxYear by TaxYearID: no match returns new TaxYear(), and duplicates throw
        /// from SingleOrDefault after tracing.
        /// </summary>
        public static TaxYear FilterItem(this IEnumerable<TaxYear> items, int taxYearID)
        {
            const string method = "FilterItem(IEnumerable`1, Int32)";
            string[] names = { "items", "taxYearID" };
            object[] values = { items, taxYearID };
            Tuple<string, string>[] config = { Tuple.Create("traceLevel", "1") };
            long start = 0;
            if (EnumerableFilterTracer.ShouldTrace(method, config, names, values))
            {
                EnumerableFilterTracer.TraceEnter(method, config, names, values);
                start = Stopwatch.GetTimestamp();
            }
            TaxYear result;
            try
            {
                // As in the other FilterItem overloads, the blank TaxYear is built only when
                // SingleOrDefault returns null, not on each call.
                result = items.Where(ty => ty.TaxYearID == taxYearID).SingleOrDefault() ?? new TaxYear();
            }
            catch (Exception ex)
            {
                names = new[] { "$exception" };
                values = new object[] { ex };
                config = new[] { Tuple.Create("traceLevel", "1") };
                if (EnumerableFilterTracer.ShouldTrace(method, config, names, values))
                {
                    EnumerableFilterTracer.TraceLeave(method, config, start, Stopwatch.GetTimestamp(), names, values);
                }
                throw;
            }
            names = new string[] { null };
            values = new object[] { result };
            config = new[] { Tuple.Create("traceLevel", "1") };
            if (EnumerableFilterTracer.ShouldTrace(method, config, names, values))
            {
                EnumerableFilterTracer.TraceLeave(method, config, start, Stopwatch.GetTimestamp(), names, values);
            }
            return result;
        }
        /// <summary>
        /// Returns a new list of every TaxYear whose CompanyID equals companyID, in source order,
        /// empty when none match.
        /// </summary>
        public static List<TaxYear> FilterByCompany(this IEnumerable<TaxYear> items, int companyID)
        {
            const string method = "FilterByCompany(IEnumerable`1, Int32)";
            string[] names = { "items", "companyID" };
            object[] values = { items, companyID };
            Tuple<string, string>[] config = { Tuple.Create("traceLevel", "1") };
            long start = 0;
            if (EnumerableFilterTracer.ShouldTrace(method, config, names, values))
            {
                EnumerableFilterTracer.TraceEnter(method, config, names, values);
                start = Stopwatch.GetTimestamp();
            }
            List<TaxYear> result;
            try
            {
                // ToList materializes the filter inside the try, so a null items surfaces here as
                // ArgumentNullException and is traced before being rethrown.
                result = items.Where(ty => companyID == ty.CompanyID).ToList();
            }
            catch (Exception ex)
            {
                names = new[] { "$exception" };
                values = new object[] { ex };
                config = new[] { Tuple.Create("traceLevel", "1") };
                if (EnumerableFilterTracer.ShouldTrace(method, config, names, values))
                {
                    EnumerableFilterTracer.TraceLeave(method, config, start, Stopwatch.GetTimestamp(), names, values);
                }
                throw;
            }
            names = new string[] { null };
            values = new object[] { result };
            config = new[] { Tuple.Create("traceLevel", "1") };
            if (EnumerableFilterTracer.ShouldTrace(method, config, names, values))
            {
                EnumerableFilterTracer.TraceLeave(method, config, start, Stopwatch.GetTimestamp(), names, values);
            }
            return result;
        }
    }
}
