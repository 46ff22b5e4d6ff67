/*
 * Swaps a list item with its neighbour, and splits a sequence of ints into runs of consecutive
 * ascending values.
 */
using System.Collections.Generic;
using System.Linq;

namespace RenveFen.Utilities.Extensions;

public static class ListExtensions
{
	public static void MoveItem<T>(this IList<T> list, int indexToMove, bool moveUp)
	{
		if (moveUp)
		{
			// At either end of the list the move does nothing.
			if (indexToMove != 0)
			{
				var temp = list[indexToMove - 1];
				list[indexToMove - 1] = list[indexToMove];
				list[indexToMove] = temp;
			}
		}
		else
		{
			if (indexToMove != list.Count - 1)
			{
				var temp = list[indexToMove + 1];
				list[indexToMove + 1] = list[indexToMove];
				list[indexToMove] = temp;
			}
		}
	}
	public static IEnumerable<IEnumerable<int>> GroupConsecutive(this IEnumerable<int> source)
	{
		using (var enumerator = source.GetEnumerator())
		{
			var hasMore = enumerator.MoveNext();
			while (hasMore)
			{
				var start = enumerator.Current;
				var end = start;

				while ((hasMore = enumerator.MoveNext()) && enumerator.Current > end && enumerator.Current - end == 1)
				{
					end = enumerator.Current;
				}

				yield return Enumerable.Range(start, end - start + 1);
			}
		}
	}
}
