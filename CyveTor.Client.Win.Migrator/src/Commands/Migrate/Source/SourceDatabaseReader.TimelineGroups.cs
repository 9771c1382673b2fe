/*
 * Two lazy readers stream rows from the source database as SourceGroup objects, one filtering by
 * integer folder ids and the other by folder transfer key strings. Each opens its own connection
 * inside a named disposable scope and checks cancellation before opening and before each row.
 * Because both are iterators, no query runs until enumeration starts, and the connection stays
 * open until enumeration finishes or the enumerator is disposed.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Linq;

using System.Threading;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
    public partial class SourceDatabaseReader
    {
        public IEnumerable<SourceGroup> GetSplitTimelineGroups(CancellationToken cancelToken, int[] ids)
        {
            using (DisposableFactory.Create("TimelineGroups", null))
            {
                cancelToken.ThrowIfCancellationRequested();
                using (var connection = OpenConnection(cancelToken))
                {
                    // The ids are joined with commas into the IN list, so {3, 7} becomes "FolderId
                    // IN(3,7)".
                    var query = @"
                SELECT *
                FROM TimelineGroup
                WHERE FolderId IN(" + string.Join(",", ids) + ")";
                    foreach (var row in connection.Query(query))
                    {
                        cancelToken.ThrowIfCancellationRequested();
                        // Columns are read by position, so the column order that SELECT * returns
                        // must match the order of the constructor's parameters.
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

        public IEnumerable<SourceGroup> GetTimelineGroups(CancellationToken cancelToken, string[] keys)
        {
            using (DisposableFactory.Create("TimelineGroups", null))
            {
                cancelToken.ThrowIfCancellationRequested();
                using (var connection = OpenConnection(cancelToken))
                {
                    // Each key is quoted with its single quotes doubled, and a null key becomes
                    // ''; for example, a'b becomes 'a''b'.
                    var query = @"
                SELECT *
                FROM TimelineGroup_AutoGuid
                WHERE FolderTransferGuid IN(" + string.Join(",", keys.Select(key => "'" + (key ?? string.Empty).Replace("'", "''") + "'")) + ")";
                    foreach (var row in connection.Query(query))
                    {
                        // A cancellation between rows throws OperationCanceledException out of the
                        // enumeration, which closes the connection.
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
