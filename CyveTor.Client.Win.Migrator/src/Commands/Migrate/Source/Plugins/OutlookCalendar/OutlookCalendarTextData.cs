namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.OutlookCalendar
{
    /// <summary>
    /// Both fields stay null when absent from the text data.
    /// </summary>
    public class OutlookCalendarTextData : TimelineTextData<OutlookCalendarTextData>
    {
        public string CalendarName { get; set; }

        public string CalendarId { get; set; }
    }
}
