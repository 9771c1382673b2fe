using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.Databases;

namespace Shared.Storage.Sqlite
{
	/// <summary>
	/// Disposing without Commit rolls the transaction back.
	/// </summary>
	class SqliteDatabaseTransaction : IDatabaseTransaction
	{
		readonly SqliteDatabase _database;
		/// <summary>
		/// Passed to EndTransaction unchanged.
		/// </summary>
		readonly bool _isOuter;
		bool _isEnded;

		public SqliteDatabaseTransaction(SqliteDatabase database, bool isOuter)
		{
			_database = database;
			_isOuter = isOuter;
		}

		public void Commit()
		{
			End(true);
		}

		public Task<int> ExecuteQueryAsync(string sql, DbQueryParameter[] parameters, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			// Runs synchronously; the token is checked only before the statement starts.
			return Task.FromResult(_database.Execute(sql, parameters));
		}

		public Task InsertOrUpdateAsync(string table, DbRow[] rows, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			// Each row is an INSERT OR REPLACE keyed by Id, so a row with an existing Id is
			// overwritten; an empty array executes nothing.
			_database.Run(() => rows.Sum(row => _database.Execute(
				"INSERT OR REPLACE INTO [" + table + "] (Id, Content) VALUES (@id, @content)",
				new[] { DbQueryParameter.Create("@id", row.Id), DbQueryParameter.Create("@content", row.Content) })));
			return Task.CompletedTask;
		}

		void End(bool commit)
		{
			// End runs once only, so Dispose after Commit does not roll back and a second Commit
			// does nothing.
			if (_isEnded)
				return;
			_isEnded = true;
			_database.EndTransaction(_isOuter, commit);
		}

		public void Dispose()
		{
			End(false);
		}
	}
}
