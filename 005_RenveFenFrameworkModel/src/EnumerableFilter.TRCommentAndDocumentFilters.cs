/*
 * Extension methods that narrow in-memory sequences of calculation items, review comments,
 * comments and documents by tax year, calculation type, group, item or document ID. List filters
 * deduplicate with default equality and materialize with ToList. Single-record lookups use
 * SingleOrDefault and fall back to a newly constructed empty entity when nothing matches, so
 * callers receive an object rather than null.
 */
using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
    public static partial class EnumerableFilter
    {
        [Trace(Level = TraceLevel.Method)]
        public static List<CTLItem> FilterHistoryByGroupAndItem(this IEnumerable<CTLItem> items, IEnumerable<TaxYear> itlTaxYears, int calculationGroupID, long calculationItemID)
        {
            // The inner join drops items whose TaxYearID is absent from itlTaxYears, and both the
            // item and its year must be active. Sorting by year EndDate descending puts the latest
            // tax year first. Distinct removes repeats that arise when itlTaxYears lists the same
            // TaxYearID twice.
            var filteredItems = items.Join(
                itlTaxYears,
                i => i.TaxYearID,
                y => y.TaxYearID,
                (i, y) => new { i, y })
                .Where(a => a.i.Active
                    && a.y.Active
                    && a.i.CalculationGroupID == calculationGroupID
                    && a.i.CalculationItemID == calculationItemID
                )
                .OrderByDescending(a => a.y.EndDate).Select(a => a.i)
                .Distinct().ToList();

            return filteredItems;
        }

        [Trace(Level = TraceLevel.Method)]
        public static List<TRReviewComment> FilterByTRYear(this IEnumerable<TRReviewComment> items, int trYearID)
        {
            // Only active comments for the requested year are kept.
            var filteredItems = items.Where(a => a.Active
                && a.TRYearID == trYearID).Distinct().ToList();
            return filteredItems;
        }

        [Trace(Level = TraceLevel.Method)]
        public static List<TRReviewComment> FilterByCalculationType(this IEnumerable<TRReviewComment> items, int calculationTypeID)
        {
            // No Active check is applied here. The result is ordered by group, then by item within
            // each group.
            var filteredItems = items.Where(a => a.CalculationTypeID == calculationTypeID)
                .Distinct()
                .OrderBy(ct => ct.CalculationGroupID).ThenBy(ct => ct.CalculationItemID)
                .ToList();
            return filteredItems;
        }

        [Trace(Level = TraceLevel.Method)]
        public static TRReviewComment FilterByGroup(this IEnumerable<TRReviewComment> items, int calculationGroupID)
        {
            // SingleOrDefault throws InvalidOperationException if two comments share the group, so
            // the group must be unique in the input.
            var filteredItem = items.Where(a => a.CalculationGroupID == calculationGroupID).SingleOrDefault()
                ?? new TRReviewComment();
            return filteredItem;
        }

        [Trace(Level = TraceLevel.Method)]
        public static TRReviewComment FilterByItem(this IEnumerable<TRReviewComment> items, int calculationGroupID, long? calculationItemID)
        {
            // Passing null for calculationItemID never matches a comment that has a non-null item
            // ID.
            var filteredItem = items.Where(a => a.CalculationGroupID == calculationGroupID
                && a.CalculationItemID == calculationItemID).SingleOrDefault()
                ?? new TRReviewComment();
            return filteredItem;
        }

        [Trace(Level = TraceLevel.Method)]
        public static List<TRComment> FilterByCalculationType(this IEnumerable<TRComment> items, int calculationTypeID)
        {
            // Unlike FilterByTRYear, inactive records are kept.
            var filteredItems = items.Where(a => a.CalculationTypeID == calculationTypeID)
                .Distinct().ToList();
            return filteredItems;
        }

        [Trace(Level = TraceLevel.Method)]
        public static TRComment FilterByCalculationGroup(this IEnumerable<TRComment> items, int calculationGroupID)
        {
            // Two matches for the group throw InvalidOperationException; no match returns an empty
            // TRComment.
            var filteredItem = items.Where(a => a.CalculationGroupID == calculationGroupID).SingleOrDefault()
                ?? new TRComment();
            return filteredItem;
        }

        [Trace(Level = TraceLevel.Method)]
        public static TRComment FilterByCalculationGroupAndItem(this IEnumerable<TRComment> items, int calculationGroupID, long? calculationItemID)
        {
            // The group and the nullable item ID must both match, and at most one record may
            // match.
            var filteredItem = items.Where(a => a.CalculationGroupID == calculationGroupID
                && a.CalculationItemID == calculationItemID).SingleOrDefault()
                ?? new TRComment();
            return filteredItem;
        }

        [Trace(Level = TraceLevel.Method)]
        public static List<TRDocument> FilterByCalculationType(this IEnumerable<TRDocument> items, int calculationTypeID)
        {
            // This filter does not check Active.
            var filteredItems = items.Where(a => a.CalculationTypeID == calculationTypeID)
                .Distinct().ToList();
            return filteredItems;
        }

        [Trace(Level = TraceLevel.Method)]
        public static TRDocument FilterItem(this IEnumerable<TRDocument> items, long trDocumentID)
        {
            // TRDocumentID is treated as unique; a duplicate ID throws, and a missing ID yields an
            // empty TRDocument.
            var filteredItem = items.Where(a => a.TRDocumentID == trDocumentID).SingleOrDefault()
                ?? new TRDocument();
            return filteredItem;
        }
    }
}
