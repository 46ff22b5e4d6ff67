using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model {
    /// <summary>
    /// Filters collections by common fields
    /// </summary>
    public static partial class EnumerableFilter {
        #region ProvHeaderCol
        /// <summary>
        /// Filters a collection for a ProvHeaderCol
        /// </summary>
        /// <param name="items">The input collection</param>
        /// <param name="provHeaderColID">The filter field</param>
        /// <returns>Returns the single <see cref="ProvHeaderCol" /> in the filtered collection or a new instance if it's empty</returns>
        [RenveFen.Tracer.Serilog.Attributes.LogMethodAspect(traceLevel : 1)]
        public static ProvHeaderCol FilterItem(this IEnumerable<ProvHeaderCol> items, int provHeaderColID) {
            // SingleOrDefault throws InvalidOperationException when more than one item has this
            // id, so ids must be unique in the collection. When none match, a fresh ProvHeaderCol
            // is returned instead of null, so callers never get null and cannot tell "not found"
            // from a new empty record except by its id.
            return items
                .Where(item => item.ProvHeaderColID == provHeaderColID)
                .SingleOrDefault() ?? new ProvHeaderCol();
        }
        #endregion

        #region ProvRTCGlobalValue
        /// <summary>
        /// Filters a collection for a ProvRTCGlobalValue
        /// </summary>
        /// <param name="items">The input collection</param>
        /// <param name="provRTCGlobalValueID">The filter field</param>
        /// <returns>Returns the single <see cref="ProvRTCGlobalValue" /> in the filtered collection or a new instance if it's empty</returns>
        [RenveFen.Tracer.Serilog.Attributes.LogMethodAspect(traceLevel : 1)]
        public static ProvRTCGlobalValue FilterItem(this IEnumerable<ProvRTCGlobalValue> items, int provRTCGlobalValueID) {
            // Ids must be unique here. A duplicate id throws, and a missing one yields a new empty
            // ProvRTCGlobalValue.
            return items
                .Where(item => item.ProvRTCGlobalValueID == provRTCGlobalValueID)
                .SingleOrDefault() ?? new ProvRTCGlobalValue();
        }

        /// <summary>
        /// Filters a collection for a ProvRTCGlobalValue by ProvHeaderID
        /// </summary>
        /// <param name="items">The input collection</param>
        /// <param name="provHeaderID">The filter field</param>
        /// <returns>Returns a collection filtered by the ProvHeaderID</returns>
        [RenveFen.Tracer.Serilog.Attributes.LogMethodAspect(traceLevel : 1)]
        public static List<ProvRTCGlobalValue> FilterByProvHeader(this IEnumerable<ProvRTCGlobalValue> items, int provHeaderID) {
            // ToList evaluates the query right away, so the returned list is a snapshot. Later
            // changes to the source are not reflected, and an empty list, never null, is returned
            // when nothing matches.
            return items
                .Where(item => item.ProvHeaderID == provHeaderID)
                .ToList();
        }

        /// <summary>
        /// Filters a collection for a ProvRTCGlobalValue by ProvEstimationTypeID
        /// </summary>
        /// <param name="items">The input collection</param>
        /// <param name="provEstimationTypeID">The filter field</param>
        /// <returns>Returns a ProvRTCGlobalValue filtered by the ProvEstimationTypeID or a new instance if none matches</returns>
        [RenveFen.Tracer.Serilog.Attributes.LogMethodAspect(traceLevel : 1)]
        public static ProvRTCGlobalValue FilterByProvEstimationType(this IEnumerable<ProvRTCGlobalValue> items, int provEstimationTypeID) {
            // Unlike the id lookup, several global values may share an estimation type. If more
            // than one matches, SingleOrDefault throws instead of picking one, so the collection
            // must hold at most one value per type, for example after FilterByProvHeader has
            // narrowed it.
            return items
                .Where(item => item.ProvEstimationTypeID == provEstimationTypeID)
                .SingleOrDefault() ?? new ProvRTCGlobalValue();
        }
        #endregion

        #region ProvHeaderColValue
        /// <summary>
        /// Filters a collection for a ProvHeaderColValue
        /// </summary>
        /// <param name="items">The input collection</param>
        /// <param name="provHeaderColValueID">The filter field</param>
        /// <returns>Returns the single <see cref="ProvHeaderColValue" /> in the filtered collection or a new instance if it's empty</returns>
        [RenveFen.Tracer.Serilog.Attributes.LogMethodAspect(traceLevel : 1)]
        public static ProvHeaderColValue FilterItem(this IEnumerable<ProvHeaderColValue> items, int provHeaderColValueID) {
            // Ids must be unique here. A duplicate id throws, and a missing one yields a new empty
            // ProvHeaderColValue.
            return items
                .Where(item => item.ProvHeaderColValueID == provHeaderColValueID)
                .SingleOrDefault() ?? new ProvHeaderColValue();
        }

        /// <summary>
        /// Filters a collection for a ProvHeaderColValue by ProvHeaderCol
        /// </summary>
        /// <param name="items">The input collection</param>
        /// <param name="provHeaderColID">The filter field</param>
        /// <returns>Returns the ProvHeaderColValues filtered by the ProvHeaderColID</returns>
        [RenveFen.Tracer.Serilog.Attributes.LogMethodAspect(traceLevel : 1)]
        public static List<ProvHeaderColValue> FilterByProvHeaderCol(this IEnumerable<ProvHeaderColValue> items, int provHeaderColID) {
            // This returns every value of the column in source order. The list is empty when the
            // column has none.
            return items
                .Where(item => item.ProvHeaderColID == provHeaderColID)
                .ToList();
        }

        /// <summary>
        /// Filters a collection for a ProvHeaderColValue by ProvEstimationType
        /// </summary>
        /// <param name="items">The input collection</param>
        /// <param name="provEstimationTypeID">The filter field</param>
        /// <returns>Returns a ProvHeaderColValue filtered by the ProvEstimationTypeID</returns>
        [RenveFen.Tracer.Serilog.Attributes.LogMethodAspect(traceLevel : 1)]
        public static ProvHeaderColValue FilterByProvEstimationType(this IEnumerable<ProvHeaderColValue> items, int provEstimationTypeID) {
            // The whole collection must hold at most one value per estimation type or this throws.
            // Filtering first with FilterByProvHeaderCol is the usual way to keep that true. With
            // no match, an empty ProvHeaderColValue comes back.
            return items
                .Where(item => item.ProvEstimationTypeID == provEstimationTypeID)
                .SingleOrDefault() ?? new ProvHeaderColValue();
        }

        /// <summary>
        /// Filters a collection for a ProvHeaderColValue by ProvRoyaltyEstimationType
        /// </summary>
        /// <param name="items">The input collection</param>
        /// <param name="provEstimationTypeID">The filter field</param>
        /// <returns>Returns a ProvHeaderColValue filtered by the ProvEstimationTypeID</returns>
        [RenveFen.Tracer.Serilog.Attributes.LogMethodAspect(traceLevel : 1)]
        public static ProvHeaderColValue FilterByProvRoyaltyEstimationType(this IEnumerable<ProvHeaderColValue> items, int provEstimationTypeID) {
            // This matches on ProvEstimationTypeID, the same field FilterByProvEstimationType
            // uses, so the two calls return the same result for the same input and id.
            return items
                .Where(item => item.ProvEstimationTypeID == provEstimationTypeID)
                .SingleOrDefault() ?? new ProvHeaderColValue();
        }

        #endregion

        #region ProvHeaderValue
        /// <summary>
        /// Filters a collection for a ProvHeaderValue
        /// </summary>
        /// <param name="items">The input collection</param>
        /// <param name="provHeaderValueID">The filter field</param>
        /// <returns>Returns the single <see cref="ProvHeaderValue" /> in the filtered collection or a new instance if it's empty</returns>
        [RenveFen.Tracer.Serilog.Attributes.LogMethodAspect(traceLevel : 1)]
        public static ProvHeaderValue FilterItem(this IEnumerable<ProvHeaderValue> items, int provHeaderValueID) {
            // Ids must be unique here. A duplicate id throws, and a missing one yields a new empty
            // ProvHeaderValue.
            return items
                .Where(item => item.ProvHeaderValueID == provHeaderValueID)
                .SingleOrDefault() ?? new ProvHeaderValue();
        }

        /// <summary>
        /// Filters a collection for a ProvHeaderValue by ProvEstimationType
        /// </summary>
        /// <param name="items">The input collection</param>
        /// <param name="provEstimationTypeID">The filter field</param>
        /// <returns>Returns a ProvHeaderValue filtered by the ProvEstimationTypeID</returns>
        [RenveFen.Tracer.Serilog.Attributes.LogMethodAspect(traceLevel : 1)]
        public static ProvHeaderValue FilterByProvEstimationType(this IEnumerable<ProvHeaderValue> items, int provEstimationTypeID) {
            // This throws if two header values share the estimation type and returns a new
            // ProvHeaderValue if none do. Narrow the input with FilterByProvHeader first when
            // values from several headers are mixed.
            return items
                .Where(item => item.ProvEstimationTypeID == provEstimationTypeID)
                .SingleOrDefault() ?? new ProvHeaderValue();
        }

        /// <summary>
        /// This lists the header values belonging to one header, evaluated right away. The result
        /// is an empty list when the header has no values.
        /// </summary>
        [RenveFen.Tracer.Serilog.Attributes.LogMethodAspect(traceLevel : 1)]
        public static List<ProvHeaderValue> FilterByProvHeader(this IEnumerable<ProvHeaderValue> items, int provHeaderID) {
            return items
                .Where(item => item.ProvHeaderID == provHeaderID)
                .ToList();
        }
        #endregion

        #region CalcComment

        /// <summary>
        /// Filters the calculation comments by calculation type
        /// </summary>
        [RenveFen.Tracer.Serilog.Attributes.LogMethodAspect(traceLevel : 1)]
        public static List<CalcComment> FilterByCalculationType(this IEnumerable<CalcComment> items, int calculationTypeID) {
            // Distinct keeps the order of first appearance and compares by CalcComment's Equals
            // and GetHashCode, so only duplicates that are equal under that comparison are
            // dropped. Two separate objects with the same field values both survive unless
            // equality is overridden.
            return items
                .Where(item => item.CalculationTypeId == calculationTypeID)
                .Distinct()
                .ToList();
        }


        #endregion
    }
}
