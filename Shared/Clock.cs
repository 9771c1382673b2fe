using System;

namespace Finkit.ManicTime.Shared
{
	public static class Clock
	{
		/// <summary>
		/// Local time with its offset. DateTimeUtcNow gives UTC.
		/// </summary>
		public static DateTimeOffset Now()
		{
			return DateTimeOffset.Now;
		}

		public static DateTime DateTimeUtcNow()
		{
			return DateTime.UtcNow;
		}
	}
}
