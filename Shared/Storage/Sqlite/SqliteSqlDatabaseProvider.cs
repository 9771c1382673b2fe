using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;

namespace Shared.Storage.Sqlite
{
	/// <summary>
	/// Opens each database file once and hands the same database to every caller, so all writers
	/// of a file share one connection and one transaction.
	/// </summary>
	public class SqliteSqlDatabaseProvider : IDisposable
	{
		readonly Dictionary<string, SqliteDatabase> _databases = new Dictionary<string, SqliteDatabase>(StringComparer.OrdinalIgnoreCase);
		SqliteDatabase _database;

		/// <summary>
		/// The database opened last; the document database, sequences and timelines use it.
		/// </summary>
		public SqliteDatabase Database => _database ?? throw new InvalidOperationException("No database has been opened.");

		public SqliteDatabase GetDatabase(string connectionString)
		{
			var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
			var path = Path.GetFullPath((string)builder[ConnectionStringFactory.DataSourceKey]);
			var repair = builder.ContainsKey(ConnectionStringFactory.RepairKey) && Convert.ToBoolean(builder[ConnectionStringFactory.RepairKey]);

			lock (_databases)
			{
				if (!_databases.TryGetValue(path, out var database))
					_databases.Add(path, database = new SqliteDatabase(path, repair));
				return _database = database;
			}
		}

		public void Dispose()
		{
			lock (_databases)
			{
				foreach (var database in _databases.Values)
					database.Dispose();
				_databases.Clear();
				_database = null;
			}
		}
	}
}
