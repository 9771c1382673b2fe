/*
 * Holds one timeline's keys, owner, schema, change logs, undo state and properties as a value that
 * is never changed in place, because every setter is private. Each Set, Update, Mark, Clear and
 * Delete method either returns this when there is nothing to change, or copies the timeline with
 * Clone and replaces one member on the copy. CreateMaster and CreateReplica build new timelines
 * through CreateFromValues. A master has no private log, while a replica has no single-instance
 * key or update protocol. EntityId and the change-id getters choose between the private and public
 * log using the private log's CommitedRange and ContinuesFrom.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Finkit.ManicTime.Shared;
using Finkit.ManicTime.Shared.Helpers;
using Finkit.ManicTime.Shared.SystemInformation;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Schema;

namespace Shared.Storage.Timelines
{
	public class Timeline
	{
		public string TimelineKey { get; private set; }
		public string PublishKey { get; private set; }
		public string SingleInstanceKey { get; private set; }
		public string EnvironmentId { get; private set; }
		public int OwnerId { get; private set; }
		public string Name { get; private set; }
		public ChangeLogSchema Schema { get; private set; }
		public ChangeLog PublicChangeLog { get; private set; }
		public ChangeLog PrivateChangeLog { get; private set; }
		public ChangeLog[] UndoChangeLogs { get; private set; }
		public ReadOnlyDictionary<string, DateTime> UndoChangeLogUnusedUtcTimes { get; private set; }
		public DeviceUpdateState DeviceUpdateState { get; private set; }
		public RandomSequence Timestamp { get; private set; }
		public TimelineUpdateProtocol? UpdateProtocol { get; private set; }
		public TimelineLastUpdate LastUpdate { get; private set; }
		public ReadOnlyDictionary<string, TimelineProperty> Properties { get; private set; }

		public string PublicChangeLogKey => PublicChangeLog.ChangeLogKey;
		public string PrivateChangeLogKey => PrivateChangeLog?.ChangeLogKey;

		/// <summary>
		/// Uses the private log only when it has a committed range or continues from another log. A
		/// null private log, or one with neither, falls back to the public log. For example, a
		/// replica whose private log is still empty reports the public log's EntityId.
		/// </summary>
		public int EntityId
		{
			get
			{
				var entityLog = PrivateChangeLog?.CommitedRange == null && PrivateChangeLog?.ContinuesFrom == null
					? PublicChangeLog
					: PrivateChangeLog;

				return entityLog.EntityId;
			}
		}

		/// <summary>
		/// Shallow copy: the arrays and dictionaries are shared with the source, so the setters
		/// assign new instances instead of modifying them.
		/// </summary>
		Timeline Clone()
		{
			return CreateFromValues(TimelineKey, PublishKey, SingleInstanceKey, EnvironmentId, OwnerId, Name, Schema, PublicChangeLog, PrivateChangeLog, UndoChangeLogs, UndoChangeLogUnusedUtcTimes, DeviceUpdateState, UpdateProtocol, LastUpdate, Properties, Timestamp);
		}

		/// <summary>
		/// A null properties argument becomes the shared NoProperties instance, so Properties is
		/// never null on a timeline built here.
		/// </summary>
		public static Timeline CreateFromValues(string timelineKey, string publishKey, string singleInstanceKey, string environmentId, int ownerId, string name, ChangeLogSchema schema, ChangeLog publicChangeLog, ChangeLog privateChangeLog, ChangeLog[] undoChangeLogs, ReadOnlyDictionary<string, DateTime> undoChangeLogUnusedUtcTimes, DeviceUpdateState deviceUpdateState, TimelineUpdateProtocol? updateProtocol, TimelineLastUpdate lastUpdate, ReadOnlyDictionary<string, TimelineProperty> properties, RandomSequence timestamp)
		{
			return new Timeline
			{
				TimelineKey = timelineKey,
				PublishKey = publishKey,
				SingleInstanceKey = singleInstanceKey,
				EnvironmentId = environmentId,
				OwnerId = ownerId,
				Name = name,
				Schema = schema,
				PublicChangeLog = publicChangeLog,
				PrivateChangeLog = privateChangeLog,
				UndoChangeLogs = undoChangeLogs,
				UndoChangeLogUnusedUtcTimes = undoChangeLogUnusedUtcTimes,
				DeviceUpdateState = deviceUpdateState,
				UpdateProtocol = updateProtocol,
				LastUpdate = lastUpdate,
				Properties = properties ?? NoProperties,
				Timestamp = timestamp
			};
		}

		/// <summary>
		/// Shared empty property dictionary, returned in place of null so that callers can read
		/// Properties without a null check.
		/// </summary>
		static readonly ReadOnlyDictionary<string, TimelineProperty> NoProperties = new ReadOnlyDictionary<string, TimelineProperty>(Array.Empty<KeyValuePair<string, TimelineProperty>>());

		/// <summary>
		/// A master starts with no private log, no undo logs, no device state and no timestamp. Its
		/// last update is stamped with the given environment and the current UTC time.
		/// </summary>
		public static Timeline CreateMaster(string timelineKey, string publishKey, string singleInstanceKey, string environmentId, int ownerId, string name, ChangeLogSchema schema, ChangeLog publicChangeLog, TimelineUpdateProtocol? updateProtocol, SystemEnvironment environment, IEnumerable<TimelineProperty> properties)
		{
			return CreateFromValues(timelineKey, publishKey, singleInstanceKey, environmentId, ownerId, name, schema, publicChangeLog, null, Array.Empty<ChangeLog>(), ReadOnlyDictionary<string, DateTime>.Empty, null, updateProtocol, new TimelineLastUpdate(environment, DateTime.UtcNow), CreatePropertyDict(properties), null);
		}

		/// <summary>
		/// A replica keeps both change logs but gets no single-instance key and no update protocol.
		/// The undo state starts empty, as it does for a master.
		/// </summary>
		public static Timeline CreateReplica(string timelineKey, string publishKey, string environmentId, int ownerId, string name, ChangeLogSchema schema, ChangeLog publicChangeLog, ChangeLog privateChangeLog, SystemEnvironment environment, IEnumerable<TimelineProperty> properties)
		{
			return CreateFromValues(timelineKey, publishKey, null, environmentId, ownerId, name, schema, publicChangeLog, privateChangeLog, Array.Empty<ChangeLog>(), ReadOnlyDictionary<string, DateTime>.Empty, null, null, new TimelineLastUpdate(environment, DateTime.UtcNow), CreatePropertyDict(properties), null);
		}

		/// <summary>
		/// Keeps unused times only for keys that remain in the new set. For example, with times
		/// recorded for A and B and a new set of A and C, only A's time survives and C starts with
		/// none.
		/// </summary>
		public Timeline SetUndoChangeLogs(IEnumerable<ChangeLog> undoChangeLogs)
		{
			// Materialised once, so the time lookup and the stored array read the same sequence.
			var undoChangeLogsArray = undoChangeLogs.ToArray();

			var newUtcTimes =
					from cl in undoChangeLogsArray
					select new { cl.ChangeLogKey, UnusedTime = UndoChangeLogUnusedUtcTimes.ContainsKey(cl.ChangeLogKey) ? (DateTime?)UndoChangeLogUnusedUtcTimes[cl.ChangeLogKey] : null } into x
					where x.UnusedTime != null
					select new
					{
						x.ChangeLogKey,
						UnusedTime = x.UnusedTime.Value
					};

			var unusedChangeLogTimes = newUtcTimes.ToReadOnlyDictionary(x => x.ChangeLogKey, x => x.UnusedTime);

			var timeline = Clone();
			timeline.UndoChangeLogs = undoChangeLogsArray;
			timeline.UndoChangeLogUnusedUtcTimes = unusedChangeLogTimes;
			return timeline;
		}

		public Timeline SetPublicChangeLog(ChangeLog publicChangeLog)
		{
			var timeline = Clone();
			timeline.PublicChangeLog = publicChangeLog;
			return timeline;
		}

		public Timeline SetPrivateChangeLog(ChangeLog privateChangeLog)
		{
			var timeline = Clone();
			timeline.PrivateChangeLog = privateChangeLog;
			return timeline;
		}

		public Timeline SetTimestamp(RandomSequence timestamp)
		{
			var timeline = Clone();
			timeline.Timestamp = timestamp;
			return timeline;
		}

		public Timeline SetLastUpdate(TimelineLastUpdate lastUpdate)
		{
			var timeline = Clone();
			timeline.LastUpdate = lastUpdate;
			return timeline;
		}

		public Timeline SetNextTimestamp()
		{
			var timeline = Clone();
			// Advances the current sequence, or starts a new one when the timeline has no
			// timestamp yet.
			timeline.Timestamp = Timestamp?.Next() ?? RandomSequence.CreateNew();
			return timeline;
		}

		/// <summary>
		/// Finds the log by key, checking the public log first, then the private log, then the undo
		/// logs. When the new log equals the stored one it returns this and discards the clone. A
		/// key that matches none of them throws.
		/// </summary>
		public Timeline UpdateChangeLog(ChangeLog changeLog)
		{
			var timeline = Clone();

			if (changeLog.ChangeLogKey == PublicChangeLog.ChangeLogKey)
			{
				if (Equals(changeLog, PublicChangeLog))
					return this;

				timeline.PublicChangeLog = changeLog;
			}
			else if (PrivateChangeLog != null && changeLog.ChangeLogKey == PrivateChangeLog.ChangeLogKey)
			{
				if (Equals(changeLog, PrivateChangeLog))
					return this;

				timeline.PrivateChangeLog = changeLog;
			}
			else
			{
				var old = UndoChangeLogs.SingleOrDefault(cls => cls.ChangeLogKey == changeLog.ChangeLogKey);
				if (old == null)
					throw new InvalidOperationException("Change log state not found: " + changeLog.ChangeLogKey);

				if (Equals(changeLog, old))
					return this;

				// Removes the old entry by key and appends the new one, so the updated undo log
				// moves to the end of the array.
				timeline.UndoChangeLogs = timeline.UndoChangeLogs.Where(cls => cls.ChangeLogKey != changeLog.ChangeLogKey).Append(changeLog).ToArray();
			}

			return timeline;
		}

		/// <summary>
		/// Throws unless an undo log with this key exists. Any earlier time is replaced with
		/// Clock.DateTimeUtcNow, so marking the log again restarts its time.
		/// </summary>
		public Timeline MarkUndoChangeLogAsUnused(string changeLogKey)
		{
			if (UndoChangeLogs.All(cl => cl.ChangeLogKey != changeLogKey))
				throw new InvalidOperationException("Change log does not exist: " + changeLogKey);

			var timeline = Clone();
			timeline.UndoChangeLogUnusedUtcTimes = timeline.UndoChangeLogUnusedUtcTimes.Where(kv => kv.Key != changeLogKey).Append(new KeyValuePair<string, DateTime>(changeLogKey, Clock.DateTimeUtcNow())).ToReadOnlyDictionary();

			return timeline;
		}

		/// <summary>
		/// Returns this when no time is recorded for the key, so calling it again is harmless.
		/// </summary>
		public Timeline ClearUnduChangeLogUnusedTime(string changeLogKey)
		{
			if (!UndoChangeLogUnusedUtcTimes.ContainsKey(changeLogKey))
				return this;

			var timeline = Clone();
			timeline.UndoChangeLogUnusedUtcTimes = timeline.UndoChangeLogUnusedUtcTimes.Where(kv => kv.Key != changeLogKey).ToReadOnlyDictionary();

			return timeline;
		}

		public Timeline SetEnvironmentId(string environmentId)
		{
			if (environmentId == EnvironmentId)
				return this;

			var timeline = Clone();
			timeline.EnvironmentId = environmentId;

			return timeline;
		}

		public Timeline SetProperty(string name, string value, bool isPublic)
		{
			return SetProperty(TimelineProperty.Create(name, value, isPublic));
		}

		/// <summary>
		/// Removes the existing entry with the same name by reference, then appends the new one.
		/// When Properties came from CreatePropertyDict the name lookup ignores case, so setting
		/// "color" replaces "Color".
		/// </summary>
		public Timeline SetProperty(TimelineProperty property)
		{
			var existingProperty = Properties.GetValueOrDefault(property.Name);

			var timeline = Clone();

			timeline.Properties = CreatePropertyDict(timeline.Properties.Values.Where(p => !ReferenceEquals(p, existingProperty)).Append(property));

			return timeline;
		}

		public Timeline SetProperties(TimelineProperty[] properties)
		{
			// A null argument clears the properties to NoProperties. The same instance comes back
			// only when the argument is null and the timeline already has no properties.
			if (properties == null && !Properties.Any())
				return this;

			var timeline = Clone();

			timeline.Properties = CreatePropertyDict(properties);

			return timeline;
		}

		public Timeline DeleteProperty(string name)
		{
			// Returns this when no property has that name.
			var property = Properties.GetValueOrDefault(name);
			if (property == null)
				return this;

			var timeline = Clone();

			timeline.Properties = CreatePropertyDict(timeline.Properties.Values.Where(p => !ReferenceEquals(p, property)));

			return timeline;
		}

		/// <summary>
		/// The private log supplies the first id only when it has a committed range and does not
		/// continue from another log. Otherwise the first id comes from the public log, and it can
		/// be null when that log has no committed range.
		/// </summary>
		public RandomSequence GetFirstChangeId()
		{
			if (PrivateChangeLog?.ContinuesFrom != null || PrivateChangeLog?.CommitedRange == null)
			{
				return PublicChangeLog.CommitedRange?.From;
			}
			else
			{
				return PrivateChangeLog.CommitedRange.From;
			}
		}

		public RandomSequence GetLastChangeId()
		{
			// Prefers the end of the private log's committed range and falls back to the public
			// log's. It is null when neither log has a range.
			return PrivateChangeLog?.CommitedRange?.To ?? PublicChangeLog.CommitedRange?.To;
		}

		public Timeline SetDeviceUpdateState(DeviceUpdateState deviceUpdateState)
		{
			var timeline = Clone();
			timeline.DeviceUpdateState = deviceUpdateState;

			return timeline;
		}

		public string GetDeviceDisplayName(Diagnostics.TimelineEnvironment timelineEnvironment)
		{
			// Prefers the display name of the given environment and falls back to the device name
			// recorded with the last update.
			return timelineEnvironment?.GetDisplayName() ?? LastUpdate.Environment?.DeviceName;
		}

		public string GetDeviceOperatingSystemName(Diagnostics.TimelineEnvironment timelineEnvironment)
		{
			return timelineEnvironment?.Environment?.OperatingSystemName ?? LastUpdate.Environment?.OperatingSystemName;
		}

		public string GetDisplayName()
		{
			// Falls back from the timeline's own name to the schema's registered display name,
			// then to the raw schema type name.
			return Name ?? ChangeLogSchemas.GetDisplayName(Schema.Type.Name) ?? Schema.Type.Name;
		}

		public static ReadOnlyDictionary<string, TimelineProperty> CreatePropertyDict(IEnumerable<TimelineProperty> properties)
		{
			// Keys compare ordinally and ignore case, so two properties whose names differ only in
			// case collide.
			return properties == null ? NoProperties : new ReadOnlyDictionary<string, TimelineProperty>(properties.Select(p => new KeyValuePair<string, TimelineProperty>(p.Name, p)), StringComparer.OrdinalIgnoreCase);
		}
	}
}
