using System;
using Finkit.ManicTime.Shared.SystemInformation;

namespace Shared.Storage.Timelines
{
	/// <summary>
	/// Serialized as a number in the stored timeline JSON, so the order of the members must stay as
	/// it is.
	/// </summary>
	public enum TimelineUpdateProtocol
	{
		Full,
		Incremental
	}

	public class TimelineProperty
	{
		TimelineProperty(string name, string value, bool isPublic)
		{
			Name = name;
			Value = value;
			IsPublic = isPublic;
		}

		public string Name { get; }
		public string Value { get; }
		public bool IsPublic { get; }

		public static TimelineProperty Create(string name, string value, bool isPublic)
		{
			return new TimelineProperty(name, value, isPublic);
		}
	}

	/// <summary>
	/// The environment that last updated a timeline, and when.
	/// </summary>
	public class TimelineLastUpdate
	{
		public TimelineLastUpdate(SystemEnvironment environment, DateTime utcTime)
		{
			Environment = environment;
			UtcTime = utcTime;
		}

		public SystemEnvironment Environment { get; }
		public DateTime UtcTime { get; }
	}

	/// <summary>
	/// Has no members, so it serializes as an empty JSON object.
	/// </summary>
	public class DeviceUpdateState
	{
	}
}

namespace Shared.Storage.Timelines.Diagnostics
{
	/// <summary>
	/// A named environment that timelines are updated from.
	/// </summary>
	public class TimelineEnvironment
	{
		public TimelineEnvironment(string name, SystemEnvironment environment)
		{
			Name = name;
			Environment = environment;
		}

		public string Name { get; }
		public SystemEnvironment Environment { get; }

		public string GetDisplayName()
		{
			// Name wins; without it the environment's device name is used, or null when both are
			// missing.
			return Name ?? Environment?.DeviceName;
		}
	}
}
