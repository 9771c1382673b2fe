namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.GoogleCalendar
{
    /// <summary>
    /// The calendar fields sit directly on this class, with no nested Data object.
    /// </summary>
    public class GoogleCalendarTextData : TimelineTextData<GoogleCalendarTextData>
    {
        public string CalendarId { get; set; }

        public string CalendarName { get; set; }

        public string ViewTimelineKey { get; set; }
    }
}
