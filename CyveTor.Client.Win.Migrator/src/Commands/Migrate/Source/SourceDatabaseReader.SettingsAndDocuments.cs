/*
 * Reads a migration source SQL Server Compact database: three settings rows stored as JSON under
 * fixed names, several tables mapped row by row into source objects, and one named sequence value.
 * Every public method gets its own connection from OpenConnection and disposes it when done, so
 * calls share no connection state. The settings and sequence readers run at once. The table
 * readers are iterators that open the connection only when enumeration starts, and they hold it
 * until enumeration ends or the enumerator is disposed. Cancellation is checked before opening and
 * before each query, not per row.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Threading;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.ActiveTag;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.FreshBooks;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.QuickBooksExport;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.RecentSearch;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Server;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagSource;
using Newtonsoft.Json;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
    public partial class SourceDatabaseReader
    {
        /// <summary>
        /// Returns the stored last pomodoro tag, or null when the LastPomodoroTag settings row
        /// gives no value.
        /// </summary>
        public SourceLastPomodoroTag GetLastPomodoroTag(CancellationToken cancellationToken)
        {
            const string selectSql = "SELECT Value FROM Settings WHERE Name='LastPomodoroTag'";

            using (DisposableFactory.Create(nameof(GetLastPomodoroTag), null))
            using (var connection = OpenConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();
                var result = connection.ExecuteScalar<string>(selectSql);

                // A missing value returns null here instead of being passed to the JSON
                // deserializer.
                if (result == null)
                {
                    return null;
                }

                // The stored Value text is JSON, read with the serializer settings from
                // JsonSettingsFactory.Create().
                return JsonConvert.DeserializeObject<SourceLastPomodoroTag>(result, JsonSettingsFactory.Create());
            }
        }

        /// <summary>
        /// Follows the same read-then-deserialize steps as GetLastPomodoroTag, with only the
        /// settings name and target type changed.
        /// </summary>
        public SourceRecentSearches GetRecentSearches(CancellationToken cancellationToken)
        {
            const string selectSql = "SELECT Value FROM Settings WHERE Name='RecentSearches'";

            using (DisposableFactory.Create(nameof(GetRecentSearches), null))
            using (var connection = OpenConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();
                var result = connection.ExecuteScalar<string>(selectSql);

                if (result == null)
                {
                    return null;
                }

                return JsonConvert.DeserializeObject<SourceRecentSearches>(result, JsonSettingsFactory.Create());
            }
        }

        /// <summary>
        /// Follows the same pattern again for the QuickBooksExportSettings row.
        /// </summary>
        public SourceQuickBooksExportSettings GetQuickBooksExportSettings(CancellationToken cancellationToken)
        {
            const string selectSql = "SELECT Value FROM Settings WHERE Name='QuickBooksExportSettings'";

            using (DisposableFactory.Create(nameof(GetQuickBooksExportSettings), null))
            using (var connection = OpenConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();
                var result = connection.ExecuteScalar<string>(selectSql);

                if (result == null)
                {
                    return null;
                }

                return JsonConvert.DeserializeObject<SourceQuickBooksExportSettings>(result,
                    JsonSettingsFactory.Create());
            }
        }

        /// <summary>
        /// Because this method uses yield return, no connection is opened and no query runs until
        /// the caller starts enumerating.
        /// </summary>
        public IEnumerable<SourceTagSourceInstanceDocument> GetTagSourceInstanceDocuments(
            CancellationToken cancellationToken)
        {
            const string selectSql =
                "SELECT Id, SourceId, FactoryPluginName, InstanceVersion, InstanceData FROM TagSourceInstanceDocuments";

            using (var connection = OpenConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();
                var rows = connection.Query(selectSql);
                // The fallback to an empty array lets a null result enumerate as zero rows instead
                // of throwing.
                foreach (var row in rows ?? Array.Empty<object[]>())
                {
                    // Positions follow the SELECT column order. Each cast unboxes, so the stored
                    // type must match exactly: a boxed int in row[0] would fail the (long) cast
                    // with InvalidCastException, while the (long?) cast for SourceId accepts a
                    // null cell.
                    yield return new SourceTagSourceInstanceDocument(
                        (long) row[0],
                        (long?) row[1],
                        (string) row[2],
                        (int) row[3],
                        (string) row[4]);
                }
            }
        }

        public IEnumerable<SourceTagSourceInstanceCacheDocument> GetTagSourceInstanceCacheDocuments(
            CancellationToken cancellationToken)
        {
            // The order of the selected columns fixes row[0] through row[5] below, so reordering
            // the SQL means reordering the casts.
            const string selectSql = @"
SELECT   TagSourceInstanceId
        ,TagSetId
        ,StartDate
        ,EndDate
        ,CacheData
        ,[InstanceVersion]
FROM TagSourceInstanceCacheDocuments";

            using (var connection = OpenConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();
                var rows = connection.Query(selectSql);
                foreach (var row in rows ?? Array.Empty<object[]>())
                {
                    // Both dates are read as nullable longs and converted by
                    // SourceTimeUtils.GetTime. InstanceVersion is cast to int? here, unlike the
                    // required int in TagSourceInstanceDocuments.
                    yield return new SourceTagSourceInstanceCacheDocument(
                        (long) row[0],
                        (long) row[1],
                        SourceTimeUtils.GetTime((long?) row[2]),
                        SourceTimeUtils.GetTime((long?) row[3]),
                        (string) row[4],
                        (int?) row[5]);
                }
            }
        }

        public IEnumerable<SourceServer> GetServers(CancellationToken cancellationToken)
        {
            const string selectSql = "SELECT Id, Url, Username, AccessToken, RefreshToken, Name FROM Servers";

            using (var connection = OpenConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();
                var rows = connection.Query(selectSql);
                foreach (var row in rows ?? Array.Empty<object[]>())
                {
                    // Arguments follow the SELECT order: Id, Url, Username, AccessToken,
                    // RefreshToken, Name.
                    yield return new SourceServer(
                        (long) row[0],
                        (string) row[1],
                        (string) row[2],
                        (string) row[3],
                        (string) row[4],
                        (string) row[5]);
                }
            }
        }

        public IEnumerable<SourceServerDocument> GetServerDocuments(CancellationToken cancellationToken)
        {
            const string selectSql = "SELECT Id, ServerId, Name, Data FROM ServerDocuments";

            using (var connection = OpenConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();
                var rows = connection.Query(selectSql);
                foreach (var row in rows ?? Array.Empty<object[]>())
                {
                    // The ServerId cast is a plain long, so a null cell in that column would throw
                    // instead of mapping.
                    yield return new SourceServerDocument(
                        (long) row[0],
                        (long) row[1],
                        (string) row[2],
                        (string) row[3]);
                }
            }
        }

        public IEnumerable<SourceTimelineShare> GetTimelineShares(CancellationToken cancellationToken)
        {
            const string selectSql = "SELECT Id, Name, RemoteTimelineId, ServerId FROM TimelineShares";

            using (var connection = OpenConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();
                var rows = connection.Query(selectSql);
                foreach (var row in rows ?? Array.Empty<object[]>())
                {
                    // ServerId is cast to long?, so a timeline share may carry no server.
                    yield return new SourceTimelineShare(
                        (long) row[0],
                        (string) row[1],
                        (string) row[2],
                        (long?) row[3]);
                }
            }
        }

        public IEnumerable<SourceFreshBooksDailyTimeEntryPerProjectDocument>
            GetFreshBooksDailyTimeEntryPerProjectDocuments(
                CancellationToken cancellationToken)
        {
            const string selectSql =
                "SELECT Id, Document FROM FreshBooksDailyTimeEntryPerProjectDocuments";

            using (var connection = OpenConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();
                var rows = connection.Query(selectSql);
                foreach (var row in rows ?? Array.Empty<object[]>())
                {
                    // The Document column is passed through as raw text without being parsed here.
                    yield return new SourceFreshBooksDailyTimeEntryPerProjectDocument(
                        (long) row[0],
                        (string) row[1]);
                }
            }
        }

        /// <summary>
        /// Looks up one row of the SeqID table by name and returns its SeqID value as a nullable
        /// int.
        /// </summary>
        public int? GetSequenceValue(string sequenceName, CancellationToken cancellationToken)
        {
            const string selectSql = "SELECT SeqID FROM SeqID WHERE SeqName = @SeqName";

            // The sequence name is appended to the name passed to DisposableFactory.Create, so
            // each lookup gets a distinct scope name.
            using (DisposableFactory.Create(nameof(GetSequenceValue) + "(" + sequenceName + ")", null))
            using (var connection = OpenConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();
                // The name is bound as the @SeqName parameter instead of being joined into the SQL
                // text.
                return connection.ExecuteScalar<int?>(selectSql, new KeyValuePair<string, object>("SeqName", sequenceName));
            }
        }

        /// <summary>
        /// Returns an opened connection that the caller owns and must dispose. Each public reader
        /// does this with a using block.
        /// </summary>
        private SqlCeConnection OpenConnection(CancellationToken cancellationToken)
        {
            using (DisposableFactory.Create("OpenReadonlyConnection", null))
            {
                cancellationToken.ThrowIfCancellationRequested();

                // The connection is built from the _connectionString field of this partial class.
                var result = new SqlCeConnection(_connectionString);

                try
                {
                    result.Open();
                }
                catch
                {
                    // If Open throws, the connection is disposed before the exception is rethrown,
                    // so a failed open does not leave a connection undisposed.
                    result.Dispose();
                    throw;
                }

                return result;
            }
        }
    }
}
