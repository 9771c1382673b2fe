using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Finkit.ManicTime.Shared;
using Finkit.ManicTime.Shared.Helpers;
using Newtonsoft.Json;
using Shared.Storage.Databases;
using Shared.Storage.Databases.Sql.Timelines;
using Shared.Storage.Databases.Sql.Timelines.Dto;
using Shared.Storage.DocumentDb;
using Shared.Storage.Sqlite;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Schema;

namespace Shared.Storage.Timelines
{
	/// <summary>
	/// Keeps timelines in the Timelines table and their change logs in the document database.
	/// Deleting a change log removes it from its timeline at once; its tables are emptied and
	/// dropped by a later garbage collection.
	/// </summary>
	public class SqliteTimelineService : ITimelineService
	{
		readonly SqliteSqlDatabaseProvider _provider;
		readonly SqlDocumentDatabase _documentDb;

		public SqliteTimelineService(SqliteSqlDatabaseProvider provider, SqlDocumentDatabase documentDb)
		{
			_provider = provider;
			_documentDb = documentDb;
		}

		public async Task<Timeline[]> GetTimelinesAsync(CancellationToken cancellationToken)
		{
			// Change logs are loaded first so each timeline can look up its logs by key;
			// ToDictionary throws if two documents share a ChangeLogKey.
			var changeLogs = (await _documentDb.GetAsync<ChangeLogDto>(null, DocumentQuery.All, cancellationToken).ConfigureAwait(false))
				.ToDictionary(c => c.ChangeLogKey, c => ((SqlChangeLog)c).ChangeLog);

			return _provider.Database.Query("SELECT Json FROM Timelines ORDER BY TimelineKey", null, r => JsonConvert.DeserializeObject<TimelineRecord>(r.GetString(0)))
				.Select(t => t.ToTimeline(changeLogs))
				.ToArray();
		}

		/// <summary>
		/// Creates the change logs the timeline does not have stored yet, with their tables, and
		/// updates the others.
		/// </summary>
		public async Task SaveTimelineAsync(Timeline timeline, CancellationToken cancellationToken)
		{
			var database = _provider.Database;
			using (var transaction = await database.BeginTransactionAsync(cancellationToken).ConfigureAwait(false))
			{
				foreach (var changeLog in timeline.GetChangeLogs())
				{
					// Read through the open transaction; SingleOrDefault throws if two stored
					// documents have the same key.
					var stored = (await _documentDb.GetAsync<ChangeLogDto>(transaction, DocumentQuery.All.Where(changeLog.ChangeLogKey), cancellationToken).ConfigureAwait(false)).SingleOrDefault();
					if (stored == null)
					{
						// The log's tables are created before its document. A new document gets id
						// 0, while an update reuses stored.Id.
						SqlTimelineDatabase.CreateTables(database, changeLog.ChangeLogKey);
						await _documentDb.CreateAsync(transaction, (ChangeLogDto)new SqlChangeLog(0, changeLog), cancellationToken).ConfigureAwait(false);
					}
					else if (!Equals(((SqlChangeLog)stored).ChangeLog, changeLog))
					{
						await _documentDb.UpdateAsync(transaction, (ChangeLogDto)new SqlChangeLog(stored.Id, changeLog), cancellationToken).ConfigureAwait(false);
					}
				}

				// The timeline row is written after all its logs exist and is replaced whole as
				// JSON.
				await transaction.ExecuteQueryAsync("INSERT OR REPLACE INTO Timelines (TimelineKey, Json) VALUES (@timelineKey, @json)", new[]
				{
					DbQueryParameter.Create("@timelineKey", timeline.TimelineKey),
					DbQueryParameter.Create("@json", JsonConvert.SerializeObject(TimelineRecord.Create(timeline)))
				}, cancellationToken).ConfigureAwait(false);
				// Without this Commit, disposing rolls back the timeline row and the log changes
				// together.
				transaction.Commit();
			}
		}

