// Stands in for System.Data.SqlServerCe.SqlCeCommand: runs the SQL Server Compact dialect on SQLite.
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public sealed class SqlCeCommand : IDisposable
	{
		private static readonly Regex IsNull = new Regex(@"\bISNULL\s*\(", RegexOptions.IgnoreCase);
		private static readonly Regex ConvertCall = new Regex(@"\bCONVERT\s*\(", RegexOptions.IgnoreCase);

		private readonly SqliteCommand _command;

		/// <summary>
		/// No public constructor here; SQL Server Compact also lets a command be made with new
		/// SqlCeCommand(text, connection).
		/// </summary>
		internal SqlCeCommand(SqliteCommand command)
		{
			_command = command;
			Parameters = new SqlCeParameterCollection(command.Parameters);
		}

		public string CommandText { get; set; }

		public SqlCeParameterCollection Parameters { get; }

		public SqlCeDataReader ExecuteReader()
		{
			_command.CommandText = ToSqlite(CommandText);
			return new SqlCeDataReader(_command.ExecuteReader());
		}

		public object ExecuteScalar()
		{
			_command.CommandText = ToSqlite(CommandText);
			return _command.ExecuteScalar();
		}

		public void Dispose()
		{
			_command.Dispose();
		}

		// ISNULL(a, b) becomes IFNULL(a, b) and CONVERT(type, expression) becomes CAST(expression AS type).
		internal static string ToSqlite(string sql)
		{
			sql = IsNull.Replace(sql, "IFNULL(");
			var result = new StringBuilder();
			int position = 0;
			for (Match match = ConvertCall.Match(sql); match.Success; match = ConvertCall.Match(sql, position))
			{
				int comma = -1, depth = 0, end = match.Index + match.Length;
				for (; end < sql.Length && depth >= 0; end++)
				{
					if (sql[end] == '(') depth++;
					else if (sql[end] == ')') depth--;
					else if (sql[end] == ',' && depth == 0 && comma < 0) comma = end;
				}
				if (depth >= 0 || comma < 0)
					throw new ArgumentException("CONVERT needs a type and an expression: " + sql.Substring(match.Index));
				string type = sql.Substring(match.Index + match.Length, comma - match.Index - match.Length).Trim();
				string expression = sql.Substring(comma + 1, end - comma - 2);
				result.Append(sql, position, match.Index - position).Append("CAST(").Append(ToSqlite(expression)).Append(" AS ").Append(type).Append(')');
				position = end;
			}
			return result.Append(sql, position, sql.Length - position).ToString();
		}
	}
}
