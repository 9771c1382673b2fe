using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Finkit.ManicTime.Shared.AsyncHelpers
{
	/// <summary>
	/// One awaitable lock per key; a key's entry is dropped when nobody holds or waits for it.
	/// </summary>
	public class AsyncLockWithKey
	{
		class Entry
		{
			public readonly SemaphoreSlim Semaphore = new SemaphoreSlim(1, 1);
			/// <summary>
			/// Counts both the holders and the waiters. It is changed only under the lock on
			/// _entries, and the entry is removed when it reaches zero.
			/// </summary>
			public int Users;
		}

		readonly Dictionary<string, Entry> _entries;

		public AsyncLockWithKey(bool ignoreCase)
		{
			_entries = new Dictionary<string, Entry>(ignoreCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal);
		}

		public async Task<IDisposable> LockAsync(string key, CancellationToken cancellationToken)
		{
			Entry entry;
			lock (_entries)
			{
				if (!_entries.TryGetValue(key, out entry))
					_entries.Add(key, entry = new Entry());
				// Counted before waiting, so a release in between cannot remove the entry that is
				// being waited on.
				entry.Users++;
			}

			try
			{
				await entry.Semaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
			}
			catch
			{
				// A cancelled or failed wait must still give up its count, or the entry would
				// never be removed.
				Leave(key, entry);
				throw;
			}

			// Disposable runs its action only once, so disposing twice does not release twice.
			return new Disposable(() =>
			{
				entry.Semaphore.Release();
				Leave(key, entry);
			});
		}

		void Leave(string key, Entry entry)
		{
			lock (_entries)
			{
				if (--entry.Users == 0)
					_entries.Remove(key);
			}
		}
	}
}
