/*
 * Two extension methods load the tax journal items of one header, leave out foreign-currency
 * items, and join each item to its company journal. They group the items by the journal's
 * description and its debit and credit display texts, and return a dictionary from each group key
 * to a list of its items. The second method also drops items whose journal code starts with one of
 * the _ROYALTY_JOURNAL_CODES entries. Both wrap the query in the same tracing pattern: ShouldTrace
 * is checked on entry, on exception and on return, and TraceLeave gets the start and end
 * timestamps.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class FetchHelper
    {
        /// <summary>
        /// Returns an empty dictionary, not null, when no item matches the header ID.
        /// </summary>
        public static Dictionary<JournalGrouping, List<TaxJournalItem>> SelectTaxJournalItemsGroupedByHeader(
          this IRenveFenDbContext db,
          int taxJournalHeaderID)
        {
            const string methodName = "SelectTaxJournalItemsGroupedByHeader(IRenveFenDbContext, Int32)";
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
            string[] paramNames = { "db", "taxJournalHeaderID" };
            object[] paramValues = { db, taxJournalHeaderID };
            // Stays 0 when entry tracing is skipped. The exit checks below are made independently,
            // so TraceLeave can receive 0 as its start.
            long startTicks = 0;
            if (FetchHelperTracer.ShouldTrace(methodName, traceConfig, paramNames, paramValues))
            {
                FetchHelperTracer.TraceEnter(methodName, traceConfig, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }

            Dictionary<JournalGrouping, List<TaxJournalItem>> dictionary;
            try
            {
                dictionary = new Dictionary<JournalGrouping, List<TaxJournalItem>>();
                // ToList runs the grouped query against the database once, and the groups are then
                // read in memory. AsNoTracking means the returned items are not tracked by the
                // context.
                IEnumerable<IGrouping<JournalGrouping, TaxJournalItem>> groupings =
                    (from c in db.TaxJournalItem.AsNoTracking()
                     join cj in db.CompanyJournal.AsNoTracking() on c.CompanyJournalID equals cj.CompanyJournalID
                     where c.TaxJournalHeaderID == taxJournalHeaderID && !c.IsForeignCurrency
                     group c by new JournalGrouping
                     {
                         // The key holds only these three texts, so items from different
                         // CompanyJournal rows share one group when all three values match.
                         JournalType = cj.Description,
                         DRJournal = cj.DRDisplayText,
                         CRJournal = cj.CRDisplayText
                     } into jgroup
                     select jgroup).ToList().Distinct();
                foreach (IGrouping<JournalGrouping, TaxJournalItem> grouping in groupings)
                {
                    // Copies each group into a plain list, so callers get a List rather than the
                    // IGrouping itself.
                    List<TaxJournalItem> taxJournalItemList = new List<TaxJournalItem>();
                    taxJournalItemList.AddRange(grouping);
                    // Add throws if two groups have keys that JournalGrouping's equality treats as
                    // equal.
                    dictionary.Add(grouping.Key, taxJournalItemList);
                }
            }
            catch (Exception ex)
            {
                // The "$exception" label lets the tracer tell the caught exception apart from a
                // normal result.
                string[] exceptionNames = { "$exception" };
                object[] exceptionValues = { ex };
                if (FetchHelperTracer.ShouldTrace(methodName, traceConfig, exceptionNames, exceptionValues))
                {
                    FetchHelperTracer.TraceLeave(methodName, traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                // A bare throw keeps the original stack trace. No dictionary is returned on
                // failure.
                throw;
            }

            // A null name marks the single value as the method's return value rather than a named
            // parameter.
            string[] resultNames = { null };
            object[] resultValues = { dictionary };
            if (FetchHelperTracer.ShouldTrace(methodName, traceConfig, resultNames, resultValues))
            {
                FetchHelperTracer.TraceLeave(methodName, traceConfig, startTicks, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return dictionary;
        }

        /// <summary>
        /// Same steps as the method above, with one more filter that leaves out royalty journals.
        /// </summary>
        public static Dictionary<JournalGrouping, List<TaxJournalItem>> SelectNonRoyaltyTaxJournalItemsGroupedByHeader(
          this IRenveFenDbContext db,
          int taxJournalHeaderID)
        {
            const string methodName = "SelectNonRoyaltyTaxJournalItemsGroupedByHeader(IRenveFenDbContext, Int32)";
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
            string[] paramNames = { "db", "taxJournalHeaderID" };
            object[] paramValues = { db, taxJournalHeaderID };
            long startTicks = 0;
            if (FetchHelperTracer.ShouldTrace(methodName, traceConfig, paramNames, paramValues))
            {
                FetchHelperTracer.TraceEnter(methodName, traceConfig, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }

            Dictionary<JournalGrouping, List<TaxJournalItem>> dictionary;
            try
            {
                dictionary = new Dictionary<JournalGrouping, List<TaxJournalItem>>();
                // Only the first five characters of cj.Code are tested. For example, a code whose
                // first five characters equal an entry in _ROYALTY_JOURNAL_CODES is excluded
                // whatever follows them.
                IEnumerable<IGrouping<JournalGrouping, TaxJournalItem>> groupings =
                    (from c in db.TaxJournalItem.AsNoTracking()
                     join cj in db.CompanyJournal.AsNoTracking() on c.CompanyJournalID equals cj.CompanyJournalID
                     where c.TaxJournalHeaderID == taxJournalHeaderID && !c.IsForeignCurrency && !_ROYALTY_JOURNAL_CODES.Contains(cj.Code.Substring(0, 5))
                     group c by new JournalGrouping
                     {
                         JournalType = cj.Description,
                         DRJournal = cj.DRDisplayText,
                         CRJournal = cj.CRDisplayText
                     } into jgroup
                     select jgroup).ToList().Distinct();
                foreach (IGrouping<JournalGrouping, TaxJournalItem> grouping in groupings)
                {
                    List<TaxJournalItem> taxJournalItemList = new List<TaxJournalItem>();
                    taxJournalItemList.AddRange(grouping);
                    dictionary.Add(grouping.Key, taxJournalItemList);
                }
            }
            catch (Exception ex)
            {
                string[] exceptionNames = { "$exception" };
                object[] exceptionValues = { ex };
                if (FetchHelperTracer.ShouldTrace(methodName, traceConfig, exceptionNames, exceptionValues))
                {
                    FetchHelperTracer.TraceLeave(methodName, traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                // Rethrows after the optional exit trace, as the method above does.
                throw;
            }

            string[] resultNames = { null };
            object[] resultValues = { dictionary };
            if (FetchHelperTracer.ShouldTrace(methodName, traceConfig, resultNames, resultValues))
            {
                FetchHelperTracer.TraceLeave(methodName, traceConfig, startTicks, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            // When every item under the header is a royalty or foreign-currency item, the
            // dictionary is empty.
            return dictionary;
        }
    }
}
