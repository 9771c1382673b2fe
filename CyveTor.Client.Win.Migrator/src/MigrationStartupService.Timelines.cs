using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CyveTor.Client.Win.Migrator.Commands.Migrate;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Infrastructure;
using Finkit.ManicTime.Shared.StartupServices;
using Newtonsoft.Json;
using Shared.Storage;
using Shared.Storage.Databases;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Indexes.EntityKey;
using Shared.Storage.Timelines.ChangeLogs.Schema;

internal partial class MigrationStartupService : IStartupService
{
    /// <summary>
    /// Each old timeline becomes a new timeline with one public change log, saved before its
    /// changes are written, and a view timeline; timelines without activities stay empty.
    /// </summary>
    private async Task LoadTimelinesAsync(MigrationInfo migrationInfo, CancellationToken cancellationToken)
    {
        using (DisposableFactory.Create("MigrateCommandHandler.MigrateTimelines", null))
        {
            var environment = deviceInfoReader.GetEnvironment();
            // One environment serves every timeline of this run. It is committed in its own
            // transaction before any timeline is saved.
            var environmentId = Guid.NewGuid().ToString("N");
            using (var transaction = await sqlDatabase.BeginTransactionAsync(cancellationToken).ConfigureAwait(false))
            {
                await targetCoreDatabase.CreateEnvironmentDocumentAsync(transaction, environmentId, cancellationToken).ConfigureAwait(false);
                transaction.Commit();
            }

            // All timelines are read before any of them is written.
            foreach (var sourceTimeline in OrderTimelines(sourceDatabaseReader.GetTimelines(cancellationToken).ToArray()))
            {
                // The new key is written back to the source object, so CreateViewTimelineAsync
                // sees the same key.
                if (string.IsNullOrEmpty(sourceTimeline.TimelineKey))
                    sourceTimeline.TimelineKey = Guid.NewGuid().ToString("N");
                var timelineKey = sourceTimeline.TimelineKey;
                // Each timeline gets a fresh change log key with entity id 0 and no committed
                // range.
                var timeline = Timeline.CreateMaster(timelineKey, null, null, environmentId, 0, sourceTimeline.Name, GetSchema(sourceTimeline.SchemaName),
                    new ChangeLog(Guid.NewGuid().ToString("N"), 0, null, null), TimelineUpdateProtocol.Full, environment, new TimelineProperty[0]);
                // This call takes no transaction, so it is not undone if the transaction below is
                // not committed.
                await timelineService.SaveTimelineAsync(timeline, cancellationToken).ConfigureAwait(false);

                using (var transaction = await sqlDatabase.BeginTransactionAsync(cancellationToken).ConfigureAwait(false))
                {
                    var viewTimeline = await targetCoreDatabase.CreateViewTimelineAsync(transaction, sourceTimeline, timelineKey, migrationInfo, cancellationToken).ConfigureAwait(false);
                    // A null view timeline leaves the old id unmapped, and later lookups of its
                    // key give null.
                    if (viewTimeline != null)
                    {
                        migrationInfo.SourceTimelineIdToTargetTimelineMap[sourceTimeline.TimelineId] = viewTimeline;
                    }

                    var activityCount = sourceDatabaseReader.CountActivities(sourceTimeline.TimelineId, cancellationToken);
                    var migrated = await MigrateTimelineAsync(timeline, transaction, cancellationToken, activityCount, StateCodes.Get(17), sourceTimeline, sourceDatabaseReader.GetActivityGroupIds(sourceTimeline.TimelineId, cancellationToken)).ConfigureAwait(false);
                    if (migrated != null)
                    {
                        // The entity keys are indexed in the same transaction as the changes.
                        await changeLogEntityKeyIndex.AddAsync(transaction, migrated.Item1.ChangeLogKey, migrated.Item2, cancellationToken).ConfigureAwait(false);
                    }
                    transaction.Commit();
                }
            }
        }
    }

    private static ChangeLogSchema GetSchema(string schemaName)
    {
        // This never returns null. A name that matches no built-in type or table name becomes a
        // schema named after itself on both sides.
        return new[] { ChangeLogSchemas.Document, ChangeLogSchemas.ComputerUsage }.FirstOrDefault(s => s.Type.Name == schemaName || s.TableName == schemaName)
            ?? new ChangeLogSchema(schemaName, schemaName);
    }

