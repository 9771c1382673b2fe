using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Linq;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	public static class SqlCeConnectionExtensions
	{
		/// <summary>
		/// First column of the first row; no row or NULL gives default(T).
		/// </summary>
		public static T ExecuteScalar<T>(this SqlCeConnection connection, string sql, params KeyValuePair<string, object>[] parameters)
		{
			using (SqlCeCommand command = CreateCommand(connection, sql, parameters))
				return Dynamic.To<T>(command.ExecuteScalar());
		}

		/// <summary>
		/// The caller disposes the returned reader.
		/// </summary>
		public static IDataReader ExecuteReader(this SqlCeConnection connection, string sql, IEnumerable<SqlParameter> parameters)
		{
			using (SqlCeCommand command = CreateCommand(connection, sql, parameters.Select(p => new KeyValuePair<string, object>(p.Name, p.Value))))
				return command.ExecuteReader();
		}

		/// <summary>
		/// Rows as value arrays, NULL as null; the query runs when enumeration starts.
		/// </summary>
		public static IEnumerable<object[]> Query(this SqlCeConnection connection, string sql, params KeyValuePair<string, object>[] parameters)
		{
			using (SqlCeCommand command = CreateCommand(connection, sql, parameters))
			using (SqlCeDataReader reader = command.ExecuteReader())
			{
				while (reader.Read())
				{
					var values = new object[reader.FieldCount];
					reader.GetValues(values);
					yield return values.Select(v => v is DBNull ? null : v).ToArray();
				}
			}
		}

		private static SqlCeCommand CreateCommand(SqlCeConnection connection, string sql, IEnumerable<KeyValuePair<string, object>> parameters)
		{
			SqlCeCommand command = connection.CreateCommand();
			command.CommandText = sql;
			foreach (var parameter in parameters)
				command.Parameters.AddWithValue(parameter.Key.StartsWith("@") ? parameter.Key : "@" + parameter.Key, parameter.Value);
			return command;
		}
	}
}
