using System;
using System.Collections.Generic;
using System.Linq;

namespace Finkit.ManicTime.Shared.Helpers
{
	public static class DictionaryHelper
	{
		/// <summary>
		/// A missing key gives default(TValue), which is null for reference types.
		/// </summary>
		public static TValue GetValueOrDefault<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dictionary, TKey key)
		{
			TValue value;
			return dictionary.TryGetValue(key, out value) ? value : default(TValue);
		}

		/// <summary>
		/// Add throws on a duplicate key, and the items added before it stay in place.
		/// </summary>
		public static void AddRange<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IEnumerable<KeyValuePair<TKey, TValue>> items)
		{
			foreach (var item in items)
				dictionary.Add(item.Key, item.Value);
		}

		/// <summary>
		/// If a key appears twice, the last value wins.
		/// </summary>
		public static ReadOnlyDictionary<TKey, TValue> ToReadOnlyDictionary<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> items)
		{
			return new ReadOnlyDictionary<TKey, TValue>(items);
		}

		public static ReadOnlyDictionary<TKey, TValue> ToReadOnlyDictionary<T, TKey, TValue>(this IEnumerable<T> items, Func<T, TKey> keySelector, Func<T, TValue> valueSelector)
		{
			// Selectors run once per item while the copy is built.
			return new ReadOnlyDictionary<TKey, TValue>(items.Select(x => new KeyValuePair<TKey, TValue>(keySelector(x), valueSelector(x))));
		}
	}
}
