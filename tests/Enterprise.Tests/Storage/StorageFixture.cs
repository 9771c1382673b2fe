/*
 * Makes one temp database path per instance and builds over it a SQLite provider, the database and
 * a document database with a sequence; Reopen rebuilds all three and Dispose deletes the file.
 */
using System;
using System.IO;
using Shared.Storage.DocumentDb;
using Shared.Storage.Sqlite;
using Shared.Storage.Sqlite.DocumentDb;
using Shared.Storage.Sqlite.Sequences;

namespace Enterprise.Tests.Storage
{
	/// <summary>
	/// A new database file, opened as the migrator opens its target; Reopen closes and opens it again.
	/// </summary>
	public class StorageFixture : IDisposable
	{
		readonly string _path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");

		public StorageFixture()
		{
			Reopen();
		}

		public SqliteSqlDatabaseProvider Provider { get; private set; }
		public SqliteDatabase Database { get; private set; }
		public SqlDocumentDatabase DocumentDb { get; private set; }

		public void Reopen()
		{
			// On the first call, from the constructor, Provider is null, so only later calls
			// dispose the previous provider before replacing it.
			Provider?.Dispose();
			Provider = new SqliteSqlDatabaseProvider();
			Database = Provider.GetDatabase(ConnectionStringFactory.Create(_path, false));
			DocumentDb = new SqliteDocumentDatabaseProvider(Provider).CreateDatabase(new SqliteSequence(Provider));
		}

		public void Dispose()
		{
			Provider.Dispose();
			File.Delete(_path);
		}
	}
}
