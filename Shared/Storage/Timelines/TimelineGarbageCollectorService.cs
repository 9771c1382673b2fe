/*
 * Periodically cleans up timeline storage as a startup service. It uses a one-shot timer that is
 * restarted after each run, so runs never overlap. Each run locks every timeline that has undo
 * logs and deletes its unused change logs, logging a failure on one timeline and moving on to the
 * next. It then runs the storage-wide garbage collection. StopAsync takes the same AsyncLock, so a
 * run already in progress finishes first and later ticks return without doing anything.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Finkit.ManicTime.Shared;
using Finkit.ManicTime.Shared.AppSettings;
using Finkit.ManicTime.Shared.AsyncHelpers;
using Finkit.ManicTime.Shared.Logging;
using Finkit.ManicTime.Shared.Profiling;
using Finkit.ManicTime.Shared.StartupServices;
using Shared.Storage.Timelines.Locking;
using Timer = System.Timers.Timer;

namespace Shared.Storage.Timelines
{
    public class TimelineGarbageCollectorService : IStartupService
	{
		readonly ITimelineService _timelineService;
		readonly TimelineLockService _timelineLockService;

		readonly Timer _timer;
		/// <summary>
		/// Set under _lock by StopAsync. It stops any queued run and prevents the timer from being
		/// restarted.
		/// </summary>
		bool _isStopped;

		readonly AsyncLock _lock = new AsyncLock();

		public TimelineGarbageCollectorService(GlobalAppSettings appSettings, ITimelineService timelineService, TimelineLockService timelineLockService)
		{
			_timelineService = timelineService;
			_timelineLockService = timelineLockService;

			// The interval is in seconds and defaults to 60. Zero or a negative value leaves
			// _timer null, which disables collection.
			var timerIntervalSeconds = appSettings.GetSnapshot().Get<int?>("timeline.database.garbageCollectorInterval") ?? 60;

			if (timerIntervalSeconds > 0)
			{
				// Converted to milliseconds as a long, for example 60 becomes 60000. AutoReset is
				// false, so the timer fires once until it is started again.
				_timer = new Timer(timerIntervalSeconds * 1000L)
				{
					AutoReset = false
				};
				// Fire-and-forget, since CollectGarbageAsync catches and logs its own errors.
				_timer.Elapsed += (sender, args) => OnTimerElapsed().Forget();
			}
		}

		public Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken)
		{
			if (_timer != null)
				_timer.Start();

			return Task.FromResult(StartupServiceStartResult.Started);
		}

		public async Task StopAsync(CancellationToken cancellationToken)
		{
			using (await _lock.LockAsync(cancellationToken).ConfigureAwait(false))
			{
				_isStopped = true;
				_timer?.Dispose();
			}
		}

		async Task CollectGarbageAsync()
		{
			using (await _lock.LockAsync().ConfigureAwait(false))
			{
				// A tick that was queued before stopping returns here without restarting the
				// timer.
				if (_isStopped)
					return;

				try
				{
					var timelines = await _timelineService.GetTimelinesAsync(CancellationToken.None).ConfigureAwait(false);

					foreach (var timeline in timelines.Where(t => t.UndoChangeLogs.Any()))
					{
						try
						{
							// Waits up to three seconds for each timeline's lock. A timeout or
							// other error is logged and the loop continues with the next timeline.
							using (var timelineLock = await _timelineLockService.LockAndGetTimelineForUpdateAsync(timeline.TimelineKey, TimeSpan.FromSeconds(3), CancellationToken.None)
																							.ConfigureAwait(false))
							{
								await _timelineService.DeleteUnusedChangeLogsAsync(timelineLock.Timeline, CancellationToken.None);
							}
						}
						catch (Exception ex)
						{
							ApplicationLog.WriteError(ex);
						}
					}

					// Runs after the per-timeline pass, even when some timelines failed.
					await _timelineService.CollectGarbageAsync(TimeSpan.FromHours(1), TimeSpan.FromMinutes(1), 10000, CancellationToken.None).ConfigureAwait(false);
				}
				catch (Exception ex)
				{
					ApplicationLog.WriteError(ex);
				}
				finally
				{
					// Restarted in finally so that a failed run does not end the schedule. A
					// stopped service returns earlier and never reaches this.
					_timer.Start();
				}
			}
		}

		async Task OnTimerElapsed()
		{
			using (Profiler.NewTask("TimelineGarbageCollectorService.CollectTimer"))
			{
				await CollectGarbageAsync().ConfigureAwait(false);
			}
		}
	}
}
