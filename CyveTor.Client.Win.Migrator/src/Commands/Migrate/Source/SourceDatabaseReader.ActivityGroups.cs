/*
 * Reads activity groups, group lists and activities from a SQL Server Compact source database and
 * turns each result row into a SourceGroup, SourceGroupList or SourceActivity. Each method opens
 * its own connection through OpenConnection and returns rows lazily with yield return. The
 * connection stays open until the caller finishes or disposes the enumeration. Columns are read by
 * position from the object arrays that connection.Query yields.
 */
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Statistics;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagShortcuts;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Timesheets;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Linq;
using System.Threading;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	public partial class SourceDatabaseReader
	{
		/// <summary>
		/// Returns groups whose base classification is Activity, each with its timeline id. If no
		/// timeline ids are passed, groups on every timeline are returned.
		/// </summary>
		public IEnumerable<SourceGroup> GetActivities(CancellationToken cancellationToken = default(CancellationToken), params string[] timelineIdsToGet)
		{
			string query = "SELECT G.GroupID, G.Name, G.ShortName, G.GroupClassification, G.Color, T.TimelineID FROM [Groups] G RIGHT JOIN [Timelines] T ON T.LocalID = G.GroupTimelineIdFk WHERE G.BaseClassification = @baseClassification";
			List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>
			{
				new KeyValuePair<string, object>("@baseClassification", Classification.Activity)
			};
			if (timelineIdsToGet.Length > 0)
			{
				// Each timeline id gets its own numbered parameter name, so its value is passed as
				// a parameter rather than written into the query text.
				string[] parameterNames = new string[timelineIdsToGet.Length];
				for (int i = 0; i < timelineIdsToGet.Length; i++)
				{
					parameterNames[i] = "@timelineId" + i;
					parameters.Add(new KeyValuePair<string, object>(parameterNames[i], timelineIdsToGet[i]));
				}
				// For example, two ids add " AND T.TimelineID IN (@timelineId0, @timelineId1)" to
				// the query.
				query = String.Format("{0} AND T.TimelineID IN ({1})", query, String.Join(", ", parameterNames));
			}
			using (SqlCeConnection connection = this.OpenConnection(cancellationToken))
			{
				using (IEnumerator<object[]> enumerator = connection.Query(query, parameters.ToArray()).GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						object[] row = enumerator.Current;

						GroupClassificationType groupClassification;
						// The parse ignores case. If the stored text does not parse,
						// groupClassification keeps the enum's default value.
						Enum.TryParse<GroupClassificationType>(row[3].ToString(), true, out groupClassification);
						yield return new SourceGroup(Convert.ToInt32(row[0]), row[1].ToString(),row[2].ToString(), groupClassification, Convert.ToInt32(row[4]),Convert.ToString(row[5]));
					}
				}
			}
		}

		/// <summary>
		/// The values in userIdsToGet filter Groups by GroupID and ActivityItems by
		/// ActivityGroupIdFk. They are joined into the SQL text, so ids 3 and 7 give "IN (3, 7)".
		/// </summary>
		public IEnumerable<SourceGroupList> GetGroupLists(CancellationToken cancellationToken = default(CancellationToken), params int[] userIdsToGet)
		{
			string query = "SELECT G.GroupID, G.Name, G.ShortName, G.GroupClassification FROM [Groups] G WHERE G.BaseClassification = @baseClassification";
			string actItemsQuery;
			if (userIdsToGet.Length > 0)
			{
				query = String.Format("{0} AND G.GroupID IN ({1})", query, String.Join(", ", userIdsToGet));
				actItemsQuery = String.Format("SELECT * FROM [ActivityItems] WHERE [ActivityGroupIdFk] IN ({0})", String.Join( ", ", userIdsToGet));
			}
			else
			{
				actItemsQuery = "SELECT * FROM [ActivityItems]";
			}
			using (SqlCeConnection connection = this.OpenConnection(cancellationToken))
			{
				// ToDictionary reads every ActivityItems row before the groups query runs. Rows
				// are grouped by column 0, and the column 1 ids are sorted by the column 2 level,
				// smallest first. For example, rows (5,10,2) and (5,11,1) give key 5 the array
				// [11,10].
				Dictionary<int, int[]> groupIdsByActivityGroupId = connection.Query(actItemsQuery, new KeyValuePair<string, object>[0]).Select((object[] row) => new
				{
					ActivityGroupId = Convert.ToInt32(row[0]),
					GroupId = Convert.ToInt32(row[1]),
					LevelFromTop = Convert.ToInt32(row[2])
				}).GroupBy(item => item.ActivityGroupId).ToDictionary(items => items.Key, items => items.OrderBy(item => item.LevelFromTop).Select(item => item.GroupId).ToArray<int>());
				using (IEnumerator<object[]> enumerator = connection.Query(query, new KeyValuePair<string, object>[]
				{
					new KeyValuePair<string, object>("@baseClassification", Classification.ActivityGroup)
				}).GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						// Cancellation is checked once per row as the caller enumerates.
						cancellationToken.ThrowIfCancellationRequested();
						object[] row = enumerator.Current;

						GroupClassificationType groupClassification;
						Enum.TryParse<GroupClassificationType>(row[3].ToString(), true, out groupClassification);
						// A group whose id has no rows in ActivityItems has no key in the
						// dictionary and gets no member ids.
						int[] groupIds;
						groupIdsByActivityGroupId.TryGetValue(Convert.ToInt32(row[0]), out groupIds);
						// Column 0 is the group id. It is used both to look up the member ids and
						// as the SourceGroupList id.
						yield return new SourceGroupList(Convert.ToInt32(row[0]), row[1].ToString(), row[2].ToString(), groupClassification, groupIds ?? new int[0]);
					}
				}
			}
		}

		/// <summary>
		/// This overload returns the activities of one activity group. groupId is formatted
		/// directly into the query text.
		/// </summary>
		public IEnumerable<SourceActivity> GetActivities(CancellationToken cancellationToken, int groupId)
		{
			string query = String.Format("SELECT A.ActivityID, A.ActivityGroupID, A.StartTime, A.EndTime, A.TimelineIdFk, A.OriginalTimelineID, A.ImportBatchID, A.DataHash FROM [Activities] A" +
				" WHERE A.ActivityGroupID = {0}", groupId);
			using (SqlCeConnection connection = this.OpenConnection(cancellationToken))
			{
				using (IEnumerator<object[]> enumerator = connection.Query(query, new KeyValuePair<string, object>[0]).GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						cancellationToken.ThrowIfCancellationRequested();
						object[] row = enumerator.Current;

						// Ids, start time, end time, import batch and hash are converted to Int64.
						// The group id and timeline key are converted to Int32, and the original
						// timeline id is converted to a string.
						yield return new SourceActivity(Convert.ToInt64(row[0]), Convert.ToInt32(row[1]), Convert.ToInt64(row[2]), Convert.ToInt64(row[3]), Convert.ToInt32(row[4]), Convert.ToString(row[5]), Convert.ToInt64(row[6]), Convert.ToInt64(row[7]));
					}
				}
			}
		}
	}
}