    private Change[] CreateInitialChanges(string schemaName, string timelineKey, Dictionary<int, int> folderIdMap, Dictionary<int, int> groupIdMap,
        Dictionary<int, string> nameMap, Dictionary<string, int> keyIdMap, CancellationToken cancellationToken)
    {
        var schema = GetSchema(schemaName);
        return ReadChangeLogs(schema.TableName, schema, folderIdMap, groupIdMap, nameMap, keyIdMap, cancellationToken);
    }

    private Change[] CreateSecondaryChanges(string schemaName, int sourceTimelineId, Dictionary<int, int> folderIdMap, RandomSequence lastSequence,
        int maxChangeId, CancellationToken cancellationToken)
    {
        return ReadFolderChanges(GetSchema(schemaName).TableName, sourceTimelineId, folderIdMap, lastSequence, maxChangeId, cancellationToken);
    }

    /// <summary>
    /// One change per activity, each a new entity that refers to its group's entity when the
    /// group was migrated with the timeline; activityGroupIds gives each activity's old group.
    /// </summary>
    private Change[] CreateActivityChanges(string schemaName, string timelineKey, SourceActivity[] activities, Dictionary<int, int> folderIdMap,
        Dictionary<int, int> groupIdMap, Dictionary<int, int> roundIdMap, Dictionary<int, string> nameMap, Dictionary<string, int> keyIdMap,
        Dictionary<string, int> reverseKeyIdMap, Dictionary<int, int> activityGroupIds, RandomSequence lastSequence, int maxChangeId, CancellationToken cancellationToken)
    {
        var changes = new List<Change>();
        var tableName = GetSchema(schemaName).TableName;
        foreach (var activity in activities)
        {
            cancellationToken.ThrowIfCancellationRequested();
            int sourceGroupId, groupEntityId;
            // The group is null when the activity has no old group or that group was not migrated.
            var groupId = activityGroupIds.TryGetValue(activity.ActivityId, out sourceGroupId) && groupIdMap.TryGetValue(sourceGroupId, out groupEntityId) ? groupEntityId : (int?)null;
            // The sequence and the entity id move forward together. With maxChangeId 40, three
            // activities get entity ids 41, 42 and 43.
            lastSequence = ChangeContent.NextSequence(lastSequence);
            ++maxChangeId;
            // lastSequence and maxChangeId are local copies, so the caller sees how far they
            // advanced only through the returned changes.
            changes.Add(new Change(lastSequence, maxChangeId, ChangeContent.Create(new
            {
                ChangeId = lastSequence.Value,
                Table = tableName,
                Start = activity.DateFromUtc,
                End = activity.DateToUtc,
                GroupId = groupId
            })));
        }
        return changes.ToArray();
    }

    /// <summary>
    /// Writes the changes taken from the buffer as content and change rows, then raises the
    /// change log's sequence. Returns the changes still pending and the ones written.
    /// </summary>
    private async Task<Tuple<int, int>> FlushChangesAsync(IDatabaseTransaction transaction, ConcurrentQueue<Change> changeBuffer, int pendingCount,
        int changeLogId, string changeLogKey, bool isFinal, CancellationToken cancellationToken)
    {
        var written = 0;
        var lastEntityId = 0;
        // Takes at most pendingCount changes, or everything queued when isFinal is set.
        foreach (var change in changeBuffer.DequeueRange(isFinal ? int.MaxValue : pendingCount))
        {
            await targetCoreDatabase.CreateContentRowAsync(transaction, changeLogKey, change.EntityId, change.Content, cancellationToken).ConfigureAwait(false);
            await targetCoreDatabase.CreateChangeRowAsync(transaction, changeLogKey, change.EntityId, change.EntityId, cancellationToken).ConfigureAwait(false);
            // The sequence is set to the largest entity id written, so the order of changes in the
            // buffer does not affect it.
            lastEntityId = Math.Max(lastEntityId, change.EntityId);
            written++;
        }

        // When nothing is written, the change log's sequence stays as it was.
        if (written > 0)
        {
            await targetCoreDatabase.SetSequenceAsync(transaction, changeLogKey, lastEntityId, cancellationToken).ConfigureAwait(false);
        }
        // For example, 10 pending with 10 written returns (0, 10).
        return Tuple.Create(pendingCount - written, written);
    }

