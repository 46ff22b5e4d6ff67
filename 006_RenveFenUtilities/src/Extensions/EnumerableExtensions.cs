/*
 * Compares two sequences item by item with a caller-supplied predicate instead of Equals, stepping
 * both enumerators together and stopping at the first length or item mismatch.
 */
using System;
using System.Collections.Generic;

namespace RenveFen.Utilities.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// True when both sequences have the same length and each pair of items at the same
        /// position satisfies the comparer.
        /// </summary>
        public static bool SequenceEqual<T>(this IEnumerable<T> first, IEnumerable<T> second, Func<T, T, bool> comparer)
        {
            if (first == null) throw new ArgumentNullException(nameof(first));
            if (second == null) throw new ArgumentNullException(nameof(second));
            if (comparer == null) throw new ArgumentNullException(nameof(comparer));

            using (var e1 = first.GetEnumerator())
            using (var e2 = second.GetEnumerator())
            {
                // Both enumerators advance on every pass before any check, so [1,2] against
                // [1,2,3] fails on the third pass when only one side moves.
                while (true)
                {
                    var has1 = e1.MoveNext();
                    var has2 = e2.MoveNext();
                    if (has1 != has2)
                        return false;
                    // Both ended together, so two empty sequences return true without calling the
                    // comparer.
                    if (!has1)
                        return true;
                    if (!comparer(e1.Current, e2.Current))
                        return false;
                }
            }
        }
    }
}
