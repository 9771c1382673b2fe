// Stands in for System.Data.SqlServerCe.SqlCeConnection: opens the database file with SQLite.
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public sealed class SqlCeConnection : IDisposable
	{
		private readonly SqliteConnection _connection;

		public SqlCeConnection(string connectionString)
		{
			var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
			// A SQLite file has no password, so the Password part is dropped and the file is opened as it is.
			string path = (string)builder["Data Source"];
			_connection = new SqliteConnection(new DbConnectionStringBuilder { { "Data Source", path }, { "FailIfMissing", "True" } }.ConnectionString);
		}

		public void Open()
		{
			_connection.Open();
		}

		public SqlCeCommand CreateCommand()
		{
			return new SqlCeCommand(_connection.CreateCommand());
		}

		public void Dispose()
		{
			_connection.Dispose();
		}
	}
}
