/*
 * Extension methods that pick out or total entity records from in-memory sequences by their
 * identifier, version, state or name. Each method opens a trace scope that records its arguments,
 * then runs one LINQ query that is fully evaluated before the method returns. The methods do not
 * agree on what they return when nothing or too much matches. Some return a new default entity
 * when nothing matches, some return null, and the list methods return an empty list. The
 * SingleOrDefault lookups throw when more than one record matches, while the FirstOrDefault
 * lookups quietly keep the first match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class EnumerableFilter
    {
        #region TRRTCItem
        /// <summary>
        /// Returns the total of TRRTCItem new calculation values for a calculation group and item
        /// </summary>
        public static Decimal FilterItemLevelTotal(this IEnumerable<TRRTCItem> items, Int32 calculationGroupID, Int64? calculationItemID)
        {
            // The scope is declared with using var, so it is disposed only when the method
            // returns. Because Sum runs eagerly, the whole query runs inside the traced span.
            using var traceScope = EnumerableFilterTracer.TraceMethod(// ggtraceblock_method_entry:source:csharp-trace-enter
                new { items, calculationGroupID, calculationItemID },// ggtraceblock_method_entry:parameters:csharp-trace-enter
                traceLevel: 1);

            // Both IDs must match. The item ID is a nullable Int64, so a null argument never
            // equals a non-null ID through lifted equality. Sum of no matches is 0, so an empty or
            // unmatched sequence gives 0 rather than an error. For example, matching values 10.5
            // and 4.5 give 15.0.
            return items.Where(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID == calculationItemID).
                    Select(c => c.NewCalculationValue).Sum();
        }
        #endregion

        #region MergedReport
        /// <summary>
        /// Returns a MergedReport given by version
        /// </summary>
        public static MergedReport FilterByVersion(this IEnumerable<MergedReport> items, Int32 version)
        {
            // The trace scope is disposed when the method returns, after FirstOrDefault has
            // already enumerated the items.
            using var traceScope = EnumerableFilterTracer.TraceMethod(// ggtraceblock_method_entry:source:csharp-trace-enter
                new { items, version },// ggtraceblock_method_entry:parameters:csharp-trace-enter
                traceLevel: 1);

            // If several reports share the version, the first in enumeration order wins. No match
            // yields a fresh MergedReport, so callers never get null here but must tell an empty
            // default apart from a real hit.
            return items.Where(c => c.Version == version).
                FirstOrDefault() ?? new MergedReport();
        }
        #endregion

        #region CalculationStateHistory
        /// <summary>
        /// Returns a CalculationStateHistory given by Calculation Header ID and New Calculation StateID
        /// </summary>
        public static CalculationStateHistory FilterCalcHeaderItems(this IEnumerable<CalculationStateHistory> items, Int32 calcHeaderID, Int32 newCalculationStateID)
        {
            using var traceScope = EnumerableFilterTracer.TraceMethod(// ggtraceblock_method_entry:source:csharp-trace-enter
                new { items, calcHeaderID, newCalculationStateID },// ggtraceblock_method_entry:parameters:csharp-trace-enter
                traceLevel: 1);

            // Unlike FilterByVersion, no fallback object is supplied. A missing header and state
            // pair returns null, and duplicates silently return the first.
            return items.Where(c => c.CalcHeaderID == calcHeaderID && c.NewStateID == newCalculationStateID).
                FirstOrDefault();
        }

        /// <summary>
        /// Returns a CalculationStateHistory given by Provisional Header ID and  New Calculation StateID
        /// </summary>
        public static CalculationStateHistory FilterProvHeaderItems(this IEnumerable<CalculationStateHistory> items, Int32 provHeaderID, Int32 newCalculationStateID)
        {
            using var traceScope = EnumerableFilterTracer.TraceMethod(// ggtraceblock_method_entry:source:csharp-trace-enter
                new { items, provHeaderID, newCalculationStateID },// ggtraceblock_method_entry:parameters:csharp-trace-enter
                traceLevel: 1);

            // Same rule as FilterCalcHeaderItems, keyed on the provisional header ID instead. It
            // returns null when nothing matches.
            return items.Where(c => c.ProvHeaderID == provHeaderID && c.NewStateID == newCalculationStateID).
                FirstOrDefault();
        }

        /// <summary>
        /// Returns a CalculationStateHistory given by TR Year ID and New Calculation StateID
        /// </summary>
        public static CalculationStateHistory FilterTRYearItems(this IEnumerable<CalculationStateHistory> items, Int32 trYearID, Int32 newCalculationStateID)
        {
            using var traceScope = EnumerableFilterTracer.TraceMethod(// ggtraceblock_method_entry:source:csharp-trace-enter
                new { items, trYearID, newCalculationStateID },// ggtraceblock_method_entry:parameters:csharp-trace-enter
                traceLevel: 1);

            // Same rule keyed on the year ID. It returns null on no match and the first record on
            // duplicates.
            return items.Where(c => c.TRYearID == trYearID && c.NewStateID == newCalculationStateID).
                FirstOrDefault();
        }
        #endregion

        #region MineType
        /// <summary>
        /// Looks up a mine type by ID and never returns null.
        /// </summary>
        public static MineType FilterItem(this IEnumerable<MineType> items, Int32 mineTypeID)
        {
            using var traceScope = EnumerableFilterTracer.TraceMethod(// ggtraceblock_method_entry:source:csharp-trace-enter
                new { items, mineTypeID },// ggtraceblock_method_entry:parameters:csharp-trace-enter
                traceLevel: 1);

            // SingleOrDefault throws InvalidOperationException if two records share the ID. Zero
            // matches falls back to a new MineType.
            return items.Where(c => c.MineTypeID == mineTypeID).
                SingleOrDefault() ?? new MineType();
        }

        /// <summary>
        /// Case-insensitive name lookup that never returns null.
        /// </summary>
        public static MineType FilterByName(this IEnumerable<MineType> items, String mineTypeName)
        {
            using var traceScope = EnumerableFilterTracer.TraceMethod(// ggtraceblock_method_entry:source:csharp-trace-enter
                new { items, mineTypeName },// ggtraceblock_method_entry:parameters:csharp-trace-enter
                traceLevel: 1);

            // Both sides are lowered with the current culture before comparing. mineTypeName and
            // every TypeName must be non-null, or ToLower throws. Names differing only in case,
            // such as "Open" and "OPEN", count as duplicates and make SingleOrDefault throw.
            return items.Where(c => c.TypeName.ToLower() == mineTypeName.ToLower()).
                SingleOrDefault() ?? new MineType();
        }
        #endregion

        #region CalculationState
        /// <summary>
        /// ID lookup for calculation states, with a new CalculationState as the fallback.
        /// </summary>
        public static CalculationState FilterItem(this IEnumerable<CalculationState> items, Int32 calculationStateID)
        {
            using var traceScope = EnumerableFilterTracer.TraceMethod(// ggtraceblock_method_entry:source:csharp-trace-enter
                new { items, calculationStateID },// ggtraceblock_method_entry:parameters:csharp-trace-enter
                traceLevel: 1);

            // Duplicate IDs throw, and no match yields a new CalculationState.
            return items.Where(c => c.CalculationStateID == calculationStateID).
                SingleOrDefault() ?? new CalculationState();
        }

        /// <summary>
        /// Case-insensitive state name lookup with the same null and duplicate rules as the
        /// MineType version.
        /// </summary>
        public static CalculationState FilterByName(this IEnumerable<CalculationState> items, String stateName)
        {
            using var traceScope = EnumerableFilterTracer.TraceMethod(// ggtraceblock_method_entry:source:csharp-trace-enter
                new { items, stateName },// ggtraceblock_method_entry:parameters:csharp-trace-enter
                traceLevel: 1);

            // stateName and each StateName must be non-null. Case-only differences collide and
            // make SingleOrDefault throw.
            return items.Where(c => c.StateName.ToLower() == stateName.ToLower()).
                SingleOrDefault() ?? new CalculationState();
        }
        #endregion

        #region MergedReportClassifier
        /// <summary>
        /// Guid lookup for classifier links that, unlike the lookups above, has no default object.
        /// </summary>
        public static MergedReportClassifier FilterItem(this IEnumerable<MergedReportClassifier> items, Guid mergedReportClassifierID)
        {
            using var traceScope = EnumerableFilterTracer.TraceMethod(// ggtraceblock_method_entry:source:csharp-trace-enter
                new { items, mergedReportClassifierID },// ggtraceblock_method_entry:parameters:csharp-trace-enter
                traceLevel: 1);

            // Returns null when the Guid is absent and throws if it appears more than once.
            return items.Where(c => c.MergedReportClassifierID == mergedReportClassifierID).
                SingleOrDefault();
        }

        /// <summary>
        /// Collects every classifier link for one merged report.
        /// </summary>
        public static List<MergedReportClassifier> FilterByMergedReport(this IEnumerable<MergedReportClassifier> items, Int32 mergedReportID)
        {
            using var traceScope = EnumerableFilterTracer.TraceMethod(// ggtraceblock_method_entry:source:csharp-trace-enter
                new { items, mergedReportID },// ggtraceblock_method_entry:parameters:csharp-trace-enter
                traceLevel: 1);

            // ToList materializes inside the trace scope. No matches gives an empty list, never
            // null.
            return items.Where(c => c.MergedReportID == mergedReportID).
                ToList();
        }

        /// <summary>
        /// Collects every merged report link for one classifier ID.
        /// </summary>
        public static List<MergedReportClassifier> FilterByClassifier(this IEnumerable<MergedReportClassifier> items, Int32 classifierID)
        {
            using var traceScope = EnumerableFilterTracer.TraceMethod(// ggtraceblock_method_entry:source:csharp-trace-enter
                new { items, classifierID },// ggtraceblock_method_entry:parameters:csharp-trace-enter
                traceLevel: 1);

            // The list is a new, independent copy, so changing it leaves the source sequence
            // unchanged. An unmatched ID yields an empty list.
            return items.Where(c => c.ClassifierID == classifierID).
                ToList();
        }
        #endregion
    }
}
