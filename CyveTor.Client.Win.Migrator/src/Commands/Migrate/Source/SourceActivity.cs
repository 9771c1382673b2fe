/*
 * Holds one activity, built either from a source row with name and XML text or from UTC tick
 * values with timeline and import data.
 */
using System;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	/// <summary>
	/// One activity row read from the source database; TextData is the raw XML that
	/// SourceEntityTextDataHelper parses.
	/// </summary>
	public class SourceActivity
	{
		/// <summary>
		/// ImportBatchId and DataHash stay 0 here; only the tick-based constructor assigns them.
		/// </summary>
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

		public int ActivityId { get; set; }
		public string DisplayName { get; }
		public int? GroupId { get; }
		public int? GroupListId { get; }
		public DateTimeOffset StartTime { get; }
		public DateTimeOffset EndTime { get; }
		public string TextData { get; }
		/// <summary>
		/// No constructor sets DateFromUtc or DateToUtc; they stay default until assigned.
		/// </summary>
		public DateTime DateFromUtc { get; set; }
		public DateTime DateToUtc { get; set; }
		public int TimelineId { get; set; }
		public string TimelineKey { get; set; }
		public long ImportBatchId { get; }
		public long DataHash { get; }

		public SourceActivity()
		{
		}

		/// <summary>
		/// Start and end times are UTC ticks.
		/// </summary>
		public SourceActivity(long activityId, int groupId, long startTime, long endTime, int timelineId, string timelineKey, long importBatchId, long dataHash)
		{
			// checked throws OverflowException for ids beyond int range, such as 2147483648,
			// rather than wrapping to a negative id.
			ActivityId = checked((int)activityId);
			GroupId = groupId;
			// DisplayName, GroupListId and TextData stay null from this constructor.
			StartTime = new DateTimeOffset(startTime, TimeSpan.Zero);
			EndTime = new DateTimeOffset(endTime, TimeSpan.Zero);
			TimelineId = timelineId;
			TimelineKey = timelineKey;
			ImportBatchId = importBatchId;
			DataHash = dataHash;
		}
	}
}
