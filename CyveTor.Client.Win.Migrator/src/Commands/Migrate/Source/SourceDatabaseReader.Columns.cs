using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	public partial class SourceDatabaseReader
	{
		private readonly Dictionary<string, string> sql = new Dictionary<string, string>();

		private static object GetValue(IDataReader reader, string name)
		{
			// GetOrdinal throws for a missing column. DBNull becomes null, so callers need to test
			// only for null.
			object value = reader.GetValue(reader.GetOrdinal(name));
			return value is DBNull ? null : value;
		}

		private static int GetInt(IDataReader reader, string name) => GetInt(GetValue(reader, name));

		private static string GetString(IDataReader reader, string name) => GetString(GetValue(reader, name));

		private static bool GetBool(IDataReader reader, string name) => GetBool(GetValue(reader, name));

		/// <summary>
		/// A NULL column gives default(DateTime) rather than an error.
		/// </summary>
		private static DateTime GetDateTime(IDataReader reader, string name, DateTimeKind kind) => GetDateTimeNullable(reader, name, kind) ?? default(DateTime);

		private static DateTime? GetDateTimeNullable(IDataReader reader, string name, DateTimeKind kind)
		{
			object value = GetValue(reader, name);
			// The kind is set, not converted: 10:00 stays 10:00, only marked with the given kind.
			return value == null ? (DateTime?)null : DateTime.SpecifyKind(GetDateTime(value), kind);
		}

		/// <summary>
		/// Time spans are stored as ticks.
		/// </summary>
		private static TimeSpan? GetTimeSpanNullable(IDataReader reader, string name)
		{
			object value = GetValue(reader, name);
			// Example: 600000000 ticks is one minute.
			return value == null ? (TimeSpan?)null : TimeSpan.FromTicks(GetLong(value));
		}

		/// <summary>
		/// Text that is no number, such as a constant column, reads as 0.
		/// </summary>
		private static int GetInt(object value)
		{
			int number;
			// Example: "12" gives 12 and "abc" gives 0. Non-text values go through Convert, so
			// null gives 0.
			return value is string text ? (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number) ? number : 0) : Convert.ToInt32(value, CultureInfo.InvariantCulture);
		}

		private static long GetLong(object value) => Convert.ToInt64(value, CultureInfo.InvariantCulture);

		private static string GetString(object value) => Convert.ToString(value, CultureInfo.InvariantCulture);

		private static bool GetBool(object value) => Convert.ToBoolean(value, CultureInfo.InvariantCulture);

		private static DateTime GetDateTime(object value) => Convert.ToDateTime(value, CultureInfo.InvariantCulture);
	}
}
