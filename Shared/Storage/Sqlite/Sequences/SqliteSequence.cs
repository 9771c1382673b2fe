using System.Linq;
using Shared.Storage.Databases;

namespace Shared.Storage.Sqlite.Sequences
{
	/// <summary>
	/// Hands out increasing numbers per name from the Sequence table.
	/// </summary>
	public class SqliteSequence
	{
		readonly SqliteSqlDatabaseProvider _provider;

		public SqliteSequence(SqliteSqlDatabaseProvider provider)
		{
			_provider = provider;
		}

		public int Next(string name)
		{
			var database = _provider.Database;
			var parameters = new[] { DbQueryParameter.Create("@name", name) };
			return database.Run(() =>
			{
				// The update runs first and the insert only when no row matched, so the first Next
				// for a name returns 1 and later calls count up from there.
				if (database.Execute("UPDATE Sequence SET LastSequence = LastSequence + 1 WHERE Name = @name", parameters) == 0)
					database.Execute("INSERT INTO Sequence (Name, LastSequence) VALUES (@name, 1)", parameters);
				// Single throws unless exactly one row has this name.
				return database.Query("SELECT LastSequence FROM Sequence WHERE Name = @name", parameters, r => r.GetInt32(0)).Single();
			});
		}
	}
}
