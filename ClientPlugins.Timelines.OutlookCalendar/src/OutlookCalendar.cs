namespace ClientPlugins.Timelines.OutlookCalendar
{
    /// <summary>
    /// One calendar chosen for import; a null OutlookCalendarId means the default calendar.
    /// </summary>
    public class OutlookCalendar
    {
        ///<summary>
        /// Name of the calendar
        /// </summary>
        public string Name { get; set; }

        ///<summary>
        /// Color of the calendar
        /// </summary>
        public int Color { get; set; }

        /// <summary>
        /// Id of the calendar
        /// </summary>
        public string OutlookCalendarId { get; set; }
    }
}
