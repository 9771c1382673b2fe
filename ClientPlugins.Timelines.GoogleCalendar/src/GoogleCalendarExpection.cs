using System;

namespace ClientPlugins.Timelines.GoogleCalendar
{
	public class GoogleCalendarExpection : Exception
	{
		/// <summary>
		/// Carries only a message; no inner exception is kept.
		/// </summary>
		public GoogleCalendarExpection(string message)
			: base(message)
		{
		}
	}
}
