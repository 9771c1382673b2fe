namespace Shared.Storage.Timelines.ChangeLogs
{
	/// <summary>
	/// Range of change ids a change log has committed.
	/// </summary>
	public sealed class CommitedRange
	{
		public CommitedRange(RandomSequence from, RandomSequence to)
		{
			From = from;
			To = to;
		}

		public RandomSequence From { get; }
		public RandomSequence To { get; }

		public override bool Equals(object obj)
		{
			var other = obj as CommitedRange;
			return other != null && Equals(From, other.From) && Equals(To, other.To);
		}

		public override int GetHashCode()
		{
			return (From?.GetHashCode() ?? 0) * 31 + (To?.GetHashCode() ?? 0);
		}
	}

	/// <summary>
	/// State of one change log of a timeline: the last entity id it handed out, the changes it has
	/// committed and, for a log that continues another, the change id it continues from. Equal
	/// values are equal logs.
	/// </summary>
	public sealed class ChangeLog
	{
		public ChangeLog(string changeLogKey, int entityId, CommitedRange commitedRange, RandomSequence continuesFrom)
		{
			ChangeLogKey = changeLogKey;
			EntityId = entityId;
			CommitedRange = commitedRange;
			ContinuesFrom = continuesFrom;
		}

		public string ChangeLogKey { get; }
		public int EntityId { get; }
		public CommitedRange CommitedRange { get; }
		public RandomSequence ContinuesFrom { get; }

		public override bool Equals(object obj)
		{
			var other = obj as ChangeLog;
			return other != null && ChangeLogKey == other.ChangeLogKey && EntityId == other.EntityId && Equals(CommitedRange, other.CommitedRange) && Equals(ContinuesFrom, other.ContinuesFrom);
		}

		public override int GetHashCode()
		{
			return (ChangeLogKey?.GetHashCode() ?? 0) * 31 + EntityId;
		}
	}

	/// <summary>
	/// One change of a change log: its id, the entity it changes and the entity's new content.
	/// </summary>
	public class Change
	{
		public Change(RandomSequence id, int entityId, byte[] content)
		{
			Id = id;
			EntityId = entityId;
			Content = content;
		}

		public RandomSequence Id { get; }
		public int EntityId { get; }
		public byte[] Content { get; }
	}
}