    internal sealed class MigrationOptions
    {
        public IDatabaseTransaction Transaction;
        public Timeline Timeline;
        public MigrationStartupService Service;
        public CancellationToken CancellationToken;
    }

    /// <summary>
    /// Changes are handed to the buffer while the source is read and written from it on a pool
    /// thread; PendingCount counts the ones not written yet.
    /// </summary>
    internal sealed class MigrationState
    {
        public MigrationOptions Options;
        public Action<long> Progress;
        public Shared.Storage.Databases.Sql.Timelines.SqlChangeLog ChangeLog;
        public ConcurrentQueue<Change> ChangeBuffer;
        public List<EntityKeyItem> EntityKeys;
        /// <summary>
        /// Updated with Interlocked because HandleChange and ProcessChangesAsync can run on
        /// different threads.
        /// </summary>
        public int PendingCount;
        public int ChangeCount;

        /// <summary>
        /// EntityKeys is a plain List, so HandleChange must not run on two threads at once.
        /// </summary>
        public void HandleChange(Change change)
        {
            var keyedChange = change as KeyedChange;
            if (keyedChange != null)
            {
                EntityKeys.Add(new EntityKeyItem(keyedChange.EntityKey, keyedChange.EntityId));
            }
            ChangeBuffer.Enqueue(change);
            Interlocked.Increment(ref PendingCount);
        }

        public async Task ProcessChangesAsync()
        {
            // PendingCount is read once. Changes enqueued after this read wait for the next call.
            var counts = await Options.Service.FlushChangesAsync(Options.Transaction, ChangeBuffer, Volatile.Read(ref PendingCount), ChangeLog.Id,
                ChangeLog.ChangeLog.ChangeLogKey, false, Options.CancellationToken).ConfigureAwait(false);
            // Subtracting the written count, rather than storing what remains, keeps increments
            // that arrive during the flush.
            Interlocked.Add(ref PendingCount, -counts.Item2);
            // Only this method updates ChangeCount, so it must not run concurrently with itself.
            ChangeCount += counts.Item2;
            // Progress receives the running total, not the count for this batch.
            Progress(ChangeCount);
        }
    }

    /// <summary>
    /// A change of a folder or group, which the change log's entity key index finds by key.
    /// </summary>
    internal sealed class KeyedChange : Change
    {
        /// <summary>
        /// HandleChange adds EntityKey to EntityKeys, which feeds the entity key index.
        /// </summary>
        public KeyedChange(RandomSequence id, int entityId, byte[] content, string entityKey)
            : base(id, entityId, content)
        {
            EntityKey = entityKey;
        }

        public string EntityKey { get; }
    }

    internal static class ChangeContent
    {
        public static RandomSequence NextSequence(RandomSequence sequence)
        {
            // A null sequence starts a new one.
            return sequence == null ? RandomSequence.CreateNew() : sequence.Next();
        }

