/*
 * Reads rows and stored JSON settings from a SQL Server Compact database and turns them into
 * Source objects for the migrate command. Each public method opens its own connection through
 * OpenConnection, so no connection is shared between methods and they can be called in any order
 * once the instance exists. The only state they share is the connection string built in the
 * constructor. Methods that return sequences are iterators that run their query lazily and map
 * each row with the GetInt, GetString, GetBool and GetDateTime helpers. Methods that return one
 * object run ExecuteScalar at once and deserialize the stored JSON with Newtonsoft.Json, and the
 * id and key overloads expand their arrays into one named parameter per element.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Threading;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.ActiveTag;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.PinnedTags;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Statistics;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Timesheets;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagShortcuts;
using Newtonsoft.Json;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
    public partial class SourceDatabaseReader
    {
        /// <summary>
        /// Readonly and assigned only in the constructor, so the path and password chosen there
        /// stay fixed for every query this instance runs.
        /// </summary>
        private readonly string _connectionString;

        /// <summary>
        /// Only the connection string is built here. Nothing touches the database until a method
        /// opens a connection, so a wrong path or password only surfaces on the first call.
        /// </summary>
        public SourceDatabaseReader(string databasePath, string databasePassword)
        {
            // Doubling each single quote keeps a password that contains one inside the quoted
            // Password value, so "it's" becomes Password='it''s'. A null or empty password leaves
            // the Password part out of the connection string entirely.
            _connectionString = $"Data Source={databasePath}{((String.IsNullOrEmpty(databasePassword)) ? string.Empty : $";Password='{databasePassword.Replace("'", "''")}'")}";
        }

        /// <summary>
        /// Runs its query as soon as it is called, because it returns one object rather than a
        /// sequence. The stored JSON text becomes a SourceDatabaseSettings through the
        /// JsonSettingsFactory settings. Text that is not valid JSON for that type makes
        /// JsonConvert throw out of this method, and the using blocks still dispose the connection
        /// as the exception leaves.
        /// </summary>
        public SourceDatabaseSettings GetDatabaseSettings(CancellationToken cancellationToken)
        {
            // Created before the connection, so with these nested using statements it is disposed
            // after the connection closes, and its scope covers the open, the query and the close.
            using (DisposableFactory.Create(nameof(GetDatabaseSettings), null))
            using (SqlCeConnection connection = OpenConnection(cancellationToken))
            {
                // The token is checked once the connection is open, so a request that arrived
                // while opening stops the method before the query is sent, and the using blocks
                // still close the connection.
                cancellationToken.ThrowIfCancellationRequested();

                // The query has no WHERE or ORDER BY, so if the table ever held more than one row,
                // the database engine decides which row counts as first.
                const string Sql = @"
                    SELECT DatabaseSettings.DatabaseSettingsJson
                    FROM DatabaseSettings
                    ";

                // Only the first row's value is read, and null means no settings were stored.
                string databaseSettingsJson = connection.ExecuteScalar<string>(Sql);
                // Because JsonSettingsFactory.Create() supplies the settings, the stored property
                // names and value formats must suit them. Every JSON read in this class uses the
                // same factory.
                return databaseSettingsJson == null ? null : JsonConvert.DeserializeObject<SourceDatabaseSettings>(databaseSettingsJson, JsonSettingsFactory.Create());
            }
        }

        /// <summary>
        /// This is an iterator, so the connection is not opened when the method is called. It opens
        /// on the first MoveNext and stays open until enumeration finishes or the enumerator is
        /// disposed. The cancellation token is checked only once, before the query, and not between
        /// rows. The same applies to every method below that uses yield return.
        /// </summary>
        public IEnumerable<SourceTimeline> GetTimelines(CancellationToken cancellationToken)
        {
            // Opened inside the iterator body, so when a caller stops early, for example with
            // First or a break out of foreach, disposing the enumerator runs this using and closes
            // the connection.
            using (SqlCeConnection connection = OpenConnection(cancellationToken))
            {
                // OpenConnection receives the token as well, and this check runs only after it
                // returns. An open that completes after the token was cancelled is therefore
                // followed at once by a throw, and the connection is disposed.
                cancellationToken.ThrowIfCancellationRequested();

                // Rows come back sorted by TimelineType, then by TimelineId, so callers see all
                // timelines of one type together.
                const string Sql = @"
                    SELECT [Timelines].[TimelineId]
                    ,[Timelines].[Name]
                    ,[Timelines].[DataDirectory]
                    ,[Timelines].[TimelineType]
                    ,[Timelines].[TimelineImportanceType]
                    ,[Timelines].[FolderKey]
                    FROM [Timelines]
                    ORDER BY [Timelines].[TimelineType], [Timelines].[TimelineId]";

                // Passed empty because this query contains no placeholders.
                IReadOnlyList<SqlParameter> parameters = new List<SqlParameter>();

                // Nested inside the connection's using, so the reader is disposed first and the
                // connection stays open for as long as rows are being read.
                using (IDataReader vreader = connection.ExecuteReader(Sql, parameters))
                {
                    // Each yield suspends this loop until the caller asks for the next timeline,
                    // so a slow consumer keeps both the reader and the connection open between
                    // items.
                    while (vreader.Read())
                    {
                        // Each timeline is passed to WithTextData together with the still-open
                        // connection, and the return value of that call is what gets yielded.
                        // SchemaName reads the DataDirectory column a second time and TimelineKey
                        // reads FolderKey a second time, so each pair starts out equal. For
                        // example, a FolderKey of "abc" also gives a TimelineKey of "abc".
                        yield return WithTextData(connection, new SourceTimeline
                        {
                            TimelineId = GetInt(vreader, "TimelineId"),
                            Name = GetString(vreader, "Name"),
                            DataDirectory = GetString(vreader, "DataDirectory"),
                            TimelineType = GetInt(vreader, "TimelineType"),
                            TimelineImportanceType = GetInt(vreader, "TimelineImportanceType"),
                            FolderKey = GetString(vreader, "FolderKey"),
                            SchemaName = GetString(vreader, "DataDirectory"),
                            TimelineKey = GetString(vreader, "FolderKey")
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Streams the live Type 3 folders of one timeline in DateFrom order. A folder is matched
        /// only through its direct parent, which must be the Type 2 folder that the Timelines row
        /// with this id points to. A Type 3 folder that sits under another Type 3 folder is
        /// therefore not returned. Nothing is read until enumeration starts.
        /// </summary>
        public IEnumerable<SourceFolder> GetFolders(int timelineId, CancellationToken cancellationToken)
        {
            // Each enumeration of this iterator runs OpenConnection again, so two enumerations in
            // progress at once use two separate connections to the same file.
            using (SqlCeConnection connection = OpenConnection(cancellationToken))
            {
                // A cancellation seen here throws before the parameter list is built or the query
                // is sent.
                cancellationToken.ThrowIfCancellationRequested();

                // The INNER JOIN keeps only folders whose parent folder exists and has Type 2. The
                // selected rows themselves must have Type 3 and not be deleted. Timelines is
                // outer-joined on the parent, but the WHERE condition on Timelines.TimelineId
                // drops rows with no matching timeline.
                const string Sql = @"
                    SELECT
                    Folders.FolderId,
                    Folders.FolderKey,
                    Folders.Name as FolderName,
                    TimelineFolders.Name as TimelineFolderName,
                    Folders.DateFrom,
                    Folders.DateTo,
                    Folders.Type,
                    Folders.ParentGroupId,
                    Folders.AssumeSuspendAfterInactivity,
                    Folders.AdjustSuspendEnabled,
                    Folders.AdjustSuspendThreshold,
                    Folders.AdjustSuspendFrom,
                    Folders.IsPinned,
                    Folders.PinnedLastUsed,
                    Folders.CreatedTimestamp,
                    Folders.DeletedTimestamp,
                    Timelines.FolderKey as TimelineFolderKey,
                    Folders.IsSynchronized,
                    Folders.ServerFolderId,
                    Folders.ServerFolderKey,
                    Folders.ServerTimelineId,
                    Folders.ServerTimelineKey,
                    Folders.ServerGroupId,
                    Folders.IsShared,
                    Folders.ServerType
                    FROM Folders
                    INNER JOIN
                    Folders as TimelineFolders ON Folders.ParentFolderId = TimelineFolders.FolderId
                    LEFT OUTER JOIN Timelines ON TimelineFolders.FolderID = Timelines.FolderID
                      WHERE TimelineFolders.Type = 2
                      AND Timelines.TimelineId = @TimelineId
                      AND Folders.Type = 3
                      AND Folders.DeletedTimestamp IS NULL 
                    ORDER BY Folders.DateFrom
                    ";

                // The timeline id is bound through a parameter whose name matches @TimelineId in
                // the SQL, so the value never becomes part of the query text.
                var queryParams = new List<SqlParameter>
                {
                    new SqlParameter("@TimelineId", timelineId)
                };

                // When nothing matches, for example an unknown timeline id, the loop body never
                // runs and the sequence is empty without any exception.
                using (IDataReader vreader = connection.ExecuteReader(Sql, queryParams))
                {
                    while (vreader.Read())
                    {
                        // GroupId is filled from the ParentGroupId column, and Name and
                        // TimelineFolderName come from the two Folders aliases. DateFrom and
                        // DateTo are read with the reader's own GetDateTime, which takes no
                        // DateTimeKind and needs a non-NULL value. The other dates go through the
                        // GetDateTime helper with DateTimeKind.Utc.
                        yield return new SourceFolder
                        {
                            FolderId = GetInt(vreader, "FolderId"),
                            FolderKey = GetString(vreader, "FolderKey"),
                            AssumeSuspendAfterInactivity = GetBool(vreader, "AssumeSuspendAfterInactivity"),
                            AdjustSuspendEnabled = GetBool(vreader, "AdjustSuspendEnabled"),
                            AdjustSuspendThreshold = GetInt(vreader, "AdjustSuspendThreshold"),
                            AdjustSuspendFrom = GetDateTime(vreader, "AdjustSuspendFrom", DateTimeKind.Utc),
                            GroupId = GetInt(vreader, "ParentGroupId"),
                            CreatedTimestampUTC = GetDateTime(vreader, "CreatedTimestamp", DateTimeKind.Utc),
                            DateFromUtc = vreader.GetDateTime(vreader.GetOrdinal("DateFrom")),
                            DateToUtc = vreader.GetDateTime(vreader.GetOrdinal("DateTo")),
                            DeletedTimestampUtc = GetDateTime(vreader, "DeletedTimestamp", DateTimeKind.Utc),
                            IsPinned = GetBool(vreader, "IsPinned"),
                            PinnedLastUsedUtc = GetDateTime(vreader, "PinnedLastUsed", DateTimeKind.Utc),
                            Name = GetString(vreader, "FolderName"),
                            TimelineFolderName = GetString(vreader, "TimelineFolderName"),
                            TimelineFolderKey = GetString(vreader, "TimelineFolderKey"),
                            IsSynchronized = GetBool(vreader, "IsSynchronized"),
                            ServerFolderId = GetInt(vreader, "ServerFolderId"),
                            ServerFolderKey = GetString(vreader, "ServerFolderKey"),
                            ServerTimelineId = GetInt(vreader, "ServerTimelineId"),
                            ServerTimelineKey = GetString(vreader, "ServerTimelineKey"),
                            ServerGroupId = GetInt(vreader, "ServerGroupId"),
                            IsShared = GetBool(vreader, "IsShared"),
                            ServerType = GetInt(vreader, "ServerType")
                        };
                    }
                }
            }
        }
        /// <summary>
        /// Same projection and filters as the timeline overload, but the folders are selected by
        /// id. The ids go in as one parameter per element, not as a single list value.
        /// </summary>
        public IEnumerable<SourceFolder> GetFolders(int[] folderIds, CancellationToken cancellationToken)
        {
            // As in the other iterators, the connection opens only once enumeration starts, and
            // each new enumeration opens a new one.
            using (SqlCeConnection connection = OpenConnection(cancellationToken))
            {
                // Checked before the SQL text and parameters are built, so a cancelled call does
                // no formatting work.
                cancellationToken.ThrowIfCancellationRequested();

                // Kept in a variable rather than a const because string.Format fills the {0} in
                // the IN list below. Any other brace added to this text would also be read as a
                // format item and would need doubling.
                string sql = @"
                    SELECT
                    Folders.FolderId,
                    Folders.FolderKey,
                    Folders.Name as FolderName,
                    TimelineFolders.Name as TimelineFolderName,
                    Folders.DateFrom,
                    Folders.DateTo,
                    Folders.Type,
                    Folders.ParentGroupId,
                    Folders.AssumeSuspendAfterInactivity,
                    Folders.AdjustSuspendEnabled,
                    Folders.AdjustSuspendThreshold,
                    Folders.AdjustSuspendFrom,
                    Folders.IsPinned,
                    Folders.PinnedLastUsed,
                    Folders.CreatedTimestamp,
                    Folders.DeletedTimestamp,
                    Timelines.FolderKey as TimelineFolderKey,
                    Folders.IsSynchronized,
                    Folders.ServerFolderId,
                    Folders.ServerFolderKey,
                    Folders.ServerTimelineId,
                    Folders.ServerTimelineKey,
                    Folders.ServerGroupId,
                    Folders.IsShared,
                    Folders.ServerType
                    FROM Folders
                    INNER JOIN
                    Folders as TimelineFolders ON Folders.ParentFolderId = TimelineFolders.FolderId
                    LEFT OUTER JOIN Timelines ON TimelineFolders.FolderID = Timelines.FolderID
                      WHERE TimelineFolders.Type = 2
                      AND Folders.FolderId IN ({0})
                      AND Folders.Type = 3
                      AND Folders.DeletedTimestamp IS NULL 
                    ORDER BY Folders.DateFrom
                    ";

                // Each array element gets its own placeholder, "@FolderId" followed by its index.
                // The names built here must match the parameter names added in the loop below, or
                // the query will reference parameters that were never added.
                sql = string.Format(sql, ListBuilder.Create(folderIds.Length, i => $"@FolderId{i}"));

                // Element i binds to the placeholder built with the same i. For folderIds {7, 12},
                // this list holds @FolderId0 = 7 and @FolderId1 = 12, which are the two names
                // placed in the IN list.
                var queryParams = new List<SqlParameter>();
                // The loop bound is the same folderIds.Length that was given to ListBuilder, which
                // keeps the number of placeholders equal to the number of parameters.
                for (int i = 0; i < folderIds.Length; ++i)
                    queryParams.Add(new SqlParameter($"@FolderId{i}", folderIds[i]));

                // Results follow Folders.DateFrom, not the order of folderIds. An id that is
                // missing, deleted, not Type 3 or not under a Type 2 parent gives no row, and a
                // repeated id still matches its folder only once, so the result can be shorter
                // than the array. Unlike the timeline overload, nothing restricts Timelines here,
                // so TimelineFolderKey is NULL when the parent folder has no Timelines row.
                using (IDataReader vreader = connection.ExecuteReader(sql, queryParams))
                {
                    // The reader and the connection stay open across each yield, as in the other
                    // iterators.
                    while (vreader.Read())
                    {
                        // The mapping is the same as in the other two GetFolders overloads. A
                        // change to any SourceFolder assignment has to be repeated in all three,
                        // or the overloads will fill their objects differently.
                        yield return new SourceFolder
                        {
                            FolderId = GetInt(vreader, "FolderId"),
                            FolderKey = GetString(vreader, "FolderKey"),
                            AssumeSuspendAfterInactivity = GetBool(vreader, "AssumeSuspendAfterInactivity"),
                            AdjustSuspendEnabled = GetBool(vreader, "AdjustSuspendEnabled"),
                            AdjustSuspendThreshold = GetInt(vreader, "AdjustSuspendThreshold"),
                            AdjustSuspendFrom = GetDateTime(vreader, "AdjustSuspendFrom", DateTimeKind.Utc),
                            GroupId = GetInt(vreader, "ParentGroupId"),
                            CreatedTimestampUTC = GetDateTime(vreader, "CreatedTimestamp", DateTimeKind.Utc),
                            DateFromUtc = vreader.GetDateTime(vreader.GetOrdinal("DateFrom")),
                            DateToUtc = vreader.GetDateTime(vreader.GetOrdinal("DateTo")),
                            DeletedTimestampUtc = GetDateTime(vreader, "DeletedTimestamp", DateTimeKind.Utc),
                            IsPinned = GetBool(vreader, "IsPinned"),
                            PinnedLastUsedUtc = GetDateTime(vreader, "PinnedLastUsed", DateTimeKind.Utc),
                            Name = GetString(vreader, "FolderName"),
                            TimelineFolderName = GetString(vreader, "TimelineFolderName"),
                            TimelineFolderKey = GetString(vreader, "TimelineFolderKey"),
                            IsSynchronized = GetBool(vreader, "IsSynchronized"),
                            ServerFolderId = GetInt(vreader, "ServerFolderId"),
                            ServerFolderKey = GetString(vreader, "ServerFolderKey"),
                            ServerTimelineId = GetInt(vreader, "ServerTimelineId"),
                            ServerTimelineKey = GetString(vreader, "ServerTimelineKey"),
                            ServerGroupId = GetInt(vreader, "ServerGroupId"),
                            IsShared = GetBool(vreader, "IsShared"),
                            ServerType = GetInt(vreader, "ServerType")
                        };
                    }
                }
            }
        }
        /// <summary>
        /// Same projection and filters as the other overloads, but the folders are selected by
        /// FolderKey.
        /// </summary>
        public IEnumerable<SourceFolder> GetFolders(string[] folderKeys, CancellationToken cancellationToken)
        {
            // The keys array is read only when enumeration starts, so changing its contents after
            // the call but before enumerating changes the query that runs.
            using (SqlCeConnection connection = OpenConnection(cancellationToken))
            {
                // Cancellation throws here, before any SQL is formatted.
                cancellationToken.ThrowIfCancellationRequested();

                // The {0} in the IN list is filled by string.Format before the query runs, which
                // is why this is a variable and not a const.
                string sql = @"
                    SELECT
                    Folders.FolderId,
                    Folders.FolderKey,
                    Folders.Name as FolderName,
                    TimelineFolders.Name as TimelineFolderName,
                    Folders.DateFrom,
                    Folders.DateTo,
                    Folders.Type,
                    Folders.ParentGroupId,
                    Folders.AssumeSuspendAfterInactivity,
                    Folders.AdjustSuspendEnabled,
                    Folders.AdjustSuspendThreshold,
                    Folders.AdjustSuspendFrom,
                    Folders.IsPinned,
                    Folders.PinnedLastUsed,
                    Folders.CreatedTimestamp,
                    Folders.DeletedTimestamp,
                    Timelines.FolderKey as TimelineFolderKey,
                    Folders.IsSynchronized,
                    Folders.ServerFolderId,
                    Folders.ServerFolderKey,
                    Folders.ServerTimelineId,
                    Folders.ServerTimelineKey,
                    Folders.ServerGroupId,
                    Folders.IsShared,
                    Folders.ServerType
                    FROM Folders
                    INNER JOIN
                    Folders as TimelineFolders ON Folders.ParentFolderId = TimelineFolders.FolderId
                    LEFT OUTER JOIN Timelines ON TimelineFolders.FolderID = Timelines.FolderID
                      WHERE TimelineFolders.Type = 2
                      AND Folders.FolderKey IN ({0})
                      AND Folders.Type = 3
                      AND Folders.DeletedTimestamp IS NULL 
                    ORDER BY Folders.DateFrom
                    ";

                // Placeholder names are "@FolderKey" plus the index and must match the loop below.
                sql = string.Format(sql, ListBuilder.Create(folderKeys.Length, i => $"@FolderKey{i}"));

                // Key i becomes @FolderKey{i}. For keys {"a", "b"}, the parameters are @FolderKey0
                // = "a" and @FolderKey1 = "b". The keys travel as parameter values, so only the
                // generated names appear in the SQL text.
                var queryParams = new List<SqlParameter>();
                for (int i = 0; i < folderKeys.Length; ++i)
                    queryParams.Add(new SqlParameter($"@FolderKey{i}", folderKeys[i]));

                // Rows come back in DateFrom order. Keys that match no live Type 3 folder under a
                // Type 2 parent are simply absent, and each matching folder appears once however
                // often its key is repeated.
                using (IDataReader vreader = connection.ExecuteReader(sql, queryParams))
                {
                    while (vreader.Read())
                    {
                        // Same mapping as the other overloads, including reading DateFrom and
                        // DateTo with the reader's own GetDateTime.
                        yield return new SourceFolder
                        {
                            FolderId = GetInt(vreader, "FolderId"),
                            FolderKey = GetString(vreader, "FolderKey"),
                            AssumeSuspendAfterInactivity = GetBool(vreader, "AssumeSuspendAfterInactivity"),
                            AdjustSuspendEnabled = GetBool(vreader, "AdjustSuspendEnabled"),
                            AdjustSuspendThreshold = GetInt(vreader, "AdjustSuspendThreshold"),
                            AdjustSuspendFrom = GetDateTime(vreader, "AdjustSuspendFrom", DateTimeKind.Utc),
                            GroupId = GetInt(vreader, "ParentGroupId"),
                            CreatedTimestampUTC = GetDateTime(vreader, "CreatedTimestamp", DateTimeKind.Utc),
                            DateFromUtc = vreader.GetDateTime(vreader.GetOrdinal("DateFrom")),
                            DateToUtc = vreader.GetDateTime(vreader.GetOrdinal("DateTo")),
                            DeletedTimestampUtc = GetDateTime(vreader, "DeletedTimestamp", DateTimeKind.Utc),
                            IsPinned = GetBool(vreader, "IsPinned"),
                            PinnedLastUsedUtc = GetDateTime(vreader, "PinnedLastUsed", DateTimeKind.Utc),
                            Name = GetString(vreader, "FolderName"),
                            TimelineFolderName = GetString(vreader, "TimelineFolderName"),
                            TimelineFolderKey = GetString(vreader, "TimelineFolderKey"),
                            IsSynchronized = GetBool(vreader, "IsSynchronized"),
                            ServerFolderId = GetInt(vreader, "ServerFolderId"),
                            ServerFolderKey = GetString(vreader, "ServerFolderKey"),
                            ServerTimelineId = GetInt(vreader, "ServerTimelineId"),
                            ServerTimelineKey = GetString(vreader, "ServerTimelineKey"),
                            ServerGroupId = GetInt(vreader, "ServerGroupId"),
                            IsShared = GetBool(vreader, "IsShared"),
                            ServerType = GetInt(vreader, "ServerType")
                        };
                    }
                }
            }
        }

        /// <summary>
        /// The selected rows are folders with Type 2 that are not deleted. Both joins to the parent
        /// are outer joins, so a group without a parent folder or timeline is still returned, with
        /// a null TimelineFolderKey. The check on TimelineFolders.DeletedTimestamp also passes when
        /// there is no parent, because that column is then NULL.
        /// </summary>
        public IEnumerable<SourceGroup> GetGroups(int[] groupIds, CancellationToken cancellationToken)
        {
            // The connection is opened only when enumeration starts, and groupIds is not read
            // before then.
            using (SqlCeConnection connection = OpenConnection(cancellationToken))
            {
                // Cancellation is seen here, before the query text is built.
                cancellationToken.ThrowIfCancellationRequested();

                // The column aliases in this query are the names the reader looks up below.
                // Renaming one in either place breaks the mapping.
                string sql = @"
                    SELECT
                    Folders.FolderId as GroupId,
                    Folders.FolderKey as GroupKey,
                    Folders.Name as GroupName,
                    Folders.DateFrom as DateFromUtc,
                    Folders.DateTo as DateToUtc,
                    Folders.ParentGroupId,
                    'Z' as Color,
                    'A' as Type,
                    'B' as PluginLabel,
                    'xxxxx' as PluginData,
                    1 as ServerType,
                    Folders.IsShared as [IsShared],
                    Folders.CreatedTimestamp as CreatedTimestampUTC,
                    Folders.DeletedTimestamp as DeletedTimestampUTC,
                    Timelines.FolderKey as TimelineFolderKey,
                    Users.Name as UserName,
                    Folders.ServerGroupId,
                    Folders.ServerTimelineId,
                    Folders.ServerTimelineKey,
                    Folders.ServerUserId,
                    'http://xyz.com' as ServerUrl,
                    Folders.IsSynchronized,
                    Folders.ServerUserKey,
                    Folders.GroupListedDuration,
                    Folders.GroupListedDurationCreated,
                    Folders.GroupListedDurationNextRecalc

                    FROM Folders
                    LEFT OUTER JOIN
                    Folders as TimelineFolders ON Folders.ParentFolderId = TimelineFolders.FolderId
                    LEFT OUTER JOIN Timelines ON TimelineFolders.FolderID = Timelines.FolderID
                    LEFT OUTER JOIN Users ON Folders.OwnerUserId = Users.UserId
                      WHERE Folders.FolderId IN ({0})
                      AND Folders.Type = 2
                      AND Folders.DeletedTimestamp IS NULL 
                      AND TimelineFolders.DeletedTimestamp IS NULL 
                    ORDER BY Folders.DateFrom
                    ";

                // Placeholder names are "@GroupId" plus the index and must match the loop below.
                sql = string.Format(sql, ListBuilder.Create(groupIds.Length, i => $"@GroupId{i}"));

                // Id i binds as @GroupId{i}. For groupIds {3, 9}, the parameters are @GroupId0 = 3
                // and @GroupId1 = 9, matching the placeholders formatted into the IN list.
                var queryParams = new List<SqlParameter>();
                for (int i = 0; i < groupIds.Length; ++i)
                    queryParams.Add(new SqlParameter($"@GroupId{i}", groupIds[i]));

                // Groups come back in DateFrom order whatever the order of groupIds. An id gives
                // no row when its folder is not Type 2, is deleted, or has a parent folder that is
                // deleted.
                using (IDataReader vreader = connection.ExecuteReader(sql, queryParams))
                {
                    while (vreader.Read())
                    {
                        // Color, Type, PluginLabel, PluginData, ServerType and ServerUrl are
                        // constants in the SELECT, so every group gets the same values for those
                        // properties whatever is stored. The created and deleted timestamps use
                        // the nullable helper, while GroupListedDurationCreated and
                        // GroupListedDurationNextRecalc use the non-nullable one. UserName comes
                        // from the Users row matched by OwnerUserId, and that column is NULL when
                        // there is no such row.
                        yield return new SourceGroup
                        {
                            GroupId = GetInt(vreader, "GroupId"),
                            GroupKey = GetString(vreader, "GroupKey"),
                            Name = GetString(vreader, "GroupName"),
                            DateFromUtc = GetDateTime(vreader, "DateFromUtc", DateTimeKind.Utc),
                            DateToUtc = GetDateTime(vreader, "DateToUtc", DateTimeKind.Utc),
                            ParentGroupId = GetInt(vreader, "ParentGroupId"),
                            PluginLabelBackColor = GetString(vreader, "Color"),
                            Type = GetInt(vreader, "Type"),
                            PluginLabel = GetString(vreader, "PluginLabel"),
                            PluginData = GetString(vreader, "PluginData"),
                            ServerType = GetInt(vreader, "ServerType"),
                            GroupListedTime = GetTimeSpanNullable(vreader, "GroupListedDuration"),
                            GroupListedTimeCreated = GetDateTime(vreader, "GroupListedDurationCreated", DateTimeKind.Utc),
                            GroupListedTimeNextRecalc = GetDateTime(vreader, "GroupListedDurationNextRecalc", DateTimeKind.Utc),
                            IsSynchronized = GetBool(vreader, "IsSynchronized"),
                            IsShared = GetBool(vreader, "IsShared"),
                            CreatedTimestampUTC = GetDateTimeNullable(vreader, "CreatedTimestampUTC", DateTimeKind.Utc),
                            DeletedTimestampUTC = GetDateTimeNullable(vreader, "DeletedTimestampUTC", DateTimeKind.Utc),
                            ServerGroupId = GetInt(vreader, "ServerGroupId"),
                            ServerUrl = GetString(vreader, "ServerUrl"),
                            ServerTimelineId = GetInt(vreader, "ServerTimelineId"),
                            ServerTimelineKey = GetString(vreader, "ServerTimelineKey"),
                            ServerUserId = GetInt(vreader, "ServerUserId"),
                            ServerUserKey = GetString(vreader, "ServerUserKey"),
                            TimelineFolderKey = GetString(vreader, "TimelineFolderKey"),
                            UserName = GetString(vreader, "UserName")
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Same query as the id overload, but the groups are selected by FolderKey.
        /// </summary>
        public IEnumerable<SourceGroup> GetGroups(string[] groupKeys, CancellationToken cancellationToken)
        {
            // As in the id overload, nothing is queried until enumeration starts, and the keys
            // array is read at that point.
            using (SqlCeConnection connection = OpenConnection(cancellationToken))
            {
                // A cancelled token throws here, before the SQL is formatted.
                cancellationToken.ThrowIfCancellationRequested();

                // Identical to the id overload's query except that the IN list tests
                // Folders.FolderKey. Both texts have to be kept in step when a column is added or
                // renamed.
                string sql = @"
                    SELECT
                    Folders.FolderId as GroupId,
                    Folders.FolderKey as GroupKey,
                    Folders.Name as GroupName,
                    Folders.DateFrom as DateFromUtc,
                    Folders.DateTo as DateToUtc,
                    Folders.ParentGroupId,
                    'Z' as Color,
                    'A' as Type,
                    'B' as PluginLabel,
                    'xxxxx' as PluginData,
                    1 as ServerType,
                    Folders.IsShared as [IsShared],
                    Folders.CreatedTimestamp as CreatedTimestampUTC,
                    Folders.DeletedTimestamp as DeletedTimestampUTC,
                    Timelines.FolderKey as TimelineFolderKey,
                    Users.Name as UserName,
                    Folders.ServerGroupId,
                    Folders.ServerTimelineId,
                    Folders.ServerTimelineKey,
                    Folders.ServerUserId,
                    'http://xyz.com' as ServerUrl,
                    Folders.IsSynchronized,
                    Folders.ServerUserKey,
                    Folders.GroupListedDuration,
                    Folders.GroupListedDurationCreated,
                    Folders.GroupListedDurationNextRecalc

                    FROM Folders
                    LEFT OUTER JOIN
                    Folders as TimelineFolders ON Folders.ParentFolderId = TimelineFolders.FolderId
                    LEFT OUTER JOIN Timelines ON TimelineFolders.FolderID = Timelines.FolderID
                    LEFT OUTER JOIN Users ON Folders.OwnerUserId = Users.UserId
                      WHERE Folders.FolderKey IN ({0})
                      AND Folders.Type = 2
                      AND Folders.DeletedTimestamp IS NULL 
                      AND TimelineFolders.DeletedTimestamp IS NULL 
                    ORDER BY Folders.DateFrom
                    ";

                // Placeholder names are "@GroupKey" plus the index and must match the loop below.
                sql = string.Format(sql, ListBuilder.Create(groupKeys.Length, i => $"@GroupKey{i}"));

                // Key i binds as @GroupKey{i}. The count comes from groupKeys.Length both here and
                // in the format call, so placeholders and parameters line up one to one.
                var queryParams = new List<SqlParameter>();
                for (int i = 0; i < groupKeys.Length; ++i)
                    queryParams.Add(new SqlParameter($"@GroupKey{i}", groupKeys[i]));

                // Rows keep DateFrom order. A key with no live Type 2 folder, or whose parent is
                // deleted, is simply missing from the results.
                using (IDataReader vreader = connection.ExecuteReader(sql, queryParams))
                {
                    while (vreader.Read())
                    {
                        // Same mapping as the id overload, so the constant columns and the
                        // nullable timestamp handling apply here too.
                        yield return new SourceGroup
                        {
                            GroupId = GetInt(vreader, "GroupId"),
                            GroupKey = GetString(vreader, "GroupKey"),
                            Name = GetString(vreader, "GroupName"),
                            DateFromUtc = GetDateTime(vreader, "DateFromUtc", DateTimeKind.Utc),
                            DateToUtc = GetDateTime(vreader, "DateToUtc", DateTimeKind.Utc),
                            ParentGroupId = GetInt(vreader, "ParentGroupId"),
                            PluginLabelBackColor = GetString(vreader, "Color"),
                            Type = GetInt(vreader, "Type"),
                            PluginLabel = GetString(vreader, "PluginLabel"),
                            PluginData = GetString(vreader, "PluginData"),
                            ServerType = GetInt(vreader, "ServerType"),
                            GroupListedTime = GetTimeSpanNullable(vreader, "GroupListedDuration"),
                            GroupListedTimeCreated = GetDateTime(vreader, "GroupListedDurationCreated", DateTimeKind.Utc),
                            GroupListedTimeNextRecalc = GetDateTime(vreader, "GroupListedDurationNextRecalc", DateTimeKind.Utc),
                            IsSynchronized = GetBool(vreader, "IsSynchronized"),
                            IsShared = GetBool(vreader, "IsShared"),
                            CreatedTimestampUTC = GetDateTimeNullable(vreader, "CreatedTimestampUTC", DateTimeKind.Utc),
                            DeletedTimestampUTC = GetDateTimeNullable(vreader, "DeletedTimestampUTC", DateTimeKind.Utc),
                            ServerGroupId = GetInt(vreader, "ServerGroupId"),
                            ServerUrl = GetString(vreader, "ServerUrl"),
                            ServerTimelineId = GetInt(vreader, "ServerTimelineId"),
                            ServerTimelineKey = GetString(vreader, "ServerTimelineKey"),
                            ServerUserId = GetInt(vreader, "ServerUserId"),
                            ServerUserKey = GetString(vreader, "ServerUserKey"),
                            TimelineFolderKey = GetString(vreader, "TimelineFolderKey"),
                            UserName = GetString(vreader, "UserName")
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Rows are read straight from GroupLists, without joins. Deleted lists are skipped, and
        /// the rows are ordered by id.
        /// </summary>
        public IEnumerable<SourceGroupList> GetGroupLists(int[] groupListIds, CancellationToken cancellationToken)
        {
            // The connection opens when enumeration starts, and groupListIds is read at that time.
            using (SqlCeConnection connection = OpenConnection(cancellationToken))
            {
                // Cancellation is checked once here, before the query is built.
                cancellationToken.ThrowIfCancellationRequested();

                // Unlike the folder and group queries, this one has no parent or timeline
                // condition. The {0} in the IN list is filled by string.Format below.
                string sql = @"
                    SELECT
                        GroupListId,
                        GroupListKey,
                        Name,
                        ShowInFolder,
                        LastDisplayedInterval,
                        ListedGroupIds,
                        CreatedTimestamp,
                        DeletedTimestamp,
                        IsSynchronized,
                        IsShared,
                        ServerGroupListId,
                        ServerGroupListKey,
                        ServerUserId,
                        LastDisplayedIntervalWithChildren
                    FROM GroupLists
                      WHERE GroupListId IN ({0})
                      AND DeletedTimestamp IS NULL 
                    ORDER BY GroupListId
                    ";

                // Placeholder names are "@GroupListId" plus the index and must match the loop
                // below.
                sql = string.Format(sql, ListBuilder.Create(groupListIds.Length, i => $"@GroupListId{i}"));

                // Id i binds as @GroupListId{i}. For {4}, the single parameter is @GroupListId0 =
                // 4.
                var queryParams = new List<SqlParameter>();
                for (int i = 0; i < groupListIds.Length; ++i)
                    queryParams.Add(new SqlParameter($"@GroupListId{i}", groupListIds[i]));

                // Results are ordered by GroupListId, not by the order of the array, and a
                // duplicated id still yields its row only once.
                using (IDataReader vreader = connection.ExecuteReader(sql, queryParams))
                {
                    while (vreader.Read())
                    {
                        // ListedGroupIds is passed on as the stored string, without being split or
                        // parsed. DeletedTimestamp goes through the nullable helper, but the WHERE
                        // clause means every returned row has it NULL. LastDisplayedInterval is
                        // read as a nullable TimeSpan, while LastDisplayedIntervalWithChildren is
                        // read as a bool.
                        yield return new SourceGroupList()
                        {
                            GroupListId = GetInt(vreader, "GroupListId"),
                            GroupListKey = GetString(vreader, "GroupListKey"),
                            Name = GetString(vreader, "Name"),
                            ShowInFolder = GetBool(vreader, "ShowInFolder"),
                            LastDisplayedInterval = GetTimeSpanNullable(vreader, "LastDisplayedInterval"),
                            ListedGroupIds = GetString(vreader, "ListedGroupIds"),
                            CreatedTimestamp = GetDateTime(vreader, "CreatedTimestamp", DateTimeKind.Utc),
                            DeletedTimestamp = GetDateTimeNullable(vreader, "DeletedTimestamp", DateTimeKind.Utc),
                            IsSynchronized = GetBool(vreader, "IsSynchronized"),
                            IsShared = GetBool(vreader, "IsShared"),
                            ServerGroupListId = GetInt(vreader, "ServerGroupListId"),
                            ServerGroupListKey = GetString(vreader, "ServerGroupListKey"),
                            ServerUserId = GetInt(vreader, "ServerUserId"),
                            LastDisplayedIntervalWithChildren = GetBool(vreader, "LastDisplayedIntervalWithChildren")
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the readers, this method opens the connection and runs the query as soon as it is
        /// called, because it returns a value instead of a sequence.
        /// </summary>
        public int CountActivities(int timelineId, CancellationToken cancellationToken)
        {
            // This scope wraps the connection, so it is disposed only after the connection has
            // closed.
            using (DisposableFactory.Create(nameof(CountActivities), null))
            using (SqlCeConnection connection = OpenConnection(cancellationToken))
            {
                // The count query is not sent if the token was cancelled by the time the
                // connection opened.
                cancellationToken.ThrowIfCancellationRequested();

                // COUNT(*) always returns exactly one row, so a timeline id with no activities, or
                // one that does not exist, gives 0 rather than no result.
                string sql = @"
                    SELECT COUNT(*)
                    FROM[Activities]
                    WHERE(TimelineID = @TimelineID)

                ";

                // The parameter is passed as a name/value pair instead of a SqlParameter, and its
                // name must still match @TimelineID in the SQL.
                var parameters = new[]
                {
                    new KeyValuePair<string, object>("@TimelineID", timelineId)
                };

                // The count covers every activity of the timeline, with no date or deletion
                // filter.
                return connection.ExecuteScalar<int>(sql, parameters);
            }
        }

        /// <summary>
        /// Activities come back ordered by DateFrom. If no timeline row matches, TimelineKey is an
        /// empty string rather than null.
        /// </summary>
        public IEnumerable<SourceActivity> GetActivities(int timelineId, CancellationToken cancellationToken)
        {
            // The connection opens when enumeration starts, as in the other readers.
            using (SqlCeConnection connection = OpenConnection(cancellationToken))
            {
                // Cancellation is checked only here, once per enumeration.
                cancellationToken.ThrowIfCancellationRequested();

                // Only activities of the requested timeline are read, so every yielded activity
                // has a TimelineId equal to timelineId. The subquery looks up the timeline's
                // FolderKey once for each row.
                string sql = @"
                    SELECT Activities.ActivityId as ActivityId,
                    Activities.DateFrom as DateFrom,
                    Activities.DateTo as DateTo,
                    Activities.TimelineID as TimelineId,
                    IsNull((Select FolderKey From Timelines Where TimelineID = Activities.TimelineID), '') as TimelineKey

                    FROM Activities WHERE Activities.TimelineID = @TimelineID
                    ORDER BY Activities.DateFrom
                ";

                // Bound by name to @TimelineID, which appears only in the outer WHERE clause. The
                // subquery uses each row's own TimelineID instead.
                var parameters = new List<SqlParameter>
                {
                    new SqlParameter("@TimelineID", timelineId)
                };

                // When the timeline has no activities, the loop does not run and the sequence is
                // empty.
                using (IDataReader vreader = connection.ExecuteReader(sql, parameters))
                {
                    while (vreader.Read())
                    {
                        // A new object is built for every row, so callers can keep references
                        // after the loop moves on.
                        SourceActivity activity = new SourceActivity();

                        activity.ActivityId = GetInt(vreader, "ActivityId");
                        // Both ends of the activity are read with DateTimeKind.Utc, as the folder
                        // and group readers do.
                        activity.DateFromUtc = GetDateTime(vreader, "DateFrom", DateTimeKind.Utc);
                        activity.DateToUtc = GetDateTime(vreader, "DateTo", DateTimeKind.Utc);

                        activity.TimelineId = GetInt(vreader, "TimelineId");
                        // TimelineKey comes from the subquery alias, not from a join, so each
                        // activity carries its own copy of the key.
                        activity.TimelineKey = GetString(vreader, "TimelineKey");

                        // Execution pauses here, with the reader on this row, until the caller
                        // asks for the next activity.
                        yield return activity;
                    }
                }
            }
        }

        /// <summary>
        /// The only work here is opening a connection with the configured path and password. Any
        /// failure while opening propagates to the caller. On success, the connection is closed
        /// again right away.
        /// </summary>
        public void AssertPassword(CancellationToken cancellationToken)
        {
            // Nothing is read. Opening the connection is the whole check, and the using closes it
            // again.
            using (var connection = OpenConnection(cancellationToken))
            {
                // A cancellation seen after a successful open throws here, and the using still
                // disposes the connection.
                cancellationToken.ThrowIfCancellationRequested();
            }
        }

        /// <summary>
        /// Timestamps from all three statistics tables are read with DateTimeKind.Unspecified,
        /// unlike the UTC kind used for the folder and group dates.
        /// </summary>
        public IEnumerable<SourceDbGroupStatistics> GetGroupStatistics(CancellationToken cancellationToken)
        {
            // The connection is opened only when enumeration begins.
            using (SqlCeConnection connection = OpenConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                // Ordered by Timestamp, so the oldest statistics row comes first. Hash is selected
                // as stored.
                const string Sql = @"
                    SELECT [GroupStatistics].[GroupStatisticsId], [GroupStatistics].[Timestamp], [GroupStatistics].[Hash]
                    FROM [GroupStatistics]
                    ORDER BY [GroupStatistics].[Timestamp]";

                // Empty because this query takes no parameters.
                IReadOnlyList<SqlParameter> parameters = new List<SqlParameter>();

                using (IDataReader vreader = connection.ExecuteReader(Sql, parameters))
                {
                    while (vreader.Read())
                    {
                        // Each row maps three columns, and Hash stays a string that is not checked
                        // here.
                        yield return new SourceDbGroupStatistics
                        {
                            GroupStatisticsId = GetInt(vreader, "GroupStatisticsId"),
                            Timestamp = GetDateTime(vreader, "Timestamp", DateTimeKind.Unspecified),
                            Hash = GetString(vreader, "Hash")
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Streams TopStatistics rows in Timestamp order and maps id, timestamp and hash the same
        /// way as GetGroupStatistics. The connection opens only when enumeration starts.
        /// </summary>
        public IEnumerable<SourceDbTopStatistics> GetTopStatistics(CancellationToken cancellationToken)
        {
            using (SqlCeConnection connection = OpenConnection(cancellationToken))
            {
                // Checked once, before the query. Later cancellation does not interrupt the rows.
                cancellationToken.ThrowIfCancellationRequested();

                // Same shape as the GroupStatistics query. Only the table and the id column
                // differ.
                const string Sql = @"
                    SELECT [TopStatistics].[TopStatisticsId], [TopStatistics].[Timestamp], [TopStatistics].[Hash]
                    FROM [TopStatistics]
                    ORDER BY [TopStatistics].[Timestamp]";

                IReadOnlyList<SqlParameter> parameters = new List<SqlParameter>();

                using (IDataReader vreader = connection.ExecuteReader(Sql, parameters))
                {
                    while (vreader.Read())
                    {
                        // Timestamp keeps DateTimeKind.Unspecified, as in the other statistics
                        // readers.
                        yield return new SourceDbTopStatistics
                        {
                            TopStatisticsId = GetInt(vreader, "TopStatisticsId"),
                            Timestamp = GetDateTime(vreader, "Timestamp", DateTimeKind.Unspecified),
                            Hash = GetString(vreader, "Hash")
                        };
                    }
                }
            }
        }

        /// <summary>
        /// All rows of Groups are returned, with no filter and no ordering.
        /// </summary>
        public IEnumerable<SourceDbGroupStatisticsGroup> GetGroupStatisticsGroup(CancellationToken cancellationToken)
        {
            // Opened when enumeration starts and closed when it ends or is abandoned.
            using (SqlCeConnection connection = OpenConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                // Reads the Groups table, not Folders, so these ids and keys come from a different
                // table than the ones GetGroups returns.
                const string Sql = @"
                    SELECT g.GroupId, g.GroupKey
                    FROM Groups as g";

                IReadOnlyList<SqlParameter> parameters = new List<SqlParameter>();

                using (IDataReader vreader = connection.ExecuteReader(Sql, parameters))
                {
                    while (vreader.Read())
                    {
                        // Only the id and the key are mapped for each row.
                        yield return new SourceDbGroupStatisticsGroup()
                        {
                            GroupId = GetInt(vreader, "GroupId"),
                            GroupKey = GetString(vreader, "GroupKey"),
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Streams Statistics rows oldest first by Timestamp, using the same id, timestamp and hash
        /// shape as the other statistics readers.
        /// </summary>
        public IEnumerable<SourceDbStatistics> GetStatistics(CancellationToken cancellationToken)
        {
            using (SqlCeConnection connection = OpenConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                // The Statistics table name is bracketed in every reference, both in the select
                // list and in FROM and ORDER BY.
                const string Sql = @"
                    SELECT [Statistics].[StatisticsId], [Statistics].[Timestamp], [Statistics].[Hash]
                    FROM [Statistics]
                    ORDER BY [Statistics].[Timestamp]";

                IReadOnlyList<SqlParameter> parameters = new List<SqlParameter>();

                using (IDataReader vreader = connection.ExecuteReader(Sql, parameters))
                {
                    while (vreader.Read())
                    {
                        // Mapped the same way as the other statistics rows, with Timestamp read as
                        // DateTimeKind.Unspecified.
                        yield return new SourceDbStatistics
                        {
                            StatisticsId = GetInt(vreader, "StatisticsId"),
                            Timestamp = GetDateTime(vreader, "Timestamp", DateTimeKind.Unspecified),
                            Hash = GetString(vreader, "Hash")
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Same query as GetGroupStatisticsGroup. Only the result type differs.
        /// </summary>
        public IEnumerable<SourceDbStatisticsGroup> GetStatisticsGroups(CancellationToken cancellationToken)
        {
            using (SqlCeConnection connection = OpenConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                // Same text as the GetGroupStatisticsGroup query, so both methods read the same
                // rows from the same database state.
                const string Sql = @"
                    SELECT g.GroupId, g.GroupKey
                    FROM Groups as g";

                IReadOnlyList<SqlParameter> parameters = new List<SqlParameter>();

                using (IDataReader vreader = connection.ExecuteReader(Sql, parameters))
                {
                    while (vreader.Read())
                    {
                        // Only GroupId and GroupKey are filled in, exactly as in the other group
                        // reader.
                        yield return new SourceDbStatisticsGroup()
                        {
                            GroupId = GetInt(vreader, "GroupId"),
                            GroupKey = GetString(vreader, "GroupKey"),
                        };
                    }
                }
            }
        }

        /// <summary>
        /// TimelineUserSettings and Users are outer-joined, but the WHERE clause compares
        /// tu.IsUserSetting with 0. That comparison is never true when there is no matching
        /// settings row, so views without one are left out. The user-related conditions likewise
        /// need a user row that is not deleted.
        /// </summary>
        public IEnumerable<SourceTimeSheet> GetTimesheets(CancellationToken cancellationToken)
        {
            // Opened when enumeration starts and kept open while the views are read.
            using (SqlCeConnection connection = OpenConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                // ServerType is the literal 1 for every row. TimelineKey is looked up in Folders
                // by tu.FolderId through a subquery and converted to nvarchar(1000). The views are
                // returned in ascending ViewKey order.
                const string Sql = @"
                    SELECT
                    ts.ViewKey as ViewKey,
                    tu.Name as Name,
                    ts.Type as Type,
                    tu.FolderId as FolderId,
                    ts.TagPath as TagPath,
                    ts.TagNames as TagNames,
                    ts.FilteredTagNames as FilteredTagNames,
                    ts.PredefinedRange as PredefinedRange,
                    ts.TimesheetCalculateTime as TimesheetCalculateTime,
                    ts.ShowMode as ShowMode,
                    ts.ShowDayWeekAndMonthSpan as ShowDayWeekAndMonthSpan,
                    ts.CreatedTimestamp as CreatedTimestamp,
                    ts.DeletedTimestamp as DeletedTimestamp,
                    tu.UserId as UserId,
                    1 as ServerType,
                    u.Name as UserName,
                    u.UserKey as UserKey,
                    ts.TimelineID as TimelineId,
                    ts.GroupByTags as GroupByTags,
                    IfNull((Select Convert(nvarchar(1000), FolderKey) From Folders Where FolderId = tu.FolderId), '') as TimelineKey,
                    ts.ComputedValues as ComputedValues,
                    ts.BrowserState as BrowserState,
                    ts.TimelineColorFilters as TimelineColorFilters,
                    tu.IsSynchronized as IsSynchronized,
                    tu.IsShared as [IsShared]

                    FROM TimeSheetViews as ts
                    LEFT OUTER JOIN TimelineUserSettings as tu ON ts.FolderId = tu.FolderId
                    LEFT OUTER JOIN Users as u ON tu.UserId = u.UserId

                    WHERE tu.DeletedTimestamp IS NULL AND u.DeletedTimestamp IS NULL AND tu.IsUserSetting = 0
                    ORDER BY ViewKey ASC
               ";

                // Empty because this query takes no parameters.
                IReadOnlyList<SqlParameter> parameters = new List<SqlParameter>();

                using (IDataReader vreader = connection.ExecuteReader(Sql, parameters))
                {
                    while (vreader.Read())
                    {
                        // Name, FolderId, UserId, IsSynchronized and IsShared come from the
                        // settings row, not from the view. DeletedTimestamp comes from the view
                        // itself, which the WHERE clause does not filter, so a deleted view can
                        // still be returned with a non-null DeletedTimestamp.
                        yield return new SourceTimeSheet()
                        {
                            ViewKey = GetString(vreader, "ViewKey"),
                            Name = GetString(vreader, "Name"),
                            Type = GetInt(vreader, "Type"),
                            FolderId = GetInt(vreader, "FolderId"),
                            TagPath = GetString(vreader, "TagPath"),
                            TagNames = GetString(vreader, "TagNames"),
                            FilteredTagNames = GetString(vreader, "FilteredTagNames"),
                            PredefinedRange = GetInt(vreader, "PredefinedRange"),
                            TimesheetCalculateTime = GetInt(vreader, "TimesheetCalculateTime"),
                            ShowMode = GetInt(vreader, "ShowMode"),
                            ShowDayWeekAndMonthSpan = GetBool(vreader, "ShowDayWeekAndMonthSpan"),
                            CreatedTimestamp = GetDateTime(vreader, "CreatedTimestamp", DateTimeKind.Utc),
                            DeletedTimestamp = GetDateTimeNullable(vreader, "DeletedTimestamp", DateTimeKind.Utc),
                            UserId = GetInt(vreader, "UserId"),
                            ServerType = GetInt(vreader, "ServerType"),
                            UserName = GetString(vreader, "UserName"),
                            UserKey = GetString(vreader, "UserKey"),

                            TimelineId = GetInt(vreader, "TimelineID"),
                            GroupByTags = GetString(vreader, "GroupByTags"),
                            TimelineKey = GetString(vreader, "TimelineKey"),
                            ComputedValues = GetString(vreader, "ComputedValues"),
                            BrowserState = GetString(vreader, "BrowserState"),
                            TimelineColorFilters = GetString(vreader, "TimelineColorFilters"),
                            IsSynchronized = GetBool(vreader, "IsSynchronized"),
                            IsShared = GetBool(vreader, "IsShared")
                        };
                    }
                }
            }
        }


        /// <summary>
        /// Streams the tag shortcuts that are not deleted, each with its owner's name and key.
        /// Because Users is outer-joined, a shortcut whose UserId has no Users row passes the
        /// Users.DeletedTimestamp IS NULL test and is still returned, with NULL user columns. A
        /// shortcut whose user is deleted is dropped.
        /// </summary>
        public IEnumerable<SourceTagShortcut> GetTagShortcuts(CancellationToken cancellationToken)
        {
            using (SqlCeConnection connection = OpenConnection(cancellationToken))
            {
                // Checked once before the query. Rows read later are not interrupted by
                // cancellation.
                cancellationToken.ThrowIfCancellationRequested();

                // Aliases must equal the SourceTagShortcut property names, because the reader
                // looks columns up with nameof. Shortcuts come back ordered by key code, highest
                // first.
                const string Sql = @"
                    SELECT
                    TagShortcuts.TagShortcutId as TagShortcutId,
                    TagShortcuts.TagShortcutKey as TagShortcutKey,
                    TagShortcuts.UserId as UserId,
                    TagShortcuts.TagShortcutOrder as TagShortcutOrder,
                    TagShortcuts.TagPath as TagPath,
                    TagShortcuts.KeyboardShortcutKeyCode as KeyboardShortcutKeyCode,
                    TagShortcuts.KeyboardShortcutCtrl as KeyboardShortcutCtrl,
                    TagShortcuts.KeyboardShortcutShift as KeyboardShortcutShift,
                    TagShortcuts.KeyboardShortcutAlt as KeyboardShortcutAlt,
                    TagShortcuts.CreatedTimestamp as CreatedTimestamp,
                    TagShortcuts.DeletedTimestamp as DeletedTimestamp,
                    TagShortcuts.IsSynchronized as IsSynchronized,
                    1 as ServerType,
                    TagShortcuts.ServerTagShortcutId,
                    TagShortcuts.ServerTagShortcutKey,
                    TagShortcuts.IsShared as IsShared,
                    TagShortcuts.ServerUserId as ServerUserId,
                    Users.Name as UserName,
                    Users.UserKey as UserKey,
                    TagShortcuts.Type as Type,
                    TagShortcuts.Code

                    FROM TagShortcuts
                    LEFT OUTER JOIN Users ON TagShortcuts.UserId = Users.UserId

                    WHERE TagShortcuts.DeletedTimestamp IS NULL AND Users.DeletedTimestamp IS NULL 
                    ORDER BY KeyboardShortcutKeyCode DESC
               ";

                // Empty because this query takes no parameters.
                IReadOnlyList<SqlParameter> parameters = new List<SqlParameter>();

                // Disposed before the connection, as in the other readers, because its using is
                // nested inside.
                using (IDataReader reader = connection.ExecuteReader(Sql, parameters))
                {
                    while (reader.Read())
                    {
                        // ServerTagShortcutId, ServerTagShortcutKey and Code are selected without
                        // aliases, so the table's own column names must equal those property
                        // names. DeletedTimestamp is read with the nullable helper, but the WHERE
                        // clause leaves it NULL in every returned row.
                        yield return new SourceTagShortcut()
                        {
                            TagShortcutId = GetInt(reader, nameof(SourceTagShortcut.TagShortcutId)),
                            TagShortcutKey = GetString(reader, nameof(SourceTagShortcut.TagShortcutKey)),
                            UserId = GetInt(reader, nameof(SourceTagShortcut.UserId)),
                            TagShortcutOrder = GetInt(reader, nameof(SourceTagShortcut.TagShortcutOrder)),
                            TagPath = GetString(reader, nameof(SourceTagShortcut.TagPath)),
                            KeyboardShortcutKeyCode = GetInt(reader, nameof(SourceTagShortcut.KeyboardShortcutKeyCode)),
                            KeyboardShortcutCtrl = GetBool(reader, nameof(SourceTagShortcut.KeyboardShortcutCtrl)),
                            KeyboardShortcutShift = GetBool(reader, nameof(SourceTagShortcut.KeyboardShortcutShift)),
                            KeyboardShortcutAlt = GetBool(reader, nameof(SourceTagShortcut.KeyboardShortcutAlt)),
                            CreatedTimestamp = GetDateTime(reader, nameof(SourceTagShortcut.CreatedTimestamp), DateTimeKind.Utc),
                            DeletedTimestamp = GetDateTimeNullable(reader, nameof(SourceTagShortcut.DeletedTimestamp), DateTimeKind.Utc),
                            IsSynchronized = GetBool(reader, nameof(SourceTagShortcut.IsSynchronized)),
                            ServerType = GetInt(reader, nameof(SourceTagShortcut.ServerType)),
                            ServerTagShortcutId = GetInt(reader, nameof(SourceTagShortcut.ServerTagShortcutId)),
                            ServerTagShortcutKey = GetString(reader, nameof(SourceTagShortcut.ServerTagShortcutKey)),
                            IsShared = GetBool(reader, nameof(SourceTagShortcut.IsShared)),
                            ServerUserId = GetInt(reader, nameof(SourceTagShortcut.ServerUserId)),
                            UserName = GetString(reader, nameof(SourceTagShortcut.UserName)),
                            UserKey = GetString(reader, nameof(SourceTagShortcut.UserKey)),
                            Type = GetInt(reader, nameof(SourceTagShortcut.Type)),
                            Code = GetString(reader, nameof(SourceTagShortcut.Code))
                        };
                    }
                }
            }
        }

        /// <summary>
        /// This method returns null when PinnedTags has no row or the stored value is NULL. It
        /// returns an array only when JSON is present. ExecuteScalar takes the first row's value,
        /// so only one document is read.
        /// </summary>
        public SourcePinnedTag[] GetPinnedTags(CancellationToken cancellationToken)
        {
            // This scope is disposed after the connection, so it covers the whole read and
            // deserialization.
            using (DisposableFactory.Create(nameof(GetPinnedTags), null))
            using (SqlCeConnection connection = OpenConnection(cancellationToken))
            {
                // A cancelled token stops the method here, before the query.
                cancellationToken.ThrowIfCancellationRequested();

                // There is no WHERE clause, so the document comes from whichever row the engine
                // returns first.
                const string Sql = @"
                    SELECT PinnedTags.TagPaths
                    FROM PinnedTags
                    ";

                // The whole JSON document is read as one string before any parsing is done.
                string tagPathsJson = connection.ExecuteScalar<string>(Sql);
                // The text is deserialized as a SourcePinnedTagsDocument, and its PinnedTags list
                // is copied into a new array with ToArray. If the stored text is the JSON literal
                // null, DeserializeObject returns null and reading PinnedTags throws a
                // NullReferenceException.
                return tagPathsJson == null ? null : JsonConvert.DeserializeObject<SourcePinnedTagsDocument>(tagPathsJson, JsonSettingsFactory.Create()).PinnedTags.ToArray();
            }
        }

        /// <summary>
        /// Reads one user setting by key and deserializes it as a SourceLastActiveTagController. It
        /// runs at once rather than lazily.
        /// </summary>
        public SourceLastActiveTagController GetLastActiveTagController(CancellationToken cancellationToken)
        {
            // Wraps the connection, so it is disposed after the connection closes.
            using (DisposableFactory.Create(nameof(GetLastActiveTagController), null))
            using (SqlCeConnection connection = OpenConnection(cancellationToken))
            {
                // A cancelled token throws here, before the query is sent.
                cancellationToken.ThrowIfCancellationRequested();

                // The setting is matched by its exact key string. A row with a different key is
                // not found, and the method then returns null.
                const string Sql = @"
                    SELECT UserSettingsJson
                    FROM UserSettings
                    WHERE UserSettings.Key = 'ActiveTagController.16.8.0.0'
                    ";

                // No row and a NULL value both give null, and deserialization is skipped.
                string activeTagControllerJson = connection.ExecuteScalar<string>(Sql);
                // Malformed JSON makes JsonConvert throw here, and the using blocks still dispose
                // the connection.
                return activeTagControllerJson == null ? null : JsonConvert.DeserializeObject<SourceLastActiveTagController>(activeTagControllerJson, JsonSettingsFactory.Create());
            }
        }

        /// <summary>
        /// Follows the same pattern as GetLastActiveTagController, with a different key string and
        /// result type: one row by exact key, JSON deserialized, null when there is nothing.
        /// </summary>
        public SourceLastStopwatchTag GetLastStopwatchTag(CancellationToken cancellationToken)
        {
            // The scope is disposed after the connection, so it spans the open, the read and the
            // deserialization.
            using (DisposableFactory.Create(nameof(GetLastStopwatchTag), null))
            using (SqlCeConnection connection = OpenConnection(cancellationToken))
            {
                // Checked once the connection is open, before the query is sent.
                cancellationToken.ThrowIfCancellationRequested();

                // The setting is matched by its exact key string. The method returns null when no
                // row has this key.
                const string Sql = @"
                    SELECT UserSettingsJson
                    FROM UserSettings
                    WHERE UserSettings.Key = 'Stopwatch.16.8.0.0'
                    ";

                // No row and a NULL value both come back as null here.
                string lastStopwatchTagJson = connection.ExecuteScalar<string>(Sql);
                // Deserialized with the JsonSettingsFactory settings only when text is present. A
                // document that does not fit SourceLastStopwatchTag makes JsonConvert throw.
                return lastStopwatchTagJson == null ? null : JsonConvert.DeserializeObject<SourceLastStopwatchTag>(lastStopwatchTagJson, JsonSettingsFactory.Create());
            }
        }

        /// <summary>
        /// Same pattern for the timer setting: one row by exact key, JSON deserialized into
        /// SourceLastTimerDurations, and null when the setting is absent.
        /// </summary>
        public SourceLastTimerDurations GetLastTimerDurations(CancellationToken cancellationToken)
        {
            // Created before the connection, so it is disposed only after the connection closes.
            using (DisposableFactory.Create(nameof(GetLastTimerDurations), null))
            using (SqlCeConnection connection = OpenConnection(cancellationToken))
            {
                // The query is not sent if the token is cancelled by the time the connection is
                // open.
                cancellationToken.ThrowIfCancellationRequested();

                // The setting is matched by its exact key string. The method returns null when no
                // row has this key.
                const string Sql = @"
                    SELECT UserSettingsJson
                    FROM UserSettings
                    WHERE UserSettings.Key = 'Timer.16.8.0.0'
                    ";

                // No row and a NULL value both come back as null, which skips deserialization
                // below.
                string lastTimerDurationsJson = connection.ExecuteScalar<string>(Sql);
                // Deserialized with the JsonSettingsFactory settings, as in the other setting
                // readers. Invalid JSON throws out of the method after the using blocks dispose
                // the connection.
                return lastTimerDurationsJson == null ? null : JsonConvert.DeserializeObject<SourceLastTimerDurations>(lastTimerDurationsJson, JsonSettingsFactory.Create());
            }
        }
    }
}
