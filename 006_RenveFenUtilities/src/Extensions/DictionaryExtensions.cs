/*
 * Dictionary helpers that run an action only for keys that are present, and store a value then
 * return it.
 */
using System;
using System.Collections.Generic;

namespace RenveFen.Utilities.Extensions
{
	public static class DictionaryExtensions
	{
		public static void DoIfContainsKey<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, Action<TValue> action)
		{
			if (dictionary.TryGetValue(key, out TValue value))
			{
				action(value);
			}
		}

		public static TValue Replace<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue newValue)
		{
			// Adds the key if absent, otherwise overwrites it.
			dictionary[key] = newValue;
			return dictionary[key];
		}
	}
}