		public async Task DeleteUnusedChangeLogsAsync(Timeline timeline, CancellationToken cancellationToken)
		{
			// With no log marked unused there is nothing to do, and no transaction is opened.
			var unusedKeys = timeline.UndoChangeLogUnusedUtcTimes.Keys.ToArray();
			if (unusedKeys.Length == 0)
				return;

			using (var transaction = await _provider.Database.BeginTransactionAsync(cancellationToken).ConfigureAwait(false))
			{
				// The timeline is saved without the unused logs before their documents are
				// deleted, so it no longer refers to them. SaveTimelineAsync begins its own
				// transaction while this one is open.
				await SaveTimelineAsync(timeline.SetUndoChangeLogs(timeline.UndoChangeLogs.Where(c => !unusedKeys.Contains(c.ChangeLogKey))), cancellationToken).ConfigureAwait(false);
				foreach (var changeLogKey in unusedKeys)
				{
					// Both statements share the same deletion time. The round-trip format lets
					// CollectGarbageAsync parse it back with RoundtripKind.
					var parameters = new[]
					{
						DbQueryParameter.Create("@changeLogKey", changeLogKey),
						DbQueryParameter.Create("@deletedUtcTime", Clock.DateTimeUtcNow().ToString("o", CultureInfo.InvariantCulture))
					};
					await transaction.ExecuteQueryAsync("DELETE FROM ChangeLogs WHERE Key = @changeLogKey", parameters, cancellationToken).ConfigureAwait(false);
					// The key is recorded so garbage collection can empty and drop the log's
					// tables later; REPLACE keeps one row per key.
					await transaction.ExecuteQueryAsync("INSERT OR REPLACE INTO DeletedChangeLogs (ChangeLogKey, DeletedUtcTime) VALUES (@changeLogKey, @deletedUtcTime)", parameters, cancellationToken).ConfigureAwait(false);
				}
				transaction.Commit();
			}
		}

		/// <summary>
		/// Empties the tables of change logs deleted at least minAge ago, oldest first, and drops
		/// them once empty. Stops after maxRows rows or when maxDuration has passed.
		/// </summary>
		public Task CollectGarbageAsync(TimeSpan minAge, TimeSpan maxDuration, int maxRows, CancellationToken cancellationToken)
		{
			var database = _provider.Database;
			var stopwatch = Stopwatch.StartNew();
			// Example: with a minAge of one day at 12:00, only logs deleted at or before 12:00 the
			// day before are collected.
			var deletedBefore = Clock.DateTimeUtcNow() - minAge;
			// Deletion times are parsed from text, then filtered and ordered in memory, oldest
			// first.
			var changeLogKeys = database.Query("SELECT ChangeLogKey, DeletedUtcTime FROM DeletedChangeLogs", null, r => Tuple.Create(r.GetString(0), DateTime.Parse(r.GetString(1), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)))
				.Where(c => c.Item2 <= deletedBefore)
				.OrderBy(c => c.Item2)
				.Select(c => c.Item1);

			foreach (var changeLogKey in changeLogKeys)
			{
				// maxRows is one budget for all logs, and both deletes subtract from it. Example:
				// with 1000, a log with 600 change rows and 300 content rows leaves 100 for the
				// next log.
				if (maxRows <= 0 || stopwatch.Elapsed >= maxDuration)
					break;
				cancellationToken.ThrowIfCancellationRequested();

				database.Run(() =>
				{
					var changeTable = SqlTimelineDatabase.GetChangeTableName(changeLogKey);
					var contentTable = SqlTimelineDatabase.GetContentTableName(changeLogKey);
					// Runs before the deletes, so the statements below have both tables to work
					// on.
					SqlTimelineDatabase.CreateTables(database, changeLogKey);
					var limit = new[] { DbQueryParameter.Create("@maxRows", maxRows) };
					maxRows -= database.Execute("DELETE FROM " + changeTable + " WHERE rowid IN (SELECT rowid FROM " + changeTable + " LIMIT @maxRows)", limit);
					// Rebuilt with what the change table left. maxRows never drops below zero,
					// because each delete removes at most maxRows rows; at zero the LIMIT deletes
					// nothing.
					limit = new[] { DbQueryParameter.Create("@maxRows", maxRows) };
					maxRows -= database.Execute("DELETE FROM " + contentTable + " WHERE Id IN (SELECT Id FROM " + contentTable + " LIMIT @maxRows)", limit);
					// A log with rows left stays in DeletedChangeLogs and is resumed on a later
					// run.
					if (database.Query("SELECT EXISTS (SELECT 1 FROM " + changeTable + ") OR EXISTS (SELECT 1 FROM " + contentTable + ")", null, r => r.GetInt32(0)).Single() != 0)
						return false;

					var key = new[] { DbQueryParameter.Create("@changeLogKey", changeLogKey) };
					// Reached only when both tables are empty; then the entity keys and the
					// deleted marker go too.
					database.Execute("DROP TABLE " + changeTable, null);
					database.Execute("DROP TABLE " + contentTable, null);
					database.Execute("DELETE FROM ChangeLogEntityKeys WHERE ChangeLogKey = @changeLogKey", key);
					return database.Execute("DELETE FROM DeletedChangeLogs WHERE ChangeLogKey = @changeLogKey", key) > 0;
				});
			}

			return Task.CompletedTask;
		}

