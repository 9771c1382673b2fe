using System.Text.RegularExpressions;
using Shared.Storage.Sqlite;

namespace Shared.Storage.Databases.Sql.Timelines
{
	public interface ISqlTimelineDatabaseProvider
	{
		string GetContentTable(string changeLogKey);
	}

	/// <summary>
	/// Each change log has a change table (sequence, content id, deleted flag, state, in this
	/// order) and a content table (id, content), both named after its key.
	/// </summary>
	public class SqlTimelineDatabase : ISqlTimelineDatabaseProvider
	{
		public static string GetChangeTableName(string changeLogKey)
		{
			return "Changes_" + GetTableSuffix(changeLogKey);
		}

		public static string GetContentTableName(string changeLogKey)
		{
			return "Contents_" + GetTableSuffix(changeLogKey);
		}

		public string GetContentTable(string changeLogKey)
		{
			return GetContentTableName(changeLogKey);
		}

		internal static void CreateTables(SqliteDatabase database, string changeLogKey)
		{
			database.Execute("CREATE TABLE IF NOT EXISTS " + GetChangeTableName(changeLogKey) + " (Sequence INTEGER NOT NULL, ContentId INTEGER NOT NULL, Deleted INTEGER NOT NULL, State INTEGER NOT NULL)", null);
			database.Execute("CREATE TABLE IF NOT EXISTS " + GetContentTableName(changeLogKey) + " (Id INTEGER NOT NULL PRIMARY KEY, Content BLOB)", null);
		}

		static string GetTableSuffix(string changeLogKey)
		{
			return Regex.Replace(changeLogKey, "[^A-Za-z0-9_]", "_");
		}
	}
}
