using System;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	public static class SourceTimeUtils
	{
		/// <summary>
		/// A stored time in UTC ticks; null stays null.
		/// </summary>
		public static DateTime? GetTime(long? ticks) => ticks == null ? (DateTime?)null : new DateTime(ticks.Value, DateTimeKind.Utc);
	}
}
