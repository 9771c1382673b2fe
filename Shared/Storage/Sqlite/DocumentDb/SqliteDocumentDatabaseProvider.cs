using Shared.Storage.DocumentDb;
using Shared.Storage.Sqlite.Sequences;

namespace Shared.Storage.Sqlite.DocumentDb
{
	public class SqliteDocumentDatabaseProvider
	{
		readonly SqliteSqlDatabaseProvider _provider;

		public SqliteDocumentDatabaseProvider(SqliteSqlDatabaseProvider provider)
		{
			_provider = provider;
		}

		/// <summary>
		/// Each call returns a new SqlDocumentDatabase over the same SQL provider and the given
		/// sequence.
		/// </summary>
		public SqlDocumentDatabase CreateDatabase(SqliteSequence sequence)
		{
			return new SqlDocumentDatabase(_provider, sequence);
		}
	}
}