        public static byte[] Create(object content)
        {
            // The property names of the anonymous object become the JSON field names.
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(content));
        }
    }

    internal sealed class DelegateCache
    {
        public static readonly DelegateCache Instance = new DelegateCache();

        internal int ChangeEntityId(Change change) => change.EntityId;
        internal int FolderId(SourceFolder folder) => folder.FolderId;
        internal int GroupId(SourceGroup group) => group.GroupId;
        internal int ParentGroupId(SourceGroup group) => group.ParentGroupId;
        /// <summary>
        /// A ParentGroupId of 0 means the group has no parent.
        /// </summary>
        internal bool HasParentGroup(SourceGroup group) => group.ParentGroupId != 0;
        internal bool IsPrimary(CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Server.SettingsServerDto server) => server.IsPrimary;
    }

    internal sealed class FolderLookup
    {
        public Dictionary<int, SourceFolder> foldersById;

        /// <summary>
        /// True when no folder carries the key, so the key is reported as missing.
        /// </summary>
        internal bool IsFolderMissing(string key)
        {
            // Scans every folder on each call, and keys are compared with ordinal equality.
            return !foldersById.Values.Any(folder => folder.FolderKey == key);
        }

        internal SourceFolder FindFolder(string key)
        {
            // First throws when no folder has the key, so check IsFolderMissing beforehand.
            return foldersById.Values.First(folder => folder.FolderKey == key);
        }
    }

    internal sealed class SourceIdFilter
    {
        public Dictionary<int, int> idMap;

        internal bool HasId(int id)
        {
            return idMap.ContainsKey(id);
        }
    }

    internal static class FolderChangeWriter
    {
        /// <summary>
        /// A folder found under the id becomes a new entity, which the id map then names for
        /// it; an id not among the folders writes nothing.
        /// </summary>
        public static void Write(string tableName, int folderId, Dictionary<int, int> idMap, Dictionary<int, SourceFolder> foldersById, List<Change> result,
            ref RandomSequence idSequence, ref int lastEntityId)
        {
            SourceFolder folder;
            // An unknown id leaves idMap, idSequence and lastEntityId unchanged.
            if (!foldersById.TryGetValue(folderId, out folder))
            {
                return;
            }

            idSequence = ChangeContent.NextSequence(idSequence);
            // Entity ids run on from lastEntityId, so if it is 7 the folder gets 8. A folder id
            // that is already mapped is overwritten.
            idMap[folderId] = ++lastEntityId;
            result.Add(new KeyedChange(idSequence, lastEntityId, ChangeContent.Create(new
            {
                ChangeId = idSequence.Value,
                Table = tableName,
                Key = folder.FolderKey,
                folder.Name,
                Start = folder.DateFromUtc,
                End = folder.DateToUtc
            }), folder.FolderKey));
        }
    }

    internal static class ChangeMatcher
    {
        /// <summary>
        /// The group becomes a new entity; the maps then name it by group id, entity id and key.
        /// </summary>
        public static void Match(string tableName, ChangeLogSchema schema, int groupId, Dictionary<int, int> folderIdMap, Dictionary<int, int> groupIdMap,
            Dictionary<int, string> nameMap, Dictionary<int, SourceGroup> groupsById, Dictionary<int, SourceFolder> folderById, List<Change> result,
            Dictionary<string, int> keyIdMap, ref RandomSequence idSequence, ref int lastEntityId)
        {
            // The indexer throws for a group id not in groupsById. FolderId is set only when the
            // parent folder has already been written, so folders must be written before their
            // groups.
            var group = groupsById[groupId];
            int folderEntityId;
            idSequence = ChangeContent.NextSequence(idSequence);
            groupIdMap[groupId] = ++lastEntityId;
            nameMap[lastEntityId] = group.Name;
            // A duplicate GroupKey overwrites the earlier entry, so the last group with that key
            // wins.
            keyIdMap[group.GroupKey] = lastEntityId;
            result.Add(new KeyedChange(idSequence, lastEntityId, ChangeContent.Create(new
            {
                ChangeId = idSequence.Value,
                Table = tableName,
                Schema = schema.Type.Name,
                Key = group.GroupKey,
                group.Name,
                FolderId = folderById.ContainsKey(group.ParentGroupId) && folderIdMap.TryGetValue(group.ParentGroupId, out folderEntityId) ? folderEntityId : (int?)null
            }), group.GroupKey));
        }
    }

    internal static class ChangeLogSequenceSetter
    {
        /// <summary>
        /// Returns a new change log. Only the committed range and ContinuesFrom differ from the
        /// input.
        /// </summary>
        public static ChangeLog Apply(ChangeLog changeLog, RandomSequence first, RandomSequence last, RandomSequence continuesFrom)
        {
            return new ChangeLog(changeLog.ChangeLogKey, changeLog.EntityId, new CommitedRange(first, last), continuesFrom);
        }
    }

    internal static class ChangeLogOrderSetter
    {
        /// <summary>
        /// Returns a new change log. Only the entity id differs from the input.
        /// </summary>
        public static ChangeLog Apply(ChangeLog changeLog, int entityId)
        {
            return new ChangeLog(changeLog.ChangeLogKey, entityId, changeLog.CommitedRange, changeLog.ContinuesFrom);
        }
    }
}
