/*
 * Supplies a LINQ-style extension that reduces a sequence to the first element for each key,
 * keeping the source order.
 */
using System;
using System.Collections.Generic;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities.Extensions;

namespace RenveFen.Logic.Helpers;

public static class IEnumerableHelpers
{
    #region Members

    private static readonly LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(IEnumerableHelpers));

    #endregion

    #region Methods

    public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
    {
        using LogScope _ = _logger.TraceWithParams(source, keySelector);

        HashSet<TKey> seenKeys = new HashSet<TKey>();
        // As an iterator, this body, including the trace scope, runs only when the result is
        // enumerated, and it runs again on each enumeration.
        foreach (var element in source)
        {
            // HashSet.Add returns false for a key it already holds, so later elements with an
            // equal key are dropped. For example, keys 1, 2, 1 yield only the first two elements.
            if (seenKeys.Add(keySelector(element)))
                yield return element;
        }
    }

    #endregion
}
