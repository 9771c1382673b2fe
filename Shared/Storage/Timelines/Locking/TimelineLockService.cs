using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Finkit.ManicTime.Shared.AsyncHelpers;

namespace Shared.Storage.Timelines.Locking
{
	public sealed class TimelineLock : IDisposable
	{
		readonly IDisposable _releaser;

		public TimelineLock(Timeline timeline, IDisposable releaser)
		{
			Timeline = timeline;
			_releaser = releaser;
		}

		public Timeline Timeline { get; }

		public void Dispose()
		{
			_releaser.Dispose();
		}
	}

	/// <summary>
	/// One lock per timeline key, so updates of a timeline run one at a time.
	/// </summary>
	public class TimelineLockService
	{
		readonly ITimelineService _timelineService;
		readonly AsyncLockWithKey _locks = new AsyncLockWithKey(false);

		public TimelineLockService(ITimelineService timelineService)
		{
			_timelineService = timelineService;
		}

		/// <summary>
		/// Throws TimeoutException when the lock is not free within the timeout, and
		/// InvalidOperationException when no timeline has the key.
		/// </summary>
		public async Task<TimelineLock> LockAndGetTimelineForUpdateAsync(string timelineKey, TimeSpan timeout, CancellationToken cancellationToken)
		{
			IDisposable releaser;
			using (var timeoutSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
			{
				timeoutSource.CancelAfter(timeout);
				try
				{
					releaser = await _locks.LockAsync(timelineKey, timeoutSource.Token).ConfigureAwait(false);
				}
				catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
				{
					throw new TimeoutException("Timeline is locked: " + timelineKey);
				}
			}

			try
			{
				var timelines = await _timelineService.GetTimelinesAsync(cancellationToken).ConfigureAwait(false);
				var timeline = timelines.SingleOrDefault(t => t.TimelineKey == timelineKey);
				if (timeline == null)
					throw new InvalidOperationException("Timeline not found: " + timelineKey);

				return new TimelineLock(timeline, releaser);
			}
			catch
			{
				releaser.Dispose();
				throw;
			}
		}
	}
}
