/*
 * Holds one calendar's identity, title, colour and its fetched events.
 */
namespace ClientPlugins.Timelines.GoogleCalendar
{
	public class CalendarGroup
	{
		public string Id { get; set; }
		public string Title { get; set; }
		public int Color { get; set; }
		public CalendarEvent[] CalendarEvents { get; set; }
	}
}
