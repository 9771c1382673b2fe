/*
 * Lists a timeline's change logs in a fixed order: the public log, then the private log, then
 * every undo log. It skips null logs and yields nothing for a null timeline.
 */
using System.Collections.Generic;
using Shared.Storage.Timelines.ChangeLogs;

namespace Shared.Storage.Timelines
{
	public static class TimelineExtensions
	{
		public static IEnumerable<ChangeLog> GetChangeLogs(this Timeline timeline)
		{
			if (timeline == null)
				yield break;

			if (timeline.PublicChangeLog != null) yield return timeline.PublicChangeLog;
			if (timeline.PrivateChangeLog != null) yield return timeline.PrivateChangeLog;

			foreach (var changeLog in timeline.UndoChangeLogs)
			{
				yield return changeLog;
			}
		}
	}
}
