using System;
using System.Linq;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	public static class ListBuilder
	{
		/// <summary>
		/// The items 0 to count - 1, comma separated, e.g. for an IN list of placeholders.
		/// </summary>
		public static string Create(int count, Func<int, string> item) => string.Join(", ", Enumerable.Range(0, count).Select(item));
	}
}
