using System;
using System.Threading;
using System.Threading.Tasks;

namespace Shared.Storage.Timelines
{
	public interface ITimelineService
	{
		Task<Timeline[]> GetTimelinesAsync(CancellationToken cancellationToken);

		/// <summary>
		/// Stores the timeline with its change logs.
		/// </summary>
		Task SaveTimelineAsync(Timeline timeline, CancellationToken cancellationToken);

		/// <summary>
		/// Deletes the undo change logs the timeline marks as unused, then saves the timeline.
		/// </summary>
		Task DeleteUnusedChangeLogsAsync(Timeline timeline, CancellationToken cancellationToken);

		/// <summary>
		/// Deletes data older than the given age, working at most the given time and rows per pass.
		/// </summary>
		Task CollectGarbageAsync(TimeSpan minAge, TimeSpan maxDuration, int maxRows, CancellationToken cancellationToken);
	}
}
