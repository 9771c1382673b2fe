using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Linq;

using System.Threading;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
    public partial class SourceDatabaseReader
    {
        /// <summary>
        /// This is an iterator, so nothing runs until enumeration starts. The log scope and
        /// connection stay open until enumeration finishes or the enumerator is disposed.
        /// </summary>
        public IEnumerable<SourceFolder> GetFolders(CancellationToken cancelToken, string[] names)
        {
            using (OperationLog.Begin("Folders", null))
            {
                cancelToken.ThrowIfCancellationRequested();
                using (var connection = OpenSourceDatabaseConnection(cancelToken))
                {
                    // Each name is wrapped in single quotes with inner quotes doubled, so a name
                    // like O'Brien matches literally. A null name becomes '' and so only matches
                    // an empty Name.
                    var query = @"
                SELECT *
                FROM Folder
                WHERE Name IN(" + string.Join(",", names.Select(x => "'" + (x ?? string.Empty).Replace("'", "''") + "'")) + ")";
                    foreach (var row in connection.ExecuteQuery(query))
                    {
                        // Cancellation is checked again for each row, so a long read stops between
                        // rows.
                        cancelToken.ThrowIfCancellationRequested();
                        // Columns are read by position from SELECT *, so this depends on the
                        // Folder table's column order.
                        yield return new SourceFolder(GetInt(row[0]), GetString(row[1]), GetInt(row[2]), GetString(row[3]));
                    }
                }
            }
        }

        public IEnumerable<SourceGroup> GetSplitTimelineGroups(CancellationToken cancelToken, int[] ids)
        {
            using (OperationLog.Begin("TimelineGroups", null))
            {
                cancelToken.ThrowIfCancellationRequested();
                using (var connection = OpenSourceDatabaseConnection(cancelToken))
                {
                    // The ids are integers and are joined unquoted, for example {3, 7} gives
                    // "IN(3,7)".
                    var query = @"
                SELECT *
                FROM TimelineGroup
                WHERE FolderId IN(" + string.Join(",", ids) + ")";
                    foreach (var row in connection.ExecuteQuery(query))
                    {
                        cancelToken.ThrowIfCancellationRequested();
                        // The ten positional columns must stay in the same order as in
                        // GetTimelineGroups, because both build SourceGroup the same way.
                        yield return new SourceGroup(
                            GetInt(row[0]),
                            GetString(row[1]),
                            GetInt(row[2]),
                            GetDateTime(row[3]),
                            GetDateTime(row[4]),
                            GetBool(row[5]),
                            GetString(row[6]),
                            GetString(row[7]),
                            GetLong(row[8]),
                            GetLong(row[9]));
                    }
                }
            }
        }

        public IEnumerable<SourceGroup> GetTimelineGroups(CancellationToken cancelToken, string[] names)
        {
            using (OperationLog.Begin("TimelineGroups", null))
            {
                cancelToken.ThrowIfCancellationRequested();
                using (var connection = OpenSourceDatabaseConnection(cancelToken))
                {
                    // Groups are matched on FolderTransferGuid against the given keys, not on
                    // FolderId.
                    var query = @"
                SELECT *
                FROM TimelineGroup_AutoGuid
                WHERE FolderTransferGuid IN(" + string.Join(",", names.Select(x => "'" + (x ?? string.Empty).Replace("'", "''") + "'")) + ")";
                    foreach (var row in connection.ExecuteQuery(query))
                    {
                        cancelToken.ThrowIfCancellationRequested();
                        yield return new SourceGroup(
                            GetInt(row[0]),
                            GetString(row[1]),
                            GetInt(row[2]),
                            GetDateTime(row[3]),
                            GetDateTime(row[4]),
                            GetBool(row[5]),
                            GetString(row[6]),
                            GetString(row[7]),
                            GetLong(row[8]),
                            GetLong(row[9]));
                    }
                }
            }
        }
    }
}
