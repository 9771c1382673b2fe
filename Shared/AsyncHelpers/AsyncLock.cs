using System;
using System.Threading;
using System.Threading.Tasks;

namespace Finkit.ManicTime.Shared.AsyncHelpers
{
	/// <summary>
	/// Non-reentrant lock that can be awaited; disposing the result releases it.
	/// </summary>
	public class AsyncLock
	{
		readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

		public Task<IDisposable> LockAsync()
		{
			return LockAsync(CancellationToken.None);
		}

		public async Task<IDisposable> LockAsync(CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
			return new Disposable(() => _semaphore.Release());
		}
	}
}
