using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Serilog;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
   /// <summary>
   /// Class containing Helper methods for selecting and processing data for different filtering context items.
   /// </summary>
   public static partial class FetchHelper
   {
      /// <summary>
      /// Fetch all Tax Journal Items belonging to the supplied Tax Journal Header ID grouped by the combination
      /// of Debiting and Crediting Company Journals.
      /// </summary>
      /// <param name="db">The context to query against.</param>
      /// <param name="taxJournalHeaderID">The Tax Journal Header ID to filter the query by.</param>
      /// <returns>List of grouped tax journals</returns>
      public static Dictionary<JournalGrouping, List<TaxJournalItem>> SelectAllTaxJournalItemsGroupedByHeader(
        this IRenveFenDbContext db, int taxJournalHeaderID)
      {
         const string methodName = "SelectAllTaxJournalItemsGroupedByHeader(IRenveFenDbContext, Int32)";
         var paramNames = new[] { "db", "taxJournalHeaderID" };
         var paramValues = new object[] { db, taxJournalHeaderID };
         var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
         long startTimestamp = 0;

         // Tracing is opt-in per call: when ShouldTrace is false no enter event is written and
         // startTimestamp stays 0, so any later leave trace is computed from a zero start.
         if (FetchHelperTracer.ShouldTrace(methodName, traceConfig, paramNames, paramValues))
         {
            FetchHelperTracer.TraceEnter(methodName, traceConfig, paramNames, paramValues);
            startTimestamp = Stopwatch.GetTimestamp();
         }

         Dictionary<JournalGrouping, List<TaxJournalItem>> groupedListReturn;

         try
         {
            groupedListReturn = new Dictionary<JournalGrouping, List<TaxJournalItem>>();

            // AsNoTracking means the returned items are detached; changes made to them are not
            // saved through this context unless they are attached again.
            var journalItems = from c in db.TaxJournalItem.AsNoTracking()
                               join cj in db.CompanyJournal.AsNoTracking() on c.CompanyJournalID equals cj.CompanyJournalID
                               where c.TaxJournalHeaderID == taxJournalHeaderID
                               select new { c, cj };

            // Grouping by the three display strings means two company journals with the same
            // description and DR/CR texts merge into one group, even if their IDs differ.
            foreach (var jgroup in (from j in journalItems
                                    group j.c by new JournalGrouping
                                    {
                                       JournalType = j.cj.Description,
                                       DRJournal = j.cj.DRDisplayText,
                                       CRJournal = j.cj.CRDisplayText
                                    })
                                    .Select(jgroup => jgroup)
                                    .ToList()
                                    .Distinct())
            {
               var listToAdd = new List<TaxJournalItem>();

               listToAdd.AddRange(jgroup);

               // Add throws on a repeated key, so this relies on the grouping yielding each
               // JournalGrouping key once. A header with no items gives an empty dictionary, not
               // null.
               groupedListReturn.Add(jgroup.Key, listToAdd);
            }
         }
         catch (Exception ex)
         {
            var exceptionNames = new[] { "$exception" };
            var exceptionValues = new object[] { ex };
            var exceptionConfig = new[] { Tuple.Create("traceLevel", "1") };

            // The exception is traced as a leave event, and throw; then rethrows it with the
            // original stack trace, so callers never receive a partial dictionary.
            if (FetchHelperTracer.ShouldTrace(methodName, exceptionConfig, exceptionNames, exceptionValues))
            {
               FetchHelperTracer.TraceLeave(methodName, exceptionConfig, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
            }
            throw;
         }

         // A null name marks the return value in the leave trace, as opposed to the named
         // parameters traced on entry.
         var resultNames = new string[] { null };
         var resultValues = new object[] { groupedListReturn };
         var leaveConfig = new[] { Tuple.Create("traceLevel", "1") };

         if (FetchHelperTracer.ShouldTrace(methodName, leaveConfig, resultNames, resultValues))
         {
            FetchHelperTracer.TraceLeave(methodName, leaveConfig, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
         }

         return groupedListReturn;
      }

      /// <summary>
      /// Fetch all non-Royalty Tax Journal Items belonging to the supplied Tax Journal Header ID grouped by the combination
      /// of Debiting and Crediting Company Journals.
      /// </summary>
      /// <param name="db">The context to query against.</param>
      /// <param name="taxJournalHeaderID">The Tax Journal Header ID to filter the query by.</param>
      /// <returns>List of grouped tax journals</returns>
      public static Dictionary<JournalGrouping, List<TaxJournalItem>> SelectAllNonRoyaltyTaxJournalItemsGroupedByHeader(
        this IRenveFenDbContext db, int taxJournalHeaderID)
      {
         const string methodName = "SelectAllNonRoyaltyTaxJournalItemsGroupedByHeader(IRenveFenDbContext, Int32)";
         var paramNames = new[] { "db", "taxJournalHeaderID" };
         var paramValues = new object[] { db, taxJournalHeaderID };
         var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
         long startTimestamp = 0;

         if (FetchHelperTracer.ShouldTrace(methodName, traceConfig, paramNames, paramValues))
         {
            FetchHelperTracer.TraceEnter(methodName, traceConfig, paramNames, paramValues);
            startTimestamp = Stopwatch.GetTimestamp();
         }

         Dictionary<JournalGrouping, List<TaxJournalItem>> groupedListReturn;

         try
         {
            groupedListReturn = new Dictionary<JournalGrouping, List<TaxJournalItem>>();

            var journalItems = from c in db.TaxJournalItem.AsNoTracking()
                               join cj in db.CompanyJournal.AsNoTracking() on c.CompanyJournalID equals cj.CompanyJournalID
                               where c.TaxJournalHeaderID == taxJournalHeaderID
                               && !_ROYALTY_JOURNAL_CODES.Contains(cj.Code.Substring(0, 5))
                               select new { c, cj };

            // The grouping, Distinct and Add rules here are the same as in
            // SelectAllTaxJournalItemsGroupedByHeader; the only difference is the royalty filter
            // above.
            foreach (var jgroup in (from j in journalItems
                                    group j.c by new JournalGrouping
                                    {
                                       JournalType = j.cj.Description,
                                       DRJournal = j.cj.DRDisplayText,
                                       CRJournal = j.cj.CRDisplayText
                                    })
                                    .Select(jgroup => jgroup)
                                    .ToList()
                                    .Distinct())
            {
               var listToAdd = new List<TaxJournalItem>();

               listToAdd.AddRange(jgroup);

               groupedListReturn.Add(jgroup.Key, listToAdd);
            }
         }
         catch (Exception ex)
         {
            var exceptionNames = new[] { "$exception" };
            var exceptionValues = new object[] { ex };
            var exceptionConfig = new[] { Tuple.Create("traceLevel", "1") };

            if (FetchHelperTracer.ShouldTrace(methodName, exceptionConfig, exceptionNames, exceptionValues))
            {
               FetchHelperTracer.TraceLeave(methodName, exceptionConfig, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
            }
            throw;
         }

         var resultNames = new string[] { null };
         var resultValues = new object[] { groupedListReturn };
         var leaveConfig = new[] { Tuple.Create("traceLevel", "1") };

         if (FetchHelperTracer.ShouldTrace(methodName, leaveConfig, resultNames, resultValues))
         {
            FetchHelperTracer.TraceLeave(methodName, leaveConfig, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
         }

         return groupedListReturn;
      }

      /// <summary>
      /// Fetch all Tax Journal Items of the supplied Tax Period ID: the items of the tax journal headers of the
      /// period's calculations, unfiltered and untracked.
      /// </summary>
      /// <param name="db">The context to query against.</param>
      /// <param name="taxPeriodID">The Tax Period ID to filter the query by.</param>
      /// <returns>List of Tax Journal Items</returns>
      public static List<TaxJournalItem> SelectTaxJournalItemsByTaxPeriod(this IRenveFenDbContext db, int taxPeriodID)
      {
         return System.Data.Entity.QueryableExtensions.AsNoTracking(db.TaxJournalItem.Where(x => x.TaxJournalHeader.CalcHeader.TaxPeriodId == taxPeriodID)).ToList();
      }

      /// <summary>
      /// Same as SelectTaxJournalItemsByTaxPeriod but tracked, so the returned rows can be removed or changed and
      /// saved on this context.
      /// </summary>
      /// <param name="db">The context to query against.</param>
      /// <param name="taxPeriodID">The Tax Period ID to filter the query by.</param>
      /// <returns>List of Tax Journal Items</returns>
      public static List<TaxJournalItem> TrackTaxJournalItemsByTaxPeriod(this IRenveFenDbContext db, int taxPeriodID)
      {
         return db.TaxJournalItem.Where(x => x.TaxJournalHeader.CalcHeader.TaxPeriodId == taxPeriodID).ToList();
      }

      /// <summary>
      /// Fetch all Tax Journal Items for the DTC Movements based on the supplied Tax Period ID
      /// </summary>
      /// <param name="db">The context to query against.</param>
      /// <param name="taxPeriodID">The Tax Period ID to filter the query by.</param>
      /// <returns>List of Tax Journal Items</returns>
      public static List<TaxJournalItem> SelectTaxJournalItemsForDTCMovementsByTaxPeriod(this IRenveFenDbContext db, int taxPeriodID)
      {
         const string methodName = "SelectTaxJournalItemsForDTCMovementsByTaxPeriod(IRenveFenDbContext, Int32)";
         var paramNames = new[] { "db", "taxPeriodID" };
         var paramValues = new object[] { db, taxPeriodID };
         var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
         long startTimestamp = 0;

         if (FetchHelperTracer.ShouldTrace(methodName, traceConfig, paramNames, paramValues))
         {
            FetchHelperTracer.TraceEnter(methodName, traceConfig, paramNames, paramValues);
            startTimestamp = Stopwatch.GetTimestamp();
         }

         List<TaxJournalItem> listReturn;

         try
         {
            // The raw SQL text is in TAXJOURNALITEMS_SELECT_DTC_MOVEMENTS_BY_TAXPERIOD, and
            // taxPeriodID is sent as a positional parameter. The columns it returns must match
            // TaxJournalItem property names, and entities from SqlQuery are not tracked by the
            // context.
            listReturn = (from c in db.Database.SqlQuery<TaxJournalItem>(TAXJOURNALITEMS_SELECT_DTC_MOVEMENTS_BY_TAXPERIOD, taxPeriodID)
                          select c).ToList();
         }
         catch (Exception ex)
         {
            var exceptionNames = new[] { "$exception" };
            var exceptionValues = new object[] { ex };
            var exceptionConfig = new[] { Tuple.Create("traceLevel", "1") };

            if (FetchHelperTracer.ShouldTrace(methodName, exceptionConfig, exceptionNames, exceptionValues))
            {
               FetchHelperTracer.TraceLeave(methodName, exceptionConfig, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
            }
            throw;
         }

         var resultNames = new string[] { null };
         var resultValues = new object[] { listReturn };
         var leaveConfig = new[] { Tuple.Create("traceLevel", "1") };

         if (FetchHelperTracer.ShouldTrace(methodName, leaveConfig, resultNames, resultValues))
         {
            FetchHelperTracer.TraceLeave(methodName, leaveConfig, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
         }

         return listReturn;
      }

      /// <summary>
      /// Fetch all Tax Journal Items for the DTC Rate Change movements based on the supplied Tax Period ID
      /// </summary>
      /// <param name="db">The context to query against.</param>
      /// <param name="taxPeriodID">The Tax Period ID to filter the query by.</param>
      /// <returns>List of Tax Journal Items</returns>
      public static List<TaxJournalItem> SelectTaxJournalItemsForDTCRateChangeByTaxPeriod(
        this IRenveFenDbContext db, int taxPeriodID)
      {
         const string methodName = "SelectTaxJournalItemsForDTCRateChangeByTaxPeriod(IRenveFenDbContext, Int32)";
         var paramNames = new[] { "db", "taxPeriodID" };
         var paramValues = new object[] { db, taxPeriodID };
         var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
         long startTimestamp = 0;

         if (FetchHelperTracer.ShouldTrace(methodName, traceConfig, paramNames, paramValues))
         {
            FetchHelperTracer.TraceEnter(methodName, traceConfig, paramNames, paramValues);
            startTimestamp = Stopwatch.GetTimestamp();
         }

         List<TaxJournalItem> listReturn;

         try
         {
            // Same contract as the movements query, using
            // TAXJOURNALITEMS_SELECT_DTC_RATECHANGE_BY_TAXPERIOD. If no rows match, the result is
            // an empty list.
            listReturn = (from c in db.Database.SqlQuery<TaxJournalItem>(
                                                            TAXJOURNALITEMS_SELECT_DTC_RATECHANGE_BY_TAXPERIOD, taxPeriodID)
                          select c).ToList();
         }
         catch (Exception ex)
         {
            var exceptionNames = new[] { "$exception" };
            var exceptionValues = new object[] { ex };
            var exceptionConfig = new[] { Tuple.Create("traceLevel", "1") };

            if (FetchHelperTracer.ShouldTrace(methodName, exceptionConfig, exceptionNames, exceptionValues))
            {
               FetchHelperTracer.TraceLeave(methodName, exceptionConfig, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
            }
            throw;
         }

         var resultNames = new string[] { null };
         var resultValues = new object[] { listReturn };
         var leaveConfig = new[] { Tuple.Create("traceLevel", "1") };

         if (FetchHelperTracer.ShouldTrace(methodName, leaveConfig, resultNames, resultValues))
         {
            FetchHelperTracer.TraceLeave(methodName, leaveConfig, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
         }

         return listReturn;
      }
   }
}
