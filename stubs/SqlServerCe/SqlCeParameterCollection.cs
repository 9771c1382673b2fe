// Stands in for System.Data.SqlServerCe.SqlCeParameterCollection: binds named values on the SQLite command.
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public sealed class SqlCeParameterCollection
	{
		private readonly SqliteParameterCollection _parameters;

		internal SqlCeParameterCollection(SqliteParameterCollection parameters)
		{
			_parameters = parameters;
		}

		public void AddWithValue(string parameterName, object value)
		{
			_parameters.Add(new SqliteParameter(parameterName, value ?? DBNull.Value));
		}
	}
}
