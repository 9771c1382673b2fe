using System;
using System.Globalization;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	public static class Dynamic
	{
		/// <summary>
		/// Null gives default(T), anything else is converted.
		/// </summary>
		public static T To<T>(object value) => value == null || value is DBNull ? default(T) : (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T), CultureInfo.InvariantCulture);
	}
}
