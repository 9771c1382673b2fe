using System.Collections;
using System.Collections.Generic;

namespace Finkit.ManicTime.Shared
{
	/// <summary>
	/// Immutable dictionary. A key given twice keeps the last value.
	/// </summary>
	public class ReadOnlyDictionary<TKey, TValue> : IReadOnlyDictionary<TKey, TValue>
	{
		/// <summary>
		/// One shared empty instance per type pair.
		/// </summary>
		public static readonly ReadOnlyDictionary<TKey, TValue> Empty = new ReadOnlyDictionary<TKey, TValue>(new KeyValuePair<TKey, TValue>[0]);

		readonly Dictionary<TKey, TValue> _items;

		public ReadOnlyDictionary(IEnumerable<KeyValuePair<TKey, TValue>> items)
			: this(items, null)
		{
		}

		/// <summary>
		/// A null comparer uses the default equality comparer for TKey.
		/// </summary>
		public ReadOnlyDictionary(IEnumerable<KeyValuePair<TKey, TValue>> items, IEqualityComparer<TKey> comparer)
		{
			// The items are copied, so later changes to the source do not show here.
			_items = new Dictionary<TKey, TValue>(comparer);
			foreach (var item in items)
				_items[item.Key] = item.Value;
		}

		/// <summary>
		/// A missing key throws KeyNotFoundException.
		/// </summary>
		public TValue this[TKey key] => _items[key];
		public int Count => _items.Count;
		public IEnumerable<TKey> Keys => _items.Keys;
		public IEnumerable<TValue> Values => _items.Values;

		public bool ContainsKey(TKey key)
		{
			return _items.ContainsKey(key);
		}

		public bool TryGetValue(TKey key, out TValue value)
		{
			return _items.TryGetValue(key, out value);
		}

		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
		{
			return _items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
