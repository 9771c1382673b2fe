/*
 * Converts a Google Calendar API event into a flat record of id, summary, description, location,
 * start, end and an all-day flag. Raw date-time strings are parsed when present; otherwise the
 * date-only fields are parsed with round-trip kind.
 */
using System;
using Google.Apis.Calendar.v3.Data;

namespace ClientPlugins.Timelines.GoogleCalendar
{
	public class CalendarEvent
	{
		public string Id { get; set; }
		public DateTime StartTime { get; set; }
		public DateTime EndTime { get; set; }
		public string Summary { get; set; }
		public string Description { get; set; }
		public string Location { get; set; }
		public bool IsAllDay { get; set; }

		public static CalendarEvent FromGoogleEvent(Event googleEvent)
		{
			var startDateTime = googleEvent.Start.DateTimeRaw;
			var endDateTime = googleEvent.End.DateTimeRaw;
			// A missing DateTimeRaw on the start marks the event as all-day.
			var isAllDay = startDateTime == null;

			// A missing raw string leaves null here, so the initializer below parses Start.Date or
			// End.Date instead; start and end fall back independently of each other.
			var startDate = startDateTime != null ? (DateTime?) DateTime.Parse(googleEvent.Start.DateTimeRaw) : null;
			var endDate = endDateTime != null ? (DateTime?) DateTime.Parse(googleEvent.End.DateTimeRaw) : null;

			return new CalendarEvent()
			{
				Id = googleEvent.Id,
				Summary = googleEvent.Summary,
				Description = googleEvent.Description,
				Location = googleEvent.Location,
				IsAllDay = isAllDay,
				StartTime = startDate ?? DateTime.Parse(googleEvent.Start.Date, null, System.Globalization.DateTimeStyles.RoundtripKind),
				EndTime = endDate ?? DateTime.Parse(googleEvent.End.Date, null, System.Globalization.DateTimeStyles.RoundtripKind)
			};
		}
	}
}
