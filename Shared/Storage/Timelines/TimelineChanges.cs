/*
 * Pairs a timeline with an array of changes, both read-only once constructed.
 */
using Shared.Storage.Timelines.ChangeLogs;

namespace Shared.Storage.Timelines
{
    public class TimelineChanges
	{
		public Timeline Timeline { get; }
		public Change[] Changes { get; }

		public TimelineChanges(Timeline timeline, Change[] changes)
		{
			Timeline = timeline;
			Changes = changes;
		}
	}
}
