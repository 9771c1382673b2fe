using System;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	/// <summary>
	/// One activity row read from the source database; TextData is the raw XML that
	/// SourceEntityTextDataHelper parses.
	/// </summary>
	public class SourceActivity
	{
		public SourceActivity(int activityId, string displayName, int? groupId, int? groupListId, DateTimeOffset startTime, DateTimeOffset endTime, string textData)
		{
			ActivityId = activityId;
			DisplayName = displayName;
			GroupId = groupId;
			GroupListId = groupListId;
			StartTime = startTime;
			EndTime = endTime;
			TextData = textData;
		}

		public int ActivityId { get; }
		public string DisplayName { get; }
		public int? GroupId { get; }
		public int? GroupListId { get; }
		public DateTimeOffset StartTime { get; }
		public DateTimeOffset EndTime { get; }
		public string TextData { get; }
	}
}
