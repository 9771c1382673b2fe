using System;
using System.Collections.Generic;

namespace Finkit.ManicTime.Shared.Helpers
{
	public static class EnumerableHelper
	{
		public static void Each<T>(this IEnumerable<T> items, Action<T> action)
		{
			foreach (var item in items)
				action(item);
		}

		/// <summary>
		/// Splits the items into arrays of the given size; the last one may be shorter.
		/// </summary>
		public static IEnumerable<T[]> Batch<T>(IEnumerable<T> items, int size)
		{
			var batch = new List<T>(size);
			foreach (var item in items)
			{
				batch.Add(item);
				if (batch.Count == size)
				{
					yield return batch.ToArray();
					batch.Clear();
				}
			}

			if (batch.Count > 0)
				yield return batch.ToArray();
		}
	}
}
