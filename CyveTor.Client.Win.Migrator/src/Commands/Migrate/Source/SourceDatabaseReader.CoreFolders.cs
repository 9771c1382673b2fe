/*
 * Reads folder rows from a SQL Server Compact database and pairs each folder with the row whose
 * fl_guid matches its fl_updid, ignoring case. Three overloads select folders by one id, by a list
 * of ids or by a list of guids. Each builds its SQL text, opens a connection and yields one
 * SourceFolder per joined row, in fl_order order. They are iterators, so nothing runs until
 * enumeration starts, not even the cancellation check. The connection stays open until enumeration
 * ends or the enumerator is disposed.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
    using System.Linq;
    using System.Threading;
    using System;
    using System.Collections.Generic;
    using System.Data.SqlServerCe;
    public partial class SourceDatabaseReader
    {
        public IEnumerable<SourceFolder> GetFolders(CancellationToken cancellationToken, int folderId)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // The INNER JOIN drops any folder that has no matching parent row, so an existing id
            // can still yield nothing.
            string sqlText = string.Format("SELECT [CU].[fl_id] [CuId], [CU].[fl_name] [CuName], [CU].[fl_type] [CuType], [PR].[fl_id] [PrId], [PR].[fl_name] [PrName], [PR].[fl_type] [PrType] FROM [core_folder] [PR] INNER JOIN [core_folder] [CU] ON LOWER([CU].[fl_updid]) = LOWER([PR].[fl_guid]) WHERE [CU].[fl_id] = {0} ORDER BY [CU].[fl_order]", folderId);
            // The connection is disposed before this scope, in reverse order of the using
            // statements.
            using (IDisposable scope = DisposableFactory.Create("GetFolders", null))
            using (SqlCeConnection conn = OpenConnection(cancellationToken))
            {
                foreach (var values in conn.Query(sqlText, new KeyValuePair<string, object>[0]))
                {
                    // Checked on each row, so cancellation stops between rows, and the exception
                    // leaves through the using blocks, which close the connection.
                    cancellationToken.ThrowIfCancellationRequested();
                    // Only the first four columns are read: the current id, name and type, and the
                    // parent id converted to a string.
                    var folder = new SourceFolder(Convert.ToInt32(values[0]), Convert.ToString(values[1]), Convert.ToInt32(values[2]), Convert.ToString(values[3]));
                    yield return folder;
                }
            }
        }
        public IEnumerable<SourceFolder> GetFolders(CancellationToken cancellationToken, int[] ids)
        {
            // Ids are joined with commas, so the array {3, 7} gives IN (3, 7).
            string sqlText = "SELECT [CU].[fl_id] [CuId], [CU].[fl_name] [CuName], [CU].[fl_type] [CuType], [PR].[fl_id] [PrId], [PR].[fl_name] [PrName], [PR].[fl_type] [PrType] FROM [core_folder] [PR] INNER JOIN [core_folder] [CU] ON LOWER([CU].[fl_updid]) = LOWER([PR].[fl_guid]) WHERE [CU].[fl_id] IN (" + string.Join<int>(", ", ids) + ") ORDER BY [CU].[fl_order]";
            cancellationToken.ThrowIfCancellationRequested();
            using (IDisposable scope = DisposableFactory.Create("GetFolders", null))
            using (SqlCeConnection conn = OpenConnection(cancellationToken))
            {
                foreach (var values in conn.Query(sqlText, new KeyValuePair<string, object>[0]))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    var folder = new SourceFolder(Convert.ToInt32(values[0]), Convert.ToString(values[1]), Convert.ToInt32(values[2]), Convert.ToString(values[3]));
                    yield return folder;
                }
            }
        }
        public IEnumerable<SourceFolder> GetFolders(CancellationToken cancelToken, string[] keys)
        {
            // Each key is wrapped in single quotes with embedded quotes doubled and null treated
            // as empty, so a'b becomes 'a''b'.
            string sqlText = "SELECT [CU].[fl_id] [CuId], [CU].[fl_name] [CuName], [CU].[fl_type] [CuType], [PR].[fl_id] [PrId], [PR].[fl_name] [PrName], [PR].[fl_type] [PrType] FROM [core_folder] [PR] INNER JOIN [core_folder] [CU] ON LOWER([CU].[fl_updid]) = LOWER([PR].[fl_guid]) WHERE [CU].[fl_guid] IN (" + string.Join(", ", keys.Select(key => "'" + (key ?? string.Empty).Replace("'", "''") + "'")) + ") ORDER BY [CU].[fl_order]";
            cancelToken.ThrowIfCancellationRequested();
            using (IDisposable scope = DisposableFactory.Create("GetFolders", null))
            using (SqlCeConnection conn = OpenConnection(cancelToken))
            {
                foreach (var values in conn.Query(sqlText, new KeyValuePair<string, object>[0]))
                {
                    cancelToken.ThrowIfCancellationRequested();
                    var folder = new SourceFolder(Convert.ToInt32(values[0]), Convert.ToString(values[1]), Convert.ToInt32(values[2]), Convert.ToString(values[3]));
                    yield return folder;
                }
            }
        }
    }
}
