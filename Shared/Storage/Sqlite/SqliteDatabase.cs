using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using Mono.Data.Sqlite;
using Shared.Storage.Databases;
using Shared.Storage.Databases.Sql;

namespace Shared.Storage.Sqlite
{
	/// <summary>
	/// One database file behind one connection. Statements run one at a time, so writers on
	/// several threads share the connection and its open transaction.
	/// </summary>
	public class SqliteDatabase : ISqlDatabase, IDisposable
	{
		const string Schema = @"
			CREATE TABLE IF NOT EXISTS Sequence (Name TEXT NOT NULL PRIMARY KEY, LastSequence INTEGER NOT NULL);
			CREATE TABLE IF NOT EXISTS Timelines (TimelineKey TEXT NOT NULL PRIMARY KEY, Json TEXT NOT NULL);
			CREATE TABLE IF NOT EXISTS DeletedChangeLogs (ChangeLogKey TEXT NOT NULL PRIMARY KEY, DeletedUtcTime TEXT NOT NULL);
			CREATE TABLE IF NOT EXISTS ChangeLogEntityKeys (ChangeLogKey TEXT NOT NULL, EntityKey TEXT NOT NULL, EntityId INTEGER NOT NULL, PRIMARY KEY (ChangeLogKey, EntityKey));";

		readonly object _sync = new object();
		readonly SqliteConnection _connection;
		SqliteTransaction _transaction;
		int _transactionDepth;
		bool _commitsOuterTransaction;

		public SqliteDatabase(string path, bool repair)
		{
			_connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path }.ConnectionString);
			_connection.Open();
			Execute(repair ? Schema + "REINDEX;" : Schema, null);
		}

		public Task<IDatabaseTransaction> BeginTransactionAsync(CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			lock (_sync)
			{
				// A transaction begun while another is open joins it: the outer one decides, and
				// the work is committed or rolled back when the last one ends.
				var isOuter = _transactionDepth++ == 0;
				if (isOuter)
					_transaction = _connection.BeginTransaction();
				return Task.FromResult<IDatabaseTransaction>(new SqliteDatabaseTransaction(this, isOuter));
			}
		}

		internal void EndTransaction(bool isOuter, bool commit)
		{
			lock (_sync)
			{
				if (isOuter)
					_commitsOuterTransaction = commit;
				if (--_transactionDepth > 0)
					return;

				if (_commitsOuterTransaction)
					_transaction.Commit();
				else
					_transaction.Rollback();
				_transaction.Dispose();
				_transaction = null;
			}
		}

		/// <summary>
		/// Runs several statements as one step, with no other thread's statement between them.
		/// </summary>
		public T Run<T>(Func<T> action)
		{
			lock (_sync)
				return action();
		}

		public int Execute(string sql, IEnumerable<DbQueryParameter> parameters)
		{
			lock (_sync)
			using (var command = CreateCommand(sql, parameters))
				return command.ExecuteNonQuery();
		}

		public List<T> Query<T>(string sql, IEnumerable<DbQueryParameter> parameters, Func<IDataRecord, T> read)
		{
			lock (_sync)
			using (var command = CreateCommand(sql, parameters))
			using (var reader = command.ExecuteReader())
			{
				var rows = new List<T>();
				while (reader.Read())
					rows.Add(read(reader));
				return rows;
			}
		}

		SqliteCommand CreateCommand(string sql, IEnumerable<DbQueryParameter> parameters)
		{
			var command = _connection.CreateCommand();
			command.CommandText = sql;
			command.Transaction = _transaction;
			if (parameters != null)
			{
				foreach (var parameter in parameters)
					command.Parameters.AddWithValue(parameter.Name, parameter.Value ?? DBNull.Value);
			}
			return command;
		}

		public void Dispose()
		{
			lock (_sync)
				_connection.Dispose();
		}
	}
}
