using Shared.Storage.Sqlite;

namespace Shared.Storage.Databases.Sql
{
	public static class SqlDatabaseFactory
	{
		/// <summary>
		/// The connection string is passed to the provider unchanged.
		/// </summary>
		public static ISqlDatabase GetDatabase(SqliteSqlDatabaseProvider provider, string connectionString)
		{
			return provider.GetDatabase(connectionString);
		}
	}
}
