/*
 * Reads the StatisticsGroups, GroupStatisticsGroups and Statistics tables from the source SQL
 * Server Compact database into plain data objects. Each method is an iterator, so its body runs
 * only when the caller starts enumerating. That includes the first cancellation check and opening
 * the connection. The connection stays open until enumeration finishes or the enumerator is
 * disposed. Each row is mapped by column position and yielded one at a time, and the token is
 * checked before every row so a long read can stop between rows.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Threading;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Statistics;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
  public partial class SourceDatabaseReader
  {
    public IEnumerable<SourceDbStatisticsGroup> ReadAllTagStatisticsGroup(CancellationToken cancel)
    {
            cancel.ThrowIfCancellationRequested();
            using (SqlCeConnection connection = OpenConnection(cancel))
            {
                string sql = $"SELECT StatisticsGroupId, Description, Query, Date FROM StatisticsGroups";

                foreach (object[] row in connection.Query(sql))
                {
                    cancel.ThrowIfCancellationRequested();
                    var data = new SourceDbStatisticsGroup();
                    // The indices follow the SELECT column order, so adding or reordering columns
                    // in the query means renumbering these reads.
                    data.Id = Dynamic.To<int>(row[0]);
                    data.Description = Dynamic.To<string>(row[1]);
                    data.Query = Dynamic.To<string>(row[2]);
                    data.Date = Dynamic.To<DateTime>(row[3]);
                    yield return data;
                }
            }
        }

        public IEnumerable<SourceDbGroupStatisticsGroup> ReadAllTagGroupStatisticsGroup(CancellationToken cancel)
    {
            cancel.ThrowIfCancellationRequested();
            using (SqlCeConnection connection = OpenConnection(cancel))
            {
                string sql = $"SELECT GroupStatisticsGroupId, Description, Query, Date FROM GroupStatisticsGroups";

                foreach (object[] row in connection.Query(sql))
                {
                    cancel.ThrowIfCancellationRequested();
                    var data = new SourceDbGroupStatisticsGroup();
                    // This uses the same mapping as the StatisticsGroups reader, but reads a
                    // separate table keyed by GroupStatisticsGroupId.
                    data.Id = Dynamic.To<int>(row[0]);
                    data.Description = Dynamic.To<string>(row[1]);
                    data.Query = Dynamic.To<string>(row[2]);
                    data.Date = Dynamic.To<DateTime>(row[3]);
                    yield return data;
                }
            }
        }

        public IEnumerable<SourceDbStatistics> ReadAllTagStatistics(CancellationToken cancel)
        {
            cancel.ThrowIfCancellationRequested();
            using (SqlCeConnection connection = OpenConnection(cancel))
            {
                // Order is bracketed because it is a reserved SQL keyword. The StatisticsGroupId
                // read here is the same key that ReadAllTagStatisticsGroup yields as Id.
                string sql = $"SELECT StatisticsId, Name, Tags, StatisticsGroupId, Breakdown, ShowNull, [Order] FROM Statistics";

                foreach (object[] row in connection.Query(sql))
                {
                    cancel.ThrowIfCancellationRequested();
                    var data = new SourceDbStatistics();
                    data.Id = Dynamic.To<int>(row[0]);
                    data.Name = Dynamic.To<string>(row[1]);
                    data.Tags = Dynamic.To<string>(row[2]);
                    data.GroupId = Dynamic.To<int>(row[3]);
                    data.Breakdown = Dynamic.To<int>(row[4]);
                    // ShowNull, like the other columns, is converted by position, so the sixth
                    // selected column must hold a value convertible to bool.
                    data.ShowNull = Dynamic.To<bool>(row[5]);
                    data.Order = Dynamic.To<int>(row[6]);

                    yield return data;
                }
            }
        }
    }
}
