/*
 * Writes migrated data into the target store through a transaction the caller supplies. Tag
 * shortcuts, change logs, environment documents and view timelines go through the document
 * database. Content rows, change rows and sequence counters go to timeline tables or raw SQL. No
 * method commits, so the caller owns the transaction's outcome and the order in which rows and
 * documents are written within it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagShortcuts;
using Shared.Storage.Databases.Sql.Timelines.Dto;
using Shared.Storage.DocumentDb;
using Shared.Storage.Databases;
using Shared.Storage.Databases.Sql.Timelines;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Core
{
    public class TargetCoreDatabase
    {
        private readonly SqlDocumentDatabase _documentDb;
        private readonly ISqlTimelineDatabaseProvider _timelineDatabaseProvider;

        public TargetCoreDatabase(SqlDocumentDatabase documentDb, ISqlTimelineDatabaseProvider timelineDatabaseProvider)
        {
            _documentDb = documentDb;
            _timelineDatabaseProvider = timelineDatabaseProvider;
            // Registers the document name for SourceTagShortcut when the instance is built, so
            // every shortcut later saved through this instance lands under "TagShortcuts".
            _documentDb.Configure(DocumentConfiguration.Create<SourceTagShortcut>().HasName("TagShortcuts"));
        }

        /// <summary>
        /// Stores each shortcut as its own document; a null list stores nothing.
        /// </summary>
        public async Task SaveTagShortcutsAsync(IDatabaseTransaction transaction, SourceTagShortcut[] tagShortcuts, CancellationToken cancellationToken)
        {
            using (SqlTrace.Method())
            {
                foreach (var tagShortcut in tagShortcuts ?? new SourceTagShortcut[0])
                    await _documentDb.CreateAsync(transaction, tagShortcut, cancellationToken).ConfigureAwait(false);
            }
        }

        public Task<int> ExecuteAsync(IDatabaseTransaction transaction, string sql, int value, CancellationToken cancellationToken)
        {
            using (SqlTrace.Method())
            {
                return transaction.ExecuteQueryAsync(sql, new[] { DbQueryParameter.Create("@value", value) }, cancellationToken);
            }
        }

        public async Task<SqlChangeLog> GetChangeLogAsync(IDatabaseTransaction transaction, string changeLogKey, CancellationToken cancellationToken)
        {
            using (SqlTrace.Method())
            {
                // Fetches the change log documents matching the key and converts the result to
                // SqlChangeLog. SingleOrDefault throws if more than one document matches the key.
                var changeLogs = await _documentDb.GetAsync<ChangeLogDto>(transaction, DocumentQuery.All.Where(changeLogKey), cancellationToken).ConfigureAwait(false);
                return (SqlChangeLog)changeLogs.SingleOrDefault();
            }
        }

        public async Task<SqlChangeLog> UpdateChangeLogAsync(
            IDatabaseTransaction transaction, 
            SqlChangeLog changeLog, 
            CancellationToken cancellationToken)
        {
            using (SqlTrace.Method())
            {
                // Converts to the stored DTO form and back again, so the caller receives the
                // object returned by the update rather than the one passed in.
                return (SqlChangeLog)await _documentDb.UpdateAsync(transaction, (ChangeLogDto)changeLog, cancellationToken).ConfigureAwait(false);
            }
        }

        public Task CreateEnvironmentDocumentAsync(IDatabaseTransaction transaction, string environmentId, CancellationToken cancellationToken)
        {
            using (SqlTrace.Method())
            {
                // Only the id is set; the document carries no other data.
                var document = new EnvironmentDocument { id = environmentId };
                return _documentDb.CreateAsync(transaction, document, cancellationToken);
            }
        }

        public Task<ViewTimeline> CreateViewTimelineAsync(
            IDatabaseTransaction transaction, 
            SourceTimeline sourceTimeline, 
            string timelineKey, 
            MigrationInfo migrationInfo, 
            CancellationToken cancellationToken)
        {
            string timelineName;
            string timelineState;
            string timelineType;
            Dictionary<string, object> customFields;

            // When the source timeline cannot supply values for this key, nothing is written and
            // the task completes with null, so callers must expect a null timeline.
            if (!sourceTimeline.TryGetViewTimelineValues(timelineKey, migrationInfo, out timelineName, out timelineState, out timelineType, out customFields))
                return Task.FromResult<ViewTimeline>(null);

            using (SqlTrace.Method())
            {
                var viewTimeline = new ViewTimeline
                {
                    TimelineID = sourceTimeline.TimelineKey,
                    ID = sourceTimeline.ClientKey,
                    CreatedAt = sourceTimeline.CreatedAt,
                    Data = string.IsNullOrEmpty(sourceTimeline.Data) ? null : sourceTimeline.Data,
                    CustomData = customFields,
                    Length = sourceTimeline.Length,
                    Name = timelineName,
                    Start = sourceTimeline.Start,
                    Type = timelineType,
                    State = timelineState,
                };

                // The creation task is returned directly rather than awaited.
                return _documentDb.CreateAsync(transaction, viewTimeline, cancellationToken);
            }
        }

        public Task CreateContentRowAsync(
            IDatabaseTransaction transaction, 
            string changeLogKey, 
            int contentId, 
            byte[] content, 
            CancellationToken cancellationToken)
        {
            using (SqlTrace.Method())
            {
                // Each change log key maps to its own content table, so content for different
                // change logs is kept apart.
                var contentTable = _timelineDatabaseProvider.GetContentTable(changeLogKey);
                var contentRow = DbRow.Create(contentId, content);
                // Writes a single row through InsertOrUpdateAsync, so calling again with the same
                // contentId targets the same row rather than adding a second one.
                return transaction.InsertOrUpdateAsync(contentTable, new[] { contentRow }, cancellationToken);
            }
        }

        public Task CreateChangeRowAsync(
            IDatabaseTransaction transaction, 
            string changeLogKey, 
            int lastSequence, 
            int contentId, 
            CancellationToken cancellationToken)
        {
            using (SqlTrace.Method())
            {
                // The table name is interpolated because an identifier cannot be bound as a
                // parameter. The VALUES list is positional: sequence, content id, a literal 0,
                // then the SyncPending state. The change table's column order must match. Every
                // migrated change starts out pending sync.
                var query = $@"
                    INSERT INTO {SqlTimelineDatabase.GetChangeTableName(changeLogKey)}
                    VALUES (@lastSequence, @contentId, 0, {(int)ChangeState.SyncPending})
                ";

                var parameters = new[]
                {
                    DbQueryParameter.Create("@lastSequence", lastSequence),
                    DbQueryParameter.Create("@contentId", contentId)
                };

                return transaction.ExecuteQueryAsync(query, parameters, cancellationToken);
            }
        }


        /// <summary>
        /// Raises or creates a named counter in two steps and never lowers it. For example, value
        /// 10 against a stored 7 updates to 10. Value 10 with no row inserts (name, 10). Value 0
        /// with no row writes nothing.
        /// </summary>
        public async Task SetSequenceAsync(
            IDatabaseTransaction transaction, 
            string name, 
            int value, 
            CancellationToken cancellationToken)
        {
            // Updates only when the stored LastSequence is below @value, so the counter only
            // ever rises: with value 10 and a stored 7 it becomes 10, while a stored 12 is left
            // alone. When no row has this name, the comparison with NULL is never true and nothing
            // is updated.
            const string updateSequenceQuery = @"
		            UPDATE Sequence
		            SET
			            LastSequence = @value
		            WHERE
			            Name = @name AND LastSequence < @value";

            // A counter is only created for positive values and only when no row has this name, so
            // a value of zero or less with no existing row leaves the Sequence table unchanged.
            const string insertSequenceQuery = @"
                    INSERT OR IGNORE INTO Sequence SELECT @name, @value WHERE @value > 0";

            // Both queries bind the same @name and @value, so the insert sees exactly the value
            // the update compared against.
            var updatedRows = await transaction.ExecuteQueryAsync(updateSequenceQuery, new[]
            {
                DbQueryParameter.Create("@name", name),
                DbQueryParameter.Create("@value", value)
            }, cancellationToken).ConfigureAwait(false);

            // A nonzero count means a row with this name already exists and was raised; zero also
            // occurs when the existing counter is already at or above the value, and the insert
            // below then leaves that row as it is.
            if (updatedRows != 0)
                return;

            // Reached only when the update changed no row, which covers both a missing counter and
            // one already at or above the value.
            await transaction.ExecuteQueryAsync(insertSequenceQuery, new[]
            {
                DbQueryParameter.Create("@name", name),
                DbQueryParameter.Create("@value", value)
            }, cancellationToken).ConfigureAwait(false);
        }
    }
}
