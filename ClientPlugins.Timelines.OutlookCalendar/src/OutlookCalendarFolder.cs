namespace ClientPlugins.Timelines.OutlookCalendar
{
    /// <summary>
    /// One calendar folder, as returned by GetOutlookCalendars.
    /// </summary>
    public class OutlookCalendarFolder
    {
        public string Name { get; set; }

        public string OutlookCalendarId { get; set; }
    }
}