		/// <summary>
		/// A timeline as stored, its change logs by key.
		/// </summary>
		class TimelineRecord
		{
			public string TimelineKey;
			public string PublishKey;
			public string SingleInstanceKey;
			public string EnvironmentId;
			public int OwnerId;
			public string Name;
			public string SchemaTypeName;
			public string SchemaTableName;
			public string PublicChangeLogKey;
			public string PrivateChangeLogKey;
			public string[] UndoChangeLogKeys;
			public Dictionary<string, DateTime> UndoChangeLogUnusedUtcTimes;
			public DeviceUpdateState DeviceUpdateState;
			/// <summary>
			/// The raw RandomSequence value, or null when the timeline has none.
			/// </summary>
			public long? Timestamp;
			public TimelineUpdateProtocol? UpdateProtocol;
			public TimelineLastUpdate LastUpdate;
			/// <summary>
			/// Stored as a flat array; CreatePropertyDict rebuilds the dictionary on load.
			/// </summary>
			public PropertyRecord[] Properties;

			public static TimelineRecord Create(Timeline timeline)
			{
				return new TimelineRecord
				{
					TimelineKey = timeline.TimelineKey,
					PublishKey = timeline.PublishKey,
					SingleInstanceKey = timeline.SingleInstanceKey,
					EnvironmentId = timeline.EnvironmentId,
					OwnerId = timeline.OwnerId,
					Name = timeline.Name,
					SchemaTypeName = timeline.Schema.Type.Name,
					SchemaTableName = timeline.Schema.TableName,
					PublicChangeLogKey = timeline.PublicChangeLogKey,
					PrivateChangeLogKey = timeline.PrivateChangeLogKey,
					UndoChangeLogKeys = timeline.UndoChangeLogs.Select(c => c.ChangeLogKey).ToArray(),
					UndoChangeLogUnusedUtcTimes = timeline.UndoChangeLogUnusedUtcTimes.ToDictionary(kv => kv.Key, kv => kv.Value),
					DeviceUpdateState = timeline.DeviceUpdateState,
					Timestamp = timeline.Timestamp?.Value,
					UpdateProtocol = timeline.UpdateProtocol,
					LastUpdate = timeline.LastUpdate,
					Properties = timeline.Properties.Values.Select(p => new PropertyRecord { Name = p.Name, Value = p.Value, IsPublic = p.IsPublic }).ToArray()
				};
			}

			/// <summary>
			/// Every stored key must be in changeLogs, or the indexer throws KeyNotFoundException;
			/// a null private key gives no private log.
			/// </summary>
			public Timeline ToTimeline(Dictionary<string, ChangeLog> changeLogs)
			{
				return Timeline.CreateFromValues(TimelineKey, PublishKey, SingleInstanceKey, EnvironmentId, OwnerId, Name,
					new ChangeLogSchema(SchemaTypeName, SchemaTableName),
					changeLogs[PublicChangeLogKey],
					PrivateChangeLogKey == null ? null : changeLogs[PrivateChangeLogKey],
					UndoChangeLogKeys.Select(k => changeLogs[k]).ToArray(),
					UndoChangeLogUnusedUtcTimes.ToReadOnlyDictionary(),
					DeviceUpdateState,
					UpdateProtocol,
					LastUpdate,
					Timeline.CreatePropertyDict(Properties.Select(p => TimelineProperty.Create(p.Name, p.Value, p.IsPublic))),
					Timestamp == null ? null : new RandomSequence(Timestamp.Value));
			}
		}

		class PropertyRecord
		{
			public string Name;
			public string Value;
			public bool IsPublic;
		}
	}
}
